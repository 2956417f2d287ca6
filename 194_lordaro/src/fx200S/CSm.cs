/*
 * Carries out INSERT statements by sending PATCH requests of cell values to a worksheet. QQ
 * rejects statements that carry a range and sets up the repeat and rowIndex mappings. It then does
 * one of three things: hands off to CvH, writes a single row at the position after the count
 * returned by CSd.I, or, when W.a().c() is present, sends every row of a temporary table in one
 * batch request. uA gives each returned row a sequential Id. In batch mode uA also stores a copy
 * in batchResults, which InsertBatch later writes into LastResultInfo.
 */
namespace fx200S
{
	/// <summary>
	/// Command for insert statements.
	/// </summary>
	internal class CSm : CSd, EF, FS
	{
		/// <summary>
		/// Set only in the batch branch; it decides whether uA keeps rows for LastResultInfo or
		/// calls wp.
		/// </summary>
		private bool isBatch = false;
		private dKw<djC> batchResults = new dKw<djC>();
		/// <summary>
		/// -1 means no Id has been assigned yet; uA seeds it from the first row it sees.
		/// </summary>
		private int nextId = -1;

		#region Implementation of EF
		public void QQ(dmn csa) 
		{
			this.c(csa);
			// Any non-null s rejects the statement before a request is built.
			bool flag = this.s != null;
			if (flag)
			{
				throw CSn.q("500", "[{0}] statement with range is not supported", new object[] { "INSERT" });
			}
			this.e.dy("repeatelementxpath", "/json/values[i]");
			this.e.dy("pushprefix", "excel");
			this.e.dy("requesttype", "PATCH");
			this.e.dy("elementpath#", "json/rowIndex");
			this.e.dy("elementname#", "rss:rowIndex");
			flag = W.a() == null || W.a().c() == null;
			if (flag)
			{
				flag = CvH.s(csa.wV());
				if (!flag)
				{
					csa.KA(new CvH(this));
				}
				else
				{
					string str = this.b(null) + "/items/" + this.ctb + "/workbook/worksheets/";
					// The row is written one past the number from CSd.I, so a result of 10 targets
					// row 11.
					int num = CSd.I(this.csx, this.e, str, this.i) + 1;
					this.j(num);
					string str2 = D(num);
					this.e.dy("url", this.b(null) + "/items/" + this.ctb + "/workbook/worksheets/" + this.i + "/" + this.Q);
					this.e.dy("postdata", str2);
					this.csx.mN(new CSZ(), this.e, this);
				}
			}
			else
			{
				this.isBatch = true;
				try
				{
					this.InsertBatch();
				}
				catch (System.Exception exception)
				{
					// Any failure inside the batch path is rethrown as "Batch Insert failed."
					// followed by the exception text.
					throw new wG("500", lQ.Hn("Batch {0} failed.", "Insert") + " " + lQ.WO(exception));
				}
			}
		}

		private void InsertBatch() 
		{
			string str = W.a().c().q();
			bU bUVar = csz.Vm();
			bp bpVar = bUVar.Y(new XmY(str));
			dEI dei = new dEI();
			// Rows are read and the body is built only when the table reports at least one row.
			bool flag = bpVar != null && bpVar.Qd() > 0;
			if (flag)
			{
				dXU<int, CSd.Xv> dxu = new dXY<int, CSd.Xv>();
				bt rowReader = new bt(bpVar, W.a().c().CS(), W.a().CS(), W.a().Ct(), this.csz);
				// Each row is read through bt and keyed by its zero-based position i.
				for (int i = 0; bpVar.QQ(); i++)
				{
					CSd.Xv xv = this.r(rowReader, bpVar, -1);
					dxu.QJ(i, xv);
				}
				string text = this.b(null) + "/items/" + this.ctb + "/workbook/worksheets/";
				int num = CSd.I(this.csx, this.e, text, this.i) + 1;
				CSd.Xt xt = new CSd.Xt(dxu);
				this.Q = xt.L(num, bpVar.Qd() - 1);
				string str2 = this.r(xt);
				// The body takes the form {"values": ...}, wrapping the rows as serialized by
				// r(xt).
				dei.wF("{");
				dei.wF(lQ.xQ("values", true)).wF(":");
				dei.wF(str2);
				dei.wF("}");
			}
			string text2 = this.b(null) + "/items/" + this.ctb + "/workbook/worksheets/" + this.i + "/range(address='" + this.Q + "')";
			this.e.dy("url", text2);
			this.e.dy("postdata", dei.ToString());
			this.csx.mN(new CSZ(), this.e, this);
			// resultFields and resultNames are parallel arrays matched by index k; the single id
			// field is copied from each response row.
			XKo[] resultFields = new XKo[]
			{
				new XKo("id", 11, 7)
			};
			string[] resultNames = new string[]
			{
				"id"
			};
			try
			{
				// LastResultInfo is passed to q and then given its schema through P before any
				// rows are added.
				bUVar.q("LastResultInfo");
				bUVar.P(resultFields);
			}
			catch (System.Exception exception)
			{
				throw new wG("", dUd.s(exception));
			}
			for (int i = 0; i < this.batchResults.n(); i++)
			{
				djC urJ = this.batchResults.k(i);
				djC result = this.csx.wd();
				string table = urJ.KJ("message");
				result.dy("ErrorMessage", table);
				// ErrorMessage always receives the response message, and Success is "True" exactly
				// when lQ.my returns true for it.
				result.dy("Success", lQ.my(table) ? "True" : "False");
				for (int k = 0; k < resultNames.Length; k++)
				{
					bool n = lQ.my(resultNames[k]);
					if (!n)
					{
						result.dy(resultFields[k].P(), urJ.KJ(resultNames[k]));
					}
				}
				try
				{
					bUVar.h("LastResultInfo", result);
				}
				catch (System.Exception exception)
				{
					throw new wG("", dUd.s(exception));
				}
			}
			try
			{
				bUVar.q(str);
			}
			catch (System.Exception exception)
			{
				throw new wG("", dUd.s(exception));
			}
		}

		public void uA(djC urJ) 
		{
			bool flag = this.nextId < 0;
			if (flag)
			{
				// Seeded once, from the first row's rss:rowIndex plus one; a rowIndex of 10 yields
				// Ids 11, 12, 13 and so on.
				this.nextId = lQ.W(urJ.KJ("rss:rowIndex"), 0) + 1;
			}
			dmn dmn = this.csx;
			string name = "Id";
			int num2 = this.nextId;
			this.nextId = num2 + 1;
			// The post-increment means the current value is written and the next row gets one
			// more.
			dmn.uS(name, num2.ToString());
			flag = this.isBatch;
			if (flag)
			{
				djC urJ2 = this.csx.wd();
				// In batch mode each row is copied from wQ into a fresh record, so batchResults
				// keeps it after csx moves on.
				urJ2.Kw(true);
				lQ.Fz(this.csx.wQ(), urJ2, false);
				this.batchResults.Add(urJ2);
			}
			else
			{
				this.csx.wp();
			}
		}
		#endregion

		#region Implementation of CSd
		public string Ql() 
		{
			string strSOCDescr = null;
			return strSOCDescr;
		}
		#endregion
	}
}
