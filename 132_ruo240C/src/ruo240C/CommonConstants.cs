/*
 * Holds the driver's fixed identity strings, the lists of connection-property names, and a lazily
 * built set of function names that can be checked for customization. The static constructor
 * assigns every string field and then calls al.f with "en", so all of these are set before any
 * member is read. IsFunctionCustomized builds its lookup set under a lock the first time it is
 * needed and later reads it without locking. GetLicenseLocation wraps a call to t.v and turns any
 * exception into an empty string.
 */
namespace ruo240C
{
    using System;
    using System.Data.Common;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    
    
    internal static class CommonConstants
    {
        
        /// <summary>
        /// This and the other string fields without initializers are assigned only in the static
        /// constructor. The runtime runs that constructor before the first access to any static
        /// member, so outside code never sees them as null.
        /// </summary>
        public static readonly string Build;
        
        public static readonly string Beta;
        
        public static readonly string VersionString;
        
        public static readonly string Product;
        
        public static readonly string Edition;
        
        public static readonly string Datasource;
        
        public static readonly string NodeId;
        
        public static readonly string HelpURL;
        
        public static readonly string WhiteLabel;
        
        public static readonly string SKU;
        
        public static readonly string Lang;
        
        public static readonly string Site;
        
        public static readonly string DLLName;
        
        public static readonly bool FormURIRenaming = false;
        
        public static readonly int OLEDBDouble = -1;

        public static readonly Type OLEDBType = typeof(ZenraRa.SQLConnectionStringBuilder);
        
        /// <summary>
        /// Stays null until the first call to IsFunctionCustomized. It is volatile so that a thread
        /// on the lock-free path sees the finished dictionary reference once another thread has
        /// published it.
        /// </summary>
        private static volatile Dictionary<string, bool> customizingFunctions;
        
        /// <summary>
        /// Used only by IsFunctionCustomized. It is private, so no code outside this class can lock
        /// on it.
        /// </summary>
        private static object customizingFunctionLock = new object();
        
        /// <summary>
        /// Holds 15 mixed-case property names, all of them passwords, secrets, tokens, certificates
        /// or a verifier.
        /// </summary>
        public static readonly string[] DATAADAPTER_INTERNAL_PROPERTIES = new string[] {
                "FirewallPassword",
                "OAuthAccessToken",
                "OAuthClientSecret",
                "OAuthJWTCert",
                "OAuthJWTCertPassword",
                "OAuthRefreshToken",
                "OAuthVerifier",
                "Password",
                "ProxyPassword",
                "SSHClientCert",
                "SSHClientCertPassword",
                "SSHPassword",
                "SSLClientCert",
                "SSLClientCertPassword",
                "SSLServerCert"};
        
        /// <summary>
        /// Product must be assigned before Edition, because Edition copies it. If the two lines
        /// were swapped, Edition would stay null.
        /// </summary>
        static CommonConstants()
        {
            Build = "03.00.0000";
            Beta = "03.50";
            VersionString = "24.0.9175";
            Product = "EvdeFen";
            Edition = Product;
            Datasource = "SQL";
            NodeId = "01.00.0000";
            HelpURL = "SQL";
            WhiteLabel = "EvdeFen ODBC Driver for SQL Server";
            SKU = "EvdeFen ODBC Driver for SQL Server";
            Lang = "SQL Server";
            Site = "EvdeFen";
            DLLName = "evdefen.odbc.sql.ini";
            
            // Runs last, after every field has its value.
            al.f("en");
        }
        
        /// <summary>
        /// Builds a new array on each call, so a caller that changes it does not affect other
        /// callers. The names are all lowercase and in alphabetical order.
        /// </summary>
        public static string[] GetConnectionProps()
        {
             return new string[] {"allownormalizebitasbool","allowreadonlycolumnsinupdate","appendzerosuffixtodecimal","booleanasbit","booleancolumnsize","cachecommandtimeout","cachedbhaspoolingenabled","cacheoptions","cacheschema","cachestatusconnection","cachestatusprovider","cachetransactionsize","charset","checkpromptmode","class","clientculture","columnextendedproperty","connecttimeout","contentbidiformatstr","convertdatetimetogmt","culture","customizeddefaultcatalogname","customizeddefaultschemaname","customizedlog","datestringformat","datetimeoffsettypescheme","datetimestringformat","dbtable","defaultbinarysize","defaultcolumnsize","defaultdecimalprecision","defaultdecimalscale","defaultlongvarcharcolumnsize","defaulttimestampscale","disabletelemetry","driver","driverconfigonly","emptydatevalue","enablealwaysencrypted","enabledscripttypes","enableexecspschemaonlyquery","enableloosecriteriaevaluation","enablemultipesyncs","enablepowerbicriteriamodifier","encalgo","enciv","enckey","enckeylen","excludeembeddedschemas","executestoredprocforschema","fetchsize","hideconnectionstringinlog","hidecustomerdatainexceptions","hideproperties","identifierquotestring","ignoretypeerrors","ignoretypes","includesynonyms","invariantdecimalstring","jar","javatruststorepassword","javatruststorepath","javatruststoreprovider","javatruststoretype","jdbcdriverclassname","jdbcurl","kerberosusetcp","logprefix","maxbinarysize","maxkeycolumnsize","maxpacketstobuffer","maxprecision","maxtdspacketsize","maxthreads","metadatabidiformatstr","metadatasources","minimumdatetime","oauthencryptkey","oauthrefreshcontext","odadriverclass","odajndiname","odapassword","odapropertyconfigid","odaurl","odauser","oemkey","parameterizedtypescheme","pli","preferreddateformats","preferredtimeformats","preloaddatalocation","prompt","providerpermissions","pwd","query","querycache","remarksreporting","replaceinvaliddateswithnull","replaceinvalidtypeswithnull","replaceinvalidvalueswithnull","replicateignoredeletederrors","replicateinterval","replicatestartdate","reportmetadataexceptions","returncatalog","returnschema","returnviewsastables","schemacacheduration","scope","selectmethod","serialization.format","setbigstringtryclob","sqldbmsname","sslcert","supportaccesslinkedmode","supportenhancedsql","supportnativedatatype","supportscatalogsintabledefinitions","supportsschemasintabledefinitions","tableextendedproperty","testpooledconnection","throwskeynotfound","timestringformat","tokenstorecontext","transactionasbatch","uid","url","usecacheinaccesslinkedmode","usecolumnlabelascolumnname","useinternalsecurityapi","useplatformsslvalidator","useragent","username","validatestoredprocedureparameters","webservertimeout"};
        }
        
        /// <summary>
        /// Lowercases func before the lookup, so "OrderBy" matches "orderby" and returns true,
        /// while any name outside the set returns false. ToLower on a null func throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsFunctionCustomized(string func)
        {
            // Fast path: once the set has been published, lookups take no lock.
            if(customizingFunctions != null)
            {
                return customizingFunctions.ContainsKey(func.ToLower());
            }
            else
            {
                // The ref overload of Monitor.Enter records whether the lock was really acquired.
                // The finally block then calls Exit only in that case, even if an exception occurs
                // in between.
                bool __lockWasTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(customizingFunctionLock, ref __lockWasTaken);
                    // Checks again under the lock, because another thread may have built the set
                    // while this one waited. Returning here keeps the set from being built twice.
                    if(customizingFunctions != null)
                    {
                        return customizingFunctions.ContainsKey(func.ToLower());
                    }

                    if(customizingFunctions == null)
                    {
                        // Fills a local dictionary and assigns it to the field only after all 30
                        // distinct keys are added. This way a reader on the fast path never sees a
                        // half-filled set. Only the keys matter, since every value is true.
                        Dictionary<string, bool> set = new Dictionary<string, bool>();
                        
                        set.Add("assignedid", true);
                        set.Add("joins", true);
                        set.Add("aggs", true);
                        set.Add("count", true);
                        set.Add("distinct", true);
                        set.Add("countdistinct", true);
                        set.Add("orderby", true);
                        set.Add("offset", true);
                        set.Add("limit", true);
                        set.Add("like", true);
                        set.Add("groupby", true);
                        set.Add("having", true);
                        set.Add("groupbycollate", true);
                        set.Add("groupbynorelation", true);
                        set.Add("subqueries", true);
                        set.Add("union", true);
                        set.Add("unionall", true);
                        set.Add("select", true);
                        set.Add("insert", true);
                        set.Add("update", true);
                        set.Add("delete", true);
                        set.Add("bulkinsert", true);
                        set.Add("bulkupdate", true);
                        set.Add("bulkdelete", true);
                        set.Add("create", true);
                        set.Add("alter", true);
                        set.Add("drop", true);
                        set.Add("multiplecats", true);
                        set.Add("multipleschemas", true);
                        set.Add("merge", true);
                        customizingFunctions = set;
                    }
                    return customizingFunctions.ContainsKey(func.ToLower());
                }
                finally {
                    // Releases the lock on every exit path, including the early return inside the
                    // try.
                    if(__lockWasTaken) System.Threading.Monitor.Exit(customizingFunctionLock);
                }
            }
        }
        
        /// <summary>
        /// Passes i by reference, starting at 0, to t.v. Any exception becomes an empty string, so
        /// callers get either the returned value or "" and never an exception.
        /// </summary>
        public static string GetLicenseLocation()
        {
            string line;
            int i = 0;
            try
            {
                line = t.v(15, typeof(CommonConstants), ref i);
            }
            catch (Exception)
            {
                line = "";
            }
            return line;
        }
    }
}
