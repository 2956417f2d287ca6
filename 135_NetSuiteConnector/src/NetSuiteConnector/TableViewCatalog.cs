/*
 * Declares part of a partial class with static string-keyed tables shared by every instance, plus
 * per-instance string settings and rows.
 */
using System.Data.Common;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web.UI.Design;

namespace NetSuiteConnector
{
	partial class TableViewCatalog
	{
		static LookupTable<string, LookupTable<string, string>> Connections;
		static LookupTable<string, List<string[]>> ResultSets;
		LookupTable<string, string> settings = new LookupTable<string, string>();
		List<string[]> rows = new ItemList<string[]>();

		/// <summary>
		/// Being private, this constructor lets only code inside the class, including its other
		/// partial parts, create instances.
		/// </summary>
		private TableViewCatalog()
		{
		}
	}
}
