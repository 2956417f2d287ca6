/*
 * Lists the accounts and roles a user may log in with by calling the REST roles endpoint with the
 * user name and password, and emits one row per role. GetUserRolesDescription returns the rsb:info
 * XML with the seven declared outputs. ExecuteUserRoles requires user, password and resturl, sends
 * an authenticated GET through a service client, and loads the JSON reply into a JsonReader; the
 * client is closed afterwards if still open. On failure it tries to read an error message from the
 * response body and folds it into the thrown exception. GetJsonValue reads one path from the
 * shared reader, stripping enclosing quotes and unescaping.
 */
using System;
using System.Data;

namespace NetSuiteConnector {
  #region GetUserRoles
  internal class GetUserRoles : NetSuiteConnectorBase, IConnectorCommand {
    public string GetUserRolesDescription() {
      string retValue = "";
      // Declares the seven per-role output fields, whose values come from the account, role and
      // dataCenterURLs objects of each role entry.
      retValue = @"<rsb:info desc='Gets the user roles and associated accounts and web service urls for a given user and password.'><ns prefix='netsuite' name='http://www.vendor.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name='account_internalid'   desc='The internal id of the account.'/><output name='account_name'         desc='The NetSuite name of the account.'/><output name='role_internalid'      desc='The internal id of the role.'/><output name='role_name'            desc='The NetSuite name for the role.'/><output name='restdomain'           desc='The rest domain on NetSuite.'/><output name='systemdomain'         desc='The system domain on NetSuite.'/><output name='webservicesdomain'    desc='The web services domain on NetSuite.'/></rsb:info>";
      return retValue;
    }

    public void ExecuteUserRoles(ConnectorContext request) {
      // Only user, password and resturl are required: this command neither calls Connect nor uses
      // the Soap client, and talks to the REST endpoint directly.
      this.Context = request;
      RequireSetting("user");
      RequireSetting("password");
      RequireSetting("resturl");

      SoapServiceClient http = CreateServiceClient();
      JsonReader restResponse = new JsonReader();
      string user = request.GetInput("user");
      string password = request.GetInput("password");
      // The header uses the NLAuth scheme with both values inserted as given, e.g. user U and
      // password P give 'NLAuth nlauth_email=U, nlauth_signature=P'.
      string auth = "NLAuth nlauth_email=" + user + ", nlauth_signature=" + password;
      http.AddHeader("Authorization", auth);
      // The outer try exists for its finally block, which closes the client both when the request
      // succeeds and when the catch below throws.
      try {
        string response = "";
        try {
          // The GET targets resturl plus /rest/roles, and its body is parsed into restResponse,
          // which the loop below still reads after the client is closed.
          response = http.Get(request.GetInput("resturl") +"/rest/roles");
          restResponse.Load(response);
        }
        catch (Exception ex) {
          string errorMessage = "";
          try {
            if (!ValueHelper.IsNullOrEmpty(http.GetResponseText())) {
              restResponse.Load(http.GetResponseText());
              errorMessage = GetJsonValue(restResponse, "/json/error/message");
            }
          }
          catch (Exception) {}

          // Without an extracted message, the original message is wrapped in a ConnectorException;
          // with one, both are combined, e.g. 'Bad request\r\n Inner Exception: Invalid login'.
          if (ValueHelper.IsNullOrEmpty(errorMessage))
            throw new ConnectorException(ValueHelper.GetMessage(ex));

          throw ErrorFactory.Create("Core", "{0}\r\n Inner Exception: {1}", ValueHelper.GetMessage(ex), errorMessage);
        }
      }
      finally {
        if (!http.IsClosed())
          http.Close();
      }

      // The child count is read right after selecting /json and before the loop, because each
      // GetJsonValue call moves the reader's selection to a different path.
      restResponse.SelectPath("/json");
      int roleCount = restResponse.GetChildCount();
      for (int i = 0; i < roleCount; i ++) {
        // Array paths here are one-based, so index i maps to [i+1]: the first role (i = 0) reads
        // /json/[1]/account/internalId. All seven fields are added and CommitRow closes the row,
        // giving one row per role.
        request.AddOutput("account_internalId", GetJsonValue(restResponse, "/json/[" + (i+1) + "]/account/internalId"));
        request.AddOutput("account_name", GetJsonValue(restResponse, "/json/[" + (i+1) + "]/account/name"));
        request.AddOutput("role_internalId", GetJsonValue(restResponse, "/json/[" + (i+1) + "]/role/internalId"));
        request.AddOutput("role_name", GetJsonValue(restResponse, "/json/[" + (i+1) + "]/role/name"));
        request.AddOutput("restDomain", GetJsonValue(restResponse, "/json/[" + (i+1) + "]/dataCenterURLs/restDomain"));
        request.AddOutput("systemDomain", GetJsonValue(restResponse, "/json/[" + (i+1) + "]/dataCenterURLs/systemDomain"));        
        request.AddOutput("webservicesDomain", GetJsonValue(restResponse, "/json/[" + (i+1) + "]/dataCenterURLs/webservicesDomain"));
        request.CommitRow();
      }
    }

    /// <summary>
    /// Moves the reader's selection to the given path as a side effect, so after this call the
    /// reader no longer points at any path selected earlier.
    /// </summary>
    string GetJsonValue(JsonReader restResponse, string element) {
      string retValue = "";
      try {
        restResponse.SelectPath(element);
        retValue = restResponse.GetValue();

        // Strips one pair of enclosing double quotes, e.g. "Administrator" becomes Administrator.
        // An empty value fails the first test, so its last-character index is never read.
        if (retValue.IndexOf('"') == 0 && retValue[retValue.Length-1] == '"')
          retValue = StringHelper.Substring(retValue, 1, retValue.Length-1);

        retValue = ValueHelper.Unescape(retValue);
      }
      catch (Exception) {}

      // If SelectPath or GetValue throws, the initial empty string is returned; if only Unescape
      // throws, the quote-stripped text is returned instead.
      return retValue;
    }
  }
  #endregion GetUserRoles
}
