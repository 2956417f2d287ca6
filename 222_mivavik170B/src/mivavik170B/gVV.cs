/*
 * Builds one row from the statement's columns, sends it through ggD and returns a column-less
 * result set. The ok and n reply fields are read without being checked.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVV : gHJ
    {
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVV(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        protected internal override IResultSet oB()
        {
            wxs row = NI.i();
            foreach (SqlColumn column in B.GetColumns())
            {
                // The key is VD.vB of the column name, and the value is the evaluated value taken
                // as a string with "" as the default. If two columns yield the same key, both
                // calls to ff use it.
                string name = VD.vB(column.GetColumnName());
                SqlValue value = column.EvaluateValue();
                row.ff(name, value.GetValueAsString(""));
            }
            h = new ggD(this.o, c, new wxs[] { row });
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
