/*
 * Keeps a connection's settings in a map with lowercased keys and derives values from it, such as
 * the script folder, the cache connection string, catalog, schema, culture and logging options. rP
 * opens the connection in a fixed order: merge property sources, start logging, load runtime
 * settings, build the script engine, set up the cache, discover catalog and schema, then register
 * the instance; rk and rH close it. Table, view, procedure and column metadata come from local
 * .rsd/.rsb files, profile-embedded scripts and sys_ scripts. That metadata may pass through an
 * optional cache database and through schema caches that every instance shares under its
 * connection key. Every script runs through a, which builds the engine input, handlers and HTTP
 * method header and may filter or page the rows. Between V and LD, every insert, update, delete
 * and level-3 message is also written as a SQL statement to a replication log file.
 */
namespace rjo150g
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Instance fields hold one connection's state. The static fields (syncRoot, tableLocks,
    /// connectionCounter, axv) are shared by every instance in the process and are guarded by
    /// syncRoot.
    /// </summary>
    internal class Te : Ts, Ta
    {
        // Fields
        internal jX D;
        internal jX axe;
        /// <summary>
        /// Set by rI to a jX on a cache.db file under lv.X(). rn fills it with table, view and
        /// procedure metadata, and rI releases and recreates it when that file goes stale.
        /// </summary>
        internal jX axf;
        /// <summary>
        /// Set by rG to a temporary SQLite-provider jX and closed by re. The same failure message
        /// is logged at level 3 on both creation and close.
        /// </summary>
        internal jX S;
        internal Wp axg;
        /// <summary>
        /// Open only between V and LD. Every replication writer returns early while it is null, so
        /// nothing is written outside a change set.
        /// </summary>
        private TextWriter replicationLog;
        internal Tu axi;
        /// <summary>
        /// File name appended to a cache folder by Or and Oq. The constructor sets it to
        /// "cache.db".
        /// </summary>
        private string cacheFileName;
        /// <summary>
        /// Pending next page: set by P(Xaa, ...) and mT, cleared by rr and by P when no further
        /// page token exists. Lm uses it to tell intermediate pages from the last one.
        /// </summary>
        internal vH axm;
        private WZ queryExecutor;
        internal XTo axo;
        /// <summary>
        /// Set true at the end of rP and false in rH. rk runs the disconnect script and rH only
        /// while this is true.
        /// </summary>
        private bool isOpen;
        private int reservedCount;
        private bool isBusy;
        /// <summary>
        /// Set by Or when no cache location was configured and the default from Oq had to be used.
        /// </summary>
        private bool usesDefaultCacheLocation;
        private Xaa lastRowInfo;
        /// <summary>
        /// Result of mB(true), the sorted cache-relevant properties. It keys the shared schema
        /// caches in axv and the Tu lookup in rP, so two connections with the same key share cached
        /// metadata.
        /// </summary>
        private string connectionKey;
        private lF currentPlan;
        /// <summary>
        /// Every key is stored lowercased and with whitespace removed by v. rD replaces the map
        /// with an empty one, so after a close every lookup through w misses.
        /// </summary>
        private XmQ<string, string> properties;
        /// <summary>
        /// Paired with G: Lp stores both, and mC and rb return this list.
        /// </summary>
        private XmT<Xaa> lastResults;
        internal TH r;
        public string G;
        public Tn axw;
        public To axx;
        public TC axy;
        /// <summary>
        /// Row limit for Query-mode calls. -1 disables the check; when a call returns more rows
        /// than this, a sets u to true.
        /// </summary>
        public int ayb;
        public bool u;
        /// <summary>
        /// ayc is the start time that Lm's final log line measures from. It is not assigned in this
        /// class.
        /// </summary>
        public long ayc;
        /// <summary>
        /// Set to Xmy.I() at the start of every call to a. Lm uses it to time a single page.
        /// </summary>
        public long ayd;
        /// <summary>
        /// Running total of rows added by Lm across pages. It starts at 0 and is not reset here.
        /// </summary>
        public long aye;
        public int ayf;
        private string changeSetId;
        private string reservedText;
        /// <summary>
        /// Built once per instance from the ignoretypes property by MapIgnoredType. Entries are
        /// lowercased.
        /// </summary>
        private XmT<string> ignoredTypes;
        /// <summary>
        /// -1 means the maxprecision property has not been read yet. After the first read it is 0
        /// (not set) or the parsed value.
        /// </summary>
        private int maxPrecision;
        private string schemaQueryTemplate;
        private string userConnectionId;
        private string edition;
        /// <summary>
        /// Rebuilt on every call to Z(iZ). Keys are uppercased table aliases; mK looks them up.
        /// </summary>
        private XmQ<string, Ws> queryTables;
        /// <summary>
        /// Rebuilt on every call to Z(iZ). Keys are uppercased parameter names; mm looks them up.
        /// </summary>
        private XmQ<string, pG> queryParameters;
        /// <summary>
        /// Lazily created by OT and cleared in rH, so a reopened connection picks up a changed
        /// schema.
        /// </summary>
        private ly scriptProfile;
        internal We ayn;
        internal TT ayo;
        internal TT ayp;
        internal string ayq;
        internal vs ayr;
        private string logSinkId;
        private bool usesNestedQuery;
        /// <summary>
        /// Parsed from querycache in rP. -1 until then; only a value above 0 makes rP obtain axi.
        /// </summary>
        internal int ayu;
        /// <summary>
        /// Duration handed to the schema cache calls, 3600 unless schemacacheduration overrides it.
        /// With 0, reads and writes also go through the instance cache r, which uses a fixed 7200.
        /// </summary>
        internal int ayv;
        internal bool W;
        private TW logWriter;
        private XFj logListener;
        /// <summary>
        /// Guards the static maps and counter. O(Tk, ...) also holds it for the whole table query,
        /// so table listings are serialized across all connections.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// One lock object per uppercased table name. Entries are never removed, so the map grows
        /// with each distinct name queried.
        /// </summary>
        private static XmQ<string, object> tableLocks = new XmQ<string, object>();
        /// <summary>
        /// Source of the _userconnection ids. The first connection in a process gets "1".
        /// </summary>
        private static long connectionCounter = 1L;
        /// <summary>
        /// Schema caches shared by all instances, keyed by the lowercased connection key.
        /// GetSchemaCache adds entries and ExpireSchemaCaches walks them.
        /// </summary>
        internal static XmQ<string, TH> axv = new XmQ<string, TH>();
        /// <summary>
        /// Property key that b() leaves out of every serialized connection string.
        /// </summary>
        public static string axz = "connectionobject";
        public static string aya = "connectionuid";
        private static XmQ<string, Type> typeMap = null;
        /// <summary>
        /// Digit table that HexLiteral indexes with each 4-bit half of a character code.
        /// </summary>
        private static char[] hexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        // Methods
        public int O()
        {
            int timeout = 15;
            try
            {
                timeout = XvZ.g(this.w("timeout"));
            }
            catch (Exception)
            {
            }
            return timeout;
        }

        /// <summary>
        /// Reads _userconnection once and keeps it. The constructor always sets that property, so
        /// the id exists from the start, and the cached copy survives rD clearing the properties.
        /// </summary>
        private string GetUserConnectionId()
        {
            if (this.userConnectionId == null)
            {
                this.userConnectionId = this.w("_userconnection");
            }
            return this.userConnectionId;
        }

        /// <summary>
        /// Reads UpperCaseIdentifiers (default false). When true, catalog, schema, table, column
        /// and procedure names across this class are uppercased before they are returned.
        /// </summary>
        public bool q()
        {
            return this.I("UpperCaseIdentifiers", false);
        }

        /// <summary>
        /// Decides which properties go into the cache key built by b(true, ...). Without a
        /// CacheKeyProperties setting, every name except schemacacheduration and other counts. With
        /// that setting, the lowercased name must occur anywhere inside it as a substring, so
        /// "user" also matches a list that contains "username".
        /// </summary>
        private bool IsCacheKeyProperty(string name)
        {
            bool result = false;
            string keyProperties = XWi.l.f("CacheKeyProperties");
            if (!Xor.Xk(keyProperties))
            {
                if (keyProperties.IndexOf(name.ToLower()) != -1)
                {
                    result = true;
                }
            }
            else if (!(name.ToLower().Equals("schemacacheduration") || name.ToLower().Equals("other")))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only decimal, double and float columns that have both a scale and a size get a scale;
        /// every other case returns null. A scale larger than the size is clamped to size minus
        /// one: size 10 with scale 12 gives "9", while size 10 with scale 2 keeps "2".
        /// </summary>
        private string AdjustScale(string size, string scale, string dataType)
        {
            string result;
            if (scale != null && !scale.Equals("") && size != null && !size.Equals(""))
            {
                dataType = dataType.ToLower();
                if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float"))
                {
                    try
                    {
                        int scaleValue = XvZ.g(scale);
                        int sizeValue = XvZ.g(size);
                        if (scaleValue > sizeValue)
                        {
                            return Convert.ToString(sizeValue - 1);
                        }
                        result = scale ?? "";
                    }
                    catch (Exception)
                    {
                        // Conversion failures of either value surface as an
                        // InvalidConnectionProperty error rather than a raw parse exception.
                        throw WX.c("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
                    }
                }
                else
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
        /// A string column with no size, or with a size of 0 or less, gets OD() (2000 unless
        /// defaultcolumnsize is set). If maxprecision is above 0, it then replaces the size of
        /// every decimal, double and float column. For example, maxprecision=18 turns a decimal of
        /// size 38 into "18".
        /// </summary>
        private string AdjustColumnSize(string size, string dataType)
        {
            string result = size;
            try
            {
                int sizeValue = 0;
                if (size != null && size.Length > 0)
                {
                    // A non-numeric size makes int.Parse throw; the empty catch below keeps the
                    // size as given.
                    sizeValue = int.Parse(result);
                }
                if (sizeValue <= 0 && Xry.K(dataType, "string"))
                {
                    result = Convert.ToString(this.OD());
                }
            }
            catch (Exception)
            {
            }
            // Lazy one-time read. Setting 0 before parsing means an absent or empty maxprecision
            // is not read again on later columns.
            if (this.maxPrecision == -1)
            {
                string precision = this.w("maxprecision");
                this.maxPrecision = 0;
                if (precision != null && !precision.Equals(""))
                {
                    try
                    {
                        this.maxPrecision = XvZ.g(precision);
                    }
                    catch (Exception)
                    {
                        throw WX.c("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", new object[] { precision });
                    }
                }
            }
            if (this.maxPrecision > 0)
            {
                dataType = dataType.ToLower();
                if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float"))
                {
                    result = Convert.ToString(this.maxPrecision);
                }
            }
            return result;
        }

        /// <summary>
        /// Types listed in ignoretypes are reported as "string". For example,
        /// ignoretypes="Date,Time" makes a "DATE" column a string column. The list is parsed once
        /// per instance, and the comparison is done in lowercase.
        /// </summary>
        private string MapIgnoredType(string dataType)
        {
            string result = dataType;
            if (this.ignoredTypes == null)
            {
                this.ignoredTypes = new XmT<string>();
                string types = this.w("ignoretypes");
                if (types != null && !types.Equals(""))
                {
                    types = types.ToLower();
                    try
                    {
                        string[] parts = Xor.Ap(types, ',');
                        for (int index = 0; index < parts.Length; index++)
                        {
                            this.ignoredTypes.Add(parts[index]);
                        }
                    }
                    catch (Exception)
                    {
                        throw WX.c("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[] { types });
                    }
                }
            }
            // With no ignored types configured, the type passes through unchanged without a
            // lookup.
            if (this.ignoredTypes.C() > 0)
            {
                if (this.ignoredTypes.Contains(dataType.ToLower()))
                {
                    result = "string";
                }
            }
            return result;
        }

        /// <summary>
        /// Get-or-create under syncRoot, so concurrent connections with the same key always share
        /// one TH. Lowercasing the key makes keys that differ only in case share a cache.
        /// </summary>
        private static TH GetSchemaCache(string key)
        {
            string lowerKey = key.ToLower();
            lock (syncRoot)
            {
                TH cache = axv.I(lowerKey);
                if (cache == null)
                {
                    cache = new TH();
                    axv.d(lowerKey, cache);
                }
                return cache;
            }
        }

        /// <summary>
        /// When duration is above 0, each shared cache receives l(duration). The instance cache r
        /// always receives l(7200), because it is the store used when the shared cache duration is
        /// 0.
        /// </summary>
        private void ExpireSchemaCaches(int duration)
        {
            lock (syncRoot)
            {
                if (duration > 0)
                {
                    foreach (string key in axv.j())
                    {
                        axv.I(key).l(duration);
                    }
                }
                this.r.l(7200);
            }
        }

        /// <summary>
        /// A non-zero duration reads the shared cache for this key; a duration of 0 reads the
        /// instance cache r with 7200. Keys are uppercased table names, matching CacheColumns. A
        /// hit is passed through vk.bbz before it is returned and logged at level 5.
        /// </summary>
        private XmT<Xaa> GetCachedColumns(string key, string table, int duration)
        {
            XmT<Xaa> columns = null;
            if (duration != 0)
            {
                columns = GetSchemaCache(key).j(table.ToUpper(), duration);
            }
            else
            {
                columns = this.r.j(table.ToUpper(), 7200);
            }
            if (columns != null)
            {
                columns = vk.bbz(columns);
                this.LL("Retrieved " + columns.C() + " cached columns of the table " + table + ".", 5);
            }
            return columns;
        }

        /// <summary>
        /// Returns null at once for a missing or empty name, so an unpatterned table listing never
        /// hits this cache. Tables are read with d and views with a; any other kind returns null. A
        /// hit is returned as a new Xae built from the cached row.
        /// </summary>
        private Xaa GetCachedTable(string key, string table, Tk kind, int duration)
        {
            if (!(table != null && table.Length > 0))
            {
                return null;
            }
            Xaa cached = null;
            if (kind == Tk.Table)
            {
                if (duration != 0)
                {
                    cached = GetSchemaCache(key).d(table.ToUpper(), duration);
                }
                else
                {
                    cached = this.r.d(table.ToUpper(), 7200);
                }
            }
            else if (kind == Tk.View)
            {
                if (duration != 0)
                {
                    cached = GetSchemaCache(key).a(table, duration);
                }
                else
                {
                    cached = this.r.a(table.ToUpper(), 7200);
                }
            }
            if (cached != null)
            {
                cached = new Xae(XHC.y(((Xae)cached).b(), false));
            }
            return cached;
        }

        /// <summary>
        /// Writes to the shared cache unconditionally. With duration 0 it also writes to r, so the
        /// read rule in GetCachedColumns finds the columns there. Empty column lists and empty
        /// table names are not cached.
        /// </summary>
        private void CacheColumns(string key, string table, XmT<Xaa> columns, int duration)
        {
            if (columns != null && columns.C() != 0 && table != null && table.Length != 0)
            {
                TH cache = GetSchemaCache(key);
                cache.v(table.ToUpper(), columns);
                if (duration == 0)
                {
                    this.r.v(table.ToUpper(), columns);
                }
                this.LL("Caching " + columns.C() + " columns of the table " + table + ".", 5);
            }
        }

        /// <summary>
        /// Mirrors the read paths of GetCachedTable: tables go through H and views through n, into
        /// the shared cache and, when duration is 0, also into r. Other kinds and null rows are
        /// ignored.
        /// </summary>
        private void CacheTable(string key, string table, Xaa row, Tk kind, int duration)
        {
            if (row != null && table.Length != 0)
            {
                TH cache = GetSchemaCache(key);
                if (kind == Tk.Table)
                {
                    cache.H(table.ToUpper(), row);
                    if (duration == 0)
                    {
                        this.r.H(table.ToUpper(), row);
                    }
                }
                else if (kind == Tk.View)
                {
                    cache.n(table.ToUpper(), row);
                    if (duration == 0)
                    {
                        this.r.n(table.ToUpper(), row);
                    }
                }
            }
        }

        /// <summary>
        /// Returns vZ.f only when both the open and close identifier quote settings are a backtick;
        /// every other combination returns vZ.O.
        /// </summary>
        public vZ a()
        {
            string openQuote = XWi.l.f("IdentifierOpenQuote");
            string closeQuote = XWi.l.f("IdentifierCloseQuote");
            vZ quoting;
            if (Xor.AE("`", openQuote) && Xor.AE("`", closeQuote))
            {
                quoting = vZ.f;
            }
            else
            {
                quoting = vZ.O;
            }
            return quoting;
        }

        /// <summary>
        /// The location property after ExpandPath. A missing value becomes "" so callers can join
        /// paths without a null check.
        /// </summary>
        public string P()
        {
            string location = this.w("location");
            location = this.ExpandPath(location);
            return (location == null) ? "" : location;
        }

        /// <summary>
        /// Script folder. When the schema matches "LDAP" through Xry.K, the location itself is
        /// used; otherwise the schema name is joined onto the location with Xor.v. OT uses "LDAP"
        /// as its default profile, and EnsureSchema uses it as the schema fallback.
        /// </summary>
        public string l()
        {
            string schema = this.OI();
            string folder;
            if (Xry.K(schema, "LDAP"))
            {
                folder = this.P();
            }
            else
            {
                folder = Xor.v(this.P(), schema);
            }
            return folder;
        }

        /// <summary>
        /// The logfile property after ExpandPath, or "" when it is absent. GetLogFilePath and mC
        /// use it.
        /// </summary>
        public string s()
        {
            string logFile = this.w("logfile");
            logFile = this.ExpandPath(logFile);
            if (logFile != null)
            {
                return logFile;
            }
            return "";
        }

        /// <summary>
        /// Reads normalizeschema only when the Xor.Xk check does not hold for it; otherwise false.
        /// When true, c and P(table, ...) hide columns whose normalized flag is false.
        /// </summary>
        public bool H()
        {
            bool normalize = false;
            if (!Xor.Xk(this.w("normalizeschema")))
            {
                normalize = Xor.Ak(this.w("normalizeschema"), false);
            }
            return normalize;
        }

        public string b()
        {
            return this.w("PseudoColumns");
        }

        private string ResolveHomePath(string path)
        {
            return null;
        }

        /// <summary>
        /// Only paths that begin with '~' are offered to ResolveHomePath, and a null answer leaves
        /// the path as given.
        /// </summary>
        private string ExpandPath(string path)
        {
            if (path != null && path.Length > 0)
            {
                if (path[0] == '~')
                {
                    string resolved = this.ResolveHomePath(path);
                    if (resolved != null)
                    {
                        path = resolved;
                    }
                }
            }
            return path;
        }

        internal string I()
        {
            string location = this.P();
            if (location != null)
            {
                return location;
            }
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Resolves a relative path in this order: returned unchanged under Xor.Xk or Xor.XD; the
        /// ResolveHomePath result; the current-directory candidate when mustExist is set and Xor.y
        /// holds; that candidate when Xor.Xh holds; otherwise the folder of the executing assembly.
        /// Any exception gives null.
        /// </summary>
        internal string n(string path, bool mustExist)
        {
            try
            {
                if (Xor.Xk(path))
                {
                    return path;
                }
                if (Xor.XD(path))
                {
                    return path;
                }
                string resolved = this.ResolveHomePath(path);
                if (resolved != null)
                {
                    return resolved;
                }
                string candidate = Xor.v(Directory.GetCurrentDirectory(), path);
                if (mustExist && Xor.y(candidate))
                {
                    return candidate;
                }
                if (Xor.Xh(candidate))
                {
                    return candidate;
                }
                return Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds cache options from the explicit properties first. Empty values are skipped, and
        /// ParseBool/ParseInt turn bad values into false/0. EnforcePrimaryKeys falls back to the
        /// XWi.l setting only when the property is absent. The cacheoptions list can then only
        /// switch options on.
        /// </summary>
        private pD GetCacheOptions()
        {
            pD options = new pD();
            string value = this.Os();
            if ((value != null) && (value.Length > 0))
            {
                options.H(this.ParseBool(value));
            }
            value = this.OG();
            if ((value != null) && (value.Length > 0))
            {
                options.f(this.ParseBool(value));
            }
            value = this.OH();
            if ((value != null) && (value.Length > 0))
            {
                options.uu(this.ParseInt(value, 0));
            }
            value = this.Ok();
            if ((value != null) && (value.Length > 0))
            {
                options.uH(this.ParseInt(value, 0));
            }
            value = this.OJ();
            if ((value != null) && (value.Length > 0))
            {
                options.g(this.ParseBool(value));
            }
            else
            {
                value = XWi.l.f("EnforcePrimaryKeys");
                if ((value != null) && (value.Length > 0))
                {
                    options.g(this.ParseBool(value));
                }
            }
            string cacheOptions = this.properties.I("cacheoptions");
            if ((cacheOptions != null) && (cacheOptions.Length > 0))
            {
                // Whitespace is stripped before splitting. For example, "AutoCommit, TEMP" becomes
                // "AutoCommit,TEMP", which calls y(true) and ua(true). Unrecognized names are
                // ignored without an error.
                cacheOptions = Xor.I(cacheOptions, "\\s+", "");
                string[] optionNames = Xry.g(cacheOptions, ",");
                for (int index = 0; index < optionNames.Length; index++)
                {
                    string option = optionNames[index];
                    if (Xry.K(option, "AutoCommit"))
                    {
                        options.y(true);
                    }
                    else if (Xry.K(option, "AutoTruncateStrings"))
                    {
                        options.K(true);
                    }
                    else if (Xry.K(option, "AlterSchema"))
                    {
                        options.X(true);
                    }
                    else if (Xry.K(option, "WithTruncate"))
                    {
                        options.T(true);
                    }
                    else if (Xry.K(option, "DropExisting"))
                    {
                        options.O(true);
                    }
                    else if (Xry.K(option, "EnforcePrimaryKeys"))
                    {
                        // Listing EnforcePrimaryKeys here overrides a false value given in the
                        // enforceprimarykeys property, because this runs after it.
                        options.g(true);
                    }
                    else if (Xry.K(option, "ReplaceInvalidDatesWithNull"))
                    {
                        options.E(true);
                    }
                    else if (Xry.K(option, "StoresUppercaseIdentifiers"))
                    {
                        options.H(true);
                    }
                    else if (Xry.K(option, "StoresLowercaseIdentifiers"))
                    {
                        options.f(true);
                    }
                    else if (Xry.K(option, "ContinueOnError"))
                    {
                        options.Z(true);
                    }
                    else if (Xry.K(option, "TEMP") || Xry.K(option, "TEMPORARY"))
                    {
                        options.ua(true);
                    }
                }
            }
            return options;
        }

        /// <summary>
        /// Same as v; rP and the runtime settings loader set properties through this name.
        /// </summary>
        public void m(string name, string value)
        {
            this.v(name, value);
        }

        /// <summary>
        /// Every property write goes through here. The key is lowercased and its whitespace
        /// removed, so "Max Precision" is stored as "maxprecision". A null value is ignored and
        /// leaves any earlier value. The names given by the CatalogProperty and SchemaProperty
        /// settings are also copied to "catalog" and "schema".
        /// </summary>
        public void v(string name, string value)
        {
            string key = name.ToLower();
            key = Xor.I(key, "\\s+", "");
            if (this.properties == null)
            {
                this.properties = new XmQ<string, string>();
            }
            if (value != null)
            {
                string catalogProperty = XWi.l.f("CatalogProperty");
                string schemaProperty = XWi.l.f("SchemaProperty");
                if (!Xor.Xk(catalogProperty) && Xor.AE(key, catalogProperty))
                {
                    this.properties.d("catalog", value);
                }
                else if (!Xor.Xk(schemaProperty) && Xor.AE(key, schemaProperty))
                {
                    this.properties.d("schema", value);
                }
                this.properties.d(key, value);
                // These checks compare the name as passed, not the normalized key, so only exactly
                // "uid" and "pwd" are copied to "user" and "password".
                if (name.Equals("uid"))
                {
                    this.properties.d("user", value);
                }
                if (name.Equals("pwd"))
                {
                    this.properties.d("password", value);
                }
            }
            // Once rP has built the connection key, later writes (for example from EnsureCatalog)
            // rebuild it, so the cache key always matches the current properties. Before that
            // point, Xor.Xk holds for the key and it is not rebuilt.
            if (!Xor.Xk(this.connectionKey))
            {
                this.connectionKey = this.mB(true);
            }
        }

        /// <summary>
        /// Only lowercases the name; unlike v it does not remove whitespace. Callers must pass the
        /// compact form, such as "maxprecision".
        /// </summary>
        public string w(string name)
        {
            return this.properties.I(name.ToLower());
        }

        /// <summary>
        /// Expands the three nested settings strings in a fixed order: other, applicationsettings,
        /// profilesettings. Each pair goes through g and v, so it is normalized and mirrored like
        /// any directly set property.
        /// </summary>
        public void T()
        {
            if (this.properties.ContainsKey("other"))
            {
                this.g(this.properties.I("other"));
            }
            if (this.properties.ContainsKey("applicationsettings"))
            {
                this.g(this.properties.I("applicationsettings"));
            }
            if (this.properties.ContainsKey("profilesettings"))
            {
                this.g(this.properties.I("profilesettings"));
            }
        }

        /// <summary>
        /// Parses a settings string with lv.H and stores each pair through v. Nested pairs
        /// therefore get the same key normalization and catalog/schema/uid/pwd mirroring.
        /// </summary>
        public void g(string settings)
        {
            Xmn parsed = lv.H(settings);
            Xmr keys = parsed.m();
            while (keys.QB())
            {
                string key = (string)keys.Qh();
                this.v(key, (string)parsed.g(key));
            }
        }

        /// <summary>
        /// Loads the runtimesettings file, if one is named. A missing file raises
        /// ConnectionException. Leading and trailing whitespace is trimmed and each line break
        /// becomes ';', so a file "a=1\r\nb=2\n" becomes "a=1;b=2" and is parsed as two pairs.
        /// </summary>
        public void X()
        {
            string path = this.properties.I("runtimesettings");
            if ((path != null) && (path.Length > 0))
            {
                XmH file = new XmH(path);
                if (!file.v())
                {
                    throw WX.c("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { path });
                }
                string content = Xor.P(path);
                int start = 0;
                while (start < content.Length && char.IsWhiteSpace(content[start]))
                {
                    start++;
                }
                int end = content.Length - 1;
                while (end > start && char.IsWhiteSpace(content[end]))
                {
                    end--;
                }
                // CRLF is reduced to LF before LF becomes ';'. Replacing in the other order would
                // leave stray carriage returns inside values.
                content = Xry.P(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
                Xmn settings = lv.H(content);
                Xmr keys = settings.m();
                while (keys.QB())
                {
                    string key = (string)keys.Qh();
                    this.m(key, (string)settings.g(key));
                }
            }
        }

        /// <summary>
        /// When the HasDynamicProperty setting is on, gives every input declared by sys_connect a
        /// value. Inputs not yet set get their info:default, or "" when it has none. The key is
        /// normalized as in v but written directly, so catalog/schema mirroring does not apply and
        /// existing values are never replaced.
        /// </summary>
        public void Z()
        {
            if (XWi.l.C("HasDynamicProperty"))
            {
                XmT<Xaa> inputs = this.OV();
                using (Xmv<Xaa> rows = inputs.g())
                {
                    while (rows.MoveNext())
                    {
                        Xaa input = rows.Current;
                        string name = input.Qh("info:name");
                        if (name == null)
                        {
                            continue;
                        }
                        name = Xor.I(name.ToLower(), "\\s+", "");
                        if (!this.properties.ContainsKey(name))
                        {
                            string defaultValue = input.Qh("info:default");
                            this.properties.d(name, (defaultValue == null) ? "" : defaultValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs sys_connect in Info mode and keeps only the items whose info:type matches "input".
        /// When the script is neither in the script folder nor in the profile, it returns an empty
        /// list.
        /// </summary>
        public XmT<Xaa> OV()
        {
            XmT<Xaa> inputs = new XmT<Xaa>();
            string scriptFile = "sys_connect.rsd";
            if (Xor.y(Xor.v(this.l(), scriptFile)) || this.OT().E(scriptFile))
            {
                XmT<Xaa> items = this.s("sys_connect", true);
                using (Xmv<Xaa> rows = items.g())
                {
                    while (rows.MoveNext())
                    {
                        Xaa item = rows.Current;
                        string type = item.Qh("info:type");
                        if (type != null && Xry.K(type, "input"))
                        {
                            inputs.Add(item);
                        }
                    }
                }
            }
            return inputs;
        }

        /// <summary>
        /// The cacheprovider property, or the SQLite client class name as the default. Or and rP
        /// compare against that same default string.
        /// </summary>
        public string OO()
        {
            string provider = this.w("cacheprovider");
            if ((provider != null) && (provider.Length > 0))
            {
                return provider;
            }
            return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }

        /// <summary>
        /// Only with the default SQLite provider and no cacheconnection does this build a
        /// connection string; an explicit cacheconnection is returned unchanged. With no
        /// cachelocation, Oq picks a path and it is written back as cachelocation, so later calls
        /// reuse it.
        /// </summary>
        public string Or()
        {
            string connection = this.w("cacheconnection");
            if (Xor.Xk(connection) && this.OO().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower()))
            {
                connection = this.Oa();
                if (Xor.Xk(connection))
                {
                    this.usesDefaultCacheLocation = true;
                    connection = this.Oq();
                    this.v("cachelocation", connection);
                }
                // A folder gets the cache file name appended. For example, cachelocation "C:\data"
                // becomes "data source=file:C:\data\cache.db".
                if (Directory.Exists(connection))
                {
                    connection = connection + @"\" + this.cacheFileName;
                }
                connection = "data source=file:" + connection;
            }
            return connection;
        }

        /// <summary>
        /// Called at the start of rP and Oq. A configured location whose Xor.Xb folder fails the
        /// Xor.y check stops the open with ConnectionException.
        /// </summary>
        private void CheckLocation()
        {
            string location = this.P();
            if (!Xor.Xk(location))
            {
                string folder = Xor.Xb(location);
                if (!Xor.y(folder))
                {
                    throw WX.c("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { location });
                }
            }
        }

        /// <summary>
        /// Default cache database path. When the location has a folder, the cache file goes there.
        /// Otherwise it tries "&lt;assembly name&gt;.db" next to the program, for example "Foo.db".
        /// If that file cannot be opened for read/write, or the assembly is in the GAC, it falls
        /// back to a fixed subfolder of the ApplicationData folder; if even that fails it returns
        /// "".
        /// </summary>
        internal string Oq()
        {
            this.CheckLocation();
            string cachePath = "";
            string location = this.P();
            string folder = Xor.Xb(location);
            string result;
            if (!Xor.Xk(folder))
            {
                result = Xor.v(folder, this.cacheFileName);
            }
            else
            {
                string fileName = "cache.db";
                bool writable = false;
                FileStream probe = null;
                bool fileCreated = false;
                try
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    fileName = assembly.GetName().Name + ".db";
                    // Assemblies loaded from the GAC skip the probe, leaving writable false and
                    // sending the path to the ApplicationData fallback.
                    if (!assembly.GlobalAssemblyCache)
                    {
                        cachePath = this.n(fileName, true);
                        // Records whether the probe itself created the file, so the finally block
                        // deletes only a file it made and never an existing cache.
                        fileCreated = !File.Exists(cachePath);
                        probe = File.Open(cachePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        writable = true;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (probe != null)
                    {
                        probe.Close();
                        try
                        {
                            if (fileCreated)
                            {
                                File.Delete(cachePath);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                if (!writable)
                {
                    try
                    {
                        string appFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
                        cachePath = Path.Combine(appFolder, fileName);
                        if (!Directory.Exists(appFolder))
                        {
                            Directory.CreateDirectory(appFolder);
                        }
                    }
                    catch (Exception)
                    {
                        cachePath = "";
                    }
                }
                result = cachePath;
            }
            return result;
        }

        public string Oa()
        {
            string location = this.w("cachelocation");
            location = this.ExpandPath(location);
            return location;
        }

        /// <summary>
        /// Any exception from XvZ.a yields false, so bad or missing boolean values count as off.
        /// </summary>
        private bool ParseBool(string value)
        {
            bool result = false;
            try
            {
                result = XvZ.a(value);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Any parse failure returns the given default; GetCacheOptions passes 0.
        /// </summary>
        private int ParseInt(string value, int defaultValue)
        {
            int result = defaultValue;
            try
            {
                result = int.Parse(value);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Reads cachemetadata, default false. When true, the table, view, procedure and column
        /// listings read and store sys_ script rows in the cache database.
        /// </summary>
        public bool OP()
        {
            return this.I("cachemetadata", false);
        }

        public bool OF()
        {
            try
            {
                this.I("replaceinvaliddateswithnull", false);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Defaults to true; only an explicit enablemultiplesyncs value can turn it off.
        /// </summary>
        public bool Ol()
        {
            string value = this.w("enablemultiplesyncs");
            bool enabled = true;
            if ((value != null) && (value.Length > 0))
            {
                enabled = this.ParseBool(value);
            }
            return enabled;
        }

        public string Os()
        {
            return this.properties.I("storesuppercaseidentifiers");
        }

        public string OG()
        {
            return this.properties.I("storeslowercaseidentifiers");
        }

        public string OJ()
        {
            return this.properties.I("enforceprimarykeys");
        }

        public string OH()
        {
            return this.properties.I("cachetransactionsize");
        }

        public string Ok()
        {
            return this.properties.I("cachecommandtimeout");
        }

        /// <summary>
        /// The defaultcolumnsize property, or "2000" when it is absent or empty, converted by lv.U.
        /// AdjustColumnSize gives this size to string columns with no size.
        /// </summary>
        public int OD()
        {
            string value = this.properties.I("defaultcolumnsize");
            if (!((value != null) && (value.Length > 0)))
            {
                value = "2000";
            }
            return lv.U(value);
        }

        /// <summary>
        /// Reads offline through ParseBool. When true, mv does not run sys_tablecolumns and relies
        /// only on cached rows.
        /// </summary>
        public bool Oe()
        {
            return this.ParseBool(this.w("offline"));
        }

        /// <summary>
        /// Default-mode column metadata for the table, the same as mE.
        /// </summary>
        internal XmT<Xaa> X(string table)
        {
            return this.mE(table);
        }

        /// <summary>
        /// Reads the catalog under the name given by the CatalogProperty setting, or under
        /// "catalog" when that setting fails the Xor.Xk check. It returns "" instead of an empty
        /// value and uppercases it when q() is true.
        /// </summary>
        public string Ob()
        {
            string catalog;
            string catalogProperty = XWi.l.f("CatalogProperty");
            if (Xor.Xk(catalogProperty))
            {
                catalog = this.w("catalog");
            }
            else
            {
                catalog = this.w(catalogProperty);
            }
            if (Xor.Xk(catalog))
            {
                catalog = "";
            }
            if (this.q())
            {
                catalog = catalog.ToUpper();
            }
            return catalog;
        }

        /// <summary>
        /// The multi-schema name wins when it is non-empty. Otherwise the schema is read as the
        /// catalog is in Ob: the SchemaProperty name or "schema", "" when empty, uppercased when
        /// q() is true.
        /// </summary>
        public string OI()
        {
            string schema = this.GetMultiSchemaName();
            if (!((schema != null) && (schema.Length > 0)))
            {
                string schemaProperty = XWi.l.f("SchemaProperty");
                if (Xor.Xk(schemaProperty))
                {
                    schema = this.w("schema");
                }
                else
                {
                    schema = this.w(schemaProperty);
                }
            }
            if (Xor.Xk(schema))
            {
                schema = "";
            }
            if (this.q())
            {
                schema = schema.ToUpper();
            }
            return schema;
        }

        /// <summary>
        /// Returns "" unless the AllowMultipleSchemas setting is on. Then the schema property is
        /// used, falling back to the profile property when the schema is empty.
        /// </summary>
        private string GetMultiSchemaName()
        {
            if (!XWi.l.C("AllowMultipleSchemas"))
            {
                return "";
            }
            string schema = this.w("schema");
            if (!((schema != null) && (schema.Length > 0)))
            {
                schema = this.w("profile");
            }
            return schema;
        }

        /// <summary>
        /// Created once from the schema name, with "LDAP" when the Xor.Xk check holds for that
        /// name. rH clears it so the next open builds it again.
        /// </summary>
        public ly OT()
        {
            if (this.scriptProfile == null)
            {
                string name = this.OI();
                if (Xor.Xk(name))
                {
                    name = "LDAP";
                }
                this.scriptProfile = ly.j(name);
            }
            return this.scriptProfile;
        }

        /// <summary>
        /// The verbosity property read by Xor.AX with 1 as default. An absent or empty value, or an
        /// XHa from the conversion, also gives 1. LL compares message levels against this value.
        /// </summary>
        public int OX()
        {
            int verbosity = 1;
            try
            {
                string value = this.w("verbosity");
                if (!(value == null || value.Equals("")))
                {
                    verbosity = Xor.AX(this.w("verbosity"), 1);
                }
            }
            catch (XHa)
            {
                verbosity = 1;
            }
            return verbosity;
        }

        public string OM()
        {
            return this.w("maxlogfilesize");
        }

        public Te() : this(null)
        {
        }

        /// <summary>
        /// Gives every field its starting value: the cache file "cache.db", the schema cache
        /// duration 3600, row limit -1, maxPrecision -1 (not yet read) and empty maps. The last
        /// steps store a fresh process-wide connection id as _userconnection and keep h as the
        /// edition shown in ra's log lines.
        /// </summary>
        public Te(string h)
        {
            this.D = null;
            this.axe = null;
            this.axf = null;
            this.S = null;
            this.axg = null;
            this.replicationLog = null;
            this.Y = null;
            this.axi = null;
            this.cacheFileName = "cache.db";
            this.axm = null;
            this.queryExecutor = null;
            this.isOpen = false;
            this.reservedCount = 0;
            this.isBusy = false;
            this.usesDefaultCacheLocation = false;
            this.lastRowInfo = null;
            this.connectionKey = "";
            this.currentPlan = null;
            this.properties = new XmQ<string, string>();
            this.lastResults = null;
            this.r = new TH();
            this.G = null;
            this.ayb = -1;
            this.u = false;
            this.aye = 0;
            this.ayf = 2;
            this.changeSetId = "";
            this.reservedText = null;
            this.ignoredTypes = null;
            this.maxPrecision = -1;
            this.schemaQueryTemplate = null;
            this.userConnectionId = null;
            this.edition = null;
            this.queryTables = new XmQ<string, Ws>();
            this.queryParameters = new XmQ<string, pG>();
            this.ayn = null;
            this.ayo = TT.azi;
            this.ayp = TT.azh;
            this.ayq = TQ.X();
            this.ayr = null;
            this.logSinkId = null;
            this.usesNestedQuery = false;
            this.ayu = -1;
            this.ayv = 3600;
            this.W = false;
            this.logWriter = null;
            this.logListener = null;
            // Goes through m, so the id is stored under the normalized key that
            // GetUserConnectionId and rP read.
            this.m("_userconnection", this.NextConnectionId());
            this.edition = h;
        }

        /// <summary>
        /// Reading and incrementing under syncRoot gives concurrent constructors distinct ids: the
        /// first call returns "1", the next "2", and so on.
        /// </summary>
        private string NextConnectionId()
        {
            string id = "";
            lock (syncRoot)
            {
                long current = connectionCounter;
                connectionCounter = current + 1;
                id = Convert.ToString(current);
            }
            return id;
        }

        /// <summary>
        /// Returns one lock object per uppercased table name, so "Users" and "USERS" serialize on
        /// the same lock in l(table, ...). Creation happens under syncRoot so two threads never get
        /// different objects for one name.
        /// </summary>
        private object GetTableLock(string table)
        {
            lock (syncRoot)
            {
                string key = table.ToUpper();
                object tableLock;
                if (tableLocks.ContainsKey(key))
                {
                    tableLock = tableLocks.I(key);
                }
                else
                {
                    tableLock = new object();
                    tableLocks.d(key, tableLock);
                }
                return tableLock;
            }
        }

        /// <summary>
        /// Column metadata from the table's .rsd script, using the PseudoColumns property as the
        /// pseudo-column filter.
        /// </summary>
        public XmT<Xaa> v(string table)
        {
            return this.q(table, this.b());
        }

        /// <summary>
        /// Reads the script's info items (s with isRsd true) and converts them to column rows with
        /// c.
        /// </summary>
        public XmT<Xaa> q(string table, string pseudoColumns)
        {
            XmT<Xaa> items = this.s(table, true);
            return this.c(table, items, pseudoColumns);
        }

        /// <summary>
        /// Turns script info items into column rows. Only OUTPUT and DATA items are kept, plus
        /// INPUT items that vk.R accepts for the pseudo-column list. Hidden columns are dropped;
        /// ordinals count only the kept columns. When more than one key column exists, every key
        /// column is marked IsUnique false.
        /// </summary>
        public XmT<Xaa> c(string table, XmT<Xaa> items, string pseudoColumns)
        {
            XmT<vX> pseudo = vk.E(pseudoColumns, table);
            XmT<Xaa> columns = new XmT<Xaa>();
            XmT<Xaa> keys = new XmT<Xaa>();
            int ordinal = 0;
            bool normalize = this.H();
            for (int index = 0; index < items.C(); index++)
            {
                string isList = "false";
                Xaa item = items.d(index);
                // Every item must carry info:type, because ToUpper on a missing value throws.
                string type = item.Qh("info:type").ToUpper();
                if (!(type.Equals("OUTPUT") || type.Equals("DATA")))
                {
                    if (!(type.Equals("INPUT") && vk.R(pseudo, item)))
                    {
                        continue;
                    }
                }
                string name = item.Qh("info:name");
                // Wildcard names such as "*" are skipped unless the caller passed exactly "*=*",
                // as mL does to see every input.
                if (name.Contains("*") && !"*=*".Equals(pseudoColumns))
                {
                    continue;
                }
                // A trailing '#' marks a list column. For example, "Tags#" becomes column "Tags"
                // with islist "true".
                if (name.EndsWith("#"))
                {
                    name = Xry.P(name, 0, name.Length - 1);
                    isList = "true";
                }
                string dataType = item.Qh("info:datatype");
                if ((dataType == null) || dataType.Equals(""))
                {
                    dataType = "string";
                }
                dataType = this.MapIgnoredType(dataType);
                bool isKey = Xor.Ak(item.Qh("info:iskey"), false);
                bool isReadOnly = Xor.Ak(item.Qh("info:isreadonly"), false);
                string isNullable = item.Qh("info:isnullable");
                string description = item.Qh("info:description");
                if ((description == null) || (description.Length <= 0))
                {
                    description = name;
                }
                string columnProperties = item.Qh("info:properties");
                string columnSize = item.Qh("info:columnsize");
                // Size must be adjusted before scale, because AdjustScale clamps the scale against
                // the adjusted size.
                columnSize = this.AdjustColumnSize(columnSize, dataType);
                string scale = item.Qh("info:scale");
                scale = this.AdjustScale(columnSize, scale, dataType);
                string ownedByDb = item.Qh("IsOwnedByDB");
                bool hidden = Xor.Ak(item.Qh("IsHidden"), false);
                // With normalizeschema on, a column is hidden only when info:normalized fails the
                // Xor.Xk check and Xor.Ak(normalized, true) returns false. A missing flag keeps
                // the column.
                if (!hidden && normalize)
                {
                    string normalized = item.Qh("info:normalized");
                    if (!(Xor.Xk(normalized) || Xor.Ak(normalized, true)))
                    {
                        hidden = true;
                    }
                }
                if (hidden)
                {
                    continue;
                }
                // This uppercases the table parameter itself, so every later column row in this
                // loop also carries the uppercased table name.
                if (this.q())
                {
                    table = table.ToUpper();
                    name = name.ToUpper();
                }
                Xaa column = vk.g(this.Ob(), this.OI(), table, name, columnSize, ordinal++, dataType, isKey, isReadOnly, isNullable, description, columnProperties, scale, false, ownedByDb, hidden);
                column.Wk("islist", isList);
                column.Wk("info:type", type);
                if (isKey)
                {
                    keys.Add(column);
                }
                string other = item.Qh("info:other");
                if (other != null)
                {
                    column.Wk("other", other);
                }
                string alias = item.Qh("info:alias");
                if (alias != null)
                {
                    column.Wk("alias", alias);
                }
                string required = item.Qh("info:required");
                if (required != null)
                {
                    column.Wk("required", required);
                }
                string references = item.Qh("info:references");
                if (references != null)
                {
                    column.Wk("references", references);
                }
                // Copies every "other:"-prefixed attribute of the item onto the column unchanged.
                string[] otherNames = item.QN("other:*");
                for (int otherIndex = 0; otherIndex < otherNames.Length; otherIndex++)
                {
                    column.Wk(otherNames[otherIndex], item.Qh(otherNames[otherIndex]));
                }
                columns.Add(column);
            }
            // Several key columns form a composite key, so none of them alone may be reported as
            // unique.
            if (keys.C() > 1)
            {
                using (Xmv<Xaa> keyRows = keys.g())
                {
                    while (keyRows.MoveNext())
                    {
                        keyRows.Current.Wk("IsUnique", "false");
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Stored procedure rows from local and embedded scripts, with no name filter.
        /// </summary>
        public XmT<Xaa> Oc()
        {
            return this.mQ(Tk.StoredProcedure);
        }

        public XmT<Xaa> s(string name, bool isRsd)
        {
            Xmn input = new Xmn();
            input.g("@info", "1");
            string path = this.f(name, isRsd);
            return this.y(path, input, 1, Ty.Info);
        }

        /// <summary>
        /// Same info request as s, but for a path the caller has already resolved.
        /// </summary>
        public XmT<Xaa> C(string path)
        {
            Xmn input = new Xmn();
            input.g("@info", "1");
            return this.y(path, input, 1, Ty.Info);
        }

        /// <summary>
        /// usesDataScript is a one-element array used as an out flag. When the table has no .rsd in
        /// the script folder or profile, isRsd is set and vk.U holds, it returns sys_data.rsd and
        /// sets the flag to true. Otherwise it returns the path from f and sets the flag to false.
        /// </summary>
        public string O(string name, bool isRsd, bool[] usesDataScript)
        {
            string fileName = name + ".rsd";
            string path = Xor.v(this.l(), fileName);
            bool exists = new XmH(path).v() || this.OT().E(fileName);
            string result;
            if (!exists && isRsd && vk.U(this.l(), this.OT()))
            {
                usesDataScript[0] = true;
                result = Xor.v(this.l(), "sys_data.rsd");
            }
            else
            {
                usesDataScript[0] = false;
                result = this.f(name, isRsd);
            }
            return result;
        }

        public iZ T(iZ query)
        {
            if (query.bdd == null && Xor.Z(query.b()))
            {
                query = iZ.w(query.b());
            }
            bool hasSelect = query.q() != null;
            if (hasSelect && query.q().I != null)
            {
                query = iZ.w(query.bH());
                if (query.bdd == null)
                {
                    if (query.n() != null)
                    {
                        throw query.n();
                    }
                    throw new XHa("SQLParser", "The query could not be processed.");
                }
            }
            return query;
        }

        /// <summary>
        /// Rebuilds the alias and parameter maps for one query, so it must run again for each new
        /// query. The items come from q(), or from y().P when q() is absent. Column metadata for
        /// the table is fetched once, in Raw mode and only when needed, and shared by every iQ
        /// entry. The where clause then receives ayn.
        /// </summary>
        public void Z(iZ query)
        {
            this.queryTables.Clear();
            this.queryParameters.Clear();
            XmT<iH> items = null;
            string table = "";
            if (query.q() != null)
            {
                items = query.q().bcq;
                table = query.q().e;
            }
            else if (!(query.y() == null || query.y().P == null))
            {
                items = query.y().P.bcq;
                table = query.y().P.e;
            }
            if (items != null)
            {
                XmT<Xaa> columns = null;
                using (Xmv<iH> entries = items.g())
                {
                    while (entries.MoveNext())
                    {
                        iH entry = entries.Current;
                        if (entry is iQ)
                        {
                            // Column metadata is loaded only for the first iQ entry and only when
                            // the Xor.Xk check on the table name fails. Later entries reuse the
                            // same list.
                            if (!(columns != null || Xor.Xk(table)))
                            {
                                columns = this.Lc(table, WZ.jr.Raw);
                            }
                            this.queryTables.d(entry.L.ToUpper(), Ws.d((iQ)entry, this.ayn, table, columns));
                        }
                        else if (entry.q == ia.Parameter)
                        {
                            this.queryParameters.d(entry.L.ToUpper(), entry.u);
                        }
                    }
                }
            }
            if (!(query.q() == null || query.q().x == null))
            {
                query.q().x.xr(this.ayn);
            }
        }

        /// <summary>
        /// Case-insensitive lookup through the uppercased alias; returns null when no such alias
        /// was registered by Z(iZ).
        /// </summary>
        public Ws mK(string name)
        {
            string key = name.ToUpper();
            if (this.queryTables.ContainsKey(key))
            {
                return this.queryTables.I(key);
            }
            return null;
        }

        /// <summary>
        /// Case-insensitive lookup through the uppercased parameter name; returns null when the
        /// query had no such parameter.
        /// </summary>
        public pG mm(string name)
        {
            string key = name.ToUpper();
            if (this.queryParameters.ContainsKey(key))
            {
                return this.queryParameters.I(key);
            }
            return null;
        }

        /// <summary>
        /// A name that already contains a dot is taken as a file name. Otherwise the extension is
        /// added: "Users" with isRsd gives "&lt;folder&gt;/Users.rsd", without it
        /// "&lt;folder&gt;/Users.rsb".
        /// </summary>
        public string f(string name, bool isRsd)
        {
            if (name.IndexOf('.') >= 0)
            {
                return Te.d(this.l(), name);
            }
            return Te.d(this.l(), name) + (isRsd ? ".rsd" : ".rsb");
        }

        /// <summary>
        /// Joins with '/' after removing one trailing "/" and one trailing "db.rsc" from the
        /// folder. For example, ("scripts/", "Users.rsd") gives "scripts/Users.rsd". A name that
        /// starts with "/" is appended directly, and when Xor.Xk holds for the folder, the name is
        /// returned alone.
        /// </summary>
        public static string d(string folder, string name)
        {
            if (folder.EndsWith("/"))
            {
                folder = Xry.P(folder, 0, folder.Length - 1);
            }
            if (folder.EndsWith("db.rsc"))
            {
                folder = Xry.P(folder, 0, folder.Length - "db.rsc".Length);
            }
            string result;
            if (name.StartsWith("/"))
            {
                result = folder + name;
            }
            else if (!Xor.Xk(folder))
            {
                result = folder + "/" + name;
            }
            else
            {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Picks the folder for the script engine: the location's folder when it holds *.dll files,
        /// else its bin subfolder when that exists and holds them, else null. Errors leave null,
        /// and the engine is created either way.
        /// </summary>
        internal void Ou()
        {
            string scriptFolder = null;
            try
            {
                string folder = Xor.Xb(this.P());
                if (!Xor.Xk(folder))
                {
                    string binFolder = Xor.v(folder, "bin");
                    if (Xor.j(folder, "*.dll").Length != 0)
                    {
                        scriptFolder = folder;
                    }
                    else if (Xor.Xh(binFolder) && Xor.j(binFolder, "*.dll").Length != 0)
                    {
                        scriptFolder = binFolder;
                    }
                }
            }
            catch (Exception)
            {
            }
            this.axo = new XTo(null, scriptFolder, CreateScriptContext());
        }

        /// <summary>
        /// Starts a change set only when replicationlogfolder is set. The id is the local time to
        /// the millisecond, for example 2024_01_31_13_05_09_123. Statements are appended to
        /// "&lt;id&gt;.log.tmp", so an unfinished set never carries the final .log name.
        /// </summary>
        public void V(string h, vF i, bool p)
        {
            if (!this.IsReplicationLogEnabled())
            {
                return;
            }
            this.changeSetId = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
            string folder = this.E("replicationlogfolder", "");
            new XmH(folder).I();
            string path = Xor.v(folder, this.changeSetId + ".log.tmp");
            try
            {
                this.replicationLog = new StreamWriter(path, true);
            }
            catch (Exception exception)
            {
                // Failure to open the file is raised as an XHa named fireBeginChangeSet, so the
                // caller sees the change set fail to start.
                throw new XHa("fireBeginChangeSet", Xor.Ek(exception));
            }
        }

        /// <summary>
        /// Ends the change set opened by V on this instance. It depends on changeSetId from that
        /// call to rebuild both file names. A commit renames the temp file to ".log"; otherwise
        /// Xor.Xa receives the temp path. Errors are logged at level 0 and not thrown, and the
        /// writer is always cleared.
        /// </summary>
        public void LD(string h, bool commit)
        {
            if (!this.IsReplicationLogEnabled())
            {
                return;
            }
            if (this.replicationLog == null)
            {
                return;
            }
            try
            {
                this.replicationLog.Close();
                string tempPath = Xor.v(this.E("replicationlogfolder", ""), this.changeSetId + ".log.tmp");
                string finalPath = Xor.v(this.E("replicationlogfolder", ""), this.changeSetId + ".log");
                if (commit)
                {
                    File.Move(tempPath, finalPath);
                }
                else
                {
                    Xor.Xa(tempPath);
                }
            }
            catch (Exception exception)
            {
                this.LL("FireEndChangeSet: " + Xor.Ek(exception), 0);
            }
            finally
            {
                this.replicationLog = null;
            }
        }

        /// <summary>
        /// Inserts are logged the same way as updates, as INSERT OR REPLACE.
        /// </summary>
        public void Lx(string table, lD row)
        {
            this.WriteUpsert(table, row);
        }

        public void LW(string table, lD row)
        {
            this.WriteUpsert(table, row);
        }

        /// <summary>
        /// Builds one INSERT OR REPLACE statement from the row's schema table. Column names and
        /// values are added in the same order, each value passed through FormatSqlValue with the
        /// type from lv.b. The statement ends with ';' and Xor.ccl.
        /// </summary>
        private void WriteUpsert(string table, lD row)
        {
            if (!this.IsReplicationLogEnabled())
            {
                return;
            }
            if (this.replicationLog == null)
            {
                return;
            }
            Xra columnList = new Xra();
            Xra valueList = new Xra();
            DataTable schema = row.We();
            for (int index = 0; index < schema.Rows.Count; index++)
            {
                if (index > 0)
                {
                    valueList.pW(",");
                    columnList.pW(",");
                }
                DataRow column = schema.Rows[index];
                columnList.pW(column["ColumnName"] as string);
                valueList.pW(this.FormatSqlValue(row.xY(index), lv.b(column["SystemDataType"] as Type)));
            }
            try
            {
                this.replicationLog.Write("INSERT OR REPLACE INTO [" + table + "] (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ");" + Xor.ccl);
            }
            catch (Exception exception)
            {
                throw new XHa("fireInsertOrUpdate", Xor.Ek(exception));
            }
        }

        /// <summary>
        /// Logs a delete that uses only the first column of the row's schema as the key, for
        /// example "DELETE FROM [T] WHERE Id=5;".
        /// </summary>
        public void Li(string table, lD row)
        {
            if (!this.IsReplicationLogEnabled())
            {
                return;
            }
            if (this.replicationLog == null)
            {
                return;
            }
            DataRow column = row.We().Rows[0];
            string columnName = column["ColumnName"] as string;
            string value = this.FormatSqlValue(row.xY(0), lv.b(column["SystemDataType"] as Type));
            try
            {
                this.replicationLog.Write("DELETE FROM [" + table + "] WHERE " + columnName + "=" + value + ";" + Xor.ccl);
            }
            catch (Exception exception)
            {
                throw new XHa("fireDelete", Xor.Ek(exception));
            }
        }

        /// <summary>
        /// Only level-3 messages are copied to the replication log, and each is written as a
        /// statement terminated by ';'.
        /// </summary>
        public void LQ(int level, string message)
        {
            if (level != 3 || this.replicationLog == null || !this.IsReplicationLogEnabled())
            {
                return;
            }
            try
            {
                this.replicationLog.Write(message + ";" + Xor.ccl);
            }
            catch (Exception exception)
            {
                throw new XHa("fireInfo", Xor.Ek(exception));
            }
        }

        /// <summary>
        /// Converts a value to its SQL literal. null becomes NULL, and text that is "NULL" or
        /// passes Xor.Xk is written unchanged. A missing type counts as string. Booleans become
        /// 1/0; datetimes are normalized by XoH.O and then quoted, and strings are quoted. Every
        /// other type is written with ToString unquoted, so 5 stays 5.
        /// </summary>
        private string FormatSqlValue(object value, string dataType)
        {
            string text = "";
            if (value == null)
            {
                text = "NULL";
            }
            else
            {
                text = value.ToString();
            }
            if (!(Xor.Xk(text) || Xry.K(text, "NULL")))
            {
                if (Xor.Xk(dataType))
                {
                    dataType = "string";
                }
                else
                {
                    dataType = dataType.ToLower();
                }
                if (dataType.Equals("boolean"))
                {
                    if (text.ToLower().Equals("true"))
                    {
                        text = "1";
                    }
                    else if (text.ToLower().Equals("false"))
                    {
                        text = "0";
                    }
                }
                else if (dataType.Equals("datetime"))
                {
                    try
                    {
                        bool isUtc = false;
                        // A trailing 'Z' marks the text as UTC for the conversion. For example,
                        // "2024-01-31T10:00:00Z" is parsed with isUtc true.
                        if (text.EndsWith("Z"))
                        {
                            isUtc = true;
                        }
                        text = this.QuoteSqlString(XoH.O(text, isUtc, true).ud(""));
                    }
                    catch (Exception exception)
                    {
                        throw new XHa("normalizeValue", Xor.Ek(exception));
                    }
                }
                else if (dataType.Equals("string"))
                {
                    text = this.QuoteSqlString(text);
                }
            }
            return text;
        }

        /// <summary>
        /// Builds a quoted SQL string in which tab, LF, CR, single quote and semicolon never appear
        /// literally. Each of them is emitted as a hex literal outside the quotes and joined with
        /// "||". Tracing "O'Neil" gives 'O' || x'27' || 'Neil'.
        /// </summary>
        private string QuoteSqlString(string value)
        {
            string concat = "||";
            string result = "";
            bool inQuotes = false;
            for (int index = 0; index < value.Length; index++)
            {
                char ch = value[index];
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case '\'':
                    case ';':
                        if (inQuotes)
                        {
                            result = result + "' ";
                            inQuotes = false;
                        }
                        // "||" is added only between parts, so a value that starts with a special
                        // character does not start with a dangling operator.
                        if (result.Length > 0)
                        {
                            result = result + concat + " ";
                        }
                        result = result + this.HexLiteral(ch) + " ";
                        break;

                    default:
                        if (!inQuotes)
                        {
                            if (result.Length > 0)
                            {
                                result = result + concat + " ";
                            }
                            result = result + "'";
                            inQuotes = true;
                        }
                        result = result + ch;
                        break;
                }
            }
            if (inQuotes)
            {
                result = result + "'";
            }
            return result;
        }

        /// <summary>
        /// Emits the character's code as a two-digit hex blob. The cast to byte keeps only the low
        /// 8 bits, which is enough for the five characters QuoteSqlString sends here: ';' becomes
        /// x'3B'.
        /// </summary>
        private string HexLiteral(char ch)
        {
            byte code = (byte)ch;
            return string.Concat(new object[] { "x'", hexDigits[(code >> 4) & 15], hexDigits[code & 15], "'" });
        }

        /// <summary>
        /// Case-insensitive check for the ".rsd" extension. Z uses it to tell table/view scripts
        /// from procedure scripts.
        /// </summary>
        protected internal bool mU(string fileName)
        {
            return this.GetExtensionLower(fileName).Equals(".rsd");
        }

        /// <summary>
        /// View listing with converted rows, without hidden views, logged.
        /// </summary>
        public XmT<Xaa> mJ(string pattern)
        {
            return this.F(Tk.View, pattern, false, false);
        }

        /// <summary>
        /// Table listing with converted rows, without hidden tables, logged.
        /// </summary>
        public XmT<Xaa> mi(string pattern)
        {
            return this.F(Tk.Table, pattern, false, false);
        }

        /// <summary>
        /// Tests the connection by running sys_connect in Connect mode, unless Y is already set. A
        /// compiled script found in XWi.X under the path is preferred to reading the file. Without
        /// a connect script it throws, unlike yq, which then does nothing.
        /// </summary>
        public void OZ()
        {
            if (this.Y != null)
            {
                return;
            }
            string scriptFile = "sys_connect.rsd";
            if (Xor.y(Xor.v(this.l(), scriptFile)) || this.OT().E(scriptFile))
            {
                string path = Xor.v(this.l(), scriptFile);
                Bl compiled = null;
                if ((XWi.X != null) && XWi.X.ContainsKey(path))
                {
                    compiled = (Bl)XDZ.d(XWi.X.I(path));
                }
                if (compiled == null)
                {
                    this.y(path, null, 0, Ty.Connect);
                }
                else
                {
                    this.q(compiled, null, 0, Ty.Connect);
                }
            }
            else
            {
                throw WX.c("ConnectionException", "This provider does not support testing connections.", new object[0]);
            }
        }

        /// <summary>
        /// Lowercased extension including the dot, for example "Users.RSD" becomes ".rsd". It
        /// returns "" when there is no dot and null for a null name.
        /// </summary>
        private string GetExtensionLower(string fileName)
        {
            string extension = this.GetExtension(fileName);
            return (extension != null) ? extension.ToLower() : extension;
        }

        /// <summary>
        /// Returns everything from the last dot on, so "a.b.rsd" gives ".rsd".
        /// </summary>
        private string GetExtension(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }
            int dot = fileName.LastIndexOf('.');
            if (dot == -1)
            {
                return "";
            }
            return Xry.P(fileName, dot, fileName.Length);
        }

        /// <summary>
        /// The replication log is on only when replicationlogfolder fails the Xor.Xk check. Any
        /// exception in the lookup counts as off.
        /// </summary>
        private bool IsReplicationLogEnabled()
        {
            bool enabled = false;
            try
            {
                enabled = !Xor.Xk(this.E("replicationlogfolder", ""));
            }
            catch (Exception)
            {
            }
            return enabled;
        }

        /// <summary>
        /// Boolean property lookup. An absent or empty value gives the default, and so does a value
        /// that XvZ.a cannot convert.
        /// </summary>
        public bool I(string name, bool defaultValue)
        {
            try
            {
                string value = this.properties.I(name.ToLower());
                return (value == null || value.Length <= 0) ? defaultValue : XvZ.a(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Falls back only when the property is absent; an empty stored value is returned as is.
        /// </summary>
        public string E(string name, string defaultValue)
        {
            string value = this.properties.I(name.ToLower());
            return (value == null) ? defaultValue : value;
        }

        public string mw(string name)
        {
            return XWi.l.f(name);
        }

        /// <summary>
        /// Snapshot of every stored key in normalized lowercase form.
        /// </summary>
        public XmT<string> rO()
        {
            XmT<string> names = new XmT<string>();
            Xmr keys = this.properties.C();
            while (keys.QB())
            {
                names.Add((string)keys.Qh());
            }
            return names;
        }

        /// <summary>
        /// Every path-based script run goes through here. The OAuth refresh runs first; then axw,
        /// when set, receives the input through g before a builds and runs the request.
        /// </summary>
        public XmT<Xaa> y(string path, Xmn input, int method, Ty mode)
        {
            this.RefreshOAuthToken(mode);
            if (this.axw != null)
            {
                this.axw.g(input);
            }
            return this.a(path, input, method, mode);
        }

        /// <summary>
        /// Same as y, for an already compiled script.
        /// </summary>
        public XmT<Xaa> q(Bl script, Xmn input, int method, Ty mode)
        {
            this.RefreshOAuthToken(mode);
            if (this.axw != null)
            {
                this.axw.g(input);
            }
            return this.a(script, input, method, mode);
        }

        /// <summary>
        /// The refresh is skipped for Info and Disconnect runs, and for Schema runs unless
        /// UseOAuthForSchemaQuery is on. Otherwise ayr.v() runs when ayr.s() is true. The log line
        /// masks the token values and shows only the timestamp and expiry, at level 5.
        /// </summary>
        private void RefreshOAuthToken(Ty mode)
        {
            bool oauthForSchema = XWi.l.C("UseOAuthForSchemaQuery");
            bool isSchema = mode == Ty.Schema;
            bool isInfo = mode == Ty.Info;
            bool isDisconnect = mode == Ty.Disconnect;
            bool skip = isInfo || (isSchema && !oauthForSchema) || isDisconnect;
            if (!skip && this.ayr != null && this.ayr.s())
            {
                this.ayr.v();
                this.LL("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + this.w("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + this.w("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
            }
        }

        /// <summary>
        /// Runs one script and returns its rows. It prepares the engine, collector, handlers, input
        /// and pseudo values, applies Query-mode shortcuts, loads the script from a compiled
        /// object, a file or generated profile text, and then post-processes the rows. axo is reset
        /// with d() before and after, so state from one run does not leak into the next.
        /// </summary>
        internal XmT<Xaa> a(object script, Xmn input, int method, Ty mode)
        {
            if (input == null)
            {
                input = new Xmn();
            }
            // If the engine does not exist yet, the whole connection is opened through rP. rP
            // creates the engine in Ou before any of its own steps call back into here, which
            // avoids recursion.
            if (this.axo == null)
            {
                this.rP();
            }
            this.axo.d();
            ((XHG)this.axo.b()).l().bke.bfs = true;
            ((XHG)this.axo.b()).l().bke.B = true;
            bool infoOnly = false;
            this.ayd = Xmy.I();
            // An "@info" key in the input switches the collector to gathering info items, as s and
            // C request.
            if (input.Contains("@info"))
            {
                infoOnly = true;
            }
            Tr collector = new Tr(this.axo.b(), infoOnly);
            this.axo.m(collector);
            iZ query = null;
            if (this.properties != null)
            {
                // A Connect run also receives every connection property as input, so sys_connect
                // sees the full configuration.
                if (mode == Ty.Connect)
                {
                    Xaa info = this.axo.m();
                    info.QV(this.axo.E());
                    Xmr keys = this.properties.C();
                    while (keys.QB())
                    {
                        string key = (string)keys.Qh();
                        input.g(key, this.properties.I(key));
                    }
                }
                // The array size is computed first so that TF(this) is always first, followed by
                // axw, axx and axy in that order when each is set.
                int handlerCount = 1;
                if (this.axw != null)
                {
                    query = this.axw.a();
                    if (query.bX() != null)
                    {
                        this.usesNestedQuery = true;
                    }
                    handlerCount++;
                }
                if (this.axx != null)
                {
                    handlerCount++;
                }
                if (this.axy != null)
                {
                    handlerCount++;
                }
                TD[] handlers = new TD[handlerCount];
                int handlerIndex = 0;
                handlers[handlerIndex++] = new TF(this);
                if (this.axw != null)
                {
                    handlers[handlerIndex++] = this.axw;
                }
                if (this.axx != null)
                {
                    handlers[handlerIndex++] = this.axx;
                }
                if (this.axy != null)
                {
                    handlers[handlerIndex++] = this.axy;
                }
                this.axo.v(handlers);
            }
            // Method number to HTTP method header: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4 GETDELETED.
            // Any other number adds no header.
            switch (method)
            {
                case 0:
                    input.g("@x-http-method", "GET");
                    break;

                case 1:
                    input.g("@x-http-method", "POST");
                    break;

                case 2:
                    input.g("@x-http-method", "MERGE");
                    break;

                case 3:
                    input.g("@x-http-method", "DELETE");
                    break;

                case 4:
                    input.g("@x-http-method", "GETDELETED");
                    break;
            }
            this.axo.n(input);
            Xmr propertyKeys = this.properties.C();
            ((Xae)this.axo.E()).U(true);
            while (propertyKeys.QB())
            {
                string key = (string)propertyKeys.Qh();
                // Properties prefixed "pseudo:" become values on the engine's info item without
                // the prefix. For example, "pseudo:region=eu" sets "region" to "eu".
                if (key.ToLower().StartsWith("pseudo:"))
                {
                    string pseudoName = Xry.a(key, "pseudo:".Length);
                    this.axo.E().Wk(pseudoName, this.properties.I(key));
                }
            }
            if (mode == Ty.Query && this.axw != null)
            {
                query = this.axw.a();
                if (!(query.q() == null || query.q().x == null))
                {
                    object condition = query.q().x.xG(this.ayn);
                    if (condition != null)
                    {
                        // When the where clause evaluates to false, no row can match, so the
                        // script is not run. axw receives q(2), and an empty list is returned
                        // unless ResultsIncludeSchema is set.
                        if (condition.Equals(false))
                        {
                            this.axw.q(2);
                            if (XWi.l.C("ResultsIncludeSchema", (string)null) == null)
                            {
                                return new XmT<Xaa>();
                            }
                        }
                        else if (condition.Equals(true))
                        {
                            // When the where clause evaluates to true, it is removed, so the
                            // script and later filtering do not test it.
                            query.q().x = null;
                        }
                    }
                }
                if (query.H() != null)
                {
                    Xaa info = this.axo.E();
                    ((Xae)info).U(true);
                    using (Xmv<@is> columns = query.H().b.g())
                    {
                        while (columns.MoveNext())
                        {
                            @is column = columns.Current;
                            // Each column of H() is added with a '#'-suffixed name, building
                            // parallel multi-valued attributes, one value per column.
                            info.Wk("columnname#", column.C);
                            info.Wk("datatype#", column.m);
                            info.Wk("rsbdatatype#", column.f());
                            info.Wk("iskey#", Convert.ToString(column.u));
                            info.Wk("columnsize#", column.v ?? "");
                            info.Wk("isnullable#", Convert.ToString(column.a));
                            info.Wk("columndefault#", column.bda ?? "");
                            info.Wk("autoincrement#", column.G ?? "");
                        }
                    }
                }
            }
            if (script is Bl)
            {
                this.axo.U((Bl)script);
            }
            else
            {
                string path = (string)script;
                // With mode None, or when the file exists at the given path, it is loaded
                // directly. Otherwise the script file name is looked up in the home folder and
                // then in the profile's generated text.
                if (mode == Ty.None || new XmH(path).v())
                {
                    this.LoadScript(path);
                }
                else
                {
                    string home = this.n(this.l(), false);
                    string fileName = Xor.I(this.axo.b(), path);
                    string tableName = Xor.l(this.axo.b(), path);
                    string localPath = Xor.v(home, fileName);
                    if (Xor.y(localPath))
                    {
                        this.LoadScript(localPath);
                    }
                    else
                    {
                        string generated = this.OT().K(fileName);
                        if (Xor.Xk(generated))
                        {
                            string objectName = tableName;
                            string schema = this.GetMultiSchemaName();
                            if (schema != null && schema.Length > 0)
                            {
                                objectName = schema + "." + objectName;
                            }
                            // The error names the object as "schema.table" when multiple schemas
                            // are active, for example "Invalid object name 'sales.Orders'."
                            throw WX.c("ConnectionException", "Invalid object name '{0}'.", new object[] { objectName });
                        }
                        this.LoadGeneratedScript(generated, fileName, home);
                    }
                }
            }
            this.lastRowInfo = collector.E();
            XmT<Xaa> rows = collector.b();
            // Client-side filtering runs only for GET calls on a path whose last row carries a
            // filter@client value while axw has a Table. Any error inside it keeps the unfiltered
            // rows.
            if (method == 0 && rows.C() > 0 && !Xor.Xk(rows.d(rows.C() - 1).Qh("filter@client")) && !Xor.Xk(this.axw.xD("Table")) && script is string)
            {
                try
                {
                    rows = this.ApplyClientFilter(rows, input, (string)script);
                }
                catch (Exception)
                {
                }
            }
            collector.d();
            this.axo.d();
            this.u = false;
            // u marks results that exceed the ayb limit in Query mode. With ayb 100 and 150
            // returned rows, u becomes true.
            if (this.ayb != -1 && rows.C() > this.ayb && mode == Ty.Query)
            {
                this.u = true;
            }
            return rows;
        }

        /// <summary>
        /// Applies the client filter in a separate, temporarily opened connection whose engine has
        /// only one TF handler. The temporary connection is always closed in finally. If the filter
        /// leaves nothing while the script reported a rows@next token, the next page is fetched
        /// through mT. That fetch changes this instance's axm and axw.
        /// </summary>
        private XmT<Xaa> ApplyClientFilter(XmT<Xaa> rows, Xmn input, string script)
        {
            Te filterConnection = new Te();
            try
            {
                filterConnection.rP();
                if (input == null)
                {
                    input = new Xmn();
                }
                XTo engine = new XTo(null, null, CreateScriptContext());
                TF[] handlers = new TF[1];
                handlers[0] = new TF(filterConnection);
                engine.v(handlers);
                vT filter = new vT(engine.b());
                vH page = new vH();
                // The next-page token comes from the last row, with "" when it has none. It is
                // also written into the input so a follow-up page request carries it.
                page.a = rows.d(rows.C() - 1).Qh("rows@next");
                if (page.a == null)
                {
                    page.a = "";
                }
                input.g("rows@next", page.a);
                page.l = input;
                page.K = script;
                page.d = this.axw;
                XmT<Xaa> filtered = this.FilterRows(rows, filter, this.axw.xD("Table"));
                if (!((filtered != null && filtered.C() != 0) || Xor.Xk(page.a)))
                {
                    filtered = this.mT(page);
                }
                return filtered;
            }
            finally
            {
                filterConnection.rH();
            }
        }

        /// <summary>
        /// Filters the rows with column metadata from mE, the filter@client text of the last row
        /// and D.xh(), then passes the table to filter.b. D must therefore exist when a client
        /// filter is used.
        /// </summary>
        private XmT<Xaa> FilterRows(XmT<Xaa> rows, vT filter, string table)
        {
            rows = filter.s(rows, this.mE(table), table, rows.d(rows.C() - 1).Qh("filter@client"), this.D.xh());
            filter.b(table);
            return rows;
        }

        /// <summary>
        /// Marks the engine context for generated text and sets bfr to the connection location
        /// before the script text is compiled and run against that context.
        /// </summary>
        private void LoadGeneratedScript(string generated, string fileName, string home)
        {
            XHy engine = this.axo.b();
            Xay context = ((XHG)engine).l();
            Xsm script = new Xsm(null);
            context.lT().t = true;
            context.lT().bfr = this.P();
            script.w(home, fileName, generated, null, null);
            script.l(context);
        }

        /// <summary>
        /// Hands the file path to the engine to load and run.
        /// </summary>
        private void LoadScript(string path)
        {
            XHy engine = this.axo.b();
            ((XHG)engine).U(path);
        }

        /// <summary>
        /// Drops the pending page, so mN and Lm treat the current page as the last.
        /// </summary>
        public void rr()
        {
            this.axm = null;
        }

        internal string mB(bool forKey)
        {
            return this.b(forKey, false);
        }

        /// <summary>
        /// Serializes properties as key="value" pairs joined by ';', sorted by key so the same
        /// settings always give the same string. Empty values and the connectionobject key are left
        /// out. For the cache key (forKey), keys starting with '_' and keys rejected by
        /// IsCacheKeyProperty are also left out. Inner quotes are doubled. For example, {user=bob,
        /// location=C:\x} gives location="C:\x";user="bob".
        /// </summary>
        internal string b(bool forKey, bool masked)
        {
            Xra builder = new Xra();
            Xms keys = new Xms();
            Xmr keyEnumerator = this.properties.C();
            while (keyEnumerator.QB())
            {
                keys.Add((string)keyEnumerator.Qh());
            }
            keys.Sort();
            for (int index = 0; index < keys.f(); index++)
            {
                string key = (string)keys.O(index);
                string value = this.properties.I(key);
                if (value.Equals("") || key.Equals(Te.axz))
                {
                    continue;
                }
                if (forKey && key.StartsWith("_"))
                {
                    continue;
                }
                if (forKey && !this.IsCacheKeyProperty(key))
                {
                    continue;
                }
                if (masked)
                {
                    // For log output, values pass through Xor.Aj with their key before quoting.
                    value = Xor.Aj(key, value);
                }
                value = "\"" + value.Replace("\"", "\"\"") + "\"";
                if (builder.P() > 0)
                {
                    builder.pW(";");
                }
                builder.pW(Xor.At("{0}={1}", new string[] { key, value }));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Records the next page from a result's last row. No rows@next token, or the same token as
        /// the current page, clears axm and ends paging; comparing with the current token stops a
        /// script that keeps returning one token from looping. Otherwise the token goes into the
        /// input and a new page becomes pending.
        /// </summary>
        public void P(Xaa lastRow, Xmn input, string script, Tn query)
        {
            string nextPage = lastRow.Qh("rows@next");
            if (nextPage == null || nextPage.Equals("") || (this.axm != null && nextPage.Equals(this.axm.a)))
            {
                this.axm = null;
            }
            else
            {
                input.g("rows@next", nextPage);
                vH page = new vH();
                page.a = nextPage;
                page.l = input;
                page.d = query;
                page.K = script;
                this.axm = page;
            }
        }

        /// <summary>
        /// Table or view listing of the given kind, converted and logged, without hidden entries.
        /// </summary>
        public XmT<Xaa> K(Tk kind, string pattern)
        {
            return this.F(kind, pattern, false, false);
        }

        public XmT<Xaa> F(Tk kind, string pattern, bool rawRows, bool includeHidden)
        {
            return this.O(kind, pattern, rawRows, true, includeHidden);
        }

        /// <summary>
        /// Lists tables or views in three stages. The shared cache is tried for a named pattern,
        /// then local and embedded scripts through Z, then the sys_tables or sys_views script, read
        /// from the metadata cache when cachemetadata is on. Every row found is cached by name, and
        /// hidden rows are kept only with includeHidden. The whole query holds syncRoot and is
        /// logged with its timing; on error it is logged at level 0 and rethrown.
        /// </summary>
        public XmT<Xaa> O(Tk kind, string pattern, bool rawRows, bool logging, bool includeHidden)
        {
            lock (syncRoot)
            {
                Xra log = new Xra();
                log.pW("Executed table schema query: Table Pattern: [" + pattern + "], ");
                long start = Xmy.I();
                bool hasPattern = !Xor.Xk(pattern);
                XmT<Xaa> result = new XmT<Xaa>();
                try
                {
                    Xmn input = new Xmn();
                    XmT<Xaa> tables = new XmT<Xaa>();
                    List<string> names = new List<string>();
                    Xaa cached = this.GetCachedTable(this.connectionKey, pattern, kind, this.ayv);
                    if (cached != null)
                    {
                        bool hidden = XvZ.a(cached.Qh("IsHidden"));
                        if (!hidden || includeHidden)
                        {
                            tables.Add(cached);
                            names.Add(pattern.ToUpper());
                        }
                    }
                    if (tables.C() <= 0)
                    {
                        string scriptFile;
                        string cacheTable;
                        switch (kind)
                        {
                            case Tk.View:
                                scriptFile = "sys_views.rsd";
                                cacheTable = "sys_views";
                                break;

                            default:
                                scriptFile = "sys_tables.rsd";
                                cacheTable = "sys_tables";
                                break;
                        }
                        bool found = false;
                        XmT<Xaa> scripts = this.Z(kind, pattern);
                        using (Xmv<Xaa> rows = scripts.g())
                        {
                            while (rows.MoveNext())
                            {
                                Xaa row = rows.Current;
                                string tableName = row.Qh("TableName");
                                bool hidden = XvZ.a(row.Qh("IsHidden"));
                                this.CacheTable(this.connectionKey, tableName, row, kind, this.ayv);
                                if ((!hidden || includeHidden) && tableName != null && tableName.Length > 0)
                                {
                                    tables.Add(row);
                                    names.Add(tableName.ToUpper());
                                }
                            }
                        }
                        // Only a named pattern can count as found. Without a pattern the sys_
                        // script is always consulted too, so script-defined and system-listed
                        // objects are combined.
                        if (hasPattern)
                        {
                            found = names.Count > 0;
                        }
                        if (!found && (Xor.y(Xor.v(this.l(), scriptFile)) || this.OT().E(scriptFile)))
                        {
                            string scriptPath = Xor.v(this.l(), scriptFile);
                            if (hasPattern)
                            {
                                input.g("TableName", pattern);
                            }
                            XmT<Xaa> systemRows = null;
                            pj cache = null;
                            try
                            {
                                if (this.OP())
                                {
                                    cache = this.OpenCache(this.OO(), this.Or());
                                    try
                                    {
                                        systemRows = this.ReadFromCache(cache, cacheTable, pattern);
                                    }
                                    catch (Exception)
                                    {
                                        systemRows = null;
                                    }
                                }
                                // An empty or failed cache read falls through to running the sys_
                                // script. The fresh rows are stored only when cachemetadata is on,
                                // and storage errors are ignored.
                                if (systemRows == null || systemRows.C() < 1)
                                {
                                    Bl compiled = null;
                                    if (XWi.X != null && XWi.X.ContainsKey(scriptPath))
                                    {
                                        compiled = (Bl)XDZ.d(XWi.X.I(scriptPath));
                                    }
                                    if (compiled == null)
                                    {
                                        systemRows = this.y(scriptPath, input, 0, Ty.Schema);
                                    }
                                    else
                                    {
                                        systemRows = this.q(compiled, input, 0, Ty.Schema);
                                    }
                                    if (this.OP())
                                    {
                                        try
                                        {
                                            this.StoreInCache(cache, cacheTable, systemRows);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                this.CloseCache(cache);
                            }
                            using (Xmv<Xaa> rows = systemRows.g())
                            {
                                while (rows.MoveNext())
                                {
                                    Xaa row = rows.Current;
                                    string tableName = row.Qh("TableName");
                                    // Rows already listed from scripts are skipped by uppercased
                                    // name, so a script file takes precedence over a system row of
                                    // the same name.
                                    if (tableName == null || tableName.Length <= 0 || names.Contains(tableName.ToUpper()))
                                    {
                                        continue;
                                    }
                                    string name = row.Qh("TableName");
                                    bool hidden = XvZ.a(row.Qh("IsHidden"));
                                    this.CacheTable(this.connectionKey, tableName, row, kind, this.ayv);
                                    if (!hidden || includeHidden)
                                    {
                                        names.Add(name);
                                        tables.Add(row);
                                    }
                                }
                            }
                        }
                    }
                    // SortTables defaults to true; names are sorted only when more than one
                    // exists.
                    if (XWi.l.s("SortTables", true) && names.Count > 1)
                    {
                        names.Sort();
                    }
                    string nameColumn = "TableName";
                    // Output follows the order of names. For each name, the first row whose
                    // TableName matches through Xor.AE is taken. A pattern additionally requires
                    // the row to match it, and the first match ends the whole loop.
                    foreach (string name in names)
                    {
                        using (Xmv<Xaa> rows = tables.g())
                        {
                            while (rows.MoveNext())
                            {
                                Xaa row = rows.Current;
                                string tableName = row.Qh(nameColumn);
                                if (!Xor.AE(tableName, name))
                                {
                                    continue;
                                }
                                if (hasPattern && !Xor.AE(tableName, pattern))
                                {
                                    continue;
                                }
                                if (rawRows)
                                {
                                    result.Add(row);
                                }
                                else
                                {
                                    string schema = this.OI();
                                    if (this.q())
                                    {
                                        if (tableName != null)
                                        {
                                            tableName = tableName.ToUpper();
                                        }
                                        if (schema != null)
                                        {
                                            schema = schema.ToUpper();
                                        }
                                    }
                                    // Converted rows carry the catalog and schema, uppercased
                                    // along with the table name when q() is true.
                                    result.Add(vk.w(this.Ob(), schema, tableName, kind, row.Qh("Properties")));
                                }
                                break;
                            }
                        }
                        if (hasPattern && result.C() > 0)
                        {
                            break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    log.pW("Error: " + Xor.Ek(exception));
                    if (logging)
                    {
                        this.LL(log.ToString(), 0);
                    }
                    throw;
                }
                long end = Xmy.I();
                log.pW("Success: " + result.C() + " results (" + (end - start) + " ms)");
                if (logging)
                {
                    this.LL(log.ToString(), 1);
                }
                return result;
            }
        }

        /// <summary>
        /// Script-defined objects of one kind with no name filter.
        /// </summary>
        public XmT<Xaa> mQ(Tk kind)
        {
            return this.Z(kind, null);
        }

        /// <summary>
        /// Lists objects defined by script files. Local files are scanned first when a location is
        /// set; .rsd files yield tables or views of the requested kind, and other files yield
        /// procedures. Profile-embedded scripts follow, except names already added and SYS_ names.
        /// With a pattern, the first local file whose base name matches ends the scan and skips the
        /// embedded scripts, even when that file was of another kind.
        /// </summary>
        public XmT<Xaa> Z(Tk kind, string pattern)
        {
            bool notProcedures = kind != Tk.StoredProcedure;
            XmT<string> added = new XmT<string>();
            XmT<Xaa> result = new XmT<Xaa>();
            XmT<Xaa> localScripts = new XmT<Xaa>();
            if (!(this.P() == null || this.P() == ""))
            {
                localScripts = this.GetLocalScripts();
            }
            bool matched = false;
            bool hasPattern = !Xor.Xk(pattern);
            for (int index = 0; index < localScripts.C(); index++)
            {
                Xaa script = localScripts.d(index);
                string name = this.GetBaseName(script.Qh("rsb:filename"));
                if (hasPattern && !name.ToLower().Equals(pattern.ToLower()))
                {
                    continue;
                }
                if (name != null && this.q())
                {
                    name = name.ToUpper();
                }
                bool isRsd = this.mU(script.Qh("rsb:filename"));
                if (notProcedures && isRsd)
                {
                    // The kind comes from the script's method list: GET alone or no list is a
                    // view, GET with other methods a table.
                    Tk scriptKind = this.GetTableKind(script.Qh("rsb:methods"));
                    Xaa row = vC.d();
                    if (kind == scriptKind)
                    {
                        added.Add(name.ToUpper());
                        row.Wk("TableName", name);
                        row.Wk("Properties", script.Qh("rsb:properties"));
                        result.Add(row);
                    }
                }
                else if (!notProcedures && !isRsd)
                {
                    Xaa row = vC.d();
                    added.Add(name.ToUpper());
                    row.Wk("TableName", name);
                    row.Wk("Properties", script.Qh("rsb:properties"));
                    result.Add(row);
                }
                if (hasPattern)
                {
                    matched = true;
                    break;
                }
            }
            if (!matched)
            {
                XmT<Xaa> embedded = this.GetEmbeddedScripts(pattern);
                for (int index = 0; index < embedded.C(); index++)
                {
                    string embeddedName = embedded.d(index).Qh("embeddedname");
                    string name = this.GetBaseName(embeddedName);
                    if (name != null && this.q())
                    {
                        name = name.ToUpper();
                    }
                    // Local files take precedence: an embedded script whose uppercased base name
                    // was already added from a local file is skipped.
                    if (added.Contains(this.GetBaseName(embeddedName.ToUpper())))
                    {
                        continue;
                    }
                    if (embeddedName.ToUpper().StartsWith("SYS_"))
                    {
                        continue;
                    }
                    // The suffix comparison is case-sensitive. It works because GetEmbeddedScripts
                    // always appends an uppercase ".RSD" or ".RSB".
                    if (notProcedures && embeddedName.EndsWith(".RSD"))
                    {
                        Xaa row = vC.d();
                        Tk scriptKind = this.GetTableKind(embedded.d(index).Qh("info:methods"));
                        if (kind == scriptKind)
                        {
                            added.Add(this.GetBaseName(embeddedName).ToUpper());
                            row.Wk("TableName", name);
                            row.Wk("Properties", embedded.d(index).Qh("info:properties"));
                            result.Add(row);
                        }
                    }
                    else if (!notProcedures && !embeddedName.EndsWith(".RSD"))
                    {
                        Xaa row = vC.d();
                        added.Add(this.GetBaseName(embeddedName).ToUpper());
                        row.Wk("TableName", name);
                        row.Wk("Properties", embedded.d(index).Qh("info:properties"));
                        result.Add(row);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs each profile script in Info mode and tags its first info item with an
        /// "embeddedname". That name is info:name without spaces plus ".RSD" or ".RSB", chosen by
        /// the script name's case-sensitive suffix. For example, "Order Items" from "x.RSD" becomes
        /// "OrderItems.RSD". A script that returns no info item raises ConnectionException; with a
        /// pattern, only the first matching script is read.
        /// </summary>
        private XmT<Xaa> GetEmbeddedScripts(string pattern)
        {
            Xmn input = new Xmn();
            ly profile = this.OT();
            XmT<Xaa> result = new XmT<Xaa>();
            string[] scripts = profile.y();
            input.g("@info", "1");
            bool hasPattern = !Xor.Xk(pattern);
            for (int index = 0; index < scripts.Length; index++)
            {
                string script = scripts[index];
                string baseName = this.GetBaseName(script);
                if (hasPattern && !baseName.ToLower().Equals(pattern.ToLower()))
                {
                    continue;
                }
                Xaa info = null;
                XmT<Xaa> items = this.y(script, input, 1, Ty.Info);
                if (items.C() > 0)
                {
                    info = items.d(0);
                }
                else
                {
                    throw WX.c("ConnectionException", "Unable to get the info item.", new object[0]);
                }
                string name = info.Qh("info:name");
                name = name.Replace(" ", "");
                if (script.EndsWith(".RSD"))
                {
                    name = name + ".RSD";
                }
                else
                {
                    name = name + ".RSB";
                }
                info.Wk("embeddedname", name);
                result.Add(info);
                if (hasPattern)
                {
                    break;
                }
            }
            return result;
        }

        private string GetBaseName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Maps a script's method list to a kind. An empty list or "GET" alone is a view. A comma
        /// list must contain GET: more than one entry makes it a table ("GET,POST"), a single entry
        /// a view. A list without GET, such as "POST", raises ConnectionException.
        /// </summary>
        private Tk GetTableKind(string methods)
        {
            Xms methodNames = new Xms();
            Tk kind;
            if (methods == null || methods == "")
            {
                kind = Tk.View;
            }
            else if (!methods.Contains(","))
            {
                if (Xry.K(methods, "GET"))
                {
                    kind = Tk.View;
                }
                else
                {
                    throw WX.c("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
                }
            }
            else
            {
                string[] parts = Xor.n(methods, true, ", ");
                for (int index = 0; index < parts.Length; index++)
                {
                    methodNames.Add(parts[index].ToUpper());
                }
                if (methodNames.Contains("GET"))
                {
                    if (methodNames.f() > 1)
                    {
                        kind = Tk.Table;
                    }
                    else
                    {
                        kind = Tk.View;
                    }
                }
                else
                {
                    throw WX.c("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
                }
            }
            return kind;
        }

        /// <summary>
        /// Collects the .rsb and .rsd files of the script folder, except those starting with
        /// "sys_"; the checks ignore case because the name is lowercased. With multiple schemas the
        /// folder is the schema folder from l(), otherwise the location's folder. Each file is
        /// parsed to record its methods and properties; files without info keep only their path and
        /// name.
        /// </summary>
        private XmT<Xaa> GetLocalScripts()
        {
            string multiSchema = this.GetMultiSchemaName();
            string folder = "";
            if (!Xor.Xk(multiSchema))
            {
                folder = Xor.Xb(this.l());
            }
            else
            {
                folder = Xor.Xb(this.P());
            }
            XmT<Xaa> scripts = new XmT<Xaa>();
            if (!(folder == null || folder.Equals("")))
            {
                DirectoryInfo directory = new DirectoryInfo(folder);
                FileInfo[] files = directory.GetFiles("*.*");
                for (int index = 0; index < files.Length; index++)
                {
                    FileInfo file = files[index];
                    string name = file.Name.ToLower();
                    if ((!name.EndsWith(".rsb") && !name.EndsWith(".rsd")) || name.StartsWith("sys_"))
                    {
                        continue;
                    }
                    Xaa entry = vC.d();
                    entry.Wk("rsb:fullpath", file.FullName);
                    entry.Wk("rsb:filename", file.Name);
                    scripts.Add(entry);
                }
                using (Xmv<Xaa> rows = scripts.g())
                {
                    while (rows.MoveNext())
                    {
                        Xaa entry = rows.Current;
                        string fullPath = entry.Qh("rsb:fullpath");
                        Xsm script = new Xsm(fullPath);
                        script.U();
                        XsZ info = script.L.C();
                        if (info != null)
                        {
                            entry.Wk("rsb:methods", info.t);
                            entry.Wk("rsb:properties", info.bjy);
                        }
                    }
                }
            }
            return scripts;
        }

        /// <summary>
        /// Default-mode columns: converted and without hidden columns for generated tables, the raw
        /// list for script tables.
        /// </summary>
        public XmT<Xaa> mE(string table)
        {
            return this.Lc(table, WZ.jr.Default);
        }

        /// <summary>
        /// Input columns of a table. For a script table they are its INPUT items, read with "*=*"
        /// so wildcard names are included. For a generated table, each name in the PseudoColumns
        /// setting gives one string column with ordinal 0. Any other source gives an empty list.
        /// </summary>
        public XmT<Xaa> mL(string table)
        {
            vG source = vk.m(this.l(), this.OT(), table);
            XmT<Xaa> result = new XmT<Xaa>();
            if (source == vG.Script)
            {
                XmT<Xaa> items = this.q(table, "*=*");
                using (Xmv<Xaa> rows = items.g())
                {
                    while (rows.MoveNext())
                    {
                        Xaa item = rows.Current;
                        string type = item.Qh("info:type");
                        if ("INPUT".Equals(type.ToUpper()))
                        {
                            result.Add(item);
                        }
                    }
                }
            }
            else if (source == vG.Generated)
            {
                if (table != null && this.q())
                {
                    table = table.ToUpper();
                }
                string pseudoColumns = XWi.l.f("PseudoColumns");
                string[] names = Xor.b(pseudoColumns, true, ',');
                for (int index = 0; index < names.Length; index++)
                {
                    string name = names[index];
                    if (name != null && this.q())
                    {
                        name = name.ToUpper();
                    }
                    result.Add(vk.S(this.Ob(), this.OI(), table, name, 0, "string", false, false));
                }
            }
            return result;
        }

        /// <summary>
        /// Maps 0 to Default and 1 to Raw; any other number also gives Default.
        /// </summary>
        public XmT<Xaa> Lh(string table, int mode)
        {
            WZ.jr columnMode = WZ.jr.Default;
            if (mode == 0)
            {
                columnMode = WZ.jr.Default;
            }
            else if (mode == 1)
            {
                columnMode = WZ.jr.Raw;
            }
            return this.Lc(table, columnMode);
        }

        public XmT<Xaa> Lc(string table, WZ.jr mode)
        {
            return this.l(table, mode, false, true);
        }

        /// <summary>
        /// Column metadata under the table's own lock, so concurrent requests for one table build
        /// and cache it once while other tables proceed. The shared cache is consulted first. On a
        /// miss, generated tables run sys_tablecolumns through mv and script tables read their
        /// script through v, and the raw rows are cached. Raw mode returns them as they are;
        /// otherwise generated rows are converted by P on every call. An empty result raises
        /// ConnectionException.
        /// </summary>
        public XmT<Xaa> l(string table, WZ.jr mode, bool includeHidden, bool logging)
        {
            object tableLock = this.GetTableLock(table);
            lock (tableLock)
            {
                Xra log = new Xra();
                log.pW("Executed column schema query: [" + table + "]. ");
                long start = Xmy.I();
                XmT<Xaa> result = null;
                XmT<Xaa> columns = new XmT<Xaa>();
                XmT<Xaa> rawColumns = new XmT<Xaa>();
                try
                {
                    vG source = vk.m(this.l(), this.OT(), table);
                    // Expiry runs on every column request, so stale schema entries are aged before
                    // the lookup below.
                    this.ExpireSchemaCaches(7200);
                    rawColumns = this.GetCachedColumns(this.connectionKey, table, this.ayv);
                    if (rawColumns != null)
                    {
                        columns = rawColumns;
                    }
                    else
                    {
                        if (source == vG.Generated)
                        {
                            rawColumns = this.mv(table);
                        }
                        else if (source == vG.Script)
                        {
                            rawColumns = this.v(table);
                        }
                        this.CacheColumns(this.connectionKey, table, rawColumns, this.ayv);
                    }
                    if (mode == WZ.jr.Raw)
                    {
                        result = rawColumns;
                    }
                    else
                    {
                        if (source == vG.Generated)
                        {
                            columns = this.P(table, rawColumns, includeHidden);
                        }
                        else if (source == vG.Script)
                        {
                            columns = rawColumns;
                        }
                        result = columns;
                    }
                    // The raw rows are also registered on the current axw under the lowercased
                    // table name.
                    if (this.axw != null)
                    {
                        this.axw.azc.d(table.ToLower(), rawColumns);
                    }
                    if (result.C() <= 0)
                    {
                        throw WX.c("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table });
                    }
                }
                catch (Exception exception)
                {
                    log.pW("Error: " + Xor.Ek(exception));
                    if (logging)
                    {
                        this.LL(log.ToString(), 0);
                    }
                    throw;
                }
                long end = Xmy.I();
                log.pW("Success: " + result.C() + " results (" + (end - start) + " ms)");
                if (logging)
                {
                    this.LL(log.ToString(), 1);
                }
                return result;
            }
        }

        /// <summary>
        /// Builds key rows for columns that are keys or carry a References value. A reference must
        /// be "table.column": "Orders.CustomerId" yields ReferencedTableName Orders and
        /// ReferencedColumnName CustomerId, while a value without a dot raises ConnectionException.
        /// </summary>
        public XmT<Xaa> LO(string table, WZ.jr mode)
        {
            XmT<Xaa> columns = this.Lc(table, mode);
            XmT<Xaa> keys = new XmT<Xaa>();
            for (int index = 0; index < columns.C(); index++)
            {
                Xaa column = columns.d(index);
                bool isKey = Xor.Ak(column.Qh("IsKey"), false);
                string reference = column.Qh("References");
                bool hasReference = !Xor.Xk(reference);
                if (hasReference && reference.IndexOf('.') == -1)
                {
                    throw WX.c("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
                }
                if (!isKey && !hasReference)
                {
                    continue;
                }
                Xaa key = vC.d();
                key.Wk("BaseCatalogName", column.Qh("BaseCatalogName"));
                key.Wk("BaseSchemaName", column.Qh("BaseSchemaName"));
                key.Wk("TableName", column.Qh("TableName"));
                key.Wk("ColumnName", column.Qh("ColumnName"));
                key.Wk("IsKey", column.Qh("IsKey"));
                if (hasReference)
                {
                    key.Wk("IsForeignKey", "True");
                    key.Wk("References", reference);
                    key.Wk("ReferencedTableName", Xor.Ap(reference, '.')[0]);
                    key.Wk("ReferencedColumnName", Xor.Ap(reference, '.')[1]);
                }
                keys.Add(key);
            }
            return keys;
        }

        /// <summary>
        /// Converts sys_tablecolumns rows into column rows with ordinals counting only the included
        /// columns. Scale is read from DECIMAL_DIGITS, NumericScale, then scale, and nullability
        /// from IsNullable, then IS_NULLABLE. When SupportsMultipleSchemas is on, the row's own
        /// TableName and Base* names are kept; otherwise the requested table name is used.
        /// </summary>
        public XmT<Xaa> P(string table, XmT<Xaa> rows, bool includeHidden)
        {
            XmT<Xaa> columns = new XmT<Xaa>();
            int ordinal = 0;
            bool multipleSchemas = XWi.l.C("SupportsMultipleSchemas");
            bool normalize = this.H();
            for (int index = 0; index < rows.C(); index++)
            {
                Xaa row = rows.d(index);
                string dataType = row.Qh("SystemDataType");
                dataType = this.MapIgnoredType(dataType);
                string scale = row.Qh("DECIMAL_DIGITS");
                if (scale == null)
                {
                    scale = row.Qh("NumericScale");
                }
                if (scale == null)
                {
                    scale = row.Qh("scale");
                }
                string columnSize = row.Qh("ColumnSize");
                columnSize = this.AdjustColumnSize(columnSize, dataType);
                scale = this.AdjustScale(columnSize, scale, dataType);
                string isNullable = row.Qh("IsNullable");
                if (isNullable == null)
                {
                    isNullable = row.Qh("IS_NULLABLE");
                }
                string tableName;
                if (multipleSchemas)
                {
                    tableName = row.Qh("TableName");
                    if (Xor.Xk(tableName))
                    {
                        tableName = table;
                    }
                }
                else
                {
                    tableName = table;
                }
                string ownedByDb = row.Qh("IsOwnedByDB");
                bool hidden = Xor.Ak(row.Qh("IsHidden"), false);
                if (!hidden && normalize)
                {
                    string normalized = row.Qh("Normalized");
                    if (!(Xor.Xk(normalized) || Xor.Ak(normalized, true)))
                    {
                        hidden = true;
                    }
                }
                if (!includeHidden && hidden)
                {
                    continue;
                }
                string columnName = row.Qh("ColumnName");
                if (this.q())
                {
                    if (columnName != null)
                    {
                        columnName = columnName.ToUpper();
                    }
                    if (tableName != null)
                    {
                        tableName = tableName.ToUpper();
                    }
                }
                Xaa column = vk.g(this.Ob(), this.OI(), tableName, columnName, columnSize, ordinal++, dataType, Xor.Ak(row.Qh("IsKey"), false), Xor.Ak(row.Qh("IsReadOnly"), false), isNullable, row.Qh("Description"), row.Qh("Properties"), scale, Xor.Ak(row.Qh("IsDBGenerated"), false), ownedByDb, hidden);
                if (multipleSchemas)
                {
                    Te.H(row, column, "TableName");
                    Te.H(row, column, "BaseColumnName");
                    Te.H(row, column, "BaseCatalogName");
                    Te.H(row, column, "BaseSchemaName");
                    Te.H(row, column, "BaseTableName");
                }
                column.Wk("References", row.Qh("References"));
                columns.Add(column);
            }
            return columns;
        }

        /// <summary>
        /// Copies one attribute only when the source has it, so the column's existing value is not
        /// overwritten with null.
        /// </summary>
        private static void H(Xaa source, Xaa target, string name)
        {
            string value = source.Qh(name);
            if (value != null)
            {
                target.Wk(name, value);
            }
        }

        /// <summary>
        /// Reads sys_tablecolumns rows for one table: first from the metadata cache when
        /// cachemetadata is on, then from the script unless offline is set. Rows fetched while
        /// caching is on are tagged with tablename, which s uses to delete the old rows and
        /// ReadFromCache uses to filter. The cache connection is always closed in finally.
        /// </summary>
        public XmT<Xaa> mv(string table)
        {
            XmT<Xaa> columns = new XmT<Xaa>();
            string scriptFile = "sys_tablecolumns.rsd";
            string scriptPath = Xor.v(this.l(), scriptFile);
            Xmn input = new Xmn();
            input.g("TableName", table);
            pj cache = null;
            try
            {
                if (this.OP())
                {
                    cache = this.OpenCache(this.OO(), this.Or());
                    try
                    {
                        columns = this.ReadFromCache(cache, "sys_tablecolumns", table);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (columns.C() == 0 && !this.Oe())
                {
                    Bl compiled = null;
                    if (XWi.X != null && XWi.X.ContainsKey(scriptPath))
                    {
                        compiled = (Bl)XDZ.d(XWi.X.I(scriptPath));
                    }
                    if (compiled == null)
                    {
                        columns = this.y(scriptPath, input, 0, Ty.Schema);
                    }
                    else
                    {
                        columns = this.q(compiled, input, 0, Ty.Schema);
                    }
                    if (this.OP())
                    {
                        using (Xmv<Xaa> rows = columns.g())
                        {
                            while (rows.MoveNext())
                            {
                                rows.Current.Wk("tablename", table);
                            }
                        }
                        try
                        {
                            this.s(cache, "sys_tablecolumns", columns, table);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            finally
            {
                this.CloseCache(cache);
            }
            return columns;
        }

        /// <summary>
        /// Runs sys_disconnect when it exists in the script folder or the profile, preferring a
        /// compiled copy. A failure is logged at level 0 and swallowed so closing continues;
        /// success is logged with its timing at level 4.
        /// </summary>
        private void Disconnect()
        {
            Xra log = new Xra();
            log.pW("Executed sys_disconnect: ");
            long start = Xmy.I();
            string scriptFile = "sys_disconnect.rsd";
            ly profile = this.OT();
            if (Xor.y(Xor.v(this.l(), scriptFile)) || profile.E(scriptFile))
            {
                string path = Xor.v(this.l(), scriptFile);
                Xmn input = new Xmn();
                Bl compiled = null;
                if (XWi.X != null && XWi.X.ContainsKey(path))
                {
                    compiled = (Bl)XDZ.d(XWi.X.I(path));
                }
                try
                {
                    if (compiled == null)
                    {
                        this.y(path, input, 0, Ty.Disconnect);
                    }
                    else
                    {
                        this.q(compiled, input, 0, Ty.Disconnect);
                    }
                }
                catch (Exception exception)
                {
                    log.pW(" Error: " + Xor.Ek(exception));
                    this.LL(log.ToString(), 0);
                    return;
                }
            }
            long end = Xmy.I();
            log.pW("Success: (" + (end - start) + " ms)");
            this.LL(log.ToString(), 4);
        }

        private void CloseCache(pj cache)
        {
            if (cache != null)
            {
                cache.X();
            }
        }

        /// <summary>
        /// Replaces one table's rows in a cache table. When the cache table passes jk.q, rows with
        /// a matching tablename are deleted first, with quotes doubled ("O'Hara" gives tablename =
        /// 'O''Hara'), and then the new rows are stored. Identifier case follows the
        /// stores-uppercase/lowercase properties. Any exception returns false.
        /// </summary>
        protected internal bool s(pj cache, string cacheTable, XmT<Xaa> rows, string table)
        {
            bool stored = false;
            if (!(cache != null && rows != null && rows.C() != 0 && cacheTable != null && !cacheTable.Equals("")))
            {
                return stored;
            }
            if (this.I("storesuppercaseidentifiers", false))
            {
                table = table.ToUpper();
            }
            if (this.I("storeslowercaseidentifiers", false))
            {
                table = table.ToLower();
            }
            try
            {
                if (jk.q(cache, cacheTable))
                {
                    if (table != null && table.Length > 0)
                    {
                        table = "tablename = '" + table.Replace("'", "''") + "'";
                    }
                    string deleteSql = Xor.At("DELETE FROM {0} WHERE ({1})", new string[] { cache.a(cacheTable), table });
                    jk.T(cache, deleteSql);
                }
                stored = this.StoreInCache(cache, cacheTable, rows);
            }
            catch (Exception)
            {
                stored = false;
            }
            return stored;
        }

        /// <summary>
        /// Stores rows in a cache table. The columns come from the first row's names, each defined
        /// through cache.m("string", 2000). When jk.q fails for the table, it is created, and each
        /// row is then inserted with parameters named prefix+"p1", prefix+"p2", and so on. Values
        /// are taken in the first row's column order from every row. On failure, jk.y receives the
        /// table and false is returned.
        /// </summary>
        private bool StoreInCache(pj cache, string cacheTable, XmT<Xaa> rows)
        {
            if (this.I("storesuppercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToUpper();
            }
            else if (this.I("storeslowercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToLower();
            }
            bool stored = false;
            string parameterPrefix = cache.Tp();
            int parameterIndex = 1;
            if (!(cache != null && rows != null && rows.C() != 0 && cacheTable != null && !cacheTable.Equals("")))
            {
                return stored;
            }
            try
            {
                string definitions = "";
                string columnList = "";
                string parameters = "";
                Xms columnNames = new Xms();
                string[] columns = rows.d(0).Qo();
                for (int index = 0; index < columns.Length; index++)
                {
                    string column = columns[index];
                    if (!columnList.Equals(""))
                    {
                        definitions += ",";
                        columnList += ",";
                        parameters += ",";
                    }
                    columnNames.Add(column);
                    definitions = definitions + cache.a(column) + " " + cache.m("string", 2000);
                    columnList += cache.a(column);
                    parameters = parameters + parameterPrefix + "p" + parameterIndex++;
                }
                string insertSql = "INSERT INTO " + cache.a(cacheTable) + " (" + columnList + ") VALUES (" + parameters + ")";
                string createSql = "CREATE TABLE " + cache.a(cacheTable) + " (" + definitions + ")";
                if (!jk.q(cache, cacheTable))
                {
                    jk.T(cache, createSql);
                }
                using (Xmv<Xaa> entries = rows.g())
                {
                    while (entries.MoveNext())
                    {
                        Xaa row = entries.Current;
                        Xms values = new Xms();
                        for (int index = 0; index < columnNames.f(); index++)
                        {
                            string column = (string)columnNames.K(index);
                            values.Add(row.Qh(column));
                        }
                        jk.n(cache, insertSql, values);
                    }
                }
                stored = true;
            }
            catch (Exception)
            {
                if (cache != null)
                {
                    jk.y(cache, cacheTable);
                }
            }
            return stored;
        }

        /// <summary>
        /// Reads cached rows into new Xae items, one attribute per field, with null and DBNull
        /// stored as "". A non-empty table name restricts the read to matching tablename rows. It
        /// returns null when the cache or cache table is missing; on a read error it returns an
        /// empty list after passing the table to jk.y, so the caller runs the script again.
        /// </summary>
        private XmT<Xaa> ReadFromCache(pj cache, string cacheTable, string table)
        {
            XmT<Xaa> rows = new XmT<Xaa>();
            if (!(cacheTable != null && cacheTable.Length != 0 && cache != null))
            {
                return null;
            }
            if (table == null)
            {
                table = "";
            }
            if (this.I("storesuppercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToUpper();
                table = table.ToUpper();
            }
            else if (this.I("storeslowercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToLower();
                table = table.ToLower();
            }
            try
            {
                if (jk.q(cache, cacheTable))
                {
                    if (table != null && table.Length > 0)
                    {
                        table = cache.a("tablename") + "= '" + table.Replace("'", "''") + "'";
                    }
                    string selectSql = jk.X(cache, cacheTable, table);
                    cache.d(selectSql, false);
                    cache.n();
                    while (cache.TG())
                    {
                        Xae entry = new Xae(new XHC());
                        entry.U(true);
                        Xaa row = entry;
                        int fieldCount = cache.Ts();
                        for (int index = 0; index < fieldCount; index++)
                        {
                            object value = cache.d(index);
                            if (value == null || value == DBNull.Value)
                            {
                                value = "";
                            }
                            row.Wk(cache.C(index), value.ToString());
                        }
                        rows.Add(row);
                    }
                }
            }
            catch (Exception)
            {
                rows.Clear();
                try
                {
                    jk.y(cache, cacheTable);
                }
                catch (Exception)
                {
                }
            }
            return rows;
        }

        /// <summary>
        /// Returns null instead of throwing, so metadata listings fall back to running their sys_
        /// scripts when the cache cannot be opened.
        /// </summary>
        private pj OpenCache(string provider, string connection)
        {
            pj cache = null;
            try
            {
                cache = jk.s(provider, connection, this.GetCacheOptions());
            }
            catch (Exception)
            {
                cache = null;
            }
            return cache;
        }

        /// <summary>
        /// Opens through rP and logs the outcome with the edition. On failure the message and the
        /// masked connection string from b(false, true) are logged at level 0 and the exception is
        /// rethrown; on success both are logged at level 1.
        /// </summary>
        public void ra()
        {
            Xra log = new Xra();
            try
            {
                this.rP();
            }
            catch (Exception)
            {
                log.pW("Failed to open LDAP connection. Version: [15.0.5816.0].");
                if (!Xor.Xk(this.edition))
                {
                    log.pW(" Edition: [" + this.edition + "].");
                }
                this.LL(log.ToString(), 0);
                this.LL("Connection String: " + this.b(false, true), 0);
                throw;
            }
            log.pW("Opened LDAP connection. Version: [15.0.5816.0].");
            if (!Xor.Xk(this.edition))
            {
                log.pW(" Edition: [" + this.edition + "].");
            }
            this.LL(log.ToString(), 1);
            this.LL("Connection String: " + this.b(false, true), 1);
        }

        /// <summary>
        /// Opens the connection; the order of steps matters. Nested settings are merged (T) before
        /// anything reads properties. The log sink starts before the runtime settings file is
        /// loaded, so values from that file do not reach it. The engine is created (Ou) before Z
        /// runs sys_connect, because a would otherwise call rP again. The connection key is built
        /// after these merges, and the instance is registered and marked open last.
        /// </summary>
        public void rP()
        {
            this.CheckLocation();
            this.queryExecutor = new WZ(this);
            this.ayr = new vs(this);
            this.T();
            Xor.X(this.E("ClientCulture", ""));
            this.InitLogSink();
            this.X();
            this.Ou();
            this.Z();
            string provider = this.OO();
            string cacheConnection = this.Or();
            // A provider other than the default SQLite one needs an explicit cache connection.
            // Setting cacheprovider without cacheconnection therefore stops the open here.
            if (!(Xry.K(provider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") || !Xor.Xk(cacheConnection)))
            {
                throw WX.c("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            }
            if (!Xor.Xk(cacheConnection))
            {
                this.D = this.yy();
            }
            this.connectionKey = this.mB(true);
            this.axg = new Wp(this);
            string queryProcessor = XWi.l.f("QueryProcessor");
            if (!queryProcessor.Equals(""))
            {
                // When a QueryProcessor setting exists, Y is created from the current properties
                // and given this connection before its xG call.
                this.Y = jH.U().y(this.properties);
                this.Y.a(this);
                this.Y.h = this;
                this.Y.xG();
            }
            if (XWi.l.C("UseConnectionPooling"))
            {
                try
                {
                    this.yq();
                }
                catch (Exception)
                {
                    // With OpenConnectionInQuiet set, a failing pooled connect is ignored and the
                    // open continues.
                    if (!this.I("OpenConnectionInQuiet", false))
                    {
                        throw;
                    }
                }
            }
            // Catalog and schema discovery come after the connection key is built; their writes go
            // through m, and v rebuilds the key.
            this.EnsureCatalog();
            this.EnsureSchema();
            string value = this.w("querycache");
            if (value != null && value.Length > 0)
            {
                this.ayu = 0;
                try
                {
                    this.ayu = int.Parse(value);
                }
                catch (Exception)
                {
                    throw WX.c("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
                // A querycache value above 0 reuses the Tu registered for this connection key, or
                // gets one from Tu.f, so connections with equal keys share it.
                if (this.ayu > 0)
                {
                    this.axi = Tu.g(this.connectionKey);
                    if (this.axi == null)
                    {
                        this.axi = Tu.f(this.connectionKey);
                    }
                }
            }
            // A non-integer schemacacheduration stops the open with ConnectionException. 0 makes
            // the schema cache calls also use the instance cache.
            value = this.w("schemacacheduration");
            if (value != null && value.Length > 0)
            {
                this.ayv = 0;
                try
                {
                    this.ayv = int.Parse(value);
                }
                catch (Exception)
                {
                    throw WX.c("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
                }
            }
            if (this.properties.ContainsKey("emptyvaluemode"))
            {
                this.ayo = TT.a(this.properties.I("emptyvaluemode"));
            }
            if (this.properties.ContainsKey("nullvaluemode"))
            {
                this.ayp = TT.K(this.properties.I("nullvaluemode"));
            }
            string maxConnections = this.properties.I("maxconnections");
            if (maxConnections != null && maxConnections.Length > 0)
            {
                try
                {
                    int limit = int.Parse(maxConnections);
                    Tv.U(limit);
                }
                catch (Exception)
                {
                    throw WX.c("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
                }
            }
            this.InitFunctions();
            bool oauthForSchema = XWi.l.C("UseOAuthForSchemaQuery");
            if (this.ayr.s() && oauthForSchema)
            {
                this.ayr.v();
                this.LL("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + this.w("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + this.w("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
            }
            // Registration under ayq is undone by rH in its finally block.
            Tv.a().l(this.ayq, this);
            this.isOpen = true;
            // rD clears properties on close, so a reopened instance gets a new connection id here.
            if (this.w("_userconnection") == null)
            {
                this.m("_userconnection", this.NextConnectionId());
            }
        }

        /// <summary>
        /// Fills in the catalog only when Ob() is empty. It takes the name of the first row from
        /// sys_catalogs.rsd; errors are ignored, and without rows a fixed default name is used. The
        /// value is stored under the CatalogProperty name when one is set, and v also mirrors that
        /// name into "catalog".
        /// </summary>
        private void EnsureCatalog()
        {
            string catalog = null;
            if (Xor.Xk(this.Ob()))
            {
                XmT<Xaa> rows = null;
                try
                {
                    rows = this.RunSystemScript("sys_catalogs.rsd", null);
                }
                catch (Exception)
                {
                }
                if (rows != null && rows.C() > 0)
                {
                    catalog = rows.d(0).Qh("name");
                }
                else
                {
                    catalog = "EvdeFen";
                }
            }
            if (catalog != null)
            {
                string propertyName = "catalog";
                string catalogProperty = XWi.l.f("CatalogProperty");
                if (!Xor.Xk(catalogProperty))
                {
                    propertyName = catalogProperty;
                }
                this.m(propertyName.ToLower(), catalog);
            }
        }

        /// <summary>
        /// Same as EnsureCatalog for the schema, using sys_schemas.rsd with "LDAP" as fallback.
        /// That is the value for which l() uses the location itself as the script folder.
        /// </summary>
        private void EnsureSchema()
        {
            string schema = null;
            if (Xor.Xk(this.OI()))
            {
                XmT<Xaa> rows = null;
                try
                {
                    rows = this.RunSystemScript("sys_schemas.rsd", null);
                }
                catch (Exception)
                {
                }
                if (rows != null && rows.C() > 0)
                {
                    schema = rows.d(0).Qh("name");
                }
                else
                {
                    schema = "LDAP";
                }
            }
            if (schema != null)
            {
                string propertyName = "schema";
                string schemaProperty = XWi.l.f("SchemaProperty");
                if (!Xor.Xk(schemaProperty))
                {
                    propertyName = schemaProperty;
                }
                this.m(propertyName.ToLower(), schema);
            }
        }

        /// <summary>
        /// Maps cachedbtype to a pF value, Generic when it is absent. An unrecognized name raises
        /// ConnectionException quoting the value.
        /// </summary>
        private pF GetCacheDbType()
        {
            string dbType = this.properties.I("cachedbtype");
            pF defaultType = pF.Generic;
            if (!(dbType != null && dbType.Length > 0))
            {
                return defaultType;
            }
            if (Xry.K(dbType, "MySQL"))
            {
                return pF.MySQL;
            }
            if (Xry.K(dbType, "SQLServer"))
            {
                return pF.SQLServer;
            }
            if (Xry.K(dbType, "Oracle"))
            {
                return pF.Oracle;
            }
            if (Xry.K(dbType, "PostgreSQL"))
            {
                return pF.PostgreSQL;
            }
            if (Xry.K(dbType, "Generic"))
            {
                return pF.Generic;
            }
            throw WX.c("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.", new object[] { dbType });
        }

        /// <summary>
        /// Creates and opens the temporary database, using ":memory:" when no location value is
        /// present. Failures are logged at level 3 and raised as ConnectionException; success is
        /// logged at level 3 too.
        /// </summary>
        internal jX rG()
        {
            string location = this.w("");
            try
            {
                if (!(location != null && location.Length > 0))
                {
                    location = ":memory:";
                }
                this.S = new jX("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
                pD options = new pD();
                options.g(false);
                this.S.K(options);
                this.S.xG();
            }
            catch (Exception exception)
            {
                string message = "Temp database creation failed. Error: " + Xor.Ek(exception);
                this.LL(message, 3);
                throw WX.c("ConnectionException", "Temp database creation failed. Error: {0}", new object[] { Xor.Ek(exception) });
            }
            this.LL("Temp database created successfully.", 3);
            return this.S;
        }

        /// <summary>
        /// Rebuilds the function set on each open with SCOPE_IDENTITY registered. When
        /// supportenhancedsql is on, X() is also called on it.
        /// </summary>
        private void InitFunctions()
        {
            this.ayn = new We(this);
            this.ayn.d("SCOPE_IDENTITY", new WF(this));
            if (this.ru())
            {
                this.ayn.X();
            }
        }

        /// <summary>
        /// Clears the profile and releases resources through rD. The finally block removes the
        /// registration made in rP even when the release throws.
        /// </summary>
        public void rH()
        {
            try
            {
                this.scriptProfile = null;
                this.rD();
                this.isOpen = false;
            }
            finally
            {
                Tv.a().s(this.ayq);
            }
        }

        /// <summary>
        /// Runs sys_disconnect and the release only when the connection is open. A failure is
        /// logged and rethrown before the log sink is released; after success the sink id is handed
        /// to XFn.U and cleared.
        /// </summary>
        public void rk()
        {
            try
            {
                if (this.isOpen)
                {
                    this.Disconnect();
                    this.rH();
                }
            }
            catch (Exception exception)
            {
                this.LL("Failed to close LDAP connection. " + Xor.Ek(exception), 0);
                throw;
            }
            this.LL("Closed LDAP connection.", 1);
            XFn.U(this.logSinkId);
            this.logSinkId = null;
        }

        /// <summary>
        /// Releases the resources through re, then Y, and replaces the property map with an empty
        /// one. After this, every property lookup misses until new properties are set.
        /// </summary>
        protected internal virtual void rD()
        {
            this.re();
            if (this.Y != null)
            {
                this.Y.xA();
            }
            this.properties = new XmQ<string, string>();
        }

        /// <summary>
        /// Releases in a fixed order: the current plan, then axe, D, axg and the temporary
        /// database. A failure to close the temporary database is logged at level 3 and rethrown as
        /// a plain Exception.
        /// </summary>
        protected internal void re()
        {
            if (this.currentPlan != null)
            {
                this.currentPlan.WD();
                this.currentPlan = null;
            }
            if (this.axe != null)
            {
                this.axe.xA();
            }
            if (this.D != null)
            {
                this.D.xr();
            }
            if (this.axg != null)
            {
                this.axg.y();
            }
            if (this.S != null)
            {
                try
                {
                    this.S.xA();
                }
                catch (Exception exception)
                {
                    string message = "Temp database failed to close. Error: " + Xor.Ek(exception);
                    this.LL(message, 3);
                    throw new Exception(WX.O("Temp database creation failed. Error: {0}", new object[] { Xor.Ek(exception) }));
                }
                this.LL("Temp database closed successfully.", 3);
            }
        }

        /// <summary>
        /// The stored plan receives WD() and is dropped in re.
        /// </summary>
        public void mA(lF plan)
        {
            this.currentPlan = plan;
        }

        /// <summary>
        /// Returns an empty list when no query text is stored or the stored results are empty. When
        /// the given query is empty or matches the stored one through Xry.K, verbosity is at least
        /// 5 and a log file is set, each attribute of the last row is logged as "name : value"
        /// joined by " ; ".
        /// </summary>
        public XmT<Xaa> mC(string query)
        {
            if (Xor.Xk(this.G) || (this.lastResults == null || this.lastResults.C() <= 0))
            {
                return new XmT<Xaa>();
            }
            if (query == null || query.Equals("") || Xry.K(query, this.G))
            {
                if (this.OX() >= 5 && !Xor.Xk(this.s()))
                {
                    try
                    {
                        string text = "";
                        Xaa lastRow = this.lastResults.d(this.lastResults.C() - 1);
                        string[] names = lastRow.Qo();
                        for (int index = 0; index < names.Length; index++)
                        {
                            if (text.Length > 0)
                            {
                                text += " ; ";
                            }
                            text = text + names[index] + " : " + lastRow.WJ(names[index], 0);
                        }
                        this.LL("[LastResults] " + text + "\r\n", 5);
                    }
                    catch (XHa)
                    {
                    }
                }
            }
            return this.lastResults;
        }

        public XmT<Xaa> rb()
        {
            return this.lastResults;
        }

        /// <summary>
        /// Stores the query text with its results for mC and rb.
        /// </summary>
        public void Lp(string query, XmT<Xaa> results)
        {
            this.G = query;
            this.lastResults = results;
        }

        /// <summary>
        /// Fetches the plan's pending page and replaces it with whatever mT left in axm, so plan.o
        /// becomes null after the last page.
        /// </summary>
        public XmT<Xaa> mN(lF plan)
        {
            XmT<Xaa> rows = new XmT<Xaa>();
            if (plan.o == null)
            {
                return rows;
            }
            rows = this.mT(plan.o);
            plan.o = this.axm;
            return rows;
        }

        /// <summary>
        /// Runs one page request. The page becomes current and its query becomes axw. The method is
        /// 4 (GETDELETED) when the query's a().m() is set, otherwise 0 (GET). A non-empty result
        /// updates the next page through P; an empty one clears it. Errors are logged at level 0
        /// and rethrown, and Lm logs the page.
        /// </summary>
        public XmT<Xaa> mT(vH page)
        {
            XmT<Xaa> empty = new XmT<Xaa>();
            if (page == null)
            {
                return empty;
            }
            this.axm = page;
            this.axw = this.axm.d;
            Xra log = new Xra();
            XmT<Xaa> rows = null;
            try
            {
                int method = 0;
                if (!(this.axm.d == null || this.axm.d.a() == null || this.axm.d.a().m() == null))
                {
                    method = 4;
                }
                rows = this.y(this.axm.K, this.axm.l, method, Ty.Query);
                if (rows.C() > 0)
                {
                    Xaa lastRow = rows.d(rows.C() - 1);
                    this.P(lastRow, this.axm.l, this.axm.K, this.axm.d);
                }
                else
                {
                    this.rr();
                }
            }
            catch (Exception exception)
            {
                log.pW("Error: " + Xor.Ek(exception));
                this.LL(log.ToString(), 0);
                throw;
            }
            this.Lm(0, rows.C());
            return rows;
        }

        /// <summary>
        /// Hands the query to the executor created in rP, so this needs an opened connection.
        /// </summary>
        internal lF Ln(iZ query, XmT<li> items)
        {
            return this.queryExecutor.C(query, items);
        }

        /// <summary>
        /// Prepares the design-time metadata cache under lv.X(), creating the folder when needed. A
        /// cache.db last accessed more than 30 minutes ago is deleted after axf is released; at 45
        /// minutes it is recreated empty, at 10 minutes it is kept. Touching the access time at the
        /// end keeps an actively used file alive.
        /// </summary>
        internal void rI()
        {
            string folder = lv.X();
            DirectoryInfo directory = new DirectoryInfo(folder);
            if (!directory.Exists)
            {
                try
                {
                    directory.Create();
                }
                catch (Exception exception)
                {
                    throw WX.c("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { exception.Message });
                }
            }
            string path = Path.Combine(folder, "cache.db");
            FileInfo file = new FileInfo(path);
            if (file.Exists && DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30d)
            {
                if (this.axf != null)
                {
                    this.axf.xA();
                    this.axf = null;
                }
                try
                {
                    file.Delete();
                }
                catch (Exception exception)
                {
                    throw WX.c("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { exception.Message });
                }
            }
            if (this.axf == null)
            {
                this.axf = new jX(po.c.g(), "data source=file:" + path);
            }
            file = new FileInfo(path);
            if (file.Exists)
            {
                file.LastAccessTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Fills the design-time cache: table columns, then view columns, then procedure
        /// parameters. It returns at once when axf is missing or axf.xc() is true, and calls
        /// axf.xz() before writing.
        /// </summary>
        internal void rn()
        {
            if (this.axf == null || this.axf.xc())
            {
                return;
            }
            this.axf.xz();
            XmT<string> tableNames = new XmT<string>();
            XmT<Xaa> tables = this.mi(null);
            using (Xmv<Xaa> rows = tables.g())
            {
                while (rows.MoveNext())
                {
                    tableNames.Add(vk.y(rows.Current));
                }
            }
            using (Xmv<string> names = tableNames.g())
            {
                while (names.MoveNext())
                {
                    string name = names.Current;
                    XmT<Xaa> columns = this.X(name);
                    this.axf.n(name, false, columns);
                }
            }
            XmT<string> viewNames = new XmT<string>();
            XmT<Xaa> views = this.mJ(null);
            using (Xmv<Xaa> rows = views.g())
            {
                while (rows.MoveNext())
                {
                    viewNames.Add(vk.y(rows.Current));
                }
            }
            using (Xmv<string> names = viewNames.g())
            {
                while (names.MoveNext())
                {
                    string name = names.Current;
                    XmT<Xaa> columns = this.X(name);
                    this.axf.n(name, true, columns);
                }
            }
            XmT<Xaa> procedures = this.Oc();
            using (Xmv<Xaa> rows = procedures.g())
            {
                while (rows.MoveNext())
                {
                    string name = rows.Current.Qh("TableName");
                    XmT<Xaa> parameters = this.sK(name);
                    this.axf.WW(name, parameters);
                }
            }
        }

        public bool rT()
        {
            return this.isBusy;
        }

        /// <summary>
        /// Lists procedures defined by scripts and by sys_sps rows, which come from the metadata
        /// cache when enabled or from running the script, with storage errors ignored. Each name
        /// comes from TableName or ProcedureName and is uppercased when q() is true. A pattern
        /// keeps only names that match it through Xry.K.
        /// </summary>
        public XmT<Xaa> mZ(string pattern)
        {
            XmT<Xaa> result = new XmT<Xaa>();
            XmT<Xaa> procedures = this.mQ(Tk.StoredProcedure);
            Xmn input = new Xmn();
            string scriptFile = "sys_sps.rsd";
            string cacheTable = "sys_sps";
            if (Xor.y(Xor.v(this.l(), scriptFile)) || this.OT().E(scriptFile))
            {
                string scriptPath = Xor.v(this.l(), scriptFile);
                XmT<Xaa> systemRows = null;
                pj cache = null;
                try
                {
                    if (this.OP())
                    {
                        cache = this.OpenCache(this.OO(), this.Or());
                        try
                        {
                            systemRows = this.ReadFromCache(cache, cacheTable, pattern);
                        }
                        catch (Exception)
                        {
                            systemRows = null;
                        }
                    }
                    if (systemRows == null || systemRows.C() < 1)
                    {
                        Bl compiled = null;
                        if (XWi.X != null && XWi.X.ContainsKey(scriptPath))
                        {
                            compiled = (Bl)XDZ.d(XWi.X.I(scriptPath));
                        }
                        if (compiled == null)
                        {
                            systemRows = this.y(scriptPath, input, 0, Ty.Schema);
                        }
                        else
                        {
                            systemRows = this.q(compiled, input, 0, Ty.Schema);
                        }
                        if (this.OP())
                        {
                            try
                            {
                                this.StoreInCache(cache, cacheTable, systemRows);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    if (systemRows != null)
                    {
                        procedures.n(systemRows);
                    }
                }
                finally
                {
                    this.CloseCache(cache);
                }
            }
            for (int index = 0; index < procedures.C(); index++)
            {
                Xaa row = procedures.d(index);
                string name = row.Qh("TableName");
                if (name == null)
                {
                    name = row.Qh("ProcedureName");
                }
                if (this.q() && name != null)
                {
                    name = name.ToUpper();
                }
                if (Xor.Xk(pattern) || Xry.K(pattern, name))
                {
                    result.Add(vk.f(this.Ob(), this.OI(), name));
                }
            }
            return result;
        }

        public XmT<Xaa> sK(string procedure)
        {
            XmT<Xaa> parameters = new XmT<Xaa>();
            XmT<Xaa> items = this.sm(procedure);
            int ordinal = 0;
            for (int index = 0; index < items.C(); index++)
            {
                Xaa item = items.d(index);
                string type = item.Qh("info:type");
                if (type == null || !Xry.K(type, "INPUT"))
                {
                    continue;
                }
                string name = item.Qh("info:name");
                if (name != null && name.Contains("*"))
                {
                    continue;
                }
                if (name == null)
                {
                    name = item.Qh("ParameterName");
                }
                string dataType = item.Qh("xs:type");
                if (name == null)
                {
                    continue;
                }
                if (this.q())
                {
                    name = name.ToUpper();
                    if (procedure != null)
                    {
                        procedure = procedure.ToUpper();
                    }
                }
                Xaa parameter = vC.d();
                parameter.Wk("Id", "[" + procedure + "][@" + name + "]");
                parameter.Wk("ProcedureName", procedure);
                parameter.Wk("ParameterName", "@" + name);
                parameter.Wk("DataType", (dataType == null || dataType.Equals("")) ? "string" : dataType);
                parameter.Wk("SystemDataType", (dataType == null || dataType.Equals("")) ? "string" : dataType);
                parameter.Wk("Description", item.Qh("info:description"));
                parameter.Wk("Direction", "IN");
                parameter.Wk("Ordinal", Convert.ToString(ordinal++));
                parameter.Wk("Scale", Convert.ToString(vk.vp(parameter)));
                parameters.Add(parameter);
            }
            return parameters;
        }

        /// <summary>
        /// With sys_sps available, runs it in Query mode with sp set to the procedure and puts an
        /// engine info row first with items.q(0, info). ParameterName, Direction and SystemDataType
        /// are copied onto the info:name, info:type and xs:type attributes that sK reads. Otherwise
        /// a known script procedure is read as its .rsb, and any other name is read as a path
        /// through C.
        /// </summary>
        public XmT<Xaa> sm(string procedure)
        {
            XmT<Xaa> items;
            string scriptFile = "sys_sps.rsd";
            if (Xor.y(Xor.v(this.l(), scriptFile)) || this.OT().E(scriptFile))
            {
                Xmn input = new Xmn();
                Xaa info = this.axo.m();
                info.Wk("description", "Stored procedure listing from sys script.");
                string scriptPath = Xor.v(this.l(), scriptFile);
                input.g("sp", procedure);
                Bl compiled = null;
                if (XWi.X != null && XWi.X.ContainsKey(scriptPath))
                {
                    compiled = (Bl)XDZ.d(XWi.X.I(scriptPath));
                }
                if (compiled == null)
                {
                    items = this.y(scriptPath, input, 0, Ty.Query);
                }
                else
                {
                    items = this.q(compiled, input, 0, Ty.Query);
                }
                items.q(0, info);
                using (Xmv<Xaa> rows = items.g())
                {
                    while (rows.MoveNext())
                    {
                        Xaa row = rows.Current;
                        row.Wk("info:name", row.Qh("ParameterName"));
                        row.Wk("info:type", row.Qh("Direction"));
                        row.Wk("xs:type", row.Qh("SystemDataType"));
                    }
                }
            }
            else
            {
                XmT<Xaa> procedures = this.mQ(Tk.StoredProcedure);
                XmT<string> names = new XmT<string>();
                for (int index = 0; index < procedures.C(); index++)
                {
                    Xaa row = procedures.d(index);
                    string name = row.Qh("ParameterName");
                    if (name == null)
                    {
                        name = row.Qh("TableName");
                    }
                    names.Add(name.ToUpper());
                }
                // The comparison is done in uppercase, so "getuser" finds a script listed as
                // "GetUser".
                if (names.Contains(procedure.ToUpper()))
                {
                    items = this.s(procedure, false);
                }
                else
                {
                    items = this.C(procedure);
                }
            }
            return items;
        }

        public bool rX()
        {
            bool skipParsing = this.ParseBool(this.w(""));
            if (!skipParsing)
            {
                skipParsing = !XWi.l.s("ParseSql", true);
            }
            return skipParsing;
        }

        /// <summary>
        /// Reads NormalizeQuery; absent or empty means false.
        /// </summary>
        public bool rM()
        {
            string value = this.w("NormalizeQuery");
            if (!(value != null && value.Length > 0))
            {
                return false;
            }
            return this.ParseBool(value);
        }

        /// <summary>
        /// Culture for value conversion: InvariantCulture when the culture property is empty or
        /// "invariant" in any case. Any other name goes to CultureInfo.GetCultureInfo, which throws
        /// CultureNotFoundException for unknown names.
        /// </summary>
        public CultureInfo rW()
        {
            string name = this.w("culture");
            CultureInfo culture = CultureInfo.InvariantCulture;
            if (!(string.IsNullOrEmpty(name) || name.ToLowerInvariant().Equals("invariant")))
            {
                culture = CultureInfo.GetCultureInfo(name);
            }
            return culture;
        }

        public bool rc()
        {
            return this.ParseBool(this.w("AutoCache"));
        }

        /// <summary>
        /// Reads supportenhancedsql, and any exception counts as off; InitFunctions checks it.
        /// </summary>
        public bool ru()
        {
            try
            {
                return this.I("supportenhancedsql", false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string rZ()
        {
            return this.w("preloaddatalocation");
        }

        public bool yV()
        {
            return this.isOpen;
        }

        /// <summary>
        /// Sends every message to the log sink, prefixed with the connection id, whatever its
        /// level. logWriter receives only messages at or below verbosity, or at level -1: with
        /// verbosity 1, a level-5 message goes to the sink only. Any exception is swallowed so
        /// logging never breaks the caller.
        /// </summary>
        public void LL(string message, int level)
        {
            try
            {
                if (this.logSinkId != null)
                {
                    XFn sink = XFn.T(this.logSinkId);
                    sink.I(level, "[Connection: {0}]\t{1}", new string[] { this.GetUserConnectionId(), message });
                }
                if (this.logWriter != null)
                {
                    if (level != -1 && level > this.OX())
                    {
                        return;
                    }
                    this.logWriter.q(message);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the log sink from the log file path, the verbosity and maxlogfilesize. When no
        /// path is set but a listener exists, it uses "&lt;catalog&gt;.&lt;schema&gt;.LogSink.log".
        /// Failures are swallowed, leaving logging to the sink off.
        /// </summary>
        private void InitLogSink()
        {
            try
            {
                string path = this.GetLogFilePath();
                if (Xor.Xk(path) && this.logListener != null)
                {
                    path = this.Ob() + "." + this.OI() + ".LogSink.log";
                }
                if (path != null && path.Length > 0)
                {
                    XFn sink = XFn.X(path, this.OX(), this.OM());
                    if (this.logListener != null)
                    {
                        sink.y(this.logListener);
                    }
                    this.logSinkId = sink.P();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A relative logfile is joined onto I(), the connection location. For example, "trace.log"
        /// with location "C:\data" becomes "C:\data\trace.log".
        /// </summary>
        private string GetLogFilePath()
        {
            string path = this.s();
            if (path != null && path.Length > 0)
            {
                string baseFolder = this.I();
                if (!Path.IsPathRooted(path))
                {
                    path = Xor.v(baseFolder, path);
                }
            }
            return path;
        }

        /// <summary>
        /// Builds the cache jX from the provider, connection string, database type and options, and
        /// gives it this connection as h.
        /// </summary>
        internal jX yy()
        {
            jX cache = new jX(this.OO(), this.Or(), this.GetCacheDbType(), this.GetCacheOptions());
            cache.h = this;
            return cache;
        }

        /// <summary>
        /// Runs sys_connect for pooled connections when it exists, preferring a compiled copy.
        /// Unlike OZ, a missing script is not an error.
        /// </summary>
        internal void yq()
        {
            string scriptFile = "sys_connect.rsd";
            if (Xor.y(Xor.v(this.l(), scriptFile)) || this.OT().E(scriptFile))
            {
                string path = Xor.v(this.l(), scriptFile);
                Bl compiled = null;
                if (XWi.X != null && XWi.X.ContainsKey(path))
                {
                    compiled = (Bl)XDZ.d(XWi.X.I(path));
                }
                if (compiled == null)
                {
                    this.y(path, null, 0, Ty.Connect);
                }
                else
                {
                    this.q(compiled, null, 0, Ty.Connect);
                }
            }
        }

        /// <summary>
        /// Script context shared by the engine built in Ou and by the one that ApplyClientFilter
        /// builds.
        /// </summary>
        private static WW CreateScriptContext()
        {
            return Wv.y();
        }

        /// <summary>
        /// Runs a sys_ script in Schema mode and returns its rows, or null when the script is
        /// neither in the script folder nor in the profile. EnsureCatalog and EnsureSchema read
        /// null as no rows.
        /// </summary>
        private XmT<Xaa> RunSystemScript(string scriptFile, Xmn input)
        {
            if (!(Xor.y(Xor.v(this.l(), scriptFile)) || this.OT().E(scriptFile)))
            {
                return null;
            }
            string path = Xor.v(this.l(), scriptFile);
            Bl compiled = null;
            if (XWi.X != null && XWi.X.ContainsKey(path))
            {
                compiled = (Bl)XDZ.d(XWi.X.I(path));
            }
            if (compiled == null)
            {
                return this.y(path, input, 0, Ty.Schema);
            }
            return this.q(compiled, input, 0, Ty.Schema);
        }

        /// <summary>
        /// Logs one page and, after the last page, the whole query. A page line is written whenever
        /// another page is pending or earlier pages exist. For pages of 100, 100 and 40, three page
        /// lines are written, and the final line reports "240 results". A single page of 50 writes
        /// only the final line. The total is shown only when the query has a select part, and mode
        /// 2 adds "Schema Only".
        /// </summary>
        public void Lm(int mode, int count)
        {
            Xra log = new Xra();
            iZ query = this.axw.a();
            this.aye += count;
            // count < aye holds only after earlier pages have added to the total, so a single-page
            // result skips the page line.
            if (this.axm != null || count < this.aye)
            {
                log.pW("Page successful: " + count + " results (" + (Xmy.I() - this.ayd) + " ms) ");
                if (this.axm != null)
                {
                    log.pW("NextPage: [" + this.axm.a + "]. ");
                }
                this.LL(log.ToString(), 2);
                log.E(0);
            }
            if (this.axm == null)
            {
                log.pW("Executed query: [" + query.b() + "].");
                if (mode == 2)
                {
                    log.pW(" Mode: [Schema Only].");
                }
                log.pW(" Success: ");
                bool hasSelect = query.q() != null;
                if (hasSelect)
                {
                    log.pW(this.aye + " results ");
                }
                log.pW("(").pW(Xmy.I() - this.ayc).pW(" ms)");
                this.LL(log.ToString(), 1);
            }
        }
    }
}
