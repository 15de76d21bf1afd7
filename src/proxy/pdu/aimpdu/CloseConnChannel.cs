/*
 * Converts a PDU made of two fixed header byte sequences, a short sequence number and a byte array
 * to and from a Buffer. read checks the header before it fills the fields, and write emits the
 * same parts in the same order, so the two methods must change together.
 */
namespace dorsalin.proxy.pdu.aimpdu {
   using System.Text;

   using dorsalin.util;
   public class CloseConnChannel : BasePDU
   {
      private byte[] PROTOCOLID =  Helper.fromHex("2a");
      private byte[] CHANNELID =  Helper.fromHex("04");

      private short sequenceNumber;
      private byte[] data;

      public short getSequenceNumber()
      {
          return sequenceNumber;
      }

      public CloseConnChannel setSequenceNumber(short sequenceNumber)
      {
          this.sequenceNumber = sequenceNumber;
          return this;
      }

      public byte[] getData()
      {
          return data;
      }

      public CloseConnChannel setData(byte[] data)
      {
          this.data = data;
          return this;
      }

      public override PDU read(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          // Each check takes exactly as many bytes as its constant holds and hands the comparison
          // to affirm, before any field is touched.
          affirm(Helper.compare(buf.getBytes(PROTOCOLID.Length), PROTOCOLID), "failed to read PROTOCOLID");
          affirm(Helper.compare(buf.getBytes(CHANNELID.Length), CHANNELID), "failed to read CHANNELID");
          sequenceNumber = buf.getShort();
          // The argument 2 is also passed to putByteArray in write; keep the two calls in step or
          // a written PDU will not read back.
          data = buf.getByteArray(2);
          return this;
      }

      public override PDU write(Buffer buf)
      {
          UTF8Encoding utf8Encoding = new UTF8Encoding();
          buf.put(PROTOCOLID);
          buf.put(CHANNELID);
          buf.putShort(sequenceNumber);
          buf.putByteArray(data, 2);
          return this;
      }

      public override string ToString()
      {
          StringBuilder str = new StringBuilder();
          str.Append(" sequenceNumber=[" + sequenceNumber + "]");
          str.Append(" data=[" + data + "]");
          return str.ToString();
      }
   } // end of class CloseConnChannel
} // end of package dorsalin.proxy.pdu.aimpdu
