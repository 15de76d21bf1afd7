/*
 * Models a fixed eight-byte reply with the same layout as FAILURE: a version byte and a code byte
 * checked against constants, a two-byte port and four address bytes, with no terminator. read
 * fills the fields from a Buffer and write emits them in the same order.
 */
using System;
using System.Text;

using dorsalin.util;

using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.socks4pdu
{
	public class SUCCESS : BasePDU
	{
		/// <summary>
		/// A signed short, so ports above 32767 read back as negative numbers; write puts the same
		/// two bytes back.
		/// </summary>
		private short port;
		private byte IP0;
		private byte IP1;
		private byte IP2;
		private byte IP3;

		public short getPort()
		{
			return port;
		}
		
		public SUCCESS setPort(short port)
		{
			this.port = port;
			return this;
		}
		
		public byte getIP0()
		{
			return IP0;
		}
		
		public SUCCESS setIP0(byte IP0)
		{
			this.IP0 = IP0;
			return this;
		}
		
		public byte getIP1()
		{
			return IP1;
		}
		
		public SUCCESS setIP1(byte IP1)
		{
			this.IP1 = IP1;
			return this;
		}
		
		public byte getIP2()
		{
			return IP2;
		}
		
		public SUCCESS setIP2(byte IP2)
		{
			this.IP2 = IP2;
			return this;
		}
		
		public byte getIP3()
		{
			return IP3;
		}
		
		public SUCCESS setIP3(byte IP3)
		{
			this.IP3 = IP3;
			return this;
		}

		/// <summary>
		/// When reading, the code byte check is the only thing that tells this reply apart from
		/// FAILURE.
		/// </summary>
		public override PDU read(Buffer buf)
		{
			UTF8Encoding utf8Encoding = new UTF8Encoding();
		
			affirm(Helper.compare(buf.getBytes(VERSION.Length), VERSION), "failed to read VERSION"); // VERSION
			affirm(Helper.compare(buf.getBytes(CMDID.Length), CMDID), "failed to read CMDID"); // CMDID; 

			port = buf.getShort();
			IP0 = buf.getByte();
			IP1 = buf.getByte();
			IP2 = buf.getByte();
			IP3 = buf.getByte();

			return this;
		}
				
		public override PDU write(Buffer buf)
		{
			UTF8Encoding utf8Encoding = new UTF8Encoding();
			
			buf.put(VERSION);
			buf.put(CMDID);	
	
			buf.putShort(port);
			buf.putByte(IP0);
			buf.putByte(IP1);
			buf.putByte(IP2);
			buf.putByte(IP3);
	
			return this;
		}


		public override String ToString()
		{
			StringBuilder buf = new StringBuilder();

			buf.Append(" port=["+port+"]");
			buf.Append(" IP0=["+IP0+"]");
			buf.Append(" IP1=["+IP1+"]");
			buf.Append(" IP2=["+IP2+"]");
			buf.Append(" IP3=["+IP3+"]");
				
			return buf.ToString();
		}



		private byte[] delimBytes = null;

		/// <summary>
		/// Fixed header bytes; write emits these regardless of the field values set.
		/// </summary>
		private byte[] VERSION = Helper.fromHex("00");
		private byte[] CMDID = Helper.fromHex("5A");


	
	}
}
