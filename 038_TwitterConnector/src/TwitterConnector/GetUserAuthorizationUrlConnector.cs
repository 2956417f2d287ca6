/*
 * Starts the OAuth 1.0 flow by producing a user authorization URL and a request token. This class
 * implements only CommandBase and uses the TwitterOperationBase connection schema for its
 * descriptor. Run builds a TwitterAuthenticator from the context, calls AuthFlow.N with it, checks
 * that the client id and secret inputs are present, and writes url, token and secret_key into the
 * context.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
  internal class GetUserAuthorizationUrlConnector : CommandBase {
    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      // These three outputs match the three AI calls in Run.
      sb.Cn("<rsb:info desc='Generate user authorization url. Only available for OAUTH v1.0.'>");

      sb.Cn(TwitterOperationBase.ConnectionInputSchema);

      sb.Cn("<input name='callbackurl' desc='For OAuth 1.0a compliance, The value you specify here will be used as the URL a user is redirected to should they approve your application&apos;s access to their account.' />");
      sb.Cn("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
      sb.Cn("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");

      sb.Cn("<output name='url' desc='The URL used to be user authorization.'/>");
      sb.Cn("<output name='token' desc='The request token.'/>");
      sb.Cn("<output name='secret_key' desc='The request token secret.'/>");

      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }

    public void Run(OperationContext ctx) {
      TwitterAuthenticator r = new TwitterAuthenticator(ctx);
      // AuthFlow.N is called before the client id and secret are checked.
      string url = AuthFlow.N(r, ctx, true);
      // This throws when StringUtil.Pl holds for either oauth_client_id or oauth_client_secret, so
      // no outputs are written in that case.
      if (StringUtil.Pl(ctx.Gr("oauth_client_id")) || StringUtil.Pl(ctx.Gr("oauth_client_secret"))) {
        throw TwitterErrors.Create("GetUserAuthorizationURL", "The OAuthClientId and OAuthClientSecret connection properties must be specified.");
      }
      ctx.AI("url", url);
      // token and secret_key come from the same authenticator instance that was passed to
      // AuthFlow.N.
      ctx.AI("token", r.i());
      ctx.AI("secret_key", r.Y());
      ctx.Bo();
    }
  }
}
