/*
 * Builds the rows of the sys_catalogs schema rowset. ReadRows asks the connection for its list of
 * named value sets and emits one row per entry, with the entry's name in the first cell and any
 * extra columns from the context after it. DefineColumns must run before ReadRows, because
 * ReadRows merges the columns array it fills with the extra columns to build the row header.
 */
using System;

namespace Archiving
{
    internal sealed class CatalogsRowset : SchemaRowsetBase
    {
        public CatalogsRowset() : base("sys_catalogs")
        {
        }
        /// <summary>
        /// Index of the only built-in column; extra columns returned by GetExtraColumns come after
        /// it in every row.
        /// </summary>
        public static readonly int CatalogNameColumn = 0;

        public override void DefineColumns()
        {
            columns = new ColumnDefinition[1];
            columns[CatalogNameColumn] = this.DefineStringColumn(CatalogNameColumn, "CatalogName", 255);
            base.DefineColumns();
        }

        protected internal override ContextKey? GetRowsetKind()
        {
            ContextKey? kind = ContextKey.SysCatalogs;
            return kind;
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            NamedValueSet[] catalogs = null;
            try
            {
                // A failure is handed to HandleError, and it is rethrown only when that returns
                // false. Otherwise catalogs stays null and the method returns an empty list
                // instead of an exception.
                catalogs = ((EvdeFenConnection)((TranslatorBase)context).GetConnection()).GetUserViews();
            }
            catch (Exception ex)
            {
                if (!HandleError(context, ex))
                {
                    throw;
                }
            }
            var rows = new ItemList2<IConfigSource>();
            if (catalogs != null)
            {
                ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
                ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
                ConnectionSettings header = BuildResultColumns(resultColumns);
                foreach (NamedValueSet catalog in catalogs)
                {
                    // Resize sizes the value store to the merged column count, so SetValue can
                    // write the built-in and extra cells by index.
                    CookieCollection values = new CookieCollection(resultColumns.Length);
                    values.Resize(resultColumns.Length);
                    values.SetValue(CatalogNameColumn, catalog.GetName());
                    FillExtraColumns(extraColumns, values, catalog);
                    // Every row shares the one header built above, so all rows of the result have
                    // the same column layout.
                    IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                    rows.Add(row);
                }
            }

            return rows;
        }
    }
}
