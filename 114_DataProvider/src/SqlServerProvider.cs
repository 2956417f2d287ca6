/*
 * Adapts the shared schema provider to Microsoft SQL Server. Catalog, schema, table, column,
 * procedure and parameter metadata come from the DataBases schema collection, sys.schemas,
 * INFORMATION_SCHEMA and the sys catalog views, or from base results that are filtered afterwards.
 * Write-side helpers generate T-SQL for merge, temp-table copy, rename and identity lookup, and
 * run it through ExecuteQuery. Names spliced into SQL go through QuoteCatalogName for bracketed
 * identifiers or UnQuoteInput for single-quoted literals. Type codes from GetDbTypeFromName flow
 * into CreateColumnInfo, ConvertValue, GetColumnValue and the nested SqlTypeMapper, which turns
 * codes back into DDL type parts.
 */
namespace DataProvider
{
    using System;
    using System.Text;
    using System.Data;

    /// <summary>
    /// A schema provider implementation for Microsoft SQL Server.
    /// </summary>
    internal class SqlServerProvider : SchemaProviderBase
    {

        /// <summary>
        /// Gets the names of the databases on the server.
        /// </summary>
        /// <returns></returns>
        public override string[] GetReservedWords()
        {
            // Opens the connection before GetSchema is called. It then copies the database_name of
            // each row of the DataBases collection into an array of the same length, so the order
            // follows the rows returned. A value that is not a string leaves a null entry. Each
            // name is logged, followed by the count.
            EnsureOpen();
            LogMessage("Invoking getCatalogs()", InfoTraceLevel);

            DataTable schemaTable = this.connection.GetSchema("DataBases");
            string[] catalogs = new string[schemaTable.Rows.Count];
            for (int row = 0; row < schemaTable.Rows.Count; row++)
            {
                DataRow dr = schemaTable.Rows[row];
                catalogs[row] = dr["database_name"] as string;
                LogMessage(string.Format("CatalogInfo Catalog:{0}", catalogs[row]), InfoTraceLevel);
            }
            LogMessage("Success getCatalogs. CatalogCount:" + catalogs.Length, InfoTraceLevel);
            return catalogs;
        }

        /// <summary>
        /// handle multiple catalogs.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <returns></returns>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            // Always passes a null schema pattern, so GetSchemaSql adds no @schemaName condition
            // and the query runs with no parameters. Which rows come back depends only on whether
            // catalog is null, empty or a name.
            EnsureOpen();

            LogMessage("Invoking getSchemas(" + catalog + ")", InfoTraceLevel);

            SchemaInfo[] schemas = this.CollectSchemas(this.ExecuteSchemaQuery(this.GetSchemaSql(catalog, null), null), catalog);
            return schemas;

        }

        /// <summary>
        /// Gets the stored procedures.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schemaPattern">The schema pattern.</param>
        /// <param name="storedProcedureNamePattern">Name of the stored procedure name pattern.</param>
        /// <returns></returns>
        public override ProcedureInfo[] GetProcedures(string catalog, string schemaPattern, string storedProcedureNamePattern)
        {
            // Takes the base result and rebuilds each procedure with its name cut at the first
            // semicolon, so "Report;1" comes back as "Report". Procedures in sys or
            // INFORMATION_SCHEMA are dropped only when no schema pattern is given. An explicit
            // pattern such as "sys" keeps them.
            ProcedureInfo[] procedures = base.GetProcedures(catalog, schemaPattern, storedProcedureNamePattern);
            ResultList<ProcedureInfo> al = new ResultList<ProcedureInfo>();
            for (int i = 0; i < procedures.Length; ++i)
            {
                ProcedureInfo procedure = procedures[i];
                //remove system procedure
                if (NameUtil.IsNullOrEmpty(schemaPattern) && (NameUtil.EqualsIgnoreCase("sys", procedure.GetSchema()) || NameUtil.EqualsIgnoreCase("INFORMATION_SCHEMA", procedure.GetSchema())))
                {
                    continue;
                }

                al.Add(new ProcedureInfo(procedure.GetCatalog(), procedure.GetSchema(), TrimSqlBody(procedure.GetName()), procedure.GetRemarks(), procedure.GetProcedureType(), procedure.GetReturnType()));
            }
            return (ProcedureInfo[])al.ToArray(typeof(ProcedureInfo));
        }

        /// <summary>
        /// Gets the parameters of the stored procedures.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schemaPattern">The schema pattern.</param>
        /// <param name="storedProcedureNamePattern">Name of the stored procedure name pattern.</param>
        /// <returns></returns>
        public override ParameterInfo2[] GetProcedureParameters(string catalog, string schemaPattern, string storedProcedureNamePattern)
        {
            // Applies the same system-schema filter as GetProcedures, per parameter, so parameters
            // of system procedures disappear only when there is no schema pattern. The procedure
            // name is trimmed at the first semicolon to match the trimmed procedure names. One
            // leading @ is removed from the parameter name, so "@id" becomes "id". Every other
            // field is copied unchanged.
            ParameterInfo2[] parameters = base.GetProcedureParameters(catalog, schemaPattern, storedProcedureNamePattern);
            ResultList<ParameterInfo2> al = new ResultList<ParameterInfo2>();
            for (int i = 0; i < parameters.Length; ++i)
            {
                ParameterInfo2 parameter = parameters[i];
                //remove system procedure
                if (NameUtil.IsNullOrEmpty(schemaPattern) && (NameUtil.EqualsIgnoreCase("sys", parameter.GetSchema()) || NameUtil.EqualsIgnoreCase("INFORMATION_SCHEMA", parameter.GetSchema())))
                {
                    continue;
                }

                string paramName = parameter.GetName().StartsWith("@") ? parameter.GetName().Substring(1) : parameter.GetName();
                al.Add(new ParameterInfo2(parameter.GetPosition(), parameter.GetFullName(), parameter.GetCatalog(), parameter.GetSchema(), TrimSqlBody(parameter.GetProcedureName()), paramName, parameter.GetDirection(), parameter.GetDataType(), parameter.GetTypeName(), parameter.GetPrecision(), parameter.GetScale(), parameter.GetLength(), parameter.GetNullable(), parameter.GetRemarks(), parameter.GetDefaultValue()));
            }
            return (ParameterInfo2[])al.ToArray(typeof(ParameterInfo2));
        }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schemaPattern">The schema pattern.</param>
        /// <param name="tableNamePattern">Name of the table name pattern.</param>
        /// <returns></returns>
        public override ColumnInfo[] GetColumns(string catalog, string schemaPattern, string tableNamePattern)
        {

            EnsureOpen();

            // ttl prefixes each view with the bracketed catalog. For example, catalog "Sales"
            // gives "[Sales].", so INFORMATION_SCHEMA.COLUMNS and the sys views are read from that
            // database. A null or empty catalog reads the current one.
            string ttl = string.IsNullOrEmpty(catalog) ? "" : QuoteCatalogName(catalog) + ".";

            LogMessage(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schemaPattern, tableNamePattern), InfoTraceLevel);


            // Each filter is sent as a parameter. The query's "or @X is null" clauses make a null
            // argument match every value for that column, not none.
            QueryParameters filter = new QueryParameters();
            filter.Add(new QueryParameter("TABLE_CATALOG", catalog));
            filter.Add(new QueryParameter("TABLE_SCHEMA", schemaPattern));
            filter.Add(new QueryParameter("TABLE_NAME", tableNamePattern));

            // The left join marks primary-key columns. The subquery lists the columns of PK
            // constraints with IS_KEY fixed at 1 plus their identity flag. It is matched on column
            // name and on the object id rebuilt from the quoted catalog, schema and table. Columns
            // outside any primary key get null for both, which CreateColumnInfo reads as not a key
            // and not identity.
            DataReaderWrapper reader = this.ExecuteSchemaQuery("SELECT *, pk.IS_IDENTITY as IS_IDENTITY, pk.IS_KEY " +
                                " FROM " + ttl + "INFORMATION_SCHEMA.COLUMNS c" +
                                " LEFT JOIN (SELECT c.object_id as TABLE_ID, c.name as COLUMN_NAME, c.is_identity as IS_IDENTITY, 1 as IS_KEY" +
                                " FROM " + ttl + "sys.key_constraints kc " +
                                " INNER JOIN " + ttl + "sys.index_columns ic ON kc.parent_object_id = ic.object_id " +
                                " and kc.unique_index_id = ic.index_id " +
                                " INNER JOIN " + ttl + "sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id" +
                                " WHERE kc.type = 'PK') as pk on pk.COLUMN_NAME = c.COLUMN_NAME AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME))" +
                                " where (TABLE_CATALOG=@TABLE_CATALOG or @TABLE_CATALOG is null)" +
                                 " and (TABLE_SCHEMA=@TABLE_SCHEMA or @TABLE_SCHEMA is null)" +
                                 " and (TABLE_NAME=@TABLE_NAME or @TABLE_NAME is null)"
                                 , filter);

            // CollectColumns builds each row through the CreateColumnInfo override below, and the
            // empty list is passed as its column-name list.
            ColumnInfo[] columns = this.CollectColumns(reader, new ItemList<string>(), catalog, schemaPattern, tableNamePattern);

            return columns;
        }

        /// <summary>
        /// Merges the specified target.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="source">The source.</param>
        public override void MergeTable(TableRef target, TableRef source)
        {

            // Stops before any query when IsServerVersionSupported reports false, and names the
            // provider through ProviderName in the error.
            if (!this.IsServerVersionSupported())
            {
                throw new CommandException(ErrorMessages.Format("The merge operation is not supported in {0} data base.", new object[] { this.ProviderName() }));
            }

            // The column order from GetColumns on the source decides both the field list and the
            // key positions. For example, columns id, name, code with id and code in the primary
            // key give fields [id, name, code] and key indexes [0, 2].
            ColumnInfo[] columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
            ItemList<string> fields = new ItemList<string>();
            ItemList<int> primarykeys = new ItemList<int>();
            for (int i = 0, numCols = columns.Length; i < numCols; i++)
            {
                ColumnInfo column = columns[i];
                fields.Add(column.GetName());
                if (column.IsPrimaryKey())
                {
                    primarykeys.Add(i);
                }
            }

            // Copies the collected indexes, in the same order, into the plain int array that
            // BuildMergeStatement takes.
            int[] pkayArr = new int[primarykeys.GetCount()];
            for (int i = 0; i < pkayArr.Length; ++i)
            {
                pkayArr[i] = primarykeys.GetAt(i);
            }
            string sqlMerge = DbTypeMapper.BuildMergeStatement(this.BuildSqlFromName(source), this.BuildSqlFromName(target), fields, pkayArr);

            // The generated merge text runs as a single script-type command.
            this.ExecuteQuery(new CommandRequest(new CommandText(sqlMerge, null, SqlTypeCode.Script), 1), null, 0);
        }

        /// <summary>
        /// Creates a table that has the same structure with the specified source table.
        /// </summary>
        /// <param name="source">The qualified name of the source table.</param>
        /// <param name="temp">The qualified name of the temp table.</param>
        /// <param name="forceNew">True to force a new temp table.</param>
        /// <returns>The qualified name of the temp table.</returns>
        public override TableRef CreateTempTable(TableRef source, TableRef temp, bool forceNew)
        {

            // Builds one T-SQL batch and runs it in a single call, so the drop, copy, key lookup
            // and ALTER TABLE all share the same variables. Both table names are embedded as
            // string literals after UnQuoteInput doubles their single quotes. They are then
            // spliced into dynamic SQL through sp_executesql.
            StringBuilder buf = new StringBuilder();

            buf.Append("DECLARE @column_name nvarchar(255), @query nvarchar(max), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(max), @force_new BIT").Append("\n");
            buf.Append("SET @table_name = '").Append(this.UnQuoteInput(this.BuildSqlFromName(source))).Append("'").Append("\n");
            buf.Append("SET @temp_table_name = '").Append(this.UnQuoteInput(this.BuildSqlFromName(temp))).Append("'").Append("\n");
            buf.Append("SET @force_new = ").Append(forceNew ? "1" : "0").Append("\n");
            buf.Append("\n");

            //To force a new temp table, drop any existing temp table with the specified name.
            buf.Append("IF (@force_new = 1) AND (OBJECT_ID(@temp_table_name, 'U') IS NOT NULL)").Append("\n");
            buf.Append("BEGIN").Append("\n");
            buf.Append("   SET @query = N'DROP TABLE ' + @temp_table_name").Append("\n");
            buf.Append("   EXEC sp_executesql @query;").Append("\n");
            buf.Append("END").Append("\n");

            buf.Append("\n");

            //Create the temp table with the same definition as the source table
            buf.Append("SET @query = N'SELECT * INTO ' + @temp_table_name + ' FROM ' + @table_name + ' WHERE 1=0'").Append("\n");

            // SELECT INTO with WHERE 1=0 copies the source's columns and types but no rows, and it
            // does not carry over the primary key, which is why the key is added at the end. With
            // forceNew false, an existing table of that name is not dropped first.
            buf.Append("EXEC sp_executesql @query;").Append("\n");
            buf.Append("\n");
            // The cursor walks the source's primary-key columns through the same
            // sys.key_constraints, sys.index_columns and sys.columns join that GetColumns uses,
            // filtered by the OBJECT_ID of the source name.
            buf.Append("DECLARE contact_cursor CURSOR FOR").Append("\n");

            //format finds the names of the columns that are part of the sources' primary key
            buf.Append("SELECT c.name as COLUMN_NAME FROM sys.key_constraints kc").Append("\n");
            buf.Append("  INNER JOIN sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id").Append("\n");
            buf.Append("  INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK' and c.object_id = OBJECT_ID(@table_name);").Append("\n");
            buf.Append("\n");
            buf.Append("OPEN contact_cursor;").Append("\n");
            buf.Append("FETCH NEXT FROM contact_cursor").Append("\n");
            buf.Append("INTO @column_name;").Append("\n");
            buf.Append("\n");
            // Starting from NULL lets the loop tell the first column from the later ones, so key
            // columns id and code end up as "id,code".
            buf.Append("SET @primarykeys = NULL").Append("\n");
            buf.Append("WHILE @@FETCH_STATUS = 0").Append("\n");
            buf.Append("BEGIN").Append("\n");
            //format the primary keys so they are all in one string
            buf.Append("  IF @primarykeys IS NULL").Append("  BEGIN").Append("    SET @primarykeys = @column_name").Append("  END").Append("  ELSE").Append("  BEGIN").Append("    SET @primarykeys = @primarykeys + ',' + @column_name").Append("  END");
            buf.Append("  FETCH NEXT FROM contact_cursor").Append("\n");
            buf.Append("    INTO @column_name;").Append("\n");
            buf.Append("END").Append("\n");
            buf.Append("\n");
            buf.Append("CLOSE contact_cursor;").Append("\n");
            // The cursor is released before the ALTER TABLE, which adds a primary key over the
            // joined column list in cursor order.
            buf.Append("DEALLOCATE contact_cursor;");
            //add the primary key constraint to the temp table
            buf.Append("SET @query = N'ALTER TABLE ' + @temp_table_name + ' ADD PRIMARY KEY (' + @primarykeys + ')'").Append("\n");
            buf.Append("EXEC sp_executesql @query;").Append("\n");

            string sql = buf.ToString();
            this.ExecuteQuery(new CommandRequest(new CommandText(sql, null, SqlTypeCode.Script), 1), null, 0);

            // Returns the temp reference that was passed in; the name is not rewritten.
            return temp;
        }

        /// <summary>
        /// Completes a partially qualified target name with the current database and the default schema before generating the merge.
        /// </summary>
        /// <param name="cursor">The source records.</param>
        /// <param name="target">The qualified name of the target table.</param>
        /// <param name="options">The batch options.</param>
        /// <returns>The totals of the batch.</returns>
        public override BatchTotals GenerateMergeStatement(IRecordCursor cursor, TableRef target, BatchOptions options)
        {
            // Only a partly qualified target is completed. Target (null, "sales", "orders")
            // becomes (connection database, "sales", "orders"), and ("db1", null, "orders")
            // becomes ("db1", "dbo", "orders"). A bare table name with neither part is passed on
            // as it is.
            string catalog = target.GetCatalog();
            string schema = target.GetSchema();
            if (!NameUtil.IsNullOrEmpty(catalog) || !NameUtil.IsNullOrEmpty(schema))
            {
                if (NameUtil.IsNullOrEmpty(catalog))
                {
                    catalog = this.connection.Database;
                }

                if (NameUtil.IsNullOrEmpty(schema))
                {
                    schema = "dbo";
                }

                target = new TableRef(catalog, schema, target.GetName());
            }

            //let the default behavior
            return base.GenerateMergeStatement(cursor, target, options);
        }

        /// <summary>
        /// Gets the provider name.
        /// </summary>
        /// <returns>A family identifier.</returns>
        protected internal override string ProviderName()
        {
            // This name appears in the unsupported-merge error that MergeTable raises.
            string provider = "SQLServer";
            return provider;
        }

        /// <summary>
        /// Gets the ADO.NET provider used to connect to the server.
        /// </summary>
        /// <param name="oleDb"></param>
        /// <param name="providerName"></param>
        /// <param name="properties">A property name and value map.</param>
        /// <returns>
        /// The provider for System.Data.SqlClient.
        /// </returns>
        protected internal override DataProvider2 CreateDialect(string oleDb, string providerName, TypedHashtable<string, string> properties)
        {
            // All three arguments are ignored, and every call looks up the SqlClient provider by
            // name.
            DataProvider2 handler = DataProvider2.GetProviderByName("System.Data.SqlClient");
            return handler;
        }

        /// <summary>
        /// Creates the type mapper for SQL Server.
        /// </summary>
        /// <returns>
        /// A type mapper instance.
        /// </returns>
        protected internal override NameNormalizingRewriter CreateResultFactory()
        {
            // Both flags are true, so the mapper keeps the catalog and schema parts of names. Its
            // DDL type rules are in SqlTypeMapper below.
            NameNormalizingRewriter qry = new SqlServerProvider.SqlTypeMapper(true, true);
            return qry;
        }

        /// <summary>
        /// Creates the table information and drops the system tables when no schema is given.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schemaPattern">The schema pattern.</param>
        /// <param name="isPattern">Passed on to the base implementation.</param>
        /// <returns></returns>
        protected internal override TableInfo CreateTableInfo(DataReaderWrapper reader, string catalog, string schemaPattern, bool isPattern)
        {
            // A null result marks a table in sys or INFORMATION_SCHEMA when no schema pattern is
            // given. With a pattern, every table the base builds is returned.
            TableInfo table = base.CreateTableInfo(reader, catalog, schemaPattern, isPattern);
            //remove system data tables
            if (NameUtil.IsNullOrEmpty(schemaPattern) && (NameUtil.EqualsIgnoreCase("sys", table.GetSchema()) || NameUtil.EqualsIgnoreCase("INFORMATION_SCHEMA", table.GetSchema())))
            {
                return null;
            }

            return table;
        }

        /// <summary>
        /// Builds the connection string from the specified properties.
        /// </summary>
        /// <param name="properties">A property name and value map.</param>
        /// <returns>The connection string.</returns>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
        {
            // Fallback keys are used only when the first key is absent (null), not when it is
            // empty, so server "" skips datasource and throws. Values are appended as given, in a
            // fixed order. For example, server host1, database db and user u give "Data
            // Source=host1;Initial Catalog=db;User Id=u;".
            StringBuilder buf = new StringBuilder();
            string server = properties.Lookup("server");
            if (server == null)
            {
                server = properties.Lookup("datasource");
            }

            if (NameUtil.IsNullOrEmpty(server))
            {
                throw this.CreateDataAccessException("You must provide a database to connect.");
            }

            buf.Append("Data Source=").Append(server).Append(";");

            string database = properties.Lookup("database");
            if (database == null)
            {
                database = properties.Lookup("initialcatalog");
            }

            // Initial Catalog, Integrated Security, User Id and Password are each left out when
            // empty, so Data Source is the only required part.
            if (!NameUtil.IsNullOrEmpty(database))
            {
                buf.Append("Initial Catalog=").Append(database).Append(";");
            }

            string integratedSecurity = properties.Lookup("integratedsecurity");
            if (!NameUtil.IsNullOrEmpty(integratedSecurity))
            {
                buf.Append("Integrated Security=").Append(integratedSecurity).Append(";");
            }

            string user = properties.Lookup("user");
            if (user == null)
            {
                user = properties.Lookup("userid");
            }

            if (!NameUtil.IsNullOrEmpty(user))
            {
                buf.Append("User Id=").Append(user).Append(";");
            }

            string password = properties.Lookup("password");
            if (!NameUtil.IsNullOrEmpty(password))
            {
                buf.Append("Password=").Append(password).Append(";");
            }

            return buf.ToString();
        }

        /// <summary>
        /// Gets the columns from INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="columnNames">The column names.</param>
        /// <param name="tableCatalog">The catalog of the table.</param>
        /// <param name="tableSchema">The schema of the table.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        protected internal override ColumnInfo CreateColumnInfo(DataReaderWrapper reader, ItemList<string> columnNames, string tableCatalog, string tableSchema, string tableName)
        {
            // Row values come from the INFORMATION_SCHEMA.COLUMNS query in GetColumns. Catalog,
            // schema and table fall back to the names passed in.
            string catalog = reader.GetString("table_catalog", tableCatalog);
            string schema = reader.GetString("table_schema", tableSchema);
            string table = reader.GetString("table_name", tableName);
            string column = reader.GetString("column_name");

            string typeName = reader.GetString("data_type");
            // uniqueidentifier is forced to code 9 after the name lookup, replacing whatever
            // GetDbTypeFromName returned for it.
            int type = this.GetDbTypeFromName(typeName);
            if (NameUtil.AreEqual("uniqueidentifier", typeName))
                type = 9;
            // is_identity and IS_KEY come only from the primary-key join in GetColumns, so for
            // columns outside a primary key both read as 0.
            bool isAutoincrement = reader.GetInt32("is_identity", 0) > 0;

            // Size takes the first present value of datetime_precision, numeric_precision and
            // character_maximum_length, or 2000 if none is present. For example, an nvarchar(50)
            // column has neither precision, so its size is 50.
            int size = reader.GetInt32("datetime_precision", reader.GetInt32("numeric_precision", reader.GetInt32("character_maximum_length", 2000)));
            bool primarykey = reader.GetInt32("IS_KEY", 0) == 1;
            if (size == 16 && size < 0)
            {
                size = 4000;
            }

            // Identity columns are always reported as read-only, whatever ISREADONLY holds.
            bool readOnly = reader.GetBoolean("ISREADONLY");
            if (isAutoincrement)
                readOnly = true;
            // The searchable flag is computed from the native type name with -99 as the type code,
            // and it is stored as the optional isSearchable property.
            string isSearchable = GetSearchableValue(-99, reader.GetString("data_type"));
            ColumnConverter dict = new ColumnConverter();
            // Optional properties
            dict.Add("isSearchable", isSearchable);
            // Code 3 is what GetDbTypeFromName returns for bit, so bit columns report size 1
            // whatever the size lookup found.
            if (type == 3)
            {
                size = 1;
            }

            int ordinal = reader.GetInt32("ordinal_position");
            // The full name brackets each part, as in [Sales].[dbo].[Orders].[Id]. Ordinal is
            // ordinal_position, and the is_nullable text is parsed with false as the default.
            return new ColumnInfo(ordinal, "[" + catalog + "].[" + schema + "].[" + table + "].[" + column + "]", catalog, schema, table, null, column, null, type, size, TypeSizeHelper.GetTypeName(type, size), reader.GetInt32("numeric_scale"), GetSqlTypeName(type), false, true, false, NameUtil.ParseBoolean(reader.GetString("is_nullable"), false), readOnly, primarykey, isAutoincrement, null, null, dict);
        }

        /// <summary>
        /// Gets the SQL returning the current identity value of the specified table.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <returns>The SQL returning the current identity value.</returns>
        protected internal override string GetIdentityColumnSql(string column, string catalog, string schema, string table)
        {
            // The statement is assembled step by step on the dialect object and rendered by
            // GetStatement. Its column list holds a single IDENT_CURRENT call, with the table's
            // full name as a string argument and column passed to the call's constructor, and it
            // selects from the qualified table.
            SqlDialect2 db = SqlDialect2.ForName("Sqlite");

            db.ApplyProfile(SqlDialect.SeedBySql);
            db.ApplyTableReference(new SelectStatement(db.GetTypeMapper()));


            db.ApplyColumnPair(new BindingExpression(ValueKind.Number, "1"), null);

            Collection<ColumnDefinition> refs = new Collection<ColumnDefinition>();


            Collection<TableSource> Params = new Collection<TableSource>();
            TableRef qualName = new TableRef(catalog, schema, table);
            Params.Add(new BindingExpression(ValueKind.String, qualName.GetFullName()));
            FunctionCall func = new FunctionCall("IDENT_CURRENT", column, Params);

            refs.Add(func);

            db.ApplyColumns(refs);
            db.ApplyTableName(qualName);
            string sql = db.GetStatement();

            return sql;
        }

        /// <summary>
        /// Gets whether a column of the specified type is searchable.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="typeName">Name of the native type.</param>
        /// <returns></returns>
        protected internal override string GetSearchableValue(int dataType, string typeName)
        {
            string searchable;
            if (NameUtil.AreEqual("xml", typeName))
            {
                //SQLServer throws 'There is at least one WHERE clause which references column [xml_column], which cannot be used in the requested context' 
                //via ADO.NET provider while querying for XML typed column
                searchable = "false";
            }
            else
            {
                // Every type name other than xml uses the base rule.
                searchable = base.GetSearchableValue(dataType, typeName);
            }
            return searchable;
        }

        /// <summary>
        /// Converts type specific values.
        /// </summary>
        /// <param name="reader">A data reader.</param>
        /// <param name="idx">Position of the field.</param>
        /// <param name="dataType">Converted type of the column.</param>
        /// <returns></returns>
        protected internal override object GetColumnValue(IDataReader reader, int idx, int dataType)
        {
            // Only code 6 is handled here, which is the code GetDbTypeFromName gives datetime2,
            // smalldatetime and datetimeoffset. A DateTime keeps its ticks and is only labelled
            // Utc, so a 10:30 value stays 10:30 with Kind Utc and is not converted. Any other
            // value, such as DBNull or a DateTimeOffset, is returned as read.
            object val;
            if (dataType == 6)
            {
                object origVal = reader.GetValue(idx);
                if (origVal is DateTime)
                {
                    val = new DateTime(((DateTime)origVal).Ticks, DateTimeKind.Utc);
                }
                else
                {
                    val = origVal;
                }
            }
            else
            {
                val = base.GetColumnValue(reader, idx, dataType);
            }
            return val;
        }

        /// <summary>
        /// Converts the specified full native type name of the RDBMS to the corresponding primitive type defined in ADO.NET data types.
        /// </summary>
        /// <param name="complexType">Full name of the native db type, case in-sensitive.</param>
        /// <returns></returns>
        protected internal override int GetDbTypeFromName(string complexType)
        {
            // Matches are case-insensitive and are checked before the base lookup, so these names
            // override it. bit gives 3; datetimeoffset, datetime2 and smalldatetime give 6; money
            // and smallmoney give 7; binary and varbinary give 1. The same codes drive
            // CreateColumnInfo, GetColumnValue and ConvertValue, and SqlTypeMapper maps 6 to
            // datetime, 7 to decimal, 1 to binary and 3 to bit.
            if (NameUtil.EqualsIgnoreCase(complexType, "bit"))
            {
                return 3;
            }

            if (NameUtil.EqualsIgnoreCase(complexType, "datetimeoffset"))
            {
                return 6;
            }

            if (NameUtil.EqualsIgnoreCase(complexType, "datetime2"))
            {
                return 6;
            }

            if (NameUtil.EqualsIgnoreCase(complexType, "smalldatetime"))
            {
                return 6;
            }

            if (NameUtil.EqualsIgnoreCase(complexType, "money"))
            {
                return 7;
            }

            if (NameUtil.EqualsIgnoreCase(complexType, "smallmoney"))
            {
                return 7;
            }

            if (NameUtil.EqualsIgnoreCase(complexType, "varbinary"))
            {
                return 1;
            }

            if (NameUtil.EqualsIgnoreCase(complexType, "binary"))
            {
                return 1;
            }

            return base.GetDbTypeFromName(complexType);
        }

        /// <summary>
        /// Converts the specified value to app specific data type required by the specified RDBMS's driver.
        /// </summary>
        /// <param name="value">Value need to be translated, may be null.</param>
        /// <param name="dataType">Data type defined in ADO.NET data types.</param>
        /// <param name="flags">A bitwise flags.</param>
        /// <returns></returns>
        protected internal override object ConvertValue(object value, int dataType, int flags)
        {
            // A DateFormatter is unwrapped to a DateTime, which becomes the result unless a case
            // below replaces it.
            object returnValue = value;
            if (value is DateFormatter)
            {
                returnValue = ((DateFormatter)value).GetValue().ToDateTime();
            }

            switch (dataType)
            {
                case 5:
                case 6:
                case 27:
                    if (value is DateTime)
                    {
                        DateTime ts = (DateTime)value;
                        // The bounds are the range of the SQL Server datetime type. A value before
                        // the lower bound or after the upper one becomes null when
                        // InvalidDateReplacementMode is set in flags, and throws otherwise.
                        if (NameUtil.IsAfter(ts, new DateTime(9999, 12, 31, 23, 59, 59, 0)) || NameUtil.IsBefore(ts, new DateTime(1753, 1, 1, 0, 0, 0, 0)))
                        {
                            if ((flags & InvalidDateReplacementMode) > 0)
                            {
                                returnValue = null;
                            }
                            else
                            {
                                throw ErrorMessages.CreateException("RealDbException", "Data time [{0}] does not fall within the expected range.", new object[] { value.ToString() });
                            }
                        }
                    }
                    break;
                // Code 3 is bit, so booleans are sent as 1 or 0, and other values pass through
                // unchanged.
                case 3:
                    if (value is Boolean)
                    {
                        returnValue = ((Boolean)value) ? 1 : 0;
                    }
                    break;
                default:
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Gets the SQL for renaming a table or a column.
        /// </summary>
        /// <param name="scope">The operation.</param>
        /// <returns>The sql</returns>
        public override string BuildQueryString(CacheScope scope)
        {
            // Only renames of TableObject or ColumnObject targets become sp_rename calls, and
            // every other scope, including null, goes to the base. Both arguments sit inside
            // single-quoted literals, so UnQuoteInput doubles any quote; a new name a'b is written
            // as 'a''b'.
            if (scope != null && scope is RenameOperation)
            {
                RenameOperation rename = (RenameOperation)scope;
                if (rename.GetTarget() is TableObject)
                {
                    TableObject src = (TableObject)rename.GetTarget();
                    string sql = "EXEC sp_rename '{0}', '{1}'";
                    sql = string.Format(sql, new string[] { UnQuoteInput(this.BuildSqlFromName(rename.GetSourceName())), UnQuoteInput(src.GetNewName().GetName()) });
                    return sql;
                }

                if (rename.GetTarget() is ColumnObject)
                {
                    ColumnObject col = (ColumnObject)rename.GetTarget();
                    // For a column, the old name is bracket-quoted and appended to the source
                    // table name, and 'COLUMN' tells sp_rename what kind of object it is. The new
                    // name is given bare.
                    string colTbl = this.BuildSqlFromName(rename.GetSourceName()) + "." + NameHelper.QuoteIdentifier(col.GetOldName().GetName());
                    string sql = "EXEC sp_rename '{0}', '{1}', 'COLUMN'";
                    sql = string.Format(sql, new string[] { UnQuoteInput(colTbl), UnQuoteInput(col.GetNewName().GetName()) });

                    return sql;
                }
            }
            return base.BuildQueryString(scope);
        }

        #region help functions

        /// <summary>
        /// Determines whether the specified connection string represents a Microsoft SQL Server database.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <returns>
        /// 	<c>true</c> if the specified connection string represents a Microsoft SQL Server database; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSqlServerProvider(string provider)
        {
            // Matches either of the two provider names, ignoring case. Null or empty input yields
            // false.
            bool result = (!NameUtil.IsNullOrEmpty(provider) && (NameUtil.EqualsIgnoreCase(provider, "microsoft sql server") || NameUtil.EqualsIgnoreCase(provider, "System.Data.SqlClient")));
            return result;
        }

        private string GetSchemaSql(string catalog, string schemaPattern)
        {
            // Schemas in this list get a null catalog, and they are the only ones kept when
            // catalog is empty.
            string schemasCondition = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'" +
                                 "  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter') ";
            string sysschemasFull = "sys.schemas";
            string sysschemasFullName = "sys.schemas.name";
            if (!string.IsNullOrEmpty(catalog))
            {
                string quotedCatalog = QuoteCatalogName(catalog);
                sysschemasFull = quotedCatalog + "." + sysschemasFull;
                sysschemasFullName = quotedCatalog + "." + sysschemasFullName;
            }
            string schemaSql = "select " + sysschemasFullName + " 'TABLE_SCHEMA',";

            if (string.Empty.Equals(catalog))
            {
                schemaSql += "null 'TABLE_CATALOG' ";
            }
            else
            {
                schemaSql += " CASE WHEN " + sysschemasFullName + "  IN " + schemasCondition + " THEN null ELSE ";
                if (!string.IsNullOrEmpty(catalog))
                {
                    // Here the catalog is written as a single-quoted literal, so its quotes are
                    // doubled, while the FROM clause uses the bracketed form.
                    schemaSql = schemaSql + "'" + UnQuoteInput(catalog) + "' ";
                }
                else
                {
                    schemaSql += " DB_NAME() ";
                }
                schemaSql += " END 'TABLE_CATALOG' ";
            }
            schemaSql = schemaSql + "   from " + sysschemasFull;

            if (string.Empty.Equals(catalog))
            {
                if (null != schemaPattern)
                {
                    schemaSql = schemaSql + " where " + sysschemasFullName + " like @schemaName  and ";
                }
                else
                {
                    schemaSql += " where ";
                }
                schemaSql = schemaSql + sysschemasFullName + " in " + schemasCondition;

            }
            else
            {
                if (null != schemaPattern)
                {
                    schemaSql = schemaSql + " where " + sysschemasFullName + " like @schemaName  " ;
                }
            }

            // Columns 2 and 1 are TABLE_CATALOG and TABLE_SCHEMA, so the null catalogs of listed
            // schemas sort ahead of named ones, and each group is ordered by schema name.
            schemaSql += " order by 2, 1";

            return schemaSql;

        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket, so a]b becomes [a]]b]. Calling
        /// it with null throws.
        /// </summary>
        private static string QuoteCatalogName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a T-SQL string literal, so it's
        /// becomes it''s. Null is returned unchanged.
        /// </summary>
        private string UnQuoteInput(string text)
        {
            string unquoted;
            if (text != null && text.Contains("'"))
            {
                text = text.Replace("'", "''");
            }
            unquoted = text;
            return unquoted;
        }

        /// <summary>
        /// Cuts the text at its first semicolon, so "Report;1" gives "Report" and "A;B;C" gives
        /// "A". Null, empty or semicolon-free text is returned as it is.
        /// </summary>
        private string TrimSqlBody(string text)
        {
            string trimmed;
            if (!NameUtil.IsNullOrEmpty(text))
            {
                int per = text.IndexOf(';');
                if (per >= 0)
                {
                    text = text.Substring(0, per);
                }
            }
            trimmed = text;
            return trimmed;
        }
        #endregion

        /// <summary>
        /// Maps data types to SQL Server column definitions for DDL statements.
        /// </summary>
        internal sealed class SqlTypeMapper : NameNormalizingRewriter
        {
            /// <summary>
            /// Both flags go straight to NameNormalizingRewriter, and CreateResultFactory passes
            /// true for each.
            /// </summary>
            public SqlTypeMapper(bool keepCatalog, bool keepSchema) : base(keepCatalog, keepSchema)
            {
            }

            /// <summary>
            /// Returns the DDL type split into name, size or precision, and scale, with an empty
            /// string for each part that is not used; int, for example, gives [int, "", ""]. The
            /// code comes from GetDbTypeFromSqlType on the name. Size and scale parse to -1 when
            /// missing or not numeric, and any code that is not listed throws.
            /// </summary>
            protected override string[] GetColumnTypeDefinition(string typeName, string size, string scale, bool allowLarge)
            {
                string[] parts = new string[3];
                parts[0] = "";
                parts[1] = "";
                parts[2] = "";
                int type = SchemaProviderBase.GetDbTypeFromSqlType(typeName);
                int precision = NameUtil.ParseInt(size, -1);
                int digits = NameUtil.ParseInt(scale, -1);

                switch (type)
                {
                    // An unknown length becomes nvarchar(max), and so does a length over 4000
                    // unless allowLarge is set. Size "200" gives [nvarchar, 200]. Size "5000"
                    // gives [nvarchar, max] with allowLarge false and [nvarchar, 5000] with it
                    // true.
                    case 16:
                        if (precision == -1 || (!allowLarge && precision > 4000))
                        {
                            parts[0] = "nvarchar";
                            parts[1] = "max";
                        }
                        else
                        {
                            parts[0] = "nvarchar";
                            parts[1] = precision.ToString();
                        }
                        break;
                    case 11:
                        parts[0] = "int";
                        break;
                    // Codes 8 and 15 both map to float and differ only in the second part, which
                    // is 53 for code 8 and 24 for code 15.
                    case 8:
                        parts[0] = "float";
                        parts[1] = "53";
                        break;
                    case 6:
                        parts[0] = "datetime";
                        break;
                    case 17:
                        parts[0] = "time";
                        break;
                    case 12:
                        parts[0] = "bigint";
                        break;
                    case 5:
                        parts[0] = "date";
                        break;
                    case 7:
                        parts[0] = "decimal";
                        // Precision is clamped to 1 through 38, and scale to 0 through 38 and then
                        // to no more than the precision. Size "10" with no scale gives [decimal,
                        // 10, 0], and size "50" with scale "60" gives [decimal, 38, 38].
                        if (precision < 1)
                        {
                            precision = 1;
                        }
                        if (precision > 38)
                        {
                            precision = 38;
                        }
                        if (digits < 0)
                        {
                            digits = 0;
                        }
                        if (digits > 38)
                        {
                            digits = 38;
                        }
                        if (digits > precision)
                        {
                            digits = precision;
                        }
                        parts[1] = precision.ToString();
                        parts[2] = digits.ToString();
                        break;
                    // Binary uses the parsed size directly as its length part.
                    case 1:
                        parts[0] = "binary";
                        parts[1] = precision.ToString();
                        break;
                    case 3:
                        parts[0] = "bit";
                        break;
                    case 15:
                        parts[0] = "float";
                        parts[1] = "24";
                        break;
                    case 10:
                        parts[0] = "smallint";
                        break;
                    case 2:
                        parts[0] = "tinyint";
                        break;
                    default:
                        throw ErrorMessages.CreateException("SQLServerDataAccess", "The data type {0} is not supported in DDL statement.", new object[] { typeName });
                }

                return parts;
            }
        }
    }
}
