/*
 * PDU carrying a single text line: read fills it from the buffer through BufHelper.readLine and
 * write emits it through BufHelper.writeLine. The line stays null until set or read, and ToString
 * returns it unchanged.
 */
using System;
namespace dorsalin.util
{

public class LinePDU : BasePDU
{
	private string m_line=null;

	public LinePDU setLine(string line)
	{
		m_line=line;
		return this;
	}

	public string getLine()
	{
		return m_line;
	}

        public override PDU read(Buffer buf)
        {
		m_line=BufHelper.readLine(buf,true);
                return this;
        }

        public override PDU write(Buffer buf)
        {
		BufHelper.writeLine(buf,m_line);
                return this;
        }

        public override string ToString()
        {
                return m_line;
        }
}

}
