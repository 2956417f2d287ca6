/*
 * Copies connection-string settings from the request's "connection" object into the LDAP property
 * set, renaming several keys on the way (user becomes authdn, Version or LDAPVersion becomes
 * version, and so on). After HF.Q runs, each optional setting is copied only when BV.Ag returns
 * false for its value, so a setting that is left out does not overwrite what the property set
 * already holds. Server is required unless UseDefaultDC is on, and in that mode a missing BaseDN
 * is built from the domain controller name. Integrated security is handled last, so its blanking
 * of authdn and password wins over the copies made earlier.
 */
using System;
using System.Text;

namespace calvidex {
  internal class VVF {
    public static void o(aGu request, acO properties) {
      cy connection = (cy) request.rn("connection");
      HF.Q(properties, connection);
      bool integratedSecurity = BV.WD(connection.WG("IntegratedSecurity"), false);
      bool useDefaultDC = BV.WD(connection.WG("UseDefaultDC"), false);
      
      if (useDefaultDC) {
        properties.eh("UseDefaultDC", useDefaultDC.ToString());
      }
      if (!BV.Ag(connection.WG("user"))) {
        properties.eh("authdn", connection.WG("user"));
      }
      if (!BV.Ag(connection.WG("password"))) {
        properties.eh("password", connection.WG("password"));
      }
      if (!BV.Ag(connection.WG("server"))) {
        properties.eh("server", connection.WG("server"));
      }
      else if (!useDefaultDC) {
        throw VVJ.Q("500", "Property ' {0} ' must be specified in connection string.", new object[] { "server" });
      }
      if (!BV.Ag(connection.WG("port"))) {
        properties.eh("port", connection.WG("port"));
      }
      if (!BV.Ag(connection.WG("Version"))) {
        properties.eh("version", connection.WG("Version"));
      }
      else if (!BV.Ag(connection.WG("LDAPVersion"))) {
        properties.eh("version", connection.WG("LDAPVersion"));
      }
      if (!BV.Ag(connection.WG("BaseDN"))) {
        properties.eh("basedn", connection.WG("BaseDN"));
      }
      else if (useDefaultDC) {
        iiF locator=new iiF();
        locator.SL("UseDefaultDC=true");
        string[] domainParts = BV.WZ(locator.SL("DomainController"), ".");
        StringBuilder baseDn = new StringBuilder();
        // Prefixes each part with DC= and joins the parts with commas, so if BV.WZ yields "corp",
        // "example", "com" the result is "DC=corp,DC=example,DC=com". An empty array gives an
        // empty basedn.
        for (int index = 0; index < domainParts.Length; index++) {
          baseDn.Append(index == 0 ? ("DC=" + domainParts[index]) : (",DC=" + domainParts[index]));
        }
        properties.eh("basedn", baseDn.ToString());
      }
      if (!BV.Ag(connection.WG("schema"))) {
        properties.eh("schema", connection.WG("schema"));
      }
      if (!BV.Ag(connection.WG("PageSize"))) {
        properties.eh("pagesize", connection.WG("PageSize"));
      }
      if (!BV.Ag(connection.WG("Scope"))) {
        properties.eh("Scope", connection.WG("Scope"));
      }
      if (!BV.Ag(connection.WG("FollowReferrals"))) {
        properties.eh("followreferrals", connection.WG("FollowReferrals"));
      }
      if (!BV.Ag(connection.WG("UseManagedSecurityAPI"))) {
        // The raw value is parsed as a boolean with false as the fallback, then written back
        // upper-cased instead of being copied verbatim.
        bool useManagedApi = BV.WD(connection.WG("UseManagedSecurityAPI"), false);
        properties.eh("UseManagedSecurityAPI", BV.Ax(useManagedApi).ToUpper());
      }
      if (!BV.Ag(connection.WG("AuthMechanism"))) {
        properties.eh("authmechanism", connection.WG("AuthMechanism"));
      }
      if (!BV.Ag(connection.WG("connectionobject"))) {
        properties.eh("connectionobject", connection.WG("connectionobject"));
      }
      if (!BV.Ag(connection.WG("FriendlyGUID"))) {
        properties.eh("FriendlyGUID", connection.WG("FriendlyGUID"));
      }
      if (!BV.Ag(connection.WG("FriendlySID"))) {
        properties.eh("FriendlySID", connection.WG("FriendlySID"));
      }
      // Runs after all copies: unless BV.Wx matches the mechanism, whose fallback is SIMPLE,
      // against NEGOTIATE, the call throws. Otherwise the user and password copied above are
      // overwritten with empty strings.
      if (integratedSecurity) {
        string authMechanism = BV.Wk(properties.KO("AuthMechanism"), "SIMPLE");
        if (!BV.Wx(authMechanism, "NEGOTIATE")) {
          throw new Ql("LDAP", "Integrated Authentication only supported when AuthMechanism is set to NEGOTITATE");
        }
        properties.eh("authdn", "");
        properties.eh("password", "");
      }
    }
  }

}
