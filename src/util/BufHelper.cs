/*
 * Reads and writes text on a Buffer. The line readers call getDelimitedBytes, which tries each
 * offset from the current position for a delimiter byte sequence. It learns that the delimiter is
 * absent from the BufferUnderflowException thrown at the limit. Writers append CR LF after a line
 * or put a one- or two-byte length prefix before the string bytes, optionally followed by a zero
 * byte that readString expects to match.
 */
using System;
using System.Runtime.CompilerServices;

namespace dorsalin.util {
    public class BufHelper {
        public static byte[] CRLF     = Helper.fromHex("0D0A"); // <cr><lf>
        public static byte[] CRLFCRLF = Helper.fromHex("0D0A0D0A"); // <cr><lf><cr><lf>
        public static byte[] LFDELIM  = Helper.fromHex("0A");
        public static byte   LF       = Helper.fromHex("0A")[0];
        public static byte   CR       = Helper.fromHex("0D")[0];

        public static byte[] getDelimitedBytes(Buffer buf, byte[] delim) {
            return getDelimitedBytes(buf, delim, false);
        }
        
        /// <summary>
        /// Returns the bytes from the current position up to, but not including, the first
        /// delimiter, and leaves the position just past it. E.g. "AB\r\nC" at position 0 with CRLF:
        /// offsets 0 and 1 fail and offset 2 matches, so "AB" is returned and the position ends at
        /// 4.
        /// </summary>
        public static byte[] getDelimitedBytes(Buffer buf, byte[] delim, bool strict) {
            int startPos = buf.position();
            int savedPos;
            try {
                savedPos = startPos;
                while (true) {
                    buf.position(savedPos);
                    byte[] potentialmatch = buf.getBytes(delim.Length);
                    if (Helper.compare(potentialmatch, delim)) {
                        // The positional getBytes restores the position, which the probe has just
                        // left right after the delimiter.
                        return buf.getBytes(startPos, savedPos - startPos);
                    }
                    savedPos++;
                }
            }
            catch (BufferUnderflowException ex) {
                // The failed probe throws before moving, so a strict caller sees the position at
                // the offset that ran out of room, not at the start.
                if (strict) throw ex;
                // delimiter doesn't exist so return rest of string
                byte[] retVal = buf.position(startPos).getBytes(buf.remaining());
                return retVal;
            }
        }

        public static String readLine(Buffer buf) { 
            return readLine(buf, false);
        }

        public static String readLine(Buffer buf, bool strict) { 
            byte[] a = getDelimitedBytes(buf, CRLF, strict);
            return Helper.toString(a);
        }

		public static String readLineDelimLF(Buffer buf) {
			byte[] a = getDelimitedBytes(buf, LFDELIM, true);
			// Strict, so a line without LF throws. A trailing CR is dropped so that CR LF and bare
			// LF endings give the same text.
			if (a.Length > 0 && a[a.Length-1] == CR) return Helper.toString(a, 0, a.Length-1);
			return Helper.toString(a);
		}

        public static void writeLine(Buffer buf, String line) {
            buf.put(Helper.getBytes(line)).put(CRLF);
        }
        
        public static Buffer fromLine(String line) {
            return Buffer.wrap(Helper.cat(Helper.getBytes(line), CRLF));
        }
        
        /** writes a null terminated string of given length */
        public static void writeString(Buffer buf, String s, bool lenInOneByte, bool endsWithNull) {
            byte[] strba = Helper.getBytes(s);
            int strlen = strba.Length;
            // The length counts the zero terminator, e.g. "abc" writes 4 and then a, b, c, 0. The
            // casts keep only the low 8 or 16 bits.
            if (endsWithNull) strlen++;

            if (lenInOneByte) {
                buf.putByte((byte)strlen);
            } else {
                buf.putShort((short)strlen);
            }
            
            buf.put(strba);
            if (endsWithNull) {
                buf.putByte((byte) 0);
            }
        }

        /** reads a null terminated string */
        public static String readString(Buffer buf, bool lenInOneByte, bool endsWithNull) {
            // An exhausted buffer gives an empty string instead of an underflow.
            if (buf.remaining() == 0) return "";
            int len = lenInOneByte ? buf.getUByte() : buf.getUShort();
            // Takes back the terminator counted in the length; it is consumed after the text and
            // not returned.
            if (endsWithNull) len--;
            byte[] ba = new byte[len];
            buf.get(ba);
            if (endsWithNull) buf.get();
            return Helper.toString(ba);
        }

        /** writes a string using the next byte as the length */
        public static void writeString(Buffer buf, String str, bool lenInOneByte) {
            byte[] ba = Helper.getBytes(str);
            // Unlike the four-argument form, no terminator is written or counted.
            if (lenInOneByte) buf.put((byte)ba.Length);
            else              buf.putShort((short)ba.Length);
            buf.put(ba);
        }

    } // BufHelper
} // namespace
