/*
 * Carries a single short error code, read from and written to a Buffer with matching getShort and
 * putShort calls and no other fields.
 */
namespace dorsalin.proxy.pdu.aimpdu {
   using System.Text;

   using dorsalin.util;
   public class SRV_ICBM_ERROR : BasePDU
   {
      /// <summary>
      /// A signed 16-bit value covering -32768 to 32767; a new instance holds 0 until read or
      /// setErrorCode assigns it.
      /// </summary>
      private short errorCode;

      public short getErrorCode()
      {
          return errorCode;
      }

      public SRV_ICBM_ERROR setErrorCode(short errorCode)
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
   } // end of class SRV_ICBM_ERROR
} // end of package dorsalin.proxy.pdu.aimpdu
