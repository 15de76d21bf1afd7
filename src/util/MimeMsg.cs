/*
 * Parses a header-and-body message from a buffer: lines up to the first empty line are headers
 * split at the first colon, and the bytes after it are the body. Header keys and values can be
 * lowercased separately, and getHeader lowercases its argument to match when keys were lowercased.
 * write emits the header bytes, a CRLF and the body, rebuilding the header bytes from the stored
 * lines when none were captured.
 */
using System;
using System.Collections;

namespace dorsalin.util
{
public class MimeMsg : BasePDU
{
	private byte[] m_bodyData;
	private byte[] m_headerData;
	private Hashtable m_headerMap = new Hashtable();
	private ArrayList m_headers = new ArrayList();
        private ArrayList m_lines = new ArrayList();
	bool m_headerLowerCase=true;

        public MimeMsg(byte[] data, bool headerValueLowerCase)
        {
                init(Buffer.wrap(data), headerValueLowerCase);
        }

        public MimeMsg(byte[] data)
        {
                init(Buffer.wrap(data),true);
        }

        public MimeMsg(Buffer buf, bool headerValueLowerCase)
        {
                init(buf, headerValueLowerCase);
        }

        public MimeMsg(Buffer buf, bool headerLowerCase, bool valueLowerCase)
        {
                init(buf, headerLowerCase,valueLowerCase);
        }


        public MimeMsg(Buffer buf)
        {
                init(buf, true);
        }

	public MimeMsg()
	{

	}
	private void init(Buffer buf, bool headerValueLowerCase)
	{
		init(buf,headerValueLowerCase,headerValueLowerCase);
	}

	/// <summary>
	/// If the buffer ends before an empty line, every line is a header and both the captured header
	/// bytes and the body stay null.
	/// </summary>
	private void init(Buffer buf, bool headerLowerCase, bool valueLowerCase)
	{
		this.m_headerLowerCase=headerLowerCase;
		while (buf.hasRemaining())
		{
			int pos=buf.position();
			string line=BufHelper.readLine(buf);
			if (line.Length==0)
			{
				// The captured header bytes end where the blank line starts, which is why write
				// adds a CRLF back.
				this.m_headerData=buf.getBytes(0,pos);
				this.m_bodyData=buf.getRemaining();
				return;
			}
			int idx=line.IndexOf(':');
			string key,val;
                	// A line without a colon becomes a key with an empty value and is neither
                	// trimmed nor lowercased.
                	if (idx<0)
			{
				key=line;
				val="";
			}
			else
			{
				key=line.Substring(0,idx).Trim();
				val=line.Substring(idx+1).Trim();
				if (headerLowerCase)
					key=key.ToLower();
				if (valueLowerCase)
					val=val.ToLower();
			}
                        // A repeated key keeps only its last value in the map while m_headers
                        // lists each occurrence, so getHeaderCount counts repeats.
                        this.m_headerMap[key]=val;
                        this.m_headers.Add(key);
                        this.m_lines.Add(line);
		}
	}

	public string getHeader(string header)
	{
		if(this.m_headerLowerCase)
			header=header.ToLower();
		return (string)this.m_headerMap[header];
	}

	public string getHeaderAt(int idx)
	{
		return (string)this.m_headers[idx];
	}

	public int getHeaderCount()
	{
		return this.m_headers.Count;
	}

	public string getBody()
	{
		return Helper.toString(this.m_bodyData);
	}

	public void setBody(string body)
	{
		this.m_bodyData=Helper.getBytes(body);
	}

	public byte[] getBodyBytes()
	{
		return this.m_bodyData;
	}

	public byte[] getData()
	{
		Buffer buf=Buffer.allocate();
		write(buf);
		buf.flip();
		byte[] b=buf.getRemaining();
		buf.done();
		return b;
	}

        public override PDU read(Buffer buf)
        {
		init(buf,true);
                return this;
        }

        public override PDU write(Buffer buf)
        {
		buf.put(getHeaderData());
		buf.put(BufHelper.CRLF);
		buf.put(this.m_bodyData);
                return this;
        }

	public void setHeaderAt(int idx, string key, string value)
	{
	}

	public void removeHeaderAt(int idx)
	{
	}

	public byte[] getHeaderData()
	{
		if (this.m_headerData==null)
		{
			Buffer buf=Buffer.allocate();
			int size=getHeaderCount();
			for (int i=0;i<size;i++)
			{
				BufHelper.writeLine(buf,(string)this.m_lines[i]);
			}
			buf.flip();
			this.m_headerData=buf.getRemaining();
			buf.done();
		}
		return this.m_headerData;
	}
}
}
