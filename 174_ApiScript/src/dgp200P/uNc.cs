/*
 * Builds the result in one of two ways, chosen by Settings.useFindAPI. The first is a cursor
 * request read through uSP, with one reader for cursor.firstBatch and one for cursor.nextBatch,
 * and exposed by ura. The second is a plain query request read through uro and exposed by urX,
 * with urW used instead when query.a() is 0.
 */
using System;

namespace dgp200P
{
	internal sealed class uNc : uNM
	{
		public uNc(IE e, uha f, lNM g) : base(e, f, g, null)
		{
		}
		protected internal override Io ES()
		{
            if (this.Settings.useFindAPI)
			{
				return CreateCursorResult();
			}
			
			return CreateQueryResult();
		}
		
		private Io CreateCursorResult()
		{
            QueryWriter = new uSr(Connection, this.Settings);
			// The writer gets a fresh lIX that copies the table, UO, C and G from the statement
			// but carries an empty column list.
			lIX query = new lIX((ET) null);
			query.cQ(Statement.UV());

			lTh<lTE> columns = new lTh<lTE>();
			query.cw(columns);

			query.cP(Statement.UO());
			query.j(((lIX) Statement).C());
			query.R(((lIX) Statement).G());

			QueryWriter.Ah(query);

			// This request uses Statement.s() rather than Table.v(), and U is set to -1 after the
			// writer output is copied in.
			Request = new urv(DatabaseName, Statement.s(), this.Settings.slaveok);

			Request.W = QueryWriter.AV();
			Request.e = QueryWriter.AK();
			Request.U = -1;
			
			SchemaReader = new uuv(Connection, Client, Connection.hr());
			laK[] fields = SchemaReader.cJ(DatabaseName, this.Statement);

			urI[] statusColumns = urI.G("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
			urI firstBatch = urI.j("cursor.firstBatch", "cursor.firstBatch");
			urI nextBatch = urI.j("cursor.nextBatch", "cursor.nextBatch");

			urI[] rootColumns = new urI[] {new urI()};

			// $ROOT is placed right after the status columns: with N status columns it gets index
			// N, and uSP is given N - 1.
			rootColumns[0].U = "$ROOT";
			rootColumns[0].dar = statusColumns.Length;
			
			// skip the status columns and read each document as a whole
			urM firstReader = new urz(this.Settings, firstBatch, rootColumns, statusColumns);
			urM nextReader = new urz(this.Settings, nextBatch, rootColumns, statusColumns);	
			
			uSP cursor = new uSP(Client, Request, firstReader, nextReader, statusColumns.Length - 1);		
	
			Io result = new ura(fields, cursor, statusColumns.Length, Converter, this.Settings);
			return result;            
		}
		
		private Io CreateQueryResult()
		{
			lIQ query = (lIQ) Statement;
			YaP errors = new YaP();
			QueryWriter = new uuJ(Connection, this.Settings, errors);
			// Unlike the cursor path, this path copies a() and q() into the request and always
			// uses uuv and uro with false. The error list is checked only when the statement is
			// written.
			Request = new urv(DatabaseName, Table.v(), this.Settings.slaveok, this.Settings.noCursorTimeout);
			
			if (query.a() != -1)
			{
				Request.U = query.a();
			}
			
			if (query.q() != -1)
			{
				Request.o = query.q();
			}
			
			SchemaReader = new uuv(Connection, Client, Connection.hr());
			
            uIr projection = uIr.u(query, this.Settings);
            
			if (1 == query.UK().G())
			{
				RowReader = new uIB(this.Settings);
			}
			else
			{
				RowReader = new urc(this.Settings, projection.W);
			}
			laK[] fields = SchemaReader.cJ(DatabaseName, Statement);			
			
			Io resultset;
			if (query.a() == 0)
			{
				resultset = new urW(fields);
			}
			else
			{
				QueryWriter.Ah(Statement);

				Request.W = QueryWriter.AV();
				Request.e = QueryWriter.AK();
			
				if (errors.B() > 0)
				{
					throw uNS.u(null, "Failed to write bson, {0}", errors.ToString());
				}

				resultset = new urX(fields, new uro(Client, Request, RowReader, false), Converter, Settings);
			}
			
			return resultset;
		}
	}
}
