/*
 * Closes the pooled HTTP connection named by the required connectionid parameter; Describe returns
 * the operation's metadata XML.
 */
using Addressing;

namespace Addressing {
	internal class CloseConnectionOperation : IOperation {
		public string Describe() {
			string result = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
			return result;
		}

		public void Execute(RequestContext context) {
			ConnectionPool.CloseConnection(context.GetParameter("connectionid"));
		}
	}
}
