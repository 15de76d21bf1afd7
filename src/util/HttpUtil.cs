/*
 * URL form encoding and decoding at the byte level, with string wrappers that go through Helper's
 * UTF-8 conversion so multi-byte characters are escaped byte by byte. Decoding turns '+' into a
 * space and two hex digits after '%' into one byte; encoding does the reverse for every byte
 * except letters, digits, '-', '.' and '_'.
 */
using System;
using System.Collections;
namespace dorsalin.util
{
public sealed class HttpUtil
{
	private static char[] hexChars= "0123456789ABCDEF".ToCharArray(); 
	public static byte[] UrlDecodeToBytes(byte[] bytes, int offset, int count)
	{
		// Null input gives null and a zero count an empty array, both before the range checks.
		if (bytes == null)
		    return null;

		if (count == 0)
		    return new byte[0];

		int len = bytes.Length;
		if (offset < 0 || offset >= len)
		{
		    throw new ArgumentOutOfRangeException("offset="+offset+", len="+len);
		}

		if (count < 0 || offset > (len - count))
		{
		    throw new ArgumentOutOfRangeException("count="+count+", offset="+offset+", len="+len);
		}

		ArrayList bytesArray = new ArrayList();
		int end = offset + count;
		for (int i = offset; i < end; i++)
		{
		    char ch = (char) bytes[i];
		    if (ch == '+')
		    {
		        ch = ' ';
		    }
		    else
		    {
		        // A '%' is decoded only when at least two bytes follow it inside the range;
		        // otherwise it is kept, so a trailing "%4" stays as is. Non-hex digits count as 0
		        // through GetInt.
		        if (ch == '%' && i < end - 2)
		        {
		            ch = GetChar(bytes, i + 1, 2);
		            i += 2;
		        }
		    }

		    bytesArray.Add((byte) ch);
		}

		return (byte[]) bytesArray.ToArray(typeof(byte));		
	}

	public static byte[] UrlEncodeToBytes(byte[] bytes, int offset, int count)
	{
	    if (bytes == null)
	            return null;

	    if (count == 0)
	        return new byte[0];

	  
	    int totalLen = bytes.Length;
	    if (totalLen == 0)
	        return new byte[0];

	    if (offset < 0 || offset >= totalLen)
	    {
	        throw new ArgumentOutOfRangeException("offset="+offset+", len="+totalLen);
	    }

	    if (count < 0 || offset > (totalLen - count))
	    {
	        throw new ArgumentOutOfRangeException("count="+count+", offset="+offset+", len="+totalLen);
	    }

	    ArrayList bytesArray = new ArrayList();

	    int end = offset + count;
	    for (int i = offset; i < end; i++)
	    {
	        char ch = (char) bytes[i];
	        if (ch == ' ')
	        {
	            bytesArray.Add((byte) '+');
	        }
	        else
	        {
	            // Escapes every byte outside 0-9, A-Z, a-z, '-', '.' and '_' as '%' plus two
	            // uppercase hex digits; "/" gives "%2F" and the UTF-8 bytes of 'é' give "%C3%A9".
	            if (
			ch < '0' && 
			ch != '-' && 
			ch != '.' || 
			(ch < 'A' && ch > '9') || 
			(ch > 'Z' && ch < 'a' && ch != '_') || 
			(ch > 'z'))
	            {
	                bytesArray.Add((byte) '%');
	                int num = ((int) ch) >> 4;
	                bytesArray.Add((byte) hexChars[num]);
	                num = ((int) ch) & 15;
	                bytesArray.Add((byte) hexChars[num]);
	            }
	            else
	            {
	                bytesArray.Add((byte) ch);
	            }
	        }
	    }

	    return (byte[]) bytesArray.ToArray(typeof(byte));

	}

	/// <summary>
	/// A null or empty string gives an empty string, since getBytes returns an empty array and a
	/// zero count returns early.
	/// </summary>
	public static string UrlEncode(string str)
	{
		byte[] data=Helper.getBytes(str);
		return Helper.toString(UrlEncodeToBytes(data,0,data.Length));
	}

	public static string UrlDecode(string str)
	{
		byte[] data=Helper.getBytes(str);
		return Helper.toString(UrlDecodeToBytes(data,0,data.Length));
	}

	private static char GetChar(byte[] bytes, int offset, int length)
	{
		int num = 0;
		int num2 = length + offset;
		for (int i = offset; i < num2; i++)
		{
		    int num3 = GetInt(bytes[i]);
		    num = (num << 4) + num3;
		}
		return (char) num;
	}

	/// <summary>
	/// Case-insensitive hex digit value; any non-hex byte gives 0 instead of throwing.
	/// </summary>
	private static int GetInt(byte b)
	{
		char ch = Char.ToUpper((char) b);
		if ((ch >= '0') && (ch <= '9'))
		{
		    return ch - '0';
		}
		if ((ch < 'A') || (ch > 'F'))
		{
		    return 0;
		}
		return ((ch - 'A') + 10);
	}
}

}
