using System;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.net
{
    public class ConnectionUtil
    {
        static private TimeOffset s_ts = null;
        public static TimeOffset cTimeOffset()
        {
            if (s_ts == null)
            {
                s_ts = (TimeOffset) dorsalin.framework.ComponentRegistry.get("time-offset");
            }
            return s_ts;
        }

        public static void write(Connection conn, WriteBufferMthd mthd)
        {
            Buffer buf = Buffer.allocate();
            mthd.writeBuffer(buf);
            try
            {
                conn.write(buf.flip());
            }
            finally
            {
                buf.done();
            }
        }

        public static bool read(Connection conn, ReadBufferMthd mthd)
        {
            /*
                idle socket read (fin) timeout; 900,000 == 15 minutes
            */
            return read(conn, mthd, 900000);
        }

	    public static bool read(Connection conn, ReadBufferMthd mthd, int timeout)
        {
		    long startTime = cTimeOffset().currTimeMillis();

		    while (true)
            {
			    if (conn.isClosed())
                {
				    return false;
			    }

			    int numread = conn.read();
			    if (numread == -1)
                {
				    return false;
			    }

                long currTime = cTimeOffset().currTimeMillis();
                
                if (numread == 0)
                {
                    int nullReadElapse = (int)(currTime - startTime);
                    if (nullReadElapse <= timeout)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }

                startTime = currTime; // reset timer
                
                Buffer inbuf = Buffer.wrap(conn.buffer, 0, numread);

			    try
                {	
				    bool ret = mthd.readBuffer(inbuf);
				    if (ret)
                    {
					    if (inbuf.hasRemaining())
                        {
						    conn.pushback = inbuf.getRemaining();
					    }
				    }
				    else
                    {
					    conn.close();
				    }

				    return ret;
			    }
                catch (BufferUnderflowException)
                {
				    conn.bufferOffset = numread;
                    continue;
                }
		    }
	    }
    }
}
