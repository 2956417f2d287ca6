using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	internal class YXX {
		WhI<YXh> unsupported;
		protected internal readonly Qr P;
		readonly Wgc filter;
		/// <summary>
		/// For AND (kind 1) a side that fails to translate is dropped and the other side is kept,
		/// which can only widen the match. For OR (kind 2) a failed side nulls the whole OR,
		/// because keeping one side alone would lose rows that the other side matches. Any other
		/// kind returns null.
		/// </summary>
		protected internal virtual string C(Wgc node, bool negate) {
			var builder = new cvk();
			if( node is Wgb ) {
				var binary = (Wgb)(node);
				builder.db("(");
				var left = C(binary.f(), negate);
				var right = C(binary.n(), negate);
				var op = binary.h();
				if( op == (Wfa)1 ) {
					// Returning here discards the "(" already in builder, so nothing partial leaks
					// upward.
					if( (left == null) && (right == null) ) {
						return null;
					}
					if( left == null ) {
						builder.db(right);
					} else {
						if( right == null ) {
							builder.db(left);
						} else {
							builder.db(left).db(" AND ").db(right);
						}
					}
				} else {
					if( op == (Wfa)2 ) {
						if( (left == null) || (right == null) ) {
							return null;
						}
						builder.db(left).db(" OR ").db(right);
					} else {
						return null;
					}
				}
				builder.db(")");
			} else {
				if( node is Wgg ) {
					// Passes true, so comparisons beneath take the inverted symbols from A.
					var inner = C(((Wgg)(node)).f(), true);
					if( inner != null ) {
						builder.db(inner);
					}
				} else {
					if( node is Wga ) {
						var condition = this.I((Wga)(node), negate);
						if( condition != null ) {
							builder.db(condition);
						} else {
							unsupported.Add(new YXh(node, (Wur)1));
						}
					} else {
						unsupported.Add(new YXh(node, (Wur)1));
					}
				}
			}
			// An empty builder becomes null, which callers treat as "not translated".
			return (builder.M() == 0) ? null : builder.ToString();
		}
		protected internal virtual cvk I(Wga comparison, bool negate) {
			var builder = new cvk();
			var op = comparison.Wm();
			var symbol = A(op, negate);
			var column = new JW();
			var value = new JW();
			if( (symbol != null) && ME.Y(comparison, column, value, this.P, op, "") ) {
				var name = column.jV().SU("other:internalname");
				var text = this.J(value, column.jV());
				builder.db(name).db(" ").db(symbol);
				// Operators 8 and 7 are the IS NULL and IS NOT NULL forms and take no value, so
				// the result is, for example, "name IS NULL".
				if( (op != ((WaM)8)) && (op != ((WaM)7)) ) {
					builder.db(" ").db(text);
				}
			}
			return (builder.M() == 0) ? null : builder;
		}
		/// <summary>
		/// Values are quoted when s accepts the column and run through f first when E accepts it. A
		/// list becomes a parenthesised, comma-separated group, so x and y' on a quoted column give
		/// ('x','y''').
		/// </summary>
		protected internal virtual string J(JW value, WuI column) {
			cvk builder = new cvk();
			var list = value.jW();
			var quoted = s(column);
			var isDate = E(column);
			if( list == null ) {
				var text = isDate ? f(value.jb()) : value.jb();
				builder.db(quoted ? "'" : "").db(quoted ? QuoteLiteral(text) : text).db(quoted ? "'" : "");
			} else {
				builder.db("(");
				for( var index = 0; (index < list.Vd()); ++index ) {
					var text = isDate ? f(list.bG(index)) : list.bG(index);
					if( index != 0 ) {
						builder.db(",");
					}
					builder.db(quoted ? "'" : "").db(quoted ? QuoteLiteral(text) : text).db(quoted ? "'" : "");
				}
				builder.db(")");
			}
			var result = builder.ToString();
			return result;
		}
		public override string ToString() {
			try {
				return C(filter, false);
			} catch( Dg ) {
				return (string)(null);
			}
		}
		/// <summary>
		/// Each supported operator maps to a plain symbol and a negated one; for example, operator
		/// 4 gives "&lt;=", and "&gt;" when negated. Any other operator returns null.
		/// </summary>
		protected internal static string A(WaM op, bool negate) {
			if( op == ((WaM)1) ) {
				return negate ? "<>" : "=";
			}
			if( op == ((WaM)6) ) {
				return negate ? "=" : "<>";
			}
			if( op == ((WaM)4) ) {
				return negate ? ">" : "<=";
			}
			if( op == ((WaM)5) ) {
				return negate ? ">=" : "<";
			}
			if( op == ((WaM)2) ) {
				return negate ? "<" : ">=";
			}
			if( op == ((WaM)3) ) {
				return negate ? "<=" : ">";
			}
			if( op == ((WaM)8) ) {
				return negate ? "IS NOT NULL" : "IS NULL";
			}
			if( op == ((WaM)7) ) {
				return negate ? "IS NULL" : "IS NOT NULL";
			}
			if( op == ((WaM)11) ) {
				return negate ? "NOT IN" : "IN";
			}
			if( op == ((WaM)12) ) {
				return negate ? "IN" : "NOT IN";
			}
			return (string)(null);
		}
		/// <summary>
		/// Columns whose on() is 16, 6 or 5 get their values in single quotes; E selects 5 and 6
		/// for date formatting through f.
		/// </summary>
		protected internal static bool s(WuI column) {
			var result = ((column.on() == 16) || (column.on() == 6) || (column.on() == 5));
			return result;
		}
		/// <summary>
		/// Parses the text with DL.P and formats the result with Fd("").
		/// </summary>
		protected internal static string f(string value) {
			var date = DL.P(value, false, true);
			var result = date.Fd("");
			return result;
		}
		protected internal static bool E(WuI column) {
			var result = ((column.on() == 5) || (column.on() == 6));
			return result;
		}
		static string QuoteLiteral(string text) {
			return (text == null) ? text : text.Replace("'", "''");
		}
	}
}
