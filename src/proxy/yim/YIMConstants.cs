namespace dorsalin.proxy.yim
{
	internal class YIMConstants
	{
		/// <summary>
		/// Every packet starts with a 20-byte header: "YMSG", version, payload length at offset 8,
		/// service at offset 10, status and session id.
		/// </summary>
		public const int HEADER_LEN = 20;
		public const int DATALEN_OFFSET = 8;
		public const int SERVICE_OFFSET = 10;

		// services
		public const int SERVICE_LOGON = 0x01;
		public const int SERVICE_LOGOFF = 0x02;
		public const int SERVICE_ISAWAY = 0x03;
		public const int SERVICE_ISBACK = 0x04;
		public const int SERVICE_MESSAGE = 0x06;
		public const int SERVICE_STATUS_UPDATE = 0xc6;

		// keys
		public const string KEY_ID = "0";
		public const string KEY_FROM_SELF = "1";
		public const string KEY_FROM = "4";
		public const string KEY_TO = "5";
		public const string KEY_BUDDY = "7";
		public const string KEY_STATUS = "10";
		public const string KEY_MSG = "14";
		public const string KEY_STATUS_MSG = "19";

		public const int STATUS_CUSTOM = 99;

		public static string STATUS_ONLINE = "Online";
		public static string STATUS_OFFLINE = "Offline";

		/// <summary>
		/// Display text of a standard status code; codes not named here come back as
		/// "Unknown(n)".
		/// </summary>
		public static string getStatus(int status)
		{
			switch (status) {
			case 0: return STATUS_ONLINE;
			case 1: return "Be right back";
			case 2: return "Busy";
			case 3: return "Not at home";
			case 4: return "Not at my desk";
			case 5: return "Not in the office";
			case 6: return "On the phone";
			case 7: return "On vacation";
			case 8: return "Out to lunch";
			case 9: return "Stepped out";
			case 12: return "Hidden";
			case 999: return "Idle";
			default: return "Unknown(" + status + ")";
			}
		}
	}
}
