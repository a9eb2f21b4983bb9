/*
 * Declares callbacks for connection status, a name to expand, protocol trail lines, and the start,
 * progress and end of a transfer, plus errors.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IDirectoryEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireExpand(string name);
        void FirePITrail(int direction, string message);
        /// <summary>
        /// The start, progress and end callbacks all take the same int direction argument, and only
        /// the progress callback adds a long byte count and a percentage.
        /// </summary>
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
    }
}
