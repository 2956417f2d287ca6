/*
 * Builds the result for a table with a uIK mapping. The mapping supplies the writer, the name
 * given to urv and the row reader's root, and urQ wraps a uro row source unless query.a() is 0.
 */
using System;

namespace dgp200P
{
	internal sealed class uNz : uNM
	{
		protected internal uNz(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
		{
		}
		
		protected internal override Io ES()
		{
			lIQ query = (lIQ) Statement;
			uIK mapping = uIK.o(Table);

			QueryWriter = new uuP(Connection, Settings, mapping);

			SchemaReader = new uIX(Client, Connection.hr());
			
			Request = new urv(DatabaseName, mapping.v, Settings.slaveok);

			if (query.a() != -1)
			{
				Request.U = query.a();
			}

			if (query.q() != -1)
			{
				Request.o = query.q();
			}
			
			uIG projection = uIG.i(Statement);
			RowReader = new urz(Settings, mapping.dbb, projection.e, projection.v);

			// The statement is written even when a() is 0, and no error list is checked.
			QueryWriter.Ah(Statement);

			Request.W = QueryWriter.AV();
			Request.e = QueryWriter.AK();
		
			laK[] fields = SchemaReader.cJ(DatabaseName, Statement);

			Io resultset;
			if (query.a() == 0)
			{
				resultset = new urW(fields);
			}
			else
			{
				Io r = new urQ(fields, new uro(Client, Request, RowReader), Converter, Settings);
				resultset = r;
			}
			
			return resultset;
		}
	}
}
