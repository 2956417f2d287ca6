/*
 * Describes and runs a SimpleDB select query, producing one output row per returned item.
 * ExecuteSelectItems builds a SimpleDbRequest with this object as response handler and runs the
 * query. During the response, SetMappedAttribute writes each attribute and OnItemName closes the
 * previous item's row when a new name appears. The last item is closed after execution and is the
 * only row whose meta:nexttoken comes from the response; earlier rows get "". For items X then Y,
 * X's row is emitted when Y arrives and Y's after Common_Server_Execute returns.
 */
using System;


namespace Records
{
	internal class SelectItemsOperation : ServiceOperation, IResponseHandler
	{
		/// <summary>
		/// Current context for the callbacks, which receive none of their own.
		/// </summary>
		private RequestContext _recInfo;
		private string _nextToken = "";
		private ParameterCollection _itemList = null;
		/// <summary>
		/// Name of the item whose attributes are being collected; null until the first OnItemName.
		/// </summary>
		private string _curItemName = null;

		public string BuildDescriptor()
		{
			string desc;
			desc = "<rsb:info desc='Retrieve items, and attributes, from a SimpleDB domain.'>" +
					  SimpleDbSupport.ConnectorType +

  					  "<ns prefix='meta' name='http://www.meta-ns.example/ns?meta/' />" +

 					  "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" +
					  "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +

					  RequestHelpers.Category +
					  "<input name=query             desc='The query statement to be executed. See the Amazon SimpleDB documentation for syntax.' required='true' />" +
					  "<input name=nexttoken           desc='String that tells Amazon SimpleDB where to start the in the list of results. This value would come from a previous call to &apos;amazonDbQuery&apos;.' />" +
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

					  "<output name=meta:itemname      desc='The name of the item.' />" +
					  "<output name=meta:nexttoken     desc='The next token for the query.  Returned only in the last item if the query results exceed the limits imposed by Amazon.' />" +
					  "<output name=*                  desc='Output varies depending on the &apos;query&apos; and the atttributes in the items retrieved.' />" +
				"</rsb:info>";

			return desc;
		}

		public void ExecuteSelectItems(RequestContext recInfo)
		{
			_recInfo = recInfo;
			SimpleDbRequest http = new SimpleDbRequest(this);
			http.SetOtherParam("TransferredRequest=On");

			if (ClientSettings.IsJava() == false)
			{
				ClientSettings.CheckLicensingFromSchema(recInfo, null);
				http.SetOtherParam("UsePlatformHTTPClient=true");
			}

			RequestHelpers.Common_Set_Http_Params(recInfo, http);

			string query = recInfo.RequestOption("query");
			_nextToken = recInfo.RequestOption("nexttoken");
			// Optional; sent as MaxNumberOfItems only when non-empty.
			string maxItems = recInfo.RequestOption("maxitems");

			if (!ClientSettings.IsEmpty(maxItems))
			{
				http.SetOtherParam("MaxNumberOfItems=" + maxItems);
			}
			// An empty token is simply not sent; unlike the domain listing, _nextToken is not
			// normalized or compared with the response token.
			if (!ClientSettings.IsEmpty(_nextToken))
			{
				http.SetNextToken(_nextToken);
			}

			try
			{
				http.Query(query);

				SimpleDbSupport.Common_Server_Execute(_recInfo, http);

				// Empty means no item name arrived, so no row is emitted.
				if (!ClientSettings.IsEmpty(_curItemName))
				{
					// With more than one id entry in the item list, each non-empty one sets map:id
					// and id# to the current item name again. With exactly one entry, they are set
					// once if it is non-empty. Either way the item name becomes the id output only
					// when an id value is present.
					if (_recInfo.GetItemList().Count("id") > 1)
					{
						for (int i = 0; i < _recInfo.GetItemList().Count("id"); i++)
						{
							if (!ClientSettings.IsEmpty(_recInfo.GetItemList().GetItemValue("id", i)))
							{
								_recInfo.SetRequestOption("map:id", "id");
								_recInfo.SetRequestOption("id#", _curItemName);
							}
						}
					}
					else if (!ClientSettings.IsEmpty(_recInfo.GetItemList().GetItemValue("id")))
					{

						_recInfo.SetRequestOption("map:id", "id");
						_recInfo.SetRequestOption("id#", _curItemName);
					}
					_recInfo.SetRequestOption("meta:itemname", _curItemName);
					// Only this final row carries the token from the response.
					_recInfo.SetRequestOption("meta:nexttoken", http.GetNextToken());

					_recInfo.AddMessage("Item " + _curItemName, null);
				}
			}
			catch (Exception e)
			{
				SimpleDbSupport.Common_Server_Execute(_recInfo, http);
				throw new OperationException(e);
			}
		}

		public void OnIndexedValue(int cnt, string name)
		{

		}

		public void OnNamedValue(string name, string parentname)
		{

		}

		/// <summary>
		/// Same mapping as in GetItemOperation, but map:key is written before key#; an
		/// InvalidAttributeException skips the attribute.
		/// </summary>
		public void SetMappedAttribute(string itemname, string value, string attribname)
		{
			try
			{
				string mapFromValue = ClientSettings.MapToValue(value);
                _recInfo.SetRequestOption("map:" + mapFromValue, value);
                _recInfo.SetRequestOption(mapFromValue + "#", attribname);
            }
            catch (InvalidAttributeException)
            {
            }
        }

		public void OnDomainName(string name)
		{

		}

		/// <summary>
		/// A row is emitted only when a name is already held and the new name differs. A repeat of
		/// the same name just keeps collecting, and the first name is only stored.
		/// </summary>
		public void OnItemName(string name)
		{
			try
			{
				if (!(ClientSettings.IsEmpty(_curItemName) || name.Equals(_curItemName)))
				{
					if (_recInfo.GetItemList().Count("id") > 1)
					{
						for (int i = 0; i < _recInfo.GetItemList().Count("id"); i++)
						{
							if (!ClientSettings.IsEmpty(_recInfo.GetItemList().GetItemValue("id", i)))
							{
								_recInfo.SetRequestOption("map:id", "id");
								_recInfo.SetRequestOption("id#", _curItemName);
							}
						}
					}
					else
					{
						if (!ClientSettings.IsEmpty(_recInfo.GetItemList().GetItemValue("id")))
						{
							_recInfo.SetRequestOption("map:id", "id");
							_recInfo.SetRequestOption("id#", _curItemName);
						}
					}
					_recInfo.SetRequestOption("meta:itemname", _curItemName);
					// Rows emitted here are never the last one, so their token is empty.
					_recInfo.SetRequestOption("meta:nexttoken", "");
					_recInfo.AddMessage("Item " + _curItemName, null);
				}
				// If an InvalidAttributeException is thrown above, this is skipped and the
				// previous name stays held for the next call.
				_curItemName = name;
			}
			catch (InvalidAttributeException)
			{
			}
			
		}

		public void OnText(string name)
		{

		}

        public void OnBinary(byte[] value, string itemname, string attribname, string mime, bool[] more)
        {
        }
	}
}
