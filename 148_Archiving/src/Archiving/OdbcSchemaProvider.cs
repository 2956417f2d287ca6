/*
 * Supplies schema metadata, SQL shaping and call syntax for generic ODBC connections on top of
 * TransactionHelper. Tables and views come from the "Tables" or "Views" schema collections and are
 * read through the ODBC column names (TABLE_CAT, TABLE_SCHEM, PROCEDURE_NAME and so on). Procedure
 * listing returns nothing, while per-row procedure readers leave out "sys" schemas and trim
 * routine names. GetDataTypeCode maps type names to the same numeric codes that BuildTypeInfo
 * registers, whose type list depends on the server's major version. BuildCallSyntax and
 * ConfigureParameters together settle on positional "?" markers inside an ODBC call escape.
 */
namespace Archiving
{
    using System;
    using System.Data.Common;
    using System.Data;

    /// <summary>
    /// ODBCの接続情報（共通用）
    /// </summary>
    internal class OdbcSchemaProvider : TransactionHelper
    {
        public OdbcSchemaProvider(DbConnection2 connection) : base(connection)
        {
        }

        /// <summary>
        /// Restrictions are built once and cached in the inherited restrictions field, so later
        /// calls return the same object. Both "Database" and "Server" are named, and IsRequired is
        /// set to true.
        /// </summary>
        public override RestrictionSet GetRestrictions()
        {
            if (restrictions == null)
            {
                restrictions = new RestrictionSet();
                restrictions.Names =
                    new string[] { "Database", "Server" };
                // ODBC needs the DATABASE parameter
                restrictions.IsRequired =
                    true;
            }

            return restrictions;
        }

        /// <summary>
        /// Procedure listing and procedure-column listing always return empty arrays for ODBC.
        /// </summary>
        public override NamedValueSet[] GetProcedures()
        {
            NamedValueSet[] procedures =
                new NamedValueSet[0];
            return procedures;
        }

        public override RoutineInfo[] GetProcedureColumns(string procedureName)
        {
            RoutineInfo[] columns =
                new RoutineInfo[0];
            return columns;
        }

        /// <summary>
        /// No procedure name is restricted: the check always returns false.
        /// </summary>
        protected internal override bool IsProcedureRestricted(string name)
        {
            bool restricted =
                false;
            return restricted;
        }

        protected internal override TableInfo[] GetTables(string catalog, string schema, string tableName, bool isTable)
        {
            SchemaTable table;
            TableInfo[] tables;

            // isTable chooses between the "Tables" and "Views" collections; both take the catalog,
            // schema and table name as positional restrictions.
            if (isTable)
            {
                table =
                        new SchemaTable(this.Connection.GetSchema("Tables", new string[] { catalog, schema, tableName }))
                    ;
            }
            else
            {
                table =
                        new SchemaTable(this.Connection.GetSchema("Views", new string[] { catalog, schema, tableName }))
                    ;
            }

            tables =
                this.ReadTables(table, catalog, schema, isTable);
            return tables;
        }

        // ODBC limit syntax override
        public override String BuildPagedQuery(SqlStatement2 statement)
        {
            String result;
            if (statement is ColumnNode node)
            {
                DriverProvider provider;
                provider = DriverProvider.ForDriver(this.Settings.GetDriverName());
                provider.SetConnection(this.Handle);
                provider.SetStatement(node);
                var sql = provider.BuildSql();
                if (node.GetStartExpression() != null && ((QueryBlock)node).GetEndExpression() != null)
                {
                    // With both expressions present, OFFSET takes EndPosition() and FETCH FIRST
                    // takes StartPosition(); for example, end 20 and start 10 give "... OFFSET 20
                    // ROWS FETCH FIRST 10 ROWS ONLY".
                    result = StringUtil.Format("{0} OFFSET {1} ROWS FETCH FIRST {2} ROWS ONLY", sql, node.EndPosition().ToString(), node.StartPosition().ToString());
                }
                else
                {
                    if (node.GetStartExpression() != null)
                    {
                        // With only a start expression, StartPosition() becomes the FETCH FIRST
                        // row count and no OFFSET is written.
                        result = StringUtil.Format("{0} FETCH FIRST {1} ROWS ONLY", sql, node.StartPosition().ToString());
                    }
                    else
                    {
                        if (((QueryBlock)node).GetEndExpression() != null)
                        {
                            // With only an end expression, EndPosition() becomes the OFFSET and no
                            // FETCH limit is added.
                            result = StringUtil.Format("{0} OFFSET {1} ROWS", sql, node.EndPosition().ToString());
                        }
                        else
                        {
                            // Neither expression is present, so the driver's SQL is returned
                            // unchanged.
                            result = sql;
                        }
                    }
                }
            }
            else
            {
                result = base.BuildPagedQuery(statement);
            }

            return result;
        }

        /// <summary>
        /// These readers use the ODBC catalog-function column names: PROCEDURE_CAT for procedures,
        /// TABLE_CAT and TABLE_SCHEM for tables.
        /// </summary>
        protected internal override string ReadProcedureCatalog(SchemaTable row)
        {
            string catalogName =
                row.GetString("PROCEDURE_CAT");
            return catalogName;
        }

        protected internal override string ReadTableCatalog(SchemaTable row)
        {
            string catalogName =
                row.GetString("TABLE_CAT");
            return catalogName;
        }

        protected internal override string ReadTableSchema(SchemaTable row)
        {
            string schemaName =
                row.GetString("TABLE_SCHEM");
            return schemaName;
        }

        // Filter system procedures
        protected internal override ProcedureInfo ReadProcedure(SchemaTable row, string catalog, string schema)
        {
            string schemaName =
                row.GetString("PROCEDURE_SCHEM", schema);
            // Returns null instead of a ProcedureInfo when StringUtil.ContainsItem matches "sys"
            // against the schema, which falls back to the schema argument.
            if (StringUtil.ContainsItem("sys", schemaName))
            {
                return
                    null;
            }
            string procedureName =
                row.GetString("PROCEDURE_NAME");
            // The trimmed PROCEDURE_NAME loses its last two characters; for example, an
            // 8-character name keeps its first 6. A trimmed name shorter than two characters makes
            // Substring throw. The specific name is passed as null.
            ProcedureInfo procedure = new ProcedureInfo(
                catalog,
                schemaName,
                procedureName.Trim().Substring(0, procedureName.Trim().Length - 2),
                null,
                null,
                null)
                ;/*SpecificName は DB2i のみ取得可能で他の DB は未実装のためNULL を登録する。*/

            return procedure;
        }

        protected internal override ParameterInfo2 ReadProcedureParameter(SchemaTable row, string catalog, string schema, string procedureName)
        {
            string routineName =
                row.GetString("PROCEDURE_NAME");
            // The name is trimmed the same way as in ReadProcedure. This happens before the "sys"
            // check, so the trim also runs on rows that are then dropped.
            routineName =
                routineName.Trim().Substring(0, routineName.Trim().Length - 2);
            // Filter system procedures
            string schemaName =
                row.GetString("PROCEDURE_SCHEM", schema);
            if (StringUtil.ContainsItem("sys", schemaName))
            {
                return
                    null;
            }
            string parameterName =
                row.GetString("COLUMN_NAME");
            int dataType =
                GetDataTypeCode(row.GetString("TYPE_NAME"));
            int size =
                row.GetInt("COLUMN_SIZE");
            // Code 3 (bit, in GetDataTypeCode) is treated as boolean with size 1, before GetDigits
            // is computed.
            if (dataType == 3)
            {
                // boolean
                size = 1;
            }

            System.Int32 param_type =
                row.GetInt("COLUMN_TYPE");
            // COLUMN_TYPE 5 is remapped to direction 3, and the name loses its first character.
            // Direction 3 is what BuildCallSyntax turns into the leading "? = " return marker.
            if (param_type == 5)
            {
                // Result
                param_type = 3;
                parameterName =
                    parameterName.Substring(1);
            }

            int ordinal =
                row.GetInt("ORDINAL_POSITION");
            // The qualified name is built after the first-character trim, so it shows the
            // shortened parameter name.
            ParameterInfo2 parameter = new ParameterInfo2(
                ordinal,
                StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", catalog, schemaName, routineName, parameterName),
                catalog,
                schemaName,
                routineName,
                parameterName,
                param_type,
                dataType,
                size,
                PrecisionCalculator.GetDigits(dataType, size),
                row.GetInt("NUM_PREC_RADIX"),
                false,
                false,
                TransactionHelper.GetTypeName(dataType),
                null,
                null)
                ;

            return parameter;
        }

        protected internal override ColumnDefinition ReadColumn(SchemaTable row, ItemList2<string> keyColumns, string catalog, string schema, string tableName)
        {
            // The catalog, schema and table fall back to the method arguments when the ODBC row
            // leaves them empty.
            string catalogName =
                row.GetString("TABLE_CAT", catalog);
            string schemaName =
                row.GetString("TABLE_SCHEM", schema);
            string table =
                row.GetString("TABLE_NAME", tableName);
            string columnName =
                row.GetString("COLUMN_NAME");
            string typeName =
                row.GetString("TYPE_NAME");
            int dataType =
                GetDataTypeCode(typeName);
            // SS_IS_IDENTITY defaults to 0, so the column is an identity only when the driver
            // reports a positive value.
            bool isIdentity =
                row.GetInt("SS_IS_IDENTITY", 0) > 0;
            // COLUMN_SIZE defaults to 2000 when the driver omits it. Code 3 is then overridden to
            // 1, as in the other readers.
            int size =
                row.GetInt("COLUMN_SIZE", 2000);
            // The searchable flag is computed from the lowercase "data_type" column with the same
            // -99 argument the DB2 provider uses.
            string searchable =
                this.GetSearchableFlag(-99, row.GetString("data_type"));
            // Same alternating key/value layout as the DB2 reader, but only the "SystemDataType"
            // and "isSearchable" pairs, with the raw TYPE_NAME as the type value.
            ItemList2<string> properties =
                new ItemList2<string>();
            properties.Add("SystemDataType");
            properties.Add(typeName);
            properties.Add("isSearchable");
            properties.Add(searchable);
            if (dataType == 3)
            {
                // boolean
                size = 1;
            }
            // Read-only comes from ISREADONLY and the key flag from the primary-key list.
            // Nullability parses IS_NULLABLE with false as its default.
            ColumnDefinition column = new ColumnDefinition(
                row.GetInt("ORDINAL_POSITION"),
                catalogName,
                schemaName,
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
                isIdentity,
                null,
                null,
                properties);
            return column;
        }

        /// <summary>
        /// Builds the type catalog in a fixed order. There are nine entries for any server version
        /// (varchar up to 4000, bit, bigint, int, smallint, two floats, decimal, timestamp). A
        /// major version above 8 adds seven more (varchar max, binary, three varbinary, date,
        /// time), for 16 in all. A version of 8 or less adds two image and two datetime entries,
        /// for 13.
        /// </summary>
        protected internal override CookieCollection BuildTypeInfo()
        {
            CookieCollection typeInfos = new CookieCollection();
            int dbVer = 0;
            // If the server version cannot be read, the error is logged at detail level and dbVer
            // stays 0, so the pre-version-9 branches are taken.
            try
            {
                dbVer = this.GetServerInfo().MajorVersion;
            }
            catch (System.Exception ex)
            {
                this.WriteLogFormat(TransactionHelper.LogLevelDetail,
                    "[ODBC] Retrieveing server version is failed. Error:{0}",
                    StringUtil.GetExceptionMessage(ex));
            }

            /*
             * Type name : varchar(n) n <= 4000
             */
            TypeInfo temp01 = new TypeInfo();
            // The "{0}" in CreateFormat is where the value named by CreateParams ("length") goes;
            // for example, a length of 100 yields varchar(100).
            temp01.Name = "varchar";
            temp01.TypeCode = 16;
            temp01.ColumnSize = 4000;
            temp01.CreateFormat = "varchar({0})";
            temp01.CreateParams = "length";
            temp01.GenericTypeName = "VARCHAR";
            temp01.IsLong = false;
            temp01.IsSimple = true;
            temp01.DefaultPrecision = null;
            temp01.DefaultScale = null;
            typeInfos.Add(temp01);

            /*
             * Type name : varchar(n) n is max
             */
            if (dbVer > 8)
            {
                // Only on major version 9 and later: a second varchar entry under the same type
                // code 16, with Int32.MaxValue size, IsLong set and no length parameter.
                TypeInfo temp02 = new TypeInfo();
                temp02.Name = "varchar";
                temp02.TypeCode = 16;
                temp02.ColumnSize = System.Int32.MaxValue;
                temp02.CreateFormat = "varchar";
                temp02.CreateParams = "max length";
                temp02.GenericTypeName = "VARCHAR";
                temp02.IsLong = true;
                temp02.IsSimple = true;
                temp02.DefaultPrecision = null;
                temp02.DefaultScale = null;
                typeInfos.Add(temp02);
            }

            /*
             * Type name : bit
             */
            TypeInfo temp03 = new TypeInfo();
            // Bit uses type code 3, the code that the column and parameter readers treat as
            // boolean and force to size 1.
            temp03.Name = "bit";
            temp03.TypeCode = 3;
            temp03.ColumnSize = 1;
            temp03.CreateFormat = "bit";
            temp03.CreateParams = null;
            temp03.GenericTypeName = "BIT";
            temp03.IsLong = true;
            temp03.IsSimple = true;
            temp03.DefaultPrecision = null;
            temp03.DefaultScale = null;
            typeInfos.Add(temp03);

            /*
             * Type name : binary
             */
            if (dbVer > 8)
            {
                // Newer servers get four binary-family entries, all with type code 1. Two
                // varbinary-max entries differ only in GenericTypeName (BINARY and VARBINARY) and
                // NativeTypes.
                TypeInfo temp04 = new TypeInfo();
                temp04.Name = "binary";
                temp04.TypeCode = 1;
                temp04.ColumnSize = 8000;
                temp04.CreateFormat = "binary({0})";
                temp04.CreateParams = "length";
                temp04.GenericTypeName = "BINARY";
                temp04.IsLong = false;
                temp04.IsSimple = true;
                temp04.DefaultPrecision = null;
                temp04.DefaultScale = null;
                temp04.NativeTypes = new string[] {
                        "binary"
                    };
                typeInfos.Add(temp04);

                /*
                 * Type name : varbinary(n) n is max
                 */
                TypeInfo temp05 = new TypeInfo();
                temp05.Name = "varbinary";
                temp05.TypeCode = 1;
                temp05.ColumnSize = System.Int32.MaxValue;
                temp05.CreateFormat = "varbinary";
                temp05.CreateParams = "max length";
                temp05.GenericTypeName = "BINARY";
                temp05.IsLong = true;
                temp05.IsSimple = true;
                temp05.DefaultPrecision = null;
                temp05.DefaultScale = null;
                typeInfos.Add(temp05);

                /*
                 * Type name : varbinary(n) n <= 8000
                 */
                TypeInfo temp06 = new TypeInfo();
                temp06.Name = "varbinary";
                temp06.TypeCode = 1;
                temp06.ColumnSize = 8000;
                temp06.CreateFormat = "varbinary({0})";
                temp06.CreateParams = "length";
                temp06.GenericTypeName = "VARBINARY";
                temp06.IsLong = false;
                temp06.IsSimple = true;
                temp06.DefaultPrecision = null;
                temp06.DefaultScale = null;
                temp06.NativeTypes = new string[] { "image", "varbinary" };
                typeInfos.Add(temp06);

                /*
                 * Type name : varbinary(n) n is max
                 */
                TypeInfo temp07 = new TypeInfo();
                temp07.Name = "varbinary";
                temp07.TypeCode = 1;
                temp07.ColumnSize = System.Int32.MaxValue;
                temp07.CreateFormat = "varbinary";
                temp07.CreateParams = "max length";
                temp07.GenericTypeName = "VARBINARY";
                temp07.IsLong = true;
                temp07.IsSimple = true;
                temp07.DefaultPrecision = null;
                temp07.DefaultScale = null;
                temp07.NativeTypes = new string[] { "image", "varbinary" };
                typeInfos.Add(temp07);
            }
            else
            {
                // image
                TypeInfo temp08 = new TypeInfo();
                // Older servers use "image" for both generic names, BINARY and VARBINARY, with
                // unlimited size and no create parameters.
                temp08.Name = "image";
                temp08.TypeCode = 1;
                temp08.ColumnSize = System.Int32.MaxValue;
                temp08.CreateFormat = "image";
                temp08.CreateParams = null;
                temp08.GenericTypeName = "BINARY";
                temp08.IsLong = true;
                temp08.IsSimple = true;
                temp08.DefaultPrecision = null;
                temp08.DefaultScale = null;
                temp08.NativeTypes = new string[] { "image" };
                typeInfos.Add(temp08);

                // image
                TypeInfo temp09 = new TypeInfo();
                temp09.Name = "image";
                temp09.TypeCode = 1;
                temp09.ColumnSize = System.Int32.MaxValue;
                temp09.CreateFormat = "image";
                temp09.CreateParams = null;
                temp09.GenericTypeName = "VARBINARY";
                temp09.IsLong = true;
                temp09.IsSimple = true;
                temp09.DefaultPrecision = null;
                temp09.DefaultScale = null;
                temp09.NativeTypes = new string[] { "image" };
                typeInfos.Add(temp09);
            }

            /*
             * Type name : bigint
             */
            TypeInfo temp10 = new TypeInfo();
            // Integer types take the codes GetDataTypeCode returns: bigint 12, int 11, smallint
            // 10. ColumnSize holds their digit counts, 19, 10 and 5.
            temp10.Name = "bigint";
            temp10.TypeCode = 12;
            temp10.ColumnSize = 19;
            temp10.CreateFormat = "bigint";
            temp10.CreateParams = null;
            temp10.GenericTypeName = "BIGINT";
            temp10.IsLong = true;
            temp10.IsSimple = true;
            temp10.DefaultPrecision = null;
            temp10.DefaultScale = null;
            typeInfos.Add(temp10);

            /*
             * Type name : int
             */
            TypeInfo temp11 = new TypeInfo();
            temp11.Name = "int";
            temp11.TypeCode = 11;
            temp11.ColumnSize = 10;
            temp11.CreateFormat = "int";
            temp11.CreateParams = null;
            temp11.GenericTypeName = "INTEGER";
            temp11.IsLong = true;
            temp11.IsSimple = true;
            temp11.DefaultPrecision = null;
            temp11.DefaultScale = null;
            typeInfos.Add(temp11);

            /*
             * Type name : smallint
             */
            TypeInfo temp12 = new TypeInfo();
            temp12.Name = "smallint";
            temp12.TypeCode = 10;
            temp12.ColumnSize = 5;
            temp12.CreateFormat = "smallint";
            temp12.CreateParams = null;
            temp12.GenericTypeName = "SMALLINT";
            temp12.IsLong = true;
            temp12.IsSimple = true;
            temp12.DefaultPrecision = null;
            temp12.DefaultScale = null;
            typeInfos.Add(temp12);

            /*
             * Type name : float 
             */
            TypeInfo temp13 = new TypeInfo();
            // The two float entries share a name and are told apart by type code and size:
            // 15/FLOAT up to 24, and 8/DOUBLE up to 53.
            temp13.Name = "float";
            temp13.TypeCode = 15;
            temp13.ColumnSize = 24;
            temp13.CreateFormat = "float({0})";
            temp13.CreateParams = "precision";
            temp13.GenericTypeName = "FLOAT";
            temp13.IsLong = true;
            temp13.IsSimple = true;
            temp13.DefaultPrecision = null;
            temp13.DefaultScale = null;
            typeInfos.Add(temp13);

            /*
             * Type name : float(n) n>24
             */
            TypeInfo temp14 = new TypeInfo();
            temp14.Name = "float";
            temp14.TypeCode = 8;
            temp14.ColumnSize = 53;
            temp14.CreateFormat = "float({0})";
            temp14.CreateParams = "precision";
            temp14.GenericTypeName = "DOUBLE";
            temp14.IsLong = true;
            temp14.IsSimple = true;
            temp14.DefaultPrecision = null;
            temp14.DefaultScale = null;
            typeInfos.Add(temp14);

            /*
             * Type name : decimal
             */
            TypeInfo temp15 = new TypeInfo();
            // Decimal is the only entry with IsSimple false and with defaults, precision 38 and
            // scale 0. Its two placeholders are filled as precision and scale, as in
            // decimal(10,2).
            temp15.Name = "decimal";
            temp15.TypeCode = 7;
            temp15.ColumnSize = 38;
            temp15.CreateFormat = "decimal({0},{1})";
            temp15.CreateParams = "precision, scale";
            temp15.GenericTypeName = "DECIMAL";
            temp15.IsLong = true;
            temp15.IsSimple = false;
            temp15.DefaultPrecision = "38";
            temp15.DefaultScale = "0";
            typeInfos.Add(temp15);

            /*
             * Type name : datetime
             */
            if (dbVer > 8)
            {
                TypeInfo temp16 = new TypeInfo();
                // Newer servers have separate date (code 5) and time (code 17) types.
                temp16.Name = "date";
                temp16.TypeCode = 5;
                temp16.ColumnSize = 3;
                temp16.CreateFormat = "date";
                temp16.CreateParams = null;
                temp16.GenericTypeName = "DATE";
                temp16.IsLong = true;
                temp16.IsSimple = true;
                temp16.DefaultPrecision = null;
                temp16.DefaultScale = null;
                typeInfos.Add(temp16);

                TypeInfo temp17 = new TypeInfo();
                temp17.Name = "time";
                temp17.TypeCode = 17;
                temp17.ColumnSize = 5;
                temp17.CreateFormat = "time";
                temp17.CreateParams = null;
                temp17.GenericTypeName = "TIME";
                temp17.IsLong = true;
                temp17.IsSimple = true;
                temp17.DefaultPrecision = null;
                temp17.DefaultScale = null;
                typeInfos.Add(temp17);
            }
            else
            {
                TypeInfo temp18 = new TypeInfo();
                // Older servers map both code 5 and code 17 to datetime, keeping the DATE and TIME
                // generic names.
                temp18.Name = "datetime";
                temp18.TypeCode = 5;
                temp18.ColumnSize = 3;
                temp18.CreateFormat = "datetime";
                temp18.CreateParams = null;
                temp18.GenericTypeName = "DATE";
                temp18.IsLong = true;
                temp18.IsSimple = true;
                temp18.DefaultPrecision = null;
                temp18.DefaultScale = null;
                typeInfos.Add(temp18);

                TypeInfo temp19 = new TypeInfo();
                temp19.Name = "datetime";
                temp19.TypeCode = 17;
                temp19.ColumnSize = 5;
                temp19.CreateFormat = "datetime";
                temp19.CreateParams = null;
                temp19.GenericTypeName = "TIME";
                temp19.IsLong = true;
                temp19.IsSimple = true;
                temp19.DefaultPrecision = null;
                temp19.DefaultScale = null;
                typeInfos.Add(temp19);
            }

            /*
             * Type name : timestamp
             */
            TypeInfo temp20 = new TypeInfo();
            // Timestamp (code 6) is registered for every server version.
            temp20.Name = "timestamp";
            temp20.TypeCode = 6;
            temp20.ColumnSize = 8;
            temp20.CreateFormat = "timestamp";
            temp20.CreateParams = null;
            temp20.GenericTypeName = "TIMESTAMP";
            temp20.IsLong = true;
            temp20.IsSimple = true;
            temp20.DefaultPrecision = null;
            temp20.DefaultScale = null;
            typeInfos.Add(temp20);

            return typeInfos;
        }

        /// <summary>
        /// Produces an ODBC call escape. For example, a procedure "p" with two input parameters and
        /// one of direction 3 yields "{? = CALL p(?,?)}".
        /// </summary>
        protected internal override string BuildCallSyntax(string procedureName, CommandParameterList parameters)
        {
            string callText = null;
            string lowered = StringUtil.ToLowerText(
                procedureName.Trim());
            // The text is lowercased only for this test. A name already starting with "?" or
            // "call" is used verbatim, but it is still wrapped in braces.
            if (!lowered.StartsWith("?") && !lowered.StartsWith("call"))
            {
                string returnMarker =
                    "";
                string argumentMarkers =
                    "";
                if (parameters != null)
                {
                    for (int index = 0; index < parameters.GetCount(); index++)
                    {
                        // Any parameter with direction 3 sets the single return marker. Every
                        // other parameter adds one "?," to the argument list.
                        if (parameters.GetAt(index).GetDirection() == 3)
                        {
                            returnMarker =
                                    "? = "
                                ;
                        }
                        else
                        {
                            argumentMarkers +=
                                    "?,"
                                ;
                        }
                    }

                    if (!StringUtil.IsBlank(argumentMarkers))
                    {
                        // Mid is given start 0 and one less than the length, which drops the
                        // trailing comma, so "?,?," becomes "(?,?)". With no non-return parameters
                        // the list stays blank and no parentheses are added.
                        argumentMarkers =
                                "(" + StringHelper.Mid(argumentMarkers, (0), argumentMarkers.Length - 1) + ")"
                            ;
                    }
                }

                // The procedure name is appended exactly as given, with no trim, and directly
                // followed by the parenthesised markers.
                callText =
                        returnMarker + "CALL " + procedureName + argumentMarkers
                    ;
            }
            else
            {
                callText =
                        procedureName
                    ;
            }

            string result =
                    "{" + callText + "}"
                ;
            return result;
        }

        public override string ProviderId()
        {
            return "ODBC";
        }

        protected internal override string GetSchemaFilter(KeyedStore<string, string> properties)
        {
            return
                null
                ;
        }

        protected internal override SqlBuilder CreateQueryBuilder(string sql, string options, KeyedStore<string, string> properties)
        {
            // Query text for ODBC is shaped by OdbcQueryBuilder; the options and properties
            // arguments are not used.
            return
                new OdbcQueryBuilder(
            sql);
        }

        protected internal override SchemaOptions CreateOptions()
        {
            // The SchemaOptions are bound to this provider, with both flags false.
            SchemaOptions options =
                    new SchemaOptions(
                this, false, false)
                ;
            return options;
        }

        /// <summary>
        /// Values pass through unchanged; x and y are not used.
        /// </summary>
        public override object NormalizeValue(object value, int x, int y)
        {
            object result =
                value;

            return result;
        }

        /// <summary>
        /// Tests run in a fixed order and the first match wins, so the order decides the code. A
        /// name starting with "varchar" gives 16 before any other test. Each result matches a
        /// TypeCode registered in BuildTypeInfo, and a name that matches no test also falls back to
        /// 16.
        /// </summary>
        protected internal override int GetDataTypeCode(string typeName)
        {
            int ts;
            if (StringUtil.StartsWithText(typeName, "varchar", true))
            {
                ts = 16;
            }
            else
            {
                if (StringUtil.ContainsItem("decimal", typeName))
                {
                    ts = (7);
                }
                else
                {
                    if (StringUtil.ContainsItem("date", typeName))
                    {
                        ts = (5);
                    }
                    else
                    {
                        if (StringUtil.ContainsItem("time", typeName))
                        {
                            ts = (17);
                        }
                        else
                        {
                            if (StringUtil.ContainsItem("timestamp", typeName))
                            {
                                ts = (6);
                            }
                            else
                            {
                                if (StringUtil.ContainsItem("binary", typeName) || StringUtil.ContainsItem("container", typeName))
                                {
                                    ts = (1);
                                }
                                else
                                {
                                    if (StringUtil.ContainsItem("int", typeName))
                                    {
                                        ts = (11);
                                    }
                                    else
                                    {
                                        if (StringUtil.ContainsItem("bigint", typeName))
                                        {
                                            ts = (12);
                                        }
                                        else
                                        {
                                            if (StringUtil.ContainsItem("bit", typeName))
                                            {
                                                ts = (3);
                                            }
                                            else
                                            {
                                                ts = (16);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ts;
        }

        public static bool IsOdbcProvider(string providerName)
        {
            // True only for a non-blank name that StringUtil.EqualsText matches to
            // "System.Data.Odbc".
            return !StringUtil.IsBlank(providerName) && StringUtil.EqualsText(providerName, "System.Data.Odbc");
        }

        public override MetadataCache ConfigureParameters()
        {
            MetadataCache settings =
                base.ConfigureParameters();

            // Parameters are positional "?" markers with no names, and identifiers are left
            // unquoted. This matches the "?" markers BuildCallSyntax writes.
            settings.SetParameterMarker("?");

            settings.SetNamedParameters(false);

            settings.SetQuoteIdentifiers(false);

            return settings;
        }
    }
}
