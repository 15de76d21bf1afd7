namespace dorsalin.util
{
/// <summary>
/// Mutable object holder for passing a value by reference.
/// </summary>
public class Ref
{
	private object m_inner=null;

	public Ref()
	{
		m_inner=null;
	}

	public object get()
	{
		return m_inner;
	}

	public Ref set(object inner)
	{
		m_inner=inner;
		return this;
	}
}
}
