namespace Xmpp
{
	using System;
	using System.Net.Sockets;

	/// <summary>
	/// Server-side connection that forwards each event to the owning server, tagged with this
	/// connection's key so the server can find it.
	/// </summary>
	internal sealed class ClientConnection : ISyncRootSetter, ICloneable
	{
		private SocketServer server = null;
		protected internal string key = null;
		/// <summary>
		/// The key identifies this connection in every forwarded call and must match the server's
		/// registration.
		/// </summary>
		internal ClientConnection(SocketServer server, Socket socket, object state, string key) : base(null, socket, state)
		{
			this.server = server;
			this.key = key;
		}
		public void Dispatch(MessageStream message)
		{
			this.SetSendStream(message);
		}
		public string GetKey()
		{
			return this.key;
		}
		public string GetDisplayKey()
		{
			// Shows the remote host rather than the internal key.
			return this.Nw();
		}
		public override void OnConnected(int code, string text)
		{
			this.server.RemoveConnection(this.key, code, text);
		}
		public override void OnReadyToSend()
		{
			this.server.NotifyReadyToSend(this.key);
		}
		public override void OnData(byte[] data, bool endOfLine)
		{
			this.server.ReceiveData(this.key, data, endOfLine);
		}
		public override void OnDisconnected(int code, string text)
		{
			this.server.DropConnection(this.key, code, text);
		}
		public override void FireError(int code, string description)
		{
			this.server.ReportError(this.key, code, description);
		}
		public object Clone()
		{
			// Cloning always fails with error 702; a connection is bound to one socket and one
			// server entry.
			throw new EngineException(702, "Clone is not supported by Connection.");
		}
	}
}
