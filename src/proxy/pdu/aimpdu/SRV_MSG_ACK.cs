/*
 * Converts a body of a long id, a short message type and a string between a Buffer and this
 * object. read and write visit the fields in the same order (id, msgType, to), so any reordering
 * in one must be mirrored in the other. The string goes through the base class helpers getString
 * and putString.
 */
namespace dorsalin.proxy.pdu.aimpdu {
   using System.Text;
   
   using dorsalin.util;

   public class SRV_MSG_ACK : BasePDU
   {
      private long id;
      private short msgType;
      private string to;

      public long getId()
      {
          return id;
      }

      public SRV_MSG_ACK setId(long id)
      {
          this.id = id;
          return this;
      }

      public short getMsgType()
      {
          return msgType;
      }

      public SRV_MSG_ACK setMsgType(short msgType)
      {
          this.msgType = msgType;
          return this;
      }

      public string getTo()
      {
          return to;
      }

      public SRV_MSG_ACK setTo(string to)
      {
          this.to = to;
          return this;
      }

      public override PDU read(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          id = buf.getLong();
          msgType = buf.getShort();
          // The string comes last, after the fixed-width long and short, so it is read only once
          // those have been consumed.
          to = getString(buf);
          return this;
      }

      public override PDU write(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          buf.putLong(id);
          buf.putShort(msgType);
          putString(buf, to);
          return this;
      }

      public override string ToString()
      {
          StringBuilder str = new StringBuilder();
          str.Append(" id=[" + id + "]");
          str.Append(" msgType=[" + msgType + "]");
          str.Append(" to=[" + to + "]");
          return str.ToString();
      }
   }
} // end of package dorsalin.proxy.pdu.aimpdu
