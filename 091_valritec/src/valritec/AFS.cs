/*
 * Serves the same entity-describe operation as AFF but builds its request for the AeF service
 * base, using an older web:-prefixed RetrieveEntity body. fT first requires a
 * PricingDecimalPrecision input and stores its parsed value in the static AeV.L, which the
 * metadata parsers later pass to U. G then posts the request, and its response body goes to AeF.v.
 * Unlike AFF, there is no alternate send path.
 */
using System.Text;

namespace valritec
{
internal class AFS : AeF, VV
{
	/// <summary>
	/// The text is identical to AFF's description, so both entity-describe operations present the
	/// same inputs to callers.
	/// </summary>
	public string wD()
	{
		var sDesc = new StringBuilder();
		sDesc.Append(@"<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
        sDesc.Append(AeV.f);
		sDesc.Append("<input name='entityset'       />");
		sDesc.Append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
		sDesc.Append(@"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
		sDesc.Append(@"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
		sDesc.Append("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
		sDesc.Append("");
		sDesc.Append(AeV.w);
		sDesc.Append("</rsb:info>");
		string result = sDesc.ToString();
		return result;
	}


	/// <summary>
	/// The precision check must pass before G sends anything, so an empty value fails the call
	/// without any request.
	/// </summary>
	public void fT(Amj inputs)
	{
		F(inputs);
		string precision = inputs.Vf(AFi.i);
		if (Any.Rx(precision))
		{
			throw AWp.a("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.", new object[0]);
		}
		// Overwrites the static AeV.L that the parsers read, so concurrent calls with different
		// precisions share one value.
		AeV.L = Any.RE(precision);
		AeF.v(null, inputs, G(inputs));
	}


	/// <summary>
	/// Returns the raw response body. The endpoint comes from j applied to p and "DescribeEntity",
	/// not from a fixed path suffix.
	/// </summary>
	protected internal string G(Amj inputs)
	{
		string str = j(p, "DescribeEntity");
		string payload = string.Format(RetrieveEntityTemplate, AeV.v(inputs.Vf(AFi.v)));
		// The header from k, built from the AFi.N input, is prefixed to the payload because the
		// template itself starts at soap:Body.
		string stringResponeBody = AeV.k(cgq, null, str, k(inputs.Vf(AFi.N)) + payload);
		return stringResponeBody;
	}

	/// <summary>
	/// The single {0} is the entity name. It requests IncludeAttributes so that the response
	/// carries column metadata.
	/// </summary>
	private static string RetrieveEntityTemplate = @"
  <soap:Body>
      <web:Execute>
         <web:Request xsi:type=""web:RetrieveEntityRequest"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
            <web:MetadataId>00000000-0000-0000-0000-000000000000</web:MetadataId>
            <web:EntityItems>IncludeAttributes</web:EntityItems>
            <web:LogicalName>{0}</web:LogicalName>
            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>
         </web:Request>
      </web:Execute>
   </soap:Body>
</soap:Envelope>";


}
}
