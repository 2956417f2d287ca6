/*
 * Asks for the status of one asynchronous job by sending checkAsyncStatus with the jobid input and
 * mapping the reply. Execute stores the context, checks the web-services URL and connects. It then
 * sets the operation, the namespace and a fixed preferences header on the inherited Soap client,
 * and checks the account. After that it builds a one-element body, switches to the port URL,
 * sends, and parses with result, record and status paths. All client settings must precede
 * SendRequest.
 */
using System;

namespace NetSuiteConnector
{

	internal class CheckAsyncStatusOperation : NetSuiteConnectorBase, IConnectorCommand
	{
		/// <summary>
		/// Returns metadata only. The jobid and pusherrors entries it lists are the inputs Execute
		/// reads for the body and the mapper.
		/// </summary>
		public string Describe()
		{
			string info = "<rsb:info desc='Checks the status of a given job.'><ns prefix='netsuite' name='http://www.ops.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='jobid' desc='The id of the job to retrieve results information about.' required='true'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return info;
		}

		public void Execute(RequestContext context)
		{
			// Assigned first because the inherited calls below receive no context argument.
			this.Context = context;
			// Only webservicesurl goes through RequireSetting here. jobid is read later exactly as
			// given.
			this.RequireSetting("webservicesurl");
			this.Connect();
			// Temporary endpoint, replaced by GetPortUrl before the send.
			this.Soap.SetServiceEndpoint(this.GetServiceUrl());
			this.Soap.SetOperationName("checkAsyncStatus");
			// The version input sets the namespace, so 2013_1 gives
			// urn:messages_2013_1.platform.webservices.netsuite.com. The body's xmlns below is
			// formatted identically.
			this.Soap.SetNamespaceUri(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", context.GetInput("version")));
			string header = this.Soap.GetSoapHeaderXml();
			// A fixed block with ignoreReadOnlyFields set to true is appended to the existing
			// header. No input is read for it, so the ignoreReadOnlyFields input does not change
			// this header.
			header += "    <platformMsgs:preferences>\r\n      <platformMsgs:ignoreReadOnlyFields>true</platformMsgs:ignoreReadOnlyFields>\r\n    </platformMsgs:preferences>\r\n";
			this.Soap.SetSoapHeaderXml(header);
			// An empty accountid throws with CheckAsyncStatus as the source. This happens after
			// Connect but before sending.
			bool check = !ValueHelper.IsEmpty(context.GetInput("accountid"));
			if (!check)
			{
				throw ErrorFactory.Create("CheckAsyncStatus", "An account must be specified in order to login to NetSuite.");
			}
			XmlStringBuilder body = new XmlStringBuilder();
			body.Append(string.Format("    <checkAsyncStatus xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", context.GetInput("version")));
			// jobid goes in without escaping here. A jobid of ABC yields <jobId>ABC</jobId>.
			body.Append(string.Format("      <jobId>{0}</jobId>\r\n", context.GetInput("jobid")));
			body.Append("    </checkAsyncStatus>\r\n");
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
			// The result paths and the record paths both name asyncstatusresult, and the status
			// paths name status/statusdetail beside it. Every segment is lowercase.
			resultPaths.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
			TypedList<string> statusPaths = new TypedList<string>();
			statusPaths.Add("/envelope/body/checkasyncstatusresponse/status/statusdetail");
			TypedList<string> recordPaths = new TypedList<string>();
			recordPaths.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
			// Record and status paths are set before Parse, the final call. resultPaths goes to
			// Parse directly.
			mapper.SetRecordPaths(recordPaths);
			mapper.SetStatusPaths(statusPaths);
			mapper.Parse(response, resultPaths);
		}
	}
}
