/*
 * Models a whole framed message: a fixed four-byte identifier, a little-endian version, then
 * big-endian length, service type, status and session id, followed by any number of key and value
 * pairs. read validates the identifier, fills the header fields and then pulls KeyValue PDUs from
 * the buffer until no bytes remain. write emits the same layout from the current fields and list.
 */
using System;
using System.Text;
using System.Collections;

using dorsalin.util;
using dorsalin.proxy.yim;

using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.yimpdu
{
	public class Packet : BasePDU 
	{
		private byte[] PROTOCOLID = Helper.fromHex("594d5347");// YMSG, won't change ever
	
		/// <summary>
		/// The fixed header after the identifier is 4+2+2+4+4 = 16 bytes, so pairs start 20 bytes
		/// into the message.
		/// </summary>
		private int version;
		private short dataLength;
		private short serviceType;
		private int status;
		private int sessionID;
	
		private ArrayList keyValueList = new ArrayList();


		

		public int getVersion() 
		{
			return version;
		}
		
		public Packet setVersion(int version)
		{
			this.version = version;
			return this;
		}

		public short getDataLength()
		{
			return dataLength;
		}
		
		public Packet setDataLength(short dataLength)
		{
			this.dataLength = dataLength;
			return this;
		}

		public short getServiceType()
		{
			return serviceType;
		}
		
		public Packet setServiceType(short serviceType)
		{
			this.serviceType = serviceType;
			return this;
		}

		public int getStatus()
		{
			return status;
		}
		
		
		public Packet setStatus(int status)
		{
			this.status = status;
			return this;
		}

		
		public int getSessionID()
		{
			return sessionID;
		}
		
		public Packet setSessionID(int sessionID)
		{
			this.sessionID = sessionID;
			return this;
		}
		
		
		public Packet clearKeyValueList()
		{
			keyValueList.Clear();
			return this;
		}
		
		public Packet addKeyValue(KeyValue value)
		{
			keyValueList.Add(value);
			return this;
		}
		
		public int getKeyValueCount()
		{
			return keyValueList.Count;
		}
		
		/// <summary>
		/// Indexes in insertion order; an index outside 0 to getKeyValueCount()-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public KeyValue getKeyValue(int idx)
		{
			return (KeyValue) keyValueList[idx];
		}

		

		public override PDU read(Buffer buf)
		{
			buf.setPDUFactory(YIMPDUFactory.getInstance());
			UTF8Encoding utf8Encoding = new UTF8Encoding();
		
			affirm(Helper.compare(buf.getBytes(PROTOCOLID.Length), PROTOCOLID), "failed to read PROTOCOLID"); // YMSG
	 		
			// let the BufferImpl know we want little endian reading
			buf = buf.littleEndian();
			version = buf.getInt();

			// all remaining numbers will be read in normal big endian
			buf = buf.bigEndian();
			dataLength = buf.getShort();
			serviceType = buf.getShort();
			status = buf.getInt();
			sessionID = buf.getInt();
			
			// Clearing first means a reused instance never mixes pairs from an earlier read with
			// this one.
			keyValueList.Clear();
			
			// Any failure while parsing pairs, including a PDU that is not a KeyValue and so fails
			// the cast, is only logged at debug level. The pairs parsed before it stay in the
			// list, and read still returns this.
			try
			{
				while (buf.hasRemaining())
				{
					keyValueList.Add((KeyValue) buf.getPDU());
				}
			}
			catch (Exception ex)
			{
				this.log().debug(ex.ToString());
			}

			return this;
		}
		
		
		public override PDU write(Buffer buf)
		{
			buf.setPDUFactory(YIMPDUFactory.getInstance());
			UTF8Encoding utf8Encoding = new UTF8Encoding();
			
			buf.put(PROTOCOLID);
			
			// set buffer for writing version as little endian
			buf = buf.littleEndian();
			buf.putInt(version);
			
			// now write rest of PDU as big endian
			buf = buf.bigEndian();
			// dataLength is written as stored, not recomputed from the pairs, so keeping it in
			// step with them is left to the caller.
			buf.putShort(dataLength);
			buf.putShort(serviceType);
			buf.putInt(status);
			buf.putInt(sessionID);
			
			for (int i=0; i<keyValueList.Count; i++)
				buf.putPDU((KeyValue) keyValueList[i]);

			return this;
		}

		
		public override String ToString()
		{
			StringBuilder buf = new StringBuilder();
			
			buf.Append(" version=["+version+"]");
			buf.Append(" dataLength=["+dataLength+"]");
			buf.Append(" serviceType=["+serviceType+"]");
			buf.Append(" status=["+status+"]");
			buf.Append(" sessionID=["+sessionID+"]");
			
			if (keyValueList.Count > 0)
			{
				foreach (KeyValue kv in keyValueList)
					buf.Append(", ").Append(kv);
			}
							
			return buf.ToString();
		}

		private byte[] delimBytes = null;

	}
}
