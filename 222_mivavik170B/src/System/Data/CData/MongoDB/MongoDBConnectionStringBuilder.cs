namespace System.Data.CData.MongoDB {

  using System.ComponentModel;
  using System.Data.Common;

  /// <summary>
  /// Represents the connection string for MongoDB.
  /// </summary>
  [TypeConverter(typeof(MongoDBConnectionStringBuilderPropertySorter))]
  [DefaultProperty("Server")]
  public class MongoDBConnectionStringBuilder : DbConnectionStringBuilder {

    // Fields
    private String _AuthDatabase;
    private String _AuthMechanism;
    private Boolean _AutoCache;
    private String _CacheConnection;
    private String _CacheLocation;
    private Boolean _CacheMetadata;
    private String _CacheProvider;
    private Boolean _CacheQueryResult;
    private String _Database;
    private String _FirewallPassword;
    private String _FirewallPort;
    private String _FirewallServer;
    private String _FirewallType;
    private String _FirewallUser;
    private String _FlattenArrays;
    private Boolean _FlattenObjects;
    private String _GenerateSchemaFiles;
    private String _Location;
    private String _Logfile;
    private String _MaxLogFileSize;
    private Boolean _Offline;
    private String _Other;
    private String _Password;
    private String _PoolIdleTimeout;
    private String _PoolMaxSize;
    private String _PoolWaitTime;
    private String _Port;
    private String _PseudoColumns;
    private Boolean _QueryPassthrough;
    private Boolean _Readonly;
    private String _ReadPreference;
    private String _ReplicaSet;
    private String _RowScanDepth;
    private String _RTK;
    private String _Server;
    private Boolean _SlaveOK;
    private String _SSLServerCert;
    private Boolean _SupportEnhancedSQL;
    private String _Tables;
    private String _Timeout;
    private String _TypeDetectionScheme;
    private Boolean _UseConnectionPooling;
    private String _User;
    private Boolean _UseSSL;
    private String _Verbosity;
    private String _Views;
    /// <summary>
    /// Values for keys in ProviderUndocumentedPropertyList, stored under the whitespace-stripped
    /// key as it was passed to TrySetValue. Created lazily by UndocumentedProperties and dropped by
    /// Clear.
    /// </summary>
    private System.Collections.Generic.Dictionary<String, String> _undocumentedProperties = null;
    /// <summary>
    /// Filled once, on first use, from GetDefaultUndocumentedPropertyList. Its entries are lower
    /// case with no spaces. Lookups use List.Contains, which is case-sensitive.
    /// </summary>
    private System.Collections.Generic.List<String> _providerUndocumentedPropertyList = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="MongoDBConnectionStringBuilder"/> class.
    /// </summary>
    public MongoDBConnectionStringBuilder()
      : this("") {
    }

    /// <summary>
    /// Built on the first read of Keys and never rebuilt, because the set of documented keywords is
    /// fixed.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<String> _validKeyWords = null;

    /// <summary>
    /// Documented keywords match regardless of case. "PORT", "port" and "Port" all select the same
    /// property.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Initializes a new instance of the <see cref="MongoDBConnectionStringBuilder"/> class
    /// with the specified connection string.
    /// </summary>
    /// <param name="connString">Contains the connection string information for the MongoDB database.</param>
    public MongoDBConnectionStringBuilder(String connString) {
      // Clear must run before ConnectionString is assigned, so that every field starts at its
      // declared default. Keys that the string does not mention then still read back their
      // defaults.
      Clear();
      ConnectionString = connString;
    }
    /// <summary>
    /// Gets or sets the contents of the connection string.
    /// </summary>
    /// <value>The connection string.</value>
    public String ConnectionString {
      get {
        // The output is rebuilt from the typed properties rather than taken from the base
        // dictionary. As a result, only keywords that ShouldSerialize reports are written, in the
        // order given by Keys, followed by any undocumented values.
        XmlDataProvider.ConnectionStringComposer normalizedConnectionString = new XmlDataProvider.ConnectionStringComposer();

        foreach (String keyName in this.Keys) {
          // Keys are written in lower case, so "Auth Database" is emitted as "auth database". The
          // spaces are kept, and TryGetValue removes them again.
          String keyNameLower = keyName.ToLowerInvariant();
          Object value;
          if (ShouldSerialize(keyNameLower) && TryGetValue(keyNameLower, out value)) {
            // Boolean values are formatted with the invariant culture, so a false AutoCache is
            // written as "False" whatever the machine's locale.
            normalizedConnectionString.Append(keyNameLower, this[keyNameLower] == null ? null : Convert.ToString(this[keyNameLower], System.Globalization.CultureInfo.InvariantCulture));
          }
        }

        // Undocumented options are walked in the order of the fixed list, not in the order they
        // were set. A value is written only if one was stored for that key.
        foreach (String keyName in ProviderUndocumentedPropertyList) {
          String keyNameLower = keyName.ToLowerInvariant();
          // The match is on the lower-case name. A value stored under a key with a different case
          // is not written back.
          if (UndocumentedProperties.ContainsKey(keyNameLower))
            normalizedConnectionString.Append(keyNameLower, UndocumentedProperties[keyNameLower]);
        }

        return normalizedConnectionString.GetConnectionString();
      }
      set {
        // A null or empty string is handed straight to the base class, which clears its
        // dictionary. The typed fields are not reset here.
        if (String.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }

        // Each pair is copied through the writer into the base string. The typed fields are filled
        // by DbConnectionStringBuilder calling the overridden indexer, and an unknown keyword
        // makes that indexer throw.
        XmlDataProvider.ConnectionStringReader reader = new XmlDataProvider.ConnectionStringReader(value);
        XmlDataProvider.ConnectionStringComposer connectionStringBuilder = new XmlDataProvider.ConnectionStringComposer();
        XmlDataProvider.ConnectionStringPair keyValue;
        while ((keyValue = reader.GetNextPair()) != null) {
          connectionStringBuilder.Append(keyValue.Left, keyValue.Right);
        }
        base.ConnectionString = connectionStringBuilder.GetConnectionString();
      }
    }


    /// <summary>
    /// Gets or sets Auth Database.
    /// <para>The MongoDB database in which the given username in the User property is stored.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [DisplayName("Auth Database")]
    [Description("認証のためのMongoDB データベース名。")]
    [DefaultValue("")]
    public String AuthDatabase {
      get {
        return _AuthDatabase;
      }
      set {
        _AuthDatabase = value;
        SetValue("Auth Database", value);
      }
    }

    /// <summary>
    /// Gets or sets Auth Mechanism.
    /// <para>The authentication mechanism to use when MongoDB is authenticating the connection.</para>
    /// </summary>
    [CandidateValue("MONGODB-CR,SCRAM-SHA-1,PLAIN,NONE")]
    [Category("Authentication")]
    [DisplayName("Auth Mechanism")]
    [Description("MongoDB が接続を認証する際に使用する認証メカニズム。")]
    [DefaultValue("NONE")]
    [TypeConverterAttribute(typeof(MongoDBConnectionStringBuilderConverter))]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public String AuthMechanism {
      get {
        return _AuthMechanism;
      }
      set {
        _AuthMechanism = value;
        SetValue("Auth Mechanism", value);
      }
    }

    /// <summary>
    /// Gets or sets Auto Cache.
    /// <para>Setting AutoCache causes the result of the SELECT query to be cached automatically either to the cache database specified by CacheLocation, or by CacheConnection and CacheProvider. This is configured using CacheQueryResult.</para>
    /// </summary>
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [Description("SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。 CacheQueryResult で設定します。")]
    [DefaultValue(false)]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public Boolean AutoCache {
      get {
        return _AutoCache;
      }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// Gets or sets Cache Connection.
    /// <para>Connection string for the database the data is to be cached to.</para>
    /// </summary>
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Connection")]
    [Description("キャッシュデータベースの接続文字列。常に CacheProvider と一緒に使用します。両プロパティを設定すると、データをキャッシュするための CacheLocation のバリューセットがオーバーライドされます。")]
    [DefaultValue("")]
    public String CacheConnection {
      get {
        return _CacheConnection;
      }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    /// <summary>
    /// Gets or sets Cache Location.
    /// <para>Specifies a path and filename for the cache database.</para>
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("キャッシュデータベースへのパスとファイル名を指定します。")]
    [DefaultValue("")]
    public String CacheLocation {
      get {
        return _CacheLocation;
      }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// Gets or sets Cache Metadata.
    /// <para>This property causes the table metadata to be cached to a file store for improved start-up times. This is typically used with static MongoDB schemas. After the table metadata has been cached, it can be edited if desired.</para>
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("テーブルメタデータをファイルストアにキャッシュするかどうか。")]
    [DefaultValue(false)]
    public Boolean CacheMetadata {
      get {
        return _CacheMetadata;
      }
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    /// <summary>
    /// Gets or sets Cache Provider.
    /// <para>The name of the provider used to cache the data.</para>
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Provider")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("データのキャッシュに使用されるプロバイダーの名前。")]
    [DefaultValue("")]
    public String CacheProvider {
      get {
        return _CacheProvider;
      }
      set {
        _CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// Gets or sets Cache Query Result.
    /// <para>When AutoCache is set, each row of the results from the SELECT query can be cached. If this is not set, the provider attempts to replicate the table completely before executing the actual query against the replication database.</para>
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Query Result")]
    [Description("AutoCache を設定すると、SELECT クエリの結果の各行をキャッシュすることができます。この設定をしない場合、provider は、レプリケーションデータベースに対して実際のクエリを実行する前にテーブルを完全に複製しようとします。")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public Boolean CacheQueryResult {
      get {
        return _CacheQueryResult;
      }
      set {
        _CacheQueryResult = value;
        SetValue("Cache Query Result", value);
      }
    }

    /// <summary>
    /// Gets or sets Database.
    /// <para>The name of the MongoDB database.</para>
    /// </summary>
    [Category("Database")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [DisplayName("Database")]
    [Description("MongoDB データベース名。")]
    [DefaultValue("")]
    public String Database {
      get {
        return _Database;
      }
      set {
        _Database = value;
        SetValue("Database", value);
      }
    }

    /// <summary>
    /// Gets or sets Firewall Password.
    /// <para>A password used to authenticate to a proxy-based firewall.</para>
    /// </summary>
    [PasswordPropertyText(true)]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Password")]
    [Description("プロキシベースのファイアウォールへの認証に使われるパスワード。")]
    [DefaultValue("")]
    public String FirewallPassword {
      get {
        return _FirewallPassword;
      }
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// Gets or sets Firewall Port.
    /// <para>The TCP port for a proxy-based firewall.</para>
    /// </summary>
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Port")]
    [Description("プロキシベースのファイアウォールのTCP ポート。")]
    [DefaultValue("")]
    public String FirewallPort {
      get {
        return _FirewallPort;
      }
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    /// <summary>
    /// Gets or sets Firewall Server.
    /// <para>The name or IP address of a proxy-based firewall.</para>
    /// </summary>
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Server")]
    [Description("プロキシベースのファイアウォールの名前もしくはIP アドレス。")]
    [DefaultValue("")]
    public String FirewallServer {
      get {
        return _FirewallServer;
      }
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// Gets or sets Firewall Type.
    /// <para>The protocol used by a proxy-based firewall.</para>
    /// </summary>
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    [DisplayName("Firewall Type")]
    [Description("プロキシベースのファイアウォールで使われるプロトコル。")]
    [DefaultValue("NONE")]
    [TypeConverterAttribute(typeof(MongoDBConnectionStringBuilderConverter))]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public String FirewallType {
      get {
        return _FirewallType;
      }
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// Gets or sets Firewall User.
    /// <para>A user name used to authenticate to a proxy-based firewall.</para>
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("プロキシベースのファイアウォールに認証するために使うユーザー名。")]
    [DefaultValue("")]
    public String FirewallUser {
      get {
        return _FirewallUser;
      }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// Gets or sets Flatten Arrays.
    /// <para>By default, nested arrays are returned as JSON strings. The FlattenArrays property is used to flatten elements of nested arrays into their own columns. Set FlattenArrays to the number of elements to return from a nested array.</para>
    /// </summary>
    [Category("")]
    [DisplayName("Flatten Arrays")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("デフォルトで、ネスト配列はJSON 文字列として返されます。 FlattenArrays プロパティはネスト配列のエレメントをフラット化してそれぞれのカラムとするために使われます。ネスト配列から返すエレメントの数に FlattenArrays を設定します。")]
    [DefaultValue("")]
    public String FlattenArrays {
      get {
        return _FlattenArrays;
      }
      set {
        _FlattenArrays = value;
        SetValue("Flatten Arrays", value);
      }
    }

    /// <summary>
    /// Gets or sets Flatten Objects.
    /// <para>Set FlattenObjects to true to display the columns as flattened object properties. Otherwise, nested objects in arrays are returned as JSON strings.</para>
    /// </summary>
    [DisplayName("Flatten Objects")]
    [Description("フラット化されたオブジェクトプロパティとしてカラムを表示するには、 FlattenObjects をtrue に設定します。そうでなければ、配列にネストされたオブジェクトはJSON 文字列として返されます。")]
    [DefaultValue(true)]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [Category("")]
    public Boolean FlattenObjects {
      get {
        return _FlattenObjects;
      }
      set {
        _FlattenObjects = value;
        SetValue("Flatten Objects", value);
      }
    }

    /// <summary>
    /// Gets or sets Generate Schema Files.
    /// <para>The user's preference of when to generate and save a schema.</para>
    /// </summary>
    [Category("")]
    [CandidateValue("Never,OnUse,OnStart")]
    [Description("スキーマを生成して保存するユーザーの好みのタイミングを示します。")]
    [DisplayName("Generate Schema Files")]
    [DefaultValue("Never")]
    [TypeConverterAttribute(typeof(MongoDBConnectionStringBuilderConverter))]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public String GenerateSchemaFiles {
      get {
        return _GenerateSchemaFiles;
      }
      set {
        _GenerateSchemaFiles = value;
        SetValue("Generate Schema Files", value);
      }
    }

    /// <summary>
    /// Gets or sets Location.
    /// <para>The path to the directory that contains the schema files (which are defined in .rsd format) for tables, views, and stored procedures.</para>
    /// </summary>
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。")]
    [DefaultValue("")]
    [DisplayName("Location")]
    public String Location {
      get {
        return _Location;
      }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// Gets or sets Logfile.
    /// <para>Specifies the filename of the log.</para>
    /// </summary>
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Logfile")]
    [Description("ログファイルへのパス。")]
    [DefaultValue("")]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    public String Logfile {
      get {
        return _Logfile;
      }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// Gets or sets Max Log File Size.
    /// <para>A string specifying the maximum number of bytes allowed for a log file (for example, 10MB). Once this limit is reached, a new log is created in the same folder with the date and time appended to the end.</para>
    /// </summary>
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("ログファイルの最大バイトサイズ（例：10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。")]
    [DefaultValue("")]
    public String MaxLogFileSize {
      get {
        return _MaxLogFileSize;
      }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// Gets or sets Offline.
    /// <para>Setting Offline retrieves data from the cache, rather than the live source.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。")]
    [DisplayName("Offline")]
    [DefaultValue(false)]
    [Category("Caching")]
    public Boolean Offline {
      get {
        return _Offline;
      }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// Gets or sets Other.
    /// <para>These hidden properties are used to set special or infrequently used connection properties.</para>
    /// </summary>
    [Category("")]
    [DisplayName("Other")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("ユーザー名やパスワードなど、データソースへの接続に必要なその他のパラメータ（該当する場合）。")]
    [DefaultValue("")]
    public String Other {
      get {
        return _Other;
      }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// Gets or sets Password.
    /// <para>The password associated with the account of the user who is attempting to connect to the database.</para>
    /// </summary>
    [DisplayName("Password")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [Description("MongoDB との認証に使用するパスワード。")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [MyBrowsable]
    public String Password {
      get {
        return _Password;
      }
      set {
        _Password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// Gets or sets Pool Idle Timeout.
    /// <para>The allowed idle time for a connection.</para>
    /// </summary>
    [DisplayName("Pool Idle Timeout")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("接続に許容されたアイドル時間。")]
    public String PoolIdleTimeout {
      get {
        return _PoolIdleTimeout;
      }
      set {
        _PoolIdleTimeout = value;
        SetValue("Pool Idle Timeout", value);
      }
    }

    /// <summary>
    /// Gets or sets Pool Max Size.
    /// <para>The maximum number of connections in the pool.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("プールの最大接続数。")]
    [DisplayName("Pool Max Size")]
    [DefaultValue("100")]
    [Category("")]
    public String PoolMaxSize {
      get {
        return _PoolMaxSize;
      }
      set {
        _PoolMaxSize = value;
        SetValue("Pool Max Size", value);
      }
    }

    /// <summary>
    /// Gets or sets Pool Wait Time.
    /// <para>The seconds to wait for an available connection.</para>
    /// </summary>
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("使用可能な接続を待機する最大秒数。")]
    [DisplayName("Pool Wait Time")]
    public String PoolWaitTime {
      get {
        return _PoolWaitTime;
      }
      set {
        _PoolWaitTime = value;
        SetValue("Pool Wait Time", value);
      }
    }

    /// <summary>
    /// Gets or sets Port.
    /// <para>The MongoDB database port.</para>
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Port")]
    [Description("MongoDB データベースのポート。")]
    [DefaultValue("27017")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    public String Port {
      get {
        return _Port;
      }
      set {
        _Port = value;
        SetValue("Port", value);
      }
    }

    /// <summary>
    /// Gets or sets Pseudo Columns.
    /// <para>Indicates whether or not to include pseudo columns as columns in the table.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [DisplayName("Pseudo Columns")]
    [Description("テーブルのカラムとして疑似カラムが含まれているかどうかを示します。")]
    public String PseudoColumns {
      get {
        return _PseudoColumns;
      }
      set {
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// Gets or sets Query Passthrough.
    /// <para>This option passes the query to MongoDB as-is.</para>
    /// </summary>
    [DefaultValue(false)]
    [Category("")]
    [Description("このオプションは、クエリをMongoDB にas-is で渡します。")]
    [DisplayName("Query Passthrough")]
    [RefreshProperties(RefreshProperties.All)]
    public Boolean QueryPassthrough {
      get {
        return _QueryPassthrough;
      }
      set {
        _QueryPassthrough = value;
        SetValue("Query Passthrough", value);
      }
    }

    /// <summary>
    /// Gets or sets Readonly.
    /// <para>Setting this property allows the provider readonly access to MongoDB.</para>
    /// </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Readonly")]
    [DefaultValue(false)]
    [Description("このプロパティを使用して、provider からMongoDB へのアクセスを読み取り専用に設定できます。")]
    public Boolean Readonly {
      get {
        return _Readonly;
      }
      set {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// Gets or sets Read Preference.
    /// <para>Sets the strategy when reading from replica sets. Accepted values are primary, primaryPreferred, secondary, secondaryPreferred, and nearest.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [DisplayName("Read Preference")]
    [Description("レプリカセットから読み取るためのストラテジーに設定します。受容される値は、primary、primaryPreferred、secondary、secondaryPreferred、およびnearest です。")]
    public String ReadPreference {
      get {
        return _ReadPreference;
      }
      set {
        _ReadPreference = value;
        SetValue("Read Preference", value);
      }
    }

    /// <summary>
    /// Gets or sets Replica Set.
    /// <para>This property can be used to specify multiple servers in addition to any servers set in the Server and Port properties. Specify both the server names and ports, using commas to separate the servers.</para>
    /// </summary>
    [DisplayName("Replica Set")]
    [DefaultValue("")]
    [Description("このプロパティを使うと、 Server および Port で設定されたサーバーに加え、複数のサーバーを指定できます。サーバー名およびポートの両方を、サーバーをカンマで区切って指定します。")]
    [Category("Database")]
    [RefreshProperties(RefreshProperties.All)]
    public String ReplicaSet {
      get {
        return _ReplicaSet;
      }
      set {
        _ReplicaSet = value;
        SetValue("Replica Set", value);
      }
    }

    /// <summary>
    /// Gets or sets Row Scan Depth.
    /// <para>The maximum number of rows scanned to locate available columns on a table. This property can be used to gain more control over how the provider applies data types.</para>
    /// </summary>
    [Category("")]
    [DefaultValue("100")]
    [Description("テーブルで利用可能なカラムを探すためにスキャンする行数の最大値。このプロパティを使って、provider がどのようにデータ型を適用するかについてより深くコントロールすることができます。")]
    [DisplayName("Row Scan Depth")]
    [RefreshProperties(RefreshProperties.All)]
    public String RowScanDepth {
      get {
        return _RowScanDepth;
      }
      set {
        _RowScanDepth = value;
        SetValue("Row Scan Depth", value);
      }
    }

    /// <summary>
    /// Gets or sets RTK.
    /// <para>License key for the driver.</para>
    /// </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("ライセンス供与で使用されるruntime key。")]
    [DisplayName("RTK")]
    public String RTK {
      get {
        String result = _RTK;
        return result;
      }
      set {
        _RTK = value;
        SetValue("RTK", value);
      }
    }

    /// <summary>
    /// Gets or sets Server.
    /// <para>The host name or IP address of the server hosting the MongoDB database.</para>
    /// </summary>
    [DisplayName("Server")]
    [MyBrowsable]
    [Description("MongoDB データベースをホストしているサーバーのホスト名、またはIP アドレス。")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public String Server {
      get {
        return _Server;
      }
      set {
        _Server = value;
        SetValue("Server", value);
      }
    }

    /// <summary>
    /// Gets or sets Slave OK.
    /// <para>This property sets whether or not the provider allows reads from secondary (slave) servers.</para>
    /// </summary>
    [DisplayName("Slave OK")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("このプロパティは、provider がセカンダリ（スレーブ）サーバーからの読み込みを認めるかどうかを設定します。")]
    [DefaultValue(false)]
    public Boolean SlaveOK {
      get {
        return _SlaveOK;
      }
      set {
        _SlaveOK = value;
        SetValue("Slave OK", value);
      }
    }

    /// <summary>
    /// Gets or sets SSL Server Cert.
    /// <para>The certificate to be accepted from the server when connecting using TLS/SSL.</para>
    /// </summary>
    [DefaultValue("")]
    [DisplayName("SSL Server Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。")]
    [Category("")]
    public String SSLServerCert {
      get {
        return _SSLServerCert;
      }
      set {
        _SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// Gets or sets Support Enhanced SQL.
    /// <para>Enables in-memory client-side processing to enhance SQL functionality beyond what is directly supported by the API.</para>
    /// </summary>
    [Category("")]
    [Description("API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Support Enhanced SQL")]
    public Boolean SupportEnhancedSQL {
      get {
        return _SupportEnhancedSQL;
      }
      set {
        _SupportEnhancedSQL = value;
        SetValue("Support Enhanced SQL", value);
      }
    }

    /// <summary>
    /// Gets or sets Tables.
    /// <para>This property limits the reported tables to a subset of the available tables. For example, Tables=TableA,TableB,TableC.</para>
    /// </summary>
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例：Tables=TableA,TableB,TableC")]
    [DisplayName("Tables")]
    [DefaultValue("")]
    public String Tables {
      get {
        return _Tables;
      }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// Gets or sets Timeout.
    /// <para>The seconds until the timeout error is thrown, canceling the operation.</para>
    /// </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。")]
    [DefaultValue("60")]
    [DisplayName("Timeout")]
    public String Timeout {
      get {
        return _Timeout;
      }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// Gets or sets Type Detection Scheme.
    /// <para>A comma-separated list of options that show how the provider scans data in order to determine fields and data types for each document collection.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Type Detection Scheme")]
    [Description("各ドキュメントコレクションのフィールドおよびデータタイプを決定するために、provider がデータをどのようにスキャンするかを示すカンマ区切りのオプション。")]
    [Category("")]
    [DefaultValue("RowScan,Recent")]
    public String TypeDetectionScheme {
      get {
        return _TypeDetectionScheme;
      }
      set {
        _TypeDetectionScheme = value;
        SetValue("Type Detection Scheme", value);
      }
    }

    /// <summary>
    /// Gets or sets Use Connection Pooling.
    /// <para>This enables connection pooling.</para>
    /// </summary>
    [DisplayName("Use Connection Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("コネクションプーリングを有効にします。")]
    [Category("")]
    [DefaultValue(false)]
    public Boolean UseConnectionPooling {
      get {
        return _UseConnectionPooling;
      }
      set {
        _UseConnectionPooling = value;
        SetValue("Use Connection Pooling", value);
      }
    }

    /// <summary>
    /// Gets or sets User.
    /// <para>The user account used to authenticate to the MongoDB database.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [DefaultValue("")]
    [Description("MongoDB との認証に使用するユーザー名。")]
    [Category("Authentication")]
    [DisplayName("User")]
    public String User {
      get {
        return _User;
      }
      set {
        _User = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// Gets or sets Use SSL.
    /// <para>This field sets whether or not to enable SSL.</para>
    /// </summary>
    [DisplayName("Use SSL")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("このフィールドはSSL が有効化されているかどうかを設定します。")]
    [Category("Authentication")]
    public Boolean UseSSL {
      get {
        return _UseSSL;
      }
      set {
        _UseSSL = value;
        SetValue("Use SSL", value);
      }
    }

    /// <summary>
    /// Gets or sets Verbosity.
    /// <para>Specifies the verbosity level that determines the amount of detail included in the log file.</para>
    /// </summary>
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [Description("ログファイルに含まれる詳細の量を決定するメッセージレベル。")]
    [DefaultValue("1")]
    public String Verbosity {
      get {
        return _Verbosity;
      }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Gets or sets Views.
    /// <para>This property limits the reported views to a subset of the available tables. For example, Views=ViewsA,ViewsB,ViewsC.</para>
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [DefaultValue("")]
    [DisplayName("Views")]
    [Description("レポートされたビューを使用可能なテーブルのサブセットに制限します。次に例を示します。Views=ViewsA,ViewsB,ViewsC")]
    public String Views {
      get {
        return _Views;
      }
      set {
        _Views = value;
        SetValue("Views", value);
      }
    }

    /// <summary>
    /// Gets or sets the value associated with the specified key.
    /// </summary>
    /// <value>The Value</value>
    public override Object this[String key] {
      get {
        Object value = null;
        if (TryGetValue(key, out value)) {
          return value;
        }
        else {
          // An unknown keyword is an error here, but TryGetValue returns false for it instead.
          throw InvalidKeyword(key);
        }
      }
      set {
        if (!TrySetValue(key, value)) {
          // This throws for any keyword that is neither documented nor in the undocumented list.
          // Reading the ConnectionString property therefore never produces a key that this setter
          // would reject.
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Clears the contents of the MongoDBConnectionStringBuilder instance.
    /// </summary>
    public override void Clear() {
      base.Clear();
      _AuthDatabase = "";
      _AuthMechanism = "NONE";
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CacheQueryResult = false;
      _Database = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _FlattenArrays = "";
      _FlattenObjects = true;
      _GenerateSchemaFiles = "Never";
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _Offline = false;
      _Other = "";
      _Password = "";
      _PoolIdleTimeout = "";
      _PoolMaxSize = "100";
      _PoolWaitTime = "";
      _Port = "27017";
      _PseudoColumns = "";
      _QueryPassthrough = false;
      _Readonly = false;
      _ReadPreference = "";
      _ReplicaSet = "";
      _RowScanDepth = "100";
      _RTK = "";
      _Server = "";
      _SlaveOK = false;
      _SSLServerCert = "";
      _SupportEnhancedSQL = true;
      _Tables = "";
      _Timeout = "60";
      _TypeDetectionScheme = "RowScan,Recent";
      _UseConnectionPooling = false;
      _User = "";
      _UseSSL = false;
      _Verbosity = "1";
      _Views = "";
      // Undocumented values are discarded here. The base dictionary is cleared too.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Gets an System.Collections.ICollection that contains the keys in the MongoDBConnectionStringBuilder.
    /// </summary>
    /// <value>The keys.</value>
    public override System.Collections.ICollection Keys {
      get {
        // The order of this list sets the order of keys in the generated connection string. The
        // names must match the keys passed to SetValue for ShouldSerialize to find them.
        if (_validKeyWords == null) {
          System.Collections.Generic.List<String> list = new System.Collections.Generic.List<String>();
          list.Add("Auth Database");
          list.Add("Auth Mechanism");
          list.Add("Auto Cache");
          list.Add("Cache Connection");
          list.Add("Cache Location");
          list.Add("Cache Metadata");
          list.Add("Cache Provider");
          list.Add("Cache Query Result");
          list.Add("Database");
          list.Add("Firewall Password");
          list.Add("Firewall Port");
          list.Add("Firewall Server");
          list.Add("Firewall Type");
          list.Add("Firewall User");
          list.Add("Flatten Arrays");
          list.Add("Flatten Objects");
          list.Add("Generate Schema Files");
          list.Add("Location");
          list.Add("Logfile");
          list.Add("Max Log File Size");
          list.Add("Offline");
          list.Add("Other");
          list.Add("Password");
          list.Add("Pool Idle Timeout");
          list.Add("Pool Max Size");
          list.Add("Pool Wait Time");
          list.Add("Port");
          list.Add("Pseudo Columns");
          list.Add("Query Passthrough");
          list.Add("Readonly");
          list.Add("Read Preference");
          list.Add("Replica Set");
          list.Add("Row Scan Depth");
          list.Add("RTK");
          list.Add("Server");
          list.Add("Slave OK");
          list.Add("SSL Server Cert");
          list.Add("Support Enhanced SQL");
          list.Add("Tables");
          list.Add("Timeout");
          list.Add("Type Detection Scheme");
          list.Add("Use Connection Pooling");
          list.Add("User");
          list.Add("Use SSL");
          list.Add("Verbosity");
          list.Add("Views");
          _validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<String>(list.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Removes the entry with the specified key from the MongoDBConnectionStringBuilder instance.
    /// </summary>
    /// <param name="key">The key of the key/value pair to be removed from the connection string in this MongoDBConnectionStringBuilder.</param>
    /// <returns>true if the key existed within the connection string and was removed; false if the key did not exist.</returns>
    public override bool Remove(String key) {
      if (UndocumentedProperties.Remove(System.Text.RegularExpressions.Regex.Replace(key, "\\s+", String.Empty).ToLowerInvariant())) {
        return true;
      }
      // Each branch resets the field only if the base dictionary actually held the key. Removing a
      // key that was never set therefore leaves the field unchanged and falls through to return
      // false.
      if (_comparer.Compare(key, "Auth Database") == 0 && base.Remove(key)) {
        _AuthDatabase = "";
        return true;
      }
      if (_comparer.Compare(key, "Auth Mechanism") == 0 && base.Remove(key)) {
        _AuthMechanism = "NONE";
        return true;
      }
      if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }
      if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        _CacheLocation = "";
        return true;
      }
      if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      }
      if (_comparer.Compare(key, "Cache Query Result") == 0 && base.Remove(key)) {
        _CacheQueryResult = false;
        return true;
      }
      if (_comparer.Compare(key, "Database") == 0 && base.Remove(key)) {
        _Database = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      if (_comparer.Compare(key, "Flatten Arrays") == 0 && base.Remove(key)) {
        _FlattenArrays = "";
        return true;
      }
      if (_comparer.Compare(key, "Flatten Objects") == 0 && base.Remove(key)) {
        _FlattenObjects = true;
        return true;
      }
      if (_comparer.Compare(key, "Generate Schema Files") == 0 && base.Remove(key)) {
        _GenerateSchemaFiles = "Never";
        return true;
      }
      if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        _Location = "";
        return true;
      }
      if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        _MaxLogFileSize = "";
        return true;
      }
      if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      }
      if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        _Password = "";
        return true;
      }
      if (_comparer.Compare(key, "Pool Idle Timeout") == 0 && base.Remove(key)) {
        _PoolIdleTimeout = "";
        return true;
      }
      if (_comparer.Compare(key, "Pool Max Size") == 0 && base.Remove(key)) {
        _PoolMaxSize = "100";
        return true;
      }
      if (_comparer.Compare(key, "Pool Wait Time") == 0 && base.Remove(key)) {
        _PoolWaitTime = "";
        return true;
      }
      if (_comparer.Compare(key, "Port") == 0 && base.Remove(key)) {
        _Port = "27017";
        return true;
      }
      if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      }
      if (_comparer.Compare(key, "Query Passthrough") == 0 && base.Remove(key)) {
        _QueryPassthrough = false;
        return true;
      }
      if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if (_comparer.Compare(key, "Read Preference") == 0 && base.Remove(key)) {
        _ReadPreference = "";
        return true;
      }
      if (_comparer.Compare(key, "Replica Set") == 0 && base.Remove(key)) {
        _ReplicaSet = "";
        return true;
      }
      if (_comparer.Compare(key, "Row Scan Depth") == 0 && base.Remove(key)) {
        _RowScanDepth = "100";
        return true;
      }
      if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
        _RTK = "";
        return true;
      }
      if (_comparer.Compare(key, "Server") == 0 && base.Remove(key)) {
        _Server = "";
        return true;
      }
      if (_comparer.Compare(key, "Slave OK") == 0 && base.Remove(key)) {
        _SlaveOK = false;
        return true;
      }
      if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      }
      if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
        _SupportEnhancedSQL = true;
        return true;
      }
      if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        _Timeout = "60";
        return true;
      }
      if (_comparer.Compare(key, "Type Detection Scheme") == 0 && base.Remove(key)) {
        _TypeDetectionScheme = "RowScan,Recent";
        return true;
      }
      if (_comparer.Compare(key, "Use Connection Pooling") == 0 && base.Remove(key)) {
        _UseConnectionPooling = false;
        return true;
      }
      if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        _User = "";
        return true;
      }
      if (_comparer.Compare(key, "Use SSL") == 0 && base.Remove(key)) {
        _UseSSL = false;
        return true;
      }
      if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
        _Views = "";
        return true;
      }
      return false;
    }

    private Exception InvalidKeyword(String keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new Object[] { keyword }));
    }
    private void SetValue(String key, Object value) {
      // The base dictionary keeps every value as its string form. Convert.ToString uses the
      // current culture, while the ConnectionString getter formats with the invariant culture.
      base[key] = value == null ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from this MongoDBConnectionStringBuilder.
    /// </summary>
    /// <param name="key">The key of the item to retrieve.</param>
    /// <param name="value">The value corresponding to the key.</param>
    /// <returns>true if keyword was found within the connection string, false otherwise.</returns>
    public override bool TryGetValue(String key, out Object value) {
      // Whitespace is removed first, so "Auth Database", "AuthDatabase" and "auth  database" all
      // match "authdatabase".
      key = System.Text.RegularExpressions.Regex.Replace(key, "\\s+", String.Empty).ToLowerInvariant();
      value = null;
      if (_comparer.Compare(key, "authdatabase") == 0) {
        value = this.AuthDatabase;
        return true;
      }
      if (_comparer.Compare(key, "authmechanism") == 0) {
        value = this.AuthMechanism;
        return true;
      }
      if (_comparer.Compare(key, "autocache") == 0) {
        value = this.AutoCache;
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0) {
        value = this.CacheConnection;
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0) {
        value = this.CacheLocation;
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0) {
        value = this.CacheMetadata;
        return true;
      }
      if (_comparer.Compare(key, "cacheprovider") == 0) {
        value = this.CacheProvider;
        return true;
      }
      if (_comparer.Compare(key, "cachequeryresult") == 0) {
        value = this.CacheQueryResult;
        return true;
      }
      if (_comparer.Compare(key, "database") == 0) {
        value = this.Database;
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0) {
        value = this.FirewallPassword;
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0) {
        value = this.FirewallPort;
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0) {
        value = this.FirewallServer;
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0) {
        value = this.FirewallType;
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0) {
        value = this.FirewallUser;
        return true;
      }
      if (_comparer.Compare(key, "flattenarrays") == 0) {
        value = this.FlattenArrays;
        return true;
      }
      if (_comparer.Compare(key, "flattenobjects") == 0) {
        value = this.FlattenObjects;
        return true;
      }
      if (_comparer.Compare(key, "generateschemafiles") == 0) {
        value = this.GenerateSchemaFiles;
        return true;
      }
      if (_comparer.Compare(key, "location") == 0) {
        value = this.Location;
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0) {
        value = this.Logfile;
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = this.MaxLogFileSize;
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0) {
        value = this.Offline;
        return true;
      }
      if (_comparer.Compare(key, "other") == 0) {
        value = this.Other;
        return true;
      }
      if (_comparer.Compare(key, "password") == 0) {
        value = this.Password;
        return true;
      }
      if (_comparer.Compare(key, "poolidletimeout") == 0) {
        value = this.PoolIdleTimeout;
        return true;
      }
      if (_comparer.Compare(key, "poolmaxsize") == 0) {
        value = this.PoolMaxSize;
        return true;
      }
      if (_comparer.Compare(key, "poolwaittime") == 0) {
        value = this.PoolWaitTime;
        return true;
      }
      if (_comparer.Compare(key, "port") == 0) {
        value = this.Port;
        return true;
      }
      if (_comparer.Compare(key, "pseudocolumns") == 0) {
        value = this.PseudoColumns;
        return true;
      }
      if (_comparer.Compare(key, "querypassthrough") == 0) {
        value = this.QueryPassthrough;
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0) {
        value = this.Readonly;
        return true;
      }
      if (_comparer.Compare(key, "readpreference") == 0) {
        value = this.ReadPreference;
        return true;
      }
      if (_comparer.Compare(key, "replicaset") == 0) {
        value = this.ReplicaSet;
        return true;
      }
      if (_comparer.Compare(key, "rowscandepth") == 0) {
        value = this.RowScanDepth;
        return true;
      }
      if (_comparer.Compare(key, "rtk") == 0) {
        value = this.RTK;
        return true;
      }
      if (_comparer.Compare(key, "server") == 0) {
        value = this.Server;
        return true;
      }
      if (_comparer.Compare(key, "slaveok") == 0) {
        value = this.SlaveOK;
        return true;
      }
      if (_comparer.Compare(key, "sslservercert") == 0) {
        value = this.SSLServerCert;
        return true;
      }
      if (_comparer.Compare(key, "supportenhancedsql") == 0) {
        value = this.SupportEnhancedSQL;
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0) {
        value = this.Tables;
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0) {
        value = this.Timeout;
        return true;
      }
      if (_comparer.Compare(key, "typedetectionscheme") == 0) {
        value = this.TypeDetectionScheme;
        return true;
      }
      if (_comparer.Compare(key, "useconnectionpooling") == 0) {
        value = this.UseConnectionPooling;
        return true;
      }
      if (_comparer.Compare(key, "user") == 0) {
        value = this.User;
        return true;
      }
      if (_comparer.Compare(key, "usessl") == 0) {
        value = this.UseSSL;
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0) {
        value = this.Verbosity;
        return true;
      }
      if (_comparer.Compare(key, "views") == 0) {
        value = this.Views;
        return true;
      }
      // An undocumented key that is listed but has no stored value still counts as found, with a
      // null value. The key is lowercased, like the list entries, so this match ignores case as the
      // documented keywords do.
      if (this.ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        }
        else {
          value = null;
        }
        return true;
      }
      return false;
    }

    // Internal properties
    internal System.Collections.Generic.Dictionary<String, String> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new System.Collections.Generic.Dictionary<String, String>();
        }
        return _undocumentedProperties;
      }
    }
    System.Collections.Generic.List<String> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }
    private static System.Collections.Generic.List<String> GetDefaultUndocumentedPropertyList() {
      return new System.Collections.Generic.List<String>(new String[] {
                "allowreadonlycolumnsinupdate",
                "batchsize",
                "booleanasbit",
                "cachecommandtimeout",
                "cachedriver",
                "cacheoptions",
                "cachetransactionsize",
                "charset",
                "checkpromptmode",
                "clientculture",
                "connectonopen",
                "connecttimeout",
                "contentbidiformatstr",
                "convertdatetimetogmt",
                "culture",
                "defaultcolumnsize",
                "enableforeignkeydetection",
                "enablemultipesyncs",
                "encalgo",
                "enciv",
                "enckey",
                "enckeylen",
                "excludeembeddedschemas",
                "executestoredprocforschema",
                "ignoretypeerrors",
                "ignoretypes",
                "includedualtable",
                "limitkeysize",
                "maptoint",
                "maptolongvarchar",
                "maptowvarchar",
                "maximumcolumnsize",
                "maxprecision",
                "maxthreads",
                "metadatabidiformatstr",
                "minimumdatetime",
                "oauthtokenleasetime",
                "odadriverclass",
                "odajndiname",
                "odapassword",
                "odapropertyconfigid",
                "odaurl",
                "odauser",
                "preloaddatalocation",
                "querycache",
                "replaceinvaliddateswithnull",
                "replaceinvalidtypeswithnull",
                "replicateignoredeletederrors",
                "replicateinterval",
                "replicatestartdate",
                "schemacacheduration",
                "selectmethod",
                "setbigstringtryclob",
                "sslcert",
                "supportaccesslinkedmode",
                "uppercaseidentifiers",
                "url",
                "usecacheinaccesslinkedmode",
                "username",
          });
    }

    /// <summary>
    /// Values are converted to the property's type before being stored. For Boolean properties,
    /// Convert.ToBoolean throws on a string such as "yes"; "true" and "False" parse, and null gives
    /// false.
    /// </summary>
    private bool TrySetValue(String key, Object value) {
      key = System.Text.RegularExpressions.Regex.Replace(key, "\\s+", String.Empty).ToLowerInvariant();
      if (_comparer.Compare(key, "authdatabase") == 0) {
        this.AuthDatabase = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "authmechanism") == 0) {
        this.AuthMechanism = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "autocache") == 0) {
        this.AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0) {
        this.CacheConnection = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0) {
        this.CacheLocation = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0) {
        this.CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "cacheprovider") == 0) {
        this.CacheProvider = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachequeryresult") == 0) {
        this.CacheQueryResult = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "database") == 0) {
        this.Database = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0) {
        this.FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0) {
        this.FirewallPort = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0) {
        this.FirewallServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0) {
        this.FirewallType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0) {
        this.FirewallUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "flattenarrays") == 0) {
        this.FlattenArrays = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "flattenobjects") == 0) {
        this.FlattenObjects = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "generateschemafiles") == 0) {
        this.GenerateSchemaFiles = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "location") == 0) {
        this.Location = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0) {
        this.Logfile = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        this.MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0) {
        this.Offline = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "other") == 0) {
        this.Other = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "password") == 0) {
        this.Password = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "poolidletimeout") == 0) {
        this.PoolIdleTimeout = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "poolmaxsize") == 0) {
        this.PoolMaxSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "poolwaittime") == 0) {
        this.PoolWaitTime = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "port") == 0) {
        this.Port = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "pseudocolumns") == 0) {
        this.PseudoColumns = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "querypassthrough") == 0) {
        this.QueryPassthrough = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0) {
        this.Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "readpreference") == 0) {
        this.ReadPreference = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "replicaset") == 0) {
        this.ReplicaSet = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "rowscandepth") == 0) {
        this.RowScanDepth = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "rtk") == 0) {
        this.RTK = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "server") == 0) {
        this.Server = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "slaveok") == 0) {
        this.SlaveOK = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "sslservercert") == 0) {
        this.SSLServerCert = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "supportenhancedsql") == 0) {
        this.SupportEnhancedSQL = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0) {
        this.Tables = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0) {
        this.Timeout = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "typedetectionscheme") == 0) {
        this.TypeDetectionScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "useconnectionpooling") == 0) {
        this.UseConnectionPooling = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "user") == 0) {
        this.User = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "usessl") == 0) {
        this.UseSSL = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0) {
        this.Verbosity = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "views") == 0) {
        this.Views = Convert.ToString(value);
        return true;
      }
      // Any keyword that is not documented and not in the fixed undocumented list is rejected, and
      // the indexer turns this into an ArgumentException.
      if (!this.ProviderUndocumentedPropertyList.Contains(key)) {
        return false;
      }
      // A repeated key overwrites the earlier value, so the last assignment wins.
      if (UndocumentedProperties.ContainsKey(key)) {
        UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      }
      UndocumentedProperties.Add(key, Convert.ToString(value));
      return true;
    }
  }

}
