/*
 * Describes one entity and its columns through a DescribeEntity endpoint with a web-prefixed SOAP
 * body, built on BPl. Qh prepares the item, requires PricingDecimalPrecision and stores it in the
 * static BPd.b used by the attribute handlers' scale calculation, then sends the request built by
 * U and passes the response to BPl.o.
 */
using System ;
using evdefen.util ;
using evdefen.ado ;
namespace ralriRen {
internal class Bxw : BPl , wT{

  public string NV (  ) {
BEA info = new BEA (  ) ;
	info.tD("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>") ;
	// The descriptor matches the other describe operation, with BPd.ciy and BPd.ciz as shared
	// fragments.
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
		// A missing precision aborts the call before any request is sent.
		if(BYn.kj(precision))
		{
			throw Bni.i("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");
		}

		// Because BPd.b is static, it keeps this value for later parsing until another call sets
		// it.
		BPd.b=BYn.kF(precision);

		BPl.o((BEB)null, item , U(item) );
	}

	protected internal string U (BuM item)
	{
		// The URL comes from q with the base f and the name DescribeEntity; v's result is
		// prepended to the formatted body before BPd.U receives it.
		string requestUrl = q(f , "DescribeEntity");

		// The form BPd.y gives the entity name fills {0}; the template holds no other braces, so
		// string.Format needs no escaping.
		string body = string.Format( RetrieveEntityEnvelope , (object)BPd.y(item.bQ(InputNames.c)));

		string result = BPd.U(((BPd) this).I ,null, requestUrl , v(item.bQ(InputNames.Q)) + body);
		return result;
	}


 /// <summary>
 /// The template starts at soap:Body and closes soap:Envelope, so it is complete only with v's
 /// result in front. The web prefix must be declared there, because the template never declares it.
 /// </summary>
 private static String RetrieveEntityEnvelope = "\n  <soap:Body>\n      <web:Execute>\n         <web:Request xsi:type=\"web:RetrieveEntityRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <web:MetadataId>00000000-0000-0000-0000-000000000000</web:MetadataId>\n            <web:EntityItems>IncludeAttributes</web:EntityItems>\n            <web:LogicalName>{0}</web:LogicalName>\n            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>\n         </web:Request>\n      </web:Execute>\n   </soap:Body>\n</soap:Envelope>" ;

}
}
