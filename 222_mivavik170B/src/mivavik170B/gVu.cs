/*
 * Sends the statement as built by ggB and reads the ok and n fields without checking them. It
 * returns a new empty result set with no columns, created fresh inside oB rather than held in a
 * field.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVu : gHJ
    {
        protected internal gVu(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        protected internal override IResultSet oB()
        {
            h = new ggB(this.o, c);
            h.oI(B);
            QueryRequest request = new QueryRequest(G, gHu.C, c.v);
            request.h = -1;
            request.S = h.oN();
            request.Q = h.od();
            gDo reader = new gDT(c, gDw.T("ok, n", "ok, n"));
            gDB response = new gDB(R, request, reader);
            response.oM();
            response.oo();
            gDA results = new gDA(new ColumnInfo[0]);
            IResultSet result = new gDf(results);
            return result;
        }
    }
}
