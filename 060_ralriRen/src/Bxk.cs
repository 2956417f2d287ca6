using System;
using System.Xml.XPath;

namespace ralriRen
{
	class Bxk : BPd, wT
	{

		// This method is meant to override the default INFO that
		// is returned when the user requests INFO from a
		// connector.  
		//
		// This method is totally optional, but it allows you to override
		// the default behavior as depicted by this method.
		public string NV()
		{
			BEA sb = new BEA();
			sb.tD("<rsb:info" + "                     desc='Generate the device name and password which are used for the Windows Live ID authentication on Dynamic CRM online.'>"); //: Place info name and description in this field, and any other <rsb:info> attribute. Do not remove << "... + // >>.

			sb.tD(c); // Always put this "ALIAS.. TEST CONNECTION" stuff from BaseConnector as first  arguments.

			sb.tD(v);


			// Read any properties common to all connections.
			sb.tD(Y);

			sb.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");


			//: Common connection properties are placed via macro.  (various substrings)
			sb.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.' " + " values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.' " + " values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"); //: Do not remove.

			//: Common firewall properties, as above.
			sb.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"); //: Do not remove.


			sb.tD(""); // Leave a space here.

			sb.tD("<output name='devicename'     desc='The user-defined Windows Live Services Device ID.' />");
			sb.tD("<output name='devicepassword' desc='The user-defined Windows Live Services Device Password.' />");

			sb.tD("<output name='success'        desc='Whether or not registering is successful.' />");

			// Info Epilogue.
			sb.tD("</rsb:info>");


			// Part 5.  Format, return and watch for errors.
			string result = sb.ToString();


			return result;
		}


		//' <summary>
		//' Qh generates a device name and password and registers the device.
		//' </summary>
		//' <param name="q">The request object.</param>
		//'  <returns> Nothing.</returns>
		public void Qh(BuM q)
		{
			this.x(q);

			// In this connector, we don't need any input params.  They are specified at the system level.

			// Generate the device name and password.
			string deviceName = Bxn.d("", 24);
			string devicePassword = Bxn.d("", 24);

			// Add to results.
			Bxn.d(q, deviceName, devicePassword);

			// Send the query
			string soapresponse = P(I, null, deviceName, devicePassword);

			Hx myXpath = new Hx();
			myXpath.f(soapresponse);
			try
			{

				// Get the result
				myXpath.e("/DeviceAddResponse/success");
				string sResult = myXpath.A();
				if (sResult.ToLower().Equals("true") == true)
				{
					q.mu("success", "true");
				}
				else
				{
					q.mu("success", "false");
				}
			}
			catch (System.Exception)
			{
				q.mu("success", "false");
			}

			// Done.
			q.mu("devicename", deviceName);
			q.mu("devicepassword", devicePassword);

			q.YG();
		}


	}
}
