/*
 * Holds fixed metadata for one data provider: release identifiers, the connection keys treated as
 * passwords or as protected, and the supported keywords and filter operators. It also answers
 * lookups of named settings. The keyword and operator lists are built on first request and cached
 * in static fields. Provider lookups are passed on to ProviderRegistry. GetSettingValue maps a key
 * to a constant, to a computed value such as the assembly location, or to a LicenseService result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using System.Resources;

namespace Aggregates
{
    internal sealed class ConnectionDefaults
    {
        #region Constants

        /// <summary>
        /// This is the same build number as the third field of ReleaseVersion ("24.0.9175.0"), so
        /// the two values stay in step.
        /// </summary>
        public static string BuildNumber = "9175";
        public static string DatasourceName = "Microsoft Dynamics GP";
        public static string ProductCode = "DPDKA";
        public static string ComponentName = "EvdeFen.ODBC.DynamicsGP";
        public static string EditionName = "odbc";
        public static string ReleaseVersion = "24.0.9175.0";
        public static string OdataProvider = "EvdeFen ODBC Driver for Microsoft Dynamics GP 2024";
        public static string[] ReservedPrefixes = { "_odbc" };
        /// <summary>
        /// These are the password-type connection keys; GetAllSecretKeys places them after
        /// protectedKeys.
        /// </summary>
        private static string[] passwordKeys = { "FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD" };
        private static string[] protectedKeys = { "CompanyId", "OAuthEncryptKey", "OEMKey", "PLI", "SSLCert", "SSLServerCert" };
        private static string[] extraKeys = new string[0];
        private static string[] optionalKeys = new string[0];
        public static bool IsEnabled = true;

        #endregion

        #region External API Metadata

        /// <summary>
        /// Stays null until the first GetOperators call fills it; after that the same array is
        /// returned every time.
        /// </summary>
        private static string[] operators = null;
        private static object syncRoot = new object();
        private static string keywords = null; //comma-separated list

        /// <summary>
        /// Returns the comma-separated list of supported keywords.
        /// </summary>
        public static string GetKeywords()
        {
            // The lock around the null check and the assignment means the keyword string is set
            // once, even when several threads call at the same time.
            lock (syncRoot)
            {
                // The list ends with a comma, so string.Split on ',' gives an empty last entry.
                if (keywords == null) keywords = "like,select,insert,update,delete,"; 
                return keywords;
            }
        }

        /// <summary>
        /// Returns the list of supported filter operators.
        /// </summary>
        public static string[] GetOperators()
        {
            // On the first call this builds the nine-entry array: six comparison symbols, then
            // LIKE and AND. Later calls return that same cached instance.
            if (operators == null)
            {
                System.Collections.Generic.List<string> operatorList = new System.Collections.Generic.List<string>();
                operatorList.Add("=");
                operatorList.Add(">");
                operatorList.Add("<");
                operatorList.Add(">=");
                operatorList.Add("<=");
                operatorList.Add("<>");
                operatorList.Add("!=");
                operatorList.Add("LIKE");
                operatorList.Add("AND");
                operators = operatorList.ToArray();
            }
            return operators;
        }

        public static ProviderConnection FindProvider(string name)
        {
            // Returns null when the name is not a known alias or when no catalog matches its key.
            return ProviderRegistry.ResolveProvider(name);
        }

        public static string[] GetProtectedKeys()
        {
            // This returns the static array itself, not a copy, so any change a caller makes is
            // seen by every later call.
            return protectedKeys;
        }

        public static string[] GetPasswordKeys()
        {
            return passwordKeys;
        }

        public static string[] GetAllSecretKeys()
        {
            // The result has 6 protected keys at indices 0–5 and then 5 password keys at indices
            // 6–10, for 11 entries in total.
            string[] strConfigProps = new string[protectedKeys.Length + passwordKeys.Length];
            Array.Copy(protectedKeys, 0, strConfigProps, 0, protectedKeys.Length);
            Array.Copy(passwordKeys, 0, strConfigProps, protectedKeys.Length, passwordKeys.Length);
            return strConfigProps;
        }

        public static string[] GetExtraKeys()
        {
            return extraKeys;
        }

        public static string[] GetOptionalKeys()
        {
            return optionalKeys;
        }
        #endregion

        #region API FIPS CPP

        public static void DataHubProvider()
        {
            SettingsLoader fipsSettings = new SettingsLoader();
            // The FIPS option is given as a single "name=value" string to H on a new
            // SettingsLoader.
            fipsSettings.H("UseFIPSCompliantAPI=true");
        }

        #endregion

        #region External Registration

        public static string GetSettingValue(string key)
        {
            // Keys are tested in order with StringUtil.CD and the first match wins. An unmatched
            // key returns null. "License" and "AppCfg" return an empty string, so a caller can
            // tell a known empty setting from an unknown key.
            if (StringUtil.CD("Product", key))
                return OdataProvider;
            else if (StringUtil.CD("Edition", key))
                return EditionName;
            else if (StringUtil.CD("Version", key))
                return ReleaseVersion;
            else if (StringUtil.CD("Datasource", key))
                return DatasourceName;
            else if (StringUtil.CD("NodeId", key))
                return NodeIdentity.R();
            else if (StringUtil.CD("HelpURL", key))
                return "https://help.example/DPK/odbc/default.htm";
            else if (StringUtil.CD("SKU", key))
                return "DPK";
            else if (StringUtil.CD("Lang", key))
                return "en";
            else if (StringUtil.CD("License", key))
                return "";
            else if (StringUtil.CD("Location", key))
                return Assembly.GetExecutingAssembly().Location;
            else if (StringUtil.CD("Environment", key))
                return System.Environment.Version.ToString();
            else if (StringUtil.CD("DataSyncVersion", key))
                return "Standard";
            else if (StringUtil.CD("DataSyncCategory", key))
                return "Source";
            else if (StringUtil.CD("AppCfg", key))
                return "";
            else if (StringUtil.CD("DefaultLocation", key))
                return GetDefaultLocation();
            else if (StringUtil.CD("RealDB", key))
                return "false";
            else if (StringUtil.CD("MarketingCategory", key))
                return "crmerp,accounting";
            else if (StringUtil.CD("WhiteLabel", key))
                return "false";
            else if (StringUtil.CD("SNO", key))
            {
                try
                {
                    // The three arguments are typed nulls so the call picks the matching M
                    // overload.
                    return LicenseService.M((bool[])null, (bool[])null, (int[])null);
                }
                catch (Exception)
                {
                    // Any exception from the license lookup gives null, the same result as an
                    // unknown key.
                    return null;
                }
            }
            else
                return null;
        }

        public static ProductInfo GetInstallInfo()
        {
            // This calls the parameterless M overload, unlike the "SNO" branch of GetSettingValue.
            return LicenseService.M();
        }

        private static string GetDefaultLocation()
        {
            // "%APPDATA%" is returned as literal text and is not expanded here.
            return @"%APPDATA%\CData\DynamicsGP Data Provider\Schema";
        }

        #endregion
    }
}
