/*
 * Holds a driver's fixed metadata as static members: identity strings, a capability list,
 * supported operators, and connection property names grouped as passwords, secrets and OAuth
 * values. K and j build their results on first use and cache them in static fields. c answers a
 * property name through cJ.DE comparisons and returns null for names it does not know. i passes
 * profile lookup to P.y, while m and the SNO case of c hand off to A.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace frp240r
{
  internal sealed class N
  {
    public static string ng = "9175";

    public static string r = "Amazon Redshift";

    public static string G = "FRDKA";

    public static string l = "EvdeFen.ODBC.Redshift";

    public static string J = "odbc";

    public static string F = "24.0.9175.0";

        public static string Q = "EvdeFen ODBC Driver for Amazon Redshift 2024";

        public static string[] x = { "_odbc" }; 

    /// <summary>
    /// Each property group is a separate static array, and the getters return these same instances,
    /// so a caller that writes into one changes what every later caller sees.
    /// </summary>
    private static string[] passwordProperties = { "FirewallPassword", "IdPPassword", "OdaPassword", "Password", "ProxyPassword", "PWD", "SSHClientCertPassword", "SSHPassword", "SSLClientCertPassword" };
    
    private static string[] secretProperties = { "AWSAccessKey", "AWSSecretKey", "AWSSessionToken", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthVerifier", "OEMKey", "PKCEVerifier", "PLI", "SSHClientCert", "SSLCert", "SSLClientCert", "SSLServerCert" };
    
    private static string[] oauthProperties = { "OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthTokenTimestamp" };
    
    private static string[] emptyProperties = {  };
    
    /// <summary>
    /// Builds the comma-separated capability string once while holding syncRoot, so every caller
    /// gets the same cached string; the list ends with a trailing comma.
    /// </summary>
    public static string K()
    {
      lock(syncRoot)
      {
        if (capabilities == null) capabilities = "joinsfull,aggs,count,orderby,limit,like,distinct,groupby,groupbynorelation,subqueriesfull,with,having,union,unionall,case,bulkinsert,bulkupdate,bulkdelete,select,insert,update,delete,merge,create,alter,drop,multiplecats,multipleschemas,multistatements,disablenullconstraint,";
        return capabilities;
      }
    }

    public static string[] j()
    {
      // This check is made without a lock, so two callers on the first use may each build the
      // array; both arrays hold the same 21 entries, and the later assignment is the one kept.
      if (supportedOperators == null)
      {
          List<string> operators = new List<string>();
          operators.Add("=");
          operators.Add(">");
          operators.Add("<");
          operators.Add(">=");
          operators.Add("<=");
          operators.Add("<>");
          operators.Add("!=");
          operators.Add("LIKE");
          operators.Add("NOT LIKE");
          operators.Add("IN");
          operators.Add("NOT IN");
          operators.Add("IS NULL");
          operators.Add("IS NOT NULL");
          operators.Add("AND");
          operators.Add("OR");
          operators.Add("+");
          operators.Add("-");
          operators.Add("*");
          operators.Add("/");
          operators.Add("%");
          operators.Add("||");
          supportedOperators = operators.ToArray();
      }      
      return supportedOperators;
    }

    public static FN i(string name)
    {
      return frp240r.P.y(name);
    }

    public static string[] P()
    {
      return secretProperties;
    }

    public static string[] t()
    {
      return passwordProperties;
    }

    /// <summary>
    /// Builds a new array on each call, secret names first and password names after; with 14 secret
    /// and 9 password names this gives 23 entries, with "FirewallPassword" at index 14. A name that
    /// appears in both groups is not removed.
    /// </summary>
    public static string[] B()
    {
      string[] all = new string[secretProperties.Length + passwordProperties.Length]; 
      Array.Copy(secretProperties, 0, all, 0, secretProperties.Length); 
      Array.Copy(passwordProperties, 0, all, secretProperties.Length, passwordProperties.Length); 
      return all; 
    }

    public static string[] d()
    {
      return oauthProperties;
    }

    public static string[] a()
    {
      return emptyProperties;
    }

    public static void h()
    {
      // The setting is passed to a new TY instance as a single name=value string.
      new TY().E("UseFIPSCompliantAPI=true");
    }

    /// <summary>
    /// Names are tested in a fixed order and the first match wins; a name that matches nothing
    /// returns null. The Version branch returns its own literal rather than reading F, so changing
    /// F does not change the value returned here.
    /// </summary>
    public static string c(string c)
    {
      if (cJ.DE("Product", c)) 
        return Q;
            if (cJ.DE("Edition", c)) 
        return J;
            if (cJ.DE("Version", c)) 
        return "24.0.9175.0";
            if (cJ.DE("Datasource", c)) 
        return r;
            if (cJ.DE("NodeId", c))
        return E.K();
            if (cJ.DE("HelpURL", c))
        return "https://docs.example/help/FRK/odbc/default.htm";
            if (cJ.DE("SKU", c))
        return "FRK";
            if (cJ.DE("Lang", c))
        return "en";
            if (cJ.DE("License", c))
        return "";
      if (cJ.DE("Location", c))
        return Assembly.GetExecutingAssembly().Location;
            if (cJ.DE("Environment", c))
        return Environment.Version.ToString();
      if (cJ.DE("DataSyncVersion", c))
        return "Standard";
      if (cJ.DE("DataSyncCategory", c))
        return "Source,Cloud Destination";
            if (cJ.DE("AppCfg", c))
        return "CHECK_COLUMN_SUPPORTED"; 
            if (cJ.DE("DefaultLocation", c))
        return GetDefaultLocation(); 
            if (cJ.DE("RealDB", c))
        return "true";
      if (cJ.DE("MarketingCategory", c))
        return "database,datawarehouse";
            if (cJ.DE("WhiteLabel", c))
        return "false";
            // If A.r throws, the exception is swallowed and null is returned, the same result as
            // for an unknown name.
            if (cJ.DE("SNO", c))
      {
        try
        {
          return A.r(null, null, null);
        }
        catch (System.Exception)
        {
          return null;
        }
      }
            return null;
    }

    public static JMA m()
    {
      JMA ja = A.l(); 
      return ja;
    }

    /// <summary>
    /// The only lock object, used just by K; j does not take it.
    /// </summary>
    private static object syncRoot = new object();

    private static string[] supportedOperators;

    private static string capabilities;

    public static bool R = true;

    private static string GetDefaultLocation()
    {
      // Joined piece by piece into "%APPDATA%\EvdeFen\Redshift Data Provider\Schema"; the
      // variable is left unexpanded for the caller.
      string[] m = new string[5];
      m[0] = "%";
      m[1] = "A"; 
      m[2] = "P";
      m[3] = "P";
      m[4] = "DATA%\\EvdeFen\\Redshift Data Provider\\Schema";
      return m[0] + m[1] + m[2] + m[3] + m[4];
    }
  }
}
