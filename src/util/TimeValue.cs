using System;

namespace dorsalin.util
{
/// <summary>
/// A value with the time it was set; once EXPIRE_SECS have passed it asks to be renewed once and
/// starts over.
/// </summary>
public class TimeValue
{
	public const int EXPIRE_SECS = 3600;

	public object obj;
	private DateTime m_time;

	public TimeValue(object obj)
	{
		this.obj = obj;
		m_time = DateTime.Now;
	}

	public bool isRenewOnExpired()
	{
		if (DateTime.Now.Subtract(m_time).TotalSeconds < EXPIRE_SECS)
			return false;
		m_time = DateTime.Now;
		return true;
	}
}
}
