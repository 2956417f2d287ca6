/*
 * Refreshes the OAuth access token for a gateway connection. After the connection is prepared, an
 * authScheme of "sapbtp" is handed to a DestinationProvider. Any other scheme goes through
 * RefreshToken, which builds a refresh request from the connection values, runs it, and stores the
 * returned tokens.
 */
using System.Xml.XPath;
using System.Web;
using System.Xml.Serialization;

namespace App.ConnectionMetadata
{
  class RefreshOAuthAccessToken : AuthCommandBase,ISapCommand
  {

      public void AO(RequestContext __cmd)
      {
          base.CD(__cmd);

          SapConnectionHelper.PrepareConnection(__cmd, djq, dji);
 
          // Connections using the "sapbtp" scheme skip the refresh-token flow entirely.
          if (TextUtil.sU(this.djq.EU("authScheme"), "sapbtp"))
          {
              __cmd.nM(new DestinationProvider(),dji);
          }
          else
          {
              this.RefreshToken(__cmd);
          }
      }

     /// <summary>
     /// Order matters: AuthHelper.I prepares the connection values before OAuthTokenData reads
     /// them. The grant type, headers and stored refresh token are all set before the request is
     /// sent. StoreTokens runs last because it reads the tokens that AuthHelper.w put into the
     /// result.
     /// </summary>
     void RefreshToken(RequestContext __cmd){
        
        AuthHelper.I(dji);

        OAuthTokenData auth = OAuthTokenData.Nc(dji);

        auth.QH("refresh");
        auth.NQ("notIncludeCredentials");          

        auth.Qu(SapOAuthTokenCommand.BuildAuthorizationHeaders(dji));


        auth.NN(dji.DU("oauthrefreshtoken"));

          //Use Command because the Oauth Result are in the result 
        AuthHelper.w(auth, __cmd, true,0);

        
        SapOAuthTokenCommand.StoreTokens(__cmd,auth);
     }


     /// <summary>
     /// Returns null, unlike the other commands, which return an empty string.
     /// </summary>
     public string AU()
            {
                string msg = null;

                return msg;
            }
        
     }
}
