/*
 * Handles a DELETE. It takes rows from store.F for the DELETE's table name and sends the statement
 * with those rows through ggH. The ok and n reply fields are read without being checked. The rows
 * then go to gVI.y with a new, empty list, and a column-less result set is returned.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVk : gHJ
    {
        private readonly EH store;
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVk(IDataConnection connection, gHw owner, SqlStatement statement) : base(connection, owner, statement, new QueryParameterCollection())
        {
            store = ((BA)(object)this.o).q();
        }

        protected internal override IResultSet oB()
        {
            store.T("LastResultInfo");
            SqlDeleteStatement delete = (SqlDeleteStatement)(object)this.B;
            wxs[] rows = store.F(delete.GetSelect().GetTableName());
            h = new ggH(this.o, c, rows);
            h.oI(B);
            QueryRequest request = new QueryRequest(G, gHu.C, c.v);
            request.h = -1;
            request.S = h.oN();
            request.Q = h.od();
            gDo reader = new gDT(c, gDw.T("ok, n", "ok, n"));
            gDB response = new gDB(R, request, reader);
            response.oM();
            response.oo();
            gVI.y(store, rows, new wgD<wxs>());
            IResultSet result = new gDf(results);
            return result;
        }
    }
}
