/*
 * A MessageBuffer subclass whose two constructors mirror each other. Building calls l(0) four
 * times and parsing calls V four times. The payload helpers then work from there, and HasMoreData
 * compares ua with tq.
 */
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
namespace Xmpp {
	/* Binary packet - helper class */
	internal sealed class BinaryPacket : MessageBuffer {
		public BinaryPacket() : base() {
			this.l(0);
			this.l(0);
			this.l(0);
			this.l(0);
		}
		public BinaryPacket(byte[] dat) : base(dat) {
			base.V();
			base.V();
			base.V();
			base.V();
		}
		public override int GetPayloadCapacity() {
			return base.tq - 16;
		}
		public bool HasMoreData() {
			return base.ua < base.tq;
		}
		public override void WriteLengthPrefixed(byte[] dat) {
			// The length is masked to its low 8 bits, the same mask ReadLengthPrefixed applies
			// when reading it back.
			base.l((dat.Length & 255));
			base.g(dat, 0, dat.Length);
		}
		public override byte[] ReadLengthPrefixed() {
			return base.C((base.V() & 255));
		}
		public void WriteIntAndBytes(int value, byte[] dat) {
			base.M(value);
			base.M(dat.Length);
			base.g(dat, 0, dat.Length);
		}
		public void AdvanceCursor(int l) {
			base.x(l);
			ua += l;
		}
	}
}
