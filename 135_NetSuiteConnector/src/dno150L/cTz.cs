/*
 * Describes and performs a NetSuite checkAsyncStatus request for one job id. tO returns the
 * rsb:info descriptor of accepted inputs. LO stores the input on clj and drives the shared N
 * object through the same sequence as the other operations, adding a fixed preferences block
 * before the body. The account input is checked before the body and the cuf exist, so the
 * exception fires before anything is sent. The envelope then goes to a cuf, with all three
 * selector lists registered on it before l is called.
 */
using System;

namespace dno150L {
	internal class cTz: cTu, Lc
	{
		/// <summary>
		/// Returns the descriptor string, with the inherited cTu.t text appended before the closing
		/// tag. Only version and jobid are marked required='true', and pusherrors defaults to
		/// false.
		/// </summary>
		public string tO()
		{
			// A description of the operation 
			string retVal = @"<rsb:info desc='Checks the status of a given job.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='jobid' desc='The id of the job to retrieve results information about.' required='true'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + cTu.t + "</rsb:info>";
			return retVal;
		}

		public void LO(cQc input)
		{
			// Stored first, so the inherited helpers below run with this request's input already
			// on clj.
			clj = input;
			
			// Only the endpoint input goes through c here. jobid is read directly when the body is
			// built and never passes through c.
			c("webservicesurl");
			
			l();
			N.o(b());
			N.a("checkAsyncStatus");
			N.p(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.qy("version")));
			// The no-argument N.o() result is the starting text. The preferences block is appended
			// to it, and the combined string is passed to N.K. ignoreReadOnlyFields is always
			// written as true here, whatever the ignoreReadOnlyFields input holds.
			string prefs = N.o();
			prefs += "    <platformMsgs:preferences>\r\n" +
					"      <platformMsgs:ignoreReadOnlyFields>true</platformMsgs:ignoreReadOnlyFields>\r\n" +
					"    </platformMsgs:preferences>\r\n";
			N.K(prefs);
			// This runs after N is set up but before the body, the cuf or any selectors exist.
			// When the cwv.cb check on accountid holds, the CheckAsyncStatus error is thrown and
			// no request is sent.
			if (cwv.cb(input.qy("accountid"))) {
				throw cuN.F("CheckAsyncStatus", "An account must be specified in order to login to NetSuite.");
			}
			// cOi collects the body piece by piece through eG, and its ToString result becomes the
			// body handed to N.x.
			cOi checkStatus = new cOi();
			// The opening tag embeds the version, so 2013_1 yields the namespace
			// urn:messages_2013_1.platform.webservices.netsuite.com.
			checkStatus.eG(
				String.Format(
					  "    <checkAsyncStatus xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n"
					, input.qy("version")
					)
				);
			// The jobid value is placed between the jobId tags exactly as given. If jobid is
			// empty, the element is still written, with nothing inside it.
			checkStatus.eG(String.Format("      <jobId>{0}</jobId>\r\n", input.qy("jobid")));
			checkStatus.eG("    </checkAsyncStatus>\r\n");
			N.x(checkStatus.ToString());
			N.o(H());
			string soap = N.p();
			cuf call = new cuf(input);
			
			bool pusherrors = false;
			// call.Y is reached only when the cwv.cb check on the pusherrors input does not hold.
			// cwv.T then turns the text into a bool, with false as its second argument. When the
			// check holds, Y is never called.
			if (!cwv.cb(input.qy("pusherrors"))) {
				pusherrors = cwv.T(input.qy("pusherrors"), false);
				call.Y(pusherrors);
			}
			
			ckv<string> dataSelect = new ckv<string>();
			// Data and expand selectors both name asyncstatusresult, while the warning selector
			// names the statusdetail entries under the response status.
			dataSelect.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
			
			ckv<string> warningSelect = new ckv<string>();
			warningSelect.Add("/envelope/body/checkasyncstatusresponse/status/statusdetail");

			ckv<string> expandSelect = new ckv<string>();
			expandSelect.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
			
			// Expand and warning selectors are registered on the same cuf first. l receives the
			// envelope and the data selector last.
			call.J(expandSelect);
			call.a(warningSelect);
			call.l(soap, dataSelect);
		}
	}
}
