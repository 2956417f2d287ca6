/*
 * Builds and runs an Azure OAuth password-style request from an authenticator's parameters and the
 * connection's properties. Authenticate either hands off to managed identity and returns early, or
 * builds an AzureOAuth request. For that request it fills in client credentials, user, password, a
 * SAML assertion and JWT client-assertion settings by grant type, then calls RunPasswordAuth.
 * SetJwtParameters and GetCertificateThumbprint serve only the JWT route, and GetResourceName is
 * virtual so subclasses can change the resource.
 */
using System;

namespace App.Connector.Metadata {
internal class AuthenticatorBase2 : IOperation {

    public void Authenticate(ConnectionContext context, AuthenticatorBase authenticator) {
            AuthParameters parameters = authenticator.nl(context);
            ConnectionProperties connection = (ConnectionProperties)context.oC("connection");

            // Resolved before the branch because both the managed-identity route and AzureOAuth
            // need the resource.
            string resource = GetResourceName(connection, authenticator);

            // On the AzureMSI branch no client credentials or grant type are used: the resource is
            // added and ManagedIdentityAuth takes over via context.Tw.
            if ((string.Compare((connection.CC("")), "AzureMSI", true) == 0)) {
                parameters.aI("Resource", resource);
                context.Tw(new ManagedIdentityAuth(), parameters);
                return;
            }

            // The grant type from parameters comes first; the connection's OAuthGrantType is used
            // only when StringHelper.Ov holds for the parameter value.
            string grantType = parameters.oK("GrantType");
            if ((StringHelper.Ov(grantType))) {
                grantType = connection.CC("OAuthGrantType");
            }
            
            AzureOAuth oauth = new AzureOAuth(resource, parameters);

            // The encrypted client id and secret are set unless a grant type is present and YU is
            // true for CLIENT, SAML_1 or password. For SAML_1 or password, a client id from
            // authenticator.s() is added when neither the parameters nor the connection give
            // oauthclientid.
            if ((((StringHelper.Ov(grantType)) == false) && (StringHelper.YU(grantType, "CLIENT") || StringHelper.YU(grantType, "SAML_1") || StringHelper.YU(grantType, "password"))) == false) {
                    
                ((OAuthBase)oauth).EncryptedClientId = authenticator.nw();
                oauth.EncryptedClientSecret = authenticator.nM();
            }
            else
                if ((StringHelper.YU(grantType, "SAML_1") || StringHelper.YU(grantType, "password")) && StringHelper.Ov(parameters.oK("oauthclientid")) && StringHelper.Ov(connection.CC("oauthclientid"))) {
                parameters.aI("oauthclientid", authenticator.s());
            }

            ((OAuthBase)oauth).UseEvdeFenCallback = (StringHelper.Ym(parameters.oK("iscdataapp"), StringHelper.Ym(parameters.oK("UseEvdeFenCallback"), false)));

            // For SAML_1, user and password are copied from the connection only where the
            // parameters lack them. They are then exchanged through WsTrustAuthenticator.F for an
            // assertion, and if no assertion comes back the method throws a WSTrustAuth error.
            if ((StringHelper.YU(grantType, "SAML_1"))) {
                if (((StringHelper.Ov(parameters.oK("user"))) && ((StringHelper.Ov(connection.CC("user"))) == false))) {
                    parameters.aI("user", connection.CC("user"));
                }

                if (((StringHelper.Ov(parameters.oK("password"))) && ((StringHelper.Ov(connection.CC("password"))) == false))) {
                    parameters.aI("password", connection.CC("password"));
                }

                string assertion = WsTrustAuthenticator.F(parameters, parameters, connection);

                if (StringHelper.Ov(assertion)) {
                        throw new ConnectorException("WSTrustAuth", "Failed to get ws-trust assertion.");
                }

                parameters.aI("verifier", (StringHelper.Os(assertion)));
            }

            if ((string.Compare(connection.CC(""), "OAUTHJWT", true) == 0)) {
                SetJwtParameters(connection, parameters);
            }

            // Every route except managed identity ends here with the assembled parameters.
            oauth.RunPasswordAuth(context, parameters);
        }
        
        /// <summary>
        /// Claim names and values go into matching list slots 0 to 2 through CY, so slot n of
        /// jwt_extraClaimParams pairs with slot n of jwt_extraClaimParamsValue: nbf, jti and sub.
        /// </summary>
        private static void SetJwtParameters(ConnectionProperties connection, AuthParameters parameters) {
            parameters.aI("jwt_signature_algorithm", "RS256");
            parameters.aI("jwt_extraHeaderParams", "x5t");
            parameters.aI("jwt_extraHeaderParamsValue", GetCertificateThumbprint(connection));
            parameters.CY("jwt_extraClaimParams", "nbf", 0);
            parameters.CY("jwt_extraClaimParamsValue", DateTimeParser.X().Xu().ToString(), 0);
            parameters.CY("jwt_extraClaimParams", "jti", 1);
            parameters.CY("jwt_extraClaimParamsValue", StringHelper.g(), 1);
            parameters.CY("jwt_extraClaimParams", "sub", 2);
            parameters.CY("jwt_extraClaimParamsValue", connection.CC("OAuthJWTIssuer"), 2);
            parameters.aI("jwt_assertion_name", "client_assertion");

            // The issuer is used both as the sub claim and as client_id, and the request uses the
            // client_credentials grant with a jwt-bearer assertion type.
            parameters.aI("param:client_id", connection.CC("OAuthJWTIssuer"));
            parameters.aI("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
            parameters.aI("param:grant_type", "client_credentials");

            string tenant = parameters.oK(AzureOAuth.AzureTenantKey);

            // The tenant is checked only after the other parameters are set, so a missing tenant
            // throws error 300 with those parameters already added.
            if (StringHelper.Ov(tenant)) {
                throw new ConnectorException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
            }

            parameters.aI("jwt_audience", ("https://login.microsoftonline.com/" + tenant + "/oauth2/token"));
        }
        
        /// <summary>
        /// Builds a certificate through JwtBuilder from the cert type, certificate, password and
        /// subject (subject defaults to "*"), then derives the thumbprint from its encoded form. It
        /// throws error 300 first if Ov holds for the certificate value.
        /// </summary>
        private static string GetCertificateThumbprint(ConnectionProperties connection){

            int certType = StringHelper.Me(connection.CC("OAuthJWTCertType"));
            String certificate = connection.CC("");
            string certPassword = connection.CC("OAuthJWTCertPassword");
            string subject = (StringHelper.YG(connection.CC("OAuthJWTSubject"), "*"));

            if (StringHelper.Ov(certificate))
                throw new ConnectorException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
            String encoded = null;
            JwtBuilder builder = new JwtBuilder((CertificateSource)null, new object());
            builder.s(2);
            builder.g(certType, certificate, certPassword, subject);
            encoded = builder.W();

            string thumbprint = StringHelper.OY(StringHelper.Ow(StringHelper.Mk(encoded)));

            return (thumbprint);
        }

        /// <summary>
        /// Virtual hook; by default it returns authenticator.nD().
        /// </summary>
        public virtual String GetResourceName(ConnectionProperties connection, AuthenticatorBase authenticator) {
            string resource = authenticator.nD();
            return (resource);
        }

        /// <summary>
        /// Empty here; subclasses hide it with new to start a flow.
        /// </summary>
        public virtual void Execute(ConnectionContext context) {
        }

        public string GetDefaultString() {
            string result = "";
            return result;
        }
}
}
