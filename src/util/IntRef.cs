/*
 * Mutable int holder that can be shared by reference; set returns the instance for chaining.
 */
namespace dorsalin.util
{
public class IntRef
{
	private int m_inner=0;

	public IntRef(int inner)
	{
		m_inner=inner;
	}

	public IntRef()
	{
		m_inner=0;
	}

	public int get()
	{
		return m_inner;
	}

	public IntRef set(int inner)
	{
		m_inner=inner;
		return this;
	}
}
}
