namespace Org.Mentalis.Security.Certificates {
	/// <summary>
	/// Specifies where to open the Crypto API certificate store.
	/// </summary>
	public enum StoreLocation	{
		/// <summary>
		/// Store location unspecified.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Open the Crypto API certificate store for the current user.
		/// </summary>
		CurrentUser = 65536,
		/// <summary>
		/// Open the Crypto API certificate store for the local computer.
		/// </summary>
		LocalMachine = 131072,
		/// <summary>
		/// Open the Crypto API certificate store for the calling service.
		/// </summary>
		CurrentService = 262144,
		/// <summary>
		/// Open the Crypto API certificate store for services. Valid only on remote computers.
		/// </summary>
		Services = 327680,
		/// <summary>
		/// Open the Crypto API certificate store for users. Valid only on remote computers.
		/// </summary>
		Users = 393216,
		/// <summary>
		/// Open the Crypto API certificate store for the current user with an active Group Policy.
		/// </summary>
		CurrentUserGroupPolicy = 458752,
		/// <summary>
		/// Open the Crypto API certificate store for the local machine with an active Group Policy.
		/// </summary>
		LocalMachineGroupPolicy = 524288,
		/// <summary>
		/// Open the Crypto API certificate store for the local machine as part of a Lightweight Directory Access 
		/// Protocol (LDAP) directory.
		/// </summary>
		LocalMachineEnterprise = 589824
	}
} // namespace
