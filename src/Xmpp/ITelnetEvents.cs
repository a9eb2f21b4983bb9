/*
 * Declares callbacks for the connection lifecycle, incoming text bytes, readiness to send, errors,
 * command codes and sub-option bytes. It also declares one callback for each of the four Telnet
 * negotiation verbs.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface ITelnetEvents {
        void FireCommand(int commandCode);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDataIn(byte[] text);
        void FireDisconnected(int statusCode, string description);
        /// <summary>
        /// Do, Dont, Will and Wont each receive only an int option code, so a handler tells the
        /// verb apart by which method is called.
        /// </summary>
        void FireDo(int optionCode);
        void FireDont(int optionCode);
        void FireError(int code, string description);
        void FireReadyToSend();
        void FireSubOption(byte[] subOption);
        void FireWill(int optionCode);
        void FireWont(int optionCode);
    }
}
