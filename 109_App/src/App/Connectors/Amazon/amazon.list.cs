/*
 * Lists SimpleDB domain names, one result row per domain, and supports paging through a next
 * token. Execute prepares a ServiceRequest with this object as listener, adds the optional
 * MaxNumberOfDomains and next-token values, then calls q. During q, each OnElementStart call
 * stores its argument as the pending domain name after emitting the one held before. Rows
 * therefore trail one callback behind, and Execute emits the last held name once q returns. Only
 * that final row compares the token from u with the one passed in.
 */
using System;
using System.Data.Odbc;
namespace App.Connectors.Amazon
{
	class SimpleDbListDomains
		: IRequestHandler, IResultListener
	{
		string text = "";
		ConnectorContext context = null;
		/// <summary>
		/// Kept as a field rather than a local so OnElementStart can call u on it while the
		/// response is being read.
		/// </summary>
		ServiceRequest request = null;
		/// <summary>
		/// The name received but not yet emitted; it stays null until the first OnElementStart
		/// call.
		/// </summary>
		string domainName = null;
		public string BuildDefinition()
		{
			return "<rsb:info desc='Lists the available SimpleDb Domains.'>"
					+ AmazonOperationBase.NamespaceXml
					+ "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />"
					+ SimpleDbSettings.RegionInputDefinition
					+ "<input name=maxdomains  desc='The maximum number of domains you want returned. The range of this value is 1 to 100.' default='100'/><input name=nexttoken   desc='String that tells Amazon SimpleDB where to start the list of domain names. This value would come from a previous call to &apos;amazonDbListDomains&apos;.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=domain     desc='The name of the domain.' /><output name=nexttoken  desc='The next token for the list of domains. Returned only in the last item if the number of domains exceeds &apos;maxdomains&apos;. Can be passed into subsequents calls to &apos;amazonDbListDomains&apos; to retrieve more results.' /></rsb:info>";
		}
		public void Execute(ConnectorContext obj)
		{
			context=obj;
			request = new ServiceRequest(this);
			request.qs("TransferredRequest=On");
			if (ConnectorUtil.T())
			{
				ConnectorUtil.TS(obj, null);
				request.qs("UsePlatformHTTPClient=true");
			}
			SimpleDbSettings.ApplyConnectionSettings(obj, request);
			String maxdomains = obj.AZ("maxdomains");
			// MaxNumberOfDomains is sent only when XE reports the input as not empty; the
			// definition gives 1 to 100 as the range, with a default of 100.
			if (!ConnectorUtil.XE(maxdomains))
			{
				request.qs("MaxNumberOfDomains=" + maxdomains);
			}
			String nextToken = obj.AZ("nexttoken");
			if (!ConnectorUtil.XE(nextToken))
			{
				request.qg(nextToken);
			}
			else
			{
				// Set to "" so that the ToLower call in the comparison after q has a non-null
				// string to work on.
				nextToken = "";
			}
			try
			{
				request.q();
				AmazonOperationBase.WriteTransferLog(context, request);
				// Still null means no callback ran, so there are no domains and no row is written.
				if (domainName != null)
				{
					context.fN("domain", domainName);
					// The comparison ignores case. If the caller passed 'abc' and u returns 'ABC',
					// the last row gets an empty nexttoken; if u returns 'def', that value is
					// emitted so the caller can ask for the next page.
					if (!request.u().ToLower().Equals(nextToken.ToLower()))
					{
						context.fN("nexttoken", request.u());
					}
					else
					{
						context.fN("nexttoken", "");
					}
					context.fY("Domain " + domainName, null);
				}
			}
			catch (Exception ex)
			{
				AmazonOperationBase.WriteTransferLog(context, request);
				throw new ConnectorException(ex);
			}
		}
		public void OnStatus(int i, string x) { }
		public void OnHeader(string x, string y) { }
		public void OnAttribute(string n, string d, string v) { }
		/// <summary>
		/// The argument is a domain name, despite the parameter's name. For names A, B, C: the
		/// first call only stores A, the second emits A and stores B, the third emits B and stores
		/// C, and Execute emits C. Rows written here take whatever u returns at that moment, and
		/// any exception while emitting is swallowed so the listing goes on.
		/// </summary>
		public void OnElementStart(string nextToken)
		{
			if (domainName != null)
			{
				try
				{
					context.fN("domain", domainName);
					context.fN("nexttoken", request.u());
					context.fY("Domain " + domainName, null);
				}
				catch (Exception) { }
			}
			domainName = nextToken;
		}
		public void OnElementValue(string name) { }
		public void OnElementEnd(string name) { }
		public void OnBinaryData(byte[] data, string kind, string mimeType, string enc, bool[] added) { }
	}
}
