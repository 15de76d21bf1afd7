using System;
using System.Net.Sockets;
using dorsalin.proxy;
using dorsalin.log;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.net
{
	public class PDUConnection : Connection
	{
		private PDUFactory m_factory;
		private static int s_id;

		public PDUConnection(Socket socket, string description, bool client, PDUFactory factory)
			:
				base(socket, (++s_id) + "(" + description + ")", client)
		{
			m_factory = factory;
		}

		public void writePDU(PDU pdu)
		{
			log().debug("C-" + getDescription() + ": " + pdu.GetType().FullName, new object[0]);
			try
			{
				Buffer buf = Buffer.allocate(buffer.Length);
				pdu.write(buf);
				buf = buf.flip();

				log().debug("C-" + getDescription() + ": " + buf.position() + ", " + buf.remaining(), new object[0]);
				
				write(buf);
			}
			catch (System.Exception e)
			{
				if (isInfoEnabled())
				{
					log().info("write failed: " + pdu.ToString() + ": " + e.ToString());
				}
				close();
			}
		}

		public void readPDU()
		{
			readPDU(false);
		}

		public void readPDU(bool allavailable)
		{
			int savedOffset = bufferOffset;

			int n = -1;
			try
			{
				n = read();
			}
			catch (System.Exception e)
			{
				log().error("connection failure : " + e.GetType().FullName + ", " + e.Message);
			}

			if (n == -1)
			{
				close();
				return;
			}

			if (n == 0)
			{
				if (!allavailable)
				{
					return;
				}
			}

			if (n > 0)
			{
				if (allavailable)
				{
					bufferOffset = savedOffset + n;
					readPDU(true);
					return;
				}
			}

			Buffer buf = Buffer.wrap(buffer, 0, (bufferOffset + n)).bigEndian();
			bufferOffset = 0;
			while (buf.hasRemaining())
			{
				PDU pdu = readOnePDU(buf);
				if (pdu == null)
				{
					break;
				}
			}
			if (buf.hasRemaining())
			{
				byte[] rem = buf.getRemaining();
				Array.Copy(rem, 0, buffer, 0, rem.Length);
				bufferOffset = rem.Length;
			}
		}

		private PDU readOnePDU(Buffer buf)
		{
			int savepos = buf.position();
			try
			{
				return m_factory.createFromPDUOpcode(buf);
			}
			catch (BufferUnderflowException)
			{
				buf.position(savepos);
			}
			catch (System.Exception e)
			{
				log().error("Could not read PDU", e);
				close();
			}

			return null;
		}
	}

	public class RunnableConnectionHandler : LogCapability, Runnable
	{
		private Socket m_socket;
		private Listener m_handler;

		public RunnableConnectionHandler(Socket socket, Listener handler)
		{
			m_socket = socket;
			m_handler = handler;
		}

		public void run()
		{
			try
			{
				m_handler.handleConnection(m_socket);
			}
			catch (System.Exception e)
			{
				log().error("handler failed", e);
			}
		}
	}
}
