/*
 * Wraps a FileStream on an existing file and reads and writes fixed-size values and short arrays
 * at one shared file position, with Helper doing the byte conversions. Every get and put advances
 * that position, and position(int) and skip move it; the positioning and put methods return the
 * buffer so calls can be chained.
 */
using System;
using System.IO;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.log;

namespace dorsalin.db
{
public class IOBuffer : LogCapability {
  public IOBuffer(String f, bool ronly) {
    // FileMode.Open needs the file to exist, and with read-only access the put methods fail when
    // they write.
    rf = new FileStream(f, FileMode.Open,
                ronly ? FileAccess.Read :
                        FileAccess.ReadWrite);
  }
  public IOBuffer position(int p) {
    rf.Seek(p, SeekOrigin.Begin);
    return this;
  }
  public int position() { return (int) rf.Position; }
  public IOBuffer skip(int x) { return position(position()+x); }
  public int remaining() { return (int) (rf.Length - position()); }
  public IOBuffer close() { rf.Close(); return this; }
  public int size() { return (int)rf.Length; }
  public byte get() {return getBytes(1)[0];}

  public short getShort() { return Helper.toShort(getBytes(2));}
  /// <summary>
  /// The two bytes are read as a signed short and moved into 0..65535, e.g. -1 becomes 65535 and
  /// -32768 becomes 32768.
  /// </summary>
  public int getUShort() {
    int ret = Helper.toShort(getBytes(2));
    if (ret < 0)
      ret += 0X10000;
    return ret;
  }
  public int getInt() { return Helper.toInt(getBytes(4)); }
  public long getLong() { return Helper.toLong(getBytes(8)); }
  /// <summary>
  /// Throws as soon as fewer than size bytes come back, so a read past the end fails instead of
  /// returning a short array.
  /// </summary>
  public byte[] getBytes(int size) {
    byte[] ba = new byte[size];
    int    toread=0;
    toread = rf.Read(ba, 0, size);
    if (toread != size)
      throw new Exception("End Of File "+toread+", "+size);
    return ba;
  }

  public IOBuffer put(byte b) {
    byte[] ba = new byte[1];
    ba[0] = b;
    return putBytes(ba);
  }
  public IOBuffer putBytes(byte[] ba) {
    return putBytes(ba, 0, ba.Length);
  }
  public IOBuffer putBytes(byte[] ba, int offset, int len) {
    rf.Write(ba, offset, len);
    return this;
  }

  public IOBuffer putShort(short v) {
    return putBytes(Helper.getBytesFromShort(v));
  }
  public IOBuffer putInt(int v) {
    return putBytes(Helper.getBytesFromInt(v));
  }
  public IOBuffer putLong(long v) {
    return putBytes(Helper.getBytesFromLong(v));
  }

  /// <summary>
  /// Writes the element count as a short, then each element; getShortArray and getUShortArray read
  /// this layout back.
  /// </summary>
  public IOBuffer putShortArray(short[] v) {
    putShort((short) v.Length);
    for (int i= 0; i < v.Length; i++)
      putShort(v[i]);
    return this;
  }

  public short[] getShortArray() {
    int len = getShort();
    short[] ret = new short[len];
    for (int i= 0; i < len; i++)
      ret[i] = getShort();
    return ret;
  }
  /// <summary>
  /// Reading the count as unsigned allows up to 65535 elements, where getShortArray takes a count
  /// above 32767 as negative.
  /// </summary>
  public int[] getUShortArray() {
    int len = getUShort();
    int[] ret = new int[len];
    for (int i= 0; i < len; i++)
      ret[i] = getUShort();
    return ret;
  }

  FileStream rf;
}
} // dorsalin.db
