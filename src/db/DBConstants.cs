using dorsalin.util;

namespace dorsalin.db{
	/// <summary>
	/// Layout constants shared by the record store.
	/// </summary>
	class DBConstants{
	// total reserved space for [prev|next] in Linked list
	// mainly for Performance
	public const int DBRESERVED = 16;

	/* for a starting size of short structure and long structure */
	public const int LONGSTRUCTURE_MAXCOUNT = 2;
	/// <summary>
	/// Initial entry counts for the two structure kinds: 2 long and 18 short.
	/// </summary>
	public const int SHORTSTRUCTURE_MAXCOUNT = 18;

	/* structure type */
	public const int LONGSTRUCTURE_FLAG = 1;
	public const int SHORTSTRUCTURE_FLAG = 0;

	/* short structure size = struct StructInfo : 4 bytes - _hbpos(2bytes) + _length(2bytes) */
	// beginHBPos : header beginPos - 2 bytes
	// length     : 2 bytes length
	public const int SHORTSTRUCTURE_ENTRYSIZE = 4;

	/// <summary>
	/// A long entry is one byte larger than the 4-byte short entry.
	/// </summary>
	public const int LONGSTRUCTURE_ENTRYSIZE = 5;

	// as form of user who is not a subscriber
	public const byte USER_CONTACT_LINKTYPE = 0x13;
	public const byte USER_CONTACTOF_LINKTYPE = 0x14;

	// general buffer pads
	public static byte[] SHORTSTRUCTURE_PAD = new byte[2];
	// for long structure, there is no pad
	public static byte[] LONGSTRUCTURE_PAD = new byte[0];
	}
}
