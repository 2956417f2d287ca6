/*
 * Runs one batch of row-level write statements as a single request. Rows are added with GH; when
 * the batch runs through pc, BuildStatements turns each row into an INSERT, UPDATE or DELETE on
 * the query's table, chosen by the query kind. ExecuteBatch posts them together, with this object
 * as the response parser's callback. Each response entry reaches pV in order and is stored in data
 * under its position, so result "0" belongs to the first row. If building or sending throws, every
 * row gets an InternalFailure result instead.
 */
using System;

namespace dds240O
{
    internal sealed class OAk : OAI, dO, WL
    {
        readonly nX conn;
        readonly OOg jsonParser;
        readonly LzX query;
        readonly yk schema;
        readonly Oky primaryKeys;
        readonly sB queryInfo;
        readonly Oky data = new Oky();
        private string id;
        readonly LCd<Oky> rows;
		/// <summary>
		/// Position of the next response entry; only pV advances it.
		/// </summary>
		int subindex = 0;

		public OAk(OOg jsonParser, Oky primaryKeys, sB queryInfo)
		{
			this.jsonParser = jsonParser;
			conn = (nX)jsonParser.qe("connection");
			query = (LzX)jsonParser.qe("query");
			schema = sL.U((mI)conn, query.C().s());
			this.primaryKeys = primaryKeys;
			this.queryInfo = queryInfo;
			this.rows = new LCd<Oky>();
		}

		public Oky yX()
        {
            Oky dataCopy = this.data;
            return dataCopy;
        }

        public void ez(string id)
        {
            this.id = id;
        }

        public void GH(Oky row)
        {
            this.rows.Add(row);
        }

        public int yO()//size()
        {
            int rowsCopy = this.rows.jD();
            return rowsCopy;
        }

        public string V()
        {
            string idCopy = id;
            return idCopy;
        }

        public void pc(LOH sender)
        {
            try
            {
                ExecuteBatch();
            }
            catch (Exception e)
            {
                // Each row index from 0 to n-1 gets the same InternalFailure entry.
                for (int i = 0; i < rows.jD(); i++)
                    AddResult("InternalFailure", jd.wi(e), i);
            }
        }

                private void ExecuteBatch()
        {
            string[] statements = BuildStatements();
            WA request = new WA();
            request.T(false);

            for (int i = 0; i < statements.Length; i++)
            {
                // Statements are numbered from 0 in row order; pV pairs results with rows purely
                // by this position.
                request.k("$json.Statements[" + i + "].Statement", statements[i], Wk.T);
            }
            //web request
            Oy request1 = OAm.n(conn);
            request1.Cg(OAm.i(conn));
            OAm.F(request1, conn, "post", request.ToString(), "BatchExecuteStatement");

			WB rowParser = new WB(jsonParser);
			rowParser.a(this);//callbacks
			rowParser.U("/json/Responses");

			OsF actionHandler = new OsF(request1, rowParser);
			actionHandler.n(request.ToString());
			actionHandler.T("POST");
				
		}

		public void pV(OOg rowData)
		{
			// Incremented after recording, so response results are stored under keys starting at 0.
			string message = rowData.eM().WH("Error.Message");
			string error = rowData.eM().WH("Error.Code");
			this.AddResult(error, message, subindex);
			subindex++;
		}


	private void AddResult(string code, string message, int subindex)
	{
			// A row counts as successful only when jd.tP is true on the message; success reports 1
			// affected row, failure 0, and a null code or message is stored as an empty string.
			bool success = jd.tP(message);
			Oky boxedResult = new Oky();
			boxedResult.T("AffectedRows", success ? "1" : "0");
			boxedResult.T("Success", jd.tw(success));
			boxedResult.T("ErrorStatusCode", (code != null) ? code : "");
			boxedResult.T("ErrorMessage", (message != null) ? message : "");
			data.T("" + subindex, boxedResult);
		}

		private string[] BuildStatements()
        {
            string[] result = new string[rows.jD()];
			string table = query.C().s();
            for (int row = 0; row < rows.jD(); row++)
            {
                string statement = null;
                LzX rowQuery;
                // A query kind other than insert, update or delete leaves a null statement for the
                // row.
                if (this.query.s() == gtU.Insert)
                {
                    rowQuery = BuildInsert(queryInfo, rows.rc(row), table);
                    OAm.Y(conn, schema, rowQuery);
                    statement = OAm.n(rowQuery, schema);
                }
                else if (this.query.s() == gtU.Update)
                {
                    rowQuery = BuildUpdate(queryInfo, rows.rc(row), table);
                    OAm.Y(conn, schema, rowQuery);
                    statement = jd.rs(OAm.n(rowQuery, schema));
                }
                else if (this.query.s() == gtU.Delete)
                {
                    rowQuery = this.BuildDelete(queryInfo, rows.rc(row), table);
                    OAm.Y(conn, schema, rowQuery);
                    statement = OAm.n(rowQuery, schema);
                }
                result[row] = statement;
            }
            return result;
        }


		LzX BuildInsert(sB queryInfo, Oky insert, string table)
		{
			Lyk<LAP> requestColNames = new Lyk<LAP>();
			foreach (var col in queryInfo.K)
			{
				string column = col.d();
				int type = col.C();
				object value = insert.l(column);

				gtX typedValue = new gtX(type, value, conn.Lr());
				requestColNames.Add(new LPF(column, new gtV(typedValue)));
			}

			// Only the template's shape is used: its table and column list are then replaced with
			// this row's.
			LzX baseQuery = LzX.d("INSERT INTO t (c) values ('v')");			
			baseQuery.T().ut(gtt.T(table).d());
			baseQuery.T().ur(table);
			baseQuery.T().jI(requestColNames);

			return baseQuery;
		}

		LzX BuildUpdate(sB queryInfo, Oky insert, string table)
		{
			Lym condition = null;
			Lyk<LAP> requestColNames = new Lyk<LAP>();
			
			foreach (var col in queryInfo.K)
			{
				string column = col.d();
				object value1 = insert.l(col.d());
				gtX typedValue1 = new gtX(col.C(), value1, conn.Lr());

				// Columns whose lower-cased name is in primaryKeys form an AND-ed WHERE, e.g. keys
				// id and sk give id = v1 AND sk = v2; all others become SET assignments.
				if (this.primaryKeys.ContainsKey(column.ToLower()))
				{
					var pathToCol = new LPF(column);
					var bin = new Lye(pathToCol, Lsy.Equal, new gtV(typedValue1));
					if (condition == null)
						condition = bin;
					else
						condition = new LyU(condition, LPn.And, bin);
				}
				else
				{
					requestColNames.Add(new LPF(column, new gtV(typedValue1)));
				}
			}
			
			LzX baseQuery = LzX.d("UPDATE t set a = ''");

			baseQuery.qq().ut(gtt.T(table).d());
			baseQuery.qq().ur(table);//set the table
			
			baseQuery.qq().jI(requestColNames);//set the column names

			baseQuery.qq().jz(condition);//where

			return baseQuery;
		}

		LzX BuildDelete(sB queryInfo, Oky delete, string table)
		{
			Lym condition = null;
			// Every column, key or not, becomes an equality in the WHERE clause, joined with AND
			// from left to right.
			foreach (var col in queryInfo.K)
			{
				string column = col.d();

				object value = delete.l(col.d());
				gtX typedValue = new gtX(col.C(), value, conn.Lr());

				LPF pathToCol = new LPF(column);
				gtV literal = new gtV(typedValue);
				
				var bin = new Lye(pathToCol, Lsy.Equal, literal);
				if (condition == null)
					condition = bin;
				else
					condition = new LyU(condition, LPn.And, bin);
			}

			LzX baseQuery = LzX.d("DELETE FROM t");			
			baseQuery.C().ut(gtt.T(table).d());
			baseQuery.C().ur(table);

			baseQuery.C().jz(condition);
			return baseQuery;

		}

	}
}
