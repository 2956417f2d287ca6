using System;

namespace DataProviderSettings
{
	/// <summary>
	/// System metadata 'Schemas' query.
	///
	/// - Describes the schemas available from the data source.
	///
	/// - Schemas associated with a catalog are returned which match the specified search pattern(s).
	/// </summary>
	internal sealed class SchemasTable : SystemTable
	{
		public static readonly int CatalogOrdinal = 0;
		public static readonly int SchemaOrdinal = 1;

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemasTable" /> class.
		/// </summary>
		public SchemasTable() : base("sys_schemas")
		{
			this.FixedColumnCount = 2;
			// This table takes no custom extra columns, so it has only the two fixed ones.
			this.extraColumns = new ColumnFactory[0];
			this.columns = new ColumnInfo[this.FixedColumnCount + this.extraColumns.Length];

			// Required columns

			this.columns[SchemasTable.CatalogOrdinal] = this.CreateVarcharColumn(SchemasTable.CatalogOrdinal, "CatalogName", 255);
			this.columns[SchemasTable.SchemaOrdinal] = this.CreateVarcharColumn(SchemasTable.SchemaOrdinal, "SchemaName", 255);

			this.InitializeColumns();
		}

		/// <summary>
		/// Retrieves a resultset containing a list of schemas for the given catalog.
		/// </summary>
		/// <param name="context">Provider context.</param>
		/// <param name="query">The current query.</param>
		/// <param name="parameters">The parameters provided with the request.</param>
		public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag query, ColumnBinder parameters)
		{
			SageConnection jdbcConn = (SageConnection)((ConnectionMetadataProvider)context).GetContext();

			SchemaInfo2[] schemas;
			string catalogName;
			try
			{
				// Resolving the catalog filter sits inside the try, so a missing bound parameter
				// also comes out as a ProviderException.
				catalogName = this.ResolveName(query, "CatalogName", parameters);
				schemas = jdbcConn.GetSchemas(catalogName);
			}
			catch (Exception exception)
			{
				throw new ProviderException(this.TableName, KeywordHelper.WA(exception), exception);
			}

			RowList<IValueTree> results = new RowList<IValueTree>();

			if (schemas != null)
			{
				foreach (SchemaInfo2 schema in schemas)
				{
					RowValues row = new RowValues(this.columns.Length);
					row.M(this.columns.Length);
					row.R(SchemasTable.CatalogOrdinal, (object)schema.p());
					row.R(SchemasTable.SchemaOrdinal, (object)schema.R());

					this.FillRowValues(row, schema);

					RowSource li = new RowSource("", new RowOptions(false, this.columnIndex, row, null));
					IValueTree item = new DataRowWrapper(li, true);
					results.Add(item);
				}
			}

			return results;
		}
	}
}
