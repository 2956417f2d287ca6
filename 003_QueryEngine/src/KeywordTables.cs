/*
 * Holds four static string-to-integer maps shared by all code in the process; each is null until
 * it is assigned, and a Dictionary is not safe for concurrent writes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal sealed class KeywordTables
	{
		internal static Dictionary<string, int> Map1;

		internal static Dictionary<string, int> Map2;

		internal static Dictionary<string, int> Map3;

		internal static Dictionary<string, int> Map4;
	}
}
