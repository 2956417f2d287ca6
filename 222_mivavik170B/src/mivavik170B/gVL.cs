/*
 * Handles an INSERT whose source is a SELECT, with no _id generation. It takes rows from store.F
 * for the SELECT's table name and sends them through ggD. A new list is passed to gVI.D together
 * with the response, which is read through a gDY over $cmd.writeErrors. The store, the rows and
 * that list then go to gVI.y, and a column-less result set is returned.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVL : gHJ
    {
        private readonly EH store;
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVL(IDataConnection connection, gHw owner, SqlStatement statement) : base(connection, owner, statement, new QueryParameterCollection())
        {
            store = ((BA)(object)this.o).q();
        }

        protected internal override IResultSet oB()
        {
            store.T("LastResultInfo");
            SqlInsertStatement insert = (SqlInsertStatement)(object)this.B;
            string tableName = insert.GetSelect().GetTableName();
            // The same rows array is given to ggD for the request and to gVI.y after the reply, so
            // both work on one set of row objects.
            wxs[] rows = store.F(tableName);
            h = new ggD(this.o, c, rows);
            h.oI(B);
            QueryRequest request = new QueryRequest(G, gHu.C, c.v);
            request.h = -1;
            request.S = h.oN();
            request.Q = h.od();
            // The parsed SELECT is used only to give gDY the index, code and errmsg column layout
            // for reading the write errors.
            string errorQuery = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
            gLH errorInfo = gLH.v(SqlParser.Parse(errorQuery).GetStatement());
            gLg errorPath = gLg.P(new SqlTable("$cmd.writeErrors"));
            gDo reader = new gDY(c, errorPath.S, errorInfo.g, errorInfo.R);
            gDB response = new gDB(R, request, reader);
            wgD<wxs> errors = new wgD<wxs>();
            gVI.D(R, response, errors);
            response.oo();
            gVI.y(store, rows, errors);
            IResultSet result = new gDf(results);
            return result;
        }
    }
}
