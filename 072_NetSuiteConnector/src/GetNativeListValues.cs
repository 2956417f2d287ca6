/*
 * Reports the enumeration values of one schema type chosen by the 'type' input.
 * GetNativeListDescription returns the rsb:info XML that declares the accepted inputs and the
 * single 'value' output. ExecuteNativeList does the work: it stores the request as Context,
 * initializes metadata, and builds a SchemaImporter from the version and sandbox inputs. It then
 * walks that importer's map of type definitions. Only the first entry whose qualifier matches the
 * requested type, ignoring case, is used, and each of its items becomes one committed output row;
 * with no match the command produces no rows.
 */
using System;

namespace NetSuiteConnector {
  #region GetNativeListValues
  internal class GetNativeListValues : NetSuiteConnectorBase, IConnectorCommand {
    public string GetNativeListDescription() {
      string retValue = "";
      // Each accepted input is declared with its default, for example version defaults to 2013_1
      // and is marked required. The base class's OutputSpec text is inserted just before the
      // closing rsb:info tag.
      retValue = "<rsb:info desc='Describes the native lists in NetSuite. This will only return default table names and columns defined in the xsd schema files.'><ns prefix='netsuite' name='http://www.vendor.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='type'             desc='Specifies the type to return results for.' required='true' /><input name='netsuitemetadatafolder'    desc='A directory where the schema files (xsd) files are located. If no files are found in the directory, they will be downloaded and saved here.' /><input name='exceptiononfilewrite'  desc='A boolean indicating if exceptions when trying to write the files should be thrown.' default='true' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='value'           desc='The value in the enumeration for the simple type.' />" + OutputSpec + "</rsb:info>";
      return retValue;
    }

    public void ExecuteNativeList(ConnectorContext request) {
      // Assigned first because the sandbox flag below is read through Context rather than through
      // request, so this must precede the SchemaImporter construction.
      this.Context = request;
      InitializeMetadata(request);

      // ToBoolean is given false as its fallback, which matches the declared default of the
      // usesandbox input.
      SchemaImporter netSuite = new SchemaImporter(request, request.GetInput("version"), ValueHelper.ToBoolean(Context.GetInput("usesandbox"), false));
      // The returned map is keyed by string and holds ConfigNode values, as the casts in the loop
      // below expect.
      ColumnMap types = netSuite.GetPortUrl();

      // The shared TypeDefinitionLock is held only while the key enumeration is obtained. The
      // Enter/Exit pair sits in try/finally, so the lock is released even if GetKeys throws. The
      // walk over the keys and the Get lookups after that run without the lock.
      string syncRoot = SchemaImporter.TypeDefinitionLock;
      IEnumerator2 schemas = null;
      System.Threading.Monitor.Enter(syncRoot);
      try {
        schemas = types.GetKeys();
      }
      finally {
        System.Threading.Monitor.Exit(syncRoot);
      }

      // Lowercased once so the comparison in the loop ignores case, e.g. input 'ItemType' matches
      // a qualifier 'itemtype' or 'ITEMTYPE'. If GetInput returns null here, ToLower throws.
      string type = request.GetInput("type").ToLower();

      for(;schemas.HasMoreElements();) {
        string key = (string)schemas.NextElement();
        // Keys are cast to string and values to ConfigNode; an entry of any other runtime type
        // raises InvalidCastException.
        ConfigNode schema = (ConfigNode)types.Get((string)key);
        
        if (schema.Qualifier.ToLower().Equals(type)) {
          // The matching node is cast further to PayloadHolder to reach its Items, so a match that
          // is not a PayloadHolder throws InvalidCastException.
          PayloadHolder simpleSchema = (PayloadHolder)schema;
          // Each item yields one row: it is added under 'value' and CommitRow closes that row, so
          // a type with three items gives three rows and one with no items gives none.
          for(int xx = 0; xx < simpleSchema.Items.Count(); xx ++) {
            request.AddOutput("value", (string)simpleSchema.Items.Get(xx));
            request.CommitRow();
          }

          // Stops after the first match, so later entries with the same qualifier are never read.
          break;
        }
      }
    }
  }
  #endregion GetNativeListValues
}
