using System;
using System.Collections;
using System.Collections.Generic;

using cjo240E.iq34771959e76813;

namespace cjo240E {
	/// <summary>
	///*****************************************************************************
	///NODE: SqlSelectNode
	///Class: SqlSelectNode
	///Processes a row query given an IFilterInfo containing a &lt;select&gt; node
	///and the MD_Row for the entity.
	///*****************************************************************************
	/// </summary>
	internal class UJI : QkR {
		protected internal dQR p;
		protected internal dkw g;
		protected internal string n;
		/// <summary>
		/// Entry point from SqlSelectData for processing a query.
		/// </summary>
		/// <param name="filterInfo">IFilterInfo containing the &lt;select&gt; node and MD_Row.</param>
		/// <returns>IFilterInfo that has been updated with the results of the query.</returns>
		public override Qkl pF(Ho filterInfo) {
			lock (this) {
				Qkl result = base.pF(filterInfo);
				if (result.ph() == (dtw) 0) {
					dUw context = filterInfo.JO();
					UJE evaluation = new UJE.lW().e(result.ph()).i(this.GetServiceUrl()).e();
					context.w("ODATAEVALUATIONRESULT", evaluation);
				}
				if (dwr != null) {
					throw dwr;
				}
				return result;
			}
		}
		/// <summary>
		/// Executes a query for the specified SqlSelect node.
		/// </summary>
		/// <param name="selectNode">An SqlSelect node.</param>
		/// <returns>An IResultSet object containing the result of the query.</returns>
		protected internal override Qkl pb(dkw selectNode) {
			Qkl result;
			bool hasKeys = selectNode.Tm() != null && selectNode.Tm().M() > 0;
			if (hasKeys) {
				Qkv keyResult = new Qkv((dtw) 1);
				Qpo<QZJ> keys = selectNode.Tm().k();
				try {
					while (keys.MoveNext()) {
						QZJ key = keys.Current;
						w((object) key, (dtS) 3);
					}
				} finally {
					if (keys != null) {
						((IDisposable) keys).Dispose();
					}
				}
				keyResult.t(bqj);
				result = keyResult;
			} else {
				this.p = selectNode.dp();
				g = selectNode;
				dwf = true;
				encodedColumns = null;
				try {
					r = Ic.vt(A.vb("SupportsFormulas"), r);
					if (D == null) {
						D = Ak.U(A, this.p.w(), this.p.q(), this.p.M(), true, false);
					}
					tableKind = Ic.vQ(D.hY("other:TableKind"), "");
					tableHref = Ic.vQ(D.hY("other:TableHref"), "");
					this.v = Ic.vt(D.hY("other:SupportsOffset"), this.v);
					K = Ak.mY(A, selectNode.dp().w(), selectNode.dp().q(), selectNode.dp().M());
					dynamicColumns = UwA.x(A, D, this.p, K);
				} catch (Exception) {
					tableKind = null;
					K = null;
					b = true;
				}
				dwg = Ubk.o(A, A.vb("Url"));
				dwh = Ubk.H(A, A.vb("Url"));
				M = Ubk.w(A, A.vb("Url"));
				this.idColumns = Ubk.N(A);
				if (dwh) {
					f((dtw) 0);
				}
				result = base.pb(selectNode);
				UFc clauses = dwn.a().q();
				while (clauses.XA()) {
					dtS clause = (dtS) clauses.Xm();
					UFm<object> items = dwn.a().U(clause).k();
					try {
						while (items.MoveNext()) {
							object item = items.Current;
							bool useColumn = (V() != null && V().ContainsKey(item)) || this.cI(item);
							if (useColumn) {
								w((object) ((QpZ) item).j(), clause);
							} else {
								w(item, clause);
							}
						}
					} finally {
						if (items != null) {
							((IDisposable) items).Dispose();
						}
					}
				}
			}
			return result;
		}
		public virtual bool cI(object value) {
			if (value is QpZ) {
				return this.cI((QpZ) value);
			}
			return false;
		}
		public virtual bool cI(QpZ comparison) {
			return comparison.s() == (QwU) 12 && (object) comparison is QZk;
		}
		/// <summary>
		/// Switch to detrmine if a Where clause details can be generate to pass to the
		/// OData service.
		/// </summary>
		protected internal override bool pp(QpU member) {
			bool result;
			if (HasFeedUrl() || b || K == null) {
				result = false;
			} else {
				result = true;
				try {
					if (D == null) {
						D = Ak.U(A, (string) null, (string) null, this.p.M(), true, false);
					}
					string kind = D.hY("other:TableKind");
					bool executeAsProcedure = !Ic.RX(kind) && kind.Equals("navigation_set") && Ic.vt(D.hY("other:executeAsSP"), false);
					if (executeAsProcedure) {
						result = dwn.H(member, (JY) A, this.p.M());
					} else {
						this.RJ();
						result = x() && dwn.kJ(g);
					}
				}
				catch (Exception) {
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Configure the OData parser with the settings of the current table.
		/// </summary>
		protected internal virtual void RJ() {
			dwn.kp(D.hY("other:TableKind"));
			dwn.kD(r);
			dwn.kR(Ic.vt(A.vb("SupportsLike"), h));
			bool isNavigation = Ic.vs(tableKind, "navigation_set") || Ic.vs(tableKind, "navigation_single");
			dwn.kG(isNavigation);
			dwn.q(K);
			dwn.U(UbQ.M(n, A));
			dwn.w(dwe);
			if (!Ic.RX(A.vb("ServerTimeZone"))) {
				dwn.kk(A.vb("ServerTimeZone"));
			}
			dwq = UbQ.x(K.k(), A, g, Ic.vt(D.hY("other:ParentIsSingle"), false));
			if (isNavigation && dwq) {
				dwn.kL(UFZ.M(tableHref, tableHref.LastIndexOf('/') + 1));
			}
			dwn.G(((JY) A).KA("MaxFilterLength", dwn.N()));
			if (this.l()) {
				dwn.kh(dynamicColumns);
			}
		}
		/// <summary>
		/// Apply the specified filter to the OData query URL.
		/// </summary>
		/// <param name="expression">An IExpression representing a filter condition.</param>
		protected internal override bool ph(dko expression) {
			bool result;
			if (HasFeedUrl() || b) {
				result = false;
			} else {
				result = bqb;
				if (dwh && encodedColumns == null) {
					encodedColumns = UJF.Ae(g.dL(), this.idColumns);
				}
				try {
					string filter = UJF.l(expression, K, "", tableKind, dwf, this.idColumns, encodedColumns);
					if (Ic.RX(filter)) {
						result = false;
					}
				}
				catch (Exception) {
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Switch to determine if a criteria can be pushed to OData or not. If it
		/// cannot, it is pushed down to the server.
		/// </summary>
		/// <param name="criteria">An IPredicate corresponding to an MD_Expression object
		/// condition.</param>
		protected internal override bool pJ(Qpt criteria) {
			if (HasFeedUrl()) {
				return false;
			}
			if (bqe.w().e() == (dQw) 1 && !dynamicColumns && criteria.dW() != null && criteria.dW().x() != null) {
				return false;
			}
			if (b) {
				return false;
			}
			bool result = base.pJ(criteria);
			if (this.l() && !((object) criteria is dQJ) && (object) criteria is QZx) {
				bool columnFound = true;
				try {
					K.f(criteria.w());
				}
				catch (Exception) {
					columnFound = false;
				}
				if (!columnFound && !dynamicColumns) {
					dwr = UwI.U("500", "The column '{0}' was not found.", new object[] { criteria.w() });
				}
			} else if ((object) criteria is QpE && (dwh || M || Ic.vs("count", criteria.w()) || Ic.RX(A.vb("Url")))) {
				QpE function = (QpE) (object) criteria;
				if (dwh) {
					result = UJF.B(function, this.idColumns);
					dwf = false;
				}
				if (!result && M) {
					result = UJF.k(function, this.idColumns);
					dwf = false;
				}
				bool isCount = Ic.vs(((Qpt) function).w(), "count");
				if (isCount && !t()) {
					return false;
				}
				bool countsAllRows = function.r().M() == 0 || (function.r().M() == 1 && (object) function.r().k(0) is QZx);
				if (!result && isCount && countsAllRows) {
					result = true;
				} else if (result && isCount && tableKind.Equals("navigation_set")) {
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Return the URL of the OData service.
		/// </summary>
		/// <returns>String url.</returns>
		private string GetServiceUrl() {
			try {
				string url = Ic.vQ(A.vb("Url"), A.vb("FeedURL"));
				return dwn.G(url, D.D(), tableHref);
			}
			catch (Exception) {
				return "";
			}
		}
		/// <summary>
		/// Switch to determine if a sorting criteria can be pushed to OData or not.
		/// It cannot, the sort is completed on the server. It can be pushed if OData
		/// is used.
		/// </summary>
		/// <param name="sortInfo">An ISortInfo corresponding to an MD_OrderBy node.</param>
		/// <returns>True if it being used as an OData query.</returns>
		protected internal override bool pd(QpU sortInfo) {
			bool result;
			if (HasFeedUrl()) {
				result = false;
			} else {
				result = dwg;
				try {
					if (result) {
						result = UJF.k(sortInfo, K, true, "") != null;
						dwf = false;
					}
				}
				catch (Exception) {
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// This function is used to determine if a query will be passed down to the
		/// server or not.
		/// </summary>
		protected internal override bool pO(QpA criteria) {
			bool result;
			if (HasFeedUrl() || b) {
				result = false;
			} else if (criteria != null) {
				dwf = !dwh;
				result = !dwf;
			} else {
				result = true;
			}
			return result;
		}
		/// <summary>
		/// This function is called to determine if an aggregate function can be
		/// handled by OData during a query, or if the driver must do this work.
		/// </summary>
		/// <param name="member">IMember being selected from</param>
		protected internal override bool pQ(QpU member) {
			if (HasFeedUrl() || b) {
				return false;
			}
			return bqd && this.v;
		}
		/// <summary>
		/// Switch to determine if a column can be pushed down to the server.
		/// </summary>
		/// <param name="member">IMember corresponding to an MD_Column object.</param>
		/// <returns>True if the column can be pushed down.</returns>
		protected internal override bool pT(QpU member) {
			bool result;
			if (HasFeedUrl() || !x() || b) {
				result = false;
			} else {
				result = C;
				try {
					if (result && ("navigation_set".Equals(tableKind) || "navigation_single".Equals(tableKind))) {
						result = false;
					}
				}
				catch (Exception) {
				}
			}
			return result;
		}
		//**************************************************************************
		//Determine if a feed URL has been configured.
		//**************************************************************************
		private bool HasFeedUrl() {
			return !Ic.RX(A.vb("FeedURL"));
		}
		//**************************************************************************
		//Determiens if count is supported by the server.
		//**************************************************************************
		protected internal virtual bool t() {
			bool supportsCount = ((JY) A).Km("SupportsCount", true);
			return supportsCount;
		}
		//**************************************************************************
		//Determine if servier can handle where clause operations.
		//**************************************************************************
		protected internal virtual bool x() {
			bool supportsFilter = ((JY) A).Km("SupportsFilter", true);
			return supportsFilter;
		}
		//**************************************************************************
		//Determine if we are forcing the engine to evaluate on the client or whether it
		//is possible to do this on the server.
		//**************************************************************************
		public virtual bool l() {
			bool clientEvaluation = UwA.l((JY) A);
			return clientEvaluation;
		}
		protected internal override Qkl pA(dQY query) {
			Qkl result;
			if (query.k() != null) {
				result = new Qkv((dtw) 1);
			} else {
				try {
					result = LookupByKeys(query);
				}
				catch (lb) {
					result = base.pA(query);
				}
			}
			return result;
		}
		protected internal override Qkl pK(QZv query) {
			Qkl result;
			if (query.q() != null) {
				result = new Qkv((dtw) 1);
			} else {
				try {
					result = LookupByKeys(query);
				}
				catch (lb) {
					result = base.pK(query);
				}
			}
			return result;
		}
		private Qkl LookupByKeys(Qpk query) {
			dQR table = query.dp();
			QEt<QIQ> keySets = UbQ.D(A, table.w(), table.q(), table.M());
			QpA criteria = query.dO();
			QEt<QZx> criteriaColumns = q(criteria);
			UFm<QIQ> keySetEnumerator = keySets.k();
			try {
				while (keySetEnumerator.MoveNext()) {
					QIQ keySet = keySetEnumerator.Current;
					dUo[] keyColumns = keySet.k();
					if (keyColumns.Length != criteriaColumns.Lu()) {
						continue;
					}
					int index = 0;
					for (; index < criteriaColumns.Lu(); index++) {
						try {
							if (keySet.f(criteriaColumns.Lg(index).w()) == null) {
								break;
							}
						} catch (Exception) {
							break;
						}
					}
					if (index == criteriaColumns.Lu()) {
						return new Qkv((dtw) 0);
					}
				}
			} finally {
				if (keySetEnumerator != null) {
					((IDisposable) keySetEnumerator).Dispose();
				}
			}
			return new Qkv((dtw) 1);
		}
		protected internal QEt<QZx> q(QpU criteria) {
			if (!((object) criteria is Qpw) && !((object) criteria is QpZ)) {
				throw new lb("Evaluation", "Unsupported criteria");
			}
			if ((object) criteria is Qpw && ((Qpw) (object) criteria).q() != (dkk) 1) {
				throw new lb("Evaluation", "Unsupported criteria");
			}
			QEt<QZx> columns = new QEt<QZx>();
			if ((object) criteria is Qpw) {
				Qpw combination = (Qpw) (object) criteria;
				columns.k((ICollection<QZx>) q(combination.i()));
				columns.k((ICollection<QZx>) q(combination.k()));
			} else {
				QpZ comparison = (QpZ) (object) criteria;
				if (!((object) comparison.B() is QZx)) {
					throw new lb("Evaluation", "Unsupported column type");
				}
				if (comparison.s() != (QwU) 1) {
					throw new lb("Evaluation", "Unsupported operator");
				}
				columns.Add((QZx) (object) comparison.B());
			}
			return columns;
		}
		protected internal string dwe = "any";
		protected internal bool dwf = true;
		protected internal bool dwg = false;
		protected internal bool dwh = false;
		//Can we retrieve the single entities associated with the rows for this
		//entity
		protected internal bool M = false;
		//Entity supports skipping of rows
		protected internal bool v = true;
		//Are we evaluating our own filters?
		protected internal bool r = false;
		//We are always going to use the like option by default - remember it
		protected internal bool h = true;
		//Set when the table metadata could not be loaded.
		protected internal bool b = false;
		//Metadata associated with the select
		protected internal QIQ K = null;
		protected internal dEt D = null;
		//Type of the data source. Its from the other property called TableKind
		//this type could be any of the option listed below
		//Possible values are navigation_set, default, function, navigation_single
		private string tableKind = null;
		//This is the href where the OData entity is available
		//This property is read from a column called TableHref in MD_Column
		private string tableHref = null;
		//Names of the columns that hold the id
		private string[] idColumns = null;
		private dmb<string, string> encodedColumns = null;
		protected internal UJF dwn = new UJF();
		//Determines if the navigation properties will be pushed down during next
		//inner joins.
		protected internal bool dwq = false;
		//Exception that was encountered during query evaluation
		protected internal lb dwr = null;
		private bool dynamicColumns = false;
	}
	/// <summary>
	/// Internal class for holding attribute name and value
	/// </summary>
	internal class UJY {
		public string p = "";
		public string r = "";
	}
}
