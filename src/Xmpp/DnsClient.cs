/*
 * Finds the mail-exchanger host for an address by sending a DNS MX query and waiting for the
 * matching reply. The constructor picks a DNS server from the system helper or from the registry.
 * Query builds the packet from the part after the last '@' and sends it through the base class.
 * When q() is positive, Query blocks until RaiseResponse clears pendingRequestId or the wait runs
 * out. ParseResponse raises one response event per MX record and leaves the lowest-preference host
 * in result, while the request and pending ids are read and changed under the monitor on fc.
 */
namespace Xmpp
{
	using System;
	using Microsoft.Win32;
	using System.Threading;
	using System.Text;

	internal class DnsClient : DnsClientBase
	{
		private String result = "";
		private String lastQuestion = "";

		/// <summary>
		/// Request id written into the next query, kept in 1..32767 by the 15-bit mask in Query and
		/// by the range check in SetRequestId.
		/// </summary>
		protected internal int CurrentRequestId = 1;
		/// <summary>
		/// Id of the query that Query is waiting on; zero means nothing is pending, which is what
		/// IsIdle reports and what lets a second Query through without the busy error.
		/// </summary>
		private int pendingRequestId = 0;
		private String errorMessage = "";

		private IQueryResponseEvents responseEvents = null;

		public DnsClient(Object parent, Object ctl) : base(parent, ctl)
		{
			if (parent is IQueryResponseEvents)
			{
				responseEvents = (IQueryResponseEvents)parent;
			}

			try
			{
				SetTimeout(53);

				// Under Mono the || short-circuits, so neither the system helper nor either
				// registry key is read; otherwise the system helper is tried first, then the Tcpip
				// key, then the VxD key.
				if ((System.Type.GetType("Mono.Runtime") != null) || ReadDnsServerFromSystem())
				{
					// Short-circuit.
				}
				else if (ReadDnsServerFromRegistry(@"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters"))
				{
					// Short-circuit.
				}
				else
					ReadDnsServerFromRegistry(@"System\CurrentControlSet\Services\VxD\MSTCP");
			}
			catch (EngineException nse)
			{
				
			}
		}
		
		private bool ReadDnsServerFromRegistry(String dnsKey)
		{
			RegistryKey lm = Registry.LocalMachine.OpenSubKey(dnsKey);
			if (lm == null)
				return false;
			// NameServer wins when it is non-empty; DhcpNameServer is only read as a fallback.
			String dnsList = (String)lm.GetValue("NameServer", "");
			if (dnsList.Length == 0)
				dnsList = (String)lm.GetValue("DhcpNameServer", "");
			lm.Close();
			if (dnsList.Length > 0)
			{
				// Entries may be separated by spaces or commas and only the first is used, so a
				// value listing two servers yields the first one.
				String[] dnsListFirst = dnsList.Split(new Char[2] { ' ', ',' });
				SetDnsServer(dnsListFirst[0]);
				return true;
			}
			else
				return false;
		}

		private bool ReadDnsServerFromSystem()
		{
			String dnsServer = nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetDnsServer();
			if (dnsServer != null)
			{
				SetDnsServer(dnsServer);
				return true;
			}
			else
				return false;
		}

		public void Query(String question)
		{
			lock (fc)
			{
				// A null or empty question cancels instead of querying: it clears the state, calls
				// C(false) and returns without sending, which Hangup relies on.
				if (question == null || question.Length == 0)
				{
					result = "";
					errorMessage = "";
					pendingRequestId = 0;
					try
					{
						C(false);
					}
					catch (EngineException nse)
					{
						
					}
					return;
				}
				else
				{
					if (pendingRequestId != 0)
					{
						throw new EngineException(530, "Busy performing current action.");
					}
					// A wait is registered only when q() is positive; otherwise the packet is sent
					// and Query returns at once. pendingRequestId takes the id before the
					// increment below, so it matches the id written into the packet.
					if (q() > 0)
					{
						pendingRequestId = CurrentRequestId;
					}
				}
			}

			result = "";
			errorMessage = "";
			lastQuestion = question;

			byte[] questionBytes = BufferUtil.ToBytes(question);
			// Only the text after the last '@' is queried; with no '@', LastIndexOf gives -1 and
			// start is 0.
			int start = question.LastIndexOf('@') + 1;
			int len;

			byte[] query = new byte[12 + (question.Length - start) + 2 + 4];
			int i = 0;

			//The first two bytes are the RequestId
			query[i++] = (byte)(CurrentRequestId >> 8);
			query[i++] = (byte)(CurrentRequestId & 0xFF);

			//Recursion flags
			query[i++] = 0x01;
			query[i++] = 0x00;

			//QDCOUNT
			query[i++] = 0x00;
			query[i++] = 0x01;

			//ANCOUNT
			query[i++] = 0x00;
			query[i++] = 0x00;

			//NSCOUNT
			query[i++] = 0x00;
			query[i++] = 0x00;

			//ARCOUNT
			query[i++] = 0x00;
			query[i++] = 0x00;

			// Each pass writes one length-prefixed label; when no further dot is found, dot is -1,
			// so start becomes 0 and the loop ends.
			do
			{
				int dot = question.IndexOf('.', start);
				if (dot == -1)
					len = question.Length - start;
				else
					len = dot - start;
				query[i++] = (byte)len;

				TimeHelper.SafeCopy(questionBytes, start, query, i, len);

				i += len;
				start = dot + 1;
			} while (start != 0);

			query[i++] = 0x00;

			query[i++] = 0;
			query[i++] = 15; //15 = MX

			query[i++] = 0;
			query[i++] = 1; // class internet

			// Wraps within 15 bits and skips zero, so 32767 is followed by 1, keeping zero free as
			// the no-pending marker.
			CurrentRequestId++;
			CurrentRequestId &= 0x7FFF;
			if (CurrentRequestId == 0)
				CurrentRequestId++;


			long startTime = TimeHelper.GetUnixTimeMillis();
			try
			{
				if (!b())
				{
					C(true);
				}
				O(query);

				lock (fc)
				{
					// Loops because a wake-up can come before the matching reply; the remaining
					// time is startTime plus q()*fh minus now in milliseconds, and a non-positive
					// value throws 201.
					while (b() && pendingRequestId != 0)
					{
						int dt = (int)((startTime + q() * fh) - TimeHelper.GetUnixTimeMillis());
						if (dt <= 0)
						{
							throw new EngineException(201, "Timeout.");
						}
						WaitForResponse(dt);
					}
				}
			}
			finally
			{
				// Clearing in finally lets the next Query run after a timeout or send failure
				// instead of hitting the busy error.
				lock (fc)
				{
					pendingRequestId = 0;
				}
			}
		}

		internal override void Hangup()
		{
			// Because Query is not virtual, this calls DnsClient.Query even on a DnsResolver,
			// clearing the pending state before the base hangup.
			Query(null);
			base.Hangup();
		}

		public int GetTimeout()
		{
			return eo();
		}

		public void SetTimeout(int mode)
		{
			eC(mode);
		}

		public String GetDnsServer()
		{
			return eW();
		}

		public void SetDnsServer(String address)
		{
			eb(address);
		}

		public bool IsIdle()
		{
			return (pendingRequestId == 0);
		}

		public String GetResult()
		{
			return result;
		}

		public int GetRequestId()
		{
			lock (fc)
			{
				return this.CurrentRequestId;
			}
		}

		public void SetRequestId(int newVal)
		{
			lock (fc)
			{
				if (newVal < 1 || newVal > 32767)
				{
					throw new EngineException(202, "RequestId out of range.");
				}
				this.CurrentRequestId = newVal;
			}
		}

		
		public String GetErrorMessage()
		{
			return errorMessage;
		}

		/// <summary>
		/// Decodes a possibly compressed name into buffer and returns the offset just past it:
		/// after the terminating zero, or two bytes past the first compression pointer. steps caps
		/// the iterations at the packet length so a pointer loop ends, and out-of-range reads
		/// return that pointer end or the packet length.
		/// </summary>
		private int ReadName(byte[] query, int start, StringBuilder buffer)
		{
			if (start >= query.Length)
			{
				return query.Length;
			}
			int end = 0;
			int steps = 0;
			while (query[start] != 0)
			{
				if (++steps > query.Length)
					return ((end > 0) ? end : query.Length);
				if ((query[start] & 0xC0) > 0)
				{
					if (start + 1 >= query.Length)
						return ((end > 0) ? end : query.Length);
					if (end == 0)
						end = start + 2;
					// The pointer target is the low 14 bits; bytes C0 0C point to offset 12, the
					// first question name.
					start = BufferUtil.ReadInt(query, start, 2) & 0x3FFF;
				}
				else
				{
					if (start + 1 + query[start] > query.Length)
						return ((end > 0) ? end : query.Length);
					if (buffer.Length > 0)
						buffer.Append('.');
					buffer.Append(BufferUtil.ToText(query, start + 1, query[start]));
					start += query[start] + 1;
				}
				if (start >= query.Length)
					return ((end > 0) ? end : query.Length);
			}
			return ((end > 0) ? end : start + 1);
		}
		
		public override void ParseResponse(byte[] response, string remoteHost, int remotePort)
		{
			StringBuilder name = new StringBuilder();
			if (response.Length < 12)
			{
				return;
			}
			int id = BufferUtil.ReadInt(response, 0, 2);
			int rcode = (response[3] & 0x0F);
			int start = 12;
			// Bit 0x04 of byte 2 is the authoritative-answer flag of the DNS header, passed on as
			// containsSrv.
			bool containsSrv = (response[2] & 0x04) != 0;
			
			if (rcode != 0)
			{
				switch (rcode)
				{
					case 1: 
						errorMessage = "Format error";
						break;
					case 2: 
						errorMessage = "Server failure";
						break;
					case 3: 
						errorMessage = "Name error";
						break;
					case 4: 
						errorMessage = "Not implemented";
						break;
					case 5: 
						errorMessage = "Refused";
						break;
					default: 
						errorMessage = "Unknown Error";
						break;
				}
				// On an error rcode only the question name is read, and a single response with an
				// empty host and zero preference and TTL is raised.
				start = ReadName(response, start, name);
				RaiseResponse(id, name.ToString(), "", 0, 0, rcode, errorMessage, containsSrv);
			}
			else
			{
				int queryCount = BufferUtil.ReadInt(response, 4, 2);
				int answerCount = BufferUtil.ReadInt(response, 6, 2);
				int authoritativeCount = BufferUtil.ReadInt(response, 8, 2);
				int additionalCount = BufferUtil.ReadInt(response, 10, 2);
				if (answerCount == 0)
				{
					errorMessage = "No mail servers were found.";
					ReadName(response, start, name);
					// An empty answer section is reported with code 100 rather than a DNS rcode.
					RaiseResponse(id, name.ToString(), "", 0, 0, 100, errorMessage, containsSrv);
				}
				else
				{
					for (int i = 0; i < queryCount; i++)
					{
						// The +4 skips each question's type and class fields.
						start = ReadName(response, start, name) + 4; // Just skip past the question
					}

					String toAnswer = "";
					int minPref = 65535;

					for (int i = 0; i < answerCount; i++)
					{
						StringBuilder recordName = new StringBuilder();
						start = ReadName(response, start, recordName);
						int type = BufferUtil.ReadInt(response, start, 2);
						start += 2;
						int rrClass = BufferUtil.ReadInt(response, start, 2);
						start += 2;
						int timeLeft = BufferUtil.ReadInt(response, start, 4);
						start += 4;
						int rdlength = BufferUtil.ReadInt(response, start, 2);
						start += 2;
						// Non-MX records are skipped by the rdlength step below; for MX, RDATA is
						// a 2-byte preference followed by the exchange name.
						if ((type == 15) && (rrClass == 1))	// MX record
						{
							int preference = BufferUtil.ReadInt(response, start, 2);
							StringBuilder mailServer = new StringBuilder();
							ReadName(response, start + 2, mailServer);

							// Strict less-than keeps the first host on ties; with preferences 20
							// then 10, result ends as the 10 host, while every MX record still
							// raises its own response.
							if (preference < minPref)
							{
								minPref = preference;
								toAnswer = mailServer.ToString();
							}
							RaiseResponse(id, name.ToString(), mailServer.ToString(), preference, timeLeft, rcode, "OK", containsSrv);
						}
						start += rdlength;
					}

					result = toAnswer;
					errorMessage = "OK";
				}
			}

		}

		public virtual void RaiseResponse(int requestID, String name, String des, int pre, int ttl, int rcode, String desc, bool containsSrv)
		{
			// Only the reply whose id matches clears the pending id and ends Query's wait; replies
			// with other ids are still forwarded to the listener.
			if (requestID == pendingRequestId)
			{
				pendingRequestId = 0;
				SyncHelper.p(fc);
			}

			if (responseEvents != null)
			{
				responseEvents.FireResponse(requestID, name, des, pre, ttl, rcode, desc, containsSrv);
			}
		}

		public override void FireError(int errorCode, String errorDescription)
		{
			// Any error clears the pending id, whatever the request, so Query's wait loop stops at
			// its next check.
			pendingRequestId = 0;

			if (responseEvents != null)
			{
				responseEvents.FireError(errorCode, errorDescription);
			}
		}
	}
}
