/*
 * Defines the text-command PDUs of a line-based protocol and the tables that tie each three-letter
 * command to a class. Constants holds a server-side and a client-side command map, plus the sets
 * of commands that carry a payload. Each PDU class wraps an MSNIMPDU and, in its constructor,
 * fixes the command, whether a transaction ID is used and whether a payload is enabled. read hands
 * the buffer to that wrapper and typed getters pull positional arguments back out of it, while
 * write either sends a raw string given to setArgs or rebuilds the argument list from the typed
 * fields.
 */
using dorsalin.proxy.msn;
using dorsalin.util;

namespace dorsalin.proxy.pdu.msnpdu {
   /// <summary>
   /// Static lookup tables keyed by command string, built once through chained putInit and addInit
   /// calls when the class is first used.
   /// </summary>
   public class Constants {
      /// <summary>
      /// Server-side map from command to fully qualified class name. Keys with the auth: prefix add
      /// a second entry for XFR and USR, so the same command can resolve to a different class. USR
      /// maps to HelloSwitchboardAcknowledge here, while the client map sends USR to
      /// HelloSwitchboard.
      /// </summary>
      public static InitializableHashMap SERVER_PDU_MAP = new InitializableHashMap()
            .putInit("VER", "dorsalin.proxy.pdu.msnpdu.Version")
            .putInit("QNG", "dorsalin.proxy.pdu.msnpdu.PINGResponse")
            .putInit("CVR", "dorsalin.proxy.pdu.msnpdu.CosnumerVersion")
            .putInit("RNG", "dorsalin.proxy.pdu.msnpdu.ChatInvite")
            .putInit("CHG", "dorsalin.proxy.pdu.msnpdu.ChangeStatus")
            .putInit("OUT", "dorsalin.proxy.pdu.msnpdu.Disconnect")
            .putInit("JOI", "dorsalin.proxy.pdu.msnpdu.CallAnswered")
            .putInit("ACK", "dorsalin.proxy.pdu.msnpdu.MessageAcknowledged")
            .putInit("NAK", "dorsalin.proxy.pdu.msnpdu.MessageNotAcknowledged")
            .putInit("USR", "dorsalin.proxy.pdu.msnpdu.HelloSwitchboardAcknowledge")
            .putInit("ANS", "dorsalin.proxy.pdu.msnpdu.AnswerRingAcknowledge")
            .putInit("XFR", "dorsalin.proxy.pdu.msnpdu.SwitchBoardResponse")
            .putInit("auth:XFR", "dorsalin.proxy.pdu.msnpdu.NotificationServerRedirect")
            .putInit("ADD", "dorsalin.proxy.pdu.msnpdu.AddResponse")
            .putInit("REM", "dorsalin.proxy.pdu.msnpdu.RemoveResponse")
            .putInit("auth:USR", "dorsalin.proxy.pdu.msnpdu.UserAuth")
            .putInit("LST", "dorsalin.proxy.pdu.msnpdu.BuddyList")
            .putInit("CAL", "dorsalin.proxy.pdu.msnpdu.CallRinging")
            .putInit("ILN", "dorsalin.proxy.pdu.msnpdu.InitialStatus")
            .putInit("NLN", "dorsalin.proxy.pdu.msnpdu.StatusChange")
            .putInit("FLN", "dorsalin.proxy.pdu.msnpdu.OfflineStatus")
            .putInit("CHL", "dorsalin.proxy.pdu.msnpdu.ServerChallenge")
            .putInit("QRY", "dorsalin.proxy.pdu.msnpdu.ServerChallengeResponseAck")
            .putInit("BYE", "dorsalin.proxy.pdu.msnpdu.PeerLeftSwitchboard")
            .putInit("BPR", "dorsalin.proxy.pdu.msnpdu.BuddyNotification")
            .putInit("IRO", "dorsalin.proxy.pdu.msnpdu.InitialRoster")
            .putInit("MSG", "dorsalin.proxy.pdu.msnpdu.ServerMessage")
            .putInit("NOT", "dorsalin.proxy.pdu.msnpdu.ServerNotification")
            .putInit("PAG", "dorsalin.proxy.pdu.msnpdu.ServerMsgToMobileDevice");
      /// <summary>
      /// Server commands that carry a payload; each entry also has a key in SERVER_PDU_MAP.
      /// </summary>
      public static InitializableHashSet SERVER_PDU_PAYLOADSUPPORTED = new InitializableHashSet()
            .addInit("MSG")
            .addInit("NOT")
            .addInit("PAG");
      /// <summary>
      /// Client-side map; unlike the server map, its values are bare class names without the
      /// namespace.
      /// </summary>
      public static InitializableHashMap CLIENT_PDU_MAP = new InitializableHashMap()
            .putInit("VER", "Version")
            .putInit("PNG", "PING")
            .putInit("CVR", "CosnumerVersion")
            .putInit("CHG", "ChangeStatus")
            .putInit("SYN", "SyncContactList")
            .putInit("OUT", "Disconnect")
            .putInit("CAL", "Call")
            .putInit("MSG", "Message")
            .putInit("USR", "HelloSwitchboard")
            .putInit("ANS", "AnswerRing")
            .putInit("XFR", "SwitchBoardRequest")
            .putInit("ADD", "AddToContactList")
            .putInit("ADD", "AddToAllowList")
            .putInit("REM", "RemoveFromContactList")
            .putInit("auth:USR", "UserAuth")
            .putInit("QRY", "ServerChallengeResponse");
      /// <summary>
      /// Client commands that carry a payload; MSG matches Message, the only class in this file
      /// whose constructor enables the payload.
      /// </summary>
      public static InitializableHashSet CLIENT_PDU_PAYLOADSUPPORTED = new InitializableHashSet()
            .addInit("MSG")
            .addInit("QRY");
   }

   /// <summary>
   /// VER command sent with a transaction ID and no payload; when no raw args are set, write sends
   /// the two fixed SUPPORTED strings.
   /// </summary>
   public class Version : BasePDU, TransactionIDSupported {
      /// <summary>
      /// Holds the command, the flags, the argument list and the transaction ID. Every getter, read
      /// and write go through it, so it holds this object's real state.
      /// </summary>
      public MSNIMPDU impl = new MSNIMPDU();
      /// <summary>
      /// The three settings fix how this type goes on the wire. They are set here so they are
      /// already in place before read or write can run.
      /// </summary>
      public Version() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("VER");
      }

      private static string SUPPORTED0 =  "MSNP9";
      private static string SUPPORTED1 =  "CVR0";

      private string args;
      /// <summary>
      /// Returns the arguments held by impl, meaning what read parsed or what write put there, not
      /// the string passed to setArgs.
      /// </summary>
      public string getArgs() {
        return impl.getArgs();
      }

      /// <summary>
      /// Kept locally and used only by write, where a non-null value replaces the default
      /// arguments.
      /// </summary>
      public Version setArgs(string args) {
        this.args = args;
        return this;
      }

      /// <summary>
      /// Delegates to impl, where read stores the parsed transaction ID and from which write takes
      /// it.
      /// </summary>
      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      /// <summary>
      /// Parsing is delegated entirely to impl; typed getters in these classes read from impl
      /// afterwards, so read must run before they return parsed values.
      /// </summary>
      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       // A raw argument string takes precedence, and the default arguments below are then skipped
       // entirely.
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        // Order sets the positions: SUPPORTED0 is added first and SUPPORTED1 second.
        impl.addArg(SUPPORTED0);
        impl.addArg(SUPPORTED1);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// PNG command with neither a transaction ID nor a payload, and no typed fields; without args,
   /// write passes impl on as it stands.
   /// </summary>
   public class PING : BasePDU {
      public MSNIMPDU impl = new MSNIMPDU();
      public PING() {
        impl.setTransactionIDEnabled(false);
        impl.setPayloadEnabled(false);
        impl.setCommand("PNG");
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public PING setArgs(string args) {
        this.args = args;
        return this;
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
       impl.write(buf);
       return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// QNG command shaped like PING, with no transaction ID and no payload; its arguments are
   /// reachable only as the raw string from getArgs.
   /// </summary>
   public class PINGResponse : BasePDU {
      public MSNIMPDU impl = new MSNIMPDU();
      public PINGResponse() {
        impl.setTransactionIDEnabled(false);
        impl.setPayloadEnabled(false);
        impl.setCommand("QNG");
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public PINGResponse setArgs(string args) {
        this.args = args;
        return this;
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
       impl.write(buf);
       return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// CVR command with a transaction ID; without raw args, write sends seven fixed strings followed
   /// by the user id.
   /// </summary>
   public class CosnumerVersion : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public CosnumerVersion() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("CVR");
      }

      private static string VER0 =  "0x0409";
      private static string VER1 =  "winnt";
      private static string VER2 =  "5.1";
      private static string VER3 =  "i386";
      private static string VER4 =  "MSNMSGR";
      private static string VER5 =  "6.0.0602";
      private static string VER6 =  "MSMSGS";

      private string userid;
      public string getUserid() {
        // The user id is slot 7 because write places it after the seven VER constants at slots 0
        // to 6. The getter reads that slot from impl and caches it in the field, replacing any
        // value given to setUserid.
        userid = impl.getArg(7);
        return userid;
      }

      /// <summary>
      /// The stored value is used only by write, as the eighth argument.
      /// </summary>
      public CosnumerVersion setUserid(string userid) {
        this.userid = userid;
        return this;
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public CosnumerVersion setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        // The order of these calls is the slot order on the wire; changing it moves the user id
        // away from the slot 7 that getUserid reads.
        impl.addArg(VER0);
        impl.addArg(VER1);
        impl.addArg(VER2);
        impl.addArg(VER3);
        impl.addArg(VER4);
        impl.addArg(VER5);
        impl.addArg(VER6);
        impl.addArg(userid);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// RNG command without a transaction ID. Its six positional arguments are exposed by typed
   /// getters that read impl slots 0 to 5, and write adds them back in that same order.
   /// </summary>
   public class ChatInvite : BasePDU {
      public MSNIMPDU impl = new MSNIMPDU();
      public ChatInvite() {
        impl.setTransactionIDEnabled(false);
        impl.setPayloadEnabled(false);
        impl.setCommand("RNG");
      }

      private string sessionID;
      public string getSessionID() {
        // Each getter here reads its slot from impl and overwrites the field with it, so after
        // read the fields reflect the parsed PDU rather than earlier setter calls.
        sessionID = impl.getArg(0);
        return sessionID;
      }

      public ChatInvite setSessionID(string sessionID) {
        this.sessionID = sessionID;
        return this;
      }

      private string socketAddress;
      public string getSocketAddress() {
        socketAddress = impl.getArg(1);
        return socketAddress;
      }

      public ChatInvite setSocketAddress(string socketAddress) {
        this.socketAddress = socketAddress;
        return this;
      }

      private string authType;
      public string getAuthType() {
        authType = impl.getArg(2);
        return authType;
      }

      public ChatInvite setAuthType(string authType) {
        this.authType = authType;
        return this;
      }

      private string authToken;
      public string getAuthToken() {
        authToken = impl.getArg(3);
        return authToken;
      }

      public ChatInvite setAuthToken(string authToken) {
        this.authToken = authToken;
        return this;
      }

      private string from;
      public string getFrom() {
        from = impl.getArg(4);
        return from;
      }

      public ChatInvite setFrom(string from) {
        this.from = from;
        return this;
      }

      private string friendlyName;
      public string getFriendlyName() {
        // Slot 5 is URL-decoded when read, mirroring the urlEncode that write applies to the same
        // value.
        friendlyName = Helper.urlDecode(impl.getArg(5));
        return friendlyName;
      }

      public ChatInvite setFriendlyName(string friendlyName) {
        this.friendlyName = friendlyName;
        return this;
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public ChatInvite setArgs(string args) {
        this.args = args;
        return this;
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        // The order of these calls sets the slot numbers the getters use; moving a line shifts
        // every later getter.
        impl.addArg(sessionID);
        impl.addArg(socketAddress);
        impl.addArg(authType);
        impl.addArg(authToken);
        impl.addArg(from);
        // Only the friendly name is encoded, matching the decode in getFriendlyName; the other
        // values go out as set.
        impl.addArg(Helper.urlEncode(friendlyName));
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// CHG command with a transaction ID; write sends the status at slot 0 and the fixed
   /// STATUS_SUFFIX at slot 1, and getStatus reads slot 0 back.
   /// </summary>
   public class ChangeStatus : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public ChangeStatus() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("CHG");
      }

      private static string STATUS_SUFFIX =  "0";

      private string status;
      public string getStatus() {
        status = impl.getArg(0);
        return status;
      }

      public ChangeStatus setStatus(string status) {
        this.status = status;
        return this;
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public ChangeStatus setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        // Status must come first, because getStatus reads slot 0 and the suffix fills slot 1.
        impl.addArg(status);
        impl.addArg(STATUS_SUFFIX);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// SYN command with a transaction ID; without raw args, it sends KNOWN_CONTACTLIST_VERSION as
   /// its only argument.
   /// </summary>
   public class SyncContactList : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public SyncContactList() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("SYN");
      }

      private static string KNOWN_CONTACTLIST_VERSION =  "0";

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public SyncContactList setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        impl.addArg(KNOWN_CONTACTLIST_VERSION);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// OUT command without a transaction ID or payload and with no typed fields, so write sends
   /// either the raw args or impl as it stands.
   /// </summary>
   public class Disconnect : BasePDU {
      public MSNIMPDU impl = new MSNIMPDU();
      public Disconnect() {
        impl.setTransactionIDEnabled(false);
        impl.setPayloadEnabled(false);
        impl.setCommand("OUT");
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public Disconnect setArgs(string args) {
        this.args = args;
        return this;
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
       impl.write(buf);
       return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// CAL command with a transaction ID and one argument, the buddy id at slot 0, which write adds
   /// and getBuddyID reads.
   /// </summary>
   public class Call : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public Call() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("CAL");
      }

      private string buddyID;
      public string getBuddyID() {
        buddyID = impl.getArg(0);
        return buddyID;
      }

      public Call setBuddyID(string buddyID) {
        this.buddyID = buddyID;
        return this;
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public Call setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        impl.addArg(buddyID);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// JOI command with no transaction ID and no payload; parsed arguments are reachable only
   /// through getArgs.
   /// </summary>
   public class CallAnswered : BasePDU {
      public MSNIMPDU impl = new MSNIMPDU();
      public CallAnswered() {
        impl.setTransactionIDEnabled(false);
        impl.setPayloadEnabled(false);
        impl.setCommand("JOI");
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public CallAnswered setArgs(string args) {
        this.args = args;
        return this;
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
       impl.write(buf);
       return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// MSG command and the one class here with the payload enabled; the payload lives on impl rather
   /// than in a local field.
   /// </summary>
   public class Message : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public Message() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(true);
        impl.setCommand("MSG");
      }

      private static string ACKNOWLEDGEMENT_REQUEST =  "U";

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public Message setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public byte[] getPayload() {
        return impl.getPayload();
      }

      /// <summary>
      /// Goes straight to impl, so unlike the other setters it also affects the raw-args branch of
      /// write.
      /// </summary>
      public Message setPayload(byte[] payload) {
        impl.setPayload(payload);
        return this;
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        // Without raw args, the fixed ACKNOWLEDGEMENT_REQUEST value is the only argument added;
        // the payload set earlier is still held on impl.
        impl.addArg(ACKNOWLEDGEMENT_REQUEST);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// ACK command with a transaction ID and no typed fields; only the raw args and the transaction
   /// ID are exposed.
   /// </summary>
   public class MessageAcknowledged : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public MessageAcknowledged() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("ACK");
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public MessageAcknowledged setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
       impl.write(buf);
       return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// NAK command with a transaction ID, shaped like MessageAcknowledged, exposing only the raw
   /// args and the transaction ID.
   /// </summary>
   public class MessageNotAcknowledged : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public MessageNotAcknowledged() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("NAK");
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public MessageNotAcknowledged setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
       impl.write(buf);
       return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// USR command with a transaction ID; write adds the user id at slot 0 and the challenge at slot
   /// 1, which are the slots the two getters read.
   /// </summary>
   public class HelloSwitchboard : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public HelloSwitchboard() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("USR");
      }

      private string userID;
      public string getUserID() {
        userID = impl.getArg(0);
        return userID;
      }

      public HelloSwitchboard setUserID(string userID) {
        this.userID = userID;
        return this;
      }

      private string challenge;
      public string getChallenge() {
        challenge = impl.getArg(1);
        return challenge;
      }

      public HelloSwitchboard setChallenge(string challenge) {
        this.challenge = challenge;
        return this;
      }

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public HelloSwitchboard setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        // Swapping these two calls would make getUserID and getChallenge return each other's
        // values after a round trip.
        impl.addArg(userID);
        impl.addArg(challenge);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

   /// <summary>
   /// USR command that shares its command string with HelloSwitchboard; the two maps in Constants
   /// decide which class handles USR in each direction. Without raw args, it sends the fixed OK
   /// argument.
   /// </summary>
   public class HelloSwitchboardAcknowledge : BasePDU, TransactionIDSupported {
      public MSNIMPDU impl = new MSNIMPDU();
      public HelloSwitchboardAcknowledge() {
        impl.setTransactionIDEnabled(true);
        impl.setPayloadEnabled(false);
        impl.setCommand("USR");
      }

      private static string OK =  "OK";

      private string args;
      public string getArgs() {
        return impl.getArgs();
      }

      public HelloSwitchboardAcknowledge setArgs(string args) {
        this.args = args;
        return this;
      }

      public int getTransactionID() {
        return impl.getTransactionID();
      }

      public void setTransactionID(int transactionID) {
        impl.setTransactionID(transactionID);
      }

      public override PDU read(Buffer buf) {
       impl.read(buf);
       return this;
      }

      public override PDU write(Buffer buf) {
       if (args != null) {
         impl.setArgs(args).write(buf);
         return this;
       }
        impl.addArg(OK);
        impl.write(buf);
        return this;
      }

      public override string ToString() {
        return impl.ToString(); }

   }

} // end of package dorsalin.proxy.pdu.msnpdu
