namespace dorsalin.util  {
    /// <summary>
    /// A PDU that reads and writes nothing, returned where a packet is swallowed.
    /// </summary>
    public class NoopPDU : BasePDU {
        public override PDU read(Buffer buf) {
            return this;
        }

        public override PDU write(Buffer buf) {
            return this;
        }
    } // NoopPDU
} // namespace
