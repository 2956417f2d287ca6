/*
 * Supplies database metadata and temp-table operations for one provider by overriding
 * DatabaseMetaDataBase. Column, index and table lookups pass catalog, schema and table through A
 * before delegating to the base, while catalog and schema listings return empty arrays.
 * CreateTempTable and MergeTempTable both read the source table's columns through this class's
 * GetColumns and then hand them, with the target TableInfo, to BackupSqlHelper. Any failure in
 * those steps is rethrown through ExceptionFactory2.U, tagged with GetProviderName. CreateProvider
 * depends only on providerName, and the SQL builder and identifier quote hooks return null.
 */
namespace QueryEngine
{
    using System;

    internal class SingleStoreDatabaseMetaData : DatabaseMetaDataBase
   {
        public SingleStoreDatabaseMetaData( IResultSource source ): base(source)
        {
        }

        protected internal override void ApplyState(bool state)
        {
            // The base state change runs first, then ScriptGenerator.A is called with drx,
            // whatever the value of state.
            base.ApplyState(state);
            ScriptGenerator.A(drx);
        }

        public override DataTypeEntry[] GetCatalogs()
        {
            this.H();
            R(DatabaseMetaDataBase.dqw, "Invoking getCatalogs()", null);
            // H is called and the request is recorded through R at dqw level before answering, and
            // the result is a zero-length array rather than null, so callers can iterate it
            // without a check.
            DataTypeEntry[] catalogs = new DataTypeEntry[0];
            return catalogs;
        }

        public override IIndexInfo[] GetSchemas(string catalog)
        {
            this.H();
            // catalog is reassigned before the R call, so the recorded value is the one after A,
            // not the caller's argument.
            catalog = A(catalog);
            R(DatabaseMetaDataBase.dqw, "Invoking getSchemas({0})", catalog);
            IIndexInfo[] schemas = new IIndexInfo[0];
            return schemas;
        }

        public override IColumnInfo[] GetColumns(string catalog, string schema, string table, string columnPattern)
        {
            // Only the three name parts go through A, and columnPattern reaches the base
            // untouched.
            catalog = A(catalog);
            schema = A(schema);
            table = A(table);
            return base.GetColumns(catalog, schema, table, columnPattern);
        }

        public override IIndexEntry[] GetIndexInfo(string catalog, string schema, string table)
        {
            catalog = A(catalog);
            schema = A(schema);
            table = A(table);
            return base.GetIndexInfo(catalog, schema, table);
        }

        public override IProcedureParameter[] GetTables(string catalog, string schema, string table)
        {
            catalog = A(catalog);
            schema = A(schema);
            table = A(table);
            return base.GetTables(catalog, schema, table);
        }

        public override TableAlterResult AlterColumnType(DataReader reader, TableInfo table, SyncOptions options)
        {
            // The flag change below applies to localOptions, the value from options.U(), and only
            // localOptions reaches the base call.
            SyncOptions localOptions = options.U();
            // When both A(1) and M(32) hold, bit 32 is cleared from T. For example, T = 33 becomes
            // 1, so the base sees the options without that bit, and a message goes to A at dqv
            // level.
            if (localOptions.A(1) && localOptions.M(32))
            {
                localOptions.T &= ~32;
                this.A(DatabaseMetaDataBase.dqv, "[" + oJ() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
            }
            return (base.AlterColumnType(reader, table, localOptions));
        }

        public override TableInfo CreateTempTable(TableInfo sourceTable, TableInfo tempTable, bool dropExisting, SyncOptions options)
        {
            // The returned name is built from tempTable's parts through A. Its third part first
            // has each '(' and ')' swapped for '_' by ReplaceParentheses.
            TableInfo tempTableName = new TableInfo(A(tempTable.I()), A(tempTable.V()), A(ReplaceParentheses(tempTable.A())));
            // With dropExisting, DROP TABLE IF EXISTS runs on the quoted name first, and a failure
            // there is only recorded through R, so creation is still attempted.
            if (dropExisting)
            {
                string  quotedName = bX(tempTableName);
                string dropSql  = StringUtil.wl("DROP TABLE IF EXISTS {0}", quotedName);
                CommandParameter statement = new CommandParameter(dropSql, null, OperationType.es);
                try
                {
                    O(new DbRequest(statement, 1), null, 0);
                }
                catch(Exception ex) 
                {
                    this.R(DatabaseMetaDataBase.dqv, "Unable to drop the temp table[{0}], error: {1}", quotedName, StringUtil.jE(ex));
                }
            }
            try
            {
                // These checks sit inside the try, so their exceptions, like those from GetColumns
                // and CreateTableFromColumns, leave wrapped by ExceptionFactory2.U with the temp
                // table's g() text and the inner error.
                if (sourceTable == null || StringUtil.wF(sourceTable.A()) || tempTableName == null || StringUtil.wF(tempTableName.A()))
                {
                    throw (new Exception("Lack of the original table name or temp table name."));
                }
                // The columns come from the source table through this class's GetColumns override,
                // so its name parts also pass through A.
                IColumnInfo[] columns = this.GetColumns(sourceTable.I(), sourceTable.V(), sourceTable.A(), null);
                if (columns == null || columns.Length < 1)
                {
                    throw (new Exception("Lack of the column information."));
                }
                // The caller's original options go here, unchanged.
                BackupSqlHelper.CreateTableFromColumns(this, tempTableName, columns, null, null, options);
            }
            catch (Exception ex)
            {
                throw (ExceptionFactory2.U(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", tempTableName == null ? "" : tempTableName.g(), StringUtil.jE(ex)));
            }
            // Callers should use the returned TableInfo, since its parts may differ from tempTable
            // after A and ReplaceParentheses.
            return (tempTableName);
        }

        public override void MergeTempTable(TableInfo sourceTable, TableInfo tempTable, SyncOptions options)
        {
            // A missing name on either side fails before any query runs, with UNKNOWN in both name
            // slots of the message.
            if (sourceTable == null || StringUtil.wF(sourceTable.A()) || tempTable == null || StringUtil.wF(tempTable.A()))
            {
                throw (ExceptionFactory2.U(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required."));
            }
            IColumnInfo[] columns = null;
            Exception schemaError = null;
            // This table, built from tempTable's parts, is passed to MergeIntoTable as the target,
            // while sourceTable supplies the columns.
            TableInfo targetTable = new TableInfo(A(tempTable.I()), A(tempTable.V()), A(tempTable.A()));
            try
            {
                columns = this.GetColumns(sourceTable.I(), sourceTable.V(), sourceTable.A(), null);
            }
            catch(Exception ex) 
            {
                // The failure is kept rather than thrown so the finally block can report it with
                // both table names.
                schemaError = ex;
            }
            finally
            {
                // This throws when no columns were obtained, using schemaError's text if
                // GetColumns failed, or the default message if it returned null or an empty array.
                // The merge step is reached only with at least one column.
                if (columns == null || columns.Length == 0)
                {
                    string defaultMessage = "Failed to retrieve the source table schema";
                    throw (ExceptionFactory2.U(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", sourceTable.g(), this.bX(targetTable), schemaError != null ? StringUtil.jE(schemaError) : defaultMessage));
                }
            }
            try
            {
                BackupSqlHelper.MergeIntoTable(this, sourceTable, columns, targetTable, options);
            }
            catch (Exception ex)
            {
                // Merge failures are rethrown with the same message layout as the schema failure
                // above.
                throw (ExceptionFactory2.U(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", sourceTable.g(), this.bX(targetTable), StringUtil.jE(ex)));
            }
            return;
        }

        public override string GetProviderName()
        {
            string providerName = this.O("providername");
            
            // The "providername" property read through O is used unless wF holds for it; otherwise
            // the fixed SQLStandardDriver name is returned.
            return !StringUtil.wF(providerName) ? providerName : "SQLStandardDriver";
        }

        protected internal override ConnectionProvider CreateProvider(string providerName, string connectionString, SyncHashtable<string, string> properties)
        {
            // Only providerName is used here; connectionString and properties are ignored.
            return (ConnectionProvider.I(providerName));
        }

        protected internal override SchemaRenamingRewriter CreateSqlBuilder()
        {
            return (null);
        }

        protected internal override string GetIdentifierQuote(SyncHashtable<string, string> properties)
        {
            return (null);
        }

        public override object ConvertValue(object value, int sourceType, int targetType)
        {
            // TimeValueBox values go to DatabaseMetaDataBase.Wh with drd, ignoring sourceType and
            // targetType, and every other value takes the base conversion.
            return (value is TimeValueBox ? DatabaseMetaDataBase.Wh((TimeValueBox)value, drd) : base.ConvertValue(value, sourceType, targetType));
        }

        public override ReplParamTemplate GetIdentifierCase()
        {
            // The base result is taken through U() before M and L are set. Each flag comes from
            // StringUtil.Ax with the named property and false as its second argument.
            ReplParamTemplate identifierCase = base.GetIdentifierCase().U();
            identifierCase.M(StringUtil.Ax(this.O("storeslowercaseidentifiers"), false));
            identifierCase.L(StringUtil.Ax(this.O("storesuppercaseidentifiers"), false));
            return (identifierCase);
        }

        private string ReplaceParentheses(string name)
        {
            // When wF holds for name, it is returned as given without building anything.
            if (StringUtil.wF(name))
            {
                return name;
            }
            SqlBuilder builder = new SqlBuilder();
            for (int index = 0; index < name.Length; index++)
            {
                char current = name[index];
                // Each '(' or ')' is passed to the builder as '_' and every other character passes
                // unchanged, one per index. For example, "a(b)" passes a, _, b, _.
                if (current == '(' || current == ')')
                {
                    builder.Py('_');
                }
                else
                {
                    builder.Py(current);
                }
            }
            return builder.ToString();
        }
    }
};
