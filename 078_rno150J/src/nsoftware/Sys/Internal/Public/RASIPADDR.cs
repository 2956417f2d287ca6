/*
 * Four bytes of an IPv4 address, a first; a struct gets sequential layout by default.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RASIPADDR 
	{
		public byte a;
		public byte b;
		public byte c;
		public byte d;
	}
}
