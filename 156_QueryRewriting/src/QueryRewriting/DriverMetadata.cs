/*
 * Holds the driver's fixed metadata in static fields set by the static constructor and offers
 * lookups over them. GetAttributeValue maps an attribute name to a value through a fixed chain of
 * tests. GetKeywordList and GetOperators build their values on first call and cache them. The
 * key-list getters return the stored arrays themselves, so a caller that edits one changes it for
 * every later caller. FindConnector passes straight through to
 * ConnectorRegistry.GetConnectorHandle.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Security.Cryptography.X509Certificates;

using QueryRewriting;
using System.Threading;

namespace QueryRewriting {
    internal sealed class DriverMetadata {
        public static string BuildNumber;
        public static string ProductName;
        public static string ProductAbbreviation;
        public static string ProviderNamespace;
        public static string ProtocolName;
        public static string FullVersion;
        public static string FullDisplayName;
        public static string[] ProtocolAliases;
        private static string[] secureSettingKeys;
        private static string[] sensitiveSettingKeys;
        private static string[] adoConnectorKeys;
        private static string[] hiddenSettingKeys;
        /// <summary>
        /// The step between tested positions in SearchKeys. It must be positive, or
        /// IndexOfSearchKey would never advance once SearchKeys is non-empty.
        /// </summary>
        private static int searchKeyStride;
        public static int InitialCount;
        public static int MaxRetries;
        public static string[] SearchKeys;
        /// <summary>
        /// Null until GetOperators first runs.
        /// </summary>
        private static string[] operators;
        private static object keywordListLock;
        /// <summary>
        /// Null until GetKeywordList first runs, and only read or written while keywordListLock is
        /// held.
        /// </summary>
        private static string keywordList;
        public static bool IsEnabled;
        /// <summary>
        /// The lock is taken on every call, not only on the first. The string holds the same seven
        /// words as DriverInfo's reserved set, separated by commas and ending with one, so
        /// splitting on ',' leaves an empty last entry.
        /// </summary>
        public static string GetKeywordList() {
            bool flag = false;
            string text;
            try {
                Monitor.Enter(keywordListLock, ref flag);
                if (keywordList == null) {
                    keywordList = "assignedid,count,offset,limit,like,select,replicate,";
                }
                text = keywordList;
            } finally {
                if (flag) {
                    Monitor.Exit(keywordListLock);
                }
            }
            return text;
        }

        public static string[] GetOperators() {
            // Filled on first call, after which the same array is returned. The order is the order
            // added here, with LIKE last.
            if (operators == null) {
                List<string> list = new List<string>();
                list.Add("=");
                list.Add("!=");
                list.Add(">");
                list.Add("<");
                list.Add(">=");
                list.Add("<=");
                list.Add("LIKE");
                operators = list.ToArray();
            }
            return operators;
        }

        public static RowReader FindConnector(string text) {
            RowReader rowReader = ConnectorRegistry.GetConnectorHandle(text);
            return rowReader;
        }

        public static string[] GetSensitiveSettingKeys() {
            return sensitiveSettingKeys;
        }

        public static string[] GetSecureSettingKeys() {
            return secureSettingKeys;
        }

        /// <summary>
        /// The loop advances by searchKeyStride (5), so only positions 0, 5, 10 and so on are
        /// tested. The result is the matching position, or -1. With SearchKeys empty as set by the
        /// static constructor, the loop never runs and the result is -1.
        /// </summary>
        public static int IndexOfSearchKey(string text) {
            int num = -1;
            int num2 = 0;
            while (num2 < SearchKeys.Length) {
                if (StringUtil2.uQ(text, SearchKeys[num2])) {
                    num = num2;
                    break;
                }
                num2 += searchKeyStride;
            }
            return num;
        }

        public static string[] GetAllSensitiveKeys() {
            // Builds a new array of ten entries: the five sensitive keys first, then the five
            // secure keys. Edits to the result do not reach the stored lists.
            string[] array = new string[sensitiveSettingKeys.Length + secureSettingKeys.Length];
            Array.Copy(sensitiveSettingKeys, 0, array, 0, sensitiveSettingKeys.Length);
            Array.Copy(secureSettingKeys, 0, array, sensitiveSettingKeys.Length, secureSettingKeys.Length);
            return array;
        }

        public static string[] AdoConnector() {
            return adoConnectorKeys;
        }

        public static string[] GetHiddenSettingKeys() {
            return hiddenSettingKeys;
        }

        public static void EnableFipsCompliance() {
            new SecuritySettings().MX("UseFIPSCompliantAPI=true");
        }

        /// <summary>
        /// Names are tested in a fixed order and the first match decides. An unknown name returns
        /// null, while "License" and "AppCfg" return an empty string, so callers must tell null
        /// (unknown) apart from "" (known but empty).
        /// </summary>
        public static string GetAttributeValue(string text) {
            string empty;
            if (StringUtil2.uQ("Product", text)) {
                empty = DriverMetadata.FullDisplayName;
            } else if (StringUtil2.uQ("Edition", text)) {
                empty = DriverMetadata.ProtocolName;
            } else if (StringUtil2.uQ("Version", text)) {
                empty = "25.0.9621.0";
            } else if (StringUtil2.uQ("Datasource", text)) {
                empty = DriverMetadata.ProductName;
            } else if (StringUtil2.uQ("NodeId", text)) {
                empty = LicenseCodec.h();
            } else if (StringUtil2.uQ("HelpURL", text)) {
                empty = "https://help.vendor.example/RYM/odbc/default.htm";
            } else if (StringUtil2.uQ("SKU", text)) {
                empty = "RYM";
            } else if (StringUtil2.uQ("Lang", text)) {
                empty = "en";
            } else if (StringUtil2.uQ("License", text)) {
                return "";
            } else if (StringUtil2.uQ("Location", text)) {
                // This is the runtime path of the assembly holding this code. For an assembly
                // loaded from bytes, .NET reports an empty string.
                empty = Assembly.GetExecutingAssembly().Location;
            } else if (StringUtil2.uQ("Environment", text)) {
                // This reports the version of the common language runtime, not of the driver.
                empty = Environment.Version.ToString();
            } else if (StringUtil2.uQ("DataSyncVersion", text)) {
                empty = "Standard";
            } else if (StringUtil2.uQ("DataSyncCategory", text)) {
                empty = "Source";
            } else if (StringUtil2.uQ("AppCfg", text)) {
                empty = "";
            } else if (StringUtil2.uQ("DefaultLocation", text)) {
                empty = DefaultLocations();
            } else if (StringUtil2.uQ("RealDB", text)) {
                empty = "false";
            } else if (StringUtil2.uQ("MarketingCategory", text)) {
                empty = "crmerp";
            } else if (StringUtil2.uQ("WhiteLabel", text)) {
                empty = "false";
            } else {
                // SNO is the last name tried, so a name that fails this test also returns null.
                // Exceptions from the call below are swallowed, so a failure gives null too.
                if (!StringUtil2.uQ("SNO", text)) {
                    return null;
                }
                try {
                    return L.H(null, null, null);
                } catch (Exception) {
                }
                return null;
            }
            return empty;
        }

        public static LicenseInfo GetLicenseInfo() {
            LicenseInfo licenseInfo = L.i();
            return licenseInfo;
        }

        /// <summary>
        /// Returns an empty string, so the DefaultLocation attribute is empty.
        /// </summary>
        private static string DefaultLocations() {
            string empty = "";
            return empty;
        }

        public DriverMetadata() {
        }

        /// <summary>
        /// The getters hand out these arrays by reference, so their contents are shared with every
        /// caller. SearchKeys, adoConnectorKeys and hiddenSettingKeys start out empty.
        /// </summary>
        static DriverMetadata() {
            BuildNumber = "9621";
            ProductName = "SAP ERP";
            ProductAbbreviation = "RYDMA";
            ProviderNamespace = "EvdeFen.ODBC.SAPERP";
            ProtocolName = "odbc";
            FullVersion = "25.0.9621.0";
            FullDisplayName = "EvdeFen ODBC Driver for SAP ERP 2025";
            string[] array = new string[1];
            array[0] = "_odbc";
            ProtocolAliases = array;
            array = new string[5];
            array[0] = "FirewallPassword";
            array[1] = "OdaPassword";
            array[2] = "Password";
            array[3] = "ProxyPassword";
            array[4] = "PWD";
            secureSettingKeys = array;
            array = new string[5];
            array[0] = "OAuthEncryptKey";
            array[1] = "OEMKey";
            array[2] = "PLI";
            array[3] = "SSLCert";
            array[4] = "SSLServerCert";
            sensitiveSettingKeys = array;
            adoConnectorKeys = new string[0];
            hiddenSettingKeys = new string[0];
            searchKeyStride = 5;
            InitialCount = 1;
            MaxRetries = 4;
            SearchKeys = new string[0];
            keywordListLock = new object();
            IsEnabled = true;
        }
    }
}
