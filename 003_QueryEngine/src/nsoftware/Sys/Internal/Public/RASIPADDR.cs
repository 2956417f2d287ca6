/*
 * IPv4 address as four bytes a to d, in declaration order.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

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
