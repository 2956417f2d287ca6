/*
 * Filters and de-duplicates table listings. x works out from the requested types whether tables,
 * views or both are wanted and asks the base x for both TABLE and VIEW. AddTable then keeps each
 * matching entry once and stamps its type from the other:isview flag.
 */
namespace dbo230h
{
	/// <summary>
	/// Summary description for GoogleBigQueryTableProvider.
	/// </summary>
	internal class EWv : Ov
	{
		private bool supportNativeDataType;
		public EWv(YS config, GE context)
			: base(config, context)
		{
			this.supportNativeDataType = aa.PR(config.fD("SupportNativeDataType"), false);
		}
		/// <summary>
		/// A null types array wants every type; otherwise any entry matching VIEW under aa.PV
		/// counts.
		/// </summary>
		private bool IncludesViews(string[] types)
		{
			if (types == null)
			{
				return true;
			}
			foreach (string text in types)
			{
				if (aa.PV(text, "VIEW"))
				{
					return true;
				}
			}
			return false;
		}
		private bool IncludesTables(string[] types)
		{
			if (types == null)
			{
				return true;
			}
			foreach (string text in types)
			{
				if (aa.PV(text, "TABLE"))
				{
					return true;
				}
			}
			return false;
		}
		private hqi WithTableType(hqi table, string tableType)
		{
			if (aa.PV(table.E(), tableType))
			{
				return table;
			}
			// When the type differs, a new hqi is built through hqi.V from the entry's own
			// accessor values, with tableType in the fifth position.
			return hqi.V(table, table.X(), table.c(), table.v(), tableType, table.O(), table.I(), table.k());
		}
        private void AddTable(hqi table, SlR<hqi> tables, hlD<string, string> seen, bool includeViews, bool includeTables)
		{
			bool isView;
			isView = aa.Pg(table.xn("other:isview"), false);
			string key;
			if (isView && !includeViews)
			{
				return;
			}
			if (!isView && !includeTables)
			{
				return;
			}
			// Entries are unique by their X, c and v values joined with '|'; the first occurrence
			// is kept and later duplicates are dropped. The isview flag defaults to false, so an
			// entry without it counts as a table.
			key = table.X() + "|" + table.c() + "|" + table.v();
			if (seen.ContainsKey(key))
			{
				return;
			}
			seen.k(key, key);
			tables.Add(this.WithTableType(table, isView ? "VIEW" : "TABLE"));
		}
        public override hqi[] x(string catalog, string schema, string name, string[] types)
		{
			bool includeTables;
			includeTables = this.IncludesTables(types);
			bool includeViews;
			includeViews = this.IncludesViews(types);
			if (!includeTables && !includeViews)
			{
				// When neither type is wanted, the shared empty array is returned without calling
				// the base.
				return EWv.emptyTables;
			}
			hlD<string, string> seen;
			seen = new hlD<string, string>();
			SlR<hqi> tables;
			tables = new SlR<hqi>();
			hqi[] array;
			array = base.x(catalog, schema, name, EWv.tableTypes);
			for (int i = 0; i < array.Length; i++)
			{
				hqi table;
				table = array[i];
				this.AddTable(table, tables, seen, includeViews, includeTables);
			}
			return tables.J();
		}
		private static hqi[] emptyTables = new hqi[0];
		private static string[] tableTypes = new string[2] { "TABLE", "VIEW" };
	}
}
