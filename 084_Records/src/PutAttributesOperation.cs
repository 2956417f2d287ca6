/*
 * Describes and runs a SimpleDB put of attribute name/value pairs onto one item.
 * ExecutePutAttributes collects the names of every attrs:*, map:* and replace# input. Each attrs:
 * input becomes one queued attribute, with its name mapped through the map: inputs and a replace
 * flag; then the put is sent and success reported. Failures go through Common_Server_Execute again
 * and are rethrown as OperationException.
 */
using System;

namespace Records
{
	internal class PutAttributesOperation : ServiceOperation
	{
		public string BuildDescriptor()
		{
			string desc;
			desc = "<rsb:info desc='Puts attributes on a SimpleDb Domain.'>" +
					  SimpleDbSupport.ConnectorType +

 					  "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" +
					  "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
					  "<input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />" +

					  RequestHelpers.Category +
					  "<input name=itemname        desc='A unique item name for the row.' required=true />" +
					  "<input name=attrs:*         desc='The name/value pairs to add to the row.' required=true />" +
					  "<input name=map:*           desc='The map for the attributes.' />" +
					  "<input name=replace#        desc='A list of attributes that are to be replaced.' />" +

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

					  "<output name=success        desc='A boolean value indicating whether or not the put was successful.' />" +
				"</rsb:info>";


			return desc;
		}


		public void ExecutePutAttributes(RequestContext recInfo)
		{
			SimpleDbRequest http = new SimpleDbRequest();
			http.SetOtherParam("TransferredRequest=On");

			if (ClientSettings.IsJava() == false)
			{
				ClientSettings.CheckLicensingFromSchema(recInfo, null);
				http.SetOtherParam("UsePlatformHTTPClient=true");
			}

			RequestHelpers.Common_Set_Http_Params(recInfo, http);

			http.SetDomain(recInfo.RequestOption("domain"));
			// FindPseudoOptions returns input names, not values, and values are read back with
			// RequestOption. A null attrs or replace result is treated like an empty list by the
			// loops below.
			string[] attrs = recInfo.GetInputs().FindPseudoOptions("attrs:*");
			string[] maps = recInfo.GetInputs().FindPseudoOptions("map:*");
			string[] replace = recInfo.GetInputs().FindPseudoOptions("replace#");

			for (int i = 0; attrs != null && i < attrs.Length; i++)
			{
				var flag = false;
				// Strips the attrs: prefix to get the attribute name, e.g. attrs:color gives
				// color.
				var curAttribName = attrs[i].Replace("attrs:", "");
				// The flag becomes true if any replace# value names this attribute, compared
				// case-insensitively. Scanning continues after a match, but the flag never resets.
				// With replace#1 set to Color, attribute color is sent with replace on.
				for (int j = 0; replace != null && j < replace.Length; j++)
				{
					if (recInfo.RequestOption(replace[j]).ToLower().Equals(curAttribName.ToLower()))
					{
						flag = true;
					}
				}
				// The name is mapped through the map: inputs before queuing, while the value still
				// comes from the original attrs: input name.
				http.AddAttribute(RequestHelpers.MapToName(curAttribName, maps, recInfo), recInfo.RequestOption(attrs[i]), flag);
			}

			// All attributes are queued before the try, so an exception while reading inputs or
			// mapping names escapes without the OperationException wrapping.
			try
			{
				http.PutAttributes(recInfo.RequestOption("itemname"));

				SimpleDbSupport.Common_Server_Execute(recInfo, http);

				// Set only when both the put and Common_Server_Execute return normally.
				recInfo.SetRequestOption("success", "true");

				recInfo.AddMessage("Attributes successfully put with ItemName " + recInfo.RequestOption("itemname"), null);
			}
			catch (Exception e)
			{
				// The queued request is executed once more before wrapping, and an exception here
				// supersedes the original.
				SimpleDbSupport.Common_Server_Execute(recInfo, http);
				throw new OperationException(e);
			}

		}
	}

}
