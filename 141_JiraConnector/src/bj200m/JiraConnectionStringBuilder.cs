/*
 * Validators and drivers for OAuth operations and for connector startup. AWB and AWi check driver
 * settings against fixed value lists, throwing tS at the first bad value. They then fill defaults
 * into an Atd property set and pass it to Att. AWn runs similar checks on the merged parameter
 * collection, requires an authorization URL and a client id, merges OAuthParam:* values with the
 * connection's user parameters, and writes the resulting URL and tokens back to the driver. AWK
 * sets up ASA when a connection starts, and AWZ copies custom field values into rows.
 */
using System;
using System.Text;
using EvdeFen.Advanced;

namespace bj200m {
  internal class AWB : Ve {
    public string QL() {
      string results = "";
      return results;
    }

    /// <summary>
    /// access_token_url is the only required setting. Every other check passes when the value is
    /// absent per tX.oP or equals "", and otherwise needs a tX.Dm match with one of the listed
    /// values.
    /// </summary>
    public void QQ(Ucf oDriver) {
      if (tX.oP(oDriver.NX("access_token_url"))) {
        throw new tS("access_token_url is required");
      }
      // Example: version "3.0" fails every comparison and throws, while "2.0" or an absent version
      // passes.
      if (!tX.oP(oDriver.NX("version")) && !tX.Dm(oDriver.NX("version"), "") && !tX.Dm(oDriver.NX("version"), "1.0") && !tX.Dm(oDriver.NX("version"), "2.0")) {
        throw new tS("version should be set to one of these values: 1.0,2.0");
      }
      if (!tX.oP(oDriver.NX("sign_method")) && !tX.Dm(oDriver.NX("sign_method"), "") && !tX.Dm(oDriver.NX("sign_method"), "HMAC-SHA1") && !tX.Dm(oDriver.NX("sign_method"), "PLAINTEXT")) {
        throw new tS("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");
      }
      if (!tX.oP(oDriver.NX("grant_type")) && !tX.Dm(oDriver.NX("grant_type"), "") && !tX.Dm(oDriver.NX("grant_type"), "CODE") && !tX.Dm(oDriver.NX("grant_type"), "PASSWORD") && !tX.Dm(oDriver.NX("grant_type"), "CLIENT") && !tX.Dm(oDriver.NX("grant_type"), "REFRESH")) {
        throw new tS("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");
      }
      if (!tX.oP(oDriver.NX("proxy_auto")) && !tX.Dm(oDriver.NX("proxy_auto"), "") && !tX.Dm(oDriver.NX("proxy_auto"), "TRUE") && !tX.Dm(oDriver.NX("proxy_auto"), "FALSE")) {
        throw new tS("proxy_auto should be set to one of these values: TRUE,FALSE");
      }
      if (!tX.oP(oDriver.NX("")) && !tX.Dm(oDriver.NX(""), "") && !tX.Dm(oDriver.NX(""), "BASIC") && !tX.Dm(oDriver.NX(""), "DIGEST") && !tX.Dm(oDriver.NX(""), "PROPRIETARY") && !tX.Dm(oDriver.NX(""), "NONE") && !tX.Dm(oDriver.NX(""), "NTLM") && !tX.Dm(oDriver.NX(""), "NEGOTIATE")) {
        throw new tS("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
      }
      if (!tX.oP(oDriver.NX("proxy_ssltype")) && !tX.Dm(oDriver.NX("proxy_ssltype"), "") && !tX.Dm(oDriver.NX("proxy_ssltype"), "AUTO") && !tX.Dm(oDriver.NX("proxy_ssltype"), "ALWAYS") && !tX.Dm(oDriver.NX("proxy_ssltype"), "NEVER") && !tX.Dm(oDriver.NX("proxy_ssltype"), "TUNNEL")) {
        throw new tS("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
      }
      if (!tX.oP(oDriver.NX("firewall_type")) && !tX.Dm(oDriver.NX("firewall_type"), "") && !tX.Dm(oDriver.NX("firewall_type"), "NONE") && !tX.Dm(oDriver.NX("firewall_type"), "TUNNEL") && !tX.Dm(oDriver.NX("firewall_type"), "SOCKS4") && !tX.Dm(oDriver.NX("firewall_type"), "SOCKS5")) {
        throw new tS("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
      }
      // Once validation passes, properties that read back empty get the defaults 1.0, CODE, FALSE,
      // BASIC, AUTO and NONE, which match the lists checked above.
      Atd cMOAuthConnectionProps = Atd.YH(oDriver);
      if (tX.oP(cMOAuthConnectionProps.q())) {
        cMOAuthConnectionProps.M("1.0");
      }
      if (tX.oP(cMOAuthConnectionProps.iS())) {
        cMOAuthConnectionProps.gY("CODE");
      }
      if (tX.oP(cMOAuthConnectionProps.KX())) {
        cMOAuthConnectionProps.Yf("FALSE");
      }
      if (tX.oP(cMOAuthConnectionProps.KR())) {
        cMOAuthConnectionProps.Ye("BASIC");
      }
      if (tX.oP(cMOAuthConnectionProps.Ka())) {
        cMOAuthConnectionProps.YV("AUTO");
      }
      if (tX.oP(cMOAuthConnectionProps.Kc())) {
        cMOAuthConnectionProps.Yd("NONE");
      }
      // authmode defaults to APP and is upper-cased, so "app" also counts. APP mode refuses to run
      // inside a live HTTP context and calls Att.b with 1; any other mode calls it with 0.
      string authMode = tX.Dp(oDriver.NX("authmode"), "APP").ToUpper();
      if (authMode.Equals("APP")) {
        if (IsHttpContextAvailable()) {
          throw new mf("OAuth", "HTTP context should be null when App mode is set.");
        }
        Att.b(cMOAuthConnectionProps, oDriver, false, 1);
        return;
      }
      Att.b(cMOAuthConnectionProps, oDriver, false, 0);
    }

    /// <summary>
    /// Looks up HttpContext.Current by reflection. It loads System.Web by partial name, turns the
    /// assembly's public key token into hex, and builds an assembly-qualified type name from the
    /// runtime's major and minor version. If the assembly or type does not resolve, a null
    /// dereference throws inside the try and the method returns false, so a host without System.Web
    /// counts as having no context.
    /// </summary>
    bool IsHttpContextAvailable() {
      try {
        System.Reflection.Assembly webAssembly = System.Reflection.Assembly.LoadWithPartialName("System.Web");
        byte[] pb = webAssembly.GetName().GetPublicKeyToken();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < pb.Length; i++) {
          // x2 writes two lowercase hex digits per byte, the form PublicKeyToken takes in an
          // assembly-qualified name.
          sb.Append(pb[i].ToString("x2"));
        }
        string sHttpContextClass = "System.Web.HttpContext, System.Web, Version=" + Environment.Version.Major + "." + Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + sb.ToString();
        Type httpContextType = Type.GetType(sHttpContextClass);
        System.Reflection.PropertyInfo currentProperty = httpContextType.GetProperty("Current");
        object httpContext = (object) currentProperty.GetValue(null, null);
        return httpContext != null;
      } catch(Exception) {
        return false;
      }
    }
  }

  internal class AWn : Ve {
    public string QL() {
      string results = "";
      return results;
    }

    /// <summary>
    /// Works on the collection from dE() with dy() merged in by ii. Unlike AWB, each missing value
    /// gets its default written straight into parms as it is checked.
    /// </summary>
    public void QQ(Ucf oDriver) {
      UOy parms = oDriver.dE();
      parms.ii(oDriver.dy());
      if (!tX.oP(parms.iU("OAuthVersion")) && !tX.Dm(parms.iU("OAuthVersion"), "") && !tX.Dm(parms.iU("OAuthVersion"), "1.0") && !tX.Dm(parms.iU("OAuthVersion"), "2.0")) {
        throw new tS("OAuthVersion should be set to one of these values: 1.0,2.0");
      }
      // A missing SignMethod becomes HMAC-SHA1; the accepted values are "", HMAC-SHA1,
      // HMAC-SHA256, RSA-SHA1 and PLAINTEXT.
      if (tX.oP(parms.iU("SignMethod"))) {
        parms.rC("SignMethod", "HMAC-SHA1");
      } else if (!tX.Dm(parms.iU("SignMethod"), "") && !tX.Dm(parms.iU("SignMethod"), "HMAC-SHA1") && !tX.Dm(parms.iU("SignMethod"), "HMAC-SHA256") && !tX.Dm(parms.iU("SignMethod"), "RSA-SHA1") && !tX.Dm(parms.iU("SignMethod"), "PLAINTEXT")) {
        throw new tS("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
      }
      // A bad ResponseType throws mf tagged OAuth, not tS.
      if (tX.oP(parms.iU("ResponseType"))) {
        parms.rC("ResponseType", "CODE");
      } else if (!tX.Dm(parms.iU("ResponseType"), "") && !tX.Dm(parms.iU("ResponseType"), "CODE") && !tX.Dm(parms.iU("ResponseType"), "IMPLICIT")) {
        throw new mf("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
      }
      // The callback URL defaults to a loopback address, and timeout defaults to 60.
      if (tX.oP(parms.iU("CallbackUrl"))) {
        parms.rC("CallbackUrl", "http://127.0.0.1/");
      }
      if (tX.oP(parms.iU("timeout"))) {
        parms.rC("timeout", "60");
      }
      if (tX.oP(parms.iU("proxy_auto"))) {
        parms.rC("proxy_auto", "FALSE");
      } else if (!tX.Dm(parms.iU("proxy_auto"), "") && !tX.Dm(parms.iU("proxy_auto"), "TRUE") && !tX.Dm(parms.iU("proxy_auto"), "FALSE")) {
        throw new tS("proxy_auto should be set to one of these values: TRUE,FALSE");
      }
      if (tX.oP(parms.iU(""))) {
        parms.rC("proxy_authscheme", "BASIC");
      } else if (!tX.Dm(parms.iU(""), "") && !tX.Dm(parms.iU(""), "BASIC") && !tX.Dm(parms.iU(""), "DIGEST") && !tX.Dm(parms.iU(""), "PROPRIETARY") && !tX.Dm(parms.iU(""), "NONE") && !tX.Dm(parms.iU(""), "NTLM") && !tX.Dm(parms.iU(""), "NEGOTIATE")) {
        throw new tS("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
      }
      if (tX.oP(parms.iU("proxy_ssltype"))) {
        parms.rC("proxy_ssltype", "AUTO");
      } else if (!tX.Dm(parms.iU("proxy_ssltype"), "") && !tX.Dm(parms.iU("proxy_ssltype"), "AUTO") && !tX.Dm(parms.iU("proxy_ssltype"), "ALWAYS") && !tX.Dm(parms.iU("proxy_ssltype"), "NEVER") && !tX.Dm(parms.iU("proxy_ssltype"), "TUNNEL")) {
        throw new tS("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
      }
      if (tX.oP(parms.iU("firewall_type"))) {
        parms.rC("firewall_type", "NONE");
      } else if (!tX.Dm(parms.iU("firewall_type"), "") && !tX.Dm(parms.iU("firewall_type"), "NONE") && !tX.Dm(parms.iU("firewall_type"), "TUNNEL") && !tX.Dm(parms.iU("firewall_type"), "SOCKS4") && !tX.Dm(parms.iU("firewall_type"), "SOCKS5")) {
        throw new tS("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
      }
      // AWR.q and Att.o run after the defaults are set and before the required-attribute checks,
      // so those checks see whatever these calls add to parms.
      AWR.q(oDriver, parms);
      Att.o(parms);
      if (tX.oP(parms.iU("OAuthAuthorizationUrl"))) {
        throw new mf("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
      }
      // The client id may come as OAuthClientId or as client_id; the call throws only when both
      // are absent.
      if (tX.oP(parms.iU("OAuthClientId")) && tX.oP(parms.iU("client_id"))) {
        throw new mf("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
      }
      Atd iConnectionProps = Atd.Yx(parms);
      iConnectionProps.YW(oDriver);
      UpX userParams = iConnectionProps.ig();
      // Explicit OAuthParam:* attributes take precedence, because a user parameter is added only
      // when attrs lacks its key. attrs is created on demand when tX.bW returned null but user
      // parameters exist.
      UpX attrs = tX.bW(parms, "OAuthParam:*");
      UpR kEmu = userParams.M();
      while (kEmu.sm()) {
        if (attrs == null) {
          attrs = new UpX();
        }
        object oKey = kEmu.sa();
        if (!attrs.ContainsKey(oKey)) {
          attrs.n(oKey, userParams.A(oKey));
        }
      }
      iConnectionProps.gM(attrs);
      // Att.c with true yields the URL stored as url; AuthToken and AuthKey are written only when
      // non-empty.
      string authTokenURI = Att.c(iConnectionProps, oDriver, true);
      oDriver.EK("url", authTokenURI);
      if (!tX.oP(iConnectionProps.ic())) {
        oDriver.EK("AuthToken", iConnectionProps.ic());
      }
      if (!tX.oP(iConnectionProps.ie())) {
        oDriver.EK("AuthKey", iConnectionProps.ie());
      }
      // For OAuth 1.0, each user parameter is written back as OAuthParam:<name>. A name with a
      // colon after its first character is first cut by ULt.A at the position after that colon.
      if (parms.iU("OAuthVersion").Equals("1.0")) {
        UpR kEmu2 = iConnectionProps.ig().M();
        while (kEmu2.sm()) {
          string attrName = (string)kEmu2.sa();
          if (attrName.IndexOf(':') > 0) {
            attrName = ULt.A(attrName, attrName.IndexOf(':') + 1);
          }
          oDriver.EK("OAuthParam:" + attrName, (string)iConnectionProps.ig().A(attrName));
        }
      }
      oDriver.dr();
    }
  }

  internal class AWi : Ve {
    public string QL() {
      string result = "";
      return result;
    }

    /// <summary>
    /// Requires authorize_url and client_id. The optional settings follow AWB's pattern, but
    /// sign_method also allows RSA-SHA1 and grant_type accepts only Code or Implicit.
    /// </summary>
    public void QQ(Ucf oDriver) {
      if (tX.oP(oDriver.NX("authorize_url"))) {
        throw new tS("authorize_url is required");
      }

      if (tX.oP(oDriver.NX("client_id"))) {
        throw new tS("client_id is required");
      }

      if (!tX.oP(oDriver.NX("version")) && !tX.Dm(oDriver.NX("version"), "") && !tX.Dm(oDriver.NX("version"), "1.0") && !tX.Dm(oDriver.NX("version"), "2.0")) {
        throw new tS("version should be set to one of these values: 1.0,2.0");
      }

      if (!tX.oP(oDriver.NX("sign_method")) && !tX.Dm(oDriver.NX("sign_method"), "") && !tX.Dm(oDriver.NX("sign_method"), "HMAC-SHA1") && !tX.Dm(oDriver.NX("sign_method"), "RSA-SHA1") && !tX.Dm(oDriver.NX("sign_method"), "PLAINTEXT")) {
        throw new tS("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
      }

      if (!tX.oP(oDriver.NX("grant_type")) && !tX.Dm(oDriver.NX("grant_type"), "") && !tX.Dm(oDriver.NX("grant_type"), "Code") && !tX.Dm(oDriver.NX("grant_type"), "Implicit")) {
        throw new tS("grant_type should be set to one of these values: Code,Implicit");
      }

      if (!tX.oP(oDriver.NX("proxy_auto")) && !tX.Dm(oDriver.NX("proxy_auto"), "") && !tX.Dm(oDriver.NX("proxy_auto"), "TRUE") && !tX.Dm(oDriver.NX("proxy_auto"), "FALSE")) {
        throw new tS("proxy_auto should be set to one of these values: TRUE,FALSE");
      }

      if (!tX.oP(oDriver.NX("")) && !tX.Dm(oDriver.NX(""), "") && !tX.Dm(oDriver.NX(""), "BASIC") && !tX.Dm(oDriver.NX(""), "DIGEST") && !tX.Dm(oDriver.NX(""), "PROPRIETARY") && !tX.Dm(oDriver.NX(""), "NONE") && !tX.Dm(oDriver.NX(""), "NTLM") && !tX.Dm(oDriver.NX(""), "NEGOTIATE")) {
        throw new tS("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
      }

      if (!tX.oP(oDriver.NX("proxy_ssltype")) && !tX.Dm(oDriver.NX("proxy_ssltype"), "") && !tX.Dm(oDriver.NX("proxy_ssltype"), "AUTO") && !tX.Dm(oDriver.NX("proxy_ssltype"), "ALWAYS") && !tX.Dm(oDriver.NX("proxy_ssltype"), "NEVER") && !tX.Dm(oDriver.NX("proxy_ssltype"), "TUNNEL")) {
        throw new tS("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
      }

      if (!tX.oP(oDriver.NX("firewall_type")) && !tX.Dm(oDriver.NX("firewall_type"), "") && !tX.Dm(oDriver.NX("firewall_type"), "NONE") && !tX.Dm(oDriver.NX("firewall_type"), "TUNNEL") && !tX.Dm(oDriver.NX("firewall_type"), "SOCKS4") && !tX.Dm(oDriver.NX("firewall_type"), "SOCKS5")) {
        throw new tS("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
      }

      // Defaults go in only after every check passes; Att.c with false then runs, and its return
      // value is discarded.
      Atd iConnectionProps = Atd.YH(oDriver);
      if (tX.oP(iConnectionProps.q())) {
        iConnectionProps.M("1.0");
      }
      if (tX.oP(iConnectionProps.@in())) {
        iConnectionProps.M("");
      }
      if (tX.oP(iConnectionProps.iS())) {
        iConnectionProps.gY("CODE");
      }
      if (tX.oP(iConnectionProps.KX())) {
        iConnectionProps.Yf("FALSE");
      }
      if (tX.oP(iConnectionProps.KR())) {
        iConnectionProps.Ye("BASIC");
      }
      if (tX.oP(iConnectionProps.Ka())) {
        iConnectionProps.YV("AUTO");
      }
      if (tX.oP(iConnectionProps.Kc())) {
        iConnectionProps.Yd("NONE");
      }
      Att.c(iConnectionProps, oDriver, false);
    }
  }

  internal class AWK : AAf {
    private ASA helper;

    /// <summary>
    /// Runs base setup o first, then creates ASA and calls F and then v on it; after that it calls
    /// x with false for six property names.
    /// </summary>
    public override void yO(Ucf main, SO connectorInformation, UOy objOdbcProps) {
      o(main, connectorInformation, objOdbcProps);

      helper = new ASA(main, connectorInformation, objOdbcProps);
      helper.F();
      helper.v();

      x("notifyUsers", false);
      x("PageSize", false);
      x("IgnorePermissionsErrors", false);
      x("_noCriteriaSpecified", false);
      x("Timezone", false);
      x("UseDefaultOrderBy", false);
    }
  }

  /// <summary>
  /// sw takes the CustomFieldsType map from the driver parameters, and sG writes each field's value
  /// under the column name in B when the value is non-empty.
  /// </summary>
  internal class AWZ : Amh {
    private UgZ<string, AAd.Ht> customFieldTypes;

    public override void sw(Ucf dcParms) {
      customFieldTypes = ((UgZ<string, AAd.Ht>) dcParms.iy("CustomFieldsType"));
    }

    public override void sG(UOy parms) {
      UpR sKeys = customFieldTypes.e();
      while (sKeys.sm()) {
        string sKey = (string) sKeys.sa();
        string evdefenName = customFieldTypes.l(sKey).B;
        AAd.Ht col = customFieldTypes.l(sKey);
        string sJiraValue = GetCustomFieldValue(col, parms);
        if (!tX.oP(sJiraValue)) {
          parms.rC(evdefenName, sJiraValue);
        }
      }
    }    

    private string GetCustomFieldValue(AAd.Ht col, UOy parms) {
      ULc sb = new ULc();
      // Select fields read <o>_value and, when present, <o>_child_value. Example: o "cf_1" with
      // cf_1_value "A" and cf_1_child_value "B" gives "A->B".
      if (col.x == AAd.Hl.JIRASELECT) {
        string sIDKey = col.o + "_value";
        if (parms.iH(sIDKey) != 0) {
          if (parms.iU(sIDKey) != null) {
            sb.dJ(parms.iU(sIDKey));
          }
          sIDKey = col.o + "_child_value";
          if (parms.iH(sIDKey) != 0) {
            string sSubIDValue = parms.iU(sIDKey);
            if (!tX.oP(sSubIDValue)) {
              sb.dJ("->").dJ(sSubIDValue);
            }
          }
        }
      } else {
        // Other fields try six key forms in order: the base name, an alias built by rO after the
        // last underscore, the _{0}_name and _{0}_value patterns, then _name and _value. A key
        // with a direct value wins; otherwise indexed keys from tX.uJ, counting up from 0, are
        // joined with commas, and the first key that yields any stops the search.
        int ind = col.o.LastIndexOf("_");
        ULc sAlias = new ULc(col.o);
        sAlias.rO(ind + 1, "{0}_");
        string sFormat = col.o + "_{0}_";
        string[] aParmKeys = new string[] { col.o, sAlias.ToString(), sFormat + "name", sFormat + "value", col.o + "_name", col.o + "_value" };
        foreach (string sParmKey in aParmKeys) {
          if (parms.iU(sParmKey) != null) {
            sb.dJ(parms.iU(sParmKey));
            break;
          }
          int i = 0;
          while (parms.iH(tX.uJ(sParmKey, i + "")) != 0) {
            string sValue = parms.iU(tX.uJ(sParmKey, i + ""));
            sb.dJ(i == 0 ? sValue : "," + sValue);
            i++;
          }
          if (i != 0) {
            break;
          }
        }
      }
      string sCurVal = sb.ToString();
      return sCurVal;
    }
  }
}
