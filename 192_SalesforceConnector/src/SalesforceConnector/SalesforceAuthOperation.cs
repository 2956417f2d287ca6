/*
 * Dispatches an authentication request to the operation named by "operationname". Request
 * attributes are copied into the settings and the connection object name is added, then the auth
 * scheme decides the route. Azure AD connections map SalesforceAuth and SalesforceRefreshSession
 * to AzureAdAuthenticator, and SalesforceGetUserAuthorizationURL to OAuthRedirectAuthenticator.
 * Other schemes apply refresh or grant-type settings and look the operation up by name.
 */
namespace SalesforceConnector {
    internal class SalesforceAuthOperation : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            Initialize(context);
            DataUtils.hv(context.xa(), this.requestSettings, false);

            operationName = context.Dx("operationname");
            // A missing or empty operation name fails with code "300" before any operation runs.
            if (DataUtils.sg(this.operationName)) {
                throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "OperationName", "ExecuteOperation" });
            }

            this.requestSettings.FZ("connectionobject", this.connectionObjectName);
            ResultRows.Clear();

            IOperation operation = null;
            if (AuthTypeResolver.t(connectionInfo) == AuthScheme.AzureAD) {
                if (DataUtils.AM(this.operationName, "SalesforceAuth") || DataUtils.AM(this.operationName, "SalesforceRefreshSession")) {
                    if (DataUtils.AM(this.operationName, "SalesforceRefreshSession")) {
                        // In both branches a refresh session is sent as AuthMode WEB with
                        // GrantType REFRESH.
                        this.requestSettings.FZ("AuthMode", "WEB");
                        this.requestSettings.FZ("GrantType", "REFRESH");
                    }
                    operation = new AzureAdAuthenticator();
                } else if (DataUtils.AM(this.operationName, "SalesforceGetUserAuthorizationURL")) {
                    operation = new OAuthRedirectAuthenticator();
                }
            } else {
                if (connectionInfo is ConnectionHandle) {
                    ((ConnectionHandle)connectionInfo).q(context.Dx("ConstraintType"), this.operationName);
                }

                if (DataUtils.AM(this.operationName, "SalesforceRefreshSession")) {
                    this.requestSettings.FZ("AuthMode", "WEB");
                    this.requestSettings.FZ("GrantType", "REFRESH");
                }

                if (DataUtils.AM(this.operationName, "salesforceAuth")) {
                    // Only salesforceAuth takes its grant type from
                    // OAuthUrlBuilder.ApplyGrantType.
                    OAuthUrlBuilder.ApplyGrantType((ConnectionHandle)connectionInfo, context, this.requestSettings);
                }

                operation = SalesforceDataLoader.CreateOperation(this.operationName);
            }
            context.FK(operation, this.requestSettings);
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        private string operationName = "";
    }
}
