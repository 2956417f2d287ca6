/*
 * An auth handler that accepts every connection settings object, offers no fallback, and supplies
 * an operation that saves the current session for reuse. The persister sets MFA_TOKEN_EXPIRED on a
 * properties row and then rebuilds the connection properties. It writes the resulting session id
 * and server URLs onto the connection as _persist values, along with an expiry of 7200.
 */
namespace SalesforceConnector {
using System.CodeDom.Compiler;
using System.Web;
using System.Security;
    internal class SessionAuthHandler : AuthHandlerBase {

        public bool AcceptsRequest(ConnectionSettings settings) {
            return true;
        }

        public IOperation GetFallbackHandler() {
            return null;
        }

        public IOperation CreateSessionPersister() {
            return new SessionPersister();
        }
        private sealed class SessionPersister : IOperation {

            public void Execute(IStatementContext context) {
                ConnectionHandle connection = ((ConnectionHandle)(context.DZ("connection")));
                IResultRow properties = context.xN();
                DataUtils.hv(context.xa(), properties, false);
                // The flag is set before BuildConnectionProperties, so that call sees it when it
                // computes sessionid and the server URLs.
                properties.FZ("MFA_TOKEN_EXPIRED", "true");
                ConnectionConfigurator.BuildConnectionProperties(context, properties);
                string sessionId = properties.RP("sessionid");
                // The session id, server URL and metadata server URL are packed into one string in
                // the order _sessionid, _serverurl, _metadataserverurl.
                connection.jZ("_persist_credentialstoken", DataUtils.TS("_sessionid={0};_serverurl={1};_metadataserverurl={2}", new 
                        string[] {sessionId,
                        properties.RP("serverurl"),
                        properties.RP("metadataserverurl")}));
                connection.jZ("_sessionid", sessionId);
                connection.jZ("_persist_expiresin", "7200");
            }

            public string GetDefaultValue() {
                return null;
            }
        }
    }
}
