/*
 * Describes and runs an operation that fetches one entity's column metadata over the
 * Organization.svc SOAP endpoint. wD returns the operation's rsb:info description. fT first
 * requires a PricingDecimalPrecision input and stores it in the static AeV.L, which AFW and AFx
 * pass to U when they size Money, Decimal and floating-point columns. So fT must run before any
 * response parsing that relies on AeV.L. W then posts a RetrieveEntity request and hands the raw
 * response body to AeT.c.
 */
using System.Text;

namespace valritec
{
internal class AFF : AeT, VV
{
	/// <summary>
	/// Builds the description by appending fixed input markup between the shared AeV.f and AeV.w
	/// fragments, so only the strings written here differ from other operations that use those
	/// fragments.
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
	/// F(inputs) runs before anything is read, and W's request is sent only after the precision
	/// check passes. A missing precision therefore fails the call before any network traffic.
	/// </summary>
	public void fT(Amj inputs)
	{
		F(inputs);
		string precision = inputs.Vf(AFi.i);
		if (Any.Rx(precision))
		{
			throw AWp.a("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.", new object[0]);
		}
		// AeV.L is static, so the value set by the latest call is the one later parsers read.
		AeV.L = Any.RE(precision);
		AeT.c(null, inputs, W(inputs));
	}


	/// <summary>
	/// Returns the raw SOAP response body as a string, without parsing it.
	/// </summary>
	protected internal string W(Amj inputs)
	{
		string str = p + "/XRMServices/2011/Organization.svc";
		// The entity name from AFi.v passes through AeV.v before it replaces {0}, the template's
		// only placeholder.
		string payload = string.Format(RetrieveEntityTemplate, AeV.v(inputs.Vf(AFi.v)));
		string stringResponeBody;
        // When T is set, the Execute header from AeT.m goes to AeT.G as a separate argument.
        // Otherwise the header from v(...) is joined in front of the payload and the whole string
        // goes to AeV.k.
        if (T)
        {
            stringResponeBody = AeT.G(cgq, str, AeT.m("Execute", false), payload);
        }
        else
        {
            stringResponeBody = AeV.k(cgq, null, str, v(inputs.Vf(AFi.N), "Execute", str, false) + payload);
        }
		return stringResponeBody;
	}

	/// <summary>
	/// Starts at soap:Body but ends with the closing soap:Envelope tag, so whichever header is
	/// prefixed must open the envelope. It asks for the entity with attribute metadata, as if
	/// published.
	/// </summary>
	private static string RetrieveEntityTemplate = @"
  <soap:Body>
    <Execute
    xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services""
    xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <request i:type=""a:RetrieveEntityRequest"" xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts"">
        <a:Parameters xmlns:b=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
          <a:KeyValuePairOfstringanyType>
            <b:key>EntityFilters</b:key>
            <b:value i:type=""c:EntityFilters"" xmlns:c=""http://schemas.microsoft.com/xrm/2011/Metadata"">Attributes</b:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <b:key>RetrieveAsIfPublished</b:key>
            <b:value i:type=""c:boolean"" xmlns:c=""http://www.w3.org/2001/XMLSchema"">true</b:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <b:key>LogicalName</b:key>
            <b:value i:type=""c:string"" xmlns:c=""http://www.w3.org/2001/XMLSchema"">{0}</b:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <b:key>MetadataId</b:key>
            <b:value i:type=""ser:guid""  xmlns:ser=""http://schemas.microsoft.com/2003/10/Serialization/"">00000000-0000-0000-0000-000000000000</b:value>
          </a:KeyValuePairOfstringanyType>
        </a:Parameters>
        <a:RequestId i:nil=""true""/>
        <a:RequestName>RetrieveEntity</a:RequestName>
      </request>
    </Execute>
  </soap:Body>
</soap:Envelope>";


}
}
