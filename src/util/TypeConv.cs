using System;
using System.Globalization;

namespace dorsalin.util
{
/// <summary>
/// Conversions between the stored string form of a field and its value. Null and the empty string
/// read as false and 0.
/// </summary>
public class TypeConv
{
	public static string toString(string s)
	{
		return s == null ? "" : s;
	}

	public static string toString(int i)
	{
		return i.ToString(CultureInfo.InvariantCulture);
	}

	public static string toString(bool b)
	{
		return b ? "true" : "false";
	}

	public static string toString(float f)
	{
		return f.ToString(CultureInfo.InvariantCulture);
	}

	public static int toInt(string s)
	{
		if (s == null || s.Trim().Length == 0)
			return 0;
		return Int32.Parse(s.Trim(), CultureInfo.InvariantCulture);
	}

	public static int toInt(bool b)
	{
		return b ? 1 : 0;
	}

	public static bool toBoolean(string s)
	{
		return s != null && s.Trim().ToLower().Equals("true");
	}

	public static bool toBoolean(byte b)
	{
		return b != 0;
	}

	public static byte toByte(bool b)
	{
		return (byte)(b ? 1 : 0);
	}
}
}
