/*
 * Turns parsed SQL objects into Databricks SQL text as a Fii subclass. Identifiers go through
 * Fii.B and cqt.c, tables get aliases, and qualified names join database, schema and name with
 * dots. INSERT, ORDER BY, literals and TRIM each have their own rendering. Four flags, set through
 * U, I, F and S and reached from xFY's l, t, G and S, steer the output, and Nu copies them into
 * each new xFY. NH reads version fields from the JTR passed as the parent connection.
 */
using System;
namespace lko230y {
	internal sealed class xFO : Fii {	//the Databricks syntax encoder.
		/// <summary>
		/// NH reads this JTR's v and Q to choose the TRIM form.
		/// </summary>
		protected internal JTR _parent = null;
		private bool _blOutputBrackets = false;
		private bool _blExcludeJoinCondition = false;
		private bool _blNeedDatabase = false;
		private bool _blNoValueClause = false;
		/// <summary>
		/// Reused across calls; the Date branch of Ng and EscapeQuoted call q(0) on them before
		/// appending.
		/// </summary>
		private JJE tempBuilder = new JJE(64);
		private JJE quoteString = new JJE(4096);
		
		public xFO( FcU parent, JTR parentDatabricksConnection ) : base (parent) {
			XR(xFY.R);
			_parent = parentDatabricksConnection;
		}
		
		// derived class must override this method to return its unique SqlBuilder class.
		public override FcU Nu(cF service) {
			FcU b = Nu("DatabricksQL");
			return b;
		}
		
		public override FcU Nu(string clqrVersion) {
			// clqrVersion is unused; the four flags are copied because xFY builds its own fresh
			// xFO.
			xFY b1 = new xFY(_parent, u.U());
			b1.l(_blOutputBrackets);
			b1.t(_blExcludeJoinCondition);
			b1.G(_blNeedDatabase);
			b1.S(_blNoValueClause);
			FcU b = b1;
			return b;
		}
		
		// derived class must override this method
		public override string NZ(FDU obj) {
			string alias;
			// Tables get an alias only in an FDO or FVw statement; otherwise NZ returns "", and ND
			// then adds no prefix.
			if ((!(Y is FDO || Y is FVw))) {
				alias = "";
			} else {
				JJE builder = new JJE();
				string unqualifiedName = obj.G();
				string name = Fii.B(unqualifiedName, m());
				builder.CM(cqt.c(name));
				alias = builder.ToString();
			}
			return alias;
		}
		
		protected internal override string NC(FDU obj) {
			JJE builder = new JJE();
			builder.CM(base.NC(obj));
			string str;
			// The alias follows only when QA() is false and A() is null.
			if ((!(obj.QA() || obj.A() != null))) {
				builder.CM(" ").CM(NZ(obj));
			}
			str = builder.ToString();
			return str;
		}
		
		public override string NQ(FDU obj) {
			JJE builder = new JJE();
			string schema;
			string t;
			// A later part gets a dot only when builder.P() is positive. So database d, schema s
			// and name t give d.s.t, each part passed through cqt.c, and d appears only with
			// _blNeedDatabase.
			if (_blNeedDatabase && obj.d() != null) {
				schema = Fii.B(obj.d(), m());
				builder.CM(cqt.c(schema));
			}
			if (obj.U() != null) {
				if (builder.P() > 0) builder.CM(".");
				schema = Fii.B(obj.U(), m());
				builder.CM(cqt.c(schema));
			}
			if (obj.m() != null && (!(obj.m() == ""))) {
				if (builder.P() > 0) builder.CM(".");
				schema = Fii.B(obj.m(), m());
				builder.CM(cqt.c(schema));
			}
			t = builder.ToString();
			return t;
		}
		
		public override string Nx(FcD<FcT> collection) {
			JJE builder = new JJE();
			if (collection != null) {
				using (Fck<FcT> items = collection.y()) {
					while (items.MoveNext()) {
						FcT item = items.Current;
						if (builder.P() > 0)
							builder.CM(", ");
						builder.CM(bJ(item));
					}
				}
			}
			return builder.ToString();
		}
		
		public override string ND(FQl obj) {
			JJE builder = new JJE();
			FDU t = obj.pi();
			if (t != null)
				builder.CM(NZ(t));
			if (builder.P() > 0)
				builder.CM(".");
			string name = Fii.B(obj.R(), m());
			builder.CM(cqt.c(name));
			string my;
			my = builder.ToString();
			return my;
		}
		
		public override string pW() {
			JJE builder = new JJE();
			string clause = ((FQZ)Y).l();
			// With clause INSERT, target t, values 1, 2 and _blNoValueClause off, this gives
			// INSERT INTO TABLE t VALUES (1, 2). With the flag on, the column list is added in
			// parentheses and the values go in without them.
			builder.CM(clause).CM(" INTO TABLE ");
			string strBuilder;
			if (cqw.P() > 0) {
				builder.CM(cqw.ToString());
			}
			if (_blNoValueClause) {
				if (cqu.P() > 0) {
					builder.CM("(").CM(cqu.ToString()).CM(")");
				}
			}
			if (cqv != null && cqv.P() > 0) {
				if (_blNoValueClause) {
					builder.CM(" VALUES ").CM(cqv.ToString());
				} else {
					builder.CM(" VALUES (").CM(cqv.ToString()).CM(")");
				}
			} else if (Q != null && Q.P() > 0) {
				builder.CM(" ").CM(Q);
			} else if (crd) {
				builder.CM(" DEFAULT VALUES");
			}
			strBuilder = builder.ToString();
			return strBuilder;
		}
		
		public override string Na(FcD<FVl> obj) {
			string orderBy;
			if (Jms.O) {
				orderBy = base.Na(obj);
			} else {
				JJE builder = new JJE();
				if (obj != null) {
					using (Fck<FVl> items = obj.y()) {
						while (items.MoveNext()) {
							FVl element = items.Current;
							if (builder.P() > 0) builder.CM(", ");
							Fcl expression = element.B();
							if (expression is FQl && ((FQl)expression).pT()) {
								builder.CM(FcJ.w.l(((FQl)expression).F()));
							} else {
								builder.CM(bH(element.B()));
							}
							if (element.F() == FcO.Ascending)
								builder.CM(" ASC");
							else
								builder.CM(" DESC");
							// NULLS is written only when element.G() holds; n() picks FIRST.
							if (element.G())
								if (element.n()) {
									builder.CM(" NULLS FIRST");
								} else {
									builder.CM(" NULLS LAST");
								}
						}
					}
				}
				orderBy = builder.ToString();
			}
			return orderBy;
		}
		
		/// <summary>
		/// A backslash goes before each quoteChar and each backslash; a"b\ with '"' gives "a\"b\\".
		/// </summary>
		private string EscapeQuoted(string str, char quoteChar) {
			quoteString.q(0);
			quoteString.CM(quoteChar);
			int length = str.Length;
			for (int index = 0; index < length; index++) {
				char c = str[index];
				if (c == quoteChar || c == '\\') quoteString.CM('\\');
				quoteString.CM(c);
			}
			quoteString.CM(quoteChar);
			string quoted;
			quoted = quoteString.ToString();
			return quoted;
		}
		
		public override string Ng(FiF lc) {
			FiR lit;
			string literal;
			if (_blOutputBrackets) {
				if (lc.F() && !cqt.y()) {
					literal = be(lc);
				} else {
					lit = lc.ps();
					// _blExcludeJoinCondition turns null into "", drops the quotes around dates,
					// and quotes strings with backticks instead of double quotes.
					if (((lit.q() == null) || (lit.G() == FiB.Null))) {
						literal = _blExcludeJoinCondition ? "" : "NULL";
					} else if (lit.G() == FiB.Date) {
						if (!_blExcludeJoinCondition) {
							tempBuilder.q(0);
							literal = tempBuilder.CM("\"").CM(lit.U("")).CM("\"").ToString();
						} else {
							literal = lit.U("");
						}
					} else if (lit.G() == FiB.String) {
						if (!_blExcludeJoinCondition) {
							literal = EscapeQuoted(lit.U(""), '"');
						} else {
							literal = EscapeQuoted(lit.U(""), '`');
						}
					} else {
						literal = lit.U("");
					}
				}
			}
			else
				literal = base.Ng(lc);
			return literal;
		}
		
		protected internal override string NH(FQk fun) {
			JJE builder = new JJE();
			bool supportsTrimFrom = true;
			// Q is compared as a string; v 0 with Q "2.1.0", or v 1 with Q "2.3.0", gives the form
			// without FROM.
			if (_parent.v == 1) {
				if (_parent.Q.CompareTo("2.3.0") <= 0) {
					supportsTrimFrom = false;
				}
			}
			if (_parent.v == 0) {
				if (_parent.Q.CompareTo("2.1.1") <= 0) {
					supportsTrimFrom = false;
				}
			}
			// Only the value is kept: the second of two arguments or the only one; any other count
			// throws YO.
			if (!supportsTrimFrom) {
				if (fun.n())
					builder.CM("{");
				builder.CM(((FcT)fun).R()).CM("(");
				if (fun.R().h() == 2) {
					builder.CM(bH(fun.R().m(1)));
				} else if (fun.R().h() == 1) {
					builder.CM(bH(fun.R().m(0)));
				} else {
					throw new YO("CoreException", "The TRIM requires one value argument under SparkSQL " + _parent.Q);
				}
				builder.CM(")");
				if (fun.n())
					builder.CM("}");
			} else {
				if (fun.n())
					builder.CM("{");
				builder.CM(((FcT)fun).R()).CM("(");
				// If the name is TRIM, arguments BOTH, 'x', c give TRIM(BOTH 'x' FROM c), while
				// BOTH, c give TRIM(BOTH  FROM c) with two spaces.
				builder.CM(fun.R().m(0).ps().U("")).CM(" ");
				if (fun.R().h() == 3) {
					builder.CM(bH(fun.R().m(1)));
					builder.CM(" FROM ");
					builder.CM(bH(fun.R().m(2)));
				} else {
					builder.CM(" FROM ");
					builder.CM(bH(fun.R().m(1)));
				}
				builder.CM(")");
				if (fun.n())
					builder.CM("}");
			}
			string cL;
			cL = builder.ToString();
			return cL;
		}
		
		public void A(FcD<FcT> items, JJE builder, string separator) {
			if (items != null) {
				bool first = true;
				using (Fck<FcT> entries = items.y()) {
					while (entries.MoveNext()) {
						FcT entry = entries.Current;
						if (!first) builder.CM(separator);
						builder.CM(bH(entry.pO()));
						first = false;
					}
				}
			}
		}
		
		public void U(bool blOutputBrackets) {
			_blOutputBrackets = blOutputBrackets;
		}
		
		public void I(bool blExcludeJoinCondition) {
			_blExcludeJoinCondition = blExcludeJoinCondition;
		}
		
		public void F(bool blNeedDatabase) {
			_blNeedDatabase = blNeedDatabase;
		}
		
		public void S(bool blNoValueClause) {
			_blNoValueClause = blNoValueClause;
		}
		
	}
}
