/*
 * Sends a DNS query of any configured type over UDP or TCP and parses the whole reply into three
 * record lists: answers, authority and additional. SendQuery builds the packet, and OpenConnection
 * and SendPacket choose between UDP through the base class and TCP through TcpMessageHandler. When
 * q() is positive, SendQuery waits until ParseResponse has set statusText. ParseResponse fills
 * status, statusText and records, appends to protocolLog when logging is on and notifies the
 * listener. In ConnectionMode 0 it repeats a truncated query over TCP, and the processing flag
 * keeps a new query from resetting the lists while a reply is being reported.
 */
namespace Xmpp
{
	using System;
	using System.Text;

	internal sealed class DnsResolver : DnsClient
	{
		private String question = "";
		/// <summary>
		/// Record type to request; 100 asks for a reverse lookup, which is sent as type 12 (PTR).
		/// </summary>
		private int queryType = 1;
		private bool recursionDesired = true;

		private int nextRecord = 1;
		/// <summary>
		/// Index into records used by GetRecordValue: 0 answers, 1 authority, 2 additional.
		/// </summary>
		private int recordSource = 0;
		/// <summary>
		/// rcode of the last reply, or 100 when it held no answer or authority records.
		/// </summary>
		private int status = 0;
		private String statusText = "";
		private ByteBuffer packet = new ByteBuffer();
		private ObjectList[] records = new ObjectList[3];
		/// <summary>
		/// True from just before NotifyResponse until ParseResponse's finally block, so SendQuery's
		/// wait loops hold off while a reply is being reported.
		/// </summary>
		private bool processing = false;
		private bool logEnabled = false;
		private StringBuilder protocolLog = new StringBuilder();

		private TcpMessageHandler tcpHandler = null;
		private ISyncRootSetter tcpConnection = null;
		
		private IResponseEvents responseEvents = null;

		private bool useTcp = false;
		/// <summary>
		/// Set through the ConnectionMode option: 2 always uses TCP, 0 starts on UDP and switches
		/// to TCP when a reply has the truncation bit, and other values stay on UDP.
		/// </summary>
		private int connectionMode = 1;

		public DnsResolver(Object parent, Object ctl) : base(parent, ctl)
		{
			// The TCP connection and its handler are wired to each other: the handler frames
			// outgoing messages and passes incoming data back to ParseResponse.
			tcpConnection = new ISyncRootSetter(null, ctl);
			tcpHandler = new TcpMessageHandler(this, tcpConnection);
			tcpConnection.SetEventSink(tcpHandler);

			if (parent is IResponseEvents)
			{
				responseEvents = (IResponseEvents)parent;
			}
			for (int i = 0; i < records.Length; i++)
				records[i] = new ObjectList();

			SetRecursionDesired(true);
			Reset();
			
			
			try
			{
				h(true);
			}
			catch (EngineException nse)
			{
				
			}
		}
		
		/// <summary>
		/// Clears per-query state; the log is emptied only while logging is on, so earlier log text
		/// is kept when logging is off.
		/// </summary>
		private void Reset()
		{
			status = 0;
			statusText = "";
			nextRecord = 1;

			for (int i = 0; i < records.Length; i++)
				records[i].Clear();

			if (logEnabled)
			{
				protocolLog.Length = 0;
			}
		}

		public void ApplyDnsServer(String server)
		{
			if (this.b())
				C(false);
			SetDnsServer(server);
		}

		public ObjectList GetCurrentRecordSection()
		{
			return records[recordSource];
		}

		/// <summary>
		/// Reads a named field of one record from the section chosen by SetRecordSource; the index
		/// must lie in 0..Size()-1 or error 220 is thrown.
		/// </summary>
		public String GetRecordValue(int index, String field)
		{
			ObjectList section = GetCurrentRecordSection();
			if (index < 0 || index >= section.Size())
			{
				String msg = "Invalid record index (out of range).";
				throw new EngineException(220, msg);
			}
			return BufferUtil.ToText(((DnsRecord)section.GetItem(index)).GetFieldByName(field));
		}

		public void SetQueryType(int value)
		{
			queryType = value;
		}

		public int GetQueryType()
		{
			return queryType;
		}

		public void SetRecursionDesired(bool value)
		{
			recursionDesired = value;
		}

		public bool GetRecursionDesired()
		{
			return recursionDesired;
		}

		/// <summary>
		/// Returns status, the last reply's rcode or 100.
		/// </summary>
		public int GetTimeout()
		{
			return status;
		}

		public String GetStatus()
		{
			return statusText;
		}

		public int GetRecordSource()
		{
			return recordSource;
		}

		public void SetRecordSource(int source)
		{
			if (source < 0 || source > 2)
			{
				String msg = "Invalid record source.";
				throw new EngineException(222, msg);
			}
			recordSource = source;
		}

		/// <summary>
		/// Hangup runs DnsClient.Query(null) and then the base hangup; the TCP connection is
		/// disconnected only when this query used TCP and NA() is true.
		/// </summary>
		public void Disconnect()
		{
			Hangup();
			if (useTcp && tcpConnection.NA())
			{
				tcpConnection.Disconnect();
			}
		}

		internal override void WaitForResponse(int dtoMs)
		{
			base.WaitForResponse(dtoMs);
			tcpConnection.F(dtoMs);
		}

		private void OpenConnection()
		{
			tcpConnection.d(null);
			if (useTcp)
			{
				// For TCP the connection gets q(), the server from eW() (what GetDnsServer
				// returns) and eo() (what DnsClient.GetTimeout returns) before a(true, true); this
				// class's own GetTimeout returns status, so the base calls are used directly.
				if (!tcpConnection.NA())
				{
					tcpConnection.W(q());
					tcpConnection.ef(this.eW());
					tcpConnection.eb(this.eo());
					tcpConnection.a(true, true);
				}
			}
			else if (!b())
			{
				C(true);
			}
		}
		
		private void CloseConnection()
		{
			C(false);
			tcpConnection.a(false, true);
		} 

		private void SendQuery(String questionText)	
		{
			lock (fc)
			{
				// A reply that is still being reported must finish before Reset clears the lists
				// it filled.
				while (processing)
				{
					eG();
				}

				Reset();
					
				question = BufferUtil.NotNull(questionText);

				// A null or empty question runs CloseConnection and returns without sending.
				if (question.Length == 0)
				{
					CloseConnection();
					return;
				}
				else if (base.GetDnsServer().Length == 0)
				{
					String msg = "Could not determine DNS Server address. Please supply in DNSServer property.";
					throw new EngineException(224, msg);
				}

				OpenConnection();
					
				int q = queryType;

				// A reverse lookup turns the address into its in-addr.arpa or ip6.arpa name and
				// asks for PTR.
				if (queryType == 100)
				{
					question = BuildReverseName(question);
					q = 12;
				}

				ByteBuffer query = new ByteBuffer();

				// Writes the 12-byte header: the id, a flags byte that is 1 only when recursion is
				// desired, a zero byte, QDCOUNT 1, and zero answer, authority and additional
				// counts.
				query.AppendByte((byte)((base.CurrentRequestId & 0xFF00) >> 8));
				query.AppendByte((byte)((base.CurrentRequestId & 0x00FF)));

				query.AppendByte((byte)(recursionDesired ? 1 : 0));
				query.AppendByte(0);
				query.AppendByte(0);
				query.AppendByte(1);

				query.AppendByte(0);
				query.AppendByte(0);

				query.AppendByte(0);
				query.AppendByte(0);

				query.AppendByte(0);
				query.AppendByte(0);

				int current = 0;
				byte[] question_b = BufferUtil.ToBytes(question);
				// Splits on dots into length-prefixed labels, and AppendRange takes an end index.
				// "example.com" gives 7 "example" 3 "com"; a trailing dot adds no empty label,
				// because the loop stops once current reaches the end.
				while (true) 
				{
					int temp = current;
					while (current < question_b.Length && question_b[current] != '.')
						current++;

					query.AppendByte((byte)(current-temp));

					query.AppendRange(question_b, temp, current);

					if (current < question_b.Length)
						current++;

					if (current >= question_b.Length)
						break;

				}
				query.AppendByte(0);

				query.AppendByte(0);
				// The type goes in the low byte after a zero high byte.
				query.AppendByte((byte)q);

				query.AppendByte(0);
				query.AppendByte(1);

				// Masked to 15 bits, so 32767 becomes 0.
				base.CurrentRequestId ++;
				base.CurrentRequestId &= 0x7FFF;

				Z();

				tcpConnection.Z();
				SendPacket(query.ToArray());

				// Reset empties statusText and ParseResponse sets it to "OK" first, so a non-empty
				// value with processing false means the reply has been handled, even one shorter
				// than 12 bytes.
				if (this.q() > 0)
				{
					while (statusText.Length == 0 || processing)
						eG();
				}
			}
		}

		private void SendPacket(byte[] query)
		{
			if (useTcp)
			{
				tcpHandler.SendMessage(query);
			}
			else
			{
				O(query);
			}
		}

		/// <summary>
		/// useTcp is reset on each public call, so the ConnectionMode 0 switch to TCP lasts only
		/// for the internal resend.
		/// </summary>
		public void Query(String questionText)
		{
			useTcp = false;
			if (connectionMode == 2)
			{
				useTcp = true;
			}

			SendQuery(questionText);
		}
		
		/// <summary>
		/// Tries IPv4 first: four dot-separated tokens are parsed as integers and reversed, so
		/// a.b.c.d gives d.c.b.a.in-addr.arpa. Any exception falls through to IPv6, and if both
		/// attempts fail, error 225 is thrown.
		/// </summary>
		private String BuildReverseName(String ip)
		{
			StringTokenizer tok = new StringTokenizer(ip, ".");
			String addr = "";

			//First try IPv4
			try 
			{
				for (int i = 0; i < 4; i++)
					addr = BufferUtil.ParseInt(tok.NextToken()) + "." + addr;
				addr += "in-addr.arpa";
			}
			catch (Exception ex) 
			{ 
				addr = "";
			}
			if (addr.Length == 0)
			{
				String[] parts = BufferUtil.Split(ip, ":", true, true);
				try 
				{
					int nonEmpty = 0;
					for (int i = 0; i < parts.Length; i++)
						if (parts[i].Length > 0)
							nonEmpty++;

					for (int i = 0; i < parts.Length; i++)
					{
						String part = parts[i];
						if (part.Length == 0)
						{
							if (i == 0 || i == parts.Length - 1)
								continue;

							for (int j = 0; j < 8 - nonEmpty; j++)
								addr = "0.0.0.0." + addr;
						}
						else {
							for (int j = 0; j < 4 - part.Length; j++)
								addr = "0." + addr;
							for (int j = 0; j < part.Length; j++)
								addr = part[j] + "." + addr;
						}
					}
					addr += "ip6.arpa";
				}
				catch (Exception ex) 
				{ 
					addr = "";
				}
			}

			if (addr.Length == 0)
				throw new EngineException(225, "Could not parse address <" + ip + ">.");
			return addr;
		}

		public override void ParseResponse(byte[] response, string remoteHost, int remotePort)
		{
			try
			{
				// Setting statusText first means every exit, including the under-12-byte return,
				// ends SendQuery's wait once processing is false.
				statusText = "OK";
				ByteBuffer iter = new ByteBuffer();
				int loc = 0;

				if (response.Length < 12)
				{
					return;
				}

				Log("Got answer:").Log("\r\n");
				Log("\tHEADER:").Log("\r\n");

				int id = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
				int udp_header_info = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
				// Bit 0x0400 of the flags word is the authoritative-answer flag, passed on as
				// containsSrv.
				int aa_flag = (udp_header_info & 0x0400) >> 10;

				status = (udp_header_info & 0x000F);
				// In mode 0 the truncation bit 0x0200 decides whether the finally block resends
				// over TCP; a TCP reply without the bit clears useTcp again, so each truncated
				// reply causes one resend.
				if (connectionMode == 0)
				{
					if ((udp_header_info & 0x0200) != 0)
					{
						useTcp = true;
					}
					else
					{
						useTcp = false;
					}
				}

				Log("\t\topcode = ").Log(GetOpcodeName((udp_header_info & 0x7800) >> 11));
				Log(", id = ").Log(Convert.ToInt32(id).ToString());
				Log(", rcode = ").Log(GetRcodeName(status));
				Log("\r\n");

				Log("\t\theader flags: ").Log(GetHeaderFlags(udp_header_info));
				Log("\r\n");

				int qdcount = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
				int ancount = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
				int authoritative = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
				int additional = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);

				Log("\t\tquestions = ").Log(Convert.ToInt32(qdcount).ToString());
				Log(", answers = ").Log(Convert.ToInt32(ancount).ToString());
				Log(", authority records = ").Log(Convert.ToInt32(authoritative).ToString());
				Log(", additional = ").Log(Convert.ToInt32(additional).ToString());
				Log("\r\n").Log("\r\n");

				int[] headers = new int[3] {ancount, authoritative, additional};

				packet.SetBytes(response);

				for (int i = 0; i < qdcount; i++)
				{
					// iter is cleared for each question, so only the last question's name reaches
					// NotifyResponse.
					loc = ReadName(packet, loc, iter);
					int qtype = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
					int qclass = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);

					if (i == 0)
					{
						Log("\tQUESTIONS:").Log("\r\n");
					}
					Log("\t\t").Log(iter.GetText()).Log(", type = ").Log(GetRecordTypeName(qtype));
					Log(", class = ").Log(GetClassName(qclass));
					Log("\r\n");
				}

				if (status != 0)
				{
					statusText = GetRcodeName(status);
				}
				// With no answer or authority records, code 100 replaces any rcode, even when
				// additional records exist.
				if (ancount + authoritative == 0)
				{
					status = 100;
					statusText = "No records were found.";
				}

				
				int num = 0;
				for (int i = 0; i < ancount + authoritative + additional; i++)
				{
					// At most 256 records are kept from one reply.
					if (i >= 256)
						break;
					ByteBuffer name = new ByteBuffer();
					loc = ReadName(packet, loc, name);

					int rrtype = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
					long rrclass = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);
					int ttl = ((response[loc++] & 0xff) * 256 * 256 * 256) + ((response[loc++] & 0xff) * 256 * 256) + ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);

					int rdlength = ((response[loc++] & 0xff) * 256) + (response[loc++] & 0xff);

					// Records are filed by position: the first ancount go to list 0, the next
					// authoritative go to list 1, and the rest go to list 2.
					if (i < ancount)
						num = 0;
					else if (i < ancount + authoritative)
						num = 1;
					else if (i < ancount + authoritative + additional)
						num = 2;

					// Each record gets the whole packet plus the RDATA offset and length, and loc
					// then skips past the RDATA.
					records[num].Add(new DnsRecord(response, loc, rdlength, name.GetText(), ttl, rrtype));
					loc += rdlength;
				}

				for (int i = 0; i < 3 && logEnabled; i++)
				{
					if (records[i].Size() <= 0)
						continue;

					if (i == 0)
					{
						Log("\tANSWERS:").Log("\r\n");
					}
					else if (i == 1)
					{
						Log("\tAUTHORITY RECORDS:").Log("\r\n");
					}
					else if (i == 2)
					{
						Log("\tADDITIONAL RECORDS:").Log("\r\n");
					}

					for (int j = 0; j < records[i].Size(); j++)
					{
						this.LogRecord((DnsRecord) records[i].ItemAt(j));
					}
				}
				processing = true;
				NotifyResponse(id, iter.GetText(), status, statusText, (aa_flag != 0));
			}
			finally
			{
				// When q() is positive, a handled reply is followed by CloseConnection, and errors
				// while closing are ignored.
				if (q() > 0 && statusText.Length > 0)
				{
					try
					{
						CloseConnection();
					}
					catch (EngineException nse)
					{
						
					}
				}
				processing = false;

				if (connectionMode == 0 && useTcp)
				{
					try
					{
						// Resends the same question; SendQuery is called directly, so useTcp stays
						// true, and its errors go to d(ex) instead of propagating.
						SendQuery(question);
					}
					catch (EngineException ex) 
					{
						d(ex);
					}
				}

				SyncHelper.p(fc);
			}
		}

		/// <summary>
		/// Clears buffer first, then returns the offset just past the name in the same way as
		/// DnsClient.ReadName.
		/// </summary>
		private int ReadName(ByteBuffer packet, int start, ByteBuffer buffer)
		{
			buffer.Clear();
			return ReadNameParts(packet, start, buffer);
		}

		/// <summary>
		/// end stays -1 until the first compression pointer and then holds the offset after it,
		/// which the caller continues from. steps caps iterations at the packet length so pointer
		/// loops end. A pointer's target is the low 6 bits of its first byte times 256 plus the
		/// second byte, so C0 0C gives 12, and labels are joined with byte 46, a dot.
		/// </summary>
		private int ReadNameParts(ByteBuffer packet, int start, ByteBuffer buffer)
		{	
			int length = packet.GetLength();
			if (start >= length)
				return length;
			
			byte[] packet_b = packet.ToArray();
			int end = -1;
			int steps = 0;
			while (true)
			{
				if (start >= length || ++steps > length)
					return (end >= 0 ? end : length);

				if (packet_b[start] == 0)
					return (end >= 0 ? end : start + 1);

				if ((packet_b[start] & 0xc0) != 0)
				{
					if (start + 1 >= length)
						return (end >= 0 ? end : length);
					int copyFrom = ((packet_b[start] & 0x3f)*256)+(packet_b[start+1] & 0xff);
					if (end < 0)
						end = start + 2;
					start = copyFrom;
				}
				else
				{
					int labelLength = packet_b[start] & 0xff;
					if (start + 1 + labelLength > length)
						return (end >= 0 ? end : length);

					if (buffer.GetLength() > 0)
						buffer.AppendByte(46);
					buffer.AppendRange(packet_b, start+1, start+1+labelLength);
					start = start + 1 + labelLength;
				}
			}
		}

		public void NotifyResponse(int id, String name, int rcode, String desc, bool containsSrv)
		{
			if (responseEvents != null) 
			{
				responseEvents.FireResponse(id, name, rcode, desc, containsSrv);
			}
		}

		public override void FireError(int errorCode, String errorDescription)
		{
			if (responseEvents != null) 
			{
				responseEvents.FireError(errorCode, errorDescription);
			}
		}

		/// <summary>
		/// Handles two options: when queried, DNSProtocolLog returns the log text and
		/// ConnectionMode returns its number. Otherwise each stores the supplied value and returns
		/// "". Any other option goes to the base class.
		/// </summary>
		protected internal override string GetConfigValue(ClientOptions value)
		{
			if (value.Is("DNSProtocolLog"))
			{
				if (value.IsQuery())
				{
					return protocolLog.ToString();
				}
				logEnabled = value.GetBoolValue();
			}
			else if (value.Is("ConnectionMode"))
			{
				if (value.IsQuery())
				{
					return "" + connectionMode;
				}
				connectionMode = value.GetIntValue();
			}
			else
				return base.GetConfigValue(value);

			return "";
		}

		/// <summary>
		/// Appends only while logging is on, and returns this so that calls can be chained.
		/// </summary>
		private DnsResolver Log(String msg)
		{
			if (logEnabled)
			{
				protocolLog.Append(msg);
			}
			return this;
		}

		/// <summary>
		/// Each field is selected with SetFieldIndex before its name and display value are logged.
		/// </summary>
		private DnsResolver LogRecord(DnsRecord record)
		{
			this.Log("\t->\t" + record.GetName()).Log("\r\n");
			this.Log("\t\ttype\t= " + "" + record.GetTypeName()).Log("\r\n");
			this.Log("" + "" + record.GetRecordClass()).Log("\r\n");

			for (int i = 0; i < record.GetFieldCount(); i++)
			{
				record.SetFieldIndex(i);

				this.Log("\t\t" + record.GetFieldName() + "\t= ");
				this.Log(record.GetDisplayValue()).Log("\r\n");
			}

			return this;
		}

		/// <summary>
		/// These lookups feed the protocol log, and GetRcodeName also fills statusText; unlisted
		/// numbers give "UNKNOWN" or "Unknown Error".
		/// </summary>
		private static String GetOpcodeName(int num)
		{
			switch (num)
			{
				case 0: 
					return "QUERY";
				case 1: 
					return "IQUERY";
				case 2: 
					return "STATUS";
				default: 
					return "UNKNOWN";
			}
		}

		private static String GetRcodeName(int num)
		{
			switch (num)
			{
				case 0: 
					return "No error";
				case 1: 
					return "Format error";
				case 2: 
					return "Server failure";
				case 3: 
					return "Name error";
				case 4: 
					return "Not implemented";
				case 5: 
					return "Refused";
				default: 
					return "Unknown Error";
			}
		}

		/// <summary>
		/// Builds a comma-separated flag list from the 16-bit flags word, opening with a word
		/// chosen by bit 0x8000 and ending with a period.
		/// </summary>
		private static String GetHeaderFlags(int v)
		{
			String retval = ((v & 0x8000) != 0 ? "query" : "response");

			if ((v & 0x0400) != 0)
			{
				retval += ", authoritative answer";
			}
			if ((v & 0x0200) != 0)
			{
				retval += ", truncated cation";
			}
			if ((v & 0x0100) != 0)
			{
				retval += ", recursion desired";
			}
			if ((v & 0x0080) != 0)
			{
				retval += ", recursion available";
			}

			return retval + ".";
		}

		private static String GetRecordTypeName(int num)
		{
			switch (num)
			{
				case 1: 
					return "A";
				case 2: 
					return "NS";
				case 3: 
					return "MD";
				case 4: 
					return "MF";
				case 5: 
					return "CNAME";
				case 6: 
					return "SOA";
				case 7: 
					return "MB";
				case 8: 
					return "MG";
				case 9: 
					return "MR";
				case 10: 
					return "NULL";
				case 11: 
					return "WKS";
				case 12: 
					return "PTR";
				case 13: 
					return "HINFO";
				case 14: 
					return "MINFO";
				case 15: 
					return "MX";
				case 16: 
					return "TXT";
				case 17: 
					return "RP";
				case 18: 
					return "AFSDB";
				case 19: 
					return "X25";
				case 20: 
					return "ISDN";
				case 21: 
					return "RT";
				case 28: 
					return "AAAA";
				case 33: 
					return "SRV";
				case 35: 
					return "NAPTR";
				case 37: 
					return "CERT";
				case 38: 
					return "A6";
				case 39: 
					return "DNAME";
				case 252: 
					return "AXFR";
				case 253: 
					return "MAILB";
				case 254: 
					return "MAILA";
				case 255: 
					return "*";

				default: 
					return "UNKNOWN";
			}
		}
		
		private static String GetClassName(int num)
		{
			switch (num)
			{
				case 1: 
					return "IN";
				case 2: 
					return "CS";
				case 3: 
					return "CH";
				case 4: 
					return "HS";
				case 255: 
					return "*";

				default: 
					return "UNKNOWN";
			}
		}
	}
}
