/*
 * Framing protocol values, each a single bit, so several combine with bitwise OR.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryFramingProtocols
	{
		RASFP_Ppp=0x00000001,
		RASFP_Slip=0x00000002,
		RASFP_Ras=0x00000004
	}
}
