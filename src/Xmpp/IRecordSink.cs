/*
 * Declares two reporting methods: one for a bare name/value pair and one for an indexed record of
 * nine strings.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IRecordSink {
        void ReportPair(string name, string value);
        void ReportDetails(int index, string name, string value, string type, string source, string target, string path, string status, string owner, string extra);
    }
}
