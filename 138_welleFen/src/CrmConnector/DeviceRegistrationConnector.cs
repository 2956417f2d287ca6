/*
 * Generates a random device name and password, stores them through EndpointBuilder, registers them
 * over the connector's transport and reports the outcome as a single output row. GetDescription
 * only returns the XML that describes the connector's inputs and outputs. Run must call Initialize
 * before anything else, because RegisterDevice uses the Transport that Initialize prepares. The
 * response is read as XML, and any failure to read its success flag counts as a failed
 * registration rather than an error.
 */
namespace CrmConnector
{
	using System;
	using System.Xml.XPath;

	class DeviceRegistrationConnector : ConnectorBase, IConnector
	{

		public DeviceRegistrationConnector()
		{
		}

		public string GetDescription()
		{
			DescriptionBuilder buf=new DescriptionBuilder();
			// The mirorel:info element opened here is closed by the last Append, so every input
			// and output description must be appended between the two.
			buf.Append("<mirorel:info                     desc='Generate the device name and password which are used for the Windows Live ID authentication on Dynamic CRM online.'>");
			
			buf.Append(   ConnectorBase.UserInputInfo);
			buf.Append(   ConnectorBase.PasswordInputInfo);
			buf.Append(   ConnectorBase.UrlInputInfo);

			buf.Append("<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />");
			buf.Append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			buf.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
		
			buf.Append("");
			buf.Append("<output name=\'devicename\'     desc=\'The user-defined Windows Live Services Device ID.' />");
			buf.Append("<output name=\'devicepassword\' desc=\'The user-defined Windows Live Services Device Password.' />");
			buf.Append("<output name=\'success\'        desc=\'Whether or not registering is successful.' />");
			buf.Append("</mirorel:info>");
			
			string info=buf.ToString();
			return info;
		}
		
		public void Run(ConnectorContext formatterx)
		{
			this.Initialize(formatterx);
			
			// The user name and the password are each made by a separate GenerateCredential call
			// with an empty first argument and 24, so the two values are produced independently.
			string userName=EndpointBuilder.GenerateCredential("",24);
			string password=EndpointBuilder.GenerateCredential("",24);
			
			// The credentials are saved before the registration call, so they are already stored
			// even if RegisterDevice throws.
			EndpointBuilder.SaveDeviceCredentials(formatterx, userName, password);
			
			string response=this.RegisterDevice(this.Transport,null,userName,password);

			RowReader tempDoc=new RowReader();
			tempDoc.Parse(response);
			
			try
			{
				// The flag is compared after ToLower, so "True" and "TRUE" both count as success;
				// any other text, including an empty value, gives "false".
				tempDoc.SelectNode("/DeviceAddResponse/success");
				string tempString=tempDoc.GetValue();
				if (tempString.ToLower().Equals("true"))
				{
					formatterx.AddOutput("success","true");
				}
				else
				{
					formatterx.AddOutput("success","false");
				}
			}
			catch (Exception)
			{
				// A missing success node or an unreadable value ends up here, so the connector
				// still reports success as "false" instead of failing the run.
				formatterx.AddOutput("success","false");
			}
			
			// The generated name and password are output whatever the registration result was, so
			// the caller receives them even when success is "false".
			formatterx.AddOutput("devicename", userName);
			formatterx.AddOutput("devicepassword", password);
			
			// One PushRow emits the single result row holding success, devicename and
			// devicepassword.
			formatterx.PushRow();
			
		}
	}
}
