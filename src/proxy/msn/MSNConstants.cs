/*
 * Constant tables for the MSN messenger protocol: three-letter presence codes, two-letter contact
 * list names, the default server and port, and timing values. Three static InitializableHashMap
 * instances, built when the class is initialized, map numeric error codes to error names, the
 * proxy's IMStatus values to presence codes, and presence codes to readable text. ERR_MAP and
 * STATUS_MAP call keyIfNoValue, and ERR_MAP passes it "Unknown".
 */
using dorsalin.util;
using dorsalin.agent;

namespace dorsalin.proxy.msn 
{
	public class MSNConstants
	{
		/// <summary>
		/// Three-letter presence codes; STATUS_MAP below pairs each one with display text.
		/// </summary>
		public const string STATUS_ONLINE  = "NLN";
		public const string STATUS_OFFLINE = "FLN";
		public const string STATUS_HIDDEN  = "HDN";
		public const string STATUS_BUSY    = "BSY";
		public const string STATUS_IDLE    = "IDL";
		public const string STATUS_BRB     = "BRB";
		public const string STATUS_AWAY    = "AWY";
		public const string STATUS_ONPHONE = "PHN";
		public const string STATUS_LUNCH   = "LUN";

		public const int    DEFAULT_MSGPAUSE_TIME = 500;

		public const string DEFAULT_MSN_SERVER = "messenger.hotmail.com";
		public const int    DEFAULT_MSN_PORT   = 1863;

		/// <summary>
		/// 50000 ms is 50 seconds.
		/// </summary>
		public const int    PING_TIMESPAN      = 50000; // ms

		/// <summary>
		/// Codes of the forward, allow, block and reverse contact lists.
		/// </summary>
		public const string FORWARDLIST = "FL";
		public const string ALLOWLIST = "AL";
		public const string BLOCKLIST = "BL";
		public const string REVERSELIST = "RL";

		/// <summary>
		/// Keys are numeric error codes held as strings, e.g. "911" maps to
		/// ERR_AUTHENTICATION_FAILED; codes not listed here have no entry of their own.
		/// </summary>
		public static InitializableHashMap ERR_MAP = new InitializableHashMap()
			.keyIfNoValue(true, "Unknown")
			.putInit("200", "ERR_SYNTAX_ERROR")
			.putInit("201", "ERR_INVALID_PARAMETER")
			.putInit("205", "ERR_INVALID_USER")
			.putInit("206", "ERR_FQDN_MISSING")
			.putInit("207", "ERR_ALREADY_LOGIN")
			.putInit("208", "ERR_INVALID_USERNAME")
			.putInit("209", "ERR_INVALID_FRIENDLY_NAME")
			.putInit("210", "ERR_LIST_FULL")
			.putInit("215", "ERR_ALREADY_THERE")
			.putInit("216", "ERR_NOT_ON_LIST")
			.putInit("218", "ERR_ALREADY_IN_THE_MODE")
			.putInit("219", "ERR_ALREADY_IN_OPPOSITE_LIST")
			.putInit("280", "ERR_SWITCHBOARD_FAILED ")
			.putInit("281", "ERR_NOTIFY_XFR_FAILED")
			.putInit("300", "ERR_REQUIRED_FIELDS_MISSING")
			.putInit("302", "ERR_NOT_LOGGED_IN")
			.putInit("500", "ERR_INTERNAL_SERVER")
			.putInit("501", "ERR_DB_SERVER")
			.putInit("510", "ERR_FILE_OPERATION")
			.putInit("520", "ERR_MEMORY_ALLOC")
			.putInit("600", "ERR_SERVER_BUSY")
			.putInit("601", "ERR_SERVER_UNAVAILABLE")
			.putInit("602", "ERR_PEER_NS_DOWN")
			.putInit("603", "ERR_DB_CONNECT")
			.putInit("604", "ERR_SERVER_GOING_DOWN")
			.putInit("707", "ERR_CREATE_CONNECTION")
			.putInit("711", "ERR_BLOCKING_WRITE")
			.putInit("712", "ERR_SESSION_OVERLOAD")
			.putInit("713", "ERR_USER_TOO_ACTIVE")
			.putInit("714", "ERR_TOO_MANY_SESSIONS")
			.putInit("715", "ERR_NOT_EXPECTED")
			.putInit("717", "ERR_BAD_FRIEND_FILE")
			.putInit("911", "ERR_AUTHENTICATION_FAILED")
			.putInit("913", "ERR_NOT_ALLOWED_WHEN_OFFLINE")
			.putInit("920", "ERR_NOT_ACCEPTING_NEW_USERS");

		/// <summary>
		/// Only five IMStatus values are mapped, and OFFLINE maps to the hidden code HDN rather
		/// than to FLN.
		/// </summary>
		public static InitializableHashMap IM_MSN_STATUSMAP = new InitializableHashMap()
			.putInit(IMStatus.ONLINE, STATUS_ONLINE)
			.putInit(IMStatus.OFFLINE, STATUS_HIDDEN)
			.putInit(IMStatus.AWAY, STATUS_AWAY)
			.putInit(IMStatus.BRB, STATUS_BRB)
			.putInit(IMStatus.BUSY, STATUS_BUSY);

		/// <summary>
		/// Covers all nine presence codes defined above, turning each into readable text such as
		/// "Be right back" for BRB.
		/// </summary>
		public static InitializableHashMap STATUS_MAP = new InitializableHashMap()
			.keyIfNoValue(true)
			.putInit(STATUS_ONLINE, "Online")
			.putInit(STATUS_OFFLINE, "Offline")
			.putInit(STATUS_HIDDEN, "Hidden")
			.putInit(STATUS_BUSY, "Busy")
			.putInit(STATUS_IDLE, "Idle")
			.putInit(STATUS_BRB, "Be right back")
			.putInit(STATUS_AWAY, "Away")
			.putInit(STATUS_ONPHONE, "On the Phone")
			.putInit(STATUS_LUNCH, "Out to Lunch");
	}
}
