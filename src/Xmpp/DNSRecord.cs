/*
 * Decodes one resource record from a raw DNS answer into text, one field at a time. A static table
 * indexed by type code gives each known type its name and ordered field names. A DnsRecord keeps
 * the whole answer plus the offset and length of its record data. FormatField walks that data from
 * its start to reach field n, because names and strings before it vary in length. Callers pick a
 * field with SetFieldIndex or by name, then read it as bytes or display text, and the last decoded
 * field stays cached in one shared buffer.
 */
using System;

namespace Xmpp
{
		internal sealed class RecordTypeInfo 
				{
					/* Record type-specific information. */
		  public int FieldCount = 0;
			public string[] FieldNames = new String[0];
			public String TypeName = "";
			
			/* Takes the record type name and the names of its fields. */
			internal RecordTypeInfo(String _query, string[] _fields)
			{
				this.TypeName = _query;
				// FieldCount mirrors _fields.Length; SetFieldIndex checks indexes against it, so
				// the count and the names must stay in step.
				this.FieldCount = _fields.Length;
				this.FieldNames = _fields;
			}
		}
  internal sealed class DnsRecord : SettingsBase
	{
		/// <summary>
		/// Indexed by record type code, so only codes 1 to 255 can have an entry. Each entry's
		/// field order must match the field numbers FormatField decodes.
		/// </summary>
		private static RecordTypeInfo [] recordTypes = new RecordTypeInfo [256];
		
		static DnsRecord() 
		{
			for (int i=0; i<256; i++)
		  	recordTypes[i] = null;

			recordTypes[1] = new RecordTypeInfo("A", new String[1] {"ADDRESS"});
			recordTypes[2] = new RecordTypeInfo("NS", new String[1] {"DNAME"});
			recordTypes[3] = new RecordTypeInfo("MD", new String[1] {"MADNAME"});
			recordTypes[4] = new RecordTypeInfo("MF", new String[1] {"MADNAME"});
			recordTypes[5] = new RecordTypeInfo("CNAME", new String[1] {"CNAME"});
			recordTypes[6] = new RecordTypeInfo("SOA", new String[] {"MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM"});
			recordTypes[7] = new RecordTypeInfo("MB", new String[] {"MADNAME"});
			recordTypes[8] = new RecordTypeInfo("MG", new String[] {"MGMNAME"});
			recordTypes[9] = new RecordTypeInfo("MR", new String[] {"NEWNAME"});
			recordTypes[10] = new RecordTypeInfo("NULL", new String[0]);
			recordTypes[11] = new RecordTypeInfo("WKS", new String[]{"ADDRESS", "PROTOCOL", "SERVICEMAP"});
			recordTypes[12] = new RecordTypeInfo("PTR", new String[]{"PTRDNAME"});
			recordTypes[13] = new RecordTypeInfo("HINFO",new String[]{"CPU", "OS"});
			recordTypes[14] = new RecordTypeInfo("MINFO",new String[]{"RMAILBX", "EMAILBX"});
			recordTypes[15] = new RecordTypeInfo("MX", new String[]{"PREFERENCE", "EXCHANGE"});
			recordTypes[16] = new RecordTypeInfo("TXT", new String[]{"TXT"});
			recordTypes[17] = new RecordTypeInfo("RP", new String[]{"MBOXDNAME", "TXTDNAME"});
			recordTypes[18] = new RecordTypeInfo("AFSDB", new String[]{"SUBTYPE", "HOSTNAME"});
			recordTypes[19] = new RecordTypeInfo("X25", new String[]{"PSDNADDRESS"});
			recordTypes[20] = new RecordTypeInfo("ISDN", new String[]{"ISDNADDRESS"});
			recordTypes[21] = new RecordTypeInfo("RT", new String[]{"PREFERENCE", "INTERMEDIATE"});
			
			// Codes 22 to 27 and the other gaps stay null, so such records report zero fields and
			// empty names.
			recordTypes[28] = new RecordTypeInfo("AAAA", new String[]{"ADDRESS"});
			recordTypes[33] = new RecordTypeInfo("SRV", new String[]{"PRIORITY", "WEIGHT", "PORT", "TARGET"});
			recordTypes[35] = new RecordTypeInfo("NAPTR", new String[]{"ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"});
			recordTypes[37] = new RecordTypeInfo("CERT", new String[]{"TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE"});
			recordTypes[38] = new RecordTypeInfo("A6", new String[]{"PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME"});
			recordTypes[39] = new RecordTypeInfo("DNAME", new String[]{"DNAME"});
		}

		/// <summary>
		/// Stays -1 until SetFieldIndex picks a field; GetCurrentField, GetFieldName and
		/// GetDisplayValue use it as it stands.
		/// </summary>
		int fieldIndex = -1;
		/// <summary>
		/// Which field number the buffer's contents belong to; together with a non-empty buffer it
		/// lets FormatField skip decoding again.
		/// </summary>
		int bufferedField = -1;
		/// <summary>
		/// The whole answer message, kept by reference. Compression pointers in names are followed
		/// as indexes into this array, so names decode correctly only if it starts at the message's
		/// first byte.
		/// </summary>
		byte[] data = null;
		int dataOffset = 0;

		String name = "";
		int recordClass = 0;
		int recordType = 0;
		int recordLength = 0; //record length

		ByteBuffer buffer = new ByteBuffer();

		// constructors
		public DnsRecord() 
		{
		}

		public DnsRecord(byte[] answer, int indx, int length, String recordName, int recordClass, int recordType) 
		{
			this.data = answer;
			this.dataOffset = indx;
			this.name = recordName;
			this.recordClass = recordClass;
			this.recordType = recordType;
			this.recordLength = length;
		}

		// methods
		public byte[] GetData() 
		{
			// Copies just this record's data; names inside it may still hold compression pointers
			// into the rest of the message.
			return BufferUtil.CopyRange(this.data, dataOffset, recordLength);
		}

		public String GetName() 
		{
			return name;
		}

		private bool HasTypeInfo() 
		{
			// Codes outside 1 to 255, or without a table entry, count as unknown; callers then get
			// zero fields and empty names.
			return (recordType > 0 && recordType < 256 && recordTypes[recordType] != null);
		}

		public int GetFieldCount() 
		{
			return (this.HasTypeInfo()) ? recordTypes[recordType].FieldCount : 0;
		}

		public int GetFieldIndex() 
		{
			return fieldIndex;
		}

		public void SetFieldIndex(int n) 
		{
			// With no type info GetFieldCount is 0, so every index throws; an MX record, for
			// example, accepts only 0 and 1.
			if ((n < 0) || (n >= GetFieldCount()))
			{
				throw new EngineException(221, "Field index out of range.");
			}
			if (fieldIndex != n) 
			{
				fieldIndex = n;
				// Clearing forces FormatField to decode the new field, whatever bufferedField
				// holds.
				this.buffer.Clear();
			}
		}

		public String GetFieldName() 
		{
			return (this.HasTypeInfo()) ? recordTypes[recordType].FieldNames[fieldIndex] : "";
		}

		public int GetRecordClass() 
		{
			return recordClass;
		}

		public int GetTypeCode() 
		{
			return recordType;
		}

		public String GetTypeName() 
		{
			return (this.HasTypeInfo()) ? recordTypes[recordType].TypeName : "";
		}

		public byte[] GetCurrentField() 
		{
			return this.FormatField(fieldIndex);
		}

		public byte[] GetFieldByName(String _field) 
		{
			// Matching ignores case, so "port" finds SRV field 2.
			string[] _names = recordTypes[recordType].FieldNames;
			for (int i=0; i<_names.Length; ++i)
			{
				if (BufferUtil.EqualsIgnoreCase(_field, _names[i]))
				{
					return this.FormatField(i);
				}
			}
			throw new EngineException(221, "No such field exists for this record type.");
		}

		public byte[] FormatField(int _n) 
		{
			// Reuses the buffer when it already holds field _n. An empty result never counts as
			// cached, so such a field is decoded again on every call.
			if (this.buffer.GetLength() == 0 || this.bufferedField != _n) 
			{
				this.buffer.Clear();
				this.bufferedField = _n;
				// Each case reads the fields before _n into the buffer only to learn where the
				// next one starts; every step clears the buffer, so just field _n remains when the
				// switch breaks.
				int offset = dataOffset;
				switch (recordType)
				{
					case 1: //A
						// Four bytes as dotted decimal, e.g. C0 00 02 01 gives 192.0.2.1.
						this.buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
						this.buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
						this.buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
						this.buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff)));
						break;
					case 2:  //NS
					case 3:  //MD
					case 4:  //MF
					case 5:  //CNAME
					case 7:  //MB
					case 8:  //MG
					case 9:  //MR
					case 12: //PTR
					case 19: //X25
					case 20: //ISDN
					case 39: //DNAME
						// Types whose only field is one domain name.
						offset = ReadDomainName(data, offset, buffer);
						break;
					case 28: //AAAA
						byte[] _shorthold = BufferUtil.ToBytes(":");
						byte[] _doubleholder = BufferUtil.ToBytes("::");

						// Walks the 16 bytes as eight 16-bit groups written in hex, collapsing the
						// first run of zero groups into "::".
						for (int _maxshorts=offset+16; offset<_maxshorts; offset+=2)
						{
							// After six zero groups the buffer holds just "::", and the last four
							// bytes are written as dotted decimal: twelve zero bytes then C0 00 02
							// 01 give ::192.0.2.1.
							if ((offset == (_maxshorts - 4)) && (buffer.GetLength() == 2))
							{
								buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
								buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
								buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
								buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff)));
							}
							else
							{
							
								// A zero group is compressed only while there is no "::" yet or
								// the "::" is still at the end, meaning the current run is the
								// first one; zero groups after that are written in hex like any
								// other.
								if (BufferUtil.ReadInt(data, offset, 2) == 0 && (buffer.LastIndexOf(_doubleholder) < 0 || buffer.LastIndexOf(_doubleholder) == buffer.GetLength() - 2))
								{
									if (buffer.GetLength() == 0)
									{
										buffer.Append(_doubleholder);
									}
									else
									{
										if (buffer.LastIndexOf(_doubleholder) == (buffer.GetLength() - 2))
										{
											// Still inside the run, so the group is dropped; the
											// loop step still advances offset by 2.
											continue;
										}
										if (buffer.LastIndexOf(_shorthold) == (buffer.GetLength() - 1))
										{
											// The previous group ended with ":", so one more ":"
											// makes "::"; "2001:db8:" followed by a zero group
											// becomes "2001:db8::".
											buffer.Append(_shorthold);
										}
										else
										{
											buffer.Append(_doubleholder);
										}
									}
								}
								else
								{
									int value = BufferUtil.ReadInt(data, offset, 2);
									string hexrep = BufferUtil.ToHex(value);
									buffer.AppendText(hexrep);
									// No separator after the eighth group.
									if (offset < (_maxshorts - 2))
									{
										buffer.Append(_shorthold);
									}
								}
							}
						}

						break;
					case 6: //SOA
						// SOA order is MNAME, RNAME, then five 32-bit integers.
						offset = ReadDomainName(data, offset, buffer);
						if (_n == 0) break;
						
						offset = ReadDomainName(data, offset, buffer);
						if (_n == 1) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 4)));
						offset += 4;
						if (_n == 2) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 4)));
						offset += 4;
						if (_n == 3) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 4)));
						offset += 4;
						if (_n == 4) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 4)));
						offset += 4;
						if (_n == 5) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 4)));
						offset += 4;
						break;
					case 16: //TXT
						buffer.Clear();
						// Only the first character-string is returned: a length byte, then that
						// many bytes.
						buffer.Append(BufferUtil.CopyRange(data, offset+1, data[offset]&0xff));
						offset += data[offset] + 1;
						break;
					case 13: //HINFO
						buffer.Clear();
						// CPU then OS, both length-prefixed; the CPU length is needed to find
						// where OS starts.
						buffer.Append(BufferUtil.CopyRange(data, offset+1, data[offset]&0xff));
						offset += (data[offset] & 0xff) + 1;
						if (_n == 0) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.CopyRange(data, offset+1, data[offset]&0xff));
						offset += (data[offset] & 0xff) + 1;
						break;
					case 14:
					case 17:
						// MINFO and RP: two domain names in a row.
						offset = ReadDomainName(data, offset, buffer);
						if (_n == 0) break;
						
						offset = ReadDomainName(data, offset, buffer);
						break;
					case 15:
					case 18:
					case 21:
						// MX, AFSDB and RT: a 16-bit number, then a domain name.
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;
						if (_n == 0) break;
						
						offset = ReadDomainName(data, offset, buffer);
						break;
					case 11:
						// WKS: a four-byte address, a one-byte protocol, then a bitmap.
						buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
						buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
						buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff))).AppendByte((byte)'.');
						buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff)));
						if (_n == 0) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + (data[offset ++]&0xff)));
						
						if (_n == 1) break;
						
						buffer.Clear();
						byte holder = 0x80;
						// Bit x of bitmap byte k, counted from the high bit, stands for number i =
						// 8k + x, and each set bit adds i to a space-separated list; a first byte
						// of 0x60 gives "1 2". Reading stops at the end of the record data or of
						// the array.
						for (int i=0; offset<dataOffset+recordLength && offset<data.Length; ) 
						{
							for (int x=0; x<8; x++, i++) 
							{
								if ((data[offset]&(holder>>x)) != 0) 
								{
									if (buffer.GetLength() > 0) buffer.AppendByte((byte)' ');
									buffer.Append(BufferUtil.ToBytes("" + i));
								}
							}
							offset++;
						}
						break;
					case 33: //SRV
						// SRV: priority, weight and port as 16-bit numbers, then the target name.
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;
						if (_n == 0) break;

						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;						
						if (_n == 1) break;

						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;						
						if (_n == 2) break;

						offset = ReadDomainName(data, offset, buffer);
						break;
					case 35: //NAPTR
						// NAPTR: order and preference as 16-bit numbers, then three
						// character-strings, then the replacement name.
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;
						if (_n == 0) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;
						if (_n == 1) 
							break;
						
						offset = ReadCharacterString(data, offset, buffer);
						if (_n == 2) break;
						
						offset = ReadCharacterString(data, offset, buffer);
						if (_n == 3) break;
						
						offset = ReadCharacterString(data, offset, buffer);
						if (_n == 4) break;
						
						offset = ReadDomainName(data, offset, buffer);
						break;
					case 37: //CERT
						// CERT: 16-bit type, 16-bit key tag, one-byte algorithm, then the
						// certificate.
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;
						if (_n == 0) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 2)));
						offset += 2;
						if (_n == 1) break;
						
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ReadInt(data, offset, 1)));
						offset += 1;
						if (_n == 2) break;
						
						buffer.Clear();
						// The certificate is whatever follows the 5 header bytes: from offset up
						// to, not including, offset + recordLength - 5.
						buffer.AppendRange(data, offset, offset+this.recordLength-5);
						break;
					case 38: //A6
						int _prefixlen = BufferUtil.ReadInt(data, offset, 1);
						buffer.Clear();
						buffer.Append(BufferUtil.ToBytes("" + _prefixlen));
						if (_n == 0) break;
						
						offset ++;
						// Bytes needed for the 128 - prefix bits, rounded up: prefix 64 gives
						// (64+7)/8 = 8 bytes, prefix 0 gives 16.
						int _suffixlen = (128-_prefixlen+7)/8;
						buffer.Clear();
						// The suffix bytes go through ToText instead of being formatted as hex.
						buffer.Append(BufferUtil.ToBytes("" + BufferUtil.ToText(data, offset, _suffixlen)));
						if (_n == 1) break;
						
						offset += _suffixlen;
						// The prefix name comes last, so its end offset is not needed.
						ReadDomainName(data, offset, buffer);
						break;
					default:
						// Reached by types with no decoder here, including NULL, which has a table
						// entry but no fields.
						string _errmsg = "Unknown record type (can't parse fields).";
						throw new EngineException(223, _errmsg);
				}
			}
			return buffer.ToArray();
		}

		public String GetDisplayValue() 
		{
			byte[] _chunk = this.FormatField(fieldIndex);
			// CERT field 3 holds the raw certificate bytes, so it goes through BufferUtil.Encode
			// with mode 8 before becoming text; other fields are converted directly.
			if ((recordType == 37)&&(fieldIndex==3))
				return BufferUtil.ToText(BufferUtil.Encode(8,_chunk));
			return BufferUtil.ToText(_chunk);
		}

		// A character-string (RFC 1035): a length byte and that many bytes; returns the offset past it.
		private static int ReadCharacterString(byte[] data, int i, ByteBuffer output)
		{
			output.Clear();
			output.Append(BufferUtil.CopyRange(data, i + 1, data[i] & 0xff));
			return i + (data[i] & 0xff) + 1;
		}

		private static int ReadDomainName(byte[] data, int i, ByteBuffer output) 
		{
			// Clearing here is what lets the multi-field cases read earlier names into the same
			// buffer and keep only the last one.
			output.Clear();
			return ReadDomainName(data, i, output, true);
		}

		/// <summary>
		/// Appends dot-separated labels starting at i. It returns the offset just past the name
		/// where it began: after its zero byte, or after the first pointer if one was followed.
		/// </summary>
		private static int ReadDomainName(byte[] data, int i, ByteBuffer output, bool recurse) 
		{
			int _end = -1;
			int _jumps = 0;
			while (true)
			{
				// Running off the array ends the name; the result is then the array length unless
				// a pointer was already taken.
				if ((i >= data.Length) || (i<0)) 
					return (_end >= 0) ? _end : data.Length;
				if (data[i] == 0) 
					return (_end >= 0) ? _end : i + 1;
				// Either of the top two bits set is read as a pointer: the low 6 bits and the next
				// byte form the target offset, e.g. C0 0C jumps to 12.
				if ((data[i]&192) != 0) 
				{
					int _indx = 256*(data[i]&0x3f) + data[i + 1];
					// Only the first pointer fixes where the name ends in the record; later jumps
					// don't move the offset handed back to the caller.
					if (_end < 0)
						_end = i + 2;
					// each pointer takes two bytes, so a chain cannot be longer than this without a loop
					if (++_jumps > data.Length / 2)
						return _end;
					i = _indx;
					continue;
				}

				if (output.GetLength() > 0)
				{
					output.AppendByte(46);
				}
				// Copies the label's bytes without its length byte; labels are joined with '.'
				// (byte 46).
				output.AppendRange(data, i + 1, i + 1 + data[i]);
				// With recurse false only one label is read.
				if (!recurse)
					return (_end >= 0) ? _end : i + 1 + data[i];
				i = i + 1 + data[i];
			}
		}
		public override Object Clone()
		{
			// MemberwiseClone is shallow, so the copy shares the answer array and the ByteBuffer
			// of decoded text with this instance.
			return this.MemberwiseClone();
		}
	}
}
