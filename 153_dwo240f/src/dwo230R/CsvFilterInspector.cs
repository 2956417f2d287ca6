/*
 * Walks a filter tree and returns whether each node counts as handled; any node that is not
 * handled is passed to H with BZW.yF. An AND node is handled only when both sides are, and a BeQ
 * node re-enters with negated set, which turns off every comparison below it. A comparison is
 * handled for sensitive equality with a Bsx value on an INPUT-typed column. When resource columns
 * are included, certain matches on _ResourceURI are also handled.
 */
using System;

using MelmeTro;

namespace dwo230R {
	internal class CsvFilterInspector : Bjs {
		public override BjW Vq(NlT h) {
			this.includeResourceColumns = KK.Rk(brc.OP("AggregateFiles"), false) && KK.Rk(brc.OP("IncludeResourceColumns"), true);
			return base.Vq(h);
		}
		protected internal override bool Vw(BFR h) {
			return Inspect(h, false);
		}
		private bool Inspect(BFR filter, bool negated) {
			bool handled = false;
			if((filter is Bel)) {
				Bel logical = (Bel)filter;
				BRQ logicalType = logical.J();
				bool left = false;
				bool right = false;
				if(logicalType == BRQ.TYPE_AND) {
					left = Inspect(logical.p(), negated);
					right = Inspect(logical.A(), negated);
				}
				// A logical node of any other type leaves both flags false and returns false here
				// without reaching H for itself.
				return right && left;
			}
			else if((filter is BeQ)) {
				return Inspect(((BeQ)filter).I(), true);
			}
			else if((filter is BeB)) {
				return Inspect(((BeB)filter).I().hx(), false);
			}
			else if((filter is BeN)) {
				BeN comparison = (BeN)filter;
				BFR target = comparison.g();
				if(!negated && (target is BeR)) {
					Bcd comparisonType = comparison.M();
					BFR value = comparison.S();
					String columnName = comparison.A();
					if(includeResourceColumns) {
						handled = KK.Rd(columnName, "_ResourceURI") && ((comparisonType == Bcd.cCONTAINS_SENSITIVE && value is Bec) || (comparisonType == Bcd.cEQUALS_SENSITIVE && value is Bsx));
					}
					if(comparisonType == Bcd.cEQUALS_SENSITIVE && value is Bsx) {
						try {
							string table = KK.Rx(((BeR)target).b(), d.I().v().X());
							vl columns = Wa.S(brc, null, null, table);
							BZN column = columns.A(columnName);
							if(column != null && KK.Rd(column.qu("info:type"), "INPUT")) {
								handled = true;
							}
						}
						catch(MelmeTro.RSBException ex) {
							if(brc.Of() != null) {
								brc.Of().ja(3, (yB)yN.y, ex);
							}
						}
					}
				}
			}
			if(!handled) {
				H(filter, BZW.yF);
			}
			return handled;
		}
		private bool includeResourceColumns;
	}
}
