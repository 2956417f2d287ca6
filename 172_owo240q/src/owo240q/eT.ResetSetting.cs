using System;


namespace owo240q {
  /// <summary>
  /// Resets a named connection property to its default value.
  /// </summary>
  internal sealed partial class eT : eD {

    /// <summary>
    /// Returns true only when propertyName selects one of the listed branches, so a caller can tell
    /// a reset setting from an unknown name. Every branch returns at once, so at most one field
    /// changes per call. Callers that need every setting reset must call this once per name.
    /// </summary>
    public override bool I(string propertyName) {
      // Each test asks wu.Compare for zero rather than relying on a bool, and the tests run in
      // source order. If two names ever compared equal to the same input, only the earlier branch
      // would run.
      if(0==wu.Compare(propertyName,"Account")) {
        w = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Allow Prepared Statement")) {
        v = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Allow User Variables")) {
        n = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Application Name")) {
        y = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Async Query Timeout")) {
        // Numeric defaults are plain literals here. For example, "Async Query Timeout" resets to
        // 300 and "Cache Tolerance" to 600; the units are not set in this method.
        a = 300;
        return true;
      }
      if(0==wu.Compare(propertyName,"Auth Scheme")) {
        C = "OAuth";
        return true;
      }
      if(0==wu.Compare(propertyName,"Auto Cache")) {
        R = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Azure Resource")) {
        t = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Azure Tenant")) {
        o = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Batch Mode")) {
        qt = "Auto";
        return true;
      }
      if(0==wu.Compare(propertyName,"Batch Size")) {
        // A batch size of zero is the reset value, stored next to the "Auto" keyword that "Batch
        // Mode" gets. Any meaning of zero is left to the code that reads J.
        J = 0;
        return true;
      }
      if(0==wu.Compare(propertyName,"Binding Type")) {
        Q = "DEFAULT";
        return true;
      }
      if(0==wu.Compare(propertyName,"Browsable Schemas")) {
        p = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Cache Connection")) {
        U = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Cache Driver")) {
        qu = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Cache Location")) {
        // The path is stored with %APPDATA% unexpanded. "Credentials Location" and "Location"
        // follow the same pattern, so any expansion happens outside this method.
        qv = "%APPDATA%\\EvdeFen\\Snowflake Data Provider";
        return true;
      }
      if(0==wu.Compare(propertyName,"Cache Metadata")) {
        D = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Cache Provider")) {
        B = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Cache Tolerance")) {
        T = 600;
        return true;
      }
      if(0==wu.Compare(propertyName,"Callback URL")) {
        qw = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Credentials Location")) {
        x = "%APPDATA%\\EvdeFen\\Snowflake Data Provider\\CredentialsFile.txt";
        return true;
      }
      if(0==wu.Compare(propertyName,"Custom Stage")) {
        i = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Database")) {
        s = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Default Domain")) {
        qx = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Enable Foreign Key Detection")) {
        X = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"External Stage AWS Access Key")) {
        qy = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"External Stage AWS Secret Key")) {
        qz = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"External Stage Azure SAS Token")) {
        M = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"External Token")) {
        ri = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Firewall Password")) {
        h = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Firewall Port")) {
        // Port settings differ: "Firewall Port" resets to 0 while "Proxy Port" resets to 80.
        rm = 0;
        return true;
      }
      if(0==wu.Compare(propertyName,"Firewall Server")) {
        E = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Firewall Type")) {
        // Keyword defaults are uppercase, such as "NONE", "DEFAULT", "USER" and "AUTO", while
        // others use mixed case, such as "Auto", "None" and "OAuth". Each literal is kept exactly
        // as it appears here.
        N = "NONE";
        return true;
      }
      if(0==wu.Compare(propertyName,"Firewall User")) {
        ro = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Ignore Case")) {
        rz = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Include Dual Table")) {
        ud = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Include Table Types")) {
        O = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Initiate OAuth")) {
        z = "GETANDREFRESH";
        return true;
      }
      if(0==wu.Compare(propertyName,"Limit Key Size")) {
        H = 255;
        return true;
      }
      if(0==wu.Compare(propertyName,"Location")) {
        yw = "%APPDATA%\\EvdeFen\\Snowflake Data Provider\\Schema";
        return true;
      }
      if(0==wu.Compare(propertyName,"Logfile")) {
        yy = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Log Modules")) {
        yC = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Map Bigint To Varchar")) {
        e = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Map To Int")) {
        S = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Map To Long Varchar")) {
        // This default is the string "-1", not a number. "Max Rows" and "Max Log File Count" store
        // -1 as integers, so a change to one form does not carry over to the other.
        yt = "-1";
        return true;
      }
      if(0==wu.Compare(propertyName,"Map To WVarchar")) {
        c = true;
        return true;
      }
      if(0==wu.Compare(propertyName,"Maximum Column Size")) {
        // Size limits differ per setting. "Maximum Column Size" resets to 16000 and "Limit Key
        // Size" to 255.
        G = 16000;
        return true;
      }
      if(0==wu.Compare(propertyName,"Max Log File Count")) {
        ug = -1;
        return true;
      }
      if(0==wu.Compare(propertyName,"Max Log File Size")) {
        // The size keeps its unit inside the string, "100MB", so whatever reads yo has to parse
        // the suffix.
        yo = "100MB";
        return true;
      }
      if(0==wu.Compare(propertyName,"Max Rows")) {
        ul = -1;
        return true;
      }
      if(0==wu.Compare(propertyName,"Max Threads")) {
        // Thread count is stored as the string "5" rather than an int, as "Verbosity" is stored as
        // "1".
        yg = "5";
        return true;
      }
      if(0==wu.Compare(propertyName,"Merge Delete")) {
        ur = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Merge Insert")) {
        j = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Merge Update")) {
        P = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"MFA Passcode")) {
        yQ = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Access Token")) {
        yp = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Access Token URL")) {
        yU = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Authenticator")) {
        yJ = "None";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Authorization URL")) {
        yR = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Client Id")) {
        yB = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Client Secret")) {
        yk = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Expires In")) {
        yx = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Refresh Token")) {
        yi = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Settings Location")) {
        ys = "registry://%DSN%";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Token Timestamp")) {
        yv = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"OAuth Verifier")) {
        yl = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Offline")) {
        uw = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Other")) {
        yd = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Pagesize")) {
        // The page size resets to 5000 rows per call of this branch, not to zero or -1.
        vn = 5000;
        return true;
      }
      if(0==wu.Compare(propertyName,"Password")) {
        yM = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"PKCE Verifier")) {
        yA = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Private Key")) {
        yh = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Private Key Password")) {
        yE = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Private Key Subject")) {
        // The subject default "*" is a single wildcard character rather than an empty string,
        // unlike the other private key fields.
        yN = "*";
        return true;
      }
      if(0==wu.Compare(propertyName,"Private Key Type")) {
        yf = "USER";
        return true;
      }
      if(0==wu.Compare(propertyName,"Proof Key")) {
        yz = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy Auth Scheme")) {
        Cw = "BASIC";
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy Auto Detect")) {
        // Most boolean settings reset to false. The exceptions are this one, "Map To WVarchar" and
        // "Use Virtual Hosting", which reset to true.
        wb = true;
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy Exceptions")) {
        Cy = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy Password")) {
        CC = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy Port")) {
        wd = 80;
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy Server")) {
        Ct = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy SSL Type")) {
        Co = "AUTO";
        return true;
      }
      if(0==wu.Compare(propertyName,"Proxy User")) {
        Cg = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Query Passthrough")) {
        wg = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Readonly")) {
        b = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Replace Invalid UTF8 Chars")) {
        wj = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Retry On S3 Timeout")) {
        wn = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"Role Name")) {
        CQ = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"RTK")) {
        Cp = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"S3 Domain")) {
        CU = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Schema")) {
        CJ = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Scope")) {
        CR = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Session Idle Timeout")) {
        // The two timeouts here reset to different values: 240 for "Session Idle Timeout" and 120
        // for "Timeout".
        wo = 240;
        return true;
      }
      if(0==wu.Compare(propertyName,"Session Parameters")) {
        CB = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"SSL Server Cert")) {
        Ck = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"SSO Properties")) {
        Cx = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"State")) {
        Ci = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Tables")) {
        Cs = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Timeout")) {
        wr = 120;
        return true;
      }
      if(0==wu.Compare(propertyName,"Upper Case Identifiers")) {
        ws = false;
        return true;
      }
      if(0==wu.Compare(propertyName,"URL")) {
        Cv = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"User")) {
        Cl = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Use Virtual Hosting")) {
        K = true;
        return true;
      }
      if(0==wu.Compare(propertyName,"Verbosity")) {
        // Verbosity is the string "1", kept as text like "Max Threads".
        Cd = "1";
        return true;
      }
      if(0==wu.Compare(propertyName,"Views")) {
        CM = "";
        return true;
      }
      if(0==wu.Compare(propertyName,"Warehouse")) {
        CA = "";
        return true;
      }
      // An unknown, misspelled or otherwise unmatched name leaves every field as it was. The false
      // result is the caller's only sign that nothing was reset.
      return false;
    }
  }
}
