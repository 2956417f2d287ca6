/*
 * Checks the inputs of a deleted-records query. When objectname, startdate and enddate are all
 * given, it runs the getDeleted operation for that object through the base client.
 */
namespace SalesforceConnector {
	/// <summary>
	/// Query action for API getDeleted
	/// </summary>
	class GetDeletedRequest : SalesforceSoapClient, IOperation {
        public string GetErrorText() {
            string errorText = null;
            return errorText;
        }

        public void ValidateAndRequest(IExecutionContext context) {
			if (SafeStringUtil.Pd(context.AX("objectname"))) {
				throw ErrorMessages.CreateException("QueryException", "The 'objectname' input attribute must be specified.");
			}
			// Either date missing is enough to fail, so both dates are required despite the
			// wording of the message.
			if (SafeStringUtil.Pd(context.AX("startdate")) || SafeStringUtil.Pd(context.AX("enddate"))) {
				throw ErrorMessages.CreateException("QueryException", "The 'startdate' or 'enddate' input attribute must be specified.");
			}

			m = context;
			RunOperation(context, "getDeleted", context.AX("objectname"));

			return;
		}
	}
}
