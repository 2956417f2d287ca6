/*
 * Runs a select query and returns its rows in pages, requiring an OAuth access token. A first call
 * with no rows@next token builds the column list, range and query text and hands paging to BNy. A
 * later call splits the token on _evdefen_separator_ into query text, offset and a flag, posts one
 * page, and registers the next token when a full page came back within the row limit. Rows reach
 * gc, which stops emitting once maxRows is reached.
 */
using System;
using System.Web;

namespace dno220A
{
	internal class BiW : BMq, Wl, Gi
	{
		public static string[] N;

		public static string[] e;

		private int emittedRows = 0;

		private int maxRows = 0;

		private BiH offsetExceptionItem = null;

		public string gS()
		{
			string result = "";
			return result;
		}

		public virtual void Yq(UJv input)
		{
			A(input);
			if (ap.uW(dhv.mc("oauthaccesstoken")))
			{
				throw new To("OAuth", "SuiteQL requires OAuth authentication.");
			}
			string nextToken = input.Jt("rows@next");
			yXN stateStore = (yXN)input.JH("statestore");
			// Page size falls back to 1000 when the setting is zero, negative or above 1000.
			int pageSize = dhv.xl(dhv.mc(Biy.s), 1000);
			if (pageSize <= 0 || pageSize > 1000)
			{
				pageSize = 1000;
			}
			int offset = 0;
			if (!ap.uW(nextToken))
			{
				offset = ap.uI(ap.TH(nextToken, "_evdefen_separator_")[1]);
			}
			int queryOffset = 0;
			if (dhw.M() != null)
			{
				if (dhw.M().f() > 0)
				{
					if (offset == 0)
					{
						offset = dhw.M().f();
					}
					queryOffset = dhw.M().f();
				}
				if (dhw.M().E() > 0)
				{
					maxRows = dhw.M().E();
				}
			}
			// Example: a query offset of 50 with page size 1000 and no token gives offset 50 and a
			// first page of 50 rows.
			if (queryOffset != 0 && queryOffset < pageSize)
			{
				pageSize = queryOffset;
			}
			// Rows already returned count toward the limit: token offset 250 with query offset 50
			// starts emittedRows at 200.
			if (offset > queryOffset)
			{
				emittedRows = offset - queryOffset;
			}
			if (ap.uW(nextToken))
			{
				yXJ labelMap = new yXJ();
				bool useLabels = !dhv.xk(Biy.jQ, true) && dhv.xk("LabelBypass", false);
				if (useLabels)
				{
					labelMap = dhv.o(dhv.Bl(), dhv.Bx(), null);
				}
				Hy columns = new Hy();
				yNU column = dhw.M().pz();
				while (column != null)
				{
					columns.j(CR.V(dhv, column.d()));
					if (column.fv())
					{
						column = column.X().K();
					}
					else
					{
						column = null;
					}
				}
				UEM<string, string> settings = new UEM<string, string>();
				settings.L(Biy.jM, dhv.mc(Biy.jM));
				settings.L(Biy.jO, dhv.mc(Biy.jO));
				settings.L(Biy.jy, dhv.mc(Biy.jy));
				yRN range = BNy.E(dhw, columns, maxRows, offset);
				yii query = BNS.r(dhw);
				BNB builder = new BNB(labelMap, columns, useLabels, settings);
				builder.P(range);
				builder.E((ypM)input.JH("parameters"));
				builder.mg(query);
				builder.M(true);
				builder.mg(query);
				BNy pager = new BNy(dhv, (yyC)input.JH("pageprovider"));
				pager.E(useLabels);
				pager.q(query, new BNy.Ot(this.q, this.l, dhv), range, maxRows, offset, pageSize);
				return;
			}
			string[] parts = ap.TH(nextToken, "_evdefen_separator_");
			string sqlText = parts[0];
			string body = new KU("/json/q", sqlText, BJ<BW>.I, false).ToString();
			BNS.d(this.l, dhv, body);
			this.l.tg("url", BNS.X(dhv.mc(Biy.dlk), pageSize, ap.uI(parts[1])));
			Bip reader = new Bip();
			// Once the out-of-bounds marker is in the state store, later calls send no request.
			if (stateStore.tl("offsetExceptionItem") == null)
			{
				try
				{
					X(reader, input, this.l, this);
				}
				catch (To ex)
				{
					if (ap.bd(ex).Contains("The specified query parameter 'offset' is out of bounds."))
					{
						offsetExceptionItem = new BiH();
						stateStore.mu("offsetExceptionItem", offsetExceptionItem);
					}
					else
					{
						// 500 errors are wrapped in ay unless already of that type; other errors
						// are rethrown.
						if (!(ex is ay) && ap.bd(ex).Contains("500 Internal Server Error."))
						{
							throw new ay(ex);
						}
						throw ex;
					}
				}
			}
			if (ap.Ic(parts[2], true))
			{
				yyC pageProvider = (yyC)input.JH("pageprovider");
				// The next token uses the response offset plus its count. Example: maxRows 100,
				// query offset 0, page size 50: offset 0 gives 50 < 100 and continues, offset 50
				// gives 100 and stops.
				if (reader.W() && reader.j() == pageSize && (maxRows == 0 || offset + pageSize < maxRows + queryOffset))
				{
					pageProvider.lu(BNS.b(sqlText, reader.P() + reader.j(), true));
				}
			}
		}

		protected override void vx(UJv input)
		{
		}

		public virtual void gc(UHE row)
		{
			if (maxRows == 0 || emittedRows < maxRows)
			{
				q.cz().ck(true);
				q.cz().cl(row.Fe());
				q.cz().cx(row.Fp());
				q.Fx();
				emittedRows++;
			}
		}

		/// <summary>
		/// Each array holds an errorDetails path first and a top-level path second, for the detail
		/// message and the error code.
		/// </summary>
		static BiW()
		{
			string[] paths = new string[2]
			{
				"/json/o:errorDetails/[1]/detail",
				"/json/title"
			};
			N = paths;
			paths = new string[2]
			{
				"/json/o:errorDetails/[1]/o:errorCode",
				"/json/o:errorCode"
			};
			e = paths;
		}
	}
}
