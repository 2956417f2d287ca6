/*
 * Keeps a typed set of connection settings in step with the text store of
 * DbConnectionStringBuilder: each property setter writes its own backing field and then stores the
 * value as text in the base class under a spaced display name. Keywords reach the fields through
 * the overridden indexer. It strips whitespace, compares names ignoring case, and routes to the
 * property setters or, for a fixed list of extra lowercase names, to a side dictionary that the
 * base store never sees. Parsing passes text through a parser and writer and assigns the result to
 * ConnectionString, whose base setter feeds each pair back through the indexer.
 * BuildConnectionString walks the display names and the extra names and writes only entries that
 * were actually stored, so field defaults stay out of its output.
 */
namespace DataProvider {
  using System;
  using System.ComponentModel;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Data.Common;
  using System.Globalization;
  using System.Text.RegularExpressions;
  /**
   * A type-safe connection string builder that looks dynamically like this:
   * <AuthDatabase, string>
   * <AuthMechanism, MONGODB-CR,SCRAM-SHA-1,PLAIN,NONE>
   * <AutoCache, bool>
   * <CacheConnection, string>
   * <CacheLocation, string>
   * <CacheMetadata, bool>
   * <CacheProvider, string>
   * <CacheQueryResult, bool>
   * <Database, string>
   * <FirewallPassword, string>
   * <FirewallPort, string>
   * <FirewallServer, string>
   * <FirewallType, NONE,TUNNEL,SOCKS4,SOCKS5>
   * <FirewallUser, string>
   * <FlattenArrays, string>
   * <FlattenObjects, bool>
   * <GenerateSchemaFiles, Never,OnUse,OnStart>
   * <Location, string>
   * <Logfile, string>
   * <MaxLogFileSize, string>
   * <Offline, bool>
   * <Other, string>
   * <Password, string>
   * <PoolIdleTimeout, string>
   * <PoolMaxSize, string>
   * <PoolWaitTime, string>
   * <Port, string>
   * <PseudoColumns, string>
   * <QueryPassthrough, bool>
   * <Readonly, bool>
   * <ReadPreference, string>
   * <ReplicaSet, string>
   * <RowScanDepth, string>
   * <RTK, string>
   * <Server, string>
   * <SlaveOK, bool>
   * <SSLServerCert, string>
   * <SupportEnhancedSQL, bool>
   * <Tables, string>
   * <Timeout, string>
   * <TypeDetectionScheme, string>
   * <UseConnectionPooling, bool>
   * <User, string>
   * <UseSSL, bool>
   * <Verbosity, string>
   * <Views, string>
   * 
   */
  [DefaultProperty("Server")]
  [TypeConverter(typeof(ValueListConverter))]
  internal class MongoDbConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Backing fields for the typed properties, read by the getters and by TryGetValue. The base
    /// class holds the same value as text only after a setter has written it, so a field can sit at
    /// its default while the base store has no entry. Clear and Remove restore the defaults, for
    /// example "NONE" for the mechanism and firewall type and "27017" for the port.
    /// </summary>
    private String authDatabase;
    private String authMechanism;
    private bool autoCache;
    private String cacheConnection;
    private String cacheLocation;
    private bool cacheMetadata;
    private String cacheProvider;
    private bool cacheQueryResult;
    private String database;
    private String firewallPassword;
    private String firewallPort;
    private String firewallServer;
    private String firewallType;
    private String firewallUser;
    private String flattenArrays;
    private bool flattenObjects;
    private String generateSchemaFiles;
    private String location;
    private String logfile;
    private String maxLogFileSize;
    private bool offline;
    private String other;
    private String password;
    private String poolIdleTimeout;
    private String poolMaxSize;
    private String poolWaitTime;
    private String port;
    private String pseudoColumns;
    private bool queryPassthrough;
    private bool readOnly;
    private String readPreference;
    private String replicaSet;
    private String rowScanDepth;
    private String rtk;
    private String server;
    private bool slaveOK;
    private String sslServerCert;
    private bool supportEnhancedSQL;
    private String tables;
    private String timeout;
    private String typeDetectionScheme;
    private bool useConnectionPooling;
    private String user;
    private bool useSSL;
    private String verbosity;
    private String views;
    /// <summary>
    /// Lazily built read-only list of display names returned by Keys. It is null until first read
    /// and is never rebuilt, because the set of names is fixed in code.
    /// </summary>
    private ReadOnlyCollection<string> keys;
    /// <summary>
    /// Ordinal, case-insensitive comparer used for every keyword match in Remove, TryGetValue and
    /// TrySetValue. It must exist before any parsing runs, because those methods call Compare on it
    /// and a null comparer would throw.
    /// </summary>
    private StringComparer comparer;
    /// <summary>
    /// Values for the extra keyword names, keyed by the exact lowercase name. GetExtraValues
    /// creates it on first use, and Clear drops it by setting it to null, which discards every
    /// extra value at once.
    /// </summary>
    private Dictionary<String, String> userContainer;
    /// <summary>
    /// Cached list of extra keyword names from OtherNamesValue, filled on first access through
    /// OtherValues. Unlike userContainer it survives Clear, because its content never changes.
    /// </summary>
    private List<string> otherContainer;

    /// <summary>
    /// Empty text takes the null-or-empty branch of ParseConnectionString, so the builder starts
    /// with every field at its default and nothing in the base store.
    /// </summary>
    public MongoDbConnectionStringBuilder() : this("") {
    }
    /// <summary>
    /// Order matters here. The comparer must be set before ParseConnectionString, since assigning
    /// ConnectionString drives the indexer into TrySetValue, which compares against it. Clear runs
    /// before parsing so that every field holds its default before any parsed pair overwrites it.
    /// </summary>
    public MongoDbConnectionStringBuilder(string connectionString) : base() {
      this.keys = null;
      this.comparer = StringComparer.OrdinalIgnoreCase;
      Clear();
      ParseConnectionString(connectionString);
    }

    /// <summary>
    /// Builds connection text from the current state in two passes: first the typed keys, then the
    /// extra names. A typed key is written only when the base store holds it, so unset fields at
    /// their defaults are left out, such as Port at "27017". Extra values live only in the side
    /// dictionary, so they need their own pass. Reading through the indexer changes no setting.
    /// </summary>
    public string BuildConnectionString() {
      ConnectionStringWriter writer = new ConnectionStringWriter();
      object ignored;
      foreach (string key in Keys) {
        // Lowercasing keeps the spaces, so "Auth Database" becomes "auth database". Base-store
        // lookups ignore case, and TryGetValue strips the space, so both checks below still find
        // the key.
        string name = key.ToLowerInvariant();
        // ShouldSerialize from the base class tells whether a setter stored this key there.
        // TryGetValue always succeeds for names taken from Keys; here it only guards the indexer
        // read that follows, whose getter throws on an unknown keyword.
        if (ShouldSerialize(name) && TryGetValue(name, out ignored)) {
          // Values are read through the overridden indexer and formatted with the invariant
          // culture, so a bool field set to true is written as "True" and a null string field is
          // passed as null. Example: after Server = "db1", the name "server" goes to the writer
          // with "db1", while "port" is skipped because nothing stored it.
          writer.Y(name, this[name] == null ? null : Convert.ToString(this[name], CultureInfo.InvariantCulture));
        }
      }
      // Extra names are already lowercase, so lowercasing changes nothing for them. A name is
      // written only if a value was stored under it in the side dictionary, whose keys compare
      // case-sensitively.
      foreach (string key in OtherValues) {
        string name = key.ToLowerInvariant();
        if (GetExtraValues().ContainsKey(name)) {
          writer.Y(name, GetExtraValues()[name]);
        }
      }
      // The method returns the string that writer.Y() gives back. The builder's settings are the
      // same after this call as before it.
      return writer.Y();
    }

    /// <summary>
    /// Passes incoming text through ConnectionStringParser and ConnectionStringWriter before giving
    /// it to the base ConnectionString setter. That setter resets the builder through the
    /// overridden Clear and passes each parsed pair to the indexer, so an unknown keyword ends in
    /// the ArgumentException from CreateException. When that exception occurs, the base setter
    /// restores the previous text before it rethrows.
    /// </summary>
    public void ParseConnectionString(string connectionString) {
      // Null or empty text skips the parser. The base setter then only clears, leaving every field
      // at its default and the extras dropped.
      if (string.IsNullOrEmpty(connectionString)) {
        this.ConnectionString = connectionString;
      } else {
        ConnectionStringParser parser = new ConnectionStringParser(connectionString);
        ConnectionStringWriter writer = new ConnectionStringWriter();
        ConnectionStringPair pair;
        // The parser is drained until it yields null, and each pair's members go to the writer in
        // the order they were parsed.
        while ((pair = parser.Y()) != null) {
          writer.Y(pair.A, pair.l);
        }
        // There is a single assignment after the whole text is read, so the base setter sees the
        // writer's full output at once rather than one pair at a time.
        this.ConnectionString = writer.Y();
      }
    }

    /// <summary>
    /// Typed view of the auth database setting. Like every property here, the getter returns only
    /// the backing field, and the setter writes the field and then the base store under the spaced
    /// display name, so the two stay in step. RefreshProperties.All tells a property grid to
    /// re-read all properties after this one changes.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DisplayName("Auth Database")]
    [System.ComponentModel.Description("認証のためのMongoDB データベース名。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String AuthDatabase {
      get {
        String value = this.authDatabase;
        return value;
      }
      set {
        this.authDatabase = value;
        SetValue("Auth Database", value);
      }
    }

    /// <summary>
    /// ValueList names the same four choices that the class comment lists. The setter itself stores
    /// any string, because nothing on this path compares the value against that list.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DisplayName("Auth Mechanism")]
    [System.ComponentModel.Description("MongoDB が接続を認証する際に使用する認証メカニズム。")]
    [System.ComponentModel.DefaultValue("NONE")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ValueListConverter2))]
    [ValueList("MONGODB-CR,SCRAM-SHA-1,PLAIN,NONE")]
    public String AuthMechanism {
      get {
        String value = this.authMechanism;
        return value;
      }
      set {
        this.authMechanism = value;
        SetValue("Auth Mechanism", value);
      }
    }

    /// <summary>
    /// Bool settings reach the base store through SetValue's Convert.ToString, so true is stored as
    /// the text "True". Reading back through the indexer yields the boxed bool field, not that
    /// text.
    /// </summary>
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Auto Cache")]
    [System.ComponentModel.Description("SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。 CacheQueryResult で設定します。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get {
        bool value = this.autoCache;
        return value;
      }
      set {
        this.autoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Cache Connection")]
    [System.ComponentModel.Description("キャッシュデータベースの接続文字列。常に CacheProvider と一緒に使用します。両プロパティを設定すると、データをキャッシュするための CacheLocation のバリューセットがオーバーライドされます。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String CacheConnection {
      get {
        String value = this.cacheConnection;
        return value;
      }
      set {
        this.cacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Cache Location")]
    [System.ComponentModel.Description("キャッシュデータベースへのパスとファイル名を指定します。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String CacheLocation {
      get {
        String value = this.cacheLocation;
        return value;
      }
      set {
        this.cacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Cache Metadata")]
    [System.ComponentModel.Description("テーブルメタデータをファイルストアにキャッシュするかどうか。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get {
        bool value = this.cacheMetadata;
        return value;
      }
      set {
        this.cacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Cache Provider")]
    [System.ComponentModel.Description("データのキャッシュに使用されるプロバイダーの名前。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String CacheProvider {
      get {
        String value = this.cacheProvider;
        return value;
      }
      set {
        this.cacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// Like the other bool keys, this one accepts text such as "true" or "FALSE" through the
    /// indexer. Text such as "1" or "yes" makes Convert.ToBoolean in TrySetValue throw
    /// FormatException before the field changes.
    /// </summary>
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Cache Query Result")]
    [System.ComponentModel.Description("AutoCache を設定すると、SELECT クエリの結果の各行をキャッシュすることができます。この設定をしない場合、provider は、レプリケーションデータベースに対して実際のクエリを実行する前にテーブルを完全に複製しようとします。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool CacheQueryResult {
      get {
        bool value = this.cacheQueryResult;
        return value;
      }
      set {
        this.cacheQueryResult = value;
        SetValue("Cache Query Result", value);
      }
    }

    [System.ComponentModel.Category("Database")]
    [System.ComponentModel.DisplayName("Database")]
    [System.ComponentModel.Description("MongoDB データベース名。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [ConnectionKey]
    public String Database {
      get {
        String value = this.database;
        return value;
      }
      set {
        this.database = value;
        SetValue("Database", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText makes a property grid show this value masked. The value is still an
    /// ordinary string in the field and the base store, and BuildConnectionString writes it once it
    /// has been set.
    /// </summary>
    [System.ComponentModel.Category("Firewall")]
    [System.ComponentModel.DisplayName("Firewall Password")]
    [System.ComponentModel.Description("プロキシベースのファイアウォールへの認証に使われるパスワード。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.PasswordPropertyText(true)]
    public String FirewallPassword {
      get {
        String value = this.firewallPassword;
        return value;
      }
      set {
        this.firewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// Port numbers are kept as strings, so no number or range check happens here: "8080" and "abc"
    /// are stored alike.
    /// </summary>
    [System.ComponentModel.Category("Firewall")]
    [System.ComponentModel.DisplayName("Firewall Port")]
    [System.ComponentModel.Description("プロキシベースのファイアウォールのTCP ポート。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String FirewallPort {
      get {
        String value = this.firewallPort;
        return value;
      }
      set {
        this.firewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    [System.ComponentModel.Category("Firewall")]
    [System.ComponentModel.DisplayName("Firewall Server")]
    [System.ComponentModel.Description("プロキシベースのファイアウォールの名前もしくはIP アドレス。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String FirewallServer {
      get {
        String value = this.firewallServer;
        return value;
      }
      set {
        this.firewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// As with AuthMechanism, the ValueList repeats the choices from the class comment, and any
    /// other string is still stored as given.
    /// </summary>
    [System.ComponentModel.Category("Firewall")]
    [System.ComponentModel.DisplayName("Firewall Type")]
    [System.ComponentModel.Description("プロキシベースのファイアウォールで使われるプロトコル。")]
    [System.ComponentModel.DefaultValue("NONE")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ValueListConverter2))]
    [ValueList("NONE,TUNNEL,SOCKS4,SOCKS5")]
    public String FirewallType {
      get {
        String value = this.firewallType;
        return value;
      }
      set {
        this.firewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    [System.ComponentModel.Category("Firewall")]
    [System.ComponentModel.DisplayName("Firewall User")]
    [System.ComponentModel.Description("プロキシベースのファイアウォールに認証するために使うユーザー名。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String FirewallUser {
      get {
        String value = this.firewallUser;
        return value;
      }
      set {
        this.firewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Flatten Arrays")]
    [System.ComponentModel.Description("デフォルトで、ネスト配列はJSON 文字列として返されます。 FlattenArrays プロパティはネスト配列のエレメントをフラット化してそれぞれのカラムとするために使われます。ネスト配列から返すエレメントの数に FlattenArrays を設定します。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String FlattenArrays {
      get {
        String value = this.flattenArrays;
        return value;
      }
      set {
        this.flattenArrays = value;
        SetValue("Flatten Arrays", value);
      }
    }

    /// <summary>
    /// This is one of the two bool settings whose default is true (the other is
    /// SupportEnhancedSql), so Clear and Remove reset it to true rather than false.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Flatten Objects")]
    [System.ComponentModel.Description("フラット化されたオブジェクトプロパティとしてカラムを表示するには、 FlattenObjects をtrue に設定します。そうでなければ、配列にネストされたオブジェクトはJSON 文字列として返されます。")]
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool FlattenObjects {
      get {
        bool value = this.flattenObjects;
        return value;
      }
      set {
        this.flattenObjects = value;
        SetValue("Flatten Objects", value);
      }
    }

    /// <summary>
    /// The three choices in ValueList are plain text. The default "Never" set by Clear matches the
    /// DefaultValue here.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Generate Schema Files")]
    [System.ComponentModel.Description("スキーマを生成して保存するユーザーの好みのタイミングを示します。")]
    [System.ComponentModel.DefaultValue("Never")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ValueListConverter2))]
    [ValueList("Never,OnUse,OnStart")]
    public String GenerateSchemaFiles {
      get {
        String value = this.generateSchemaFiles;
        return value;
      }
      set {
        this.generateSchemaFiles = value;
        SetValue("Generate Schema Files", value);
      }
    }

    [System.ComponentModel.Category("Schema")]
    [System.ComponentModel.DisplayName("Location")]
    [System.ComponentModel.Description("テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Editor(typeof(DirectoryPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public String Location {
      get {
        String value = this.location;
        return value;
      }
      set {
        this.location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// The property is named LogFile but its stored key is "Logfile". The indexer therefore matches
    /// "logfile" and Remove matches "Logfile", and since both ignore case, "LogFile" also works.
    /// </summary>
    [System.ComponentModel.Category("Logging")]
    [System.ComponentModel.DisplayName("Logfile")]
    [System.ComponentModel.Description("ログファイルへのパス。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public String LogFile {
      get {
        String value = this.logfile;
        return value;
      }
      set {
        this.logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// The size is stored as the string given, for example "10MB". It is not parsed or checked in
    /// this class.
    /// </summary>
    [System.ComponentModel.Category("Logging")]
    [System.ComponentModel.DisplayName("Max Log File Size")]
    [System.ComponentModel.Description("ログファイルの最大バイトサイズ（例：10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String MaxLogFileSize {
      get {
        String value = this.maxLogFileSize;
        return value;
      }
      set {
        this.maxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Offline")]
    [System.ComponentModel.Description("オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get {
        bool value = this.offline;
        return value;
      }
      set {
        this.offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// A single typed "Other" string stored in the base store like any other key. It is separate
    /// from the extra names that OtherValues routes to the side dictionary.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Other")]
    [System.ComponentModel.Description("ユーザー名やパスワードなど、データソースへの接続に必要なその他のパラメータ（該当する場合）。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String Other {
      get {
        String value = this.other;
        return value;
      }
      set {
        this.other = value;
        SetValue("Other", value);
      }
    }

    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DisplayName("Password")]
    [System.ComponentModel.Description("MongoDB との認証に使用するパスワード。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.PasswordPropertyText(true)]
    [ConnectionKey]
    public String Password {
      get {
        String value = this.password;
        return value;
      }
      set {
        this.password = value;
        SetValue("Password", value);
      }
    }

    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Pool Idle Timeout")]
    [System.ComponentModel.Description("接続に許容されたアイドル時間。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String PoolIdleTimeout {
      get {
        String value = this.poolIdleTimeout;
        return value;
      }
      set {
        this.poolIdleTimeout = value;
        SetValue("Pool Idle Timeout", value);
      }
    }

    /// <summary>
    /// The pool size is a string with the default "100". Clear, Remove and DefaultValue all use
    /// that same text.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Pool Max Size")]
    [System.ComponentModel.Description("プールの最大接続数。")]
    [System.ComponentModel.DefaultValue("100")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String PoolMaxSize {
      get {
        String value = this.poolMaxSize;
        return value;
      }
      set {
        this.poolMaxSize = value;
        SetValue("Pool Max Size", value);
      }
    }

    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Pool Wait Time")]
    [System.ComponentModel.Description("使用可能な接続を待機する最大秒数。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String PoolWaitTime {
      get {
        String value = this.poolWaitTime;
        return value;
      }
      set {
        this.poolWaitTime = value;
        SetValue("Pool Wait Time", value);
      }
    }

    /// <summary>
    /// The default "27017" lives only in the field. BuildConnectionString omits the port unless a
    /// setter or parsed text has stored it.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DisplayName("Port")]
    [System.ComponentModel.Description("MongoDB データベースのポート。")]
    [System.ComponentModel.DefaultValue("27017")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [ConnectionKey]
    public String Port {
      get {
        String value = this.port;
        return value;
      }
      set {
        this.port = value;
        SetValue("Port", value);
      }
    }

    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Pseudo Columns")]
    [System.ComponentModel.Description("テーブルのカラムとして疑似カラムが含まれているかどうかを示します。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String PseudoColumns {
      get {
        String value = this.pseudoColumns;
        return value;
      }
      set {
        this.pseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }

    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Query Passthrough")]
    [System.ComponentModel.Description("このオプションは、クエリをMongoDB にas-is で渡します。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool QueryPassthrough {
      get {
        bool value = this.queryPassthrough;
        return value;
      }
      set {
        this.queryPassthrough = value;
        SetValue("Query Passthrough", value);
      }
    }

    /// <summary>
    /// The property is ReadOnly but its key is "Readonly". TryGetValue and TrySetValue match the
    /// compact form "readonly".
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Readonly")]
    [System.ComponentModel.Description("このプロパティを使用して、provider からMongoDB へのアクセスを読み取り専用に設定できます。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool ReadOnly {
      get {
        bool value = this.readOnly;
        return value;
      }
      set {
        this.readOnly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// Any string is stored. The strategies named in the description are not checked on this path.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Read Preference")]
    [System.ComponentModel.Description("レプリカセットから読み取るためのストラテジーに設定します。受容される値は、primary、primaryPreferred、secondary、secondaryPreferred、およびnearest です。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String ReadPreference {
      get {
        String value = this.readPreference;
        return value;
      }
      set {
        this.readPreference = value;
        SetValue("Read Preference", value);
      }
    }

    /// <summary>
    /// Several servers are kept as one comma-separated string. Nothing here splits or validates
    /// them.
    /// </summary>
    [System.ComponentModel.Category("Database")]
    [System.ComponentModel.DisplayName("Replica Set")]
    [System.ComponentModel.Description("このプロパティを使うと、 Server および Port で設定されたサーバーに加え、複数のサーバーを指定できます。サーバー名およびポートの両方を、サーバーをカンマで区切って指定します。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String ReplicaSet {
      get {
        String value = this.replicaSet;
        return value;
      }
      set {
        this.replicaSet = value;
        SetValue("Replica Set", value);
      }
    }

    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Row Scan Depth")]
    [System.ComponentModel.Description("テーブルで利用可能なカラムを探すためにスキャンする行数の最大値。このプロパティを使って、provider がどのようにデータ型を適用するかについてより深くコントロールすることができます。")]
    [System.ComponentModel.DefaultValue("100")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String RowScanDepth {
      get {
        String value = this.rowScanDepth;
        return value;
      }
      set {
        this.rowScanDepth = value;
        SetValue("Row Scan Depth", value);
      }
    }

    /// <summary>
    /// The property name differs from its key: the base store uses "RTK", and the indexer matches
    /// "rtk" in any case.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("RTK")]
    [System.ComponentModel.Description("ライセンス供与で使用されるruntime key。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String RuntimeKey {
      get {
        String value = this.rtk;
        return value;
      }
      set {
        this.rtk = value;
        SetValue("RTK", value);
      }
    }

    /// <summary>
    /// The class-level DefaultProperty("Server") makes this the property a designer selects first.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DisplayName("Server")]
    [System.ComponentModel.Description("MongoDB データベースをホストしているサーバーのホスト名、またはIP アドレス。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [ConnectionKey]
    public String Server {
      get {
        String value = this.server;
        return value;
      }
      set {
        this.server = value;
        SetValue("Server", value);
      }
    }

    /// <summary>
    /// The stored key is "Slave OK", which the indexer reduces to "slaveok" before comparing, so
    /// "SlaveOK" and "slave ok" both reach this setter.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Slave OK")]
    [System.ComponentModel.Description("このプロパティは、provider がセカンダリ（スレーブ）サーバーからの読み込みを認めるかどうかを設定します。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool SlaveOk {
      get {
        bool value = this.slaveOK;
        return value;
      }
      set {
        this.slaveOK = value;
        SetValue("Slave OK", value);
      }
    }

    /// <summary>
    /// MultilineStringEditor lets a designer enter text with line breaks. The value is still stored
    /// and returned as one string.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("SSL Server Cert")]
    [System.ComponentModel.Description("TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public String SslServerCert {
      get {
        String value = this.sslServerCert;
        return value;
      }
      set {
        this.sslServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// The default is true, so a fresh or cleared builder reports true here even though the base
    /// store holds no entry for it.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Support Enhanced SQL")]
    [System.ComponentModel.Description("API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。")]
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool SupportEnhancedSql {
      get {
        bool value = this.supportEnhancedSQL;
        return value;
      }
      set {
        this.supportEnhancedSQL = value;
        SetValue("Support Enhanced SQL", value);
      }
    }

    /// <summary>
    /// The comma-separated table list from the example in the description is stored as a single
    /// string and not split here.
    /// </summary>
    [System.ComponentModel.Category("Schema")]
    [System.ComponentModel.DisplayName("Tables")]
    [System.ComponentModel.Description("レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例：Tables=TableA,TableB,TableC")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String Tables {
      get {
        String value = this.tables;
        return value;
      }
      set {
        this.tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// The timeout is a string with the default "60". No conversion to a number happens in this
    /// class.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Timeout")]
    [System.ComponentModel.Description("タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。")]
    [System.ComponentModel.DefaultValue("60")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String Timeout {
      get {
        String value = this.timeout;
        return value;
      }
      set {
        this.timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// The default "RowScan,Recent" is one value that contains a comma, not a list. It is stored
    /// and returned as a single string.
    /// </summary>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Type Detection Scheme")]
    [System.ComponentModel.Description("各ドキュメントコレクションのフィールドおよびデータタイプを決定するために、provider がデータをどのようにスキャンするかを示すカンマ区切りのオプション。")]
    [System.ComponentModel.DefaultValue("RowScan,Recent")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String TypeDetectionScheme {
      get {
        String value = this.typeDetectionScheme;
        return value;
      }
      set {
        this.typeDetectionScheme = value;
        SetValue("Type Detection Scheme", value);
      }
    }

    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Use Connection Pooling")]
    [System.ComponentModel.Description("コネクションプーリングを有効にします。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool UseConnectionPooling {
      get {
        bool value = this.useConnectionPooling;
        return value;
      }
      set {
        this.useConnectionPooling = value;
        SetValue("Use Connection Pooling", value);
      }
    }

    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DisplayName("User")]
    [System.ComponentModel.Description("MongoDB との認証に使用するユーザー名。")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    [ConnectionKey]
    public String User {
      get {
        String value = this.user;
        return value;
      }
      set {
        this.user = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// The key "Use SSL" becomes "UseSSL" once whitespace is stripped, and that matches "usessl"
    /// ignoring case.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DisplayName("Use SSL")]
    [System.ComponentModel.Description("このフィールドはSSL が有効化されているかどうかを設定します。")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public bool UseSsl {
      get {
        bool value = this.useSSL;
        return value;
      }
      set {
        this.useSSL = value;
        SetValue("Use SSL", value);
      }
    }

    /// <summary>
    /// The level is a string with the default "1", so "3" and "high" are stored alike.
    /// </summary>
    [System.ComponentModel.Category("Logging")]
    [System.ComponentModel.DisplayName("Verbosity")]
    [System.ComponentModel.Description("ログファイルに含まれる詳細の量を決定するメッセージレベル。")]
    [System.ComponentModel.DefaultValue("1")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String Verbosity {
      get {
        String value = this.verbosity;
        return value;
      }
      set {
        this.verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    [System.ComponentModel.Category("Schema")]
    [System.ComponentModel.DisplayName("Views")]
    [System.ComponentModel.Description("レポートされたビューを使用可能なテーブルのサブセットに制限します。次に例を示します。Views=ViewsA,ViewsB,ViewsC")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
    public String Views {
      get {
        String value = this.views;
        return value;
      }
      set {
        this.views = value;
        SetValue("Views", value);
      }
    }

    /// <summary>
    /// Reads come from the typed fields through TryGetValue, not from the base text store. A bool
    /// key therefore returns a boxed bool, and a key that was never set returns its default instead
    /// of throwing.
    /// </summary>
    public override object this[string keyword] {
      get {
        object value;
        if (TryGetValue(keyword, out value))
          return value;
        // Only names outside both the typed and the extra sets reach this line. For example,
        // this["AutoCache"] returns false on a fresh builder, while this["Colour"] throws an
        // ArgumentException naming "Colour".
        throw CreateException(keyword);
      }
      // Writes go through TrySetValue, so a typed key runs its property setter and stores the
      // value in both places. A failed conversion throws from inside TrySetValue rather than
      // returning false.
      set {
        if (!TrySetValue(keyword, value))
          throw CreateException(keyword);
      }
    }

    /// <summary>
    /// Empties the base store first, then gives every typed field the same value as the
    /// DefaultValue attribute on its property, and drops all extra values. Afterwards
    /// BuildConnectionString writes nothing, because the base store holds no key and the extras
    /// dictionary is gone.
    /// </summary>
    public override void Clear() {
      base.Clear();
      this.authDatabase = "";
      this.authMechanism = "NONE";
      this.autoCache = false;
      this.cacheConnection = "";
      this.cacheLocation = "";
      this.cacheMetadata = false;
      this.cacheProvider = "";
      this.cacheQueryResult = false;
      this.database = "";
      this.firewallPassword = "";
      this.firewallPort = "";
      this.firewallServer = "";
      this.firewallType = "NONE";
      this.firewallUser = "";
      this.flattenArrays = "";
      this.flattenObjects = true;
      this.generateSchemaFiles = "Never";
      this.location = "";
      this.logfile = "";
      this.maxLogFileSize = "";
      this.offline = false;
      this.other = "";
      this.password = "";
      this.poolIdleTimeout = "";
      this.poolMaxSize = "100";
      this.poolWaitTime = "";
      this.port = "27017";
      this.pseudoColumns = "";
      this.queryPassthrough = false;
      this.readOnly = false;
      this.readPreference = "";
      this.replicaSet = "";
      this.rowScanDepth = "100";
      this.rtk = "";
      this.server = "";
      this.slaveOK = false;
      this.sslServerCert = "";
      this.supportEnhancedSQL = true;
      this.tables = "";
      this.timeout = "60";
      this.typeDetectionScheme = "RowScan,Recent";
      this.useConnectionPooling = false;
      this.user = "";
      this.useSSL = false;
      this.verbosity = "1";
      this.views = "";
      userContainer = null;
    }

    /// <summary>
    /// Returns the 46 display names, with their spaces and casing, in the order
    /// BuildConnectionString walks them. Extra names are not included. The list is built once and
    /// cached in keys, so every call returns the same read-only instance.
    /// </summary>
    public override ICollection Keys {
      get {
        if (this.keys == null) {
          List<String> value = new List<String>();
          value.Add("Auth Database");
          value.Add("Auth Mechanism");
          value.Add("Auto Cache");
          value.Add("Cache Connection");
          value.Add("Cache Location");
          value.Add("Cache Metadata");
          value.Add("Cache Provider");
          value.Add("Cache Query Result");
          value.Add("Database");
          value.Add("Firewall Password");
          value.Add("Firewall Port");
          value.Add("Firewall Server");
          value.Add("Firewall Type");
          value.Add("Firewall User");
          value.Add("Flatten Arrays");
          value.Add("Flatten Objects");
          value.Add("Generate Schema Files");
          value.Add("Location");
          value.Add("Logfile");
          value.Add("Max Log File Size");
          value.Add("Offline");
          value.Add("Other");
          value.Add("Password");
          value.Add("Pool Idle Timeout");
          value.Add("Pool Max Size");
          value.Add("Pool Wait Time");
          value.Add("Port");
          value.Add("Pseudo Columns");
          value.Add("Query Passthrough");
          value.Add("Readonly");
          value.Add("Read Preference");
          value.Add("Replica Set");
          value.Add("Row Scan Depth");
          value.Add("RTK");
          value.Add("Server");
          value.Add("Slave OK");
          value.Add("SSL Server Cert");
          value.Add("Support Enhanced SQL");
          value.Add("Tables");
          value.Add("Timeout");
          value.Add("Type Detection Scheme");
          value.Add("Use Connection Pooling");
          value.Add("User");
          value.Add("Use SSL");
          value.Add("Verbosity");
          value.Add("Views");
          // ToArray copies the names, so the cached collection does not depend on the temporary
          // list.
          this.keys = new ReadOnlyCollection<string>(value.ToArray());
        }
        return this.keys;
      }
    }

    /// <summary>
    /// Matches only the spaced display form, ignoring case, and does not strip whitespace:
    /// Remove("Auth Database") works, while Remove("AuthDatabase") returns false. A field reverts
    /// to its default only when base.Remove reports that the key was stored. Extra names are never
    /// removed here, and a null keyword compares unequal to every name and returns false.
    /// </summary>
    public override bool Remove(string keyword) {
      // The && short-circuits, so base.Remove runs only for the matching name. A matched but
      // unstored key falls through the remaining checks, none of which match, and the method
      // returns false.
      if (comparer.Compare(keyword, "Auth Database") == 0 && base.Remove(keyword)) {
        this.authDatabase = "";
        return true;
      }
      if (comparer.Compare(keyword, "Auth Mechanism") == 0 && base.Remove(keyword)) {
        this.authMechanism = "NONE";
        return true;
      }
      if (comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
        this.autoCache = false;
        return true;
      }
      if (comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
        this.cacheConnection = "";
        return true;
      }
      if (comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
        this.cacheLocation = "";
        return true;
      }
      if (comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
        this.cacheMetadata = false;
        return true;
      }
      if (comparer.Compare(keyword, "Cache Provider") == 0 && base.Remove(keyword)) {
        this.cacheProvider = "";
        return true;
      }
      if (comparer.Compare(keyword, "Cache Query Result") == 0 && base.Remove(keyword)) {
        this.cacheQueryResult = false;
        return true;
      }
      if (comparer.Compare(keyword, "Database") == 0 && base.Remove(keyword)) {
        this.database = "";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
        this.firewallPassword = "";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
        this.firewallPort = "";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
        this.firewallServer = "";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
        this.firewallType = "NONE";
        return true;
      }
      if (comparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
        this.firewallUser = "";
        return true;
      }
      if (comparer.Compare(keyword, "Flatten Arrays") == 0 && base.Remove(keyword)) {
        this.flattenArrays = "";
        return true;
      }
      if (comparer.Compare(keyword, "Flatten Objects") == 0 && base.Remove(keyword)) {
        this.flattenObjects = true;
        return true;
      }
      if (comparer.Compare(keyword, "Generate Schema Files") == 0 && base.Remove(keyword)) {
        this.generateSchemaFiles = "Never";
        return true;
      }
      if (comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
        this.location = "";
        return true;
      }
      if (comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
        this.logfile = "";
        return true;
      }
      if (comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
        this.maxLogFileSize = "";
        return true;
      }
      if (comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
        this.offline = false;
        return true;
      }
      if (comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
        this.other = "";
        return true;
      }
      if (comparer.Compare(keyword, "Password") == 0 && base.Remove(keyword)) {
        this.password = "";
        return true;
      }
      if (comparer.Compare(keyword, "Pool Idle Timeout") == 0 && base.Remove(keyword)) {
        this.poolIdleTimeout = "";
        return true;
      }
      if (comparer.Compare(keyword, "Pool Max Size") == 0 && base.Remove(keyword)) {
        this.poolMaxSize = "100";
        return true;
      }
      if (comparer.Compare(keyword, "Pool Wait Time") == 0 && base.Remove(keyword)) {
        this.poolWaitTime = "";
        return true;
      }
      if (comparer.Compare(keyword, "Port") == 0 && base.Remove(keyword)) {
        this.port = "27017";
        return true;
      }
      if (comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
        this.pseudoColumns = "";
        return true;
      }
      if (comparer.Compare(keyword, "Query Passthrough") == 0 && base.Remove(keyword)) {
        this.queryPassthrough = false;
        return true;
      }
      if (comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
        this.readOnly = false;
        return true;
      }
      if (comparer.Compare(keyword, "Read Preference") == 0 && base.Remove(keyword)) {
        this.readPreference = "";
        return true;
      }
      if (comparer.Compare(keyword, "Replica Set") == 0 && base.Remove(keyword)) {
        this.replicaSet = "";
        return true;
      }
      if (comparer.Compare(keyword, "Row Scan Depth") == 0 && base.Remove(keyword)) {
        this.rowScanDepth = "100";
        return true;
      }
      if (comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
        this.rtk = "";
        return true;
      }
      if (comparer.Compare(keyword, "Server") == 0 && base.Remove(keyword)) {
        this.server = "";
        return true;
      }
      if (comparer.Compare(keyword, "Slave OK") == 0 && base.Remove(keyword)) {
        this.slaveOK = false;
        return true;
      }
      if (comparer.Compare(keyword, "SSL Server Cert") == 0 && base.Remove(keyword)) {
        this.sslServerCert = "";
        return true;
      }
      if (comparer.Compare(keyword, "Support Enhanced SQL") == 0 && base.Remove(keyword)) {
        this.supportEnhancedSQL = true;
        return true;
      }
      if (comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
        this.tables = "";
        return true;
      }
      if (comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
        this.timeout = "60";
        return true;
      }
      if (comparer.Compare(keyword, "Type Detection Scheme") == 0 && base.Remove(keyword)) {
        this.typeDetectionScheme = "RowScan,Recent";
        return true;
      }
      if (comparer.Compare(keyword, "Use Connection Pooling") == 0 && base.Remove(keyword)) {
        this.useConnectionPooling = false;
        return true;
      }
      if (comparer.Compare(keyword, "User") == 0 && base.Remove(keyword)) {
        this.user = "";
        return true;
      }
      if (comparer.Compare(keyword, "Use SSL") == 0 && base.Remove(keyword)) {
        this.useSSL = false;
        return true;
      }
      if (comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
        this.verbosity = "1";
        return true;
      }
      if (comparer.Compare(keyword, "Views") == 0 && base.Remove(keyword)) {
        this.views = "";
        return true;
      }
      return false;
    }

    /// <summary>
    /// Builds the ArgumentException without throwing it, and callers throw it. The message comes
    /// from ErrorFactory.T with the keyword as its argument.
    /// </summary>
    private Exception CreateException(String keyword) {
      return new ArgumentException(ErrorFactory.T("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    /// <summary>
    /// Stores text, not the typed value. Convert.ToString is called without an explicit culture and
    /// gives "True" or "False" for a bool. A null value is passed on as null rather than as an
    /// empty string.
    /// </summary>
    private void SetValue(String keyword, object value) {
      base[keyword] = (value == null) ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Removes all whitespace from the keyword, then compares it ignoring case with each compact
    /// name, and the first match copies its field into value. Example: "Use  SSL" and "useSSL" both
    /// match "usessl" and return the SSL field as a boxed bool. The names are distinct, so the
    /// order of checks does not change which one matches.
    /// </summary>
    public override bool TryGetValue(String keyword, out object value) {
      // A null keyword makes Regex.Replace throw ArgumentNullException before any comparison is
      // made.
      keyword = Regex.Replace(keyword, "\\s+", string.Empty);
      value = null;
      if (comparer.Compare(keyword, "authdatabase") == 0) {
        value = this.authDatabase;
        return true;
      }
      if (comparer.Compare(keyword, "authmechanism") == 0) {
        value = this.authMechanism;
        return true;
      }
      if (comparer.Compare(keyword, "autocache") == 0) {
        value = this.autoCache;
        return true;
      }
      if (comparer.Compare(keyword, "cacheconnection") == 0) {
        value = this.cacheConnection;
        return true;
      }
      if (comparer.Compare(keyword, "cachelocation") == 0) {
        value = this.cacheLocation;
        return true;
      }
      if (comparer.Compare(keyword, "cachemetadata") == 0) {
        value = this.cacheMetadata;
        return true;
      }
      if (comparer.Compare(keyword, "cacheprovider") == 0) {
        value = this.cacheProvider;
        return true;
      }
      if (comparer.Compare(keyword, "cachequeryresult") == 0) {
        value = this.cacheQueryResult;
        return true;
      }
      if (comparer.Compare(keyword, "database") == 0) {
        value = this.database;
        return true;
      }
      if (comparer.Compare(keyword, "firewallpassword") == 0) {
        value = this.firewallPassword;
        return true;
      }
      if (comparer.Compare(keyword, "firewallport") == 0) {
        value = this.firewallPort;
        return true;
      }
      if (comparer.Compare(keyword, "firewallserver") == 0) {
        value = this.firewallServer;
        return true;
      }
      if (comparer.Compare(keyword, "firewalltype") == 0) {
        value = this.firewallType;
        return true;
      }
      if (comparer.Compare(keyword, "firewalluser") == 0) {
        value = this.firewallUser;
        return true;
      }
      if (comparer.Compare(keyword, "flattenarrays") == 0) {
        value = this.flattenArrays;
        return true;
      }
      if (comparer.Compare(keyword, "flattenobjects") == 0) {
        value = this.flattenObjects;
        return true;
      }
      if (comparer.Compare(keyword, "generateschemafiles") == 0) {
        value = this.generateSchemaFiles;
        return true;
      }
      if (comparer.Compare(keyword, "location") == 0) {
        value = this.location;
        return true;
      }
      if (comparer.Compare(keyword, "logfile") == 0) {
        value = this.logfile;
        return true;
      }
      if (comparer.Compare(keyword, "maxlogfilesize") == 0) {
        value = this.maxLogFileSize;
        return true;
      }
      if (comparer.Compare(keyword, "offline") == 0) {
        value = this.offline;
        return true;
      }
      if (comparer.Compare(keyword, "other") == 0) {
        value = this.other;
        return true;
      }
      if (comparer.Compare(keyword, "password") == 0) {
        value = this.password;
        return true;
      }
      if (comparer.Compare(keyword, "poolidletimeout") == 0) {
        value = this.poolIdleTimeout;
        return true;
      }
      if (comparer.Compare(keyword, "poolmaxsize") == 0) {
        value = this.poolMaxSize;
        return true;
      }
      if (comparer.Compare(keyword, "poolwaittime") == 0) {
        value = this.poolWaitTime;
        return true;
      }
      if (comparer.Compare(keyword, "port") == 0) {
        value = this.port;
        return true;
      }
      if (comparer.Compare(keyword, "pseudocolumns") == 0) {
        value = this.pseudoColumns;
        return true;
      }
      if (comparer.Compare(keyword, "querypassthrough") == 0) {
        value = this.queryPassthrough;
        return true;
      }
      if (comparer.Compare(keyword, "readonly") == 0) {
        value = this.readOnly;
        return true;
      }
      if (comparer.Compare(keyword, "readpreference") == 0) {
        value = this.readPreference;
        return true;
      }
      if (comparer.Compare(keyword, "replicaset") == 0) {
        value = this.replicaSet;
        return true;
      }
      if (comparer.Compare(keyword, "rowscandepth") == 0) {
        value = this.rowScanDepth;
        return true;
      }
      if (comparer.Compare(keyword, "rtk") == 0) {
        value = this.rtk;
        return true;
      }
      if (comparer.Compare(keyword, "server") == 0) {
        value = this.server;
        return true;
      }
      if (comparer.Compare(keyword, "slaveok") == 0) {
        value = this.slaveOK;
        return true;
      }
      if (comparer.Compare(keyword, "sslservercert") == 0) {
        value = this.sslServerCert;
        return true;
      }
      if (comparer.Compare(keyword, "supportenhancedsql") == 0) {
        value = this.supportEnhancedSQL;
        return true;
      }
      if (comparer.Compare(keyword, "tables") == 0) {
        value = this.tables;
        return true;
      }
      if (comparer.Compare(keyword, "timeout") == 0) {
        value = this.timeout;
        return true;
      }
      if (comparer.Compare(keyword, "typedetectionscheme") == 0) {
        value = this.typeDetectionScheme;
        return true;
      }
      if (comparer.Compare(keyword, "useconnectionpooling") == 0) {
        value = this.useConnectionPooling;
        return true;
      }
      if (comparer.Compare(keyword, "user") == 0) {
        value = this.user;
        return true;
      }
      if (comparer.Compare(keyword, "usessl") == 0) {
        value = this.useSSL;
        return true;
      }
      if (comparer.Compare(keyword, "verbosity") == 0) {
        value = this.verbosity;
        return true;
      }
      if (comparer.Compare(keyword, "views") == 0) {
        value = this.views;
        return true;
      }
      // Extra names are checked last with List.Contains, which compares exactly, so a keyword
      // matches only in the lowercase spelling the list holds, such as "batchsize". A known extra
      // name that was never set still returns true, with value null.
      if (OtherValues.Contains(keyword)) {
        value = GetExtraValues().ContainsKey(keyword) ? GetExtraValues()[keyword] : null;
        return true;
      }
      // Returning false lets the indexer getter turn an unknown keyword into the error from
      // CreateException.
      return false;
    }

    /// <summary>
    /// Creates the extras dictionary on the first call and returns the same instance afterwards,
    /// until Clear drops it. Its keys use the default case-sensitive comparison. Internal callers
    /// can read or change values here directly, and such changes bypass the base store.
    /// </summary>
    internal Dictionary<String, String> GetExtraValues() {
      return userContainer ?? (userContainer = new Dictionary<String, String>());
    }

    /// <summary>
    /// Returns the cached name list, building it through OtherNamesValue on first access.
    /// </summary>
    private List<string> OtherValues {
      get {
        return otherContainer ?? (otherContainer = OtherNamesValue());
      }
    }

    /// <summary>
    /// Builds a new list of the extra keyword names, all lowercase and without spaces, which is the
    /// form TrySetValue and TryGetValue compare against after removing whitespace. A name equal to
    /// a compact typed name would never be reached, because typed names are checked first.
    /// OtherValues calls this once and keeps the result.
    /// </summary>
    private static List<string> OtherNamesValue() {
      return new List<String>(new String[] {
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
        "username"
    });
    }

    /// <summary>
    /// Handles writes the way TryGetValue handles reads. After the same whitespace removal and
    /// case-insensitive matching, it converts the value and assigns it through the public property,
    /// so the setter updates both the field and the base store. Convert.ToString turns null into an
    /// empty string, and Convert.ToBoolean turns null into false and accepts "true" or "false" in
    /// any case.
    /// </summary>
    private bool TrySetValue(String keyword, object value) {
      // Example: this["Use SSL"] = "true" gives the keyword "UseSSL", which matches "usessl". That
      // sets UseSsl to true, and SetValue then stores "True" under "Use SSL".
      keyword = Regex.Replace(keyword, "\\s+", string.Empty);
      if (comparer.Compare(keyword, "authdatabase") == 0) {
        AuthDatabase = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "authmechanism") == 0) {
        AuthMechanism = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "autocache") == 0) {
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "cacheconnection") == 0) {
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "cachelocation") == 0) {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "cachemetadata") == 0) {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "cacheprovider") == 0) {
        CacheProvider = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "cachequeryresult") == 0) {
        CacheQueryResult = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "database") == 0) {
        Database = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "firewallpassword") == 0) {
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "firewallport") == 0) {
        FirewallPort = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "firewallserver") == 0) {
        FirewallServer = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "firewalltype") == 0) {
        FirewallType = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "firewalluser") == 0) {
        FirewallUser = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "flattenarrays") == 0) {
        FlattenArrays = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "flattenobjects") == 0) {
        FlattenObjects = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "generateschemafiles") == 0) {
        GenerateSchemaFiles = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "location") == 0) {
        Location = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "logfile") == 0) {
        LogFile = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "maxlogfilesize") == 0) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "offline") == 0) {
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "other") == 0) {
        Other = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "password") == 0) {
        Password = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "poolidletimeout") == 0) {
        PoolIdleTimeout = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "poolmaxsize") == 0) {
        PoolMaxSize = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "poolwaittime") == 0) {
        PoolWaitTime = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "port") == 0) {
        Port = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "pseudocolumns") == 0) {
        PseudoColumns = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "querypassthrough") == 0) {
        QueryPassthrough = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "readonly") == 0) {
        ReadOnly = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "readpreference") == 0) {
        ReadPreference = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "replicaset") == 0) {
        ReplicaSet = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "rowscandepth") == 0) {
        RowScanDepth = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "rtk") == 0) {
        RuntimeKey = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "server") == 0) {
        Server = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "slaveok") == 0) {
        SlaveOk = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "sslservercert") == 0) {
        SslServerCert = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "supportenhancedsql") == 0) {
        SupportEnhancedSql = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "tables") == 0) {
        Tables = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "timeout") == 0) {
        Timeout = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "typedetectionscheme") == 0) {
        TypeDetectionScheme = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "useconnectionpooling") == 0) {
        UseConnectionPooling = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "user") == 0) {
        User = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "usessl") == 0) {
        UseSsl = Convert.ToBoolean(value);
        return true;
      }
      if (comparer.Compare(keyword, "verbosity") == 0) {
        Verbosity = Convert.ToString(value);
        return true;
      }
      if (comparer.Compare(keyword, "views") == 0) {
        Views = Convert.ToString(value);
        return true;
      }
      // Extra names are stored only in the side dictionary under the lowercase keyword, never in
      // the base store, which is why BuildConnectionString needs a second pass for them. A later
      // write to the same name replaces the earlier value.
      if (OtherValues.Contains(keyword)) {
        GetExtraValues()[keyword] = Convert.ToString(value);
        return true;
      }
      // Returning false makes the indexer setter throw, so an unknown keyword in parsed text also
      // fails the base ConnectionString setter.
      return false;
    }
  }
}
