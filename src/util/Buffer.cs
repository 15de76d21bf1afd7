/*
 * Stores bytes in an array with a position, a mark and a limit. Relative gets and puts read or
 * write at the position and advance it, first calling affirmRemaining. That check throws
 * BufferUnderflowException when too few bytes remain before the limit, or, for writes with
 * auto-increment on, grows the array through incrSize. Multi-byte numbers are big-endian unless
 * littleEndian() was called. Positional overloads move the position, call the relative form and
 * restore the position in a finally block. With a PDUFactory set, getPDU and putPDU read or write
 * a whole PDU, and a typical cycle writes, calls flip, then reads or sends the remaining bytes.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.Net.Sockets;

namespace dorsalin.util {
/// <summary>
/// Buffer, a Java NIO-Like ByteBuffer
/// </summary>
public class Buffer {

    public static Buffer allocate(int count) { return new Buffer(new byte[count]); }
    /// <summary>
    /// Takes its array from Alloc; done() hands it back.
    /// </summary>
    public static Buffer allocate() { return new Buffer(Alloc.get()); }

    public static Buffer wrap(byte[] ba) { return new Buffer(ba); }
    /// <summary>
    /// Copies the range, so the new buffer does not share storage with ba; its position is 0 and
    /// its limit is length.
    /// </summary>
    public static Buffer wrap(byte[] ba, int offset, int length) {
        byte[] newba = new byte[length];
        Array.Copy(ba, offset, newba, 0, length); 
        return new Buffer(newba);
    }

    //------------------------------------------------------------------------
    // instance members
    //------------------------------------------------------------------------

    int     m_maxSize = 0x8000; // 32768

    byte[]  data;           // data store
    /// <summary>
    /// Position saved by mark(); reset() returns to it and flip() zeroes it.
    /// </summary>
    int     m_mark;         // start of write
    int     m_position;     // current write position
    /// <summary>
    /// Relative reads and writes may not pass this index. flip and setLimitToPosition lower it and
    /// incrSize raises it.
    /// </summary>
    int     limit;          // prohibit writes past this point
    bool    m_littleEndian; // the endian-ness of the buffer
    /// <summary>
    /// Must be set before getPDU or putPDU, which call it without a null check.
    /// </summary>
    PDUFactory  pduFactory = null;
    /// <summary>
    /// When true, writes that run out of room grow the array instead of throwing; reads never grow
    /// it.
    /// </summary>
    bool    m_autoIncr = false;

    private Buffer(byte[] data) {
        this.data = data;
        this.m_position = 0;
        this.m_mark = 0;
        // A new buffer is writable over the whole array, and a wrapped array is readable in full.
        this.limit = data.Length;
        this.m_littleEndian = false;
    }

    public void done()
    {
        // The array goes back to Alloc and the field is cleared, so the buffer must not be used
        // afterwards.
        Alloc.put(data);
        data = null;
    }

    public Buffer littleEndian()                { 
        m_littleEndian = true;
        return this;
    }

    public Buffer bigEndian()                   { 
        m_littleEndian = false;
        return this;      
    }

    public PDUFactory getPDUFactory()
    {   return pduFactory;  }

    public Buffer setPDUFactory(PDUFactory pduFactory)
    {
        this.pduFactory = pduFactory;
        return this;
    }

    public PDU getPDU()
    {
        // The factory sees the buffer first and picks the PDU instance. That PDU then reads its
        // own fields from wherever the factory left the position.
        PDU pdu = pduFactory.createFromPDUOpcode(this);
        pdu.read(this);
        return pdu;
    }

    public Buffer putPDU(PDU pdu)
    {
        // The opcode goes before the body, matching the order in which getPDU reads them.
        pduFactory.writePDUOpcode(pdu, this);
        pdu.write(this);
        return this;
    }

    public int position()                       { return m_position; }

    public Buffer setLimitToPosition()
    {
        // Caps the limit at what has been written without rewinding. Unlike flip, the position and
        // mark stay, so remaining() is 0 until the position is moved back.
        limit = this.m_position;
        return this;
    }

    public Buffer position(int p)
    {
        this.m_position = p;
        return this;
    }

    public Buffer mark()                        {
        this.m_mark = this.m_position;
        return this;
    }

    public Buffer reset()
    {
        this.m_position = this.m_mark;
        return this;
    }

    public Buffer clear()
    {
        // Only the position is reset; the limit and mark stay, so a limit lowered by flip still
        // caps later writes unless the buffer grows.
        this.m_position = 0;
        return this;
    }

    public Buffer rewind()
    {
        this.m_position = 0;
        return this;
    }

    public Buffer compact() {
        // Returns a new buffer holding a copy of the unread bytes at index 0, with a limit equal
        // to their count and the same settings. This buffer is left unchanged.
        Buffer newbuf = Buffer.wrap(this.data, this.m_position, remaining());
        newbuf.m_littleEndian = this.m_littleEndian;
        newbuf.pduFactory = this.pduFactory;
        newbuf.m_autoIncr = this.m_autoIncr;
        newbuf.m_maxSize = this.m_maxSize;
        
        return newbuf;
    }

    public Buffer flip()
    {
        // E.g. after writing 10 bytes the position is 10. flip sets the limit to 10 and the
        // position to 0, so exactly those 10 bytes can be read or sent.
        this.limit = this.m_position;
        this.m_position = this.m_mark = 0;
        return this;
    }
            
    public Buffer get(byte[] ba, int offset, int len) {
        // The check throws before copying, so a short read leaves the position unchanged.
        affirmRemaining(len);
        Array.Copy(data, m_position, ba, offset, len);
        this.m_position += len;
        return this;
    }

    public Buffer get(byte[] ba) {
        return get(ba, 0, ba.Length);
    }

    public Buffer put(byte[] ba, int offset, int len) {
        // The second argument lets writes grow the array when auto-increment is on.
        affirmRemaining(len, true);
        Array.Copy(ba, offset, this.data, this.m_position, len);
        this.m_position += len;
        return this;
    }

    public Buffer put(byte[] ba) {
        return put(ba, 0, ba.Length);
    }

    public byte get() {
        affirmRemaining(1);
        byte res = this.data[this.m_position];
        ++this.m_position;
        return res;
    }

    public bool getBoolean() { return TypeConv.toBoolean(get()); }
    public Buffer putBoolean(bool v) { return put(TypeConv.toByte(v)); }

    public byte[] getRemaining() { return getBytes(remaining()); }

    /* this writes the remaining but doesn't modify this buffer (ala flip) */
    public void writeRemaining(dorsalin.db.IOBuffer iobuf) {
        iobuf.putBytes(data, m_position, remaining());
    }

    public byte getByte() {
        affirmRemaining(1);
        byte[] ba = new byte[1];
        get(ba);
        return ba[0];
    }

    public Buffer putByte(byte b) { return put(b); }
    public Buffer put(byte b) {
        affirmRemaining(1, true);
        this.data[this.m_position] = b;
        ++this.m_position;
        return this;
    }
    /// <summary>
    /// Keeps the low 8 bits, e.g. 300 becomes 44.
    /// </summary>
    public Buffer putByte(int b) { return put((byte)b); }

    public short getShort() {
        affirmRemaining(2);
        short result = 0;
        if (m_littleEndian) {
           // Bytes are masked to 0..255 before combining. Big-endian bytes 0x12 0x34 give 0x1234
           // and little-endian give 0x3412. Values from 0x8000 up come out negative, e.g. 0xFF
           // 0xFE big-endian gives -2.
           result += (short)(this.data[m_position  ] & 0xFF);
           result += (short)((this.data[m_position+1] & 0xFF) << 8);
        } else {
           result += (short)((this.data[m_position  ] & 0xFF) << 8);
           result += (short)(this.data[m_position+1] & 0xFF);
        }
        this.m_position += 2;
        return result;
    }

    public int getInt() {
        affirmRemaining(4);
        int result = 0;
        if (m_littleEndian) {
           // A set top bit lands in the sign bit, so results from 0x80000000 up are negative;
           // getUInt maps them back.
           result += (this.data[m_position  ] & 0xFF);
           result += ((this.data[m_position+1] & 0xFF) << 8);
           result += ((this.data[m_position+2] & 0xFF) << 16);
           result += ((this.data[m_position+3] & 0xFF) << 24);
        } else {
           result += ((this.data[m_position  ] & 0xFF) << 24);
           result += ((this.data[m_position+1] & 0xFF) << 16);
           result += ((this.data[m_position+2] & 0xFF) << 8);
           result += (this.data[m_position+3] & 0xFF);
        }
        this.m_position += 4;
        return result;
    }

    public long getLong() {
        affirmRemaining(8);
        long result = 0;
        if (m_littleEndian) {
           // Each byte is widened to long before shifting, since an int shift by 32 or more would
           // use only the low 5 bits of the count.
           result += ((long)(this.data[m_position  ] & 0xFF));
           result += ((long)(this.data[m_position+1] & 0xFF) << 8);
           result += ((long)(this.data[m_position+2] & 0xFF) << 16);
           result += ((long)(this.data[m_position+3] & 0xFF) << 24);
           result += ((long)(this.data[m_position+4] & 0xFF) << 32);
           result += ((long)(this.data[m_position+5] & 0xFF) << 40);
           result += ((long)(this.data[m_position+6] & 0xFF) << 48);
           result += ((long)(this.data[m_position+7] & 0xFF) << 56);
        } else {
           result += ((long)(this.data[m_position  ] & 0xFF) << 56);
           result += ((long)(this.data[m_position+1] & 0xFF) << 48);
           result += ((long)(this.data[m_position+2] & 0xFF) << 40);
           result += ((long)(this.data[m_position+3] & 0xFF) << 32);
           result += ((long)(this.data[m_position+4] & 0xFF) << 24);
           result += ((long)(this.data[m_position+5] & 0xFF) << 16);
           result += ((long)(this.data[m_position+6] & 0xFF) << 8);
           result += ((long)(this.data[m_position+7] & 0xFF));
        }
        this.m_position += 8;
        return result;
    }

    public Buffer putShort(short v) {
        affirmRemaining(2, true);
        if (m_littleEndian) {
           // Writes mirror the reads: little-endian stores the lowest byte first, big-endian the
           // highest.
           this.data[m_position  ] = (byte)(v         & 0xFF);
           this.data[m_position+1] = (byte)((v >> 8)  & 0xFF);
        } else {
           this.data[m_position  ] = (byte)((v >> 8)  & 0xFF);
           this.data[m_position+1] = (byte)(v         & 0xFF);
        }
        this.m_position += 2;
        return this;
    }

    public Buffer putInt(int v) {
        affirmRemaining(4, true);
        if (m_littleEndian) {
           this.data[m_position  ] = (byte)(v         & 0xFF);
           this.data[m_position+1] = (byte)((v >> 8)  & 0xFF);
           this.data[m_position+2] = (byte)((v >> 16) & 0xFF);
           this.data[m_position+3] = (byte)((v >> 24) & 0xFF);
        } else {
           this.data[m_position  ] = (byte)((v >> 24) & 0xFF);
           this.data[m_position+1] = (byte)((v >> 16) & 0xFF);
           this.data[m_position+2] = (byte)((v >> 8)  & 0xFF);
           this.data[m_position+3] = (byte)(v         & 0xFF);
        }
        this.m_position += 4;
        return this;
    }

    public Buffer putLong(long v) {
        affirmRemaining(8, true);
        if (m_littleEndian) {
           this.data[m_position  ] = (byte)(v         & 0xFF);
           this.data[m_position+1] = (byte)((v >> 8)  & 0xFF);
           this.data[m_position+2] = (byte)((v >> 16) & 0xFF);
           this.data[m_position+3] = (byte)((v >> 24) & 0xFF);
           this.data[m_position+4] = (byte)((v >> 32) & 0xFF);
           this.data[m_position+5] = (byte)((v >> 40) & 0xFF);
           this.data[m_position+6] = (byte)((v >> 48) & 0xFF);
           this.data[m_position+7] = (byte)((v >> 56) & 0xFF);
        } else {
           this.data[m_position  ] = (byte)((v >> 56) & 0xFF);
           this.data[m_position+1] = (byte)((v >> 48) & 0xFF);
           this.data[m_position+2] = (byte)((v >> 40) & 0xFF);
           this.data[m_position+3] = (byte)((v >> 32) & 0xFF);
           this.data[m_position+4] = (byte)((v >> 24) & 0xFF);
           this.data[m_position+5] = (byte)((v >> 16) & 0xFF);
           this.data[m_position+6] = (byte)((v >> 8)  & 0xFF);
           this.data[m_position+7] = (byte)(v         & 0xFF);
        }
        this.m_position += 8;
        return this;
    }

    /** @return the number of bytes between the position and the limit */
    public int remaining() { return this.limit - this.m_position; }
    
    /** @return true if any bytes remain before the limit */
    public bool hasRemaining() { return (remaining()>0); }

    // positional APIs

    /** @return a byte from the given position on... */
    public byte get(int p) {
        // The positional forms still obey the limit. The finally block restores the old position
        // even when the read throws.
        int oldp = position();
        try { return position(p).get(); }
        finally { position(oldp); }        
    }

    /** @return a 2-byte value from the given position on... */
    public short getShort(int p) { 
        int oldp = position();
        try { return position(p).getShort(); }
        finally { position(oldp); }
    }

    /** @return a 4-byte value from the given position on... */
    public int getInt(int p) {
        int oldp = position();
        try { return position(p).getInt(); }
        finally { position(oldp); }
    }

    /** @return an 8-byte value from the given position on... */
    public long getLong(int p) {
        int oldp = position();
        try { return position(p).getLong(); }
        finally { position(oldp); }
    }

    /** write a given byte at the given position */
    public Buffer put(int p, byte v) {
        int oldp = position();
        // Positional writes can grow the array like relative ones, and they return this after the
        // position is restored.
        try { return position(p).put(v); }
        finally { position(oldp); }
    }

    public Buffer putShort(int p, short v) {
        int oldp = position();
        try { return position(p).putShort(v); }
        finally { position(oldp); }        
    }

    public Buffer putInt(int p, int v) {
        int oldp = position();
        try { return position(p).putInt(v); }
        finally { position(oldp); }        
    }

    public Buffer putLong(int p, long v) {
        int oldp = position();
        try { return position(p).putLong(v); }
        finally { position(oldp); }        
    }

    public byte[] getBytes(int p, int v) {
        int oldp = position();
        try { return position(p).getBytes(v); }
        finally { position(oldp); }        
    }

    public int getUShort(int p) {
        int oldp = position();
        try { return position(p).getUShort(); }
        finally { position(oldp); }
    }        

    public int getUByte(int p) {
        int oldp = position();
        try { return position(p).getUByte(); }
        finally { position(oldp); }
    }        

    /** write the byte array preceeded by a size specifier (1,2,4) */
    public Buffer putByteArray(byte[] ba, int arraySpecifierSize) {
        switch (arraySpecifierSize) {
        // The casts keep only the low bits, so a 1-byte prefix wraps past 255 and a 2-byte prefix
        // past 65535.
        case 1: put((byte)ba.Length); break;
        case 2: putShort((short)ba.Length); break;
        case 4: putInt(ba.Length); break;
        default: Helper.affirm(false, "Invalid size " + arraySpecifierSize); break;
        }
        put(ba);

        return this;
    }

    /** get a byte array preceeded by size specifier (1,2,4) */
    public byte[] getByteArray(int arraySpecifierSize) {
        int size=0;
        switch (arraySpecifierSize) {
        // 1- and 2-byte prefixes are read unsigned, so sizes up to 255 and 65535 round-trip with
        // putByteArray.
        case 1: size = getUByte(); break;
        case 2: size = getUShort(); break;
        case 4: size = getInt(); break;
        default: Helper.affirm(false, "Invalid size " + arraySpecifierSize); break;
        }
        return getBytes(size);
    }

    /** get a string preceeded by size specifier (1,2,4) */
    public String getString(int size) {
        return Helper.toString(getByteArray(size));
    }

    /** get a string preceeded by a size byte */
    public string getString() { return getString(1); }
    
    /** put a string preceeded by a size byte */
    public Buffer putString(string str) { return putString(str, 1); }
    
    /** put a string preceeded by size specifier (1,2,4) */
    public Buffer putString(String str, int size) {
        return putByteArray(Helper.getBytes(str), size);
    }

    /** get n bytes */
    public byte[] getBytes(int size) {
        // The array is allocated before the check, and a short buffer throws with the position
        // unchanged.
        byte[] ba = new byte[size];
        get(ba);
        return ba;
    }

    public long getUInt() {
        long l = getInt();
        // E.g. bytes FF FF FF FF read as -1, which becomes 4294967295.
        if (l < 0) l+=4294967296L;
        return l;
    }    

    public int getUShort() {
        int l = getShort();
        // E.g. 0xFFFE reads as -2, which becomes 65534.
        if (l < 0) l+=65536;
        return l;
    }    

    public int getUByte() { 
        int l = get();
        if (l < 0) l+=256;
        return l;
    }

    public Buffer putShortArray(short[] v) {
        // The element count goes first as a 2-byte value, so n elements take 2 + 2n bytes.
        putShort((short)(v.Length));
        for (int i=0; i<v.Length; ++i) putShort(v[i]);
        return this;
    }

    public Buffer skip(int size) { 
        // No bounds check: skipping past the limit makes remaining() negative, and the next read
        // throws.
        position(position() + size);  
        return this; 
    }

    /** return the next n bytes as a new buffer (does not change the current pos) */
    public Buffer slice(int size) { 
        affirmRemaining(size);
        // wrap with an offset copies, so the slice has its own bytes; this buffer's position does
        // not move.
        return Buffer.wrap(this.data, this.m_position, size); 
    }

    public Buffer writeTo(NetworkStream stream, AsyncCallback callback)
    {
        int rem = remaining();
        // Starts an asynchronous write of the bytes from position to limit. The position is not
        // advanced, and completion is reported only through callback.
        stream.BeginWrite(data, m_position, rem, callback, null);

        return this;
    }

    public Buffer writeTo(Socket socket)
    {
        int rem = remaining();
        // Sends the bytes from position to limit; the position is not advanced.
        socket.Send(data, m_position, rem, SocketFlags.None);

        return this;
    }

    // for secure sockets
    public Buffer writeTo(dorsalin.net.SecureSocket socket)
    {
        int rem = remaining();
        // Same range as the socket overload, written through the secure socket.
        socket.write(data, m_position, rem);

        return this;
    }

    public void affirmRemaining(int count) { affirmRemaining(count, false); }
    /// <summary>
    /// Each incrSize call either restores the limit or enlarges the array, and the recursion
    /// repeats until count fits or incrSize throws. E.g. writing 3000 bytes at position 1024 of a
    /// full 1024-byte buffer grows it to 2048, then 4096, and then the write fits.
    /// </summary>
    private void affirmRemaining(int count, bool incr) {
        if (count > remaining()) {
            if (m_autoIncr && incr) {
                incrSize();
                affirmRemaining(count, incr);
            } else {
                String s = String.Concat("need=",count,", position=",m_position,", limit=",limit);
                throw new BufferUnderflowException(s);
            }
        }
    }

    public Buffer incrSize()
    {
        int len = this.data.Length;

        // A limit lowered by flip is first moved back to the end of the array, without
        // reallocating.
        if (this.limit < len)
        {
            this.limit = len;
            return this;
        }
        
        // Arrays below 1024 bytes jump to 1024 and larger ones double, capped at m_maxSize. E.g.
        // 20000 becomes 32768 under the default cap; at 32768 no growth is possible, so it throws.
        int newlen = len < 1024 ? 1024 : len*2;
        if (m_maxSize > 0 && newlen > m_maxSize) newlen = m_maxSize;
        if (newlen <= len) throw new Exception("could not increment from " + len + ". maxlen = " + m_maxSize);

        byte[] tmp = new byte[newlen];
        Array.Copy(this.data, 0, tmp, 0, len);  
        this.data = tmp;
        
        // The limit moves out by the number of bytes added, so the new space becomes writable.
        this.limit += (newlen - len); 

        return this;
    }

    public Buffer setMaxSize(int maxSize)
    {
        // Zero or less removes the cap on growth.
        this.m_maxSize = maxSize;
        return this;
    }

    public Buffer setAutoIncrEnabled(bool autoIncr)
    {
        m_autoIncr = autoIncr;
        return this;
    }

    public bool getAutoIncrEnabled()
    {
        return m_autoIncr;
    }

    //------------------------------------------------------------------------

}; // Buffer

} // namespace
