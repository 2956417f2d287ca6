/*
 * A ConfigNode with header and query column lists and shared Separators.
 */
namespace NetSuiteConnector
{
	internal class ListConfigNode : ConfigNode
	{
		public ColumnList HeaderMap = new ColumnList();

		public ColumnList QueryMap = new ColumnList();

		internal static char[] Separators;
	}
}
