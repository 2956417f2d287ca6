/*
 * Describes and runs a listing of SimpleDB domains, one output row per domain. ExecuteListDomains
 * prepares _http with this object as the response handler, adds the optional page size and
 * continuation token, and runs it. OnDomainName holds each incoming name in _curDomain and emits
 * the one held before it, so rows lag by one name. The final held name is emitted after execution,
 * where the continuation token is settled. For domains A, B, C: A is held, B's arrival emits A,
 * C's emits B, and C is emitted last.
 */
using System;


namespace Records
{
	internal class ListDomainsOperation : ServiceOperation, IResponseHandler
	{
		private RequestContext _recInfo;

		public string BuildDescriptor()
		{
			string desc;
			desc = "<rsb:info desc='Lists the available SimpleDb Domains.'>" +
					  SimpleDbSupport.ConnectorType +

 					  "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" +
					  "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +

					  RequestHelpers.Category +
					  "<input name=maxdomains  desc='The maximum number of domains you want returned. The range of this value is 1 to 100.' default='100'/>" +
					  "<input name=nexttoken   desc='String that tells Amazon SimpleDB where to start the list of domain names. This value would come from a previous call to &apos;amazonDbListDomains&apos;.' />" +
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
					  "<output name=domain     desc='The name of the domain.' />" +
					  "<output name=nexttoken  desc='The next token for the list of domains. Returned only in the last item if the number of domains exceeds &apos;maxdomains&apos;. Can be passed into subsequents calls to &apos;amazonDbListDomains&apos; to retrieve more results.' />" +
				"</rsb:info>";
			return desc;
		}

		/// <summary>
		/// Token sent with this request, or "" when none was given; compared with the response
		/// token at the end.
		/// </summary>
		string _nextToken = "";
		/// <summary>
		/// A field, not a local, because OnDomainName reads the current next token from it while
		/// the response is processed.
		/// </summary>
		SimpleDbRequest _http = null;
		public void ExecuteListDomains(RequestContext recInfo)
		{
			_recInfo = recInfo;
			_http = new SimpleDbRequest(this);
			_http.SetOtherParam("TransferredRequest=On");

			if (ClientSettings.IsJava() == false)
			{
				ClientSettings.CheckLicensingFromSchema(recInfo, null);
				_http.SetOtherParam("UsePlatformHTTPClient=true");
			}

			RequestHelpers.Common_Set_Http_Params(recInfo, _http);

			// Passed through unchanged only when non-empty; otherwise no MaxNumberOfDomains
			// parameter is sent at all.
			string maxDomains = recInfo.RequestOption("maxdomains");
			if (!ClientSettings.IsEmpty(maxDomains))
			{
				_http.SetOtherParam("MaxNumberOfDomains=" + maxDomains);
			}

			_nextToken = recInfo.RequestOption("nexttoken");
			if (!ClientSettings.IsEmpty(_nextToken))
			{
				_http.SetNextToken(_nextToken);
			}
			else
			{
				// Normalizes an empty input to "" so the ToLower comparison after execution works
				// on a string.
				_nextToken = "";
			}
			try
			{
				_http.ListDomains();

				SimpleDbSupport.Common_Server_Execute(_recInfo, _http);
				// Null means no domain name came back; then nothing is set and no row is produced.
				if (_curDomain != null)
				{
					_recInfo.SetRequestOption("domain", _curDomain);
					// Case-insensitive: if the response token equals the one sent, e.g. "abc"
					// against "ABC", the last row reports an empty nexttoken. Any other token is
					// passed on for the next call.
					if (!_http.GetNextToken().ToLower().Equals(_nextToken.ToLower()))
					{
						_recInfo.SetRequestOption("nexttoken", _http.GetNextToken());
					}
					else
					{
						_recInfo.SetRequestOption("nexttoken", "");
					}
					_recInfo.AddMessage("Domain " + _curDomain, null);
				}
			}
			catch (Exception e)
			{
				SimpleDbSupport.Common_Server_Execute(_recInfo, _http);
				throw new OperationException(e);
			}
		}

		public void OnIndexedValue(int cnt, string name)
		{
		}

		public void OnNamedValue(string name, string parentname)
		{
		}

		public void SetMappedAttribute(string itemname, string value, string attribname)
		{

		}

		/// <summary>
		/// Emits the held domain before replacing it; the first call only stores the name.
		/// Intermediate rows take whatever token _http reports at that moment.
		/// </summary>
		public void OnDomainName(string name)
		{
			if (_curDomain != null)
			{
				// Errors while emitting a row are swallowed, so a failure on one domain does not
				// stop the remaining names from being handled.
				try
				{
					_recInfo.SetRequestOption("domain", _curDomain);
					_recInfo.SetRequestOption("nexttoken", _http.GetNextToken());
					_recInfo.AddMessage("Domain " + _curDomain, null);
				}
				catch (Exception)
				{
				}
			}

			_curDomain = name;
		}

		public void OnItemName(string name)
		{

		}

		public void OnText(string name)
		{

		}

		public void OnBinary(byte[] value, string itemname, string attribname, string mime, bool[] more)
		{

		}

		/// <summary>
		/// Last domain name received and not yet emitted; null until the first OnDomainName call.
		/// </summary>
		private string _curDomain = null;
	}
}
