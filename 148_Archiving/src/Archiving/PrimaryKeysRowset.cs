/*
 * Builds sys_primarykeys rows. ReadRows reads single catalog, schema and table filters plus a
 * ColumnName lookup, then fetches primary keys from the connection with key names resolved. Each
 * key column that passes the lookup becomes one row holding its names, sequence number and key
 * name. A fetch failure accepted by HandleError, or a null result, gives an empty list.
 */
using System;

namespace Archiving
{
    internal sealed class PrimaryKeysRowset : SchemaRowsetBase
    {
        public PrimaryKeysRowset() : base("sys_primarykeys")
        {
        }
        /// <summary>
        /// Cell indexes matching the positions filled in DefineColumns; extra columns follow index
        /// 5.
        /// </summary>
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int KeySeqColumn = 4;
        public static readonly int KeyNameColumn = 5;

        public override void DefineColumns()
        {
            columns = new ColumnDefinition[6];
            columns[0] = this.DefineStringColumn(0, "CatalogName", 255);
            columns[1] = this.DefineStringColumn(1, "SchemaName", 255);
            columns[2] = this.DefineStringColumn(2, "TableName", 512);
            columns[3] = this.DefineStringColumn(3, "ColumnName", 512);
            columns[4] = DefineSmallIntColumn(4, "KeySeq");
            columns[5] = this.DefineStringColumn(5, "KeyName", 255);
            base.DefineColumns();
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            var connection = (EvdeFenConnection)((TranslatorBase)context).GetConnection();
            string catalogName = this.GetFilterValue(query, "CatalogName", parameters);
            string schemaName = this.GetFilterValue(query, "SchemaName", parameters);
            string tableName = this.GetFilterValue(query, "TableName", parameters);
            // The lookup holds a pattern or a value list; the loop tests the pattern first and
            // then the values, and either test is skipped when that part is null.
            SchemaRowsetBase.KeyLookup columnLookup = GetKeyLookup(query, "ColumnName", parameters);
            KeyInfo[] primaryKeys = null;
            try
            {
                var options = new KeyOptions();
                // Only ResolveKeyNames is set here; the other options keep whatever KeyOptions
                // starts with.
                options.ResolveKeyNames = true;
                primaryKeys = connection.GetPrimaryKeys(catalogName, schemaName, tableName, options);
            }
            catch (Exception ex)
            {
                if (!HandleError(context, ex))
                {
                    throw;
                }
            }

            if (primaryKeys == null)
            {
                var emptyRows = new ItemList2<IConfigSource>();
                return emptyRows;
            }

            var rows = new ItemList2<IConfigSource>();
            ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
            ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
            ConnectionSettings header = BuildResultColumns(resultColumns);
            for (int index = 0; index < primaryKeys.Length; index = index + 1)
            {
                KeyInfo primaryKey = primaryKeys[index];
                // A key column must pass both tests to be kept; for example, with a value list of
                // "ID", a key on column "CODE" is skipped.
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
                // The key sequence is converted with string.Concat, so a sequence of 2 is stored
                // as "2".
                values.SetValue(KeySeqColumn, string.Concat(primaryKey.GetKeySeq()));
                values.SetValue(KeyNameColumn, primaryKey.GetKeyName());
                FillExtraColumns(extraColumns, values, primaryKey);
                IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }
    }
}
