/*
 * Exposes fixed product identity values, the names of connection properties that hold secrets or
 * OAuth state, and lookups built on them. GetProperty answers name-based queries with constants or
 * with values computed at call time. GetConnector passes host names to ConnectorRegistry.Find, and
 * the operator lists are built lazily on first use. The property-name getters return the stored
 * arrays themselves, so every caller receives the same instances.
 */
namespace ue240u;
using System;
using System.Collections.Generic;

internal sealed class ProductInfo
{


  public static string BuildNumber = "9175";
  public static string DataSourceName = "Epicor Kinetic";
  public static string ProductCode = "UEDKA";
  public static string AssemblyName = "EvdeFen.ODBC.EpicorERP";
  public static string Edition = "odbc";
  public static string FullVersion = "24.0.9175.0";
  public static string ProductName = "EvdeFen ODBC Driver for Epicor Kinetic 2024";
  public static string[] NameSuffixes = new string[] { "_odbc" };
  private static string[] PasswordProperties = new string[] { "FirewallPassword", "OAuthJWTCertPassword", "OdaPassword", "Password", "ProxyPassword", "PWD" };
  private static string[] SensitiveProperties = new string[] { "ApiKey", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthJWTCert", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSLCert", "SSLServerCert" };
  private static string[] OAuthProperties = new string[] { "OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp" };
  private static string[] AdditionalProperties = new string[] { };
  private static object SyncRoot = new object();
  /// <summary>
  /// Stays null until the first call to GetSupportedOperations fills it under the SyncRoot lock.
  /// </summary>
  private static string supportedOperations;
  public static bool Enabled = true;

  public static string GetSupportedOperations()
  {
    lock (SyncRoot)
    {
      if (supportedOperations == null)
        supportedOperations = "select,insert,update,delete,";
      return supportedOperations;
    }
  }


  /// <summary>
  /// Built on the first call to GetFilterOperators without a lock; the content is the same
  /// whichever call builds it.
  /// </summary>
  private static string[] filterOperators;

  public static string[] GetFilterOperators()
  {
    if (filterOperators == null)
    {
      List<string> list = new List<string>();
      list.Add("=");
      list.Add("AND");
      filterOperators = list.ToArray();
    }
    return filterOperators;
  }

  public static ZN GetConnector(string str)
  {
    return ConnectorRegistry.Find(str);
  }

  public static string[] GetSensitiveProperties()
  {
    return SensitiveProperties;
  }

  public static string[] GetPasswordProperties()
  {
    return PasswordProperties;
  }

  /// <summary>
  /// Builds a fresh array on each call, with the sensitive names first and the password names after
  /// them. With 11 and 6 entries the result holds 17, sensitive names at 0 to 10 and password names
  /// at 11 to 16.
  /// </summary>
  public static string[] GetAllSecretProperties()
  {
    string[] array = new string[SensitiveProperties.Length + PasswordProperties.Length];
    System.Array.Copy(SensitiveProperties, 0, array, 0, SensitiveProperties.Length);
    System.Array.Copy(PasswordProperties, 0, array, SensitiveProperties.Length, PasswordProperties.Length);
    return array;
  }

  public static string[] GetOAuthProperties()
  {
    return OAuthProperties;
  }

  public static string[] GetAdditionalProperties()
  {
    return AdditionalProperties;
  }

  public static void EnableFipsMode()
  {
    new IY().k("UseFIPSCompliantAPI=true");
  }

  public static string GetProperty(string str)
  {
    // Names are tested from top to bottom through jj.lE, the first match wins, and an unmatched
    // name returns null. "Version" returns its own literal rather than FullVersion, so changing
    // that field alone leaves this answer unchanged.
    if (jj.lE("Product", str))
      return ProductName;
    else if (jj.lE("Edition", str))
      return Edition;
    else if (jj.lE("Version", str))
      return "24.0.9175.0";
    else if (jj.lE("Datasource", str))
      return DataSourceName;
    else if (jj.lE("NodeId", str))
      return CH.E();
    else if (jj.lE("HelpURL", str))
      return "https://help.vendor.example/UEK/odbc/default.htm";
    else if (jj.lE("SKU", str))
      return "UEK";
    else if (jj.lE("Lang", str))
      return "en";
    else if (jj.lE("License", str))
      return "";
    else if (jj.lE("Location", str))
      return System.Reflection.Assembly.GetExecutingAssembly().Location;
    else if (jj.lE("Environment", str))
      return System.Environment.Version.ToString();
    else if (jj.lE("DataSyncVersion", str))
      return "Standard";
    else if (jj.lE("DataSyncCategory", str))
      return "Source";
    else if (jj.lE("AppCfg", str))
      return "";
    else if (jj.lE("DefaultLocation", str))
      return GetDefaultLocation();
    else if (jj.lE("RealDB", str))
      return "false";
    else if (jj.lE("MarketingCategory", str))
      return "crmerp";
    else if (jj.lE("WhiteLabel", str))
      return "false";
    else if (jj.lE("SNO", str))
    {
      try
      {
        // All three arguments are null, and any exception becomes null, so a caller can't tell a
        // failure here from an unknown name.
        return CZ.o((bool[])null, (bool[])null, (int[])null);
      }
      catch (System.Exception)
      {
        return null;
      }
    }
    else
      return null;
  }

  public static CvZ GetLicenseInfo()
  {
    return CZ.q();
  }

  /// <summary>
  /// The %APPDATA% token is returned as an unexpanded string.
  /// </summary>
  private static string GetDefaultLocation()
  {
    return "%APPDATA%\\EvdeFen\\EpicorERP Data Provider\\Schema";
  }
}
