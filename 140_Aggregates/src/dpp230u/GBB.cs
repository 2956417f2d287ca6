/*
 * Only when azp is GEW.wx, a GFF column passed to eb that has no Pb() is replaced by the GJq
 * result built from the first constructor column whose PC() holds and whose W() matches the
 * column's i() by YW.QK; non-GFF columns go to base.eb.
 */
using System.Data.SqlTypes;

namespace dpp230u {
	internal sealed class GBB : lB {
		private GOn<GOT> aliasedColumns;
		private readonly GOn<GOT> columns;

		public GBB(GOn<GOT> columns) {
			this.columns = columns;
			using (GOE<GOT> items = this.columns.T()) {
				while (items.MoveNext()) {
					GOT item = items.Current;
					if (item.PC()) {
						// Stays null when no column has PC(), and eb then returns every column
						// unchanged.
						if (aliasedColumns == null) {
							aliasedColumns = new GOn<GOT>();
						}
						aliasedColumns.Add(item);
					}
				}
			}
		}

		protected override GOT eb(GOT column) {
			GOT match, candidate, result;
			if (aliasedColumns == null) {
				result = column;
				return result;
			}
			if (!(azr.U() || azr.X().N == GEW.ei)) {
				result = column;
				return result;
			}
			if (azp != GEW.wx) {
				result = column;
				return result;
			}
			if (!(column is GFF)) {
				result = base.eb(column);
				return result;
			}
			if (column.Pb() != null) {
				result = column;
				return result;
			}
			match = null;
			using (GOE<GOT> items = aliasedColumns.T()) {
				while (items.MoveNext()) {
					candidate = items.Current;
					if (YW.QK(candidate.W(), column.i())) {
						match = candidate;
						break;
					}
				}
			}
			if (match != null) {
				column = (GOT) (object) new GJq().J(match).A();
			}
			result = column;
			return result;
		}
	}
}
