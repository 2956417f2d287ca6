/*
 * Runs an Azure OAuth code flow for an authenticator. It resolves the resource through the virtual
 * GetOAuthResource and builds an AzureOAuth. It sets the encrypted client id and secret unless the
 * connection's OAuthGrantType is present and YU holds for CLIENT. It copies a callback flag from
 * the iscdataapp or UseEvdeFenCallback parameter and calls RunCodeAuth. Execute is empty here, and
 * subclasses hide it to start the flow.
 */
using System;

namespace App.Connector.Metadata {
internal class OAuthAuthenticatorBase : IOperation {
        
        public void Authenticate(ConnectionContext context, AuthenticatorBase authenticator) {
            AuthParameters parameters = authenticator.nl(context);
            ConnectionProperties connection = (ConnectionProperties)context.oC("connection");

            string resource = GetOAuthResource(connection, authenticator);
            AzureOAuth oauth = new AzureOAuth(resource, parameters);

            if ((((StringHelper.Ov(connection.CC("OAuthGrantType"))) == false) && StringHelper.YU(connection.CC("OAuthGrantType"), "CLIENT")) == false) {
                ((OAuthBase)oauth).EncryptedClientId = authenticator.nw();
                oauth.EncryptedClientSecret = authenticator.nM();
            }

            ((OAuthBase)oauth).UseEvdeFenCallback = (StringHelper.Ym(parameters.oK("iscdataapp"), StringHelper.Ym(parameters.oK("UseEvdeFenCallback"), false)));

            oauth.RunCodeAuth(context, parameters);
        }

        public virtual String GetOAuthResource(ConnectionProperties connection, AuthenticatorBase authenticator) {
            string resource = authenticator.nD();
            return (resource);
        }

        public virtual void Execute(ConnectionContext context) {
        }

    public string GetDefaultString() {
            string result = "";
            return result;
        }
}
}
