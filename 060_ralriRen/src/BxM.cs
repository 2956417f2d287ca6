/*
 * Reports the security token service address for the configured authentication mode. NV returns
 * the XML descriptor of the operation's inputs and output. Qh runs the operation: after base.x
 * prepares the item, it chooses a fixed or looked-up URL by mode, writes success and the URL to
 * the item, and calls YG. In online mode with getOnlineSTS set, GetOnlineStsUrl asks the realm
 * service for the user's STS and returns "" on any failure, which Qh replaces with the default
 * online address.
 */
using System ;
using evdefen.util ;
using evdefen.ado ;
namespace ralriRen {
internal class BxM : BPk , wT{

  public string NV (  ) {
BEA info = new BEA (  ) ;
	// The descriptor is one concatenated string; BPd.c and BPd.L are shared fragments spliced
	// between the inputs.
	info.tD("<rsb:info             desc='Get the address for security token services. This operation is used in Dynamics CRM 2011 with claim-based authentication and Dynamics CRM online version.'>") ;
	info.tD(BPd.c) ;
	info.tD("<input name='user'    desc='Username to log in with.' source='mscrm2_user' />") ;
	info.tD("<input name='getOnlineSTS' desc='Get the sts url from online service.'/>") ;
	info.tD(BPd.L) ;
	info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />") ;

info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>") ;
info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>") ;
	info.tD("") ;
	info.tD("<output name='stsurl'  desc='The address for security token service.' />") ;
	info.tD("</rsb:info>") ;
		string result=info.ToString() ;
		return result ;
	}

	private string GetOnlineStsUrl (BuM item)
	{
		// No request is sent without a user.
		string user = item.bQ(InputNames.A);
		if(BYn.kj(user))
		{
			throw Bni.i("CoreException", "The user attribute is null or empty");
		}

        // The user is escaped with Uri.EscapeDataString, so "a b" is sent as login=a%20b&xml=1.
        string response = BPd.T(((BPd) this).I,(Bxi)null, "https://login.microsoftonline.com/GetUserRealm.srf", "login="+Uri.EscapeDataString(user)+"&xml=1", "application/x-www-form-urlencoded");

        Hx parser=new Hx();
		parser.f(response);
		string stsUrl="";

		try
		{
			parser.e("/RealmInfo");
			int count=parser.L();
			// Looks for an index whose g is "success" and whose H passes BYn.Sr; the first hit
			// ends the loop whether or not STSAuthUrl can be read.
			for(int index=0;index<count;index++)
			{
				if(parser.g(index).ToLower().Equals("success") && BYn.Sr(parser.H(index).ToLower(), false))
				{
					try
					{
						parser.e("/RealmInfo/STSAuthUrl");
						stsUrl = parser.A();
					}
					catch(Exception ex)
					{
						stsUrl="";
					}
					break;
				}
			}
		}
		catch(Exception ex)
		{
			// Any parsing failure yields "", which the caller treats as not found.
			stsUrl="";
		}

		string result=stsUrl;

		return result;
	}

	public void Qh (BuM item)
	{
		string mode = Bxn.q(item.Yu() );
		string format = "";
		base.x(item);
		if(mode.Equals(InputNames.mv) || mode.Equals(InputNames.mW))//Online mode
		{
			bool sts= BYn.Sr(item.bQ("getOnlineSTS"), false );
			if(sts)
			{
				format = GetOnlineStsUrl(item);
			}

			// Online mode falls back to the default address when the lookup is off or returns "".
			if(BYn.kj(format))
			{
				format="https://login.microsoftonline.com/RST2.srf";
			}
		}
		else if(mode.Equals(InputNames.mx))//Live mode
		{
			format = "https://login.live.com/extSTS.srf";
		}
		else if(mode.Equals(InputNames.WZ) || mode.Equals(InputNames.mA))
		{
			format=BPk.P(((BPd) this).I , BPk.k(((BPd) this).f) );
		}
		else
		{
			throw Bni.i("GetSTSUrlException", "The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based authentication or Dynamics CRM Online.");
		}

		// Only the BPk.P branch can leave format empty; in that case success is "false" and no URL
		// output is written.
		if(BYn.kj( format))
		{
			item.mu("success","false");
		}
		else
		{
			item.mu("success", "true");
			item.mu(InputNames.r, format );
		}

		item.YG(  ) ;
	}



}
}
