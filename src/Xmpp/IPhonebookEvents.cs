/*
 * Declares callbacks for connected entries, for devices, for phonebook entry names, for operation
 * status with a code and two descriptions, and for errors.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IPhonebookEvents {
        /// <summary>
        /// handle is typed object, so a handler has to cast it to whatever type the caller
        /// supplies.
        /// </summary>
        void FireConnectedEntry(object handle, string entryName, string deviceName, string deviceType, string status);
        void FireDevice(string deviceName, string deviceType);
        void FireError(int code, string description);
        void FirePhonebookEntry(string entryName);
        void FireStatus(int operation, int statusCode, string operationDescription, string statusDescription);
    }
}
