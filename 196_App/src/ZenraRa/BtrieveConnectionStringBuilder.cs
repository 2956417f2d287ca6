/*
 * Keeps the settings of a Btrieve connection as typed fields and mirrors each set keyword as text
 * in the DbConnectionStringBuilder dictionary under its spaced display name. The indexer,
 * TryGetValue and TrySetValue accept a keyword in any case or spacing by stripping whitespace and
 * lower-casing it, then route it to the matching property. Keywords from a fixed hidden list, and
 * any key starting with _persist_, go to a separate lazily created dictionary. Reading
 * ConnectionString composes pairs for set documented keywords, then set hidden-list keywords;
 * writing it hands re-composed text to the base class, which resets state through Clear and feeds
 * each pair back through the indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using App.Networking;

namespace ZenraRa
{
    /// <summary>
    /// Adding a keyword means changing several places in step: a field, a property whose setter
    /// calls SetValue with the display name, the Keys list, Clear, Remove, ContainsKey, TryGetValue
    /// and TrySetValue. The default named in the DefaultValue attribute, the value assigned in
    /// Clear and the value restored in Remove must agree, as they do now for every keyword.
    /// </summary>
    [DefaultProperty("Server")]
    [TypeConverter(typeof(BtrieveConnectionStringBuilderPropertySorter))]
    public class BtrieveConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Typed backing values, one per documented keyword. Each property setter writes its field
        /// first and then the string copy in the base dictionary, so the two stay in step.
        /// TryGetValue reads these fields, so a keyword that was never set still yields its
        /// default.
        /// </summary>
        private int _BatchSize;
        private string _BrowsableSchemas;
        private string _Database;
        private string _DatabaseLocation;
        private string _DefaultDomain;
        private bool _EnableForeignKeyDetection;
        private string _FirewallPassword;
        private int _FirewallPort;
        private string _FirewallServer;
        private string _FirewallType;
        private string _FirewallUser;
        private bool _IncludeDualTable;
        private int _LimitKeySize;
        private string _Location;
        private string _Logfile;
        private string _LogModules;
        private bool _MapBigintToVarchar;
        private bool _MapToInt;
        private string _MapToLongVarchar;
        private bool _MapToWVarchar;
        private int _MaximumColumnSize;
        private int _MaxLogFileCount;
        private string _MaxLogFileSize;
        private int _MaxRows;
        private string _MetadataVersion;
        private string _Other;
        private string _Password;
        private bool _Readonly;
        private string _RTK;
        private string _Server;
        private string _SQLDBMSName;
        private string _SSLClientCert;
        private string _SSLClientCertPassword;
        private string _SSLClientCertSubject;
        private string _SSLClientCertType;
        private string _SSLServerCert;
        private string _Tables;
        private int _Timeout;
        private bool _UpperCaseIdentifiers;
        private string _User;
        private string _Verbosity;
        private string _Views;
        /// <summary>
        /// Holds hidden-list and _persist_ keywords as strings, keyed by the lower-case,
        /// whitespace-free form. It is set to null by Clear and rebuilt on demand by the
        /// UndocumentedProperties getter, so code should reach it through that getter.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties;

        /// <summary>
        /// Passes string.Empty, which takes the empty-input path of the ConnectionString setter and
        /// leaves every keyword at its default.
        /// </summary>
        public BtrieveConnectionStringBuilder() : this(string.Empty)
        {
        }

        /// <summary>
        /// connString may be null or empty, giving a builder with every keyword at its default;
        /// otherwise each pair goes through TrySetValue, so an unsupported keyword or an
        /// unconvertible value throws out of the constructor.
        /// </summary>
        public BtrieveConnectionStringBuilder(string connString)
        {
            // Runs before any parsing so the typed fields start from their declared defaults, such
            // as "localhost" and 60, rather than the C# zero values null, 0 and false.
            Clear();
            // Assigns this class's ConnectionString, not the base one, so the text passes through
            // the reader and composer first.
            ConnectionString = connString;
        }

        /// <summary>
        /// Hides DbConnectionStringBuilder.ConnectionString instead of overriding it, since the
        /// base member is not virtual. Code holding the builder as a DbConnectionStringBuilder
        /// reads the base string, which is built from the display-name entries and carries no
        /// hidden keywords.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // The output is built fresh from current values on every read; nothing is cached
                // between reads.
                XmlDataProvider.ConnectionStringComposer composer = new XmlDataProvider.ConnectionStringComposer();
                // Keys yields the display names such as "Batch Size" in list order, so documented
                // pairs come out in that order.
                foreach (string key in Keys)
                {
                    // Lower-casing gives keys like "batch size" with the spaces kept; TryGetValue
                    // later strips them, so the same text parses back into the same keyword.
                    string keyLwr = key.ToLowerInvariant();
                    object value = null;
                    // ShouldSerialize asks the base dictionary, whose keyword lookup ignores case,
                    // whether an entry is stored, and only a property setter running SetValue puts
                    // one there. A keyword still at its default because it was never set is
                    // skipped: on a fresh builder Server reads "localhost", yet no server pair is
                    // written.
                    if (ShouldSerialize(keyLwr) && TryGetValue(keyLwr, out value))
                    {
                        // The typed value comes back through the indexer and is formatted with the
                        // invariant culture, so a Timeout of 30 becomes "30" and a true flag
                        // becomes "True"; a null value is passed on as null.
                        composer.Append(keyLwr, this[keyLwr] == null ? null : Convert.ToString(this[keyLwr], CultureInfo.InvariantCulture));
                    }
                }
                // Hidden pairs follow the documented ones, in the order of
                // GetDefaultUndocumentedPropertyList. Keys stored under the _persist_ prefix are
                // not on that list, so they are held in UndocumentedProperties but not written
                // here.
                foreach (string key in ProviderUndocumentedPropertyList)
                {
                    string keyLwr = key.ToLowerInvariant();
                    // The ContainsKey check keeps unset hidden keywords out of the output. The
                    // list entries are already lower-case, so keyLwr equals key.
                    if (UndocumentedProperties.ContainsKey(keyLwr))
                    {
                        composer.Append(keyLwr, UndocumentedProperties[keyLwr]);
                    }
                }
                return composer.GetConnectionString();
            }
            set
            {
                // Null and empty skip the reader and composer entirely. The base class then
                // empties its dictionary, and through the overridden Clear the typed fields return
                // to their defaults as well.
                if(string.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                    return;
                }
                // The incoming text is split into pairs by the reader and rejoined by the composer
                // before the base class parses it. The base class therefore sees the composer's
                // format rather than the caller's.
                XmlDataProvider.ConnectionStringReader parser = new XmlDataProvider.ConnectionStringReader(value);
                XmlDataProvider.ConnectionStringComposer composer = new XmlDataProvider.ConnectionStringComposer();
                XmlDataProvider.ConnectionStringPair property;
                // GetNextPair returns null once the input is used up. Each pair is passed on
                // unchanged, with no keyword checks at this stage.
                while ((property = parser.GetNextPair()) != null)
                {
                    composer.Append(property.Left, property.Right);
                }
                // The base setter parses this string, calls the overridden Clear and assigns each
                // pair through the overridden indexer, so every keyword lands in TrySetValue. An
                // unsupported keyword raises ArgumentException from there.
                base.ConnectionString = composer.GetConnectionString();
            }
        }

		/// <summary>
        /// The maximum size of each batch operation to submit.
        /// </summary>
        [Category("")]
        [DisplayName("Batch Size")]
        [DefaultValue(0)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The maximum size of each batch operation to submit.")]
        public int BatchSize
        {
            // Returns the field, which holds the default 0 until something is set; the base
            // dictionary is not consulted.
            get
            {
                return _BatchSize;
            }
            set
            {
                // The field is written before the base dictionary, so TryGetValue, which reads the
                // property, sees the new int at once. SetValue then stores its text, so 500
                // becomes "500".
                _BatchSize = value;
                SetValue("Batch Size", value);
            }
        }

		/// <summary>
        /// This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.
        /// </summary>
        [Category("Schema")]
        [DisplayName("Browsable Schemas")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
        public string BrowsableSchemas
        {
            get
            {
                return _BrowsableSchemas;
            }
            set
            {
                // The comma-separated list is kept as one string. Nothing here splits, trims or
                // checks it, so "SchemaA, SchemaB" is stored with its space.
                _BrowsableSchemas = value;
                SetValue("Browsable Schemas", value);
            }
        }

		/// <summary>
        /// The location of the Btrieve database files or the name of the database while DatabaseLocation is set to the database path.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Database")]
        [MyBrowsable()]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The location of the Btrieve database files or the name of the database while DatabaseLocation is set to the database path.")]
        public string Database
        {
            get
            {
                return _Database;
            }
            set
            {
                // Stored verbatim. The Editor attribute only changes design-time editing, and this
                // setter takes any text, whether it is a path or not.
                _Database = value;
                SetValue("Database", value);
            }
        }

		/// <summary>
        /// The location of the Btrieve database files.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Database Location")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The location of the Btrieve database files.")]
        public string DatabaseLocation
        {
            get
            {
                return _DatabaseLocation;
            }
            set
            {
                // Independent of Database in this class: setting one never changes the other.
                _DatabaseLocation = value;
                SetValue("Database Location", value);
            }
        }

		/// <summary>
        /// This property is used for the Oracle Database Gateway for ODBC.
        /// </summary>
        [Category("")]
        [DisplayName("Default Domain")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property is used for the Oracle Database Gateway for ODBC.")]
        public string DefaultDomain
        {
            get
            {
                return _DefaultDomain;
            }
            set
            {
                // An empty string is stored as an empty entry in the base dictionary, so the
                // keyword then counts as set and the ConnectionString getter writes it with an
                // empty value.
                _DefaultDomain = value;
                SetValue("Default Domain", value);
            }
        }

		/// <summary>
        /// Whether to detect the foreign keys in ODBC.
        /// </summary>
        [Category("")]
        [DisplayName("Enable Foreign Key Detection")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Whether to detect the foreign keys in ODBC.")]
        public bool EnableForeignKeyDetection
        {
            get
            {
                return _EnableForeignKeyDetection;
            }
            set
            {
                // Booleans reach the base dictionary as "True" or "False" through Convert.ToString
                // on the boxed value.
                _EnableForeignKeyDetection = value;
                SetValue("Enable Foreign Key Detection", value);
            }
        }

		/// <summary>
        /// A password used to authenticate to a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DisplayName("Firewall Password")]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A password used to authenticate to a proxy-based firewall.")]
        public string FirewallPassword
        {
            get
            {
                return _FirewallPassword;
            }
            set
            {
                // Kept as plain text in the field and in the base dictionary. PasswordPropertyText
                // only masks the value in a property grid, and the ConnectionString getter writes
                // it out like any other set keyword.
                _FirewallPassword = value;
                SetValue("Firewall Password", value);
            }
        }

		/// <summary>
        /// The TCP port for a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DisplayName("Firewall Port")]
        [DefaultValue(0)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The TCP port for a proxy-based firewall.")]
        public int FirewallPort
        {
            get
            {
                return _FirewallPort;
            }
            set
            {
                // No range check is made: 0, the default, and 70000 are both stored. Through the
                // indexer, text such as "1080" is parsed by Convert.ToInt32 before it reaches this
                // setter.
                _FirewallPort = value;
                SetValue("Firewall Port", value);
            }
        }

		/// <summary>
        /// The name or IP address of a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DisplayName("Firewall Server")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The name or IP address of a proxy-based firewall.")]
        public string FirewallServer
        {
            get
            {
                return _FirewallServer;
            }
            set
            {
                // Stored as given, with no trimming and no check that the text is a host name or
                // address.
                _FirewallServer = value;
                SetValue("Firewall Server", value);
            }
        }

		/// <summary>
        /// The protocol used by a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DisplayName("Firewall Type")]
        [TypeConverter(typeof(BtrieveConnectionStringBuilderConverter))]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [DefaultValue("NONE")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The protocol used by a proxy-based firewall.")]
        public string FirewallType
        {
            get
            {
                return _FirewallType;
            }
            set
            {
                // The CandidateValue attribute lists NONE, TUNNEL, SOCKS4 and SOCKS5, but this
                // setter does not enforce that list, so "socks5" or any other string is stored as
                // given.
                _FirewallType = value;
                SetValue("Firewall Type", value);
            }
        }

		/// <summary>
        /// The user name to use to authenticate with a proxy-based firewall.
        /// </summary>
        [Category("Firewall")]
        [DisplayName("Firewall User")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The user name to use to authenticate with a proxy-based firewall.")]
        public string FirewallUser
        {
            get
            {
                return _FirewallUser;
            }
            set
            {
                // Stored as given; an empty string still marks the keyword as set in the base
                // dictionary.
                _FirewallUser = value;
                SetValue("Firewall User", value);
            }
        }

		/// <summary>
        /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
        /// </summary>
        [Category("")]
        [DisplayName("Include Dual Table")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        public bool IncludeDualTable
        {
            get
            {
                return _IncludeDualTable;
            }
            set
            {
                // Through the indexer, "true" or "false" in any case is accepted by
                // Convert.ToBoolean; other text throws before this setter runs.
                _IncludeDualTable = value;
                SetValue("Include Dual Table", value);
            }
        }

		/// <summary>
        /// The maximum length of a primary key column.
        /// </summary>
        [Category("")]
        [DisplayName("Limit Key Size")]
        [DefaultValue(255)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The maximum length of a primary key column.")]
        public int LimitKeySize
        {
            get
            {
                return _LimitKeySize;
            }
            set
            {
                // Remove and Clear put back 255, the same number the DefaultValue attribute names,
                // so change all three together.
                _LimitKeySize = value;
                SetValue("Limit Key Size", value);
            }
        }

		/// <summary>
        /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
        /// </summary>
        [Category("Schema")]
        [DisplayName("Location")]
        [DefaultValue("%APPDATA%\\EvdeFen\\Btrieve Data Provider\\Schema")]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                // The %APPDATA% token in the default is literal text. Nothing in this class
                // expands environment variables, so readers of Location receive the token
                // unchanged.
                _Location = value;
                SetValue("Location", value);
            }
        }

		/// <summary>
        /// A filepath which designates the name and location of the log file.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Logfile")]
        [DefaultValue("")]
        [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A filepath which designates the name and location of the log file.")]
        public string Logfile
        {
            get
            {
                return _Logfile;
            }
            set
            {
                // Any path text is accepted; whether the file exists or can be created is not
                // checked here.
                _Logfile = value;
                SetValue("Logfile", value);
            }
        }

		/// <summary>
        /// Core modules to be included in the log file.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Log Modules")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Core modules to be included in the log file.")]
        public string LogModules
        {
            get
            {
                return _LogModules;
            }
            set
            {
                // Stored as one string; any splitting of module names is left to the code that
                // reads it.
                _LogModules = value;
                SetValue("Log Modules", value);
            }
        }

		/// <summary>
        /// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
        /// </summary>
        [Category("")]
        [DisplayName("Map Bigint To Varchar")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        public bool MapBigintToVarchar
        {
            get
            {
                return _MapBigintToVarchar;
            }
            set
            {
                // Clear and Remove restore false, matching the DefaultValue attribute.
                _MapBigintToVarchar = value;
                SetValue("Map Bigint To Varchar", value);
            }
        }

		/// <summary>
        /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
        /// </summary>
        [Category("")]
        [DisplayName("Map To Int")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        public bool MapToInt
        {
            get
            {
                return _MapToInt;
            }
            set
            {
                // The indexer path converts a numeric value through Convert.ToBoolean, so 1
                // becomes true and 0 becomes false, while the string "1" throws FormatException.
                _MapToInt = value;
                SetValue("Map To Int", value);
            }
        }

		/// <summary>
        /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        /// </summary>
        [Category("")]
        [DisplayName("Map To Long Varchar")]
        [DefaultValue("-1")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        public string MapToLongVarchar
        {
            get
            {
                return _MapToLongVarchar;
            }
            set
            {
                // Although the default "-1" looks numeric, the property is a string, so
                // TrySetValue stores the text through Convert.ToString with no parsing and accepts
                // any value.
                _MapToLongVarchar = value;
                SetValue("Map To Long Varchar", value);
            }
        }

		/// <summary>
        /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
        /// </summary>
        [Category("")]
        [DisplayName("Map To WVarchar")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        public bool MapToWVarchar
        {
            get
            {
                return _MapToWVarchar;
            }
            set
            {
                // This is the one boolean whose default is true. Clear and Remove restore true, so
                // removing the keyword turns the mapping back on rather than off.
                _MapToWVarchar = value;
                SetValue("Map To WVarchar", value);
            }
        }

		/// <summary>
        /// The maximum column size.
        /// </summary>
        [Category("")]
        [DisplayName("Maximum Column Size")]
        [DefaultValue(16000)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The maximum column size.")]
        public int MaximumColumnSize
        {
            get
            {
                return _MaximumColumnSize;
            }
            set
            {
                // Remove and Clear restore 16000, the value in the DefaultValue attribute.
                _MaximumColumnSize = value;
                SetValue("Maximum Column Size", value);
            }
        }

		/// <summary>
        /// A string specifying the maximum file count of log files.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Max Log File Count")]
        [DefaultValue(-1)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A string specifying the maximum file count of log files.")]
        public int MaxLogFileCount
        {
            get
            {
                return _MaxLogFileCount;
            }
            set
            {
                // Unlike MaxLogFileSize this is an int, so on the indexer path text such as "ten"
                // fails with a FormatException from Convert.ToInt32 before this setter runs.
                _MaxLogFileCount = value;
                SetValue("Max Log File Count", value);
            }
        }

		/// <summary>
        /// A string specifying the maximum size in bytes for a log file (for example, 10 MB).
        /// </summary>
        [Category("Logging")]
        [DisplayName("Max Log File Size")]
        [DefaultValue("100MB")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
        public string MaxLogFileSize
        {
            get
            {
                return _MaxLogFileSize;
            }
            set
            {
                // Size text such as "100MB" or "10 MB" is kept as a string; no unit parsing
                // happens in this class.
                _MaxLogFileSize = value;
                SetValue("Max Log File Size", value);
            }
        }

		/// <summary>
        /// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
        /// </summary>
        [Category("")]
        [DisplayName("Max Rows")]
        [DefaultValue(-1)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
        public int MaxRows
        {
            get
            {
                return _MaxRows;
            }
            set
            {
                // The default -1 is restored by Clear and Remove; a negative value is accepted as
                // is, with no range check.
                _MaxRows = value;
                SetValue("Max Rows", value);
            }
        }

		/// <summary>
        /// Set to 1 if your database is using V1 MetaData or 2 if your database is using V2 MetaData.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Metadata Version")]
        [MyBrowsable()]
        [TypeConverter(typeof(BtrieveConnectionStringBuilderConverter))]
        [CandidateValue("1,2")]
        [DefaultValue("1")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Set to 1 if your database is using V1 MetaData or 2 if your database is using V2 MetaData.")]
        public string MetadataVersion
        {
            get
            {
                return _MetadataVersion;
            }
            set
            {
                // A string, not an int: the candidate values "1" and "2" are not enforced, and an
                // integer passed through the indexer is turned into its text by Convert.ToString.
                _MetadataVersion = value;
                SetValue("Metadata Version", value);
            }
        }

		/// <summary>
        /// These hidden properties are used only in specific use cases.
        /// </summary>
        [Category("")]
        [DisplayName("Other")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("These hidden properties are used only in specific use cases.")]
        public string Other
        {
            get
            {
                return _Other;
            }
            set
            {
                // Whatever text is stored here is one value of the Other keyword; this class does
                // not split it into further keywords.
                _Other = value;
                SetValue("Other", value);
            }
        }

		/// <summary>
        /// The password used to authenticate the user.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Password")]
        [MyBrowsable()]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The password used to authenticate the user.")]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                // The hidden-list entry pwd is a separate keyword held in UndocumentedProperties,
                // not an alias of this property, so setting one leaves the other unchanged.
                _Password = value;
                SetValue("Password", value);
            }
        }

		/// <summary>
        /// You can use this property to enforce read-only access to Btrieve from the provider.
        /// </summary>
        [Category("")]
        [DisplayName("Readonly")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("You can use this property to enforce read-only access to Btrieve from the provider.")]
        public bool Readonly
        {
            get
            {
                return _Readonly;
            }
            set
            {
                // Readonly has no spaced display form, so the compact and display spellings are
                // the same text.
                _Readonly = value;
                SetValue("Readonly", value);
            }
        }

		/// <summary>
        /// The runtime key used for licensing.
        /// </summary>
        [Category("")]
        [DisplayName("RTK")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The runtime key used for licensing.")]
        public string RTK
        {
            get
            {
                // Copies the field into a local and returns it, so the result is the same as
                // reading the field directly.
                string value = _RTK;
                return value;
            }
            set
            {
                // Clear and Remove restore an empty string.
                _RTK = value;
                SetValue("RTK", value);
            }
        }

		/// <summary>
        /// The Btrieve server address.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Server")]
        [MyBrowsable()]
        [DefaultValue("localhost")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The Btrieve server address.")]
        public string Server
        {
            get
            {
                return _Server;
            }
            set
            {
                // The field defaults to "localhost" even while the base dictionary holds no Server
                // entry, so a fresh builder reports localhost through the property and the indexer
                // but omits it from ConnectionString.
                _Server = value;
                SetValue("Server", value);
            }
        }

		/// <summary>
        /// An option that controls the SQL_DBMS_NAME exposed by the ODBC driver.
        /// </summary>
        [Category("")]
        [DisplayName("SQLDBMS Name")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("TBD. An option can be used to control what SQL_DBMS_NAME exposed from odbc driver.")]
        public string SQLDBMSName
        {
            get
            {
                return _SQLDBMSName;
            }
            set
            {
                // The display name "SQLDBMS Name" has a single space; after whitespace is
                // stripped, both it and "SQLDBMSName" become "sqldbmsname".
                _SQLDBMSName = value;
                SetValue("SQLDBMS Name", value);
            }
        }

		/// <summary>
        /// The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).
        /// </summary>
        [Category("SSL")]
        [DisplayName("SSL Client Cert")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
        public string SSLClientCert
        {
            get
            {
                return _SSLClientCert;
            }
            set
            {
                // Multi-line certificate text is accepted as one value; the multi-line editor
                // attribute only changes design-time editing.
                _SSLClientCert = value;
                SetValue("SSL Client Cert", value);
            }
        }

		/// <summary>
        /// The password for the TLS/SSL client certificate.
        /// </summary>
        [Category("SSL")]
        [DisplayName("SSL Client Cert Password")]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The password for the TLS/SSL client certificate.")]
        public string SSLClientCertPassword
        {
            get
            {
                return _SSLClientCertPassword;
            }
            set
            {
                // Stored as plain text in both stores, like the other password properties.
                _SSLClientCertPassword = value;
                SetValue("SSL Client Cert Password", value);
            }
        }

		/// <summary>
        /// The subject of the TLS/SSL client certificate.
        /// </summary>
        [Category("SSL")]
        [DisplayName("SSL Client Cert Subject")]
        [DefaultValue("*")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The subject of the TLS/SSL client certificate.")]
        public string SSLClientCertSubject
        {
            get
            {
                return _SSLClientCertSubject;
            }
            set
            {
                // The default is "*", and Clear and Remove put back that exact string.
                _SSLClientCertSubject = value;
                SetValue("SSL Client Cert Subject", value);
            }
        }

		/// <summary>
        /// The type of key store containing the TLS/SSL client certificate.
        /// </summary>
        [Category("SSL")]
        [DisplayName("SSL Client Cert Type")]
        [TypeConverter(typeof(BtrieveConnectionStringBuilderConverter))]
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
        [DefaultValue("USER")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The type of key store containing the TLS/SSL client certificate.")]
        public string SSLClientCertType
        {
            get
            {
                return _SSLClientCertType;
            }
            set
            {
                // The CandidateValue list of store types is not enforced by this setter; any
                // string is stored.
                _SSLClientCertType = value;
                SetValue("SSL Client Cert Type", value);
            }
        }

		/// <summary>
        /// The certificate to be accepted from the server when connecting using TLS/SSL.
        /// </summary>
        [Category("SSL")]
        [DisplayName("SSL Server Cert")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        public string SSLServerCert
        {
            get
            {
                return _SSLServerCert;
            }
            set
            {
                // Stored verbatim, including line breaks from the multi-line editor.
                _SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }

		/// <summary>
        /// This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
        /// </summary>
        [Category("Schema")]
        [DisplayName("Tables")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
        public string Tables
        {
            get
            {
                return _Tables;
            }
            set
            {
                // Like BrowsableSchemas, the comma-separated list is stored as one unsplit string.
                _Tables = value;
                SetValue("Tables", value);
            }
        }

		/// <summary>
        /// The value in seconds until the timeout error is thrown, canceling the operation.
        /// </summary>
        [Category("")]
        [DisplayName("Timeout")]
        [DefaultValue(60)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        public int Timeout
        {
            get
            {
                return _Timeout;
            }
            set
            {
                // No lower bound is checked, so 0 or a negative number is stored as given. Clear
                // and Remove restore 60.
                _Timeout = value;
                SetValue("Timeout", value);
            }
        }

		/// <summary>
        /// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        /// </summary>
        [Category("")]
        [DisplayName("Upper Case Identifiers")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        public bool UpperCaseIdentifiers
        {
            get
            {
                return _UpperCaseIdentifiers;
            }
            set
            {
                // Clear and Remove restore false.
                _UpperCaseIdentifiers = value;
                SetValue("Upper Case Identifiers", value);
            }
        }

		/// <summary>
        /// The Btrieve user account used to authenticate.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("User")]
        [MyBrowsable()]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The Btrieve user account used to authenticate.")]
        public string User
        {
            get
            {
                return _User;
            }
            set
            {
                // The hidden-list entries uid and username are separate keywords stored in
                // UndocumentedProperties, not aliases of this property.
                _User = value;
                SetValue("User", value);
            }
        }

		/// <summary>
        /// The verbosity level that determines the amount of detail included in the log file.
        /// </summary>
        [Category("Logging")]
        [DisplayName("Verbosity")]
        [DefaultValue("1")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        public string Verbosity
        {
            get
            {
                return _Verbosity;
            }
            set
            {
                // A string property, so an int 2 passed through the indexer is stored as "2"; the
                // default is the text "1".
                _Verbosity = value;
                SetValue("Verbosity", value);
            }
        }

		/// <summary>
        /// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
        /// </summary>
        [Category("Schema")]
        [DisplayName("Views")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
        public string Views
        {
            get
            {
                return _Views;
            }
            set
            {
                // Stored as one unsplit string, like Tables.
                _Views = value;
                SetValue("Views", value);
            }
        }

        /// <summary>
        /// Reads and writes go through TryGetValue and TrySetValue, so the key may use any case or
        /// spacing. The getter returns the typed value, a boxed int, bool or string, or null for an
        /// unset hidden keyword, rather than the stored text: this["time out"] gives the int 60 on
        /// a fresh builder.
        /// </summary>
        public override object this[string key]
        {
            get
            {
                object value = null;
                if (TryGetValue(key, out value))
                {
                    return value;
                }
                // Unknown keys such as "foo" raise ArgumentException here instead of returning
                // null.
                throw InvalidKeyword(key);
            }
            set
            {
                // A failed conversion inside TrySetValue, such as "abc" for Timeout, throws
                // FormatException from Convert and never reaches this ArgumentException.
                if (!TrySetValue(key, value))
                {
                    throw InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// Resets both stores: the base string dictionary is emptied and every typed field gets the
        /// value named in its DefaultValue attribute. Afterwards the properties read their defaults
        /// while ConnectionString has no documented pairs to emit.
        /// </summary>
        public override void Clear()
        {
            // base.Clear runs first. The field assignments that follow do not touch the base
            // dictionary, so no keyword is marked as set after a clear.
            base.Clear();
            _BatchSize = 0;
            _BrowsableSchemas = "";
            _Database = "";
            _DatabaseLocation = "";
            _DefaultDomain = "";
            _EnableForeignKeyDetection = false;
            _FirewallPassword = "";
            _FirewallPort = 0;
            _FirewallServer = "";
            _FirewallType = "NONE";
            _FirewallUser = "";
            _IncludeDualTable = false;
            _LimitKeySize = 255;
            _Location = "%APPDATA%\\EvdeFen\\Btrieve Data Provider\\Schema";
            _Logfile = "";
            _LogModules = "";
            _MapBigintToVarchar = false;
            _MapToInt = false;
            _MapToLongVarchar = "-1";
            _MapToWVarchar = true;
            _MaximumColumnSize = 16000;
            _MaxLogFileCount = -1;
            _MaxLogFileSize = "100MB";
            _MaxRows = -1;
            _MetadataVersion = "1";
            _Other = "";
            _Password = "";
            _Readonly = false;
            _RTK = "";
            _Server = "localhost";
            _SQLDBMSName = "";
            _SSLClientCert = "";
            _SSLClientCertPassword = "";
            _SSLClientCertSubject = "*";
            _SSLClientCertType = "USER";
            _SSLServerCert = "";
            _Tables = "";
            _Timeout = 60;
            _UpperCaseIdentifiers = false;
            _User = "";
            _Verbosity = "1";
            _Views = "";
            // Dropping the dictionary instead of emptying it is enough, because the
            // UndocumentedProperties getter recreates it on the next access.
            _undocumentedProperties = null;
        }

        /// <summary>
        /// Built on the first read of Keys, then returned by every later read on this instance.
        /// </summary>
        ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Ignores case, so "SERVER" and "server" match. Unlike TryGetValue, Remove and ContainsKey
        /// use it without stripping whitespace first.
        /// </summary>
        readonly StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Matches each run of whitespace. Replacing the runs with nothing turns "Max Log File
        /// Size" into "MaxLogFileSize", which lower-cases to the internal form "maxlogfilesize".
        /// </summary>
        private static Regex regex = new Regex(@"\s+");
        /// <summary>
        /// Lists the 42 documented keywords in display form with spaces, in the same order as the
        /// fields; hidden and _persist_ keys are not included. The ConnectionString getter walks
        /// this list, so its order decides the order of documented pairs in the output.
        /// </summary>
        public override ICollection Keys
        {
            get
            {
                // A null check rather than a static list, so each instance builds its own
                // collection on first use.
                if (null == _validKeyWords)
                {
                    List<string> list = new List<string>();
                    list.Add("Batch Size");
                    list.Add("Browsable Schemas");
                    list.Add("Database");
                    list.Add("Database Location");
                    list.Add("Default Domain");
                    list.Add("Enable Foreign Key Detection");
                    list.Add("Firewall Password");
                    list.Add("Firewall Port");
                    list.Add("Firewall Server");
                    list.Add("Firewall Type");
                    list.Add("Firewall User");
                    list.Add("Include Dual Table");
                    list.Add("Limit Key Size");
                    list.Add("Location");
                    list.Add("Logfile");
                    list.Add("Log Modules");
                    list.Add("Map Bigint To Varchar");
                    list.Add("Map To Int");
                    list.Add("Map To Long Varchar");
                    list.Add("Map To WVarchar");
                    list.Add("Maximum Column Size");
                    list.Add("Max Log File Count");
                    list.Add("Max Log File Size");
                    list.Add("Max Rows");
                    list.Add("Metadata Version");
                    list.Add("Other");
                    list.Add("Password");
                    list.Add("Readonly");
                    list.Add("RTK");
                    list.Add("Server");
                    list.Add("SQLDBMS Name");
                    list.Add("SSL Client Cert");
                    list.Add("SSL Client Cert Password");
                    list.Add("SSL Client Cert Subject");
                    list.Add("SSL Client Cert Type");
                    list.Add("SSL Server Cert");
                    list.Add("Tables");
                    list.Add("Timeout");
                    list.Add("Upper Case Identifiers");
                    list.Add("User");
                    list.Add("Verbosity");
                    list.Add("Views");
                    // The array copy wrapped in a ReadOnlyCollection keeps callers from adding or
                    // removing names.
                    _validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
                }
                return _validKeyWords;
            }
        }

        /// <summary>
        /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
        /// Only the display-name form with spaces matches here. "BatchSize" without the space falls
        /// through and returns false. The field is reset to its default only after base.Remove
        /// succeeds. A key that was never set leaves the field untouched and returns false.
        /// </summary>
        public override bool Remove(string key)
        {
            // Runs for every key, documented or not. The key is normalized as TryGetValue does it,
            // so "Fetch Size" removes the hidden entry "fetchsize". A hit returns at once without
            // touching the base dictionary, where hidden keys are never stored.
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // The comparisons run in sequence, and the first one whose name matches and whose base
            // entry exists decides the result. A name match without a stored entry falls through
            // all later checks and ends at false.
            if (0 == _comparer.Compare(key, "Batch Size") && base.Remove(key))
            {
                _BatchSize = 0;
                return true;
            }
            if (0 == _comparer.Compare(key, "Browsable Schemas") && base.Remove(key))
            {
                _BrowsableSchemas = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Database") && base.Remove(key))
            {
                _Database = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Database Location") && base.Remove(key))
            {
                _DatabaseLocation = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Default Domain") && base.Remove(key))
            {
                _DefaultDomain = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Enable Foreign Key Detection") && base.Remove(key))
            {
                _EnableForeignKeyDetection = false;
                return true;
            }
            if (0 == _comparer.Compare(key, "Firewall Password") && base.Remove(key))
            {
                _FirewallPassword = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Firewall Port") && base.Remove(key))
            {
                _FirewallPort = 0;
                return true;
            }
            if (0 == _comparer.Compare(key, "Firewall Server") && base.Remove(key))
            {
                _FirewallServer = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Firewall Type") && base.Remove(key))
            {
                _FirewallType = "NONE";
                return true;
            }
            if (0 == _comparer.Compare(key, "Firewall User") && base.Remove(key))
            {
                _FirewallUser = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Include Dual Table") && base.Remove(key))
            {
                _IncludeDualTable = false;
                return true;
            }
            if (0 == _comparer.Compare(key, "Limit Key Size") && base.Remove(key))
            {
                _LimitKeySize = 255;
                return true;
            }
            if (0 == _comparer.Compare(key, "Location") && base.Remove(key))
            {
                _Location = "%APPDATA%\\EvdeFen\\Btrieve Data Provider\\Schema";
                return true;
            }
            if (0 == _comparer.Compare(key, "Logfile") && base.Remove(key))
            {
                _Logfile = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Log Modules") && base.Remove(key))
            {
                _LogModules = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Map Bigint To Varchar") && base.Remove(key))
            {
                _MapBigintToVarchar = false;
                return true;
            }
            if (0 == _comparer.Compare(key, "Map To Int") && base.Remove(key))
            {
                _MapToInt = false;
                return true;
            }
            if (0 == _comparer.Compare(key, "Map To Long Varchar") && base.Remove(key))
            {
                _MapToLongVarchar = "-1";
                return true;
            }
            if (0 == _comparer.Compare(key, "Map To WVarchar") && base.Remove(key))
            {
                _MapToWVarchar = true;
                return true;
            }
            if (0 == _comparer.Compare(key, "Maximum Column Size") && base.Remove(key))
            {
                _MaximumColumnSize = 16000;
                return true;
            }
            if (0 == _comparer.Compare(key, "Max Log File Count") && base.Remove(key))
            {
                _MaxLogFileCount = -1;
                return true;
            }
            if (0 == _comparer.Compare(key, "Max Log File Size") && base.Remove(key))
            {
                _MaxLogFileSize = "100MB";
                return true;
            }
            if (0 == _comparer.Compare(key, "Max Rows") && base.Remove(key))
            {
                _MaxRows = -1;
                return true;
            }
            if (0 == _comparer.Compare(key, "Metadata Version") && base.Remove(key))
            {
                _MetadataVersion = "1";
                return true;
            }
            if (0 == _comparer.Compare(key, "Other") && base.Remove(key))
            {
                _Other = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Password") && base.Remove(key))
            {
                _Password = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Readonly") && base.Remove(key))
            {
                _Readonly = false;
                return true;
            }
            if (0 == _comparer.Compare(key, "RTK") && base.Remove(key))
            {
                _RTK = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Server") && base.Remove(key))
            {
                _Server = "localhost";
                return true;
            }
            if (0 == _comparer.Compare(key, "SQLDBMS Name") && base.Remove(key))
            {
                _SQLDBMSName = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "SSL Client Cert") && base.Remove(key))
            {
                _SSLClientCert = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "SSL Client Cert Password") && base.Remove(key))
            {
                _SSLClientCertPassword = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "SSL Client Cert Subject") && base.Remove(key))
            {
                _SSLClientCertSubject = "*";
                return true;
            }
            if (0 == _comparer.Compare(key, "SSL Client Cert Type") && base.Remove(key))
            {
                _SSLClientCertType = "USER";
                return true;
            }
            if (0 == _comparer.Compare(key, "SSL Server Cert") && base.Remove(key))
            {
                _SSLServerCert = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Tables") && base.Remove(key))
            {
                _Tables = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Timeout") && base.Remove(key))
            {
                _Timeout = 60;
                return true;
            }
            if (0 == _comparer.Compare(key, "Upper Case Identifiers") && base.Remove(key))
            {
                _UpperCaseIdentifiers = false;
                return true;
            }
            if (0 == _comparer.Compare(key, "User") && base.Remove(key))
            {
                _User = "";
                return true;
            }
            if (0 == _comparer.Compare(key, "Verbosity") && base.Remove(key))
            {
                _Verbosity = "1";
                return true;
            }
            if (0 == _comparer.Compare(key, "Views") && base.Remove(key))
            {
                _Views = "";
                return true;
            }
            // Reached for unknown keys and for hidden or _persist_ keys that were not set.
            return false;
        }

        /// <summary>
        /// Answers whether the keyword is supported, not whether it was set: each documented
        /// keyword gives true in compact or display form, case ignored, even on a fresh builder.
        /// Other keys fall back to base.ContainsKey, which only sees the base dictionary; hidden
        /// and _persist_ keys stored by TrySetValue live in UndocumentedProperties, so this
        /// fallback does not report them.
        /// </summary>
        public override bool ContainsKey(string keyword)
        {
            // Only the exact compact spelling and the single-spaced display spelling match. "Batch
            // Size" with two spaces is not normalized here and goes on to the base fallback.
            if (0 == _comparer.Compare(keyword, "BatchSize") ||
                0 == _comparer.Compare(keyword, "Batch Size"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "BrowsableSchemas") ||
                0 == _comparer.Compare(keyword, "Browsable Schemas"))
            {
                return true;
            }
            // Database has no spaced form, so both comparisons use the same text; the same holds
            // for the other single-word keywords below.
            if (0 == _comparer.Compare(keyword, "Database") ||
                0 == _comparer.Compare(keyword, "Database"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "DatabaseLocation") ||
                0 == _comparer.Compare(keyword, "Database Location"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "DefaultDomain") ||
                0 == _comparer.Compare(keyword, "Default Domain"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "EnableForeignKeyDetection") ||
                0 == _comparer.Compare(keyword, "Enable Foreign Key Detection"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "FirewallPassword") ||
                0 == _comparer.Compare(keyword, "Firewall Password"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "FirewallPort") ||
                0 == _comparer.Compare(keyword, "Firewall Port"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "FirewallServer") ||
                0 == _comparer.Compare(keyword, "Firewall Server"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "FirewallType") ||
                0 == _comparer.Compare(keyword, "Firewall Type"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "FirewallUser") ||
                0 == _comparer.Compare(keyword, "Firewall User"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "IncludeDualTable") ||
                0 == _comparer.Compare(keyword, "Include Dual Table"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "LimitKeySize") ||
                0 == _comparer.Compare(keyword, "Limit Key Size"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Location") ||
                0 == _comparer.Compare(keyword, "Location"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Logfile") ||
                0 == _comparer.Compare(keyword, "Logfile"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "LogModules") ||
                0 == _comparer.Compare(keyword, "Log Modules"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MapBigintToVarchar") ||
                0 == _comparer.Compare(keyword, "Map Bigint To Varchar"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MapToInt") ||
                0 == _comparer.Compare(keyword, "Map To Int"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MapToLongVarchar") ||
                0 == _comparer.Compare(keyword, "Map To Long Varchar"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MapToWVarchar") ||
                0 == _comparer.Compare(keyword, "Map To WVarchar"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MaximumColumnSize") ||
                0 == _comparer.Compare(keyword, "Maximum Column Size"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MaxLogFileCount") ||
                0 == _comparer.Compare(keyword, "Max Log File Count"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MaxLogFileSize") ||
                0 == _comparer.Compare(keyword, "Max Log File Size"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MaxRows") ||
                0 == _comparer.Compare(keyword, "Max Rows"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "MetadataVersion") ||
                0 == _comparer.Compare(keyword, "Metadata Version"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Other") ||
                0 == _comparer.Compare(keyword, "Other"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Password") ||
                0 == _comparer.Compare(keyword, "Password"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Readonly") ||
                0 == _comparer.Compare(keyword, "Readonly"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "RTK") ||
                0 == _comparer.Compare(keyword, "RTK"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Server") ||
                0 == _comparer.Compare(keyword, "Server"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "SQLDBMSName") ||
                0 == _comparer.Compare(keyword, "SQLDBMS Name"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "SSLClientCert") ||
                0 == _comparer.Compare(keyword, "SSL Client Cert"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "SSLClientCertPassword") ||
                0 == _comparer.Compare(keyword, "SSL Client Cert Password"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "SSLClientCertSubject") ||
                0 == _comparer.Compare(keyword, "SSL Client Cert Subject"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "SSLClientCertType") ||
                0 == _comparer.Compare(keyword, "SSL Client Cert Type"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "SSLServerCert") ||
                0 == _comparer.Compare(keyword, "SSL Server Cert"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Tables") ||
                0 == _comparer.Compare(keyword, "Tables"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Timeout") ||
                0 == _comparer.Compare(keyword, "Timeout"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "UpperCaseIdentifiers") ||
                0 == _comparer.Compare(keyword, "Upper Case Identifiers"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "User") ||
                0 == _comparer.Compare(keyword, "User"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Verbosity") ||
                0 == _comparer.Compare(keyword, "Verbosity"))
            {
                return true;
            }
            if (0 == _comparer.Compare(keyword, "Views") ||
                0 == _comparer.Compare(keyword, "Views"))
            {
                return true;
            }
            // Entries in the base dictionary come from SetValue, which uses the display names
            // already matched above.
            return base.ContainsKey(keyword);
        }
        /// <summary>
        /// Builds the exception without throwing it. Both indexer accessors throw what it returns,
        /// with the offending keyword in the message.
        /// </summary>
        private Exception InvalidKeyword(string keyword)
        {
            return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
        }
        /// <summary>
        /// Writes the string copy with base[key], the base class indexer, and not this[key]. The
        /// overridden indexer would call TrySetValue, which calls the property setter, which calls
        /// SetValue again, without end.
        /// </summary>
        private void SetValue(string key, object value)
        {
            // The text uses the current culture, so 60 becomes "60" and true becomes "True"; a
            // null value is passed on as null.
            base[key] = value == null ? null : Convert.ToString(value);
        }

        /// <summary>
        /// Maps a key in any case or spacing to its typed value. Whitespace is stripped and the key
        /// lower-cased, then compared with the compact names in turn, then with the hidden list and
        /// the _persist_ prefix. Documented keywords always succeed, even when never set: "Max
        /// Rows" becomes "maxrows" and yields a boxed -1 on a fresh builder. A null key makes
        /// regex.Replace throw ArgumentNullException.
        /// </summary>
        public override bool TryGetValue(string key, out object value)
        {
            // The key parameter is overwritten, so the later list and prefix checks see the
            // normalized form.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // As an out parameter, value must be assigned on every path; a false result leaves it
            // null.
            value = null;
            if (0 == _comparer.Compare(key, "batchsize"))
            {
                // Reads the property, not the base dictionary, so the int comes back typed rather
                // than as text.
                value = BatchSize;
                return true;
            }
            if (0 == _comparer.Compare(key, "browsableschemas"))
            {
                value = BrowsableSchemas;
                return true;
            }
            if (0 == _comparer.Compare(key, "database"))
            {
                value = Database;
                return true;
            }
            if (0 == _comparer.Compare(key, "databaselocation"))
            {
                value = DatabaseLocation;
                return true;
            }
            if (0 == _comparer.Compare(key, "defaultdomain"))
            {
                value = DefaultDomain;
                return true;
            }
            if (0 == _comparer.Compare(key, "enableforeignkeydetection"))
            {
                value = EnableForeignKeyDetection;
                return true;
            }
            if (0 == _comparer.Compare(key, "firewallpassword"))
            {
                value = FirewallPassword;
                return true;
            }
            if (0 == _comparer.Compare(key, "firewallport"))
            {
                value = FirewallPort;
                return true;
            }
            if (0 == _comparer.Compare(key, "firewallserver"))
            {
                value = FirewallServer;
                return true;
            }
            if (0 == _comparer.Compare(key, "firewalltype"))
            {
                value = FirewallType;
                return true;
            }
            if (0 == _comparer.Compare(key, "firewalluser"))
            {
                value = FirewallUser;
                return true;
            }
            if (0 == _comparer.Compare(key, "includedualtable"))
            {
                value = IncludeDualTable;
                return true;
            }
            if (0 == _comparer.Compare(key, "limitkeysize"))
            {
                value = LimitKeySize;
                return true;
            }
            if (0 == _comparer.Compare(key, "location"))
            {
                value = Location;
                return true;
            }
            if (0 == _comparer.Compare(key, "logfile"))
            {
                value = Logfile;
                return true;
            }
            if (0 == _comparer.Compare(key, "logmodules"))
            {
                value = LogModules;
                return true;
            }
            if (0 == _comparer.Compare(key, "mapbiginttovarchar"))
            {
                value = MapBigintToVarchar;
                return true;
            }
            if (0 == _comparer.Compare(key, "maptoint"))
            {
                value = MapToInt;
                return true;
            }
            if (0 == _comparer.Compare(key, "maptolongvarchar"))
            {
                value = MapToLongVarchar;
                return true;
            }
            if (0 == _comparer.Compare(key, "maptowvarchar"))
            {
                value = MapToWVarchar;
                return true;
            }
            if (0 == _comparer.Compare(key, "maximumcolumnsize"))
            {
                value = MaximumColumnSize;
                return true;
            }
            if (0 == _comparer.Compare(key, "maxlogfilecount"))
            {
                value = MaxLogFileCount;
                return true;
            }
            if (0 == _comparer.Compare(key, "maxlogfilesize"))
            {
                value = MaxLogFileSize;
                return true;
            }
            if (0 == _comparer.Compare(key, "maxrows"))
            {
                value = MaxRows;
                return true;
            }
            if (0 == _comparer.Compare(key, "metadataversion"))
            {
                value = MetadataVersion;
                return true;
            }
            if (0 == _comparer.Compare(key, "other"))
            {
                value = Other;
                return true;
            }
            if (0 == _comparer.Compare(key, "password"))
            {
                value = Password;
                return true;
            }
            if (0 == _comparer.Compare(key, "readonly"))
            {
                value = Readonly;
                return true;
            }
            if (0 == _comparer.Compare(key, "rtk"))
            {
                value = RTK;
                return true;
            }
            if (0 == _comparer.Compare(key, "server"))
            {
                value = Server;
                return true;
            }
            if (0 == _comparer.Compare(key, "sqldbmsname"))
            {
                value = SQLDBMSName;
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcert"))
            {
                value = SSLClientCert;
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcertpassword"))
            {
                value = SSLClientCertPassword;
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcertsubject"))
            {
                value = SSLClientCertSubject;
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcerttype"))
            {
                value = SSLClientCertType;
                return true;
            }
            if (0 == _comparer.Compare(key, "sslservercert"))
            {
                value = SSLServerCert;
                return true;
            }
            if (0 == _comparer.Compare(key, "tables"))
            {
                value = Tables;
                return true;
            }
            if (0 == _comparer.Compare(key, "timeout"))
            {
                value = Timeout;
                return true;
            }
            if (0 == _comparer.Compare(key, "uppercaseidentifiers"))
            {
                value = UpperCaseIdentifiers;
                return true;
            }
            if (0 == _comparer.Compare(key, "user"))
            {
                value = User;
                return true;
            }
            if (0 == _comparer.Compare(key, "verbosity"))
            {
                value = Verbosity;
                return true;
            }
            if (0 == _comparer.Compare(key, "views"))
            {
                value = Views;
                return true;
            }
            // Documented names are tested first, so a hidden entry is reached only with a name
            // unlike every compact name above. List.Contains compares case-sensitively, which
            // works because the key was lower-cased earlier.
            if (ProviderUndocumentedPropertyList.Contains(key))
            {
                // A supported hidden keyword that was never set still returns true with null as
                // its value, so the indexer getter yields null instead of throwing.
                value = (UndocumentedProperties.ContainsKey(key)) ? UndocumentedProperties[key] : (object)null;
                return true;
            }
            else if (key.StartsWith("_persist_"))
            {
                // Any key with the prefix counts as supported: "_Persist_Foo" becomes
                // "_persist_foo". An unset one returns true with null.
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                return true;
            }
            // Only keys that are neither documented, on the hidden list nor prefixed reach false,
            // which the indexer turns into an ArgumentException.
            return false;
        }

        /// <summary>
        /// Creates the dictionary on first access, so callers never see null, even straight after
        /// Clear. Keys are in the normalized lower-case form used by TrySetValue and values are
        /// strings. Being internal, it lets other types in the assembly read or change entries
        /// directly, without the key checks in TrySetValue.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties
        {
            get
            {
                if (_undocumentedProperties == null)
                {
                    _undocumentedProperties = new Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }
        }

        private List<string> _providerUndocumentedPropertyList;
        /// <summary>
        /// Cached per instance on first read; each builder ends up holding its own copy of the
        /// list.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList
        {
            get
            {
                if (_providerUndocumentedPropertyList == null)
                {
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }

        /// <summary>
        /// Returns a new list on every call. Entries are lower-case with no spaces, the same form
        /// TryGetValue and TrySetValue produce, so Contains matches them directly; the order here
        /// sets the order of hidden pairs in ConnectionString output.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            return new List<string>(new string[] {
                    "allowloadlocalinfile",
                    "allowlocalinfile",
                    "allownormalizebitasbool",
                    "allowreadonlycolumnsinupdate",
                    "autocache",
                    "booleanasbit",
                    "booleancolumnsize",
                    "cachecommandtimeout",
                    "cacheconnection",
                    "cachedbhaspoolingenabled",
                    "cachedriver",
                    "cachelocation",
                    "cachemetadata",
                    "cacheoptions",
                    "cacheprovider",
                    "cacheschema",
                    "cachestatusconnection",
                    "cachestatusprovider",
                    "cachetolerance",
                    "cachetransactionsize",
                    "charset",
                    "checkpromptmode",
                    "class",
                    "clientculture",
                    "connectionlifetime",
                    "connectonopen",
                    "connecttimeout",
                    "contentbidiformatstr",
                    "convertdatetimetogmt",
                    "culture",
                    "customizeddefaultschemaname",
                    "customizedlog",
                    "datestringformat",
                    "datetimestringformat",
                    "dbtable",
                    "defaultcolumnsize",
                    "defaultdecimalprecision",
                    "defaultdecimalscale",
                    "defaultlongvarcharcolumnsize",
                    "defaulttimestampscale",
                    "directquerylimit",
                    "disabletelemetry",
                    "driver",
                    "driverconfigonly",
                    "emptydatevalue",
                    "enabledscripttypes",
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
                    "jdbcdriverclassname",
                    "jdbcurl",
                    "logprefix",
                    "maxkeycolumnsize",
                    "maxprecision",
                    "maxthreads",
                    "metadatabidiformatstr",
                    "minimumdatetime",
                    "oauthencryptkey",
                    "odadriverclass",
                    "odajndiname",
                    "odapassword",
                    "odapropertyconfigid",
                    "odaurl",
                    "odauser",
                    "oemkey",
                    "offline",
                    "pli",
                    "poolidletimeout",
                    "poolmaxsize",
                    "poolminsize",
                    "poolwaittime",
                    "preferreddateformats",
                    "preloaddatalocation",
                    "prompt",
                    "providerpermissions",
                    "pwd",
                    "query",
                    "querycache",
                    "remarksreporting",
                    "replaceinvaliddateswithnull",
                    "replaceinvalidtypeswithnull",
                    "replicateignoredeletederrors",
                    "replicateinterval",
                    "replicatestartdate",
                    "reportmetadataexceptions",
                    "returncatalog",
                    "returnschema",
                    "returnviewsastables",
                    "schemacacheduration",
                    "selectmethod",
                    "setbigstringtryclob",
                    "sslcert",
                    "supportaccesslinkedmode",
                    "supportnativedatatype",
                    "supportscatalogsintabledefinitions",
                    "supportsschemasintabledefinitions",
                    "testpooledconnection",
                    "throwskeynotfound",
                    "timestringformat",
                    "transactionasbatch",
                    "uid",
                    "url",
                    "usecacheinaccesslinkedmode",
                    "usecolumnlabelascolumnname",
                    "useconnectionpooling",
                    "useinternalsecurityapi",
                    "username",
                    "validatestoredprocedureparameters"
            });
        }

        /// <summary>
        /// Mirrors TryGetValue with the same key normalization. A documented match converts the
        /// value with Convert and assigns the property, whose setter updates the field and the base
        /// dictionary; hidden or _persist_ keys are stored as strings in UndocumentedProperties
        /// only. Conversion failures propagate: Convert.ToInt32("abc") and Convert.ToBoolean("1")
        /// both throw FormatException, while Convert.ToBoolean(1) gives true.
        /// </summary>
        private bool TrySetValue(string key, object value)
        {
            // For example "Firewall Port" becomes "FirewallPort" and then "firewallport".
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            if (0 == _comparer.Compare(key, "batchsize"))
            {
                // Convert.ToInt32(null) returns 0, so a null batch size becomes 0. A number out of
                // int range such as "99999999999" throws OverflowException and leaves the field
                // unchanged.
                BatchSize = Convert.ToInt32(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "browsableschemas"))
            {
                // Convert.ToString(null) returns an empty string, so a null value here stores ""
                // rather than removing the keyword.
                BrowsableSchemas = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "database"))
            {
                Database = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "databaselocation"))
            {
                DatabaseLocation = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "defaultdomain"))
            {
                DefaultDomain = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "enableforeignkeydetection"))
            {
                // Convert.ToBoolean accepts "true" and "false" in any case, or a number where
                // nonzero means true; other text such as "yes" throws FormatException.
                EnableForeignKeyDetection = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "firewallpassword"))
            {
                FirewallPassword = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "firewallport"))
            {
                FirewallPort = Convert.ToInt32(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "firewallserver"))
            {
                FirewallServer = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "firewalltype"))
            {
                FirewallType = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "firewalluser"))
            {
                FirewallUser = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "includedualtable"))
            {
                IncludeDualTable = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "limitkeysize"))
            {
                LimitKeySize = Convert.ToInt32(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "location"))
            {
                Location = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "logfile"))
            {
                Logfile = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "logmodules"))
            {
                LogModules = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "mapbiginttovarchar"))
            {
                MapBigintToVarchar = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maptoint"))
            {
                MapToInt = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maptolongvarchar"))
            {
                MapToLongVarchar = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maptowvarchar"))
            {
                MapToWVarchar = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maximumcolumnsize"))
            {
                MaximumColumnSize = Convert.ToInt32(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maxlogfilecount"))
            {
                MaxLogFileCount = Convert.ToInt32(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maxlogfilesize"))
            {
                MaxLogFileSize = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maxrows"))
            {
                MaxRows = Convert.ToInt32(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "metadataversion"))
            {
                MetadataVersion = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "other"))
            {
                Other = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "password"))
            {
                Password = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "readonly"))
            {
                Readonly = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "rtk"))
            {
                RTK = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "server"))
            {
                Server = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "sqldbmsname"))
            {
                SQLDBMSName = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcert"))
            {
                SSLClientCert = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcertpassword"))
            {
                SSLClientCertPassword = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcertsubject"))
            {
                SSLClientCertSubject = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "sslclientcerttype"))
            {
                SSLClientCertType = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "sslservercert"))
            {
                SSLServerCert = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "tables"))
            {
                Tables = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "timeout"))
            {
                Timeout = Convert.ToInt32(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "uppercaseidentifiers"))
            {
                UpperCaseIdentifiers = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "user"))
            {
                User = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "verbosity"))
            {
                Verbosity = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "views"))
            {
                Views = Convert.ToString(value);
                return true;
            }
            // Hidden keys are written only to UndocumentedProperties, never to the base
            // dictionary. That keeps them out of base.ConnectionString, while the getter in this
            // class still emits the ones on the hidden list.
            if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                if (UndocumentedProperties.ContainsKey(key))
                {
                    UndocumentedProperties[key] = Convert.ToString(value);
                }
                else
                {
                    // The value is stored as text, so 5 becomes "5" and null becomes "", and a
                    // later read returns the string, not the original type.
                    UndocumentedProperties.Add(key, Convert.ToString(value));
                }
                // A repeated key replaces its earlier value, so the last assignment wins.
                return true;
            }
            // Unsupported keys return false without changing any state, and the indexer setter
            // turns this into an ArgumentException.
            return false;
        }
    }
}
