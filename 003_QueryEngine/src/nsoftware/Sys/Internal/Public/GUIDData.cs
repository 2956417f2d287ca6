/*
 * Eight consecutive bytes that form the last part of GUID; the field order fixes the byte order.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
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
