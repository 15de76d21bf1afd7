/*
 * Shared constant values for the security code, holding no state and no logic.
 */
namespace dorsalin.proxy.security
{
	public class CryptoConstants
	{
		public const int MSGID_SIZE = 4;
		public const string ENCMSG_PREFIX = "dorsalin";
		public const string MULTIDEST_ENCMSG_PREFIX = "0qoCj";
		public const int ENCMSG_PREFIX_LEN = 7;
		public const char ENCMSG_TAG = '*';
	}
}
