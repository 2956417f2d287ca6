/*
 * Drops GFU items from a column list in eb when azp is GEW.vp and neither preserve flag is set. If
 * that leaves nothing, it adds one fallback column instead: a COLUMN0 literal of 1, a GFF taken
 * from the table's metadata, or a GFF for the first column of the table's source; only the last
 * case can leave the list empty.
 */
using dpp230o;

namespace dpp230u {
	internal sealed class GBd : lB {
		private qz metadata;
		private bool preserveExpressions;
		private GTh statement;
		private bool preserveAll;

		protected override GOn<TItem> eb<TItem>(GOn<TItem> columns) {
			if (azp != GEW.vp) {
				return columns;
			}
			if (!(azr.U() || azr.X().N == GEW.ei)) {
				return columns;
			}
			GOn<TItem> result = new GOn<TItem>();
			bool removed = false;
			using (GOE<TItem> items = columns.T()) {
				while (items.MoveNext()) {
					TItem item = items.Current;
					if ((item is GFU) && !preserveExpressions && !this.preserveAll) {
						removed = true;
					} else {
						result.Add(item);
					}
				}
			}
			// An empty input also falls through here and gets a fallback column.
			if (!removed && columns.B() != 0) {
				return columns;
			}
			if (result.B() > 0) {
				return result;
			}
			GXr table = statement.J().oM();
			if (metadata == null) {
				result.Add((TItem) (object) new GFU("COLUMN0", new GXs(GXC.W, "1")));
				return result;
			}
			if (null == table) {
				result.Add((TItem) (object) new GFU("COLUMN0", new GXs(GXC.W, "1")));
				return result;
			}
			// Prefers the first column with hY(), then the first column, then the COLUMN0 literal.
			if (table.GY()) {
				GzG[] tableColumns = metadata.QL(table.c(), table.J(), table.F());
				GOT column = null;
				foreach (GzG info in tableColumns) {
					if (info.hY()) {
						column = new GFF(table, info.i(), info.i());
						break;
					}
				}
				if (column == null) {
					if (tableColumns.Length > 0) {
						column = new GFF(table, tableColumns[0].i(), tableColumns[0].i());
					} else {
						column = new GFU("COLUMN0", new GXs(GXC.W, "1"));
					}
				}
				result.Add((TItem) (object) column);
			} else {
				GTz source = table.W();
				GOn<GOT> sourceColumns = source.oS();
				if (sourceColumns != null && sourceColumns.B() > 0) {
					GOT first = sourceColumns.c(0);
					GFF reference = new GFF(table, first.W());
					result.Add((TItem) (object) reference);
				}
			}
			return result;
		}
	}
}
