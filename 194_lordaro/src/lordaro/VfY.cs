/*
 * Dispatches a context by the operationName it carries: after U and G.W run, a handler object for
 * that name is passed to context.Jn together with y, and unmatched names do nothing.
 */
namespace lordaro {
	internal class VfY : VfU, mH {
		public void wn(VAz context) {
			U(context);
			string operationName = context.cE("operationName");
			G.W(context.cE("constraintType"),operationName);
			// This AzureMSI branch must come before the general GetOAuthAccessToken branch, which
			// would otherwise take it.
			if (dN.Md(operationName, "GetOAuthAccessToken") && dN.Md(y.of(""), "AzureMSI")) {
				context.Jn(new Vml(),y);
			} else if (dN.Md(operationName, "GetOAuthAccessToken")) {
				context.Jn(new VpS(),y);
			} else if (dN.Md(operationName, "GetOAuthAuthorizationURL")) {
				context.Jn(new VpY(),y);
			} else if (dN.Md(operationName, "RefreshOAuthAccessToken")) {
				context.Jn(new Vpd(),y);
			} else if (dN.Md(operationName, "GetAdminOAuthAuthorizationUrl")) {
				context.Jn(new Vpg(),y);
			} else if (dN.Md(operationName, "AddWorksheet")) {
				context.Jn(new VpV(),y);
			}
		}

		public string wm() {
			string result = "";
			return result;
		}
	}
}
