/*
 * Forwards GetItems and ResolveValue to an InnerAdapter created in the constructor, returning its
 * results unchanged and holding no other state.
 */
namespace NetSuiteConnector {
	internal class TableListAdapter : BaseAdapter {
		private InnerAdapter adapter = null;

		public TableListAdapter() {
			adapter = new InnerAdapter();
		}

		public override ResultList<string> GetItems() {
			ResultList<string> items = adapter.bA();
			return items;
		}

		public override string ResolveValue(string name, jm context) {
			return adapter.td(name, context);
		}
	}
}
