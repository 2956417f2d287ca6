using System.Security;

namespace welleFen
{
    ///<summary>SPNEGO logon against the organization service.</summary>
    internal class CGl : CGa, Vp
    {
    private void LoginWithSpnego(CRl cs, string user, string password) {
      // client starts as null so the finally block calls M only when the constructor returned.
      Cso client = null;
      try {
        string urlOrgService = G + "/XRMServices/2011/Organization.svc";
        string conid = cs.Vc(CtX.ws);
        // The level read here gates the log line below, which is written only at level 3 or
        // higher.
        int iLogLevel = CEt.I(cs.Vc(CtX.wz), 0);

        Cpt settings = cs.pt();
        // The user, password and authscheme entries are written after CEt.aW has run on settings,
        // so they are the last values set for those keys.
        CEt.aW(cs.pX(), settings, false);
        settings.Yc("user", user);
        settings.Yc("password", password);
        settings.Yc("authscheme", "none");

        client = new Cso(settings);

        client.C("application/soap+xml");
        client.v(urlOrgService);
        // Each "internalconfig" entry, counted by VY, goes to client.q in index order before the
        // SPNEGO data is read.
        for (int idx = 0; idx < cs.VY("internalconfig"); idx++) {
          client.q(cs.wR("internalconfig", idx));
        }
        if (CEt.Kj(cs.Vc(""))) {
          m = client.q("SpnegoSecurityData");
        } else {
          string source = cs.pX();
          Cso recorded = new Cso(source);
          recorded.P();
          m = recorded.I();
          recorded.M();
        }
        // When RecordToFile holds a value, m and that value are passed to CEt.H.
        string rtf = cs.Vc("RecordToFile");
        if (!CEt.Kj(rtf)) {
          CEt.H(m, rtf);
        }
        // Both a level of 3 or more and a non-null conid are needed, and the length is logged as 0
        // when m is null.
        if ((iLogLevel >= 3) && (conid != null)) {
          string connectionId = cs.Vc("connectionid");
          CjK.P(conid).u(3, "[Connection: " + connectionId + "] SPNEGO DATA received, length: " + (m == null ? 0 : m.Length));
        }

        // CEt.JB with the ";" separator must return exactly five elements. With five, element 3
        // (the fourth) replaces A. Any other count throws, and the catch below rewraps that
        // exception too.
        string[] parts = CEt.JB(m, ";");
        if (parts.Length != 5) {
          throw CGG.g("CoreException", "Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.");
        }
        A = parts[3];
      }
      catch (System.Exception ex) {
        throw CGG.g("CoreException", "Failed to login CRM Server: {0}", CEt.tb(ex));
      }
      finally {
        if (client != null) {
          client.M();
        }
      }
    }

      /// <summary>
      /// The URL value is read again here, and G is built from CGa.F of the URL and the CtX.Y
      /// value, combined with the URL.
      /// </summary>
      public void cB(CRl cs) {
      K(cs);
      string url = cs.Vc(CtX.f);
      if (CEt.Kj(url)) {
        throw CGG.g("CoreException", "The URL attribute is null or empty.");
      }
      G = CGa.y(CGa.F(cs.Vc(CtX.f), cs.Vc(CtX.Y)), url);

      string user = cs.Vc(CtX.K);
      string password = cs.Vc(CtX.E);
      if (CEt.Kj(user)) {
        throw CGG.g("CoreException", "The user attribute is null or empty");
      }
      if (CEt.Kj(password)) {
        throw CGG.g("CoreException", "The password attribute is null or empty");
      }

      // The A set here is replaced whenever LoginWithSpnego returns, because that method either
      // assigns parts[3] to A or throws.
      string[] times = Cty.C();
      A = times[1];

      LoginWithSpnego(cs, user, password);

      // These five wX calls followed by pi close every cB in this file; the same CtX keys are used
      // each time.
      cs.wX(CtX.bG, o);
      cs.wX(CtX.bK, U);
      cs.wX(CtX.bO, A);
      cs.wX(CtX.bf, m);
      cs.wX(CtX.bE, I);
      cs.pi();
    }
  }

  ///<summary>Logon that only checks the URL and the credentials.</summary>
  internal class CGX : CGa, Vp
  {
      public void cB(CRl cs) {
      K(cs);
      string url = cs.Vc(CtX.f);
      if (CEt.Kj(url)) {
        throw CGG.g("CoreException", "The URL attribute is null or empty.");
      }
      G = CGa.y((string) null, url);

      string user = cs.Vc(CtX.K);
      string password = cs.Vc(CtX.E);
      if (CEt.Kj(user)) {
        throw CGG.g("CoreException", "The user attribute is null or empty");
      }
      if (CEt.Kj(password)) {
        throw CGG.g("CoreException", "The password attribute is null or empty");
      }

      string[] times = Cty.C();
      A = times[1];

      cs.wX(CtX.bG, o);
      cs.wX(CtX.bK, U);
      cs.wX(CtX.bO, A);
      cs.wX(CtX.bf, m);
      cs.wX(CtX.bE, I);
      cs.pi();
    }
  }

  ///<summary>Ticket logon through the 2007 SPLA discovery service.</summary>
  internal class CGV : CGa, Vp
  {
    /// <summary>
    /// Placeholder {0} takes the escaped user, {1} the escaped password and {2} the organization
    /// name.
    /// </summary>
    private static string discoveryTemplate = 
    "\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n   <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n         <Request xsi:type=\"RetrieveCrmTicketRequest\">\n            <OrganizationName>{2}</OrganizationName>\n            <UserId>{0}</UserId>\n            <Password>{1}</Password>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";

    /// <summary>
    /// A trailing slash is added only when missing, so a base of x and a base of x/ both give x/
    /// followed by the service path.
    /// </summary>
    private string GetDiscoveryUrl(string baseUrl) {
      string url;
      if (!baseUrl.EndsWith("/")) {
        baseUrl += "/";
      }
      url = baseUrl + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
      return url;
    }

    private void RetrieveTicket(string user, string password, string organization) {
      // SecurityElement.Escape turns XML characters such as & and < in the user and password into
      // entities before they enter the template. The body is posted as text/xml to the discovery
      // URL built from G.
      string response = Cty.I(cjn, null, GetDiscoveryUrl(G), string.Format(discoveryTemplate, SecurityElement.Escape(user), SecurityElement.Escape(password), organization), "text/xml");
      Ctd docValueNavigator = new Ctd();
      // The ticket path is registered through M before j reads the response, and s then returns
      // the value at that path into o.
      docValueNavigator.M("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
      docValueNavigator.j(response);
      o = docValueNavigator.s("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
    }

      /// <summary>
      /// The organization name passed to RetrieveTicket comes from CGa.F with the URL and the CtX.Y
      /// value, the same inputs CGl uses when building G.
      /// </summary>
      public void cB(CRl cs) {
      K(cs);
      string url = cs.Vc(CtX.f);
      if (CEt.Kj(url)) {
        throw CGG.g("CoreException", "The URL attribute is null or empty.");
      }
      G = CGa.y((string) null, url);

      string user = cs.Vc(CtX.K);
      string password = cs.Vc(CtX.E);
      if (CEt.Kj(user)) {
        throw CGG.g("CoreException", "The user attribute is null or empty");
      }
      if (CEt.Kj(password)) {
        throw CGG.g("CoreException", "The password attribute is null or empty");
      }

      string[] times = Cty.C();
      A = times[1];

      RetrieveTicket(user, password, CGa.F(cs.Vc(CtX.f), cs.Vc(CtX.Y)));

      cs.wX(CtX.bG, o);
      cs.wX(CtX.bK, U);
      cs.wX(CtX.bO, A);
      cs.wX(CtX.bf, m);
      cs.wX(CtX.bE, I);
      cs.pi();
    }
  }

  ///<summary>Security token logon through the Microsoft Online token service.</summary>
  internal class CGd : CGa, Vp
  {
    /// <summary>
    /// In the username token, {0} is the user and {1} the password. In the envelope, {0} and {1}
    /// are the first two Cty.C() values with Z appended, {2} the token XML, {3} a new GUID for the
    /// message ID, {4} the AppliesTo address from t, and {5} the To endpoint.
    /// </summary>
    private static string usernameTokenTemplate = "\n            <o:UsernameToken u:Id=\"uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1\">\n                <o:Username>{0}</o:Username>\n                <o:Password\n                    Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{1}</o:Password>\n            </o:UsernameToken>";
    private static string envelopeTemplate = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n    xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n    xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\n    <soap:Header>\n        <a:Action soap:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue\n        </a:Action>\n        <a:MessageID>urn:uuid:{3}\n        </a:MessageID>\n        <a:ReplyTo>\n            <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n        </a:ReplyTo>\n        <a:To soap:mustUnderstand=\"1\">{5}\n        </a:To>\n        <o:Security soap:mustUnderstand=\"1\"\n            xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n            <u:Timestamp u:Id=\"_0\">\n                <u:Created>{0}Z</u:Created>\n                <u:Expires>{1}Z</u:Expires>\n            </u:Timestamp>{2}\n        </o:Security>\n    </soap:Header>\n    <soap:Body>\n        <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">\n            <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n                <a:EndpointReference>\n                    <a:Address>{4}</a:Address>\n                </a:EndpointReference>\n            </wsp:AppliesTo>\n            <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue\n            </t:RequestType>\n        </t:RequestSecurityToken>\n    </soap:Body>\n</soap:Envelope>";

    /// <summary>
    /// With no federation endpoint, the token is built from the escaped credentials. Otherwise Cta
    /// builds a request, Cty.j posts it to the federation endpoint, and the parsed reply yields the
    /// token from f. In both cases the envelope is then posted to tokenEndpoint and the response
    /// goes to P.
    /// </summary>
    private void RequestToken(string user, string password, string tokenEndpoint, string federationEndpoint) {
      string[] times = Cty.C();
      string token = "";
      if (CEt.Kj(federationEndpoint)) {
        token = string.Format(usernameTokenTemplate, SecurityElement.Escape(user), SecurityElement.Escape(password));
      } else {
        Cta federationRequest = new Cta();
        string request = federationRequest.x(user, password, "urn:federation:MicrosoftOnline", federationEndpoint);
        string federationResponse = Cty.j(cjn, null, federationEndpoint, request);
        federationRequest.x(federationResponse);
        token = federationRequest.f;
      }
      string tokenResponse = Cty.j(cjn, null, tokenEndpoint, string.Format(envelopeTemplate, times[0], times[1], token, System.Guid.NewGuid().ToString(), t, tokenEndpoint));
      P(tokenResponse);
    }

    /// <summary>
    /// J falls back to the fixed RST2 endpoint and t falls back to CGa.y(G). If J starts with the
    /// RST2 endpoint, compared in lower case, a plain username token is sent to J. Any other J is
    /// used as the federation endpoint, while the token is still requested from RST2.
    /// </summary>
    private void Authenticate(CRl cs, string user, string password) {
      J = cs.Vc(CtX.O);
      if (CEt.Kj(J)) {
        J = "https://login.microsoftonline.com/RST2.srf";
      }
      if (CEt.Kj(t)) {
        t = CGa.y(G);
      }

      if (CEt.Kj(t) || CEt.Kj(J)) {
        throw CGG.g("CoreException", "The urnAddress or stsEndpoint could not be obtained.");
      } else {
        if (J.ToLower().StartsWith("https://login.microsoftonline.com/RST2.srf".ToLower())) {
          RequestToken(user, password, J, "");
        } else {
          RequestToken(user, password, "https://login.microsoftonline.com/RST2.srf", J);
        }
      }
    }

      public void cB(CRl cs) {
      K(cs);
      string url = cs.Vc(CtX.f);
      if (CEt.Kj(url)) {
        throw CGG.g("CoreException", "The URL attribute is null or empty.");
      }
      G = CGa.y((string) null, url);

      string user = cs.Vc(CtX.K);
      string password = cs.Vc(CtX.E);
      if (CEt.Kj(user)) {
        throw CGG.g("CoreException", "The user attribute is null or empty");
      }
      if (CEt.Kj(password)) {
        throw CGG.g("CoreException", "The password attribute is null or empty");
      }

      string[] times = Cty.C();
      A = times[1];

      // t takes the CtX.t value only when t is empty and that value is not; otherwise Authenticate
      // may later fill it from G.
      if (CEt.Kj(t) && !CEt.Kj(cs.Vc(CtX.t))) {
        t = cs.Vc(CtX.t);
      }

      Authenticate(cs, user, password);

      cs.wX(CtX.bG, o);
      cs.wX(CtX.bK, U);
      cs.wX(CtX.bO, A);
      cs.wX(CtX.bf, m);
      cs.wX(CtX.bE, I);
      cs.pi();
    }
  }

}
