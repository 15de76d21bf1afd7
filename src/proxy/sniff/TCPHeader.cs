namespace dorsalin.proxy.sniff {
	using System.Runtime.InteropServices;

	/// <summary>
	/// 20-byte TCP header without options; multi-byte fields are in network byte order.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct TCPHeader {
		[FieldOffset(0)]
		public ushort th_sport;		// source port
		[FieldOffset(2)]
		public ushort th_dport;		// destination port
		[FieldOffset(4)]
		public uint th_seq;			// sequence number
		[FieldOffset(8)]
		public uint th_ack;			// acknowledgement number
		/// <summary>
		/// High nibble is the header length in 32-bit words, so 0x50 means 20 bytes.
		/// </summary>
		[FieldOffset(12)]
		public byte th_offx2;		// data offset, rsvd
		[FieldOffset(13)]
		public byte th_flags;
		[FieldOffset(14)]
		public ushort th_win;		// window
		[FieldOffset(16)]
		public ushort th_sum;		// checksum
		[FieldOffset(18)]
		public ushort th_urp;		// urgent pointer
	}
}
