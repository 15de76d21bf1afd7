namespace Org.Mentalis.Security.Ssl {
	using System;

	using Org.Mentalis.Security.Certificates;

	/// <summary>
	/// Provides extra specification to configure the security environment.
	/// </summary>
	[Flags()]
	public enum SecurityFlags {
		/// <summary>
		/// Default security flags.
		/// </summary>
		Default = 0,
		/// <summary>
		/// The client must authenticate itself to the SSL server. Only applicable when SecurityOptions.Entity == Client.
		/// </summary>
		MutualAuthentication = 0x00000001,
		/// <summary>
		/// Do not send an empty record before an output record to defend against the known IV (Initial Value) weakness 
		/// of the CBC (Cipher Block Chaining) mode ciphers.
		/// </summary>
		DontSendEmptyRecord = 0x00000002,
		/// <summary>
		/// Ignore the fact that the currently installed version of SChannel does not support the maximum protocol value defined 
		/// in the <see cref="SecureProtocol"/> enumeration. 
		/// </summary>
		/// <remarks>
		/// This setting is useful to connect to remote servers that reject protocols that are not the maximum protocol.
		/// </remarks>
		IgnoreMaxProtocol = 0x00000004
	}
}
