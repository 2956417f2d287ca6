/*
 * Serves view and table metadata from static arrays shared by all instances. SelectViews appends
 * the view or table entries once for each requested type, in request order, and GetTables hands
 * back the shared Tables array itself.
 */
using System.Linq;

namespace App.Records {
	internal class ViewSetProvider : ProviderBase {
		
		public static ViewDefinition[] TableEntries = new ViewDefinition[0];
		
		public static ViewDefinition[] ViewEntries = new ViewDefinition[0];
		
		public static TableDefinition[] Tables = new TableDefinition[0];

		public ViewSetProvider(IColumnSet columns, ProviderOptions options) : base(columns, options) {
		}

		public override ViewDefinition[] SelectViews(string catalog, string schema, string name, string[] tableTypes) {
			// An empty tableTypes yields this empty array; a null one throws at the Length check.
			ViewDefinition[] result = new ViewDefinition[0];
			int i = 0;
			while (i < tableTypes.Length) {
				if (StringUtil.mK(tableTypes[i], "view")) {
					// A type listed twice appends its entries twice.
					result = this.Concat(result, ViewEntries);
				} else if (StringUtil.mK(tableTypes[i], "table")) {
					result = this.Concat(result, TableEntries);
				}
				i++;
			}
			ViewDefinition[] views = result;
			return views;
		}

		private ViewDefinition[] Concat(ViewDefinition[] first, ViewDefinition[] second) {
			// Sized to hold both inputs, so 2 and 3 entries give 5 slots.
			ViewDefinition[] combined = new ViewDefinition[first.Length + second.Length];
			ArrayUtil.T(first, 0, combined, 0, first.Length);
			ArrayUtil.T(second, 0, combined, first.Length, second.Length);
			ViewDefinition[] merged = combined;
			return merged;
		}

		public override TableDefinition[] GetTables(string name) {
			TableDefinition[] tables = Tables;
			return tables;
		}
	}
}
