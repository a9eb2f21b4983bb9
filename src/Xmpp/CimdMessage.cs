/*
 * Builds and parses CIMD messages framed as byte 2, a two-digit command, ':', a three-digit
 * sequence and a tab, followed by code:value fields that each end in a tab. The parsing
 * constructor checks the header with Expect, scans every field once to capture error code 900 and
 * error text 901, then rewinds ua so callers can walk the fields again. The writers mirror this
 * layout, and WriteChecksum closes the message with a two-hex-digit sum and the value 3.
 */
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;

namespace Xmpp {
	/* CIMD message - helper class */
	internal sealed class CimdMessage : MessageBuffer {
		private int command = 0;
		private int sequence = 0;
		/// <summary>
		/// -1 means no 900 field was parsed or written; HasError counts only values above 0.
		/// </summary>
		private int errorCode = -1;
		private string errorText = null;
		public CimdMessage(int erru, int genErr) : base() {
			command = erru;
			sequence = genErr;
			// Writes the header in the order the parsing constructor checks: 2, the command padded
			// to two digits, 58 (':'), the sequence padded to three digits, then 9 (tab).
			base.l(2);
			WritePaddedNumber(erru, 2);
			base.l(58);
			WritePaddedNumber(genErr, 3);
			base.l(9);
		}
		public CimdMessage(byte[] dat) : base(dat) {
			Expect(base.V(), 2);
			command = ParseNumber(base.C(2));
			Expect(base.V(), 58);
			sequence = ParseNumber(base.C(3));
			Expect(base.V(), 9);
			int start = ua;
			while (HasValidEnvelope()) {
				// Each field is a three-digit code and a value; only 900 and 901 are kept, and
				// every other value is still read so the scan stays aligned.
				int code = ReadCommandCode();
				if (code == 900) errorCode = ReadInt();
				else if (code == 901) errorText = ReadString();
				else ReadField();
			}
			// Rewinds to the first parameter so later ReadCommandCode, ReadInt and ReadString
			// calls do not start at the end.
			ua = start;
		}
		public int GetCommand() {
			return command;
		}
		/// <summary>
		/// Commands above 50 are named as responses to command minus 50, e.g. 53 gives "Submit
		/// message Response".
		/// </summary>
		public string DescribeCommand() {
			/* 50 + Erru = Response for Erru */
			if (command > 50) return DescribeCommandCode(command - 50) + " Response";
			else return DescribeCommandCode(command);
		}
		public int GetSequence() {
			return sequence;
		}
		public int GetErrorCode() {
			return errorCode;
		}
		public string GetErrorText() {
			// Falls back to the table text when no 901 text was read or written; codes missing
			// from DescribeError, including the initial -1, give an empty string.
			if (errorText == null || errorText.Length <= 0) return DescribeError(errorCode);
			else return errorText;
		}
		public static string DescribeError(int sjS) {
			switch (sjS) {
			case 0: return "No error";
			case 1: return "Unexpected operation";
			case 2: return "Syntax error";
			case 3: return "Unsupported parameter error";
			case 4: return "Connection to SMS Center lost";
			case 5: return "No response from SMS Center";
			case 6: return "General system error";
			case 7: return "Cannot find information";
			case 8: return "Parameter formatting error";
			case 9: return "Requested operation failed";
			case 10: return "Temporary congestion error";
			case 100: return "Invalid login";
			case 101: return "Incorrect access type";
			case 102: return "Too many users with this login ID";
			case 103: return "Login refused by SMS Center";
			case 104: return "Invalid window size";
			case 105: return "Windowing disabled";
			case 106: return "Virtual SMS Center-based barring";
			case 107: return "Invalid subaddr";
			case 108: return "Alias account, login refused";
			case 300: return "Incorrect destination address";
			case 301: return "Incorrect number of destination addresses";
			case 302: return "Syntax error in user data parameter";
			case 303: return "Incorrect bin/head/normal user data parameter combination";
			case 304: return "Incorrect dcs parameter usage";
			case 305: return "Incorrect validity period parameters usage";
			case 306: return "Incorrect originator address usage";
			case 307: return "Incorrect PID parameter usage";
			case 308: return "Incorrect first delivery parameter usage";
			case 309: return "Incorrect reply path usage";
			case 310: return "Incorrect status report request parameter usage";
			case 311: return "Incorrect cancel enabled parameter usage";
			case 312: return "Incorrect priority parameter usage";
			case 313: return "Incorrect tariff class parameter usage";
			case 314: return "Incorrect service description parameter usage";
			case 315: return "Incorrect transport type parameter usage";
			case 316: return "Incorrect message type parameter usage";
			case 318: return "Incorrect MMs parameter usage";
			case 319: return "Incorrect operation timer parameter usage";
			case 320: return "Incorrect dialogue ID parameter usage";
			case 321: return "Incorrect alpha originator address usage";
			case 322: return "Invalid data for alpha numeric originator";
			case 400: return "Incorrect address parameter usage";
			case 401: return "Incorrect scts parameter usage";
			case 500: return "Incorrect scts parameter usage";
			case 501: return "Incorrect mode parameter usage";
			case 502: return "Incorrect parameter combination";
			case 600: return "Incorrect scts parameter usage";
			case 601: return "Incorrect address parameter usage";
			case 602: return "Incorrect mode parameter usage";
			case 603: return "Incorrect parameter combination";
			case 800: return "Changing password failed";
			case 801: return "Changing password not allowed";
			case 900: return "Unsupported item requested";
			default: return "";
			}
		}
		public bool HasError() {
			return errorCode > 0;
		}
		/// <summary>
		/// True when aa is the reply to this message: aa's command equals this command plus 50 and
		/// the sequences match, e.g. this is 03 with sequence 5 and aa is 53 with sequence 5.
		/// </summary>
		public bool IsResponseTo(CimdMessage aa) {
			return (aa != null && aa.GetCommand() == GetCommand() + 50 && aa.GetSequence() == GetSequence());
		}
		public CimdMessage CreateResponse() {
			return new CimdMessage(GetCommand() + 50, GetSequence());
		}
		/// <summary>
		/// Ends the parsing loop when O at g() is 3, or when g() is three before
		/// GetPayloadCapacity() and O at g() + 2 is 3.
		/// </summary>
		public bool HasValidEnvelope() {
			if (O(this.g()) == 3 /* (char)3 */) return false;
			else if (this.g() == GetPayloadCapacity() - 3 && O(this.g() + 2) == 3 /* (char)3 */) return false; /* A single invalid control-C on the end. */
			else return true;
		}
		public int ReadCommandCode() {
			return ParseNumber(C(3));
		}
		/// <summary>
		/// Returns bytes up to, not including, the next tab, dropping a leading ':' or tab; after
		/// ReadCommandCode on "005:abc" plus a tab, the field is "abc".
		/// </summary>
		private byte[] ReadField() {
			ByteBuffer sb = new ByteBuffer();
			byte b = base.V();
			if (b != 58 /* ':' */ && b != 9 /* (char)9 */) sb.AppendByte(b);
			while ((b = base.V()) != 9 /* (char)9 */) sb.AppendByte(b);
			return sb.ToArray();
		}
		public int ReadInt() {
			return ParseNumber(ReadField());
		}
		public string ReadString() {
			return BufferUtil.ToText(ReadField());
		}
		public byte[] ReadRawBytes() {
			return BufferUtil.Decode(8, ReadField());
		}
		public void SkipField() {
			ReadField();
		}
		/// <summary>
		/// neg is len minus ef.k(). A positive gap rebuilds ef with H(neg, '0') ahead of the value,
		/// a negative one passes -neg to E, and y then writes ef.w().
		/// </summary>
		private void WritePaddedNumber(int i, int len) {
			CalWriter ef = new CalWriter();
			ef.v(i);

			int neg = len - ef.k();

			if (neg > 0) {
				ef.x();
				ef.H(neg, '0');
				ef.v(i);
			}
			else if (neg < 0) ef.E(-neg);

			y(ef.w());
		}
		public void WriteRaw(byte[] Tv) {
			y(Tv);
		}
		public void WriteField(int i, byte[] dp0) {
			WritePaddedNumber(i, 3);
			l(58);
			y(dp0);
			l(9);
		}
		public void WriteTextField(int i, string s) {
			// Recording 901 text here lets GetErrorText answer on a message built locally, not
			// only on a parsed one.
			if (i == 901) errorText = s;
			WriteField(i, BufferUtil.ToBytes(s));
		}
		public void WriteErrorCode(int i, int ni) {
			// The value is written as decimal text, e.g. code 900 with 7 writes the field "900:7".
			if (i == 900) errorCode = ni;
			WriteTextField(i, ni + "");
		}
		/// <summary>
		/// The sum is kept in a byte and wraps, e.g. 200 plus 100 leaves 44.
		/// </summary>
		public void WriteChecksum() {
			byte[] msgBuf = M();
			byte sum = 0;
			for (int i = 0; i < msgBuf.Length; i++) {
				sum += msgBuf[i];
				sum &= 255;
			}

			// Pads to two hex digits, e.g. a sum of 10 becomes "0" followed by ToHex(10); the
			// value 3 then follows, which HasValidEnvelope looks for.
			string s = (sum < 16) ? "0" : "";
			s += BufferUtil.ToHex(sum);
			y(BufferUtil.ToBytes(s));

			l(3);
		}
		private static string DescribeCommandCode(int erru) {
			switch (erru) {
			case 1: return "Login";
			case 2: return "Logout";
			case 3: return "Submit message";
			case 4: return "Enquire message status";
			case 5: return "Delivery request";
			case 6: return "Cancel message";
			case 20: return "Deliver message";
			case 23: return "Deliver status report";
			case 40: return "Alive";
			case 98: return "General error response";
			case 99: return "Nack";
			case 8: return "Set";
			case 9: return "Get";
			default: return "Unknown";
			}
		}
		private void Expect(byte a, byte b) {
			if (a != b)
				throw new EngineException(627, "Invalid CIMD message.");
		}
		private int ParseNumber(byte[] Xc) {
			// Null or empty input parses as 0 rather than failing.
			if (Xc == null || Xc.Length == 0) return 0;

			return BufferUtil.ParseInt(BufferUtil.ToText(Xc));
		}
	}
}
