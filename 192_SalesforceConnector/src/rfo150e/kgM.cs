/*
 * Runs the getUserInfo SOAP operation for the session ID in l and the server URL in y, and passes
 * the result element on as rows. Iu configures the inherited client X and adds a SessionHeader to
 * the text X.l returns. It then sends the call and hands the reply to a kZb with the sf prefix and
 * this instance registered. jI works on broker.Of(): a fault row is recorded in errorCode and
 * errorMessage instead of being passed to OL, and any other row has its sf:_ attributes cleared
 * first. After parsing, Iu throws if errorCode was set, and that check is the only place where a
 * SOAP fault becomes an exception in this class.
 */
using System;

using EvdeFen.Net.Evdefen;

namespace rfo150e
{
    internal class kgM : aT, gI, kub
    {
        /// <summary>
        /// Returns the rsb:info description: the connection inputs, the user-information outputs,
        /// and kub.v before the closing tag.
        /// </summary>
        public string Lu()
        {
            string info = "<rsb:info desc='Retrieves personal information for the user associated with the current session.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name='AccessibilityMode' desc='Available in API version 7.0 and later. Indicates whether user interface modifications for the visually impaired are on (true) or off (false). The modifications facilitate the use of screen readers such as JAWS.' /><output name='CurrencySymbol' desc='Currency symbol to use for displaying currency values. Applicable only when organizationMultiCurrency is false.' /><output name='OrganizationId' desc='ID of the organization. Allows third-party tools to uniquely identify individual organizations in Salesforce, which is useful for retrieving billing or organization-wide setup information.' /><output name='OrganizationMultiCurrency' desc='Indicates whether the user&apos;s organization uses multiple currencies (true) or not (false).' /><output name='OrganizationName' desc='Name of the users organization or company.' /><output name='OrgDefaultCurrencyIsoCode' desc='Default currency ISO code. Applicable only when organizationMultiCurrency is false. When the logged-in user creates any objects that have a currency ISO code, the API uses this currency ISO code if it is not explicitly specified in the create() call.' /><output name='ProfileID' desc='ID of the profile associated with the role currently assigned to the user.' /><output name='RoleID' desc='Role ID of the role currently assigned to the user.' /><output name='SessionSecondsValid' desc='Number of seconds remaining until the user&apos;s session expires.' /><output name='UserDefaultCurrencyIsoCode' desc='Default currency ISO code. Applicable only when organizationMultiCurrency is true. When the logged-in user creates any objects that have a currency ISO code, the API uses this currency ISO code if it is not explicitly specified in the create() call.' /><output name='UserEmail' desc='The users email address.' /><output name='UserFullName' desc='The users full name.' /><output name='UserID' desc='The users id.' /><output name='UserLanguage' desc='Users language, which controls the language for labels displayed in an application. String is 2-5 characters long. The first two characters are always an ISO language code, for example fr or en. If the value is further qualified by country, then the string also has an underscore (_) and another ISO country code, for example US or UK. For example, the string for the United States is en_US, and the string for French Canadian is fr_CA.' /><output name='UserLocale' desc='Users locale, which controls the formatting of dates and choice of symbols for currency. The first two characters are always an ISO language code, for example fr or en. If the value is further qualified by country, then the string also has an underscore (_) and another ISO country code, for example US or UK. For example, the string for the United States is en_US, and the string for French Canadian is fr_CA.' /><output name='UserName' desc='Users login name.' /><output name='UserTimeZone' desc='Users time zone.' /><output name='UserType' desc='Type of user license assigned to the Profile associated with the user.' /><output name='UserUISkin' desc='Available in API version 7.0 and later. Returns the value Theme2 if the user is using the newer user interface theme of the online application, labeled Salesforce. Returns Theme1 if the user is using the older user interface theme, labeled Salesforce Classic. In the online application, this look and feel setting is configurable from Setup by clicking Customize | User Interface.' />" + kub.v + "</rsb:info>";
            return info;
        }

        public void Iu(kfZ broker)
        {
            // Same opening kIh.c check as the other operations, made before broker is stored.
            if (kIh.c())
            {
                kIh.MZ(broker, null);
            }
            O = broker;
            // X, l and y are all inherited and are first read right after this call, so d(broker)
            // has to come before the client setup.
            this.d(broker);
            this.X.X("urn:enterprise.soap.sforce.com");
            // X.w gets an empty string here, a call kgJ does not make.
            this.X.w("");
            this.X.y(this.y);
            this.X.J("getUserInfo");
            this.X.i("/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result");
            // The value passed to X.g is the text X.l returned plus the session header. kgJ, by
            // contrast, passes the session header alone.
            string text = this.X.l();
            text += "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + this.l + "</sessionId></SessionHeader>";
            this.X.g(text);
            this.X.r();
            string text2 = this.X.V();
            // Only fault code and fault string are mapped by name. The result element is reached
            // through the path given to M.
            kZb parser = new kZb(broker);
            klV elementPaths = new klV();
            elementPaths.K("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
            elementPaths.K("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
            // The sf prefix matches the ns declared in Lu and the sf:_ pattern jI clears.
            parser.n("sf");
            parser.i(this);
            parser.M(text2, elementPaths, "/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result", true);
            // Only jI sets errorCode, so this throw happens only when jI has seen a row carrying
            // errorcode. The message is either the fault string or the fallback built in jI.
            if (this.errorCode != null)
            {
                throw new knh("GetUserInformation", this.errorMessage);
            }
        }

        /// <summary>
        /// A row with errorcode is not passed to OL. Its code and message are kept so Iu can throw
        /// after parsing. For a fault with code 500 and no fault string, errorMessage becomes the
        /// fallback text ending in "Error Code: 500".
        /// </summary>
        public void jI(kfZ broker)
        {
            kVh row = broker.Of();
            if (row.GetAttr("errorcode") != null)
            {
                this.errorCode = row.GetAttr("errorcode");
                this.errorMessage = row.GetAttr("exceptionMessage");
                // kIh.ap on the fault string decides whether the fallback message, with the code
                // appended, replaces it.
                if (kIh.ap(this.errorMessage))
                {
                    this.errorMessage = "Could not get UserInformation from Salesforce. Error Code: " + this.errorCode;
                }
                return;
            }
            // Attributes matching sf:_ are cleared before the row is handed to OL.
            row.ClearAttrs("sf:_");
            broker.OL();
        }

        /// <summary>
        /// errorCode and errorMessage stay null unless jI meets a fault row, and Iu reads errorCode
        /// only after parsing.
        /// </summary>
        private string errorCode = null;

        private string errorMessage = null;
    }
}
