/*
 * Declares callbacks for the connection lifecycle, readiness to send, and errors. Further
 * callbacks cover inbound messages with addressing, timing and coding fields, delivery status
 * reports, and a protocol trail of raw PDUs.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IImMessageEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireReadyToSend();
        void FireError(int code, string description);
        /// <summary>
        /// responseCode is an int array, so a handler can set an element and the caller can read it
        /// back after the call.
        /// </summary>
        void FireMessageIn(string sourceAddress, string scheduleDeliveryTime, string validityPeriod, string message, int esmClass, int dataCoding, int priority, string destinationAddress, int[] responseCode);
        void FireMessageStatus(string messageId, int messageState, int messageError, string finalDate);
        /// <summary>
        /// The trail passes the raw pdu bytes together with their decoded command length, id,
        /// description, status and sequence number.
        /// </summary>
        void FirePITrail(int direction, byte[] pdu, int commandLength, int commandId, string commandDescription, string commandStatus, int sequenceNumber);
    }
}
