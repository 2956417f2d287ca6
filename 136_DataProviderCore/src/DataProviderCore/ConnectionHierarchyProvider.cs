/*
 * Turns each entry of DriverSettings.ReservedPrefixes into a two-column row that pairs the entry
 * with a definition string looked up in the "HierarchyData" resources. InitializeColumns must run
 * before LoadHierarchy, which reads the columns field it fills. LoadHierarchy can filter entries
 * by an optional "Context" restriction and turns any lookup failure into a Core error that names
 * the failed key.
 */
using System;

namespace DataProviderCore {
	internal sealed class ConnectionHierarchyProvider:ResourceProviderBase {
		public static readonly int ContextIndex = 0;


		public static readonly int DefinitionIndex = 1;


		public static readonly string[] ResourceNames = DataProviderCore.DriverSettings.ReservedPrefixes;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ConnectionHierarchyProvider() : base("sys_connection_hierarchy") {
		}

		public override void InitializeColumns() {
			// Slots are placed by the index constants, so ContextIndex and DefinitionIndex must
			// stay 0 and 1 to fit this two-element array. The widths are 255 and 20000.
			this.columns = new ColumnInfo[2];
			this.columns[ContextIndex] = this.CreateColumn(ContextIndex, "Context", 255);
			this.columns[DefinitionIndex] = this.CreateColumn(DefinitionIndex, "Definition", 20000);
			base.InitializeColumns();
		}

		public override ItemList<XmlNodeBuilder> LoadHierarchy(ConnectionWarning b, QueryDescriptor d, ParameterSet g) {
			string context = this.GetRestriction(d, "Context", g);
			ItemList<XmlNodeBuilder> rows = new ItemList<XmlNodeBuilder>();
			ColumnInfo[] cols = this.GetRowColumns(this.columns, null);
			NameMap row = this.CreateNameMap(cols);
			for (int i = 0; i < ResourceNames.Length; i++) {
				string text = ResourceNames[i];
				// A null restriction keeps every entry; otherwise only entries matching the
				// wildcard pattern produce rows.
				if (context != null && !StringUtil.MatchesWildcard(context, text)) {
					continue;
				}
				// The resource key is the entry without its first character, so an entry of length
				// 5 gives a 4-character key.
				string name = text.Substring(1);
				string text2;
				try {
					text2 = (string)DataProviderCore.StringUtil.GetResourceObject("HierarchyData", name);
				}
				catch (Exception ex) {
					throw ErrorFactory.CreateError("Core", "Error reading the resource file : '{0}'", ex, new object[1] {
						name
					});
				}
				ValueList values = new ValueList(cols.Length);
				values.Reset(cols.Length);
				values.SetValue(ContextIndex, text);
				values.SetValue(DefinitionIndex, text2);
				rows.Add(new Column(new ResultRow("", new RowValues(false, row, values, null)), true));
			}
			return rows;
		}
	}
}
