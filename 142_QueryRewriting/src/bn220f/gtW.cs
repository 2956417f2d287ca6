/*
 * Signs in through a SAML identity provider and passes the resulting session cookies on through
 * properties. v picks the provider and reuses the cookies cached on the connection, unless none
 * are cached or a stored expiry has passed. Otherwise it runs that provider's client to get a SAML
 * response, posts it to ACSUrl and caches the cookies from the redirect. In both cases
 * ApplyCookies writes every cookie into properties.
 */
using System;

namespace bn220f
{
  class gtW
  {
    private readonly frc query;
    private readonly feZ properties;
    private readonly sh connection;

    public gtW(
      frc query,
      sh connection,
      feZ properties)
    {
      this.query = query;
      this.properties = properties;
      this.connection = connection;
    }

    /// <summary>
    /// Unrecognized names map to gtX.fD, which v turns into an Xc error.
    /// </summary>
    private static gtX GetProvider(string name)
    {
      gtX provider;

      if (UO.Jn(name, "OKTA"))
      {
        provider = gtX.OKTA;
      }
      else if (UO.Jn(name, "ADFS"))
      {
        provider = gtX.ADFS;
      }
      else if (UO.Jn(name, "OneLogin"))
      {
        provider = gtX.ONELOGIN;
      }
      else if (UO.Jn(name, "PingFederate"))
      {
        provider = gtX.PINGFEDERATE;
      }
      else
      {
        provider = gtX.fD;
      }

      return provider;
    }

    public void v()
    {
      var cache = ((jf)connection).kX();
      string providerName = properties.pE("SSOProvider");
      string configuredProvider = properties.pE("");

      gtX provider;

      // A match on configuredProvider takes precedence; otherwise providerName, read from
      // SSOProvider, decides through GetProvider.
      if (UO.Jn(configuredProvider, "OneLogin"))
      {
        provider = gtX.ONELOGIN;
      }
      else if (UO.Jn(configuredProvider, "ADFS"))
      {
        provider = gtX.ADFS;
      }
      else if (UO.Jn(configuredProvider, "OKTA"))
      {
        provider = gtX.OKTA;
      }
      else if (UO.Jn(configuredProvider, "PingFederate"))
      {
        provider = gtX.PINGFEDERATE;
      }
      else
      {
        provider = GetProvider(providerName);
      }

      var cookies = (fAY)gYf.GC(
        cache,
        "Cookies");

      // A new flow starts when no cookies are cached. It also starts, for a known provider with a
      // stored expiry, when now.Ad(expires) is positive.
      bool startFlow = (
        cookies == null);

      if (provider != gtX.fD &&
          gYf.GC(
            cache,
            "SSOCookieExpireDateTime") != null)
      {
        var now = Xj.K();

        var expires = (Xj)gYf.GC(
          cache,
          "SSOCookieExpireDateTime");

        if (now.Ad(
          expires) > 0)
        {
          startFlow = true;
        }
      }

      properties.Gy(
        "startSSOFlow",
        UO.ws(startFlow));

      if (startFlow)
      {
        cookies = new fAY();
        string samlResponse = "";

        // Only the OKTA branch stores SSOCookieExpireDateTime, taken from client.w().
        if (provider == gtX.OKTA)
        {
          var client = new gVI(
            (jf)connection);

          samlResponse = client.EZ(
            this.query);

          gYf.d(
            cache,
            "SSOCookieExpireDateTime",
            client.w());
        }
        else if (provider == gtX.ADFS)
        {
          string relyingParty = UO.Jf(
            properties.pE("RelyingParty"),
            properties.pE("InstanceUrl"));

          var client = new gVU(
            (jf)connection,
            relyingParty);

          samlResponse = client.EZ(
            this.query);
        }
        else if (provider == gtX.ONELOGIN)
        {
          var client = new gVV(
            (jf)connection);

          samlResponse = client.EZ(
            this.query);
        }
        else if (provider == gtX.PINGFEDERATE)
        {
          // The PingFederate client gets InstanceUrl plus /navpage.do and is called with null
          // instead of the query.
          var client = new gVs(
            (jf)connection,
            properties.pE("InstanceUrl") +
            "/navpage.do");

          samlResponse = client.EZ(
            null);
        }
        else
        {
          // gtX.fD ends here with Xc code 500 naming providerName.
          throw new Xc(
            "500",
            UO.rI("The specified SSOProvider, {0}, is invalid or not supported",
              providerName));
        }

        // The response cookies are copied into a fresh map and cached under Cookies, so later
        // calls reuse them without a new flow.
        fAY responseCookies = PostSamlResponse(properties, samlResponse);

        this.CopyCookies(
          cookies,
          responseCookies);

        gYf.d(
          cache,
          "Cookies",
          cookies);
      }

      // Runs for cached and newly obtained cookies alike.
      this.ApplyCookies(cookies);
    }

    /// <summary>
    /// For each cookie, a value that UO.gq finds contains ";" is cut at its first ";" through
    /// fAr.q. The name and value are then passed to properties.GG under cookiename and cookievalue.
    /// </summary>
    private void ApplyCookies(fAY cookies)
    {
      fAX keys = cookies.x();

      while (keys.EQ())
      {
        string name = keys.EL().ToString();
        string value = (string)cookies.c(name);

        if (UO.gq(
          value,
          ";",
          true))
        {
          value = fAr.q(
            value,
            0,
            value.IndexOf(
              ";"));
        }

        properties.GG(
          "cookiename",
          name);

        properties.GG(
          "cookievalue",
          value);
      }
    }

    /// <summary>
    /// Copies every source entry into target through b.
    /// </summary>
    private void CopyCookies(
      fAY target,
      fAY source)
    {
      fAX keys = source.x();

      while (keys.EQ())
      {
        string name = keys.EL().ToString();

        string value = (string)source.c(
          name);

        target.b(
          name,
          value);
      }
    }


    /// <summary>
    /// Posts SAMLResponse, passed through UO.OO, to ACSUrl. A post that throws Xc with status 302
    /// yields that exchange's cookies, any other Xc is rethrown, and a post that does not throw
    /// returns an empty map.
    /// </summary>
    private fAY PostSamlResponse(feZ props, string samlResponse)
    {
      var request = new gb(
        props);

      request.gc(
        props.pE("ACSUrl"));

      request.qr(
        false);

      request.d(
        null);

      var exchange = new fV(
        request);

      exchange.q(
        "SAMLResponse=" +
        UO.OO(samlResponse));

      var cookies = new fAY();

      try
      {
        (new fd()).K(
          exchange,
          "post");
      }
      catch (Xc ex)
      {
        if (exchange.g() == 302)
        {
          cookies = exchange.q();
        }
        else
        {
          throw ex;
        }
      }

      return cookies;
    }
  }
}
