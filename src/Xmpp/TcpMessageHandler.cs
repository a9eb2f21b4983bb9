/*
 * Frames DNS messages for TCP, where each message carries a two-byte big-endian length.
 * SendMessage prefixes the length and resets the read state. FireDataIn takes the length from the
 * first two incoming bytes, passes the rest of each chunk to the resolver's ParseResponse, and
 * calls connection.a(false, false) once the announced length has arrived. Socket errors go to the
 * resolver's FireError.
 */
namespace Xmpp
{
	using System;

	internal sealed class TcpMessageHandler : ISocketEvents
	{
		private DnsResolver resolver;
		private ISyncRootSetter connection;

		/// <summary>
		/// remainingLength counts the message bytes still expected; lengthBytesRead counts the
		/// prefix bytes read so far, from 0 to 2.
		/// </summary>
		private int remainingLength = 0;
		private int lengthBytesRead = 0;

		public TcpMessageHandler(DnsResolver resolver, ISyncRootSetter connection)
		{
			this.resolver = resolver;
			this.connection = connection;
			remainingLength = 0;
			lengthBytesRead = 0;
		}

		/// <summary>
		/// Resetting the counters makes the reply's prefix be read fresh; a 29-byte query goes out
		/// as 00 1D followed by the message.
		/// </summary>
		public void SendMessage(byte[] message)
		{
			remainingLength = 0;
			lengthBytesRead = 0;

			ByteBuffer buffer = new ByteBuffer();
			buffer.AppendByte(((byte) ((message.Length >> 8))));
			buffer.AppendByte(((byte) (message.Length)));
			buffer.Append(message);

			connection.eD(buffer.ToArray());
		}

		public void FireConnected(int connectionId, String description) {}
		public void FireConnectionStatus(String connectionEvent, int statusCode, String description) {}

		public void FireDataIn(byte[] dataBuffer, bool direct)
		{
			int i = 0;
			while (i < dataBuffer.Length && lengthBytesRead < 2)
			{
				lengthBytesRead++;
				// The first byte is shifted by 8 and the second by 0, so bytes 01 2C give 300.
				remainingLength |= (0xff & dataBuffer[i]) << (8*(2-lengthBytesRead));
				i++;
			}

			// A chunk holding only the prefix parses nothing, and data then starts at i = 0 in the
			// next chunk.
			if (lengthBytesRead == 2 && i < dataBuffer.Length)
			{
				if (i > 0)
				{
					byte[] rest = new byte[dataBuffer.Length-i];
					SyncHelper.d(dataBuffer, i, rest, 0, rest.Length);
					dataBuffer = rest;
				} 
				resolver.ParseResponse(dataBuffer, connection.Nw(), connection.Nr());
				remainingLength -= dataBuffer.Length;
				if (remainingLength <= 0)
				{
					try
					{
						connection.a(false, false);
					} 
					catch (EngineException nse) 
					{
						
					}
				}
			}
		}

		public void FireDisconnected(int connectionId, String description) {}
		public void FireError(int errorCode, String errorDescription)
		{
			resolver.FireError(errorCode, errorDescription);
		}

		public void FireReadyToSend() {}
	}
}
