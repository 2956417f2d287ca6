/*
 * Sends a batch of queued statements as one SQL string joined by semicolons and sized to a limit.
 * It also carries a cursor factory and an integer option that R sets and eX reads.
 */
using frp240r;

namespace frp240r {
	sealed class Ydu : OlS {

		// Fields
		int option = 0;

		// Constructors
		protected internal Ydu(Obz queries, OGV pi, OSW connection) :
			base(Ydu.joinQueries(queries, pi), pi, connection) {}

		// Methods
		private static string joinQueries(Obz queries, OGV pi) {
			OKc query = new OKc();
			bool userRequestParam = false;
			int i = 0;
			int limit = pi.AU();
			int cnt = 0;
			Ydd l = new Ydd(limit, pi.AD());
			while (queries.V() > 0) {
				limit = l.h(query, cnt++);
				string q = queries.W();				
				if (userRequestParam) {
					query.NH(";");
				}
				query.NH(q);
				// A later statement that overflows is cut back to length i, the end of the last
				// kept statement, and is left queued for the next batch because k is not reached.
				if (query.O() > limit && userRequestParam) {
					query.j(i);
					break;
				}
				userRequestParam = true;
				// A statement is dequeued once it fits within the limit, or when it is the first one.
				queries.k();
				i = query.O();
			}			
			string instance = query.ToString();
			return instance;
		}

		protected internal override YJS FC(YTX cursorConcurrencyParam,
			bool showDeletedRowsParam, bool holdOverCommitParam) {
			YJS crs = new YTY(YTX.duf, showDeletedRowsParam, holdOverCommitParam,
				this.x(), this.V(), this, 0, "");
			return crs;
		}

		public void R(int valParam)
		{
			option = valParam;
		}

		public int eX()
		{
			int ret = option;
			return ret;
		}

	};
} // namespace
