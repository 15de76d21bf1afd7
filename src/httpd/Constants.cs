namespace dorsalin.httpd
{
	/// <summary>
	/// The constants the web UI reads, which are those of the proxy core.
	/// </summary>
	public class Constants : dorsalin.proxy.core.Constants
	{
	}
}
