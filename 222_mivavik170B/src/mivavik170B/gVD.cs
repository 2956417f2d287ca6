/*
 * Handles an INSERT whose source is a SELECT. It takes rows from store.F for the SELECT's table
 * name, may add a fresh _id to each row, and sends the rows through ggg. Write errors are read
 * from the $cmd.writeErrors path of the reply into a list via gVI.D. The store, the rows and that
 * list are then passed to gVI.y, and a column-less result set is returned.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVD : gHJ
    {
        private readonly EH store;
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVD(IDataConnection connection, gHw owner, SqlStatement statement) : base(connection, owner, statement, new QueryParameterCollection())
        {
            store = ((BA)(object)this.o).q();
        }

        protected internal override IResultSet oB()
        {
            store.T("LastResultInfo");
            SqlInsertStatement insert = (SqlInsertStatement)(object)this.B;
            string tableName = insert.GetSelect().GetTableName();
            wxs[] rows = store.F(tableName);
            // When c.u is set and no statement column is named _id, each row gets a gVA.E() value
            // under _id and an _id column is appended to B. This keeps the row fields and the
            // statement columns in step before ggg sees them.
            if (c.u)
            {
                bool hasId = false;
                foreach (SqlColumn column in B.GetColumns())
                {
                    if (VD.Z("_id", column.GetColumnName()))
                    {
                        hasId = true;
                        break;
                    }
                }
                if (!hasId)
                {
                    for (int index = 0; index < rows.Length; index++)
                    {
                        wxs row = rows[index];
                        row.ff("_id", gVA.E());
                    }
                    SqlColumn idColumn = new SqlGeneralColumn("_id");
                    B.GetColumns().Add(idColumn);
                }
            }
            h = new ggg(this.o, c, rows);
            h.oI(B);
            QueryRequest request = new QueryRequest(G, gHu.C, c.v);
            request.h = -1;
            request.S = h.oN();
            request.Q = h.od();
            // A fixed SELECT of index, code and errmsg over [$cmd.writeErrors] is parsed only to
            // give gDY the column layout it uses to read the error entries.
            string errorQuery = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
            gLH errorInfo = gLH.v(SqlParser.Parse(errorQuery).GetStatement());
            gLg errorPath = gLg.P(new SqlTable("$cmd.writeErrors"));
            gDo reader = new gDY(c, errorPath.S, errorInfo.g, errorInfo.R);
            gDB response = new gDB(R, request, reader);
            wgD<wxs> errors = new wgD<wxs>();
            gVI.D(R, response, errors);
            // response.oo() comes after gVI.D has consumed the response and before gVI.y receives
            // the errors.
            response.oo();
            gVI.y(store, rows, errors);
            IResultSet result = new gDf(results);
            return result;
        }
    }
}
