using System;

namespace QueryRewriting
{
	/// <summary>
	/// A node that answers queries on the dual table.
	/// </summary>
	internal class DualQuery : QueryExecutor2
	{
		/// <summary>
		/// The column descriptions of the dual table.
		/// </summary>
		private static ColumnInfo2[] dualColumns;

		/// <summary>
		/// Locking object used when reading the static column descriptions.
		/// </summary>
		protected internal static object SyncRoot = new object();

		/// <summary>
		/// The table being processed
		/// </summary>
		protected internal SelectQuery Table;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DualQuery()
		  : base()
		{
		}

		/// <summary>
		/// Prepares the dual table query.
		/// </summary>
		public override void PrepareExecution()
		{
			base.PrepareExecution();
			ApplyOptions(query);

			Table = GetObjectNameValue();
			// Empty schema and store names are passed; the cache holds an entry only when the
			// table is DUAL.
			this.schemaCache = CreateDualCache("", "", Table.GetName(), null);

			// Rebinding happens only when a table name exists and the statement has a column set.
			if (!StringUtil2.CZ(Table.GetName()) && query.l() != null)
			{
				this.SetQueryAndBind(aw.R(query, this));
			}
		}

		/// <summary>
		/// Builds the result of the dual table query.
		/// </summary>
		/// <returns>The result.</returns>
		public override IItemCollection CreatePlan()
		{
			ColumnSetNode pivot = query.l();
			// The alias replaces the table name on each column only when the table has its own
			// alias.
			string alias = Table.HasDistinctAlias() ? Table.GetAlias() : null;

			ColumnList2 valueList = GetDualColumns(null, null, "dual");
			ColumnList2 systemList = new ColumnList2();
			foreach (ColumnInfo2 column in valueList.ToArray())
			{
				systemList.AddItem(ColumnInfo3.FromDescriptor(column.S(), column.Y(), StringUtil2.CZ(alias) ? column.Y() : alias, column.J(), column.J(), column));
			}

			RowValues hvList = new RowValues();
			// One null row value gives the single row that a dual table always returns.
			hvList.Add(null);

			IItemCollection dual = new ResultSetBuilder(dataSource, null)
					.CreateFromSingleParameter(systemList.ToArray(), hvList)
					.GetResult();

			QueryContext whereClause = new QueryContext(dataSource, null, new ColumnInfo2[0]);
			// The filter runs over an empty column list with the leftColumn option disabled.
			whereClause.SetOption(OptionKey.leftColumn, "Disable");

			FilteredResultSet joinToDual = new FilteredResultSet(dataSource, pivot, dual);
			joinToDual.SetDataSource(new ColumnResolver2(dual.GetAllItems()));
			joinToDual.SetRowSource(whereClause);
			joinToDual.SetUseSourceName(false);
			joinToDual.Initialize();

			return joinToDual;
		}

		/// <summary>
		/// Fills a dictionary with the column descriptions of the dual table.
		/// </summary>
		protected internal virtual PropertyDictionary<string, ColumnList2> CreateDualCache(string schemaName, string storeName, string tableName, ResultList<TableSource> errorResponse)
		{
			PropertyDictionary<string, ColumnList2> returnThis = new PropertyDictionary<string, ColumnList2>();
			if (StringHelper.F(tableName, "DUAL"))
			{
				// Keys are lower-cased, so lookups must use the lower-case table name.
				returnThis.W(tableName.ToLower(), GetDualColumns(schemaName, storeName, tableName.ToLower()));
			}

			return returnThis;
		}

		/// <summary>
		/// Returns the column descriptions of the dual table, loading them once.
		/// </summary>
		/// <param name="schemaName"></param>
		/// <param name="storeName"></param>
		/// <param name="tableName"></param>
		/// <returns></returns>
		private ColumnList2 GetDualColumns(string schemaName, string storeName, string tableName)
		{
			// The lock makes concurrent first calls load the columns once; later calls get the
			// same shared array.
			lock (SyncRoot)
			{
				if (dualColumns == null)
				{
					dualColumns = TypeMapper.X(schemaName, storeName, tableName);
				}
			}
			// A new list is returned each time so callers can change it without touching the
			// shared array.
			return new ColumnList2(dualColumns);
		}
	}
}
