/*
 * Serves connection settings from a name-keyed collection and builds two date and value converters
 * from them. Names are lowercased on every read and write, so lookups through GetSetting,
 * GetBoolSetting and GetIntSetting ignore case. GetDateTimeSettings and GetSourceDateSettings each
 * build their converter on the first call, from the settings present at that moment. Later calls
 * return that same cached object, so settings added afterward don't change a converter that
 * already exists. Logging goes through the AdapterOptions passed in, when one was given.
 */
using System;

namespace QueryEngine
{
    internal class DriverSettings : IConnectionSettings, AdapterOptions, IConnectionEvents
    {
  
        /// <summary>
        /// Source of the logger for GetLogger; it may be null, and GetLogger then returns null.
        /// </summary>
        private AdapterOptions options;
        /// <summary>
        /// Converter cached by GetDateTimeSettings; null until that method is first called.
        /// </summary>
        private DataValueConverter dateTimeSettings;
        /// <summary>
        /// Converter cached by GetSourceDateSettings; null until that method is first called.
        /// </summary>
        private DataValueConverter sourceDateSettings;
        /// <summary>
        /// The constructor replaces this initial collection with the caller's, so GetSetting reads
        /// from and SetSetting acts on the collection the caller passed in.
        /// </summary>
        private HeaderCollection settings = new HeaderCollection();

        /// <summary>
        /// Keeps the caller's collection as is; GetSetting and SetSetting lowercase a name before
        /// using it, so entries keyed in lowercase are the ones those methods address.
        /// </summary>
        public DriverSettings(HeaderCollection values, AdapterOptions adapterOptions)
        {

            this.settings = values;
            this.options = adapterOptions;
        }
        /// <summary>
        /// No catalog is held here; the result is null on every call.
        /// </summary>
        public string GetCatalogName()
        {
            string result = null;
            return result;
        }
        public string GetSchemaName()
        {
            string result = null;
            return result;
        }
        /// <summary>
        /// Loops while the enumerator from t() reports UK() true, casts each UH() result to string,
        /// and returns the names in enumeration order in a new list.
        /// </summary>
        public TypedList<string> GetSettingNames()
        {
            TypedList<string> names = new TypedList<string>();
            AttributeEnumerator enumerator = this.settings.t();
            while (enumerator.UK())
            {
                names.Add((string)enumerator.UH());
            }
            TypedList<string> result;
            result = names;
            return result;
        }
        public BaseProvider GetCommandBuilder()
        {
            throw new Exception("Not implemented");
        }
        public BaseProvider GetConnectionFactory()
        {
            throw new Exception("Not implemented");
        }
        public TransactionPool GetTransactionScope()
        {
            throw new Exception("Not implemented");
        }
        public ConnectionOptions2 GetSession(bool create)
        {
            throw new Exception("Not implemented");
        }
        public SchemaInfo GetDriver()
        {
            throw new Exception("Not implemented");
        }
        /// <summary>
        /// Lowercases the name before the lookup, so "DateStringFormat" and "datestringformat"
        /// reach the same entry; a null name throws from ToLower, and the cast expects a string
        /// value.
        /// </summary>
        public string GetSetting(string name)
        {
            string value = (string)this.settings.M((object)name.ToLower());
            return value;
        }
        public void SetSetting(string name, string value)
        {
            // Lowercased the same way as in GetSetting, so both methods address the same key.
            bool exists = this.settings.ContainsKey((object)name.ToLower());
            // An existing key keeps its value: the collection is only touched when the key is
            // absent, so the first value set for a name wins.
            if (!exists)
            {
                this.settings.C(name.ToLower(), value);
            }
        }
        public TypeNameKey[] GetTables()
        {
            throw new Exception("Not implemented");
        }
        public NamedDescriptor[] GetColumnsOf(string table)
        {
            throw new Exception("Not implemented");
        }
        public CacheKey[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }
        public CacheKey[] GetForeignKeys(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }
        public ColumnMetadata[] GetIndexes(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }
        public ModuleDescriptor[] GetTriggers(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }
        public ScanSettings[] GetSequences(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }
        /// <summary>
        /// Ignores the key and returns null on every call.
        /// </summary>
        public object GetParameterValue(SettingKey key)
        {
            object result = null;
            return result;
        }
        public void SetEventHandler(FunctionDefinition handler)
        {

        }
        /// <summary>
        /// Returns null for every node.
        /// </summary>
        public Lookup GetConverter(IQueryNode node)
        {
            Lookup result = null;
            return result;
        }
        public IScopeProvider GetSchemaProvider()
        {
            throw new Exception("Not implemented");
        }
        public ExtraProperties GetProcedures()
        {
            throw new Exception("Not implemented");
        }
        public EvaluationContext GetTypeInfo()
        {
            throw new Exception("Not implemented");
        }
        public Configuration GetFunctions()
        {
            throw new Exception("Not implemented");
        }
        public Session GetUserTypes()
        {
            throw new Exception("Not implemented");
        }
        public object GetService(Type serviceType)
        {
            throw new Exception("Not implemented");
        }
        public void LogMessage(string message, int level, string category, string details)
        {
            throw new Exception("Not implemented");
        }
        public void Disconnect()
        {
            throw new Exception("Not implemented");
        }
        public void SetAuthentication(string user, string password, string domain)
        {
            throw new Exception("Not implemented");
        }
        public SynchronizedTable<string, ColumnCollection2> GetCache(IQueryNode node)
        {
            throw new Exception("Not implemented");
        }
        public ConnectionEvents GetStatistics()
        {
            throw new Exception("Not implemented");
        }
        public uint GetTimeout()
        {
            throw new Exception("Not implemented");
        }
        public DataConnection GetCursor()
        {
            throw new Exception("Not implemented");
        }
        public void Refresh()
        {
            throw new Exception("Not implemented");
        }
        public Diagnostics2 GetMetadata()
        {
            throw new Exception("Not implemented");
        }
        public TypedList<string> GetNamedList(string name)
        {
            throw new Exception("Not implemented");
        }
        /// <summary>
        /// Null when no AdapterOptions was supplied; otherwise whatever that options object
        /// returns.
        /// </summary>
        public ILogSink GetLogger()
        {
            ILogSink logger;
            if (this.options == null)
            {
                logger = null;
            }
            else
            {
                logger = this.options.GetLogger();
            }
            return logger;
        }
        /// <summary>
        /// Built once: the first call configures a clone of DataValueConverter.Default from the
        /// current settings and stores it, and later calls return that same object even if the
        /// settings have changed since.
        /// </summary>
        public DataValueConverter GetDateTimeSettings()
        {
            bool flag = this.dateTimeSettings != null;
            string format;
            DataValueConverter result;
            if (!flag)
            {
                this.dateTimeSettings = DataValueConverter.Default.Clone();
                // Boolean flags go through GetBoolSetting, so a missing or unreadable value falls
                // back to false here.
                this.dateTimeSettings.SetStrictDateParsing(this.GetBoolSetting("UseGMTForDates", false));
                // The UTC flag and the round-trip flag both read the same "convertdatetimetogmt"
                // setting.
                this.dateTimeSettings.SetTreatAsUtc(this.GetBoolSetting("convertdatetimetogmt", false));
                this.dateTimeSettings.SetRoundTrip(this.GetBoolSetting("convertdatetimetogmt", false));
                // A failure to resolve the "Current" culture is ignored, and the converter keeps
                // the culture that came with the clone.
                try
                {
                    this.dateTimeSettings.SetCulture(DataValueConverter.GetCurrentCulture("Current"));
                }
                catch (Exception)
                {
                    
                }
                // Each of the three formats uses its named setting unless StringUtil.yv reports
                // true for the value; in that case the fixed default assigned next applies, for
                // example "yyyy-MM-dd" for dates.
                format = this.GetSetting("DateTimeStringFormat");
                flag = !StringUtil.yv(format);
                if (!flag)
                {
                    format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                }
                this.dateTimeSettings.SetDateTimeFormat(format);
                format = this.GetSetting("DateStringFormat");
                flag = !StringUtil.yv(format);
                if (!flag)
                {
                    format = "yyyy-MM-dd";
                }
                this.dateTimeSettings.SetDateFormat(format);
                format = this.GetSetting("TimeStringFormat");
                flag = !StringUtil.yv(format);
                if (!flag)
                {
                    format = "HH:mm:ss.fff";
                }
                this.dateTimeSettings.SetTimeFormat(format);
                // This converter gets an empty numeric-format list, while GetSourceDateSettings
                // passes PreferredDateFormats.
                this.dateTimeSettings.SetNumericFormats(new string[0]);
                this.dateTimeSettings.SetDateMode(DataValueConverter.DateParseMode.Standard);
                this.dateTimeSettings.SetBooleanAsBit(this.GetBoolSetting("BooleanAsBit", false));
            }
            result = this.dateTimeSettings;
            return result;
        }
        /// <summary>
        /// Same build-once caching as GetDateTimeSettings, with options for values read from the
        /// source: lenient date mode, the source's own datetime format and the null-replacement
        /// flags.
        /// </summary>
        public DataValueConverter GetSourceDateSettings()
        {
            bool flag = this.sourceDateSettings != null;
            DataValueConverter result;
            if (!flag)
            {
                this.sourceDateSettings = DataValueConverter.Default.Clone();
                this.sourceDateSettings.SetStrictDateParsing(this.GetBoolSetting("UseGMTForDates", false));
                this.sourceDateSettings.SetRoundTrip(this.GetBoolSetting("convertdatetimetogmt", false));
                // Unlike the other flags, this one defaults to true when "ReportsGMTTime" is unset
                // or unreadable.
                this.sourceDateSettings.SetTreatAsUtc(this.GetBoolSetting("ReportsGMTTime", true));
                DataValueConverter converter = this.sourceDateSettings;
                // The array always has one element, even when "PreferredDateFormats" is unset and
                // that element is null.
                string[] formats = new string[1];
                formats[0] = this.GetSetting("PreferredDateFormats");
                converter.SetNumericFormats(formats);
                // The source datetime format is applied only when yv reports false for it;
                // otherwise an empty format string is set.
                flag = StringUtil.yv(this.GetSetting("SourceDatetimeStringFormat"));
                if (!flag)
                {
                    this.sourceDateSettings.SetDateTimeFormat(this.GetSetting("SourceDatetimeStringFormat"));
                }
                else
                {
                    this.sourceDateSettings.SetDateTimeFormat("");
                }
                this.sourceDateSettings.SetDateFormat("yyyy-MM-dd");
                this.sourceDateSettings.SetPassThroughUnknown(this.GetBoolSetting("replaceinvaliddateswithnull", false));
                this.sourceDateSettings.SetNullOnError(this.GetBoolSetting("ReplaceInvalidTypesWithNull", false));
                this.sourceDateSettings.SetDateMode(DataValueConverter.DateParseMode.Lenient);
                // The scale is 3 when "defaulttimestampscale" is missing or when reading it
                // throws.
                this.sourceDateSettings.SetTimestampScale(this.GetIntSetting("defaulttimestampscale", 3));
                this.sourceDateSettings.SetEpochOffset(StringUtil.Qs(this.GetSetting("EmptyDateValue"), null));
            }

            result = this.sourceDateSettings;
            return result;
        }
        /// <summary>
        /// Any exception from reading or converting the setting is caught and defaultValue is
        /// returned, so a bad setting value never reaches the caller as a failure.
        /// </summary>
        public bool GetBoolSetting(string name, bool defaultValue)
        {
            try
            {
                return StringUtil.QX(this.GetSetting(name), defaultValue);
            }
            catch (System.Exception) { }
            return defaultValue;
        }
        /// <summary>
        /// Same catch-and-default rule as GetBoolSetting, applied to integer settings.
        /// </summary>
        public int GetIntSetting(string name, int defaultValue)
        {
            try
            {
                return StringUtil.Qj(this.GetSetting(name), defaultValue);
            }
            catch (System.Exception) { }
            return defaultValue;
        }
        public object GetValueOf(SettingKey key)
        {
            throw new Exception("Not implemented");
        }
        public string GetStringValue(SettingKey key, string defaultValue)
        {
            throw new Exception("Not implemented");
        }
        public string[] GetStringArray(SettingKey key, string[] defaultValue)
        {
            throw new Exception("Not implemented");
        }
        /// <summary>
        /// Ignores the key and always returns defaultValue.
        /// </summary>
        public bool GetBoolValue(SettingKey key, bool defaultValue)
        {
            bool result = defaultValue;
            return result;
        }
        public int GetIntValue(SettingKey key, int defaultValue)
        {
            throw new Exception("Not implemented");
        }
        public bool HasSetting(string name)
        {
            throw new Exception("Not implemented");
        }
        public string GetName()
        {
            throw new Exception("Not implemented");
        }
        public ConnectionInfo GetErrorCollection()
        {
            throw new Exception("Not implemented");
        }
        public void OnInfoMessage(string message, int level)
        {
            throw new Exception("Not implemented");
        }
        public void OnError(Exception error, int level)
        {
            throw new Exception("Not implemented");
        }
    }
}
