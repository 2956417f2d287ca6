/*
 * Runs a single-row INSERT and returns a result set with one _id column. If the statement has no
 * _id column and c.u is set, a string from gVA.E() is appended as _id, carrying ObjectId metadata,
 * before ggg builds the request. The reply's ok and n and the first write error are read. If an
 * error index is present, the message goes to R.fB and the prepared result row is dropped, so the
 * result set comes back empty.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVH : gHJ
    {
        /// <summary>
        /// Shared metadata for a generated _id column, with type code 16, size 2000 and type name
        /// bson:ObjectId. It is attached to the column appended in oB.
        /// </summary>
        private static ColumnInfo IdColumnInfo = new ColumnInfo(0, "_id", null, null, null, null, "_id", "_id", 16, 2000, 0, 0, "bson:ObjectId", false, false, false, false, false, false, false, null, null, null);
        private static SqlColumnMeta IdColumnMeta = new SqlColumnMeta(IdColumnInfo);
        private readonly gDA results = new gDA(new ColumnInfo[] { new ColumnInfo(0, new ColumnInfo("_id", 16, 2000)) });

        protected internal gVH(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        protected internal override IResultSet oB()
        {
            bool hasId = false;
            SqlColumn idColumn = null;
            foreach (SqlColumn column in B.GetColumns())
            {
                if (VD.Z("_id", column.GetColumnName()))
                {
                    hasId = true;
                    idColumn = column;
                    break;
                }
            }
            // A statement that already names _id keeps its own column and value. Nothing is
            // generated in that case, even when c.u is set.
            if (!hasId && c.u)
            {
                string id = gVA.E();
                idColumn = new SqlGeneralColumn("_id", new SqlValueExpression(new SqlValue(SqlValueType.STRING, id)));
                idColumn.SetMetadata(IdColumnMeta);
                B.GetColumns().Add(idColumn);
            }
            h = new ggg(this.o, c, new wxs[0]);
            h.oI(B);
            QueryRequest request = new QueryRequest(G, gHu.C, c.v);
            request.h = -1;
            request.S = h.oN();
            request.Q = h.od();
            // The result row carries the _id value whether it came from the statement or from
            // gVA.E(). When there is no _id and c.u is off, the row is added with no fields.
            wxs row = NI.i();
            if (idColumn != null)
            {
                row.ff("_id", idColumn.GetValueExpr().Evaluate().GetValueAsString(""));
            }
            this.results.j.Add(row);
            // Only the first write error, writeErrors.0, is read. Reply positions 2, 3 and 4 hold
            // its index, code and errmsg.
            gDo reader = new gDT(c, gDw.T("ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg", "ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg"));
            gDB response = new gDB(R, request, reader);
            response.oM();
            string errorIndex = (string)response.oe(2);
            string errorCode = (string)response.oe(3);
            string errorMessage = (string)response.oe(4);
            response.oo();
            // The error path is taken only when VD.vQ(errorIndex) is false. Clearing j leaves the
            // result set with its _id column and no rows.
            if (!VD.vQ(errorIndex))
            {
                R.fB(gHo.C("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", errorIndex, errorCode, errorMessage), 0);
                this.results.j.Clear();
            }
            IResultSet result = new gDf(results);
            return result;
        }
    }
}
