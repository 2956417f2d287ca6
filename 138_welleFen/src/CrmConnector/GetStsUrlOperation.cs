/*
 * Works out the security token service address for the configured organization type and reports it
 * on the context. Execute reads the type through EndpointBuilder.Q and calls S, then picks the
 * address. Two types get the realm lookup result from GetOnlineStsUrl when getOnlineSTS is set,
 * else a fixed address. A third type gets another fixed address, two more get ConnectorBase2.w's
 * result, and any other type throws. The outcome is written through aR, then Ks is called.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace CrmConnector
{
internal class GetStsUrlOperation : ConnectorBase2, IConnector
{
  /// <summary>
  /// Returns the rsb:info text listing the inputs (user, getOnlineSTS, timeout with default 60,
  /// proxy and firewall settings) and the single stsurl output.
  /// </summary>
  public string BuildDescription()
  {
    DescriptionBuilder baVar=new DescriptionBuilder();
    baVar.qD("<rsb:info             desc='Get the address for security token services. This operation is used in Dynamics CRM 2011 with claim-based authentication and Dynamics CRM online version.'>");
    baVar.qD(ConnectorBase.O);
    baVar.qD("<input name='user'    desc='Username to log in with.' source='mscrm2_user' />");
    baVar.qD("<input name='getOnlineSTS' desc='Get the sts url from online service.'/>");
    baVar.qD(ConnectorBase.Q);
    baVar.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
    baVar.qD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
    baVar.qD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
    baVar.qD("");
    baVar.qD("<output name='stsurl'  desc='The address for security token service.' />");

    baVar.qD("</rsb:info>");
    return baVar.ToString();
  }

  /// <summary>
  /// Sends the user name as a form-encoded body through ConnectorBase.t and reads the XML reply
  /// with RowReader. The address is read from /RealmInfo/STSAuthUrl only after a RealmInfo child
  /// named success, in any case, has a value StringUtil.t accepts. Any failure while parsing or
  /// reading gives "", which Execute treats as no address.
  /// </summary>
  private string GetOnlineStsUrl(ConnectorContext baVar) {
    string user = baVar.no(AttributeNames.c);
    // When StringUtil.Na holds for the user, the CoreException from ExceptionFactory.u is thrown
    // before any request.
    if(StringUtil.Na(user)) {
      throw ExceptionFactory.u("CoreException", "The user attribute is null or empty");
    }

    string response = ConnectorBase.t(cpc,null,"https://login.microsoftonline.com/GetUserRealm.srf", "login="+user+"&xml=1","application/x-www-form-urlencoded");
    RowReader myXml = new RowReader();
    myXml.mT(response);
    string stsurl = "";
    try {
      myXml.S("/RealmInfo");
      int np = myXml.Q();
      for(int i = 0;i<np;i++) {
        if(myXml.x(i).ToLower().Equals("success") && StringUtil.t(myXml.r(i).ToLower(),false)) {
          try {
            myXml.S("/RealmInfo/STSAuthUrl");
            stsurl = myXml.w();
          } catch(Exception e) {
            stsurl = "";
          }             
          // The loop stops at the first success entry, even when reading the address from it
          // failed.
          break;
        }
      }
    }

           catch(Exception )
    {
      stsurl = "";
    }
    return stsurl;
  }

  public void Execute(ConnectorContext baVar)
  {
    string orgType = EndpointBuilder.Q(baVar.KR());

    string stsurl = "";
    // S(baVar) runs before the type check, so it also runs for types that then throw.
    S(baVar);

    if(orgType.Equals(AttributeNames.Qw) || orgType.Equals(AttributeNames.QT)) {
      bool getOnlineSTS = StringUtil.t(baVar.no("getOnlineSTS"),false);
      if(getOnlineSTS) {
        stsurl = GetOnlineStsUrl(baVar);
      }

      // A lookup that returned nothing, or getOnlineSTS not set, falls back to the fixed address.
      if(StringUtil.Na(stsurl)) {
        stsurl = "https://login.microsoftonline.com/RST2.srf";
      }
    } else if(orgType.Equals(AttributeNames.Qj)) {
      stsurl = "https://login.live.com/extSTS.srf";
    } else if(orgType.Equals(AttributeNames.Tz) || orgType.Equals(AttributeNames.Qc)) {
      stsurl = ConnectorBase2.w(cpc,ConnectorBase2.E(A));
    } else {
      throw ExceptionFactory.u("GetSTSUrlException",
        "The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based authentication or Dynamics CRM Online."
        );
    }

    // success is "false" when StringUtil.Na holds for the address; otherwise the address is also
    // written under AttributeNames.x.
    if(StringUtil.Na(stsurl)) {
      baVar.aR("success","false");
    } else {
      baVar.aR("success","true");
      baVar.aR(AttributeNames.x,stsurl);
    }
    baVar.Ks();
  }
}

}
