using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.proxy;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.net
{
	public class Connection : LookupCapability
	{
		private const int RETRY_READ_PAUSE_MSECS = 100;
		private const int WIN2K_SOCK_TIMEOUT_ERRORCODE = 10060;		// win2k
		private const int WIN2K_WSAENOBUFS = 10055;
		
		public byte[] buffer;
		public int bufferOffset;
		public Socket socket;
		
		private SecureSocket secureSocket;

		public byte[] pushback = null;
		
		public string description;
		public string sockdesc = "";
		public bool client;

		public string remoteAddr = "";

		public Connection(SecureSocket secureSocket, string description, bool client)
		{
			this.secureSocket = secureSocket;
			this.socket = null;
			this.buffer = Alloc.get();
			this.description = description;
			this.bufferOffset = 0;
			this.client = client;
			this.sockdesc = secureSocket.ToString();
		}

		public Connection(Socket socket, string description, bool client)
		{
			this.socket = socket;
			this.secureSocket = null;
			this.buffer = Alloc.get();
			this.description = description;
			this.bufferOffset = 0;
			this.client = client;
			this.remoteAddr = ((IPEndPoint) socket.RemoteEndPoint).Address.ToString();
			this.sockdesc = remoteAddr + ":" + ((IPEndPoint) socket.RemoteEndPoint).Port;
		}

		public string getRemoteAddress()
		{
			if (this.remoteAddr == null)
			{
				this.remoteAddr = ((IPEndPoint) socket.RemoteEndPoint).Address.ToString();
			}

			return this.remoteAddr;
		}
		
		public void close()
		{
			if (socket == null && secureSocket == null)
			{
				return;
			}
			Helper.close(socket);

			if (secureSocket != null)
			{
				secureSocket.close();
			}

			secureSocket = null;

			cFlowMgr().remove(sockdesc);

			this.socket = null;
			Alloc.put(buffer);
			buffer = null;
		}

		public bool isClosed()
		{
			return (socket == null && secureSocket == null) || (socket != null && !socket.Connected);
		}

		public void beginRead(AsyncCallback callback)
		{	
			int bytesAvail = socket.Available;
			if (bytesAvail > 0)
			{
				while (buffer.Length - bufferOffset < bytesAvail)
				{
					incrBuffer();
				}
			}

			socket.BeginReceive(
				buffer,
				bufferOffset,
				buffer.Length - bufferOffset,
				0,
				callback,
				this);
		}

		public int asynchBytesRead(IAsyncResult asyncResult)
		{
			try
			{
				return socket.EndReceive(asyncResult);
			}
			catch (Exception)
			{
			}

			return 0;
		}

		public int read()
		{
			return read(RETRY_READ_PAUSE_MSECS);
		}

		public int read(int pauseTime)
		{
			if (pushback != null)
			{
				int pushbackLength = pushback.Length;
				System.Array.Copy(pushback, 0, buffer, 0, pushbackLength);
				bufferOffset = 0;
				pushback = null;
				return pushbackLength;
			}

			int n = -1;
			try
			{
				n = readFromOffset(bufferOffset, pauseTime);
			}
			finally
			{
				if (n == -1)
				{
					close();
				}
			}
			
			return n;
		}

		public int readFromOffset(int offset)
		{
			return readFromOffset(offset, RETRY_READ_PAUSE_MSECS);
		}

		public int readFromOffset(int offset, int pauseTime)
		{
			if (socket != null)
			{
				if (!socket.Connected)
				{
					return -1;
				}
				bool pollret = socket.Poll(1, SelectMode.SelectRead); 
				int bytesAvail = socket.Available;
				if (pollret && bytesAvail == 0)
				{
					return -1;
				}
				else if (bytesAvail > 0)
				{	
					while (buffer.Length - offset < bytesAvail)
					{
						incrBuffer();
					}
					try
					{
						int read = socket.Receive(buffer, offset, bytesAvail, SocketFlags.None);
						return read;
					}
					catch (SocketException e)
					{
						switch (e.ErrorCode)
						{
							case WIN2K_WSAENOBUFS:
							break;
							default:
							throw e;
						}
					}
				}

				if (pauseTime > 0)
				{
					Thread.Sleep(pauseTime);
				}

				return 0;
			}
			if (secureSocket != null)
			{
				if (!secureSocket.isConnected())
				{
					return -1;
				}
				int read = secureSocket.read(this.buffer, offset, buffer.Length - offset);
				return read;
			}
			return -1;
		}

		public void write(Buffer buf)
		{
			lock(this)
			{
				if (socket != null)
				{
					buf.writeTo(socket);
				}
				else
				{
					buf.writeTo(secureSocket);
				}
			}
		}

		public void write(string s)
		{
			write(Helper.getBytes(s));
		}

		public void write(byte[] buf)
		{
			write(buf, 0, buf.Length);
		}

		public void write(byte[] buf, int offset, int len)
		{
			lock(this)
			{
				if (socket != null)
				{
					socket.Send(buf, offset, len, SocketFlags.None);
				}
				else
				{
					secureSocket.write(buf, offset, len);
				}
			}
		}

		public string getDescription()
		{
			return description;
		}

		public bool isClient()
		{
			return client;
		}

		public void incrBuffer()
		{
			int oldlen = buffer.Length;
			byte[] newbuf = new byte[oldlen * 2];
			Array.Copy(buffer, 0, newbuf, 0, oldlen);
			buffer = newbuf;
		}

		private bool m_asynchWriteInProgress = false;
		private Buffer asynchWriteBuf = null;
	}
}
