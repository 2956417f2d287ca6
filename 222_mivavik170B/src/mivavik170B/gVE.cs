/*
 * Sends the statement built by ggV and reads the ok and n fields of the reply. It returns a
 * column-less result set holding one NI.i() row per unit of n, provided ok is 1.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVE : gHJ
    {
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVE(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        protected internal override IResultSet oB()
        {
            h = new ggV(this.o, c, new wxs[0]);
            h.oI(B);
            QueryRequest request = new QueryRequest(G, gHu.C, c.v);
            request.h = -1;
            request.S = h.oN();
            request.Q = h.od();
            gDo reader = new gDT(c, gDw.T("ok, n", "ok, n"));
            gDB response = new gDB(R, request, reader);
            response.oM();
            // Both reply fields pass through ow.S.R with 11 and 255 before the int cast. Rows are
            // added only when ok is 1: ok 1 with n 3 yields three rows, and ok 0 with n 3 yields
            // none.
            int ok = (int)ow.S.R((string)response.oe(0), 11, 255);
            int affected = (int)ow.S.R((string)response.oe(1), 11, 255);
            if (1 == ok)
            {
                for (int index = 0; index < affected; index++)
                {
                    this.results.j.Add(NI.i());
                }
            }
            response.oo();
            IResultSet result = new gDf(results);
            return result;
        }
    }
}
