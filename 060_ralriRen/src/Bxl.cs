/*
 * Describes one entity and its columns through the 2011 organization service. NV returns the XML
 * descriptor of the operation. Qh prepares the item with base.x, requires PricingDecimalPrecision
 * and stores it in the static BPd.b, then sends a RetrieveEntity request built by n and passes the
 * response to BPk.w. BPd.b is what the attribute handlers BxA and BxH pass to c when computing
 * scale.
 */
using System ;
using evdefen.util ;
using evdefen.ado ;
namespace ralriRen {
internal class Bxl : BPk , wT{

  public string NV (  ) {
BEA info = new BEA (  ) ;
	info.tD("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>") ;
	// BPd.ciy and BPd.ciz are shared descriptor fragments placed around the operation's own
	// inputs.
	info.tD(BPd.ciy) ;
	info.tD("<input name='entityset'       />") ;
	info.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />") ;

info.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>") ;
info.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>") ;
	info.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>") ;
	info.tD("") ;
	info.tD(BPd.ciz) ;
	info.tD("</rsb:info>") ;
		string result=info.ToString() ;
		return result ;
	}

	public void Qh (BuM item)
	{

		base.x(item);

    string precision = item.bQ(InputNames.O);
		// An empty precision stops the call before any request is sent.
		if(BYn.kj(precision))
		{
			throw Bni.i("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");
		}

		// BPd.b is static, so the value set here stays in effect for later parsing until another
		// call replaces it.
		BPd.b=BYn.kF(precision);

		BPk.w ((BEB)null, item , n(item) );
	}


	protected internal string n (BuM item)
	{
		string requestUrl = ((BPd) this).f + "/XRMServices/2011/Organization.svc";
		// The entity name from the input named by InputNames.c goes through BPd.y and fills {0};
		// string.Format would need any other literal braces in the template doubled, and the
		// template has none.
		string body = string.Format( RetrieveEntityEnvelope , (object)BPd.y(item.bQ(InputNames.c)));

		string result ;
		// When R is set, BPk.x gets the result of BPk.U and the body as separate arguments;
		// otherwise w's result is prepended to the body and the whole is passed to BPd.U.
		if(((BPd) this).R)
		{
			result = BPk.x(((BPd) this).I , requestUrl , BPk.U("Execute", false ), body);
		}
		else
		{
			result = BPd.U(((BPd) this).I ,null, requestUrl , w(item.bQ(InputNames.Q), "Execute", requestUrl, false) + body);
		}

		return result;
	}


 /// <summary>
 /// The template starts at soap:Body and ends with the closing soap:Envelope tag, so something must
 /// supply the opening envelope; in the branch that does not use R, w's result does. It asks for
 /// the entity's attributes by logical name, as if published.
 /// </summary>
 private static String RetrieveEntityEnvelope = "\n  <soap:Body>\n    <Execute\n    xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\"\n    xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:RetrieveEntityRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>EntityFilters</b:key>\n            <b:value i:type=\"c:EntityFilters\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">Attributes</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>RetrieveAsIfPublished</b:key>\n            <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>LogicalName</b:key>\n            <b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{0}</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>MetadataId</b:key>\n            <b:value i:type=\"ser:guid\"  xmlns:ser=\"http://schemas.microsoft.com/2003/10/Serialization/\">00000000-0000-0000-0000-000000000000</b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\"/>\n        <a:RequestName>RetrieveEntity</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>" ;

}
}
