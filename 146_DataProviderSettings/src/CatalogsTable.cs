using System;

namespace DataProviderSettings
{
	/// <summary>
	/// System metadata 'Catalogs' query.
	///
	/// - View metadata data for sys_catalogs. 
	///
	/// - Returns the set of catalogs available from the data source.
	/// </summary>
	internal sealed class CatalogsTable : SystemTable
	{
		/// <summary>
		/// Must stay below FixedColumnCount; extra columns begin right after it.
		/// </summary>
		public static readonly int CatalogNameOrdinal = 0;

		public CatalogsTable() : base("sys_catalogs")
		{
			this.FixedColumnCount = 1;
			this.extraColumns = this.ParseExtraColumns(CacheFeature.SysCatalogsColumns);
			this.columns = new ColumnInfo[this.FixedColumnCount + this.extraColumns.Length];

			// Required columns

			this.columns[CatalogsTable.CatalogNameOrdinal] = this.CreateVarcharColumn(CatalogsTable.CatalogNameOrdinal, "CatalogName", 255);

			this.InitializeColumns();
		}

		/// <summary>
		/// Retrieves a resultset containing the list of catalogs.
		/// </summary>
		/// <param name="context">Provider context.</param>
		/// <param name="query">The current query.</param>
		/// <param name="parameters">The parameters provided with the request.</param>
		/// <returns></returns>
		public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag query, ColumnBinder parameters)
		{
			// Assumes the context is always a ConnectionMetadataProvider bound to a
			// SageConnection; anything else throws an invalid cast.
			SageConnection jdbcConn = (SageConnection)((ConnectionMetadataProvider)context).GetContext();

			CatalogInfo[] catalogs;
			try
			{
				catalogs = jdbcConn.GetCatalogs();
			}
			catch (Exception exception)
			{
				// Any failure is wrapped with the table name as its source and keeps the inner
				// exception.
				throw new ProviderException(this.TableName, KeywordHelper.WA(exception), exception);
			}

			RowList<IValueTree> results = new RowList<IValueTree>();

			// A null catalog list gives an empty result, not an error.
			if (catalogs != null)
			{
				foreach (CatalogInfo catalog in catalogs)
				{
					RowValues row = new RowValues(this.columns.Length);
					// Sizes the row to every column, extras included, before any value is set.
					row.M(this.columns.Length);
					row.R(CatalogsTable.CatalogNameOrdinal, (object)catalog.M());

					this.FillRowValues(row, catalog);

					RowSource line = new RowSource("", new RowOptions(false, this.columnIndex, row, null));
					IValueTree item = new DataRowWrapper(line, true);
					results.Add(item);
				}
			}

			return results;
		}
	}
}
