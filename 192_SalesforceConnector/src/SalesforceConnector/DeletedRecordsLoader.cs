/*
 * Validates the objectname, startdate and enddate attributes of a statement and then sends a
 * getDeleted SOAP request for the named object through WriteRequest.
 */
namespace SalesforceConnector {
using System;
using System.CodeDom.Compiler;
using System.Security;
    internal class DeletedRecordsLoader : SoapRequestBase, IOperation {

        public string GetDefaultValue() {
            string defaultValue = null;
            return defaultValue;
        }

        public void Execute(IStatementContext context) {
            if (DataUtils.sg(context.Dx("objectname"))) {
                throw ErrorMessages.CreateException("QueryException", "The \'objectname\' input attribute must be specified.", new Object[0]);
            }

            // The check throws if DataUtils.sg is true for either date, so both startdate and
            // enddate have to pass it.
            if ((DataUtils.sg(context.Dx("startdate"))
                        || DataUtils.sg(context.Dx("enddate")))) {
                throw ErrorMessages.CreateException("QueryException", "The \'startdate\' or \'enddate\' input attribute must be specified.", new Object[0]);
            }

            // V is assigned first because the SoapServiceClient is built from V, and the client
            // has to be created before WriteRequest can run.
            V = context;
            this.WriteRequest(context, new SoapServiceClient(V), "getDeleted", context.Dx("objectname"));
        }
    }
}
