/*
 * Turns one command line from a buffer into a PDU. Numeric commands become server errors. Other
 * commands are looked up by name, with the current prefix tried first, and built by reflection,
 * while unknown ones fall back to a generic MSNIMPDU holding the command and its arguments.
 * Commands listed as carrying a payload also take that many following bytes. Failures other than
 * IMException are logged and rethrown as IMException.IO.
 */
using System;

using dorsalin.log;
using dorsalin.util;
using dorsalin.proxy.msn;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.agent.msn {
    public class MSNPDUReader : LogCapability {
        private InitializableHashMap cmdToTypeMap;
        private InitializableHashSet payloadPDUSet;
        private MSNAgent agent;
        private string prefix = "";

        public MSNPDUReader(MSNAgent agent, InitializableHashMap cmdToTypeMap, InitializableHashSet payloadPDUSet) {
            this.cmdToTypeMap = cmdToTypeMap;
            this.payloadPDUSet = payloadPDUSet;
            this.agent = agent;
        }

        public void setPrefix(string prefix) { this.prefix = prefix; }

        public PDU read(Buffer buf) {
            try {
		        return readInternal(buf);
            } catch(IMException) {
                throw;
            } catch(Exception e) {
		        log().error("could not read command", e);
		        throw new IMException.IO("could not read: " + e.ToString());
            }
        }

        private PDU readInternal(Buffer buf) {
            if(!buf.hasRemaining()) { return null; }

            LinePDU linePdu = new LinePDU();
            linePdu.read(buf);

            string line = linePdu.getLine();
            int i = line.IndexOf(' ');
            string cmd  = (i==-1)?line:line.Substring(0, i);
            string args = (i==-1)?"":line.Substring(i + 1).Trim();

            try {
                // A command that parses as an integer is an error code and is thrown as NotAllowed
                // with text from the error map; the FormatException for non-numeric commands is
                // the normal path.
                Helper.toInt(cmd);
                throw new IMException.NotAllowed("Server Error", cmd, MSNConstants.ERR_MAP.get(cmd) + " " + args);
            } catch(FormatException) {
            }

            string msgType = null;
            // With prefix auth: a command X tries auth:X first, then X.
            if(msgType == null) { msgType = (string)cmdToTypeMap.get(prefix + cmd); }
            if(msgType == null) { msgType = (string)cmdToTypeMap.get(cmd); }

            PDU pdu=null;
            if(msgType == null) { 
                log().info("No PDU specified for : " + line); 
                pdu = new MSNIMPDU().setCommand(cmd).setArgs(args);
            } else {
                Type t;
                try {
                    t = Type.GetType(msgType);
                    // The mapped type needs a public parameterless constructor.
                    pdu = (PDU)t.GetConstructor(new Type[]{}).Invoke(new object[]{});
                } catch(Exception e) {
                    log().error("unexpected exception: " + msgType, e);
                    throw new Exception(e.ToString());
                } 
                Buffer buffer = null;
                if(payloadPDUSet.contains(cmd)) {
                    // The payload size is the line's last space-separated token, e.g. a line
                    // ending in 133 takes the next 133 bytes; the PDU reads the line, a CRLF and
                    // those bytes as one buffer.
                    int start = line.LastIndexOf(' ') + 1; 
                    int end = line.Length;
                    int size = Helper.toInt(line.Substring(start, end - start));
                    byte[] cont = buf.getBytes(size);
                    buffer = Buffer.wrap(Helper.cat(Helper.getBytes(line), BufHelper.CRLF, cont));
                } else {
                    buffer = BufHelper.fromLine(line);
                }
                pdu.setContext(this.agent).read(buffer);
            }
            return pdu;
        }
    }
}
