/*
 * Prepares a token request for several Azure auth schemes and passes it to jUm. Q gets the item
 * from a jUd generator and branches on the OP("") value. AzureMSI goes to jUF and returns. Every
 * other value passes a tenant check and gets prompt and grant type settings, SAML_1 assertion data
 * and, for some schemes, JWT client assertion attributes from SetupJwtAssertion before jUm.H runs
 * the request.
 */
using System;
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
    internal class jUT : RSBOperation
    {
        public void Q(RSBContext context, jUd generator)
        {
            RSBItem outputItem = generator.ut(context);
            cN connection = (cN)context.GetObject("connection");
            string resource = this.W(connection, generator);
            string authScheme = connection.OP("");
            // For AzureMSI only Resource is set before jUF is called; none of the later checks or
            // grant type handling run.
            bool flag = (!KK.Rd(authScheme, "AzureMSI"));
            if (!flag)
            {
                outputItem.SetAttr("Resource", resource);
                context.Call(new jUF(), outputItem);
                return;
            }
            // AzureServicePrincipal and AzureServicePrincipalCert need KK.aG to be false for the
            // jUm.U (AzureTenant) property, or this throws.
            flag = (!KK.Rd("AzureServicePrincipal", authScheme) && !KK.Rd("AzureServicePrincipalCert", authScheme) || !KK.aG(connection.OP(jUm.U)));
            if (!flag)
            {
                throw new MelmeTro.RSBException("500", "When connecting with AzureServicePrincipal Authentication, the " + jUm.U + " must be specified!");
            }
            string grantType = outputItem.GetAttr("GrantType");
            string prompt = outputItem.GetAttr("prompt");
            // A prompt that KK.aG rejects defaults to select_account; either way the value is
            // lowercased into param:prompt.
            flag = (!KK.aG(prompt));
            if (!flag)
            {
                prompt = "select_account";
            }
            outputItem.SetAttr("param:prompt", prompt.ToLower());

            // A GrantType on the item, such as one set by jUd.X, wins over the OAuthGrantType
            // connection property.
            flag = (!KK.aG(grantType));
            if (!flag)
            {
                grantType = connection.OP("OAuthGrantType");
            }
            flag = (!KK.Rd(grantType, "CLIENT") || !KK.aG(connection.OP(jUm.U)));
            if (!flag)
            {
                throw new RSBException("", "When using CLIENT OAuthGrantType, the " + jUm.U + " must be specified!");
            }
            jUm config = new jUm(resource, outputItem);
            // For an empty grant type or any other than CLIENT, SAML_1 or password, config.n and
            // config.m come from the generator's nm and nP. For SAML_1 or password with
            // oauthclientid empty on both item and connection, generator.X() supplies it.
            flag = (!KK.aG(grantType) && (KK.Rd(grantType, "CLIENT") || KK.Rd(grantType, "SAML_1") || KK.Rd(grantType, "password")));
            if (!flag)
            {
                config.n = generator.nm();
                config.m = generator.nP();
            }
            else
            {
                flag = (!KK.Rd(grantType, "SAML_1") && !KK.Rd(grantType, "password") || !KK.aG(outputItem.GetAttr("oauthclientid")) || !KK.aG(connection.OP("oauthclientid")));
                if (!flag)
                {
                    outputItem.SetAttr("oauthclientid", generator.X());
                }
            }
            // iscdataapp is read first, UseEvdeFenCallback is the fallback and false is the last
            // default.
            config.dee = KK.Rk(outputItem.GetAttr("iscdataapp"), KK.Rk(outputItem.GetAttr("UseEvdeFenCallback"), false));

            // For SAML_1, user and password are copied from the connection only where the item
            // lacks them. jUe.R must then return an assertion or the call fails, and the assertion
            // goes through KK.Ch into verifier.
            flag = (!KK.Rd(grantType, "SAML_1"));
            if (!flag)
            {
                flag = (!KK.aG(outputItem.GetAttr("user")) || KK.aG(connection.OP("user")));
                if (!flag)
                {
                    outputItem.SetAttr("user", connection.OP("user"));
                }
                flag = (!KK.aG(outputItem.GetAttr("password")) || KK.aG(connection.OP("password")));
                if (!flag)
                {
                    outputItem.SetAttr("password", connection.OP("password"));
                }
                string assertion = jUe.R(outputItem, outputItem, connection);
                flag = (!KK.aG(assertion));
                if (!flag)
                {
                    throw new MelmeTro.RSBException("WSTrustAuth", "Failed to get ws-trust assertion.");
                }
                outputItem.SetAttr("verifier", KK.Ch(assertion));
            }
            bool setupJWT;
            // OAUTHJWT and AzureServicePrincipalCert always get JWT attributes. The five listed
            // schemes get them only when KK.aG is also false for the OP("") value.
            if (!KK.Rd(authScheme, "OAUTHJWT") && !KK.Rd(authScheme, "AzureServicePrincipalCert"))
            {
                string[] authSchemes = { "AzureServicePrincipal", "AzureAd", "oauth", "auto", "AzureADOpenID" };
                setupJWT = (KK.RU(authSchemes, authScheme) && !KK.aG(connection.OP("")));
            }
            else
            {
                setupJWT = true;
            }
            if (setupJWT)
            {
                SetupJwtAssertion(connection, outputItem);
            }

            // jUm.H runs the jUI Q path with a jUs operation.
            config.H(context, outputItem);
        }

        /// <summary>
        /// The issuer is OAuthJWTIssuer with oauthclientid as the KK.Rx fallback. It is reused as
        /// the sub claim, jwt_issuer and param:client_id.
        /// </summary>
        private static void SetupJwtAssertion(cN connection, RSBItem item)
        {
            string issuer = KK.Rx(connection.OP("OAuthJWTIssuer"), connection.OP("oauthclientid"));
            string authScheme = connection.OP("");
            // With either test file property set, nbf comes from the item's OAuthJWTNotBeforeTime
            // and jti is a fixed text, so repeated runs give the same claims.
            bool testMode = (!KK.aG(connection.OP("HTTPTestFile")) || !KK.aG(connection.OP("GenerateHTTPTestFile")));


            item.SetAttr("jwt_signature_algorithm", "RS256");


            item.SetAttr("jwt_extraHeaderParams", "x5t");


            // The x5t header value comes from jUd.I, which throws if the certificate properties
            // are missing.
            item.SetAttr("jwt_extraHeaderParamsValue", jUd.I(connection));
            string notBefore = testMode ? item.GetAttr("OAuthJWTNotBeforeTime") : "" + dK.F().ik();
            // Claim names and values are paired by index: 0 is nbf, 1 is jti and 2 is sub.
            item.SetAttr("jwt_extraClaimParams", "nbf", Convert.ToInt32(0));
            item.SetAttr("jwt_extraClaimParamsValue", notBefore, Convert.ToInt32(0));
            string value = testMode ? "offline-test-guid" : KK.M();
            item.SetAttr("jwt_extraClaimParams", "jti", Convert.ToInt32(1));
            item.SetAttr("jwt_extraClaimParamsValue", value, Convert.ToInt32(1));
            item.SetAttr("jwt_extraClaimParams", "sub", Convert.ToInt32(2));
            item.SetAttr("jwt_extraClaimParamsValue", issuer, Convert.ToInt32(2));
            item.SetAttr("jwt_assertion_name", "client_assertion");
            item.SetAttr("jwt_cert_subject", KK.Rx(connection.OP("OAuthJWTSubject"), "*"));
            item.SetAttr("jwt_issuer", issuer);
            item.SetAttr("param:client_id", issuer);
            item.SetAttr("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
            string grantType = KK.Rx(item.GetAttr("GrantType"), connection.OP("oauthgranttype"));
            string[] authSchemes = { "AzureServicePrincipal", "AzureServicePrincipalCert", "OAuthJWT" };
            // A CLIENT grant or any of the three listed schemes gives client_credentials.
            // Otherwise a code grant needs CallbackUrl as redirect_uri, and other grant types set
            // no grant_type here.
            bool flag2 = (!KK.Rd(grantType, "CLIENT") && !KK.RU(authSchemes, authScheme));
            if (!flag2)
            {
                item.SetAttr("param:grant_type", "client_credentials");
            }
            else
            {
                flag2 = (!KK.Rd(grantType, "code"));
                if (!flag2)
                {
                    string callbackUrl = connection.OP("CallbackUrl");
                    flag2 = (!KK.aG(callbackUrl));
                    if (!flag2)
                    {
                        throw new RSBException("300", "When connecting with Azure AD Certificate Authentication and CODE grant type, the Callback Url must be specified!");
                    }
                    item.SetAttr("param:redirect_uri", callbackUrl);
                    item.SetAttr("param:grant_type", "authorization_code ");
                }
            }

            string tenant = connection.OP(jUm.U);
            flag2 = (!KK.aG(tenant));
            if (!flag2)
            {
                throw new RSBException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
            }
            string environment = KK.Rx(connection.OP("AzureEnvironment"), "GLOBAL");
            // OAuthEndpointVersion "2.0" passes 2 to jcI.F and any other value passes 1, so the
            // audience follows environment, tenant and endpoint version.
            int num = KK.Rd(item.GetAttr("OAuthEndpointVersion"), "2.0") ? 2 : 1;
            string audience = jcI.F(environment, tenant, num);
            item.SetAttr("jwt_audience", audience);
        }

        /// <summary>
        /// Defaults to generator.nw(); a subclass can override this to supply the resource
        /// differently.
        /// </summary>
        public virtual string W(cN connection, jUd generator)
        {
            string text = generator.nw();

            return text;
        }

        public virtual void Exec(RSBContext context)
        {
        }

        public String Info()
        {
            String info = "";

            return info;
        }
    }
}
