/*
 * Describes one joined table: its name, output and source prefixes, search name and search type.
 */
using System.Data.Common;

namespace NetSuiteConnector {
	sealed class SearchJoinInfo {
		internal string TableName = "";
		internal string OutputPrefix = "";
		internal string SourcePrefix = "";
		internal string SearchName = "";
		internal string SearchType = "";
	}
}
