/*
 * Holds one short error code and moves it between a Buffer and the object, using getShort on read
 * and putShort on write, with nothing before or after it.
 */
namespace dorsalin.proxy.pdu.aimpdu {
   using System.Text;

   using dorsalin.util;
   public class SRV_LOCATION_ERROR : BasePDU
   {
      /// <summary>
      /// Signed 16 bits, so -32768 to 32767; it stays 0 until read or the setter assigns it.
      /// </summary>
      private short errorCode;

      public short getErrorCode()
      {
          return errorCode;
      }

      public SRV_LOCATION_ERROR setErrorCode(short errorCode)
      {
          this.errorCode = errorCode;
          return this;
      }

      public override PDU read(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          errorCode = buf.getShort();
          return this;
      }

      public override PDU write(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          buf.putShort(errorCode);
          return this;
      }

      public override string ToString()
      {
          StringBuilder str = new StringBuilder();
          str.Append(" errorCode=[" + errorCode + "]");
          return str.ToString();
      }
   } // end of class SRV_LOCATION_ERROR
} // end of package dorsalin.proxy.pdu.aimpdu
