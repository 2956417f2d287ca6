/*
 * Reports itself enabled for every connection and offers no default saver, so callers get the
 * nested saver only through CreateSaver. When it runs, that saver fills the option bag from the
 * connection settings and then writes the resulting session id and server URLs back onto the
 * connection as persisted values.
 */
namespace SalesforceConnector {
    class CredentialSaverFactory : CredentialSaverBase {
        public bool IsEnabled(IConnection connection) {
            bool enabled = true;
            return enabled;
        }

        public IOperation GetDefaultSaver() {
            IOperation saver = null;
            return saver;
        }

        public IOperation CreateSaver() {
            IOperation saver = new CredentialSaver();
            return saver;
        }

        class CredentialSaver : IOperation {
            /// <summary>
            /// Saves the session token of the connection.
            /// </summary>
            public void SaveSession(IExecutionContext context) {
                ConfigProvider connection	= (ConfigProvider) context.Ar("connection");
                IOptionBag options = context.Ih();
                SafeStringUtil.yz(context.IY(), options, false);
                options.Ts("MFA_TOKEN_EXPIRED", "true");
                SessionConfigurator.ApplyConnectionSettings(context, options);

                // This runs after ApplyConnectionSettings because it reads sessionid, rawserverurl
                // and metadataserverurl from the options that call fills. All three go into one
                // string of key=value pairs joined by semicolons.
                connection.YY("_persist_credentialstoken",
                    SafeStringUtil.kB("_sessionid={0};_serverurl={1};_metadataserverurl={2}",
                        options.Gk("sessionid"), options.Gk("rawserverurl"), options.Gk("metadataserverurl")));
                connection.YY("_sessionid", options.Gk("sessionid"));
                connection.YY("_persist_expiresin", "7200");
            }

            public string GetDisplayName() {
                string name = null;
                return name;
            }
        }
    }
}
