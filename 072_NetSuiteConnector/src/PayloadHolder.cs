/*
 * Holds a ColumnList of Items alongside whatever ConfigNode provides.
 */
namespace NetSuiteConnector {
	internal class PayloadHolder : ConfigNode {
		public ColumnList Items = new ColumnList();
	}
}
