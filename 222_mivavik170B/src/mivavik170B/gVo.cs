/*
 * Sends the statement as built by ggL and reads only the ok and n fields of the reply, without
 * checking either. It always returns an empty result set with no columns.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVo : gHJ
    {
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVo(IDataConnection connection, gHw owner, SqlStatement statement) : base(connection, owner, statement, new QueryParameterCollection())
        {
        }

        protected internal override IResultSet oB()
        {
            h = new ggL(this.o, c);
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
