/*
 * Supplies the driver's product identity values and its lists of property names, answers
 * product-information queries by key, and passes provider lookups on to ProviderMgr. Most list
 * getters return the stored array itself, while GetAllSecretProps joins two lists into a new
 * array. GetCustomizedFunctions builds its string lazily under a lock, and GetSupportedOperators
 * builds its array lazily without one. GetProductInfo tests the key against a fixed series of
 * names through UK.Xd and returns the value of the first match, or null.
 */
namespace ruo240C
{
    using System;
    using System.Data.Common;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    
    
    internal sealed class CommonProperties
    {
        
        /// <summary>
        /// These identity fields are public and not readonly, so any code in the assembly can
        /// reassign them. GetProductInfo reads Name, Edition and Product when it is called, so any
        /// reassignment shows up in its results.
        /// </summary>
        public static string Build = "9175"; 

        public static string Product = "SQL Server";

        public static string SKU = "RUDKA";

        public static string OAuthClientID = "EvdeFen.ODBC.SQL";

        public static string Edition = "odbc";

        public static string VersionString = "24.0.9175.0";

        public static string Name = "EvdeFen ODBC Driver for SQL Server 2024";
        
        public static string[] PROP_KEYS = new string[] {
                "_odbc"};
        
        /// <summary>
        /// Holds 9 names and is returned by GetSensitiveProps. It includes both "Password" and
        /// "PWD" as separate entries.
        /// </summary>
        private static string[] propsNotToDisplay = new string[] {
                "FirewallPassword",
                "OAuthJWTCertPassword",
                "OdaPassword",
                "Password",
                "ProxyPassword",
                "PWD",
                "SSHClientCertPassword",
                "SSHPassword",
                "SSLClientCertPassword"};
        
        /// <summary>
        /// Holds 12 names, returned by GetEncryptionKeys and placed first in GetAllSecretProps.
        /// </summary>
        private static string[] ENCRYPTION_KEYS = new string[] {
                "OAuthAccessToken",
                "OAuthClientSecret",
                "OAuthEncryptKey",
                "OAuthJWTCert",
                "OAuthRefreshToken",
                "OAuthVerifier",
                "OEMKey",
                "PLI",
                "SSHClientCert",
                "SSLCert",
                "SSLClientCert",
                "SSLServerCert"};
        
        private static string[] READ_ONLY_PROPS = new string[] {
                "OAuthAccessToken",
                "OAuthExpiresIn",
                "OAuthRefreshContext",
                "OAuthRefreshToken",
                "OAuthTokenTimestamp"};
        
        /// <summary>
        /// An empty array, so GetCustomSensitiveProps returns a zero-length array rather than null.
        /// </summary>
        private static string[] SENSITIVE_PROPS = new string[0];
        
        private static string[] supportedOperators;
        
        private static object customizedFunctionsLock = new object();
        
        private static string customizedFunctions;
        
        public static bool isDefaultCatalog = true;

        /// <summary>
        /// Takes the lock on every call, even after the string exists. It returns the same 30 names
        /// that CommonConstants.IsFunctionCustomized checks, joined by commas. Because of the
        /// trailing comma, splitting on ',' gives an empty final entry.
        /// </summary>
        public static string GetCustomizedFunctions()
        {
            lock(customizedFunctionsLock)
            {
                if(customizedFunctions == null)
                {
                    customizedFunctions = "assignedid,joins,aggs,count,distinct,countdistinct,orderby,offset,limit,like,groupby,having,groupbycollate,groupbynorelation,subqueries,union,unionall,select,insert,update,delete,bulkinsert,bulkupdate,bulkdelete,create,alter,drop,multiplecats,multipleschemas,merge,";
                }
                return customizedFunctions;
            }
        }

        /// <summary>
        /// Takes no lock. Two threads making the first call at the same time may each build the
        /// same 17 operators, and the array assigned last is kept. Later calls return that cached
        /// array.
        /// </summary>
        public static string[] GetSupportedOperators()
        {
            if(supportedOperators == null)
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
                operators.Add("ANY");
                operators.Add("ALL");
                operators.Add("EXISTS");
                operators.Add("NOT EXISTS");
                supportedOperators = operators.ToArray();
            }
            return supportedOperators;
        }

        /// <summary>
        /// Returns whatever ProviderMgr.GetProvider returns, including null for an unknown id.
        /// </summary>
        public static sW GetProvider(string id)
        {
            return ProviderMgr.GetProvider(id);
        }

        public static string[] GetEncryptionKeys()
        {
            return ENCRYPTION_KEYS;
        }

        public static string[] GetSensitiveProps()
        {
            return propsNotToDisplay;
        }

        /// <summary>
        /// Builds a new 21-entry array: the 12 encryption keys first, then the 9 names from
        /// propsNotToDisplay. The two lists share no entries.
        /// </summary>
        public static string[] GetAllSecretProps()
        {
            string[] all = new string[ENCRYPTION_KEYS.Length + propsNotToDisplay.Length];
            Array.Copy(ENCRYPTION_KEYS, 0, all, 0, ENCRYPTION_KEYS.Length);
            Array.Copy(propsNotToDisplay, 0, all, ENCRYPTION_KEYS.Length, propsNotToDisplay.Length);
            return all;
        }

        public static string[] GetReadOnlyProps()
        {
            return READ_ONLY_PROPS;
        }

        public static string[] GetCustomSensitiveProps()
        {
            return SENSITIVE_PROPS;
        }

        public static void EnableFipsMode()
        {
            new Gl().z("UseFIPSCompliantAPI=true");
        }
        
        /// <summary>
        /// Example: the key "Edition" returns "odbc". "Version" returns a literal equal to
        /// VersionString, "SKU" returns "RUK" rather than the SKU field, and "Datasource" returns
        /// the Product field. Any key that matches no branch returns null.
        /// </summary>
        public static string GetProductInfo(string key)
        {
            string result;
            if(UK.Xd("Product", key))
            {
                result = Name;
            }
            else if(UK.Xd("Edition", key))
            {
                result = Edition;
            }
            else if(UK.Xd("Version", key))
            {
                result = "24.0.9175.0";
            }
            else if(UK.Xd("Datasource", key))
            {
                result = Product;
            }
            else if(UK.Xd("NodeId", key))
            {
                // Evaluated again on every call, not cached.
                result = ruo240C.N.e();
            }
            else if(UK.Xd("HelpURL", key))
            {
                result = "https://help.example/RUK/odbc/default.htm";
            }
            else if(UK.Xd("SKU", key))
            {
                result = "RUK";
            }
            else if(UK.Xd("Lang", key))
            {
                result = "en";
            }
            else if(UK.Xd("License", key))
            {
                result = "";
            }
            else if(UK.Xd("Location", key))
            {
                result = Assembly.GetExecutingAssembly().Location;
            }
            else if(UK.Xd("Environment", key))
            {
                // Environment.Version gives the version of the common language runtime the process
                // is running on.
                result = Environment.Version.ToString();
            }
            else if(UK.Xd("DataSyncVersion", key))
            {
                result = "Standard";
            }
            else if(UK.Xd("DataSyncCategory", key))
            {
                result = "Source";
            }
            else if(UK.Xd("AppCfg", key))
            {
                result = "CHECK_COLUMN_SUPPORTED";
            }
            else if(UK.Xd("DefaultLocation", key))
            {
                result = GetDefaultLocation();
            }
            else if(UK.Xd("RealDB", key))
            {
                result = "true";
            }
            else if(UK.Xd("MarketingCategory", key))
            {
                result = "database";
            }
            else if(UK.Xd("WhiteLabel", key))
            {
                result = "false";
            }
            else if(UK.Xd("SNO", key))
            {
                // An exception here yields null, the same result as an unknown key, so callers
                // cannot tell the two cases apart.
                try
                {
                    result = t.H(default(bool[]), default(bool[]), default(int[]));
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Unlike the SNO branch above, this has no catch, so any exception from t.H reaches the
        /// caller.
        /// </summary>
        public static vaE GetLicense()
        {
            return t.H();
        }

        /// <summary>
        /// The %APPDATA% token is returned as is and is not expanded here.
        /// </summary>
        private static string GetDefaultLocation()
        {
            return "%APPDATA%\\EvdeFen\\SQL Data Provider\\Schema";
        }
    }
}
