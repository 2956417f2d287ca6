/*
 * Runs a SimpleDB query and emits one result row per returned item. Execute adds the optional
 * MaxNumberOfItems and next token, then passes the query to qL with this object as listener.
 * During qL, OnAttribute emits each attribute of the current item. OnElementValue marks item
 * boundaries: a new name finishes the row of the held name with an empty token, then becomes the
 * held name. After qL returns, Execute finishes the last held item, and it alone attaches the
 * token from u as meta:nexttoken. Before a row is finished, an 'id' output holding the item name
 * is added when the row's 'id' value is empty.
 */
using System;
using System.Data.Odbc;
namespace App.Connectors.Amazon
{
	class SimpleDbQuery
		: IRequestHandler, IResultListener
	{
		string text = "";
		ConnectorContext context = null;
		LookupTable table = null;
		/// <summary>
		/// The name of the item whose attributes are being collected; it stays null until the first
		/// OnElementValue call.
		/// </summary>
		string itemName = null;
		public string BuildDefinition()
		{
			return "<rsb:info desc='Retrieve items, and attributes, from a SimpleDB domain.'>"
					+ AmazonOperationBase.NamespaceXml
					+ "<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />"
					+ SimpleDbSettings.RegionInputDefinition
					+ "<input name=query             desc='The query statement to be executed. See the Amazon SimpleDB documentation for syntax.' required='true' /><input name=nexttoken           desc='String that tells Amazon SimpleDB where to start the in the list of results. This value would come from a previous call to &apos;amazonDbQuery&apos;.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=meta:itemname      desc='The name of the item.' /><output name=meta:nexttoken     desc='The next token for the query.  Returned only in the last item if the query results exceed the limits imposed by Amazon.' /><output name=*                  desc='Output varies depending on the &apos;query&apos; and the atttributes in the items retrieved.' /></rsb:info>";
		}
		public void Execute(ConnectorContext obj)
		{
			context = obj;
			ServiceRequest req = new ServiceRequest(this);
			req.qs("TransferredRequest=On");
			if (ConnectorUtil.T())
			{
				ConnectorUtil.TS(obj, null);
				req.qs("UsePlatformHTTPClient=true");
			}
			SimpleDbSettings.ApplyConnectionSettings(obj, req);
			string query = obj.AZ("query");
			string nextToken = obj.AZ("nexttoken");
			String maxitems = obj.AZ("maxitems");
			// MaxNumberOfItems is added only when XE reports the input as not empty; likewise the
			// next token at the following check.
			if (!ConnectorUtil.XE(maxitems))
			{
				req.qs("MaxNumberOfItems=" + maxitems);
			}
			if (!ConnectorUtil.XE(nextToken))
			{
				req.qg(nextToken);
			}
			try
			{
				req.qL(query);
				AmazonOperationBase.WriteTransferLog(context, req);
				// An empty held name means no item arrived, so no row is written.
				if (!ConnectorUtil.XE(itemName))
				{
					// With more than one 'id' value, every empty one triggers the 'map:id' and
					// 'id#' outputs; with one or none, only the single value read by GetAttr is
					// checked. For example, an item with no 'id' attribute gets 'id#' set to its
					// own name.
					if (context.AQ().GetAttrCount("id") > 1)
					{
						for (int a = 0; a < context.AQ().GetAttrCount("id"); a++)
						{
							if (ConnectorUtil.XE(context.AQ().GetAttr("id", a)))
							{
								context.fN("map:id", "id");
								context.fN("id#", itemName);
							}
						}
					}
					else
					{
						if (ConnectorUtil.XE(context.AQ().GetAttr("id")))
						{
							context.fN("map:id", "id");
							context.fN("id#", itemName);
						}
					}
					context.fN("meta:itemname", itemName);
					// Only this last row carries the token from u, so a caller pages by passing
					// the final row's meta:nexttoken back as 'nexttoken'.
					context.fN("meta:nexttoken", req.u());
					context.fY("Item " + itemName, null);
				}
			}
			catch (Exception ex)
			{
				AmazonOperationBase.WriteTransferLog(context, req);
				throw new ConnectorException(ex);
			}
		}
		public void OnStatus(int i, string x) { }
		public void OnHeader(string x, string y) { }
		/// <summary>
		/// n is not read. Each name is aliased with Xa; 'map:' plus the alias carries the original
		/// name and the alias plus '#' carries the value. A ResultStateException is swallowed, so
		/// one rejected attribute leaves the rest of the item in place.
		/// </summary>
		public void OnAttribute(string n, string name, string v)
		{
			try
			{
				string alias = ConnectorUtil.Xa(name);
				context.fN("map:" + alias, name);
				context.fN(alias + "#", v);
			}
			catch (ResultStateException) { }
		}
		public void OnElementStart(string nextToken) { }
		/// <summary>
		/// For names X, X, Y: the first X is stored, the second matches and only reassigns, and Y
		/// finishes X's row with an empty meta:nexttoken before Y is stored. The assignment sits
		/// inside the try, so a ResultStateException raised while finishing the previous row skips
		/// it and the old name stays held.
		/// </summary>
		public void OnElementValue(string name)
		{
			try
			{
				if (!ConnectorUtil.XE(itemName) && !name.Equals(itemName))
				{
					if (context.AQ().GetAttrCount("id") > 1)
					{
						for (int a = 0; a < context.AQ().GetAttrCount("id"); a++)
						{
							if (ConnectorUtil.XE(context.AQ().GetAttr("id", a)))
							{
								context.fN("map:id", "id");
								context.fN("id#", itemName);
							}
						}
					}
					else
					{
						if (ConnectorUtil.XE(context.AQ().GetAttr("id")))
						{
							context.fN("map:id", "id");
							context.fN("id#", itemName);
						}
					}
					context.fN("meta:itemname", itemName);
					context.fN("meta:nexttoken", "");
					context.fY("Item " + itemName, null);
				}
				itemName = name;
			}
			catch (ResultStateException) { }
		}
		public void OnElementEnd(string name) { }
		public void OnBinaryData(byte[] data, string kind, string mimeType, string enc, bool[] added) { }
	}
}
