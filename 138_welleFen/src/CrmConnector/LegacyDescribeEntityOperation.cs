/*
 * Describes one entity through the DescribeEntity path. Execute calls S, requires the precision
 * input read via AttributeNames.Y and stores it in the static ConnectorBase.cou. It then sends a
 * RetrieveEntityRequest built from p and hands the response to u. BuildDescription returns the
 * rsb:info text for the operation's inputs and outputs.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CrmConnector
{
internal class LegacyDescribeEntityOperation : ConnectorBaseAlt,IConnector
{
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
    /// p holds only the SOAP body and the closing Envelope tag; SendDescribeEntityRequest prepends
    /// qv's text for the opening part. {0} takes the entity name, and any literal brace added here
    /// would need doubling for string.Format.
    /// </summary>
    static string p = @"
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

  public void Execute(ConnectorContext vz)
  {
    S(vz);
    // The precision check throws DescribeEntityException before any request is sent. The value
    // from StringUtil.NQ goes to ConnectorBase.cou, which the metadata readers pass to h when
    // fixing precision.
    string precisionStr = vz.no(AttributeNames.Y);
    if(StringUtil.Na(precisionStr)) {
      throw ExceptionFactory.u("DescribeEntityException",
        "The PricingDecimalPrecision attribute is null or empty.");
    }
    ConnectorBase.cou = StringUtil.NQ(precisionStr);
    u((SecureMessageBuilder) null,vz,SendDescribeEntityRequest(vz));
  }

  protected internal string SendDescribeEntityRequest(ConnectorContext vz) {
    // The request goes to the path O builds from A and "DescribeEntity"; the entity name from
    // AttributeNames.d passes through ConnectorBase.P before filling {0}.
    string path = O(A, "DescribeEntity");
    string requestXml = string.Format(p,ConnectorBase.P(vz.no(AttributeNames.d)));
    string result = ConnectorBase.y(cpc,(SecureMessageBuilder) null,path, qv(vz.no(AttributeNames.H))+requestXml);
    return result;
  }
}

}
