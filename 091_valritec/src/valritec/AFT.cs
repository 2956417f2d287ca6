/*
 * Produces a device name and password and checks a device-add reply. fT gets two values from
 * AWB.v("", 24) and hands them with the Amj to AWB.I, then to this.j together with cgq. It reads
 * /DeviceAddResponse/success from the text that comes back and writes success, devicename and
 * devicepassword, followed by one Nb call.
 */
namespace valritec {
	using System;
	using System.Xml.Serialization;
	using System.Xml.Schema;
	using System.Linq;
	using System.Xml.Xsl;
	using EvdeFen.Utilities;
	using EvdeFen.MelmeTro;
	
	internal class AFT : AeV, VV {

		public AFT()
		{
		}

		/// <summary>
		/// The description lists the shared AeV.cgh, AeV.cgf and AeV.cgg blocks before the timeout,
		/// proxy and firewall inputs, and declares the three outputs fT writes.
		/// </summary>
		public string wD()
		{
			AUm oResultBuilder = new AUm();			
			oResultBuilder.gE("<rsb:info                     desc=\'Generate the device name and password which are used for the Windows Live ID authentication on Dynamic CRM online.\'>");
			oResultBuilder.gE(AeV.cgh);
			oResultBuilder.gE(AeV.cgf);
			oResultBuilder.gE(AeV.cgg);
			oResultBuilder.gE("<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />");
			oResultBuilder.gE("<input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' /><input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' /><input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' /><input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' /><input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/>");
			oResultBuilder.gE("<input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' /><input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' /><input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/>");
			oResultBuilder.gE("");
			oResultBuilder.gE("<output name=\'devicename\'     desc=\'The user-defined Windows Live Services Device ID.\' />");
			oResultBuilder.gE("<output name=\'devicepassword\' desc=\'The user-defined Windows Live Services Device Password.\' />");
			oResultBuilder.gE("<output name=\'success\'        desc=\'Whether or not registering is successful.\' />");
			oResultBuilder.gE("</rsb:info>");
			string oInfo = oResultBuilder.ToString();
			return oInfo;
		}

		public void fT(Amj a)
		{
			this.F(a);			
			
			string deviceid = AWB.v("", 24);
			string devicepassword = AWB.v("", 24);

			// The same two values go to AWB.I and this.j and are later written as outputs, so the
			// emitted name and password are the ones given to this.j.
			AWB.I(a, deviceid, devicepassword);		

			string sResponse = this.j(cgq, null, deviceid, devicepassword);
			Vk oXPathInformation = new Vk();
			oXPathInformation.kb(sResponse);

			// Only a value that lowercases to "true" counts, so "TRUE" passes as well. Any
			// exception in this block, including a null from n() reaching ToLower, gives "false".
			try {
				oXPathInformation.kk("/DeviceAddResponse/success");
				string sSuccessResponse = oXPathInformation.n();
				if(sSuccessResponse.ToLower().Equals("true")) {
					a.Mu("success", "true");
				} else {
					a.Mu("success", "false");
				}
			} catch(System.Exception e)
			{
				a.Mu("success", "false");
			}
			// devicename and devicepassword are written whatever the success value, then Nb is
			// called once.
			a.Mu("devicename", deviceid);
			a.Mu("devicepassword", devicepassword);
			a.Nb();
		}
	}
}
