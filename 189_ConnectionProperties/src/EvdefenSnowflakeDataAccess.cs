/*
 * Adapts a base driver to a SQL data source: it adjusts connection settings, rewrites qualified
 * table references, supplies a fixed column-type catalogue, reads column metadata from
 * sys_tablecolumns and builds temp-table and change-sync SQL. Column metadata flows GetColumns,
 * then QueryColumns, then ReadColumns, which calls GetDataTypeLength for each row's InternalType.
 * ApplyChanges picks a statement builder, and BuildSyncMergeStatement calls GetColumns on the
 * target table to list its columns. GetTempKeyword and PrepareTempTable share the same check:
 * this.xs().O at or above 21 selects "LOCAL TEMP".
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.Odbc;

namespace ConnectionProperties
{
    class EvdefenSnowflakeDataAccess : BaseDriver
    {
        public EvdefenSnowflakeDataAccess(ConnectionHandle connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Takes the settings object from the base class, sets its i and K flags to true, keeps it
        /// in the axg field and returns that same object, so axg and the caller hold one shared
        /// instance.
        /// </summary>
        public override ConnectionOptions2 CreateConnectionSettings()
        {
            this.axg = base.CreateConnectionSettings();
            this.axg.i = true;
            this.axg.K = true;
            ConnectionOptions2 options = this.axg;
            return options;
        }

        /// <summary>
        /// Only QualifiedStatement commands whose statement.e().j() equals ObjectKind.GZ are
        /// changed before base rewriting; every other command goes to the base unchanged.
        /// </summary>
        public override string RewriteStatement(CommandContext command)
        {
            string result;
            if ((command is QualifiedStatement))
            {
                QualifiedStatement statement = ((QualifiedStatement)(command));
                if ((statement.e().j() == ObjectKind.GZ))
                {
                    FilterBuilder statementName = statement.WI();
                    TableIdentifier table = ((TableIdentifier)(statement.e()));
                    FilterBuilder tableName = table.k();
                    // When StringUtil2.Ak holds for both the N() and Q() parts of the table's
                    // name, the table is replaced by one built from statement.WI()'s N() and Q()
                    // parts plus the table's own m() part; otherwise the reference is left as it
                    // was.
                    if (((StringUtil2.Ak(tableName.N()) == true) 
                                && (StringUtil2.Ak(tableName.Q()) == true)))
                    {
                        string name = tableName.m();
                        statement.y(new TableIdentifier(FilterBuilder.V(statementName.N(), statementName.Q(), name).G()));
                    }
                }
                // The base rewrite sees the statement after any table replacement, because
                // statement.y is called on the same object first.
                result = base.RewriteStatement(statement);
            }
            else
            {
                result = base.RewriteStatement(command);
            }
            return result;
        }

        public override string GetProviderName()
        {
            string providerName = "EVDEFENSnowflakeDataAccess";
            return providerName;
        }

        /// <summary>
        /// Builds the same 15 mappings on every call, in a fixed order, then adds a 16th UUID
        /// mapping only when the connection's DATATYPES schema lists a type named UUID.
        /// </summary>
        protected internal override ColumnTypeMappings GetTypeInfoList()
        {
            ColumnTypeMappings typeList = new ColumnTypeMappings();
            ColumnTypeMapping varcharType = new ColumnTypeMapping();
            varcharType.T = "VARCHAR";
            varcharType.h = 16;
            varcharType.q = int.MaxValue;
            // f is a format pattern: types with a {0} placeholder name one parameter in k, and
            // types with no placeholder leave k null.
            varcharType.f = "VARCHAR({0})";
            varcharType.k = "length";
            varcharType.b = "VARCHAR";
            varcharType.J = false;
            varcharType.v = true;
            varcharType.Y = null;
            varcharType.j = null;
            typeList.Add(varcharType);
            ColumnTypeMapping charType = new ColumnTypeMapping();
            charType.T = "CHAR";
            charType.h = 23;
            charType.q = int.MaxValue;
            charType.f = "CHAR({0})";
            charType.k = "length";
            charType.b = "CHAR";
            charType.J = false;
            charType.v = true;
            charType.Y = null;
            charType.j = null;
            typeList.Add(charType);
            ColumnTypeMapping variantType = new ColumnTypeMapping();
            variantType.T = "VARIANT";
            // VARIANT is the only mapping that sets D, and 65536 matches the length
            // GetDataTypeLength reports for VARIANT columns.
            variantType.D = 65536;
            variantType.h = 65536;
            variantType.q = int.MaxValue;
            variantType.f = "VARIANT";
            variantType.k = "length";
            variantType.b = "VARIANT";
            variantType.J = true;
            variantType.v = true;
            variantType.Y = null;
            variantType.j = null;
            varcharType.bea |= 2;
            typeList.Add(variantType);
            ColumnTypeMapping bitType = new ColumnTypeMapping();
            bitType.T = "BIT";
            bitType.h = 3;
            bitType.q = 1;
            bitType.f = "BIT";
            bitType.k = null;
            bitType.b = "BIT";
            bitType.J = true;
            bitType.v = true;
            bitType.Y = null;
            bitType.j = null;
            typeList.Add(bitType);
            ColumnTypeMapping binaryType = new ColumnTypeMapping();
            binaryType.T = "BINARY";
            binaryType.h = 1;
            binaryType.q = 8388608;
            binaryType.f = "BINARY({0})";
            binaryType.k = "length";
            binaryType.b = "BINARY";
            binaryType.J = false;
            binaryType.v = true;
            binaryType.Y = null;
            binaryType.j = null;
            typeList.Add(binaryType);
            ColumnTypeMapping varbinaryType = new ColumnTypeMapping();
            varbinaryType.T = "VARBINARY";
            varbinaryType.h = 1;
            varbinaryType.q = 8388608;
            varbinaryType.f = "VARBINARY({0})";
            varbinaryType.k = "length";
            varbinaryType.b = "VARBINARY";
            varbinaryType.J = false;
            varbinaryType.v = true;
            varbinaryType.Y = null;
            varbinaryType.j = null;
            typeList.Add(varbinaryType);
            ColumnTypeMapping bigintType = new ColumnTypeMapping();
            bigintType.T = "BIGINT";
            bigintType.h = 12;
            bigintType.q = 19;
            bigintType.f = "BIGINT";
            bigintType.k = null;
            bigintType.b = "BIGINT";
            bigintType.J = true;
            bigintType.v = true;
            bigintType.Y = null;
            bigintType.j = null;
            typeList.Add(bigintType);
            ColumnTypeMapping integerType = new ColumnTypeMapping();
            integerType.T = "INTEGER";
            integerType.h = 11;
            integerType.q = 10;
            integerType.f = "INTEGER";
            integerType.k = null;
            integerType.b = "INTEGER";
            integerType.J = true;
            integerType.v = true;
            integerType.Y = null;
            integerType.j = null;
            typeList.Add(integerType);
            ColumnTypeMapping smallintType = new ColumnTypeMapping();
            smallintType.T = "SMALLINT";
            smallintType.h = 10;
            smallintType.q = 5;
            smallintType.f = "SMALLINT";
            smallintType.k = null;
            smallintType.b = "SMALLINT";
            smallintType.J = true;
            smallintType.v = true;
            smallintType.Y = null;
            smallintType.j = null;
            typeList.Add(smallintType);
            ColumnTypeMapping floatType = new ColumnTypeMapping();
            floatType.T = "FLOAT";
            floatType.h = 15;
            floatType.q = 24;
            floatType.f = "FLOAT";
            floatType.k = null;
            floatType.b = "FLOAT";
            floatType.J = true;
            floatType.v = true;
            floatType.Y = null;
            floatType.j = null;
            typeList.Add(floatType);
            ColumnTypeMapping doubleType = new ColumnTypeMapping();
            doubleType.T = "DOUBLE";
            doubleType.h = 8;
            doubleType.q = 53;
            doubleType.f = "DOUBLE";
            doubleType.k = null;
            doubleType.b = "DOUBLE";
            doubleType.J = true;
            doubleType.v = true;
            doubleType.Y = null;
            doubleType.j = null;
            typeList.Add(doubleType);
            ColumnTypeMapping decimalType = new ColumnTypeMapping();
            decimalType.T = "DECIMAL";
            decimalType.h = 7;
            decimalType.q = 38;
            // DECIMAL is the only mapping with two placeholders; k names them in the same order,
            // and it is the only one with non-null Y and j values, "38" and "0".
            decimalType.f = "DECIMAL({0},{1})";
            decimalType.k = "precision, scale";
            decimalType.b = "DECIMAL";
            decimalType.J = true;
            decimalType.v = false;
            decimalType.Y = "38";
            decimalType.j = "0";
            typeList.Add(decimalType);
            ColumnTypeMapping dateType = new ColumnTypeMapping();
            dateType.T = "DATE";
            dateType.h = 5;
            dateType.q = 3;
            dateType.f = "DATE";
            dateType.k = null;
            dateType.b = "DATE";
            dateType.J = true;
            dateType.v = true;
            dateType.Y = null;
            dateType.j = null;
            typeList.Add(dateType);
            ColumnTypeMapping timeType = new ColumnTypeMapping();
            timeType.T = "TIME";
            timeType.h = 17;
            timeType.q = 5;
            timeType.f = "TIME";
            timeType.k = null;
            timeType.b = "TIME";
            timeType.J = true;
            timeType.v = true;
            timeType.Y = null;
            timeType.j = null;
            typeList.Add(timeType);
            ColumnTypeMapping timestampType = new ColumnTypeMapping();
            timestampType.T = "TIMESTAMP";
            timestampType.h = 6;
            timestampType.q = 8;
            timestampType.f = "TIMESTAMP";
            timestampType.k = null;
            timestampType.b = "TIMESTAMP";
            timestampType.J = true;
            timestampType.v = true;
            timestampType.Y = null;
            timestampType.j = null;
            typeList.Add(timestampType);
            DataTable schemaTable;
            // If fetching the schema throws any exception, the method returns the 15 built-in
            // mappings and never adds UUID.
            try
            {
                schemaTable = this.ayk.GetSchema("DATATYPES");
            }
            catch (System.Exception)
            {
                return typeList;
            }
            ElementList<string> typeNames = new ElementList<string>();
            if ((schemaTable != null))
            {
                // A null schema table leaves typeNames empty, so the UUID check below fails and no
                // UUID mapping is added.
                for (int i = 0; (i 
                            < schemaTable.Rows.Count); 
                    i++)
                {
                    // The first column of each row is cast to string and upper-cased, so the check
                    // below matches "uuid" or "Uuid" as well as "UUID".
                    typeNames.Add(((string)(schemaTable.Rows[i].ItemArray[0])).ToUpper());
                }
            }
            if ((typeNames.Contains("UUID") == true))
            {
                ColumnTypeMapping uuidType = new ColumnTypeMapping();
                uuidType.T = "UUID";
                uuidType.h = 9;
                uuidType.q = 16;
                uuidType.f = "UUID";
                uuidType.k = null;
                uuidType.b = "UUID";
                uuidType.J = false;
                uuidType.v = false;
                uuidType.Y = null;
                uuidType.j = null;
                typeList.Add(uuidType);
            }
            return typeList;
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, 
                    string table, string columnName)
        {
            this.xI();
            this.e(StringUtil2.oY("Invoking getColumns({0}, {1}, {2})", new string[] { 
                        catalog, schema, table }), DatabaseMetaDataBase.awy);
            SqlBuilder whereClause = new SqlBuilder();
            ParameterCollection parameters = new ParameterCollection();
            if ((catalog != null))
            {
                // Catalog is always the first condition added, so this branch needs no AND
                // separator.
                if ((whereClause.k() == 0))
                {
                    whereClause.Av(" WHERE ");
                }
                whereClause.Av(" CatalogName = @catalog");
                // Each parameter name matches its @ placeholder in the clause, and parameters are
                // added only for conditions actually written.
                parameters.Add(new Use("catalog", catalog));
            }
            if ((schema != null))
            {
                if ((whereClause.k() == 0))
                {
                    whereClause.Av(" WHERE ");
                }
                else
                {
                    whereClause.Av(" AND ");
                }
                whereClause.Av(" SchemaName = @schema");
                parameters.Add(new Use("schema", schema));
            }
            if ((table != null))
            {
                if ((whereClause.k() == 0))
                {
                    whereClause.Av(" WHERE ");
                }
                else
                {
                    whereClause.Av(" AND ");
                }
                whereClause.Av(" TableName = @table");
                parameters.Add(new Use("table", table));
            }
            ColumnInfo[] columns = QueryColumns(("SELECT * FROM sys_tablecolumns" 
                                + whereClause.ToString()), parameters);
            return columns;
        }

        /// <summary>
        /// Runs the query through this.y, converts the rows with ReadColumns and logs the column
        /// count. The finally block calls reader.y() whenever a reader was obtained, including when
        /// ReadColumns throws.
        /// </summary>
        private ColumnInfo[] QueryColumns(string sql, ParameterCollection parameters)
        {
            ConnectionProperties.ResultRow reader = null;
            try
            {
                reader = this.y(sql, parameters);
                ColumnInfo[] columns = ReadColumns(reader);
                this.e(("Success getColumns. columnCount:" 
                            + columns.Length), DatabaseMetaDataBase.s);
                return columns;
            }
            finally
            {
                if ((reader != null))
                {
                    reader.y();
                }
            }
        }

        /// <summary>
        /// Loops while reader.u() returns true and builds one ColumnInfo for each row. The second
        /// argument passed with each column name is a literal such as "" for names, -99 for
        /// DataType, -1 for Ordinal or true for IsNullable.
        /// </summary>
        private ColumnInfo[] ReadColumns(ConnectionProperties.ResultRow reader)
        {
            ElementList<ColumnInfo> columnList = new ElementList<ColumnInfo>();
            while (reader.u())
            {
                string catalogName = reader.G("CatalogName", "");
                string schemaName = reader.G("SchemaName", "");
                string tableName = reader.G("TableName", "");
                string columnName = reader.G("ColumnName", "");
                int dataType = reader.y("DataType", -99);
                int length = reader.y("Length", 0);
                int numericScale = reader.y("NumericScale", 0);
                bool isNullable = reader.u("IsNullable", true);
                string description = reader.G("Description", 
                        "");
                int ordinal = reader.y("Ordinal", -1);
                bool isAutoIncrement = reader.u("IsAutoIncrement", 
                        false);
                bool isGeneratedColumn = reader.u("IsGeneratedColumn", 
                        false);
                bool isReadOnly = reader.u("IsReadOnly", false);
                bool isKey = reader.u("IsKey", false);
                int numericPrecision = reader.y("NumericPrecision", 
                        0);
                bool isHidden = reader.u("IsHidden", false);
                string internalType = reader.G("InternalType", 
                        "");
                // The extended properties are a flat list of name, value pairs: "SystemDataType"
                // with the raw InternalType, then "RealDbExtendDataType" with the length. For
                // example, InternalType "VARIANT" gives "SystemDataType", "VARIANT",
                // "RealDbExtendDataType", "65536".
                ElementList<string> extendedProperties = new ElementList<string>();
                extendedProperties.Add("SystemDataType");
                extendedProperties.Add(internalType);
                extendedProperties.Add("RealDbExtendDataType");
                extendedProperties.Add(("" + GetDataTypeLength(internalType, dataType)));
                ColumnInfo column = new ColumnInfo(ordinal, catalogName, 
                            schemaName, tableName, columnName, 
                            dataType, 0, length, numericPrecision, 
                            numericScale, isGeneratedColumn, true, isHidden, 
                            isNullable, isReadOnly, isKey, 
                            isAutoIncrement, description, null, extendedProperties);
                // Logs every column's catalog, schema, name, type name, type code, size,
                // precision, scale and key flag before it is added to the list.
                this.e(StringUtil2.oY("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", 
                            new string[] { column.N(), column.k(), 
                                        column.l(), column.UU(), 
                                        ("" + column.p()), 
                                        ("" + column.t()), 
                                        ("" + column.w()), 
                                        ("" + column.Ue()), 
                                        ("" + column.Uv()) }), DatabaseMetaDataBase.awy);
                columnList.Add(column);
            }
            // Rows are returned in the order the reader produced them; an empty result gives an
            // array of length zero.
            ColumnInfo[] columns = columnList.m(typeof(ColumnInfo));
            return columns;
        }

        /// <summary>
        /// The keyword is chosen only by comparing this.xs().O with 21: a value of 21 or more gives
        /// "LOCAL TEMP", and 20 gives "TEMP".
        /// </summary>
        public override string GetTempKeyword(bool isLocal)
        {
            string keyword;
            if ((this.xs().O >= 21))
            {
                keyword = "LOCAL TEMP";
            }
            else
            {
                keyword = "TEMP";
            }
            return keyword;
        }

        /// <summary>
        /// Creates the table from the select with "CREATE &lt;keyword&gt; TABLE &lt;name&gt; AS
        /// (&lt;select&gt;)" and then adds a primary key over keyColumns with ALTER TABLE. The
        /// ALTER runs only after the CREATE succeeds.
        /// </summary>
        public override void CreateTempTable(FilterBuilder tableName, string selectSql, 
                    string keyColumns, bool isTemporary)
        {
            // Each of the three name parts is passed through C before the qualified name is
            // rebuilt and turned into the quoted text used in both statements.
            string name = C(tableName.m());
            FilterBuilder qualifiedName = FilterBuilder.V(C(tableName.N()), C(tableName.Q()), 
                        name).G();
            string quotedName = qualifiedName.o('\"');
            // When isTemporary is false, the keyword is empty and the statement reads "CREATE
            // TABLE" with two spaces.
            string tempKeyword = (isTemporary ? this.GetTempKeyword(true) : "");
            try
            {
                this.e(new CommandRequest(new ResultMetadata(("CREATE " + tempKeyword + " TABLE " 
                                            + quotedName + " AS (" + selectSql + ")"), null, 
                                    ColumnKind.Nb), 1), null, 0);
            }
            catch (System.Exception createError)
            {
                // A failed CREATE is wrapped in a ProviderException that carries the quoted table
                // name and the original error as its inner exception, so the primary-key step is
                // skipped.
                throw new ProviderException("[CDC Destination]", ("Failed to create the temp table, table: "
                         + ("\'" + quotedName + "\', error: " 
                         + StringUtil2.IY(createError))), createError);
            }
            try
            {
                this.e(new CommandRequest(new ResultMetadata(("ALTER TABLE " + quotedName 
                                            + " ADD PRIMARY KEY(" + keyColumns + ")"), 
                                    null, ColumnKind.Nb), 1), null, 0);
            }
            catch (System.Exception keyError)
            {
                // The table already exists when this step fails, because the CREATE succeeded
                // first.
                throw new ProviderException("[CDC Destination]", ("Failed to add primary key for the temp table,"
                         + (" table: \'" + quotedName + "\', error: " 
                         + StringUtil2.IY(keyError))), keyError);
            }
        }

        /// <summary>
        /// Optionally drops the temp table, then creates it with the same structure as the original
        /// table using "CREATE &lt;keyword&gt; TABLE &lt;temp&gt; LIKE &lt;original&gt;", and
        /// returns the rebuilt temp name.
        /// </summary>
        public override FilterBuilder PrepareTempTable(FilterBuilder originalTable, FilterBuilder tempTable, 
                    bool dropExisting, CacheOptions options)
        {
            string tempName = C(tempTable.m());
            FilterBuilder qualifiedTemp = FilterBuilder.V(C(tempTable.N()), C(tempTable.Q()), 
                        tempName).G();
            string quotedTemp = xE(qualifiedTemp);
            if ((dropExisting == true))
            {
                try
                {
                    // Any failure of the DROP is only logged, so a missing or locked table does
                    // not stop the CREATE below.
                    this.e(new CommandRequest(new ResultMetadata(StringUtil2.oc("DROP TABLE IF EXISTS {0}", quotedTemp), 
                                            null, ColumnKind.Nb), 1), null, 0);
                }
                catch (System.Exception dropError)
                {
                    this.H(DatabaseMetaDataBase.awy, "Unable to drop the temp table[{0}], error: {1}", 
                                new object[] { quotedTemp, 
                                            StringUtil2.IY(dropError) });
                }
            }
            try
            {
                // The validation runs inside the try block, so its own exception is also wrapped
                // by ErrorFactory.w together with the temp table name.
                if (((((originalTable == null) || (StringUtil2.Ak(originalTable.m()) == true)) 
                            || ((qualifiedTemp == null) || (StringUtil2.Ak(qualifiedTemp.m()) == 
                            true)))))
                {
                    throw new System.Exception("Lack of the original table name or temp table name.");
                }
                // Unlike GetTempKeyword, a value below 21 gives null here, not "TEMP".
                string tempKeyword = ((this.xs().O >= 21) ? ("LOCAL TEMP") 
                            : null);
                // The CREATE text is sent inside NATIVEEXECUTE "...", so each double quote in it
                // is escaped first; for example, a name written as "s" becomes \"s\" inside the
                // wrapper.
                this.B(new CommandRequest(new ResultMetadata(("NATIVEEXECUTE \"" + 
                                                    StringUtil2.oY("CREATE {0} TABLE {1} LIKE {2}", 
                                                        new string[] { tempKeyword, 
                                                                    xE(qualifiedTemp), 
                                                                    xE(originalTable) }).Replace("\"", "\\\"") 
                                            + "\""), null, ColumnKind.Nb), 1), null, 0, h, true);
            }
            catch (System.Exception createError)
            {
                throw ErrorFactory.w(xY(), "Failed to create the temp table \'{0}\'. Error message: [{1}].", 
                            new object[] { ((qualifiedTemp == null) ? ("") 
                                        : qualifiedTemp.S()), StringUtil2.IY(createError) });
            }
            FilterBuilder result = qualifiedTemp;
            return result;
        }

        /// <summary>
        /// Rebuilds both table names through C and applies the source rows to the destination with
        /// two-step SQL. It runs an update that closes matching active rows and then an insert of
        /// the new rows, except when options.w(4) is true, where only the update runs.
        /// </summary>
        public override void ApplyChanges(FilterBuilder sourceTable, FilterBuilder destinationTable, 
                    CacheOptions options)
        {
            string destinationName = C(destinationTable.m());
            FilterBuilder destination = FilterBuilder.V(C(destinationTable.N()), C(destinationTable.Q()), 
                        destinationName).G();
            string sourceName = C(sourceTable.m());
            FilterBuilder source = FilterBuilder.V(C(sourceTable.N()), C(sourceTable.Q()), 
                        sourceName).G();
            string[] keyColumns = options.k;
            string destinationSql = xE(DatabaseMetaDataBase.eV(destination, this.axo));
            string sourceSql = xE(DatabaseMetaDataBase.eV(source, this.axo));
            string statement = "";
            // When options.D and options.bdp are both true, the merge builder is used; it reads
            // the destination's columns and inserts only the latest source row per key.
            if (((options.D && options.bdp) == true))
            {
                // The update runs before the insert in both paths. The update closes every
                // destination row that has _cdatasync_active = 1 and a key found in the source, so
                // rows inserted first would also be matched if they carry that flag.
                statement = BuildSyncMergeStatement(destination, source, 
                            keyColumns, false);
                this.e(new CommandRequest(new ResultMetadata(statement, null, ColumnKind.Nb), 1), 
                            null, 0);
                statement = BuildSyncMergeStatement(destination, source, 
                            keyColumns, true);
                this.e(new CommandRequest(new ResultMetadata(statement, null, ColumnKind.Nb), 1), 
                            null, 0);
            }
            else
            {
                if ((options.w(4) == true))
                {
                    statement = BuildSyncStatement(destinationSql, sourceSql, 
                                keyColumns, false);
                    this.e(new CommandRequest(new ResultMetadata(statement, null, 
                                            ColumnKind.Nb), 1), null, 0);
                }
                else
                {
                    statement = BuildSyncStatement(destinationSql, sourceSql, 
                                keyColumns, false);
                    this.e(new CommandRequest(new ResultMetadata(statement, null, 
                                            ColumnKind.Nb), 1), null, 0);
                    statement = BuildSyncStatement(destinationSql, sourceSql, 
                                keyColumns, true);
                    this.e(new CommandRequest(new ResultMetadata(statement, null, 
                                            ColumnKind.Nb), 1), null, 0);
                }
            }
        }

        /// <summary>
        /// Accepts every name, including null or empty strings.
        /// </summary>
        protected internal override bool IsValidTableName(string tableName)
        {
            bool isValid = true;
            return isValid;
        }

        /// <summary>
        /// Reports 65536 for types that StringUtil2.gM matches against "VARIANT"; all other types
        /// get the base class result, which ReadColumns stores in each column's extended
        /// properties.
        /// </summary>
        protected internal override int GetDataTypeLength(string typeName, int dataType)
        {
            int length;
            if ((StringUtil2.gM("VARIANT", typeName) == true))
            {
                length = 65536;
            }
            else
            {
                length = base.GetDataTypeLength(typeName, dataType);
            }
            return length;
        }

        /// <summary>
        /// With insert true, the statement copies every source column with SELECT *, so it depends
        /// on source and target having the same column order. With insert false, it closes active
        /// target rows whose keys match a source row.
        /// </summary>
        protected internal string BuildSyncStatement(string targetTable, string sourceTable, 
                    string[] keyColumns, bool insert)
        {
            string statement;
            if ((insert == true))
            {
                statement = ("INSERT INTO " + targetTable 
                            + " SELECT * FROM " + sourceTable);
            }
            else
            {
                SqlBuilder builder = new SqlBuilder();
                // Example with keyColumns ["id","k2"], target T and source S: "UPDATE T SET
                // _cdatasync_active = 0, _cdatasync_end = S._cdatasync_start FROM S WHERE T.id =
                // S.id AND T.k2 = S.k2 AND T._cdatasync_active = 1;".
                builder.Av("UPDATE ").Av(targetTable).Av(" SET _cdatasync_active = 0, _cdatasync_end = ").Av(sourceTable).Av("._cdatasync_start FROM ").Av(sourceTable).Av(" WHERE ");
                for (int i = 0; 
                        (i < keyColumns.Length); 
                        i++)
                {
                    if ((i != 0))
                    {
                        builder.Av(" AND ");
                    }
                    // Key names are added exactly as given here, while BuildSyncMergeStatement
                    // passes each one through Tw.
                    builder.Av(targetTable).Av(".").Av(keyColumns[i]).Av(" = ").Av(sourceTable).Av(".").Av(keyColumns[i]);
                }
                builder.Av(" AND ").Av(targetTable).Av("._cdatasync_active = 1;");
                statement = builder.ToString();
            }
            return statement;
        }

        /// <summary>
        /// Builds the same update as BuildSyncStatement with every column and key name passed
        /// through Tw. Its insert lists the target's columns explicitly, taken from GetColumns on
        /// the target table, and copies only the newest source row for each key.
        /// </summary>
        protected internal string BuildSyncMergeStatement(FilterBuilder targetTable, FilterBuilder sourceTable, 
                    string[] keyColumns, bool insert)
        {
            ColumnInfo[] columns = GetColumns(targetTable.N(), 
                        targetTable.Q(), targetTable.m(), null);
            string targetSql = xE(DatabaseMetaDataBase.eV(targetTable, 
                        this.axo));
            string sourceSql = xE(DatabaseMetaDataBase.eV(sourceTable, this.axo));
            SqlBuilder builder = new SqlBuilder();
            string statement;
            if ((insert == true))
            {
                // The column list and the SELECT list use the same GetColumns result in the same
                // order, so values line up with target columns by name, not by position in the
                // source.
                builder.Av("INSERT INTO " + targetSql 
                            + " (");
                for (int i = 0; 
                        (i < columns.Length); 
                        i++)
                {
                    builder.Av(Tw(columns[i].l()));
                    if ((i != (columns.Length - 1)))
                    {
                        builder.Av(", ");
                    }
                    else
                    {
                        builder.Av(")");
                    }
                }
                builder.Av(" SELECT ");
                for (int i = 0; 
                        (i < columns.Length); 
                        i++)
                {
                    builder.Av("[A].");
                    builder.Av(Tw(columns[i].l()));
                    if ((i != (columns.Length - 1)))
                    {
                        builder.Av(", ");
                    }
                }
                // Source rows are aliased [A] and joined to subquery [B], which groups the source
                // by the key columns and takes max(_cdatasync_start) as [T].
                builder.Av(" FROM ").Av(sourceSql).Av(" AS [A] ");
                builder.Av("INNER JOIN (SELECT ");
                for (int i = 0; 
                        (i < keyColumns.Length); 
                        i++)
                {
                    if ((i != 0))
                    {
                        builder.Av(", ");
                    }
                    builder.Av(Tw(keyColumns[i]));
                }
                builder.Av(", max(").Av(Tw("_cdatasync_start")).Av(") AS [T] FROM ").Av(sourceSql).Av(" GROUP BY ");
                for (int i = 0; 
                        (i < keyColumns.Length); 
                        i++)
                {
                    if ((i != 0))
                    {
                        builder.Av(", ");
                    }
                    builder.Av(Tw(keyColumns[i]));
                }
                builder.Av(") AS [B] ");
                builder.Av("ON ");
                for (int i = 0; 
                        (i < keyColumns.Length); 
                        i++)
                {
                    if ((i != 0))
                    {
                        builder.Av(" AND ");
                    }
                    builder.Av("[A].").Av(Tw(keyColumns[i])).Av(" = ").Av("[B].").Av(Tw(keyColumns[i]));
                }
                // Keeping only rows whose _cdatasync_start equals [B].[T] leaves the newest change
                // per key. For example, key id 5 with start values 10 and 20 inserts only the row
                // with 20; two rows sharing both the key and the maximum start are both inserted.
                builder.Av(" AND [A].").Av(Tw("_cdatasync_start")).Av(" = [B].[T]");
                statement = builder.ToString();
            }
            else
            {
                // Sets _cdatasync_end on each closed row from the matching source row's
                // _cdatasync_start, as in BuildSyncStatement.
                builder.Av("UPDATE ").Av(targetSql).Av(" SET ").Av(Tw("_cdatasync_active")).Av(" = 0, ").Av(Tw("_cdatasync_end")).Av(" = ").Av(sourceSql).Av(".").Av(Tw("_cdatasync_start")).Av(" FROM ").Av(sourceSql).Av(" WHERE ");
                for (int i = 0; 
                        (i < keyColumns.Length); 
                        i++)
                {
                    if ((i != 0))
                    {
                        builder.Av(" AND ");
                    }
                    builder.Av(targetSql).Av(".").Av(Tw(keyColumns[i])).Av(" = ").Av(sourceSql).Av(".").Av(Tw(keyColumns[i]));
                }
                builder.Av(" AND ").Av(targetSql).Av(".").Av(Tw("_cdatasync_active")).Av(" = 1;");
                statement = builder.ToString();
            }
            return statement;
        }
    }
}
