using System;

using dorsalin.log;

namespace dorsalin.util
{
    /// <summary>
    /// This is the base class for implementing PDUs
    /// </summary>
    public class BasePDU : LogCapability, PDU
    {
        protected object context;

        public PDU setContext(object context)
        {
            this.context = context;
            return this;
        }

        public object getContext()
        {
            return context;
        }

        /// <summary>
        /// Read full PDU from buffer
        /// </summary>
        /// <param name="buf">Buffer to read from</param>
        /// <returns>PDU</returns>
        public virtual PDU read(Buffer buf)
        {
            // Subclasses that are read must override this method; the base version always throws.
            throw new Exception("read Not implemented");
        }

        /// <summary>
        /// Write full PDU to buffer
        /// </summary>
        /// <param name="buf">Buffer to write to</param>
        /// <returns>PDU</returns>
        public virtual PDU write(Buffer buf)
        {
            // Subclasses that are written must override this method; the base version always
            // throws.
            throw new Exception("write Not implemented");
        }

        /// <summary>
        /// Get the delimited bytes
        /// </summary>
        /// <param name="buf">Buffer</param>
        /// <param name="delim">end delimiter</param>
        /// <returns>bytes</returns>
        public byte[] getDelimitedBytes(Buffer buf, byte[] delim)
        {
            return BufHelper.getDelimitedBytes(buf, delim);
        }

        /// <summary>
        /// Dump a message
        /// </summary>
        /// <param name="msg">message</param>
        /// <param name="buf">Buffer</param>
        public void dump(string msg, Buffer buf)
        {
            // Dumps the remaining bytes without consuming them, because the position is restored
            // afterwards.
            int n = buf.position();
            byte[] b = new byte[buf.remaining()];
            buf.get(b);
            Helper.dump(msg, b);
            buf.position(n);
        }

        /// <summary>affirm that condition is met</summary>
        public void affirm(bool flag)
        {
            Helper.affirm(flag);
        }

        /// <summary>affirm that condition is met</summary>
        public void affirm(bool flag, string msg)
        {
            Helper.affirm(flag, msg);
        }

        /// <summary>
        /// Read a text line
        /// </summary>
        /// <param name="buf">Buffer</param>
        /// <returns>string</returns>
        public string readLine(Buffer buf)
        {
            return BufHelper.readLine(buf);
        }

        /// <summary>writes a line terminated by CR-LF</summary>
        /// <param name="buf">Buffer to write the line to</param>
        /// <param name="line">Line to write to the buffer</param>
        /// <returns></returns>
        public BasePDU writeLine(Buffer buf, string line)
        {
            BufHelper.writeLine(buf, line);
            return this;
        }

        /// <summary>
        /// Gets a string prefixed by one byte length
        /// </summary>
        /// <param name="buf">Buffer to get the string from</param>
        /// <returns></returns>
        public string getString(Buffer buf)
        {
            return readString(buf);
        }

        /// <summary>Puts a string prefixed by one byte length</summary>
        /// <param name="buf">Buffer to put the string into</param>
        /// <param name="str">The string to place into the buffer</param>
        public void putString(Buffer buf, string str)
        {
            writeString(buf, str, true);
        }

        /// <summary>Gets a string prefixed by one byte length</summary>
        public string readString(Buffer buf)
        {
            return readString(buf, true);
        }

        /// <summary>Gets a string prefixed by length</summary>
        /// <param name="buf">Buffer to read the string from</param>
        /// <param name="lenInOneByte">if true the length of the string is read in one byte else read in 4-bytes</param>
        /// <returns>string</returns>
        public string readString(Buffer buf, bool lenInOneByte)
        {
            // Defaults to a string with no null terminator.
            return readString(buf, lenInOneByte, false);
        }

        /// <summary>
        /// Gets a string prefixed by length
        /// </summary>
        /// <param name="buf">Buffer to read the string from</param>
        /// <param name="lenInOneByte">if true the length of the string is read in one byte else read in 4-bytes</param>
        /// <param name="endsWithNull">indicate if the string ends with a null</param>
        /// <returns></returns>
        public string readString(Buffer buf, bool lenInOneByte, bool endsWithNull)
        {
            return BufHelper.readString(buf, lenInOneByte, endsWithNull);
        }

        /// <summary>
        /// Puts a string that is preffixed by length
        /// </summary>
        /// <param name="buf">Buffer to write the string to</param>
        /// <param name="str">string to write to the buffer</param>
        /// <param name="lenInOneByte">if true the length of the string is stored in one byte else store it in 4-bytes</param>
        public void writeString(Buffer buf, string str, bool lenInOneByte)
        {
            BufHelper.writeString(buf, str, lenInOneByte);
        }
    }
}
