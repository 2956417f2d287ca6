/*
 * Resolves the security token service URL for claim-based or online authentication and returns it
 * as output. fT chooses the source from the value AWB.t derives from inputs.Nu(). For two modes
 * the user realm may be looked up online, with a fixed fallback URL. One mode gets a fixed URL.
 * Two further modes ask AeT.Q for an address derived from p. Every other mode throws. The result
 * is written to the inputs as a success flag plus the URL under AFi.c, followed by inputs.Nb().
 */
using System.Text;
using System;

namespace valritec
{
internal class AFe : AeT, VV
{
	/// <summary>
	/// The description declares the user and getOnlineSTS inputs that GetOnlineStsUrl and fT read,
	/// plus a single stsurl output.
	/// </summary>
	public string wD()
	{
		var sDesc = new StringBuilder();
		sDesc.Append("<rsb:info             desc='Get the address for security token services. This operation is used in Dynamics CRM 2011 with claim-based authentication and Dynamics CRM online version.'>");
		sDesc.Append(AeV.cgh);
		sDesc.Append("<input name='user'    desc='Username to log in with.' source='mscrm2_user' />");
		sDesc.Append("<input name='getOnlineSTS' desc='Get the sts url from online service.'/>");
		sDesc.Append(AeV.g);
		sDesc.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
		sDesc.Append(@"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
		sDesc.Append(@"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
		sDesc.Append("");
		sDesc.Append("<output name='stsurl'  desc='The address for security token service.' />");
		sDesc.Append("</rsb:info>");
		string result = sDesc.ToString();
		return result;
	}


	/// <summary>
	/// Requires a user. Returns the realm's STSAuthUrl, or "" when the realm is not reported as
	/// successful or any parsing step throws.
	/// </summary>
	private string GetOnlineStsUrl(Amj inputs)
	{
		string user = inputs.Vf(AFi.J);
		string str = null;

		if (Any.Rx(user))
			throw AWp.a("CoreException", "The user attribute is null or empty", new object[0]);

		// Posts the form body login=<user>&xml=1 to the public realm lookup, and the reply is
		// loaded into a Vk document.
		str = AeV.h(cgq, null, "https://login.microsoftonline.com/GetUserRealm.srf", "login=" + user + "&xml=1", "application/x-www-form-urlencoded");
		var realmXml = new Vk();
		realmXml.kb(str);
		string stsAuthUrl = "";

		try
		{
			// Walks the RealmInfo entries until it finds one where d(index), lower-cased, is
			// "success" and Any.kg reads Y(index) as true. Only then is the STSAuthUrl read.
			realmXml.kk("/RealmInfo");
			int attrCount = realmXml.c();
            int index = 0;
			while (index < attrCount)
			{
				if (realmXml.d(index).ToLower().Equals("success") && Any.kg(realmXml.Y(index).ToLower(), false))
				{
					try
					{
						realmXml.kk("/RealmInfo/STSAuthUrl");
						stsAuthUrl = realmXml.n();
					}
					catch (System.Exception e)
					{
						stsAuthUrl = "";
					}
					break;
				}
                index++;
			}
		}
		catch (System.Exception e)
		{
			stsAuthUrl = "";
		}

		object str2 = stsAuthUrl;

		return str2 != null ? str2.ToString() : null;
	}


	/// <summary>
	/// AWB.t(inputs.Nu()) is computed before F(inputs) runs, and the branch below is chosen from
	/// that value alone.
	/// </summary>
	public void fT(Amj inputs)
	{
		string str = AWB.t(inputs.Nu());
		string stsUrl = "";
		F(inputs);
        bool getOnlineSts;
		if (str.Equals(AFi.rU) || str.Equals(AFi.rY))
		{
			// The online realm lookup runs only when getOnlineSTS is true according to Any.kg,
			// which defaults to false.
			getOnlineSts = Any.kg(inputs.Vf("getOnlineSTS"), false);
			if (getOnlineSts)
			{
				stsUrl = GetOnlineStsUrl(inputs);
			}
			// An empty lookup result or a skipped lookup falls back to the fixed RST2 endpoint, so
			// these modes always produce a URL.
			if (Any.Rx(stsUrl))
			{
				stsUrl = "https://login.microsoftonline.com/RST2.srf";
			}
		}
		else if (str.Equals(AFi.rq))
		{
			stsUrl = "https://login.live.com/extSTS.srf";
		}
		else
		{
			// Only this branch can leave stsUrl empty, if AeT.Q returns an empty address. That
			// case is reported as success "false", not as an exception.
			if (str.Equals(AFi.Yz) || str.Equals(AFi.rJ))
			{
				stsUrl = AeT.Q(cgq, AeT.k(p));
			}
			else
			{
				throw AWp.a("GetSTSUrlException", "The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based authentication or Dynamics CRM Online.", new object[0]);
			}
		}
		if (Any.Rx(stsUrl))
		{
			inputs.Mu("success", "false");
		}
		else
		{
			inputs.Mu("success", "true");
			inputs.Mu(AFi.c, stsUrl);
		}
		// Runs after the outputs are set, in both the success and failure cases.
		inputs.Nb();
	}


}
}
