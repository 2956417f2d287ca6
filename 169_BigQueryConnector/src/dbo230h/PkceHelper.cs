/*
 * Supplies PKCE values for the OAuth object. The verifier is built from five aa.J calls, or is a
 * fixed string when useFixedValue is set. The method is S256 when oauth.Pg returns 1 and plain
 * otherwise. The challenge is, for S256, the SHA-256 hash of the verifier's bytes passed through
 * aa.hO, and otherwise the verifier itself.
 */
using System;
using System.Security.Cryptography;

namespace dbo230h
{
  internal class PkceHelper
  {

    public static String CreateVerifier(bool useFixedValue)
    {
      String verifier;

      if (useFixedValue)
      {
        verifier = "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
      }
      else
      {
        KKl builder = new KKl();

        for (int i = 0; i < 5; i++)
        {
          try
          {
            builder.at(aa.J());
          }
          catch (PP) { }
        }

        verifier = builder.ToString();
      }

      return verifier;
    }

    public static String GetChallengeMethod(KZK oauth)
    {
      String method;

      if (oauth.Pg() == 1)
      {
        method = "S256";
      }
      else
      {
        method = "plain";
      }

      return method;
    }

    public static String GetChallenge(KZK oauth)
    {
      String verifier = oauth.PR();
      String challenge;

      if (oauth.Pg() == 1)
      {

        byte[] bytes = aa.Kv(verifier);

        byte[] sha256 = ab.G("SHA-256", bytes);

        challenge = aa.hO(sha256);

      }
      else
      {
        challenge = verifier;
      }

      return challenge;
    }

  }

}
