namespace Org.Mentalis.Security.Cryptography {
	/// <summary>
	/// Specifies whether the <see cref="ProtectedData"/> can be decrypted by the current 
	/// user or the local machine.
	/// </summary>
	public enum ProtectionType {
		/// <summary>
		/// Specifies that the data can be decrypted by any process running on the 
		/// same computer as the calling process.
		/// </summary>
		LocalMachine = 0,
		/// <summary>
		/// Specifies that the data can only be decrypted by a process running under 
		/// the same user account as the one in which the calling process is running.
		/// </summary>
		CurrentUser = 1
    }
}
