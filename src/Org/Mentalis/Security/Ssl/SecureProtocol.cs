namespace Org.Mentalis.Security.Ssl {
	using System;

	/// <summary>
	/// The secure protocols that will be used for chosen security method.
	/// </summary>
	[Flags()]
	public enum SecureProtocol {
		/// <summary>
		/// Do not use any protocol (only useful for CombineProtocols()).
		/// </summary>
		None = 0,
		/// <summary>
		/// Use the Secure Socket layer Version 3.
		/// </summary>
		Ssl3 = 2,
		/// <summary>
		/// Use the Transport Layer Security Version 1.
		/// </summary>
		Tls1 = 4
    }
}
