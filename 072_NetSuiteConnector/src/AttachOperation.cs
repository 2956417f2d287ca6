/*
 * Attaches one record to another through a single attach SOAP call. Execute requires the
 * web-services URL and the four attach inputs, then connects. It sets the operation and the
 * versioned namespace on the inherited Soap client, fills a fixed body template from those inputs,
 * switches to the port URL and sends. The reply is parsed with result paths only. This operation
 * adds no preference header, makes no accountid check and does not read pusherrors.
 */
namespace NetSuiteConnector
{
	internal class AttachOperation : NetSuiteConnectorBase, IConnectorCommand
	{
		/// <summary>
		/// Returns metadata only. Its four attach inputs are exactly the ones Execute requires, and
		/// OutputSpec is appended before the closing tag.
		/// </summary>
		public string Describe()
		{
			string info = "<rsb:info desc='Attaches a specified attachment to a given record.'><ns prefix='netsuite' name='http://www.ops.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='attachToInternalId' desc='The internalId of the record to attach the attachment to.'/><input name='attachToRecordType' desc='The record type of the record to attach the attachment to.'/><input name='attachmentInternalId' desc='The internalId of the attachment.'/><input name='attachmentRecordType' desc='The record type of the attachment.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs will vary depending on the record being returned.'/>" + NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return info;
		}

		public void Execute(RequestContext context)
		{
			// Assigned first because the inherited calls below receive no context argument.
			this.Context = context;
			this.RequireSetting("webservicesurl");
			// All four attach inputs are checked before Connect is called.
			this.RequireSetting("attachToInternalId");
			this.RequireSetting("attachToRecordType");
			this.RequireSetting("attachmentInternalId");
			this.RequireSetting("attachmentRecordType");
			this.Connect();
			// Temporary endpoint, replaced by GetPortUrl before the send.
			this.Soap.SetServiceEndpoint(this.GetServiceUrl());
			this.Soap.SetOperationName("attach");
			// For version 2013_1 this becomes
			// urn:messages_2013_1.platform.webservices.netsuite.com, the same text the template's
			// {0} produces.
			this.Soap.SetNamespaceUri(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", context.GetInput("version")));
			// Placeholders map as follows: {0} is the version, {1} and {2} are the target's type
			// and internalId, and {3} and {4} are the attachment's type and internalId. Values go
			// in as given, with no escaping in this method.
			string bodyTemplate = "    <attach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <attachReference xsi:type=\"platformCore:AttachBasicReference\">\r\n        <platformCore:attachTo xsi:type=\"platformCore:RecordRef\" platformCore:type=\"{1}\" platformCore:internalId=\"{2}\"/>\r\n        <platformCore:attachedRecord xsi:type=\"platformCore:RecordRef\"  platformCore:type=\"{3}\" platformCore:internalId=\"{4}\"/>\r\n      </attachReference>\r\n    </attach>\r\n";
			// client and format are only local aliases for this.Soap and the template.
			SoapServiceClient2 client = this.Soap;
			string format = bodyTemplate;
			// The argument order must match the numbered placeholders. For example,
			// attachToRecordType customer with attachToInternalId 42 gives an attachTo element
			// with platformCore:type="customer" and platformCore:internalId="42".
			object[] args = new object[5];
			args[0] = context.GetInput("version");
			args[1] = context.GetInput("attachToRecordType");
			args[2] = context.GetInput("attachToInternalId");
			args[3] = context.GetInput("attachmentRecordType");
			args[4] = context.GetInput("attachmentInternalId");
			client.SetBodyXml(string.Format(format, args));
			// This is the final endpoint change, so the request goes to the port URL.
			this.Soap.SetServiceEndpoint(this.GetPortUrl());
			string response = this.Soap.SendRequest();
			// Only result paths are given here, so no record paths, status paths or pusherrors
			// setting reach this mapper.
			SearchResultMapper mapper = new SearchResultMapper(context);
			TypedList<string> resultPaths = new TypedList<string>();
			// Path segments are lowercase, and the write response sits directly under
			// attachresponse.
			resultPaths.Add("/envelope/body/attachresponse/writeresponse");
			mapper.Parse(response, resultPaths);
		}
	}
}
