using System;
using dxo220r;

namespace dxo220r
{
	/// <summary>
	/// Processes data operations for client side operations.
	/// </summary>
	internal sealed class DSn : Mq
	{
		/// <summary>
		/// Built on first lookup from the columns array, keyed by lower-case table name and by
		/// lower-case internal table name.
		/// </summary>
		private XTO<string, JA> tableMap;
		private DAO[] columns;
		private bool searchByName;

		/// <summary>
		/// Creates a client side result set processor with the specified column metadata.
		/// </summary>
		/// <param name="cols">All of the table columns (or expressions considered columns) in the result set, in ordinal order.</param>
		public DSn(DAO[] cols)
		{
			// The array is kept as given; the table map is derived from it only when a column is
			// first looked up.
			this.columns = cols;
			this.searchByName = false;
		}

		/// <summary>
		/// Sets whether columns are matched by their reported names.
		///  This must be set before first use, to be effective.
		/// </summary>
		/// <param name="b"></param>
		public void d(bool b)
		{
			// Only read at lookup time, but the table map is built once, so later changes affect
			// name matching only.
			this.searchByName = b;
		}

		/// <summary>
		/// Retrieves the native column metadata representation for the specified column reference.
		///  The reference table, catalog, and schema (if found) are also retrieved from the current scope.
		/// </summary>
		/// <param name="qualifier">The table, catalog, and schema of a column reference,
		///  or <code>null</code> for none.</param>
		/// <param name="column">The name of the column to find.</param>
		/// <returns>The column metadata if found, <code>null</code> otherwise.</returns>
		public override DAO uC(DPf qualifier, Dkn column)
		{
			// lazy instantiation for copy constructor
			if (this.tableMap == null)
			{
				this.tableMap = BuildTableMap(this.columns);
			}
			string tableName = null;
			DPf tableQual = column.tD();
			// A column qualifier with an empty table name falls back to the outer qualifier rather
			// than counting as no table.
			if (tableQual == null || nG.FR(tableQual.T()))
			{
				tableQual = qualifier;
			}
			if (tableQual != null)
			{
				tableName = tableQual.T();
				if (nG.FR(tableName))
				{
					// With no table name, the qualifier's other name is used as the key instead.
					tableName = tableQual.i();
				}
			}
			// backup for lookup failure
			if (nG.FR(tableName))
			{
				// Columns with no table are grouped under this same key in BuildTableMap, so
				// unqualified references still find them.
				tableName = "__no_table_ref_#evdefen";
			}
			// Keys are stored lower-case, so matching on table names ignores case.
			tableName = tableName.ToLower();
			JA tableColumns = null;
			if (this.tableMap.ContainsKey(tableName))
			{
				tableColumns = this.tableMap.T(tableName);
			}
			if (tableColumns != null)
			{ // search this dynamic record set metadata
				bool byName = this.searchByName;
				// Only DMS columns can be matched by internal name; any other column kind is
				// always matched by its reported name.
				if (!byName && !(column is DMS))
				{
					byName = true;
				}
				string colName = column.o();
				int index;
				// An empty reported name falls back to the internal name even when name matching
				// is on.
				if (byName && !nG.FR(colName))
				{
					index = tableColumns.i(null, colName);
				}
				else // internal column name
				{
					index = tableColumns.i(column.d(), null);
				}
				if (index > -1)
				{ // found it
					DAO meta = tableColumns.g(index);
					return meta;
				}
			}
			// Returned both for an unknown table and for a column missing from a known table.
			return null;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="n"></param>
		/// <param name="md"></param>
		/// <returns></returns>
		public static DAO[] d(uB s, string n, DCO<XAX> md)
		{
			string tableName = null;
			for (int i = 0; i < md.Ck(); i++)
			{
				// The first metadata entry that carries a TableName wins; later entries are not
				// checked.
				if (md.Ge(i).nS("TableName") != null)
				{
					tableName = md.Ge(i).nS("TableName");
					break;
				}
			}
			// if no info available, assume first dynamic table
			if (nG.FR(tableName))
			{
				// Used when no entry names a table, so every column is taken from table n.
				tableName = n;
			}
			// pull standard metadata based on supporting table
			DTM schemaMgr = new DTM(s, null);
			DAO[] baseColumns = schemaMgr.L(tableName, md, false);
			// copy metadata and keep unmodified for later
			DAO[] result = new DAO[baseColumns.Length];
			for (int i = 0; i < baseColumns.Length; i++)
			{
				DAO meta = baseColumns[i];
				// Metadata entry i lines up with base column i; a column with no entry at its index
				// has no base name.
				string baseName = i < md.Ck() ? md.Ge(i).nS("BaseColumnName") : null;
				if (baseName == null)
				{   // no name specified, use column
					baseName = meta.tI();
				}
				// The base metadata is passed along unchanged so the original description stays
				// available next to the renamed copy.
				result[i] = DAq.o(i, meta.tq(), meta.tq(), baseName, meta.tI(), meta);
			}
			return result;
		}

		/// <summary>
		/// Retrieves a dynamic schema object representing the columns available in a result set metadata.
		/// </summary>
		/// <param name="cols">The native representation of the result set columns.</param>
		/// <param name="name">The name to report the table as in the result set.</param>
		/// <param name="hints"><code>true</code> to use name hints, <code>false</code> otherwise.</param>
		/// <param name="schema">A schema to retrieve column alias metadata from, or <code>null</code> for none.</param>
		/// <returns>A dynamic schema engine schema instance.</returns>
		public static DPY d(DAO[] cols, DPf name, bool hints, Duf schema)
		{
			DkX<Dkn> columnList = new DkX<Dkn>();
			// A null or empty column array throws instead of yielding an empty schema.
			if (cols != null && cols.Length > 0)
			{
				for (int i = 0; i < cols.Length; i++)
				{
					DAO col = cols[i];
					// With hints on, only columns whose flag is set are included; with hints off,
					// all are.
					if (!hints || col.eC())
					{
						DPf tableRef = null;
						Dkn alias = null;
						string hint = col.tr();
						if (schema != null)
						{
							if (!nG.FR(col.tq()))
							{ // table reference
								DPf tableRef2 = schema.Hu(col.tq());
								if (tableRef2 != null)
								{
									// Only the table name of the schema's reference is kept, not
									// the rest of its qualification.
									tableRef = new DPf(tableRef2.T());
								}
							}
							if (!nG.FR(hint))
							{
								alias = schema.h(col.tq(), hint);
							}
						}
						Dkn column;
						// An alias is used only when a schema was given and the column has a
						// non-empty hint that the schema resolves.
						if (alias != null) // replacement
						{
							column = new DMS(tableRef, alias.d(), hint);
						}
						else // as reported, ignore hint flag
						{
							column = new DMS(tableRef, col.tI());
						}
						columnList.Add(column);
					}
				}
				// mark as select result set worth of columns
				string tableName = name.T();
				// name must not be null here, because only its table name is taken.
				return new DPM(columnList, null, null, null, null, false, new DPf(tableName), null, false, null, null, false, null);
			}
			else
			{
				throw Aq.F("MetadataSchemaMgr", "Unable to get schema.");
			}
		}

		/// <summary>
		/// Retrieves a dynamic schema object representing the columns available in a result set.
		///  The results are exposed using original names.
		/// </summary>
		/// <param name="din">The result set to retrieve metadata about.</param>
		/// <param name="name">The name to report the table as in the result set.</param>
		/// <param name="hints"><code>true</code> to use name hints, <code>false</code> otherwise.</param>
		/// <returns>A dynamic schema engine schema instance.</returns>
		public static DPr o(JA din, string name, bool hints)
		{
			// Without a schema no aliases are resolved, so every column keeps its reported name.
			return o(din, name, hints, null);
		}

		/// <summary>
		/// Retrieves a dynamic schema object representing the columns available in a result set.
		/// </summary>
		/// <param name="din">The result set to retrieve metadata about.</param>
		/// <param name="name">The name to report the table as in the result set.</param>
		/// <param name="hints"><code>true</code> to use name hints, <code>false</code> otherwise.</param>
		/// <param name="schema">A schema to retrieve column alias metadata from, or <code>null</code> for none.</param>
		/// <returns>A dynamic schema engine schema instance.</returns>
		public static DPr o(JA din, string name, bool hints, Duf schema)
		{
			// A result set for which J() is true throws instead of returning a schema.
			if (!din.J())
			{
				DkX<Dkn> columnList = new DkX<Dkn>();
				for (int i = 0; i < din.o(); i++)
				{
					// Same filter as the array overload: with hints on, only flagged columns are
					// included.
					if (!hints || din.dt(i))
					{
						DPf tableRef = null;
						Dkn alias = null;
						string hint = din.M(i);
						if (schema != null)
						{
							if (!nG.FR(din.Q(i)))
							{ // table reference
								DPf tableRef2 = schema.Hu(din.Q(i));
								if (tableRef2 != null)
								{
									tableRef = new DPf(tableRef2.T());
								}
							}
							if (!nG.FR(hint))
							{
								alias = schema.h(din.Q(i), hint);
							}
						}
						Dkn column;
						if (alias != null) // replacement
						{
							column = new DMS(tableRef, alias.d(), hint);
						}
						else // as reported, ignore hint flag
						{
							// Falls back to the reported name even when a hint exists but the
							// schema has no alias for it.
							column = new DMS(tableRef, din.a(i));
						}
						columnList.Add(column);
					}
				}
				// mark as select result set worth of columns
				DPM selectSchema = new DPM(columnList, null, null, null, null, false, new DPf(name), null, false, null, null, false, null);
				return new DPr(selectSchema);
			}
			else
			{
				throw Aq.F("MetadataSchemaMgr", "Unable to get schema.");
			}
		}

		/// <summary>
		/// Groups column metadata from internal native format by table.
		/// </summary>
		/// <param name="cols">The column metadata.</param>
		/// <returns>A mapping of lower-case table names to their columns.</returns>
		private static XTO<string, JA> BuildTableMap(DAO[] cols)
		{
			XTO<string, JA> tableMap = new XTO<string, JA>();

			// null check
			if (cols == null)
			{
				// A null column set gives an empty map, so every lookup returns null.
				return tableMap; // empty map
			}

			int index = 0;
			for (int count = cols.Length; index < count; index++)
			{
				DAO col = cols[index];
				string tableKeyName = col.tY();
				if (nG.FR(tableKeyName))
				{
					tableKeyName = "__no_table_ref_#evdefen";
				}
				tableKeyName = tableKeyName.ToLower();

				// Look up or create the column set of the table
				JA colsMap;
				if (tableMap.ContainsKey(tableKeyName))
				{
					colsMap = tableMap.T(tableKeyName);
				}
				else
				{
					colsMap = new JA();
					// The column set is shared by reference, so columns added later also show up
					// under the internal table name key.
					tableMap.T(tableKeyName, colsMap);

					// If there is an internal table name,
					// register it as well
					string itn = col.Hn("InternalTableName");
					// The internal name is registered only when a table is first seen, from that
					// table's first column.
					if (!nG.FR(itn))
					{
						string itnl = itn.ToLower();
						tableMap.T(itnl, colsMap);
					}
				}
				colsMap.y(col);
			}
			return tableMap;
		}
	}
}
