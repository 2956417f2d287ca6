/*
 * Answers a request by reading its Verb and starting a SapTransactionHandler with this object as
 * the visitor. For GETAUTOCOMMIT, each visited row's autocommit value is written to Command.
 */
namespace QueryRewriting{
	internal class SapConnectionCommand2 : SapMetadataBase, IKeyProvider2, IReportVisitor{
		public string GetKeyText() {
			var text = "";
			return text;
		}
		public void ApplyKey(RequestContext context) {
			Initialize(context);
			this.verb = RequestContext.Br("Verb");

			((IExecutionHost)context).oM(new SapTransactionHandler(), this.RequestContext, this);
		}

		public void Visit(ResultRow row) {
			if (StringUtil2.uQ(this.verb, "GETAUTOCOMMIT")) {
				this.Command.rw("autocommit", row.Br("autocommit"));
				this.Command.ew();
			}
		}

		private string verb = null;
	}
}
