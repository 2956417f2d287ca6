/*
 * Gets authentication cookies for a site and exposes them as cookie and expires outputs. Exec
 * reads the credential inputs and flags, validates them, and picks a path by comparing the edition
 * input (after LA.ot) with SharePointOnPremise. claims handles the on-premise edition and hands
 * off to VEg.k; online configures a VqT helper with name=value settings. Both return a two-element
 * array, cookie first and expiry second, which success turns into outputs and one pushed item.
 */
namespace dwo240f
{
  using System;
  using System.Runtime.CompilerServices;

  using MelmeTro;

  class VOE : RSBOperation, VWu
  {
    private RSBContext context;
    /// <summary>
    /// log is set at the start of Exec and used only by online to write the connection record.
    /// </summary>
    private Ak log;

    public string Info()
    {
      String text = "";
      return text;
    }

    public void Exec(RSBContext context)
    {
      this.context = context;
      // This must run before online, which writes through log. The cast requires the connection
      // object to be an fk.
      log = ((fk) this.context.GetObject("connection")).WO();
      // Create the connection
      String user = context.GetInput("user");
      String password = context.GetInput("password");
      String siteURL = context.GetInput("siteurl");
      String edition = LA.ot(context.GetInput("edition"), " ", "");
      Boolean sso = LA.LS(context.GetInput("usesso"), false);

      // Without SSO, the user, password and site URL are all checked. With SSO only the site URL
      // is checked, so an SSO run may carry no user or password.
      if (!sso && (LA.Gh(user) || LA.Gh(password) || LA.Gh(siteURL))) {
        throw VAB.y("SharePoint Exception", "The user, password, or site URL cannot be empty.");
      }
      if (sso && LA.Gh(siteURL)) {
        throw VAB.y("SharePoint Exception", "The site URL cannot be empty.");
      }

      String[] data = null;
      try
      {
        if (LA.NL("SharePointOnPremise", edition)) {
          data = claims(context, user, password, siteURL);
        }
        else {
          data = online(context, user, password, siteURL, sso);
        }
      }
      catch (RSBException e) {
        // Only the message text is matched, so wrapping in Er depends on the exact
        // SSL_HANDSHAKE_ERROR wording. The bare throw keeps the original stack for any other
        // RSBException.
        if (e.GetMessage().Contains(SSL_HANDSHAKE_ERROR))
        {
          throw new Er(e);
        }
        throw;
      }
      success(context, data[0], data[1]); 
    }

    /// <summary>
    /// Sets the user, site URL, SPOnlineAuth and password in that order, then the optional STS, SSO
    /// and SSPI settings. It then reads SPOnlineSecurityCookies and SPOnlineSecurityExpires back
    /// through ss, called with the bare setting name.
    /// </summary>
    private String[] online(RSBContext context, String user, String password, String siteURL, Boolean sso)
    {
      // Get a new operation implementation
      VqT operationImpl = new VqT(this);

      VqM.y(context, operationImpl);

      ((VJh) operationImpl).j(user);
      operationImpl.l(siteURL);
      operationImpl.ss("SPOnlineAuth=true");
      operationImpl.G(password);

      String stsUrl = context.GetInput("stsURL");
      if (!LA.Gh(stsUrl))
      {
        operationImpl.ss("SPOnlineSTS=" + stsUrl);
      }

      if (sso)
      {
        operationImpl.ss("SPOnlineSSO=true");
        operationImpl.ss("FollowRedirects=1");
        // authscheme is lower-cased; a missing value falls back to none. Example: Kerberos becomes
        // kerberos and selects SPOnlineADFSAuthScheme=5, while ntlm or none selects 4.
        String authScheme = 
          !LA.Gh(context.GetInput("authscheme")) ? context.GetInput("authscheme").ToLower() : "none";
        if (authScheme.Equals("negotiate") || authScheme.Equals("kerberos"))
        {
          operationImpl.ss("SPOnlineADFSAuthScheme=5");
        }
        else {
          // Default to more common NTLM
          operationImpl.ss("SPOnlineADFSAuthScheme=4");
        }
      }
      var sslcurl = LA.LS(context.GetInput("usesystemsspi"), false);
      if (sslcurl)
      {
        operationImpl.ss("UseSystemSSPI=True");
      }
      // The record is logged only when a logfile input is given and RecordToString returns a
      // value. Any exception in this block is swallowed, so logging cannot stop the cookie
      // request.
      try
      {
        var logfile = context.GetInput("logfile");
        if (!LA.Gh(logfile))
        {
          var hexConnectionData = operationImpl.ss("RecordToString");
          if (!LA.Gh(hexConnectionData))
          {
            var connectionId = context.GetInput("ConnectionId");
            log.L(2, qC.E.DZ(connectionId), LA.hW(hexConnectionData) + "\r\n");
          }
        }
      }
      catch (Exception)
      {
      }

      String[] data = new String[2];
      data[0] = operationImpl.ss("SPOnlineSecurityCookies");
      data[1] = operationImpl.ss("SPOnlineSecurityExpires");

      return data;
    }

    /// <summary>
    /// Takes the relying party from SSOProperties and requires both it and SSOLoginUrl before
    /// calling VEg.k. VEg.k receives a proxy item that copies every input attribute but has
    /// authscheme forced to NONE, and its array is returned unchanged.
    /// </summary>
    private String[] claims(RSBContext context, String user, String password, String siteURL)
    {
      String ssoProps = context.GetInput("SSOProperties");

      String relyingParty = null;
      try
      {
        ConnectionStringReader properties = new ConnectionStringReader(ssoProps);
        ConnectionStringPair current = properties.a();
        // properties.a() is called until it returns null. The break keeps the first pair that
        // LA.NL matches to URNAddress or RelyingParty, so a later match never replaces it.
        while (current != null)
        {
          if (LA.NL("URNAddress", current.B) || LA.NL("RelyingParty", current.B))
          {
            relyingParty = current.S;
            break;
          }
          current = properties.a();
        }
      }
      catch (Exception e)
      {
        // A failure while parsing SSOProperties is rethrown as an RSBException that keeps the
        // original as its inner exception.
        throw new RSBException("SharePoint Exception", LA.hx(e), e);
      }

      RSBItem proxyItem = context.CreateItem();
      proxyItem.CopyFrom(context.GetInputItem());
      proxyItem.SetAttr("authscheme", "NONE");

      String ssoLoginUrl = context.GetInput("SSOLoginUrl");
      if (LA.Gh(ssoLoginUrl))
      {
        throw new RSBException("SharePoint Exception", "The SSOLoginUrl must be specified to use SharePoint premise ADFS Authentication.");
      }
      if (LA.Gh(relyingParty))
      {
        throw new RSBException("SharePoint Exception", "The RelyingParty must be specified to use SharePoint premise ADFS Authentication.");
      }

      String[] data = VEg.k(user, password, siteURL, proxyItem, ssoLoginUrl, relyingParty, IO.cQ(context));
      return data;
    }

    /// <summary>
    /// The cookie is always written. expires becomes an empty string when its check passes;
    /// otherwise it is parsed by Af.a and DP() is divided by 60. For example, a DP() of 3600 is
    /// exported as "60".
    /// </summary>
    private void success(RSBContext context, String cookie, String expires)
    {
      context.SetOutput("cookie", cookie);
      if (LA.Gh(expires))
      {
        context.SetOutput("expires", "");        
      }
      else
      {
        var expiresTime = Af.a(expires);
        var logDifferenceInMinutes = expiresTime.DP() / 60;
        context.SetOutput("expires", "" + logDifferenceInMinutes);
      }

      // Push the default item
      context.PushItem();
    }

    public void fk(String p0)
    {
    }

    public void Lu(int p0, String p1)
    {
    }

    public void Jg(int p0, String p1, String p2, String p3)
    {
    }

    /// <summary>
    /// Exec looks for this text as a substring of the exception message.
    /// </summary>
    private static readonly String SSL_HANDSHAKE_ERROR = "Cannot conclude ssl handshake.";
  }

}
