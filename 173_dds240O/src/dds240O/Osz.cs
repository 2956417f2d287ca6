/*
 * Runs a query either directly or as batched row-level writes. Lr keeps the parser, collects the
 * lower-cased names at positions where separatorParams.Pu is true (later passed to OAk as key
 * columns) and picks the path. The direct path runs the query once and reports one affected row.
 * The batched path reads each source row into a key/value row, groups rows into handlers of at
 * most 25, and hands up to MaxThreads handlers at a time to OAW, which calls ee back with each
 * result.
 */
using System;

namespace dds240O
{
	class Osz : OsX, OsP
	{
			private OAW asyncHandler = null;
			private nX connection;
			private OOg jsonParser;
			private bool isAsyncQuery;
			private yk separatorParams;
			private Oky ignoreDictionary = new Oky();
			public void Lr(nX connection, LzX query, Osm jsonToken)
			{
				this.connection = connection;
				this.jsonParser = jsonToken.m();
				this.separatorParams = sL.U((mI)connection, query.C().s());
				for (int i = 0; i < separatorParams.n(); i++)
				{
					if(separatorParams.Pu(i))
						ignoreDictionary.T(separatorParams.s(i).ToLower(), "");
				}

				isAsyncQuery = sL.mm(query.C());
				asyncHandler = new OAW(this, jd.WU(connection.LM("MaxThreads"), 5));

				if (isAsyncQuery)
					ExecuteAsyncSelect(query, connection);
				else
					ExecuteSelect(query);
				}

			void ExecuteSelect(LzX query)
			{
				try
				{
					Hg client = connection.tY(query.C());
				
					try
					{
						if (query.C().v().a() > 0)
						{
							//map columns and parameters
							gOC mapping = new gOC(query.C().v().a());
							using (LyC<gtV> parameters = query.C().v().Y())
							{
								while (parameters.MoveNext())
								{
									gtV tmp = parameters.Current;
									// The first character of each parameter name is dropped, e.g.
									// @id maps as id.
									mapping.Add(new gOF(tmp.k().Substring(1), tmp.m(), tmp.w()));
								}
							}
							client.pN(null, query, mapping);
						}
						else
						{
							client.tp(null, query);
						}
						client.tz();
						// An error recorded for result 0 is rethrown; the finally block still
						// calls tI on the client.
						if (client.Xc(0) != null)
							throw new kR("", jd.wi(client.Xc(0)));

						jsonParser.eM().rV("@affectedrows", "1");
						jsonParser.ej();
					}
					finally
					{
						client.tI();
					}
				}
				catch (kR)
				{
					throw;
				}
				catch (Exception e)
				{
					throw new kR("", jd.wi(e));
				}
			
			}

			void ExecuteAsyncSelect(LzX query, nX connection)
			{
				string tableWithQuotes = sL.mK(query.C());
				sR table;
				try{
					table = jd.tP(tableWithQuotes) ? null: connection.LI().C(gtt.T(tableWithQuotes).d());
				}
				catch (Exception e){ throw new CF(jd.wi(e));}

				var queryInfo = new sB(table, query, (mI)connection, separatorParams, true);

				for (int i = 0; i < queryInfo.K.Length; i++)
				{
					// Columns with no resolved definition get a ggg built from the matching name
					// in x, so Execute can read a name at every position.
					if (queryInfo.K[i] == null)
					{
						var objectNameAlias = new ggg(queryInfo.x[i], null);
						queryInfo.K[i] = objectNameAlias;
					}
				}

				if (table != null)
				{
					int MaxThreads = jd.WU(connection.LM("MaxThreads"), 5);

					if (MaxThreads < 1)
						MaxThreads = 1;

					LCd<OAI> requests = new LCd<OAI>();

					OAI handler = to_OrObject(queryInfo);
					int i = 0;
					while (table.Dz())//for each row of results
					{
						i++;
						Execute(table, queryInfo, handler);
						// Example with table.Mt() at 60 and MaxThreads 2: handlers of 25, 25 and
						// 10; the first two are sent after row 50, the third at row 60.
						if (i == table.Mt() || handler.yO() == 25)//max number of statements per batch
						{
							requests.Add(handler);
							handler = to_OrObject(queryInfo);
						}
						if (i == table.Mt() || requests.jD() == MaxThreads)
						{
							asyncHandler.v(requests);//check results
							requests.Clear();
						}
					}
				}
			}
			void Execute(sR table, sB queryInfo, OAI handler)
			{
				//take column name - column value and put into keyvalue store
				var row = new Oky();
				for (int i = 0; i < queryInfo.K.Length; i++)
				{
					string objectName = queryInfo.K[i].d();

					string val = null;
					bool seen = false;

					try
					{
						// Text is tried first; otherwise up to 400000 bytes are read into a buffer
						// and converted with jd.GF. A column that yields neither is left out of
						// the row rather than stored as null.
						if (table.Dy(i))
						{
							val = table.DV(i);
							seen = true;
						}
					}
					catch (Exception) { }

					if (!seen)
					{
						try
						{
							int AmazonBufferLimit = 400000;//bytes
							byte[] buffer = new byte[AmazonBufferLimit];
							int n = table.pu(i, buffer, 0, AmazonBufferLimit);
                            if(n > 0)
                            {
								val = jd.GF(buffer, 0, n);
								seen = true;
                            }

						}
						catch (Exception) { }
					}

					if (seen)
						row.T(objectName, val);
				}
				handler.GH(row);
			}
		OAI to_OrObject(sB queryInfo)
		{
			OAI handler;
			// OAm.Q picks the handler type; OAk receives the key names collected in Lr.
			if (OAm.Q(connection))
				handler = new OAF(jsonParser, queryInfo);
			else
				handler = new OAk(jsonParser, ignoreDictionary, queryInfo);
			return handler;
		}

		public void ee(Oky data)
		{
			if (isAsyncQuery)
			{
				try
				{
					var requests = new OkR();
					using (Okz<ggg> requestNames = connection.LI().n().a())
					{
						while (requestNames.MoveNext())
							requests.Add(data.l(requestNames.Current.d()));
					}
					connection.LI().h().v(requests);
				}
				catch (Exception e)
				{
					throw new kR("500", jd.wi(e));
				}
			}
			else
			{
				// A failed result is raised as an error carrying its ErrorMessage, which stops the
				// remaining results from being reported.
				if (jd.Ws(data.l("Success") + "", true))
				{
					jsonParser.Kz("@affectedrows", data.l("AffectedRows") + "");
					jsonParser.ej();
				}
				else
					throw new kR("500", data.l("ErrorMessage") + "");
			}
		}
	}
}
