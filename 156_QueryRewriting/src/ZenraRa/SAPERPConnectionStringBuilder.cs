/*
 * Keeps a connection string for the SAP ERP provider in three stores that must stay in step: the
 * base DbConnectionStringBuilder dictionary keyed by display names such as "Auto Cache", a
 * platform-dependent ConnectionPropertyManager that holds the typed values, and a lazily created
 * dictionary for keys in a fixed undocumented list or with a "_persist_" prefix. Typed properties
 * write the manager first and then call SetValue, which copies the value into the base dictionary
 * and into UserInputProperties. Keyword access through the indexer goes through TryGetValue and
 * TrySetValue, which strip whitespace and lower-case the key, ask the manager, and then fall back
 * to the undocumented store. Assigning ConnectionString picks a new manager from the platform key,
 * rewrites the parsed pairs and hands them to the base parser. Reading ConnectionString walks Keys
 * and the undocumented list to rebuild the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenraRa
{
    /// <summary>
    /// DefaultProperty must name a public property exactly, here ConnectionType, for a designer to
    /// select it first; the class-level TypeConverter is the type designers consult when they build
    /// the property list.
    /// </summary>
    [TypeConverter(typeof(SAPERPConnectionStringBuilderPropertySorter))]
    [DefaultProperty("ConnectionType")]
    public class SAPERPConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Chains to the string constructor with an empty string, which takes the empty branch of
        /// the ConnectionString setter, so no platform is read and the manager is created later by
        /// M(null) on first access.
        /// </summary>
        public SAPERPConnectionStringBuilder()
            : this("") {
        }
        /// <summary>
        /// Stays null until PropertyManagerInternal first runs or a non-empty ConnectionString is
        /// assigned; the setter replaces the instance outright, so a reference to an older manager
        /// no longer sees this builder's values.
        /// </summary>
        private QueryRewriting.ConnectionPropertyManager _platPropertyManager = null;

        /// <summary>
        /// Every typed property, the keyword path and Clear reach the manager only through this
        /// getter, so a null field is filled on demand instead of raising NullReferenceException.
        /// Browsable(false) keeps it out of the property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        internal QueryRewriting.ConnectionPropertyManager PropertyManagerInternal
        {
            get
            {
                if (_platPropertyManager == null)
                {
                    // A manager created here always gets a null platform, unlike the
                    // ConnectionString setter, which passes the value GetPlatform reads from the
                    // text.
                    _platPropertyManager = QueryRewriting.ConnectionPropertyManager.M(null);
                }
                return _platPropertyManager;
            }
        }


        /// <summary>
        /// Filled once by Keys from the manager's list and then reused; neither Clear nor a later
        /// ConnectionString assignment rebuilds it.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Holds values for keys in the undocumented list or with the "_persist_" prefix. Keys are
        /// stored after whitespace removal and lower-casing, and values as strings, because the
        /// default Dictionary comparer is case-sensitive and TrySetValue converts with
        /// Convert.ToString.
        /// </summary>
        private Dictionary<string,string> _undocumentedProperties = null;
        /// <summary>
        /// Receives every value that passes through SetValue, keyed by the normalized name, for
        /// example "autocache" for "Auto Cache"; created on first use and dropped by Clear.
        /// </summary>
        private QueryRewriting.FPS _userInputProperties = null;

        /// <summary>
        /// Inside the class the name ConnectionString binds to the hiding property below, so
        /// construction runs the platform selection and the parse, and a keyword that TrySetValue
        /// rejects makes the constructor throw ArgumentException.
        /// </summary>
        public SAPERPConnectionStringBuilder(string connString) : base() {
            ConnectionString = connString;
        }

        /// <summary>
        /// Declared with new rather than override, so code that holds the object as
        /// DbConnectionStringBuilder reads and writes the base property and skips both the platform
        /// selection and the rebuild done here.
        /// </summary>
        public new string ConnectionString
        {
            get {
                // The text is rebuilt on every read from the current state, so it reflects values
                // set through typed properties, the indexer or a parsed string; nothing is cached
                // between reads.
                QueryRewriting.ConnectionStringWriter sConn = new QueryRewriting.ConnectionStringWriter();
                
                // Keys is the manager's keyword list, so only keywords the manager reports can be
                // emitted, and they appear in that list's order rather than the order in which
                // values were set.
                foreach (string key in this.Keys)
                {
                    string keyword = key.ToLowerInvariant();
                    // The base ShouldSerialize is true only when the base dictionary holds the
                    // keyword, so a manager keyword that never went through SetValue is left out
                    // even when the manager has a value for it.
                    if (ShouldSerialize(keyword))
                    {
                        object defaultValue;
                        // The out value is not used; the value written below is read again through
                        // the overridden indexer, which calls TryGetValue a second time with the
                        // same normalized key.
                        if (TryGetValue(keyword, out defaultValue))
                        {
                            // Invariant culture keeps the output independent of the machine: true
                            // becomes "True" and 60 becomes "60". A null value is passed to Append
                            // as null rather than converted.
                            sConn.Append(keyword, (this[keyword] == null) ? null : Convert.ToString(this[keyword], CultureInfo.InvariantCulture));
                        }
                    }
                }
                // Undocumented values are appended after all manager keywords, in the order of
                // ProviderUndocumentedPropertyList, and only those actually stored. Keys with the
                // "_persist_" prefix are not in that list, so this loop does not write them.
                foreach (string key in this.ProviderUndocumentedPropertyList)
                {
                    string keyword = key.ToLowerInvariant();
                    // Entries of the list are already lower-case, so lowering leaves them
                    // unchanged and they match the keys TrySetValue stored.
                    if (this.UndocumentedProperties.ContainsKey(keyword))
                    {
                        sConn.Append(keyword,this.UndocumentedProperties[keyword]);
                    }
                }
                	
                return sConn.Build();
            }
            set {

                // An empty or null value only clears through the base setter; the current manager
                // is kept, no platform is read and nothing is parsed.
                if (String.IsNullOrEmpty(value)) base.ConnectionString = value;
                else
                {
                    // The manager has to be replaced before the string is parsed: the
                    // "EvdeFenApp" value picks the platform-specific manager, and every property
                    // read after this point goes to the new instance. Any value set through typed
                    // properties before this assignment is lost, because the old manager is
                    // discarded.
                    _platPropertyManager = QueryRewriting.ConnectionPropertyManager.M(GetPlatform(value));

                    // The text is parsed with the provider's own parser and each pair is written
                    // back with ConnectionStringWriter, so the base parser below receives text in
                    // the writer's format.
                    QueryEngine.ConnectionStringParser tempKvps = new QueryEngine.ConnectionStringParser(value);
                    QueryRewriting.ConnectionStringWriter revKVPs = new QueryRewriting.ConnectionStringWriter();
                    QueryEngine.ConnectionSettings kvp;
                    // ReadNextPair returns null after the last pair, which ends the loop; pairs
                    // keep the order in which they occur in value.
                    while ((kvp = tempKvps.ReadNextPair()) != null)
                    {
                        // Each pair's Value goes in as the keyword and its Description as the
                        // value, the same keyword-then-value order the getter uses with Append.
                        revKVPs.Append(kvp.Value, kvp.Description);
                    }
                    // The base setter clears the builder through the overridden Clear, which
                    // resets the newly chosen manager with T, and then stores each pair through
                    // the overridden indexer, so every keyword is routed through TrySetValue. A
                    // keyword TrySetValue rejects surfaces as the ArgumentException from
                    // InvalidKeyword.
                    base.ConnectionString = revKVPs.Build();
                }
            }
        }
		
        /// <summary>
        /// Every typed property below uses one pattern: the getter reads one manager member and the
        /// setter writes that member and then calls SetValue with the display name. DefaultValue
        /// only tells designers what counts as the default; it initializes nothing, so the first
        /// read returns whatever the manager holds.
        /// </summary>
        [DefaultValue(false)]
[DisplayName("Auto Cache")]
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        public bool AutoCache
        {
            get { return PropertyManagerInternal.i; }
            // Both stores must be written: assigning only the manager member would leave the base
            // dictionary without "Auto Cache", and the ConnectionString getter would omit it,
            // because it serializes only keys ShouldSerialize finds there.
            set { PropertyManagerInternal.i = value; SetValue("Auto Cache", value); }
}

        /// <summary>
        /// The display name passed to SetValue is the base dictionary key; SetValue also strips its
        /// whitespace for UserInputProperties, so "BAPI Name Separator" is recorded there as
        /// "bapinameseparator".
        /// </summary>
        [DefaultValue("_")]
[Description("A prefix used to differentiate columns in a query result that originated in different tables, but have the same name. Each of these columns is given a prefix consisting of the name its containing table, followed by the character(s) specified in this connection property.")]
[Category("")]
[DisplayName("BAPI Name Separator")]
[RefreshProperties(RefreshProperties.All)]
        public string BAPINameSeparator
        {
            get { return PropertyManagerInternal.t; }
            set { PropertyManagerInternal.t = value; SetValue("BAPI Name Separator", value); }
}

        [DefaultValue(0)]
[Description("Specifies the maximum number of rows included in each batch submitted during batch operations.")]
[DisplayName("Batch Size")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
        public int BatchSize
        {
            get { return PropertyManagerInternal.U; }
            // SetValue stores the int as text with the current culture, for example 500 as "500";
            // the getter still returns the int held by the manager, not that text.
            set { PropertyManagerInternal.U = value; SetValue("Batch Size", value); }
}

        [DefaultValue("")]
[Category("Schema")]
[RefreshProperties(RefreshProperties.All)]
[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
[DisplayName("Browsable Schemas")]
        public string BrowsableSchemas
        {
            get { return PropertyManagerInternal.aca; }
            // The comma list is kept as one string, for example "SchemaA,SchemaB"; nothing in this
            // class splits or checks it.
            set { PropertyManagerInternal.aca = value; SetValue("Browsable Schemas", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DisplayName("Cache Connection")]
[DefaultValue("")]
[Description("Specifies the connection string for the specified cache database.")]
[Category("Caching")]
        public string CacheConnection
        {
            get { return PropertyManagerInternal.k; }
            // A null assigned here reaches SetValue as null and is handed to the base indexer as
            // null rather than converted to text.
            set { PropertyManagerInternal.k = value; SetValue("Cache Connection", value); }
}

        [DisplayName("Cache Driver")]
[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Caching")]
        public string CacheDriver
        {
            get { return PropertyManagerInternal.g; }
            set { PropertyManagerInternal.g = value; SetValue("Cache Driver", value); }
}

        /// <summary>
        /// FolderSelector is the property-grid editor for this value. The default text keeps
        /// %APPDATA% as written; nothing in this class expands environment variables.
        /// </summary>
        [Editor(typeof(FolderSelector),typeof(UITypeEditor))]
[DisplayName("Cache Location")]
[Category("Caching")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("%APPDATA%\\EvdeFen\\SAPERP Data Provider")]
[Description("Specifies the path to the cache when caching to a file.")]
        public string CacheLocation
        {
            get { return PropertyManagerInternal.a; }
            set { PropertyManagerInternal.a = value; SetValue("Cache Location", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DisplayName("Cache Metadata")]
[DefaultValue(false)]
[Category("Caching")]
[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
        public bool CacheMetadata
        {
            get { return PropertyManagerInternal.S; }
            set { PropertyManagerInternal.S = value; SetValue("Cache Metadata", value); }
}

        [DisplayName("Cache Provider")]
[DefaultValue("")]
[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
        public string CacheProvider
        {
            get { return PropertyManagerInternal.r; }
            set { PropertyManagerInternal.r = value; SetValue("Cache Provider", value); }
}

        /// <summary>
        /// The dependency on AutoCache stated in the description is not checked here; the setter
        /// accepts any int, including zero or negative values.
        /// </summary>
        [DefaultValue(600)]
[DisplayName("Cache Tolerance")]
[Category("Caching")]
[Description("Notes the tolerance, in seconds, for stale data in the specified cache database. Requires AutoCache to be set to True.")]
[RefreshProperties(RefreshProperties.All)]
        public int CacheTolerance
        {
            get { return PropertyManagerInternal.C; }
            set { PropertyManagerInternal.C = value; SetValue("Cache Tolerance", value); }
}

        [Description("The system code page to use when converting SAP Unicode byte arrays to strings.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Charset")]
[DefaultValue("UTF-8")]
[Category("")]
        public string Charset
        {
            get { return PropertyManagerInternal.c; }
            set { PropertyManagerInternal.c = value; SetValue("Charset", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[Description("Specifies whether to read decimal values using the decimal notation specified in the user profile of the connected SAP user.")]
[DefaultValue(false)]
[DisplayName("Check Decimal Notation")]
[Category("")]
        public bool CheckDecimalNotation
        {
            get { return PropertyManagerInternal.acb; }
            set { PropertyManagerInternal.acb = value; SetValue("Check Decimal Notation", value); }
}
[Category("Authentication")]
[DisplayName("Client")]
[MyBrowsable]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Description("The name of the SAP client, among those in the targeted SAP installation, that you want to connect to.")]
        public string Client
        {
            get { return PropertyManagerInternal.acc; }
            set { PropertyManagerInternal.acc = value; SetValue("Client", value); }
}

        /// <summary>
        /// The converter offers the CandidateValue entries in designers, but the setter stores any
        /// string, so a value outside "ApplicationServer,GroupServer" is accepted when set in code.
        /// </summary>
        [Description("Specifies whether to connect to an SAP system with a message server (GroupServer) or without one (ApplicationServer).")]
[DefaultValue("ApplicationServer")]
[RefreshProperties(RefreshProperties.All)]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[CandidateValue("ApplicationServer,GroupServer")]
[Category("Authentication")]
[MyBrowsable]
[DisplayName("Connection Scheme")]
        public string ConnectionScheme
        {
            get { return PropertyManagerInternal.B; }
            set { PropertyManagerInternal.B = value; SetValue("Connection Scheme", value); }
}

        /// <summary>
        /// This is the DefaultProperty named on the class, so a designer selects it first; like the
        /// other candidate-list properties, its setter does not test the value against the list.
        /// </summary>
        [Category("Authentication")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[DefaultValue("NetWeaver")]
[MyBrowsable]
[Description("The method used to connect to SAP ERP data.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Connection Type")]
[CandidateValue("Classic,Classic_Unicode,NetWeaver,Soap")]
        public string ConnectionType
        {
            get { return PropertyManagerInternal.s; }
            set { PropertyManagerInternal.s = value; SetValue("Connection Type", value); }
}

        [DisplayName("Connect On Open")]
[RefreshProperties(RefreshProperties.All)]
[Description("Specifies whether the provider establishes a connection to SAP ERP immediately upon opening the connection. Set ConnectOnOpen to True if immediate connectivity verification is necessary.")]
[Category("")]
[DefaultValue(false)]
        public bool ConnectOnOpen
        {
            get { return PropertyManagerInternal.acd; }
            set { PropertyManagerInternal.acd = value; SetValue("Connect On Open", value); }
}

        /// <summary>
        /// CustomTableFilter and TableMode are separate entries; setting one does not read or
        /// change the other in this class.
        /// </summary>
        [Category("")]
[DisplayName("Custom Table Filter")]
[DefaultValue("")]
[Description("Specifies which SAP ERP tables are displayed as views when the TableMode is set to 'Custom'.")]
[RefreshProperties(RefreshProperties.All)]
        public string CustomTableFilter
        {
            get { return PropertyManagerInternal.l; }
            set { PropertyManagerInternal.l = value; SetValue("Custom Table Filter", value); }
}

        [Category("")]
[DefaultValue("")]
[Description("This property is used for the Oracle Database Gateway for ODBC.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Default Domain")]
        public string DefaultDomain
        {
            get { return PropertyManagerInternal.N; }
            set { PropertyManagerInternal.N = value; SetValue("Default Domain", value); }
}

        [DefaultValue("")]
[Description("The name of a destination, defined in a local saprfc.ini or sapnwrfc.ini file. When this connection property is set, the connection details embedded in this destination are used to connect.")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DisplayName("Destination")]
        public string Destination
        {
            get { return PropertyManagerInternal.D; }
            set { PropertyManagerInternal.D = value; SetValue("Destination", value); }
}

        [Description("Whether to detect the foreign keys in ODBC.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Enable Foreign Key Detection")]
[DefaultValue(false)]
[Category("")]
        public bool EnableForeignKeyDetection
        {
            get { return PropertyManagerInternal.Y; }
            set { PropertyManagerInternal.Y = value; SetValue("Enable Foreign Key Detection", value); }
}

        [Category("")]
[DefaultValue("Auto")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Endian Type")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[Description("The endian type of your SAP server.")]
[CandidateValue("Auto,Big,Little")]
        public string EndianType
        {
            get { return PropertyManagerInternal.ace; }
            set { PropertyManagerInternal.ace = value; SetValue("Endian Type", value); }
}

        /// <summary>
        /// PasswordPropertyText only masks the value in the property grid; SetValue still puts the
        /// string into the base dictionary, and the ConnectionString getter writes it out with the
        /// other keys.
        /// </summary>
        [DisplayName("Firewall Password")]
[RefreshProperties(RefreshProperties.All)]
[Category("Firewall")]
[PasswordPropertyText(true)]
[DefaultValue("")]
[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        public string FirewallPassword
        {
            get { return PropertyManagerInternal.X; }
            set { PropertyManagerInternal.X = value; SetValue("Firewall Password", value); }
}

        /// <summary>
        /// The default 0 is only design-time metadata; a port of 0 is stored and written like any
        /// other int.
        /// </summary>
        [Category("Firewall")]
[DisplayName("Firewall Port")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(0)]
[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        public int FirewallPort
        {
            get { return PropertyManagerInternal.v; }
            set { PropertyManagerInternal.v = value; SetValue("Firewall Port", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[Category("Firewall")]
[DisplayName("Firewall Server")]
[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
[DefaultValue("")]
        public string FirewallServer
        {
            get { return PropertyManagerInternal.acf; }
            set { PropertyManagerInternal.acf = value; SetValue("Firewall Server", value); }
}

        /// <summary>
        /// The candidates are upper case, and the setter passes the text through unchanged, so a
        /// value written in another case is stored as written.
        /// </summary>
        [DisplayName("Firewall Type")]
[RefreshProperties(RefreshProperties.All)]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[DefaultValue("NONE")]
[Category("Firewall")]
[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType
        {
            get { return PropertyManagerInternal.W; }
            set { PropertyManagerInternal.W = value; SetValue("Firewall Type", value); }
}

        [Category("Firewall")]
[DisplayName("Firewall User")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        public string FirewallUser
        {
            get { return PropertyManagerInternal.j; }
            set { PropertyManagerInternal.j = value; SetValue("Firewall User", value); }
}

        [Description("The gateway host you want to connect to.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("Gateway Host")]
[Category("")]
        public string GatewayHost
        {
            get { return PropertyManagerInternal.acg; }
            set { PropertyManagerInternal.acg = value; SetValue("Gateway Host", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("Gateway Service")]
[Description("The port used to connect to the SAP Gateway server specified in the GatewayHost connection property.")]
[Category("")]
        public string GatewayService
        {
            get { return PropertyManagerInternal.ach; }
            set { PropertyManagerInternal.ach = value; SetValue("Gateway Service", value); }
}

        /// <summary>
        /// GenerateSchemaFiles and Location, which names the output folder, are stored
        /// independently and not checked against each other.
        /// </summary>
        [TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[CandidateValue("Never,OnUse,OnStart")]
[DisplayName("Generate Schema Files")]
[DefaultValue("Never")]
[Description("Determines how and when schema files are generated.")]
        public string GenerateSchemaFiles
        {
            get { return PropertyManagerInternal.E; }
            set { PropertyManagerInternal.E = value; SetValue("Generate Schema Files", value); }
}

        [Category("Authentication")]
[DisplayName("Group")]
[Description("The Logon Group on your message server to which the current user belongs.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
        public string Group
        {
            get { return PropertyManagerInternal.Q; }
            set { PropertyManagerInternal.Q = value; SetValue("Group", value); }
}
[MyBrowsable]
[RefreshProperties(RefreshProperties.All)]
[Description("Host name of the target SAP system.")]
[DisplayName("Host")]
[DefaultValue("")]
[Category("Authentication")]
        public string Host
        {
            get { return PropertyManagerInternal.f; }
            set { PropertyManagerInternal.f = value; SetValue("Host", value); }
}

        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
[Category("")]
[DefaultValue(false)]
[DisplayName("Include Dual Table")]
[RefreshProperties(RefreshProperties.All)]
        public bool IncludeDualTable
        {
            get { return PropertyManagerInternal.aci; }
            set { PropertyManagerInternal.aci = value; SetValue("Include Dual Table", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[CandidateValue("NONE,Columns,Tables,TablesAndColumns")]
[Category("")]
[DefaultValue("Columns")]
[DisplayName("Include Metadata Description")]
[Description("Controls whether the provider retrieves descriptions for tables, columns, or both from SAP metadata.")]
        public string IncludeMetadataDescription
        {
            get { return PropertyManagerInternal.m; }
            set { PropertyManagerInternal.m = value; SetValue("Include Metadata Description", value); }
}
/// <summary>
/// "Null" and "InitialValue" are plain strings here; the setter neither maps them to an enum nor
/// checks them.
/// </summary>
[CandidateValue("Null,InitialValue")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Initial Value Mode")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[DefaultValue("Null")]
[Description("Controls whether empty column values are displayed as NULL or an initial (non-NULL) value.")]
[Category("")]
        public string InitialValueMode
        {
            get { return PropertyManagerInternal.h; }
            set { PropertyManagerInternal.h = value; SetValue("Initial Value Mode", value); }
}

        [Description("The ISO 639-1 language code used by your SAP system.")]
[DisplayName("Language")]
[Category("")]
[DefaultValue("EN")]
[RefreshProperties(RefreshProperties.All)]
        public string Language
        {
            get { return PropertyManagerInternal.z; }
            set { PropertyManagerInternal.z = value; SetValue("Language", value); }
}

        /// <summary>
        /// LimitKeySize defaults to 255 in designers; any int, including negative values, is
        /// accepted by the setter.
        /// </summary>
        [DisplayName("Limit Key Size")]
[Description("The maximum length of a primary key column.")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(255)]
        public int LimitKeySize
        {
            get { return PropertyManagerInternal.x; }
            set { PropertyManagerInternal.x = value; SetValue("Limit Key Size", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[Editor(typeof(FolderSelector),typeof(UITypeEditor))]
[Description("The path where generated schema files are placed.")]
[DisplayName("Location")]
[Category("")]
[DefaultValue("")]
        public string Location
        {
            get { return PropertyManagerInternal.ut; }
            set { PropertyManagerInternal.ut = value; SetValue("Location", value); }
}

        /// <summary>
        /// FileSelector gives a file picker in designers; the path is stored as text and is not
        /// checked for existence here.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
[Editor(typeof(FileSelector),typeof(UITypeEditor))]
[DefaultValue("")]
[Description("Specifies the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
[Category("Logging")]
[DisplayName("Logfile")]
        public string Logfile
        {
            get { return PropertyManagerInternal.uu; }
            set { PropertyManagerInternal.uu = value; SetValue("Logfile", value); }
}

        [DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
[Category("Logging")]
[DisplayName("Log Modules")]
        public string LogModules
        {
            get { return PropertyManagerInternal.uk; }
            set { PropertyManagerInternal.uk = value; SetValue("Log Modules", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
[Category("")]
[DisplayName("Map Bigint To Varchar")]
[DefaultValue(false)]
        public bool MapBigintToVarchar
        {
            get { return PropertyManagerInternal.J; }
            set { PropertyManagerInternal.J = value; SetValue("Map Bigint To Varchar", value); }
}

        [DefaultValue(true)]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DisplayName("Map NUMC To Varchar")]
[Description("Specifies whether to map SAP table fields of NUMC and ACCP types to Varchar type.")]
        public bool MapNUMCToVarchar
        {
            get { return PropertyManagerInternal.acj; }
            set { PropertyManagerInternal.acj = value; SetValue("Map NUMC To Varchar", value); }
}

        [DisplayName("Map RAW To Varchar")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DefaultValue(false)]
[Description("Specifies whether to map the SAP RAW and LRAW types to Varchar type.")]
        public bool MapRAWToVarchar
        {
            get { return PropertyManagerInternal.w; }
            set { PropertyManagerInternal.w = value; SetValue("Map RAW To Varchar", value); }
}

        [DisplayName("Map To Int")]
[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DefaultValue(false)]
        public bool MapToInt
        {
            get { return PropertyManagerInternal.ack; }
            set { PropertyManagerInternal.ack = value; SetValue("Map To Int", value); }
}

        /// <summary>
        /// Unlike the int properties, the default "-1" is a string, so this value is stored and
        /// returned exactly as text.
        /// </summary>
        [Category("")]
[DefaultValue("-1")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Map To Long Varchar")]
[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        public string MapToLongVarchar
        {
            get { return PropertyManagerInternal.ug; }
            set { PropertyManagerInternal.ug = value; SetValue("Map To Long Varchar", value); }
}

        [Category("")]
[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
[DefaultValue(true)]
[DisplayName("Map To WVarchar")]
[RefreshProperties(RefreshProperties.All)]
        public bool MapToWVarchar
        {
            get { return PropertyManagerInternal.acl; }
            set { PropertyManagerInternal.acl = value; SetValue("Map To WVarchar", value); }
}

        [Category("")]
[DefaultValue(16000)]
[DisplayName("Maximum Column Size")]
[RefreshProperties(RefreshProperties.All)]
[Description("The maximum column size.")]
        public int MaximumColumnSize
        {
            get { return PropertyManagerInternal.acm; }
            set { PropertyManagerInternal.acm = value; SetValue("Maximum Column Size", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
[DefaultValue(-1)]
[DisplayName("Max Log File Count")]
        public int MaxLogFileCount
        {
            get { return PropertyManagerInternal.K; }
            set { PropertyManagerInternal.K = value; SetValue("Max Log File Count", value); }
}

        /// <summary>
        /// Sizes such as "100MB" or "10 MB" are kept as text with no unit parsing in this class;
        /// SetValue strips whitespace only from the display name, not from the value.
        /// </summary>
        [DisplayName("Max Log File Size")]
[RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
[DefaultValue("100MB")]
        public string MaxLogFileSize
        {
            get { return PropertyManagerInternal.ua; }
            set { PropertyManagerInternal.ua = value; SetValue("Max Log File Size", value); }
}

        /// <summary>
        /// MaxRows defaults to -1 in designers; the setter takes negative values as they are.
        /// </summary>
        [Description("Specifies the maximum number of rows returned for queries that do not include either aggregation or GROUP BY.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Max Rows")]
[Category("")]
[DefaultValue(-1)]
        public int MaxRows
        {
            get { return PropertyManagerInternal.acn; }
            set { PropertyManagerInternal.acn = value; SetValue("Max Rows", value); }
}

        [Category("Authentication")]
[DisplayName("Message Server")]
[Description("The host name or IP address of the message server (central load balancing server) you want to use to connect to SAP data.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
        public string MessageServer
        {
            get { return PropertyManagerInternal.ur; }
            set { PropertyManagerInternal.ur = value; SetValue("Message Server", value); }
}

        [Category("Authentication")]
[Description("The name of the service where the message server specified in the MessageServer connection property can be reached.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Message Server Service")]
        public string MessageServerService
        {
            get { return PropertyManagerInternal.uc; }
            set { PropertyManagerInternal.uc = value; SetValue("Message Server Service", value); }
}

        [DefaultValue(false)]
[Description("Gets the data from the specified cache database instead of live SAP ERP data.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Offline")]
[Category("Caching")]
        public bool Offline
        {
            get { return PropertyManagerInternal.aco; }
            set { PropertyManagerInternal.aco = value; SetValue("Offline", value); }
}

        /// <summary>
        /// The whole text of Other is one value; this class does not split it into separate keys.
        /// </summary>
        [DisplayName("Other")]
[DefaultValue("")]
[Description("Specifies advanced connection properties for specialized scenarios. Use this property only under the guidance of our Support team to address specific issues.")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
        public string Other
        {
            get { return PropertyManagerInternal.ui; }
            set { PropertyManagerInternal.ui = value; SetValue("Other", value); }
}

        [Category("")]
[DisplayName("Pagesize")]
[DefaultValue("")]
[Description("The maximum number of records per page the provider returns when requesting data from SAP ERP. Only used for SAP tables.")]
[RefreshProperties(RefreshProperties.All)]
        public string Pagesize
        {
            get { return PropertyManagerInternal.uB; }
            set { PropertyManagerInternal.uB = value; SetValue("Pagesize", value); }
}

        [TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[CandidateValue("Default,Key,MaxRows")]
[Description("Determines how to handle the pagination query.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("Default")]
[Category("")]
[DisplayName("Pagination Scheme")]
        public string PaginationScheme
        {
            get { return PropertyManagerInternal.us; }
            set { PropertyManagerInternal.us = value; SetValue("Pagination Scheme", value); }
}

        /// <summary>
        /// Password shares the masking attribute with the firewall and proxy passwords; the value
        /// still passes through SetValue like any other string.
        /// </summary>
        [Description("The password used to authenticate to the SAP system.")]
[DisplayName("Password")]
[Category("Authentication")]
[MyBrowsable]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[PasswordPropertyText(true)]
        public string Password
        {
            get { return PropertyManagerInternal.ul; }
            set { PropertyManagerInternal.ul = value; SetValue("Password", value); }
}
[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM")]
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
[DisplayName("Proxy Auth Scheme")]
[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[DefaultValue("BASIC")]
        public string ProxyAuthScheme
        {
            get { return PropertyManagerInternal.uN; }
            set { PropertyManagerInternal.uN = value; SetValue("Proxy Auth Scheme", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DisplayName("Proxy Auto Detect")]
[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
[Category("Proxy")]
[DefaultValue(true)]
        public bool ProxyAutoDetect
        {
            get { return PropertyManagerInternal.acp; }
            set { PropertyManagerInternal.acp = value; SetValue("Proxy Auto Detect", value); }
}

        [DisplayName("Proxy Exceptions")]
[Description("Specifies a semicolon-separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
[DefaultValue("")]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
        public string ProxyExceptions
        {
            get { return PropertyManagerInternal.uD; }
            set { PropertyManagerInternal.uD = value; SetValue("Proxy Exceptions", value); }
}

        [DefaultValue("")]
[Category("Proxy")]
[DisplayName("Proxy Password")]
[PasswordPropertyText(true)]
[RefreshProperties(RefreshProperties.All)]
[Description("Specifies the password of the user specified in the ProxyUser connection property.")]
        public string ProxyPassword
        {
            get { return PropertyManagerInternal.uy; }
            set { PropertyManagerInternal.uy = value; SetValue("Proxy Password", value); }
}

        /// <summary>
        /// ProxyPort defaults to 80 in designers; like FirewallPort it is not range-checked here.
        /// </summary>
        [Description("Identifies the TCP port on your specified proxy server that has been reserved for routing HTTP traffic to and from the client.")]
[DisplayName("Proxy Port")]
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
[DefaultValue(80)]
        public int ProxyPort
        {
            get { return PropertyManagerInternal.acq; }
            set { PropertyManagerInternal.acq = value; SetValue("Proxy Port", value); }
}

        [DisplayName("Proxy Server")]
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
[Description("Identifies the hostname or IP address of the proxy server through which you want to route HTTP traffic.")]
[DefaultValue("")]
        public string ProxyServer
        {
            get { return PropertyManagerInternal.uX; }
            set { PropertyManagerInternal.uX = value; SetValue("Proxy Server", value); }
}

        [DisplayName("Proxy SSL Type")]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[DefaultValue("AUTO")]
[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
[Description("Specifies the SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
        public string ProxySSLType
        {
            get { return PropertyManagerInternal.uP; }
            set { PropertyManagerInternal.uP = value; SetValue("Proxy SSL Type", value); }
}

        [DisplayName("Proxy User")]
[RefreshProperties(RefreshProperties.All)]
[Description("Provides the username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
[Category("Proxy")]
[DefaultValue("")]
        public string ProxyUser
        {
            get { return PropertyManagerInternal.uW; }
            set { PropertyManagerInternal.uW = value; SetValue("Proxy User", value); }
}

        [Category("")]
[DisplayName("Pseudo Columns")]
[Description("Specifies the pseudocolumns to expose as table columns, expressed as a string in the format 'TableName=ColumnName;TableName=ColumnName'.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
        public string PseudoColumns
        {
            get { return PropertyManagerInternal.uj; }
            set { PropertyManagerInternal.uj = value; SetValue("Pseudo Columns", value); }
}
[CandidateValue("None,Global,Local,All")]
[DisplayName("Query Mode")]
[DefaultValue("None")]
[Category("")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[Description("Determines which SAP Queries are displayed as views, if any.")]
[RefreshProperties(RefreshProperties.All)]
        public string QueryMode
        {
            get { return PropertyManagerInternal.uv; }
            set { PropertyManagerInternal.uv = value; SetValue("Query Mode", value); }
}

        [Category("")]
[Description("The delimiter used by the read table function specified in the ReadTableFunction connection property.")]
[DefaultValue("")]
[DisplayName("Read Table Delimiter")]
[RefreshProperties(RefreshProperties.All)]
        public string ReadTableDelimiter
        {
            get { return PropertyManagerInternal.uo; }
            set { PropertyManagerInternal.uo = value; SetValue("Read Table Delimiter", value); }
}

        /// <summary>
        /// Read Table Function and Read Table Delimiter are separate entries; neither setter reads
        /// the other.
        /// </summary>
        [Category("")]
[DisplayName("Read Table Function")]
[DefaultValue("RFC_READ_TABLE")]
[Description("The function to use for reading table data.")]
[RefreshProperties(RefreshProperties.All)]
        public string ReadTableFunction
        {
            get { return PropertyManagerInternal.uE; }
            set { PropertyManagerInternal.uE = value; SetValue("Read Table Function", value); }
}

        [Category("Authentication")]
[DisplayName("RFCURL")]
[Description("The URL of the SOAP interface you want to use to connect to SAP.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
        public string RFCURL
        {
            get { return PropertyManagerInternal.uQ; }
            set { PropertyManagerInternal.uQ = value; SetValue("RFCURL", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[Category("")]
[DisplayName("RTK")]
[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. This property is only required in environments where the standard licensing method is unsupported or requires a runtime key.")]
[DefaultValue("")]
        public string RTK
        {
            get { return PropertyManagerInternal.uf; }
            set { PropertyManagerInternal.uf = value; SetValue("RTK", value); }
}

        /// <summary>
        /// Only one candidate value is offered, yet the setter still accepts any string.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
[CandidateValue("OnPremise")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[DisplayName("SAP Edition")]
[Description("The edition of SAP you want to use.")]
[MyBrowsable]
[Category("")]
[DefaultValue("OnPremise")]
        public string SAPEdition
        {
            get { return PropertyManagerInternal.um; }
            set { PropertyManagerInternal.um = value; SetValue("SAP Edition", value); }
}

        [Category("Security")]
[DisplayName("SNC Lib Path")]
[RefreshProperties(RefreshProperties.All)]
[Description("An optional input detailing the path and file name of the SAP cryptographic library.")]
[DefaultValue("")]
[Editor(typeof(FileSelector),typeof(UITypeEditor))]
        public string SNCLibPath
        {
            get { return PropertyManagerInternal.uh; }
            set { PropertyManagerInternal.uh = value; SetValue("SNC Lib Path", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[DisplayName("SNC Mode")]
[Description("Specifies whether to use Secure Network Communications (SNC).")]
[Category("Security")]
        public bool SNCMode
        {
            get { return PropertyManagerInternal.acr; }
            set { PropertyManagerInternal.acr = value; SetValue("SNC Mode", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("SNC Name")]
[Category("Security")]
[Description("An optional input with the name of your SNC connection.")]
        public string SNCName
        {
            get { return PropertyManagerInternal.uz; }
            set { PropertyManagerInternal.uz = value; SetValue("SNC Name", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[Description("The SNC name of the SAP instance you want to connect to.")]
[DefaultValue("")]
[DisplayName("SNC Partner Name")]
[Category("Security")]
        public string SNCPartnerName
        {
            get { return PropertyManagerInternal.kt; }
            set { PropertyManagerInternal.kt = value; SetValue("SNC Partner Name", value); }
}

        [DisplayName("SNC Qop")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Security")]
[Description("The quality of protection for your SNC connection.")]
        public string SNCQop
        {
            get { return PropertyManagerInternal.ku; }
            set { PropertyManagerInternal.ku = value; SetValue("SNC Qop", value); }
}

        /// <summary>
        /// SNCSSO is a string with candidates "0" and "1" rather than a bool, so a value such as
        /// "true" is stored unchanged.
        /// </summary>
        [TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[CandidateValue("0,1")]
[DefaultValue("1")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("SNCSSO")]
[Description("Specifies whether to connect via the SAP SSO (using the Secure Login Library).")]
[Category("Security")]
        public string SNCSSO
        {
            get { return PropertyManagerInternal.kk; }
            set { PropertyManagerInternal.kk = value; SetValue("SNCSSO", value); }
}

        /// <summary>
        /// MultilineStringEditor lets a designer paste multi-line text, such as a certificate
        /// block, into this single string.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
[DefaultValue("")]
[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
[Category("SSL")]
[DisplayName("SSL Server Cert")]
        public string SSLServerCert
        {
            get { return PropertyManagerInternal.kg; }
            set { PropertyManagerInternal.kg = value; SetValue("SSL Server Cert", value); }
}

        /// <summary>
        /// The default "BAPI*" is a pattern string; this class stores it as text and applies no
        /// matching itself.
        /// </summary>
        [Description("A filter controlling which function modules are reported as stored procedures.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("BAPI*")]
[DisplayName("Stored Procedure Filter")]
[Category("")]
        public string StoredProcedureFilter
        {
            get { return PropertyManagerInternal.ka; }
            set { PropertyManagerInternal.ka = value; SetValue("Stored Procedure Filter", value); }
}

        [DisplayName("Support Server Side Count")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[Description("Enables server-side execution of the COUNT function in supported SAP installations.")]
[Category("")]
        public bool SupportServerSideCount
        {
            get { return PropertyManagerInternal.acs; }
            set { PropertyManagerInternal.acs = value; SetValue("Support Server Side Count", value); }
}

        [DisplayName("System Id")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Authentication")]
[Description("The System Id or R3Name of the message server specified in the MessageServer connection property.")]
        public string SystemId
        {
            get { return PropertyManagerInternal.kr; }
            set { PropertyManagerInternal.kr = value; SetValue("System Id", value); }
}

        [Description("The instance number associated with the server specified in the Host connection property.")]
[MyBrowsable]
[DefaultValue("0")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("System Number")]
[Category("Authentication")]
        public string SystemNumber
        {
            get { return PropertyManagerInternal.kc; }
            set { PropertyManagerInternal.kc = value; SetValue("System Number", value); }
}

        /// <summary>
        /// According to the descriptions, "Custom" works with CustomTableFilter; this class stores
        /// both independently and does not enforce that pairing.
        /// </summary>
        [Category("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Table Mode")]
[Description("Specifies which SAP ERP tables are displayed as views.")]
[DefaultValue("TransparentApplication")]
[CandidateValue("TransparentApplication,TransparentCustomer,TransparentSystem,Pooled,Cluster,InternalTable,View,AppendTable,All,None,Custom")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
        public string TableMode
        {
            get { return PropertyManagerInternal.ki; }
            set { PropertyManagerInternal.ki = value; SetValue("Table Mode", value); }
}

        [Category("Schema")]
[DisplayName("Tables")]
[DefaultValue("")]
[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
[RefreshProperties(RefreshProperties.All)]
        public string Tables
        {
            get { return PropertyManagerInternal.kB; }
            set { PropertyManagerInternal.kB = value; SetValue("Tables", value); }
}

        [Category("")]
[DisplayName("Timeout")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(60)]
[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error.")]
        public int Timeout
        {
            get { return PropertyManagerInternal.act; }
            set { PropertyManagerInternal.act = value; SetValue("Timeout", value); }
}

        [TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("TrimAll")]
[CandidateValue("TrimLeft,TrimRight,TrimAll,None")]
[DisplayName("Trim Strings")]
[Description("Specifies which, if any, leading and trailing whitespaces are omitted from varchar columns.")]
[Category("")]
        public string TrimStrings
        {
            get { return PropertyManagerInternal.ks; }
            set { PropertyManagerInternal.ks = value; SetValue("Trim Strings", value); }
}

        [DisplayName("Upper Case Identifiers")]
[RefreshProperties(RefreshProperties.All)]
[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
[DefaultValue(false)]
[Category("")]
        public bool UpperCaseIdentifiers
        {
            get { return PropertyManagerInternal.acu; }
            set { PropertyManagerInternal.acu = value; SetValue("Upper Case Identifiers", value); }
}

        [DefaultValue(false)]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Use Internal Names")]
[Description("Specifies whether to use the internal names of columns in query results rather than the display name.")]
[Category("")]
        public bool UseInternalNames
        {
            get { return PropertyManagerInternal.H; }
            set { PropertyManagerInternal.H = value; SetValue("Use Internal Names", value); }
}

        /// <summary>
        /// UseLabels and UseInternalNames are independent entries; setting one does not change the
        /// other here.
        /// </summary>
        [Description("Controls whether the human-readable names or internal names of tables and columns are displayed in query results.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("NONE")]
[CandidateValue("NONE,Columns,Tables,TablesAndColumns")]
[Category("")]
[DisplayName("Use Labels")]
[TypeConverter(typeof(SAPERPConnectionStringBuilderConverter))]
        public string UseLabels
        {
            get { return PropertyManagerInternal.kl; }
            set { PropertyManagerInternal.kl = value; SetValue("Use Labels", value); }
}
[RefreshProperties(RefreshProperties.All)]
[DisplayName("User")]
[DefaultValue("")]
[Description("The user that is authenticating to the SAP system.")]
[Category("Authentication")]
[MyBrowsable]
        public string User
        {
            get { return PropertyManagerInternal.kN; }
            set { PropertyManagerInternal.kN = value; SetValue("User", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("User Defined Views")]
[Category("")]
[Description("Specifies a filepath to a JSON configuration file that defines custom views. The provider automatically detects and uses the views specified in this file.")]
        public string UserDefinedViews
        {
            get { return PropertyManagerInternal.kD; }
            set { PropertyManagerInternal.kD = value; SetValue("User Defined Views", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[Category("")]
[Description("Specifies whether or not simple names should be used for tables and columns.")]
[DisplayName("Use Simple Names")]
        public bool UseSimpleNames
        {
            get { return PropertyManagerInternal.acv; }
            set { PropertyManagerInternal.acv = value; SetValue("Use Simple Names", value); }
}

        [Description("Specifies whether to use the RFC_GET_UNICODE_STRUCTURE function module to get structure information.")]
[DisplayName("Use Unicode RFC")]
[Category("")]
[DefaultValue(true)]
[RefreshProperties(RefreshProperties.All)]
        public bool UseUnicodeRFC
        {
            get { return PropertyManagerInternal.acw; }
            set { PropertyManagerInternal.acw = value; SetValue("Use Unicode RFC", value); }
}

        /// <summary>
        /// Verbosity is a string; the range 1 to 5 named in the description is not checked here.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
[DisplayName("Verbosity")]
[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
[DefaultValue("1")]
        public string Verbosity
        {
            get { return PropertyManagerInternal.ky; }
            set { PropertyManagerInternal.ky = value; SetValue("Verbosity", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("Schema")]
[DisplayName("Views")]
[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        public string Views
        {
            get { return PropertyManagerInternal.kX; }
            set { PropertyManagerInternal.kX = value; SetValue("Views", value); }
}

        [RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[Description("Specifies whether to return string fields with an empty value as null.")]
[DisplayName("Whitespace To Null")]
[Category("")]
        public bool WhitespaceToNull
        {
            get { return PropertyManagerInternal.R; }
            set { PropertyManagerInternal.R = value; SetValue("Whitespace To Null", value); }
}

        /// <summary>
        /// An X509Certificate path and User/Password are independent entries; the builder stores
        /// both when both are set.
        /// </summary>
        [Category("Authentication")]
[DisplayName("X509Certificate")]
[Editor(typeof(FileSelector),typeof(UITypeEditor))]
[DefaultValue("")]
[Description("The X509 certificate used for login as an alternative to logging in with User and Password.")]
[RefreshProperties(RefreshProperties.All)]
        public string X509Certificate
        {
            get { return PropertyManagerInternal.kP; }
            set { PropertyManagerInternal.kP = value; SetValue("X509Certificate", value); }
}

        /// <summary>
        /// Both accessors accept any spelling of a key, because TryGetValue and TrySetValue remove
        /// whitespace and lower-case it: builder["Cache Tolerance"] and builder["cachetolerance"]
        /// hand the same key to the manager.
        /// </summary>
        public override object this[string key]
        {
            get { object value = null;
                if (TryGetValue(key, out value)) {
                    return value;
                } else {
                    // A key that the manager does not know, that is not in the undocumented list
                    // and that lacks the "_persist_" prefix throws ArgumentException naming the
                    // key as given.
                    throw InvalidKeyword(key);
                }
            } set {
                // TrySetValue returns false for a key no store accepts, and also when the manager
                // accepts it but y yields no connection keyword; both cases throw here.
                if (!TrySetValue(key, value)) {
                    throw InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// The base dictionary is cleared too. The property
        /// manager is reset, and both lazy dictionaries are dropped so they are recreated empty on
        /// next use. _validKeyWords is kept.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // Going through PropertyManagerInternal means Clear on a builder with no manager yet
            // first creates one with M(null) and then resets it.
            PropertyManagerInternal.T();
            _undocumentedProperties = null;
            _userInputProperties = null;
        }

        /// <summary>
        /// Returns the manager's keyword list rather than the keys that were actually set, which is
        /// what the base Keys would list.
        /// </summary>
        public override ICollection Keys
        {
            get
            {
                if (_validKeyWords == null) {
                    // L supplies the list once; ToArray copies it, so later changes to that List
                    // do not reach the cached collection.
                    List<string> keyWords = PropertyManagerInternal.L();

                    _validKeyWords = new ReadOnlyCollection<string>(keyWords.ToArray());
                }
                return _validKeyWords;
            }
        }

        /// <summary>
        /// Returns true only when both removals succeed. The manager is not touched when the base
        /// has no entry, because &amp;&amp; short-circuits. An undocumented property is removed
        /// from UndocumentedProperties first.
        /// </summary>
        public override bool Remove(string key) {
            // The key is normalized as in TryGetValue, so "Cache Options" and "cacheoptions" both
            // remove the "cacheoptions" undocumented entry; success here returns without touching
            // the base dictionary or the manager.
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
                return true;
            }
            // y maps the normalized key to a connection keyword; when it gives null or empty, the
            // key as passed in is used for both the base and the manager removal.
            string displayName = PropertyManagerInternal.y(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            // base.Remove runs first; if it succeeds and P then returns false, the base entry is
            // already gone while the result is false.
            if (base.Remove(key) && PropertyManagerInternal.P(key)) {
            	return true;
            } else {
            	return false;
            }
        }

        public override bool ContainsKey(string keyword)
        {
            // Unlike TryGetValue, the keyword goes to the manager as given, without whitespace
            // removal or lower-casing, and the base check ignores case but still needs the exact
            // spacing, such as "Auto Cache". The undocumented store is not consulted.
            if (PropertyManagerInternal.o(keyword)) {
                return true;
            } else {
                return base.ContainsKey(keyword);
            }
        }
        
        /// <summary>
        /// Reads the "EvdeFenApp" value without full parsing and defaults to "odbc". The name must
        /// be followed by a space or '=' so a longer key that begins with it is not matched. The
        /// match is case-sensitive and uses the first occurrence only. For "EvdeFenApp=x;User=u"
        /// the substring is "EvdeFenApp=x" and the result is "x". A space before '=' stays in the
        /// result, because the text after '=' is not trimmed.
        /// </summary>
        private static string GetPlatform(string connString)
        {

            // "odbc" is returned whenever the key is absent, is not followed by a space or '=', or
            // has no text after '='.
            string platform = "odbc";
            int index = connString.IndexOf("EvdeFenApp");
            int len = "EvdeFenApp".Length;
            // The bounds test makes sure a character follows the name: text that ends with the
            // bare name, or where the name runs straight into another letter, keeps the default.
            if (index > -1 && index+len < connString.Length && (connString[index + len] == ' ' || connString[index + len] == '=')) {
                // The search for ';' starts at the name, so the value ends at the next semicolon
                // wherever it sits, inside quotes or not.
                int valueend = connString.IndexOf(";", index);
                string substr = String.Empty;
                if (valueend > -1) {
                    substr = connString.Substring(index, valueend - index);
                } else {
                    substr = connString.Substring(index);
                }

                int valIndex = substr.IndexOf("=");
                // An empty value keeps the default: for "A=1;EvdeFenApp=" the substring is
                // "EvdeFenApp=", '=' is at 10, and 11 is not less than the length 11, so "odbc" is
                // returned.
                if (valIndex > -1 && valIndex + 1 < substr.Length) {
                    platform = substr.Substring(valIndex + 1);
                }
            }
            return platform;
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so callers write throw InvalidKeyword(key)
        /// and the throw stays visible at each call site; the message carries the key as the caller
        /// passed it.
        /// </summary>
        private Exception InvalidKeyword(string keyword) {
            return new ArgumentException(QueryRewriting.MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
        }

        /// <summary>
        /// Shared by every typed setter and by TrySetValue: it writes the text form into the base
        /// dictionary and the value into UserInputProperties. It never touches the manager, so
        /// callers set the manager first, as the typed setters and P in TrySetValue do.
        /// </summary>
        private void SetValue(string key, object value) {

            // base[...] calls the base indexer directly, so this write does not loop back into the
            // overridden indexer and TrySetValue. Convert.ToString without a culture argument
            // formats with the current culture.
            base[key] = (value == null) ? null : Convert.ToString(value);

            // "Max Log File Size" becomes "maxlogfilesize", the same normalized form TryGetValue
            // and TrySetValue use.
            string keyword = regex.Replace(key,string.Empty).ToLowerInvariant();

            // The value object itself, not its text form, is passed to b.
            this.UserInputProperties.b(keyword, value);
        }

        public override bool TryGetValue(string key, out object value)
        {
            // Every whitespace run is removed and then the case is lowered: " Cache  Tolerance "
            // becomes "cachetolerance".
            key = regex.Replace(key, String.Empty).ToLowerInvariant();

            value = null;
            // The manager is asked first, so a name it knows wins even when the same name is also
            // in the undocumented list.
            if (this.PropertyManagerInternal.n(key, out value))
            {
                return true;
            } else if (ProviderUndocumentedPropertyList.Contains(key))
            {
                // A listed undocumented key always reports success, with null when nothing was
                // stored, so the indexer returns null instead of throwing for an unset one.
                if (UndocumentedProperties.ContainsKey(key))
                {
                    value = UndocumentedProperties[key];
                } else
                {
                    value = null;
                }
                return true;
            } else if (key.StartsWith("_persist_"))
            {
                // A "_persist_" key returns its stored value, or null when none was stored.
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                return true;
            }
            
            // Only a key outside all three sources fails, which makes the indexer throw.
            return false;
        }

        /// <summary>
        /// Created empty on first access and set back to null by Clear, so callers never see null.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                if (_undocumentedProperties == null) {
                    _undocumentedProperties = new Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }
        }
        /// <summary>
        /// Created with FPS's parameterless constructor on first access and set back to null by
        /// Clear, so SetValue never sees null.
        /// </summary>
        internal QueryRewriting.FPS UserInputProperties
        {
            get
            {
                if (_userInputProperties == null) {
                    _userInputProperties = new QueryRewriting.FPS();
                }
                return _userInputProperties;
            }
        }

        /// <summary>
        /// Built once per instance on first access; Clear leaves it as it is.
        /// </summary>
        List<string> _providerUndocumentedPropertyList = null;

        private List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                if (_providerUndocumentedPropertyList == null) {
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }

        /// <summary>
        /// Returns a new List on each call, so each builder owns its copy. Entries are already
        /// lower-case with no whitespace, the normalized form; dots survive because the pattern
        /// removes only whitespace, so "serialization.format" matches as written.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList() {
            return new List<string>(new string[] {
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
        		"checkpromptmode", 
        		"class", 
        		"clientculture", 
        		"connecttimeout", 
        		"contentbidiformatstr", 
        		"convertdatetimetogmt", 
        		"culture", 
        		"customizeddefaultcatalogname", 
        		"customizeddefaultschemaname", 
        		"customizedlog", 
        		"database", 
        		"datestringformat", 
        		"datetimestringformat", 
        		"dbtable", 
        		"decimalroundingmode", 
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
        		"ignoreinvaliddates", 
        		"ignoretypeerrors", 
        		"ignoretypes", 
        		"includespresultcolumns", 
        		"includesynonyms", 
        		"invariantdecimalstring", 
        		"jar", 
        		"javatruststorepassword", 
        		"javatruststorepath", 
        		"javatruststoreprovider", 
        		"javatruststoretype", 
        		"jdbcdriverclassname", 
        		"jdbcurl", 
        		"langcodeformat", 
        		"logprefix", 
        		"logsapdata", 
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
        		"platformsslvalidatormode", 
        		"pli", 
        		"preferreddateformats", 
        		"preferredtimeformats", 
        		"preloaddatalocation", 
        		"prompt", 
        		"providerpermissions", 
        		"pwd", 
        		"query", 
        		"querycache", 
        		"queryenginemode", 
        		"readonly", 
        		"refreshmetadataonschemadiscovery", 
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
        		"rfcreadtableoptions", 
        		"schemacacheduration", 
        		"selectmethod", 
        		"serialization.format", 
        		"servertimezone", 
        		"setbigstringtryclob", 
        		"sqldbmsname", 
        		"sslcert", 
        		"supportaccesslinkedmode", 
        		"supportenhancedsql", 
        		"supportnativedatatype", 
        		"supportorsinquery", 
        		"supportscatalogsintabledefinitions", 
        		"supportsschemasintabledefinitions", 
        		"testpooledconnection", 
        		"throwskeynotfound", 
        		"timestringformat", 
        		"transactionasbatch", 
        		"uid", 
        		"url", 
        		"useadvancedreplication", 
        		"usecacheinaccesslinkedmode", 
        		"usecolumnlabelascolumnname", 
        		"useinternalsecurityapi", 
        		"useplatformsslvalidator", 
        		"useragent", 
        		"userid", 
        		"username", 
        		"userviewsschemaname", 
        		"validatestoredprocedureparameters", 
        		"webservertimeout"
             } );
        }

        /// <summary>
        /// The pattern matches runs of any whitespace, including tabs and newlines, so "Max\tLog
        /// File Size" and "Max Log File Size" normalize to the same key; the static instance is
        /// shared by all builders.
        /// </summary>
        static Regex regex = new Regex(@"\s+");

        private bool TrySetValue(string key, object value)
        {
            // Normalized exactly as in TryGetValue, so reads and writes agree on the key.
            key = regex.Replace(key, String.Empty).ToLowerInvariant();

            // P receives the normalized key and the raw value; when it returns true the manager
            // holds the value, and the remaining steps only mirror it.
            if (this.PropertyManagerInternal.P(key, value))
            {
                // y gives the connection keyword for the key, and that keyword, not the normalized
                // key, becomes the base dictionary key through SetValue.
                string connKeyword = this.PropertyManagerInternal.y(key);
                if (string.IsNullOrEmpty(connKeyword))
                {
                    // An empty keyword makes the indexer throw even though P has already run.
                    return false;
                } else
                {
                    SetValue(connKeyword, value);
                }
            }
            else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Undocumented and "_persist_" values live only in UndocumentedProperties and
                // never in the base dictionary, so ShouldSerialize never reports them; listed keys
                // reach ConnectionString through its second loop.
                if (UndocumentedProperties.ContainsKey(key))
                {
                    // An existing entry is overwritten; assigning null does not remove it, only
                    // Remove does.
                    UndocumentedProperties[key] = Convert.ToString(value);
                } else
                {
                    UndocumentedProperties.Add(key, Convert.ToString(value));
                }
            } else
            {
            	// A key that no store accepts yields false, and the indexer turns that into the
            	// ArgumentException from InvalidKeyword.
            	return false;
            }
            
            return true;
        }
    }
}
