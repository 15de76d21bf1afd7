using System;
using System.Text.RegularExpressions;

namespace dorsalin.util
{
/// <summary>
/// A text replacement rule: every occurrence of the word or phrase name (case-insensitive, not
/// inside a longer word) is replaced by value. Rules sort by name.
/// </summary>
public class RegexPatternValue : IComparable
{
	private int m_id;
	private string m_name;
	private string m_value;
	private Regex m_regex;

	public RegexPatternValue(int id, string name, string value)
	{
		m_id = id;
		m_name = name;
		m_value = value;
		m_regex = new Regex("(?<!\\w)" + Regex.Escape(name) + "(?!\\w)", RegexOptions.IgnoreCase);
	}

	public int getID()
	{
		return m_id;
	}

	public void setID(int id)
	{
		m_id = id;
	}

	public string getName()
	{
		return m_name;
	}

	public string getValue()
	{
		return m_value;
	}

	public string replace(string s)
	{
		return m_regex.Replace(s, m_value.Replace("$", "$$"));
	}

	public int CompareTo(object o)
	{
		return String.Compare(m_name, ((RegexPatternValue)o).m_name, true);
	}
}
}
