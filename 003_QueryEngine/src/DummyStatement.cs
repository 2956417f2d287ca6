/*
 * Runs a query against a one-row pseudo table. Prepare resolves the current table and builds a
 * column map that holds a single DUMMY string column only when StringUtil2.n(table, "DUAL") is
 * true. It passes that map to a TableResolver and to a SchemaColumnBuilder. Execute then returns
 * one buffered row whose DUMMY value is "X". Prepare must run before Execute, because Execute uses
 * the query target that Prepare wires to the builder. The column definition is shared by all
 * instances and created once under a static lock.
 */
using System;
using System.Threading;

namespace QueryEngine
{
    class DummyStatement : QueryStatement
    {
        /// <summary>
        /// Created by the first GetDummyColumns call and reused by every later call and instance.
        /// It is assigned only while SyncRoot is held.
        /// </summary>
        private static ResultList<ColumnInfo> dummyColumns;
        protected internal static object SyncRoot = new object();

        protected internal TableReference2 Table;
        private TableResolver resolver = null;

        public DummyStatement()
        {
        }

        /// <summary>
        /// The order matters. The column map must exist before the resolver is built from it. Any
        /// SelectExpander expansion replaces the query before the builder is applied to its B()
        /// target, so expanded columns are resolved too. Expansion is skipped when
        /// MetadataHelper.Hs holds for the table name or the query has no B() target.
        /// </summary>
        protected internal override void Prepare()
        {
            base.Prepare();
            Table = ResolveCurrentTable();
            columnMapCache = BuildColumnMap("", "", Table.GetTableName(), null);
            resolver = new TableResolver(context);
            resolver.BuildFromQuery(base.query, columnMapCache);
            bool skipExpand = MetadataHelper.Hs(Table.GetTableName()) || base.query.B() == null;
            if (!skipExpand)
            {
                SetQuery(SelectExpander.ExpandQuery(base.query, this));
            }
            SchemaColumnBuilder builder = new SchemaColumnBuilder(context, resolver, Table.GetCatalog(), Table.GetSchema(), Table.GetTableName(), columnMapCache);
            base.query.B().Qb(builder);
        }

        /// <summary>
        /// The returned rows are fixed: after connecting, the reader gets one row holding DUMMY =
        /// "X", with the target prepared in Prepare passed as its expression.
        /// </summary>
        protected internal override IRowSet Execute()
        {
            IQueryTarget target = base.query.B();
            context.Connect();
            ResultList<IRequestParameters> rows = new ResultList<IRequestParameters>();
            IRequestParameters row = SysRecordFactory.CreateRecord();
            row.SetParameter("DUMMY", "X");
            rows.Add(row);
            IRowSet result = new BufferedResultSet(rows, (ISqlExpression)target, context, this);
            return result;
        }

        protected internal virtual TypedHashtable<string, DescriptorCollection> BuildColumnMap(string catalog, string schema, string table, ResultList<AliasRef> aliases)
        {
            TypedHashtable<string, DescriptorCollection> map = new TypedHashtable<string, DescriptorCollection>();
            bool notDual = !StringUtil2.n(table, "DUAL");
            if (!notDual)
            {
                map.Set(table.ToLower(), GetDummyColumns(catalog, schema, table.ToLower()));
            }
            return map;
        }

        /// <summary>
        /// The ref-flag form of Monitor.Enter lets finally release SyncRoot only if it was actually
        /// taken, so an exception while building the column cannot leave the lock held.
        /// </summary>
        private DescriptorCollection GetDummyColumns(string catalog, string schema, string table)
        {
            bool locked = false;
            try
            {
                System.Threading.Monitor.Enter(SyncRoot, ref locked);
                if (dummyColumns == null)
                {
                    dummyColumns = new ResultList<ColumnInfo>();
                    int ordinal = 0;
                    dummyColumns.Add(SchemaHelper.CreateFormulaColumnDef(catalog, schema, table, "DUMMY", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(SyncRoot);
                }
            }
            DescriptorCollection columns = new DescriptorCollection((ColumnInfo[])dummyColumns.M(typeof(ColumnInfo)));
            return columns;
        }
    }
}
