/*
 * Carries one byte, read from and written to a Buffer as a single byte with no header or other
 * fields.
 */
namespace dorsalin.proxy.pdu.aimpdu {
   using System.Text;

   using dorsalin.util;
   public class SRV_END_OF_OFFLINE_MSGS : BasePDU
   {
      /// <summary>
      /// Held as a C# byte, so only 0 to 255 can be stored; a larger count cannot be represented.
      /// </summary>
      private byte numOfDroppedMsgs;

      public byte getNumOfDroppedMsgs()
      {
          return numOfDroppedMsgs;
      }

      public SRV_END_OF_OFFLINE_MSGS setNumOfDroppedMsgs(byte numOfDroppedMsgs)
      {
          this.numOfDroppedMsgs = numOfDroppedMsgs;
          return this;
      }

      public override PDU read(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          // getByte here and putByte in write keep the body exactly one byte long in both
          // directions.
          numOfDroppedMsgs = buf.getByte();
          return this;
      }

      public override PDU write(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          buf.putByte(numOfDroppedMsgs);
          return this;
      }

      public override string ToString()
      {
          StringBuilder str = new StringBuilder();
          str.Append(" numOfDroppedMsgs=[" + numOfDroppedMsgs + "]");
          return str.ToString();
      }
   } // end of class SRV_END_OF_OFFLINE_MSGS
} // end of package dorsalin.proxy.pdu.aimpdu
