/*
 * Builds sys_tables rows. ReadRows collects the catalog, schema and table filters, as lists or as
 * single values when single-value filtering applies to "Tables", along with the TableType list. It
 * fetches tables for every combination from CombineFilters into one collection and writes a row
 * per table. IsUpdateable comes from the table's attribute, falling back to false for views and
 * true otherwise. IsStandardTable comes from another attribute and falls back to false.
 */
using System;

namespace Archiving
{
    internal sealed class TablesRowset : SchemaRowsetBase
    {
        public TablesRowset() : base("sys_tables")
        {
        }
        /// <summary>
        /// Cell indexes matching the positions filled in DefineColumns; extra columns follow index
        /// 6.
        /// </summary>
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int TableTypeColumn = 3;
        public static readonly int DescriptionColumn = 4;
        public static readonly int IsUpdateableColumn = 5;
        public static readonly int IsStandardTableColumn = 6;

        public override void DefineColumns()
        {
            columns = new ColumnDefinition[7];
            columns[0] = this.DefineStringColumn(0, "CatalogName", 255);
            columns[1] = this.DefineStringColumn(1, "SchemaName", 255);
            columns[2] = this.DefineStringColumn(2, "TableName", 512);
            columns[3] = this.DefineStringColumn(3, "TableType", 512);
            columns[4] = this.DefineStringColumn(4, "Description", 512);
            columns[5] = this.DefineBoolColumn(5, "IsUpdateable");
            columns[6] = this.DefineBoolColumn(6, "IsStandardTable");
            base.DefineColumns();
        }

        protected internal override ContextKey? GetRowsetKind()
        {
            ContextKey? kind = ContextKey.SysTables;
            return kind;
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            var connection = (EvdeFenConnection)((TranslatorBase)context).GetConnection();
            bool singleValue = ConnectionFactory3.UsesSingleValueFilter(connection, "Tables");
            string[] catalogNames = !singleValue ? this.GetFilterValues(query, "CatalogName", parameters) : new string[] { this.GetFilterValue(query, "CatalogName", parameters) };
            string[] schemaNames = !singleValue ? this.GetFilterValues(query, "SchemaName", parameters) : new string[] { this.GetFilterValue(query, "SchemaName", parameters) };
            string[] tableNames = !singleValue ? this.GetFilterValues(query, "TableName", parameters) : new string[] { this.GetFilterValue(query, "TableName", parameters) };
            // The table type list is passed unchanged to every GetTables call instead of being
            // part of the combinations.
            string[] tableTypes = GetFilterList(query, "TableType", parameters);
            var options = new TableOptions();
            options.UseCache = connection.GetBoolSettingOr(ContextKey.CacheMetadata, true);
            options.ForceRefresh = false;
            options.IncludeExtendedInfo = true;
            // Views are always requested. System tables follow the shared default settings, with
            // true as the fallback.
            options.IncludeViews = true;
            options.IncludeSystemTables = ConnectorSetup.DefaultSettings.GetBoolOrDefault(ContextKey.IncludeSystemTables, true);
            var tables = new TableCollection();
            ItemList2<string[]> combinations = CombineFilters(catalogNames, schemaNames, tableNames);
            for (int index = 0; index < combinations.GetLength(); index = index + 1)
            {
                string[] combination = combinations.GetItem(index);
                try
                {
                    // When HandleError accepts a failure, only that combination is skipped; tables
                    // gathered from earlier combinations stay.
                    tables.AddRange(connection.GetTables(combination[0], combination[1], combination[2], tableTypes, options));
                }
                catch (Exception ex)
                {
                    if (!HandleError(context, ex))
                    {
                        throw;
                    }
                }
            }

            // With no tables gathered, an empty list is returned before the header is built.
            if (tables.GetCount() == 0)
            {
                var emptyRows = new ItemList2<IConfigSource>();
                return emptyRows;
            }

            var rows = new ItemList2<IConfigSource>();
            ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
            ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
            ConnectionSettings header = BuildResultColumns(resultColumns);
            for (int index = 0; index < tables.GetCount(); index = index + 1)
            {
                TableInfo table = tables.GetTableAt(index);
                CookieCollection values = new CookieCollection(resultColumns.Length);
                values.Resize(resultColumns.Length);
                values.SetValue(CatalogNameColumn, table.GetCatalogName());
                values.SetValue(SchemaNameColumn, table.GetSchemaName());
                values.SetValue(TableNameColumn, table.GetTableName());
                values.SetValue(TableTypeColumn, table.GetTableType());
                values.SetValue(DescriptionColumn, table.GetDescription());
                values.SetValue(IsUpdateableColumn, GetUpdateable(table, table.GetTableType()));
                // A missing or unparseable IsStandardTable attribute is reported as "false".
                values.SetValue(IsStandardTableColumn, (StringUtil.ParseBool(table.GetAttribute("IsStandardTable"), false) ? "true" : "false"));
                FillExtraColumns(extraColumns, values, table);
                IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// A parseable IsUpdateable attribute decides the result. Without one, the fallback is
        /// false when ContainsItem finds tableType in "VIEW" and true otherwise. For example, a
        /// "TABLE" with no attribute gives "true", and a "VIEW" with no attribute gives "false".
        /// </summary>
        private static string GetUpdateable(TableInfo table, string tableType)
        {
            if (StringUtil.IsBlank(tableType))
            {
                tableType = table.GetTableType();
            }

            bool defaultUpdateable = (StringUtil.ContainsItem("VIEW", tableType) ? false : true);
            string result = (StringUtil.ParseBool(table.GetAttribute("IsUpdateable"), defaultUpdateable) ? "true" : "false");
            return result;
        }
    }
}
