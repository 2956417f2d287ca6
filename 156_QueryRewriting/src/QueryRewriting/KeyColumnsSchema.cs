/*
 * Lists the primary-key columns and foreign-key columns of a table together as one schema rowset
 * named sys_keycolumns. Initialize places twelve column definitions at the slots given by the
 * index constants. BuildRows resolves the catalog, schema, table and column restrictions, and the
 * IsKey and IsForeignKey restrictions decide which of two passes run. Rows from the primary-key
 * pass are added first and rows from the foreign-key pass after them, all into one list. Both
 * passes share one column filter, one merged column array and one row layout, and either pass can
 * abandon the whole result on a driver failure.
 */
using System;
using System.Data.Odbc;
namespace QueryRewriting
{
    /// <summary>
    /// Enumerates key columns: primary key columns and foreign key columns
    /// with the columns they reference.
    /// </summary>
    internal sealed class KeyColumnsSchema : SchemaRowsetBase {

        /// <summary>
        /// Initializes a new instance of the KeyColumnsSchema class.
        /// </summary>
        public KeyColumnsSchema() : base("sys_keycolumns") {
        }

        /// <summary>
        /// Builds the collection of SchemaColumns supported by the key columns schema rowset.
        /// </summary>
        public override void Initialize() {

            // Twelve slots, matching the index constants 0 through 11.
            this.Columns = new ColumnInfo2[12];

            this.Columns[KeyCatalogIndex]           = CreateColumn(KeyCatalogIndex,                 "CatalogName", 255);
            this.Columns[KeySchemaIndex]          = CreateColumn(KeySchemaIndex,                 "SchemaName", 255);
            this.Columns[KeyTableIndex]     = CreateColumn(KeyTableIndex,            "TableName", 512);
            this.Columns[KeyColumnIndex]          = CreateColumn(KeyColumnIndex,            "ColumnName", 512);
            this.Columns[IsKeyIndex]             = CreateIntegerColumn(IsKeyIndex,            "IsKey");
            this.Columns[IsForeignKeyIndex] = CreateIntegerColumn(IsForeignKeyIndex,            "IsForeignKey");
            this.Columns[PrimaryKeyNameIndex] = CreateColumn(PrimaryKeyNameIndex,            "PrimaryKeyName", 255);
            this.Columns[ForeignKeyNameIndex] = CreateColumn(ForeignKeyNameIndex,            "ForeignKeyName", 255);
            this.Columns[ReferencedCatalogIndex]  = CreateColumn(ReferencedCatalogIndex,            "ReferencedCatalogName", 512);
            this.Columns[ReferencedSchemaIndex]     = CreateColumn(ReferencedSchemaIndex,            "ReferencedSchemaName", 512);
            this.Columns[ReferencedTableIndex]     = CreateColumn(ReferencedTableIndex,            "ReferencedTableName", 512);
            this.Columns[ReferencedColumnIndex]    = CreateColumn(ReferencedColumnIndex,            "ReferencedColumnName", 512);
        
            base.Initialize();
        }

        /// <summary>
        /// Gets the primary key and foreign key columns of the requested table.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters) {

            Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();

            string catalog = ResolveName(node, "CatalogName", parameters);
            string schema = ResolveName(node, "SchemaName", parameters);
            string table = ResolveName(node, "TableName", parameters);
            ResultList<ResultRow> rows = new ResultList<ResultRow>();
            // A table name containing a wildcard yields no rows at all. An empty or missing table
            // name, or a name without wildcards, goes on to the lookups.
            bool query = StringUtil2.IsNullOrEmpty(table) || ! NameNormalizer.ContainsWildcard(table);
            if(!query)
            {
                return rows;
            }
            // The column filter holds either a Pattern, matched with MatchesPattern, or an
            // EscapedPattern, compared case-insensitively. When both are null, every column
            // passes.
            SchemaRowsetBase.LikeFilter columnFilter = ResolveFilter(node, "ColumnName", parameters);

            string foreignKeyText = ResolveName(node, "IsForeignKey", parameters);
            string keyText = ResolveName(node, "IsKey", parameters);
            bool includeForeignKeys;
            bool includeKeys;
            // With both restrictions given, each is parsed on its own with a default of false.
            // With only IsForeignKey, the key pass is off. With only IsKey, the foreign-key pass
            // is off and an unparsable IsKey counts as true. With neither, both passes run. For
            // example, IsKey = "true" alone gives primary-key rows only.
            if(foreignKeyText != null && keyText != null)
            {
                includeForeignKeys = StringUtil2.ToBoolean(foreignKeyText, false);
                includeKeys = StringUtil2.ToBoolean(keyText, false);
            }
            else if(foreignKeyText != null && keyText == null)
            {
                includeForeignKeys = StringUtil2.ToBoolean(foreignKeyText, false);
                includeKeys = false;
            }
            else if(foreignKeyText == null && keyText != null)
            {
                includeForeignKeys = false;
                includeKeys = StringUtil2.ToBoolean(keyText, true);
            }
            else
            {
                includeForeignKeys = true;
                includeKeys = true;
            }

            XmlNodeBase[] customColumns = GetCustomizedColumns(source);
            ColumnInfo2[] columns = MergeColumns(this.Columns, customColumns);
            RowLayout layout = BuildColumnIndex(columns);

            if(includeKeys)
            {
                // Five flags are set here. PrimaryKeysSchema sets only LogChanges and Verbose
                // before its own ReadPrimaryKeys call, so the two rowsets query the keys
                // differently.
                ProviderFeatureFlags flags = new ProviderFeatureFlags();
                flags.EnableCaching = true;
                flags.UsePolling = false;
                flags.ShowErrors = true;
                flags.LogChanges = true;
                flags.Verbose = true;

                try
                {
                    ConnectionDescriptor2[] keys = connection.ReadPrimaryKeys(catalog, schema, table, flags);
                    if(keys != null)
                    {
                        for(int i = 0; i < keys.Length; i++)
                        {
                            ConnectionDescriptor2 key = keys[i];
                            // Pattern is checked first, and EscapedPattern is consulted only when
                            // there is no Pattern. The same precedence holds in the foreign-key
                            // pass.
                            if(columnFilter.Pattern != null)
                            {
                                if(!StringUtil2.MatchesPattern(columnFilter.Pattern, key.GetScheme()))
                                {
                                    continue;
                                }
                            }
                            else if(columnFilter.EscapedPattern != null)
                            {
                                if(!StringUtil2.EqualsIgnoreCase(columnFilter.EscapedPattern, key.GetScheme()))
                                {
                                    continue;
                                }
                            }
                            RowValues values = new RowValues(columns.Length);
                            values.SetSize(columns.Length);
                            // Primary-key rows take catalog, schema, table, column and key name
                            // from the descriptor's getters. IsKey is fixed to "true" and
                            // IsForeignKey to "false", and all foreign-key and referenced fields
                            // are null.
                            values.SetValue(KeyCatalogIndex,                 key.GetDatabase());
                            values.SetValue(KeySchemaIndex,                key.GetUserName());
                            values.SetValue(KeyTableIndex,          key.GetToken());
                            values.SetValue(KeyColumnIndex,                key.GetScheme());
                            values.SetValue(IsKeyIndex,                   "true");
                            values.SetValue(IsForeignKeyIndex,     "false");
                            values.SetValue(PrimaryKeyNameIndex,     key.GetHost());
                            values.SetValue(ForeignKeyNameIndex,     null);
                            values.SetValue(ReferencedCatalogIndex,      null);
                            values.SetValue(ReferencedSchemaIndex,         null);
                            values.SetValue(ReferencedTableIndex,         null);
                            values.SetValue(ReferencedColumnIndex,        null);

                            FillCustomValues(customColumns, values, key);
                            ResultRow row = new RowResult(new ResultSource(String.Empty, new RowSource(false, layout, values, null)), true);
                            rows.Add(row);
                        }
                    }
                }
                catch(Exception ex)
                {
                    // An exception for which IsIgnorableError returns true propagates. A driver
                    // failure returns a fresh empty list. Any other error keeps the rows gathered
                    // so far and moves on to the foreign-key pass.
                    bool rethrow = IsIgnorableError(source, ex);
                    if(rethrow)
                    {
                        throw;
                    }
                    bool failed = ExceptionConverter.IsDriverFailure(ex);
                    if(failed)
                    {
                        return new ResultList<ResultRow>();
                    }
                }
            }
            if(includeForeignKeys)
            {
                try
                {
                    // The null check is part of the loop condition, so a null result simply adds
                    // no rows.
                    ConnectionOptions2[] foreignKeys = connection.GetProcedureColumns(catalog, schema, table, 1, true);
                    for(int i = 0; foreignKeys != null && i < foreignKeys.Length; i++)
                    {
                        ConnectionOptions2 foreignKey = foreignKeys[i];
                        if(columnFilter.Pattern != null)
                        {
                            if(!StringUtil2.MatchesPattern(columnFilter.Pattern, foreignKey.GetApplicationName()))
                            {
                                continue;
                            }
                        }
                        else if(columnFilter.EscapedPattern != null)
                        {
                            if(!StringUtil2.EqualsIgnoreCase(columnFilter.EscapedPattern, foreignKey.GetApplicationName()))
                            {
                                continue;
                            }
                        }
                        RowValues values = new RowValues(columns.Length);
                        values.SetSize(columns.Length);
                        // Foreign-key rows fill the referencing catalog, schema, table and column,
                        // both key names, and the referenced table and column. IsKey is set to
                        // "false" and IsForeignKey to "true".
                        values.SetValue(KeyCatalogIndex,             foreignKey.GetRole());
                        values.SetValue(KeySchemaIndex,            foreignKey.GetSchema());
                        values.SetValue(KeyTableIndex,      foreignKey.GetCharset());
                        values.SetValue(KeyColumnIndex,            foreignKey.GetApplicationName());
                        values.SetValue(IsKeyIndex,               "false");
                        values.SetValue(IsForeignKeyIndex, "true");
                        values.SetValue(PrimaryKeyNameIndex, foreignKey.GetLocale());
                        values.SetValue(ForeignKeyNameIndex, foreignKey.GetTimeZone());
                        string referencedCatalog = foreignKey.GetHost();
                        // A null referenced catalog or schema falls back to the connection's
                        // default catalog or default schema, so these two fields are filled even
                        // when the driver leaves them out.
                        values.SetValue(ReferencedCatalogIndex,  (referencedCatalog != null ? referencedCatalog : connection.GetDefaultCatalog()));
                        string referencedSchema = foreignKey.GetDatabase();
                        values.SetValue(ReferencedSchemaIndex,     (referencedSchema != null ? referencedSchema : connection.GetDefaultSchema()));
                        values.SetValue(ReferencedTableIndex,     foreignKey.GetUserName());
                        values.SetValue(ReferencedColumnIndex,    foreignKey.GetPassword());

                        FillCustomValues(customColumns, values, foreignKey);
                        ResultRow row = new RowResult(new ResultSource(String.Empty, new RowSource(false, layout, values, null)), true);
                        rows.Add(row);
                    }
                }
                catch(Exception ex)
                {
                    // A driver failure here also returns an empty list, which discards the
                    // primary-key rows already added. Other errors that do not propagate keep
                    // everything collected so far.
                    bool rethrow = IsIgnorableError(source, ex);
                    if(rethrow)
                    {
                        throw;
                    }
                    bool failed = ExceptionConverter.IsDriverFailure(ex);
                    if(failed)
                    {
                        return new ResultList<ResultRow>();
                    }
                }
            }
            return rows;
        }

        #region Constants
        public static readonly int KeyCatalogIndex = 0;
        public static readonly int KeySchemaIndex = 1;
        public static readonly int KeyTableIndex = 2;
        public static readonly int KeyColumnIndex = 3;
        public static readonly int IsKeyIndex = 4;
        public static readonly int IsForeignKeyIndex = 5;
        public static readonly int PrimaryKeyNameIndex = 6;
        public static readonly int ForeignKeyNameIndex = 7;
        public static readonly int ReferencedCatalogIndex = 8;
        public static readonly int ReferencedSchemaIndex = 9;
        public static readonly int ReferencedTableIndex = 10;
        public static readonly int ReferencedColumnIndex = 11;
        #endregion
    }
}
