/*
 * Exposes a generic delete action for records of a named object type in a remote account, plugged
 * into the connector framework through the IOperation contract. GetDescription publishes the
 * action's metadata: its inputs for login or session, proxy, firewall and certificate settings,
 * the target object name and record ids, and the id and success outputs. Execute checks the
 * caller's inputs, stores the context on the instance, and then hands the work to ExecuteOperation
 * with the verb "delete".
 */
using System;
using System.IO;

using System.Resources;
using System.Security;

using System.Security.Cryptography;

using System.Threading;

namespace Interop {
  /// <summary>
  /// Relies on ConnectorOperationBase for CommonInfo and ExecuteOperation, and adds only the input
  /// checks and the metadata for this verb.
  /// </summary>
  internal class DeleteOperation : ConnectorOperationBase,IOperation {
    public string GetDescription(){
      // The metadata is kept as one literal whose rsb:info element is opened here but left
      // unclosed, so the shared inputs can follow it. The id# input is repeatable, and its text
      // caps a call at 200 ids, while Execute checks only that at least one is present.
      string description="<rsb:info desc='Generic delete operation applicable to all objects in your Salesforce account.'><ns prefix='sf' name='http://www.connector.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname' desc='Name of the object to be updated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='id#' desc='The Salesforce entry ID. Up to 200 may be entered.'/><output name='id' desc='ID of the object deleted.' /><input name='throwsoaperrors' desc='Boolean indicating if soap errors should be checked for and thrown. It is best to set this to false when multiple entities are deleted since some may be inserted without error and some may error.' values='true,false'/><input name='allornone' desc='An optional header indicating if you would like all items in the request to fail if even one fails.' default='false'/><output name='success' desc='True if the object was deleted, false otherwise.' />";
      // CommonInfo is appended before the closing tag so that the inputs common to every operation
      // land inside the same info element. Appending it after the tag would give a malformed
      // block.
      return description+ConnectorOperationBase.CommonInfo+"</rsb:info>";
    }
    public void Execute(IConnectorContext context){
      // The check variable is reused for each guard and holds the passing condition, so negating
      // it selects the failure branch. Here Validate runs only when ShouldValidate returns true.
      bool check=!ConnectorUtil.ShouldValidate();
      if(!check){
        ConnectorUtil.Validate(context,null);
      }
      // A missing or empty objectname is rejected before any remote work starts. It is reported as
      // a SOAP fault of type QueryException with an empty argument array.
      check=!ConnectorUtil.IsEmpty(context.GetInput("objectname"));
      if(!check){
        throw SoapFaultFactory.Create("QueryException","The 'objectname' input attribute must be specified." ,new object[]{});
      }
      // GetInputCount counts the supplied id values, so a call with no ids fails here. Two
      // supplied ids give a count of two and pass, and no upper limit is checked at this point.
      check=context.GetInputCount("id")>=1;
      if(!check){
        throw SoapFaultFactory.Create("QueryException","The 'id' input attribute must be specified." ,new object[]{});
      }
			
			// The context is stored on the instance before the delete runs, so any member that
			// reads Context during ExecuteOperation sees this request's inputs.
			Context = context;
      // The verb and the object name are the only values passed explicitly. The ids and the
      // connection inputs are not passed as arguments and remain available through the context.
      this.ExecuteOperation(context,"delete",context.GetInput("objectname"));
    }  } }
