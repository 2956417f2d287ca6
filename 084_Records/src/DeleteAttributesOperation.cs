/*
 * Describes and runs a SimpleDB request that removes named attributes from one item.
 * BuildDescriptor returns the fixed input and output schema. ExecuteDeleteAttributes reads those
 * inputs from the RequestContext and builds a SimpleDbRequest; on success it writes domain,
 * meta:itemname, attrs# and success back into the same context. On any exception the request is
 * passed to Common_Server_Execute once more and the exception is wrapped in OperationException.
 */
using System;

namespace Records
{
	internal class DeleteAttributesOperation : ServiceOperation
	{
		/// <summary>
		/// Holds the context from the most recent ExecuteDeleteAttributes call; the method itself
		/// works through its recInfo parameter.
		/// </summary>
		private RequestContext _recInfo;

		/// <summary>
		/// Returns a constant rsb:info string with SimpleDbSupport.ConnectorType and
		/// RequestHelpers.Category spliced in. The attrs# input is the indexed list that
		/// ExecuteDeleteAttributes reads by position, and the outputs name the options it sets
		/// after a successful call.
		/// </summary>
		public string BuildDescriptor()
		{
			String desc;
			desc = "<rsb:info desc='Deletes the specified attributes from a SimpleDb Domain.'>" +
					  SimpleDbSupport.ConnectorType +

 					  "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" +
					  "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
					  "<input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />" +

					  RequestHelpers.Category +
					  "<input name=itemname        desc='A unique item name for the row.' required=true />" +
					  "<input name=attrs#          desc='The names from the attributes to delete.' required=true />" +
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

					  "<output name=domain         desc='The affected domain.' />" +
					  "<output name=meta:itemname  desc='The affected item.' />" +
					  "<output name=attrs#         desc='The attributes deleted.' />" +
					  "<output name=success        desc='A boolean value indicating whether or not the attribute deletion was successful.' />" +
				"</rsb:info>";

			return desc;
		}

		public void ExecuteDeleteAttributes(RequestContext recInfo)
		{
			_recInfo = recInfo;
			SimpleDbRequest http = new SimpleDbRequest();
			http.SetOtherParam("TransferredRequest=On");

			// Only outside Java, the licensing check runs before any parameters are copied and the
			// request is switched to the platform HTTP client.
			if (ClientSettings.IsJava() == false)
			{
				ClientSettings.CheckLicensingFromSchema(recInfo, null);
				http.SetOtherParam("UsePlatformHTTPClient=true");
			}

			RequestHelpers.Common_Set_Http_Params(recInfo, http);

			http.SetDomain(recInfo.RequestOption("domain"));
			// RecordsetOption returns the number of indexed attrs values, so three values add
			// indexes 0, 1 and 2 in order; with none, no attribute names are queued.
			for (int i = 0; i < recInfo.RecordsetOption("attrs"); i++)
			{
				http.AddAttribute(recInfo.RecordsetOptionByIndex("attrs", i));
			}
			try
			{
				// The item name is given after the attribute names are queued, and
				// Common_Server_Execute then runs the prepared request. The outputs below are set
				// only if neither call throws.
				http.DeleteAttributes(recInfo.RequestOption("itemname"));

				SimpleDbSupport.Common_Server_Execute(recInfo, http);

				recInfo.SetRequestOption("domain", recInfo.RequestOption("domain"));
				recInfo.SetRequestOption("meta:itemname", recInfo.RequestOption("itemname"));

				// Writes attrs# once per input value, in input order, so the outputs echo the
				// names that were sent, not a list returned by the service.
				for (int i = 0; i < recInfo.RecordsetOption("attrs"); i++)
				{
					recInfo.SetRequestOption("attrs#", recInfo.RecordsetOptionByIndex("attrs", i));
				}
				recInfo.SetRequestOption("success", "true");

				recInfo.AddMessage("Attributes successfully deleted for itemname " + recInfo.RequestOption("itemname"), null);
			}
			catch (Exception e)
			{
				// The request goes through Common_Server_Execute again before the original
				// exception is wrapped; if this call throws, its exception reaches the caller
				// instead of the OperationException.
				SimpleDbSupport.Common_Server_Execute(recInfo, http);
				throw new OperationException(e);
			}
		}
	}
}
