/*
 * Runs c through the pipeline from N.V() with the Dv() value and the Dr() row limit, and does
 * nothing else.
 */
namespace CacheProvider {
	internal sealed class DirectExecuteCommand : ProviderCommand {
		protected internal override CommandResult ExecuteQuery() {
			IPipeline pipeline = this.N.V();
			xqt statement = new xqt(this.c, this.Dv());
			int limit = this.Dr();
			CommandResult result = pipeline.e(statement, this.e, limit);
			return result;
		}
	}
}
