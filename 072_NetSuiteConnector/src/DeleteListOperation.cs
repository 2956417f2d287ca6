/*
 * Deletes a list of records with one deleteList SOAP request built from the indexed record inputs.
 * Execute stores the context, checks inputs and connects. It sets the operation, the versioned
 * namespace and a preferences header on the inherited Soap client, checks the account, and
 * concatenates the record values into the body. It then switches to the port URL, sends, and hands
 * the response to a SearchResultMapper. That mapper reads one writeresponse per entry, with its
 * baseref as the result and its status details as messages.
 */
using System;

namespace NetSuiteConnector
{

	internal class DeleteListOperation : NetSuiteConnectorBase, IConnectorCommand
	{
		/// <summary>
		/// Returns metadata only. The record# entry stands for the record values Execute reads by
		/// index, and baseref_internalid is the output the baseref result path is expected to
		/// carry.
		/// </summary>
		public string Describe()
		{
			string info = "<rsb:info desc='A list of records to delete from NetSuite.'><ns prefix='netsuite' name='http://www.ops.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='record#' desc='The complete xml entry to delete a single record.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><output name='baseref_internalid' desc='The id of the deleted record.'/><output name='*' desc='Other outputs may also be returned.'/>" + NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return info;
		}

		public void Execute(RequestContext context)
		{
			// Assigned first because RequireSetting, Connect and the URL getters below receive no
			// context argument.
			this.Context = context;
			this.RequireSetting("webservicesurl");
			// Index 0 is the first record entry, the same one the loop below reads with
			// GetInputAt("record", 0).
			this.RequireSetting("record", 0);
			this.Connect();
			// Temporary endpoint, overwritten with GetPortUrl before the send.
			this.Soap.SetServiceEndpoint(this.GetServiceUrl());
			this.Soap.SetOperationName("deleteList");
			// The version input is spliced in, so 2013_1 gives
			// urn:messages_2013_1.platform.webservices.netsuite.com. The body's xmlns uses the
			// same text.
			this.Soap.SetNamespaceUri(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", context.GetInput("version")));
			// The preferences block is appended to the header already on the client rather than
			// replacing it.
			string header = this.Soap.GetSoapHeaderXml();
			header += this.BuildPreferencesXml(context);
			this.Soap.SetSoapHeaderXml(header);
			// An empty accountid throws with DeleteList as the source. The check runs after
			// Connect but before the send.
			bool check = !ValueHelper.IsEmpty(context.GetInput("accountid"));
			if (!check)
			{
				throw ErrorFactory.Create("DeleteList", "An account must be specified in order to login to NetSuite.");
			}
			XmlStringBuilder body = new XmlStringBuilder();
			body.Append(string.Format("    <deleteList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", context.GetInput("version")));
			int i = 0;
			// Values are appended verbatim, in index order and without escaping here. Two record
			// inputs give two fragments inside deleteList.
			while (i < context.GetInputCount("record"))
			{
				body.Append(context.GetInputAt("record", i));
				i++;
			}
			body.Append("    </deleteList>\r\n");
			this.Soap.SetBodyXml(body.ToString());
			// This is the last endpoint change, so the request goes to the port URL.
			this.Soap.SetServiceEndpoint(this.GetPortUrl());
			string response = this.Soap.SendRequest();
			SearchResultMapper mapper = new SearchResultMapper(context);
			bool pushErrors = false;
			// pusherrors is applied only when it is non-empty. Otherwise the mapper keeps the
			// setting it was constructed with.
			check = ValueHelper.IsEmpty(context.GetInput("pusherrors"));
			if (!check)
			{
				pushErrors = ValueHelper.ToBoolean(context.GetInput("pusherrors"), false);
				mapper.SetPushErrors(pushErrors);
			}
			TypedList<string> resultPaths = new TypedList<string>();
			// The three paths nest inside one writeresponse: record paths select writeresponse
			// itself, result paths select its baseref, and status paths select its
			// status/statusdetail. Every segment is lowercase.
			resultPaths.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse/baseref");
			TypedList<string> statusPaths = new TypedList<string>();
			statusPaths.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse/status/statusdetail");
			TypedList<string> recordPaths = new TypedList<string>();
			recordPaths.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse");
			// These paths are set before Parse, the final call, and resultPaths goes to Parse
			// directly.
			mapper.SetRecordPaths(recordPaths);
			mapper.SetStatusPaths(statusPaths);
			mapper.Parse(response, resultPaths);
		}
	}
}
