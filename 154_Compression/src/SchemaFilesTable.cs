/*
 * Lists schema files in sys_schema_files. ReadRows resolves the catalog, schema and name
 * restrictions and asks the connection's g method for matching tables, using a SchemaQuery with
 * set flags. It then emits one row per result that has a Location. Lookup failures surface as a
 * CodedException, and a null result gives an empty list.
 */
using System;

namespace Compression
{
    // 
    //  Metadata about the schema files available from a data source.
    // 
    internal sealed class SchemaFilesTable : SchemaTableBase
    {
        // CatalogName column ordinal
        public static readonly int CatalogNameColumn = 0;

        // SchemaName column ordinal
        public static readonly int SchemaNameColumn = 1;

        // Name column ordinal
        public static readonly int NameColumn = 2;

        // Type column ordinal
        public static readonly int TypeColumn = 3;

        // Location column ordinal
        public static readonly int LocationColumn = 4;

        /// <summary>
        /// Registers the table under the name "sys_schema_files".
        /// </summary>
        public SchemaFilesTable()
            : base("sys_schema_files")
        {
        }

        #region Definition
        public override void InitializeColumns()
        {
            base.Columns = new ColumnInfo[5];
            base.Columns[CatalogNameColumn] = CreateVarcharColumn(CatalogNameColumn, "CatalogName", 255);
            base.Columns[SchemaNameColumn] = CreateVarcharColumn(SchemaNameColumn, "SchemaName", 255);
            base.Columns[NameColumn] = CreateVarcharColumn(NameColumn, "Name", 255);
            base.Columns[TypeColumn] = CreateVarcharColumn(TypeColumn, "Type", 255);
            // Location allows 2000 characters, and the other four columns allow 255.
            base.Columns[LocationColumn] = CreateVarcharColumn(LocationColumn, "Location", 2000);
            base.InitializeColumns();
        }
        #endregion

        #region Helper Methods
        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            string catalogName = ResolveExactName(restrictions, "CatalogName", context);
            string schemaName = ResolveExactName(restrictions, "SchemaName", context);
            string name = ResolveExactName(restrictions, "Name", context);
            // W comes from the connection's IncludeSchemaFiles setting and J from the provider's
            // MetadataSchemaFileQuery setting, each called with true as second argument. The other
            // three flags are fixed.
            SchemaQuery query = new SchemaQuery();
            query.W = connection.VI(ColumnKind.IncludeSchemaFiles, true);
            query.m = false;
            query.n = true;
            query.t = true;
            query.J = ProcedureRegistry.ProviderSettings.u(ColumnKind.MetadataSchemaFileQuery, true);
            ODataRequest[] tables;

            try
            {
                tables = connection.g(catalogName, schemaName, name, null, query);
            }
            catch (Exception ex)
            {
                // The original message becomes the first argument, StringUtil.yF(ex) the second,
                // and the exception is kept as the inner exception.
                throw new CodedException(ex.Message, StringUtil.yF(ex), ex);
            }

            if (tables == null)
            {
                return new RowList<BatchResponse>();
            }

            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnInfo[] columns = AppendReferenceColumns(base.Columns, null);
            ColumnSchema schema = BuildColumnIndex(columns);

            for (int index = 0; index < tables.Length; index++)
            {
                ODataRequest table = tables[index];
                // Location is read by name from each result. Entries where the Ts check holds are
                // skipped, so the row count can be smaller than tables.Length.
                string location = table.WY("Location");

                if (StringUtil.Ts(location))
                {
                    // Skip if the location is empty.
                    continue;
                }
                else
                {
                    BatchPartList values = new BatchPartList(columns.Length);
                    values.i(columns.Length);
                    // The other four values come from the result's e, h, i and X methods in that
                    // column order.
                    values.v(CatalogNameColumn, table.e());
                    values.v(SchemaNameColumn, table.h());
                    values.v(NameColumn, table.i());
                    values.v(TypeColumn, table.X());
                    values.v(LocationColumn, location);

                    BatchResponse row = new RowResult(new RowData(cJ.RH, new RowMetadata(false, schema, values, null)), true);
                    rows.Add(row);
                }
            }

            return rows;
        }
        #endregion
    }
}
