/*
 * Asks a network time server for the current time and, if requested, sets the local system clock
 * from the reply. GetTime and SetSystemClock start a request in mode 1 or 2, and the busy check
 * and mode change happen under the fc lock. The request sends either a 48-byte packet or the text
 * "time?" and then loops on eG until ParseResponse stores the time string. ParseResponse decodes
 * seconds since 1900 and stores UTC and local text. In mode 2 it also sets the clock. The finally
 * block puts the mode back to 0 so the next call can start.
 */
using System;
using System.Web;
using System.Security;

#pragma warning disable 1591

namespace Xmpp
{
	internal sealed class NistTimeClient : DnsClientBase
	{
		
		
		protected internal int ProtocolType = 0;
		
		
		private int _mode = 0;
		
		
		private string _lastPrimaryTime = "";
		
		
		private string _lastAlternateTime = "";
		
		
		private int _timeoutPort = 37;
		
		
		private string _timeoutServer = "clock.nist.gov";
		
		
		private bool _returnSecondsFraction = false;
		
		
		private IErrorEvents _errorEvents = null;
		
		
		public NistTimeClient(object m, object aa) : 
				base(m, aa)
		{
			
			if (m is IErrorEvents)
			{
				
				_errorEvents = (IErrorEvents)(m);
			}
		}
		
		
		
		public void SetSystemClock()
		{
			
			// Mode 2 makes ParseResponse also set the system clock from the received time.
			Start(2);
		}
		
		
		
		public void GetTime()
		{
			
			Start(1);
		}
		
		
		
		protected internal override string GetConfigValue(ClientOptions m)
		{
			
			// A query returns the current flag as text, such as "True". A plain set stores the new
			// value and returns "". Any other option goes to the base class.
			bool aa = !m.Is("ReturnSecondsFraction");
			if (!aa)
			{
				
				aa = !m.IsQuery();
				if (!aa)
				{
					
					return ("" + _returnSecondsFraction);
				}
				
				_returnSecondsFraction = m.GetBoolValue();
			}
			else
			{
				
				return base.GetConfigValue(m);
			}
			
			return ("");
		}
		
		
		
		internal void ResetState()
		{
			
			_lastPrimaryTime = _lastAlternateTime = "";
			base.U();
		}
		
		
		internal override void Hangup()
		{
			
			lock (fc)
			{
				
				base.Hangup();
				_lastPrimaryTime = _lastAlternateTime = "";
				SyncHelper.p(fc);
			}
		}
		
		
		public bool IsIdle()
		{
			
			return _mode == 0;
		}
		
		
		public void Start(int m)
		{
			
			y(m);
		}
		
		
		private void y(int m)
		{
			
			ByteBuffer aa;
			int ab;
			// Mode 0 hangs up instead of sending a request.
			bool ad = m == 0;
			if (ad)
			{
				
				Hangup();
			}
			else
			{
				
				lock (fc)
				{
					
					// A non-zero mode means a request is still running, so a second call fails
					// instead of overlapping it.
					ad = _mode != 0;
					if (ad)
					{
						
						throw new EngineException(1000, "Control is busy performing current action.");
					}
					
					ResetState();
					_mode = m;
				}
				
				eC(_timeoutPort);
				eb(_timeoutServer);
				aa = new ByteBuffer();
				try
				{
					
					ad = ProtocolType == 1;
					if (ad)
					{
						
						aa.AppendByte(0x1b);
						// The first byte 0x1b is followed by 47 zero bytes, so the packet is 48
						// bytes long.
						for (ab = 1; ab < 48; ab = ab + 1) aa.AppendByte(0x00);
					}
					else
					{
						
						aa.Append(BufferUtil.ToBytes("time?"));
					}
					
					this.C(true);
					O(aa.ToArray());
					// ResetState cleared the primary time above, so the loop ends only when
					// ParseResponse stores a new value.
					lock (fc)
					{
						
						while (_lastPrimaryTime.Length == 0) eG();
						A();
					}
				}
				finally
				{
					
					_mode = 0;
					C(false);
				}
			}
		}
		
		
		public string GetLocalTime()
		{
			
			return _lastAlternateTime;
		}
		
		
		public string GetTimeText()
		{
			
			return _lastPrimaryTime;
		}
		
		
		public int GetPort()
		{
			
			return _timeoutPort;
		}
		
		
		public void SetPort(int m)
		{
			
			_timeoutPort = m;
		}
		
		
		public string GetHost()
		{
			
			return _timeoutServer;
		}
		
		
		public void SetHost(string m)
		{
			
			_timeoutServer = m;
		}
		
		
		public int GetProtocol()
		{
			
			return ProtocolType;
		}
		
		
		public void SetProtocol(int m)
		{
			
			// Only protocols 0 and 1 are accepted. The port is then reset to 123 or 37, which
			// replaces any custom port, so call SetPort afterwards.
			bool aa = m < 0 || m > 1;
			if (aa)
			{
				
				throw new EngineException(202, "Invalid Protocol.");
			}
			
			ProtocolType = m;
			
			aa = m == 1;
			if (aa)
			{
				
				SetPort(123);
			}
			else
			{
				
				SetPort(37);
			}
		}
		
		
		public override void FireError(int m, string aa)
		{
			
			if (_errorEvents != null)
			{
				
				_errorEvents.FireError(m, aa);
			}
		}
		
		
		public override void ParseResponse(byte[] m, string aa, int ab)
		{
			
			try
			{
				
				// Any EngineException from C(false) is swallowed, so the reply is still parsed.
				C(false);
			}
			catch (EngineException)
			{
			}
			int ae = 0;
			int af = -1;
			long ai;
			long @as;
			double ay;
			System.Globalization.CultureInfo ba;
			System.DateTime bb;
			System.DateTime bd;
			string bk;
			bool bm = ProtocolType == 1;
			if (bm)
			{
				
				ae = 40;
				af = 44;
			}
			
			// The mask keeps the 32-bit seconds value unsigned, so large counts do not turn
			// negative.
			ai = (BufferUtil.ReadInt(m, ae, 4) & 4294967295L);
			@as = 0L;
			// The fraction is read only for protocol 1 and only when the reply reaches byte 48.
			bm = af > 0 && m.Length >= af + 4;
			if (bm)
			{
				
				@as = (BufferUtil.ReadInt(m, af, 4) & 4294967295L);
				ay = (double)(@as / (double)(4294967296.0));
				// This scales to ten-thousandths and rounds. For example, 0x80000000 gives 0.5,
				// then 5000.5, which truncates to 5000.
				@as = (long)(((ay + (double)(.00005)) * (double)(10000.0)));
			}
			
			ba = new System.Globalization.CultureInfo("en-US", false);
			bb = new System.DateTime(1900, 1, 1, 0, 0, 0, 0, ba.Calendar);
			bb = bb.AddMilliseconds(ai * 1000L);
			bd = bb.ToLocalTime();
			try
			{
				
				bm = _mode == 2;
				if (bm)
				{
					
					nsoftware.Sys.Internal.Public.CSystemTime.SetSystemTime(bd);
				}
			}
			catch (System.Exception ex)
			{
				bk = "Could not set system time: " + EngineException.T(ex);
				// A failure to set the clock is reported as error 700, and the time strings are
				// still filled in below.
				d(new EngineException(700, bk));
			}
			
			_lastPrimaryTime = bb.ToString("MM/dd/yyyy HH:mm:ss");
			
			bm = _returnSecondsFraction;
			if (bm)
			{
				
				// "d4" pads with zeros, so a fraction of 5 is shown as ".0005".
				_lastPrimaryTime = _lastPrimaryTime + "." + @as.ToString("d4");
			}
			
			_lastAlternateTime = bd.ToString("MM/dd/yyyy HH:mm:ss");
		}
	}
}
