/*
 * Turns a CREATE TABLE statement into an INSERT into table bqc, with one null-valued column per
 * column definition. The INSERT is sent through ggg, the ok and n reply fields are read without
 * being checked, and a column-less result set is returned.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVT : gHJ
    {
        private readonly gDA results = new gDA(new ColumnInfo[0]);

        protected internal gVT(IDataConnection connection, gHw owner, SqlStatement statement) : base(connection, owner, statement, new QueryParameterCollection())
        {
        }

        protected internal override IResultSet oB()
        {
            h = new ggg(this.o, c, new wxs[0]);
            SqlInsertStatement insert = new SqlInsertStatement(null);
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            SqlCreateTableStatement create = (SqlCreateTableStatement)(object)this.B;
            foreach (SqlColumnDefinition definition in create.GetColumnDefinitions())
            {
                // Each definition becomes a column set to NULL by name only: CREATE TABLE t (a
                // INT, b TEXT) turns into columns a and b, both NULL, and the declared types are
                // not passed on.
                SqlColumn column = new SqlGeneralColumn(definition.ColumnName, new SqlValueExpression(SqlValue.GetNullValueInstance()));
                columns.Add(column);
            }
            insert.SetColumns(columns);
            // The INSERT target is bqc, not the table named in the CREATE statement. h.oI is given
            // this INSERT rather than B.
            insert.SetTable(bqc);
            h.oI(insert);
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
