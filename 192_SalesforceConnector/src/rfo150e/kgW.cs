/*
 * Gets details about batches of a job by building an /async URL from the SOAP server URL in y. The
 * request goes through a kZI client that carries the session ID in l as X-SFDC-Session. Iu reads
 * jobid and batchid and calls d(broker), then derives the base address and a version segment from
 * y. With a batchid, it requests that single batch and reads the reply at /batchInfo; without one,
 * it requests the batch list and reads /batchInfoList. The reply string is loaded into an an and
 * handed to the inherited H with that root path, and client.V() runs in finally in every case.
 */
using System;

using EvdeFen.Net.Evdefen;

namespace rfo150e
{
    internal class kgW : aT, kub
    {
        /// <summary>
        /// Returns the rsb:info description, with kub.v appended before the closing tag.
        /// </summary>
        public string Lu()
        {
            string info = "<rsb:info desc='Gets details about a batch.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='jobid' desc='The id of the job.' required='true' /><input name='batchid' desc='The id of the batch.' required='true'/><output name='done' desc='Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.' /><output name='querylocator' desc='Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.' /><output name='totalrecords' desc='The total number of records matching the query.' /><output name='*' desc='Further output varies dependent upon the query.' />" + kub.v + "</rsb:info>";
            return info;
        }

        public void Iu(kfZ broker)
        {
            // Same opening kIh.c check as the other operations.
            if (kIh.c())
            {
                kIh.MZ(broker, null);
            }
            // O is assigned first because the two reads below go through O, not broker.
            O = broker;
            string value = O.Oa("jobid");
            string text = O.Oa("batchid");
            // d(broker) runs before l and y are read below for the session header and the URL.
            this.d(broker);
            kZI client = new kZI(broker.ON());
            try
            {
                // Client setup comes before any request: the string 1.0 goes to M, an XML content
                // type with UTF-8, and the session ID in the X-SFDC-Session header.
                client.M("1.0");
                client.p("application/xml; charset=UTF-8");
                client.V("X-SFDC-Session", l);
                string text2 = klu.S(y, 0, y.IndexOf("/Soap/"));
                string text3 = klu.S(y, y.IndexOf("/c/") + 3, y.LastIndexOf("/"));
                string text4 = text2 + "/async/" + text3 + "/job/" + value + "/batch";
                // With an empty batchid, the URL stops at /batch, so the root path chosen below
                // also depends on batchid.
                if (!kIh.ap(text))
                {
                    text4 = text4 + "/" + text;
                }
                // The string client.y returns for text4 is loaded into a new an before H reads it.
                string text5 = client.y(text4);
                an response = new an();
                response.M(text5);
                // The root path has to match the URL shape: /batchInfoList for the whole
                // collection, /batchInfo for a single batch.
                if (kIh.ap(text))
                {
                    this.H(broker, response, "/batchInfoList");
                }
                else
                {
                    this.H(broker, response, "/batchInfo");
                }
            }
            finally
            {
                // Placing client.V() in finally means it runs whether the request and H complete
                // or throw.
                client.V();
            }
        }
    }
}
