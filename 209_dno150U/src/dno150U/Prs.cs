/*
 * Sends a NetSuite updateList SOAP request carrying the caller's record XML and hands the reply to
 * a Prc parser. @is returns a descriptor for the operation with PvF.cae appended. ps stores the
 * context in caa and sets w's URL, method and message namespace. It adds the A(context) block to
 * the existing SOAP header, checks that accountid has a value, then wraps each record value in an
 * updateList element and sends it. The reply is parsed with baseref nodes as records,
 * writeresponse nodes as responses and statusdetail nodes as status.
 */
using System;
using dno150U;

namespace dno150U
{
	internal class Prs : PvF, Um
	{
		public string @is()
		{
			string info = "<rsb:info desc='Inserts a list of records.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='record#' desc='The complete xml entry for a single record.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><output name='baseref_internalid' desc='The id of the deleted record.'/><output name='*' desc='Other outputs may also be returned.'/>" + PvF.cae + "</rsb:info>";
			return info;
		}

		/// <summary>
		/// The steps run in a fixed order: request settings, header, account check, body, send,
		/// then parsing. Nothing reaches the network before w.e().
		/// </summary>
		public void ps(PnY context)
		{
			base.caa = context;
			base.W("webservicesurl");
			base.d("record", 0);
			this.v();
			// Overwritten by the X() URL set just before sending, when w keeps only the last URL
			// as PrU's L does.
			this.w.L(this.T());
			this.w.j("updateList");
			// With version V this yields urn:messages_V.platform.webservices.netsuite.com. The
			// updateList element below uses the same string as its xmlns.
			this.w.Q("urn:messages_" + context.GE("version") + ".platform.webservices.netsuite.com");
			// Earlier header content held by w is kept, and the A(context) block is appended after
			// it.
			string header = this.w.U();
			header = header + this.A(context);
			this.w.U(header);
			// The account check comes before the body is built or sent, so an empty accountid
			// fails fast with an UpdateList error from PrL.X.
			if (Pcg.IY(context.GE("accountid")))
			{
				throw PrL.X("UpdateList", "An account must be specified in order to login to NetSuite.");
			}

			// Because the body text is set directly, w sends it verbatim, as PrU.e does with a
			// non-empty body, and ignores any parameter lists.
			PHU body = new PHU();
			body.ac("    <updateList xmlns=\"urn:messages_" + context.GE("version") + ".platform.webservices.netsuite.com\">\r\n");
			// Record values are appended unchanged in index order, so each must be well-formed XML
			// for one record. A count of 0 leaves the updateList element empty.
			for (int index = 0; index < context.Gl("record"); index++)
			{
				body.ac(context.iD("record", index));
			}

			body.ac("    </updateList>\r\n");
			this.w.e(body.ToString());
			this.w.L(this.X());
			string response = this.w.e();
			Prc parser = new Prc(context);
			bool pushErrors = false;
			// Only a non-empty pusherrors input changes the parser; its value is parsed by Pcg.L
			// with false as the fallback argument.
			if (!Pcg.IY(context.GE("pusherrors")))
			{
				pushErrors = Pcg.L(context.GE("pusherrors"), false);
				parser.d(pushErrors);
			}

			// Records are the baseref nodes inside each writeresponse, responses are the
			// writeresponse nodes themselves, and status comes from each writeresponse's
			// statusdetail.
			PeT<string> recordPaths = new PeT<string>();
			recordPaths.Add("/envelope/body/updatelistresponse/writeresponselist/writeresponse/baseref");
			PeT<string> statusPaths = new PeT<string>();
			statusPaths.Add("/envelope/body/updatelistresponse/writeresponselist/writeresponse/status/statusdetail");
			PeT<string> responsePaths = new PeT<string>();
			responsePaths.Add("/envelope/body/updatelistresponse/writeresponselist/writeresponse");
			// Response and status paths must be on the parser before X, which takes the reply and
			// record paths together.
			parser.r(responsePaths);
			parser.M(statusPaths);
			parser.X(response, recordPaths);
		}

	}

}
