/*
 * Sequential 16-byte GUID layout: a 32-bit field, two 16-bit fields, then the eight trailing bytes
 * held in GUIDData.
 */
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct GUID
	{
		public int Data1;
		public short Data2;
		public short Data3; // 8 bytes follow
		public GUIDData Data8;
	}

	/// <summary>
	/// Spells out the eight trailing GUID bytes as separate fields, so the struct needs no fixed
	/// buffer or unsafe context.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct GUIDData
	{
		public byte head;
		public byte byte1;
		public byte byte2;
		public byte byte3;
		public byte byte4;
		public byte byte5;
		public byte byte6;
		public byte byte7;
	}
}
