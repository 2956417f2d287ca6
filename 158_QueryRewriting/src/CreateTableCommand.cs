/*
 * Executes CREATE TABLE by one of two paths. The direct path runs the statement against the
 * statement factory. The second path applies when ym("GenerateSchemaFiles") matches OnCreate: it
 * runs the CreateUserTable.rsb entry with the new table's definition. CheckCapabilities picks the
 * path by setting generateSchemaFiles, so it must run before CreateStatement. The schema-file path
 * copies every column spec into a temporary bulk table and sets that table's name and the target
 * names on the row set with lH. Both paths may then reset the schema cache.
 */
using System;

namespace QueryRewriting
{
    internal sealed class CreateTableCommand : QueryCommandBase
    {
        /// <summary>
        /// Created lazily by GetQueryFactory and reused after that.
        /// </summary>
        private QueryFactory queryFactory = null;

        /// <summary>
        /// Set only in CheckCapabilities. It stays false until then, which selects the direct path.
        /// </summary>
        private bool generateSchemaFiles = false;

        public override DataReaderWrapper CreateStatement()
        {
            IOptions options = new IOptions(this.CurrentQuery, this.Timeout, null, null);
            DataReaderWrapper result;
            if (this.generateSchemaFiles)
            {
                result = this.CreateTableFromSchemaFile();
            }
            else
            {
                IDataSource dataSource = this.GetStatementFactory();
                this.CurrentStatement = this.CreatePreparedStatement(dataSource, options);
                result = this.GetStatementFactory().VQ(this.CurrentStatement, this.Parameters, this.RowLimit);
            }

            if (this.ActiveConnection.dy(ConnectionFlag.ResetCacheAfterDdl, false))
            {
                try
                {
                    this.ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    this.ActiveConnection.VJ(3, LogCategory.MetaCache, "Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil.hR(ex), new object[0]);
                }
            }
            return result;
        }

        public override void CheckCapabilities()
        {
            base.CheckCapabilities();
            if (this.PassthroughEnabled)
            {
                this.CheckReadOnlyRestriction(TraceOptions.FlagOne, "CREATE");
            }
            // The schema-file path needs both conditions: ni must match OnCreate against the
            // GenerateSchemaFiles value, and the _ignore_generateschemafiles option must be false.
            // For example, OnCreate with the ignore option true still uses the direct path.
            string text = this.ActiveConnection.ym("GenerateSchemaFiles");
            bool ignore = this.ActiveConnection.dU("_ignore_generateschemafiles", false);
            this.generateSchemaFiles = (StringUtil.ni("OnCreate", text) && !ignore);
            // On the schema-file path under passthrough, an extra check labelled CREATE SCHEMA is
            // raised through Y with FilterHiddenKeysFlag.
            if (this.generateSchemaFiles && this.PassthroughEnabled)
            {
                this.ActiveConnection.Y(TraceOptions.FilterHiddenKeysFlag, "CREATE SCHEMA");
            }
        }

        private DataReaderWrapper CreateTableFromSchemaFile()
        {
            CreateTableQuery createQuery = this.CurrentQuery.r();
            ColumnCollection<ColumnSpec> columnSpecs = createQuery.G();
            QueryFactory factory = this.GetQueryFactory();
            ConfigEntry entry = factory.E("CreateUserTable.rsb");
            // Without a CreateUserTable.rsb entry nothing runs, and the empty result at the end is
            // still returned.
            if (entry != null)
            {
                ResponseCollection responses = new ResponseCollection();
                IFileSystemView fileView = factory.r(null, responses);
                IRowSet2 rowSet = ((CachedRowSource)fileView.af()).j();
                MappingSpec table = createQuery.Rn();
                rowSet.lH("CreateNotExist", string.Concat(createQuery.r()));
                // Catalog and schema fall back to the connection's UT() and UV() values when uu is
                // true for the table's own value.
                if (StringUtil.uu(table.j()))
                {
                    rowSet.lH("CatalogName", this.ActiveConnection.UT());
                }
                else
                {
                    rowSet.lH("CatalogName", table.j());
                }
                if (StringUtil.uu(table.L()))
                {
                    rowSet.lH("SchemaName", this.ActiveConnection.UV());
                }
                else
                {
                    rowSet.lH("SchemaName", table.L());
                }
                rowSet.lH("TableName", table.M());
                // Each column spec becomes one row of string fields in the fixed table
                // CreateUserTable#TEMP, whose name is later passed as UserTableTempTable. A null
                // scale is written as an empty string.
                string text = "CreateUserTable#TEMP";
                BulkRowsTable rowsTable = this.ActiveConnection.UZ();
                ColumnDescriptor[] newColumns = new ColumnDescriptor[]
				{
					new ColumnDescriptor("ColumnName", 16, 255),
					new ColumnDescriptor("ColumnDataType", 16, 64),
					new ColumnDescriptor("ColumnSize", 16, 32),
					new ColumnDescriptor("ColumnScale", 16, 32),
					new ColumnDescriptor("ColumnIsKey", 16, 8),
					new ColumnDescriptor("ColumnIsNull", 16, 8),
					new ColumnDescriptor("ColumnDefault", 16, 255),
					new ColumnDescriptor("ColumnAutoIncrement", 16, 8)
				};
                rowsTable.CreateTableByName(text, newColumns);
                for (int i = 0; i < columnSpecs.j(); i++)
                {
                    ColumnSpec columnSpec = columnSpecs.N(i);
                    IStringList row = StatementFactory.t();
                    row.QU("ColumnName", columnSpec.e);
                    row.QU("ColumnDataType", columnSpec.chw);
                    row.QU("ColumnSize", columnSpec.g);
                    row.QU("ColumnScale", (columnSpec.chv == null) ? "" : columnSpec.chv);
                    row.QU("ColumnIsKey", string.Concat(columnSpec.K));
                    row.QU("ColumnIsNull", string.Concat(columnSpec.T));
                    row.QU("ColumnDefault", columnSpec.o);
                    row.QU("ColumnAutoIncrement", columnSpec.P);
                    rowsTable.InsertRowsByName(text, row);
                }
                rowSet.lH("UserTableTempTable", text);
                rowSet.lH("location", this.ActiveConnection.HM());
                factory.C(fileView, entry);
                ValueList<IStringList> results = responses.DrainItems();
                int affected = 0;
                // Only the first response's AffectedTables is read. With no responses, affected
                // stays 0, and Kp runs only for a positive count.
                if (results.lK() > 0)
                {
                    affected = StringUtil.nJ(results.RX(0).Hg("AffectedTables"), 0);
                }
                if (affected > 0)
                {
                    this.ActiveConnection.Kp(table.j(), table.L(), table.M());
                }
            }
            // Both outcomes return a result built with WithRowLimit(0), whether or not the entry
            // ran.
            return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(0).GetCurrent();
        }

        private QueryFactory GetQueryFactory()
        {
            if (this.queryFactory == null)
            {
                this.queryFactory = new QueryFactory(this.Context, this.GetStatementFactory());
            }
            return this.queryFactory;
        }
    }
}
