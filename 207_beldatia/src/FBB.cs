/*
 * Per-column metadata record filled by FBx.M: name, internal path, type, key flags.
 */
using System.Data.Common;
using System.Resources;
namespace beldatia
{
	internal sealed class FBB
	{
		public string i = "";

		public string o = "";

		public string p = "";

		public bool P = false;

		public bool k = false;

		public bool T = false;
	}
}
