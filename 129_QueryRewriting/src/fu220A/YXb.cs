/*
 * Translates a filter tree into field:value query text that uses ranges such as [v TO *]. ToString
 * starts u at filter. u keeps an AND when one side fails but drops an OR with any failed side.
 * k(Wga) resolves the column and value through ME.Y and rejects operators that u(op, dataType,
 * isKeyword) does not allow. k(JW, ...) then writes the value as a plain term, a quoted term, an
 * OR list or a range. Untranslatable nodes go to unsupported, and a Dg makes ToString return null.
 */
using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	internal class YXb {
		WhI<YXh> unsupported;
		protected internal readonly Qr djy;
		readonly Wgc filter;
		protected internal virtual string u(Wgc node) {
			var builder = new cvk();
			if( node is Wgb ) {
				var binary = (Wgb)(node);
				builder.db("(");
				var left = this.u(binary.f());
				var right = this.u(binary.n());
				var op = binary.h();
				if( op == (Wfa)1 ) {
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
				if( node is Wga ) {
					var condition = this.k((Wga)(node));
					if( condition != null ) {
						builder.db(condition);
					} else {
						unsupported.Add(new YXh(node, (Wur)1));
					}
				} else {
					// There is no negation handling here, so a Wgg node, like any other node that
					// is not a comparison, is recorded as unsupported.
					unsupported.Add(new YXh(node, (Wur)1));
				}
			}
			return (builder.M() == 0) ? null : builder.ToString();
		}
		protected internal virtual cvk k(Wga comparison) {
			var builder = new cvk();
			var op = comparison.Wm();
			var column = new JW();
			var value = new JW();
			if( ME.Y(comparison, column, value, this.djy, op, "") ) {
				var dataType = column.jV().on();
				// other:filterableinlucine goes through pf.vQ with true. When the result is false
				// or the operator check fails, k returns null and u records the comparison as
				// unsupported.
				var filterable = pf.vQ(column.jV().SU("other:filterableinlucine"), true);
				if( !(filterable && this.u(op, dataType, column.jV().oi())) ) {
					return (cvk)(null);
				}
				var name = column.jV().SU("other:internalname");
				var text = this.k(value, dataType, op);
				// For type 16 the formatted value is wrapped in double quotes, for example
				// name:"text".
				if( dataType == 16 ) {
					builder.db(name).db(":").db("\"").db(text).db("\"");
				} else {
					builder.db(name).db(":").db(text);
				}
			}
			return (builder.M() == 0) ? null : builder;
		}
		/// <summary>
		/// Allowed operators depend on type: type 16 or a keyword column allows 1, 11 and 7; type 6
		/// also allows 2, 3, 4 and 5; every other type allows only 1 and 7.
		/// </summary>
		protected internal bool u(WaM op, int dataType, bool isKeyword) {
			if( (dataType == 16) || isKeyword ) {
				return (op == ((WaM)1)) || (op == ((WaM)11)) || (op == ((WaM)7));
			}
			if( dataType == 6 ) {
				return (op == ((WaM)1)) || (op == ((WaM)11)) || (op == ((WaM)3)) || (op == ((WaM)2)) || (op == ((WaM)5)) || (op == ((WaM)4)) || (op == ((WaM)7));
			}
			return (op == ((WaM)1)) || (op == ((WaM)7));
		}
		protected internal string k(JW value, int dataType, WaM op) {
			var builder = new cvk();
			// A list is written as quoted items joined by OR, for example "a" OR "b", and type 6
			// items go through FormatDate unadjusted.
			if( value.jW() != null ) {
				var isDate = dataType == 6;
				for( var index = 0; (index < value.jW().Vd()); ++index ) {
					var item = value.jW().bG(index);
					if( index != 0 ) {
						builder.db(" OR ");
					}
					builder.db("\"").db(isDate ? YXb.FormatDate(item, false, false) : item).db("\"");
				}
			} else {
				if( dataType == 6 ) {
					var item = value.jb();
					// Type 6 ranges: operators 3 and 2 give [v TO *], and 4 and 5 give [* TO v].
					// Operators 3 and 5 pass adjust as true, with the upper flag set for 3 and
					// cleared for 5. Operator 7 matches any value with [* TO *].
					if( op == (WaM)3 ) {
						builder.db("[").db(YXb.FormatValue(item, dataType, true, true)).db(" TO ").db("*]");
					} else if( op == (WaM)2 ) {
						builder.db("[").db(YXb.FormatValue(item, dataType, true, false)).db(" TO ").db("*]");
					} else if( op == (WaM)4 ) {
						builder.db("[*").db(" TO ").db(YXb.FormatValue(item, dataType, false, false)).db("]");
					} else if( op == (WaM)5 ) {
						builder.db("[*").db(" TO ").db(YXb.FormatValue(item, dataType, false, true)).db("]");
					} else if( op == (WaM)1 ) {
						builder.db(YXb.FormatDate(item, false, false));
					} else if( op == (WaM)7 ) {
						builder.db("[* TO *]");
					}
				} else {
					if( op == (WaM)7 ) {
						builder.db("[* TO *]");
					} else {
						builder.db(value.jb());
					}
				}
			}
			var result = builder.ToString();
			return result;
		}
		public override string ToString() {
			try {
				return this.u(filter);
			} catch( Dg ) {
				return (string)(null);
			}
		}
		static string FormatValue(string value, int dataType, bool upper, bool adjust) {
			if( dataType == 6 ) {
				return YXb.FormatDate(value, upper, adjust);
			}
			return value;
		}
		/// <summary>
		/// Takes Fc() of the parsed date and concatenates utc.L() with five further fields, each
		/// run through Pad. When adjust is set, date.A receives 1 for upper and -1 otherwise.
		/// </summary>
		static string FormatDate(string value, bool upper, bool adjust) {
			var date = DL.P(value, false, true);
			var utc = date.Fc();
			if( adjust ) {
				date.A(upper ? 1 : -1);
			}
			var builder = new cvk();
			builder.db(utc.L()).db(YXb.Pad(utc.Z())).db(YXb.Pad(utc.WS())).db(YXb.Pad(utc.WR())).db(YXb.Pad(utc.Wj())).db(YXb.Pad(utc.WT()));
			var result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Prefixes a single character with 0: 7 becomes 07, while 12 and -5 are left as they are.
		/// </summary>
		static string Pad(int number) {
			var text = number + "";
			return (text.Length == 1) ? ("0" + text) : text;
		}
	}
}
