/*
 * Parses the select part against an xFW context during Prepare. Execute returns the rows held by
 * the trace from N.L(), or an empty result when no trace is stored.
 */
namespace CacheProvider {
	internal sealed class CreateTableCommand : CommandBase {
		private xFW context;

		protected internal override void Prepare() {
			base.Prepare();
			this.context = new xFW(this.N);
			this.context.t(this.c, null);
			SelectStatement select = this.c.M();
			StatementParser parser = new StatementParser(this.N, this.context, null, null, null, null);
			select.Tb(parser);
		}

		protected internal override CommandResult Execute() {
			CacheCommandTrace trace = this.N.L();
			EntityList<ConnectionSettings> rows;
			CommandResult result;
			if (trace == null) {
				result = new EmptyResult();
			} else {
				rows = trace.j();
				result = new xYr(rows, this.c.Y(), this.N, this);
			}
			return result;
		}
	}
}
