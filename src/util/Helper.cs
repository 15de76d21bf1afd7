/*
 * Static helpers shared across the program: file reading and writing, hex, Base64 and big-endian
 * integer conversion, UTF-8 text conversion, TCP and secure socket creation, DNS resolution, MD5
 * digests, small string utilities and SMTP mail. Text and bytes meet through getBytes and
 * toString, which both use UTF-8, so the hex, MD5, Base64 and URL helpers agree on encoding. Plain
 * socket creation runs from newSocket(host) through newSocketInternal and dnsResolve to
 * newSocket(address) and connect, trying resolved addresses until one connects. The file helpers
 * join dir and file with a backslash and log failures through the supplied logger instead of
 * throwing. The HEX table is shared by toHex and dump.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using dorsalin.log;
using dorsalin.security.crypto;
using dorsalin.net;
using System.Threading;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;
using System.Web.Mail;
using System.Management;



namespace dorsalin.util
{
public class Helper
{
	///////////////////////////////////////////////////
	//	public
        public static string getFileData(string dir, string file, LogCapability logger)
        {
                try
                {
			// The path is joined with a backslash, so dir "conf" and file "a.txt" give
			// "conf\a.txt".
			file = dir + "\\" + file;
                	if (!File.Exists(file))
                        	return "";

                        StreamReader r = new StreamReader(file);
                        // The finally closes the reader even when ReadToEnd throws; the exception
                        // still reaches the outer catch and is logged.
                        try
                        {
                                return r.ReadToEnd();
                        }
                        finally
                        {
                                r.Close();
                        }
                }
                catch (Exception e)
                {
                        logger.log().error("could not set file data : " + dir + ", " + file, e);
                }

                return "";
        }

/// <summary>
/// Applies the line filters in order, trim first and then the empty check, so with both flags set a
/// line of only spaces is dropped; a null line is ignored.
/// </summary>
private static void add(ArrayList list, string line, bool ignoreEmpty, bool trim)
{
	if (line==null)	return;
	if (trim) line=line.Trim();
	if (ignoreEmpty && line.Length==0) return;
	list.Add(line);
}
        /// <summary>
        /// Reads the file line by line through add and returns the kept lines in file order; a
        /// missing file or any logged error yields an empty array rather than null.
        /// </summary>
        public static string[] getFileLines(string dir, string file, bool ignoreEmpty, bool trim, LogCapability logger)
        {
                try
                {
			ArrayList list=new ArrayList();
			file = dir + "\\" + file;
                	if (!File.Exists(file))
                        	return new string[0];

			StreamReader r = new StreamReader(file);
			try
			{
				// ReadLine returns null at end of file, which is the only way out of this loop.
				while (true) 
				{
					string line=r.ReadLine();
					if (line==null) break;
					add(list,line,ignoreEmpty,trim);
				}
			}
			finally
			{
                                r.Close();
                        }
			// The ArrayList is copied into a typed string array because ArrayList holds object
			// references.
			string[] l=new string[list.Count];
			list.CopyTo(l,0);
			return l;
                }
                catch (Exception e)
                {
                        logger.log().error("could not read file lines : " + dir + ", " + file, e);
                }

                return new string[0];
        }

        /// <summary>
        /// Writes data as the whole content of dir\file, replacing any existing file because the
        /// StreamWriter is opened without append; errors are logged, not thrown, so callers get no
        /// signal of failure.
        /// </summary>
        public static void setFileData(string dir, string file, string data, LogCapability logger)
        {
                try
                {
			file = dir + "\\" + file;
                        StreamWriter w = new StreamWriter(file);
			try
			{
                                w.Write(data);
			}
			finally
			{
                                w.Close();
			}
                }
                catch (Exception e)
                {
                        logger.log().error("could not set file data : " + dir + ", " + file, e);
                }
        }

	/// <summary>
	/// Decodes standard Base64 text into bytes; malformed input throws FormatException from
	/// Convert.
	/// </summary>
	public static byte[] fromBase64(string s)
	{
		char[] ca=s.ToCharArray();
		return Convert.FromBase64CharArray(ca,0,ca.Length);
	}

	/// <summary>
	/// Encodes the UTF-8 bytes of s as Base64; null or empty s gives an empty string through
	/// getBytes.
	/// </summary>
	public static string toBase64String(string s)
	{
		return Convert.ToBase64String(getBytes(s));
        }

        /// <summary>
        /// Lowercase hex digits indexed by nibble value, shared by toHex and dump.
        /// </summary>
        private static char[] HEX = {
                '0', '1', '2', '3', '4', '5', '6', '7',
                '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
        };

        /// <summary>
        /// Table of 64 byte values that hashCode indexes with a value from 0 to 63.
        /// </summary>
        private static byte[] B64_ENC_ARRAY = {
                65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75,
                76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86,
                87, 88, 89, 90, 97, 98, 99, 100, 101, 102, 103,
                104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114,
                115, 116, 117, 118, 119, 120, 121, 122, 48, 49, 50,
                51, 52, 53, 54, 55, 56, 57, 43, 47
        };

        /// <summary>
        /// Hashes only the first ten characters with the 31 * hash + char recurrence, flips a
        /// negative hash to positive and returns table entry hash % 64. For "ab": hash = 97, then
        /// 31 * 97 + 98 = 3105, and 3105 % 64 = 33, so entry 33 is returned. Strings that share
        /// their first ten characters always get the same byte.
        /// </summary>
        public static byte hashCode(string s)
        {
                int len = s.Length;
                if (len > 10)
                        len=10;

                int hash = 0;
                for (int i = 0; i < len; i++)
                {
			int val=s[i];
                        hash= 31 * hash + val;
                }

                if (hash<0)
                        hash *= -1;

                return B64_ENC_ARRAY[hash % 64];
        }

        public static string toHex(byte[] ba, bool spaceit)
        {
                return toHex(ba, 0, ba.Length, spaceit);
        }

        public static string toHex(string s)
        {
                return toHex(getBytes(s));
        }

        public static string toHex(byte[] ba)
        {
                return toHex(ba, 0, ba.Length);
        }

        /// <summary>
        /// Inverse of toHex(string): decodes hex to bytes and reads those bytes as UTF-8 text.
        /// </summary>
        public static string strFromHex(string s)
        {
                return toString(fromHex(s));
        }

        /// <summary>
        /// Turns each pair of hex digits into one byte, high nibble first, accepting either letter
        /// case, so "0aFF" gives {0x0A, 0xFF}. The length must be even, since with an odd length
        /// the last pair reads past the end, and any non-hex character throws from fromNibble.
        /// </summary>
        public static byte[] fromHex(string s)
        {
                int  len = s.Length;
                byte[] ba = new byte[len / 2];
                for (int i = 0; i < len; i+=2)
                {
                        char h = s[i];
                        char l = s[i + 1];
                        ba[i / 2] = (byte)(fromNibble(h) << 4 | fromNibble(l));
                }
                return ba;
        }

        /// <summary>
        /// Maps a single hex digit to 0 to 15; any other character throws a plain Exception naming
        /// it.
        /// </summary>
        private static int fromNibble(char b)
        {
                switch (b)
                {
                        case '0': return 0x00;
                        case '1': return 0x01;
                        case '2': return 0x02;
                        case '3': return 0x03;
                        case '4': return 0x04;
                        case '5': return 0x05;
                        case '6': return 0x06;
                        case '7': return 0x07;
                        case '8': return 0x08;
                        case '9': return 0x09;
                        case 'A':
                        case 'a': return 0x0A;
                        case 'B':
                        case 'b': return 0x0B;
                        case 'C':
                        case 'c': return 0x0C;
                        case 'D':
                        case 'd': return 0x0D;
                        case 'E':
                        case 'e': return 0x0E;
                        case 'F':
                        case 'f': return 0x0F;
                }
                throw new Exception("invalid value: "+b);
        }

        public static string toHex(byte[] ba, int offset, int len)
        {
                return toHex(ba, offset, len, false);
        }

        /// <summary>
        /// Writes two lowercase digits per byte for len bytes starting at ba[offset], with one
        /// space between bytes when spaceit is set, so {0xAB, 0x01} gives "ab01" or "ab 01". The
        /// range is not checked here, so reading past the end of ba throws.
        /// </summary>
        public static string toHex(byte[] ba, int offset, int len, bool spaceit)
        {
                StringBuilder buf = new StringBuilder();
                for (int i = 0; i < len; i++)
                {
                        if (spaceit && i > 0) buf.Append(" ");
                        buf.Append(HEX[(ba[offset + i] >> 4) & 0x0f]);
                        buf.Append(HEX[ba[offset + i] & 0x0f]);
                }

                return buf.ToString();
        }

        /// <summary>
        /// Assertion helper that throws a plain Exception when flag is false; being ordinary code
        /// it runs in every build.
        /// </summary>
        public static void affirm(bool flag)
        {
                if (!flag)
                        throw new Exception("affirm failed");
        }

        public static void affirm(bool flag, string msg)
        {
                if (!flag)
                        throw new Exception(msg);
        }

        public static bool compare(byte[] b1, byte[] b2)
        {
                return compare(b1, 0, b1.Length, b2);
        }

        /// <summary>
        /// True only when b2 has exactly len1 bytes, b1 holds at least len1 bytes, and the bytes of
        /// b1 from offset1 match b2 one by one; the first mismatch returns false.
        /// </summary>
        public static bool compare(byte[] b1, int offset1, int len1, byte[] b2)
        {
                if (len1 != b2.Length)
                        return false;

                if (b1.Length < len1)
                        return false;

                for (int i = 0; i < b2.Length; i++)
                {
                        if (b1[i + offset1] != b2[i])
                                return false;
                }
                return true;
        }

        /// <summary>
        /// Concatenates any number of arrays in argument order: the first pass sums the lengths so
        /// the result is allocated once, and the second copies each array at the running offset
        /// len. cat({1, 2}, {3}, {}) gives {1, 2, 3}.
        /// </summary>
        public static byte[] cat(params byte[][] ba)
	{
		int tlen=0;
		for (int i=0;i<ba.Length;i++)
			tlen+=ba[i].Length;
		byte[] ban=new byte[tlen];
		int len=0;
		for (int i=0;i<ba.Length;i++)
		{
                        Array.Copy(ba[i], 0, ban, len, ba[i].Length);
			len+=ba[i].Length;
		}
		return ban;
	}

        public static byte[] cat(byte[] b1, byte[] b2)
        {
                byte[] ca = new byte[b1.Length + b2.Length];
                Array.Copy(b1, 0, ca, 0, b1.Length);
                Array.Copy(b2, 0, ca, b1.Length, b2.Length);

                return ca;
        }

        /// <summary>
        /// Prints the remaining bytes without consuming them: the position is saved, get advances
        /// it, and it is restored afterwards so the caller can still read the same data.
        /// </summary>
        public static void dump(string label, Buffer buf)
        {
		int pos=buf.position();

                byte[] ba = new byte[buf.remaining()];
		buf.get(ba);
                dump(label, ba);

		buf.position(pos);
        }

        /// <summary>
        /// Prints the label and byte count, then the bytes as hex pairs, sixteen per line with an
        /// extra space before each group of eight; a null array is treated as empty and prints only
        /// the label line. For 20 bytes the first line holds 16 pairs and the second the last 4.
        /// </summary>
        public static void dump(string label, byte[] ba)
        {
                if (ba == null)
                        ba = new byte[0];

                Console.WriteLine(label+", "+ba.Length);
		
                StringBuilder buf=new StringBuilder();
		String space=" ";
                for (int i = 0; i < ba.Length; i++)
                {
                        if (i > 0 && i % 16 == 0)
				buf.Append('\n');
			if (i % 8 == 0)
				buf.Append(space);
			int val=ba[i];
                        if (val < 0)
                                val += 256;

                        buf.Append(HEX[(val >> 4) & 0x0F]);
                        buf.Append(HEX[val & 0x0F]);
			buf.Append(space);
                }
		if (ba.Length>0)
                	Console.WriteLine(buf.ToString());
        }

        // url functions
        public static string urlEncode(string s)
        {
                return s;
        }

        public static string urlDecode(string s)
        {
                return s;
        }

	/// <summary>
	/// Form-encodes a parameter through HttpUtil, escaping everything except letters, digits, '-',
	/// '.' and '_' and turning spaces into '+'.
	/// </summary>
	public static string urlParamEncode(string s)
	{
		return HttpUtil.UrlEncode(s);
	}

	/// <summary>
	/// Reverses urlParamEncode: '+' becomes a space and %XY sequences become bytes before UTF-8
	/// decoding.
	/// </summary>
	public static string urlParamDecode(string s)
	{
		return HttpUtil.UrlDecode(s);
	}

        public static string[] split(string s)
        {
                return split(s, " ");
        }

        /// <summary>
        /// Each character of delim is a separate separator and empty fields are kept, so
        /// split("a,,b", ",") gives {"a", "", "b"}.
        /// </summary>
        public static string[] split(string s, string delim)
        {
		return s.Split(delim.ToCharArray());
        }

	/// <summary>
	/// Casts every element to string, so a non-string element throws InvalidCastException.
	/// </summary>
	public static string[] toStringArray(ArrayList list)
	{
                string[] strings=new string[list.Count];
		for (int i=0;i<strings.Length;i++)
			strings[i]=(string)list[i];
		return strings;
	}

        public static string join(string[] s)
        {
                return join(s, " ");
        }

        /// <summary>
        /// Puts delim only between elements, never at the ends; an empty array gives an empty
        /// string and a null element adds nothing.
        /// </summary>
        public static string join(string[] s, string delim)
        {
                StringBuilder buf = new StringBuilder();
                for (int i = 0; i < s.Length; i++)
                {
                        if (i > 0)
                                buf.Append(delim);

                        buf.Append(s[i]);
                }

                return buf.ToString();
        }

        /// <summary>
        /// Decodes len bytes from idx as UTF-16 little-endian, two bytes per character.
        /// </summary>
        public static string toUTF16String(byte[] ba, int idx, int len)
        {
                UnicodeEncoding enc = new UnicodeEncoding();
                return new string(enc.GetChars(ba, idx, len));
        }

        public static string toString(byte[] ba, int idx, int len)
        {
                UTF8Encoding enc = new UTF8Encoding();
                return new string(enc.GetChars(ba, idx, len));
        }

        public static string toString(byte[] ba)
        {
                UTF8Encoding enc = new UTF8Encoding();
                return new string(enc.GetChars(ba));
        }

        public static string toLocalString(byte[] ba)
        {
                return toString(ba);
        }

        /// <summary>
        /// UTF-8 encoder used by most text helpers here; null and empty strings both give an empty
        /// array instead of throwing.
        /// </summary>
        public static byte[] getBytes(string s)
        {
                if (s == null || s.Length==0)
                        return new byte[0];

                UTF8Encoding enc = new UTF8Encoding();
                return enc.GetBytes(s);
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text.
        /// </summary>
        public static int toInt(string s)
        {
                return Convert.ToInt32(s);
        }

        public static long toLong(string s)
        {
                return Convert.ToInt64(s);
        }

	public static bool toBoolean(string s)
	{
		return TypeConv.toBoolean(s);
	}

        /// <summary>
        /// Parses a duration into seconds from an optional one-letter suffix: s seconds, m minutes,
        /// h hours, d days. "5m" gives 60 * 5 = 300, "2d" gives 86400 * 2 = 172800, and "90" with
        /// no suffix gives 90. An empty string throws when its last character is read.
        /// </summary>
        public static int toTimeSecs(string s)
        {
                int div = 1;
                int idx = s.Length - 1;
                // Only a recognised suffix is stripped; a trailing character that is neither a
                // suffix nor a digit stays in s and makes toInt throw.
                switch (s[idx])
                {
                        case 's' :
                                div = 1;
                                s = s.Substring(0, idx);
                                break;
                        case 'h' :
                                div = 3600;
                                s = s.Substring(0, idx);
                                break;
                        case 'm' :
                                div = 60;
                                s = s.Substring(0, idx);
                                break;
                        case 'd' :
                                div = 60 * 60 * 24;
                                s = s.Substring(0, idx);
                                break;
                }

                return div * toInt(s);
        }
	/// <summary>
	/// Resolves host and returns a secure socket for the first address that
	/// MentalisSecureSocket.inst connects to, trying addresses in the rotated order from
	/// dnsResolve. Resolution failure and per-address errors are logged at debug level, and null is
	/// returned when nothing succeeds. The host name itself is passed along with each endpoint.
	/// </summary>
	public static SecureSocket newSecureSocket(string host, int port, LogCapability logger)
	{
                IPAddress[] ipes;
                try
                {
                        ipes = dnsResolve(host);
                }
                catch (Exception e)
                {
                        logger.log().debug("Could not resolve " + host + " - " + e.Message);
                        return null;
                }
                for (int i = 0; i < ipes.Length; i++)
                {
                        try
                        {
                                IPEndPoint ipe = new IPEndPoint(ipes[i], port);
                                SecureSocket s = MentalisSecureSocket.inst(host,ipe);
                                if (s != null)
                                        return s;
                        }
                        catch (Exception e)
                        {
                                logger.log().debug("Could not create secure connection " + host + ":" + port + " - " + e.Message);
                        }
                }
		return null;
	}
	/// <summary>
	/// Connects s to ipe and switches it to blocking mode when block is set; on failure it logs at
	/// info level, closes s and returns null, so the caller owns a socket only when one is
	/// returned.
	/// </summary>
	private static Socket connect(Socket s, IPEndPoint ipe, LogCapability logger, bool block)
	{
		try
		{
			s.Connect(ipe);
			if (s.Connected)
			{
				if(block)
					s.Blocking=true;
			}
			return s;
		}
		catch (Exception e)
		{
			logger.log().info("Could not connect "+ipe.Address+":"+ipe.Port+" - "+e.Message);
		} 
		try { s.Close(); } catch (Exception) {}
		return null;
	}

	/// <summary>
	/// Shuts down both directions and then closes, each step in its own try so a failed shutdown,
	/// such as on a socket that never connected, still lets Close run.
	/// </summary>
	public static void close(Socket sock)
	{
		try { sock.Shutdown(SocketShutdown.Both); } catch (Exception) {}
		try { sock.Close(); } catch (Exception) {}
	}

        /// <summary>
        /// Opens a TCP connection to the first reachable resolved address of host and configures
        /// it: blocking sockets get a 200 ms receive timeout, and every socket gets a linger of 10
        /// seconds so Close waits for unsent data. Any exception, including a DNS failure raised
        /// inside newSocketInternal, results in null.
        /// </summary>
        public static Socket newSocket(string host, int port, LogCapability logger, bool block)
        {
		try
		{
                	Socket sock = newSocketInternal(host,port,logger,block);
                	if(sock==null)	return null;
			if(block)
	                	sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 200);
	                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 10));
			return sock;
		}
		catch (Exception)
		{
			return null;
		}
        }
        /// <summary>
        /// Walks the resolved addresses until newSocket(IPAddress, ...) returns a connected socket;
        /// an empty address list returns null.
        /// </summary>
        private static Socket newSocketInternal(string host, int port, LogCapability logger, bool block)
	{
                IPAddress[] ipes = dnsResolve(host);
                Socket sock = null;
                for (int i = 0; sock == null && i < ipes.Length; i++)
                        sock=newSocket(ipes[i],port,logger,block);
                return sock;
        }
        /// <summary>
        /// Creates a TCP stream socket matching the address family, so IPv4 and IPv6 addresses both
        /// work, and connects it through connect; creation errors are logged only when a logger
        /// with info enabled is given.
        /// </summary>
        public static Socket newSocket(IPAddress addr, int port, LogCapability logger, bool block)
        {
                try
                {
                        IPEndPoint ipe = new IPEndPoint(addr, port);
                        Socket sock = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			sock=connect(sock, ipe, logger,block);
			if (sock!=null) return sock;
                }
                catch (Exception e)
                {
                        if (logger!=null && logger.isInfoEnabled())
                                logger.log().info("Could not create connection " + addr + ":" + port + " - " + e.Message);
                }
                return null;
        }

        /// <summary>
        /// Accepts one or more comma-separated host names, resolves each, concatenates the
        /// addresses in name order and then rotates the list by a random offset so repeated calls
        /// spread connections across addresses. A failure resolving any one name propagates as an
        /// exception.
        /// </summary>
        public static IPAddress[] dnsResolve(string name)
        {
                string[] names=split(name,",");
		IPAddress[][] ipap=new IPAddress[names.Length][];
		int total=0;
		int offset;
		for (offset=0;offset<names.Length;offset++)
		{
			ipap[offset]=dnsResolveInternal(names[offset]);
			total+=ipap[offset].Length;
		}
		IPAddress[] ip=new IPAddress[total];
		int offset2=0;
		for (offset=0;offset<names.Length;offset++)
		{
			Array.Copy(ipap[offset],0,ip,offset2,ipap[offset].Length);
			offset2+=ipap[offset].Length;
		}
		if (ip.Length==0)
			return ip;
		// shuffle the order
		int which=CryptoFactory.RNG().nextBytes(1)[0];
		if (which < 0)
			which+=256;

		which %= ip.Length;
		IPAddress[] ip1=new IPAddress[ip.Length];
		// This is a rotation rather than a full shuffle: element i moves to (i + which) % n. With
		// three addresses and which = 4, which becomes 1, so ip[0], ip[1] and ip[2] land at
		// indexes 1, 2 and 0.
		for (int i=0;i<ip.Length;i++)
		{
			int idx=(i+which)%ip.Length;
			ip1[idx]=ip[i];
		}

                return ip1;
        }

        /// <summary>
        /// Dns.Resolve accepts either a host name or an address literal and throws when the name
        /// cannot be resolved.
        /// </summary>
        private static IPAddress[] dnsResolveInternal(string host)
        {
                return Dns.Resolve(host).AddressList;
        }

	/// <summary>
	/// Matches the WaitCallback signature, so a Runnable can be queued as the state object; any
	/// other state type throws InvalidCastException.
	/// </summary>
	public static void runThread(object state)
	{
                Runnable r = (Runnable) state;
                r.run();
	}

        /// <summary>
        /// Creates the named thread through newThread and starts it, returning it so callers can
        /// join or inspect it.
        /// </summary>
        public static Thread startThread(string name, Runnable r)
        {
                Thread t=newThread(name,r);
		t.Start();
                return t;
        }

        public static Thread newThread(string name, Runnable r)
        {
                Thread t = new Thread(new ThreadStart(r.run));
                t.Name = name;
                return t;
        }

        public static int toUShort(byte[] ba)
        {
                return toUShort(ba, 0);
        }

        /// <summary>
        /// Reads two bytes at offset as a big-endian unsigned value from 0 to 65535, so {0x01,
        /// 0x02} gives 0x0102 = 258. The loop index i is the byte's shift in bytes, so the first
        /// byte gets the largest shift.
        /// </summary>
        public static int toUShort(byte[] ba, int offset)
        {
                int len = 2;
                int res = 0;

                for (int i = len - 1; i >= 0; i--)
                {
                        int v = ba[len - i - 1 + offset];
                        if (v < 0)
                                v += 256;
                        res += v << (8 * (i));
                }
                return res;
        }

        /// <summary>
        /// Casts the unsigned result, so values above 32767 wrap negative: {0xFF, 0xFE} gives 65534
        /// and then -2.
        /// </summary>
        public static short toShort(byte[] ba, int offset)
        {
                return (short) toUShort(ba, offset);
        }
        public static short toShort(byte[] ba)
        {
                return (short) toUShort(ba, 0);
        }
        public static int toInt(byte[] ba)
        {
                return toInt(ba, 0);
        }

        /// <summary>
        /// Big-endian four-byte read; a first byte of 0x80 or more shifts into the sign bit, so
        /// {0xFF, 0xFF, 0xFF, 0xFF} gives -1.
        /// </summary>
        public static int toInt(byte[] ba, int offset)
        {
                int len = 4;
                int res = 0;

                for (int i = len - 1; i >= 0; i--)
                {
                        int v = ba[len - i - 1 + offset];
                        if (v < 0)
                                v += 256;
                        res += v << (8 * (i));
                }
                return res;
        }

        public static long toLong(byte[] ba)
        {
                return toLong(ba, 0);
        }

        /// <summary>
        /// Big-endian eight-byte read; the cast to long before shifting is needed because an int
        /// shift count is masked to five bits, which would corrupt shifts of 32 to 56.
        /// </summary>
        public static long toLong(byte[] ba, int offset)
        {
                int len = 8;
                long res = 0;

                for (int i = len - 1; i >= 0; i--)
                {
                        int v = ba[len - i - 1 + offset];
                        if (v < 0)
                                v += 256;
                        res += (long) v << (8 * (i));
                }
                return res;
        }

        /// <summary>
        /// Writes v big-endian, most significant byte first, the inverse of toShort.
        /// </summary>
        public static byte[] getBytesFromShort(short v)
        {
                byte[] ba = new byte[2];

                for (int i = ba.Length-1; i >= 0; i--)
                        ba[ba.Length-1-i] = (byte) ((v >> (8 * (i))) & 0xFF);

                return ba;
        }

        /// <summary>
        /// Big-endian four bytes, the inverse of toInt: 258 gives {0, 0, 1, 2}.
        /// </summary>
        public static byte[] getBytesFromInt(int v)
        {
                byte[] ba = new byte[4];

                for (int i = ba.Length-1; i >= 0; i--)
                        ba[ba.Length-1-i] = (byte) ((v >> (8 * (i))) & 0xFF);

                return ba;
        }

        /// <summary>
        /// Big-endian eight bytes, the inverse of toLong.
        /// </summary>
        public static byte[] getBytesFromLong(long v)
        {
                byte[] ba = new byte[8];

                for (int i = ba.Length-1; i >= 0; i--)
                        ba[ba.Length-1-i] = (byte) ((v >> (8 * (i))) & 0xFF);

                return ba;
        }

	/// <summary>
	/// Always eight lowercase hex digits with leading zeros: 258 gives "00000102" and -1 gives
	/// "ffffffff".
	/// </summary>
	public static string toHexString(int x)
	{
		return toHex(getBytesFromInt(x));
	}

        /// <summary>
        /// Formats with the current culture, so month and day names follow the thread's culture
        /// settings.
        /// </summary>
        public static string getFormattedDate(string format, DateTime date)
        {
                return date.ToString(format);
        }

        ////////////////////////////////////////////////////////////////
        // crypto functions

        public static string md5hex(string s)
        {
                return toHex(md5(getBytes(s)));
        }

        public static byte[] md5(string s)
        {
                byte[] ba = getBytes(s);
                return md5(ba);
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest of ba.
        /// </summary>
        public static byte[] md5(byte[] ba)
        {
                MD5 md5 = new MD5CryptoServiceProvider();

                return md5.ComputeHash(ba);
        }

	/// <summary>
	/// Removes everything from each '&lt;' through the next '&gt;' and trims the result, so
	/// "a&lt;b&gt;c&lt;/b&gt; " gives "ac". An unclosed '&lt;' drops the rest of the string, and a
	/// '&gt;' outside a tag is kept.
	/// </summary>
	public static string stripHTML(string s)
	{
		StringBuilder b=new StringBuilder();
		bool inTag=false;
		int	len=s.Length;
		for(int i=0;i<len;i++)
		{
			char c=s[i];
			if(inTag && c=='>')
				inTag=false;
			else if(!inTag && c=='<')
				inTag=true;
			else if (!inTag)
				b.Append(c);
		}
		return b.ToString().Trim();
	}

        /// <summary>
        /// Returns len copies of c; a zero or negative len gives an empty string.
        /// </summary>
        public static string pad(char c, int len)
        {
		if (len<=0)
			return "";
                StringBuilder b=new StringBuilder();
                for(int i=0;i<len;i++)
                b.Append(c);

                return b.ToString();
        }

        /// <summary>
        /// Removes only trailing copies of c; if every character is c the loop ends at -1 and the
        /// result is empty.
        /// </summary>
        public static string removePad(string s, char c)
        {
                char[] sa=s.ToCharArray();
                int i;
                for(i=sa.Length-1;i>=0;i--)
                        if (sa[i]!=c)
                                break;
                return new string(sa, 0, i+1);
        }

        /// <summary>
        /// Returns the text after the last dot, without the dot; null, no dot or a trailing dot
        /// give "", while "a.tar.gz" gives "gz" and ".cfg" gives "cfg".
        /// </summary>
        public static string getFileExtension(string filename)
        {
		if (filename==null) 	return "";
		int l=filename.Length;
                int i=filename.LastIndexOf('.');
		if (i < 0 || i>=l-1) 	return "";
		return filename.Substring(i+1);
        }


        /// <summary>
        /// Sends one plain message through System.Web.Mail with authentication turned off by the
        /// CDO smtpauthenticate field. SmtpMail.SmtpServer is static, so the server set here
        /// applies process-wide to later sends as well. Send errors are not caught and reach the
        /// caller.
        /// </summary>
        public static void sendEmail(string server, string from, string to, string subject, string body)
        {
                MailMessage msg = new MailMessage();
                // A server given as "host:port" is reached on that port instead of 25.
                int colon = server.IndexOf(':');
                if (colon > 0)
                {
                        msg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", server.Substring(colon + 1));
                        server = server.Substring(0, colon);
                }
                SmtpMail.SmtpServer = server;

                msg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", 0);
                msg.From = from;
                msg.To = to;
                msg.Subject = subject;
                msg.Body = body;

                SmtpMail.Send(msg);
        }
}

}
