namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Marks a handler whose request ends in a redirect (a RedirectException) rather than a page.
	/// </summary>
	public interface Redirectable
	{
	}
}
