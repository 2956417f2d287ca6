namespace ConnectionProperties {
  internal partial class DataConnection : BaseConnection, ConnectionHandle, IIndexWriter {
    internal sealed partial class ConnectionLifecycle {
      /// <summary>
      /// The four values are distinct powers of two, so they can be OR-ed together as bit flags;
      /// only FlagSixteen is visible outside this class.
      /// </summary>
      private static long FlagTwo = 2L;
      private static long FlagFour = 4L;
      private static long FlagEight = 8L;
      public static long FlagSixteen = 16L;
    }

    /// <summary>
    /// A nullable field holds null when its property is missing, empty or fails to parse, so
    /// callers can tell "unset" from a real value and apply their own default. The plain bool
    /// fields always get a value, because Load reads them with an explicit default.
    /// </summary>
    protected internal sealed class ConnectionSettings {
      public int? DefaultColumnSize;
      public int? DefaultDecimalPrecision;
      public int? DefaultDecimalScale;
      public int? DefaultTimestampScale;
      public int? BooleanColumnSize;
      public int? DateTimeColumnSize;
      public int? TimeColumnSize;
      public int? DateColumnSize;
      public string LogFilePath;
      public string LogModules;
      internal int? MaxColumnSize;
      public int? MaxPrecision;
      public int? MaxKeyColumnSize;
      public bool? Offline;
      public bool? QueryPassthrough;
      public bool? DisableTelemetry;
      public bool ReturnCatalog;
      public bool ReturnSchema;
      public bool ReturnViewsAsTables;
      public bool MapResultColumnsAsOutParameters;
      public string BrowsableSchemas;
      public string Tables;
      public string Views;
      public bool UpperCaseIdentifiers;
      public bool ConvertDateTimeToGmt;
      /// <summary>
      /// Only Load sets this to true and only Reset clears it; it decides whether Load reads the
      /// properties again.
      /// </summary>
      private bool loaded;

      public ConnectionSettings() {
        loaded = false;
      }

      /// <summary>
      /// Uses double-checked locking: the unlocked test makes calls after the first one cheap, and
      /// the second test inside the lock stops a thread that waited on the lock from reading
      /// everything again. The flag is set only as the last step, so if any read throws, loaded
      /// stays false and the next call retries the whole load.
      /// </summary>
      public void Load(DataConnection connection) {
        if (loaded) {
          return;
        }
        lock (this) {
          if (loaded) {
            return;
          }
          DefaultColumnSize = ReadIntSetting(connection, "defaultcolumnsize");
          DefaultDecimalPrecision = ReadIntSetting(connection, "defaultdecimalprecision");
          DefaultDecimalScale = ReadIntSetting(connection, "defaultdecimalscale");
          DefaultTimestampScale = ReadIntSetting(connection, "defaulttimestampscale");
          BooleanColumnSize = ReadIntSetting(connection, "booleancolumnsize");
          DateTimeColumnSize = ReadIntSetting(connection, "datetimecolumnsize");
          DateColumnSize = ReadIntSetting(connection, "datecolumnsize");
          TimeColumnSize = ReadIntSetting(connection, "timecolumnsize");
          LogFilePath = GetLogFile(connection);
          LogModules = GetLogModules(connection);
          MaxPrecision = ReadIntSetting(connection, "maxprecision");
          MaxKeyColumnSize = ReadIntSetting(connection, "MaxKeyColumnSize");
          Offline = ReadBoolSetting(connection, "offline");
          // The property name comes from ProviderSettings.Properties.GetName, given the option and
          // the text QueryPassthrough, rather than from a fixed literal.
          QueryPassthrough = ReadBoolSetting(connection, ProviderSettings.Properties.GetName(ConfigOption.QueryPassthrough, "QueryPassthrough"));
          DisableTelemetry = ReadBoolSetting(connection, "DisableTelemetry");
          // The environment variable is read only when the property gave null. An explicit
          // property value wins: property "false" with environment "true" leaves DisableTelemetry
          // false.
          if (!DisableTelemetry.HasValue) {
            DisableTelemetry = ReadEnvironmentBool("DisableTelemetry");
          }
          // These fields go through GetBoolProperty with a default and are never null:
          // ReturnCatalog and ReturnSchema default to true, and the others default to false.
          ReturnCatalog = connection.GetBoolProperty("ReturnCatalog", true);
          ReturnSchema = connection.GetBoolProperty("ReturnSchema", true);
          ReturnViewsAsTables = connection.GetBoolProperty("ReturnViewsAsTables", false);
          MapResultColumnsAsOutParameters = connection.GetBoolProperty("MapResultColumnsAsOutParameters", false);
          // Schema, table and view lists are kept as raw strings, exactly as GetProperty returns
          // them; nothing here splits or checks them.
          BrowsableSchemas = connection.GetProperty("BrowsAbleSchemas");
          Tables = connection.GetProperty("Tables");
          Views = connection.GetProperty("Views");
          UpperCaseIdentifiers = connection.GetBoolProperty("UpperCaseIdentifiers", false);
          ConvertDateTimeToGmt = connection.GetBoolProperty("convertdatetimetogmt", false);
          loaded = true;
        }
      }

      /// <summary>
      /// Only the flag is cleared. The fields keep their old values until the next Load assigns
      /// each of them again.
      /// </summary>
      public void Reset() {
        loaded = false;
      }

      private string GetLogModules(DataConnection connection) {
        string modules = connection.GetProperty("Logmodules");
        return modules;
      }

      private string GetLogFile(DataConnection connection) {
        // A configured EVDEFEN_LOG_FILE value takes precedence, and the Logfile property is only
        // consulted when that value is null or empty.
        string logFile = ConfigReader.GetValue("EVDEFEN_LOG_FILE", (string)null, (ILogSink2)null);
        if (StringUtil2.IsNullOrEmpty(logFile)) {
          logFile = connection.GetProperty("Logfile");
        }
        // A relative value is combined with the connection's log directory, so "driver.log" ends
        // up inside that directory. Absolute paths and values that contain "://" are kept as
        // given. If combining throws, the relative value is returned unchanged.
        if (logFile != null && logFile.Length > 0) {
          if (!StringUtil2.IsAbsolutePath(logFile) && logFile.IndexOf("://") < 0) {
            try {
              logFile = StringUtil2.CombinePath(connection.GetLogDirectory(), logFile);
            } catch (System.Exception ex) {
            }
          }
        }
        return logFile;
      }

      /// <summary>
      /// Returns null for a missing or empty value, and also when parsing throws, so a malformed
      /// property reads as unset instead of making Load fail.
      /// </summary>
      private int? ReadIntSetting(DataConnection connection, string name) {
        string value = connection.GetProperty(name);
        if (!StringUtil2.IsNullOrEmpty(value)) {
          try {
            return new int?(StringUtil2.ParseInt(value, 0));
          } catch (System.Exception ex) {
          }
        }
        return default(int?);
      }

      /// <summary>
      /// Same pattern as ReadIntSetting: missing, empty or unparsable values give null, and parse
      /// exceptions are swallowed.
      /// </summary>
      private bool? ReadBoolSetting(DataConnection connection, string name) {
        string value = connection.GetProperty(name);
        if (!StringUtil2.IsNullOrEmpty(value)) {
          try {
            return new bool?(StringUtil2.ParseBool(value, false));
          } catch (System.Exception ex) {
          }
        }
        return default(bool?);
      }

      /// <summary>
      /// Reads the process environment instead of the connection, with the same null-on-empty and
      /// null-on-parse-failure rules.
      /// </summary>
      private bool? ReadEnvironmentBool(string name) {
        string value = System.Environment.GetEnvironmentVariable(name);
        if (!StringUtil2.IsNullOrEmpty(value)) {
          try {
            return new bool?(StringUtil2.ParseBool(value, false));
          } catch (System.Exception ex) {
          }
        }
        return default(bool?);
      }
    }

    /// <summary>
    /// Only holds references, with each field typed by its interface; nothing in this class assigns
    /// or uses them.
    /// </summary>
    internal sealed class ServiceContainer {
      public IHandleHolder MetadataReader;
      public IAttributeReader ErrorReporter;
      public IExpressionFactory TypeMapper;
      public IArrayProvider ConversionTable;
      public IRowReader ConnectionFactory;
      public IStringArrays Transactor;
      public IQueryFactory CommandBuilder;
      public IQueryRunner ResultReader;
    }

    /// <summary>
    /// Writes a property map out as a connection string. The first constructor uses the owner's
    /// ConnectionProperties, and the second parses a string. The private one passes the option bits
    /// into nested rebuilds; filters are not passed along, so nested strings are built without
    /// them.
    /// </summary>
    internal sealed class ConnectionStringBuilder {
      private DataConnection owner;
      private ConnectionProperties2<string, object> properties;
      private ElementList<string> filters;
      /// <summary>
      /// Bit flags read by BuildString and AppendEntry: 1 sorts names; 16 masks excluded and
      /// external-token values; 32 masks internal values; 256, 512, 1024, 2048 and 4096 each skip
      /// one category of property; 8192 drops values that are not strings.
      /// </summary>
      private int options;

      public ConnectionStringBuilder(DataConnection connection) {
        owner = connection;
        properties = connection.ConnectionProperties;
      }

      public ConnectionStringBuilder(DataConnection connection, string connectionString) {
        owner = connection;
        properties = ParseProperties(connectionString);
      }

      private ConnectionStringBuilder(DataConnection connection, ConnectionProperties2<string, object> values, int flags) {
        owner = connection;
        properties = values;
        options = flags;
      }

      public void SetOptions(int flags) {
        options = flags;
      }

      /// <summary>
      /// The list is created on first use. BuildString compares filter names to property names
      /// without regard to case.
      /// </summary>
      public void AddFilter(string name) {
        if (filters == null) {
          filters = new ElementList<string>();
        }
        filters.Add(name);
      }

      /// <summary>
      /// Collects every key, optionally sorts them, then handles each name in turn. Each filter
      /// that equals the name, ignoring case, appends that entry right away. The name then still
      /// goes through the skip checks and the final append.
      /// </summary>
      public string BuildString() {
        ConnectionStringAssembler assembler = new ConnectionStringAssembler();
        ColumnTypeMappings names = new ColumnTypeMappings();
        IBoxedSource keys = properties.GetKeys();
        while (keys.HasValue()) {
          string name = (string)keys.GetBoxed();
          names.Add(name);
        }
        // Without bit 1, names come out in the order the key source returned them.
        if ((options & 1) > 0) {
          names.Sort();
        }
        for (int i = 0; i < names.Size(); i++) {
          string name = (string)names.Get(i);
          if (filters != null) {
            RowEnumerator<string> enumerator = filters.Iterate();
            try {
              while (enumerator.MoveNext()) {
                string filter = enumerator.Current;
                if (StringUtil2.EqualsIgnoreCase(filter, name)) {
                  AppendEntry(assembler, name);
                }
              }
            } finally {
              // The finally block disposes the enumerator even when AppendEntry throws partway
              // through the filter loop.
              if (((System.IDisposable)enumerator) != null) {
                ((System.IDisposable)enumerator).Dispose();
              }
            }
          }
          // Each set bit drops one category, and the first category that matches skips the name.
          // With options 4352 (256 | 4096), both visible and hidden properties are left out.
          if ((options & 256) > 0)
            if (owner.IsVisibleProperty(name))
              continue;
          if ((options & 512) > 0)
            if (owner.IsLogSetting(name))
              continue;
          if ((options & 1024) > 0)
            if (owner.IsKeyProperty(name))
              continue;
          if ((options & 2048) > 0)
            if (owner.IsDefaultHiddenProperty(name))
              continue;
          if ((options & 4096) > 0)
            if (owner.IsHiddenProperty(name))
              continue;
          AppendEntry(assembler, name);
        }
        string result = assembler.Build();
        return result;
      }

      /// <summary>
      /// "connectionobject" is never written; this test is case-sensitive, unlike the filter and
      /// nested-name tests.
      /// </summary>
      private void AppendEntry(ConnectionStringAssembler assembler, string name) {
        if (name.Equals("connectionobject")) {
          return;
        }
        object value = properties.Get(name);
        string text = null;
        // A value that is not a string is either dropped (bit 8192) or written as the decimal text
        // of its hash code.
        if (!(value is string)) {
          if ((options & 8192) > 0) {
            return;
          }
          text = (string.Concat(value.GetHashCode()));
        } else {
          text = ((string)value);
        }
        // Masking applies only to non-empty string values. Bit 16 replaces an excluded property
        // with ***** and otherwise hides an external-token value behind its scheme. Bit 32 runs
        // afterwards and can overwrite either result, so with options 48 an internal
        // external-token value ends up as *****.
        if (value is string && !StringUtil2.IsNullOrEmpty((string)value)) {
          if ((options & 16) > 0) {
            if (owner.IsExcludedProperty(name)) {
              text = "*****";
            } else {
              if (owner.IsExternalTokenSetting(name, text)) {
                text = "externalToken://*****";
              }
            }
          }
          if ((options & 32) > 0)
            if (owner.IsInternalProperty(name))
              text = "*****";
        }
        // These four properties hold connection strings of their own. Each is parsed and rebuilt
        // recursively with the same options, so skipping and masking also reach the nested values.
        if (StringUtil2.EqualsIgnoreCase("cacheconnection", name) || StringUtil2.EqualsIgnoreCase("other", name) || StringUtil2.EqualsIgnoreCase("profilesettings", name) || StringUtil2.EqualsIgnoreCase("ssoproperties", name)) {
          text = new ConnectionStringBuilder(owner, ParseProperties(text), options).BuildString();
        }
        assembler.Append(name, text);
      }

      /// <summary>
      /// A parse exception is swallowed; pairs read before the error stay in the map, so malformed
      /// input gives a partial or empty map instead of an error.
      /// </summary>
      private ConnectionProperties2<string, object> ParseProperties(string connectionString) {
        ConnectionProperties2<string, object> values = new ConnectionProperties2<string, object>();
        try {
          ConnectionStringParser parser = new ConnectionStringParser(connectionString);
          ConnectionStringPair pair;
          while ((pair = parser.Next()) != null) {
            values.Put(pair.Key, (object)pair.Value);
          }
        } catch (System.Exception ex) {
        }
        ConnectionProperties2<string, object> result = values;
        return result;
      }
    }

    /// <summary>
    /// Walks an expression tree and collects the metadata of every column reference it finds. Each
    /// node is returned unchanged; the collected list is the real output.
    /// </summary>
    private sealed class NameMappingRewriter : ExpressionRewriter {
      /// <summary>
      /// Keys must be lower-case table names, because the qualifier name is lowered before lookup.
      /// </summary>
      private readonly ConnectionProperties2<string, ColumnMetadataSet> mappings;
      private ColumnMetadataSet result = new ColumnMetadataSet();
      public NameMappingRewriter(ConnectionProperties2<string, ColumnMetadataSet> tableColumns) {
        mappings = tableColumns;
      }

      /// <summary>
      /// For a qualified column whose table is known, the column is looked up by name and alias,
      /// and the first hit is recorded and ends the search. Otherwise every table is scanned and
      /// every hit is added, so an unqualified name found in two tables adds two entries. A
      /// LiteralColumn is handled by recursing into its inner node.
      /// </summary>
      protected override ColumnEntry RewriteNode(ColumnEntry node) {
        if (node is ComputedColumnInfo) {
          ComputedColumnInfo column = (ComputedColumnInfo)node;
          FilterBuilder qualifier = column.GetQualifier();
          if (qualifier != null && qualifier.GetName() != null) {
            string table = qualifier.GetName().ToLower();
            if (mappings.ContainsKey(table)) {
              ColumnMetadataSet columns = mappings.Get(table);
              int index = columns.IndexOf(column.GetColumnName(), column.GetTableAlias());
              if (index > -1) {
                result.Add(columns.Get(index));
                return node;
              }
            }
          }
          // Reached when there is no qualifier, the table is unknown, or the known table lacks the
          // column.
          IBoxedSource keys = mappings.GetKeys();
          while (keys.HasValue()) {
            string table = keys.GetBoxed().ToString();
            ColumnMetadataSet columns = mappings.Get(table);
            int index = columns.IndexOf(column.GetColumnName(), column.GetTableAlias());
            if (index > -1) {
              result.Add(columns.Get(index));
            }
          }
          return node;
        } else {
          if (node is LiteralColumn) {
            RewriteNode(node.GetInner());
            return node;
          }
        }
        return base.RewriteNode(node);
      }

      /// <summary>
      /// The result is reset on each call, so one instance can be reused. Any exception during the
      /// walk is swallowed, and the metadata gathered up to that point is returned.
      /// </summary>
      public ColumnMetadataSet Rewrite(ColumnEntry node) {
        try {
          result = new ColumnMetadataSet();
          RewriteNode(node);
        } catch (System.Exception ex) {
        }
        ColumnMetadataSet columns = result;
        return columns;
      }
    }

    /// <summary>
    /// Builds its session lazily on the first Download, using settings from the connection, and
    /// also serves as that session's transfer listener, where only three callbacks produce log
    /// output.
    /// </summary>
    internal sealed class S3Downloader : ITransferListener, IStructuredWriter {
      private ConnectionHandle connectionSource;
      private LegacySession s3Client;
      private ILogSink2 logger;
      public S3Downloader(ConnectionHandle connection) {
        connectionSource = connection;
      }

      /// <summary>
      /// Steps run in order: create the session once, parse the URL, set the bucket, resolve the
      /// region, then set region and object key and download the bytes. Any failure is logged when
      /// a logger exists and rethrown as a ProviderException that wraps the cause.
      /// </summary>
      public byte[] Download(string url) {
        try {
          if (s3Client == null) {
            ConfigureFirewall();
          }
          DataConnection.S3Location location = DataConnection.S3Location.Parse(url);
          s3Client.SetBucket(location.Bucket());
          string region;
          try {
            region = s3Client.ResolveRegion();
          } catch (System.Exception firstError) {
            // If region lookup fails once, it is retried after adding IMDSVersion=1. A second
            // failure goes to the outer catch.
            s3Client.AddOption("IMDSVersion=1");
            region = s3Client.ResolveRegion();
          }
          s3Client.SetRegion(region);
          s3Client.SetObjectKey(location.ObjectKey());
          return s3Client.DownloadBytes();
        } catch (System.Exception ex) {
          if (logger != null) {
            logger.WriteException(0, LogCategory.General, ex);
          }
          throw new ProviderException("S3Downloader", StringUtil2.GetMessage(ex), ex);
        }
      }

      public bool IsS3Url(string url) {
        if (StringUtil2.IsNullOrEmpty(url)) {
          return false;
        } else {
          return DataConnection.S3Location.StartsWithAny(url, DataConnection.S3Location.Prefixes);
        }
      }

      /// <summary>
      /// Creates and enables the session with this object as listener and sets the service options.
      /// Without a connection it stops there, leaving logger null, so the logging callbacks do
      /// nothing. Otherwise each non-empty property is copied to the session. A ProviderException
      /// from parsing a number or bool is logged and that setting is skipped; other exceptions
      /// propagate to Download.
      /// </summary>
      private void ConfigureFirewall() {
        s3Client = new LegacySession((ITransferListener)this);
        s3Client.SetEnabled(true);
        this.ConfigureS3Client();
        if (connectionSource == null) {
          return;
        }
        logger = connectionSource.GetLogger();
        string firewallServer = connectionSource.GetProperty("FirewallServer");
        if (firewallServer != null && firewallServer.Length > 0) {
          s3Client.SetFirewallHost(firewallServer);
        }
        string firewallType = connectionSource.GetProperty("FirewallType");
        // The exact, case-sensitive value "NONE" leaves the firewall type unset.
        if (firewallType != null && firewallType.Length > 0 && !firewallType.Equals("NONE")) {
          s3Client.SetFirewallType(firewallType);
        }
        string firewallUser = connectionSource.GetProperty("FirewallUser");
        if (firewallUser != null && firewallUser.Length > 0) {
          s3Client.SetFirewallUser(firewallUser);
        }
        string firewallPassword = connectionSource.GetProperty("FirewallPassword");
        if (firewallPassword != null && firewallPassword.Length > 0) {
          s3Client.SetFirewallPassword(firewallPassword);
        }
        string firewallPort = connectionSource.GetProperty("FirewallPort");
        if (firewallPort != null && firewallPort.Length > 0) {
          try {
            s3Client.SetFirewallPort(StringUtil2.ParseInt(firewallPort, 0));
          } catch (ProviderException error) {
            if (logger != null) {
              logger.WriteException(0, LogCategory.General, ((System.Exception)error));
            }
          }
        }
        string proxyAutoDetect = connectionSource.GetProperty("ProxyAutoDetect");
        if (proxyAutoDetect != null && proxyAutoDetect.Length > 0) {
          try {
            s3Client.SetProxyAutoDetect(StringUtil2.ParseBool(proxyAutoDetect, false));
          } catch (ProviderException error) {
            if (logger != null) {
              logger.WriteException(0, LogCategory.General, ((System.Exception)error));
            }
          }
        }
        string proxyAuthScheme = connectionSource.GetProperty("ProxyAuthScheme");
        if (proxyAuthScheme != null && proxyAuthScheme.Length > 0) {
          s3Client.SetProxyAuthScheme(proxyAuthScheme);
        }
        string proxySslType = connectionSource.GetProperty("ProxySSLType");
        if (proxySslType != null && proxySslType.Length > 0) {
          // The short form "AUTO" is mapped to "AUTOMATIC"; any other value is passed through
          // unchanged.
          if (proxySslType.Equals("AUTO")) {
            s3Client.SetProxySslType("AUTOMATIC");
          } else {
            s3Client.SetProxySslType(proxySslType);
          }
        }
        string proxyServer = connectionSource.GetProperty("ProxyServer");
        if (proxyServer != null && proxyServer.Length > 0) {
          s3Client.SetProxyServer(proxyServer);
        }
        string proxyUser = connectionSource.GetProperty("ProxyUser");
        if (proxyUser != null && proxyUser.Length > 0) {
          s3Client.SetProxyUser(proxyUser);
        }
        string proxyPassword = connectionSource.GetProperty("ProxyPassword");
        if (proxyPassword != null && proxyPassword.Length > 0) {
          s3Client.SetProxyPassword(proxyPassword);
        }
        string proxyPort = connectionSource.GetProperty("ProxyPort");
        if (proxyPort != null && proxyPort.Length > 0) {
          try {
            s3Client.SetProxyPort(StringUtil2.ParseInt(proxyPort, 0));
          } catch (ProviderException error) {
            if (logger != null) {
              logger.WriteException(0, LogCategory.General, ((System.Exception)error));
            }
          }
        }
        string timeout = connectionSource.GetProperty("Timeout");
        if (timeout != null && timeout.Length > 0) {
          try {
            // The property is in seconds and the session takes milliseconds, so "30" becomes
            // 30000.
            s3Client.SetTimeout(StringUtil2.ParseInt(timeout, 0) * 1000);
          } catch (ProviderException error) {
            if (logger != null) {
              logger.WriteException(0, LogCategory.General, ((System.Exception)error));
            }
          }
        }
      }

      /// <summary>
      /// UseEC2RoleCreds=true is added in both branches; the static UseEc2Roles, which is false
      /// here, only decides whether UseFirewallForEC2CredsRetrieval=true is added as well.
      /// </summary>
      private void ConfigureS3Client() {
        s3Client.SetService("AMAZON_S3");
        if (UseEc2Roles) {
          s3Client.AddOption("UseEC2RoleCreds=true");
          s3Client.AddOption("UseFirewallForEC2CredsRetrieval=true");
        } else {
          s3Client.AddOption("UseEC2RoleCreds=true");
        }
      }

      private static bool UseEc2Roles = false;

      /// <summary>
      /// Listener callbacks with empty bodies ignore their events. Only WriteIndexedName (level 0),
      /// WriteTripleName and WriteEndName (level 5) log, and each logs just the name it receives.
      /// </summary>
      public void WriteQuad(string first, string second, string third, string fourth) {
      }

      public void WriteIndentCount(int count) {
      }

      public void WriteIndexedName(int index, string name) {
        if (logger != null) {
          logger.WriteLog(0, LogCategory.General, name, new object[0]);
        }
      }

      public void WriteFlagRange(int start, int end, bool[] flags) {
      }

      public void WriteNamePair(string first, string second) {
      }

      public void WriteTripleName(int index, string name, string value) {
        if (logger != null) {
          logger.WriteLog(5, LogCategory.General, name, new object[0]);
        }
      }

      public void WriteNameValue(string name, string value) {
      }

      public void WriteFullRecord2(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, string eighth, bool firstFlag, bool secondFlag) {
      }

      public void WriteRecordEntry(int index, string first, string second, long size, string third, string fourth, string fifth) {
      }

      public void WriteKeyPair(string key, string value) {
      }

      public void WriteNumberRange3(int index, long start, long end, int count) {
      }

      public void WriteBinaryBlock2(byte[] data, string first, string second, string third, bool[] flags) {
      }

      public void WriteEndName(string name) {
        if (logger != null) {
          logger.WriteLog(5, LogCategory.General, name, new object[0]);
        }
      }

      public void WriteEndIndex(int index) {
      }

      public void WriteBinaryEntry(int index, long offset, int length, byte[] data) {
      }
    }

    /// <summary>
    /// Immutable bucket and object key taken from an S3 URL; instances are created only through
    /// Parse.
    /// </summary>
    internal sealed class S3Location {
      private readonly string bucket;
      private readonly string key;
      private S3Location(string bucketName, string objectKey) {
        bucket = bucketName;
        key = objectKey;
      }

      public static DataConnection.S3Location Parse(string url) {
        string lowerUrl = StringUtil2.ToLower(url);
        int start = -1;
        for (int i = 0; i < DataConnection.S3Location.Prefixes.Length; i++) {
          int index = lowerUrl.IndexOf(StringUtil2.ToLower(DataConnection.S3Location.Prefixes[i]));
          if (index != -1) {
            start = index + DataConnection.S3Location.Prefixes[i].Length;
            break;
          }
        }
        if (start == -1) {
          throw new ProviderException("S3Url", "Invalid S3 Url: " + url);
        }
        string path = StringSlicer.Substring(url, start);
        start = path.IndexOf('/');
        if (start == -1) {
          return new DataConnection.S3Location(path, "");
        } else {
          return new DataConnection.S3Location(StringSlicer.Substring(path, 0, start), StringSlicer.Substring(path, start + 1));
        }
      }

      public string Bucket() {
        string result = bucket;
        return result;
      }

      public string ObjectKey() {
        string result = key;
        return result;
      }

      /// <summary>
      /// Lowers both strings on every iteration and requires the value to be strictly longer than
      /// the prefix.
      /// </summary>
      public static bool StartsWithAny(string value, string[] prefixes) {
        for (int i = 0; i < prefixes.Length; i++) {
          string lowerValue = StringUtil2.ToLower(value);
          string lowerPrefix = StringUtil2.ToLower(prefixes[i]);
          if (lowerValue.StartsWith(lowerPrefix) && lowerValue.Length > lowerPrefix.Length) {
            return true;
          }
        }
        return false;
      }

      /// <summary>
      /// The single prefix, shared by Parse and IsS3Url.
      /// </summary>
      public static readonly string[] Prefixes = new string[] {"s3://"};
    }
  }

  /// <summary>
  /// Each call is passed on to innerHandler when one is set. Without one, fixed defaults apply:
  /// HasNext is true, depth is 0, and most lookups return empty arrays. Primary keys, foreign keys,
  /// command handles, rewrite results and query results return null instead. Subclasses override
  /// only the calls they change.
  /// </summary>
  internal abstract class DelegatingConnection : ITokenReader, IWriterCloser {
    protected ConnectionHandle connection;
    protected ITokenReader innerHandler = null;
    public DelegatingConnection(ConnectionHandle owner, ITokenReader inner) {
      connection = owner;
      innerHandler = inner;
    }
    public virtual bool HasNext() {
      if (innerHandler != null) {
        return innerHandler.HasNext();
      }
      return true;
    }
    public virtual void SetFlag(bool value) {
      if (innerHandler != null) {
        innerHandler.SetFlag(value);
      }
    }
    public virtual void MarkToken() {
      if (innerHandler != null) {
        innerHandler.MarkToken();
      }
    }
    public virtual void CommitToken() {
      if (innerHandler != null) {
        innerHandler.CommitToken();
      }
    }
    public virtual void RollbackToken() {
      if (innerHandler != null) {
        innerHandler.RollbackToken();
      }
    }
    public virtual int GetDepth() {
      if (innerHandler != null) {
        return innerHandler.GetDepth();
      }
      return 0;
    }
    public virtual void SeekToken(int position) {
      if (innerHandler != null) {
        innerHandler.SeekToken(position);
      }
    }
    /// <summary>
    /// Unlike the other members, this one never forwards, even when an inner handler exists.
    /// </summary>
    public virtual void ResetToken() {
    }
    public virtual CatalogInfo[] GetAllTokens() {
      if (innerHandler != null) {
        return innerHandler.GetAllTokens();
      }
      return new CatalogInfo[0];
    }
    public virtual SchemaInfo[] GetTokensNamed(string catalog) {
      if (innerHandler != null) {
        return innerHandler.GetTokensNamed(catalog);
      }
      return new SchemaInfo[0];
    }
    public virtual TableInfo[] GetTokensMatching(string catalog, string schema, string table, string[] types) {
      if (innerHandler != null) {
        return innerHandler.GetTokensMatching(catalog, schema, table, types);
      }
      return new TableInfo[0];
    }
    public virtual ColumnInfo[] GetTokensPair(string catalog, string schema, string table, string column) {
      if (innerHandler != null) {
        return innerHandler.GetTokensPair(catalog, schema, table, column);
      }
      return new ColumnInfo[0];
    }
    public virtual IndexInfo2[] GetTokensQuad(string catalog, string schema, string table) {
      if (innerHandler != null) {
        return innerHandler.GetTokensQuad(catalog, schema, table);
      }
      return new IndexInfo2[0];
    }
    /// <summary>
    /// Returns null rather than an empty array when there is no inner handler, so callers must
    /// check for null.
    /// </summary>
    public virtual PrimaryKeyInfo[] GetTokensTriple(string catalog, string schema, string table) {
      if (innerHandler != null) {
        return innerHandler.GetTokensTriple(catalog, schema, table);
      }
      return null;
    }
    public virtual ForeignKeyInfo[] GetTokensIndexed(string catalog, string schema, string table, int mode) {
      if (innerHandler != null) {
        return innerHandler.GetTokensIndexed(catalog, schema, table, mode);
      }
      return null;
    }
    public virtual ProcedureInfo[] GetTokensFirst(string catalog, string schema, string procedure) {
      if (innerHandler != null) {
        return innerHandler.GetTokensFirst(catalog, schema, procedure);
      }
      return new ProcedureInfo[0];
    }
    public virtual ProcedureParameterInfo[] GetTokensLast(string catalog, string schema, string procedure) {
      if (innerHandler != null) {
        return innerHandler.GetTokensLast(catalog, schema, procedure);
      }
      return new ProcedureParameterInfo[0];
    }
    public virtual ProcedureInfo[] GetTokensAlt(string catalog, string schema, string procedure) {
      if (innerHandler != null) {
        return innerHandler.GetTokensAlt(catalog, schema, procedure);
      }
      return new ProcedureInfo[0];
    }
    public virtual ProcedureParameterInfo[] GetTokensAltLast(string catalog, string schema, string procedure) {
      if (innerHandler != null) {
        return innerHandler.GetTokensAltLast(catalog, schema, procedure);
      }
      return new ProcedureParameterInfo[0];
    }
    public virtual CommandHandle AdvanceToken(CommandRequest request) {
      if (innerHandler != null) {
        return innerHandler.AdvanceToken(request);
      }
      return null;
    }
    public virtual RewriteResult GetTokenValue(CommandHandle handle) {
      if (innerHandler != null) {
        return innerHandler.GetTokenValue(handle);
      }
      return null;
    }
    public virtual QueryResult GetTokenRange(CommandHandle handle, ParameterCollection parameters, int count) {
      if (innerHandler != null) {
        return innerHandler.GetTokenRange(handle, parameters, count);
      }
      return null;
    }
    public virtual void SkipToken() {
      if (innerHandler != null) {
        innerHandler.SkipToken();
      }
    }
    public virtual void ReadToken() {
      if (innerHandler != null) {
        innerHandler.ReadToken();
      }
    }
    public virtual void PeekToken() {
      if (innerHandler != null) {
        innerHandler.PeekToken();
      }
    }
    /// <summary>
    /// Returns the inner handler itself, or null, instead of creating a new reader.
    /// </summary>
    public virtual ITokenReader Clone() {
      return innerHandler;
    }
    public virtual void PushToken(CommandHandle handle) {
      if (innerHandler != null) {
        innerHandler.PushToken(handle);
      }
    }
    /// <summary>
    /// Forwards only when the inner handler also implements IWriterCloser; a null handler fails the
    /// type test and nothing happens.
    /// </summary>
    public virtual void CloseWriter() {
      if (innerHandler is IWriterCloser) {
        ((IWriterCloser)innerHandler).CloseWriter();
      }
    }
  }

  /// <summary>
  /// Keeps a numeric state (StateClosed, StateOpen, StateDirty), creation and start timestamps, a
  /// cache entry and a dirty flag. Flush2 and ResetState are the only members that move state to
  /// StateDirty or set the flag.
  /// </summary>
  internal class StatefulConnection : DataConnection, IFlushable {
    private CacheEntry cacheEntry;
    private int state = 0;
    private long startTicks = 0L;
    private long createdTicks = 0L;
    private bool dirty = false;
    /// <summary>
    /// The creation time is stamped once here from Clock; the start time stays 0 until
    /// SetStartTicks is called.
    /// </summary>
    public StatefulConnection(string connectionString) : base(connectionString) {
      createdTicks = Clock.GetTicks();
    }

    /// <summary>
    /// Each call returns a new MetaCommandFactory.
    /// </summary>
    public override IRowFactory CreateQueryBuilder() {
      IRowFactory result = new MetaCommandFactory();
      return result;
    }

    public int GetState() {
      int result = state;
      return result;
    }

    public bool IsDirty() {
      bool result = dirty;
      return result;
    }

    public long GetStartTicks() {
      long result = startTicks;
      return result;
    }

    public long GetCreatedTicks() {
      long result = createdTicks;
      return result;
    }

    public void SetState(int value) {
      state = value;
    }

    public void SetStartTicks(long ticks) {
      startTicks = ticks;
    }

    internal CacheEntry GetCacheEntry() {
      CacheEntry result = cacheEntry;
      return result;
    }

    /// <summary>
    /// Copies every current key and value into a new ParameterSet; LoadProperties performs the
    /// reverse.
    /// </summary>
    public ParameterSet CopyProperties() {
      ParameterSet result = new ParameterSet();
      IBoxedSource keys = base.ConnectionProperties.GetKeys();
      while (keys.HasValue()) {
        string key = (string)keys.GetBoxed();
        result.Put((object)key, base.ConnectionProperties.Get(key));
      }
      return result;
    }

    /// <summary>
    /// The map is cleared first, so keys missing from parameters are removed and the map ends up
    /// matching the given set exactly.
    /// </summary>
    public void LoadProperties(ParameterSet parameters) {
      base.ConnectionProperties.Clear();
      IBoxedSource keys = parameters.GetKeys();
      while (keys.HasValue()) {
        string key = (string)keys.GetBoxed();
        base.ConnectionProperties.Put(key, parameters.Get((object)key));
      }
    }

    internal void SetCacheEntry(CacheEntry entry) {
      cacheEntry = entry;
    }

    /// <summary>
    /// Does nothing when the state is already StateDirty. Otherwise a stale connection is reset,
    /// which sets the state to StateDirty. The flag test uses the state captured before the reset,
    /// so state 1 with a cache entry ends as state 2 with dirty set to true.
    /// </summary>
    public void Flush2() {
      int current = state;
      if (current != StateDirty) {
        if (IsStale()) {
          this.ResetState();
        }
        if (cacheEntry != null && (current == StateClosed || current == StateOpen)) {
          dirty = true;
        }
      }
    }

    /// <summary>
    /// The state is set before the base reset runs.
    /// </summary>
    public override void ResetState() {
      state = StateDirty;
      base.ResetState();
    }

    /// <summary>
    /// Declared static readonly rather than const, so they cannot be used as case labels in a
    /// switch.
    /// </summary>
    public static readonly int StateClosed = 0;
    public static readonly int StateOpen = 1;
    public static readonly int StateDirty = 2;
  }

  /// <summary>
  /// Answers name lookups from the connection, adding a few synthetic names, and wraps each found
  /// value in a one-item list.
  /// </summary>
  internal class ConnectionPropertyProvider : IArrayReader {
    internal DataConnection connection;
    public ConnectionPropertyProvider(DataConnection owner) {
      connection = owner;
    }
    /// <summary>
    /// "_hashcode" maps to the original name, "connectionobject" (any case) to the raw connection
    /// string, and "_defaultlocation" to the Location property or, when that is empty, to the
    /// location from the session's config file. Other names read the property directly. A null
    /// value returns a null list rather than an empty one.
    /// </summary>
    public System.Collections.ArrayList GetArrayList(string name) {
      string value = null;
      if (name.Equals("_hashcode")) {
        value = connection.GetOriginalName();
      } else {
        if (StringSlicer.EqualsIgnoreCase(name, "connectionobject")) {
          value = connection.BuildRawString();
        } else {
          if (name.Equals("_defaultlocation")) {
            value = connection.GetProperty("Location");
            if (value == null || value.Length <= 0) {
              try {
                // A failure here is swallowed. A Location that was an empty string rather than
                // null therefore stays "" and comes back as a one-item list holding "".
                value = new ConfigFile(connection.GetSessionId()).GetLocation();
              } catch (System.Exception ex) {
              }
            } else {
              if (value.StartsWith("file://")) {
                value = StringUtil2.FileUrlToPath(value);
              }
            }
          } else {
            value = connection.GetProperty(name);
          }
        }
      }
      if (null == value) {
        System.Collections.ArrayList result = null;
        return result;
      } else {
        ColumnTypeMappings list = new ColumnTypeMappings();
        list.Add((object)value);
        System.Collections.ArrayList result = list;
        return result;
      }
    }

    /// <summary>
    /// Stores only names that start with an underscore, and never "_hashcode". It returns null when
    /// the name is rejected and the value when it is stored: "_foo" is stored, while "foo" and
    /// "_hashcode" return null.
    /// </summary>
    public string SetInternalProperty(string name, string value) {
      if (!name.StartsWith("_") || name.Equals("_hashcode")) {
        return null;
      } else {
        connection.SetConnectionProperty(name, (object)value);
        return value;
      }
    }

    /// <summary>
    /// Adds "connectionobject" to the real property names so the synthetic name can be enumerated;
    /// the other underscore names are not listed.
    /// </summary>
    public string[] GetAllNames() {
      ElementList<string> names = connection.GetPropertyNames();
      names.Add("connectionobject");
      string[] result = names.ToArray(typeof(string));
      return result;
    }

    /// <summary>
    /// Always returns the fixed name "_connection".
    /// </summary>
    public string GetCurrentName() {
      string name = "_connection";
      return name;
    }
  }
}
