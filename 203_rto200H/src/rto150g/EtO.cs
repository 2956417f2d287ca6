/*
 * Produces an OAuth 1.0 user authorization URL together with its request token and secret. uA
 * builds an EBn from the item and gets the URL from EBx.R. It then requires the oauth_client_id
 * and oauth_client_secret inputs and hands url, token and secret_key to item.ku before calling
 * item.Ex(). It does not derive from Eft and opens no Elp client.
 */
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtO : mO
  {
    public string HV()
    {
      EVB info = new EVB();
      info.xb("<rsb:info desc='Generate user authorization url. Only available for OAUTH v1.0.'>");
      info.xb(Eft.W);
      info.xb("<input name='callbackurl' desc='For OAuth 1.0a compliance, The value you specify here will be used as the URL a user is redirected to should they approve your application&apos;s access to their account.' />");
      info.xb("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
      info.xb("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");
      info.xb("<output name='url' desc='The URL used to be user authorization.'/>");
      info.xb("<output name='token' desc='The request token.'/>");
      info.xb("<output name='secret_key' desc='The request token secret.'/>");
      info.xb("</rsb:info>");
      return info.ToString();
    }


    public void uA(Enf item)
    {
      EBn oauth = new EBn(item);
      // EBx.R runs before the credential check below, so an exception raised there is seen instead
      // of the missing-credentials message.
      string authorizationUrl = EBx.R(oauth, item, true);
      if (EKj.yU(item.Er("oauth_client_id")) || EKj.yU(item.Er("oauth_client_secret")))
      {
        throw EBA.B("GetUserAuthorizationURL", "The OAuthClientId and OAuthClientSecret connection properties must be specified.", new object[0]);
      }
      item.ku("url", authorizationUrl);
      // The token comes from oauth.M() and the secret from oauth.d(), both read after EBx.R has
      // run on the same EBn.
      item.ku("token", oauth.M());
      item.ku("secret_key", oauth.d());
      item.Ex();
    }
  }
}
