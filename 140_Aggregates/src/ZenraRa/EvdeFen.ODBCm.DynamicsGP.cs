/*
 * Builds and parses connection strings on top of DbConnectionStringBuilder, holding each value in
 * two places: as a typed value in a property manager and as text in the base dictionary. Every
 * typed property getter reads the manager. Every setter writes the manager first and then calls
 * SetValue, which also records the raw value in a user-input registry. Keys are normalised by
 * removing whitespace and lower-casing. A key the manager rejects is accepted only from a fixed
 * undocumented list or with a _persist_ prefix, and goes into a separate dictionary. Assigning
 * ConnectionString selects the manager by platform before applying pairs; reading it rebuilds text
 * from both stores.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Transactions;
using System.Security.Cryptography.Xml;
using System.Security.Authentication;
using System.Net.Security;
using System.Net.Sockets;
using System.Dynamic;

namespace ZenraRa
{
    /// <summary>
    /// The class attributes serve design-time tools: DefaultProperty makes a property grid select
    /// AuthScheme first, and the class-level TypeConverter is what the grid asks for the property
    /// list. Typed setters end in SetValue. For keywords the manager accepts, the indexer also ends
    /// in SetValue, so both routes fill the base store and the registry the same way.
    /// </summary>
    [DefaultProperty("AuthScheme")]
    [TypeConverter(typeof(DynamicsGPConnectionStringBuilderPropertySorter))]
    public class DynamicsGPConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Holds the typed values for the documented keywords. It is created lazily by
        /// PropertyManagerInternal and replaced outright when a non-empty ConnectionString is
        /// assigned, so code holding the old instance no longer sees later updates.
        /// </summary>
        private Aggregates.PropertyManager _platPropertyManager;
        /// <summary>
        /// Values for keys the manager does not accept but that are on the undocumented list or
        /// carry the _persist_ prefix. Keys are stored lower-cased with whitespace removed, and
        /// values are stored as strings.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties;
        /// <summary>
        /// Records every value that passes through SetValue, keyed by the normalised name, with the
        /// value object exactly as it was passed rather than its string form.
        /// </summary>
        private Aggregates.ObjectRegistry _userInputProperties;
        /// <summary>
        /// The lower-case keyword list that TryGetValue, TrySetValue and the ConnectionString
        /// getter consult for undocumented keys. It is built on first use, once per builder.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;

        /// <summary>
        /// Delegates to the string constructor with an empty string. A default-constructed builder
        /// therefore still runs the empty branch of the ConnectionString setter, which clears the
        /// base store and resets a manager obtained for a null platform.
        /// </summary>
        public DynamicsGPConnectionStringBuilder()
            : this("")
        {
        }

        /// <summary>
        /// Snapshot returned by Keys. It is filled on the first Keys call and reused after that.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// All the work happens in the ConnectionString setter. For a non-empty string it selects
        /// the platform manager, then applies each pair through the overridden indexer, so an
        /// unsupported keyword in the string makes construction throw an ArgumentException.
        /// </summary>
        public DynamicsGPConnectionStringBuilder(string connString)
        {
            this.ConnectionString = connString;
        }

        /// <summary>
        /// Hidden from property grids by Browsable(false). Every typed getter and setter goes
        /// through this accessor, so the first such access creates a manager for a null platform if
        /// ConnectionString has not yet installed one.
        /// </summary>
        [Browsable(false)]
        internal Aggregates.PropertyManager PropertyManagerInternal
        {
            get
            {
                if (_platPropertyManager == null)
                {
                    // Null is passed as the platform here, whereas the ConnectionString setter
                    // passes the name returned by GetPlatform, which is "odbc" when the string
                    // names none.
                    _platPropertyManager = Aggregates.PropertyManager.GetInstance(null);
                }
                return _platPropertyManager;
            }
        }

        /// <summary>
        /// Declared with new, so it hides the base property rather than overriding it. Code that
        /// holds this builder as a DbConnectionStringBuilder reaches the base getter and setter,
        /// not these.
        /// </summary>
        public new string ConnectionString
        {
            get
            {
                // The text is rebuilt on every read; nothing is cached between reads.
                var builder = new Aggregates.DbConnectionStringBuilderEx();

                // The loop walks the manager's keyword list, not the base dictionary. Output order
                // therefore follows Keys, and an entry in the base store whose name is not in that
                // list is not written.
                foreach (string key in this.Keys)
                {
                    // ShouldSerialize asks the base dictionary, which matches keys
                    // case-insensitively, whether a value was stored under this keyword.
                    string lowerKey = key.ToLowerInvariant();
                    object value;
                    // A keyword passes only when the base store holds it, and SetValue ensures
                    // that for non-null values. A typed property set to null removes its base
                    // entry and so is left out of the result.
                    if (this.ShouldSerialize(lowerKey) && this.TryGetValue(lowerKey, out value))
                    {
                        // The indexer is read again instead of using the value from TryGetValue;
                        // both go through the same lookup. Formatting with InvariantCulture keeps
                        // numbers independent of the thread culture: an int of 16000 is written as
                        // 16000 under any culture.
                        builder.AppendKeyValuePair(lowerKey, this[lowerKey] == null ? null : Convert.ToString(this[lowerKey], CultureInfo.InvariantCulture));
                    }
                }

                // Undocumented values follow the documented ones, in the order of the fixed list.
                // Keys with the _persist_ prefix are not on that list, so they are stored but not
                // written out here.
                foreach (string key in this.ProviderUndocumentedPropertyList)
                {
                    string lowerKey = key.ToLowerInvariant();
                    // A listed key that was never set is skipped rather than written with an empty
                    // value.
                    if (this.UndocumentedProperties.ContainsKey(lowerKey))
                    {
                        builder.AppendKeyValuePair(lowerKey, this.UndocumentedProperties[lowerKey]);
                    }
                }
                return builder.ToConnectionString();
            }
            set
            {
                // Null and empty are treated alike. The base setter clears all stores through the
                // overridden Clear, and the current manager instance is kept, only reset.
                if (string.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                    return;
                }
                // The manager is replaced before any pair is applied, so the values set below land
                // in the instance for the named platform. A string without the platform keyword
                // gets the "odbc" manager.
                _platPropertyManager = Aggregates.PropertyManager.GetInstance(GetPlatform(value));

                // The parser and the helper builder round-trip the input pair by pair into
                // normalised text, which the base setter then parses a second time.
                var tempBuilderWrapper = new Aggregates.DbConnectionStringParser(value);
                var tempBuilder = new Aggregates.DbConnectionStringBuilderEx();

                Aggregates.ConnectionStringPair tempPair;
                // NextPair returns null once the input is used up, which ends the loop. Pairs are
                // appended in the order they appear.
                while ((tempPair = tempBuilderWrapper.NextPair()) != null)
                {
                    tempBuilder.AppendKeyValuePair(tempPair.KeyName, tempPair.KeyValue);
                }
                // The base setter first calls the overridden Clear, which resets the new manager
                // and drops the undocumented and user-input stores. It then assigns each pair
                // through the overridden indexer, so every key goes through TrySetValue.
                base.ConnectionString = tempBuilder.ToConnectionString();
            }
        }

        /// <summary>
        /// Every typed property follows this pattern. The getter returns the manager's typed value,
        /// and the setter stores the value in the manager, then calls SetValue with the display
        /// name. SetValue writes the string form to the base store and the raw value to
        /// UserInputProperties under "authscheme". CandidateValue and the converter give the grid
        /// its list of choices; this setter makes no check against that list.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Auth Scheme")]
        [Description("The scheme used for authentication. Accepted entries are NTLM, Basic, Digest, None, and Negotiate.")]
        [TypeConverter(typeof(DynamicsGPConnectionStringBuilderConverter))]
        [Category("Authentication")]
        [CandidateValue("WSS,NTLM,Basic,Digest,None,Negotiate")]
        [DefaultValue("WSS")]
        public string AuthScheme
        {
            get
            {
                return this.PropertyManagerInternal.AuthScheme;
            }
            set
            {
                // The order matters. If the manager throws on the value, SetValue never runs, so
                // the base store and the registry keep their previous contents.
                this.PropertyManagerInternal.AuthScheme = value;
                SetValue("Auth Scheme", value);
            }
        }

        /// <summary>
        /// SetValue turns a bool into "True" or "False" with Convert.ToString. The ConnectionString
        /// getter reads the bool back through the manager and formats it again with
        /// InvariantCulture.
        /// </summary>
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Auto Cache")]
        [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        [DefaultValue(false)]
        public bool AutoCache
        {
            get
            {
                return this.PropertyManagerInternal.AutoCache;
            }
            set
            {
                this.PropertyManagerInternal.AutoCache = value;
                SetValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// For string properties, an empty string still creates a base entry and passes
        /// ShouldSerialize, so it is written with an empty value. Null instead removes the base
        /// entry.
        /// </summary>
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Browsable Schemas")]
        [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
        [DefaultValue("")]
        public string BrowsableSchemas
        {
            get
            {
                return this.PropertyManagerInternal.BrowsableSchemas;
            }
            set
            {
                this.PropertyManagerInternal.BrowsableSchemas = value;
                SetValue("Browsable Schemas", value);
            }
        }

        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The connection string for the specified cache database.")]
        [DisplayName("Cache Connection")]
        [DefaultValue("")]
        public string CacheConnection
        {
            get
            {
                return this.PropertyManagerInternal.CacheConnection;
            }
            set
            {
                this.PropertyManagerInternal.CacheConnection = value;
                SetValue("Cache Connection", value);
            }
        }

        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
        [DisplayName("Cache Driver")]
        [DefaultValue("")]
        public string CacheDriver
        {
            get
            {
                return this.PropertyManagerInternal.CacheDriver;
            }
            set
            {
                this.PropertyManagerInternal.CacheDriver = value;
                SetValue("Cache Driver", value);
            }
        }

        /// <summary>
        /// The Editor attribute makes the property grid open FolderSelector for this value. The
        /// DefaultValue text holds an unexpanded environment-variable token; nothing in this class
        /// expands it. The value read while unset is whatever the manager holds.
        /// </summary>
        [Category("Caching")]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Location")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [DefaultValue("%APPDATA%\\EvdeFen\\DynamicsGP Data Provider")]
        public string CacheLocation
        {
            get
            {
                return this.PropertyManagerInternal.CacheLocation;
            }
            set
            {
                this.PropertyManagerInternal.CacheLocation = value;
                SetValue("Cache Location", value);
            }
        }

        /// <summary>
        /// Like every DefaultValue here, false only tells design-time tools which value counts as
        /// unmodified. The runtime value always comes from the manager.
        /// </summary>
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DisplayName("Cache Metadata")]
        [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
        public bool CacheMetadata
        {
            get
            {
                return this.PropertyManagerInternal.CacheMetadata;
            }
            set
            {
                this.PropertyManagerInternal.CacheMetadata = value;
                SetValue("Cache Metadata", value);
            }
        }

        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Provider")]
        [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
        [DefaultValue("")]
        public string CacheProvider
        {
            get
            {
                return this.PropertyManagerInternal.CacheProvider;
            }
            set
            {
                this.PropertyManagerInternal.CacheProvider = value;
                SetValue("Cache Provider", value);
            }
        }

        /// <summary>
        /// For int properties, SetValue formats with the current culture, while the
        /// ConnectionString getter formats with InvariantCulture. A plain value such as 600 reads
        /// the same either way.
        /// </summary>
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Tolerance")]
        [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
        [DefaultValue(600)]
        public int CacheTolerance
        {
            get
            {
                return this.PropertyManagerInternal.CacheTolerance;
            }
            set
            {
                this.PropertyManagerInternal.CacheTolerance = value;
                SetValue("Cache Tolerance", value);
            }
        }

        [Category("Authentication")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]
        [DisplayName("Company Id")]
        [Description("The unique identifier of the company to access as a data source.")]
        [DefaultValue("")]
        public string CompanyId
        {
            get
            {
                return this.PropertyManagerInternal.CompanyId;
            }
            set
            {
                this.PropertyManagerInternal.CompanyId = value;
                SetValue("Company Id", value);
            }
        }

        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Default Domain")]
        [Description("This property is used for the Oracle Database Gateway for ODBC.")]
        [DefaultValue("")]
        public string DefaultDomain
        {
            get
            {
                return this.PropertyManagerInternal.DefaultDomain;
            }
            set
            {
                this.PropertyManagerInternal.DefaultDomain = value;
                SetValue("Default Domain", value);
            }
        }

        [Description("Whether to detect the foreign keys in ODBC.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Enable Foreign Key Detection")]
        public bool EnableForeignKeyDetection
        {
            get
            {
                return this.PropertyManagerInternal.EnableForeignKeyDetection;
            }
            set
            {
                this.PropertyManagerInternal.EnableForeignKeyDetection = value;
                SetValue("Enable Foreign Key Detection", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText only masks the value in the property grid. The setter still writes
        /// the plain text to the base store and to the registry, like any other value.
        /// </summary>
        [DisplayName("Firewall Password")]
        [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        [Category("Firewall")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPassword
        {
            get
            {
                return this.PropertyManagerInternal.FirewallPassword;
            }
            set
            {
                this.PropertyManagerInternal.FirewallPassword = value;
                SetValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// With DefaultValue(0), a grid shows a port of 0 as unmodified. The manager holds the
        /// value actually used.
        /// </summary>
        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(0)]
        [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        [DisplayName("Firewall Port")]
        public int FirewallPort
        {
            get
            {
                return this.PropertyManagerInternal.FirewallPort;
            }
            set
            {
                this.PropertyManagerInternal.FirewallPort = value;
                SetValue("Firewall Port", value);
            }
        }

        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Server")]
        [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
        [DefaultValue("")]
        public string FirewallServer
        {
            get
            {
                return this.PropertyManagerInternal.FirewallServer;
            }
            set
            {
                this.PropertyManagerInternal.FirewallServer = value;
                SetValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// The four candidates are offered through the class converter. The setter passes any
        /// string to the manager without checking it against them.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DynamicsGPConnectionStringBuilderConverter))]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [DisplayName("Firewall Type")]
        [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
        [DefaultValue("NONE")]
        [Category("Firewall")]
        public string FirewallType
        {
            get
            {
                return this.PropertyManagerInternal.FirewallType;
            }
            set
            {
                this.PropertyManagerInternal.FirewallType = value;
                SetValue("Firewall Type", value);
            }
        }

        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall User")]
        [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        [DefaultValue("")]
        public string FirewallUser
        {
            get
            {
                return this.PropertyManagerInternal.FirewallUser;
            }
            set
            {
                this.PropertyManagerInternal.FirewallUser = value;
                SetValue("Firewall User", value);
            }
        }

        /// <summary>
        /// One of the few bools whose declared default is true. A grid therefore shows false, not
        /// true, as the changed value.
        /// </summary>
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Ignore Lookup Id Errors")]
        [Description("A boolean indicating if errors on Ids that are looked up should be ignored.")]
        public bool IgnoreLookupIdErrors
        {
            get
            {
                return this.PropertyManagerInternal.IgnoreLookupIdErrors;
            }
            set
            {
                this.PropertyManagerInternal.IgnoreLookupIdErrors = value;
                SetValue("Ignore Lookup Id Errors", value);
            }
        }

        [DefaultValue(false)]
        [Category("")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DisplayName("Include Dual Table")]
        [RefreshProperties(RefreshProperties.All)]
        public bool IncludeDualTable
        {
            get
            {
                return this.PropertyManagerInternal.IncludeDualTable;
            }
            set
            {
                this.PropertyManagerInternal.IncludeDualTable = value;
                SetValue("Include Dual Table", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Kerberos")]
        [DefaultValue("")]
        [DisplayName("Kerberos KDC")]
        [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
        public string KerberosKDC
        {
            get
            {
                return this.PropertyManagerInternal.KerberosKDC;
            }
            set
            {
                this.PropertyManagerInternal.KerberosKDC = value;
                SetValue("Kerberos KDC", value);
            }
        }

        [Category("Kerberos")]
        [DefaultValue("")]
        [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
        [DisplayName("Kerberos Keytab File")]
        [RefreshProperties(RefreshProperties.All)]
        public string KerberosKeytabFile
        {
            get
            {
                return this.PropertyManagerInternal.KerberosKeytabFile;
            }
            set
            {
                this.PropertyManagerInternal.KerberosKeytabFile = value;
                SetValue("Kerberos Keytab File", value);
            }
        }

        [DisplayName("Kerberos Realm")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("Kerberos")]
        [Description("The Kerberos Realm used to authenticate the user.")]
        public string KerberosRealm
        {
            get
            {
                return this.PropertyManagerInternal.KerberosRealm;
            }
            set
            {
                this.PropertyManagerInternal.KerberosRealm = value;
                SetValue("Kerberos Realm", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Kerberos")]
        [Description("The Kerberos KDC of the service.")]
        [DefaultValue("")]
        [DisplayName("Kerberos Service KDC")]
        public string KerberosServiceKDC
        {
            get
            {
                return this.PropertyManagerInternal.KerberosServiceKDC;
            }
            set
            {
                this.PropertyManagerInternal.KerberosServiceKDC = value;
                SetValue("Kerberos Service KDC", value);
            }
        }

        [DefaultValue("")]
        [Category("Kerberos")]
        [Description("The Kerberos realm of the service.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Kerberos Service Realm")]
        public string KerberosServiceRealm
        {
            get
            {
                return this.PropertyManagerInternal.KerberosServiceRealm;
            }
            set
            {
                this.PropertyManagerInternal.KerberosServiceRealm = value;
                SetValue("Kerberos Service Realm", value);
            }
        }

        [Category("Kerberos")]
        [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
        [DefaultValue("")]
        [DisplayName("Kerberos SPN")]
        [RefreshProperties(RefreshProperties.All)]
        public string KerberosSPN
        {
            get
            {
                return this.PropertyManagerInternal.KerberosSPN;
            }
            set
            {
                this.PropertyManagerInternal.KerberosSPN = value;
                SetValue("Kerberos SPN", value);
            }
        }

        [Category("Kerberos")]
        [DefaultValue("")]
        [DisplayName("Kerberos Ticket Cache")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The full file path to an MIT Kerberos credential cache file.")]
        public string KerberosTicketCache
        {
            get
            {
                return this.PropertyManagerInternal.KerberosTicketCache;
            }
            set
            {
                this.PropertyManagerInternal.KerberosTicketCache = value;
                SetValue("Kerberos Ticket Cache", value);
            }
        }

        [DefaultValue("")]
        [Category("Kerberos")]
        [Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
        [DisplayName("Kerberos User")]
        [RefreshProperties(RefreshProperties.All)]
        public string KerberosUser
        {
            get
            {
                return this.PropertyManagerInternal.KerberosUser;
            }
            set
            {
                this.PropertyManagerInternal.KerberosUser = value;
                SetValue("Kerberos User", value);
            }
        }

        /// <summary>
        /// The int reaches the base store as text formatted with the current culture, and the
        /// ConnectionString output as text formatted with InvariantCulture.
        /// </summary>
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Limit Key Size")]
        [Description("The maximum length of a primary key column.")]
        [DefaultValue(255)]
        public int LimitKeySize
        {
            get
            {
                return this.PropertyManagerInternal.LimitKeySize;
            }
            set
            {
                this.PropertyManagerInternal.LimitKeySize = value;
                SetValue("Limit Key Size", value);
            }
        }

        /// <summary>
        /// Uses FolderSelector as its grid editor, like CacheLocation. Its default points below
        /// that property's default folder, but the two values are stored separately and nothing
        /// here ties them together.
        /// </summary>
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Location")]
        [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
        [DefaultValue("%APPDATA%\\EvdeFen\\DynamicsGP Data Provider\\Schema")]
        public string Location
        {
            get
            {
                return this.PropertyManagerInternal.Location;
            }
            set
            {
                this.PropertyManagerInternal.Location = value;
                SetValue("Location", value);
            }
        }

        /// <summary>
        /// FileSelector is the grid editor, so a grid offers a file picker instead of a folder
        /// picker. The stored value is the chosen path as text.
        /// </summary>
        [DefaultValue("")]
        [Category("Logging")]
        [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Logfile")]
        public string Logfile
        {
            get
            {
                return this.PropertyManagerInternal.Logfile;
            }
            set
            {
                this.PropertyManagerInternal.Logfile = value;
                SetValue("Logfile", value);
            }
        }

        [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
        [Category("Logging")]
        [DefaultValue("")]
        [DisplayName("Log Modules")]
        [RefreshProperties(RefreshProperties.All)]
        public string LogModules
        {
            get
            {
                return this.PropertyManagerInternal.LogModules;
            }
            set
            {
                this.PropertyManagerInternal.LogModules = value;
                SetValue("Log Modules", value);
            }
        }

        [DefaultValue(false)]
        [Category("")]
        [DisplayName("Lookup Ids")]
        [Description("A boolean indicating if ids should be looked up.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool LookupIds
        {
            get
            {
                return this.PropertyManagerInternal.LookupIds;
            }
            set
            {
                this.PropertyManagerInternal.LookupIds = value;
                SetValue("Lookup Ids", value);
            }
        }

        [Category("")]
        [DefaultValue(false)]
        [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        [DisplayName("Map Bigint To Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapBigintToVarchar
        {
            get
            {
                return this.PropertyManagerInternal.MapBigintToVarchar;
            }
            set
            {
                this.PropertyManagerInternal.MapBigintToVarchar = value;
                SetValue("Map Bigint To Varchar", value);
            }
        }

        [DefaultValue(false)]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Map To Int")]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        public bool MapToInt
        {
            get
            {
                return this.PropertyManagerInternal.MapToInt;
            }
            set
            {
                this.PropertyManagerInternal.MapToInt = value;
                SetValue("Map To Int", value);
            }
        }

        /// <summary>
        /// Typed as a string with a default of "-1", so any text is accepted at this level. Nothing
        /// in this class parses it as a number.
        /// </summary>
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("-1")]
        [DisplayName("Map To Long Varchar")]
        public string MapToLongVarchar
        {
            get
            {
                return this.PropertyManagerInternal.MapToLongVarchar;
            }
            set
            {
                this.PropertyManagerInternal.MapToLongVarchar = value;
                SetValue("Map To Long Varchar", value);
            }
        }

        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Map To WVarchar")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        public bool MapToWVarchar
        {
            get
            {
                return this.PropertyManagerInternal.MapToWVarchar;
            }
            set
            {
                this.PropertyManagerInternal.MapToWVarchar = value;
                SetValue("Map To WVarchar", value);
            }
        }

        [Category("")]
        [DefaultValue(16000)]
        [Description("The maximum column size.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Maximum Column Size")]
        public int MaximumColumnSize
        {
            get
            {
                return this.PropertyManagerInternal.MaximumColumnSize;
            }
            set
            {
                this.PropertyManagerInternal.MaximumColumnSize = value;
                SetValue("Maximum Column Size", value);
            }
        }

        [Category("Logging")]
        [DefaultValue(-1)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
        [DisplayName("Max Log File Count")]
        public int MaxLogFileCount
        {
            get
            {
                return this.PropertyManagerInternal.MaxLogFileCount;
            }
            set
            {
                this.PropertyManagerInternal.MaxLogFileCount = value;
                SetValue("Max Log File Count", value);
            }
        }

        /// <summary>
        /// Kept as text such as "100MB". No size parsing happens in this class; the manager
        /// receives the string unchanged.
        /// </summary>
        [DefaultValue("100MB")]
        [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
        [Category("Logging")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Max Log File Size")]
        public string MaxLogFileSize
        {
            get
            {
                return this.PropertyManagerInternal.MaxLogFileSize;
            }
            set
            {
                this.PropertyManagerInternal.MaxLogFileSize = value;
                SetValue("Max Log File Size", value);
            }
        }

        [DefaultValue(-1)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
        [Category("")]
        [DisplayName("Max Rows")]
        public int MaxRows
        {
            get
            {
                return this.PropertyManagerInternal.MaxRows;
            }
            set
            {
                this.PropertyManagerInternal.MaxRows = value;
                SetValue("Max Rows", value);
            }
        }

        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DisplayName("Offline")]
        [Description("Get the data from the specified cache database instead of live Microsoft Dynamics GP data.")]
        public bool Offline
        {
            get
            {
                return this.PropertyManagerInternal.Offline;
            }
            set
            {
                this.PropertyManagerInternal.Offline = value;
                SetValue("Offline", value);
            }
        }

        /// <summary>
        /// Holds one string. Any splitting on semicolons happens outside this class, and its
        /// entries are not routed into UndocumentedProperties or checked against the undocumented
        /// list.
        /// </summary>
        [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        [Category("")]
        [DefaultValue("")]
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other
        {
            get
            {
                return this.PropertyManagerInternal.Other;
            }
            set
            {
                this.PropertyManagerInternal.Other = value;
                SetValue("Other", value);
            }
        }

        /// <summary>
        /// Carries MyBrowsable in addition to PasswordPropertyText. As with the other password
        /// properties, the plain value is copied into the base store and the registry.
        /// </summary>
        [DefaultValue("")]
        [Category("Authentication")]
        [PasswordPropertyText(true)]
        [MyBrowsable]
        [Description("Specifies the password of the authenticating user account.")]
        [DisplayName("Password")]
        [RefreshProperties(RefreshProperties.All)]
        public string Password
        {
            get
            {
                return this.PropertyManagerInternal.Password;
            }
            set
            {
                this.PropertyManagerInternal.Password = value;
                SetValue("Password", value);
            }
        }

        [TypeConverter(typeof(DynamicsGPConnectionStringBuilderConverter))]
        [DisplayName("Proxy Auth Scheme")]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [Category("Proxy")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
        [DefaultValue("BASIC")]
        public string ProxyAuthScheme
        {
            get
            {
                return this.PropertyManagerInternal.ProxyAuthScheme;
            }
            set
            {
                this.PropertyManagerInternal.ProxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
        }

        [DisplayName("Proxy Auto Detect")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
        public bool ProxyAutoDetect
        {
            get
            {
                return this.PropertyManagerInternal.ProxyAutoDetect;
            }
            set
            {
                this.PropertyManagerInternal.ProxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
        }

        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
        [DisplayName("Proxy Exceptions")]
        [DefaultValue("")]
        [Category("Proxy")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyExceptions
        {
            get
            {
                return this.PropertyManagerInternal.ProxyExceptions;
            }
            set
            {
                this.PropertyManagerInternal.ProxyExceptions = value;
                SetValue("Proxy Exceptions", value);
            }
        }

        [DefaultValue("")]
        [Description("The password associated with the user specified in the ProxyUser connection property.")]
        [PasswordPropertyText(true)]
        [Category("Proxy")]
        [DisplayName("Proxy Password")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPassword
        {
            get
            {
                return this.PropertyManagerInternal.ProxyPassword;
            }
            set
            {
                this.PropertyManagerInternal.ProxyPassword = value;
                SetValue("Proxy Password", value);
            }
        }

        [Category("Proxy")]
        [DefaultValue(80)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
        [DisplayName("Proxy Port")]
        public int ProxyPort
        {
            get
            {
                return this.PropertyManagerInternal.ProxyPort;
            }
            set
            {
                this.PropertyManagerInternal.ProxyPort = value;
                SetValue("Proxy Port", value);
            }
        }

        [Category("Proxy")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Server")]
        [DefaultValue("")]
        [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
        public string ProxyServer
        {
            get
            {
                return this.PropertyManagerInternal.ProxyServer;
            }
            set
            {
                this.PropertyManagerInternal.ProxyServer = value;
                SetValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// The candidate list is shown through the class converter. The setter passes the chosen
        /// text to the manager with no check of its own.
        /// </summary>
        [DefaultValue("AUTO")]
        [TypeConverter(typeof(DynamicsGPConnectionStringBuilderConverter))]
        [DisplayName("Proxy SSL Type")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
        [Category("Proxy")]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySSLType
        {
            get
            {
                return this.PropertyManagerInternal.ProxySSLType;
            }
            set
            {
                this.PropertyManagerInternal.ProxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
        }

        [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
        [Category("Proxy")]
        [DefaultValue("")]
        [DisplayName("Proxy User")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser
        {
            get
            {
                return this.PropertyManagerInternal.ProxyUser;
            }
            set
            {
                this.PropertyManagerInternal.ProxyUser = value;
                SetValue("Proxy User", value);
            }
        }

        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Pseudo Columns")]
        [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
        [DefaultValue("")]
        public string PseudoColumns
        {
            get
            {
                return this.PropertyManagerInternal.PseudoColumns;
            }
            set
            {
                this.PropertyManagerInternal.PseudoColumns = value;
                SetValue("Pseudo Columns", value);
            }
        }

        [DisplayName("Readonly")]
        [Category("")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Toggles read-only access to Microsoft Dynamics GP from the provider.")]
        public bool Readonly
        {
            get
            {
                return this.PropertyManagerInternal.Readonly;
            }
            set
            {
                this.PropertyManagerInternal.Readonly = value;
                SetValue("Readonly", value);
            }
        }

        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
        [Category("")]
        public string RTK
        {
            get
            {
                // The getter copies the manager's value into a local before returning it; the
                // result is the same as for the other getters.
                string value = this.PropertyManagerInternal.RTK;
                return value;
            }
            set
            {
                this.PropertyManagerInternal.RTK = value;
                SetValue("RTK", value);
            }
        }

        /// <summary>
        /// MultilineStringEditor lets a property grid take multi-line text, so a value spanning
        /// several lines can be pasted. It is stored as one string.
        /// </summary>
        [Category("SSL")]
        [DefaultValue("")]
        [DisplayName("SSL Server Cert")]
        [Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLServerCert
        {
            get
            {
                return this.PropertyManagerInternal.SSLServerCert;
            }
            set
            {
                this.PropertyManagerInternal.SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }

        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
        [DisplayName("Tables")]
        [DefaultValue("")]
        public string Tables
        {
            get
            {
                return this.PropertyManagerInternal.Tables;
            }
            set
            {
                this.PropertyManagerInternal.Tables = value;
                SetValue("Tables", value);
            }
        }

        /// <summary>
        /// An int default of 60. A value of 0 is passed through like any other; this setter adds no
        /// range check.
        /// </summary>
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
        [DisplayName("Timeout")]
        [DefaultValue(60)]
        public int Timeout
        {
            get
            {
                return this.PropertyManagerInternal.Timeout;
            }
            set
            {
                this.PropertyManagerInternal.Timeout = value;
                SetValue("Timeout", value);
            }
        }

        [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Upper Case Identifiers")]
        public bool UpperCaseIdentifiers
        {
            get
            {
                return this.PropertyManagerInternal.UpperCaseIdentifiers;
            }
            set
            {
                this.PropertyManagerInternal.UpperCaseIdentifiers = value;
                SetValue("Upper Case Identifiers", value);
            }
        }

        [Category("Authentication")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]
        [DisplayName("URL")]
        [Description("The URL of the Dynamics GP server.")]
        public string URL
        {
            get
            {
                return this.PropertyManagerInternal.URL;
            }
            set
            {
                this.PropertyManagerInternal.URL = value;
                SetValue("URL", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("Authentication")]
        [Description("Specifies the user ID of the authenticating Microsoft Dynamics GP user account.")]
        [MyBrowsable]
        [DisplayName("User")]
        public string User
        {
            get
            {
                return this.PropertyManagerInternal.User;
            }
            set
            {
                this.PropertyManagerInternal.User = value;
                SetValue("User", value);
            }
        }

        [Category("")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("User Defined Views")]
        [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
        public string UserDefinedViews
        {
            get
            {
                return this.PropertyManagerInternal.UserDefinedViews;
            }
            set
            {
                this.PropertyManagerInternal.UserDefinedViews = value;
                SetValue("User Defined Views", value);
            }
        }

        /// <summary>
        /// Kept as a string with default "1", so this setter passes any text, numeric or not, to
        /// the manager.
        /// </summary>
        [DefaultValue("1")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
        [Category("Logging")]
        [DisplayName("Verbosity")]
        public string Verbosity
        {
            get
            {
                return this.PropertyManagerInternal.Verbosity;
            }
            set
            {
                this.PropertyManagerInternal.Verbosity = value;
                SetValue("Verbosity", value);
            }
        }

        [Category("Schema")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        [DisplayName("Views")]
        public string Views
        {
            get
            {
                return this.PropertyManagerInternal.Views;
            }
            set
            {
                this.PropertyManagerInternal.Views = value;
                SetValue("Views", value);
            }
        }

        /// <summary>
        /// Both accessors throw an ArgumentException for keywords that are neither documented, in
        /// the undocumented list nor "_persist_" keys.
        /// </summary>
        public override object this[string key]
        {
            // A listed undocumented key or a _persist_ key that was never set returns null instead
            // of throwing, because TryGetValue reports it as found.
            get
            {
                object value = null;
                if (this.TryGetValue(key, out value))
                {
                    return value;
                }
                else
                {
                    throw this.InvalidKeyword(key);
                }

            }
            set
            {
                // TrySetValue normalises the key, so "Auth Scheme", "authscheme" and "AUTH SCHEME"
                // all reach the same entry.
                if (!this.TrySetValue(key, value))
                {
                    throw this.InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// Clear resets the property manager and discards the undocumented and user-input stores,
        /// which are recreated empty the next time they are used. It also calls base.Clear; it does
        /// not reset the cached Keys list, and keeps the same manager instance.
        /// </summary>
        public override void Clear()
        {
            // base.Clear empties the text store first. The manager reset follows so that typed
            // getters stop reporting old values.
            base.Clear();
            this.PropertyManagerInternal.Reset();
            // Nulling the fields lets the lazy getters create fresh instances. Any reference to
            // the old dictionary or registry taken earlier stops seeing later writes.
            _undocumentedProperties = null;
            _userInputProperties = null;
        }

        public override ICollection Keys
        {
            get
            {
                // The snapshot is computed at most once per builder, from whichever manager is
                // current at that moment. Wrapping an array copy as read-only stops callers from
                // changing the cached list.
                if (_validKeyWords == null)
                {
                    var temp = PropertyManagerInternal.GetValidKeywordsList();
                    _validKeyWords = new ReadOnlyCollection<string>(temp.ToArray());
                }
                return _validKeyWords;
            }
        }

        /// <summary>
        /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
        /// Returns true only when both the base store and the property manager removed the key.
        /// Because of the &amp;&amp; short-circuit, the manager is not asked at all when the base
        /// store had no such key.
        /// </summary>
        public override bool Remove(string key)
        {
            // Remove("Auth Scheme") first tries "authscheme" in UndocumentedProperties. _persist_
            // entries also live there, so they are removed by this line.
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // GetMappingName turns the normalised key back into the name used for the base store.
            // An empty or null mapping leaves the caller's key as given.
            string displayName = PropertyManagerInternal.GetMappingName(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            if ((base.Remove(key)) && this.PropertyManagerInternal.RemoveProviderProperty(key))
            {
                return true;
            }
            return false;
        }

        public override bool ContainsKey(string keyword)
        {
            // The manager is asked with the keyword exactly as passed, without the whitespace
            // removal the other lookups apply. The base fallback matches case-insensitively.
            // Undocumented and _persist_ values are held only in UndocumentedProperties, which
            // neither check reads.
            if (this.PropertyManagerInternal.ContainsPropertyNameGeneric(keyword))
            {
                return true;
            }
            return base.ContainsKey(keyword);
        }

        /// <summary>
        /// Picks the platform name for the property manager from a "EvdeFenApp" entry in the raw
        /// string, falling back to "odbc" when the entry is absent, malformed or has no value. The
        /// search is case-sensitive, so "evdefenapp=..." is not recognised and leaves the default
        /// in place.
        /// </summary>
        private static string GetPlatform(string connString)
        {
            // This fallback applies whenever the keyword is missing, fails the character test, or
            // has no value after '='.
            string plat = "odbc";
            // string.IndexOf(string) compares with the current culture, and only the first hit is
            // examined. If that hit fails the test below, later occurrences are not tried.
            int platIndex = connString.IndexOf("EvdeFenApp");
            int len = "EvdeFenApp".Length;
            // check to make sure that the character following each str result is either whitespace or '='
            if (platIndex > -1 &&
                (platIndex + len < connString.Length &&
                (connString[platIndex + len] == 0x20 || connString[platIndex + len] == '=')))
            {
                // The value runs up to the first semicolon after the keyword, or to the end of the
                // string. For "EvdeFenApp=abc;User=x" the slice is "EvdeFenApp=abc" and the
                // platform becomes "abc".
                int firstSemicolon = connString.IndexOf(";", platIndex);
                // The test accepts only a space (0x20) or '=' right after the keyword. A tab, or a
                // longer key such as the keyword followed by "X=1", fails it and leaves "odbc".
                string platConnString = string.Empty;
                if (firstSemicolon > -1)
                {
                    // Cuts from the keyword up to the first semicolon after it. The slice keeps
                    // the keyword and the '=' so the next step can split on it.
                    platConnString = connString.Substring(platIndex, firstSemicolon - platIndex);
                }
                else
                {
                    platConnString = connString.Substring(platIndex);
                }

                // Splits the slice at its first '='. For "keyword = abc" the platform becomes "
                // abc" with its leading space, since nothing trims it.
                int equalsIndex = platConnString.IndexOf("=");
                // A bare "keyword=" makes equalsIndex + 1 equal to the slice length, so the
                // default stays.
                if (equalsIndex > -1 && equalsIndex + 1 < platConnString.Length)
                {
                    plat = platConnString.Substring(equalsIndex + 1);
                }
            }
            return plat;
        }

        private Exception InvalidKeyword(string keyword)
        {
            // The exception is returned, not thrown. Callers write throw this.InvalidKeyword(key),
            // so the stack trace starts in the caller.
            return new ArgumentException(Aggregates.SR.TR("Keyword not supported: '{0}'", keyword));
        }

        private void SetValue(string key, object value)
        {
            // The null test matters. Assigning null to the base indexer removes the keyword,
            // whereas Convert.ToString would turn null into an empty string and leave an entry.
            // Non-null values are formatted with the current culture.
            base[key] = value == null ? null : Convert.ToString(value);
            // "Max Log File Count" becomes "maxlogfilecount" as the registry key.
            string nhk = regex.Replace(key, String.Empty).ToLowerInvariant();
            // The registry gets the original object, not the string, so an int stays an int there.
            this.UserInputProperties.Add(nhk, value);
        }

        public override bool TryGetValue(string key, out object value)
        {
            // "Cache Tolerance", "cache tolerance" and "CACHETOLERANCE" all become
            // "cachetolerance" before any store is asked.
            key = regex.Replace(key, String.Empty).ToLowerInvariant();
            value = null;
            // The manager is tried first, so a keyword it knows is always served from the manager,
            // never from UndocumentedProperties.
            if (this.PropertyManagerInternal.TryGetValue(key, out value))
            {
                // This code only executes if we matched a real well-known key above
                return true;
            }
            else if (this.ProviderUndocumentedPropertyList.Contains(key))
            {
                // A listed key counts as present whether or not a value was ever set. An unset one
                // yields null together with true.
                if (this.UndocumentedProperties.ContainsKey(key))
                {
                    value = this.UndocumentedProperties[key];
                }
                else
                {
                    value = null;
                }
                return true;
            }
            else if (key.StartsWith("_persist_"))
            {
                // Any normalised key with this prefix is accepted: "_Persist_ Foo" becomes
                // "_persist_foo". Such keys are not on the fixed list, so the ConnectionString
                // getter never writes them.
                value = this.UndocumentedProperties.ContainsKey(key) ? this.UndocumentedProperties[key] : null;
                return true;
            }
            // Anything else is unknown. The indexer turns this false into an ArgumentException.
            return false;
        }

        internal Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                if (_undocumentedProperties == null)
                {
                    // Uses the default case-sensitive comparer, so keys must already be
                    // lower-cased and free of whitespace. Every reader and writer in this class
                    // normalises or lower-cases the key before using it.
                    _undocumentedProperties = new Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }
        }
        internal Aggregates.ObjectRegistry UserInputProperties
        {
            get
            {
                if (_userInputProperties == null)
                {
                    // Created on first use and discarded by Clear, so it only holds values set
                    // since the last clear.
                    _userInputProperties = new Aggregates.ObjectRegistry();
                }
                return _userInputProperties;
            }
        }
        private List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                if (_providerUndocumentedPropertyList == null)
                {
                    // Each builder gets its own list instance; the list is not shared between
                    // builders.
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }

        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            // Entries are lower-case and contain no whitespace, matching the normalised keys
            // passed to Contains, which compares exactly. Their order here is the order in which
            // undocumented values appear in the ConnectionString output.
            var toRetOpt = new List<string>(new String[]{
                "allownormalizebitasbool",
                "allowreadonlycolumnsinupdate",
                "appendzerosuffixtodecimal",
                "booleanasbit",
                "booleancolumnsize",
                "cachecommandtimeout",
                "cachedbhaspoolingenabled",
                "cacheoptions",
                "cacheschema",
                "cachestatusconnection",
                "cachestatusprovider",
                "cachetransactionsize",
                "charset",
                "checkpromptmode",
                "class",
                "clientculture",
                "connecttimeout",
                "contentbidiformatstr",
                "convertdatetimetogmt",
                "culture",
                "currencytype",
                "customizeddefaultcatalogname",
                "customizeddefaultschemaname",
                "customizedlog",
                "database",
                "datestringformat",
                "datetimestringformat",
                "dbtable",
                "defaultbinarysize",
                "defaultcolumnsize",
                "defaultdecimalprecision",
                "defaultdecimalscale",
                "defaultlongvarcharcolumnsize",
                "defaulttimestampscale",
                "disabletelemetry",
                "driver",
                "driverconfigonly",
                "emptydatevalue",
                "enabledscripttypes",
                "enableexecspschemaonlyquery",
                "enableloosecriteriaevaluation",
                "enablemultipesyncs",
                "enablepowerbicriteriamodifier",
                "encalgo",
                "enciv",
                "enckey",
                "enckeylen",
                "excludeembeddedschemas",
                "executestoredprocforschema",
                "fetchsize",
                "hideconnectionstringinlog",
                "hidecustomerdatainexceptions",
                "hideproperties",
                "identifierquotestring",
                "ignoretypeerrors",
                "ignoretypes",
                "includesynonyms",
                "invariantdecimalstring",
                "jar",
                "javatruststorepassword",
                "javatruststorepath",
                "javatruststoreprovider",
                "javatruststoretype",
                "jdbcdriverclassname",
                "jdbcurl",
                "logprefix",
                "maxbinarysize",
                "maxkeycolumnsize",
                "maxprecision",
                "maxthreads",
                "metadatabidiformatstr",
                "metadatasources",
                "minimumdatetime",
                "oauthencryptkey",
                "odadriverclass",
                "odajndiname",
                "odapassword",
                "odapropertyconfigid",
                "odaurl",
                "odauser",
                "oemkey",
                "pli",
                "preferreddateformats",
                "preferredtimeformats",
                "preloaddatalocation",
                "prompt",
                "providerpermissions",
                "pwd",
                "query",
                "querycache",
                "remarksreporting",
                "replaceinvaliddateswithnull",
                "replaceinvalidtypeswithnull",
                "replaceinvalidvalueswithnull",
                "replicateignoredeletederrors",
                "replicateinterval",
                "replicatestartdate",
                "reportmetadataexceptions",
                "returncatalog",
                "returnschema",
                "returnviewsastables",
                "rolekey",
                "schemacacheduration",
                "selectmethod",
                "serialization.format",
                "setbigstringtryclob",
                "sqldbmsname",
                "sslcert",
                "supportaccesslinkedmode",
                "supportenhancedsql",
                "supportnativedatatype",
                "supportscatalogsintabledefinitions",
                "supportsschemasintabledefinitions",
                "testpooledconnection",
                "throwskeynotfound",
                "timestringformat",
                "transactionasbatch",
                "uid",
                "usecacheinaccesslinkedmode",
                "usecolumnlabelascolumnname",
                "useinternalsecurityapi",
                "useplatformsslvalidator",
                "useragent",
                "username",
                "userviewsschemaname",
                "validatestoredprocedureparameters",
                "webservertimeout",
                "workonbehalfof",
            });
            return toRetOpt;
        }
        private bool TrySetValue(string key, object value)
        {
            // Applies the same normalisation as TryGetValue, so reads and writes of "Logfile" and
            // "log file" reach the same key.
            key = regex.Replace(key, String.Empty).ToLowerInvariant();
            // The manager decides first. Only keywords it accepts reach SetValue and the base
            // store.
            if (this.PropertyManagerInternal.TrySetValue(key, value))
            {
                // This code only executes if we matched a real well-known key above
                string normalizedKey = this.PropertyManagerInternal.GetMappingName(key);
                // When StringUtil.IsClearKeyName flags the mapped name, nothing is written to the
                // base store or registry, and the false result makes the indexer setter throw.
                if (Aggregates.StringUtil.IsClearKeyName(normalizedKey))
                {
                    return false;
                }
                // The base entry is keyed by the manager's mapped name, the same name that Remove
                // resolves through GetMappingName.
                this.SetValue(normalizedKey, value);
                return true;
            }
            else if (this.ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {

                // Values are kept as strings. Convert.ToString turns a null object into an empty
                // string, so assigning null stores "" and the ConnectionString getter then writes
                // the key with an empty value. This branch leaves the base store and the registry
                // untouched.
                if (this.UndocumentedProperties.ContainsKey(key))
                {
                    this.UndocumentedProperties[key] = Convert.ToString(value);
                }
                else
                {
                    this.UndocumentedProperties.Add(key, Convert.ToString(value));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches runs of any whitespace. Each key normaliser replaces them with nothing, and
        /// being static, this single Regex instance serves every builder.
        /// </summary>
        private static Regex regex = new Regex("\\s+");
    }
}
