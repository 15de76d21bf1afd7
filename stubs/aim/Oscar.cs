// Stand-in for the AIM service's wire format (OSCAR), the outside servers that the program's AIM
// proxy (src/proxy/aim) relays: FLAP frames, SNAC headers and TLVs, read and written the way
// src/proxy/aim/AIMPacketFactory.cs and src/proxy/pdu/aimpdu parse them (all big-endian). Used by
// the AIM stand-in server beside this file and by the tests' OSCAR clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace AimStub
{
	/// <summary>One FLAP frame: 0x2A, channel, sequence number, 2-byte length, data.</summary>
	public class Flap
	{
		public int Channel;
		public byte[] Data;

		public Flap(int channel, byte[] data)
		{
			Channel = channel;
			Data = data;
		}

		/// <summary>SNAC family and subtype of a channel-2 frame.</summary>
		public int Family { get { return Oscar.U16(Data, 0); } }
		public int Subtype { get { return Oscar.U16(Data, 2); } }

		/// <summary>SNAC body after the 10-byte header (family, subtype, flags, request id).</summary>
		public byte[] Body
		{
			get
			{
				return Oscar.Slice(Data, 10, Data.Length - 10);
			}
		}
	}

	/// <summary>A FLAP connection: frames in and out over one socket.</summary>
	public class FlapStream
	{
		private Stream m_stream;
		private int m_seq = new Random().Next(0x7fff);
		private object m_writeLock = new object();

		public FlapStream(Socket sock)
		{
			m_stream = new NetworkStream(sock, true);
		}

		/// <summary>Next frame, or null when the other side closed the connection.</summary>
		public Flap Read()
		{
			byte[] head = readFully(6);
			if (head == null)
				return null;
			if (head[0] != 0x2A)
				throw new IOException("not a FLAP frame");
			byte[] data = readFully(Oscar.U16(head, 4));
			return data == null ? null : new Flap(head[1], data);
		}

		public void Write(int channel, byte[] data)
		{
			lock (m_writeLock)
			{
				m_seq = (m_seq + 1) & 0xffff;
				MemoryStream m = new MemoryStream();
				m.WriteByte(0x2A);
				m.WriteByte((byte)channel);
				Oscar.PutU16(m, m_seq);
				Oscar.PutU16(m, data.Length);
				m.Write(data, 0, data.Length);
				byte[] b = m.ToArray();
				m_stream.Write(b, 0, b.Length);
				m_stream.Flush();
			}
		}

		public void WriteSnac(int family, int subtype, byte[] body)
		{
			Write(2, Oscar.Cat(Oscar.Snac(family, subtype), body));
		}

		public void Close()
		{
			try { m_stream.Close(); } catch (Exception) { }
		}

		private byte[] readFully(int n)
		{
			byte[] b = new byte[n];
			int off = 0;
			while (off < n)
			{
				int r = m_stream.Read(b, off, n - off);
				if (r <= 0)
					return null;
				off += r;
			}
			return b;
		}
	}

	/// <summary>Encoding helpers: unsigned big-endian numbers, strings, TLVs, SNAC headers.</summary>
	public static class Oscar
	{
		private static int s_reqid = 0;

		public static int U16(byte[] b, int p) { return (b[p] << 8) | b[p + 1]; }

		public static void PutU16(Stream s, int v)
		{
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		public static byte[] U16(int v) { return new byte[] { (byte)(v >> 8), (byte)v }; }

		public static byte[] U32(long v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		public static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

		public static string Ascii(byte[] b) { return Encoding.ASCII.GetString(b); }

		/// <summary>A screen name or other string with a one-byte length in front.</summary>
		public static byte[] Str8(string s)
		{
			byte[] b = Ascii(s);
			return Cat(new byte[] { (byte)b.Length }, b);
		}

		public static byte[] Tlv(int type, byte[] value)
		{
			return Cat(U16(type), U16(value.Length), value);
		}

		/// <summary>SNAC header: family, subtype, flags 0, a fresh request id.</summary>
		public static byte[] Snac(int family, int subtype)
		{
			return Cat(U16(family), U16(subtype), U16(0), U32(System.Threading.Interlocked.Increment(ref s_reqid)));
		}

		public static byte[] Slice(byte[] b, int offset, int count)
		{
			byte[] r = new byte[count];
			Array.Copy(b, offset, r, 0, count);
			return r;
		}

		public static byte[] Cat(params byte[][] parts)
		{
			MemoryStream m = new MemoryStream();
			foreach (byte[] p in parts)
				m.Write(p, 0, p.Length);
			return m.ToArray();
		}

		/// <summary>Reads the TLVs of b from position p up to end, in order.</summary>
		public static List<KeyValuePair<int, byte[]>> Tlvs(byte[] b, int p, int end)
		{
			List<KeyValuePair<int, byte[]>> list = new List<KeyValuePair<int, byte[]>>();
			while (p + 4 <= end)
			{
				int len = U16(b, p + 2);
				byte[] v = new byte[len];
				Array.Copy(b, p + 4, v, 0, len);
				list.Add(new KeyValuePair<int, byte[]>(U16(b, p), v));
				p += 4 + len;
			}
			return list;
		}

		/// <summary>Value of the first TLV of the given type, or null.</summary>
		public static byte[] Find(List<KeyValuePair<int, byte[]>> tlvs, int type)
		{
			foreach (KeyValuePair<int, byte[]> t in tlvs)
				if (t.Key == type)
					return t.Value;
			return null;
		}

		/// <summary>
		/// Channel-1 ICBM message data (TLV 2): capabilities fragment 0x0501, then the text in
		/// fragment 0x0101 behind its charset and subset.
		/// </summary>
		public static byte[] MessageData(string text)
		{
			return Cat(Tlv(0x0501, new byte[] { 1 }), Tlv(0x0101, Cat(U16(0), U16(0), Encoding.UTF8.GetBytes(text))));
		}

		/// <summary>The text of channel-1 message data, or null when it has none.</summary>
		public static string MessageText(byte[] msgdata)
		{
			byte[] v = Find(Tlvs(msgdata, 0, msgdata.Length), 0x0101);
			return v == null || v.Length < 4 ? null : Encoding.UTF8.GetString(v, 4, v.Length - 4);
		}

		/// <summary>Screen names compare without case and spaces.</summary>
		public static string Normalize(string sn)
		{
			return sn.Replace(" ", "").ToLowerInvariant();
		}
	}
}
