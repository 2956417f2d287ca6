/*
 * Holds fixed product metadata, connection-property name tables and lazily built keyword lists for
 * a data-access driver, plus a license object and a lookup that turns a scheme name into a
 * property cursor. ProductInfo and DriverConfig set their values in static constructors, so every
 * static member is ready on first use. Their keyword caches are built on demand under a private
 * lock. GetProductProperty answers named queries from those fields or from LicenseManager.
 * ConnectorLookup matches a scheme name against two parallel arrays to pick a property source,
 * wraps it in an ArrayCursor, and DriverConfig.CreateConnector passes that result on unchanged.
 */
namespace QueryRewriting {
    /// <summary>
    /// A System.ComponentModel.License whose key is computed from raw license bytes each time it is
    /// read, not stored as text.
    /// </summary>
    internal sealed class LicenseBlob : System.ComponentModel.License {
        public byte[] LicenseData;
        internal static byte[] SharedData;
        public LicenseBlob(byte[] a) {
            // The caller's array reference is kept, not copied, so changes the caller makes to it
            // later show up in LicenseKey.
            this.LicenseData = a;
        }
        public override string LicenseKey {
            get {
                string a;
                // Null bytes, including after Dispose, give an empty key instead of a call to
                // LicenseBase.t with a null array.
                bool b = null == (this.LicenseData);
                if (b) {
                    a = "";
                } else {
                    // The whole buffer is handed over, from offset 0 for its full length, so the
                    // key depends on every byte.
                    a = LicenseBase.t(this.LicenseData, 0, (this.LicenseData).Length);
                }
                return a;
            }
        }
        public override void Dispose() {
            // Dropping the bytes makes any later LicenseKey read return the empty string.
            this.LicenseData = null;
        }
    }
}
namespace QueryRewriting {
    /// <summary>
    /// Read-only product metadata and the connection-property vocabulary, all set once by the
    /// static constructor before first use.
    /// </summary>
    internal static class ProductInfo {
        public static readonly string DriverVersion;
        public static readonly string SdkVersion;
        public static readonly string BuildVersion;
        public static readonly string VendorName;
        public static readonly string VendorAlias;
        public static readonly string ProductKey;
        public static readonly string SchemaVersion;
        public static readonly string ProductName;
        public static readonly string DriverDescription;
        public static readonly string DriverDisplayName;
        public static readonly string TargetName;
        public static readonly string Publisher;
        public static readonly string AdoSource;
        public static readonly bool EnableDiagnostics;
        public static readonly int NotFoundIndex;
        public static readonly System.Type ConnectionBuilderType;
        /// <summary>
        /// Built lazily by IsReservedKeyword. It is volatile so that a thread on the lock-free fast
        /// path sees a fully published dictionary once the reference is non-null.
        /// </summary>
        private static volatile System.Collections.Generic.Dictionary<string, bool> reservedKeywords;
        private static object syncRoot;
        /// <summary>
        /// Connection keys whose values count as sensitive. This list has three entries and differs
        /// from DriverConfig's password and secret key arrays.
        /// </summary>
        public static readonly string[] SensitiveKeys;
        /// <summary>
        /// Runs once, before the first access to any ProductInfo member, and assigns every readonly
        /// field.
        /// </summary>
        static ProductInfo() {
            // Version
            DriverVersion = "03.00.0000";
            SdkVersion = "03.50";
            BuildVersion = "26.0.9796";
            VendorName = "Brightwell";
            // The alias is set to the same string as the vendor name, not given a value of its
            // own.
            VendorAlias = VendorName;
            ProductKey = "ActiveDirectory";
            SchemaVersion = "01.00.0000";
            ProductName = "ActiveDirectory";
            DriverDescription = "Brightwell ODBC Driver for Microsoft Active Directory";
            DriverDisplayName = "Brightwell ODBC Driver for Microsoft Active Directory";
            TargetName = "Microsoft Active Directory";
            Publisher = "Brightwell";
            AdoSource = "brightwell.odbc.activedirectory.ini";
            EnableDiagnostics = false;
            NotFoundIndex = -1;
            // The builder type is taken from a class in another namespace, so loading ProductInfo
            // also needs that type to resolve.
            ConnectionBuilderType = typeof(ZenraRa.ActiveDirectoryConnectionStringBuilder);
            syncRoot = new object();
            string[] a = new string[3];
            a[0] = "FirewallPassword";
            a[1] = "Password";
            a[2] = "SSLServerCert";
            SensitiveKeys = a;
            // Called only after every field above has been assigned, with the language code "en"
            // as its argument.
            CoreInitializer.B("en");
        }
        /// <summary>
        /// Builds a new 132-entry array of lowercase property names, in alphabetical order, on
        /// every call. Callers can change the result without affecting later calls, but each call
        /// pays for the allocation.
        /// </summary>
        public static string[] GetConnectionPropertyNames() {
            string[] a;
            string[] b = new string[132];
            b[0] = "allownormalizebitasbool";
            b[1] = "allowreadonlycolumnsinupdate";
            b[2] = "appendzerosuffixtodecimal";
            b[3] = "booleanasbit";
            b[4] = "booleancolumnsize";
            b[5] = "cachecommandtimeout";
            b[6] = "cachedbhaspoolingenabled";
            b[7] = "cacheoptions";
            b[8] = "cacheschema";
            b[9] = "cachestatusconnection";
            b[10] = "cachestatusprovider";
            b[11] = "cachetransactionsize";
            b[12] = "charset";
            b[13] = "checkpromptmode";
            b[14] = "class";
            b[15] = "clientculture";
            b[16] = "connecttimeout";
            b[17] = "contentbidiformatstr";
            b[18] = "convertdatetimetogmt";
            b[19] = "culture";
            b[20] = "customizeddefaultcatalogname";
            b[21] = "customizeddefaultschemaname";
            b[22] = "customizedlog";
            b[23] = "database";
            b[24] = "datestringformat";
            b[25] = "datetimestringformat";
            b[26] = "dbtable";
            b[27] = "decimalroundingmode";
            b[28] = "defaultbinarysize";
            b[29] = "defaultcolumnsize";
            b[30] = "defaultdecimalprecision";
            b[31] = "defaultdecimalscale";
            b[32] = "defaultlongvarcharcolumnsize";
            b[33] = "defaulttimestampscale";
            b[34] = "disabletelemetry";
            b[35] = "dnattributefilter";
            b[36] = "driver";
            b[37] = "driverconfigonly";
            b[38] = "emptydatevalue";
            b[39] = "enabledscripttypes";
            b[40] = "enableexecspschemaonlyquery";
            b[41] = "enableloosecriteriaevaluation";
            b[42] = "enablemultipesyncs";
            b[43] = "enablepowerbicriteriamodifier";
            b[44] = "encalgo";
            b[45] = "enciv";
            b[46] = "enckey";
            b[47] = "enckeylen";
            b[48] = "excludeembeddedschemas";
            b[49] = "executestoredprocforschema";
            b[50] = "fetchsize";
            b[51] = "hideconnectionstringinlog";
            b[52] = "hidecustomerdatainexceptions";
            b[53] = "hideproperties";
            b[54] = "identifierquotestring";
            b[55] = "ignoretypeerrors";
            b[56] = "ignoretypes";
            b[57] = "includespresultcolumns";
            b[58] = "includesynonyms";
            b[59] = "invariantdecimalstring";
            b[60] = "jar";
            b[61] = "javatruststorepassword";
            b[62] = "javatruststorepath";
            b[63] = "javatruststoreprovider";
            b[64] = "javatruststoretype";
            b[65] = "jdbcdriverclassname";
            b[66] = "jdbcurl";
            b[67] = "logprefix";
            b[68] = "maxbinarysize";
            b[69] = "maxkeycolumnsize";
            b[70] = "maxprecision";
            b[71] = "maxthreads";
            b[72] = "metadatabidiformatstr";
            b[73] = "metadatasources";
            b[74] = "minimumdatetime";
            b[75] = "oauthencryptkey";
            b[76] = "odadriverclass";
            b[77] = "odajndiname";
            b[78] = "odapassword";
            b[79] = "odapropertyconfigid";
            b[80] = "odaurl";
            b[81] = "odauser";
            b[82] = "oemkey";
            b[83] = "platformsslvalidatormode";
            b[84] = "pli";
            b[85] = "preferreddateformats";
            b[86] = "preferredtimeformats";
            b[87] = "preloaddatalocation";
            b[88] = "prompt";
            b[89] = "providerpermissions";
            b[90] = "pwd";
            b[91] = "query";
            b[92] = "querycache";
            b[93] = "queryenginemode";
            b[94] = "refreshmetadataonschemadiscovery";
            b[95] = "remarksreporting";
            b[96] = "replaceinvaliddateswithnull";
            b[97] = "replaceinvalidvalueswithnull";
            b[98] = "replicateignoredeletederrors";
            b[99] = "replicateinterval";
            b[100] = "replicatestartdate";
            b[101] = "reportmetadataexceptions";
            b[102] = "returncatalog";
            b[103] = "returnschema";
            b[104] = "returnviewsastables";
            b[105] = "rowsetbuffer";
            b[106] = "schemacacheduration";
            b[107] = "selectmethod";
            b[108] = "serialization.format";
            b[109] = "setbigstringtryclob";
            b[110] = "sqldbmsname";
            b[111] = "sslcert";
            b[112] = "supportaccesslinkedmode";
            b[113] = "supportenhancedsql";
            b[114] = "supportnativedatatype";
            b[115] = "supportscatalogsintabledefinitions";
            b[116] = "supportsschemasintabledefinitions";
            b[117] = "testpooledconnection";
            b[118] = "throwskeynotfound";
            b[119] = "timestringformat";
            b[120] = "transactionasbatch";
            b[121] = "uid";
            b[122] = "url";
            b[123] = "usecacheinaccesslinkedmode";
            b[124] = "usecolumnlabelascolumnname";
            b[125] = "useinternalsecurityapi";
            b[126] = "useplatformsslvalidator";
            b[127] = "userid";
            b[128] = "username";
            b[129] = "userviewsschemaname";
            b[130] = "validatestoredprocedureparameters";
            b[131] = "webservertimeout";
            a = b;
            return a;
        }
        /// <summary>
        /// Reports whether a word is one of eight query keywords, ignoring case through ToLower.
        /// For example, "OrderBy" becomes "orderby" and returns true, while "order" returns false.
        /// A null argument throws when it is lowercased.
        /// </summary>
        public static bool IsReservedKeyword(string a) {
            object m = null;
            bool b, d;
            // Fast path: once the dictionary exists, lookups take no lock.
            bool k = null != (ProductInfo.reservedKeywords);
            if (k) {
                d = (ProductInfo.reservedKeywords).ContainsKey((a).ToLower());
            } else {
                b = false;
                try {
                    // The ref flag records whether the lock was really taken, so the finally block
                    // releases it only in that case.
                    System.Threading.Monitor.Enter(m = (ProductInfo.syncRoot), ref b);
                    // Checked again inside the lock because another thread may have built the
                    // dictionary between the first check and acquiring the lock. Without this
                    // check the set would be rebuilt and replaced.
                    k = !(null != (ProductInfo.reservedKeywords));
                    if (k) {
                        System.Collections.Generic.Dictionary<string, bool> set = new System.Collections.Generic.Dictionary<string, bool>();
                        set.Add("assignedid", true);
                        set.Add("orderby", true);
                        set.Add("limit", true);
                        set.Add("like", true);
                        set.Add("select", true);
                        set.Add("insert", true);
                        set.Add("update", true);
                        set.Add("delete", true);
                        // The field is assigned only after all eight entries are added, so
                        // lock-free readers never see a partly filled dictionary.
                        ProductInfo.reservedKeywords = set;
                    }
                    d = (ProductInfo.reservedKeywords).ContainsKey((a).ToLower());
                } finally {
                    // Exit is called only if Enter succeeded. Calling it on an unheld monitor
                    // would throw a SynchronizationLockException.
                    k = b;
                    if (k) {
                        System.Threading.Monitor.Exit(m);
                    }
                }
            }
            return d;
        }
        /// <summary>
        /// Asks LicenseManager for message 13 for this type, with a by-ref argument starting at 0.
        /// Any exception is swallowed and gives an empty string, so callers never see a failure
        /// here.
        /// </summary>
        public static string LoadResourceText() {
            int a;
            string d;
            try {
                a = 0;
                d = LicenseManager.GetLicenseMessage(13, typeof(ProductInfo), ref a);
            } catch (System.Exception) {
                d = "";
            }
            return d;
        }
    }
}
namespace QueryRewriting {
    /// <summary>
    /// Static build constants, secret and password key lists, and lazily built keyword and operator
    /// lists used by the driver's configuration code.
    /// </summary>
    internal sealed class DriverConfig {
        public static string BuildNumber;
        public static string DatasourceName;
        public static string DistributionCode;
        public static string ComponentName;
        public static string EditionName;
        public static string FullVersion;
        public static string ProductDisplayName;
        /// <summary>
        /// Public and mutable: code elsewhere can replace or edit this one-entry array.
        /// </summary>
        public static string[] ReservedPrefixes;
        private static string[] passwordKeys;
        private static string[] secretKeys;
        private static string[] hiddenProperties;
        private static string[] ignoredProperties;
        /// <summary>
        /// Step size used by IndexOfOperator to walk SearchTerms, so only every fifth element is
        /// compared.
        /// </summary>
        private static int searchTermStride;
        public static int MinimumThreads;
        public static int DataHubSource;
        public static string[] SearchTerms;
        /// <summary>A list of operators.</summary>
        private static string[] operators;
        private static object syncRoot;
        private static string reservedKeywordList;
        public static bool IsEnabled;
        /// <summary>
        /// Returns the reserved keywords as one comma-separated string, built once under the shared
        /// lock and then reused. It holds the same eight words as ProductInfo's dictionary.
        /// </summary>
        public static string GetReservedKeywordList() {
            bool a = false;
            string b;
            object d = default;
            bool k;
            try {
                System.Threading.Monitor.Enter(d = syncRoot, ref a);
                k = !(null != (reservedKeywordList));
                if (k) {
                    // Every word, including the last, is followed by a comma. A plain Split(',')
                    // on this string therefore yields a trailing empty element.
                    reservedKeywordList = "assignedid,orderby,limit,like,select,insert,update,delete,";
                }
                b = reservedKeywordList;
            } finally {
                k = a;
                if (k) {
                    System.Threading.Monitor.Exit(d);
                }
            }
            return b;
        }
        /// <summary>
        /// Lazily builds the seven comparison and logical operators and caches them. Later calls
        /// return the same array instance, so a caller that changes an element changes it for
        /// everyone.
        /// </summary>
        public static string[] GetOperators() {
            System.Collections.Generic.List<string> a;
            string[] b;
            bool d = !(null != (operators));
            if (d) {
                a = new System.Collections.Generic.List<string>();
                a.Add("=");
                a.Add(">=");
                a.Add("<=");
                a.Add("!=");
                a.Add("LIKE");
                a.Add("AND");
                a.Add("OR");
                // ToArray copies the list, and only the array is kept; the list is discarded.
                operators = a.ToArray();
            }
            b = operators;
            return b;
        }
        /// <summary>
        /// Passes the scheme name straight to ConnectorLookup.FindConnector, so an unknown name or
        /// an unmapped source gives null.
        /// </summary>
        public static ArrayCursor CreateConnector(string a) {
            ArrayCursor b = ConnectorLookup.FindConnector(a);
            return b;
        }
        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public static string[] GetSecretKeys() {
            string[] a = DriverConfig.secretKeys;
            return a;
        }
        public static string[] GetPasswordKeys() {
            string[] a = DriverConfig.passwordKeys;
            return a;
        }
        /// <summary>
        /// Returns the index in SearchTerms of the first term matched by StringUtil.nk, checking
        /// only positions 0, 5, 10 and so on, or -1 if none matches.
        /// </summary>
        public static int IndexOfOperator(string a) {
            int b = -1;
            int k;
            // With the SearchTerms array set in the static constructor, which is empty, the loop
            // body never runs and the result is -1. A filled array would be read in groups of
            // five.
            for (int d = 0; d < DriverConfig.SearchTerms.Length; d = (d + DriverConfig.searchTermStride)) {
                bool l = StringUtil.nk(a, DriverConfig.SearchTerms[d]);
                if (l) {
                    b = d;
                    break;
                }
            }
            k = b;
            return k;
        }
        /// <summary>
        /// Joins secret keys first, then password keys, into a new array of 5 + 4 = 9 names.
        /// OAuthEncryptKey is at index 0 and FirewallPassword at index 5.
        /// </summary>
        public static string[] GetAllSecretKeys() {
            string[] a = new string[secretKeys.Length + passwordKeys.Length];
            System.Array.Copy(secretKeys, 0, a, 0, secretKeys.Length);
            System.Array.Copy(passwordKeys, 0, a, secretKeys.Length, passwordKeys.Length);
            string[] b = a;
            return b;
        }
        public static string[] GetHiddenProperties() {
            string[] a = DriverConfig.hiddenProperties;
            return a;
        }
        public static string[] GetIgnoredProperties() {
            string[] a = DriverConfig.ignoredProperties;
            return a;
        }
        /// <summary>
        /// Passes a single name=value setting string to a new CryptoSettings instance. The instance
        /// is not stored, so any effect must come from the call itself.
        /// </summary>
        public static void EnableFipsCompliance() {
            new CryptoSettings().dJ("UseFIPSCompliantAPI=true");
        }
        /// <summary>Version and build information (customized)</summary>
        public static string GetProductProperty(string a) {
            // Each branch compares the requested name with one fixed name through StringUtil.nk,
            // and the first match decides the result. A name matching none of them falls through
            // to null. For example, "Edition" returns EditionName, "odbc".
            string b;
            string k;
            {
                bool l = StringUtil.nk("Product", a);
                if (l) {
                    k = DriverConfig.ProductDisplayName;
                } else {
                    l = StringUtil.nk("Edition", a);
                    if (l) {
                        k = DriverConfig.EditionName;
                    } else {
                        {
                            l = StringUtil.nk("Version", a);
                            if (l) {
                                k = "26.0.9796.0";
                            } else {
                                l = StringUtil.nk("Datasource", a);
                                if (l) {
                                    k = DriverConfig.DatasourceName;
                                } else {
                                    l = StringUtil.nk("NodeId", a);
                                    if (l) {
                                        // The node identifier is computed by LicenseBase on each
                                        // request, not cached.
                                        k = LicenseBase.E();
                                    } else {
                                        {
                                            l = StringUtil.nk("HelpURL", a);
                                            if (l) {
                                                k = "https://cdn.brightwell.example/help/CDN/odbc/default.htm";
                                            } else {
                                                l = StringUtil.nk("SKU", a);
                                                if (l) {
                                                    k = "CDN";
                                                } else {
                                                    l = StringUtil.nk("Lang", a);
                                                    if (l) {
                                                        k = "en";
                                                    } else {
                                                        l = StringUtil.nk("License", a);
                                                        if (l) {
                                                            b = "";
                                                            k = b;
                                                        } else {
                                                            l = StringUtil.nk("Location", a);
                                                            if (l) {
                                                                // Gives the file path of the assembly that contains
                                                                // this code, read at call time.
                                                                k = System.Reflection.Assembly.GetExecutingAssembly().Location;
                                                            } else {
                                                                l = StringUtil.nk("Environment", a);
                                                                if (l) {
                                                                    k = System.Environment.Version.ToString();
                                                                } else {
                                                                    l = StringUtil.nk("DataSyncVersion", a);
                                                                    if (l) {
                                                                        k = "Standard";
                                                                    } else {
                                                                        l = StringUtil.nk("DataSyncCategory", a);
                                                                        if (l) {
                                                                            k = "Source";
                                                                        } else {
                                                                            l = StringUtil.nk("AppCfg", a);
                                                                            if (l) {
                                                                                k = "";
                                                                            } else {
                                                                                l = StringUtil.nk("DefaultLocation", a);
                                                                                if (l) {
                                                                                    // Returns the default schema folder with its
                                                                                    // %APPDATA% token still unexpanded.
                                                                                    k = GetDefaultSchemaLocation();
                                                                                } else {
                                                                                    l = StringUtil.nk("RealDB", a);
                                                                                    if (l) {
                                                                                        k = "false";
                                                                                    } else {
                                                                                        l = StringUtil.nk("MarketingCategory", a);
                                                                                        if (l) {
                                                                                            k = "database";
                                                                                        } else {
                                                                                            l = StringUtil.nk("WhiteLabel", a);
                                                                                            if (l) {
                                                                                                k = "false";
                                                                                            } else {
                                                                                                {
                                                                                                    l = StringUtil.nk("SNO", a);
                                                                                                    if (l) {
                                                                                                        // The serial number lookup is called with three null
                                                                                                        // arguments. Any exception it throws is swallowed
                                                                                                        // and yields null, the same result as an unknown
                                                                                                        // property name.
                                                                                                        try {
                                                                                                            k = LicenseManager.GetSerialNumber(null, null, null);
                                                                                                        } catch (System.Exception) {
                                                                                                            k = null;
                                                                                                        }
                                                                                                    } else {
                                                                                                        // Unrecognised property names end here.
                                                                                                        k = null;
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return k;
        }
        /// <summary>
        /// Unlike LoadResourceText, this has no try/catch, so any exception from GetLicenseInfo
        /// reaches the caller.
        /// </summary>
        public static LicenseData LoadConfiguration() {
            LicenseData a = LicenseManager.GetLicenseInfo();
            return a;
        }
        /// <summary>
        /// The path keeps the literal %APPDATA% token; nothing here expands environment variables.
        /// </summary>
        private static string GetDefaultSchemaLocation() {
            string a = "%APPDATA%\\Brightwell\\ActiveDirectory Data Provider\\Schema";
            return a;
        }
        /// <summary>
        /// Assigns every static field once, before the first use of DriverConfig.
        /// </summary>
        static DriverConfig() {
            BuildNumber = "9796";
            DatasourceName = "Microsoft Active Directory";
            DistributionCode = "CDDNA";
            ComponentName = "Brightwell.ODBC.ActiveDirectory";
            EditionName = "odbc";
            FullVersion = "26.0.9796.0";
            ProductDisplayName = "Brightwell ODBC Driver for Microsoft Active Directory 2026";
            string[] a = new string[1];
            a[0] = "_odbc";
            ReservedPrefixes = a;
            // The same local variable is reused for each list, but each gets a new array, so the
            // static fields never share an instance.
            a = new string[4];
            a[0] = "FirewallPassword";
            a[1] = "OdaPassword";
            a[2] = "Password";
            a[3] = "PWD";
            passwordKeys = a;
            a = new string[5];
            a[0] = "OAuthEncryptKey";
            a[1] = "OEMKey";
            a[2] = "PLI";
            a[3] = "SSLCert";
            a[4] = "SSLServerCert";
            secretKeys = a;
            hiddenProperties = new string[0];
            ignoredProperties = new string[0];
            // SearchTerms is set to an empty array just below, so this stride has no effect until
            // SearchTerms is replaced.
            searchTermStride = 5;
            MinimumThreads = 1;
            DataHubSource = 4;
            SearchTerms = new string[0];
            syncRoot = new object();
            IsEnabled = true;
        }
    }
}
namespace QueryRewriting {
    /// <summary>
    /// Maps scheme names to connection-property sources through two parallel arrays that share
    /// indexes.
    /// </summary>
    internal class ConnectorLookup {
        public static readonly string[] SchemeNames;
        private static readonly string[] sourceNames;
        /// <summary>
        /// Finds the first scheme whose name matches the argument, then resolves the source name at
        /// the same index. For example, "cloudhub" is at index 1, which gives "datahubh" and
        /// ConnectionPropertyCatalog2.Instance, wrapped in a new ArrayCursor.
        /// </summary>
        public static ArrayCursor FindConnector(string a) {
            int b = -1;
            ArrayCursor k;
            for (int d = 0; d < (ConnectorLookup.SchemeNames).Length; ++d) {
                // Compared with the current culture and ignoring case. A null argument never
                // matches, so it ends with a null result.
                bool l = (ConnectorLookup.SchemeNames[d]).Equals(a, System.StringComparison.CurrentCultureIgnoreCase);
                if (l) {
                    b = d;
                    break;
                }
            }
            {
                // An index of -1 means no scheme matched, so no source lookup is attempted.
                bool l = b == (-1);
                if (l) {
                    k = null;
                } else {
                    IConnectionPropertySource h = ConnectorLookup.GetSource(ConnectorLookup.sourceNames[b]);
                    l = null == (h);
                    if (l) {
                        k = null;
                    } else {
                        // A new cursor is made per call, while the source underneath is the shared
                        // Instance singleton.
                        k = new ArrayCursor(h);
                    }
                }
            }
            return k;
        }
        /// <summary>
        /// Compares the source name against eight fixed names, ignoring case with the current
        /// culture, and returns the matching singleton. Every entry in sourceNames has a branch
        /// here.
        /// </summary>
        private static IConnectionPropertySource GetSource(string a) {
            IConnectionPropertySource b;
            bool d = !("ado".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
            if (!d) {
                b = PropertyCatalog.Instance;
            } else {
                d = !("datahubh".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
                if (!d) {
                    b = ConnectionPropertyCatalog2.Instance;
                } else {
                    d = !("odatah".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
                    if (!d) {
                        b = ConnectionPropertyTable2.Instance;
                    } else {
                        d = !("synch".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
                        if (!d) {
                            b = ConnectionPropertyTable.Instance;
                        } else {
                            d = !("connector".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
                            if (!d) {
                                b = DriverPropertyTable.Instance;
                            } else {
                                d = !("xls".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
                                if (!d) {
                                    b = ConnectionPropertyCatalog.Instance;
                                } else {
                                    d = !("rssis".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
                                    if (!d) {
                                        b = ConnectionSettingsTable.Instance;
                                    } else {
                                        d = !("bt".Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
                                        if (!d) {
                                            b = ConnectionPropertyTable3.Instance;
                                        } else {
                                            // Names without a branch give null, which
                                            // FindConnector turns into a null cursor.
                                            b = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return b;
        }
        /// <summary>
        /// Always returns null.
        /// </summary>
        public static string GetDefaultName() {
            string a = null;
            return a;
        }
        /// <summary>
        /// Both arrays have eight entries, and entry i of SchemeNames is resolved through entry i
        /// of sourceNames. Adding or reordering a scheme requires the same change in both arrays
        /// and, for a new source name, a branch in GetSource.
        /// </summary>
        static ConnectorLookup() {
            string[] a = new string[8];
            a[0] = "ado";
            a[1] = "cloudhub";
            a[2] = "apiserver";
            a[3] = "sync";
            a[4] = "arcesb";
            a[5] = "xls";
            a[6] = "rssis";
            a[7] = "bt";
            SchemeNames = a;
            a = new string[8];
            a[0] = "ado";
            a[1] = "datahubh";
            a[2] = "odatah";
            a[3] = "synch";
            a[4] = "connector";
            a[5] = "xls";
            a[6] = "rssis";
            a[7] = "bt";
            sourceNames = a;
        }
    }
}
