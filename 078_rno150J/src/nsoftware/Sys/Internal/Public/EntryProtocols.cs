/*
 * Network protocol values, each a single bit, combinable with bitwise OR.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryProtocols
	{
		RASNP_NetBEUI=0x00000001,
		RASNP_Ipx=0x00000002,
		RASNP_Ip=0x00000004
	}
}
