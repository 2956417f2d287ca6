/*
 * Implements an operation that lists the account and role pairs a NetSuite user can log in with.
 * QC returns the XML description of the operation's inputs and outputs. eC takes the item holding
 * those inputs, sends the user and password in an NLAuth Authorization header to the roles
 * endpoint under resturl, and parses the JSON reply. Each element of the returned array becomes
 * one output row of account, role and data-center domain values. GetValue reads a single JSON path
 * and turns any failure into an empty string, so a missing field leaves an empty column instead of
 * stopping the loop.
 */
using System;

namespace dno150b {
  internal class kvR : kWg, mk {
    /// <summary>
    /// Describes the operation's inputs, defaults and outputs as an rsb:info XML string; of these
    /// inputs, eC reads only user, password and resturl.
    /// </summary>
    public string QC() {
      string info=
        "<rsb:info desc='Gets the user roles and associated accounts and web service urls for a given user and password.'>"+
          "<ns prefix='netsuite' name='http://www.connector-ns.example/ns?NetsuiteOps/v1/'/>"+
          "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
          "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
          "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
          "<input name='roleid'    desc='The id of the role for the user.' />"+
         "<input name='accountid' desc='The account associated with the user.' />"+
          "<input name='user'      desc='Your netsuite user name.' />" +
          "<input name='password'  desc='Your netsuite password.' />"+
        		"<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
          "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
          "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
          "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
          "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
          "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
          "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
          
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
          "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
          
          "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"+

          "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"+
          "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"+
          "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"+
          "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"+
          "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"+
          "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"+
          "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"+
          "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"+

          "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"+
          "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"+
          "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"+
          "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"+
          "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"+
          
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +

          "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"+
          "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"+
          
          "<output name='account_internalid'   desc='The internal id of the account.'/>" +
          "<output name='account_name'         desc='The NetSuite name of the account.'/>" +
          "<output name='role_internalid'      desc='The internal id of the role.'/>" +
          "<output name='role_name'            desc='The NetSuite name for the role.'/>" +
          "<output name='restdomain'           desc='The rest domain on NetSuite.'/>" +
          "<output name='systemdomain'         desc='The system domain on NetSuite.'/>" +
          "<output name='webservicesdomain'    desc='The web services domain on NetSuite.'/>" +
        "</rsb:info>";
      return info;
    }
    
    public void eC(klN item) {
      // Stored in the inherited field x before the X checks and before F supplies the client.
      x=item;
      
      // X is called for the three inputs the request needs: user and password for the header, and
      // resturl for the address.
      X("user");
      X("password");
      X("resturl");
      
      kvc client=F();
      eq json=new eq();
      
      string user=item.NA("user");
      string password=item.NA("password");
      string auth="NLAuth nlauth_email="+user+", nlauth_signature="+password;
      client.T("Authorization",auth);
      
      try {
        string response="";
        response=client.E(item.NA("resturl")+"/rest/roles");
        json.y(response);
      }
      catch(Exception ex) {
        // On failure, eC tries to read a server error message by parsing client.V() as JSON. Any
        // error in that parse is swallowed, so the original exception is still the one reported.
        string message="";
        
        try {
         if(!kJe.kx(client.V())){
            json.y(client.V());
            message=GetValue(json,"/json/error/message");
          }
        }catch(Exception){
        }
        
        // With no server message, the exception text is thrown in a kJN; otherwise both texts are
        // combined through the matching key in kvB's table.
        if(kJe.kx(message)) throw new kJN(kJe.TP(ex));
        else throw kvB.q("Core","{0}\r\n Inner Exception: {1}",kJe.TP(ex),message);
      }finally {
        // Runs on both success and failure; d is called only when q returns false.
        if (!client.q()) client.d();
      }
      
      // Selects the root, so W then gives the entry count used as the loop bound.
      json.F("/json");
      
      int count=json.W();
      
      for(int i=0; i<count; i++){

        // JSON paths index from 1, hence i+1: the first entry is /json/[1]. The output names are
        // passed exactly as written, for example account_internalId.
        item.QQ("account_internalId",GetValue(json,"/json/["+(i+1)+"]/account/internalId"));
        item.QQ("account_name",GetValue(json,"/json/["+(i+1)+"]/account/name"));
        item.QQ("role_internalId",GetValue(json,"/json/["+(i+1)+"]/role/internalId"));
        item.QQ("role_name",GetValue(json,"/json/["+(i+1)+"]/role/name"));
        item.QQ("restDomain",GetValue(json,"/json/["+(i+1)+"]/dataCenterURLs/restDomain"));
        item.QQ("systemDomain",GetValue(json,"/json/["+(i+1)+"]/dataCenterURLs/systemDomain"));
        item.QQ("webservicesDomain",GetValue(json,"/json/["+(i+1)+"]/dataCenterURLs/webservicesDomain"));
        
        // Called once per array entry, after that entry's seven values are set.
        item.NQ();
      }
    }
   
    /// <summary>
    /// Returns the value at path with one pair of surrounding double quotes removed, then passed
    /// through kJe.TT; for example, the raw value "Admin" (with quotes) becomes Admin. An empty
    /// value skips the quote check because IndexOf returns -1. Any exception, such as a missing
    /// path, leaves the result at the last value assigned, which is "" if J was never reached.
    /// </summary>
    private string GetValue(eq json,string path) {
      string value="";
      try{
        json.F(path);
        value=json.J();
        if(value.IndexOf('"') == 0 && value[value.Length-1] == '"')
          value=kTu.S(value, 1, value.Length-1);
        
        value=kJe.TT(value);
      }catch(Exception){}
      return value;
    }
  }
}
