using System;

namespace dorsalin.util
{
/// <summary>
/// The "time-offset" component: the clock in seconds since 1970. currGMTTime counts in GMT,
/// currTime in local time (GMT plus this machine's offset); getDate turns either back into the
/// date it stands for.
/// </summary>
public class TimeOffset
{
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1);

	public int currGMTTime()
	{
		return (int)DateTime.UtcNow.Subtract(EPOCH).TotalSeconds;
	}

	public int currTime()
	{
		return (int)DateTime.Now.Subtract(EPOCH).TotalSeconds;
	}

	public long currTimeMillis()
	{
		return (long)DateTime.Now.Subtract(EPOCH).TotalMilliseconds;
	}

	public DateTime getDate(int t)
	{
		return EPOCH.AddSeconds(t);
	}
}
}
