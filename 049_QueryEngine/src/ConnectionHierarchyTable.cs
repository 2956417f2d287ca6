/*
 * Serves the sys_connection_hierarchy system table, which pairs each entry of ResourceKeys with
 * definition text loaded from the HierarchyData resources. InitializeColumns fills a two-slot
 * Columns array before calling the base class. BuildRows yields one row per key, so at most three,
 * and narrows them when the query supplies a Context value.
 */
using System;

namespace QueryEngine {
	internal sealed class ConnectionHierarchyTable : SystemTableBase {
		public static readonly int ContextColumn = 0;
		public static readonly int DefinitionColumn = 1;
		public static readonly string[] ResourceKeys = new string [] {"_ado", "_synch", "_datahubh"};

		public ConnectionHierarchyTable() : base("sys_connection_hierarchy") {
		}

		public override void InitializeColumns() {
			ColumnOffset = 2;
			ColumnSpecs = new ColumnDefinition[0];
			Columns = new ColumnMetadata[ColumnOffset + ColumnSpecs.Length];
			Columns [ContextColumn] = CreateSizedColumn(ContextColumn, "Context", 255);
			Columns [DefinitionColumn] = CreateSizedColumn(DefinitionColumn, "Definition", 20000);
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values) {
			string context = ResolveName(source, "Context", values);
			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			ColumnSpec2 row;
			for (int index = 0; index < ResourceKeys.Length; index++) {
				string key = ResourceKeys [index];
				// A null context keeps every key; otherwise only keys for which
				// StringUtil.Qn(context, key) holds produce a row.
				if (context != null && (!StringUtil.Qn(context, key))) {
					continue;
				}

				// The resource is looked up under the key without its first character, while the
				// Context cell keeps the full key.
				string resourceName = key.Substring(1);
				string definition;
				try {
					definition = ((string)StringUtil.HV("HierarchyData", resourceName));
				} catch (Exception ex) {
					string category = "Core";
					string format = "Error reading the resource file : \'{0}\'";
					Exception inner = ex;
					object[] args = new object[1];
					args[0] = resourceName;
					throw ErrorFactory.u(category, format, inner, args);
				}

				CellBatch cells = new CellBatch(Columns.Length);
				cells.u(Columns.Length);
				cells.p(ContextColumn, key);
				cells.p(DefinitionColumn, definition);
				row = new RecordItem(new ResponseMessage("", new ItemFilter(false, Lookup, cells, null)), true);
				rows.Add(row);
			}

			return rows;
		}
	}
}
