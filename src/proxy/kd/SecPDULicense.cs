/*
 * License PDU made of a message-type marker followed by a license string and a version string,
 * written with the buffer's string encoding. read also accepts a second layout in which the
 * license length is a single byte offset by 256.
 */
using dorsalin.proxy.kd;
using dorsalin.util;
using System.Text;
using System.Net.Sockets;

namespace dorsalin.proxy.kd
{
	public
	class SecPDULicense : BasePDU
	{
		private byte[] MSGTYPE = Helper.fromHex("0A");
		private string license;
		private string version;
		
		public byte ID_MSGTYPE = Helper.fromHex("0A")[0];
    
		public string getLicense() { return license; }
		
		public SecPDULicense setLicense(string license) 
		{ 
			this.license = license; 
			return this; 
        }
		
		public string getVersion() { return version; }
		
		public SecPDULicense setVersion(string version) 
		{ 
			this.version = version;
			return this; 
        }

		public override PDU read(Buffer buf)
		{
			affirm(Helper.compare(buf.getBytes(MSGTYPE.Length), MSGTYPE), "failed to read MSGTYPE");
			// The position just after the type marker is kept so the body can be parsed again in
			// the other layout.
			int pos = buf.position();
			license = buf.getString();
			version = buf.getString();
			
			int versionLen = 25;
			
			// A version longer than 25 characters switches to the other layout: the length byte is
			// read unsigned plus 256, so a byte of 16 gives a 272-byte license.
			if(version.Length > versionLen)
			{
                // backward compatible
                buf.position(pos);
                int licenseLen = buf.getUByte() + 256;
                license = Helper.toString(buf.getBytes(licenseLen));
                version = buf.getString();
			}
			return this;
		}
		
		public override PDU write(Buffer buf)
		{
			buf.put(MSGTYPE);
			buf.putString(license);
			buf.putString(version);
			
			return this;
		}

		public override string ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.Append("LICENSE");
			buf.Append(" license=[" + license + "]");
			buf.Append(" version=[" + version + "]");
			return buf.ToString();
		}
    }
}
