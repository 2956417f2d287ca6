/*
 * Retrieves the attribute metadata of one entity from the Dynamics CRM 2011 Organization service.
 * Execute calls S, requires the precision input read via AttributeNames.Y and stores it in the
 * static ConnectorBase.cou. It then sends an Execute request built from p and passes the response
 * to ConnectorBase2.S. BuildDescription returns the rsb:info text describing the inputs and
 * output.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CrmConnector
{
  internal class RetrieveEntityOperation : ConnectorBase2, IConnector
{
  /// <summary>
  /// Returns the same input list as LegacyDescribeEntityOperation.BuildDescription, ending with
  /// ConnectorBase.E.
  /// </summary>
  public string BuildDescription()
  {
    DescriptionBuilder baVar=new DescriptionBuilder();
    baVar.qD("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
    baVar.qD(ConnectorBase.H);
    baVar.qD("<input name='entityset'       />");
    baVar.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
    baVar.qD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
    baVar.qD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
    baVar.qD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
    baVar.qD("");
    baVar.qD(ConnectorBase.E);
    baVar.qD("</rsb:info>");
    return baVar.ToString();
  }

    /// <summary>
    /// p holds the body of a RetrieveEntity request, with EntityFilters set to Attributes and
    /// RetrieveAsIfPublished true, plus the closing Envelope tag. The text from r or i in
    /// SendRetrieveEntityRequest accompanies it. {0} receives the entity name, and any literal
    /// brace added here would need doubling for string.Format.
    /// </summary>
    static string p = @"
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

  public void Execute(ConnectorContext vz)
  {
    S(vz);
    string precisionStr = vz.no(AttributeNames.Y);
    if(StringUtil.Na(precisionStr)) {
      throw ExceptionFactory.u("DescribeEntityException",
        "The PricingDecimalPrecision attribute is null or empty.");
    }
    // cou is static and shared, so the value set here is what h receives during later parsing.
    // When StringUtil.Na holds for the input, DescribeEntityException is thrown above before any
    // request.
    ConnectorBase.cou = StringUtil.NQ(precisionStr);
    ConnectorBase2.S((SecureMessageBuilder) null,vz,SendRetrieveEntityRequest(vz));
  }

  protected internal string SendRetrieveEntityRequest(ConnectorContext vz) {
    // The endpoint is A followed by the fixed Organization service path.
    string path = A + "/XRMServices/2011/Organization.svc";
    string requestXml = string.Format(p,ConnectorBase.P(vz.no(AttributeNames.d)));

    string result;

    // When ConnectorBase's c field is set, the body goes to ConnectorBase2.y with r's result for
    // "Execute" and false as a separate argument. Otherwise the text i builds from the
    // AttributeNames.H input, "Execute" and the path is prepended to the body and sent through
    // ConnectorBase.y.
    if(((ConnectorBase)this).c) {
      result =  ConnectorBase2.y(cpc,path,ConnectorBase2.r("Execute",false),requestXml);
    } else {
      result =  ConnectorBase.y(cpc,(SecureMessageBuilder) null,path, i(vz.no(AttributeNames.H),"Execute",path, false)+requestXml);
    }

    return result;
  }
}

}
