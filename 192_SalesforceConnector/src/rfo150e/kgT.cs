/*
 * Logs in and writes sessionid and serverurl into the broker, so other operations can use them.
 * With no ssologinurl, Iu relies on the inherited base.V(broker). Otherwise it requires user,
 * password and ssotokenurl, and only a login URL containing "onelogin" in any letter case is
 * handled, through a kgp that supplies the session ID and server URL. Any SSO problem is collected
 * into one message and thrown as a LoginException. Both paths end in V(kfZ), which outputs l and
 * y.
 */
using System;

using EvdeFen.Net.Evdefen;

namespace rfo150e
{
    internal class kgT : aT, kub
    {
        public string Lu()
        {
            string info = "<rsb:info desc='Login to the Salesforce server using your user name and password to get a sessionid and serverurl which can be used on other operations without having to login for each operation call.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='loginurl'     desc='URL to the Salesforce server used for logging in.' default='https://www.salesforce.com/services/Soap/c/21.0' required='true' /><input name='user'         desc='Your Salesforce user name.' source='sf_user' required='true' /><input name='password'     desc='Your Salesforce password.' source='sf_password' required='true' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='serverurl' desc='The server URL for the login response.' /><output name='sessionid' desc='The sessionid from the login response.' />" + kub.v + "</rsb:info>";
            return info;
        }

        public void Iu(kfZ broker)
        {
            if (kIh.c())
            {
                kIh.MZ(broker, null);
            }
            // l and y are cleared first so that no value from an earlier call on this instance is
            // output.
            O = broker;
            this.l = "";
            this.y = "";
            string ssoLoginUrl = broker.Oa("ssologinurl");
            if (kIh.ap(ssoLoginUrl))
            {
                // The base prefix is required: this class declares its own V(kfZ), and an
                // unqualified call would resolve to that.
                base.V(broker);
            }
            else
            {
                string text = broker.Oa("ssotokenurl");
                string text2 = broker.Oa("user");
                string password = broker.Oa("password");
                object[] array3 = null;
                string text3 = null;
                // Checks run in order: user and password first, then the token endpoint, then the
                // provider. Only the first failing check sets text3.
                if (kIh.ap(text2) || kIh.ap(password))
                {
                    text3 = kga.y("Login failed: You must provide a user and password to login.", new object[0]);
                }
                else if (kIh.ap(text))
                {
                    text3 = kga.y("Login failed: You must provide the OAuth Token Endpoint for SSO authentication.", new object[0]);
                }
                else
                {
                    // Lowercasing first lets a login URL match whatever its casing. Any other
                    // ssoLoginUrl is rejected, with its value placed in {0} of the message.
                    if (-1 != ssoLoginUrl.ToLower().IndexOf("onelogin"))
                    {
                        kgp provider = new kgp(ssoLoginUrl, text2, password, text);
                        try
                        {
                            // The result of sb is passed back into provider.V, and only after that
                            // are J and a read as the session ID and server URL. An exception
                            // anywhere in this block becomes the SSO Login failed message.
                            string sb = provider.sb(broker);
                            provider.V(broker, sb);
                            this.l = provider.J;
                            this.y = provider.a;
                        }
                        catch (Exception ex)
                        {
                            array3 = new object[]
                            {
                                kIh.EY(ex)
                            };
                            text3 = kga.y("SSO Login failed: '{0}'.", array3);
                        }
                    }
                    else
                    {
                        array3 = new object[]
                        {
                            ssoLoginUrl
                        };
                        text3 = kga.y("Login failed: '{0}' is not a supported Identity Provider.", array3);
                    }
                }
                // A single throw covers every SSO failure, so the caller always gets a
                // LoginException with one of the messages built above.
                if (text3 != null)
                {
                    throw kga.M("LoginException", text3, new object[0]);
                }
            }
            this.V(broker);
        }

        /// <summary>
        /// Writes l as sessionid and y as serverurl to the broker, then calls the base V().
        /// </summary>
        internal void V(kfZ a)
        {
            a.Ya("sessionid", this.l);
            a.Ya("serverurl", this.y);
            base.V();
        }
    }
}
