/*
 * Decides, for each part of a query, whether this class can hand it to the remote service, and
 * records the result code for the statement. Ng must run first: it records the table and query,
 * loads column metadata r and key q, reads table kind and href from "other:" properties, sets the
 * query-option flags f, J and T, and then reports every item of each dxj group through u. The
 * checks Nv, NQ, Nd, NO, NR, Nm and NB read that state and all return false when HasFeedUrl is
 * true; all but NO also return false once W is set. Na runs under a lock and rethrows any error Nd
 * stored in D.
 */
using System;
using System.Collections.Generic;

namespace belmelia
{
	internal class QpA : HvU
	{
		/// <summary>
		/// Table reference taken from the query in Ng; Nv and KT read it when r has to be fetched.
		/// </summary>
		protected internal HzG dxf;

		/// <summary>
		/// Query passed to the last Ng call; Nv passes it to dxj.gp and NQ reads its Pg() options.
		/// </summary>
		protected internal Hzl dxg;

		protected internal string v;

		public override HvH Na(SJ statement)
		{
			HvH result;
			// The lock keeps one evaluation at a time on this instance, because the checks write
			// the shared fields C, D and queryOptionMap.
			lock (this)
			{
				result = base.Na(statement);
				// Only a result code of 0 stores the evaluation details. They hold that code and
				// the request URL, under ODATAEVALUATIONRESULT.
				if (result.NB() == (vQT)0)
				{
					vvT context = statement.US();
					QYz evaluation = new QYz.eI().b(result.NB()).M(BuildRequestUrl()).D();
					context.e("ODATAEVALUATIONRESULT", evaluation);
				}
				// D is thrown only after the result has been recorded, so the evaluation details
				// still reach the context.
				if (D != null)
				{
					throw D;
				}
				return result;
			}
		}

		protected internal override HvH Ng(Hzl query)
		{
			// Any entry in vf() makes the whole query unsupported. Each entry is reported to u
			// with group 3, and the result carries bss.
			if (query.vf() != null && query.vf().r() > 0)
			{
				Hvv unsupported = new Hvv((vQT)1);
				HpO<HGN> errors = query.vf().M();
				try
				{
					while (errors.MoveNext())
					{
						u(errors.Current, (vQH)3);
					}
				}
				finally
				{
					if (errors != null)
					{
						((IDisposable)errors).Dispose();
					}
				}
				unsupported.s(bss);
				return unsupported;
			}
			dxf = query.PN();
			dxg = query;
			C = true;
			// Cleared so that NQ rebuilds the option map for this query.
			queryOptionMap = null;
			// Any failure while reading metadata clears tableKind and q and sets W. After that,
			// every later check except NO reports unsupported.
			try
			{
				a = rH.DF(bsn.aI("SupportsFormulas"), a);
				if (r == null)
				{
					r = ez.W(bsn, dxf.s(), dxf.j(), dxf.M(), true, false);
				}
				tableKind = rH.Do(r.dE("other:TableKind"), "");
				tableHref = rH.Do(r.dE("other:TableHref"), "");
				I = rH.DF(r.dE("other:SupportsOffset"), I);
				// Offset support from the metadata is dropped when the connection asks for
				// client-side paging. Nm returns this flag.
				if (I)
				{
					I = !rH.DF(bsn.aI("UseClientSidePaging"), false);
				}
				q = ez.j(bsn, query.PN().s(), query.PN().j(), query.PN().M());
				ignoreMissingColumns = Qzl.Y(bsn, r, dxf, q);
			}
			catch (Exception)
			{
				tableKind = null;
				q = null;
				W = true;
			}
			// Flags derived from the Url property: f gates NO, and J and T gate the function and
			// ordering rules. J also triggers A(0).
			f = QFe.k(bsn, bsn.aI("Url"));
			J = QFe.c(bsn, bsn.aI("Url"));
			T = QFe.L(bsn, bsn.aI("Url"));
			queryOptions = QFe.p(bsn);
			if (J)
			{
				A((vQT)0);
			}
			HvH result = base.Ng(query);
			// Items that are keys in the base w() map, or that yQ accepts, are reported through
			// their o() value rather than themselves.
			QOJ groups = dxj.o().b();
			while (groups.yf())
			{
				vQH group = (vQH)groups.yC();
				QOp<object> items = dxj.o().b(group).r();
				try
				{
					while (items.MoveNext())
					{
						object item = items.Current;
						if (base.w() != null && base.w().ContainsKey(item) || yQ(item))
						{
							u(((HpJ)item).o(), group);
						}
						else
						{
							u(item, group);
						}
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
			}
			return result;
		}

		public virtual bool yQ(object item)
		{
			bool result;
			if (item is HpJ)
			{
				result = yQ((HpJ)item);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public virtual bool yQ(HpJ condition)
		{
			// Only an Hpx whose h() is 12 qualifies. The object overload returns false for
			// anything that is not an HpJ.
			bool result = condition.h() == (HFF)12 && (object)condition is Hpx;
			return result;
		}

		protected internal override bool Nv(HYF criteria)
		{
			bool result;
			if (HasFeedUrl())
			{
				result = false;
			}
			else
			{
				if (W)
				{
					result = false;
				}
				else
				{
					if (q == null)
					{
						result = false;
					}
					else
					{
						// The dxj.L path is taken only for a navigation_set table with
						// other:executeAsSP set. Any other kind first goes through KT and then
						// needs SupportsFilter and dxj.gp on the query. An exception gives false.
						bool supported = true;
						try
						{
							if (r == null)
							{
								// Fetched with only dxf.M() when Ng did not leave a cached value.
								r = ez.W(bsn, null, null, dxf.M(), true, false);
							}
							string kind = r.dE("other:TableKind");
							if (rH.Le(kind) || !kind.Equals("navigation_set") || !rH.DF(r.dE("other:executeAsSP"), false))
							{
								this.KT();
								supported = n() && dxj.gp(dxg);
							}
							else
							{
								supported = dxj.L(criteria, (er)(object)bsn, dxf.M());
							}
						}
						catch (Exception)
						{
							supported = false;
						}
						result = supported;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies into dxj the state gathered in Ng: table kind, formula and like settings,
		/// navigation flag, key q, b, time zone and MaxFilterLength. q must be non-null here, which
		/// Nv guarantees before calling.
		/// </summary>
		protected internal virtual void KT()
		{
			dxj.gL(r.dE("other:TableKind"));
			dxj.vp(a);
			dxj.vF(rH.DF(bsn.aI("SupportsLike"), U));
			bool isNavigation = rH.Dm(tableKind, "navigation_set") || rH.Dm(tableKind, "navigation_single");
			dxj.vc(isNavigation);
			dxj.b(q);
			dxj.e(QFF.M(v, bsn));
			dxj.p(b);
			if (!rH.Le(bsn.aI("ServerTimeZone")))
			{
				dxj.vL(bsn.aI("ServerTimeZone"));
			}
			N = QFF.p(q.q(), bsn, dxg, rH.DF(r.dE("other:ParentIsSingle"), false));
			if (isNavigation && N)
			{
				// The index passed is one past the last slash, e.g. 10 for "Orders(1)/Items". A
				// tableHref with no slash passes 0.
				dxj.vk(QTA.M(tableHref, (tableHref.LastIndexOf('/') + 1)));
			}
			dxj.c(((er)(object)bsn).Tf("MaxFilterLength", dxj.q()));
			// The missing-column setting is passed on only when w() is true.
			if (w())
			{
				dxj.ge(ignoreMissingColumns);
			}
		}

		protected internal override bool NQ(HzO order)
		{
			bool result;
			if (HasFeedUrl())
			{
				result = false;
			}
			else
			{
				if (W)
				{
					result = false;
				}
				else
				{
					// Starts from bsh. It is lost if QpQ.H throws or if rH.Le accepts the order
					// string QpQ.H builds.
					bool supported = bsh;
					if (J && queryOptionMap == null)
					{
						// Built at most once per Ng, and only when J is set.
						queryOptionMap = QpQ.wi(dxg.Pg(), queryOptions);
					}
					try
					{
						string orderBy = QpQ.H(order, q, "", tableKind, C, queryOptions, queryOptionMap);
						if (rH.Le(orderBy))
						{
							supported = false;
						}
					}
					catch (Exception)
					{
						supported = false;
					}
					result = supported;
				}
			}
			return result;
		}

		protected internal override bool Nd(HYY expression)
		{
			bool result;
			if (HasFeedUrl())
			{
				result = false;
			}
			else
			{
				if (W)
				{
					result = false;
				}
				else
				{
					bool supported = base.Nd(expression);
					// Column references (HGI but not vUN) are checked against key q only when w()
					// is true. A miss records error 500 in D instead of changing the result,
					// unless missing columns are ignored, and Na throws D later.
					if (w() && !((object)expression is vUN) && ((object)expression is HGI))
					{
						bool columnFound = true;
						try
						{
							q.A(expression.c());
						}
						catch (Exception)
						{
							columnFound = false;
						}
						if (!columnFound && !ignoreMissingColumns)
						{
							D = QzQ.D("500", "The column '{0}' was not found.", new object[]
							{
								expression.c()
							});
						}
					}
					else if (((object)expression is HYp) && (J || T || rH.Dm("count", expression.c()) || rH.Le(bsn.aI("Url"))))
					{
						HYp function = (HYp)(object)expression;
						if (J)
						{
							supported = QpQ.F(function, queryOptions);
							C = false;
						}
						if (!supported && T)
						{
							supported = QpQ.p(function, queryOptions);
							C = false;
						}
						// A count is rejected outright when SupportsCount is false, bypassing the
						// rules below.
						if (rH.Dm(function.c(), "count") && !s())
						{
							return false;
						}
						else
						{
							// A count with no arguments, or with one column argument, is accepted
							// even if the options rejected it. A count the options accepted is
							// rejected on a navigation_set table.
							if (!supported && rH.Dm(function.c(), "count") && ((function.s().r() == 0) || (function.s().r() == 1 && ((object)function.s().o(0) is HGI))))
							{
								supported = true;
							}
							else if (supported && rH.Dm(function.c(), "count") && tableKind.Equals("navigation_set"))
							{
								supported = false;
							}
						}
					}
					result = supported;
				}
			}
			return result;
		}

		private string BuildRequestUrl()
		{
			try
			{
				// Url falls back to FeedURL through rH.Do. Any exception, for example r still
				// null, yields an empty string.
				string url = rH.Do(bsn.aI("Url"), bsn.aI("FeedURL"));
				return dxj.c(url, r.Y(), tableHref);
			}
			catch (Exception)
			{
				return "";
			}
		}

		protected internal override bool NO(HYF criteria)
		{
			bool result;
			if (HasFeedUrl())
			{
				result = false;
			}
			else
			{
				// Follows f and then requires QpQ.i to return non-null for the criteria against q.
				// Using it clears C, and W is not consulted here.
				bool supported = f;
				try
				{
					if (supported)
					{
						supported = QpQ.i(criteria, q, true, "") != null;
						C = false;
					}
				}
				catch (Exception)
				{
					supported = false;
				}
				result = supported;
			}
			return result;
		}

		protected internal override bool NR(HpK criteria)
		{
			bool result;
			if (HasFeedUrl())
			{
				result = false;
			}
			else
			{
				if (W)
				{
					result = false;
				}
				else
				{
					// A non-null criteria sets C to the opposite of J and succeeds only when J is
					// set; e.g. J false gives C true and a result of false. Null criteria is
					// always supported.
					if (criteria != null)
					{
						C = !J;
						result = !C;
					}
					else
					{
						result = true;
					}
				}
			}
			return result;
		}

		protected internal override bool Nm(HYF criteria)
		{
			bool result;
			if (HasFeedUrl())
			{
				result = false;
			}
			else
			{
				if (W)
				{
					result = false;
				}
				else
				{
					result = I;
				}
			}
			return result;
		}

		protected internal override bool NB(HYF criteria)
		{
			bool result;
			if (HasFeedUrl() || !n())
			{
				result = false;
			}
			else
			{
				if (W)
				{
					result = false;
				}
				else
				{
					bool supported = bsj;
					try
					{
						// Needs SupportsFilter and bsj, and is refused for navigation_set and
						// navigation_single tables.
						if (supported && ("navigation_set".Equals(tableKind) || "navigation_single".Equals(tableKind)))
						{
							supported = false;
						}
					}
					catch (Exception)
					{
					}
					result = supported;
				}
			}
			return result;
		}

		/// <summary>
		/// Nv, NQ, Nd, NO, NR, Nm and NB all return false when this is true.
		/// </summary>
		private bool HasFeedUrl()
		{
			bool result;
			if (!rH.Le(bsn.aI("FeedURL")))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected internal virtual bool s()
		{
			// Both this flag and SupportsFilter below default to true when the property is absent.
			bool result = ((er)(object)bsn).TC("SupportsCount", true);
			return result;
		}

		protected internal virtual bool n()
		{
			bool result = ((er)(object)bsn).TC("SupportsFilter", true);
			return result;
		}

		public virtual bool w()
		{
			bool result = Qzl.j((er)(object)bsn);
			return result;
		}

		protected internal override HvH NW(vUQ statement)
		{
			// A statement with X() set is unsupported. Otherwise an OW thrown while the key
			// columns are collected falls back to the base evaluation.
			if (statement.X() != null)
			{
				return new Hvv((vQT)1);
			}
			try
			{
				return EvaluateKeyLookup(statement);
			}
			catch (OW)
			{
				return base.NW(statement);
			}
		}

		protected internal override HvH NN(HGU statement)
		{
			// Same rule as NW, with q() as the disqualifying part.
			if (statement.q() != null)
			{
				return new Hvv((vQT)1);
			}
			try
			{
				return EvaluateKeyLookup(statement);
			}
			catch (OW)
			{
				return base.NN(statement);
			}
		}

		/// <summary>
		/// Returns code 0 only when some key from QFF.HU has exactly as many columns as the
		/// criteria names and key.A finds every one of them. A lookup that returns null or throws
		/// moves on to the next key. The count includes repeats, so a criteria naming a twice
		/// matches a two-column key containing a.
		/// </summary>
		private HvH EvaluateKeyLookup(HYx statement)
		{
			HzG table = statement.PN();
			HBv<pd> keys = QFF.HU(bsn, table.s(), table.j(), table.M());
			HpK criteria = statement.PS();
			HBv<HGI> columns = s((HYF)criteria);
			QOp<pd> candidates = keys.r();
			try
			{
				while (candidates.MoveNext())
				{
					pd key = candidates.Current;
					vvU[] keyColumns = key.q();
					if (keyColumns.Length != columns.SW())
					{
						continue;
					}
					int index;
					for (index = 0; index < columns.SW(); index++)
					{
						try
						{
							if (key.A(columns.gm(index).c()) == null)
							{
								break;
							}
						}
						catch (Exception)
						{
							break;
						}
					}
					if (index == columns.SW())
					{
						return new Hvv((vQT)0);
					}
				}
			}
			finally
			{
				if (candidates != null)
				{
					((IDisposable)candidates).Dispose();
				}
			}
			return new Hvv((vQT)1);
		}

		/// <summary>
		/// Collects criteria columns recursively. Hpl nodes must have G() equal to 1 and are walked
		/// through s() and q(). Leaves must be HpJ with h() equal to 1 and an HGI on q(). Anything
		/// else throws OW.
		/// </summary>
		protected internal HBv<HGI> s(HYF criteria)
		{
			if (!((object)criteria is Hpl) && !((object)criteria is HpJ))
			{
				throw new OW("Evaluation", "Unsupported criteria");
			}
			if (((object)criteria is Hpl) && ((Hpl)(object)criteria).G() != (HGx)1)
			{
				throw new OW("Evaluation", "Unsupported criteria");
			}
			HBv<HGI> columns = new HBv<HGI>();
			if ((object)criteria is Hpl)
			{
				columns.c((System.Collections.Generic.ICollection<HGI>)s(((Hpl)(object)criteria).s()));
				columns.c((System.Collections.Generic.ICollection<HGI>)s(((Hpl)(object)criteria).q()));
				return columns;
			}
			if (!((object)((HpJ)(object)criteria).q() is HGI))
			{
				throw new OW("Evaluation", "Unsupported column type");
			}
			if (((HpJ)(object)criteria).h() != (HFF)1)
			{
				throw new OW("Evaluation", "Unsupported operator");
			}
			columns.Add((HGI)(object)((HpJ)(object)criteria).q());
			return columns;
		}

		/// <summary>
		/// Passed to dxj.p in KT.
		/// </summary>
		protected internal string b = "any";

		/// <summary>
		/// Set in Ng and cleared once an option-based rule is used. It is passed to QpQ.H when an
		/// order is built.
		/// </summary>
		protected internal bool C = true;

		protected internal bool f = false;

		protected internal bool J = false;

		protected internal bool T = false;

		protected internal bool I = true;

		protected internal bool a = false;

		protected internal bool U = true;

		/// <summary>
		/// Set when metadata loading in Ng fails.
		/// </summary>
		protected internal bool W = false;

		/// <summary>
		/// Key metadata from ez.j. While it is null, Nv always returns false.
		/// </summary>
		protected internal pd q = null;

		protected internal vQl r = null;

		private string tableKind = null;

		private string tableHref = null;

		private string[] queryOptions = null;

		private vJd<string, string> queryOptionMap = null;

		protected internal QpQ dxj = new QpQ();

		/// <summary>
		/// Computed in KT; enables the dxj.vk call for navigation tables.
		/// </summary>
		protected internal bool N = false;

		/// <summary>
		/// Error recorded by Nd and thrown by Na.
		/// </summary>
		protected internal OW D = null;

		private bool ignoreMissingColumns = false;
	}
}
