/*
 * Gets the shape of a query's result without reading its rows. The query is wrapped in a cursor
 * inside BEGIN and COMMIT, and zero or one row is fetched through the connection's r. Parameters
 * are first written into the SQL as values by CxN.
 */
namespace frp220H
{
	internal class CxC : CxG
	{
		public QN nJ(Cbf connection, CbS statementInfo, TUw parameters, int mode)
		{
			string sql = statementInfo.qP().g();
			CxN rewriter;
			bH context;
			TYH parsed;
			Tbk writer;
			GiQ builder;
			QN result, n;

			if (parameters.x() > 0)
			{
				rewriter = new CxN(connection, parameters);
				context = new CYf();
				parsed = TYH.C(sql, context);
				rewriter.eJ(parsed);
				writer = Tbk.y(context);
				writer.a(parsed.B());
				sql = writer.x();
            }

			connection.Gl("BEGIN");
			try
			{
			builder = new GiQ("DECLARE __cdataschemaonly CURSOR FOR (");
			builder.Yu(sql).Yu(")");
			connection.Gl(builder.ToString());
			builder.U(0);
			// Mode 2 fetches 0 rows; any other mode fetches 1.
			builder.Yu("FETCH ").Yu(mode == 2 ? "FORWARD 0" : "FORWARD 1");
			builder.Yu(" FROM __cdataschemaonly;");
			sql = builder.ToString();
			result = connection.r(connection, statementInfo, sql, new TUw(), mode, true);
			}
			finally
			{
			// COMMIT runs even if the fetch throws, so the transaction is always closed.
			connection.Gl("COMMIT");
			}
			n = result;
			return n;
		}
	}
}
