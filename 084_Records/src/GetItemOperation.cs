/*
 * Describes and runs retrieval of one SimpleDB item with all its attributes. ExecuteGetItem builds
 * a SimpleDbRequest with this object as its IResponseHandler, so response callbacks come to this
 * class. Of those callbacks only SetMappedAttribute does work: it writes each attribute into the
 * RequestContext and sets _recordOutput. After Common_Server_Execute, meta:itemname and a message
 * are added only if at least one attribute arrived, so an item with no attributes yields no row.
 */
using System;


namespace Records
{
	internal class GetItemOperation : ServiceOperation, IResponseHandler
	{
		/// <summary>
		/// Kept in a field because the callbacks receive no context argument but must write into
		/// the current request.
		/// </summary>
		private RequestContext _recInfo;

		public string BuildDescriptor()
		{
			string desc;
			desc = "<rsb:info desc='Retrieves a single item, and all of it&apos;s attributes from a SimpleDB Domain.'>" +
					  SimpleDbSupport.ConnectorType +

 					  "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" +
					  "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
					  "<input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />" +

					  RequestHelpers.Category +
					  "<input name=itemname        desc='The name of the item to retrieve.' required=true />" +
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

					  "<output name=meta:itemname  desc='The name of the item.' />" +
					  "<output name=*              desc='Output varies depending on item attributes.' />" +
				"</rsb:info>";

			return desc;
		}

		public void ExecuteGetItem(RequestContext recInfo)
		{
			_recInfo = recInfo;
			// Passing this registers the operation as the response handler; the delete operations
			// use the constructor with no handler.
			SimpleDbRequest http = new SimpleDbRequest(this);
			http.SetOtherParam("TransferredRequest=On");

			if (ClientSettings.IsJava() == false)
			{
				ClientSettings.CheckLicensingFromSchema(recInfo, null);
				http.SetOtherParam("UsePlatformHTTPClient=true");
			}

			RequestHelpers.Common_Set_Http_Params(recInfo, http);
			// _recInfo and recInfo are the same object at this point.
			http.SetDomain(_recInfo.RequestOption("domain"));

			try
			{

				http.GetItem(recInfo.RequestOption("itemname"));

				SimpleDbSupport.Common_Server_Execute(_recInfo, http);
				// True once SetMappedAttribute has been called for any attribute, even one whose
				// mapping then failed, because the flag is set before MapToValue runs.
				if (_recordOutput)
				{
					_recInfo.SetRequestOption("meta:itemname", recInfo.RequestOption("itemname"));
					_recInfo.AddMessage("Item " + recInfo.RequestOption("itemname"), null);
				}
			}
			catch (Exception e)
			{
				// The request is executed once more before the original exception is wrapped in
				// OperationException.
				SimpleDbSupport.Common_Server_Execute(recInfo, http);
				throw new OperationException(e);
			}
		}

		/// <summary>
		/// Callbacks this operation does not need are left empty; only SetMappedAttribute writes
		/// output.
		/// </summary>
		public void OnIndexedValue(int cnt, string name)
		{

		}

		public void OnNamedValue(string name, string parentname)
		{

		}

		/// <summary>
		/// For each attribute, MapToValue turns the value argument into a key. The attribname
		/// argument is stored under key# and the original value under map:key. An
		/// InvalidAttributeException skips just that attribute.
		/// </summary>
		public void SetMappedAttribute(string itemname, string value, string attribname)
		{
			try
			{
				_recordOutput = true;
				string mapFromValue = ClientSettings.MapToValue(value);
                _recInfo.SetRequestOption(mapFromValue+"#", attribname);
                _recInfo.SetRequestOption("map:" + mapFromValue, value);
            }
            catch (InvalidAttributeException)
            {
            }
        }

		public void OnDomainName(string name)
		{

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
		/// Starts false and is set only in SetMappedAttribute; ExecuteGetItem reads it after the
		/// request runs.
		/// </summary>
		private bool _recordOutput = false;
	}
}
