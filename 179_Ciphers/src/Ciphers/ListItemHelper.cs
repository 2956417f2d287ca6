/*
 * Carries two StringTable values and a Parent resolver that starts as null. Its generic accessor
 * returns a list item's SubItems collection and ignores c and e.
 */
using System.Security;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed class ListItemHelper
	{
        internal string Header = StringTable.DecodeString(1115147798, 4, null);

        internal string Tag = StringTable.DecodeString(1115147794, 0, null);

        internal EncodingResolver Parent = null;

		[SecuritySafeCritical]
		static ListItemHelper()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static ListViewItem.ListViewSubItemCollection GetSubItems<T>(T b, short c, int e) where T : ListViewItem
		{
			return b.SubItems;
		}
	}
}
