namespace dorsalin.proxy.security
{
/// <summary>
/// The outcome of encrypting or decrypting one message: the text to pass on, and whether it
/// travelled secured and was archived.
/// </summary>
public class TransformResult
{
	private string m_msg;
	private bool m_secured;
	private bool m_archived;

	public TransformResult(string msg, bool secured, bool archived)
	{
		m_msg = msg;
		m_secured = secured;
		m_archived = archived;
	}

	public string getMsg()
	{
		return m_msg;
	}

	public bool isSecured()
	{
		return m_secured;
	}

	public bool isArchived()
	{
		return m_archived;
	}
}
}
