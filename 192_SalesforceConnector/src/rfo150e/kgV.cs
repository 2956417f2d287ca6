/*
 * Requests the records deleted from one object within a time span, using the inherited J with the
 * operation name getDeleted. Iu first confirms that objectname, startdate and enddate are all
 * present, then passes the broker, the operation name and the object name to J. The class has no
 * jI of its own and does not implement gI, unlike kgJ and kgM. Lu lists deletedDate and id as
 * outputs and asks for UTC dates in yyyy-MM-ddTHH:mm:ssZ form. Iu checks only that the dates are
 * present, not their format.
 */
using EvdeFen.Net.Evdefen;

namespace rfo150e
{
    internal class kgV : aT, kub
    {
        /// <summary>
        /// Returns the rsb:info description. Unlike the other operations here, it does not append
        /// kub.v before the closing tag.
        /// </summary>
        public string Lu()
        {
            string info = "<rsb:info desc='Get the deleted records within the given timespan for the specified object.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname' desc='Name of the object to be operated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='startdate' desc='Startdate of the timespan to retrieve the data, please convert datetime to UTC (format: yyyy-MM-ddTHH:mm:ssZ).' required='true'/><input name='enddate'   desc='Eeddate of the timespan to retrieve the data, please convert datetime to UTC (format: yyyy-MM-ddTHH:mm:ssZ).' required='true'/><output name='deletedDate'  desc='deletedDate.'/><output name='id'   desc='id.'/></rsb:info>";
            return info;
        }

        public void Iu(kfZ broker)
        {
            // Same opening kIh.c check as the other operations.
            if (kIh.c())
            {
                kIh.MZ(broker, null);
            }
            // Validation runs before O is assigned, so a missing objectname throws a
            // QueryException with O left as it was.
            if (kIh.ap(broker.Oa("objectname")))
            {
                throw kga.M("QueryException", "The 'objectname' input attribute must be specified.", new object[0]);
            }
            // One check covers both dates. If only startdate is given and enddate is empty, the
            // same QueryException is thrown, naming both attributes.
            if (kIh.ap(broker.Oa("startdate")) || kIh.ap(broker.Oa("enddate")))
            {
                throw kga.M("QueryException", "The 'startdate' or 'enddate' input attribute must be specified.", new object[0]);
            }
            // O is set just before J, once all three inputs have passed.
            O = broker;
            // The object name is read from broker again here rather than kept in a field.
            // getDeleted is the operation name J receives.
            J(broker, "getDeleted", broker.Oa("objectname"));
        }
    }
}
