/*
 * Describes and performs a NetSuite asyncDeleteList request built from a repeated record input. tO
 * returns the rsb:info descriptor. LO stores the input on clj, runs the inherited helpers
 * including Q on the record input, and drives N through the same sequence as the other operations.
 * It adds text from the inherited i method before the body. After the account check, every record
 * entry is copied into the body in index order. The envelope goes to a cuf with data, warning and
 * expand selectors registered before l is called.
 */
using System;

namespace dno150L {
	internal class cuQ: cTu, Lc
	{
		/// <summary>
		/// Returns the descriptor string, with the inherited cTu.t text appended before the closing
		/// tag. record# is described as the complete xml entry for deleting a single record, so
		/// each entry is expected to be a ready XML fragment.
		/// </summary>
		public string tO()
		{
			// A description of the operation 
			string retVal = @"<rsb:info desc='A list of records to delete from NetSuite asynchronously.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='record#' desc='The complete xml entry to delete a single record.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><output name='*' desc='Other outputs may also be returned.'/>" + cTu.t + "</rsb:info>";
			return retVal;
		}

		public void LO(cQc input)
		{
			// Set before any helper runs, so Q, l, b, i and H all run after clj holds this
			// request's input.
			clj = input;
			
			c("webservicesurl");
			
			// Q receives the base name of the repeated record input and 0. This happens after the
			// endpoint input passes through c and before l and the N sequence start.
			Q("record", 0);
			l();
			N.o(b());
			N.a("asyncDeleteList");
			N.p(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.qy("version")));
			// The no-argument N.o() result is extended with i(input), and the combined text is
			// given to N.K. Unlike checkAsyncStatus, no fixed preferences block is written here.
			string attach = N.o();
			attach += this.i(input);
			N.K(attach);
			
			// Runs before the body is built and before any cuf exists. When the cwv.cb check on
			// accountid holds, the DeleteListAsync error is thrown and nothing is sent.
			if(cwv.cb(input.qy("accountid"))) {
				throw cuN.F("DeleteListAsync", "An account must be specified in order to login to NetSuite.");
			}
			cOi apply = new cOi();
			// The opening tag embeds the version, so 2013_1 gives
			// urn:messages_2013_1.platform.webservices.netsuite.com.
			apply.eG(String.Format("    <asyncDeleteList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", input.qy("version")));
			// The loop runs for indices from 0 up to one less than qn("record"), appending each
			// tP("record", index) entry verbatim. With a bound of 2, entries 0 and 1 are added in
			// order. With a bound of 0, the body holds only the opening and closing tags.
			for (int index = 0; index < input.qn("record"); index++) {
				apply.eG(input.tP("record", index));
			}
			apply.eG("    </asyncDeleteList>\r\n");
			// The collected cOi text becomes the body, and H()'s result is given to N afterwards,
			// as in the other operations.
			N.x(apply.ToString());
			N.o(H());
			string soap = N.p();
			cuf call = new cuf(input);
			
			bool pusherrors = false;
			// call.Y is reached only when the cwv.cb check on pusherrors does not hold. cwv.T
			// converts the text, with false as its second argument. Otherwise Y is never called.
			if (!cwv.cb(input.qy("pusherrors"))) {
				pusherrors = cwv.T(input.qy("pusherrors"), false);
				call.Y(pusherrors);
			}
			
			ckv<string> dataSelect = new ckv<string>();
			// The data and expand selectors both name asyncstatusresult under
			// asyncdeletelistresponse. The warning selector names the statusdetail entries under
			// its status.
			dataSelect.Add("/envelope/body/asyncdeletelistresponse/asyncstatusresult");
			
			ckv<string> warningSelect = new ckv<string>();
			warningSelect.Add("/envelope/body/asyncdeletelistresponse/status/statusdetail");

			ckv<string> expandSelect = new ckv<string>();
			expandSelect.Add("/envelope/body/asyncdeletelistresponse/asyncstatusresult");
			
			// Expand and warning selectors are registered on the cuf before l receives the
			// envelope and data selector. LO itself returns nothing.
			call.J(expandSelect);
			call.a(warningSelect);
			call.l(soap, dataSelect);
		}
	}
}
