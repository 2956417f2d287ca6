/*
 * Writes one item's attributes to a SimpleDB domain and reports success. Execute builds a
 * ServiceRequest without a listener and sets the domain. For each 'attrs:*' input it gets a stored
 * name from SimpleDbSettings.LookupParameter and checks whether any 'replace#' input names that
 * attribute. It passes name, value and that flag to n. The item name goes to qt only after every
 * attribute has been handed over, and 'success' is set to 'true' only when qt returns without
 * throwing.
 */
using System;
using System.Data.Odbc;
namespace App.Connectors.Amazon
{
	class SimpleDbPutAttributes
		: IRequestHandler
	{
		public string BuildDefinition()
		{
			return "<rsb:info desc='Puts attributes on a SimpleDb Domain.'>"
					+ AmazonOperationBase.NamespaceXml
					+ "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />"
					+ SimpleDbSettings.RegionInputDefinition
					+ "<input name=itemname        desc='A unique item name for the row.' required=true /><input name=attrs:*         desc='The name/value pairs to add to the row.' required=true /><input name=map:*           desc='The map for the attributes.' /><input name=replace#        desc='A list of attributes that are to be replaced.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=success        desc='A boolean value indicating whether or not the put was successful.' /></rsb:info>";
		}
		public void Execute(ConnectorContext obj)
		{
			ServiceRequest req = new ServiceRequest();
			req.qs("TransferredRequest=On");
			if (ConnectorUtil.T())
			{
				ConnectorUtil.TS(obj, null);
				req.qs("UsePlatformHTTPClient=true");
			}
			SimpleDbSettings.ApplyConnectionSettings(obj, req);
			req.s(obj.AZ("domain"));
			// ListAttrs returns input names such as 'attrs:Color' rather than values; the values
			// are read later with AZ. Both loops below check for null, so a missing group just
			// skips its loop.
			String[] attrs = obj.vZ().ListAttrs("attrs:*");
			String[] maps = obj.vZ().ListAttrs("map:*");
			String[] replace = obj.vZ().ListAttrs("replace#");
			for (int p = 0; attrs != null && p < attrs.Length; p++) 
			{
				bool rep = false;
				// Strips the prefix, so 'attrs:Color' becomes 'Color'; Replace removes every
				// occurrence of 'attrs:' in the name, not only the leading one.
				string name = attrs[p].Replace("attrs:", "");
				// Each 'replace#' input's value is compared with the attribute name ignoring case,
				// so a value 'color' marks 'attrs:Color' for replacement. The loop does not stop
				// at a match; any single match leaves rep true.
				for (int r = 0; replace != null && r < replace.Length; r++)
				{
					if (obj.AZ(replace[r]).ToLower().Equals(name.ToLower()))
					{
						rep = true;
					}
				}
				// LookupParameter gets the stripped name, the list of 'map:*' input names and the
				// context, and its result is the name passed to n. The value is read from the
				// original 'attrs:' input name.
				req.n(SimpleDbSettings.LookupParameter(name, maps, obj), obj.AZ(attrs[p]), rep);
			}
			try
			{
				req.qt(obj.AZ("itemname"));
				AmazonOperationBase.WriteTransferLog(obj, req);
				// Reached only when qt did not throw; on failure no 'success' output is written
				// and the caller gets a ConnectorException instead.
				obj.fN("success", "true");
				obj.fY("Attributes successfully put with ItemName " + obj.AZ("itemname"), null);
			}
			catch (Exception ex)
			{
				AmazonOperationBase.WriteTransferLog(obj, req);
				throw new ConnectorException(ex);
			}
		}
	}
}
