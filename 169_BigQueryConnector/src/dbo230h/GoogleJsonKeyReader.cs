/*
 * Loads a Google service-account JSON key and applies it to an OAuth object for JWT signing. Apply
 * takes the key text either directly as a blob or by reading the given path through aa.O, then
 * parses it. It checks type, private_key and client_email and requires the type to be
 * service_account. Finally it sets the OAuth key store to PEMKEY_BLOB with the private key and the
 * client email.
 */
using System;

namespace dbo230h
{

  internal class GoogleJsonKeyReader
  {

    private readonly KZK oauth;
    private readonly string keySource;
    private readonly bool isBlob;

    public GoogleJsonKeyReader(KZK oauth, string keySource, bool isBlob)
    {
      this.oauth = oauth;
      this.keySource = keySource;
      this.isBlob = isBlob;
    }

    public void Apply()
    {
      string content;
      // The source is checked first, so a missing source is reported before any file is opened.
      if (aa.SZ(keySource))
      {
        throw GoogleAuthMessages.Error("GetOAuthAccessTokenException", "The OAuthJWTCert must be specified.");
      }

      if (isBlob)
      {
        content = keySource;
      }
      else
      {
        // A failed file read is rethrown under GetOAuthAccessTokenException, with the original
        // exception kept as the cause.
        try
        {
          content = aa.O(keySource);
        }
        catch (Exception ex)
        {
          throw GoogleAuthMessages.Error(ex, "GetOAuthAccessTokenException", "Could not open JWT certificate file: {0}", aa.KD(ex));
        }
      }

      hP json = new hP();
      json.W(true);
      json.a(content);
      try
      {
        json.L();
      }
      catch (Exception ex)
      {
        throw GoogleAuthMessages.Error(ex, "GetOAuthAccessTokenException", "Could not read JWT certificate file: {0}", aa.KD(ex));
      }

      // The fields are checked by path here and again by value below. A missing field and a field
      // that fails the later aa.SZ check therefore give the same message.
      if (!json.d("/json/type") || !json.d("/json/private_key") || !json.d("/json/client_email"))
      {
        throw GoogleAuthMessages.Error("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
      }

      json.B("/json/type");
      String type = aa.BI(json.F(), true);
      json.B("/json/private_key");
      String privateKey = aa.BI(json.F(), true);
      json.B("/json/client_email");
      String clientEmail = aa.BI(json.F(), true);

      if (aa.SZ(type) || aa.SZ(privateKey) || aa.SZ(clientEmail))
      {
        throw GoogleAuthMessages.Error("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.");
      }

      // Only service_account keys are accepted; for a key of type authorized_user, the message
      // names that type.
      if (!aa.PV(type, "service_account"))
      {
        throw GoogleAuthMessages.Error("GetOAuthAccessTokenException", "Expected JWT key to be for a service account. Got a {0} key instead.", type);
      }

      // The key is always applied as PEMKEY_BLOB, because private_key holds the key text itself
      // even when the JSON came from a file.
      oauth.Eh("PEMKEY_BLOB");
      oauth.Ex(privateKey);
      oauth.Vd(clientEmail);
    }

  }

}
