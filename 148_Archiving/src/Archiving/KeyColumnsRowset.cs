/*
 * Builds sys_keycolumns rows that list primary-key and foreign-key columns in one result. ReadRows
 * reads the catalog, schema and table filters and returns nothing when the table name contains
 * wildcards. It then uses the IsKey and IsForeignKey filters to decide which of the two key kinds
 * to fetch. Primary-key rows are added first and foreign-key rows after them, each checked against
 * the ColumnName pattern or value list. In each row, the cells that belong to the other key kind
 * are set to null or "false".
 */
using System;

namespace Archiving
{
    internal sealed class KeyColumnsRowset : SchemaRowsetBase
    {
        public KeyColumnsRowset() : base("sys_keycolumns")
        {
        }
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        /// <summary>
        /// IsKey and IsForeignKey are opposites on every row: primary-key rows hold "true"/"false",
        /// and foreign-key rows the reverse.
        /// </summary>
        public static readonly int IsKeyColumn = 4;
        public static readonly int IsForeignKeyColumn = 5;
        public static readonly int PrimaryKeyNameColumn = 6;
        public static readonly int ForeignKeyNameColumn = 7;
        public static readonly int ReferencedCatalogNameColumn = 8;
        public static readonly int ReferencedSchemaNameColumn = 9;
        public static readonly int ReferencedTableNameColumn = 10;
        public static readonly int ReferencedColumnNameColumn = 11;

        public override void DefineColumns()
        {
            columns = new ColumnDefinition[12];
            columns[0] = this.DefineStringColumn(0, "CatalogName", 255);
            columns[1] = this.DefineStringColumn(1, "SchemaName", 255);
            columns[2] = this.DefineStringColumn(2, "TableName", 512);
            columns[3] = this.DefineStringColumn(3, "ColumnName", 512);
            columns[4] = this.DefineBoolColumn(4, "IsKey");
            columns[5] = this.DefineBoolColumn(5, "IsForeignKey");
            columns[6] = this.DefineStringColumn(6, "PrimaryKeyName", 255);
            columns[7] = this.DefineStringColumn(7, "ForeignKeyName", 255);
            columns[8] = this.DefineStringColumn(8, "ReferencedCatalogName", 512);
            columns[9] = this.DefineStringColumn(9, "ReferencedSchemaName", 512);
            columns[10] = this.DefineStringColumn(10, "ReferencedTableName", 512);
            columns[11] = this.DefineStringColumn(11, "ReferencedColumnName", 512);
            base.DefineColumns();
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            var connection = (EvdeFenConnection)((TranslatorBase)context).GetConnection();
            string catalogName = this.GetFilterValue(query, "CatalogName", parameters);
            string schemaName = this.GetFilterValue(query, "SchemaName", parameters);
            string tableName = this.GetFilterValue(query, "TableName", parameters);
            var rows = new ItemList2<IConfigSource>();
            // A blank table name is accepted and means no table filter. A name containing
            // wildcards returns an empty list before any metadata call.
            if (!StringUtil.IsBlank(tableName) && NameValidator.ContainsWildcards(tableName))
            {
                return rows;
            }

            // The lookup holds a pattern or a value list for ColumnName. Both loops test Pattern
            // first and then Values, and either test is skipped when that part is null.
            SchemaRowsetBase.KeyLookup columnLookup = GetKeyLookup(query, "ColumnName", parameters);
            string foreignKeyFilter = this.GetFilterValue(query, "IsForeignKey", parameters);
            string keyFilter = this.GetFilterValue(query, "IsKey", parameters);
            // If both filters are present, each is parsed with a fallback of false. If only
            // IsForeignKey is present, foreign keys follow its value and primary keys are off. If
            // only IsKey is present, foreign keys are off and primary keys follow its value with a
            // fallback of true. If neither is present, both kinds are fetched. For example,
            // IsKey='false' on its own returns no rows.
            bool includeForeignKeys, includePrimaryKeys;
            if (foreignKeyFilter != null && keyFilter != null)
            {
                includeForeignKeys = StringUtil.ParseBool(foreignKeyFilter, false);
                includePrimaryKeys = StringUtil.ParseBool(keyFilter, false);
            }
            else
            {
                if (foreignKeyFilter != null && keyFilter == null)
                {
                    includeForeignKeys = StringUtil.ParseBool(foreignKeyFilter, false);
                    includePrimaryKeys = false;
                }
                else
                {
                    if (foreignKeyFilter == null && keyFilter != null)
                    {
                        includeForeignKeys = false;
                        includePrimaryKeys = StringUtil.ParseBool(keyFilter, true);
                    }
                    else
                    {
                        includeForeignKeys = true;
                        includePrimaryKeys = true;
                    }
                }
            }

            // The header is built once and shared by the rows of both key kinds, so they line up
            // column for column.
            ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
            ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
            ConnectionSettings header = BuildResultColumns(resultColumns);
            if (includePrimaryKeys)
            {
                // Primary keys are fetched with caching on and key names resolved, so
                // PrimaryKeyName can be filled.
                KeyOptions options = new KeyOptions();
                options.UseCache = true;
                options.ForceRefresh = false;
                options.IncludeExtendedInfo = true;
                options.ResolveKeyNames = true;
                // The try covers both the fetch and the loop. When HandleError accepts an error,
                // the primary-key rows already added are kept and the foreign-key pass still runs.
                try
                {
                    KeyInfo[] primaryKeys = connection.GetPrimaryKeys(catalogName, schemaName, tableName, options);
                    if (primaryKeys != null)
                    {
                        for (int index = 0; index < primaryKeys.Length; index++)
                        {
                            KeyInfo primaryKey = primaryKeys[index];
                            if (columnLookup.Pattern != null && !StringUtil.MatchesPattern(columnLookup.Pattern, primaryKey.GetColumnName()))
                            {
                                continue;
                            }
                            else
                            {
                                if (columnLookup.Values != null && !StringUtil.ContainsItem(columnLookup.Values, primaryKey.GetColumnName()))
                                {
                                    continue;
                                }
                            }

                            var values = new CookieCollection(resultColumns.Length);
                            values.Resize(resultColumns.Length);
                            values.SetValue(CatalogNameColumn, primaryKey.GetCatalogName());
                            values.SetValue(SchemaNameColumn, primaryKey.GetSchemaName());
                            values.SetValue(TableNameColumn, primaryKey.GetTableName());
                            values.SetValue(ColumnNameColumn, primaryKey.GetColumnName());
                            values.SetValue(IsKeyColumn, "true");
                            values.SetValue(IsForeignKeyColumn, "false");
                            values.SetValue(PrimaryKeyNameColumn, primaryKey.GetKeyName());
                            // The foreign-key and referenced-object cells are set to null
                            // explicitly on primary-key rows.
                            values.SetValue(ForeignKeyNameColumn, null);
                            values.SetValue(ReferencedCatalogNameColumn, null);
                            values.SetValue(ReferencedSchemaNameColumn, null);
                            values.SetValue(ReferencedTableNameColumn, null);
                            values.SetValue(ReferencedColumnNameColumn, null);
                            FillExtraColumns(extraColumns, values, primaryKey);
                            IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                            rows.Add(row);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!HandleError(context, ex))
                    {
                        throw;
                    }
                }
            }

            if (includeForeignKeys)
            {
                try
                {
                    // The loop bound treats a null result as zero items, so no separate null check
                    // is needed.
                    ColumnMetadata2[] foreignKeys = connection.GetForeignKeys(catalogName, schemaName, tableName, 1);
                    for (int index = 0; index < (foreignKeys != null ? foreignKeys.Length : 0); index = index + 1)
                    {
                        ColumnMetadata2 foreignKey = foreignKeys[index];
                        // The ColumnName lookup is matched against GetDefaultValue(), the same
                        // getter that fills the ColumnName cell below.
                        if (columnLookup.Pattern != null && !StringUtil.MatchesPattern(columnLookup.Pattern, foreignKey.GetDefaultValue()))
                        {
                            continue;
                        }
                        else
                        {
                            if (columnLookup.Values != null && !StringUtil.ContainsItem(columnLookup.Values, foreignKey.GetDefaultValue()))
                            {
                                continue;
                            }
                        }
                        var values = new CookieCollection(resultColumns.Length);
                        values.Resize(resultColumns.Length);
                        values.SetValue(CatalogNameColumn, foreignKey.GetSchema());
                        values.SetValue(SchemaNameColumn, foreignKey.GetCollation());
                        values.SetValue(TableNameColumn, foreignKey.GetDescription());
                        values.SetValue(ColumnNameColumn, foreignKey.GetDefaultValue());
                        values.SetValue(IsKeyColumn, "false");
                        values.SetValue(IsForeignKeyColumn, "true");
                        values.SetValue(PrimaryKeyNameColumn, foreignKey.GetComment());
                        values.SetValue(ForeignKeyNameColumn, foreignKey.GetSqlType());
                        string referencedCatalog = foreignKey.GetName();
                        // When the referenced catalog or schema is null, the connection's current
                        // catalog or schema is written instead.
                        values.SetValue(ReferencedCatalogNameColumn, referencedCatalog ?? connection.GetCatalog());
                        string referencedSchema = foreignKey.GetNativeType();
                        values.SetValue(ReferencedSchemaNameColumn, referencedSchema ?? connection.GetSchema());
                        values.SetValue(ReferencedTableNameColumn, foreignKey.GetClrType());
                        values.SetValue(ReferencedColumnNameColumn, foreignKey.GetCatalog());
                        FillExtraColumns(extraColumns, values, foreignKey);
                        IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                        rows.Add(row);
                    }
                }
                catch (Exception ex)
                {
                    if (!HandleError(context, ex))
                    {
                        throw;
                    }
                }
            }

            return rows;
        }
    }
}
