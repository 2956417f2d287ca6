/*
 * Implements getCustomizationId. eC sends one request naming a customization type and whether
 * inactive entries count, then parses the returned customizationref entries, and QC returns the
 * descriptor. eC stores input on x, calls X for webservicesurl and customizationtype, calls W, and
 * passes c(), the operation name and the version namespace to b. It builds no header from b.L()
 * and G(input). After the accountid check it sets the body, passes i() to b.J and hands the b.c()
 * response to a kvT parser with no further setup.
 */
using System;
using EvdeFen.ODBCm;
using www.melmetro.com.ns.Netsuiteops.v1;

using www.melmetro.com.ns.Mbcore.v1;
using www.melmetro.com.ns.Mbcframework.v1;
using www.melmetro.com.ns.Mbgo.v1;


namespace dno150b
{
	/// <summary>
	/// x and b come from kWg, which kWc extends alongside mk.
	/// </summary>
	internal class kWc : kWg, mk
	{
        /// <summary>
        /// Lists customizationtype as required, with default crmCustomField and a fixed set of
        /// allowed values, and includeinactives with default false. The outputs are a wildcard.
        /// </summary>
        public string QC()
		{
			string info = "<rsb:info desc='Gets basic information such as internalids for customizations on NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='customizationtype' desc='The type of customization to get information about.' required='true' default='crmCustomField' values='crmCustomField,customList,customRecordType,entityCustomField,itemCustomField,itemNumberCustomField,itemOptionCustomField,otherCustomField,transactionBodyCustomField,transactionColumnCustomField'/><input name='includeinactives' desc='Boolean indicating if inactive customizations should be included in the response.' default='false'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs will vary depending on the customizationtype selected.'/>" + kWg.cay + "</rsb:info>";
			return info;
		}
		public void eC(klN input)
		{
			this.x = input;
			X("webservicesurl");
			// customizationtype goes through X along with webservicesurl. eC does not compare it
			// with the allowed values in the descriptor.
			X("customizationtype");
			W();
			b.J(c());
			b.k("getCustomizationId");
			b.R(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.NA("version")));
			// This check runs after the operation name and namespace reach b but before any body
			// is set. If kJe.kx is true for accountid, the kvB.q exception ends eC there.
			if (kJe.kx(input.NA("accountid")))
			{
				throw kvB.q("GetCustomizationBasicInformation", "An account must be specified in order to login to NetSuite.");
			}
			// Placeholder {0} fills the getCustomizationType attribute and {1} fills the
			// includeInactives element text. Lines end with CRLF.
			string requestTemplate = "    <platformMsgs:getCustomizationId>\r\n      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n    </platformMsgs:getCustomizationId>\r\n";
			// customizationtype is passed through kJe.kZ before being placed in quotes.
			// includeinactives is converted by kJe.b with false as its fallback.
			b.W(string.Format(requestTemplate, kJe.kZ(input.NA("customizationtype")), kJe.b(input.NA("includeinactives"), false)));
			b.J(i());
			string response = b.c();
			kBe<string> recordPaths = new kBe<string>();
			// Each customizationref under customizationreflist is read as one entry.
			recordPaths.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");
			kvT parser = new kvT(input);
			// Unlike in the getDeleted operation, no prefix, flag or status paths are set on the
			// parser before k runs.
			parser.k(response, recordPaths);
		}
	}
}
