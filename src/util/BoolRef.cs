namespace dorsalin.util
{
/// <summary>
/// Mutable bool holder for passing a flag by reference.
/// </summary>
public class BoolRef
{
	private bool m_inner=false;

	public BoolRef(bool inner)
	{
		m_inner=inner;
	}

	public BoolRef()
	{
		m_inner=false;
	}

	public bool get()
	{
		return m_inner;
	}

	public BoolRef set(bool inner)
	{
		m_inner=inner;
		return this;
	}
}
}
