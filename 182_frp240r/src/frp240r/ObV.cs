/*
 * Runs a statement through a cursor inside a BEGIN/COMMIT block, so that a FETCH returns at most
 * one row. When parameters are present, they are first inlined as literals by ObH into a parsed
 * copy of the query, and the copy is written back to text.
 */
using frp240r;
#nullable disable

#region


#endregion

namespace frp240r
{
    internal class ObV : Obu
    {
        public El Ge(OGV connection, OSW statement, TOV parameters, int mode)
        {
            string query = statement.AZ().Y();
            // With no parameters, the statement text is used as is.
            if (parameters.q() > 0)
            {
                ObH inliner = new ObH(connection, parameters);
                EV dialect = new YdK();
                JzM parsed = JzM.V(query, dialect);
                inliner.Jm(parsed);
                JbS writer = JbS.B(dialect);
                writer.n(parsed.W());
                query = writer.I();
            }
            connection.z("BEGIN");
            try
            {
            OKc sql = new OKc("DECLARE __cdataschemaonly CURSOR FOR (");
            sql.NH(query).NH(")");
            connection.z(sql.ToString());
            sql.j(0);
            // Mode 2 fetches FORWARD 0 and any other mode FORWARD 1. The mode is also passed on to
            // connection.x.
            sql.NH("FETCH ").NH(mode == 2 ? "FORWARD 0" : "FORWARD 1");
            sql.NH(" FROM __cdataschemaonly;");
            query = sql.ToString();
            El result = connection.x(connection, statement, query, new TOV(), mode, true);
            connection.z("COMMIT");
            return result;
            }
            catch
            {
            connection.z("ROLLBACK");
            throw;
            }
        }
    }
}
