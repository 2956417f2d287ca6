/*
 * Resets one named connection setting to its built-in default value. The caller passes the
 * setting's display name, and the single override walks a fixed chain of name checks in source
 * order. The first check that matches writes one constant into the field paired with that name and
 * returns true. If no name matches, the method returns false and leaves every field as it was.
 * Nothing is parsed or validated here: each default is a literal already typed to match the field
 * it is assigned to.
 */
using System;
using System.Data.Common;

namespace EvdeFen.ODBCm.Redshift
{
 internal sealed partial class Jq : Ji
 {

 /// <summary>
 /// Returns true when j names a setting known to this class, after storing that setting's default,
 /// and false otherwise. For example, l("Port") sets qK to the string "5439" and returns true,
 /// while l("Nonexistent") runs every comparison, matches none and returns false with no side
 /// effect. A match is whatever aao.Compare reports as 0, so any looseness in matching comes from
 /// aao and not from this method. Each call resets exactly one field, so callers that need all
 /// defaults must call it once per name.
 /// </summary>
 public override bool l(string j) {

      // Each branch compares against one literal and returns at once on a match. The names are
      // distinct, so reordering the branches would not change any result, only how many
      // comparisons a lookup costs. If a name were ever added twice, only the first branch would
      // run.
      if (0 == aao.Compare(j, "Allow Prepared Statement")) {
        v = ((bool)true);
        return true; 
      }
      if (0 == aao.Compare(j, "Auth Scheme")) {
        t = ((string)"Basic");
        return true; 
      }
      if (0 == aao.Compare(j, "Auto Cache")) {
        xp = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Auto Create")) {
        f = ((bool)false);
        return true; 
      }
      // Credential and identity settings such as this one default to an empty string rather than
      // null. Code reading these fields after a reset therefore gets a string reference either
      // way.
      if (0 == aao.Compare(j, "AWS Access Key")) {
        q = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "AWS Principal ARN")) {
        x = ((string)"");
        return true; 
      }
      // The region default is an uppercase token stored as plain text. It is not checked against
      // any list here.
      if (0 == aao.Compare(j, "AWS Region")) {
        e = ((string)"NORTHERNVIRGINIA");
        return true; 
      }
      if (0 == aao.Compare(j, "AWS Role ARN")) {
        g = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "AWS Secret Key")) {
        o = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "AWS Session Token")) {
        I = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Azure Tenant")) {
        xr = ((string)"");
        return true; 
      }
      // Batch Size is an int field reset to 0, unlike several numeric-looking settings further
      // down that are held as strings.
      if (0 == aao.Compare(j, "Batch Size")) {
        s = ((int)0);
        return true; 
      }
      if (0 == aao.Compare(j, "Browsable Schemas")) {
        S = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Cache Connection")) {
        Y = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Cache Driver")) {
        h = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Cache Location")) {
        // The cache path keeps the %APPDATA% placeholder literally. This method does not expand
        // environment variables, so any expansion has to happen wherever the value is later used.
        xy = ((string)"%APPDATA%\\EvdeFen\\Redshift Data Provider");
        return true; 
      }
      if (0 == aao.Compare(j, "Cache Metadata")) {
        D = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Cache Provider")) {
        xz = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Cache Tolerance")) {
        // Cache Tolerance is stored as the int 600. Timeout, further down, is an int too, so these
        // two can be compared numerically without parsing.
        y = ((int)600);
        return true; 
      }
      if (0 == aao.Compare(j, "Callback URL")) {
        za = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "COPY Conversion Parameters")) {
        K = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Database")) {
        P = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Db Groups")) {
        A = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Default Domain")) {
        n = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Enable Foreign Key Detection")) {
        p = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Fetch Result Set Metadata")) {
        L = ((bool)false);
        return true; 
      }
      // The firewall group mirrors the proxy and SSH groups further down: password, server and
      // user reset to empty strings. Firewall Port here is an int (0), while Firewall Type resets
      // to "NONE".
      if (0 == aao.Compare(j, "Firewall Password")) {
        c = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Firewall Port")) {
        i = ((int)0);
        return true; 
      }
      if (0 == aao.Compare(j, "Firewall Server")) {
        R = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Firewall Type")) {
        B = ((string)"NONE");
        return true; 
      }
      if (0 == aao.Compare(j, "Firewall User")) {
        zg = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Ignored Schemas")) {
        d = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Include Dual Table")) {
        zn = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Include Table Types")) {
        zs = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Initiate OAuth")) {
        // Initiate OAuth resets to the token "GETANDREFRESH" as text. Any code that acts on it
        // compares strings, not an enum.
        zw = ((string)"GETANDREFRESH");
        return true; 
      }
      if (0 == aao.Compare(j, "Insert Mode")) {
        u = ((string)"DML");
        return true; 
      }
      if (0 == aao.Compare(j, "Is Serverless")) {
        k = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Limit Key Size")) {
        zx = ((int)255);
        return true; 
      }
      if (0 == aao.Compare(j, "Location")) {
        // Location uses the same literal prefix as Cache Location with a further segment appended.
        // Changing one path without the other would make them diverge.
        Z = ((string)"%APPDATA%\\EvdeFen\\Redshift Data Provider\\Schema");
        return true; 
      }
      if (0 == aao.Compare(j, "Logfile")) {
        qt = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Log Modules")) {
        qq = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "LZ4 Compression")) {
        N = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Map Bigint To Varchar")) {
        aaa = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Map To Int")) {
        aab = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Map To Long Varchar")) {
        // Map To Long Varchar is a string field whose default is the text "-1", whereas Max Log
        // File Count and Max Rows are int fields holding the number -1. A change must keep each
        // field's type.
        qx = ((string)"-1");
        return true; 
      }
      if (0 == aao.Compare(j, "Map To WVarchar")) {
        aac = ((bool)true);
        return true; 
      }
      if (0 == aao.Compare(j, "Maximum Column Size")) {
        aad = ((int)16000);
        return true; 
      }
      if (0 == aao.Compare(j, "Max Log File Count")) {
        aae = ((int)-1);
        return true; 
      }
      if (0 == aao.Compare(j, "Max Log File Size")) {
        // Max Log File Size keeps its unit inside the string ("100MB"), so consumers must parse
        // the suffix rather than read a number.
        qe = ((string)"100MB");
        return true; 
      }
      if (0 == aao.Compare(j, "Max Rows")) {
        aaf = ((int)-1);
        return true; 
      }
      if (0 == aao.Compare(j, "OAuth Access Token")) {
        qg = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "OAuth Client Id")) {
        qo = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "OAuth Client Secret")) {
        qI = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "OAuth Expires In")) {
        qv = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "OAuth Settings Location")) {
        // The OAuth settings location default contains a %DSN% placeholder inside a URI-like
        // string. It is stored unresolved here.
        qS = ((string)"registry://%DSN%");
        return true; 
      }
      if (0 == aao.Compare(j, "OAuth Token Timestamp")) {
        qY = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "OAuth Verifier")) {
        qh = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Offline")) {
        X = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Other")) {
        ql = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Password")) {
        qm = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "PKCE Verifier")) {
        qw = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Port")) {
        // Port is a string field ("5439"), while Proxy Port below is an int field (80). A new
        // default must use the literal type of its own field, or the assignment will not compile.
        qK = ((string)"5439");
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy Auth Scheme")) {
        qP = ((string)"BASIC");
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy Auto Detect")) {
        aag = ((bool)true);
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy Exceptions")) {
        qA = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy Password")) {
        qn = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy Port")) {
        aah = ((int)80);
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy Server")) {
        qc = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy SSL Type")) {
        // Proxy SSL Type resets to "AUTO" and Proxy Auto Detect to true. These are among the few
        // settings whose defaults are not empty or false.
        qR = ((string)"AUTO");
        return true; 
      }
      if (0 == aao.Compare(j, "Proxy User")) {
        qB = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Query Passthrough")) {
        W = ((bool)true);
        return true; 
      }
      if (0 == aao.Compare(j, "Readonly")) {
        aai = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Redshift To S3 Role ARN")) {
        qF = ((string)"default");
        return true; 
      }
      if (0 == aao.Compare(j, "RTK")) {
        qd = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "S3 Bucket")) {
        qJ = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "S3 Bucket Folder")) {
        qu = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Scope")) {
        qZ = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Server")) {
        xt = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Auth Mode")) {
        xq = ((string)"Password");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Client Cert")) {
        xx = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Client Cert Password")) {
        xe = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Client Cert Subject")) {
        // Both client-certificate subject settings, SSH here and SSL below, default to "*". The
        // certificate type defaults differ: "PEMKEY_FILE" for SSH and "USER" for SSL.
        xg = ((string)"*");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Client Cert Type")) {
        xo = ((string)"PEMKEY_FILE");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Password")) {
        xI = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Port")) {
        // SSH Port is a string ("22"), consistent with Port but not with Proxy Port or Firewall
        // Port.
        xv = ((string)"22");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Server")) {
        xS = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH Server Fingerprint")) {
        xY = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSH User")) {
        xh = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSL Client Cert")) {
        xl = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSL Client Cert Password")) {
        xm = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSL Client Cert Subject")) {
        xw = ((string)"*");
        return true; 
      }
      if (0 == aao.Compare(j, "SSL Client Cert Type")) {
        xK = ((string)"USER");
        return true; 
      }
      if (0 == aao.Compare(j, "SSL Server Cert")) {
        xP = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSO Exchange Url")) {
        xA = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSO Login URL")) {
        xn = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "SSO Properties")) {
        xc = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Strip Out Nulls")) {
        aaj = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Tables")) {
        xR = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Timeout")) {
        // Timeout is an int field reset to 10.
        a = ((int)10);
        return true; 
      }
      if (0 == aao.Compare(j, "Time Zone")) {
        xB = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Upper Case Identifiers")) {
        aak = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "User")) {
        xF = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Use SSH")) {
        aal = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Use SSL")) {
        // Use SSL defaults to true while Use SSH defaults to false. Resetting both flips them to
        // these values regardless of what was set earlier.
        aam = ((bool)true);
        return true; 
      }
      if (0 == aao.Compare(j, "Use UID For Staging")) {
        aan = ((bool)false);
        return true; 
      }
      if (0 == aao.Compare(j, "Verbosity")) {
        // Verbosity is stored as the string "1", not as a number.
        xd = ((string)"1");
        return true; 
      }
      if (0 == aao.Compare(j, "Views")) {
        xJ = ((string)"");
        return true; 
      }
      if (0 == aao.Compare(j, "Visibility")) {
        xu = ((string)"");
        return true; 
      }

 // Reached only when none of the names above matched. In that case no field has been written, so a
 // false result means the call had no effect.
 return false; }

 }
}
