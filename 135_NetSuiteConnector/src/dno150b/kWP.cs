/*
 * Defines the getDeleted operation. QC returns an rsb:info descriptor of the operation's inputs
 * and outputs, and eC runs the operation. eC stores the input on x and calls X for webservicesurl
 * and filter. It then passes values to b in a fixed order: c(), the operation name, a namespace
 * built from version, and a header formed from b.L() plus G(input). Next it builds a getDeleted
 * body from the caller's filter and an optional pageindex and passes i() to b.J. Finally it hands
 * the string from b.c() to a kvT parser that reads deleted-record elements and status details.
 */
using EvdeFen.ODBCm;
using www.melmetro.com.ns.Netsuiteops.v1;

using www.melmetro.com.ns.Mbcore.v1;
using www.melmetro.com.ns.Mbcframework.v1;
using www.melmetro.com.ns.Mbgo.v1;


namespace dno150b
{
	/// <summary>
	/// x and b are used without being declared here, so they come from kWg, which kWP extends
	/// alongside mk.
	/// </summary>
	internal class kWP : kWg, mk
	{
        /// <summary>
        /// Builds the same string on every call because no input is read. The string has one
        /// rsb:info element listing each input's desc and defaults, the baseref_internalid output
        /// and a wildcard output.
        /// </summary>
        public string QC()
		{
			// kWg.cay is spliced in just before the closing rsb:info tag, so whatever it holds
			// becomes part of this descriptor.
			string info = "<rsb:info desc='A list of records that have been deleted from NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='filter' desc='The complete filter to use when seaching for deleted results. Do not include the getDeleted tags.'/><input name='pageindex' desc='The current page number to request. Required in 2015_1 and higher versions.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='baseref_internalid' desc='The id of the deleted record.'/><output name='*' desc='Other outputs may also be returned.'/>" + kWg.cay + "</rsb:info>";
			return info;
		}
		/// <summary>
		/// Returns nothing, so results leave only through what the kvT parser does with the
		/// response, and failures surface as exceptions.
		/// </summary>
		public void eC(klN input)
		{
			// Assigned before any inherited call, since X and W receive at most a name and no
			// input argument.
			this.x = input;
			// Both names are inputs listed in the descriptor. filter is later placed into the
			// body.
			X("webservicesurl");
			X("filter");
			W();
			// Order of b calls: the c() result, then the operation name, then the namespace. For
			// version 2013_1 the namespace is
			// urn:messages_2013_1.platform.webservices.netsuite.com.
			b.J(c());
			b.k("getDeleted");
			b.R(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.NA("version")));
			// G's text is appended after L's text, and b.p receives the combined header.
			string header = b.L();
			header += G(input);
			b.p(header);
			// This check runs after b already has the target, operation name, namespace and
			// header, but before any body is set. If kJe.kx is true for accountid, the kvB.q
			// exception ends eC there.
			if (kJe.kx(input.NA("accountid")))
			{
				throw kvB.q("GetDeleted", "An account must be specified in order to login to NetSuite.");
			}
			kTf body = new kTf();
			// The getDeleted element carries its own xmlns built from the same version value as
			// the namespace above, with CRLF line ends and fixed indentation.
			body.Kl(string.Format("    <getDeleted xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", input.NA("version")));
			// filter goes to Kl without the kJe.kZ call that other operations wrap around input
			// values. The descriptor asks for the whole filter without the getDeleted tags, since
			// those are added around it here.
			body.Kl(input.NA("filter"));
			// The pageIndex element is added only when kJe.kx is false for pageindex. For example,
			// pageindex 3 yields <pageIndex>3</pageIndex> between the filter and the closing tag.
			if (kJe.kx(input.NA("pageindex")) == false)
			{
				body.Kl(string.Format("      <pageIndex>{0}</pageIndex>\r\n", input.NA("pageindex")));
			}
			body.Kl("    </getDeleted>\r\n");
			b.W(body.ToString());
			// This is the second b.J call in eC. The first passed c(), and this one passes i()
			// once the body is set.
			b.J(i());
			// The response string goes straight to the parser and is not inspected here.
			string response = b.c();
			kvT parser = new kvT(input);
			// Every path is lower case and rooted at /envelope. This one selects each
			// deletedrecord under deletedrecordlist.
			kBe<string> recordPaths = new kBe<string>();
			recordPaths.Add("/envelope/body/getdeletedresponse/getdeletedresult/deletedrecordlist/deletedrecord");
			kBe<string> statusPaths = new kBe<string>();
			statusPaths.Add("/envelope/body/getdeletedresponse/getdeletedresult/status/statusdetail");
			// The parser is configured in this order before it receives the response: S gets the
			// getdeletedresult prefix, k gets false, and T gets the status paths. Only then does
			// k(response, recordPaths) consume the response.
			parser.S("/envelope/body/getdeletedresponse/getdeletedresult/");
			parser.k(false);
			parser.T(statusPaths);
			parser.k(response, recordPaths);
		}
	}
}
