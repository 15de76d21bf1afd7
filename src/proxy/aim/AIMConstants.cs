/*
 * Holds the numeric codes used when parsing AIM traffic: channel numbers, two header byte offsets,
 * family and subtype pairs, TLV type codes, message types, multi-client flags and user status
 * values. It also maps a status value to a display string. Everything is a compile-time constant
 * except the status strings and getStatus.
 */
namespace dorsalin.proxy.aim {
	internal class AIMConstants {

		public const int NEWCONN_CHANNEL = 0x1;
		public const int SNAC_CHANNEL = 0x2;
		public const int ERROR_CHANNEL = 0x3;
		public const int CLOSECONN_CHANNEL = 0x4;
		public const int KEEPALIVE_CHANNEL = 0x5;

		public const int PKT_SIZE_OFFSET = 4;
		public const int CHANNELID_OFFSET = 1;

		public const int TLV_SCREENNAME = 1;
		public const int TLV_BOSSERVER = 5;

		// FAMILIES
		public const int GENERIC_FAMILY = 0x1;
		public const int REDIRECT_SUBTYPE = 0x5;

		/// <summary>
		/// The login request and login reply share family 0x17, so only the subtype (0x6 or 0x3)
		/// tells them apart. The ICBM pairs below work the same way, with family 0x4 and subtypes
		/// 0x7 and 0x6.
		/// </summary>
		public const int CLI_AUTH_REQUEST_FAMILY = 0x17;
		public const int CLI_AUTH_REQUEST_SUBTYPE = 0x6;

		public const int SRV_LOGIN_REPLY_FAMILY = 0x17;
		public const int SRV_LOGIN_REPLY_SUBTYPE = 0x3;

		public const int SRV_CLIENT_ICBM_FAMILY = 0x4;
		public const int SRV_CLIENT_ICBM_SUBTYPE = 0x7;

		public const int CLI_SEND_ICBM_FAMILY = 0x4;
		public const int CLI_SEND_ICBM_SUBTYPE = 0x6;

		// TLVs for ICBM Messages
		public const int IM_MSGCHANNEL = 0x1;
		public const int IM_RTFMSGCHANNEL = 0x2;
		public const int TLV_MSGTEXT_ICBM = 0x101;
		public const int TLV_MSGDATA_ICBM = 0x02;
		public const int TLV_RENDEZVOUS_MSGDATA_ICBM = 0x05;

		// Buddy List Family
		public const int BUDDYLIST_MGMT_FAMILY = 0x3;
		public const int SRV_USER_ONLINE = 11;
		public const int SRV_USER_OFFLINE = 12;
		public const int TLV_USERSTATUS = 6;
		public const int TLV_EXTENTION_DATA_ICBMCH2 = 0x2711;

		// Message types
		public const int MTYPE_PLAIN		= 1	;
		public const int MTYPE_CHAT		= 2	;
		public const int MTYPE_FILEREQ		= 3	;
		public const int MTYPE_URL		= 4	;
		public const int MTYPE_AUTHREQ		= 6	;
		public const int MTYPE_AUTHDENY		= 7	;
		public const int MTYPE_AUTHOK		= 8	;
		public const int MTYPE_SERVER		= 9	;
		public const int MTYPE_ADDED		= 12	;
		public const int MTYPE_WWP		= 13	;
		public const int MTYPE_EEXPRESS  	= 14	;
		public const int MTYPE_CONTACTS		= 19	;
		public const int MTYPE_PLUGIN		= 26	;
		public const int MTYPE_AUTOAWAY	= 232		;
		public const int MTYPE_AUTOBUSY	= 233		;
		public const int MTYPE_AUTONA		= 234	;
		public const int MTYPE_AUTODND		= 235	;
		public const int MTYPE_AUTOFFC		= 236	;
		
		/* for multicLient */
		public const int MFLAG_NORMAL 	= 0x01;
		public const int MFLAG_AUTO		= 0x03;
		public const int MFLG_MULTI		= 0x80;

		// server status
		public const int USERSTATUS_ONLINE=(0x0000);
		public const int USERSTATUS_AWAY=(0x0001);
		public const int USERSTATUS_DND=(0x0002);
		public const int USERSTATUS_NA=(0x0004);
		public const int USERSTATUS_OCCUPIED=(0x0010);
		public const int USERSTATUS_FREE4CHAT=(0x0020);
		public const int USERSTATUS_INVISIBLE=(0x0100);

		/// <summary>
		/// These are static but not readonly, so code can reassign them at runtime, and getStatus
		/// returns whatever they hold at the moment of the call.
		/// </summary>
		public static string STATUS_ONLINE		=	"Online";
		public static string STATUS_AWAY		=	"Away";
		public static string STATUS_DND		=	"Do Not Disturb";
		public static string STATUS_NA			=	"Not Available";
		public static string STATUS_OCCUPIED	=	"Busy";
		public static string STATUS_FREE4CHAT	=	"Available";
		public static string STATUS_INVISIBLE	=	"Hidden";
		public static string STATUS_OFFLINE	=	"Offline";

		/// <summary>
		/// Uses an exact switch on the value. STATUS_OFFLINE is never returned here, because no
		/// status value maps to it.
		/// </summary>
		public static string getStatus(int status)
		{
			switch(status) {
			case (int)USERSTATUS_ONLINE:
				return STATUS_ONLINE;
			case (int)USERSTATUS_AWAY:
				return STATUS_AWAY;
			case (int)USERSTATUS_DND:
				return STATUS_DND;
			case (int)USERSTATUS_NA:
				return STATUS_NA;
			case (int)USERSTATUS_OCCUPIED:
				return STATUS_OCCUPIED;
			case (int)USERSTATUS_FREE4CHAT:
				return STATUS_FREE4CHAT;
			case (int)USERSTATUS_INVISIBLE:
				return STATUS_INVISIBLE;
			default:
				// The value is printed in decimal, so 0x0040 becomes "Unknown(64)".
				return "Unknown("+status+")";
			}
		}
	}
}
