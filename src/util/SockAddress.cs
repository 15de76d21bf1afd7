namespace dorsalin.util
{
/// <summary>
/// A host and port, read from and written as "host:port".
/// </summary>
public class SockAddress
{
	public string host;
	public int port;

	public SockAddress(string host, int port)
	{
		this.host = host;
		this.port = port;
	}

	public SockAddress(string hostport)
	{
		int idx = hostport.LastIndexOf(':');
		host = hostport.Substring(0, idx);
		port = TypeConv.toInt(hostport.Substring(idx + 1));
	}

	public override string ToString()
	{
		return host + ":" + port;
	}
}
}
