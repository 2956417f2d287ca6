/*
 * Produces the Google authorization URL for the GetOAuthAuthorizationURL operation after checking
 * its inputs. ro validates client_id, scope, response_type, access_type and prompt, and turns on
 * SHA256 PKCE under the OAuthPKCE scheme. It builds the URL through
 * GetOAuthAuthorizationUrlOperation.BuildUrl and writes it as url. When PKCE is on, it also writes
 * the verifier as pkceverifier.
 */
using System;
using System.Security.Cryptography;

namespace dbo230h
{
  internal class OAuthAuthorizationUrlRequest : RO
  {

    private static void ValidateInputs(Kqf inputs)
    {
      new InputRule("client_id").Validate(inputs);
      new InputRule("scope").Validate(inputs);
      new InputRule("response_type", "code", "CODE,TOKEN").Validate(inputs);
      new InputRule("access_type", "online", "ONLINE,OFFLINE").Validate(inputs);
      new InputRule("prompt", "SELECT_ACCOUNT", "NONE,CONSENT,SELECT_ACCOUNT").Validate(inputs);
    }
    /// <summary>
    /// A rule with no default makes its input required, and a rule with an allowed list rejects a
    /// value that matches none of the list's entries.
    /// </summary>
    private sealed class InputRule
    {
      private string name, defaultValue, allowedValues;

      public InputRule(string name)
      {
        this.name = name;
      }

      public InputRule(string name, string defaultValue, string allowedValues)
      {
        this.name = name;
        this.defaultValue = defaultValue;
        this.allowedValues = allowedValues;
      }

      public void Validate(Kqf inputs)
      {
        string value = inputs.Ca(name);
        if (aa.SZ(value))
        {
          // A missing input passes when the rule has a default, which is used only for this
          // decision; among the five rules, only client_id and scope lack one.
          if (aa.SZ(defaultValue))
          {
            throw new PP("300", aa.BQ("The attribute {0} is required by GetOAuthAuthorizationURL.", name));
          }
        }
        else
        {
          if (!aa.SZ(allowedValues))
          {
            Boolean found = false;
            // For prompt = none, the list NONE,CONSENT,SELECT_ACCOUNT is split on commas and
            // compared entry by entry until aa.PV reports a match.
            string[] values = aa.Ev(allowedValues, true, ",");
            for (int i = 0; i < values.Length; i++)
            {
              String val = values[i];
              if (aa.PV(value, val))
              {
                found = true;
                break;
              }
            }

            if (!found)
            {
              throw new PP("300", aa.BY("The operation GetOAuthAuthorizationURL expects one of the following as a value for the attribute '{0}'. The eligible values are: {1}", name, this.allowedValues));
            }
          }
        }
      }
    }

    public String Sp()
    {
      String result = null;
      return result;
    }

    public void ro(hmx context)
    {

      ValidateInputs(context.ax());

      KZK oauth = KZK.pl(context);

      bool pkce = aa.PV(context.Cq("AuthScheme"), "OAuthPKCE");
      if (pkce)
      {
        oauth.VB(true);
        oauth.VT("SHA256");
      }

      context.Dx("url", GetOAuthAuthorizationUrlOperation.BuildUrl(oauth, context));

      if (pkce)
      {
        // The caller passes this back as PKCEVerifier to the access-token request, which refuses a
        // PKCE exchange without it.
        context.Dx("pkceverifier", oauth.PR());
      }

      context.ap();
    }

  }

}
