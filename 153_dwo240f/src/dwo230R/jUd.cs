using System;
using System.Web;
using MelmeTro;
using System.Resources;
using dwo230R.DataTypes;

namespace dwo230R
{
    internal class jUd
    {
        /// <summary>
        /// Both arrays are handed to KK.mK in b.
        /// </summary>
        private static string[] errorMessagePaths = { "/json/error_description" };
        private static string[] errorCodePaths = { "/json/error_codes" };

        public virtual RSBItem ut(RSBContext context)
        {
            RSBItem inputItem = context.CreateItem();
            // Later SetAttr calls work on a new item from CreateItem that KK.BU fills from the
            // input item, rather than on the input item itself.
            KK.BU(context.GetInputItem(), inputItem, Convert.ToBoolean(1));
            RSBItem item = this.b(context, inputItem);
            return item;
        }


        public virtual RSBItem b(RSBContext context, RSBItem rSBItem)
        {
            cN connection = (cN)context.GetObject("connection");
            // The environment defaults to GLOBAL through KK.Rx; jUm's constructor later reads it
            // to build its URL templates.
            string AzureEnvironment = KK.Rx(connection.OP("AzureEnvironment"), "GLOBAL");
            rSBItem.SetAttr("AzureEnvironment", AzureEnvironment);
            Wa.E(rSBItem, connection);
            KK.mK(rSBItem, errorMessagePaths, errorCodePaths);
            // X runs before Y, so Y sees any attributes X merged in.
            this.X(context, rSBItem);
            this.Y(connection, rSBItem);
            RSBItem item = rSBItem;
            return item;
        }

        /// <summary>
        /// Null defaults; jUy overrides nw to read the Resource input.
        /// </summary>
        public virtual string nw()
        {
            string result = null;

            return result;
        }

        public virtual string nm()
        {
            string result = null;

            return result;
        }

        public virtual string nP()
        {
            string result = null;

            return result;
        }

        public virtual string X()
        {
            string result = null;

            return result;
        }
        /// <summary>
        /// For the AzurePassword value, GrantType becomes saml_1 when jUe.F succeeds, with samlItem
        /// merged into item; otherwise it becomes password. Other values leave GrantType unset, so
        /// jUT falls back to OAuthGrantType.
        /// </summary>
        public void X(RSBContext context, RSBItem item)
        {
            cN connection = (cN)context.GetObject("connection");
            bool num = KK.Rd(connection.OP(""), "AzurePassword");
            if (num)
            {
                RSBItem samlItem = context.CreateItem();
                RSBItem requestItem = context.CreateItem();
                Wa.E(requestItem, connection);
                requestItem.SetAttr("user", connection.OP("user"));
                bool num2 = jUe.F(requestItem, samlItem, connection);
                if (num2)
                {
                    item.SetAttr("GrantType", "saml_1");
                    KK.BU(samlItem, item, Convert.ToBoolean(0));
                }
                else
                {
                    item.SetAttr("GrantType", "password");
                }
            }
        }
        /// <summary>
        /// Only AzureADOpenID is affected. The tenant property is required, scope defaults to
        /// "openid offline_access", and endpoint version 2.0 is forced, which makes jUm keep a
        /// scope instead of a resource.
        /// </summary>
        public void Y(cN connection, RSBItem item)
        {
            string authScheme = KK.Rx(item.GetAttr("authscheme"), connection.OP(""));
            bool num = KK.Rd(authScheme, "AzureADOpenID");
            if (!num)
            {
                return;
            }

            bool flag = (!KK.aG(connection.OP(jUm.U)));
            if (!flag)
            {
                throw new RSBException("300", "When connecting using the AzureADOpenID Authentication, the AzureTenant must be specified!");
            }
            string scope = connection.OP("scope");
            item.SetAttr("scope", KK.Rx(scope, "openid offline_access"));
            item.SetAttr("oauthendpointversion", "2.0");
        }


        /// <summary>
        /// Throws if the OP("") value is rejected by KK.aG, with a message that depends on whether
        /// the scheme is AzureServicePrincipalCert. Otherwise the certificate is loaded with its
        /// type, password and subject, defaulting to "*". The result then passes through KK.Bt,
        /// KK.Ca and KK.Cw.
        /// </summary>
        public static string I(cN connection)
        {
            int certType = KK.Bf(connection.OP("OAuthJWTCertType"));
            string certStore = connection.OP("");
            string password = connection.OP("OAuthJWTCertPassword");
            string subject = KK.Rx(connection.OP("OAuthJWTSubject"), "*");
            bool num2 = (!KK.aG(certStore));
            if (!num2)
            {
                num2 = (!KK.Rd(connection.OP(""), "AzureServicePrincipalCert"));
                if (!num2)
                {
                    throw new RSBException("300", "The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.");
                }
                else
                {
                    throw new RSBException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
                }
            }
            string cert = null;
            Tph cryptoKeyStore = new Tph((TpK)null, new object());
            cryptoKeyStore.A(2);
            cryptoKeyStore.I(certType, certStore, password, subject);
            cert = cryptoKeyStore.g();
            string thumbprint = KK.Cw(KK.Ca(KK.Bt(cert)));
            string result = thumbprint;

            return result;
        }
    }
}
