/*
 * Fetches one SimpleDB item by name and emits it as one result row. Execute builds a
 * ServiceRequest with this object as its listener, applies the shared connection settings, and
 * passes the domain to s and then the item name to qN. While qN runs, OnAttribute gives each
 * attribute to the context through fN and sets found. Execute checks found right after qN returns,
 * and only then adds meta:itemname and calls fY. Failures are logged and rethrown as
 * ConnectorException.
 */
using System;
using System.Data.Odbc;
namespace App.Connectors.Amazon
{
	class SimpleDbGetItem
		: IRequestHandler, IResultListener
	{
		/// <summary>
		/// Assigned at the start of Execute and read by OnAttribute, so it has to be set before any
		/// callback runs.
		/// </summary>
		ConnectorContext context = null;
		/// <summary>
		/// Set to true only by OnAttribute and read once in Execute after qN; nothing sets it back
		/// to false.
		/// </summary>
		bool found = false;
		/// <summary>
		/// The wildcard output '*' is there because the emitted names depend on the item's
		/// attributes.
		/// </summary>
		public string BuildDefinition()
		{
			return "<rsb:info desc='Retrieves a single item, and all of it&apos;s attributes from a SimpleDB Domain.'>"
					+ AmazonOperationBase.NamespaceXml
					+ "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />"
					+ SimpleDbSettings.RegionInputDefinition
					+ "<input name=itemname        desc='The name of the item to retrieve.' required=true /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=meta:itemname  desc='The name of the item.' /><output name=*              desc='Output varies depending on item attributes.' /></rsb:info>";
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
			req.s(context.AZ("domain"));
			try
			{
				// The listener callbacks run inside this call, which is why found can be tested on
				// the next lines.
				req.qN(obj.AZ("itemname"));
				AmazonOperationBase.WriteTransferLog(context, req);
				// An item with no attributes produces no row, so a name that matches nothing gives
				// an empty result rather than an exception.
				if (found)
				{
					context.fN("meta:itemname", obj.AZ("itemname"));
					context.fY("Item " + obj.AZ("itemname"), null);
				}
			}
			catch (Exception ex)
			{
				// Logs whatever was exchanged before the failure, then wraps the original
				// exception so the caller sees a ConnectorException.
				AmazonOperationBase.WriteTransferLog(obj, req);
				throw new ConnectorException(ex);
			}
		}
		public void OnStatus(int i, string x) { }
		public void OnHeader(string x, string y) { }
		/// <summary>
		/// n is not read; d is the attribute name and v its value. The Xa alias plus '#' is paired
		/// with the value, and 'map:' plus the alias is paired with the original name d. found is
		/// set before either fN call, so it stays true even when a ResultStateException is
		/// swallowed here.
		/// </summary>
		public void OnAttribute(string n, string d, string v)
		{
			try
			{
				found = true;
				string name = ConnectorUtil.Xa(d);
				context.fN(name + "#", v);
				context.fN("map:" + name, d);
			}
			catch (ResultStateException) { }
		}
		public void OnElementStart(string nextToken) { }
		public void OnElementValue(string name) { }
		public void OnElementEnd(string name) { }
		public void OnBinaryData(byte[] data, string kind, string mimeType, string enc, bool[] added) { }
	}
}
