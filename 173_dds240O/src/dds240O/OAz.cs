/*
 * Runs a select against one table. A count(...) first column is answered by OAL and written as a
 * single value. Otherwise Oyt builds the projection and column map, and the query either goes to
 * OAn as a segmented scan or becomes a statement sent by ExecuteStatement. Paging state lives in
 * the context as "token|statement", so a continued call reuses the stored statement instead of
 * rebuilding it.
 */
namespace dds240O
{
	internal class OAz : OsX
	{
		private Osy     table;
		private string  documentColumn = null;

		public void Lr(nX connection, LzX query, Osm context)
		{
			this.table = new Osy(connection).P(query.C().s());
			LAP                 first = query.P().Sj().d(0);
			string              function;
			string              argument;
			OAL                 counter;
			yk                  columns;
			OAd                 postProcessor;
			bool                parallel;
			Oyt                 projection;
			OAn                 scanner;
			LzX                 rewritten;
			string              statement;
			bool                skip = !(first is LAz);
			if (!skip)
			{
				function = first.P();
				argument = first.Q();
				skip = !jd.We(function, "count");
				if (!skip)
				{
					counter = new OAL();
					counter.R(context, this.table.P());
					context.m().Kz(argument, counter.x().ToString());
					context.m().ej();
					return;
				}
				skip = !jd.We(function, "document");
				if (!skip)
				{
					// documentColumn comes from the document(...) argument via jd.WL and is handed
					// to whichever reader path runs.
					documentColumn = jd.WL(argument, function);
				}
			}
			columns = sL.U((mI)connection, ((LAn)query.P()).s());
			postProcessor = null;
			// Segmented scanning needs OAm.J(connection) above 1, query.C().Su() null and
			// table.Q() null; otherwise a statement is executed.
			parallel = OAm.J(connection) > 1 && query.C().Su() == null && this.table.Q() == null;
			projection = new Oyt(connection, query);
			projection.F(this.table.m());
			projection.a(parallel);
			projection.x();
			skip = !parallel;
			if (!skip)
			{
				scanner = new OAn(context, columns, projection.B(), this.table);
				scanner.E(documentColumn);
				scanner.m();
			}
			else
			{
				skip = context.w();
				if (!skip)
				{
					// On a fresh call, the statement is built from the rewritten query, with the
					// projection sorted when OAm.F(connection) is true. On a continuation, it is
					// the text after the first | of context.d().
					rewritten = (LzX) query.SK();
					OAm.Y(connection, columns, rewritten);
					rewritten.C().jI(projection.n(OAm.F(connection)));
					statement = OAm.n(rewritten, columns);
					// The OAd post-processor is created only when OAm.d(connection) holds and
					// documentColumn passes jd.tP. It then serves as both row processor and result
					// listener.
					skip = !OAm.d(connection) || !jd.tP(documentColumn);
					if (!skip)
					{
						postProcessor = new OAd(context.m(), this.table.x(), !jd.tP(this.table.m()));
						postProcessor.a(columns);
						postProcessor.F(query.C());
					}
				}
				else
				{
					statement = context.d().Substring(context.d().IndexOf("|") + 1);
				}
				this.ExecuteStatement(context, statement, projection.B(), postProcessor);
			}
		}

		private void ExecuteStatement(Osm context, string statement, Oky columnMap, OAd postProcessor)
		{
			WA      request = new WA();
			request.k("/json/Statement", statement, WC<WH>.aiv);
			int     limit = OAm.m(context.l());
			bool    skip = limit <= 0;
			if (!skip)
			{
				request.F("/json/Limit", jd.ts(limit));
			}
			skip = !context.w();
			if (!skip)
			{
				// NextToken is the part before the first |, so the stored pair relies on the token
				// holding no |; for example, abc|SELECT ... sends token abc.
				request.k("/json/NextToken", context.d().Substring(0, context.d().IndexOf("|")), WC<WH>.aiv);
			}
			skip = jd.Ws(context.l().LM("skipconsumedcapacity"), false);
			if (!skip)
			{
				request.k("/json/ReturnConsumedCapacity", "TOTAL", WC<WH>.aiv);
			}
			Oy  http = OAm.n(context.l());
			http.Cg(OAm.i(context.l()));
			
			OAm.F(http, context.l(), "post", request.ToString(), "ExecuteStatement");
			OAB reader = new OAB(context.m());
			reader.E();
			reader.m(OAm.h(context.l()));
			reader.C(OAm.T(context.l()));
			reader.B(columnMap);
			reader.h(this.table.Q());
			reader.J(OAm.C(context.l()));
			reader.R(postProcessor);
			reader.g(postProcessor);
			reader.U(documentColumn);
			Oky mappings = new Oky();
			mappings.T("json.NextToken", "NextToken");
			mappings.T("json.ConsumedCapacity.TableName", "TableName");
			mappings.T("json.ConsumedCapacity.CapacityUnits", "CapacityUnits");
			reader.x(mappings);
			OsF sender = new OsF(http, reader);
			sender.n(request.ToString());
			sender.T("POST");
			string  consumedTable = (string) reader.v().l("TableName");
			string  consumedUnits = (string) reader.v().l("CapacityUnits");
			reader.v().Remove("TableName");
			reader.v().Remove("CapacityUnits");
			skip = postProcessor == null;
			if (!skip)
			{
				postProcessor.n();
			}
			string  nextToken = (string) reader.v().l("NextToken");
			skip = jd.tP(nextToken);
			if (!skip)
			{
				// When nextToken fails jd.tP, it is stored together with this statement as
				// token|statement, for the continuation branch in Lr.
				context.v().tW( nextToken + "|" + statement );
			}
			skip = jd.tP(consumedTable) || jd.tP(consumedUnits) || context.l().LX() == null;
			if (!skip)
			{
				context.l().LX().j(2, FR.s, "Consumed capacity for this operation on table [" + consumedTable + "] is " + consumedUnits);
			}
		}
	}
}
