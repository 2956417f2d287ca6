/*
 * Builds sys_schemas rows. ReadRows passes the CatalogName filter to the connection's
 * GetFilteredViews and writes one row per returned entry, holding its catalog name, schema name
 * and any extra columns. If the call fails and HandleError accepts the error, or the call returns
 * null, the result is an empty list.
 */
using System;

namespace Archiving
{
    internal sealed class SchemasRowset : SchemaRowsetBase
    {
        public SchemasRowset() : base("sys_schemas")
        {
        }
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;

        public override void DefineColumns()
        {
            // base.columns is the same field that the other rowsets assign as columns; ReadRows
            // reads it to build the header.
            base.columns = new ColumnDefinition[2];
            base.columns[0] = this.DefineStringColumn(0, "CatalogName", 255);
            base.columns[1] = this.DefineStringColumn(1, "SchemaName", 255);
            base.DefineColumns();
        }

        protected internal override ContextKey? GetRowsetKind()
        {
            ContextKey? kind = ContextKey.SysSchemas;
            return kind;
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            RoutineInfo[] schemas = null;
            try
            {
                // Reading the filter happens inside the try, so an error while reading it is also
                // passed to HandleError.
                string catalogName = this.GetFilterValue(query, "CatalogName", parameters);
                schemas = ((EvdeFenConnection)((TranslatorBase)context).GetConnection()).GetFilteredViews(catalogName);
            }
            catch (Exception ex)
            {
                if (!HandleError(context, ex))
                {
                    throw;
                }
            }

            var rows = new ItemList2<IConfigSource>();
            // The header is built only when there are entries, so an empty result skips the
            // extra-column lookup.
            if (schemas != null)
            {
                ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
                ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
                ConnectionSettings header = BuildResultColumns(resultColumns);
                foreach (RoutineInfo schema in schemas)
                {
                    CookieCollection values = new CookieCollection(resultColumns.Length);
                    values.Resize(resultColumns.Length);
                    values.SetValue(CatalogNameColumn, schema.GetCatalogName());
                    values.SetValue(SchemaNameColumn, schema.GetSchemaName());
                    FillExtraColumns(extraColumns, values, schema);
                    IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                    rows.Add(row);
                }
            }

            return rows;
        }
    }
}
