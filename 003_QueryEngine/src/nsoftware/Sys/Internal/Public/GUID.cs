/*
 * 16-byte identifier: a 32-bit part, two 16-bit parts, and eight trailing bytes held in GUIDData.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct GUID
	{
		public int Data1;

		public short Data2;

		public short Data3;

		public GUIDData Data8;
	}
}
