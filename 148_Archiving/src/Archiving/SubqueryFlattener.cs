/*
 * Qualifies unqualified column names in a query block with the X name of the single candidate
 * source that supplies them. Rewrite collects the block's sources and expands each bare
 * placeholder in the output list into one placeholder per source. It then runs a ColumnResolver
 * over the output list, the derived-table join conditions, the NE condition, GetOrderItems, the
 * end expression and the GetColumns sort keys, setting the resolver's phase before each part. A
 * column with no source or with several sources records an error, which is thrown at the end only
 * when h.Nu() holds. Nested sources are rewritten through a temporary ColumnNode.
 */
namespace Archiving {
internal sealed class SubqueryFlattener : RewriteRule {
	/// <summary>
	/// Set from the statement's H list when that list is non-empty, and kept across calls. While
	/// set, any statement whose source H name matches one of its QW entries is skipped.
	/// </summary>
	private BufferList<ColumnReference> columnReferences;
	
	public SubqueryFlattener(RewriteRule a, ItemList2<System.Exception> d) : base(a, d) {
	}

	private ObjectName ResolveDerivedTable(ObjectName a, IVisitContext d) {
		ColumnNode f;
		ObjectName g, h;
		var j = a.nd();
		if (!j) {
			h = a;
		} else {
			f = new ColumnNode((StatementContext)null);
			f.ua(new BufferList<Clause>());
			f.uv(a.K());
			// The nested source is rewritten by running this whole Rewrite recursively on a
			// temporary ColumnNode with an empty output list.
			this.Rewrite(f, d);
			g = f.NN();
			// The original object is returned when the nested rewrite gave back the same source,
			// so callers can detect "no change" by reference.
			j = g != a.K();
			if (!j) {
				h = a;
			} else {
				h = ObjectName.O((string)null, (string)null, a.H()).Cg(a.X()).CT(a.U()).Cl(g).CS(null).Ch(null).CB(null).CN(null).QT();
			}
		}
		return h;
	}
	public 
	override void Rewrite(SqlStatement2 a, IVisitContext d) {
		ColumnTracker f;
		BufferList<ObjectName> g;
		ColumnNode h;
		BufferList<Clause> j, m;
		SubqueryFlattener.ColumnResolver n;
		int o, p;
		Clause r;
		int s;
		ObjectName t;
		string u;
		ObjectName v;
		int w;
		Clause ac;
		ObjectName ae;
		DerivedTableNode ag;
		ObjectName aj;
		Condition am;
		DerivedTableNode an;
		BufferList<Expression> ao;
		Expression ap, at;
		BufferList<SortKey> au;
		SortKey av;
		Expression aw, bc;
		var be = a is QueryBlock;
		if (!be) {
			return;
		}
		be = !(a is LimitNode);
		if (!be) {
			this.Rewrite(((LimitNode)a).Ql(), d);
			this.Rewrite(((LimitNode)a).QS(), d);
			return;
		}
		be = a.H() == null || !(a.H().L() > 0);
		if (!be) {
			columnReferences = a.H();
		}
		be = !this.ReferencesColumnTable(a);
		if (!be) {
			return;
		}
		f = new ColumnTracker(this, A, d);
		a.uY(f);
		g = NameValidator.q(a, columnOptions);
		// With no candidate sources nothing can qualify a column, so the block is left unchanged.
		be = g.L() != 0;
		if (!be) {
			return;
		}
		h = (ColumnNode)a;
		j = h.NQ();
		m = new BufferList<Clause>();
		n = new SubqueryFlattener.ColumnResolver();
		n.SetPhase(ExecutionMode.G);
		n.SetContext(d);
		n.SetCandidates(g);
		o = h.NQ().L();
		p = 0;
		while (p < o) {
			r = j.w(p);
			// Entries with H set are gathered before expansion and resolution. After this loop
			// they become the output columns the resolver checks in phases G and F.
			be = !r.H();
			if (!be) {
				m.Add(r);
			}
			// Entries that are already qualified (NY set) are skipped.
			be = r.NY() == null;
			if (!be) {
				p++;
			} else {
				be = !(r is ArgumentPlaceholder);
				if (!be) {
					// A bare placeholder is replaced by one placeholder per source, each qualified
					// by that source's X value. Example: five entries, placeholder at p = 1, two
					// sources: the new ones take indexes 1 and 2, the original is removed at 3, o
					// becomes 6 and p moves to 3.
					for (s = 0; s < g.L(); s++) {
						t = g.w(s);
						u = t.X();
						v = ObjectName.U(u).QT();
						j.c(p + s, (Clause)new ArgumentPlaceholder(v));
					}
					w = g.L();
					j.RemoveAt(p + w);
					o--;
					p += w;
					o += w;
				} else {
					// Any other unqualified entry goes through the resolver in phase G; while
					// outputColumns is still unset, every unqualified column expression matches.
					ac = (Clause)iNa.U((Expression)r, (Expression)null, (ResolverVisitor)n);
					be = r == ac;
					if (!be) {
						j.M(p, ac);
					}
					p++;
				}
			}
		}
		n.SetOutputColumns(m);
		h.ua(j);
		ae = h.NN();
		be = !ae.nd();
		if (!be) {
			ae = this.ResolveDerivedTable(ae, d);
		}
		ag = ae.U();
		while (ag != null) {
			aj = ag.I();
			be = !aj.nd();
			if (!be) {
				aj = this.ResolveDerivedTable(aj, d);
			}
			// Join conditions are resolved while the phase is still G, now with output columns
			// set, so names equal to an output entry are not qualified.
			am = (Condition)iNa.U((Expression)ag.c(), (Expression)null, (ResolverVisitor)n);
			be = am == ag.c() && aj == ag.I();
			if (!be) {
				an = new DerivedTableNode(ag.j(), aj, am, ag.r(), ag.w());
				ae = iNa.D(ae, ag, an);
			}
			ag = aj.U();
		}
		be = ae == h.NN();
		if (!be) {
			h.uv(ae);
		}
		be = h.NE() == null;
		if (!be) {
			n.SetPhase(ExecutionMode.F);
			h.uF((Condition)iNa.U((Expression)h.NE(), (Expression)null, (ResolverVisitor)n));
		}
		ao = h.GetOrderItems();
		be = ao == null || !(ao.L() > 0);
		if (!be) {
			n.SetPhase(ExecutionMode.I);
			for (p = 0; p < ao.L(); p++) {
				ap = ao.w(p);
				at = iNa.U(ap, (Expression)null, (ResolverVisitor)n);
				be = ap == at;
				if (!be) {
					ao.M(p, at);
				}
			}
			h.V(ao, h.HasSetOperation());
		}
		be = h.GetEndExpression() == null;
		if (!be) {
			n.SetPhase(ExecutionMode.K);
			h.P((Condition)iNa.U((Expression)h.GetEndExpression(), (Expression)null, (ResolverVisitor)n));
		}
		au = h.GetColumns();
		be = au == null || !(au.L() > 0);
		if (!be) {
			n.SetPhase(ExecutionMode.J);
			for (p = 0; p < au.L(); p++) {
				av = au.w(p);
				aw = av.H();
				bc = iNa.U(aw, (Expression)null, (ResolverVisitor)n);
				be = aw == bc;
				if (!be) {
					au.M(p, new SortKey(bc, av.n(), av.X(), av.U()));
				}
			}
			h.Bind(au);
		}
		// Recorded errors are thrown only when Nu holds; otherwise the rewritten block is kept and
		// the error is dropped.
		be = h.Nu();
		if (!be) {
			return;
		}
		be = n.GetError() == null;
		if (!be) {
			throw n.GetError();
		}
	}
	private bool ReferencesColumnTable(SqlStatement2 a) {
		BufferList<ObjectName> d;
		ObjectName g;
		var m = columnReferences == null;
		if (m) {
			return false;
		}
		d = NameValidator.q(a, columnOptions);
		for (var f = 0; f < d.L(); f++) {
			g = d.w(f);
			for (var h = 0; h < columnReferences.L(); h++) {
				m = StringUtil.Nu(columnReferences.w(h).QW(), g.H());
				if (m) {
					return true;
				}
			}
		}
		return false;
	}
	private static readonly iyU columnOptions = new iyU(true);
	internal sealed class ColumnResolver : ResolverVisitor {
		private BufferList<ObjectName> candidates;
		private BufferList<Clause> outputColumns;
		private IVisitContext context;
		public void SetPhase(ExecutionMode a) {
			this.phase = a;
		}
		public void SetContext(IVisitContext a) {
			this.context = a;
		}
		public void SetCandidates(BufferList<ObjectName> a) {
			this.candidates = a;
		}
		public void SetOutputColumns(BufferList<Clause> a) {
			this.outputColumns = a;
		}
		/// <summary>
		/// Decides which expressions the resolver qualifies. A placeholder with a non-null d is
		/// refused, and so are non-column and already-qualified expressions. In phases other than G
		/// and F every remaining column matches; in G and F, a column named like an output entry's
		/// U value is refused.
		/// </summary>
		public bool MatchesOuterColumn(Expression a, Expression d) {
			ColumnExpression f;
			Clause g;
			var j = !(a is ArgumentPlaceholder) || d == null;
			if (!j) {
				return false;
			}
			j = a is ColumnExpression;
			if (!j) {
				return false;
			}
			f = (ColumnExpression)a;
			j = f.NY() == null;
			if (!j) {
				return false;
			}
			j = this.phase != ExecutionMode.G && this.phase != ExecutionMode.F;
			if (!j) {
				return true;
			}
			j = this.outputColumns != null && this.outputColumns.L() != 0;
			if (!j) {
				return true;
			}
			using (BufferEnumerator<Clause> n = this.outputColumns.M()) {
				while (n.MoveNext()) {
					g = n.Current;
					j = StringUtil.Nu(g.U(), f.D());
					if (j) {
						return false;
					}
				}

			}
			return true;
		}
		public Expression ResolveColumn(Expression a, Expression d) {
			ColumnExpression f = (ColumnExpression)a;
			BufferList<ObjectName> g = new BufferList<ObjectName>();
			var h = 0;
			Expression o;
			bool p;
			while (this.candidates != null && h < this.candidates.L()) {
				ObjectName j = this.candidates.w(h);
				ObjectName n = this.FindColumnSource(j, f, this.context);
				p = n == null;
				if (!p) {
					g.Add(n);
				}
				h++;
			}
			// Only the first error is kept. Example: a column found in two candidates gets the
			// ambiguity error and stays unqualified, and a later unknown column does not replace
			// that error.
			p = g.L() <= 1;
			if (!p) {
				p = this.error == null;
				if (p) {
					this.error = ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetCode(0).SetCategory(ErrorCode.C).SetFormattedMessage("Column '{0}' is ambiguous.", f.D()).AddDetailIfNotNull("exception.code", "Column Ambiguous Exception").GetReport());
				}
			} else {
				p = g.L() == 0;
				if (p) {
					p = this.error == null;
					if (p) {
						this.error = ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetCode(0).SetCategory(ErrorCode.C).SetFormattedMessage("Unknown column '{0}'.", f.D()).AddDetailIfNotNull("exception.code", "Column Ambiguous Exception").GetReport());
					}
				}
			}
			p = g.L() != 1;
			if (!p) {
				o = this.QualifyColumn(f, g.w(0));
			} else {
				o = a;
			}
			return o;
		}
		/// <summary>
		/// Returns a when it can supply the column, else null. Subquery sources (nn) match by
		/// output name, and a placeholder output matches any name. Nested sources (nd) search their
		/// own sources recursively. Sources with ni that Iy accepts search the O().A() column
		/// expressions. Sources with nl look up the context's column definitions by AliasName, and
		/// a null context finds nothing.
		/// </summary>
		private ObjectName FindColumnSource(ObjectName a, ColumnExpression d, IVisitContext f) {
			ObjectName g = null;
			BufferList<Clause> h;
			Clause j;
			ColumnNode n;
			BufferList<ObjectName> o;
			ObjectName r;
			BufferList<Expression> s;
			Expression t;
			ColumnDefinition[] u;
			ColumnDefinition v;
			var ae = !a.nn();
			if (!ae) {
				h = a.t().NQ();
				using (BufferEnumerator<Clause> ag = h.M()) {
					while (ag.MoveNext()) {
						j = ag.Current;
						ae = !(j is ArgumentPlaceholder);
						if (!ae) {
							g = a;
							break;
						}
						ae = !StringUtil.Nu(j.U(), d.D());
						if (!ae) {
							g = a;
							break;
						}
					}
				}
			} else {
				ae = !a.nd();
				if (!ae) {
					n = new ColumnNode((StatementContext)null);
					n.ua(new BufferList<Clause>());
					n.uv(a.K());
					o = NameValidator.q(n, SubqueryFlattener.columnOptions);
					using (BufferEnumerator<ObjectName> aj = o.M()) {
						while (aj.MoveNext()) {
							r = aj.Current;
							ae = null == this.FindColumnSource(r, d, f);
							if (!ae) {
								g = a;
								break;
							}
						}
					}
				} else {
					ae = !a.ni() || !NameValidator.Iy(a);
					if (!ae) {
						s = a.O().A();
						using (BufferEnumerator<Expression> am = s.M()) {
							while (am.MoveNext()) {
								t = am.Current;
								ae = !(t is ColumnExpression);
								if (!ae) {
									ae = !StringUtil.Nu(((ColumnExpression)t).D(), d.D());
									if (!ae) {
										g = a;
										break;
									}
								}
							}
						}
					} else {
						ae = !a.nl() || f == null;
						if (!ae) {
							u = f.Wp(a.V(), a.n(), a.H());
							for (var ao = 0; ao < u.Length; ao++) {
								v = u[ao];
								ae = !StringUtil.Nu(v.AliasName(), d.D());
								if (!ae) {
									g = a;
									break;
								}
							}
						}
					}
				}
			}
			return g;
		}
		private ColumnExpression QualifyColumn(ColumnExpression a, ObjectName d) {
			string f = d.X();
			ObjectName g = ObjectName.U(f).QT();
			ColumnExpression h;
			// The third part, U, is carried over only when H is set.
			var j = !a.H();
			if (!j) {
				h = new ColumnExpression(g, a.D(), a.U());
			} else {
				h = new ColumnExpression(g, a.D());
			}
			return h;
		}
		public System.Exception GetError() {
			System.Exception a = this.error;
			return a;
		}
		private ExecutionMode phase = ExecutionMode.G;
		private System.Exception error = null;
	}
}
}
