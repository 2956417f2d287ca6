/*
 * Walks a filter tree in one of two modes, chosen by the constructor. With a conditions map, cc
 * records each comparison's column, value and operator under the lowercased column name. With a
 * key column and values, cc replaces operator-11 comparisons on that column with a newly parsed IN
 * or equality condition. Both modes then defer to the base walk, which also handles nodes that are
 * not Wga.
 */
using System;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	sealed internal class YXW : bp {
		string keyColumn;
		string keyValues;
		int valueCount;
		cXs<string, Ypv> conditions;
		public YXW(cXs<string, Ypv> conditions) {
			this.conditions = conditions;
		}
		public YXW(string keyColumn, string keyValues, int valueCount) {
			this.keyColumn = keyColumn;
			this.keyValues = keyValues;
			this.valueCount = valueCount;
		}
		protected override WgX cc(WgX node) {
			var comparison = (Wga)(null);
			if( node is Wga ) {
				comparison = (Wga)(node);
				var op = comparison.Wm();
				var column = (string)(null);
				var value = (string)(null);
				// Three shapes are recognised: a column on the left with a non-WgJ right side, a
				// column on the right with a non-WgJ left side, or a column on the left with a WgJ
				// right side. value stays null when the operand fails Wr().
				if( (comparison.Wp() is Wgz) && !(comparison.WH() is WgJ) ) {
					column = ((Wgz)(comparison.Wp())).o();
					var operand = comparison.WH();
					if( operand.Wr() ) {
						value = operand.Wc().D((string)(null));
					}
				} else {
					if( (comparison.WH() is Wgz) && !(comparison.Wp() is WgJ) ) {
						column = ((Wgz)(comparison.WH())).o();
						var operand = comparison.Wp();
						if( operand.Wr() ) {
							value = operand.Wc().D((string)(null));
						}
					} else {
						if( (comparison.Wp() is Wgz) && (comparison.WH() is WgJ) ) {
							column = ((Wgz)(comparison.Wp())).o();
							var values = new WhI<string>();
							ME.M(comparison, values, column, -1);
							// Only a one-element list yields a value; two or more leave value
							// null, but the column is still recorded.
							if( values.Vd() == 1 ) {
								value = values.bG(0);
							}
						}
					}
				}
				if( conditions != null ) {
					if( column != null ) {
						var condition = new Ypv();
						condition.f(column);
						condition.L(value);
						condition.R(op);
						conditions.em(column.ToLower(), condition);
					}
				} else {
					// In split mode only comparisons with operator 11 are candidates for
					// replacement.
					if( (op == ((WaM)(11))) && pf.vH(column, keyColumn) ) {
						if( valueCount > 0 ) {
							// The replacement is the WHERE node parsed from a throwaway select on
							// t. With a positive valueCount, keyValues is pasted unquoted into the
							// IN list, so the caller must supply it already formatted. Otherwise
							// it becomes one quoted literal, so O'Brien becomes 'O''Brien'.
							return WLc.y("select * from t where [" + QuoteIdentifier(keyColumn) + "] IN (" + keyValues + ")").h().VO();
						} else {
							return WLc.y("select * from t where [" + QuoteIdentifier(keyColumn) + "]='" + QuoteLiteral(keyValues) + "'").h().VO();
						}
					}
				}
			}
			return base.cc(node);
		}
		/// <summary>
		/// Doubles ] so the name stays inside the brackets: a]b becomes a]]b; null passes through
		/// unchanged.
		/// </summary>
		static string QuoteIdentifier(string name) {
			return (name == null) ? name : name.Replace("]", "]]");
		}
		static string QuoteLiteral(string text) {
			return (text == null) ? text : text.Replace("'", "''");
		}
	}
}
