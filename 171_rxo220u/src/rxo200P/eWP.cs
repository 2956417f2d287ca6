/*
 * Wraps a primary eed engine and exposes it through short forwarding methods and through uN, which
 * handles property requests by name. For many names, a true b.A() returns the current value as a
 * string, and a false b.A() writes a value taken from b. Some names reverse that, act without
 * returning, or answer only one way. Names uN does not list go to the base ekP. GE and aj go to a
 * listener that the constructor may receive. k(string) feeds text to a second engine that is
 * created on first use.
 */
using System;

namespace rxo200P
{
	internal sealed class eWP : ekP, eiU, eiR
	{
		/// <summary>
		/// Created with the object and handed this in the constructor; every forwarding method
		/// below uses it.
		/// </summary>
		private eed engine = new eed();

		/// <summary>
		/// Stays null until k(string) first gets non-empty text, then is reused for every later
		/// call.
		/// </summary>
		private eed secondaryEngine = null;

		/// <summary>
		/// Stays null when the constructor's first argument is not an eiR; GE, aj and xD then have
		/// no one to call.
		/// </summary>
		private eiR listener = null;

		public eWP(object b, object w) : base(w)
		{
			bool notListener = !(b is eiR);
			// The listener is assigned before engine.Tc(this), so it is already set when the
			// engine receives this object.
			if (!notListener)
			{
				this.listener = (eiR)b;
			}
			engine.Tc(this);
		}

		public void k(string b)
		{
			bool hasText = b != null && !b.Equals("");
			// Null or "" returns at once, so no secondary engine is created for empty input.
			if (!hasText)
			{
				return;
			}
			bool exists = !(secondaryEngine == null);
			if (!exists)
			{
				secondaryEngine = new eed();
				secondaryEngine.Tc(this);
				// This is the same flag that uN exposes as IgnoreCalculationErrors on the primary
				// engine; here it is set only once, when the engine is created.
				secondaryEngine.n().P = true;
			}
			secondaryEngine.Dc(b);
			// Resets o(false) after Dc, whereas l(string) calls o(false) on the primary engine
			// before DX.
			secondaryEngine.n().o(false);
		}

		public string F()
		{
			string result = engine.tc();
			return result;
		}

		public void Q(string b)
		{
			engine.Tl(b);
		}

		public int k()
		{
			int result = engine.gQ();
			return result;
		}

		public void A(int b)
		{
			engine.ah(b);
		}

		public string W()
		{
			string result = engine.gJ();
			return result;
		}

		public void J(string b)
		{
			engine.ac(b);
		}

		public int e()
		{
			int result = engine.c();
			return result;
		}

		public int s()
		{
			int result = engine.A();
			return result;
		}

		public void c(int b)
		{
			engine.c(b);
		}

		public string V()
		{
			string result = engine.l().Q();
			return result;
		}

		public void m(string b)
		{
			engine.TX(b);
		}

		public bool B()
		{
			bool result = engine.l().V();
			return result;
		}

		public void g(bool b)
		{
			engine.To(b);
		}

		public string g()
		{
			string result = engine.gF();
			return result;
		}

		public void X()
		{
			engine.Th(false);
		}

		public void s(int b, int w)
		{
			engine.s(b, w);
		}

		public void e(int b, int w)
		{
			engine.c(b, w);
		}

		public void B(int b)
		{
			engine.DJ(b);
		}

		public void o(string b)
		{
			engine.Dc(b);
		}

		public void p(int b, int w)
		{
			engine.r(b, w);
		}

		public void Y(int b, int w)
		{
			engine.J(b, w);
		}

		public void A()
		{
			// Passes s(), which is engine.A(), so this is engine.am(engine.A()).
			engine.am(s());
		}

		public void l(string b)
		{
			engine.n().o(false);
			engine.DX(b);
		}

		public void F(int b, int w, int y, int z)
		{
			engine.X(b, w, y, z);
		}

		public void J(int b, string w)
		{
			engine.k(b, w);
		}

		public override void TL()
		{
			engine.tv();
		}

		protected internal override string uN(eAq b)
		{
			// When a handled name does not return from its branch, execution reaches the final
			// return "".
			if (b.k("ActiveSheet"))
			{
				if (b.A())
				{
					// Concatenating with "" turns the int into its decimal string, for example 2
					// becomes "2".
					return engine.Y() + "";
				}
				engine.V(b.U());
			}
			else if (b.k("MergedRangeCount"))
			{
				if (b.A())
				{
					return engine.tg() + "";
				}
			}
			else if (b.k("MergedRange"))
			{
				if (b.A())
				{
					int index = b.r();
					return engine.aJ(index);
				}
			}
			else if (b.k("IgnoreCalculationErrors"))
			{
				if (b.A())
				{
					// bool.ToString yields "True" or "False", capitalised, unlike the branches
					// below that build "true" or "false".
					return engine.n().P.ToString();
				}
				engine.n().P = b.p();
			}
			else if (b.k("UseR1C1Reference"))
			{
				if (b.A())
				{
					return engine.n().eho.ToString();
				}
				engine.n().eho = b.p();
			}
			else if (b.k("Use1904Dates"))
			{
				if (b.A())
				{
					return engine.n().w.ToString();
				}
				engine.n().w = b.p();
			}
			else if (b.k("RangeRowDelimiter"))
			{
				if (b.A())
				{
					return engine.n().eht;
				}
				engine.n().eht = b.I();
			}
			else if (b.k("FrozenRows"))
			{
				if (b.A())
				{
					return engine.l().Fn() + "";
				}
			}
			else if (b.k("FrozenColumns"))
			{
				if (b.A())
				{
					return engine.l().FF() + "";
				}
			}
			else if (b.k("AutoRecalculate"))
			{
				if (b.A())
				{
					return engine.n().D.ToString();
				}
				engine.n().D = b.p();
			}
			else if (b.k("RowCount"))
			{
				if (b.A())
				{
					return engine.l().F() + "";
				}
				engine.aX(b.U());
			}
			else if (b.k("ColumnCount"))
			{
				if (b.A())
				{
					return engine.l().h() + "";
				}
				engine.ao(b.U());
			}
			else if (b.k("NamedRange"))
			{
				// This name answers only when b.A() is false, using the name from b.I(); when
				// b.A() is true the result is "".
				if (!b.A())
				{
					return engine.Tr(b.I());
				}
			}
			else if (b.k("RemoveNamedRange"))
			{
				if (!b.A())
				{
					engine.TB(b.I());
				}
			}
			else if (b.k("AddNamedRange"))
			{
				if (!b.A())
				{
					engine.TV(b.I());
				}
			}
			else if (b.k("ListNamedRanges"))
			{
				if (b.A())
				{
					return engine.tY();
				}
			}
			else if (b.k("NumberFormatCategory"))
			{
				if (b.A())
				{
					return engine.tt();
				}
			}
			else if (b.k("FormulaParserLog"))
			{
				if (!b.A())
				{
					engine.De(b.I());
				}
			}
			else if (b.k("ReadNullAsEmpty"))
			{
				if (b.A())
				{
					// A true b.A() runs engine.d() and returns nothing, so the caller receives "".
					engine.d();
				}
				else
				{
					engine.o(b.p());
				}
			}
			else if (b.k("EmptyRows"))
			{
				if (b.A())
				{
					return engine.gv() ? "true" : "false";
				}
			}
			else if (b.k("RefDimension"))
			{
				if (b.A())
				{
					return engine.Q();
				}
			}
			else if (b.k("XMLCheckPendingException"))
			{
				if (b.A())
				{
					return engine.F() ? "true" : "false";
				}
				engine.Dm(b.p());
			}
			else if (b.k("LoadAllSheet"))
			{
				if (b.A())
				{
					return engine.I() ? "true" : "false";
				}
				engine.X(b.p());
			}
			else if (b.k("InsertWithFormat"))
			{
				if (b.A())
				{
					return engine.J() ? "true" : "false";
				}
				engine.J(b.p());
			}
			else if (b.k("LoadSelectedSheet"))
			{
				if (b.A())
				{
					// Reuses engine.A(), the same value the s() method returns.
					engine.Do(engine.A());
				}
			}
			else if (b.k("AutoFitColumnWidth"))
			{
				if (b.A())
				{
					engine.gZ();
				}
			}
			else if (b.k("AutoFitRowHeight"))
			{
				if (b.A())
				{
					engine.tW();
				}
			}
			else if (b.k("CloseInputStreamAfterLoad"))
			{
				if (b.A())
				{
					return engine.t() ? "true" : "false";
				}
				engine.r(b.p());
			}
			else if (b.k("CloseOutputStreamAfterSave"))
			{
				if (b.A())
				{
					return engine.g();
				}
				engine.e(b.p());
			}
			else if (b.k("DPI"))
			{
				if (b.A())
				{
					return engine.B() + "";
				}
				engine.Dr(b.U());
			}
			else if (b.k("CommentContent"))
			{
				if (b.A())
				{
					return engine.tA();
				}
			}
			else if (b.k("ExistComment"))
			{
				if (b.A())
				{
					return engine.tP() ? "true" : "false";
				}
			}
			else if (b.k("DeleteComment"))
			{
				if (b.A())
				{
					engine.tB();
				}
			}
			else if (b.k("CopyStyleWithValue"))
			{
				if (b.A())
				{
					return engine.gt() ? "true" : "false";
				}
				engine.Dl(b.p());
			}
			else if (b.k("CellHasStyle") && b.A())
			{
				return engine.gR() ? "true" : "false";
			}
			else if (b.k("RowHasStyle") && b.A())
			{
				return engine.gO() ? "true" : "false";
			}
			else if (b.k("ColumnHasStyle") && b.A())
			{
				return engine.gK() ? "true" : "false";
			}
			else if (b.k("AllDimension"))
			{
				if (b.A())
				{
					return engine.Z();
				}
			}
			else if (b.k("CopyPrinterSettings"))
			{
				if (!b.A())
				{
					engine.ae(b.U());
				}
			}
			else if (b.k("PrinterSettings"))
			{
				if (b.A())
				{
					return engine.tX();
				}
			}
			else if (b.k("DirectCopy"))
			{
				if (b.A())
				{
					return engine.gc() ? "true" : "false";
				}
				engine.DB(b.p());
			}
			else if (b.k("RowValuesLastIndex"))
			{
				if (!b.A())
				{
					// Like NamedRange, this answers only when b.A() is false, with the index taken
					// from b.U().
					return engine.Tm(b.U()) + "";
				}
			}
			else if (b.k("ColumnValuesLastIndex"))
			{
				if (!b.A())
				{
					return engine.Te(b.U()) + "";
				}
			}
			else if (b.k("ExpandNamedRangeOnNextInsert"))
			{
				if (b.A())
				{
					// Concatenating a bool uses its ToString, so this returns "True" or "False".
					return engine.n().ehr + "";
				}
				engine.n().ehr = b.p();
			}
			else if (b.k("RTFCodePage"))
			{
				if (!b.A())
				{
					engine.DV(b.U());
				}
			}
			else if (b.k("DeleteOnSave"))
			{
				if (!b.A())
				{
					engine.Dh(b.p());
				}
			}
			else if (b.k("ContainsImage"))
			{
				if (b.A())
				{
					return engine.gI() ? "true" : "false";
				}
			}
			else if (b.k("CopyImage"))
			{
				if (!b.A())
				{
					engine.ar(b.d());
				}
			}
			else
			{
				// Any name not listed above is handled by the ekP base.
				return base.uN(b);
			}
			return "";
		}

		public override void GE(int b, string w)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.GE(b, w);
			}
		}

		public void aj(string b, string w, string[] y)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.aj(b, w, y);
			}
		}

		/// <summary>
		/// b[0] must be a string and names the call; the remaining elements are joined with commas.
		/// For example {"f", 1, 2} gives "1,2". The answer is whatever the listener writes into
		/// output[0], and "" when there is no listener. An empty array fails at b[0].
		/// </summary>
		public object xD(object[] b)
		{
			string joined = "";
			for (int index = 1; index < b.Length; index++)
			{
				// A null element concatenates as "", leaving an empty field between commas.
				joined += b[index];
				if (index != b.Length - 1)
				{
					joined += ",";
				}
			}

			string[] output = new[] { "" };
			aj((string)b[0], joined, output);
			return output[0];
		}

		public void e(ePN b)
		{
			engine.m(b);
		}

		public int n(int b)
		{
			int result = engine.aV(b);
			return result;
		}
	}
}
