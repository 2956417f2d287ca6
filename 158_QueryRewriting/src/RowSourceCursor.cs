/*
 * Cursor whose rows come from an IObjectSource, reading the cell at the current position and
 * column on demand. A null source gives zero rows and null values. SetSource swaps in a new source
 * and rewinds, calling yy() on the old one only when preserveState is off.
 */
namespace QueryRewriting {
	internal class RowSourceCursor : CursorBase {
		private IObjectSource source = null;

		public RowSourceCursor(ConfigSource config, DbObject definition, IObjectSource rowSource) : base(config, definition) {
			source = rowSource;
		}

		public override void Prepare(LookupTable<string, ColumnMapping> tables) {
			base.Prepare(tables);
		}

		public override int GetRowCount() {
			int rowCount;
			if (this.source != null) {
				rowCount = this.source.yg();
			} else {
				rowCount = 0;
			}
			return rowCount;
		}

		protected internal override object ReadRawValue(int index) {
			object result;
			if (this.source != null) {
				result = this.source.Ob(this.position, index);
			} else {
				result = null;
			}
			return result;
		}

		internal override void SetSource(object cache) {
			if (this.source != null && !preserveState) {
				this.source.yy();
			}
			this.source = (IObjectSource)cache;
			base.RestoreState(null);
			this.SetPosition(-1);
		}
	}
}
