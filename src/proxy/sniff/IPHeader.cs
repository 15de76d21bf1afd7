namespace dorsalin.proxy.sniff {
	using System.Runtime.InteropServices;

	/*
	 The structure below decodes the IP packet data; it needs 20 bytes.
	*/
	[StructLayout(LayoutKind.Explicit)]
	internal struct IPHeader {
		/// <summary>
		/// Offsets overlay the fixed 20-byte IPv4 header, and multi-byte fields keep network byte
		/// order. For example, ip_vhl 0x45 gives version 4 and 5 words, which is 20 bytes.
		/// </summary>
		[FieldOffset(0)]
		public byte ip_vhl;		// version << 4 | header length >> 2
		[FieldOffset(1)]
		public byte ip_tos;		// type of service
		[FieldOffset(2)]
		public ushort ip_len;	// total length
		[FieldOffset(4)]
		public ushort ip_id;	// identification
		/// <summary>
		/// The top three bits hold flags; the lower 13 hold the offset in 8-byte units.
		/// </summary>
		[FieldOffset(6)]
		public ushort ip_off;	// fragment offset field
		[FieldOffset(8)]
		public byte ip_ttl;		// time to live
		[FieldOffset(9)]
		public byte ip_p;		// protocol
		[FieldOffset(10)]
		public ushort ip_sum;	// checksum
		[FieldOffset(12)]
		public uint ip_src;		// source address
		[FieldOffset(16)]
		public uint ip_dst;		// destination address
	}
}
