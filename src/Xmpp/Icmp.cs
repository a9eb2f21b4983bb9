/*
 * Sends and receives ICMP messages either over a raw socket or, for echo requests, through native
 * IcmpCreateFile/IcmpSendEcho wrappers chosen by two boolean options. On the socket path,
 * SendPacket and SendIcmpMessage put the stored type and code in front of the caller's payload,
 * compute the Internet checksum (with a 40-byte pseudo-header when vo is set) and pass the message
 * to the base class. ReceivePacket strips headers, checks the checksum and forwards results
 * through RaiseDataIn to the IRawDataEvents sink. On the library path, SendEchoViaDll runs
 * SendEchoWorker on a pool thread or inline, then turns each reply record into a DataIn event.
 * Options set before a socket exists are kept in fields and pushed to the socket later by
 * ApplyOptions.
 */
#pragma warning disable CS0105
#pragma warning disable CS0108
#pragma warning disable CS0162

using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Web;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using nsoftware.Sys.Internal.Public;

using Xmpp;


namespace Xmpp {
    internal class IcmpSocket : ComponentActivity {
    /*      PROPERTIES       */
  

        private byte messageType = 0;          /*<summary>Contains the parsed value for the ICMP message type header field</summary>*/
        private byte messageCode = 0;          /*<summary>Contains the parsed value for the ICMP message code header field</summary>*/
        /// <summary>
        /// This flag and useIphlpDll switch sending to the native echo path; when both are set, the
        /// helper-library variant wins in CreateIcmpHandle and SendEchoWorker.
        /// </summary>
        private bool useIcmpDll = false;
        private bool useIphlpDll = false;

        /// <summary>
        /// Stays IntPtr.Zero until CreateIcmpHandle succeeds in library mode; SendEchoViaDll
        /// refuses to send while it is zero.
        /// </summary>
        private IntPtr icmpHandle = IntPtr.Zero; // only for ICMPDLL
        /*<summary>Set when a packet arrives after the last send.</summary>*/
        private bool replyReceived = false;
        /// <summary>
        /// Cached value, returned as is by GetMulticastTtl when there is no socket or reading the
        /// option throws.
        /// </summary>
        private int multicastTtl = 0;
        private WaitCallback sendCallback = null;
        /*<summary>Specified if threads are used.</summary>*/
        private bool useThreads = true;
        /*<summary>If true, causes the lower layer protocol to receive all packets on the network, regardless of destination.</summary>*/
        private bool receiveAll = false;
        
        /// <summary>
        /// Stays null when the constructor receives an object that is not IRawDataEvents, in which
        /// case DataIn and Error events are dropped.
        /// </summary>
        private IRawDataEvents dataEvents = null;

        /// <summary>
        /// These status values are compared with icmp_echo_reply.Status and, for IP_REQ_TIMED_OUT,
        /// with the last native error after a failed send.
        /// </summary>
        private const int IP_DEST_NET_UNREACHABLE = 11002;
        private const int IP_DEST_HOST_UNREACHABLE = 11003;
        private const int IP_DEST_PROT_UNREACHABLE = 11004;
        private const int IP_DEST_PORT_UNREACHABLE = 11005;
        private const int IP_REQ_TIMED_OUT = 11010;
        private const int IP_TTL_EXPIRED_TRANSIT = 11013;
        private const int IP_TTL_EXPIRED_REASSEM = 11014;

	/*      CONSTRUCTORS       */

        public IcmpSocket(Object events, Object owner) : base(owner) {
            if (events is IRawDataEvents) dataEvents = (IRawDataEvents) events;
            // Built once so every threaded echo queues the same delegate.
            sendCallback = new WaitCallback(this.SendEchoWorker);
        }
    /*      PROPERTY ACCESSORS       */

        protected bool GetUseIcmpDll() {
            return this.useIcmpDll;
        }
        protected void SetUseIcmpDll(bool value) {
            this.useIcmpDll = value;
            // Turning the option on also calls W(60); turning it off leaves W untouched.
            if (this.useIcmpDll) W(60);
        }
        protected bool GetUseIphlpDll() {
            return this.useIphlpDll;
        }
        protected void SetUseIphlpDll(bool value) {
            this.useIphlpDll = value;
            if (this.useIphlpDll) W(60);
        }

        internal bool GetReceiveAll() {
            return this.receiveAll;
        }
        internal void SetReceiveAll(bool value) {
            try {
                if (this.wb != null) {
                    // The ioctl input is a 4-byte little-endian integer, 1 to enable and 0 to
                    // disable.
                    byte[] optionIn = value == false 
                        ? new byte[] {0, 0, 0, 0} 
                        : new byte[] {1, 0, 0, 0};
                    // With no socket yet, only the field is updated; ApplyOptions later passes the
                    // stored value back through this method.
                    int retVal = this.wb.IOControl(IOControlCode.ReceiveAll, optionIn, IEngineAccess.X);
                }
                // The field changes only after the ioctl succeeds, so a failure leaves the
                // previous value and surfaces as error 202.
                this.receiveAll = value;
            }
            catch (Exception ex) {
                String msg = "Could not set ReceiveAll: " + EngineException.T(ex);
                throw new EngineException(202, msg);
            }
        }

        protected virtual int GetSendTimeout() {
            return (this.q() * fh);
        }


    /*      METHODS       */

        protected internal override string GetConfigValue(ClientOptions setting) {
            // Each branch returns the current value as a string for a query, otherwise applies the
            // new value and falls through to return an empty string; unmatched settings go to the
            // base class.
            if (setting.Is("")) {
                    if (setting.IsQuery()) return "" + this.GetUseIcmpDll();
                    this.SetUseIcmpDll(setting.GetBoolValue());
            } else if(setting.Is("")) {
                    if (setting.IsQuery()) return "" + this.GetUseIphlpDll();
                    this.SetUseIphlpDll(setting.GetBoolValue());
            } else if(setting.Is("IcmpDllTimeout") || setting.Is("IphlpDllTimeout")) {
                    // Both timeout names read and write the same q()/W() pair, so they cannot hold
                    // different values.
                    if (setting.IsQuery()) return "" + this.q();
                    this.W(setting.GetIntValue());
            } else if(setting.Is("MaxMessageSize")) {
                    if (setting.IsQuery()) return "" + this.GetMaxMessageSize();
                    this.SetMaxMessageSize(setting.GetIntValue());
            } else if(setting.Is("MulticastTTL")) {
                    if (setting.IsQuery()) return "" + this.GetMulticastTtl();
                    this.SetMulticastTtl(setting.GetIntValue());
            } else if(setting.Is("UseThreads")) {
                    if (setting.IsQuery()) return "" + this.useThreads;
                    this.useThreads = setting.GetBoolValue();
            } else if(setting.Is("ReceiveAll")) {
                if (setting.IsQuery()) return "" + this.GetReceiveAll();
                this.SetReceiveAll(setting.GetBoolValue());
            } else return base.GetConfigValue(setting);
            return "";
        }
        private UInt16 ComputeChecksum(byte[] data, int offset, int length, byte[] pseudoHeader) {
            // Number of 16-bit words rounded up, e.g. length 9 gives 4 + 1 = 5 words, the last one
            // padded with a zero byte.
            int wordCount = (length / 2) + (length % 2);
            UInt16[] words = new UInt16[wordCount];
            int index = 0;
            int headerLength = 0;
            if (pseudoHeader != null) {
                headerLength = pseudoHeader.Length;
                // The pseudo-header words are summed first, so the array is resized to hold them
                // ahead of the data words.
                words = new UInt16[wordCount + (pseudoHeader.Length / 2)];
                for (int headerPos = 0; index < (headerLength / 2); headerPos += 2) {
                    words[index] = BitConverter.ToUInt16(pseudoHeader, headerPos);
                    index++;
                }
            }
            int dataPos = 0;
            // The bound continues from the pseudo-header index, so this loop reads only the whole
            // data words; dataPos tracks the byte position within the data range.
            for (; index < ((headerLength / 2) + (length / 2)); dataPos += 2) {
                words[index] = BitConverter.ToUInt16(data, dataPos + offset);
                index++;
            }
            // An odd trailing byte is paired with zero; e.g. length 9 leaves dataPos at 8 and word
            // 4 is built from data[offset+8] and 0.
            if (dataPos < length) {
                words[index] = BitConverter.ToUInt16(new byte[] { data[dataPos + offset], 0 }, 0);
            }
            int sum = 0;
            for (int i = 0; i < words.Length; i++){
                // Words are read in host byte order; the one's complement sum does not depend on
                // byte order, so writing the result back with BitConverter gives the correct
                // network-order field.
                sum += Convert.ToInt32(words[i]);
            }
            // Folds the carries above 16 bits into the low half twice, because the first fold can
            // itself carry; the complement of the folded sum is the checksum.
            sum = (sum >> 16) + (sum & 0xFFFF);
            sum += (sum >> 16);
            return (UInt16)~sum;
        }

        internal void SetMessageType(int value) {
            messageType = (byte)value;
        }
        internal int GetMessageType() {
            return this.messageType;
        }
        internal void SetMessageCode(int value) {
            messageCode = (byte)value;
        }
        internal int GetMessageCode() {
            return this.messageCode;
        }

        protected override SocketType GetSocketType() {return SocketType.Raw;}
        protected override ProtocolType GetProtocolType() {
            // When vo is set the socket is opened for ICMPv6, otherwise for ICMP.
            return ((vo == false)
                    ? ProtocolType.Icmp
                    : ProtocolType.IcmpV6);
        }
        protected override void ResolveRemoteEndPoint() {
            // The endpoint is built once from wh and the remote port; an existing wi is kept as
            // is.
            if (wi == null) {
                if (wh == null) throw new EngineException(102, "The RemoteHost address is invalid.");
                wi = new IPEndPoint(wh, GetRemotePort());
            }
        }
        protected override void CreateIcmpHandle() {
            if ((this.GetUseIcmpDll() || this.GetUseIphlpDll())) {
                // An existing handle is reused; the helper-library variant is chosen when both
                // options are set.
                if (this.icmpHandle == IntPtr.Zero) this.icmpHandle = (GetUseIphlpDll()) ? CIPHLPDLL.IcmpCreateFile() : CICMPDLL.IcmpCreateFile();
                if (this.icmpHandle == IntPtr.Zero) {
                    String msg = "Can't create ICMP handle: " + NSSystem.FormatLastError();
                    throw new EngineException(0, msg);
                }
            }
            else base.CreateIcmpHandle();
        }
        protected override void CloseIcmpHandle() {
            if ((this.GetUseIcmpDll() || this.GetUseIphlpDll())) {
                // The close function follows the current option, and the handle is reset to zero
                // afterwards so a second call does nothing.
                if (this.icmpHandle != IntPtr.Zero){
                    if(GetUseIphlpDll()){
                        CIPHLPDLL.IcmpCloseHandle(this.icmpHandle);
                    } else{
                        CICMPDLL.IcmpCloseHandle(this.icmpHandle);
                    }
                }
                this.icmpHandle = IntPtr.Zero;
            }
            else base.CloseIcmpHandle();
        }

    /*      I/O      */

        internal override void SendPacket(byte[] buffer, int offset, int length) {
            // Null or empty input is ignored silently instead of raising an error.
            if ((buffer == null) || (length == 0)) return;
            lock(fc) {
                this.replyReceived = false;
                // The reply wait is used only on the socket path and only when q() is positive;
                // library sends already block inside SendEchoViaDll.
                bool asyncSend = ((q() > 0) && ((this.GetUseIcmpDll() || this.GetUseIphlpDll()) == false));
                if (asyncSend) U();
                SendIcmpMessage(buffer, offset, length);
                while (asyncSend == true && this.replyReceived == false && b()) eG();
            }
        }
        internal void SendIcmpMessage(byte[] buffer, int offset, int length) {
            if ((buffer == null) || (length == 0)) return;
            lock (fc) {
                if (this.GetUseIcmpDll() || this.GetUseIphlpDll()) {
                    // IcmpSendEcho is called with an IPv4 address as an int, so library mode
                    // rejects vo outright.
                    if (vo) throw new EngineException(702, "IPv6 is not supported when the UseICMPDLL configuration is set to true.");
                    SendEchoViaDll(buffer, offset, length);
                    return;
                }
                if (b() == false) throw new EngineException(109, "Control must be Active for this operation.");
                // The limit is the raw base size S(), not GetMaxMessageSize, which is 20 smaller.
                if (length > base.S()) throw new EngineException(118, "Message can't be longer than MaxMessageSize.");

                byte[] pseudoHdr = null;
                // Four header bytes (type, code, checksum) precede the payload, and the total is
                // padded to even; e.g. length 5 gives 9, padded to 10 bytes with a trailing zero
                // that is also sent.
                int payloadLen = length + 4;
                if (((payloadLen % 2) == 1)) { 
                    payloadLen = payloadLen + 1;
                }

                byte[] messageBytes = new byte[payloadLen];
                if (vo) {
                    pseudoHdr = new byte[40];
                    byte[] addrBytes = null;
                    // The source address comes from the bound local endpoint, falling back to wc
                    // when the socket is not yet bound.
                    if (wb.LocalEndPoint != null){
                        IPEndPoint localEp = (IPEndPoint)wb.LocalEndPoint;
                        addrBytes = localEp.Address.GetAddressBytes();
                    } else {
                        addrBytes = wc.GetAddressBytes();
                    }
                    System.Array.Copy(addrBytes, 0, pseudoHdr, 0, addrBytes.Length);

                    addrBytes = wh.GetAddressBytes();
                    System.Array.Copy(addrBytes, 0, pseudoHdr, 16, addrBytes.Length);
                    
                    // The pseudo-header ends with the message length and the next-header value 58
                    // as big-endian 32-bit fields at offsets 32 and 36.
                    BufferUtil.WriteBigEndian(messageBytes.Length, pseudoHdr, 32, 4);

                    BufferUtil.WriteBigEndian(58, pseudoHdr, 36, 4);
                }
                messageBytes[0] = messageType;
                messageBytes[1] = messageCode;
                
                // The checksum field must be zero while the checksum is computed; the result then
                // overwrites these two bytes.
                System.Array.Copy(BitConverter.GetBytes((UInt16)0), 0, messageBytes, 2, 2);
                System.Array.Copy(buffer, offset, messageBytes, 4, length);
                UInt16 checksum = ComputeChecksum(messageBytes, 0, messageBytes.Length, pseudoHdr);
                byte[] checksumBytes = BitConverter.GetBytes(checksum);
                System.Array.Copy(checksumBytes, 0, messageBytes, 2, 2);

                base.SendPacket(messageBytes, 0, messageBytes.Length);
            }
        }
        private void SendEchoViaDll(byte[] buffer, int offset, int length) {
            // This check runs before the handle and size checks, so an unresolved host is reported
            // first.
            if (wh == null) throw new EngineException(102, "The RemoteHost address is invalid.");
            if (this.icmpHandle == IntPtr.Zero) throw new EngineException(109, "Control must be Active for this operation.");
            if (length > GetMaxMessageSize()) throw new EngineException(118, "Message can't be longer than MaxMessageSize.");
            EchoRequest ip = new EchoRequest();
            ip.Payload = BufferUtil.CopyRange(buffer, offset, length);
            ip.IpOptions = new ip_option_information();
            // A non-positive TTL is sent as 255.
            ip.IpOptions.Ttl = (byte)((this.GetTimeToLive() > 0 ? this.GetTimeToLive() : 0xff) & 0xFF);
            ip.IpOptions.Tos = this.messageType;
            ip.IpOptions.Flags = 0;
            ip.IpOptions.OptionsSize = 0;
            ip.IpOptions.OptionsData = IntPtr.Zero;            
            if (fd == false) {
                U();
            }
            // The reply buffer holds as many bytes as the maximum message size; it is freed on the
            // error path, on a timed-out status and after the reply loop.
            ip.ReplyBufferSize = GetMaxMessageSize();
            ip.ReplyBuffer = NSSystem.AllocHLocal(ip.ReplyBufferSize);
            ip.IsDone = false;
            if (useThreads == true) {
                lock(fc) {
                    // The worker runs on a pool thread while this thread calls eG until the worker
                    // sets IsDone; the worker always sets IsDone in its finally block.
                    System.Threading.ThreadPool.QueueUserWorkItem(sendCallback, ip);
                    while (ip.IsDone == false) eG();
                    this.A();
                }
            }
            else this.SendEchoWorker(ip);
            if (ip.Error != null) {
                NSSystem.FreeHLocal(ref ip.ReplyBuffer);
                throw ip.Error;
            }
            // Reply records lie back to back in the buffer, so the pointer advances by the
            // marshalled size of icmp_echo_reply per record.
            long iptr = ip.ReplyBuffer.ToInt64();
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(icmp_echo_reply));
            for (int i = 0; i < ip.ReplyCount; i++) {
                icmp_echo_reply reply = (icmp_echo_reply)Marshal.PtrToStructure((System.IntPtr)iptr, typeof(icmp_echo_reply));
                int replyType = 0;

                // Unreachable statuses are reported as type 3 and TTL-expired statuses as type 11;
                // any other status keeps type 0, and a timed-out status ends processing without
                // raising an event.
                switch (reply.Status){
                    case IP_DEST_NET_UNREACHABLE:
                    case IP_DEST_HOST_UNREACHABLE:
                    case IP_DEST_PROT_UNREACHABLE:
                    case IP_DEST_PORT_UNREACHABLE:
                        replyType = 3;
                        break;
                    case IP_REQ_TIMED_OUT:
                        NSSystem.FreeHLocal(ref ip.ReplyBuffer);
                        return;
                    case IP_TTL_EXPIRED_TRANSIT:
                    case IP_TTL_EXPIRED_REASSEM:
                        replyType = 11;
                        break;
                }
                byte[] dataBytes = NSSystem.PtrToByteArray(reply.Data, reply.DataSize);
                // r receives the reply data length before the event is raised.
                r(dataBytes.Length);
                // Library replies always report code 0 and an invalid checksum flag, because no
                // ICMP header is available to verify.
                RaiseDataIn(replyType, 0, dataBytes, false, new IPAddress((uint)reply.Address).ToString());
                iptr += size;
            }
            NSSystem.FreeHLocal(ref ip.ReplyBuffer);
        }
       
        private void SendEchoWorker(object state) {
            EchoRequest ip = (EchoRequest)state;
            if (ip == null) return;
            // Results are reset before the call so a reused request does not carry old values.
            ip.IsDone = false;
            ip.ReplyCount = 0;
            ip.Error = null;
            // The last error is cleared so a zero reply count can be attributed to this call
            // alone.
            NSSystem.ClearLastError();
            try {
                lock(fc) {
                    if (GetUseIphlpDll()) {
                        ip.ReplyCount = CIPHLPDLL.IcmpSendEcho(this.icmpHandle,  (int)this.wh.Address, ip.Payload, (short) ip.Payload.Length, ref ip.IpOptions, ip.ReplyBuffer, ip.ReplyBufferSize, GetSendTimeout());
                    }
                    else {
                        ip.ReplyCount = CICMPDLL.IcmpSendEcho(this.icmpHandle,  (int)this.wh.Address, ip.Payload, (short) ip.Payload.Length, ref ip.IpOptions, ip.ReplyBuffer, ip.ReplyBufferSize, GetSendTimeout());
                    }
                }
            }
            catch (Exception ex) {
                ip.Error = ex;
            } finally {
                // A zero reply count always sets Error, replacing any exception caught above: a
                // native timeout becomes error 201 and anything else error 700.
                if (ip.ReplyCount == 0) {
                    int errCode = NSSystem.GetLastError();
                    if (errCode == IP_REQ_TIMED_OUT) ip.Error = new EngineException(201, "Timeout.");
                    else ip.Error = new EngineException(700, NSSystem.FormatLastError());
                }
                // Set last, so the waiting thread reads ReplyCount and Error only after they are
                // final.
                ip.IsDone = true;

            }
        }
        internal void SetMaxMessageSize(int value) {
            // The cap keeps value + 20 within 65536; e.g. setting 70000 stores 65536 and
            // GetMaxMessageSize then returns 65516.
            if (value > 65516) value = 65516;
            this.x(value + 20);
        }
        internal int GetMaxMessageSize() {
            return base.S() - 20;
        }

        internal override int GetTimeToLive() {
            if (wb != null) {
                try { 
                    // A failed socket read is ignored and the cached vp is returned.
                    vp = (int)this.wb.GetSocketOption(((vo == false) ? SocketOptionLevel.IP : SocketOptionLevel.IPv6), SocketOptionName.ReuseAddress);
                }
                catch {}
            }
            return this.vp;
        }
        internal override void SetTimeToLive(int value) {
            // The cache stores 255 for non-positive values, but the socket is updated only when
            // one exists and the value is non-zero.
            vp = (value > 0 ? value : 0xff);
            if ((this.wb == null || value == 0) == false)
            {
                try
                {
                    this.wb.SetSocketOption(((vo == false) ? SocketOptionLevel.IP : SocketOptionLevel.IPv6), SocketOptionName.ReuseAddress, value);
                }
                catch (Exception ex)
                {
                    throw new EngineException(700, "Could not set TimeToLive [" + ex.ToString() + "].");
                }
            }
        }
        private int GetMulticastTtl() {
            if (wb != null) {
                try {
                    this.multicastTtl = (int)this.wb.GetSocketOption(((vo == false) ? SocketOptionLevel.IP : SocketOptionLevel.IPv6), SocketOptionName.MulticastTimeToLive);
                }
                catch {}
            }
            return this.multicastTtl;
        }
        private void SetMulticastTtl(int value) {
            // Non-positive values are cached as 1, while the socket is updated only when one
            // exists and the value is non-zero.
            multicastTtl = (value > 0 ? value : 1);
            if ((this.wb == null || value == 0) == false)
            {
                try
                {
                    this.wb.SetSocketOption(((vo == false) ? SocketOptionLevel.IP : SocketOptionLevel.IPv6), SocketOptionName.MulticastTimeToLive, value);
                }
                catch (Exception ex)
                {
                    throw new EngineException(700, "Could not set Multicast TimeToLive [" + ex.ToString() + "].");
                }
            }
        }
        protected override void ApplyOptions() {
            try {
                // Stored options are replayed onto the newly created socket; if either fails, the
                // multicast value is re-read from the socket and the failure is not passed on.
                this.SetReceiveAll(receiveAll);
                this.SetMulticastTtl(multicastTtl);
            } catch {
              multicastTtl = this.GetMulticastTtl();
            }
            base.ApplyOptions();
        }

        public override void ReceivePacket(byte[] packet, String remoteAddress, int length) {
            // Any incoming packet ends the reply wait in SendPacket, whatever its type or source.
            this.replyReceived = true;
            if (vo) {
                // In this branch the packet starts directly with the ICMPv6 header, so type and
                // code are bytes 0 and 1 and the data follows a 4-byte header.
                int type = packet[0];
                int code = packet[1];
                int headerLen = 4;
                byte[] data = new byte[packet.Length - headerLen];
                System.Array.Copy(packet, headerLen, data, 0, data.Length);
                UInt16 checksum = BitConverter.ToUInt16(packet, 2);
                // The checksum field is zeroed in the caller's buffer before the checksum is
                // recomputed, so the packet is modified in place.
                System.Array.Copy(BitConverter.GetBytes((UInt16) 0), 0, packet, 2, 2);
                byte[] pseudoHdr = new byte[40];
                // For an incoming message the remote host is the source, so its address goes first
                // in the pseudo-header and the local address second, the reverse of the send path.
                byte[] addrBytes = System.Net.IPAddress.Parse(remoteAddress).GetAddressBytes();
                System.Array.Copy(addrBytes, 0, pseudoHdr, 0, addrBytes.Length);
                if (wb.LocalEndPoint != null) {
                    IPEndPoint localEp = (IPEndPoint)wb.LocalEndPoint;
                    addrBytes = localEp.Address.GetAddressBytes();
                }
                else {
                    addrBytes = wc.GetAddressBytes();
                }
                System.Array.Copy(addrBytes, 0, pseudoHdr, 16, addrBytes.Length);
                BufferUtil.WriteBigEndian(packet.Length, pseudoHdr, 32, 4);
                BufferUtil.WriteBigEndian(58, pseudoHdr, 36, 4);
                UInt16 calculatedChecksum = ComputeChecksum(packet, 0, packet.Length, pseudoHdr);
                this.RaiseDataIn(type, code, data, checksum == calculatedChecksum, remoteAddress);
            }
            else {
                // The IPv4 packet begins with a 20-byte IP header that is skipped; nothing is
                // raised when no ICMP bytes remain.
                int icmpLen = packet.Length - 20;
                if (icmpLen <= 0) return;
                // ICMP messages of 1 to 7 bytes are reported through FireError as error 119
                // instead of being delivered.
                if (icmpLen < 8) {
                    EngineException ex = new EngineException(119, "Message too short.");
                    FireError(ex.e(), ex.f());
                } else {
                    UInt16 checksum = BitConverter.ToUInt16(packet, 22);
                    System.Array.Copy(BitConverter.GetBytes((UInt16) 0), 0, packet, 22, 2);
                    // The checksum covers only the ICMP part starting at offset 20; an odd length
                    // is padded inside ComputeChecksum.
                    UInt16 calculatedChecksum = ComputeChecksum(packet, 20, icmpLen, null);
                    int type = packet[20];
                    int code = packet[21];
                    int headerLen = 4;
                    byte[] data = new byte[icmpLen - headerLen];
                    // The data after the 4-byte header includes the rest of the 8-byte ICMP
                    // header, such as identifier and sequence fields.
                    System.Array.Copy(packet, 20 + headerLen, data, 0, data.Length);
                    this.RaiseDataIn(type, code, data, checksum == calculatedChecksum, remoteAddress);
                }
            }
        }
        
        public virtual void RaiseDataIn(int type, int code, byte[] data, bool checksumValid, String remoteAddress) {
            // The event is raised only when an event sink exists and o is null; otherwise the data
            // is dropped.
            if (dataEvents != null && this.o == null) {
                dataEvents.FireDataIn(type, code, data, (checksumValid ? 1 : 0), remoteAddress);
            }
        }
        public override void FireError(int code, String description) {
            if (dataEvents != null) {
                dataEvents.FireError(code, description);
            }
        }
	} // class
} // end namespace

namespace Xmpp {
    /// <summary>
    /// Passed between SendEchoViaDll and SendEchoWorker: the caller fills the payload, options and
    /// reply buffer, and the worker sets ReplyCount, Error and finally IsDone.
    /// </summary>
    internal sealed class EchoRequest {
        public ip_option_information IpOptions;
        public bool IsDone = false;
        public int ReplyCount = 0;
        public byte[] Payload = new Byte[0];
        public IntPtr ReplyBuffer = IntPtr.Zero;
        public int ReplyBufferSize = 0;

        public Exception Error = null;

        public EchoRequest() {}
    }
} // end namespace
