/*
 * Adapts the shared CData driver access layer to an Azure Synapse target. It sets export
 * capabilities, declares the type table, resolves the current catalog and schema from the driver's
 * option tables, and builds temp-table and MERGE SQL for loading rows. MergeTempTable chooses the
 * key columns: it takes options.Columns when Width is 1, and otherwise takes the table columns
 * whose AllowBatch() is true. It hands those keys to MergeIntoTable, which emits one MERGE
 * statement, or two once the column count passes 510. Synchronize sets Width to 1 when key columns
 * are named and no width is given. ChangeRecordFilter serves as the row loader and adjusts
 * Unsigned flags per insert.
 */
namespace DataProvider {
    using System;
    using System.Transactions;
    using System.Data.Common;


    /// <summary>
    /// Synapse specialisation of CDataDriverAccess. Most members return fixed values, and the
    /// merge, temp-table, drop and catalog-lookup members build their SQL with Synapse-specific
    /// rules.
    /// </summary>
    internal class SynapseDataAccess : CDataDriverAccess {

        public SynapseDataAccess(IDatabase database) : base(database) {
        }


        /// <summary>
        /// Starts from the base capabilities and overrides only Compact (off) and Validate (on);
        /// every other setting keeps the base value.
        /// </summary>
        public override ExportSettings CreateCapabilities() {
            ExportSettings settings = base.CreateCapabilities();
            settings.Compact = false;
            settings.Validate = true;
            ExportSettings result = settings;
            return result;
        }


        public override string  GetDataAccessName() {
            string name = "CDATASynapseDataAccess";
            return name;
        }


        public override ResultBuffer  Synchronize(ResultSet resultSet, QualifiedName table, QueryOptions options) {
            ResultBuffer result;
            // keepWidth is false only when Width is 0 and Columns is non-null with at least one
            // entry. For example, Width 0 with Columns {"Id"} gives false, so Width becomes 1.
            // Width 0 with Columns null or empty leaves Width at 0. Any non-zero Width is kept as
            // it is.
            bool keepWidth = options.Width != 0 || options.Columns == null || !(options.Columns.Length > 0);
            if (!keepWidth) {
                // Width 1 is the exact value MergeTempTable tests before it takes its merge keys
                // from options.Columns rather than from the table's own key columns.
                options.Width = 1;
            }
            result = base.Synchronize(resultSet, table, options);
            return result;
        }


        public override string  GetProviderName() {
            string name = "CDATASynapse";
            return name;
        }


        /// <summary>
        /// Answers true for every type name, including null, without looking at it.
        /// </summary>
        protected internal override bool  IsDateTimeType(string typeName) {
            bool result = true;
            return result;
        }


        /// <summary>
        /// Both boolean arguments are passed as true to the SchemaMappingRewriter base through the
        /// ChangeRecordFilter constructor.
        /// </summary>
        protected internal override SchemaMappingRewriter  CreateRowLoader() {
            SchemaMappingRewriter loader = new ChangeRecordFilter(this, true, true);
            return loader;
        }


        public override void  MergeTempTable(QualifiedName source, QualifiedName target, QueryOptions options) {
            // The target's catalog, schema and name each go through m before the name is rebuilt
            // with BeginWithParts, and the GetAlias result is what MergeIntoTable receives as its
            // target.
            QualifiedName destination = QualifiedName.BeginWithParts(this.m(target.GetCatalog()), this.m(target.GetSchema()), this.m(target.GetName())).GetAlias();
            // The column list is read from the source temp table, not the target, so the merge
            // covers exactly the temp table's columns.
            ConnectionSettings5[] columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName(), null);
            ConnectionSettings5[] keys = null;
            // A Width of exactly 1 selects caller-named keys; any other value, 0 included, falls
            // back to the columns that pass AllowBatch().
            bool useTableKeys = !(options.Width == 1);
            if (!useTableKeys) {
                keys = new ConnectionSettings5[options.Columns.Length];
                for (int index = 0; index < keys.Length; index++) {
                    // Each caller-named key is built with the same string as both constructor
                    // arguments, because only the name is known here.
                    keys[index] = new ConnectionSettings5(options.Columns[index], options.Columns[index]);
                }
            }
            else {
                // found is sized for the worst case, where every column qualifies. count marks how
                // many leading slots are filled, and that range is handed to Clock.U together with
                // the exactly sized keys array.
                ConnectionSettings5[] found = new ConnectionSettings5[columns.Length];
                int count = 0;
                foreach (ConnectionSettings5 column in columns) {
                    if (column.AllowBatch()) {
                        found[count++] = column;
                    }
                }
                keys = new ConnectionSettings5[count];
                Clock.U(found, 0, keys, 0, count);
            }
            // columns holds every temp-table column, while keys holds only the join columns.
            // MergeIntoTable splits the two into the ON clause and the UPDATE SET list.
            this.MergeIntoTable(source, destination, columns, keys, options);
        }


        /// <summary>
        /// Builds MERGE SQL that joins target alias D to source alias S on the key columns. Every
        /// column is inserted, and every non-key column is updated when rows match. The parsed
        /// statements are handed to v with no parameter list.
        /// </summary>
        public override void  MergeIntoTable(QualifiedName source, QualifiedName target, ConnectionSettings5[] columns, ConnectionSettings5[] keys, QueryOptions options) {
            // More than 1020 columns is rejected before any SQL is built. The exception carries
            // the provider name, the source's qualified name, the quoted target and a formatted
            // reason.
            if (columns.Length > 1020) {
                string providerName = this.GetProviderName();
                string format = "Failed to merge temp table \'{0}\' to table \'{1}\'. Error message: [{2}].";
                object[] args = new object[3];
                args[0] = source.GetQualifiedName();
                args[1] = this.QuoteName(target);
                args[2] = ResourceMessages.Format("Azure Synapse does not support merging with column counts over 1020.", new object[0]);
                throw ResourceMessages.CreateException(providerName, format, args);
            }
            string sourceName = this.QuoteName(source);
            string sourceAlias = "S";
            string targetName = this.QuoteName(target);
            string targetAlias = "D";
            SqlBuilder joinCondition = new SqlBuilder();
            SqlBuilder updateSet = new SqlBuilder();
            SqlBuilder insertColumns = new SqlBuilder();
            SqlBuilder insertValues = new SqlBuilder();
            // A single pass over columns fills four lists in the same column order: insert column
            // names, insert values from S, the key join condition and the non-key SET list.
            // Keeping one order makes the INSERT column list and the VALUES list line up position
            // by position.
            foreach (ConnectionSettings5 column in columns) {
                string columnName = column.GetPassword();
                string quotedName = this.bC(columnName);
                // The I() > 0 test on each builder decides whether a separator goes before the
                // next item, so the first entry of each list gets no leading comma or AND.
                if (insertColumns.I() > 0) {
                    insertColumns.NM(",");
                }
                insertColumns.NM(quotedName);
                // A column counts as a key when FindColumnIndex finds its name in keys;
                // options.Verbose is passed through to that lookup. A key column goes only into
                // the ON condition and never into the SET list, so key values are not rewritten on
                // match.
                bool isKey = SchemaUtilities.FindColumnIndex(keys, columnName, options.Verbose) != -1;
                if (isKey) {
                    if (joinCondition.I() > 0) {
                        joinCondition.NM(" AND ");
                    }
                    joinCondition.NM("D.").NM(quotedName).NM("=S.").NM(quotedName);
                }
                else {
                    if (updateSet.I() > 0) {
                        updateSet.NM(",");
                    }
                    updateSet.NM("D.").NM(quotedName).NM("=S.").NM(quotedName);
                }
                if (insertValues.I() > 0) {
                    insertValues.NM(",");
                }
                insertValues.NM("S.").NM(quotedName);
            }
            // Above 510 columns the work splits into two statements, an update-only MERGE and then
            // an insert-only MERGE, both using the same ON condition. For example, 600 columns
            // with 2 keys give one MERGE that sets 598 columns, followed by one MERGE that inserts
            // all 600. At 510 or fewer columns the single combined statement below is used.
            if (columns.Length > 510) {
                // When every column is a key the SET list is empty, so the update-only MERGE is
                // skipped and only the insert MERGE is built.
                if (updateSet.I() > 0) {
                    SqlBuilder update = new SqlBuilder();
                    update.NM("MERGE INTO ").NM(targetName).NM(" AS ").NM(targetAlias).NM(" USING ").NM(" ").NM(sourceName).NM(" AS ").NM(sourceAlias).NM(" ON (").NM(joinCondition).NM(")").NM(" WHEN MATCHED THEN").NM(" UPDATE SET ").NM(updateSet).NM(";");
                    NamedItem updateCommand = new NamedItem(ParsedStatement.ParseSingle(update.ToString()), 1);
                    this.v(updateCommand, (TypedValueList)null, 0);
                }
                SqlBuilder insert = new SqlBuilder();
                insert.NM("MERGE INTO ").NM(targetName).NM(" AS ").NM(targetAlias).NM(" USING ").NM(" ").NM(sourceName).NM(" AS ").NM(sourceAlias).NM(" ON (").NM(joinCondition).NM(")").NM(" WHEN NOT MATCHED THEN").NM(" INSERT (").NM(insertColumns).NM(")").NM(" VALUES (").NM(insertValues).NM(");");
                NamedItem insertCommand = new NamedItem(ParsedStatement.ParseSingle(insert.ToString()), 1);
                this.v(insertCommand, (TypedValueList)null, 0);
            }
            else {
                SqlBuilder merge = new SqlBuilder();
                // The WHEN MATCHED clause is added only when there is at least one non-key column.
                // For example, 3 columns that are all keys give a statement with only WHEN NOT
                // MATCHED THEN INSERT.
                merge.NM("MERGE INTO ").NM(targetName).NM(" AS ").NM(targetAlias).NM(" USING ").NM(" ").NM(sourceName).NM(" AS ").NM(sourceAlias).NM(" ON (").NM(joinCondition).NM(")").NM(updateSet.I() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet : "").NM(" WHEN NOT MATCHED THEN").NM(" INSERT (").NM(insertColumns).NM(")").NM(" VALUES (").NM(insertValues).NM(");");
                NamedItem mergeCommand = new NamedItem(ParsedStatement.ParseSingle(merge.ToString()), 1);
                this.v(mergeCommand, (TypedValueList)null, 0);
            }
        }


        /// <summary>
        /// Builds SELECT * INTO &lt;quoted table&gt; FROM (&lt;query&gt;) AS sub, so the new table
        /// takes its columns from the query's result shape. The query text is placed inside the
        /// parentheses exactly as given.
        /// </summary>
        public override void  CreateTempTable(QualifiedName table, string query, string columns, bool replace) {
            string tableName = this.QuoteName(table);
            string sql;
            string[] parts = new string[5];
            parts[0] = "SELECT * INTO ";
            parts[1] = tableName;
            parts[2] = " FROM (";
            parts[3] = query;
            parts[4] = ") AS sub";
            sql = string.Concat(parts);
            try {
                this.v(new NamedItem(new ParsedStatement(sql, null, CommandKind.SelectInto), 1), null, 0);
            }
            catch (Exception ex) {
                // Any failure is rethrown as a DetailedException tagged "[CDC Destination]" that
                // names the quoted table. The original exception is kept as the inner exception.
                throw new DetailedException("[CDC Destination]", "Failed to create the temp table, table: \'" + tableName + "\', error: " + StringUtil.xB(ex), ex);
            }
        }


        public override void  DropTableIfExists(QualifiedName table, bool ignoreErrors) {
            ConnectionSettings5[] columns;
            bool exists = false;
            // Existence is tested by asking for the table's columns; a null or empty result, or
            // any exception from GetColumns, is treated as "does not exist". When the table is
            // judged absent, no statement is built.
            try {
                columns = this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                if (columns != null && columns.Length > 0) {
                    exists = true;
                }
            }
            catch (Exception) {
            }
            if (exists) {
                // The statement text comes from IdentifierFormatter after the TableRequest, which
                // is created with a null dialect, has been given the table through yu.
                TableRequest request = new TableRequest((SqlDialect)null);
                request.yu(table);
                IdentifierFormatter formatter = IdentifierFormatter.I();
                formatter.q(request);
                NamedItem command = new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 1);
                this.v(command, (TypedValueList)null, 0);
            }
        }


        /// <summary>
        /// Returns an empty clause whatever the flag is.
        /// </summary>
        public override string  GetDefaultClause(bool flag) {
            string clause = "";
            return clause;
        }


        /// <summary>
        /// Resolves the catalog and schema in two lookups over the connection returned by v(),
        /// which this method does not close. The first lookup, in sys_options, learns which
        /// connection-property names hold the catalog and the schema. The second lookup, in
        /// sys_connection_properties, reads the values stored under those names. The result is a
        /// two-element array: catalog first, then schema.
        /// </summary>
        protected internal override string[] ReadCatalogAndSchema() {
            System.Data.Common.DbConnection connection = this.v();
            // These are the property names used when sys_options has no CatalogProperty or
            // SchemaProperty row.
            string catalogProperty = "catalog";
            string schemaProperty = "schema";
            string sql = "select * from sys_options";
            System.Data.Common.DbCommand command = null;
            System.Data.Common.DbDataReader reader = null;
            string[] result;
            try {
                try {
                    command = connection.CreateCommand();
                    command.CommandText = sql;
                    reader = command.ExecuteReader();
                    // Both checks run on every row and the last matching row wins. tQ receives the
                    // current name as its second argument. For example, a row with Name
                    // "CatalogProperty" and Value "Database" makes the second lookup read the
                    // catalog from the property named "Database".
                    while (reader.Read()) {
                        if (StringUtil.tA(reader["Name"].ToString(), "CatalogProperty")) {
                            catalogProperty = StringUtil.tQ(reader["Value"].ToString(), catalogProperty);
                        }
                        if (StringUtil.tA(reader["Name"].ToString(), "SchemaProperty")) {
                            schemaProperty = StringUtil.tQ(reader["Value"].ToString(), schemaProperty);
                        }
                    }
                }
                catch (Exception ex) {
                    // Read failures are logged at level 3 and rethrown, so the method never
                    // returns a partial result from this lookup.
                    this.x("Failed to get the sys_options info, error message: " + StringUtil.xB(ex), 3);
                    throw;
                }
            }
            finally {
                // Failures while closing the reader or disposing the command are only logged, so a
                // cleanup error cannot replace the lookup's outcome.
                try {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (command != null) {
                        command.Dispose();
                    }
                }
                catch (Exception ex) {
                    this.x("Failed to close the result set after getting the sys_options info, error message: " + StringUtil.xB(ex), 3);
                }
            }
            sql = "select * from sys_connection_properties";
            try {
                command = connection.CreateCommand();
                command.CommandText = sql;
                reader = command.ExecuteReader();
                // Without a matching row, catalog stays null and schema stays "dbo".
                string catalog = null;
                string schema = "dbo";
                while (reader.Read()) {
                    // This is an else-if, so when both property names are the same, a matching row
                    // sets only the catalog.
                    if (StringUtil.tA(reader["Name"].ToString(), catalogProperty)) {
                        catalog = StringUtil.tQ(reader["Value"].ToString(), (string) null);
                    }
                    else if (StringUtil.tA(reader["Name"].ToString(), schemaProperty)) {
                        schema = StringUtil.tQ(reader["Value"].ToString(), (string) null);
                    }
                }
                string[] values = new string[2];
                values[0] = catalog;
                values[1] = schema;
                result = values;
            }
            catch (Exception ex) {
                // Logged at level 3 and rethrown. The finally block below still closes the reader
                // and command of this second lookup.
                this.x("Failed to get the sys_connection_properties info, error message: " + StringUtil.xB(ex), 3);
                throw;
            }
            finally {
                try {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (command != null) {
                        command.Dispose();
                    }
                }
                catch (Exception ex) {
                    this.x("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil.xB(ex), 3);
                }
            }
            return result;
        }


        /// <summary>
        /// Builds the type table: one ColumnSpec per target type, with Aliases listing the names
        /// each entry accepts. Several ColumnNames appear twice, once with a bounded Scale and an
        /// Alias holding a {0} placeholder, and once with Scale int.MaxValue, a bare Alias,
        /// AllowNull true and DefaultValue "max length". In each entry, DefaultValue names as many
        /// parameters as the Alias has placeholders.
        /// </summary>
        protected internal override TypeMappingList  GetDataTypes() {
            TypeMappingList types = new TypeMappingList();

            // Bounded nvarchar: Scale 4000 and Alias nvarchar({0}), with one parameter named
            // "length".
            ColumnSpec nvarcharType = new ColumnSpec();
            nvarcharType.ColumnName = "nvarchar";
            nvarcharType.DefaultSize = 16;
            nvarcharType.Scale = 4000;
            nvarcharType.Alias = "nvarchar({0})";
            nvarcharType.DefaultValue = "length";
            nvarcharType.TypeName = "VARCHAR";
            nvarcharType.AllowNull = false;
            nvarcharType.Searchable = true;
            nvarcharType.Tag = null;
            nvarcharType.Source = null;
            nvarcharType.Aliases = new string[] {"nvarchar", "varchar"};
            types.Add(nvarcharType);

            ColumnSpec ncharType = new ColumnSpec();
            ncharType.ColumnName = "nchar";
            ncharType.DefaultSize = 23;
            ncharType.Scale = 4000;
            ncharType.Alias = "nchar({0})";
            ncharType.DefaultValue = "length";
            ncharType.TypeName = "CHAR";
            ncharType.AllowNull = false;
            ncharType.Searchable = true;
            ncharType.Tag = null;
            ncharType.Source = null;
            ncharType.Aliases = new string[] {"char", "nchar"};
            types.Add(ncharType);

            // Both max-length character entries use ColumnName and Alias "nvarchar" and accept all
            // four character names. They differ in TypeName (VARCHAR versus CHAR), and the CHAR
            // entry also sets SizeOverride.
            ColumnSpec nvarcharMaxType = new ColumnSpec();
            nvarcharMaxType.ColumnName = "nvarchar";
            nvarcharMaxType.DefaultSize = 16;
            nvarcharMaxType.Scale = int.MaxValue;
            nvarcharMaxType.Alias = "nvarchar";
            nvarcharMaxType.DefaultValue = "max length";
            nvarcharMaxType.TypeName = "VARCHAR";
            nvarcharMaxType.AllowNull = true;
            nvarcharMaxType.Searchable = true;
            nvarcharMaxType.Tag = null;
            nvarcharMaxType.Source = null;
            nvarcharMaxType.Aliases = new string[] {"nvarchar", "varchar", "char", "nchar"};
            types.Add(nvarcharMaxType);

            ColumnSpec ncharMaxType = new ColumnSpec();
            ncharMaxType.ColumnName = "nvarchar";
            ncharMaxType.SizeOverride = 16;
            ncharMaxType.DefaultSize = 23;
            ncharMaxType.Scale = int.MaxValue;
            ncharMaxType.Alias = "nvarchar";
            ncharMaxType.DefaultValue = "max length";
            ncharMaxType.TypeName = "CHAR";
            ncharMaxType.AllowNull = true;
            ncharMaxType.Searchable = true;
            ncharMaxType.Tag = null;
            ncharMaxType.Source = null;
            ncharMaxType.Aliases = new string[] {"nvarchar", "varchar", "char", "nchar"};
            types.Add(ncharMaxType);

            // XML is the only entry here with no Aliases array, and the only one that sets
            // SizeOverride and DefaultSize to the same value.
            ColumnSpec xmlType = new ColumnSpec();
            xmlType.ColumnName = "XML";
            xmlType.SizeOverride = 65537;
            xmlType.DefaultSize = 65537;
            xmlType.Scale = int.MaxValue;
            xmlType.Alias = "XML";
            xmlType.DefaultValue = null;
            xmlType.TypeName = "XML";
            xmlType.AllowNull = true;
            xmlType.Searchable = true;
            xmlType.Tag = null;
            xmlType.Source = null;
            types.Add(xmlType);

            ColumnSpec bitType = new ColumnSpec();
            bitType.ColumnName = "bit";
            bitType.DefaultSize = 3;
            bitType.Scale = 1;
            bitType.Alias = "bit";
            bitType.DefaultValue = null;
            bitType.TypeName = "BIT";
            bitType.AllowNull = true;
            bitType.Searchable = true;
            bitType.Tag = null;
            bitType.Source = null;
            bitType.Aliases = new string[] {"bit"};
            types.Add(bitType);

            // Fixed binary is bounded at Scale 8000, while its max-length partner below uses
            // ColumnName "varbinary" but keeps TypeName BINARY. Neither binary entry sets Aliases.
            ColumnSpec binaryType = new ColumnSpec();
            binaryType.ColumnName = "binary";
            binaryType.DefaultSize = 1;
            binaryType.Scale = 8000;
            binaryType.Alias = "binary({0})";
            binaryType.DefaultValue = "length";
            binaryType.TypeName = "BINARY";
            binaryType.AllowNull = false;
            binaryType.Searchable = true;
            binaryType.Tag = null;
            binaryType.Source = null;
            types.Add(binaryType);

            ColumnSpec binaryMaxType = new ColumnSpec();
            binaryMaxType.ColumnName = "varbinary";
            binaryMaxType.DefaultSize = 1;
            binaryMaxType.Scale = int.MaxValue;
            binaryMaxType.Alias = "varbinary";
            binaryMaxType.DefaultValue = "max length";
            binaryMaxType.TypeName = "BINARY";
            binaryMaxType.AllowNull = true;
            binaryMaxType.Searchable = true;
            binaryMaxType.Tag = null;
            binaryMaxType.Source = null;
            types.Add(binaryMaxType);

            ColumnSpec varbinaryType = new ColumnSpec();
            varbinaryType.ColumnName = "varbinary";
            varbinaryType.DefaultSize = 1;
            varbinaryType.Scale = 4000;
            varbinaryType.Alias = "varbinary({0})";
            varbinaryType.DefaultValue = "length";
            varbinaryType.TypeName = "VARBINARY";
            varbinaryType.AllowNull = false;
            varbinaryType.Searchable = true;
            varbinaryType.Tag = null;
            varbinaryType.Source = null;
            varbinaryType.Aliases = new string[] {"varbinary"};
            types.Add(varbinaryType);

            ColumnSpec varbinaryMaxType = new ColumnSpec();
            varbinaryMaxType.ColumnName = "varbinary";
            varbinaryMaxType.DefaultSize = 1;
            varbinaryMaxType.Scale = int.MaxValue;
            varbinaryMaxType.Alias = "varbinary";
            varbinaryMaxType.DefaultValue = "max length";
            varbinaryMaxType.TypeName = "VARBINARY";
            varbinaryMaxType.AllowNull = true;
            varbinaryMaxType.Searchable = true;
            varbinaryMaxType.Tag = null;
            varbinaryMaxType.Source = null;
            varbinaryMaxType.Aliases = new string[] {"varbinary"};
            types.Add(varbinaryMaxType);

            ColumnSpec bigintType = new ColumnSpec();
            bigintType.ColumnName = "bigint";
            bigintType.DefaultSize = 12;
            bigintType.Scale = 19;
            bigintType.Alias = "bigint";
            bigintType.DefaultValue = null;
            bigintType.TypeName = "BIGINT";
            bigintType.AllowNull = true;
            bigintType.Searchable = true;
            bigintType.Tag = null;
            bigintType.Source = null;
            types.Add(bigintType);

            ColumnSpec intType = new ColumnSpec();
            intType.ColumnName = "int";
            intType.DefaultSize = 11;
            intType.Scale = 10;
            intType.Alias = "int";
            intType.DefaultValue = null;
            intType.TypeName = "INTEGER";
            intType.AllowNull = true;
            intType.Searchable = true;
            intType.Tag = null;
            intType.Source = null;
            types.Add(intType);

            ColumnSpec smallintType = new ColumnSpec();
            smallintType.ColumnName = "smallint";
            smallintType.DefaultSize = 10;
            smallintType.Scale = 5;
            smallintType.Alias = "smallint";
            smallintType.DefaultValue = null;
            smallintType.TypeName = "SMALLINT";
            smallintType.AllowNull = true;
            smallintType.Searchable = true;
            smallintType.Tag = null;
            smallintType.Source = null;
            types.Add(smallintType);

            ColumnSpec tinyintType = new ColumnSpec();
            tinyintType.ColumnName = "tinyint";
            tinyintType.SizeOverride = 14;
            tinyintType.DefaultSize = 1014;
            tinyintType.Scale = 5;
            tinyintType.Alias = "tinyint";
            tinyintType.DefaultValue = null;
            tinyintType.TypeName = "UNSIGNED TINYINT";
            tinyintType.AllowNull = true;
            tinyintType.Searchable = true;
            tinyintType.Tag = null;
            tinyintType.Source = null;
            types.Add(tinyintType);

            // Two entries share ColumnName "float" and Alias float({0}). The one at Scale 24 maps
            // to FLOAT and accepts "real", and the one at Scale 53 below maps to DOUBLE and
            // accepts "double".
            ColumnSpec floatType = new ColumnSpec();
            floatType.ColumnName = "float";
            floatType.DefaultSize = 15;
            floatType.Scale = 24;
            floatType.Alias = "float({0})";
            floatType.DefaultValue = "precision";
            floatType.TypeName = "FLOAT";
            floatType.AllowNull = true;
            floatType.Searchable = true;
            floatType.Tag = null;
            floatType.Source = null;
            floatType.Aliases = new string[] {"float", "real"};
            types.Add(floatType);

            ColumnSpec doubleType = new ColumnSpec();
            doubleType.ColumnName = "float";
            doubleType.DefaultSize = 8;
            doubleType.Scale = 53;
            doubleType.Alias = "float({0})";
            doubleType.DefaultValue = "precision";
            doubleType.TypeName = "DOUBLE";
            doubleType.AllowNull = true;
            doubleType.Searchable = true;
            doubleType.Tag = null;
            doubleType.Source = null;
            doubleType.Aliases = new string[] {"double", "float"};
            types.Add(doubleType);

            // Decimal is the only entry with two placeholders, filled by precision and scale, and
            // the only one that sets Tag ("38") and Source ("0"). It also accepts "money" and
            // "numeric".
            ColumnSpec decimalType = new ColumnSpec();
            decimalType.ColumnName = "decimal";
            decimalType.DefaultSize = 7;
            decimalType.Scale = 38;
            decimalType.Alias = "decimal({0},{1})";
            decimalType.DefaultValue = "precision, scale";
            decimalType.TypeName = "DECIMAL";
            decimalType.AllowNull = true;
            decimalType.Searchable = false;
            decimalType.Tag = "38";
            decimalType.Source = "0";
            decimalType.Aliases = new string[] {"decimal", "money", "numeric"};
            types.Add(decimalType);

            ColumnSpec dateType = new ColumnSpec();
            dateType.ColumnName = "date";
            dateType.DefaultSize = 5;
            dateType.Scale = 3;
            dateType.Alias = "date";
            dateType.DefaultValue = null;
            dateType.TypeName = "DATE";
            dateType.AllowNull = true;
            dateType.Searchable = true;
            dateType.Tag = null;
            dateType.Source = null;
            dateType.Aliases = new string[] {"date"};
            types.Add(dateType);

            ColumnSpec timeType = new ColumnSpec();
            timeType.ColumnName = "time";
            timeType.DefaultSize = 17;
            timeType.Scale = 7;
            timeType.Alias = "time({0})";
            timeType.DefaultValue = "scale";
            timeType.TypeName = "TIME";
            timeType.AllowNull = true;
            timeType.Searchable = false;
            timeType.Tag = null;
            timeType.Source = null;
            timeType.Aliases = new string[] {"time"};
            types.Add(timeType);

            // One TIMESTAMP entry, written as datetime2({0}) with a scale parameter, covers
            // datetime, datetime2 and smalldatetime.
            ColumnSpec datetimeType = new ColumnSpec();
            datetimeType.ColumnName = "datetime2";
            datetimeType.DefaultSize = 6;
            datetimeType.Scale = 7;
            datetimeType.Alias = "datetime2({0})";
            datetimeType.DefaultValue = "scale";
            datetimeType.TypeName = "TIMESTAMP";
            datetimeType.AllowNull = true;
            datetimeType.Searchable = false;
            datetimeType.Tag = null;
            datetimeType.Source = null;
            datetimeType.Aliases = new string[] {"datetime", "datetime2", "smalldatetime"};
            types.Add(datetimeType);

            // uniqueidentifier is one of the entries with AllowNull set to false and Searchable
            // set to false.
            ColumnSpec guidType = new ColumnSpec();
            guidType.ColumnName = "uniqueidentifier";
            guidType.DefaultSize = 9;
            guidType.Scale = 16;
            guidType.Alias = "uniqueidentifier";
            guidType.DefaultValue = null;
            guidType.TypeName = "UUID";
            guidType.AllowNull = false;
            guidType.Searchable = false;
            guidType.Tag = null;
            guidType.Source = null;
            guidType.Aliases = new string[] {"uniqueidentifier"};
            types.Add(guidType);

            TypeMappingList result = types;
            return result;
        }


        /// <summary>
        /// Returns true only when vO(name) is false and tN matches name against "synapse" or
        /// against the CData Azure Synapse provider name.
        /// </summary>
        public static bool  IsSynapseName(string name) {
            bool result = !StringUtil.vO(name) && (StringUtil.tN(name, "synapse") || StringUtil.tN(name, "System.Data.CData.AzureSynapse"));
            return result;
        }
    }


    /// <summary>
    /// Row-loading rewriter for the Synapse access. For each visited insert, it counts the columns
    /// flagged Unsigned and then clears that flag on source columns whenever more than one is
    /// present.
    /// </summary>
    internal sealed class ChangeRecordFilter : SchemaMappingRewriter {

        /// <summary>
        /// This count is shared between the two overrides. RewriteSource reads whatever value the
        /// most recent VisitNodeCore call left here.
        /// </summary>
        int unsignedCount = 0;


        public ChangeRecordFilter(DataAccessBase dataAccess, bool firstOption, bool secondOption) : base(dataAccess, firstOption, secondOption) {
        }

        protected override bool VisitNodeCore(ColumnSchemaRow node)
        {
            // The reset runs for every node, so a node that is not an InsertBuilder leaves the
            // count at 0 and RewriteSource then keeps every Unsigned flag.
            unsignedCount = 0;

            var insert = node as InsertBuilder;
            if (insert != null)
            {
                foreach (var column in insert.B())
                {
                    if (column.Unsigned == true)
                    {
                        unsignedCount++;
                    }
                }
            }

            // The count is set before the base visit runs, so any RewriteSource calls made during
            // that visit see the count for this node.
            return base.VisitNodeCore(node);
        }

        protected override ColumnSpec3 RewriteSource(ColumnSpec3 column)
        {
            if (column.Unsigned == true)
            {
                // The flag is cleared only when more than one column is unsigned. For example,
                // with unsignedCount 2 each unsigned column has its flag cleared, while with
                // unsignedCount 1 the single unsigned column keeps its flag.
                if (unsignedCount > 1)
                {
                    column.Unsigned = false;
                }
            }

            return base.RewriteSource(column);
        }
    }
}
