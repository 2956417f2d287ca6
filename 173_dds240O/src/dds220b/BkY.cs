/*
 * Answers a select against a DynamoDB-style service in one of three ways. A count query is
 * answered by BEz and emitted as one row. Otherwise Bka builds the select list and the column map.
 * When parallel scanning is allowed, the work goes to Bkx; otherwise an ExecuteStatement request
 * is posted and parsed through Bkk. A returned NextToken is stored as "token|sql", so a follow-up
 * call, where context.S() holds, reuses the same SQL and sends the token.
 */
using System;

namespace dds220b
{
	class BkY : BEi
	{
		public void GC(fU connection, CMk query, BEJ context)
		{
			tableName = new BEY(connection).K(query.Q().B());

			CMk subQuery = null;
			string key = "";

			// A first select column of type CwL short-circuits the query: BEz supplies one value,
			// emitted under that column's name as a single row.
			if (query.t().kI().D(0) is CwL)
			{
				key = query.t().kI().D(0).i();

				BEz counter = new BEz();
				counter.l(context, tableName.V());

				context.o().Or(key, Convert.ToString(counter.c()));
				context.o().TJ();

				return;
			}

			qd table = xE.t(connection, ((CGd)query.t()).B());

			BkO pager = null;

			// A segment count above one from Bks.U allows the parallel scanner only when
			// query.Q().kz() and tableName.D() are both null. The flag is also passed to Bka,
			// which then maps columns by full path.
			bool parallelScan = Bks.U(connection) > 1 &&
				query.Q().kz() == null && tableName.D() == null;


			Bka columnBuilder = new Bka(connection, query);
			columnBuilder.y(tableName.M());
			columnBuilder.D(parallelScan);
			columnBuilder.D();

			if (parallelScan)
			{
				Bkx scanner = new Bkx(context, table, columnBuilder.y(), tableName);
				scanner.N();
			}
			else
			{
				string sql;
				if (!context.S())
				{
					CsH<CsG> columns = query.t().kI();
					subQuery = (CMk)query.kd();

					//select queries build the columns into the SQL, 
					//so we can override that list with the list derived from the dictionary

					Bks.h(connection, table, subQuery);
					// The copied query's column list is replaced by Bka's select list, sorted when
					// Bks.Q(connection) is set, so the generated statement asks only for the
					// resolved paths.
					subQuery.Q().rA(columnBuilder.i(Bks.Q(connection)));

					sql = Bks.i(subQuery, table);

					bool useNexts = Bks.i(connection);

					if (useNexts)
					{
						// When Bks.i(connection) is set, a BkO pager receives the row producer and
						// the original column list, and is handed to Bkk as both of its handlers.
						pager = new BkO(context.o(), tableName.Q(), !Hq.gk(tableName.M()));
						pager.P(table);
						pager.M(columns);
					}
				}
				else
				{
					//if not the base request, we already have the SQL statement
					sql = context.W().Substring(context.W().IndexOf("|") + 1);			
				}

				ExecuteStatement(context, sql, columnBuilder.y(), pager);
			}
		}

		private void ExecuteStatement(BEJ context, string sql, OTf columnMap, BkO pager)
		{
			JH request = new JH();

			request.D("/json/Statement", sql, BT<Bz>.w);

			// On a follow-up call, the part of "token|sql" before the first '|' is sent as
			// NextToken.
			if (context.S())
			{
				request.D("/json/NextToken", context.W().Substring(0, context.W().IndexOf("|")), BT<Bz>.w);
			}

			BU http = Bks.x(context.D());
			http.wD(Bks.g(context.D()));
			Bks.D(http, context.D(), "post", request.ToString(), "ExecuteStatement");

			Bkk pu = new Bkk(context.o());
			pu.P();
			pu.R(Bks.W(context.D()));
			pu.F(Bks.a(context.D()));
			pu.j(columnMap);
			pu.a(tableName.D());

			pu.h(Bks.F(context.D()));
			pu.y(pager);
			pu.g(pager);

			OTf dictionary = new OTf();
			dictionary.W("json.NextToken", "NextToken");
			pu.W(dictionary);

			BRd rud = new BRd(http, pu);
			rud.c(request.ToString());
			rud.S("POST");

			if (pager != null)
			{
				pager.R();
			}

			// A non-empty NextToken is passed on joined to the SQL, and GC and the branch above
			// split it again at the first '|'.
			string nextToken = (string)pu.l().D("NextToken");
			if (!Hq.gk(nextToken))
			{
				context.Q().Lm(nextToken + "|" + sql);
			}
		}

		public void uv(OYv worker, BEJ context)
		{
		}

		public bool Tq(BEJ context)
		{
			bool flag = false;
			return flag;
		}

		private BEY tableName = null;
	}
}
