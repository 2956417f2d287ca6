/*
 * Works out the columns a parsed query will produce. On construction it loads the schemas of the
 * main table and every joined table into columnsByTable, keyed by lowercased name, and records
 * table aliases. It then fills the public columns list either with every schema column (wildcard
 * selects and deletes) or with one entry per declared column definition. Plain names are resolved
 * against the loaded tables, and rows are synthesised for calculated and constant columns.
 * isSelectable records whether the wildcard path applied.
 */
using System;

internal class TableColumns
{
	public bool isSelectable;
	private CacheConnection connection;
	private DatabaseInfo database;
	private EntityMap<string, RowList<ColumnInfo4>> columnsByTable = new EntityMap<string, RowList<ColumnInfo4>>();
	private EntityMap<string, string> tableAliases = new EntityMap<string, string>();
	private QueryBase query;
	public RowList<ColumnInfo4> columns = new RowList<ColumnInfo4>();
	public TableColumns(DatabaseInfo database, CacheConnection connection)
	{
		this.database = database;
		this.query = database.bds;
		this.connection = connection;
		this.LoadColumns();
	}

	public RowList<ColumnInfo4> GetColumnsFor(string tableName)
	{
		// Lookups are lowercased to match the keys written by AddTableColumns; an unknown table
		// gets a new empty list rather than null.
		tableName = tableName.ToLower();
		RowList<ColumnInfo4> result;
		bool missing = !this.columnsByTable.ContainsKey(tableName);
		if (!missing)
		{
			result = this.columnsByTable.N(tableName);
		}
		else
		{
			result = new RowList<ColumnInfo4>();
		}
		return result;
	}

	public RowList<ColumnInfo4> GetTableColumns()
	{
		RowList<ColumnInfo4> result = this.GetColumnsFor(this.GetTableName());
		return result;
	}

	public string GetTableName()
	{
		string result = this.query.l;
		return result;
	}

	public DatabaseInfo GetDatabase()
	{
		DatabaseInfo result = this.database;
		return result;
	}

	private void LoadColumns()
	{
		// Alias keys are lowercased, but the mapped table names are stored as given; ResolveColumn
		// lowercases them when they are used.
		NodeEnumerator aliasKeys = this.query.I.R();
		while (aliasKeys.OC())
		{
			string alias = (string)aliasKeys.Or();
			this.tableAliases.W(alias.ToLower(), this.query.I.N(alias));
		}
		this.AddTableColumns(this.query.l);
		bool hasJoins = this.query.bdb.M() > 0;
		if (hasJoins)
		{
			ColumnEnumerator<ColumnSpec> joins = this.query.bdb.t();
			try
			{
				while (joins.MoveNext())
				{
					ColumnSpec join = joins.Current;
					// Joins with a null or empty b are skipped.
					bool noTable = !(join.b?.Length > 0);
					if (!noTable)
					{
						this.AddTableColumns(join.b);
					}
				}
			}
			finally
			{
				bool noEnumerator = joins == null;
				if (!noEnumerator)
				{
					((IDisposable)joins).Dispose();
				}
			}
		}
		// isSelectable is true only for an ExternalTable that SchemaHelper.IsWildcardOnly accepts.
		this.isSelectable = (this.query is ExternalTable && SchemaHelper.IsWildcardOnly((ExternalTable)this.query));
		bool isDelete = this.query is DeleteStatement;
		// Wildcard selects and deletes take the first branch; all other queries map their declared
		// columns in order.
		bool useDeclared = !this.isSelectable && !isDelete;
		if (!useDeclared)
		{
			NodeEnumerator tableKeys = this.columnsByTable.R();
			while (tableKeys.OC())
			{
				string tableKey = (string)tableKeys.Or();
				ColumnEnumerator<ColumnInfo4> tableColumns = this.columnsByTable.N(tableKey).t();
				try
				{
					while (tableColumns.MoveNext())
					{
						ColumnInfo4 column = tableColumns.Current;
						// For a delete, a column is kept only when IsNullable reports true, which
						// is SchemaHelper.IsKeyColumn for its row, so the list then holds key
						// columns only. Other queries keep every column. Tables are visited in
						// columnsByTable order.
						bool include = !(isDelete && !column.IsNullable());
						if (include)
						{
							this.columns.Add(column);
						}
					}
				}
				finally
				{
					bool noEnumerator = tableColumns == null;
					if (!noEnumerator)
					{
						((IDisposable)tableColumns).Dispose();
					}
				}
			}
		}
		else
		{
			int ordinal = 0;
			ColumnEnumerator<ColumnDef> definitions = this.query.bcz.t();
			try
			{
				while (definitions.MoveNext())
				{
					ColumnDef definition = definitions.Current;
					ColumnInfo4 info = null;
					bool isCalculated = definition.B == ColumnFlags.Calculated;
					if (isCalculated)
					{
						// Cached metadata is looked up by definition.T; when none is found, info
						// stays null and the definition adds no column, though the ordinal still
						// advances.
						ColumnSource source = this.connection.GetCachedTableMeta(definition.T);
						bool hasSource = source != null;
						if (hasSource)
						{
							FormulaInfo formula = source.y();
							// The defaults are size "2000", scale "6" and not nullable. A
							// NumericFormula overrides size when Y is positive and scale when bca
							// is zero or more, and takes its nullability from the first argument
							// column resolved through ResolveColumn.
							string size = "2000";
							string scale = 6.ToString();
							bool isNullable = false;
							bool isNumeric = formula is NumericFormula;
							if (isNumeric)
							{
								NumericFormula numeric = (NumericFormula)formula;
								bool hasSize = numeric.Y > 0;
								if (hasSize)
								{
									size = numeric.Y.ToString();
								}
								bool hasScale = numeric.bca >= 0;
								if (hasScale)
								{
									scale = numeric.bca.ToString();
								}
								ColumnInfo4 firstArgument = this.ResolveColumn(source.N.R().s(0));
								isNullable = firstArgument.IsNullable();
							}
							HOT row = SchemaHelper.BuildColumnRow(this.connection.GetCatalogName(), this.connection.GetSchemaName(), this.query.l, definition.c, size, ordinal, formula.c, isNullable, false, null, "This column is automatically generated and maps to the formula " + formula.V, null, scale, false, null, false);
							info = new ColumnInfo4(row);
						}
					}
					else
					{
						bool isConstant = definition.B == ColumnFlags.Constant;
						if (isConstant)
						{
							ConstantSpec constant = definition.p;
							string dataType = "string";
							bool isNumber = constant.bdu == ConstantKind.Number;
							if (isNumber)
							{
								try
								{
									// Number constants become "int" when int.Parse accepts the
									// text and "double" otherwise, so "42" gives int, while "4.5"
									// or the out-of-range "99999999999" give double.
									int.Parse(constant.x);
									dataType = "int";
								}
								catch (Exception)
								{
									dataType = "double";
								}
							}
							else
							{
								bool isBoolean = constant.bdu == ConstantKind.Boolean;
								if (isBoolean)
								{
									dataType = "bool";
								}
							}
							HOT row = SchemaHelper.BuildColumnRow(this.connection.GetCatalogName(), this.connection.GetSchemaName(), this.query.l, definition.c, ordinal, dataType, false, false, "This column ia automatically generated and maps to a constant.");
							info = new ColumnInfo4(row);
						}
						else
						{
							// Plain columns are matched against the loaded schemas; an unknown
							// name throws QueryException here and stops the load.
							info = this.ResolveColumn(definition);
						}
					}
					bool found = info != null;
					if (found)
					{
						// The definition is attached so GetDisplayName can prefer its T.
						info.sourceColumn = definition;
						this.columns.Add(info);
					}
					// Incremented for every definition, found or not, so ordinals match positions
					// in the declared list.
					ordinal++;
				}
			}
			finally
			{
				bool noEnumerator = definitions == null;
				if (!noEnumerator)
				{
					((IDisposable)definitions).Dispose();
				}
			}
		}
	}

	private void AddTableColumns(string tableName)
	{
		RowList<HOT> schema = this.connection.GetTableSchema(tableName);
		// Replaces any earlier entry under the same lowercased name, so a table joined twice keeps
		// a single list.
		this.columnsByTable.W(tableName.ToLower(), TableColumns.WrapColumns(schema));
	}

	private static RowList<ColumnInfo4> WrapColumns(RowList<HOT> rows)
	{
		RowList<ColumnInfo4> result = new RowList<ColumnInfo4>();
		ColumnEnumerator<HOT> enumerator = rows.t();
		try
		{
			while (enumerator.MoveNext())
			{
				HOT row = enumerator.Current;
				ColumnInfo4 info = new ColumnInfo4(row);
				result.Add(info);
			}
		}
		finally
		{
			bool noEnumerator = enumerator == null;
			if (!noEnumerator)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		RowList<ColumnInfo4> wrapped = result;
		return wrapped;
	}

	private ColumnInfo4 FindColumn(string columnName, RowList<ColumnInfo4> candidates)
	{
		ColumnEnumerator<ColumnInfo4> enumerator = candidates.t();
		bool check;
		try
		{
			while (enumerator.MoveNext())
			{
				ColumnInfo4 candidate = enumerator.Current;
				check = !TextUtil.e(columnName, candidate.GetName());
				if (!check)
				{
					// Returns a clone so that setting sourceColumn on the result leaves the shared
					// entry in columnsByTable untouched.
					return candidate.Clone();
				}
			}
		}
		finally
		{
			check = enumerator == null;
			if (!check)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		return null;
	}

	/// <summary>
	/// A qualified name such as "o.id" is split at the first dot. The prefix is lowercased and
	/// replaced by its aliased table name when one is recorded, and only that table is searched for
	/// "id". If that fails, or the name has no dot, every loaded table is searched for the whole
	/// name, prefix included, and the first match wins. With no match, a QueryException naming the
	/// column is thrown.
	/// </summary>
	private ColumnInfo4 ResolveColumn(ColumnDef definition)
	{
		string name = definition.c;
		int dot = name.IndexOf('.');
		bool qualified = dot > -1;
		string tableKey;
		if (qualified)
		{
			string prefix = TextUtil.u(name, 0, dot).ToLower();
			string columnName = TextUtil.G(name, dot + 1);
			tableKey = prefix;
			bool isAlias = this.tableAliases.ContainsKey(tableKey.ToLower());
			if (isAlias)
			{
				tableKey = this.tableAliases.N(prefix).ToLower();
			}
			bool knownTable = this.columnsByTable.ContainsKey(tableKey);
			if (knownTable)
			{
				ColumnInfo4 match = this.FindColumn(columnName, this.columnsByTable.N(tableKey));
				bool found = match != null;
				if (found)
				{
					ColumnInfo4 result = match;
					return result;
				}
			}
		}
		NodeEnumerator tableKeys = this.columnsByTable.R();
		while (tableKeys.OC())
		{
			tableKey = ((string)tableKeys.Or()).ToLower();
			bool knownTable = this.columnsByTable.ContainsKey(tableKey);
			if (knownTable)
			{
				ColumnInfo4 match = this.FindColumn(name, this.columnsByTable.N(tableKey));
				bool found = match != null;
				if (found)
				{
					ColumnInfo4 result = match;
					return result;
				}
			}
		}
		throw ErrorFactory2.u("QueryException", "The column [{0}] does not exist", new object[]
		{
			name
		});
	}
}
