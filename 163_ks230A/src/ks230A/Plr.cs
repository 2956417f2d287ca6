/*
 * Decides how much of a parsed query can be handled, using capability flags read from a settings
 * context. MO stores the context and fills the flags. VS then locks the instance, rewrites the
 * query through wj.R when the context is a du, and Evaluate resets the shared verdict and deferred
 * list before U walks the query. U consults one checker per clause, and each failed check
 * downgrades the shared verdict to XFv.JJ. MO should run before VS: until then every flag is false
 * and R is null.
 */
using System;

namespace ks230A
{
	internal class Plr : Plt
	{
		protected bool S;

		protected bool c;

		protected bool bpm;

		protected bool bpn;

		protected bool A;

		protected bool G;

		protected bool m;

		protected bool bpo;

		protected bool r;

		protected bool I;

		protected bool e;

		protected bool B;

		protected bool Q;

		protected bool bpp;

		protected bool x;

		protected bool bpq;

		protected bool D;

		protected bool J;

		protected bool f;

		protected bool k;

		protected bool bpr;

		protected bool bps;

		protected bool T;

		/// <summary>
		/// Mode string compared against bpl and g; "Partial" rejects every where clause in U, and
		/// "NoFormula" makes X and v inspect comparisons and function calls.
		/// </summary>
		protected string R;

		protected bX bpt;

		public static string bpk = "Full";

		public static string bpl = "Partial";

		public static string g = "NoFormula";

		protected XFH bpu;

		/// <summary>
		/// Per-call result, replaced by Evaluate; the recursive U calls for PdS halves write into
		/// this same instance.
		/// </summary>
		private PCF verdict;

		/// <summary>
		/// Null until H adds an item, and cleared again by each Evaluate.
		/// </summary>
		private PjN<object> deferredItems;

		private Xjj<object, object> extraData;

		public virtual Plz VS(XFH a)
		{
			// The lock matters because Evaluate and U store per-call state (bpu, verdict,
			// deferredItems) in instance fields.
			lock (this)
			{
				Plz result;
				if (bpt is du)
				{
					du settings = (du)bpt;
					result = Evaluate(wj.R(a, settings.bX()));
				}
				else
				{
					result = Evaluate(a);
				}
				return result;
			}
		}

		public virtual Plz Vx(XFH a)
		{
			// Ignores its input and returns a fresh PCF marked XFv.JC.
			Plz result = new PCF(XFv.JC);
			return result;
		}

		public virtual void MO(bX a)
		{
			bpt = a;
			// Flags and mode are recomputed every time the context changes.
			LoadCapabilities();
		}

		public bX Vu()
		{
			bX context = bpt;
			return context;
		}

		protected internal virtual Plz U(PdC a)
		{
			if (a is PdS)
			{
				// Both halves of a PdS are checked into the same verdict, and the clauses of the
				// PdS itself are still checked below.
				verdict.U(XFv.JC);
				PdS union = (PdS)a;
				U(union.U());
				U(union.a());
			}
			else
			{
				if (a is Pdy)
				{
					verdict.U(XFv.JC);
				}
			}
			foreach (Por column in a.AN())
			{
				if (!n(column))
				{
					verdict.U(XFv.JJ);
				}
			}
			if (a is Pdu)
			{
				foreach (PdM table in ((Pdu)a).R())
				{
					if (!W(table))
					{
						verdict.U(XFv.JJ);
					}
				}
			}
			else
			{
				if (!W(a.Af()))
				{
					verdict.U(XFv.JJ);
				}
			}
			PoN<PNl> joins = a.TI();
			if (joins != null)
			{
				foreach (PNl join in joins)
				{
					if (!q(join))
					{
						verdict.U(XFv.JJ);
						// One unsupported join is enough, so the remaining joins are skipped.
						break;
					}
				}
			}
			if (a is Pdu)
			{
				PoN<PdM> tables = ((Pdu)a).R();
				// More than one table needs the comma-join flag D; for example, two tables with D
				// false give XFv.JJ.
				if (tables != null && tables.y() > 1 && !D)
				{
					verdict.U(XFv.JJ);
				}
			}
			if (a.AY() != null)
			{
				// In "Partial" mode any where clause yields XFv.JJ, but X still runs so that v can
				// record deferred items through H.
				if (SH.EH(bpl, R))
				{
					verdict.U(XFv.JJ);
					X(a.AY());
				}
				else
				{
					if (!X(a.AY()))
					{
						verdict.U(XFv.JJ);
					}
				}
			}
			if (a.TA() != null)
			{
				foreach (Pot groupItem in a.TA())
				{
					if (!s(groupItem))
					{
						verdict.U(XFv.JJ);
					}
				}
			}
			if (a is Pdu)
			{
				if (!y(((Pdu)a).s()))
				{
					verdict.U(XFv.JJ);
				}
			}
			if (a.TV() != null)
			{
				foreach (PNt orderItem in a.TV())
				{
					if (!t(orderItem))
					{
						verdict.U(XFv.JJ);
					}
				}
			}
			if (a.g() != null)
			{
				if (!P(a.g()))
				{
					verdict.U(XFv.JJ);
				}
			}
			if (a.l() != null)
			{
				Pot offset = a.l();
				int offsetValue = -1;
				// Only a literal offset is read. A non-literal offset, or one whose conversion
				// throws, leaves -1, so the offset capability is still checked for it.
				if (offset.AB())
				{
					Pdz literal = offset.AZ();
					try
					{
						offsetValue = literal.y(-1);
					}
					catch (Exception)
					{
					}
				}
				// A literal 0 skips the check, so T is not needed; a literal 5, or the -1 left for
				// a non-literal offset, requires T.
				if (offsetValue != 0 && !b(offset))
				{
					verdict.U(XFv.JJ);
				}
			}
			// Deferred items reach the verdict only when it ended as XFv.JJ.
			if (verdict.JV() == XFv.JJ)
			{
				verdict.k(deferredItems);
			}
			verdict.C(extraData);
			Plz result = verdict;
			return result;
		}

		protected internal virtual bool q(PNl a)
		{
			bool supported;
			// Any join kind not listed here counts as unsupported.
			switch (a.W())
			{
				case Pbw.Arg:
				{
					supported = e;
					break;
				}
				case Pbw.Bjh:
				{
					supported = B;
					break;
				}
				case Pbw.Ccv:
				{
					supported = Q;
					break;
				}
				case Pbw.Dho:
				{
					supported = bpp;
					break;
				}
				case Pbw.Enk:
				{
					supported = x;
					break;
				}
				case Pbw.Fhv:
				{
					supported = bpq;
					break;
				}
				case Pbw.Fxo:
				{
					supported = D;
					break;
				}
				default:
				{
					supported = false;
					break;
				}
			}
			return supported;
		}

		protected internal virtual bool n(Por a)
		{
			if (a is PQw)
			{
				string name = a.X();
				string other = a.y();
				// Aggregate names are matched by SH.EH against their flags before the function
				// registry is consulted.
				if (!S && (SH.EH("COUNT", name) || SH.EH("COUNT_BIG", name)))
				{
					return false;
				}
				if (!c && SH.EH("AVG", name))
				{
					return false;
				}
				if (!bpm && SH.EH("MAX", name))
				{
					return false;
				}
				if (!bpn && SH.EH("MIN", name))
				{
					return false;
				}
				if (!A && SH.EH("SUM", name))
				{
					return false;
				}
				if (!G && SH.EH("COUNT_DISTINCT", name))
				{
					return false;
				}
				if (!m && SH.EH("STDEV", name))
				{
					return false;
				}
				if (!bpo && SH.EH("STDEVP", name))
				{
					return false;
				}
				if (!r && SH.EH("VAR", name))
				{
					return false;
				}
				if (!I && SH.EH("VARP", name))
				{
					return false;
				}
				if (bpt != null)
				{
					// The registry is looked up for the current statement; a throwing lookup, a
					// null result or an Xar result means unsupported, and with no registry this
					// check is skipped.
					eN functions = bpt.xJ(bpu.b().l());
					if (functions != null)
					{
						dN function = null;
						try
						{
							function = functions.uQ(a.X(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function == null || function is Xar)
						{
							return false;
						}
					}
				}
				// Only nested PQw arguments are checked recursively; other arguments are accepted.
				foreach (Pot argument in ((PQw)a).X())
				{
					if (argument is PQw && !n((Por)argument))
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				if (a is PdH)
				{
					return J;
				}
				else
				{
					if (a is PQt)
					{
						return true;
					}
					else
					{
						if (a is PQS)
						{
							return bpt is du && ((du)bpt).SL(Pzj.Ioh, false);
						}
						else
						{
							if (a is PNd)
							{
								return false;
							}
						}
					}
				}
			}
			// PNd and any unlisted column kind are unsupported.
			return false;
		}

		protected internal virtual bool W(PdM a)
		{
			bool supported;
			// A missing table counts as supported, so queries without a table source pass this
			// check.
			if (a == null)
			{
				supported = true;
			}
			else
			{
				if (a.Ak())
				{
					supported = false;
				}
				else
				{
					if (a.Ag())
					{
						supported = false;
					}
					else
					{
						if (a.Ad())
						{
							supported = false;
						}
						else
						{
							if (Pde.m(a.y()))
							{
								supported = false;
							}
							else
							{
								supported = true;
							}
						}
					}
				}
			}
			return supported;
		}

		protected internal virtual bool X(Pot a)
		{
			if (a is PQC)
			{
				PQC condition = (PQC)a;
				// Both sides are evaluated before they are combined, so items deferred from the
				// right side are recorded even when the left side fails.
				bool leftSupported = X(condition.v());
				bool rightSupported = X(condition.q());
				if (leftSupported && rightSupported)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				if (a is PQy)
				{
					return X(((PQy)a).W());
				}
				else
				{
					if (a is PQv)
					{
						return J;
					}
					else
					{
						if (a is PQu)
						{
							if (((PQu)a).t().Af().Ak())
							{
								return false;
							}
							return J;
						}
						else
						{
							if (a is PQi)
							{
								// Comparisons are inspected only in "NoFormula" mode or when
								// subqueries are off; otherwise they are accepted unchecked.
								if (SH.EH(g, R) || !J)
								{
									PQi comparison = (PQi)a;
									bool leftSupported = v(comparison.X());
									bool rightSupported = v(comparison.k());
									if (leftSupported && rightSupported)
									{
										return true;
									}
									return false;
								}
							}
						}
					}
				}
			}
			return true;
		}

		protected internal virtual bool v(Pot a)
		{
			// Function calls in comparisons are checked against the registry only in "NoFormula"
			// mode.
			if (a is PQw && SH.EH(g, R))
			{
				PQw call = (PQw)a;
				if (bpt != null)
				{
					eN functions = bpt.xJ(bpu.b().l());
					if (functions != null)
					{
						dN function = null;
						try
						{
							function = functions.uQ(((Por)call).X(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function == null || function is Xar)
						{
							return false;
						}
					}
				}
				// Each argument is checked as a condition through X.
				foreach (Pot argument in call.X())
				{
					if (a is PQw && !X(argument))
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				if (a is Pdk)
				{
					if (!J)
					{
						// An unsupported Pdk operand is recorded so that U can hand it to the
						// verdict through k.
						H(a);
					}
					return J;
				}
			}
			return true;
		}

		protected internal virtual bool y(PQl a)
		{
			bool supported;
			// A missing having clause is supported; a present one needs f and then must pass X.
			if (a != null)
			{
				if (!f)
				{
					supported = false;
				}
				else
				{
					supported = X(a);
				}
			}
			else
			{
				supported = true;
			}
			return supported;
		}

		protected internal virtual bool t(PNt a)
		{
			bool supported = k;
			return supported;
		}

		protected internal virtual bool s(Pot a)
		{
			bool supported = bpr;
			return supported;
		}

		protected internal virtual bool P(Pot a)
		{
			bool supported = bps;
			return supported;
		}

		protected internal virtual bool b(Pot a)
		{
			bool supported = T;
			return supported;
		}

		/// <summary>
		/// Without a du context every capability reads as false.
		/// </summary>
		protected internal virtual bool l(string a)
		{
			bool supported;
			if (bpt is du)
			{
				supported = ((du)bpt).xT(a);
			}
			else
			{
				supported = false;
			}
			return supported;
		}

		protected internal virtual string[] W()
		{
			string[] values = d.c();
			return values;
		}

		protected internal void H(object a)
		{
			// Created lazily, so deferredItems stays null when nothing was deferred.
			if (deferredItems == null)
			{
				deferredItems = new PjN<object>();
			}
			deferredItems.Add(a);
		}

		private Plz Evaluate(XFH a)
		{
			bpu = a;
			verdict = new PCF(XFv.js);
			deferredItems = null;
			// Only input where q() is 1 is inspected; a statement with null l() gives XFv.JC, and
			// every other case falls through to XFv.js.
			if (a.q() == 1)
			{
				PNz statement = a.b();
				if (statement.l() == null)
				{
					return new PCF(XFv.JC);
				}
				if (statement.X() != null)
				{
					return U(statement.X());
				}
			}
			return new PCF(XFv.js);
		}

		private void LoadCapabilities()
		{
			// "aggs" turns on every aggregate except count distinct, "joins" turns on every join
			// kind, and "outerjoins" turns on only left and right joins.
			bool aggregates = l("aggs");
			S = aggregates || l("count");
			c = aggregates || l("avg");
			bpm = aggregates || l("max");
			bpn = aggregates || l("min");
			A = aggregates || l("sum");
			G = l("countdistinct");
			m = aggregates || l("stdev");
			bpo = aggregates || l("stdevp");
			r = aggregates || l("var");
			I = aggregates || l("varp");
			bool joins = l("joins");
			bool outerJoins = l("outerjoins");
			e = joins || outerJoins || l("leftjoins");
			B = joins || outerJoins || l("rightjoins");
			Q = joins || l("fulljoins");
			bpp = joins || l("innerjoins");
			x = joins || l("crossjoins");
			bpq = joins || l("natualjoins");
			D = joins || l("commajoins");
			J = l("subqueries");
			f = l("having");
			k = l("orderby");
			bpr = l("groupby");
			bps = l("limit");
			T = l("offset");
			if (bpt is du)
			{
				// The mode setting is read with bpl passed as the fallback argument.
				R = ((du)bpt).uB(Pzj.Cms, bpl);
			}
			else
			{
				R = lar.D.X(Pzj.Cms, bpl);
			}
		}
	}
}
