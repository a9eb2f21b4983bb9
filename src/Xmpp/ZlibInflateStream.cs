/*
 * Decompresses a zlib-wrapped stream. It checks the two-byte header in the constructor, or on the
 * first Read when the constructor skips it. Every decompressed byte feeds a running Adler-32, and
 * VerifyChecksum compares that sum with the four stored trailer bytes.
 */
namespace Xmpp
{
	internal sealed class ZlibInflateStream : BufferedInflateStream
	{
		private Adler32 checksum;
		public ZlibInflateStream(MessageStream stream):this(stream,true){}
		private bool headerRead = false;
		public ZlibInflateStream(MessageStream stream, bool readHeader):base(stream, new Inflater(),4096)
		{
			checksum = new Adler32();
			if (readHeader) ReadHeader();
		}
		private void ReadHeader()
		{
			int cmf = base.B.ReadByte();
			int flags;
			if (cmf == -1) throw new System.IO.IOException("The ZLIB header is invalid.");
			flags = base.B.ReadByte();
			if (flags == -1) throw new System.IO.IOException("The ZLIB header is invalid.");
			// The low nibble of CMF is the compression method, and only 8 (deflate) is accepted.
			if ((cmf & 0xF) != 8)  throw new System.IO.IOException("Unsupported compression algorithm, or stream is not in zlib format.");
			// A CMF above 0x7F means CINFO is above 7, a window larger than 32 KB.
			if (cmf > 0x7F) throw new System.IO.IOException("Unsupported LZ77 window size.");
			if ((flags & 0x20) == 0x20) throw new System.IO.IOException("Dictionaries are not supported.");
			// CMF and FLG read as one 16-bit value must be a multiple of 31, e.g. 0x78,0x9C gives
			// 30876 = 31 × 996.
			if(((cmf << 8) + flags)%31!=0) throw new System.IO.IOException("FCHECK value is incorrect.");
			bcs+=2;
			headerRead = true;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int read;
			bool hasData=headerRead;
			if(!hasData)
			{
				ReadHeader();
			}
			read=base.Read(buffer,offset,count);
			hasData=read > 0;
			if(hasData)
			{
				// Only the bytes actually returned are summed, so a zero-length read leaves the
				// checksum unchanged.
				checksum.a(buffer, offset, read);
			}
			return read;
		}

		protected internal override void VerifyChecksum()
		{
			byte[] stored = this.f(ChecksumLength);
			byte[] expected=stored;
			byte[] computed=checksum.GX();
			for(int i=0;i<expected.Length;i++)
			{
				if(expected[i]!=computed[i])throw new EngineException(127,"The Adler-32 checksum is incorrect.");
			}
		}

		private static int ChecksumLength = 4;
	}
}
