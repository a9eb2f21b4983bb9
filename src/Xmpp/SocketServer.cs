/*
 * Accepts incoming sockets and runs each one as a connection, and splits the bytes each connection
 * receives into records. SocketServer.AcceptSocket asks the request handler whether to accept a
 * socket. If it does, it wraps the socket in a ClientConnection, copies the server's settings onto
 * it and stores it in Connections under the socket's hash code as text. It then starts the
 * connection on a thread-pool worker. The server's trigger methods forward each connection's
 * events to the IMultiSocketEvents object, when the constructor was given one.
 * SocketConnectionBase keeps received bytes in a ring buffer; ProcessBuffer cuts them into lines,
 * delimited records or sized chunks and passes each to DeliverData. Subclasses supply the socket
 * I/O, and PercentCalculator turns a byte count into a whole percentage.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Collections;
using System.Globalization;
using Xmpp;
using Microsoft.Win32;
namespace Xmpp
{
internal sealed class SocketServer : ServerBase
{
/// <summary>
/// Every connection is closed before the base disposes, but only when value is true and H is false.
/// </summary>
public override void Dispose(bool value)
{
    if ((value && !this.H))
        this.CloseAllConnections();
    base.Dispose(value);
}

// constructor.
public SocketServer(object obj, object param) : base(obj, param) {
  // events stays null unless obj implements IMultiSocketEvents, and then every On* trigger below
  // does nothing.
  bool init = !(obj is IMultiSocketEvents);
  if (!init) {
    this.events = (IMultiSocketEvents)obj;
  }
  this.W(0);
  // When Defaults.W() returns 6 or more, both buffer sizes are set to 16384; otherwise the base
  // values stay.
  init = Defaults.W() < 6;
  if (!init) {
    this.SetInBufferSize(16384);
    this.SetOutBufferSize(16384);
  }
  base.E = false;
  base.a = true;
}

// method wrappers
public void SendText(object connectionID, string data)
{
  // Each wrapper resolves the key through FindConnection, which throws ProtocolException 126 for a
  // key not in Connections, so nothing is sent for an unknown key.
  this.FindConnection(connectionID).SendFile(data);
}

public void SendBytes(object connectionID, byte[] data)
{
  this.FindConnection(connectionID).eD(data);
}

public void SendLine(object connectionID, string data)
{
  // CR LF is appended to the text before it is encoded and sent as bytes.
  this.FindConnection(connectionID).eD(EncodingHelper.e(data + "\r\n"));
}

public void DisconnectClient(object connectionID)
{
  this.FindConnection(connectionID).es(false);
}

public void CloseByKey(string connectionID)
{
  this.FindConnection(connectionID).Interrupt();
}

public void Stop()
{
  this.CloseAllConnections();
}

/// <summary>
/// The shuttingDown flag is tested and set under fc, so a second call made while one is running
/// returns at once. The finally block resets the flag so a later call can run. A ProtocolException
/// raised while turning listening off is ignored, so the connections are still closed.
/// </summary>
public void CloseAllConnections()
{
  lock (this.fc)
  {
    if (this.shuttingDown)
      return;
    this.shuttingDown = true;
    try
    {
      this.SetListening(false);
    }
    catch (ProtocolException)
    {
    }
  }
  try
  {
    // eG is called repeatedly until PendingRemovals holds as many entries as HostInfo.R reports
    // for Connections.
    while (this.PendingRemovals.Size() < HostInfo.R(Connections))
      this.eG();
    // The loop runs over a clone because DropConnection removes entries from Connections while
    // connections close.
    Hashtable hashtable = (Hashtable) this.Connections.Clone();
    IEnumerator enumerator = HostInfo.T(hashtable);
    while (enumerator.MoveNext())
    {
      object key = enumerator.Current;
      // A key may already have been removed by an earlier close in the same loop, or by its own
      // reader thread: the check and the close are made under fc.
      lock (this.fc)
        if (this.Connections.ContainsKey(key))
          this.FindConnection(key).a(false, false);
    }
    // The loop then waits, through eG, until no connections remain; the pending keys refer to
    // removed entries, so they are cleared.
    while (HostInfo.R(Connections) > 0)
      this.eG();
    this.PendingRemovals.Clear();
  }
  finally
  {
    this.shuttingDown = false;
  }
}

// event trigger methods
public void RemoveConnection(object connectionId, int statusCode, string description)
{
    // Unknown keys are ignored. For a known key, status 0 first records the key in
    // PendingRemovals, and the connected event is raised in every case. After a nonzero status the
    // key is dropped from Connections, unless a handler already removed it.
    bool b0 = !this.Connections.ContainsKey(connectionId);
    if (!b0)
        {
        b0 = !(statusCode == 0);
        if (!b0)
            this.PendingRemovals.Add(connectionId);
        this.OnConnected((string) connectionId, statusCode, description);
        b0 = statusCode == 0 || !this.Connections.ContainsKey(connectionId);
        if (!b0)
            this.Connections.Remove(connectionId);
        }
}

public void ReceiveData(object connectionId, byte[] text, bool eol)
{
  this.OnDataIn((string) connectionId, text, eol);
}

public void DropConnection(object connectionId, int statusCode, string description)
{
    // The disconnected event is raised while the key is still present, so handlers can still
    // resolve it. Afterwards the key is removed from PendingRemovals and Connections under fc.
    bool b0 = !this.Connections.ContainsKey(connectionId);
    if (!b0)
        {
        this.OnDisconnected((string) connectionId, statusCode, description);
        lock (this.fc)
            {
            b0 = !this.PendingRemovals.Contains(connectionId);
            if (!b0)
                this.PendingRemovals.RemoveItem(connectionId);
            this.Connections.Remove(connectionId);
            }
        }
}

public void NotifyReadyToSend(object connectionId)
{
  this.OnReadyToSend((string) connectionId);
}

public void ReportError(object connectionId, int errorCode, string description)
{
  this.OnError((string) connectionId, errorCode, description);
}

public override void FireError(int errorCode, string description)
{
  // Server-level errors use connection id "0", so OnError produces a description such as "0:
  // message".
  this.OnError("0", errorCode, description);
}

// property accessor methods.

public byte[] GetReceiveBuffer()
{
  return this.receiveBuffer;
}

public void SetReceiveBuffer(byte[] value)
{
  this.receiveBuffer = value;
}

public bool GetExclusiveMode()
{
  return this.exclusiveMode;
}

public void SetExclusiveMode(bool value)
{
  this.exclusiveMode = value;
}

public int GetPriority()
{
  return this.priority;
}

public void SetPriority(int value)
{
  this.priority = value;
  SocketOptions.mW((value > 0));
}

public int GetLineLength()
{
  return this.lineLength;
}

public void SetLineLength(int value)
{
  this.lineLength = value;
}

public Hashtable GetConnections()
{
  return this.Connections;
}
internal static byte[] SharedBuffer;
/// <summary>
/// Reads and writes through GetMaxConnections and SetMaxConnections take the fc lock.
/// </summary>
protected internal int MaxConnections = 100000;
private bool shuttingDown = false;
/// <summary>
/// Maps each key, the socket's hash code as text, to its ClientConnection.
/// </summary>
public Hashtable Connections = new Hashtable();
/// <summary>
/// Holds the keys whose connected event came with status 0 and that DropConnection has not yet
/// removed.
/// </summary>
public ObjectList PendingRemovals = new ObjectList();
private byte[] receiveBuffer = ClientState.X;
private bool exclusiveMode = false;
private int priority = 0;
/// <summary>
/// Passed to each new connection through er in AcceptSocket; the MaxLineLength and
/// DefaultMaxLineLength options change it.
/// </summary>
private int lineLength = 2048;
private IMultiSocketEvents events = null;

protected internal override bool HasCapacity()
{
  // With the default of 100000, room remains while there are 99999 connections and not at 100000.
  return this.Connections.Count < this.MaxConnections;
}

// protected methods.
protected internal override string GetConfigValue(ClientOptions optvar)
{
  // Queries return the current value as text. Assignments set the value and fall through to the
  // final empty string. Names not handled here go to the base.
  bool init = !optvar.Is("MaxConnections");
  if (!init) {
    init = !optvar.IsQuery();
    if (!init) {
      return "" + this.GetMaxConnections();
    }
    this.SetMaxConnections(optvar.GetIntValue());
  } else {
    init = !optvar.Is("MaxLineLength") && !optvar.Is("DefaultMaxLineLength");
    if (!init) {
      init = !optvar.IsQuery();
      if (!init) {
        return "" + this.GetLineLength();
      }
      this.SetLineLength(optvar.GetIntValue());
    } else {
      init = !optvar.Is("KeepAlive");
      if (!init) {
        init = !optvar.IsQuery();
        if (!init) {
          return "" + this.GetKeepAlive();
        }
        this.SetKeepAlive(optvar.GetBoolValue());
      } else {
        init = !optvar.Is("Linger");
        if (!init) {
          init = !optvar.IsQuery();
          if (!init) {
            return "" + this.GetLinger();
          }
          this.SetLinger(optvar.GetBoolValue());
        } else {
          // RecordLength is handled here only with an index text, which is used as a connection
          // key. The option name or "name=value" is passed to that connection's Config.
          init = !optvar.Is("RecordLength") || BufferUtil.IsNullOrEmpty(optvar.GetIndexText());
          if (!init) {
            ClientConnection tmp = this.FindConnection(optvar.GetIndexText());
            init = !optvar.IsQuery();
            if (!init) {
              return tmp == null ? "" : tmp.Config(optvar.GetName());
            }
            tmp.Config(optvar.GetName() + "=" + optvar.GetValue());
          } else {
            return base.GetConfigValue(optvar);
          }
        }
      }
    }
  }
  return "";
}

// other members

protected internal void RunConnectionWorker(object param)
{
  try {
    // Culture names come from x() and h() and are applied only when non-empty. An exception from
    // an unknown name is swallowed, so the connection still starts.
    bool init = BufferUtil.IsNullOrEmpty(this.x());
    if (!init) {
      System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(this.x());
    }
    init = BufferUtil.IsNullOrEmpty(this.h());
    if (!init) {
      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(this.h());
    }
  } catch { }
  ClientConnection conn = (ClientConnection) param;
  lock (conn.GetSyncRoot()) {
    conn.a(true, false);
  }
}
protected internal override bool AcceptSocket(System.Net.Sockets.Socket s)
{
  // The one-element array lets the request handler change the decision. Its first value is true
  // only while below MaxConnections, and true means accept.
  bool[] cancel = new bool[1]{this.Connections.Count < this.MaxConnections};
  this.OnConnectionRequest(HostInfo.U(s), HostInfo.C(s), cancel);
  if (cancel[0])
  {
    // A hash code of 42 gives the key "42".
    string aKey = "" + s.GetHashCode();
    ClientConnection backConn = this.CreateConnection(s, aKey);
    // The server's current settings are applied before the connection is stored and handed to the
    // thread pool.
    backConn.f(false);
    backConn.W(this.GetPriority());
    backConn.eY(this.GetReceiveBuffer());
    backConn.D(this.GetExclusiveMode());
    backConn.er(this.GetLineLength());
    backConn.SetLinger(this.GetLinger());
    backConn.SetLingerTime(this.GetLingerTime());
    backConn.SetKeepAliveTime(this.GetKeepAliveTime());
    backConn.SetKeepAliveInterval(this.GetKeepAliveInterval());
    backConn.SetKeepAlive(this.GetKeepAlive());
    backConn.SetOutBufferSize(this.GetOutBufferSize());
    backConn.SetInBufferSize(this.GetInBufferSize());
    backConn.x(base.f());
    backConn.SetNoDelay(this.GetNoDelay());
    backConn.E(this.M());
    backConn.Q(this.GetCharset());
    backConn.N(this.h());
    backConn.g(this.x());
    backConn.b(this.l());
    // The connection is stored before its worker is queued, so FindConnection can resolve the key
    // from the worker's events.
    HostInfo.B(this.Connections, aKey, backConn);
    ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.RunConnectionWorker), backConn);
  }
  return cancel[0];
}

protected internal ClientConnection CreateConnection(System.Net.Sockets.Socket ds, string cKey)
{
  ClientConnection conn = new ClientConnection(this, ds, this.fc, cKey);
  return conn;
}

protected internal ClientConnection FindConnection(object cKey)
{
  object conn = null;
  // The lookup is made under fc; a null result from HostInfo.O throws ProtocolException 126.
  lock (this.fc)
    conn = HostInfo.O(Connections, cKey);
  if (conn == null)
    throw new ProtocolException(126, "Invalid connectionID.");
  return (ClientConnection) conn;
}

public void SetMaxConnections(int value)
{
  lock (this.fc)
    this.MaxConnections = value;
}

public int GetMaxConnections()
{
  lock (this.fc)
    return this.MaxConnections;
}

protected internal void OnConnectionRequest(string connectionId, int port, bool[] cancel)
{
  if (this.events != null)
    this.events.FireConnectionRequest(connectionId, port, cancel);
}

protected internal void OnConnected(string connectionId, int statusCode, string description)
{
  if (this.events != null)
    this.events.FireConnected(connectionId, statusCode, description);
}

protected internal void OnDataIn(string connectionId, byte[] text, bool eol)
{
  if (this.events != null)
    this.events.FireDataIn(connectionId, text, eol);
}

protected internal void OnDisconnected(string connectionId, int statusCode, string description)
{
  if (this.events != null)
    this.events.FireDisconnected(connectionId, statusCode, description);
}

public void OnReadyToSend(string connectionId)
{
  if (this.events != null)
    this.events.FireReadyToSend(connectionId);
}

protected internal void OnError(string connectionId, int errorCode, string description)
{
  if (this.events != null)
    this.events.FireError(connectionId, errorCode, connectionId + ": " + description);
}

} // end of class SocketServer.


/// <summary>
/// Gives progress as a whole percentage of Total, starting at -1 until a percentage has been
/// computed.
/// </summary>
internal class PercentCalculator {
internal long Total=0;
private int lastPercent=-1;

// constructor
public PercentCalculator() {
}

public void SetTotal(long value) {
Total=value;
}

internal int GetPercent(long value) {
// When Total or value is zero or negative, the last result is returned unchanged. For Total 400
// and value 150, 100*150/400 gives 37, because integer division truncates.
if (!(Total<=0 || value<=0)) {
lastPercent= (int) (100L*value / Total);
}
return lastPercent;
}
}
/// <summary>
/// Holds the receive ring buffer and its parsing state; the five virtual members that throw
/// NotSupportedException here must be overridden before they are called.
/// </summary>
internal abstract class SocketConnectionBase : ClientState {
private int waitMode;
private bool suspended;
protected ConfigurableBase Owner=null;
protected System.Net.Sockets.Socket CurrentSocket=null;
protected System.Net.Sockets.Socket ConnectedSocket=null;
protected bool NonBlocking=false;
protected bool Blocking=true;
protected int ChunkSize=0;
protected bool AutoProcess=true;
/// <summary>
/// ReadOffset marks the start of unconsumed bytes and WriteOffset their end. ScanPosition is how
/// far parsing has looked. Equal Read and Write offsets mean empty, so one slot always stays
/// unused.
/// </summary>
protected byte[] RingBuffer=null;
protected int ReadOffset=0;
protected int ScanPosition=0;
protected int WriteOffset=0;
/// <summary>
/// State 1 means connected for IsConnected. CommitRead sets 2 after a zero-length read, unless
/// State is 0.
/// </summary>
protected int State=0;
protected bool DataReceived=false;
protected bool Closed=false;
protected System.Threading.Thread WorkerThread=null;
protected ProtocolException PendingError=null;
protected bool CloseRequested=false;
protected bool ShutdownPending=false;
protected bool ReceiveEnabled=true;
private bool sendingEnabled=false;
private bool draining=false;
private bool blocked=false;
private int readLimit=2048;
private int sendLimit=0;
/// <summary>
/// Holds 13 or 10 after ReadLine ends a line on CR or LF, or -1; ProcessBuffer uses it to skip the
/// LF of a CR LF pair.
/// </summary>
private int lastTerminator=-1;
/// <summary>
/// These fields, with windowStart and LastReset, feed GetCurrentRate.
/// </summary>
protected long BytesInWindow=0;
private long rateLimit=0;
private long windowStart=0;
protected long LastReset=0;
private bool processing=false;
private byte[] delimiter= ClientState.X;

// constructor
public SocketConnectionBase(ConfigurableBase owner, System.Net.Sockets.Socket socket, object syncRoot) : base(syncRoot) {
Owner=owner;
ConnectedSocket=socket;
RingBuffer=new byte[65537];
}

public void ReplaceSocket(object socket) {
// Close(false, false) resets the state and raises OnFailed when a socket is set.
this.Close(false, false);
CurrentSocket=null;
ConnectedSocket= (System.Net.Sockets.Socket) socket;
}

public object GetCurrentSocket() {
return CurrentSocket;
}

public void SetAutoProcess(bool value) {
lock (fc) {
AutoProcess=value;
// Turning AutoProcess on at once parses bytes that are already buffered, under fc.
if (value) {
Process();
}
}
}

public bool GetSendingEnabled() {
return sendingEnabled;
}

public void SetSendingEnabled(bool value) {
sendingEnabled=value;
}

public bool GetDraining() {
return draining;
}

public void SetDraining(bool value) {
draining=value;
}

public bool GetBlocked() {
return blocked;
}

public void SetBlocked(bool value) {
lock (fc) {
blocked=value;
if (AutoProcess) {
Process();
}
}
}

public byte[] GetDelimiter() {
lock (fc) {
return delimiter;
}
}

public void SetDelimiter(byte[] value) {
lock (fc) {
delimiter=value;
if (AutoProcess) {
Process();
}
}
}

public int GetReadLimit() {
lock (fc) {
return readLimit;
}
}

public void SetReadLimit(int value) {
lock (fc) {
// The limit is clamped to 65536, the most bytes the 65537-slot ring can hold.
if (!(value<RingBuffer.Length)) value=RingBuffer.Length-1;
readLimit=value;
if (AutoProcess) {
Process();
}
}
}

public int GetSendLimit() {
lock ( fc ) {
return sendLimit;
}
}

public void SetSendLimit(int value) {
lock (fc) {
sendLimit=value;
if (AutoProcess) {
Process();
}
}
}

public bool GetCloseRequested() {
return CloseRequested;
}

public void SetCloseRequested(bool value) {
// Setting CloseRequested always clears ShutdownPending.
ShutdownPending=false;
CloseRequested=value;
}

public int GetChunkSize() {
return ChunkSize;
}

public bool IsSuspended() {
return suspended;
}

public void SetSuspended(bool value) {
suspended=value;
}

public long GetRateLimit() {
return rateLimit;
}

public void SetRateLimit(long value) {
rateLimit=value;
}

public bool IsReceiveEnabled() {
return ReceiveEnabled;
}

public void SetReceiveEnabled(bool value) {
ReceiveEnabled=value;
}

public void WriteAll(byte [] data) {
this.WriteBuffer(data, 0, data.Length);
}

public void WriteBuffer(byte [] data, int offset, int count) {
lock (fc) {
// Fails with ProtocolException 1117 when no socket is set, then sends with flags 1 and the
// Blocking setting.
if (CurrentSocket==null) {
throw new ProtocolException(1117, "Action impossible while not connected.");
}
}
WriteInternal(data, offset, count, 1, Blocking);
}

public void WriteChunk(byte [] data, int offset, int count, int flags) {
WriteInternal(data, offset, count, flags, true);
}

public void WriteInternal(byte [] data, int offset, int count, int flags, bool blocking) {
lock (fc) {
// A non-blocking write is allowed only while NonBlocking is set, and every write clears it, so a
// second non-blocking write throws 135 unless it is set again. Owner.R sees the bytes before
// SendOverSocket.
if (!(NonBlocking || blocking)) {
throw new ProtocolException(135, "Operation would block.");
}
NonBlocking=false;
}
Owner.R(0, data, offset, count);
this.SendOverSocket(data, offset, count, flags, blocking);
}

public void Close(bool graceful, bool wait) {
bool notify;
// waitMode becomes 0 to wait and 1 not to. When waiting, eG runs until IsConnected is true, and
// throws 1120 if the socket goes null meanwhile. On failure, OnFailed is raised only if State is 2
// with bytes still buffered; the error is then rethrown.
if (graceful) {
waitMode=wait ? 0 : 1;
NonBlocking=false;
try {
BeginWait();
if (waitMode==0) {
while (!IsConnected()) {
if (CurrentSocket==null) {
throw new ProtocolException(1120, "Connection dropped by remote host.");
}
Owner.eG();
}
}
} catch (ProtocolException ex) {
notify=(State==2 && this.HasData());
this.ResetLocked();
if (notify) OnFailed(PendingError);
throw ex;
}
} else {
// A non-graceful close with no socket does nothing.
if (CurrentSocket==null) {
return;
}
this.ResetLocked();
OnFailed(PendingError);
}
}

public void Process() {
this.ProcessBuffer(true);
}

protected void CopyFromRing(byte [] target, int count) {
int rest;
// The copy does not move ReadOffset; callers do that. Ring 65537 with ReadOffset 65530 and count
// 10 copies 7 bytes from the end, then 3 from index 0.
if (WriteOffset>ReadOffset) {
Array.Copy(RingBuffer, ReadOffset, target, 0, count);

} else if (!(ReadOffset+count>RingBuffer.Length)) {
Array.Copy(RingBuffer, ReadOffset, target, 0, count);

} else {
Array.Copy(RingBuffer, ReadOffset, target, 0, RingBuffer.Length-ReadOffset);
rest=count-(RingBuffer.Length-ReadOffset);
Array.Copy(RingBuffer, 0, target, RingBuffer.Length-ReadOffset, rest);
}
}

protected byte [] ReadUntilDelimiter(byte [] delim, ref bool found) {
// The limit is the read limit, or the send limit when that is positive and smaller. If the span
// reaches that limit before a match, exactly limit bytes are returned with found false. A null
// result leaves ScanPosition where the scan stopped, so the next call resumes there.
int start=ScanPosition;
int step=0;
int length=delim.Length;
byte [] result=null;
int limit=this.GetReadLimit();
if (!(this.GetSendLimit()<=0)) {
limit=Math.Min(this.GetSendLimit(), limit);
}
// A candidate is tried only when at least the delimiter's length is buffered after it, so the
// comparison never reads past received data.
while ((start=this.GetIndexIfAvailable(ScanPosition, step, length))!=-1) {
ScanPosition=start;
if (limit>0 && this.WrapIndex(ScanPosition, -ReadOffset)==limit) {
result=new byte [limit];
this.CopyFromRing(result, limit);
break;
}
int pos=ScanPosition;
int matched=0;
while (matched<length && RingBuffer[pos]==delim[matched]) {
pos=this.WrapIndex(pos, 1);
matched++;
}
if (matched==length) {
// With ReadOffset 0 and "abc\r\n" matched against "\r\n", pos ends at 5, so size is 5-0-2=3 and
// "abc" is returned.
int size=this.WrapIndex(pos, -ReadOffset)-length;
result=new byte [size];
this.CopyFromRing(result, size);
ScanPosition=pos;
found=true;
break;
}
step=1;
}
return result;
}

protected int GetIndexIfAvailable(int position, int step, int needed) {
// With needed 0 the wrapped index is always returned.
int next=this.WrapIndex(position, step);
return this.WrapIndex(WriteOffset, -next)>=needed ? next : -1;
}

protected int WrapIndex(int position, int delta) {
// Only a single wrap is corrected, so delta must lie within one ring length; WrapIndex(3,-10)
// gives 65530.
int result=position+delta;
if (result<0) {
    result+=RingBuffer.Length;
} else if (!(result<RingBuffer.Length)) {
    result-=RingBuffer.Length;
}
return result;
}

protected byte [] ReadLine() {
// Returns the bytes before the first CR or LF and moves ScanPosition past it. For "hi\r\n" it
// returns "hi" with lastTerminator 13, and ProcessBuffer later skips the LF.
int next=ScanPosition;
int step=0;
byte [] line=null;
while ((next=this.GetIndexIfAvailable(ScanPosition, step, 1))!=-1) {
ScanPosition=next;
int ch=RingBuffer[ScanPosition];
if (ch==10 || ch==13) {
ScanPosition=this.WrapIndex(ScanPosition, 1);
int size=this.WrapIndex(ScanPosition, -ReadOffset)-1;
line=new byte [size];
this.CopyFromRing(line, size);
lastTerminator=ch;
break;
}
step=1;
}
return line;
}

protected byte [] ReadAvailable() {
int limit=this.GetReadLimit();
if (!(this.GetSendLimit()<=0)) {
limit=Math.Min(this.GetSendLimit(), limit);
}
// When limit bytes or more are buffered, exactly limit bytes are returned. Below that, everything
// is returned only when no delimiter is set; otherwise null waits for more data.
if (!(this.WrapIndex(WriteOffset, -ReadOffset)<limit)) {
byte [] data=new byte [limit];
this.CopyFromRing(data, limit);
ScanPosition=this.WrapIndex(ReadOffset, limit);
return data;
} else if (delimiter.Length==0) {
int size=this.WrapIndex(WriteOffset, -ReadOffset);
byte [] data=new byte [size];
this.CopyFromRing(data, size);
ScanPosition=WriteOffset;
return data;
}
return null;
}

protected int GetFreeSpace() {
int free;
// Counts contiguous free bytes with one slot held back. With WriteOffset 100 and ReadOffset 0 this
// gives 65537-100-1=65436.
if (!(WriteOffset<ReadOffset)) {
free=RingBuffer.Length-WriteOffset;
if (ReadOffset==0) free--;
} else {
free=ReadOffset-WriteOffset-1;
}
return free;
}

protected bool HasData() {
return !(ReadOffset==WriteOffset);
}

protected bool IsConnected() {
lock (fc) {
return State==1;
}
}

protected void ResetLocked() {
lock (fc) {
ResetState();
}
}

protected void FinishClose() {
// Raises OnClosed with no error, then OnDisconnect only while a socket is still set.
if (waitMode==0) {
HostInfo.p(fc);
}
Owner.r(0);
OnClosed(null);
if (!(CurrentSocket==null)) {
OnDisconnect();
}
}

protected void CloseWithError(ProtocolException error) {
if (waitMode==0) {
// The error is stored in Owner.o only when waiting and no error is stored yet.
if (Owner.o==null) {
Owner.o=error;
}
}
OnClosed(error);
HostInfo.p(fc);
}

protected void ThrottleWait() {
// A rate of -1 means no limit, so the method returns at once. Otherwise eG runs until the rate is
// no longer above rateLimit.
long rate=this.GetCurrentRate();
if (rate>=0) {
while (rate>rateLimit) {
Owner.eG();
rate=this.GetCurrentRate();
}
}
}

protected void CommitRead(int count) {
try {
// A positive count advances WriteOffset over bytes already placed at it, after Owner.R sees them.
// A zero or negative count marks the end with State 2, unless State is 0. Exceptions from parsing
// are swallowed.
if (!(count<=0)) {
Owner.R(1, RingBuffer, WriteOffset, count);
WriteOffset=this.WrapIndex(WriteOffset, count);
DataReceived=true;
} else {
if (!(State==0)) State=2;
}
this.Process();
} catch {}
}

private void ProcessBuffer(bool notify) {
// With notify nothing happens in State 0. When a pass is already running, or Owner.fi is set to
// another thread, HostInfo.p(fc) is called instead of parsing. The loop stops if a handler
// replaces CurrentSocket.
if (notify && State == 0)
  return;
if (processing || Owner.fi != null && !ReferenceEquals(Thread.CurrentThread, Owner.fi))
  HostInfo.p(fc);
else {
  processing = true;
  try {
    object socket = this.CurrentSocket;
    while (socket == this.CurrentSocket) {
        if (lastTerminator != -1) {
          if (!this.HasData())
            break;
          // The LF after a CR-terminated line is consumed, so CR LF yields one line and not an
          // extra empty one.
          if (lastTerminator == 13 && RingBuffer[ScanPosition] == 10) {
            ScanPosition = ReadOffset = this.GetIndexIfAvailable(this.ScanPosition, 1, 0);
          }
          lastTerminator = -1;
        }
        if (!AutoProcess)
          break;
        if (this.HasData()) {
            byte[] data = null;
            // Records are tried in this order: a line when Blocked, then a delimited record, then
            // a sized chunk.
            if (this.GetBlocked()) {
                data = this.ReadLine();
                if (data != null) {
                    ReadOffset = ScanPosition;
                    Owner.r(data.Length);
                    DeliverData(data, true);
                    continue;
                }
            }
            if (delimiter.Length != 0) {
                bool found = false;
                data = this.ReadUntilDelimiter(delimiter, ref found);
                if (data != null) {
                    ReadOffset = ScanPosition;
                    Owner.r(data.Length);
                    DeliverData(data, found);
                    continue;
                }
            }
            data = this.ReadAvailable();
            if (data != null) {
                ReadOffset = ScanPosition;
                Owner.r(data.Length);
                DeliverData(data, false);
                continue;
            }
        }
        if (notify && this.State == 2) {
          // In State 2, bytes that cannot form a record are discarded.
          ScanPosition = ReadOffset = this.WriteOffset;
        }
        break;
     }
  }
  finally {
    this.processing = false;
    // A requested close waits here until the buffer has been emptied.
    if (this.CloseRequested && this.ShutdownPending && !this.HasData()) {
      this.ShutdownPending = false;
      this.Close(false, false);
    }
  }
  // Once State 2 is reached and the buffer is empty, the state is reset, OnFailed gets the stored
  // error, and the error is cleared.
  if (notify && this.State == 2 && !this.HasData()) {
    this.ResetLocked();
    this.OnFailed(this.PendingError);
    this.PendingError = null;
  }
  if (notify)
  {
    if (this.State == 1)
      this.OnComplete();
  }
}
}

private long GetCurrentRate() {
lock (fc) {
long now=TimeHelper.GetUnixTimeMillis();
// The window restarts after more than 60000 ms since LastReset. Without a limit the result is -1,
// and it is 0 within the window's first millisecond. 50000 bytes over 2500 ms gives 20000 bytes
// per second.
if (now-LastReset>60000L) {
LastReset=windowStart=now;
BytesInWindow=0;
}
if (rateLimit<=0L) {
return -1;
}
if (now-windowStart<=0L) {
return 0;
}
if (BytesInWindow<0L) {
BytesInWindow=0;
}
return (long)(BytesInWindow / ((now-windowStart)/1000d));
}
}

protected virtual bool IsWritable() {
throw new System.NotSupportedException();
}

protected virtual void BeginWait() {
throw new System.NotSupportedException();
}

protected virtual void ResetState() {
throw new System.NotSupportedException();
}

public virtual void OnComplete() {
throw new System.NotSupportedException();
}

public virtual void SendOverSocket(byte [] data, int offset, int count, int flags, bool blocking) {
throw new System.NotSupportedException();
}

public virtual void OnClosed(ProtocolException error) {}

public virtual void OnFailed(ProtocolException error) {}

public virtual void DeliverData(byte [] data, bool complete) {}

public virtual void OnWarning(ProtocolException error) {}

public virtual void OnDisconnect() {}

public virtual void OnSent(int count, byte [] data) {}
}
}
