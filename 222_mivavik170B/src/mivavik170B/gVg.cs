/*
 * Runs a prebuilt gDM query. gDs supplies the columns, and the table name is the query's y() parts
 * joined with c.bpw by gVw.E. A gDY reader over that table's path and a SELECT of those columns
 * feeds the gDH result set. Unlike gVR, the request goes to path.L and its h field is left unset.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVg : gHJ
    {
        private readonly gDM query;

        protected internal gVg(IDataConnection connection, gHw owner, gDM query) : base(connection, owner, null, null)
        {
            this.query = query;
        }

        protected internal override IResultSet oB()
        {
            h = new ggR(this.o, c, R, query);
            gwC metadata = new gDs(R, this.o.GetCatalogName(), query);
            ColumnInfo[] columns = metadata.fp(G, query);
            QueryRequest request;
            SqlTable table = gVw.E(query.y(), c.bpw);
            gLg path = gLg.P(table);
            request = new QueryRequest(G, path.L, c.v);
            gLH selectInfo = gLH.v(gVw.s(columns, table));
            this.V = new gDY(c, path.S, selectInfo.g, selectInfo.R);
            request.S = h.oN();
            request.Q = h.od();
            IResultSet result = new gDH(columns, new gDB(R, request, this.V), this.o);
            return result;
        }
    }
}
