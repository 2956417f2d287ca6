/*
 * Runs one POP mail operation, chosen by the "Operation" parameter, through a PopCore built from
 * the request. Names that match no branch do nothing, and GetOutput always returns null.
 */
using EvdeFen.Raldebex;

namespace QueryEngine {
	internal class PopOperationHandler : MailRequestProcessorBase, ICommand {

        /// <summary>
        /// Returns the output of the handler
        /// </summary>
        /// <returns></returns>
        public string GetOutput()
        {
            string inputQuery = null;

            return inputQuery;
        }
		public void ProcessRequest(RequestContext2 req) {
			Initialize(req);
			PopCore handler = new PopCore(req);
			string operation = parameters.eo("Operation");

			if(StringUtil.Qn(operation, "popGetPart")) {
				handler.FetchAttachmentPart();
			} else if(StringUtil.Qn(operation, "connect")) {
				handler.Report();
				req.HA("Status", "Successfully connected.");
				req.Nb();
			} else if(StringUtil.Qn(operation, "popDisconnect")) {
				string status = handler.DisconnectAllSessions();
				req.HA("Status", status);
				req.Nb();
			} else if(StringUtil.Qn(operation, "popListMessages")) {
				// The dateafter value picks the branch: FetchMessages when StringUtil.yv returns
				// false for it, FetchByDate otherwise.
				if (!StringUtil.yv(req.Qz("dateafter"))) {
					handler.FetchMessages();
				} else {
					handler.FetchByDate();
				}
			} else if (StringUtil.Qn(operation, "popDelete")) {
				handler.DeleteMessage();
				// Reports success right after DeleteMessage returns.
				req.HA("success", "true");
				req.Nb();
			} 
		}
	}
}
