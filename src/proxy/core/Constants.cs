/*
 * Holds the proxy's shared values: buffer and idle-close sizes, a short name and a one-letter code
 * for each protocol, control-policy labels, notification texts paired with their keys, and
 * property names paired with their defaults. Only the first three are const. All the others are
 * public static fields, so code anywhere can reassign them at run time.
 */
namespace dorsalin.proxy.core {
    public class Constants {

	    /// <summary>
	    /// Size in bytes, 4096.
	    /// </summary>
	    public const int BUFFER_SIZE = 4096;
        /// <summary>
        /// 15 * 60 * 1000 = 900000 milliseconds, which is fifteen minutes.
        /// </summary>
        public const int NOREADCLOSE_MSEC = 15 * 60 * 1000;
        // names
        public const string BANNED_FILE_EX_NAME = "bannedFileEx";

        // protocol identifiers
        public static string PROTO_AIM = "aim";
        public static string PROTO_MSN = "msn";
        public static string PROTO_YIM = "yim";
        public static string PROTO_ICQ = "icq";
        public static string PROTO_MAIL = "email";
        public static string PROTO_FTP = "ftp";
        public static string PROTO_GROUP = "group";

        /// <summary>
        /// All seven codes are distinct single characters, each the first letter of the matching
        /// name above.
        /// </summary>
        public static char PROTO_AIM_ID = 'a';
        public static char PROTO_MSN_ID = 'm';
        public static char PROTO_YIM_ID = 'y';
        public static char PROTO_ICQ_ID = 'i';
        public static char PROTO_MAIL_ID = 'e';
        public static char PROTO_FTP_ID = 'f';
        public static char PROTO_GROUP_ID = 'g';

        // control policies
        public static string CP_STRICTSEC = "always secure";
        public static string CP_BESTEFFORTSEC = "best effort security";
        public static string CP_NOARCHIVE = "personal";
        public static string CP_ARCHIVE = "archive";
        public static string CP_RESET = "clear policy";

        public static string CP_STRICTSEC_MSG = "";
        public static string CP_BESTEFFORTSEC_MSG = "";
        public static string CP_NOARCHIVE_MSG = "";
        public static string CP_ARCHIVE_MSG = "";
        public static string CP_RESET_MSG = "";

        // notification message type
        public static string NOTIFMSG_BLOCKED_NAME = "nfBlocked";
        /// <summary>
        /// Each notification has a short _NAME key paired with the text. The blocked texts and the
        /// INT_ texts end with a space.
        /// </summary>
        public static string NOTIFMSG_BLOCKED = "Message blocked by networkTwister ";

        public static string NOTIFMSG_BLOCKED_CONTENT_NAME = "nfContentBlocked";
        public static string NOTIFMSG_BLOCKED_CONTENT = "Message content blocked by networkTwister ";

        /// <summary>
        /// The four INT_ notices cover every combination of logged or not and secured or not.
        /// </summary>
        public static string INT_NOTIFMSG_ARCHIVE_SECURE_NAME = "nfArcSec";
        public static string INT_NOTIFMSG_ARCHIVE_SECURE = "This conversation is being logged and secured by networkTwister ";

        public static string INT_NOTIFMSG_ARCHIVE_NOSECURE_NAME = "nfArcNosec";
        public static string INT_NOTIFMSG_ARCHIVE_NOSECURE = "This conversation is being logged by networkTwister ";

        public static string INT_NOTIFMSG_NOARCHIVE_SECURE_NAME = "nfNoarcSec";
        public static string INT_NOTIFMSG_NOARCHIVE_SECURE = "This conversation is secured by networkTwister ";

        public static string INT_NOTIFMSG_NOARCHIVE_NOSECURE_NAME = "nfNoarcNosec";
        public static string INT_NOTIFMSG_NOARCHIVE_NOSECURE = "This conversation is neither logged nor secured by networkTwister ";

        public static string EXT_NOTIFMSG_ARCHIVE_NOSEC_NAME = "extnfNoSec";
        /// <summary>
        /// The two EXT_NOTIFMSG texts are identical and differ only in their keys.
        /// </summary>
        public static string EXT_NOTIFMSG_ARCHIVE_NOSEC = "This conversation is not secured. Install networkTwister " +
                                                          " ( http://www.download-portal.example/index.shtml?tpl=download.shtml ) to secure it.";

        public static string EXT_NOTIFMSG_NOARCHIVE_NOSEC_NAME = "extnfNoArcNoSec";
        public static string EXT_NOTIFMSG_NOARCHIVE_NOSEC = "This conversation is not secured. Install networkTwister " +
                                                            " ( http://www.download-portal.example/index.shtml?tpl=download.shtml ) to secure it.";

        public static string EXT_SECUREIMLINK_NAME = "extnfForceSec";
        public static string EXT_SECUREIMLINK = "Request for secure communication.\r\n" +
            "Install networkTwister "+
            " ( http://www.download-portal.example/index.shtml?tpl=download.shtml ) to add security to your IM Client.";


        /// <summary>
        /// Follows the same key-and-text pairing as the notifications above.
        /// </summary>
        public static string FILE_TRANSFER_BLOCKED_NAME = "ftBlocked";
        public static string FILE_TRANSFER_BLOCKED = "File Transfer blocked by networkTwister ";

        // PROXYD properties
        public static string ADMIN_PWD_NAME = "adminpwd";
        /// <summary>
        /// Properties come in pairs, X_NAME for the key and X_DEFAULT for its value.
        /// </summary>
        public static string ADMIN_PWD_DEFAULT = "admin";
        public static string BANNED_PROXYD_PORTS_NAME = "bannedProxydPorts";
        public static string BANNED_PROXYD_PORTS_DEFAULT = "";
        public static string ALLOWED_PROXYD_PORTS_NAME = "allowedProxydPorts";
        /// <summary>
        /// The default is a single space-separated string holding three port numbers.
        /// </summary>
        public static string ALLOWED_PROXYD_PORTS_DEFAULT = "5190 5050 1863";

        public static string SNIFFER_INTERFACE_IDX_NAME = "snifferInterfaceIdx";
        /// <summary>
        /// The index is kept as the string "0", like every property default here.
        /// </summary>
        public static string SNIFFER_INTERFACE_IDX_DEFAULT = "0";
    }
}
