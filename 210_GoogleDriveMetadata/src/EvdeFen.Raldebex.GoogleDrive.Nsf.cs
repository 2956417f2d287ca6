/*
 * Serves one connection's settings from a name-to-value map and passes logging through to a shared
 * settings object supplied by the caller. GetSetting and SetSetting lowercase every name before
 * touching the map, and SetSetting only adds names that are not yet present. GetBoolSetting and
 * GetIntSetting sit on top of GetSetting and fall back to the caller's default on any error. Both
 * date-time formatter getters build their formatter from these settings on the first call and
 * return that same instance afterwards, so settings changed later never reach it.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.Common;
using System.CodeDom.Compiler;
using System.Resources;

namespace GoogleDrive.Metadata
{
    internal class ConnectionSettingsProvider : Caa, CaO, Caw {
        // Shared configuration information is owned by the caller
        private CaO sharedSettings;
        /// <summary>
        /// Built by GetDateTimeFormatSettings on its first call and kept for the life of this
        /// object; null until then.
        /// </summary>
        private CultureAwareFormatter dateTimeFormatter;
        /// <summary>
        /// Built by GetSourceDateTimeSettings from the source-side settings on its first call; null
        /// until then.
        /// </summary>
        private CultureAwareFormatter sourceDateTimeFormatter;
        /// <summary>
        /// Every accessor lowercases the name before using it, so entries stored under mixed-case
        /// keys cannot be found; the constructor replaces this initial empty map with the caller's
        /// map.
        /// </summary>
        private jXO settings = new jXO();

        /// <summary>
        /// shared may be null, in which case GetLogger returns null instead of delegating.
        /// </summary>
        public ConnectionSettingsProvider(jXO values, CaO shared) {
            settings = values;
            sharedSettings = shared;
        }

        /// <summary>
        /// Returns null, so this provider never supplies a default catalog; GetDefaultSchema below
        /// does the same for the schema.
        /// </summary>
        public string GetDefaultCatalog() {
            return null;
        }

        public string GetDefaultSchema() {
            return null;
        }

        /// <summary>
        /// Walks the map's key cursor and collects every key in cursor order, including keys added
        /// later through SetSetting.
        /// </summary>
        public ChangeList<string> GetAllKeys() {
            ChangeList<string> keys = new ChangeList<string>();
            KeyCursor cursor = settings.E();
            while (cursor.Oc()) {
                keys.Add((string)cursor.Oe());
            }

            return keys;
        }

        public DatabaseConnection GetCommand() {
            throw new Exception("Not implemented");
        }

        public DatabaseConnection GetTransactionCommand() {
            throw new Exception("Not implemented");
        }

        public CMb GetSchemaProvider() {
            throw new Exception("Not implemented");
        }

        public DatabaseContext GetDataContext(bool create) {
            throw new Exception("Not implemented");
        }

        public CLN GetMetadata() {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// The name is lowercased first, so "UseGMTForDates" and "usegmtfordates" read the same
        /// entry; for a missing name the map's own result is returned, which callers then test with
        /// ConnectionStringUtil.BU.
        /// </summary>
        public string GetSetting(string name) {
            string value = (string)settings.da(name.ToLower());
            return value;
        }

        /// <summary>
        /// First write wins: if the lowercased name already exists the new value is dropped without
        /// error, e.g. SetSetting("Timeout", "30") after "timeout" was stored as "10" leaves "10".
        /// </summary>
        public void SetSetting(string name, string value) {
            if (!settings.ContainsKey(name.ToLower())) {
                settings.ne(name.ToLower(), value);
            }
        }

        public uYP[] GetViews() {
            throw new Exception("Not implemented");
        }

        public uEs[] GetTables(string catalog) {
            throw new Exception("Not implemented");
        }

        public uXj[] GetColumns(string catalog, string schema, string table) {
            throw new Exception("Not implemented");
        }

        public uXj[] GetIndexes(string catalog, string schema, string table) {
            throw new Exception("Not implemented");
        }

        public ColumnInfo[] GetForeignKeys(string catalog, string schema, string table) {
            throw new Exception("Not implemented");
        }

        public uEz[] GetProcedures(string catalog, string schema, string procedure) {
            throw new Exception("Not implemented");
        }

        public uXk[] GetParameters(string catalog, string schema, string procedure) {
            throw new Exception("Not implemented");
        }

        public object GetOption(uEd option) {
            object value = null;
            return value;
        }

        public void SetTrace(CHE trace) {
        }

        public CMY GetMapping(IStatement statement) {
            CMY mapping = null;
            return mapping;
        }

        public CzM GetSequences() {
            throw new Exception("Not implemented");
        }

        public uCf GetTriggers() {
            throw new Exception("Not implemented");
        }

        public CEs GetUsers() {
            throw new Exception("Not implemented");
        }

        public Cgd GetRoles() {
            throw new Exception("Not implemented");
        }

        public object GetService(Type serviceType) {
            throw new Exception("Not implemented");
        }

        public void WriteLog(string source, int level, string message, string category) {
            throw new Exception("Not implemented");
        }

        public void ResetState() {
            throw new Exception("Not implemented");
        }

        public void SetConstraint(string catalog, string schema, string table) {
            throw new Exception("Not implemented");
        }

        public NameValueMap<string, SchemaMapping> GetTypeMap(IStatement statement) {
            throw new Exception("Not implemented");
        }

        public CEf GetStatistics() {
            throw new Exception("Not implemented");
        }

        public uint GetTimeout() {
            throw new Exception("Not implemented");
        }

        public FileConnection GetCache() {
            throw new Exception("Not implemented");
        }

        public void CloseSession() {
            throw new Exception("Not implemented");
        }

        public CMv GetSession() {
            throw new Exception("Not implemented");
        }

        public ChangeList<string> GetKeysFor(string name) {
            throw new Exception("Not implemented");
        }

        public TransferLogger GetLogger() {
            // Without a shared settings object there is no logger, so callers must check the
            // result for null before logging.
            if (sharedSettings == null) {
                return null;
            }
            else {
                return this.sharedSettings.GetLogger();
            }
        }

        public CultureAwareFormatter GetDateTimeFormatSettings() {
            // Only the first call builds the formatter; every later call returns the cached one
            // even if settings have changed since.
            if (dateTimeFormatter == null) {
                // Changing global conversion settings or current timezone mutate this instance
                // App must supply its own setting values because not using global machine settings
                dateTimeFormatter = CultureAwareFormatter.I.N();
                // Each flag comes through GetBoolSetting, so a missing or unreadable value becomes
                // false here.
                dateTimeFormatter.T(GetBoolSetting("UseGMTForDates", false));
                dateTimeFormatter.K(GetBoolSetting("convertdatetimetogmt", false));
                dateTimeFormatter.b(GetBoolSetting("convertdatetimetogmt", false));
                // A failure while resolving the "Current" time zone is swallowed and the formatter
                // keeps whatever zone it already had.
                try {
                    dateTimeFormatter.pI(CultureAwareFormatter.pJ("Current"));
                }
                catch (Exception) { }

                // Each format falls back to a fixed pattern when its setting is empty, e.g. with
                // no DateTimeStringFormat the pattern becomes yyyy-MM-dd'T'HH:mm:ss.fffzzz.
                string format = GetSetting("DateTimeStringFormat");
                if (ConnectionStringUtil.BU(format)) {
                    format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                }
                dateTimeFormatter.pf(format);
                format = GetSetting("DateStringFormat");
                if (ConnectionStringUtil.BU(format)) {
                    format = "yyyy-MM-dd";
                }
                dateTimeFormatter.pp(format);
                format = GetSetting("TimeStringFormat");
                if (ConnectionStringUtil.BU(format)) {
                    format = "HH:mm:ss.fff";
                }
                dateTimeFormatter.pS(format);
                dateTimeFormatter.m(new string[0]);
                dateTimeFormatter.pA(CultureAwareFormatter.Bt.wc);
                dateTimeFormatter.pK(GetBoolSetting("BooleanAsBit", false));
            }

            return this.dateTimeFormatter;
        }

        public CultureAwareFormatter GetSourceDateTimeSettings() {
            // Cached the same way as the formatter above, but here ReportsGMTTime defaults to true
            // and the date pattern is fixed at yyyy-MM-dd instead of coming from settings.
            if (sourceDateTimeFormatter == null) {
                // Changing global conversion settings or current timezone mutate this instance
                // App must supply its own setting values because not using global machine settings
                sourceDateTimeFormatter = CultureAwareFormatter.I.N();
                sourceDateTimeFormatter.T(GetBoolSetting("UseGMTForDates", false));
                sourceDateTimeFormatter.b(GetBoolSetting("convertdatetimetogmt", false));
                sourceDateTimeFormatter.K(GetBoolSetting("ReportsGMTTime", true));
                // When PreferredDateFormats is not set the array still holds exactly one entry,
                // the value GetSetting returned for the missing name.
                sourceDateTimeFormatter.m(new string[] { GetSetting("PreferredDateFormats") });
                // A non-empty SourceDatetimeStringFormat replaces the default pattern; otherwise
                // the same default as the target formatter is used.
                if (!ConnectionStringUtil.BU(GetSetting("SourceDatetimeStringFormat"))) {
                    sourceDateTimeFormatter.pf(GetSetting("SourceDatetimeStringFormat"));
                }
                else {
                    sourceDateTimeFormatter.pf("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
                }
                sourceDateTimeFormatter.pp("yyyy-MM-dd");
                sourceDateTimeFormatter.R(GetBoolSetting("replaceinvaliddateswithnull", false));
                sourceDateTimeFormatter.o(GetBoolSetting("ReplaceInvalidTypesWithNull", false));
                sourceDateTimeFormatter.pA(CultureAwareFormatter.Bt.TX);
                // The scale falls back to 3 when defaulttimestampscale is missing or cannot be
                // read as an integer.
                sourceDateTimeFormatter.pq(GetIntSetting("defaulttimestampscale", 3));
                sourceDateTimeFormatter.pT(ConnectionStringUtil.cP(GetSetting("EmptyDateValue"), null));
            }

            return this.sourceDateTimeFormatter;
        }

        /// <summary>
        /// Any exception from the lookup or the conversion is caught and the default is returned,
        /// so a malformed value never reaches the caller as an exception.
        /// </summary>
        public bool GetBoolSetting(string name, bool defaultValue) {
            try {
                return ConnectionStringUtil.cG(GetSetting(name), defaultValue);
            }
            catch (Exception) {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same fallback rule as GetBoolSetting: any error during lookup or conversion yields
        /// defaultValue.
        /// </summary>
        public int GetIntSetting(string name, int defaultValue) {
            try {
                return ConnectionStringUtil.cS(GetSetting(name), defaultValue);
            }
            catch (Exception) {
                return defaultValue;
            }
        }

        public object GetValue(uEd option) {
            throw new Exception("Not implemented");
        }

        public string GetStringOption(uEd option, string defaultValue) {
            throw new Exception("Not implemented");
        }

        public string[] GetStringArrayOption(uEd option, string[] defaultValue) {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Ignores the option and hands back the caller's default unchanged.
        /// </summary>
        public bool GetBoolOption(uEd option, bool defaultValue) {
            bool value = defaultValue;
            return value;
        }

        public int GetIntOption(uEd option, int defaultValue) {
            throw new Exception("Not implemented");
        }

        public bool HasSetting(string name) {
            throw new Exception("Not implemented");
        }

        public string GetVersion() {
            throw new Exception("Not implemented");
        }

        public uEt GetLocale() {
            throw new Exception("Not implemented");
        }

        public void SetIntSetting(string name, int value) {
            throw new Exception("Not implemented");
        }

        public void LogError(Exception error, int level) {
            throw new Exception("Not implemented");
        }
    }
}
