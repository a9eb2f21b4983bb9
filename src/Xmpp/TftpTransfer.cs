using System;
using System.IO;

namespace Xmpp
{

  // performs TFTP downloads and uploads

  internal sealed class TftpTransfer : DnsClientBase  {
    private const byte OpReadRequest = 1;
    private const byte OpWriteRequest = 2;
    private const int OpData = 3;
    private const int OpAck = 4;
    private const int OpError = 5;
    private const int OpOptionAck = 6;

    /// <summary>
    /// 512 is the TFTP default; any other size is requested with a blksize option in the request.
    /// </summary>
    private int blockSize = 512;
    private int currentAction = 0;
    private MessageStream uploadStream = null;
    private MessageStream downloadStream = null;
    private bool closeStreamAfterTransfer = true;
    /// <summary>
    /// Sized to hold the largest allowed block (65464) plus the 4-byte opcode and block-number
    /// header.
    /// </summary>
    private byte[] receiveBuffer = new byte[65468];
    private byte[] sendBuffer = new byte[65468];
    private int sendLength = 0;
    private int receivedLength = 0;
    private int serverPort = 0;
    private ITransferEvents events = null;
    private string localFile = "";
    private string remoteFile = "";
    private int retries = 3;
    private int port = 69;
    private int timeoutSeconds = 5;
    private bool responseReceived = false;
    private int receivedOpcode = 0;
    private int blockNumber = 0;
    private int rollOverNumber = 0;
    private bool sendRolloverOption = false;
    private int transferMode = 0;
    public TftpTransfer(object owner,object context) : base(owner,context)  {
      if (owner is ITransferEvents) {
        events = (ITransferEvents)owner;
      }
      W(60);
    }
    public void Download()  {
      this.StartAction(1);
    }
    public void Upload()  {
      this.StartAction(2);
    }
    // provides access to the outputstream used to save downloaded files
    public void SetDownloadStream(MessageStream stream)  {
      downloadStream = stream;
      if (stream!=null) localFile = "";
    }
    // provides access to the inputstream used to upload files
    public void SetUploadStream(MessageStream stream)  {
      uploadStream = stream;
      if (stream!=null) localFile = "";
    }
    // reads or writes one of the transfer settings
    protected internal override string GetConfigValue(ClientOptions option)  {
      if (option.Is("CloseStreamAfterTransfer")) {
        if (option.IsQuery()) {
          return "" + closeStreamAfterTransfer;
        }
        else {
          closeStreamAfterTransfer = option.GetBoolValue();
        }
      }
      else if (option.Is("TransferMode")) {
        if (option.IsQuery()) {
          return "" + GetTransferMode();
        }
        else {
          this.SetTransferMode(option.GetIntValue());
        }
      }
      else if (option.Is("BlockSize")) {
        if (option.IsQuery()) {
          return "" + GetBlockSize();
        }
        else {
          SetBlockSize(option.GetIntValue());
        }
      }
      else if (option.Is("RollOverNumber")) {
        if (option.IsQuery()) {
          return "" + GetRollOverNumber();
        }
        else {
          SetRollOverNumber(option.GetIntValue());
        }
      }
      else if (option.Is("SendRolloverOption")) {
        if (option.IsQuery()) {
          return "" + GetSendRolloverOption();
        }
        else {
          SetSendRolloverOption(option.GetBoolValue());
        }
      }
      else return base.GetConfigValue(option);

      return "";
    }
    // Get the path of the local file used for the transfer
    public string GetLocalFilePath()  {
      return localFile;
    }
    // Set the path of the local file used for the transfer
    public void SetLocalFilePath(string path)  {
      localFile = BufferUtil.NotNull(path);
      if (localFile.Length!=0) {
        downloadStream=null;
        uploadStream=null;
      }
    }
    // sets the name of the file on the TFTP server
    public void SetRemoteFileName(string name)  {
      remoteFile = name!=null ? name : "";
    }
    // gets the name of the file on the TFTP server
    public string GetRemoteFileName()  {
      return remoteFile;
    }
    // sets the target computer IP address or resolvable name
    public void SetRemoteEndpoint(string host)  {
      eb(host);
    }
    // gets the target computer IP address or resolvable name
    public string GetRemoteEndpoint()  {
      return eW();
    }
    // sets the number of times a packet is sent before giving up
    public void SetRetries(int value)  {
      // Negative values are stored as 0, and with 0 retries a lost reply is never resent before
      // the timeout error.
      retries = value>0 ? value : 0;
    }
    // gets the number of times a packet is sent before giving up
    public int GetRetries()  {
      return retries;
    }
    // sets the wait time in seconds before a packet is sent again
    public void SetTimeoutSeconds(int value)  {
      timeoutSeconds = value;
    }
    // gets the wait time in seconds before a packet is sent again
    public int GetTimeoutSeconds()  {
      return timeoutSeconds;
    }
    // sets the port on the target computer, defaults to port 69
    public void SetPort(int value)  {
      port = value;
    }
    // gets the port on the target computer, defaults to port 69
    public int GetPort()  {
      return port;
    }
    public int GetTransferMode()  {
      return transferMode;
    }
    public void SetTransferMode(int value)  {
      transferMode = value;
    }
    public bool IsIdle()  {
      return currentAction==0;
    }
    public void StartAction(int action)  {
      this.RunTransfer(action);
    }
    // increments the block number; past 0xFFFF it rolls over to the rollover number
    private void NextBlock()  {
      this.blockNumber++;
      // Block numbers travel in two bytes, so after 65535 the count restarts at the rollover
      // number, 0 or 1.
      if (this.blockNumber>65535) {
        this.blockNumber = GetRollOverNumber();
      }
    }
    
    // runs a download (1) or an upload (2); 0 cancels
    private void RunTransfer(int action)  {
      MessageStream localStream;
      MessageStream sourceStream;

      if (action==0) {
        Interrupt();
        return;
      }

      // The busy check and the claim of currentAction happen under one lock, so two calls cannot
      // both start a transfer.
      lock(fc) {
        if (currentAction!=0) {
          throw new EngineException(130,"Busy performing current action.");
        }

        this.U();

        currentAction = action;
      }

      // The request always goes to the configured port first; the server's reply port is adopted
      // later in ParseResponse.
      if (action!=0) {
        SetLocalPort(0);
        eC(port);
        C(true);
      }

      localStream = null;
      sourceStream = null;

      try {
        switch (action) {

          case 1:
            // download file from TFTP server

            if (downloadStream==null) {
              if (localFile.Length==0)  throw new EngineException(126,"A valid local file must be provided for put operations.");

              try {
              localStream = new DelegatingStream(new FileWriteStream(localFile));
              } catch (IOException ex) {
                string emsg = "Cannot open local file: " + EngineException.T(ex);
                throw new EngineException(127,emsg);
              }
            }
            else  localStream = downloadStream;

            // open the file and receive it

            serverPort = 0;

            // the first data block expected is block number 1
            this.blockNumber = 1;

            // send the read request to the remote tftp server
            this.SendRequest(OpReadRequest);

            // the server acknowledged the requested options; acknowledge with block 0
            if (receivedOpcode==OpOptionAck) {
              // An option acknowledgement is answered with ACK 0; SendAck then moves the block
              // number back to 1 for the first data block.
              this.blockNumber = 0;
              SendAck(expectResponse);
            }

            // check the response
            if (receivedOpcode!=OpData)  throw new EngineException(123,"Wrong response from server.");

            lock(fc) {
              // initial downloading started
              RaiseStartTransfer(1);

              RaiseTransfer(1,0,0,IEngineAccess.X);
            }

            while (true) {
              // Data payload length is the packet length minus the 4-byte header; an empty final
              // block gives 0.
              int len = receivedLength-4;
              byte[] data;

              if (localStream!=null) {
                try {
                localStream.Write(receiveBuffer,4,len);
                // When the data is written to a stream the event gets an empty array; otherwise
                // the event carries a copy of the block.
                data = IEngineAccess.X;
                } catch (IOException ex) {
                  string emsg = "Cannot write to local file: " + EngineException.T(ex);
                  throw new EngineException(128,emsg);
                }
              }
              else {
                data = new byte[len];
                TimeHelper.SafeCopy(receiveBuffer,4,data,0,data.Length);
              }

              lock(fc) {
                // Bytes so far assume full earlier blocks: block 3 with 512-byte blocks and 100
                // bytes gives 2*512+100 = 1124.
                RaiseTransfer(1,(blockNumber-1)*GetBlockSize()+len,100,data);
              }

              // a block smaller than the block size is the last one
              if (len<GetBlockSize()) {
                // acknowledge the last block without waiting for a reply
                SendAck(!expectResponse);
                break;
              }
              else {
                SendAck(expectResponse);
                if (receivedOpcode!=OpData) {
                  throw new EngineException(123,"Wrong response from server.");
                }
              }
            }

            lock(fc) {
              RaiseEndTransfer(1);
            }
          break;

          case 2:
            // upload file to TFTP server
            long totalfilesize=0;

            if (uploadStream==null) {

              if (localFile.Length==0) {
                throw new EngineException(126,"A valid local file must be provided for put operations.");
              }

              try {
                sourceStream = new ForwardingStream(new FileReadStream(localFile));
              } catch (IOException ex) {
                string emsg = "Cannot open local file: " + EngineException.T(ex);
                throw new EngineException(127,emsg);
              }
            }
            else  sourceStream = uploadStream;

            try {
              totalfilesize = sourceStream.Available();
            } catch (Exception) { }

            // send the write request
            serverPort = 0;
            this.blockNumber = 0;
            this.SendRequest(OpWriteRequest);

            // check the response - must be an option ack, or an ACK with block 0
            if (receivedOpcode!=OpOptionAck && (receivedOpcode!=OpAck || receiveBuffer[2]*256+receiveBuffer[3]!=0)) {
              throw new EngineException(125,"Invalid server response.");
            }

            lock(fc) {
              // initial uploading started
              RaiseStartTransfer(0);

              RaiseTransfer(0,0,0,IEngineAccess.X);
            }

            sendBuffer[0] = 0x00;
            sendBuffer[1] = OpData;


            // Starting at the full block size makes the loop run at least once, so an empty source
            // still sends one empty block.
            int bytesRead = GetBlockSize();


            // start loop here
            this.blockNumber = 1;
            // The loop stops after the first short block, which tells the server the upload is
            // complete.
            while (bytesRead==GetBlockSize()) {

              sendBuffer[2] = (byte)(this.blockNumber/256);
              sendBuffer[3] = (byte)(this.blockNumber%256);

              // put data into the outgoing packet
              try {
                bytesRead = 0;
                // fill the packet up to the block size or the end of the file
                for (int count; bytesRead!=GetBlockSize() && (count=sourceStream.Read(sendBuffer,4+bytesRead,GetBlockSize()-bytesRead))!=-1; bytesRead+=count) {

                }
              } catch (IOException ex) {
                string emsg = "Cannot read from local file: " + EngineException.T(ex);
                throw new EngineException(129,emsg);
              }

              // packet length is header plus data
              this.sendLength = 4+bytesRead;

              // send the block and wait for its acknowledgement
              SendWithRetry(expectResponse);

              if (receivedOpcode!=OpAck) {
                throw new EngineException(125,"Invalid server response.");
              }

              byte[] data = new byte[bytesRead];
              TimeHelper.SafeCopy(sendBuffer,4,data,0,data.Length);

              lock(fc) {
                // Same progress formula as the download; with no known total size the percentage
                // is reported as 100.
                long bytesSent = (blockNumber-1)*GetBlockSize()+bytesRead;
                RaiseTransfer(0,(int)bytesSent,totalfilesize==0 ? 100 : (int)(100L*bytesSent/totalfilesize),data);
                WaitForResponse(1);
              }

              NextBlock();
            }

            lock(fc) {
              RaiseEndTransfer(0);
            }
          break;
        }
      } finally {
        try {
        // close the local stream if it was opened here or closing was requested
        if ((downloadStream==null || closeStreamAfterTransfer) && localStream!=null) {
          try {
          localStream.Close();
          } catch (IOException ex) {
            string emsg = "Cannot write to local file: " + EngineException.T(ex);
            throw new EngineException(128,emsg);
          }
        }

        // close the source stream if it was opened here or closing was requested
        if ((uploadStream==null || closeStreamAfterTransfer) && sourceStream!=null) {
          try {
          sourceStream.Close();
          } catch (IOException) {
          }
        }
        } finally {

        // indicate closing of the connection
        C(false);

        lock (fc) {
          // reset the action for a new call
          currentAction = 0;

          this.A();
        }
        }
      }
    }
    // add options to the TFTP PDU
    private void AddOption(string name,int value)  {
      byte[] bytes;

      bytes = BufferUtil.ToBytes(name);

      // copy the option name to the end of the packet
      TimeHelper.SafeCopy(bytes,0,sendBuffer,this.sendLength,bytes.Length);

      this.sendLength += bytes.Length;

      // Each option name and value is a zero-terminated string, as TFTP option fields require.
      sendBuffer[this.sendLength++] = 0x00;

      // the option value is sent as text
      bytes = BufferUtil.ToBytes("" + value);

      TimeHelper.SafeCopy(bytes,0,sendBuffer,this.sendLength,bytes.Length);

      this.sendLength += bytes.Length;

      sendBuffer[this.sendLength++] = 0x00;
    }
    // builds and sends a read or write request to the TFTP server
    internal void SendRequest(byte opcode)  {
      byte[] name;
      string mode;
      byte[] modeBytes;

      this.sendLength = 0;

      // opcode in the first two bytes
      sendBuffer[this.sendLength++] = 0x00;
      sendBuffer[this.sendLength++] = opcode;

      // copy the remote file name to the packet buffer
      name = BufferUtil.ToBytes(remoteFile);

      TimeHelper.SafeCopy(name,0,sendBuffer,this.sendLength,name.Length);

      this.sendLength += name.Length;

      // the filename is terminated by a zero byte
      sendBuffer[this.sendLength++] = 0x00;

      // determine the transfer mode
      mode = GetTransferMode()==1 ? "netascii" : "octet";

      modeBytes = BufferUtil.ToBytes(mode);

      TimeHelper.SafeCopy(modeBytes,0,sendBuffer,this.sendLength,modeBytes.Length);

      this.sendLength += modeBytes.Length;

      sendBuffer[this.sendLength++] = 0x00;

      if (512!=GetBlockSize()) {   // see if the size is being changed
        p_blksize();
      }

      if (GetSendRolloverOption()) { // see if rolloveroption is to be set
        AddOption("rollover",GetRollOverNumber());
      }

      // send the request and wait for the reply
      SendWithRetry(expectResponse);

      if (receivedOpcode==OpError) {
        int errorCode = BufferUtil.ReadInt(receiveBuffer,2,2);
        string message;

        message = "Server error. [" + errorCode + "] ";

        // The trailing zero byte of the error text is left out of the message.
        message = message + BufferUtil.ToText(receiveBuffer,4,receivedLength-4-1) + ".";

        throw new EngineException(124,message);
      }
    }
    private void p_blksize()  {
      AddOption("blksize",GetBlockSize());
    }
    // sends an acknowledgement for the current block and moves to the next one
    internal void SendAck(bool waitForReply)  {
      this.sendLength = 0;

      this.sendBuffer[this.sendLength++] = 0x00;
      sendBuffer[this.sendLength++] = OpAck;
      sendBuffer[this.sendLength++] = (byte)(this.blockNumber/256);

      sendBuffer[this.sendLength++] = (byte)(this.blockNumber%256);

      // The block number moves on before the send, so the reply is matched against the next
      // expected block.
      this.NextBlock();

      this.SendWithRetry(waitForReply);

      // Without a wait there is no reply to check for an error.
      if (!waitForReply)  return;

      if (receivedOpcode==OpError) {
        int errorCode = BufferUtil.ReadInt(receiveBuffer,2,2);
        string message;

        message = "Server error. [" + errorCode + "] ";
        message = message + BufferUtil.ToText(receiveBuffer,4,receivedLength-4) + ".";

        throw new EngineException(124,message);
      }
    }
    // sends the packet and, if asked, waits for the reply, resending it after each timeout
    internal void SendWithRetry(bool waitForReply)  {
      int tries;

      long finaltime;

      try {
        tries = retries;
        responseReceived = false;

        L(this.sendBuffer,0,this.sendLength);
        SetAcceptData(true);

        // A reply that arrives during the send itself is taken without waiting.
        if (responseReceived)  this.WaitForResponse(1);

        if (!waitForReply)   return;

        // Each timeout period resends the packet and uses up one retry; running out of retries
        // throws a timeout.
        finaltime = TimeHelper.GetUnixTimeMillis() + timeoutSeconds*1000;

        while (!responseReceived) {
          this.A();

          lock (fc) {
            WaitForResponse(timeoutSeconds*1000+1);
          }

          if (TimeHelper.GetUnixTimeMillis()>=finaltime) {
            if (tries==0)  break;

            L(this.sendBuffer,0,this.sendLength);

            finaltime = TimeHelper.GetUnixTimeMillis()+timeoutSeconds*1000;
            --tries;

          }
        }


        if (!responseReceived) {
          throw new EngineException(201,"Timeout.");
        }
      } finally {
        SetAcceptData(false);
      }
    }
    // handles a reply or an option acknowledgement from the server
    public override void ParseResponse(byte[] packet, string source, int remotePort)  {
      // Packets from any host other than the target are dropped.
      if (!source.Equals(Resolve(eW()).ToString()))  return;

      // Anything larger than a header plus one block is rejected before it can overflow the
      // receive buffer.
      if ((packet.Length>4+GetBlockSize())) {
        FireError(122,"Packet too large.");
        return;
      }

      if (serverPort!=remotePort) {
        // Once a server port is set, packets from other ports of the same host are ignored.
        if (serverPort!=0) {
          return;
        }
        else {
          serverPort = remotePort;

          try {
            eC(serverPort);
          } catch (EngineException) { }
        }
      }

      receivedLength = packet.Length;

      TimeHelper.SafeCopy(packet,0,receiveBuffer,0,receivedLength);

      receivedOpcode = BufferUtil.ReadInt(receiveBuffer,0,2);

      // A reply counts as the awaited one if it is an error, an option acknowledgement, or carries
      // the expected block number.
      responseReceived = ((receivedOpcode==OpError || blockNumber==BufferUtil.ReadInt(receiveBuffer,2,2)) || receivedOpcode==OpOptionAck);

      if (512!=GetBlockSize()) {
        if (receivedOpcode==OpOptionAck) {
          // The option acknowledgement is expected to start with blksize at offset 2, its value
          // starting at offset 10 after the name's zero byte.
          string test = BufferUtil.ToText(receiveBuffer,2,7);

          if (!BufferUtil.EqualsIgnoreCase(test,"blksize")) {
            FireError(131,"Unknown blocksize ack package.");
            return;
          }

          // At most five digits are read, enough for the largest allowed block size of 65464.
          byte[] buffer = new byte[5];

          int length=0;
          for (int i = 0;i<buffer.Length;i++) {
            if (receiveBuffer[10+i]==0x00)   break;
            length++;

            buffer[i] = receiveBuffer[10+i];
          }

          try {
            test = BufferUtil.ToText(buffer,0,length);

            int size = Int32.Parse(test);

            // The server's accepted size replaces the requested one; a value outside 8 to 65464
            // makes SetBlockSize throw and is reported as an error.
            SetBlockSize(size);
          } catch (Exception) {
            FireError(131,"Unknown blocksize number.");
            return;
          }
        }
      }

      if (responseReceived) {
        SetAcceptData(false);
        SyncHelper.p(fc);
      }
    }
    // Interrupt: a running transfer throws 302 at its next wake instead of waiting out the timeout
    internal override void Hangup()  {
      if (currentAction!=0)  d(new EngineException(302,"Interrupted."));
      base.Hangup();
    }
    public void RaiseStartTransfer(int direction)  {
      if (events!=null)  events.FireStartTransfer(direction);
    }
    public void RaiseTransfer(int direction,int bytesTransferred,int percentDone,byte[] text)  {
      if (events!=null)  events.FireTransfer(direction,bytesTransferred,percentDone,text);
    }
    public void RaiseEndTransfer(int direction)  {
      if (events!=null)  events.FireEndTransfer(direction);
    }
    public override void FireError(int errorCode, string description)  {
      if (events!=null)  events.FireError(errorCode,description);
    }
    public int GetBlockSize()  {
      return blockSize;
    }
    public void SetBlockSize(int value)  {
      // 65464 keeps a full packet within the 65468-byte buffers.
      if (value>65464 || value<8) {
        throw new EngineException("Block size must be between " + 8 + " and " + 65464 + " .");
      }
      blockSize = value;
    }
    public int GetRollOverNumber()  {
      return rollOverNumber;
    }
    public void SetRollOverNumber(int value)  {
      if (value!=0 && value!=1) {
        throw new EngineException("RollOverNumber must be 1 or 0 ");
      }
      rollOverNumber = value;
    }
    public bool GetSendRolloverOption()  {
      return sendRolloverOption;
    }
    public void SetSendRolloverOption(bool value)  {
      sendRolloverOption = value;
    }
    /// <summary>
    /// Used as SendAck(expectResponse) to wait for a reply, and negated to send without waiting.
    /// </summary>
    private static bool expectResponse = true;
  }
}
