/*
 * Sends one request built by ggH from the statement and reads the ok and n fields of the reply
 * through gDT. Neither value is inspected, and an empty result set with no columns is returned
 * whatever they hold.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVB : gHJ
    {
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVB(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        protected internal override IResultSet oB()
        {
            h = new ggH(this.o, c, new wxs[0]);
            h.oI(B);
            QueryRequest request = new QueryRequest(G, gHu.C, c.v);
            request.h = -1;
            request.S = h.oN();
            request.Q = h.od();
            gDo reader = new gDT(c, gDw.T("ok, n", "ok, n"));
            gDB response = new gDB(R, request, reader);
            response.oM();
            response.oo();
            IResultSet result = new gDf(results);
            return result;
        }
    }
}
