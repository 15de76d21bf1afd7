using System.Collections;

namespace dorsalin.util
{
/// <summary>
/// Pool of fixed size I/O arrays. get takes one (new when the pool is empty), put hands one back.
/// </summary>
public class Alloc
{
	public const int SIZE = 0x8000;
	private const int MAXPOOLED = 256;

	private static Stack s_pool = new Stack();

	public static byte[] get()
	{
		lock (s_pool)
		{
			if (s_pool.Count > 0)
				return (byte[])s_pool.Pop();
		}
		return new byte[SIZE];
	}

	/// <summary>
	/// Arrays of another size (grown buffers) and arrays beyond the pool size are dropped.
	/// </summary>
	public static void put(byte[] b)
	{
		if (b == null || b.Length != SIZE)
			return;
		lock (s_pool)
		{
			if (s_pool.Count < MAXPOOLED)
				s_pool.Push(b);
		}
	}
}
}
