/*
 * Carries a single challenge byte array, which is read from and written to a Buffer with the same
 * argument 2 on both sides so the field round-trips.
 */
namespace dorsalin.proxy.pdu.aimpdu {
   using System.Text;

   using dorsalin.util;
   public class SRV_AUTH_KEY_RESPONSE : BasePDU
   {
      private byte[] challenge;

      public byte[] getChallenge()
      {
          return challenge;
      }

      public SRV_AUTH_KEY_RESPONSE setChallenge(byte[] challenge)
      {
          this.challenge = challenge;
          return this;
      }

      public override PDU read(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          // No header check is made here; the array is the whole body this class handles, and the
          // argument must match the one used in write.
          challenge = buf.getByteArray(2);
          return this;
      }

      public override PDU write(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          buf.putByteArray(challenge, 2);
          return this;
      }

      public override string ToString()
      {
          StringBuilder str = new StringBuilder();
          str.Append(" challenge=[" + challenge + "]");
          return str.ToString();
      }
   } // end of class SRV_AUTH_KEY_RESPONSE
} // end of package dorsalin.proxy.pdu.aimpdu
