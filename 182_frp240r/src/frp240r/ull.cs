/*
 * Holds two public integer fields in a sealed class with no methods.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Security.Permissions;

namespace frp240r
{
	internal sealed class ull
	{
		public int w;
		public int b;
	}
}
