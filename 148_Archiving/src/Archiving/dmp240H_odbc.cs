/*
 * Adds FileMaker-specific metadata and value reading on top of the ODBC provider, plus a batch
 * executor that copies rows into a target table. FileMakerSchemaProvider reads columns by querying
 * the FileMaker_Fields table instead of a schema collection, and reads binary values in 4096-byte
 * chunks. BatchExecutor optionally drops and recreates the target, builds one parameterised INSERT
 * with @p1..@pN, then runs it once per reader row through the owning CacheSession. It collects a
 * row count and an error.
 */
namespace Archiving
{
    using System;
    using System.Data.Common;

    /// <summary>
    /// FileMaker schema access over ODBC
    /// </summary>
    internal class FileMakerSchemaProvider : OdbcSchemaProvider
    {
        public FileMakerSchemaProvider(DbConnection2 connection) : base(connection)
        {
        }

        /// <summary>
        /// Columns come from a direct query on FileMaker_Fields; ISREADONLY is 1 for the Summary
        /// and Calculated field classes. A null tableName leaves out the WHERE clause, so fields of
        /// every table are returned.
        /// </summary>
        public override ColumnDefinition[] GetColumns(string catalog, string schema, string tableName, string columnName)
        {
            string sql = "SELECT ROWID, TableName as TABLE_NAME, FieldName as COLUMN_NAME, FieldType as DATA_TYPE, CASE FieldClass WHEN 'Summary' THEN 1 WHEN 'Calculated' THEN 1 ELSE 0 END AS ISREADONLY FROM FileMaker_Fields";
            if (tableName != null)
            {
                // Single quotes in the name are doubled before it is embedded, so a'b is written
                // as 'a''b'.
                sql = sql + " WHERE TableName = '" + tableName.Replace("'", "''") + "'";
            }

            SchemaTable table =
                ExecuteSchemaQuery(sql, new CommandParameterList());
            // An empty key list is passed, so no column read here is marked as a key.
            ColumnDefinition[] columns =
                ReadColumns(table, new ItemList2<string>(), catalog, schema, tableName);
            return columns;
        }

        protected internal override ColumnDefinition ReadColumn(SchemaTable row, ItemList2<string> keyColumns, string catalog, string schema, string tableName)
        {
            // ROWID from the query becomes the ordinal, and catalog and schema are null.
            // "isSearchable" is always "true" and the raw FieldType text is the system type.
            string table = row.GetString("TABLE_NAME", tableName);
            string columnName = row.GetString("COLUMN_NAME");
            string typeName = row.GetString("DATA_TYPE");
            int dataType = GetDataTypeCode(typeName);
            int size = row.GetInt("COLUMN_SIZE", 2000);
            ItemList2<string> properties =
                new ItemList2<string>();
            properties.Add("SystemDataType");
            properties.Add(typeName);
            properties.Add("isSearchable");
            properties.Add("true");

            // Code 3 is forced to size 1 before GetDigits, as in the ODBC reader. Other types use
            // COLUMN_SIZE, or 2000 when it is absent.
            if (dataType == 3)
            {
                // boolean
                size = 1;
            }

            ColumnDefinition column = new ColumnDefinition(
                row.GetInt("ROWID"),
                null,
                null,
                table,
                columnName,
                dataType,
                0,
                size,
                PrecisionCalculator.GetDigits(dataType, size),
                row.GetInt("NUM_PREC_RADIX"),
                false,
                true,
                false,
                StringUtil.ParseBool(row.GetString("IS_NULLABLE"), false),
                row.GetBool("ISREADONLY"),
                keyColumns.Contains(columnName),
                false,
                null,
                null,
                properties)
                ;

            return column;
        }

        /// <summary>
        /// Builds one ColumnMetadata per reader field, in field order, with a fixed size of 2000.
        /// </summary>
        protected internal override ItemList2<ColumnMetadata> ReadResultColumns(
            System.Data.IDataReader reader,
            SqlStatement2 statement)
        {
            int fieldCount = reader.FieldCount;
            ItemList2<ColumnMetadata> columns = new ItemList2<ColumnMetadata>();
            for (int index = 0; index < fieldCount; index++)
            {
                int ordinal = index;
                string catalogName = null;
                string schemaName = null;
                string typeName = null;
                string aliasName = null;
                // Source details are looked up only when the statement's select list has as many
                // items as the reader has fields, so that index i refers to the same column in
                // both. Otherwise the type name and alias stay null.
                if (statement != null
                    && statement.GetSelectList() != null
                    && statement.GetSelectList().GetCount() == fieldCount)
                {
                    ObjectName source = TransactionHelper.GetColumnSource(statement, index);
                    if (source != null)
                    {
                        catalogName = source.GetCatalog();
                        schemaName = source.GetSchema();
                        typeName = source.GetName();
                        // The source name is used for both the type-name and alias slots of the
                        // metadata.
                        aliasName = typeName;
                    }
                }

                string fieldName = reader.GetName(ordinal);
                int dataType;
                // The type code comes from the field's CLR type. If GetFieldType or the mapping
                // throws, code 1 is used.
                try
                {
                    Type fieldType = reader.GetFieldType(ordinal);
                    dataType = (int)(ConnectionFactory3.GetTypeCode(fieldType));
                }
                catch (System.Exception)
                {
                    dataType = 1; // String
                }

                columns.Add(
                    new ColumnMetadata(
                        -1,
                        "",
                        "",
                        typeName, /*FileMaker Type String*/
                        aliasName, /*FileMaker Alias*/
                        fieldName,
                        fieldName,
                        dataType,
                        0,
                        2000,
                        0,
                        0,
                        false,
                        false,
                        false,
                        true,
                        true,
                        false,
                        false,
                        null,
                        null,
                        null));
            }

            return columns;
        }

        public static bool IsFileMakerProvider(
            string providerName)
        {
            return
                !StringUtil.IsBlank(providerName)
                && (StringUtil.EqualsText(providerName, "System.Data.Odbc:FileMaker")
                    || StringUtil.EqualsText(providerName, "FileMaker"))
                ;
        }

        public override string ProviderId()
        {
            return "FileMaker";
        }

        /// <summary>
        /// Type code 1 values are streamed with GetBytes in 4096-byte chunks, advancing the offset
        /// by each read until a read returns 0. For example, a 10000-byte value is read as 4096,
        /// 4096 and 1808 bytes. Other codes go straight to the base reader.
        /// </summary>
        protected internal override object ReadFieldValue(
            System.Data.IDataReader reader,
            int ordinal,
            int dataType)
        {
            // BINARY data is read in chunks
            if (dataType == 1 /*BINARY*/ )
            {
                try
                {
                    byte[] data;
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        byte[] buffer = new byte[4096];

                        long offset = 0;
                        long read = 0;
                        read = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
                        while (read > 0)
                        {
                            stream.Write(buffer, 0, (int)(read));
                            offset += read;
                            read = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
                        }

                        data =
                            stream.ToArray();
                    }

                    return data;
                }
                catch (System.Exception)
                {
                    // After a failed chunked read, a DBNull value returns null. Otherwise control
                    // falls through to the base ReadFieldValue.
                    if (reader.IsDBNull(ordinal))
                    {
                        return null;
                    }

                    // fall through
                }
            }

            return base
                    .ReadFieldValue(reader, ordinal, dataType)
                ;
        }

        protected internal override SqlBuilder CreateQueryBuilder(string sql, string options, KeyedStore<string, string> properties)
        {
            // A FileMakerQueryBuilder is created without the sql, options or properties arguments.
            SqlBuilder builder = new FileMakerQueryBuilder();
            return builder;
        }

        public override MetadataCache ConfigureParameters()
        {
            MetadataCache settings =
                base.ConfigureParameters();

            // Same positional-marker settings as the ODBC base: "?" markers, no named parameters,
            // no identifier quoting.
            settings.SetParameterMarker("?");

            settings.SetNamedParameters(false);

            settings.SetQuoteIdentifiers(false);

            return settings;
        }
    }

    /// <summary>
    /// Copies rows from a CacheReader into a target table through one prepared INSERT request on
    /// the owning CacheSession.
    /// </summary>
    internal class BatchExecutor : CommandExecutorBase
    {
        /// <summary>
        /// Session used to drop and create the target and to create, open and execute the insert
        /// request.
        /// </summary>
        internal CacheSession owner;

        public BatchExecutor(CacheSession session)
        {
            owner = session;
        }

        public BatchResult ExecuteBatch(CacheReader reader, ObjectName target, BatchOptions options)
        {
            BatchResult result = new BatchResult();
            // When option 1 is both defined and enabled, the target is dropped and then recreated
            // from the reader's columns before any insert.
            if (options.IsDefined(1) && options.IsEnabled(1))
            {
                BatchHelper.DropTarget(owner, target);
                BatchHelper.CreateTarget(owner, target, reader.GetColumns(), null, null, options);
            }

            // The INSERT is built, parsed and opened once, then reused for every row.
            QueryRequest request = owner.CreateRequest(new PlanOwner(SqlStatement.Parse(BuildInsertSql(target, reader.GetColumns())), 1));
            owner.OpenRequest(request);
            int count = 0;
            CommandParameterList parameters = new CommandParameterList();
            while (reader.Read())
            {
                for (int index = 0; index < reader.GetColumns().Length; index++)
                {
                    // Names are @p1..@pN by column index, matching the markers BuildInsertSql
                    // generates for the same reader.GetColumns() order.
                    parameters.Add(new CommandParameter("@p" + (index + 1), reader.GetValue(index)));
                }

                try
                {
                    owner.ExecuteRequest(request, parameters, 0);
                }
                catch (System.Exception ex)
                {
                    // A failing row does not stop the loop. Only the last exception is kept in
                    // result.Error.
                    result.Error = ex;
                }

                // Every row read is counted, including rows whose insert threw.
                count++;
                // The list is cleared so that the next row adds a fresh @p1..@pN set.
                parameters.Clear();
            }

            result.RowCount = count;
            return result;
        }

        private string BuildInsertSql(ObjectName target, ColumnDefinition[] columns)
        {
            BufferList<Clause> values = new BufferList<Clause>();
            for (int index = 0; index < columns.Length; index++)
            {
                values.Add(new ColumnExpression(columns[index].AliasName(), new ParameterExpression("@p" + (index + 1))));
            }

            StatementContext context = null;
            InsertStatement2 statement = new InsertStatement2(context);
            statement.SetTable(target);
            statement.SetValues(values);
            DriverProvider provider = DriverProvider.GetDefault();
            string sql = provider.BuildInsertSql(statement);
            return sql;
        }
    }
}
