namespace Org.Mentalis.Security.Ssl.Shared {
	/// <summary>
	/// Members name the order of hash updates; All updates Local twice.
	/// </summary>
	internal enum HashUpdate {
		Local = 0,
		Remote = 1,
		LocalRemote = 2, // Local, then Remote
		All = 3 // Local, Remote, then Local again
    }
}
