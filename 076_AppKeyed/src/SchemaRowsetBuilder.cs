/*
 * Builds schema rowsets in memory from metadata read through a ConnectionInfo, and runs a
 * statement-backed rowset through an IProcedureHost. The rowsets cover tables, foreign keys,
 * columns, provider types and table info. Most builders that take restrictions first turn the
 * RestrictionItem array into filter values: by position when a restriction has no name, or by a
 * case-insensitive match against the static parameter-name fields. They then query the connection,
 * append positional ValueList rows, and wrap the RowsetQueries.GetColumns column list and those
 * rows in a SchemaRowReader. The private helpers BuildTableRows, BuildTableInfoRows and
 * BuildColumnRows produce the rows, using MapDataType and GetColumnFlags for column codes. Query
 * failures are rethrown as DatabaseException with code 20.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace App.Keyed
{
    /// <summary>
    /// All members are static and none is written inside this class, so builders share no per-call
    /// state. Each builder reads only the connection, context and restrictions passed in, plus the
    /// static name fields, type codes and the ProviderTypes table.
    /// </summary>
    internal sealed class SchemaRowsetBuilder
    {
        /// <summary>
        /// Procedure and parameter names. Parameter names are the keys for named restrictions,
        /// compared through TextComparer.EqualsIgnoreCase, and procedure names appear in the
        /// missing-parameter error messages. They are mutable public statics, so assigning one
        /// changes matching for every builder that reads it.
        /// </summary>
        public static string TablesRowsetProcedure = "sp_tables_rowset";
        public static string TableNameParameter = "@table_name";
        public static string TableSchemaParameter = "@table_schema";
        public static string TableTypeParameter = "@table_type";
        public static string TablesRowset2Procedure = "sp_tables_rowset2";
        public static string TableSchemaFilter = "@table_schema";
        public static string TableTypeFilter = "@table_type";
        /// <summary>
        /// BuildForeignKeysRowset matches named restrictions against the ForeignKeyTable*Parameter
        /// and PrimaryKeyTable*Parameter fields. BuildReferencingKeysRowset matches against the
        /// *Filter fields and PrimaryKeyTableCatalogParameter. BuildKeyConstraintsRowset matches
        /// against ForeignKeyCatalogParameter, ForeignKeyTableSchemaArgument,
        /// PrimaryKeyCatalogParameter and PrimaryKeySchemaParameter.
        /// </summary>
        public static string ForeignKeysRowsetProcedure = "sp_foreign_keys_rowset";
        public static string PrimaryKeyTableNameParameter = "@pk_table_name";
        public static string PrimaryKeyTableSchemaParameter = "@pk_table_schema";
        public static string ForeignKeyTableNameParameter = "@foreignkey_tab_name";
        public static string ForeignKeyTableSchemaParameter = "@foreignkey_tab_schema";
        public static string ForeignKeyTableCatalogParameter = "@foreignkey_tab_catalog";
        public static string ForeignKeysRowset2Procedure = "sp_foreign_keys_rowset2";
        public static string ForeignKeysRowsetNumberedProcedure = "sp_foreign_keys_rowset;2";
        public static string ForeignKeyTableNameFilter = "@foreignkey_tab_name";
        public static string ForeignKeyTableSchemaFilter = "@foreignkey_tab_schema";
        public static string PrimaryKeyTableNameFilter = "@pk_table_name";
        public static string PrimaryKeyTableSchemaFilter = "@pk_table_schema";
        public static string PrimaryKeyTableCatalogParameter = "@pk_table_catalog";
        public static string ForeignKeysRowset3Procedure = "sp_foreign_keys_rowset3";
        public static string ForeignKeysRowsetNumbered3Procedure = "sp_foreign_keys_rowset;3";
        public static string ForeignKeyTableSchemaArgument = "@foreignkey_tab_schema";
        public static string ForeignKeyCatalogParameter = "@foreignkey_tab_catalog";
        public static string PrimaryKeySchemaParameter = "@pk_table_schema";
        public static string PrimaryKeyCatalogParameter = "@pk_table_catalog";
        public static string CatalogsRowset2Procedure = "sp_catalogs_rowset2";
        public static string TablesInfo90Procedure = "sp_tables_info_90_rowset";
        public static string TablesInfo90Rowset64Procedure = "sp_tables_info_90_rowset_64";
        public static string TableNameFilter = "@table_name";
        public static string TableSchemaInfoParameter = "@table_schema";
        public static string TableTypeInfoParameter = "@table_type";
        public static string IndexesRowsetProcedure = "sp_indexes_100_rowset";
        public static string IndexesRowset2Procedure = "sp_indexes_100_rowset2";
        public static string ColumnsRowsetProcedure = "sp_columns_100_rowset";
        /// <summary>
        /// Named keys for the two column builders. ColumnsRowsetProcedure and
        /// ColumnsTableNameParameter also form the message when BuildColumnsRowset gets no table
        /// name.
        /// </summary>
        public static string ColumnsTableNameParameter = "@table_name";
        public static string ColumnsTableSchemaParameter = "@table_schema";
        public static string ColumnNameParameter = "@column_name";
        public static string ColumnsRowset2Procedure = "sp_columns_100_rowset2";
        public static string TableStatisticsRowsetProcedure = "sp_table_statistics2_rowset";
        public static string ProviderTypesRowsetProcedure = "sp_provider_types_100_rowset";
        /// <summary>
        /// The only restriction names BuildDataTypesRowset reads; it ignores unnamed restrictions
        /// entirely.
        /// </summary>
        public static string DataTypeParameter = "@data_type";
        public static string BestMatchParameter = "@best_match";
        public static string CheckConstraintsRowsetProcedure = "sp_check_constbytable_rowset";
        public static string CheckConstraintTableNameParameter = "@table_name";
        public static string CheckConstraintTableSchemaParameter = "@table_schema";
        public static string ConstraintNameParameter = "@constraint_name";
        public static string ConstraintSchemaParameter = "@constraint_schema";
        public static string ResetConnectionProcedure = "sp_reset_connection";
        public static string GetSchemaLockProcedure = "sp_getschemalock";
        public static string ReleaseSchemaLockProcedure = "sp_releaseschemalock";
        /// <summary>
        /// Property keys passed to ColumnInfo.GetProperty to read the table and column that a
        /// foreign-key column refers to. The key builders use them for the referenced side of each
        /// row and for the generated PK_ and FK_ names.
        /// </summary>
        public static string ReferencedTableNameColumn = "ReferencedTableName";
        public static string ReferencedColumnNameColumn = "ReferencedColumnName";
        public static string ExecuteSqlProcedure = "sp_executesql";
        /// <summary>
        /// Codes written into the data-type position of column rows. BuildColumnRows compares
        /// against them to pick length, precision, scale, collation and locale values. MapDataType
        /// returns only these eight codes, so each branch there can rely on one of them.
        /// </summary>
        private static int WStrType = 130;
        private static int Int32Type = 3;
        private static int Int64Type = 20;
        private static int BoolType = 11;
        private static int SingleType = 4;
        private static int DoubleType = 5;
        private static int NumericType = 131;
        private static int TimestampType = 135;
        /// <summary>
        /// Fixed precisions written for Int32Type and Int64Type columns, and the fixed scale
        /// written for each TimestampType column whatever the column's own metadata says.
        /// </summary>
        private static int Int32Precision = 10;
        private static int Int64Precision = 19;
        private static int TimestampScale = 3;
        /// <summary>
        /// Twelve provider-type entries served by BuildDataTypesRowset, which calls ToValueList on
        /// each selected entry per request. The array is static, so it is built once when the class
        /// initializes and shared by every call.
        /// </summary>
        private static HandshakePacket[] ProviderTypes = new HandshakePacket[12]
        {
      new HandshakePacket("nvarchar", SchemaRowsetBuilder.WStrType, 4000, "N'", "'", "max length", 1, 0, 4, -1, 0, 0, "nvarchar", -1, -1, (string) null, (string) null, (string) null, 0, 1, 0),
      new HandshakePacket("int", SchemaRowsetBuilder.Int32Type, 10, (string) null, (string) null, (string) null, 1, 0, 3, 0, 1, 1, "int", -1, -1, (string) null, (string) null, (string) null, 0, 1, 1),
      new HandshakePacket("bigint", SchemaRowsetBuilder.Int64Type, 19, (string) null, (string) null, (string) null, 1, 0, 3, 0, 1, 1, "bigint", -1, -1, (string) null, (string) null, (string) null, 0, 1, 1),
      new HandshakePacket("bit", SchemaRowsetBuilder.BoolType, 1, (string) null, (string) null, (string) null, 1, 0, 3, -1, 0, 0, "bit", -1, -1, (string) null, (string) null, (string) null, 0, 1, 1),
      new HandshakePacket("real", SchemaRowsetBuilder.SingleType, 7, (string) null, (string) null, (string) null, 1, 0, 3, 0, 0, 0, "real", -1, -1, (string) null, (string) null, (string) null, 0, 1, 1),
      new HandshakePacket("float", SchemaRowsetBuilder.DoubleType, 15, (string) null, (string) null, (string) null, 1, 0, 3, 0, 0, 0, "real", -1, -1, (string) null, (string) null, (string) null, 0, 1, 1),
      new HandshakePacket("decimal", SchemaRowsetBuilder.NumericType, 38, (string) null, (string) null, "precision,scale", 1, 0, 3, 0, 1, 1, "decimal", 0, 38, (string) null, (string) null, (string) null, 0, 0, 1),
      new HandshakePacket("numeric", SchemaRowsetBuilder.NumericType, 38, (string) null, (string) null, "precision,scale", 1, 0, 3, 0, 1, 1, "numeric", 0, 38, (string) null, (string) null, (string) null, 0, 1, 1),
      new HandshakePacket("date", SchemaRowsetBuilder.TimestampType, 10, "'", "'", (string) null, 1, 0, 4, -1, 0, 0, "date", -1, -1, (string) null, (string) null, (string) null, 0, 0, 1),
      new HandshakePacket("samlldatetime", SchemaRowsetBuilder.TimestampType, 16, "'", "'", (string) null, 1, 0, 4, -1, 0, 0, "samlldatetime", -1, -1, (string) null, (string) null, (string) null, 0, 0, 1),
      new HandshakePacket("datetime2", SchemaRowsetBuilder.TimestampType, 27, "'", "'", "scale", 1, 0, 4, -1, 0, 0, "datetime2", 0, 7, (string) null, (string) null, (string) null, 0, 1, 1),
      new HandshakePacket("datetime", SchemaRowsetBuilder.TimestampType, 23, "'", "'", (string) null, 1, 0, 4, -1, 0, 0, "datetime", -1, -1, (string) null, (string) null, (string) null, 0, 0, 1)
        };

        public static IRowsetResult BuildTablesRowset(ConnectionInfo connection, RestrictionItem[] restrictions, DateTime timestamp, ConnectionContext context)
        {
            // Null means no restriction on that field; a later restriction for the same field
            // overwrites an earlier one.
            string schema = (string)null;
            string tableType = (string)null;
            // restrictions must not be null, because its Length is read directly. Each value is
            // cast to string here, before the try in CollectTables, so a non-string value throws
            // InvalidCastException that is not wrapped as DatabaseException.
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                // Unnamed entries are positional: index 0 is the schema and index 1 the table
                // type. Unnamed entries past index 1, and names matching no field, are skipped.
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        schema = (string)restrictions[index].Value;
                    else if (index == 1)
                        tableType = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableSchemaFilter))
                    schema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableTypeFilter))
                    tableType = (string)restrictions[index].Value;
            }
            // The table name is passed as null, so CollectTables applies no name filter. The
            // catalog label always comes from the connection context, never from a restriction.
            return SchemaRowsetBuilder.CollectTables(connection, context.GetCatalog(), (string)null, schema, tableType, timestamp);
        }

        public static IRowsetResult BuildTableInfoRowset(ConnectionInfo connection, RestrictionItem[] restrictions, DateTime timestamp, ConnectionContext context)
        {
            string tableName = (string)null;
            string schema = (string)null;
            string tableType = (string)null;
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        tableName = (string)restrictions[index].Value;
                    else if (index == 1)
                        schema = (string)restrictions[index].Value;
                    else if (index == 2)
                        tableType = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableNameParameter))
                    tableName = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableSchemaParameter))
                    schema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableTypeParameter))
                    tableType = (string)restrictions[index].Value;
            }
            return SchemaRowsetBuilder.CollectTables(connection, context.GetCatalog(), tableName, schema, tableType, timestamp);
        }

        /// <summary>
        /// Shared by both table builders. A null tableType queries tables and views, and "table" or
        /// "view" in any case queries only that kind. Any other text leaves both lists empty,
        /// giving a rowset with columns but no rows. When the connection reports more than one
        /// schema, each is queried separately; otherwise one query runs with a null schema.
        /// </summary>
        private static IRowsetResult CollectTables(ConnectionInfo connection, string catalog, string tableName, string schema, string tableType, DateTime timestamp)
        {
            try
            {
                // Column list for the tables rowset. The nine positional values BuildTableRows
                // writes per row must line up with it.
                ValueList columns = RowsetQueries.GetColumns(RowsetQueries.TablesSchema, null);
                ValueList rows = new ValueList();
                // Tables and views are gathered in separate lists so they can be concatenated in a
                // fixed order at the end.
                ValueList tables = new ValueList();
                ValueList views = new ValueList();
                // Fetched once and used by every branch. A null or single-entry result takes the
                // single-query path.
                QueryPart[] schemas = connection.GetSchemas(null);
                if (tableType == null)
                {
                    // Multi-schema path. A failure for one schema is swallowed so the remaining
                    // schemas still contribute rows.
                    if (schemas != null && schemas.Length > 1)
                    {
                        foreach (QueryPart part in schemas)
                        {
                            // The row label is the requested schema when one is given, else the
                            // name of the schema being queried. The query itself uses the part's
                            // name in every case.
                            string schemaName = schema;
                            if (StringSplitter.IsNullOrEmpty(schemaName))
                                schemaName = part.GetName();
                            try
                            {
                                // Tables and views sit in separate try blocks, so a failing view
                                // query does not drop tables already added for the same schema.
                                tables.AddRange(SchemaRowsetBuilder.BuildTableRows(connection.GetTables(null, part.GetName(), tableName), catalog, schemaName, timestamp));
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                views.AddRange(SchemaRowsetBuilder.BuildTableRows(connection.GetViews((string)null, part.GetName(), tableName), catalog, schemaName, timestamp));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        // Single-query path. An empty schema restriction falls back to the
                        // connection's default schema, which is used only as the row label because
                        // GetTables receives a null schema.
                        string schemaName = schema;
                        if (StringSplitter.IsNullOrEmpty(schemaName))
                            schemaName = connection.GetDefaultSchema();
                        // Assignment replaces the empty lists created above instead of appending.
                        // Failures here are not swallowed and reach the outer catch.
                        tables = SchemaRowsetBuilder.BuildTableRows(connection.GetTables(null, null, tableName), catalog, schemaName, timestamp);
                        views = SchemaRowsetBuilder.BuildTableRows(connection.GetViews((string)null, (string)null, tableName), catalog, schemaName, timestamp);
                    }
                }
                else if (TextComparer.EqualsIgnoreCase(tableType, "table"))
                {
                    if (schemas != null && schemas.Length > 1)
                    {
                        foreach (QueryPart part in schemas)
                        {
                            string schemaName = schema;
                            if (StringSplitter.IsNullOrEmpty(schemaName))
                                schemaName = part.GetName();
                            try
                            {
                                tables.AddRange(SchemaRowsetBuilder.BuildTableRows(connection.GetTables(null, part.GetName(), tableName), catalog, schemaName, timestamp));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        string schemaName = schema;
                        if (StringSplitter.IsNullOrEmpty(schemaName))
                            schemaName = connection.GetDefaultSchema();
                        tables = SchemaRowsetBuilder.BuildTableRows(connection.GetTables(null, null, tableName), catalog, schemaName, timestamp);
                    }
                }
                else if (TextComparer.EqualsIgnoreCase(tableType, "view"))
                {
                    if (schemas != null && schemas.Length > 1)
                    {
                        foreach (QueryPart part in schemas)
                        {
                            string schemaName = schema;
                            if (StringSplitter.IsNullOrEmpty(schemaName))
                                schemaName = part.GetName();
                            try
                            {
                                views.AddRange(SchemaRowsetBuilder.BuildTableRows(connection.GetViews((string)null, part.GetName(), tableName), catalog, schemaName, timestamp));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        string schemaName = schema;
                        if (StringSplitter.IsNullOrEmpty(schemaName))
                            schemaName = connection.GetDefaultSchema();
                        views = SchemaRowsetBuilder.BuildTableRows(connection.GetViews((string)null, (string)null, tableName), catalog, schemaName, timestamp);
                    }
                }
                // Views come before tables. Within each group, rows keep the order in which
                // schemas were iterated and the connection returned them.
                rows.AddRange(views);
                rows.AddRange(tables);
                return new SchemaRowReader(columns, rows);
            }
            catch (Exception ex)
            {
                // Failures outside the per-schema catches are rethrown with code 20, carrying
                // ExceptionFormatter's rendering of the original exception.
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
        }

        /// <summary>
        /// Lists foreign keys that reference one required primary table. Positions 0 to 4 are
        /// primary table name, primary schema, foreign table name, foreign schema and foreign
        /// catalog; the named forms are matched too. A given foreign table name narrows which
        /// tables are scanned; a null one scans every table GetTables returns.
        /// </summary>
        public static IRowsetResult BuildForeignKeysRowset(ConnectionInfo connection, RestrictionItem[] restrictions, ConnectionContext context)
        {
            string primaryTableName = (string)null;
            string primarySchema = (string)null;
            string foreignTableName = (string)null;
            string foreignSchema = (string)null;
            string foreignCatalog = (string)null;
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        primaryTableName = (string)restrictions[index].Value;
                    else if (index == 1)
                        primarySchema = (string)restrictions[index].Value;
                    else if (index == 2)
                        foreignTableName = (string)restrictions[index].Value;
                    else if (index == 3)
                        foreignSchema = (string)restrictions[index].Value;
                    else if (index == 4)
                        foreignCatalog = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ForeignKeyTableNameParameter))
                    foreignTableName = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ForeignKeyTableSchemaParameter))
                    foreignSchema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ForeignKeyTableCatalogParameter))
                    foreignCatalog = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.PrimaryKeyTableSchemaParameter))
                    primarySchema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.PrimaryKeyTableNameParameter))
                    primaryTableName = (string)restrictions[index].Value;
            }
            // The primary table name is mandatory. An empty one fails before any query, with a
            // missing-parameter message built from ForeignKeysRowsetProcedure and
            // PrimaryKeyTableNameParameter.
            if (StringSplitter.IsNullOrEmpty(primaryTableName))
                throw new DatabaseException(20, ErrorMessages.MissingParameter(SchemaRowsetBuilder.ForeignKeysRowsetProcedure, SchemaRowsetBuilder.PrimaryKeyTableNameParameter));
            try
            {
                ValueList columns = RowsetQueries.GetColumns(RowsetQueries.ForeignKeysSchema, null);
                ValueList rows = new ValueList();
                // Tables are listed with null catalog and schema. Each listed table then costs one
                // GetForeignKeys call, also without a schema.
                ColumnCollection tables = connection.GetTables(null, null, foreignTableName);
                for (int tableIndex = 0; tableIndex < tables.Count(); ++tableIndex)
                {
                    string tableName = tables.Get(tableIndex).GetName();
                    ForeignKeyCollection keys = connection.GetForeignKeys((string)null, (string)null, tableName);
                    for (int keyIndex = 0; keyIndex < keys.Count(); ++keyIndex)
                    {
                        ColumnInfo column = keys.Get(keyIndex);
                        // Only entries reporting a non-empty foreign key produce rows; the rest of
                        // the collection is passed over.
                        if (!StringSplitter.IsNullOrEmpty(column.GetForeignKey()))
                        {
                            ValueList row = new ValueList();
                            // The row is started before the match test below, but it is added to
                            // the result only when the referenced table matches. Rows for other
                            // targets are dropped.
                            row.Add((object)context.GetCatalog());
                            row.Add((object)column.GetSchema());
                            string referencedTable = column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn);
                            // Case-insensitive comparison with the required name: primary "orders"
                            // matches a key whose referenced table is "Orders".
                            if (TextComparer.EqualsIgnoreCase(referencedTable, primaryTableName))
                            {
                                // Values are positional, eighteen in all. First come the
                                // referenced table and column and two nulls. Then the catalog,
                                // schema, table and column of the referencing entry, two nulls,
                                // the constant 1, two "NO ACTION" strings, the two generated names
                                // and 3. The catalog and schema are the same values on both sides.
                                row.Add((object)referencedTable);
                                row.Add((object)column.GetProperty(SchemaRowsetBuilder.ReferencedColumnNameColumn));
                                row.Add((object)null);
                                row.Add((object)null);
                                row.Add((object)context.GetCatalog());
                                row.Add((object)column.GetSchema());
                                row.Add((object)column.GetTableName());
                                row.Add((object)column.GetColumnName());
                                row.Add((object)null);
                                row.Add((object)null);
                                row.Add((object)1);
                                row.Add((object)"NO ACTION");
                                row.Add((object)"NO ACTION");
                                // Key names are built rather than read. For column OrderId in
                                // table Lines referencing Orders.Id, they are PK_Orders_Id and
                                // FK_Lines_Orders_OrderId. A null property concatenates as empty
                                // text, so a missing referenced table gives PK__Id.
                                string primaryKeyName = "PK_" + column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn) + "_" + column.GetProperty(SchemaRowsetBuilder.ReferencedColumnNameColumn);
                                string foreignKeyName = "FK_" + column.GetTableName() + "_" + column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn) + "_" + column.GetColumnName();
                                row.Add((object)primaryKeyName);
                                row.Add((object)foreignKeyName);
                                row.Add((object)3);
                                rows.Add((object)row);
                            }
                        }
                    }
                }
                // If no key matches, the rowset still carries its columns, with zero rows.
                return new SchemaRowReader(columns, rows);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
        }

        /// <summary>
        /// Lists foreign keys for the sp_foreign_keys_rowset2 form. The required foreign-table name
        /// selects the table whose keys are fetched.
        /// </summary>
        public static IRowsetResult BuildReferencingKeysRowset(ConnectionInfo connection, RestrictionItem[] restrictions, ConnectionContext context)
        {
            string foreignTableName = (string)null;
            string foreignSchema = (string)null;
            string primaryTableName = (string)null;
            string primarySchema = (string)null;
            string primaryCatalog = (string)null;
            // Positions 0 to 4 here are foreign table name, foreign schema, primary table name,
            // primary schema and primary catalog: the primary and foreign pairs swap places
            // compared with BuildForeignKeysRowset.
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        foreignTableName = (string)restrictions[index].Value;
                    else if (index == 1)
                        foreignSchema = (string)restrictions[index].Value;
                    else if (index == 2)
                        primaryTableName = (string)restrictions[index].Value;
                    else if (index == 3)
                        primarySchema = (string)restrictions[index].Value;
                    else if (index == 4)
                        primaryCatalog = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ForeignKeyTableNameFilter))
                    foreignTableName = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ForeignKeyTableSchemaFilter))
                    foreignSchema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.PrimaryKeyTableNameFilter))
                    primaryTableName = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.PrimaryKeyTableSchemaFilter))
                    primarySchema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.PrimaryKeyTableCatalogParameter))
                    primaryCatalog = (string)restrictions[index].Value;
            }
            // Here the foreign table, not the primary table, is mandatory. The message is built
            // from ForeignKeysRowset2Procedure and ForeignKeyTableNameFilter.
            if (StringSplitter.IsNullOrEmpty(foreignTableName))
                throw new DatabaseException(20, ErrorMessages.MissingParameter(SchemaRowsetBuilder.ForeignKeysRowset2Procedure, SchemaRowsetBuilder.ForeignKeyTableNameFilter));
            try
            {
                ValueList columns = RowsetQueries.GetColumns(RowsetQueries.ForeignKeysSchema, null);
                ValueList rows = new ValueList();
                // A single GetForeignKeys call for the named table, with no table listing first.
                // The name is passed through unchanged, so how it matches is decided by the
                // connection.
                ForeignKeyCollection keys = connection.GetForeignKeys((string)null, (string)null, foreignTableName);
                for (int index = 0; index < keys.Count(); ++index)
                {
                    ColumnInfo column = keys.Get(index);
                    string foreignKey = column.GetForeignKey();
                    if (!StringSplitter.IsNullOrEmpty(foreignKey))
                    {
                        // Same eighteen positional values and generated names as in
                        // BuildForeignKeysRowset. The row is complete before the filter below
                        // decides whether to keep it.
                        ValueList row = new ValueList();
                        row.Add((object)context.GetCatalog());
                        row.Add((object)column.GetSchema());
                        row.Add((object)column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn));
                        row.Add((object)column.GetProperty(SchemaRowsetBuilder.ReferencedColumnNameColumn));
                        row.Add((object)null);
                        row.Add((object)null);
                        row.Add((object)context.GetCatalog());
                        row.Add((object)column.GetSchema());
                        row.Add((object)column.GetTableName());
                        row.Add((object)column.GetColumnName());
                        row.Add((object)null);
                        row.Add((object)null);
                        row.Add((object)1);
                        row.Add((object)"NO ACTION");
                        row.Add((object)"NO ACTION");
                        string primaryKeyName = "PK_" + column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn) + "_" + column.GetProperty(SchemaRowsetBuilder.ReferencedColumnNameColumn);
                        string foreignKeyName = "FK_" + column.GetTableName() + "_" + column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn) + "_" + column.GetColumnName();
                        row.Add((object)primaryKeyName);
                        row.Add((object)foreignKeyName);
                        row.Add((object)3);
                        string referencedTable = column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn);
                        // The referenced-table filter applies only when a primary table name was
                        // given. Without one, every key found is returned.
                        if (StringSplitter.IsNullOrEmpty(primaryTableName))
                            rows.Add((object)row);
                        else if (TextComparer.EqualsIgnoreCase(referencedTable, primaryTableName))
                            rows.Add((object)row);
                    }
                }
                // Empty when the table has no foreign keys or none of them references the
                // requested primary table.
                return new SchemaRowReader(columns, rows);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
        }

        /// <summary>
        /// Lists the foreign keys of every table and view in the connection, using the same
        /// eighteen-value row as the other key builders. Positions 0 to 3 are primary schema,
        /// primary catalog, foreign schema and foreign catalog, also accepted by name. No table
        /// name is required, and the loop below emits each key it finds without a filter.
        /// </summary>
        public static IRowsetResult BuildKeyConstraintsRowset(ConnectionInfo connection, RestrictionItem[] restrictions, ConnectionContext context)
        {
            string primarySchema = (string)null;
            string primaryCatalog = (string)null;
            string foreignSchema = (string)null;
            string foreignCatalog = (string)null;
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        primarySchema = (string)restrictions[index].Value;
                    else if (index == 1)
                        primaryCatalog = (string)restrictions[index].Value;
                    else if (index == 2)
                        foreignSchema = (string)restrictions[index].Value;
                    else if (index == 3)
                        foreignCatalog = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ForeignKeyCatalogParameter))
                    foreignCatalog = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ForeignKeyTableSchemaArgument))
                    foreignSchema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.PrimaryKeyCatalogParameter))
                    primaryCatalog = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.PrimaryKeySchemaParameter))
                    primarySchema = (string)restrictions[index].Value;
            }
            try
            {
                ValueList columns = RowsetQueries.GetColumns(RowsetQueries.ForeignKeysSchema, null);
                ValueList rows = new ValueList();
                // Both lists are fetched with null arguments, so every table and view the
                // connection exposes is included.
                ColumnInfo2[] tables = connection.GetTableList(null, null);
                ColumnInfo2[] views = connection.GetViewList(null, null);
                // Tables and views are merged into one list so a single loop can ask for the keys
                // of each; a view name is passed to GetForeignKeys like a table name.
                ItemList<ColumnInfo2> all = new ItemList<ColumnInfo2>();
                foreach (ColumnInfo2 item in tables)
                    all.Add(item);
                foreach (ColumnInfo2 item in views)
                    all.Add(item);
                for (int tableIndex = 0; tableIndex < all.Count(); ++tableIndex)
                {
                    string tableName = all.Get(tableIndex).GetName();
                    // One GetForeignKeys call per table or view, so the cost grows with the number
                    // of objects in the connection.
                    ForeignKeyCollection keys = connection.GetForeignKeys((string)null, (string)null, tableName);
                    for (int keyIndex = 0; keyIndex < keys.Count(); ++keyIndex)
                    {
                        ColumnInfo column = keys.Get(keyIndex);
                        string foreignKey = column.GetForeignKey();
                        if (!StringSplitter.IsNullOrEmpty(foreignKey))
                        {
                            ValueList row = new ValueList();
                            row.Add((object)context.GetCatalog());
                            row.Add((object)column.GetSchema());
                            row.Add((object)column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn));
                            row.Add((object)column.GetProperty(SchemaRowsetBuilder.ReferencedColumnNameColumn));
                            row.Add((object)null);
                            row.Add((object)null);
                            row.Add((object)context.GetCatalog());
                            row.Add((object)column.GetSchema());
                            row.Add((object)column.GetTableName());
                            row.Add((object)column.GetColumnName());
                            row.Add((object)null);
                            row.Add((object)null);
                            row.Add((object)1);
                            row.Add((object)"NO ACTION");
                            row.Add((object)"NO ACTION");
                            string primaryKeyName = "PK_" + column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn) + "_" + column.GetProperty(SchemaRowsetBuilder.ReferencedColumnNameColumn);
                            string foreignKeyName = "FK_" + column.GetTableName() + "_" + column.GetProperty(SchemaRowsetBuilder.ReferencedTableNameColumn) + "_" + column.GetColumnName();
                            row.Add((object)primaryKeyName);
                            row.Add((object)foreignKeyName);
                            row.Add((object)3);
                            rows.Add((object)row);
                        }
                    }
                }
                return new SchemaRowReader(columns, rows);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
        }

        /// <summary>
        /// Returns the CatalogsSchema column list with no rows; nothing is read from a connection.
        /// </summary>
        public static IRowsetResult BuildEmptyCatalogsRowset()
        {
            return new SchemaRowReader(RowsetQueries.GetColumns(RowsetQueries.CatalogsSchema, null), new ValueList());
        }

        /// <summary>
        /// Returns a rowset with the CatalogsSchema columns and no rows, the same result as
        /// BuildEmptyCatalogsRowset.
        /// </summary>
        public static IRowsetResult BuildEmptyProvidersRowset()
        {
            return new SchemaRowReader(RowsetQueries.GetColumns(RowsetQueries.CatalogsSchema, null), new ValueList());
        }

        /// <summary>
        /// Returns exactly one fixed row holding "Y" and "dbo" under the schemata columns. It reads
        /// no connection, so the result is the same whatever the database holds.
        /// </summary>
        public static IRowsetResult BuildCatalogSchemasRowset()
        {
            ValueList columns = RowsetQueries.GetColumns(RowsetQueries.SchemataSchema, null);
            ValueList rows = new ValueList();
            ValueList row = new ValueList();
            row.Add((object)"Y");
            row.Add((object)"dbo");
            rows.Add((object)row);
            return new SchemaRowReader(columns, rows);
        }

        /// <summary>
        /// Returns one row per access rule, in array order, holding the rule's Name and a null. An
        /// empty array gives zero rows; a null array throws when Length is read.
        /// </summary>
        public static IRowsetResult BuildParameterRowset(AccessRule[] rules)
        {
            ValueList columns = RowsetQueries.GetColumns(RowsetQueries.ParametersSchema, null);
            ValueList rows = new ValueList();
            for (int index = 0; index < rules.Length; ++index)
            {
                ValueList row = new ValueList();
                row.Add((object)rules[index].Name);
                row.Add((object)null);
                rows.Add((object)row);
            }
            return new SchemaRowReader(columns, rows);
        }

        /// <summary>
        /// Table-info rowset. Positions 0 to 2 are table name, schema and table type, and the table
        /// name is mandatory. The branching mirrors CollectTables, but the single-query path uses
        /// the requested schema as both query filter and row label with no default-schema fallback.
        /// The wide flag is only forwarded to BuildTableInfoRows.
        /// </summary>
        public static IRowsetResult BuildTableColumnsRowset(ConnectionInfo connection, RestrictionItem[] restrictions, ConnectionContext context, bool wide)
        {
            ValueList columns = RowsetQueries.GetColumns(RowsetQueries.TablesInfoSchema, null);
            ValueList rows = new ValueList();
            string tableName = (string)null;
            string schema = (string)null;
            string tableType = (string)null;
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        tableName = (string)restrictions[index].Value;
                    else if (index == 1)
                        schema = (string)restrictions[index].Value;
                    else if (index == 2)
                        tableType = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableNameFilter))
                    tableName = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableSchemaInfoParameter))
                    schema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.TableTypeInfoParameter))
                    tableType = (string)restrictions[index].Value;
            }
            // A missing table name fails before any query. The message is built from
            // TablesInfo90Rowset64Procedure and TableNameFilter for both values of wide.
            if (StringSplitter.IsNullOrEmpty(tableName))
                throw new DatabaseException(20, ErrorMessages.MissingParameter(SchemaRowsetBuilder.TablesInfo90Rowset64Procedure, SchemaRowsetBuilder.TableNameFilter));
            try
            {
                ValueList tables = new ValueList();
                ValueList views = new ValueList();
                // As in CollectTables, a null or single-entry schema list takes the single-query
                // path.
                QueryPart[] schemas = connection.GetSchemas(null);
                if (tableType == null)
                {
                    if (schemas != null && schemas.Length > 1)
                    {
                        // Per-schema failures are swallowed, so the other schemas still contribute
                        // rows.
                        foreach (QueryPart part in schemas)
                        {
                            string schemaName = schema;
                            if (StringSplitter.IsNullOrEmpty(schemaName))
                                schemaName = part.GetName();
                            try
                            {
                                tables.AddRange(SchemaRowsetBuilder.BuildTableInfoRows(connection.GetTables(null, part.GetName(), tableName), schemaName, context, wide));
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                views.AddRange(SchemaRowsetBuilder.BuildTableInfoRows(connection.GetViews((string)null, part.GetName(), tableName), schemaName, context, wide));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        // schema may be null here. GetTables then gets no schema filter, and every
                        // row carries a null schema label.
                        tables = SchemaRowsetBuilder.BuildTableInfoRows(connection.GetTables(null, schema, tableName), schema, context, wide);
                        views = SchemaRowsetBuilder.BuildTableInfoRows(connection.GetViews((string)null, schema, tableName), schema, context, wide);
                    }
                }
                else if (TextComparer.EqualsIgnoreCase(tableType, "table"))
                {
                    // Table-only branch: the same two paths with only the table query.
                    if (schemas != null && schemas.Length > 1)
                    {
                        foreach (QueryPart part in schemas)
                        {
                            string schemaName = schema;
                            if (StringSplitter.IsNullOrEmpty(schemaName))
                                schemaName = part.GetName();
                            try
                            {
                                tables.AddRange(SchemaRowsetBuilder.BuildTableInfoRows(connection.GetTables(null, part.GetName(), tableName), schemaName, context, wide));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        tables = SchemaRowsetBuilder.BuildTableInfoRows(connection.GetTables(null, schema, tableName), schema, context, wide);
                    }
                }
                else if (TextComparer.EqualsIgnoreCase(tableType, "view"))
                {
                    // View-only branch: the same two paths with only the view query. A tableType
                    // matching neither word yields zero rows.
                    if (schemas != null && schemas.Length > 1)
                    {
                        foreach (QueryPart part in schemas)
                        {
                            string schemaName = schema;
                            if (StringSplitter.IsNullOrEmpty(schemaName))
                                schemaName = part.GetName();
                            try
                            {
                                views.AddRange(SchemaRowsetBuilder.BuildTableInfoRows(connection.GetViews((string)null, part.GetName(), tableName), schemaName, context, wide));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        views = SchemaRowsetBuilder.BuildTableInfoRows(connection.GetViews((string)null, schema, tableName), schema, context, wide);
                    }
                }
                // Views first, then tables. The return sits after the try, so a failure while
                // building the reader is not wrapped as DatabaseException.
                rows.AddRange(views);
                rows.AddRange(tables);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
            return new SchemaRowReader(columns, rows);
        }

        /// <summary>
        /// Returns the TypesSchema column list with no rows.
        /// </summary>
        public static IRowsetResult BuildEmptyTypesRowset()
        {
            return new SchemaRowReader(RowsetQueries.GetColumns(RowsetQueries.TypesSchema, null), new ValueList());
        }

        /// <summary>
        /// Returns column metadata for one required table. Positions 0 to 2 are table name, schema
        /// and column name, also accepted by name. The schema, possibly null, is passed to
        /// BuildColumnRows, which uses it as both lookup filter and row label.
        /// </summary>
        public static IRowsetResult BuildColumnsRowset(ConnectionInfo connection, ExecutionOptions options, RestrictionItem[] restrictions, ConnectionContext context)
        {
            ValueList columns = RowsetQueries.GetColumns(RowsetQueries.ColumnsSchema, null);
            ValueList rows = new ValueList();
            string tableName = (string)null;
            string schema = (string)null;
            string columnName = (string)null;
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        tableName = (string)restrictions[index].Value;
                    else if (index == 1)
                        schema = (string)restrictions[index].Value;
                    else if (index == 2)
                        columnName = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ColumnsTableNameParameter))
                    tableName = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ColumnsTableSchemaParameter))
                    schema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ColumnNameParameter))
                    columnName = (string)restrictions[index].Value;
            }
            // An empty table name fails before any query, with a message built from
            // ColumnsRowsetProcedure and ColumnsTableNameParameter.
            if (StringSplitter.IsNullOrEmpty(tableName))
                throw new DatabaseException(20, ErrorMessages.MissingParameter(SchemaRowsetBuilder.ColumnsRowsetProcedure, SchemaRowsetBuilder.ColumnsTableNameParameter));
            try
            {
                // BuildColumnRows returns a new list, which replaces the empty one created above.
                rows = SchemaRowsetBuilder.BuildColumnRows(tableName, context.GetCatalog(), schema, connection, options);
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
            return new SchemaRowReader(columns, rows);
        }

        /// <summary>
        /// Returns column metadata for every table GetTables returns with no filters. Position 0 is
        /// the schema and position 1 the column name; there is no table-name restriction. A
        /// requested schema is used for every table, otherwise each table's own schema, and that
        /// value is both the GetColumns filter and the row label.
        /// </summary>
        public static IRowsetResult BuildColumnsFromCollection(ConnectionInfo connection, ExecutionOptions options, RestrictionItem[] restrictions, ConnectionContext context)
        {
            ValueList columns = RowsetQueries.GetColumns(RowsetQueries.ColumnsSchema, null);
            ValueList rows = new ValueList();
            string schema = (string)null;
            string columnName = (string)null;
            for (int index = 0; index < restrictions.Length; ++index)
            {
                string name = restrictions[index].Name;
                if (StringSplitter.IsNullOrEmpty(name))
                {
                    if (index == 0)
                        schema = (string)restrictions[index].Value;
                    else if (index == 1)
                        columnName = (string)restrictions[index].Value;
                }
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ColumnsTableSchemaParameter))
                    schema = (string)restrictions[index].Value;
                else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.ColumnNameParameter))
                    columnName = (string)restrictions[index].Value;
            }
            // There is no per-table catch. A failure on any table aborts the whole call with
            // DatabaseException code 20, and rows already gathered are discarded.
            try
            {
                ColumnCollection tables = connection.GetTables(null, null, null);
                for (int index = 0; index < tables.Count(); ++index)
                {
                    string tableName = tables.Get(index).GetName();
                    // Example: with no schema restriction, a table whose GetSchema() is "sales" is
                    // looked up and labeled as "sales"; with "dbo" requested, every table is
                    // looked up and labeled under "dbo".
                    string schemaName = schema;
                    if (StringSplitter.IsNullOrEmpty(schemaName))
                        schemaName = tables.Get(index).GetSchema();
                    rows.AddRange(SchemaRowsetBuilder.BuildColumnRows(tableName, context.GetCatalog(), schemaName, connection, options));
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
            return new SchemaRowReader(columns, rows);
        }

        /// <summary>
        /// Runs the statement held in the first restriction and returns its result through a
        /// RowSetReader limited by maxRows. A null or empty restriction array runs nothing and
        /// returns a SchemaRowReader with no columns and no rows.
        /// </summary>
        public static IRowsetResult BuildProcedureRowset(IProcedureHost host, ConnectionInfo connection, RestrictionItem[] restrictions, long maxRows)
        {
            if (restrictions != null && restrictions.Length >= 1)
            {
                try
                {
                    string statement = (string)restrictions[0].Value;
                    // The cast and the parse are inside the try, so a non-string value or a parse
                    // failure surfaces as DatabaseException code 20.
                    BatchRequest request = BatchRequest.Parse(statement, (IStatementFactory)TdsServerInstance.Defaults);
                    if (request.GetProcedureName() != null)
                    {
                        string format = ConnectorRegistry.Settings.GetValue(SettingKey.ProcedureNameFormat);
                        statement = NameFormatter.Create(format).Format(request.GetProcedureName());
                        request = BatchRequest.Parse(statement);
                    }
                    // Stays empty unless there are at least three restrictions.
                    ParameterList<Parameter> parameters = new ParameterList<Parameter>();
                    // Entries from index 2 onward become parameters in array order, each carrying
                    // its restriction's Name and Value unchanged.
                    if (restrictions.Length >= 2)
                    {
                        for (int index = 2; index < restrictions.Length; ++index)
                        {
                            string name = restrictions[index].Name;
                            object value = restrictions[index].Value;
                            parameters.Add(new Parameter(name, value));
                        }
                    }
                    // The batch is built from the final statement text, rewritten or not.
                    // SetTimeout(0) is applied before Execute sends the collected parameters.
                    IBatchBuilder batch = host.CreateBatch(connection, 1, statement);
                    batch.SetTimeout(0);
                    IExecutionHandle handle = batch.Execute(parameters);
                    // The reader gets the procedure name from the last parse, which is null when
                    // the statement named no procedure, and maxRows as the caller passed it.
                    return new RowSetReader(request.GetProcedureName(), handle, maxRows);
                }
                catch (Exception ex)
                {
                    throw new DatabaseException(20, ExceptionFormatter.Format(ex));
                }
            }
            else
                return new SchemaRowReader(new ValueList(), new ValueList());
        }

        /// <summary>
        /// Builds one positional row per column returned by GetColumns for the given schema and
        /// table. Every path through the loop adds exactly forty-two values. A change to one branch
        /// must keep the same count in its sibling branch, or every later value shifts into the
        /// wrong column. The type-dependent positions follow the code MapDataType returns.
        /// </summary>
        private static ValueList BuildColumnRows(string tableName, string catalog, string schema, ConnectionInfo connection, ExecutionOptions options)
        {
            ValueList rows = new ValueList();
            // The schema is passed to the lookup and also written into every row, so a null schema
            // yields rows with a null schema label.
            ColumnSet columnSet = connection.GetColumns((string)null, schema, tableName);
            for (int index = 0; index < columnSet.Count(); ++index)
            {
                ColumnInfo column = columnSet.Get(index);
                ValueList row = new ValueList();
                row.Add((object)catalog);
                row.Add((object)schema);
                row.Add((object)column.GetTableName());
                row.Add((object)column.GetColumnName());
                row.Add((object)null);
                row.Add((object)null);
                // The ordinal is zero-based on the column and written as one-based text:
                // GetOrdinal() 0 becomes "1".
                row.Add((object)string.Concat((object)(column.GetOrdinal() + 1)));
                row.Add((object)0);
                row.Add((object)null);
                bool isNullable = column.IsNullable();
                bool isUpdatable = column.IsUpdatable();
                // GetColumnFlags adds 4 for updatable and 32 for nullable, so a nullable,
                // updatable column gets 36. Nullability is then written on its own as 1 or 0.
                row.Add((object)SchemaRowsetBuilder.GetColumnFlags(isUpdatable, isNullable));
                if (isNullable)
                    row.Add((object)1);
                else
                    row.Add((object)0);
                // The converted code drives every branch below. Because unknown source types map
                // to WStrType, they receive string length, collation and locale values.
                int dataType = SchemaRowsetBuilder.MapDataType(column.GetDataType());
                row.Add((object)dataType);
                row.Add((object)null);
                if (dataType == SchemaRowsetBuilder.WStrType)
                {
                    // WStrType rows carry the column length and twice that length, so length 50
                    // gives 50 and 100. BoolType rows get 1 and 1; other codes get two nulls.
                    int length = column.GetLength();
                    row.Add((object)length);
                    row.Add((object)(length * 2));
                }
                else if (dataType == SchemaRowsetBuilder.BoolType)
                {
                    row.Add((object)1);
                    row.Add((object)1);
                }
                else
                {
                    row.Add((object)null);
                    row.Add((object)null);
                }
                // Precision and scale. The two integer codes get their fixed precision with a null
                // scale, so Int32Type gives 10 and null. NumericType uses the column's own values,
                // such as 18 and 2. Every other code, including SingleType and DoubleType, gets
                // two nulls.
                if (dataType == SchemaRowsetBuilder.Int64Type)
                {
                    row.Add((object)SchemaRowsetBuilder.Int64Precision);
                    row.Add((object)null);
                }
                else if (dataType == SchemaRowsetBuilder.Int32Type)
                {
                    row.Add((object)SchemaRowsetBuilder.Int32Precision);
                    row.Add((object)null);
                }
                else if (dataType == SchemaRowsetBuilder.NumericType)
                {
                    int precision = column.GetPrecision();
                    int scale = column.GetScale();
                    row.Add((object)precision);
                    row.Add((object)scale);
                }
                else
                {
                    row.Add((object)null);
                    row.Add((object)null);
                }
                // Only TimestampType rows get a value here: the fixed TimestampScale of 3,
                // whatever the column reports.
                if (dataType == SchemaRowsetBuilder.TimestampType)
                    row.Add((object)SchemaRowsetBuilder.TimestampScale);
                else
                    row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                // The collation name comes from the execution options and is written only for
                // WStrType rows.
                if (dataType == SchemaRowsetBuilder.WStrType)
                    row.Add((object)options.GetCollationName());
                else
                    row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                // Four WStrType-only values: the options' locale id, a fixed number, the options'
                // sort order and a second fixed number. Other codes get null, null, 52 and null.
                // None of these fixed numbers depends on the column.
                if (dataType == SchemaRowsetBuilder.WStrType)
                {
                    row.Add((object)options.GetLocaleId());
                    row.Add((object)196609);
                    row.Add((object)options.GetSortOrder());
                    row.Add((object)38735446068L);
                }
                else
                {
                    row.Add((object)null);
                    row.Add((object)null);
                    row.Add((object)52);
                    row.Add((object)null);
                }
                // The remaining ten positions are fixed zeros and nulls, the same for every
                // column.
                row.Add((object)0);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)null);
                row.Add((object)0);
                row.Add((object)0);
                rows.Add((object)row);
            }
            return rows;
        }

        public static IRowsetResult BuildDataTypesRowset(RestrictionItem[] restrictions)
        {
            int dataType = 0;
            int bestMatch = 0;
            ValueList columns = RowsetQueries.GetColumns(RowsetQueries.ProviderTypesSchema, null);
            ValueList rows = new ValueList();
            try
            {
                // Parsing runs inside the try, so a non-string value is reported as
                // DatabaseException code 20. A repeated name keeps its last value.
                for (int index = 0; index < restrictions.Length; ++index)
                {
                    string name = restrictions[index].Name;
                    if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.DataTypeParameter))
                        dataType = StringSplitter.ToInt32((string)restrictions[index].Value, 0);
                    else if (TextComparer.EqualsIgnoreCase(name, SchemaRowsetBuilder.BestMatchParameter))
                        bestMatch = StringSplitter.ToInt32((string)restrictions[index].Value, 0);
                }
                for (int index = 0; index < SchemaRowsetBuilder.ProviderTypes.Length; ++index)
                {
                    // With both filters set, an entry must match both. With one set, only that one
                    // is tested. With neither, all twelve entries are returned in array order.
                    // Example: @data_type "3" alone keeps the entries whose GetConnectionId()
                    // equals 3.
                    if (dataType != 0 && bestMatch != 0)
                    {
                        if (SchemaRowsetBuilder.ProviderTypes[index].GetConnectionId() == dataType && SchemaRowsetBuilder.ProviderTypes[index].GetTrailingFlags() == bestMatch)
                            rows.Add((object)SchemaRowsetBuilder.ProviderTypes[index].ToValueList());
                    }
                    else if (dataType != 0)
                    {
                        if (SchemaRowsetBuilder.ProviderTypes[index].GetConnectionId() == dataType)
                            rows.Add((object)SchemaRowsetBuilder.ProviderTypes[index].ToValueList());
                    }
                    else if (bestMatch != 0)
                    {
                        if (SchemaRowsetBuilder.ProviderTypes[index].GetTrailingFlags() == bestMatch)
                            rows.Add((object)SchemaRowsetBuilder.ProviderTypes[index].ToValueList());
                    }
                    else
                        rows.Add((object)SchemaRowsetBuilder.ProviderTypes[index].ToValueList());
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseException(20, ExceptionFormatter.Format(ex));
            }
            return new SchemaRowReader(columns, rows);
        }

        /// <summary>
        /// Returns the StatisticsSchema column list with no rows; no statistics are read.
        /// </summary>
        public static IRowsetResult BuildEmptyStatisticsRowset()
        {
            return new SchemaRowReader(RowsetQueries.GetColumns(RowsetQueries.StatisticsSchema, null), new ValueList());
        }

        /// <summary>
        /// Combines two bits, 4 for updatable and 32 for nullable. Neither gives 0, only nullable
        /// gives 32, and both give 36.
        /// </summary>
        private static int GetColumnFlags(bool isUpdatable, bool isNullable)
        {
            int flags = 0;
            if (isUpdatable)
                flags |= 4;
            if (isNullable)
                flags |= 32;
            return flags;
        }

        /// <summary>
        /// Maps source type codes to the codes written into column rows: 16 to WStrType, 11 to
        /// Int32Type, 12 to Int64Type, 3 to BoolType, 15 to SingleType, 8 to DoubleType, 7 to
        /// NumericType, and 5, 6 and 17 to TimestampType. Any other value falls back to WStrType,
        /// so the method cannot fail. Input and output values overlap without matching: input 3
        /// gives BoolType (11), and input 11 gives Int32Type (3).
        /// </summary>
        private static int MapDataType(int type)
        {
            int num;
            if (type == 16)
                num = SchemaRowsetBuilder.WStrType;
            else if (type == 11)
                num = SchemaRowsetBuilder.Int32Type;
            else if (type == 12)
                num = SchemaRowsetBuilder.Int64Type;
            else if (type == 3)
                num = SchemaRowsetBuilder.BoolType;
            else if (type == 15)
                num = SchemaRowsetBuilder.SingleType;
            else if (type == 8)
                num = SchemaRowsetBuilder.DoubleType;
            else if (type == 7)
                num = SchemaRowsetBuilder.NumericType;
            else if (type == 5 || type == 6)
                num = SchemaRowsetBuilder.TimestampType;
            else if (type == 17)
                num = SchemaRowsetBuilder.TimestampType;
            else
                num = SchemaRowsetBuilder.WStrType;
            return num;
        }

        /// <summary>
        /// Turns a table or view collection into nine-value rows: catalog, schema label, name, the
        /// type from GetTableType, three nulls, the timestamp and a null. A null collection yields
        /// an empty list, so CollectTables can append the result without a check. All rows from one
        /// call carry the same timestamp.
        /// </summary>
        private static ValueList BuildTableRows(ColumnCollection tables, string catalog, string schema, DateTime timestamp)
        {
            ValueList rows = new ValueList();
            if (tables != null)
            {
                for (int index = 0; index < tables.Count(); ++index)
                {
                    ColumnInfo2 table = tables.Get(index);
                    ValueList row = new ValueList();
                    row.Add((object)catalog);
                    row.Add((object)schema);
                    row.Add((object)table.GetName());
                    row.Add((object)table.GetTableType());
                    row.Add((object)null);
                    row.Add((object)null);
                    row.Add((object)null);
                    row.Add((object)timestamp);
                    row.Add((object)null);
                    rows.Add((object)row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Turns a table or view collection into fifteen-value rows. The first four are the
        /// context's catalog, the schema label, the name and the type from GetTableType; the rest
        /// are fixed. The wide flag only picks 21 and 8 instead of 19 and 4 for the same two
        /// positions, so the row length never changes. A null collection yields an empty list.
        /// </summary>
        private static ValueList BuildTableInfoRows(ColumnCollection tables, string schema, ConnectionContext context, bool wide)
        {
            ValueList rows = new ValueList();
            if (tables != null)
            {
                for (int index = 0; index < tables.Count(); ++index)
                {
                    ColumnInfo2 table = tables.GetItem(index);
                    ValueList row = new ValueList();
                    // The catalog is read from the context once per row, unlike BuildTableRows,
                    // which receives it as an argument.
                    row.Add((object)context.GetCatalog());
                    row.Add((object)schema);
                    row.Add((object)table.GetName());
                    row.Add((object)table.GetTableType());
                    row.Add((object)null);
                    row.Add((object)1);
                    row.Add((object)1);
                    if (wide)
                    {
                        row.Add((object)21);
                        row.Add((object)8);
                    }
                    else
                    {
                        row.Add((object)19);
                        row.Add((object)4);
                    }
                    row.Add((object)0);
                    row.Add((object)0);
                    row.Add((object)0);
                    row.Add((object)null);
                    row.Add((object)null);
                    row.Add((object)0);
                    rows.Add((object)row);
                }
            }
            return rows;
        }
    }
}
