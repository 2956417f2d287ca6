/*
 * Pairs a fact map key with the grouping cells written out for it.
 */
namespace SalesforceConnector {

	internal sealed class FactMapEntry {
		public string Key;
		public SortableList<FactCell> Rows = new SortableList<FactCell>();
	}
}
