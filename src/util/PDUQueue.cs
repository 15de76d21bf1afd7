using System;
using System.Collections;

namespace dorsalin.util
{
/// <summary>
/// A thread-safe FIFO of PDUs holding at most maxSize entries (the oldest is dropped when full).
/// With expireMillis above 0, an entry older than that is dropped instead of being returned.
/// </summary>
public class PDUQueue
{
	private class Entry
	{
		public PDU pdu;
		public DateTime time = DateTime.Now;
	}

	private ArrayList m_list = new ArrayList();
	private int m_maxSize;
	private int m_expireMillis;

	public PDUQueue(int maxSize, int expireMillis)
	{
		m_maxSize = maxSize;
		m_expireMillis = expireMillis;
	}

	public PDUQueue queue(PDU pdu)
	{
		lock (m_list)
		{
			if (m_maxSize > 0 && m_list.Count >= m_maxSize)
				m_list.RemoveAt(0);
			Entry e = new Entry();
			e.pdu = pdu;
			m_list.Add(e);
		}
		return this;
	}

	public PDU deque()
	{
		return find(null);
	}

	/// <summary>
	/// Removes and returns the first entry the filter accepts (any entry for a null filter).
	/// </summary>
	public PDU find(PDUFilter filter)
	{
		lock (m_list)
		{
			for (int i = 0; i < m_list.Count; i++)
			{
				Entry e = (Entry)m_list[i];
				if (m_expireMillis > 0 && DateTime.Now.Subtract(e.time).TotalMilliseconds > m_expireMillis)
				{
					m_list.RemoveAt(i--);
					continue;
				}
				if (filter == null || filter.accept(e.pdu))
				{
					m_list.RemoveAt(i);
					return e.pdu;
				}
			}
		}
		return null;
	}
}
}
