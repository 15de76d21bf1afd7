/*
 * Sequentially laid-out struct of two bytes, a short and an int, kept in declared order so it
 * spans eight bytes with no padding.
 */
namespace Org.Mentalis.Security.Cryptography {
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	internal struct PUBLICKEYSTRUC {
		public byte    bType;
		public byte    bVersion;
		public short   reserved;
		public int     aiKeyAlg;
    }
}
