/*
 * Produces the schema-listing rowset with CatalogName and SchemaName columns, plus any customized
 * columns configured under OptionKey.SchemasQuery. BuildRows reads one catalog value from the
 * query, asks the connection for matching SessionInfo items and writes each item's GetName() and
 * GetValue() into the first two columns. A failed lookup that IsIgnorableError does not flag is
 * swallowed and gives an empty result.
 */
using QueryRewriting;
using System;
using System.Data;

namespace QueryRewriting
{
	internal sealed class SchemasRowset : SchemaRowsetBase
	{
		public static readonly int CatalogNameColumn = 0;
		public static readonly int SchemaNameColumn = 1;

		public SchemasRowset()
            : base("sys_schemas")
		{
		}

        public override void Initialize()
		{
			this.Columns = new ColumnInfo2[2];
			this.Columns[CatalogNameColumn] = this.CreateColumn(CatalogNameColumn, "CatalogName", 255);
			this.Columns[SchemaNameColumn] = this.CreateColumn(SchemaNameColumn, "SchemaName", 255);

			base.Initialize();
		}

		protected internal override System.Nullable<OptionKey> GetSchemaId()
		{
			Nullable<OptionKey> reOut = new Nullable<OptionKey>(OptionKey.SchemasQuery);
			return reOut;
		}

        public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode query, BindParameterList parameters)
		{
			SessionInfo[] schemas = null;

			try
			{
                string catalog_pattern = ResolveName(query, "CatalogName", parameters);

				Connection connection = (Connection)((ConnectionAdapter)source).gn();
                // Connections that support catalogs get the catalog value passed straight through.
                // Otherwise a value for which CZ or go holds means no filter, and any other value
                // gives no rows unless AllowAnyCatalog is set or it passes uQ against the default
                // catalog.
                if (connection.GetBoolOption(OptionKey.SupportsCatalogs))
				{
                    schemas = connection.GetTablesFiltered(catalog_pattern, true);
				}
				else
				{
					if (StringUtil2.CZ(catalog_pattern) || StringUtil2.go(catalog_pattern, null))
					{
                        schemas = connection.GetTablesFiltered((string)null, true);
					}
					else
					{
                        if (!connection.GetBoolOptionOr(OptionKey.AllowAnyCatalog, false) && !StringUtil2.uQ(catalog_pattern, connection.GetDefaultCatalog()))
						{
							schemas = new SessionInfo[0];
						}
						else
						{
                            schemas = connection.GetTablesFiltered(catalog_pattern, true);
						}
					}
				}
			}
			catch (System.Exception e)
			{
                if (IsIgnorableError(source, e))
                    throw;
			}

            ResultList<ResultRow> r = new ResultList<ResultRow>();
			if (null != schemas)
			{
                XmlNodeBase[] customized_columns = GetCustomizedColumns(source);
				ColumnInfo2[] columns = MergeColumns(this.Columns, customized_columns);

                FPS columns_metadata = BuildColumnIndex(columns);

				foreach (SessionInfo schema in schemas)
				{
					RowValues row = new RowValues(columns.Length);
					row.R(columns.Length);
					row.W(CatalogNameColumn, schema.GetName());
					row.W(SchemaNameColumn, schema.GetValue());

					FillCustomValues(customized_columns, row, schema);

					ResultRow d = new RowResult(new ResultSource("", new RowSource(false, columns_metadata, row, null)), true);
					r.Add(d);
				}
			}

			return r;
		}
	}
}
