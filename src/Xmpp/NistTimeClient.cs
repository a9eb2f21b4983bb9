using System;
using System.Web;
using System.Security;

#pragma warning disable 1591

namespace Xmpp
{
	internal sealed class NistTimeClient : DnsClientBase
	{
		
		
		protected internal int ProtocolType = (int)(0);
		
		
		private int _mode = (int)(0);
		
		
		private string _lastPrimaryTime = ((string)(""));
		
		
		private string _lastAlternateTime = ((string)(""));
		
		
		private int _timeoutPort = (int)(37);
		
		
		private string _timeoutServer = ((string)("clock.nist.gov"));
		
		
		private bool _returnSecondsFraction = (bool)(false);
		
		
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
			
			Start((int)(2));
		}
		
		
		
		public void GetTime()
		{
			
			Start((int)(1));
		}
		
		
		
		protected internal override string GetConfigValue(ClientOptions m)
		{
			
			bool aa = (bool)(!m.Q("ReturnSecondsFraction"));
			if (!aa)
			{
				
				aa = (bool)(!m.R());
				if (!aa)
				{
					
					return ("" + _returnSecondsFraction);
				}
				
				_returnSecondsFraction = (bool)(m.p());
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
			
			return (bool)(_mode == (int)(0));
		}
		
		
		public void Start(int m)
		{
			
			y(m);
		}
		
		
		private void y(int m)
		{
			
			ByteBuffer aa;
			int ab;
			bool ad = (bool)(m == (int)(0));
			if (ad)
			{
				
				Hangup();
			}
			else
			{
				
				lock (fc)
				{
					
					ad = (bool)(_mode != (int)(0));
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
					
					ad = (bool)(ProtocolType == (int)(1));
					if (ad)
					{
						
						aa.l((byte)(0x1b));
						for (ab = 1; (bool)(ab < (int)(48)); ab = (int)(ab + 1)) aa.l((byte)(0x00));
					}
					else
					{
						
						aa.f(BufferUtil.ToBytes("time?"));
					}
					
					this.C(true);
					O(aa.y());
					lock (fc)
					{
						
						while (_lastPrimaryTime.Length == (int)(0)) eG();
						A();
					}
				}
				finally
				{
					
					_mode = (int)(0);
					C(false);
				}
			}
		}
		
		
		public string GetLocalTime()
		{
			
			return (string)(_lastAlternateTime);
		}
		
		
		public string GetTimeText()
		{
			
			return (string)(_lastPrimaryTime);
		}
		
		
		public int GetPort()
		{
			
			return (int)(_timeoutPort);
		}
		
		
		public void SetPort(int m)
		{
			
			_timeoutPort = m;
		}
		
		
		public string GetHost()
		{
			
			return (string)(_timeoutServer);
		}
		
		
		public void SetHost(string m)
		{
			
			_timeoutServer = m;
		}
		
		
		public int GetProtocol()
		{
			
			return (int)(ProtocolType);
		}
		
		
		public void SetProtocol(int m)
		{
			
			bool aa = (bool)(m < (int)(0) || m > (int)(1));
			if (aa)
			{
				
				throw new EngineException(202, "Invalid Protocol.");
			}
			
			ProtocolType = m;
			
			aa = (bool)(m == (int)(1));
			if (aa)
			{
				
				SetPort((int)(123));
			}
			else
			{
				
				SetPort((int)(37));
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
				
				C(false);
			}
			catch (EngineException)
			{
			}
			int ae = (int)(0);
			int af = (int)(-1);
			long ai;
			long @as;
			double ay;
			System.Globalization.CultureInfo ba;
			System.DateTime bb;
			System.DateTime bd;
			string bk;
			bool bm = (bool)(ProtocolType == (int)(1));
			if (bm)
			{
				
				ae = (int)(40);
				af = (int)(44);
			}
			
			ai = (long)((BufferUtil.ReadInt(m, ae, (int)(4)) & 4294967295L));
			@as = 0L;
			bm = (bool)(af > (int)(0) && m.Length >= af + (int)(4));
			if (bm)
			{
				
				@as = (long)((BufferUtil.ReadInt(m, af, (int)(4)) & 4294967295L));
				ay = (double)(@as / (double)(4294967296.0));
				@as = (long)(((ay + (double)(.00005)) * (double)(10000.0)));
			}
			
			ba = new System.Globalization.CultureInfo("en-US", false);
			bb = new System.DateTime((int)(1900), (int)(1), (int)(1), (int)(0), (int)(0), (int)(0), (int)(0), ba.Calendar);
			bb = bb.AddMilliseconds((double)(ai * 1000L));
			bd = bb.ToLocalTime();
			try
			{
				
				bm = (bool)(_mode == (int)(2));
				if (bm)
				{
					
					nsoftware.Sys.Internal.Public.CSystemTime.SetSystemTime(bd);
				}
			}
			catch (System.Exception ex)
			{
				bk = "Could not set system time: " + EngineException.T(ex);
				d(new EngineException(700, bk));
			}
			
			_lastPrimaryTime = bb.ToString("MM/dd/yyyy HH:mm:ss");
			
			bm = (bool)(_returnSecondsFraction);
			if (bm)
			{
				
				_lastPrimaryTime = _lastPrimaryTime + "." + @as.ToString("d4");
			}
			
			_lastAlternateTime = bd.ToString("MM/dd/yyyy HH:mm:ss");
		}
	}
}
