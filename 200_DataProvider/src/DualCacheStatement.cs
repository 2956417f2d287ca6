/*
 * Handles queries against the DUAL table by building an in-memory one-row result from a column
 * list that is created once and shared by all instances. InitializeParameters resolves the target
 * table and the column map. BuildResult relabels the shared columns with the table's alias before
 * wrapping the row for the select.
 */
using System;

namespace DataProvider
{
    internal class DualCacheStatement : DataStatement
    {
        private static ConnectionSettings5[] dualColumns;
        protected internal QualifiedName targetTable;

        public DualCacheStatement()
        {
        }

        protected internal override void InitializeParameters()
        {
            base.InitializeParameters();
            ApplyFields(Query);
            targetTable = CreateSchema();
            // The map gets an entry only when the table name is DUAL, ignoring case.
            Columns = CreateDualMap("", "", targetTable.GetName(), null);
            // Permissions are applied only for a named table and a select query.
            if (!StringUtil.IsNullOrEmpty(targetTable.GetName()) && Query.AsSelect() != null)
            {
                UpdateQuery(QueryRewriter.ApplyPermissions(Query, this));
            }
        }

        protected internal override ResultSet BuildResult()
        {
            SelectStatement select = Query.AsSelect();
            // A distinct alias replaces each column's table label; without one, the column's own
            // GetUsername value is kept.
            string alias = targetTable.HasDistinctAlias() ? targetTable.GetAlias() : null;
            ColumnInfoCollection source = GetDualColumns(null, null, "dual");
            ColumnInfoCollection columns = new ColumnInfoCollection();
            foreach (ConnectionSettings5 column in source.ToArray())
            {
                columns.Add(ExtendedSettings.FromSettings(column.GetId(), column.GetUsername(),
                    StringUtil.IsNullOrEmpty(alias) ? column.GetUsername() : alias,
                    column.GetPassword(), column.GetPassword(), column));
            }
            TypeMappingList row = new TypeMappingList();
            // The single row holds one null entry.
            row.Add(null);
            ResultSet rows = new QueryBuilder(Database, null).WithRow(columns.ToArray(), row).Build();
            DefaultEngineContext context = new DefaultEngineContext(Database, null, new ConnectionSettings5[0]);
            // Auto caching is turned off in the row binder context of this synthetic result.
            context.SetValue(ConnectionOption.AutoCache, "Disable");
            WrapperResultSet result = new WrapperResultSet(Database, select, rows);
            result.SetColumnNamer(new ColumnBuilder(rows.GetColumns()));
            result.SetRowBinder(context);
            result.SetReady(false);
            result.Initialize();
            return result;
        }

        protected internal virtual ConnectionProperties<string, ColumnInfoCollection> CreateDualMap(string catalog, string schema, string table, RecordList2<Projection> projections)
        {
            ConnectionProperties<string, ColumnInfoCollection> map = new ConnectionProperties<string, ColumnInfoCollection>();
            if (StringSlicer.EqualsIgnoreCase(table, "DUAL"))
            {
                // The key is lowercased, so "Dual" and "DUAL" are both stored under "dual".
                map.Set(table.ToLower(), GetDualColumns(catalog, schema, table.ToLower()));
            }
            return map;
        }

        private ColumnInfoCollection GetDualColumns(string catalog, string schema, string table)
        {
            // The shared column list is built under syncLock on the first call only. The catalog,
            // schema and table of that first call decide its contents, and later calls just wrap
            // the stored array.
            lock (syncLock)
            {
                if (dualColumns == null)
                {
                    dualColumns = DataTypeNames.BuildColumns(catalog, schema, table);
                }
            }
            return new ColumnInfoCollection(dualColumns);
        }

        protected internal static object syncLock = new object();
    }
}
