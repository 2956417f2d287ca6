/*
 * gVR runs a prebuilt gDM query against the first entry of its y() list and returns a gDH result
 * set over the reply. The columns come from gDs metadata. gVw.s turns them into a SELECT, and
 * gDw.P with '.' builds the field list for a gDT reader from that SELECT's columns. gVw's two
 * static helpers are also used by gVg, which builds its table name with gVw.E instead of taking
 * only the first part.
 */
using System;
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVR : gHJ
    {
        private readonly gDM query;

        protected internal gVR(IDataConnection connection, gHw owner, gDM query) : base(connection, owner, null, null)
        {
            this.query = query;
        }

        protected internal override IResultSet oB()
        {
            h = new ggR(this.o, c, R, query);
            gwC metadata = new gDs(R, this.o.GetCatalogName(), query);
            ColumnInfo[] columns = metadata.fp(G, query);
            QueryRequest request;
            // Only the first part of query.y() names the table. Compare gVg, which joins all parts
            // with c.bpw.
            SqlTable table = new SqlTable(query.y().fe(0));
            request = new QueryRequest(G, table.GetName(), c.v);
            SqlStatement select = gVw.s(columns, table);
            this.V = new gDT(c, gDw.P(select.GetColumns(), "."[0]));
            request.S = h.oN();
            request.Q = h.od();
            IResultSet result = new gDH(columns, new gDB(R, request, this.V), this.o);
            return result;
        }
    }

    internal sealed class gVw
    {
        /// <summary>
        /// Builds a SELECT of each ColumnInfo's name, in array order, over the given table. Only
        /// names are carried over, so aliases and types from the ColumnInfo are not part of the
        /// statement.
        /// </summary>
        public static SqlStatement s(ColumnInfo[] columns, SqlTable table)
        {
            SqlSelectStatement select = new SqlSelectStatement(null);
            SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnInfo column = columns[index];
                selectColumns.Add(new SqlGeneralColumn(column.GetColumnName()));
            }
            select.SetColumns(selectColumns);
            select.SetTable(table);
            SqlStatement statement = select;
            return statement;
        }

        /// <summary>
        /// Joins the parts into a single table name. rp is called with the separator before each
        /// part only when builder.C() is above zero, so no separator is added before the first
        /// part.
        /// </summary>
        public static SqlTable E(wgD<string> parts, string separator)
        {
            wuq builder = new wuq();
            wuH<string> iterator = parts.u();
            try
            {
                while (iterator.MoveNext())
                {
                    string part = iterator.get_Current();
                    if (0 < builder.C())
                    {
                        builder.rp(separator);
                    }
                    builder.rp(part);
                }
            }
            finally
            {
                // The iterator is disposed in finally, so it is released even if MoveNext or rp
                // throws partway through the parts.
                if (iterator != null)
                {
                    ((IDisposable)iterator).Dispose();
                }
            }
            SqlTable table = new SqlTable(builder.ToString());
            return table;
        }
    }
}
