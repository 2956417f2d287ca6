/*
 * A statement over a row-set source whose cursor factory builds a YTM over that source, passing on
 * the deleted-rows and hold flags; the concurrency argument is not used.
 */
namespace frp240r {
	sealed class YdJ : OlS {

		// Fields
		OTV rowSetSource;

		// Constructors
		protected internal YdJ(string sql, OTV rowSetSource, OGV parStat, OSW connection) :
			base(sql, parStat, connection) {
			this.rowSetSource = rowSetSource;
		}

		// Methods
		protected internal override YJS FC(YTX cursorConcurrencyParam,
			bool showDeletedRowsParam, bool holdOverCommitParam) {
			YJS crs = new YTM(this.rowSetSource, showDeletedRowsParam, holdOverCommitParam, this.x(), this.V(), this);
			return crs;
		}

	};
} // namespace
