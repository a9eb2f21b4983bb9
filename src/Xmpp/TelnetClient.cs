/*
 * Decodes an inbound Telnet byte stream and frames outbound Telnet commands, forwarding events to
 * an optional ITelnetEvents sink. OnData runs a byte-by-byte state machine whose state (_State)
 * and pending bytes (_readLineData) both carry over between reads, so a command split across two
 * packets is still recognized. Plain text goes out through OnDataIn, option requests through OnDo,
 * OnDont, OnWill and OnWont, other commands through OnCommand, and subnegotiation payloads through
 * OnSubOption. When binary mode is on, incoming bytes skip the decoder and go straight out as
 * data.
 */
namespace Xmpp {
  internal sealed class TelnetClient : IReplyProvider {
    /// <summary>
    /// 1 is text, 2 follows an IAC, 3 is inside a subnegotiation, 4 follows an IAC inside one, and
    /// 5 to 8 wait for the option byte of DO, DONT, WILL or WONT.
    /// </summary>
    private int _State = 1;
    private bool _SendBinary = false;
    /// <summary>
    /// Shared by text and subnegotiation bytes. Because the buffer is flushed on every IAC, a
    /// subnegotiation always starts with it empty.
    /// </summary>
    private ByteBuffer _readLineData = new ByteBuffer();
    private ITelnetEvents asyncobj = null;

    public TelnetClient(object i, object callbackobj) : base(i, callbackobj) {
      if(i is ITelnetEvents) {
        asyncobj = (ITelnetEvents)i;
      }

      try {
        // The default port value 23 is passed on here. An EngineException from that call is
        // ignored so construction still completes.
        int port = 23;
        eb(port);
      } catch(EngineException) {}
    }

    public void Connect(string aValue) {
      ef(aValue);
      es(true);
    }

    public void WriteBytes(byte[] i, int start, int end) {
      this.w(i, start, end);
    }

    /// <summary>
    /// Each command goes out as three bytes: 255, the command, then the option. SendDo, SendDont,
    /// SendWill and SendWont use 253, 254, 251 and 252, the same values OnData decodes.
    /// </summary>
    public void SendTelnetCommand(byte aCommand, byte aOption) {
      byte[] lad = new byte[3];
      lad[0] = 255;
      lad[1] = aCommand;
      lad[2] = aOption;
      eD(lad);
    }

    /// <summary>
    /// Turns binary mode on or off. While it is on, OnData forwards incoming bytes without decoding
    /// them.
    /// </summary>
    public void SetBuffering(bool i) {
      _SendBinary = i;
    }

    public bool IsBuffering() {
      return _SendBinary;
    }

    public void WriteAllBytes(byte[] i) {
      // The whole array is sent with SocketFlags.OutOfBand, that is, as urgent TCP data.
      this.w(i, 0, i.Length, System.Net.Sockets.SocketFlags.OutOfBand);
    }

    public void SendEscapedByte(int b) {
      byte[] lg = new byte[2];
      lg[0] = 255;
      lg[1] = (byte)b;
      eD(lg);
    }

    public void SendDo(int b) {
      SendTelnetCommand(253, (byte)b);
    }
    
    public void SendDont(int b) {
      SendTelnetCommand(254, (byte)b);
    }

    public void SendWill(int b) {
      SendTelnetCommand(251, (byte)b);
    }

    public void SendWont(int b) {
      SendTelnetCommand(252, (byte)b);
    }

    public void SendSubOption(byte[] content) {
      SendSubNegotiation(content, 0, content.Length);
    }

    /// <summary>
    /// The payload is written exactly as given, between the two-byte markers 255 250 and 255 240.
    /// </summary>
    public void SendSubNegotiation(byte[] content, int offset, int length) {
      byte[] lo = new byte[2];
      lo[0] = 255;
      lo[1] = 250;
      eD(lo);
      this.w(content, offset, length);
      byte[] la = new byte[2];
      la[0] = 255;
      la[1] = 240;
      eD(la);
    }

    private void FlushData() {
      if(_readLineData.GetLength() > 0) {
        this.OnDataIn(_readLineData.ToArray());
        _readLineData.Clear();
      }
    }

    public override void OnData(byte[] aData, bool eol) {
      int i = 0;
      while (i < aData.Length) {
        // This is checked on every byte, so if a sink callback turns binary mode on, the rest of
        // the current read goes out undecoded.
        if(_SendBinary) {
          _readLineData.AppendRange(aData, i, aData.Length);
          FlushData();
          return;
        }
        
        byte nb = aData[i];
        switch(_State) {
          case 1: /* Telnet Text */
            if(nb == 255) {
              _State = 2;
            } else  {
              _readLineData.AppendByte(nb);
            }
            break;
          case 2: /* Telnet IAC Character */
            // Two 255 bytes in a row are an escaped literal 255 data byte.
            if(nb == 255) {
              _readLineData.AppendByte(255);
              _State = 1;
            } else {
              // Buffered text is flushed before any command so data and command events stay in
              // order. For example, 'h','i',255,251,1 raises DataIn with "hi" and then OnWill(1).
              FlushData();
              if(nb == 253) {
                _State = 5;
              } else if(nb == 254) {
                _State = 6;
              } else if(nb == 251) {
                _State = 7;
              } else if(nb == 252) {
                _State = 8;
              } else if(nb == 250) {
                _State = 3;
              } else {
                this.OnCommand(nb);
                _State = 1;
              }
            }
            break;
          case 5: /* Telnet Do Option */
            OnDo(nb);
            _State = 1;
            break;
          case 6: /* Telnet Dont Option */
            OnDont(nb);
            _State = 1;
            break;
          case 7: /* Telnet Will Option */
            OnWill(nb);
            _State = 1;
            break;
          case 8: /* Telnet Wont Option */
            OnWont(nb);
            _State = 1;
            break;
          case 3: /* Telnet SubOption */
            if(nb == 255) {
              _State = 4;
            } else {
              _readLineData.AppendByte(nb);
            }
            break;
          case 4: /* Telnet SubOption IAC Character */
            // Inside a subnegotiation, 255 255 is a literal 255. 255 240 ends it and hands the
            // payload to OnSubOption, with an empty payload raising nothing. Any other byte
            // reports error 4001 and drops the rest of this read.
            if(nb == 255) {
              _readLineData.AppendByte(255);
              _State = 3;
            } else if(nb == 240) {
              if(_readLineData.GetLength() > 0) {
                OnSubOption(_readLineData.ToArray());
                _readLineData.Clear();
              }
              _State = 1;
            } else {
              J(new EngineException(4001, "Invalid server response."));
              return;
            }
            break;
        }
        i++;
      }
      // Sub-option bytes wait for the IAC SE that may come in a later read.
      if(_State != 3 && _State != 4) FlushData();
    }

    public void OnCommand(int command) {
      if(asyncobj != null) {
        asyncobj.FireCommand(command);
      }
    }

    public override void OnConnected(int iConnectionId, string sDescription) {
      if(asyncobj != null) {
        asyncobj.FireConnected(iConnectionId, sDescription);
      }
    }

    public override void OnConnectionStatus(string sLocalHost, int iLocalPort, string sRemoteHost, string sRemoteHostIP) {
      if(asyncobj != null) {
        asyncobj.FireConnectionStatus(sLocalHost, iLocalPort, sRemoteHost);
      }
    }

    public override void OnDisconnected(int iConnectionId, string sDescription) {
      if(asyncobj != null) {
        asyncobj.FireDisconnected(iConnectionId, sDescription);
      }
    }

    public void OnDataIn(byte[] data) {
      if(asyncobj != null) {
        asyncobj.FireDataIn(data);
      }
    }

    public void OnDo(int option) {
      if(asyncobj != null) {
        asyncobj.FireDo(option);
      }
    }

    public void OnDont(int option) {
      if(asyncobj != null) {
        asyncobj.FireDont(option);
      }
    }

    public override void FireError(int errorCode, string description) {
      if(asyncobj != null) {
        asyncobj.FireError(errorCode, description);
      }
    }

    public override void OnReadyToSend() {
      base.OnReadyToSend();
      if(asyncobj != null) {
        asyncobj.FireReadyToSend();
      }
    }

    public void OnSubOption(byte[] data) {
      if(asyncobj != null) {
        asyncobj.FireSubOption(data);
      }
    }

    public void OnWill(int option) {
      if(asyncobj != null) {
        asyncobj.FireWill(option);
      }
    }

    public void OnWont(int option) {
      if(asyncobj != null) {
        asyncobj.FireWont(option);
      }
    }
  }
}
