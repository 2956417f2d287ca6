/*
 * Sends every record entry in one asyncAddList SOAP call and hands the response to a Prc parser.
 * It follows the same checks, header and body steps as the synchronous list insert. The reply is
 * one asyncStatusResult for the whole batch, not one write response per record, and the parser
 * paths are set up for that shape.
 */
using System;

namespace dno150U {
	//operation
    internal class Pvc: PvF, Um {
		//schema
		public string @is() {
		// Describes the same inputs as the synchronous insert, followed by PvF.cae.
		string a = "<rsb:info desc='Inserts a list of records.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='record#' desc='The complete xml entry for a single record.'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + PvF.cae + "</rsb:info>";
		return a;
	}

	//executeprep
	public void ps(PnY settings) {
				// Stored before anything else, because every PvF check and URL below reads caa.
				caa = settings;
		// Without webservicesurl or record 0, the "Specify a value" error stops the call before w
		// exists.
		W("webservicesurl");
		d("record", 0);
		 // Builds w with cookies or a passport; the root URL from T is set now, and the endpoint
		 // from X replaces it in w.L right before sending.
		 this.v();
		w.L(this.T());
		// asyncAddList names both the header operation and the body element below; errors from
		// this class are labelled AddListAsync.
		w.j("asyncAddList");
		w.Q(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", settings.GE("version")));
		// The passport header text is read back from w.U(), the preference block is appended, and
		// the combined text is stored again.
		string header = w.U();
		header += this.A(settings);
		w.U(header);
		// accountid is checked here for cookie sessions too, since e requires it only when
		// building a passport.
		if (Pcg.IY(settings.GE("accountid"))) {
			throw PrL.X("AddListAsync", "An account must be specified in order to login to NetSuite.", new object[0]);
	}
		PHU body = new PHU();
		// Entries go in verbatim between the opening and closing asyncAddList tags, so a malformed
		// entry reaches the service unchanged.
		body.ac(string.Format("    <asyncAddList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", settings.GE("version")));
		for (int index = 0; index < settings.Gl("record"); index++) {
			body.ac(settings.iD("record", index));
	}
		body.ac("    </asyncAddList>\r\n");
		// The body is set only after the header is complete; w.e() then sends the request to the X
		// endpoint and returns the response text.
		w.e(body.ToString());
		w.L(this.X());
		string response = w.e();
		Prc parser = new Prc(settings);
		bool pushErrors = false;
		// Without pusherrors, parser.d is never called.
		if (!Pcg.IY(settings.GE("pusherrors"))) {
			pushErrors = Pcg.L(settings.GE("pusherrors"), false);
			parser.d(pushErrors);
	}
		PeT<string> resultPaths = new PeT<string>();
		// The result and record paths both point at asyncStatusResult, and the status comes from
		// status directly under the response rather than from a per-record write response.
		resultPaths.Add("/envelope/body/asyncaddlistresponse/asyncstatusresult");		PeT<string> statusPaths = new PeT<string>();
		statusPaths.Add("/envelope/body/asyncaddlistresponse/status/statusdetail");		PeT<string> recordPaths = new PeT<string>();
		recordPaths.Add("/envelope/body/asyncaddlistresponse/asyncstatusresult");		parser.r(recordPaths);
		parser.M(statusPaths);
		parser.X(response, resultPaths);
			}
	}
}
