/*
 * Runs a Twitter OAuth flow and returns its token. Authenticate requires the client id and secret
 * and an authmode of APP or WEB, configures a TwitterAuthenticator and passes it to AuthFlow.j.
 * There are three paths: app-only client credentials, APP mode with an optional callback url, or
 * WEB mode with a given auth token. Afterwards it writes access_token and secret_key from the
 * authenticator as one row, and GetDescription lists the accepted inputs and outputs.
 */
using System;
using System.IO;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;

namespace TwitterConnector
{
  internal class AuthenticateProcedure : CommandBase
  {
    /// <summary>
    /// Combines the shared user, password, connection and auth output schemas with the
    /// OAuth-specific input tags.
    /// </summary>
    public string GetDescription()
    {
      StringBuilderList inputXmlSb = new StringBuilderList();
      inputXmlSb.Cn("<rsb:info desc='Authenticate to Twitter service. Gets the XAuth Token and Secret key associated with the User and Password provided.'>");
      inputXmlSb.Cn(TwitterOperationBase.UserInputSchema);
      inputXmlSb.Cn(TwitterOperationBase.PasswordInputSchema);
      inputXmlSb.Cn("<input name='callbackurl' desc='The url Twitter should return to after going through the authorization prompt'/>");
      inputXmlSb.Cn("<input name='verifier' desc='The verifier code. Only available for OAUTH v1.0.'/>");
      inputXmlSb.Cn("<input name='authtoken' desc='The request token. Only available for OAUTH v1.0.'/>");
      inputXmlSb.Cn("<input name='secret_key' desc='The request token secret. Only available for OAUTH v1.0.'/>");
      inputXmlSb.Cn("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
      inputXmlSb.Cn("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");
      inputXmlSb.Cn("<input name='authmode' desc='Enter either APP or WEB. The mode to get auth request. If you choose the App mode, you do not need specify the verifier, token, secret_key both. It will launch your browser and auth your account. Only available for OAUTH v1.0.' def='APP'/>");
      inputXmlSb.Cn("<input name='use_app_only_authentication' desc='Boolean indicating if you retrieving a token for an Application Only Login.' default='false'/>");
      inputXmlSb.Cn(TwitterOperationBase.ConnectionInputSchema);
      inputXmlSb.Cn(TwitterOperationBase.AuthOutputSchema);
      inputXmlSb.Cn("</rsb:info>");

      String infoXML = inputXmlSb.ToString();
      
      return infoXML;
    }
    
    public void Authenticate(OperationContext obj_Context)
    {     
      TwitterAuthenticator obj_OAuth = new TwitterAuthenticator(obj_Context);
      if (StringUtil.Pl(obj_Context.Gr("oauth_client_id")) || StringUtil.Pl(obj_Context.Gr("oauth_client_secret")))
      {
        throw TwitterErrors.Create("Auth", "The OAuthClientId and OAuthClientSecret connection properties must be specified.");
      } 
      String authmode = StringUtil.TX(obj_Context.Gr("authmode"), "Web").ToUpper();
      // ToUpper is applied first, so app or web in any letter case passes this check.
      if (!authmode.Equals("APP") && !authmode.Equals("WEB"))
      {
          throw TwitterErrors.Create("Auth", "Invalid AuthMode. Set AuthMode to 'Web' or 'App'.");
      }

      obj_OAuth.SetSuccessMessage("Twitter Authorization Successful!");
      obj_OAuth.SetFailureMessage("Twitter Authorization Failed!");
      
      // if use App only auth, ignore everything else and just build a token
      if (StringUtil.TF(obj_Context.Gr("use_app_only_authentication"), false))
      {
        obj_OAuth.SetApiVersion("2.0");
        obj_OAuth.SetCursor("https://api.twitter.com/oauth2/token");

        // grant_type is added to the authenticator's current parameters, which are then set back
        // on it.
        ConnectionPropertySet obj_Param = obj_OAuth.GetParameters();     
        obj_Param.l("grant_type", "client_credentials"); 
        obj_OAuth.SetParameters(obj_Param);
        obj_OAuth.SetAuthHeader("client");
        AuthFlow.j((OAuthSettings)obj_OAuth, obj_Context, true, 0);
      }
      else
      {     
        if (authmode.Equals("APP"))
        {
          // In APP mode the callback url travels through SetUserName, with an empty string when
          // none was given, and AuthFlow.j is called with 1 instead of 0.
          if (!StringUtil.Pl(obj_Context.Gr("callbackurl")))
          {
            obj_OAuth.SetUserName(obj_Context.Gr("callbackurl"));
          }
          else
          {
            obj_OAuth.SetUserName("");
          }
          
          AuthFlow.j((OAuthSettings)obj_OAuth, obj_Context, true, 1);
        }
        else
        {
          // WEB mode rejects a call with no auth token and neither user nor password; otherwise
          // the token goes in through SetPassword before AuthFlow.j runs.
          if (StringUtil.Pl(obj_Context.Gr("authtoken")))
          {
            if (StringUtil.Pl(obj_Context.Gr("user")) && StringUtil.Pl(obj_Context.Gr("password")))
            {
              throw TwitterErrors.Create("Auth", "Either user/password or oauth access token/secret must be specified.");
            }
          }
          
          obj_OAuth.SetPassword(obj_Context.Gr("authtoken"));
          AuthFlow.j((OAuthSettings)obj_OAuth, obj_Context, true, 0);
        }
      }

      // The access token is GetPassword, run through StringUtil.PD when the auth header equals
      // client_credentials; secret_key comes from GetScreenName.
      if (obj_OAuth.GetAuthHeader().Equals("client_credentials"))
      {   
        obj_Context.AI("access_token", StringUtil.PD(obj_OAuth.GetPassword()));
      }
      else 
      {  
        obj_Context.AI("access_token", obj_OAuth.GetPassword());
      }
      obj_Context.AI("secret_key", obj_OAuth.GetScreenName());

      obj_Context.Bo();
    }
  }                                
}
