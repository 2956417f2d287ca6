/*
 * Describes and runs deletion of a whole SimpleDB domain. ExecuteDeleteDomain builds a
 * SimpleDbRequest from the RequestContext inputs, names the domain and calls DeleteDomain, then
 * reports success and a message through the same context. The flow ends at DeleteDomain, with no
 * Common_Server_Execute call and no try/catch, so any exception reaches the caller unwrapped and
 * leaves success unset.
 */
namespace Records
{
	internal class DeleteDomainOperation : ServiceOperation
	{
		/// <summary>
		/// Constant schema with the same credential, proxy and firewall inputs as the item
		/// operations but no itemname, and success as the only output.
		/// </summary>
		public string BuildDescriptor()
		{
			string desc;
			desc = "<rsb:info desc='Deletes a SimpleDb Domain. Note that calling this operation on a domain that does not exist will not result in an error response.'>" +
					  SimpleDbSupport.ConnectorType +

					  "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" +
					  "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
					  "<input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />" +

					   RequestHelpers.Category +
					   "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
					   "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
					   "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
					   "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
					   "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
					   "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
					   "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
					   "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
					   "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
					   "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
					   "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
					   "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
					   "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
					   "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
					   "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
					   "<output name=success desc='A boolean value indicating whether or not the domain deletion was a success.' />" +
					"</rsb:info>";
			return desc;
		}

		public void ExecuteDeleteDomain(RequestContext recInfo)
		{
			// No TransferredRequest parameter is set on this request and no response handler is
			// passed, unlike the item operations.
			SimpleDbRequest http = new SimpleDbRequest();

			// Licensing is checked and the platform HTTP client chosen only when not running under
			// Java.
			if (ClientSettings.IsJava() == false)
			{
				ClientSettings.CheckLicensingFromSchema(recInfo, null);
				http.SetOtherParam("UsePlatformHTTPClient=true");
			}

			RequestHelpers.Common_Set_Http_Params(recInfo, http);

			// The domain is set first because DeleteDomain takes no argument.
			http.SetDomain(recInfo.RequestOption("domain"));
			http.DeleteDomain();

			// Reached only if DeleteDomain returns without throwing.
			recInfo.SetRequestOption("success", "true");
			// Here the domain name goes in AddMessage's second argument, where the other
			// operations pass null or the item name.
			recInfo.AddMessage("Domain deleted", recInfo.RequestOption("domain"));

		}
	}
}
