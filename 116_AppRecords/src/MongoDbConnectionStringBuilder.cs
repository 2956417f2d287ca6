/*
 * Holds MongoDB connection settings in two places: typed properties, and keyword entries of the
 * base DbConnectionStringBuilder. It also turns those settings back into connection text. Each
 * property setter writes its private field and then mirrors the value into the base dictionary
 * under the same keyword that Keys lists and Remove recognises. Those places, plus Clear and the
 * DefaultValue attributes, must stay in step. Parsing sends the input through
 * ConnectionStringReader and ConnectionStringComposer before assigning ConnectionString.
 * BuildConnectionString walks the fixed keyword list, then a fixed list of lower-case extra keys
 * whose values live in a separate dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;

namespace App.Records {
    [DefaultProperty("Server")]
    [TypeConverter(typeof(ConnectionStringBuilderConverter))]
    internal partial class MongoDbConnectionStringBuilder : DbConnectionStringBuilder {
        /// <summary>
        /// Backing fields for the typed properties. Each holds the value last assigned through its
        /// property, or the default restored by Clear or Remove. A field can therefore hold a
        /// default such as "27017" while the base dictionary has no entry for that keyword.
        /// </summary>
        private string authDatabase;
        private string authMechanism;
        private bool autoCache;
        private string cacheConnection;
        private string cacheLocation;
        private bool cacheMetadata;
        private string cacheProvider;
        private bool cacheQueryResult;
        private string database;
        private string firewallPassword;
        private string firewallPort;
        private string firewallServer;
        private string firewallType;
        private string firewallUser;
        private string flattenArrays;
        private bool flattenObjects;
        private string generateSchemaFiles;
        private string location;
        private string logfile;
        private string maxLogFileSize;
        private bool offline;
        private string other;
        private string password;
        private string poolIdleTimeout;
        private string poolMaxSize;
        private string poolWaitTime;
        private string port;
        private string pseudoColumns;
        private bool queryPassthrough;
        private bool readOnly;
        private string readPreference;
        private string replicaSet;
        private string rowScanDepth;
        private string runtimeKey;
        private string server;
        private bool slaveOk;
        private string sslServerCert;
        private bool supportEnhancedSql;
        private string tables;
        private string timeout;
        private string typeDetectionScheme;
        private bool useConnectionPooling;
        private string user;
        private bool useSsl;
        private string verbosity;
        private string views;
        /// <summary>
        /// Cached read-only list of keyword names returned by Keys; Clear leaves it alone because
        /// the list never changes.
        /// </summary>
        private ReadOnlyCollection<string> keys;
        /// <summary>
        /// Case-insensitive ordinal comparison used by Remove, so "port", "PORT" and "Port" all
        /// match the Port keyword.
        /// </summary>
        private StringComparer keyComparer;
        /// <summary>
        /// Values for the extra keywords, created on first use by GetExtraValues and set to null by
        /// Clear. It uses the default case-sensitive comparer, so BuildConnectionString only finds
        /// entries stored under lower-case keys.
        /// </summary>
        private Dictionary<string, string> extraValues;
        /// <summary>
        /// Cached result of CreateExtraKeys; its order is the order in which extra values are
        /// written.
        /// </summary>
        private List<string> extraKeys;

        /// <summary>
        /// Starts from an empty string, which ParseConnectionString hands straight to
        /// ConnectionString without running the reader.
        /// </summary>
        public MongoDbConnectionStringBuilder() : this("") { }

        public MongoDbConnectionStringBuilder(string connectionString) {
            // keys is nulled so Keys builds its list on first use. Clear runs before parsing so
            // every field holds its default even when the input adds no keywords.
            keys = null;
            keyComparer = StringComparer.OrdinalIgnoreCase;
            Clear();
            ParseConnectionString(connectionString);
        }

        /// <summary>
        /// Returns connection text containing only keywords that are present: typed keywords in
        /// Keys order first, then extra keywords in CreateExtraKeys order. Each typed name is
        /// lower-cased with its spaces kept, so "Auth Database" is looked up and written as "auth
        /// database". The instance's own ConnectionString is not changed by this method.
        /// </summary>
        public string BuildConnectionString() {
            ConnectionStringComposer composer = new ConnectionStringComposer();
            foreach (string key in Keys) {
                string name = key.ToLowerInvariant();
                object value;
                // ShouldSerialize together with TryGetValue skips keywords that have no entry. For
                // example, after construction from an empty string, Port still reads "27017"
                // through its property, but no "port" pair reaches the composer. The value is read
                // again through the indexer and converted with the invariant culture, and a null
                // value stays null.
                if (ShouldSerialize(name) && TryGetValue(name, out value)) {
                    composer.V(name, this[name] == null ? null : Convert.ToString(this[name], CultureInfo.InvariantCulture));
                }
            }
            // An entry in the extra dictionary is written only if its key appears in
            // CreateExtraKeys in lower case; any other key is never emitted.
            foreach (string key in GetExtraKeys()) {
                string name = key.ToLowerInvariant();
                if (GetExtraValues().ContainsKey(name)) {
                    composer.V(name, GetExtraValues()[name]);
                }
            }
            // K is called only after every typed and extra pair has gone through V, and its result
            // is returned as is.
            return composer.K();
        }

        /// <summary>
        /// Normalises input text and makes it the builder's ConnectionString. Null or empty input
        /// is assigned directly. Assigning ConnectionString makes the base class clear the builder,
        /// which runs the Clear override, and then apply each keyword through this class's indexer.
        /// A keyword that TrySetValue rejects therefore raises the ArgumentException from
        /// KeywordNotSupported.
        /// </summary>
        public void ParseConnectionString(string connectionString) {
            if (string.IsNullOrEmpty(connectionString)) {
                this.ConnectionString = connectionString;
            }
            else {
                ConnectionStringReader reader = new ConnectionStringReader(connectionString);
                ConnectionStringComposer composer = new ConnectionStringComposer();
                ConnectionStringPair pair;
                // Each pair from reader.e() is passed to composer.V as its u and V members, and
                // the loop stops at the first null e() returns.
                while ((pair = reader.e()) != null) {
                    composer.V(pair.u, pair.V);
                }
                // The K result, not the raw input, becomes ConnectionString, so what the builder
                // parses is the composer's form of the pairs.
                this.ConnectionString = composer.K();
            }
        }

        /// <summary>
        /// Every typed property has this shape. The getter returns the backing field, and the
        /// setter stores the value, then mirrors it into the base dictionary under the DisplayName
        /// text, so property access and keyword access see the same setting. The DefaultValue here
        /// must match what Clear and Remove restore.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("Auth Database")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [Description("認証のためのMongoDB データベース名。")]
        public string AuthDatabase {
            get { return authDatabase; }
            set {
                authDatabase = value;
                SetKeywordValue("Auth Database", value);
            }
        }

        /// <summary>
        /// ValueList supplies the choices offered through ValueListConverter. The setter does not
        /// check them, so any string, including one outside the list, is stored and written as
        /// given.
        /// </summary>
        [ValueList("MONGODB-CR,SCRAM-SHA-1,PLAIN,NONE")]
        [DefaultValue("NONE")]
        [Category("Authentication")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(ValueListConverter))]
        [Description("MongoDB が接続を認証する際に使用する認証メカニズム。")]
        [DisplayName("Auth Mechanism")]
        public string AuthMechanism {
            get { return authMechanism; }
            set {
                authMechanism = value;
                SetKeywordValue("Auth Mechanism", value);
            }
        }

        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DisplayName("Auto Cache")]
        [Description("SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。 CacheQueryResult で設定します。")]
        public bool AutoCache {
            get { return autoCache; }
            set {
                autoCache = value;
                // A bool goes through Convert.ToString in SetKeywordValue, so the base dictionary
                // holds "True" or "False" rather than a bool.
                SetKeywordValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// The setter does not relate this value to CacheProvider or CacheLocation; each caching
        /// property is stored independently.
        /// </summary>
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("キャッシュデータベースの接続文字列。常に CacheProvider と一緒に使用します。両プロパティを設定すると、データをキャッシュするための CacheLocation のバリューセットがオーバーライドされます。")]
        [Category("Caching")]
        public string CacheConnection {
            get { return cacheConnection; }
            set {
                cacheConnection = value;
                SetKeywordValue("Cache Connection", value);
            }
        }

        [DisplayName("Cache Location")]
        [DefaultValue("")]
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("キャッシュデータベースへのパスとファイル名を指定します。")]
        public string CacheLocation {
            get { return cacheLocation; }
            set {
                cacheLocation = value;
                SetKeywordValue("Cache Location", value);
            }
        }

        /// <summary>
        /// CacheMetadata defaults to false in its attribute, in Clear and in Remove alike.
        /// </summary>
        [DisplayName("Cache Metadata")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("テーブルメタデータをファイルストアにキャッシュするかどうか。")]
        [DefaultValue(false)]
        [Category("Caching")]
        public bool CacheMetadata {
            get { return cacheMetadata; }
            set {
                cacheMetadata = value;
                SetKeywordValue("Cache Metadata", value);
            }
        }

        [Category("Caching")]
        [DisplayName("Cache Provider")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("データのキャッシュに使用されるプロバイダーの名前。")]
        public string CacheProvider {
            get { return cacheProvider; }
            set {
                cacheProvider = value;
                SetKeywordValue("Cache Provider", value);
            }
        }

        [Category("Caching")]
        [DisplayName("Cache Query Result")]
        [DefaultValue(false)]
        [Description("AutoCache を設定すると、SELECT クエリの結果の各行をキャッシュすることができます。この設定をしない場合、provider は、レプリケーションデータベースに対して実際のクエリを実行する前にテーブルを完全に複製しようとします。")]
        [RefreshProperties(RefreshProperties.All)]
        public bool CacheQueryResult {
            get { return cacheQueryResult; }
            set {
                cacheQueryResult = value;
                SetKeywordValue("Cache Query Result", value);
            }
        }

        /// <summary>
        /// RequiredKeyword is only an attribute here; the setter accepts an empty or null value
        /// like any other property.
        /// </summary>
        [DisplayName("Database")]
        [RequiredKeyword]
        [Category("Database")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("MongoDB データベース名。")]
        public string Database {
            get { return database; }
            set {
                database = value;
                SetKeywordValue("Database", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText affects display in a property grid only. The plain text is still
        /// kept in the field and the base dictionary and appears in BuildConnectionString output
        /// once set.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [DisplayName("Firewall Password")]
        [DefaultValue("")]
        [Description("プロキシベースのファイアウォールへの認証に使われるパスワード。")]
        [Category("Firewall")]
        public string FirewallPassword {
            get { return firewallPassword; }
            set {
                firewallPassword = value;
                SetKeywordValue("Firewall Password", value);
            }
        }

        [Category("Firewall")]
        [DisplayName("Firewall Port")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("プロキシベースのファイアウォールのTCP ポート。")]
        public string FirewallPort {
            get { return firewallPort; }
            set {
                firewallPort = value;
                SetKeywordValue("Firewall Port", value);
            }
        }

        [DisplayName("Firewall Server")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("プロキシベースのファイアウォールの名前もしくはIP アドレス。")]
        [Category("Firewall")]
        public string FirewallServer {
            get { return firewallServer; }
            set {
                firewallServer = value;
                SetKeywordValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// Like AuthMechanism, the listed protocols are offered through ValueListConverter but not
        /// enforced by the setter; the default is "NONE".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Type")]
        [Category("Firewall")]
        [TypeConverter(typeof(ValueListConverter))]
        [Description("プロキシベースのファイアウォールで使われるプロトコル。")]
        [ValueList("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [DefaultValue("NONE")]
        public string FirewallType {
            get { return firewallType; }
            set {
                firewallType = value;
                SetKeywordValue("Firewall Type", value);
            }
        }

        [Category("Firewall")]
        [DisplayName("Firewall User")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("プロキシベースのファイアウォールに認証するために使うユーザー名。")]
        public string FirewallUser {
            get { return firewallUser; }
            set {
                firewallUser = value;
                SetKeywordValue("Firewall User", value);
            }
        }

        /// <summary>
        /// Although it describes a count, FlattenArrays is a string, stored and written exactly as
        /// assigned, with an empty default.
        /// </summary>
        [Description("デフォルトで、ネスト配列はJSON 文字列として返されます。 FlattenArrays プロパティはネスト配列のエレメントをフラット化してそれぞれのカラムとするために使われます。ネスト配列から返すエレメントの数に FlattenArrays を設定します。")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Flatten Arrays")]
        [DefaultValue("")]
        public string FlattenArrays {
            get { return flattenArrays; }
            set {
                flattenArrays = value;
                SetKeywordValue("Flatten Arrays", value);
            }
        }

        /// <summary>
        /// One of the bool properties whose default is true, like SupportEnhancedSql; Clear and
        /// Remove both restore true for it.
        /// </summary>
        [DefaultValue(true)]
        [DisplayName("Flatten Objects")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("フラット化されたオブジェクトプロパティとしてカラムを表示するには、 FlattenObjects をtrue に設定します。そうでなければ、配列にネストされたオブジェクトはJSON 文字列として返されます。")]
        [Category("")]
        public bool FlattenObjects {
            get { return flattenObjects; }
            set {
                flattenObjects = value;
                SetKeywordValue("Flatten Objects", value);
            }
        }

        /// <summary>
        /// Defaults to "Never" in the attribute, Clear and Remove; other list values are not
        /// checked on assignment.
        /// </summary>
        [TypeConverter(typeof(ValueListConverter))]
        [ValueList("Never,OnUse,OnStart")]
        [DefaultValue("Never")]
        [Category("")]
        [DisplayName("Generate Schema Files")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("スキーマを生成して保存するユーザーの好みのタイミングを示します。")]
        public string GenerateSchemaFiles {
            get { return generateSchemaFiles; }
            set {
                generateSchemaFiles = value;
                SetKeywordValue("Generate Schema Files", value);
            }
        }

        /// <summary>
        /// The Editor attribute only chooses the folder picker a property grid shows; the value
        /// stays a plain string with no path check.
        /// </summary>
        [Description("テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
        [DisplayName("Location")]
        [DefaultValue("")]
        public string Location {
            get { return location; }
            set {
                location = value;
                SetKeywordValue("Location", value);
            }
        }

        /// <summary>
        /// Logfile uses a file picker in a property grid; no file is opened or checked here.
        /// </summary>
        [Description("ログファイルへのパス。")]
        [Category("Logging")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Logfile")]
        [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
        public string Logfile {
            get { return logfile; }
            set {
                logfile = value;
                SetKeywordValue("Logfile", value);
            }
        }

        /// <summary>
        /// The size is kept as text such as "10MB"; nothing here parses it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("ログファイルの最大バイトサイズ（例：10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。")]
        [DisplayName("Max Log File Size")]
        [Category("Logging")]
        [DefaultValue("")]
        public string MaxLogFileSize {
            get { return maxLogFileSize; }
            set {
                maxLogFileSize = value;
                SetKeywordValue("Max Log File Size", value);
            }
        }

        [DefaultValue(false)]
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。")]
        [DisplayName("Offline")]
        public bool Offline {
            get { return offline; }
            set {
                offline = value;
                SetKeywordValue("Offline", value);
            }
        }

        /// <summary>
        /// Other is stored as one string; its contents are not split into separate keywords by this
        /// class.
        /// </summary>
        [DisplayName("Other")]
        [DefaultValue("")]
        [Description("ユーザー名やパスワードなど、データソースへの接続に必要なその他のパラメータ（該当する場合）。")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other {
            get { return other; }
            set {
                other = value;
                SetKeywordValue("Other", value);
            }
        }

        /// <summary>
        /// Carries both RequiredKeyword and PasswordPropertyText, and is written out in plain text
        /// like FirewallPassword once set.
        /// </summary>
        [Description("MongoDB との認証に使用するパスワード。")]
        [DisplayName("Password")]
        [RefreshProperties(RefreshProperties.All)]
        [RequiredKeyword]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [Category("Authentication")]
        public string Password {
            get { return password; }
            set {
                password = value;
                SetKeywordValue("Password", value);
            }
        }

        [Category("")]
        [DisplayName("Pool Idle Timeout")]
        [Description("接続に許容されたアイドル時間。")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string PoolIdleTimeout {
            get { return poolIdleTimeout; }
            set {
                poolIdleTimeout = value;
                SetKeywordValue("Pool Idle Timeout", value);
            }
        }

        /// <summary>
        /// Numeric settings such as PoolMaxSize, Port, RowScanDepth, Timeout and Verbosity are
        /// strings with string defaults, so no range or format check happens when they are set.
        /// </summary>
        [DisplayName("Pool Max Size")]
        [DefaultValue("100")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("プールの最大接続数。")]
        public string PoolMaxSize {
            get { return poolMaxSize; }
            set {
                poolMaxSize = value;
                SetKeywordValue("Pool Max Size", value);
            }
        }

        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Pool Wait Time")]
        [Description("使用可能な接続を待機する最大秒数。")]
        public string PoolWaitTime {
            get { return poolWaitTime; }
            set {
                poolWaitTime = value;
                SetKeywordValue("Pool Wait Time", value);
            }
        }

        /// <summary>
        /// Its default "27017" is restored by Clear and Remove, but is written by
        /// BuildConnectionString only after Port has been set or parsed.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("27017")]
        [RefreshProperties(RefreshProperties.All)]
        [RequiredKeyword]
        [DisplayName("Port")]
        [Description("MongoDB データベースのポート。")]
        public string Port {
            get { return port; }
            set {
                port = value;
                SetKeywordValue("Port", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Description("テーブルのカラムとして疑似カラムが含まれているかどうかを示します。")]
        [DefaultValue("")]
        [Category("")]
        [DisplayName("Pseudo Columns")]
        public string PseudoColumns {
            get { return pseudoColumns; }
            set {
                pseudoColumns = value;
                SetKeywordValue("Pseudo Columns", value);
            }
        }

        [DisplayName("Query Passthrough")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Description("このオプションは、クエリをMongoDB にas-is で渡します。")]
        [Category("")]
        public bool QueryPassthrough {
            get { return queryPassthrough; }
            set {
                queryPassthrough = value;
                SetKeywordValue("Query Passthrough", value);
            }
        }

        /// <summary>
        /// The property is spelled Readonly and its field readOnly; the keyword used everywhere is
        /// "Readonly".
        /// </summary>
        [DisplayName("Readonly")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("このプロパティを使用して、provider からMongoDB へのアクセスを読み取り専用に設定できます。")]
        [Category("")]
        [DefaultValue(false)]
        public bool Readonly {
            get { return readOnly; }
            set {
                readOnly = value;
                SetKeywordValue("Readonly", value);
            }
        }

        /// <summary>
        /// The accepted strategies are named only in the description; the setter stores any string.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("Read Preference")]
        [Description("レプリカセットから読み取るためのストラテジーに設定します。受容される値は、primary、primaryPreferred、secondary、secondaryPreferred、およびnearest です。")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        public string ReadPreference {
            get { return readPreference; }
            set {
                readPreference = value;
                SetKeywordValue("Read Preference", value);
            }
        }

        /// <summary>
        /// The server list is stored as one comma-separated string and is not split or checked
        /// against Server and Port here.
        /// </summary>
        [Category("Database")]
        [DisplayName("Replica Set")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("このプロパティを使うと、 Server および Port で設定されたサーバーに加え、複数のサーバーを指定できます。サーバー名およびポートの両方を、サーバーをカンマで区切って指定します。")]
        public string ReplicaSet {
            get { return replicaSet; }
            set {
                replicaSet = value;
                SetKeywordValue("Replica Set", value);
            }
        }

        [Description("テーブルで利用可能なカラムを探すためにスキャンする行数の最大値。このプロパティを使って、provider がどのようにデータ型を適用するかについてより深くコントロールすることができます。")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Row Scan Depth")]
        [DefaultValue("100")]
        public string RowScanDepth {
            get { return rowScanDepth; }
            set {
                rowScanDepth = value;
                SetKeywordValue("Row Scan Depth", value);
            }
        }

        /// <summary>
        /// The keyword for this property is "RTK", not its property name, so the indexer, Keys and
        /// Remove all use "RTK".
        /// </summary>
        [Category("")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("ライセンス供与で使用されるruntime key。")]
        public string RuntimeKey {
            get { return runtimeKey; }
            set {
                runtimeKey = value;
                SetKeywordValue("RTK", value);
            }
        }

        [Category("Authentication")]
        [RefreshProperties(RefreshProperties.All)]
        [RequiredKeyword]
        [DisplayName("Server")]
        [DefaultValue("")]
        [Description("MongoDB データベースをホストしているサーバーのホスト名、またはIP アドレス。")]
        public string Server {
            get { return this.server; }
            set {
                this.server = value;
                SetKeywordValue("Server", value);
            }
        }

        /// <summary>
        /// Keyword "Slave OK" keeps its space and upper-case OK; matching elsewhere ignores case.
        /// </summary>
        [Description("このプロパティは、provider がセカンダリ（スレーブ）サーバーからの読み込みを認めるかどうかを設定します。")]
        [DisplayName("Slave OK")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        public bool SlaveOK {
            get { return slaveOk; }
            set {
                slaveOk = value;
                SetKeywordValue("Slave OK", value);
            }
        }

        /// <summary>
        /// MultilineStringEditor lets a property grid edit multi-line text; the value is stored as
        /// given.
        /// </summary>
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [Description("TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。")]
        [DisplayName("SSL Server Cert")]
        [DefaultValue("")]
        public string SslServerCert {
            get { return this.sslServerCert; }
            set {
                this.sslServerCert = value;
                SetKeywordValue("SSL Server Cert", value);
            }
        }

        [DisplayName("Support Enhanced SQL")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [Category("")]
        [Description("API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。")]
        public bool SupportEnhancedSql {
            get { return supportEnhancedSql; }
            set {
                supportEnhancedSql = value;
                SetKeywordValue("Support Enhanced SQL", value);
            }
        }

        /// <summary>
        /// The table list is kept as one string exactly as assigned, for example
        /// "TableA,TableB,TableC".
        /// </summary>
        [Category("Schema")]
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例：Tables=TableA,TableB,TableC")]
        [DefaultValue("")]
        public string Tables {
            get { return this.tables; }
            set {
                this.tables = value;
                SetKeywordValue("Tables", value);
            }
        }

        [Description("タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。")]
        [Category("")]
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("60")]
        public string Timeout {
            get { return this.timeout; }
            set {
                this.timeout = value;
                SetKeywordValue("Timeout", value);
            }
        }

        /// <summary>
        /// The default holds two comma-separated options in one string; the setter stores the whole
        /// string without splitting it.
        /// </summary>
        [Category("")]
        [DisplayName("Type Detection Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("RowScan,Recent")]
        [Description("各ドキュメントコレクションのフィールドおよびデータタイプを決定するために、provider がデータをどのようにスキャンするかを示すカンマ区切りのオプション。")]
        public string TypeDetectionScheme {
            get { return this.typeDetectionScheme; }
            set {
                this.typeDetectionScheme = value;
                SetKeywordValue("Type Detection Scheme", value);
            }
        }

        /// <summary>
        /// Defaults to false; Clear and Remove restore false.
        /// </summary>
        [Description("コネクションプーリングを有効にします。")]
        [DisplayName("Use Connection Pooling")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        public bool UseConnectionPooling {
            get { return useConnectionPooling; }
            set {
                useConnectionPooling = value;
                SetKeywordValue("Use Connection Pooling", value);
            }
        }

        [DefaultValue("")]
        [Description("MongoDB との認証に使用するユーザー名。")]
        [DisplayName("User")]
        [RequiredKeyword]
        [Category("Authentication")]
        [RefreshProperties(RefreshProperties.All)]
        public string User {
            get { return this.user; }
            set {
                this.user = value;
                SetKeywordValue("User", value);
            }
        }

        /// <summary>
        /// Only the flag is stored; SslServerCert is a separate setting and neither setter changes
        /// the other.
        /// </summary>
        [Category("Authentication")]
        [DisplayName("Use SSL")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("このフィールドはSSL が有効化されているかどうかを設定します。")]
        public bool UseSsl {
            get { return useSsl; }
            set {
                useSsl = value;
                SetKeywordValue("Use SSL", value);
            }
        }

        /// <summary>
        /// Defaults to "1" as text, restored by Clear and Remove.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("1")]
        [DisplayName("Verbosity")]
        [Description("ログファイルに含まれる詳細の量を決定するメッセージレベル。")]
        [Category("Logging")]
        public string Verbosity {
            get { return this.verbosity; }
            set {
                this.verbosity = value;
                SetKeywordValue("Verbosity", value);
            }
        }

        /// <summary>
        /// Last of the typed properties; like Tables it holds a comma-separated list as one string.
        /// </summary>
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Views")]
        [Description("レポートされたビューを使用可能なテーブルのサブセットに制限します。次に例を示します。Views=ViewsA,ViewsB,ViewsC")]
        [DefaultValue("")]
        public string Views {
            get { return views; }
            set {
                views = value;
                SetKeywordValue("Views", value);
            }
        }

        /// <summary>
        /// Keyword access used by callers and by the base class. The getter relies on TryGetValue
        /// and the setter on TrySetValue, and a false result from either becomes an
        /// ArgumentException naming the keyword instead of a null return.
        /// </summary>
        public override object this[string keyword] {
            get {
                object value = null;
                if (!TryGetValue(keyword, out value)) {
                    throw KeywordNotSupported(keyword);
                }
                return value;
            }
            set {
                if (!this.TrySetValue(keyword, value)) {
                    throw KeywordNotSupported(keyword);
                }
            }
        }

        /// <summary>
        /// Empties the base dictionary and restores every field to the value in its DefaultValue
        /// attribute. Those defaults are not written into the base dictionary, so ShouldSerialize
        /// still reports them absent. Nulling extraValues discards all extra values. keys and
        /// extraKeys are kept because their contents never change.
        /// </summary>
        public override void Clear() {
            base.Clear();
            authDatabase = "";
            authMechanism = "NONE";
            autoCache = false;
            cacheConnection = "";
            cacheLocation = "";
            cacheMetadata = false;
            cacheProvider = "";
            cacheQueryResult = false;
            database = "";
            firewallPassword = "";
            firewallPort = "";
            firewallServer = "";
            firewallType = "NONE";
            firewallUser = "";
            flattenArrays = "";
            flattenObjects = true;
            generateSchemaFiles = "Never";
            location = "";
            logfile = "";
            maxLogFileSize = "";
            offline = false;
            other = "";
            password = "";
            poolIdleTimeout = "";
            poolMaxSize = "100";
            poolWaitTime = "";
            port = "27017";
            pseudoColumns = "";
            queryPassthrough = false;
            readOnly = false;
            readPreference = "";
            replicaSet = "";
            rowScanDepth = "100";
            runtimeKey = "";
            this.server = "";
            slaveOk = false;
            this.sslServerCert = "";
            supportEnhancedSql = true;
            this.tables = "";
            this.timeout = "60";
            this.typeDetectionScheme = "RowScan,Recent";
            useConnectionPooling = false;
            this.user = "";
            useSsl = false;
            this.verbosity = "1";
            views = "";
            extraValues = null;
        }

        /// <summary>
        /// Returns the fixed list of typed keywords in display-name form, whether or not each is
        /// set, and never the extra keys. BuildConnectionString depends on this order. A new typed
        /// property needs its name here, in Remove and in Clear.
        /// </summary>
        public override ICollection Keys {
            get {
                List<string> names;
                if (keys == null) {
                    names = new List<string>();
                    names.Add("Auth Database");
                    names.Add("Auth Mechanism");
                    names.Add("Auto Cache");
                    names.Add("Cache Connection");
                    names.Add("Cache Location");
                    names.Add("Cache Metadata");
                    names.Add("Cache Provider");
                    names.Add("Cache Query Result");
                    names.Add("Database");
                    names.Add("Firewall Password");
                    names.Add("Firewall Port");
                    names.Add("Firewall Server");
                    names.Add("Firewall Type");
                    names.Add("Firewall User");
                    names.Add("Flatten Arrays");
                    names.Add("Flatten Objects");
                    names.Add("Generate Schema Files");
                    names.Add("Location");
                    names.Add("Logfile");
                    names.Add("Max Log File Size");
                    names.Add("Offline");
                    names.Add("Other");
                    names.Add("Password");
                    names.Add("Pool Idle Timeout");
                    names.Add("Pool Max Size");
                    names.Add("Pool Wait Time");
                    names.Add("Port");
                    names.Add("Pseudo Columns");
                    names.Add("Query Passthrough");
                    names.Add("Readonly");
                    names.Add("Read Preference");
                    names.Add("Replica Set");
                    names.Add("Row Scan Depth");
                    names.Add("RTK");
                    names.Add("Server");
                    names.Add("Slave OK");
                    names.Add("SSL Server Cert");
                    names.Add("Support Enhanced SQL");
                    names.Add("Tables");
                    names.Add("Timeout");
                    names.Add("Type Detection Scheme");
                    names.Add("Use Connection Pooling");
                    names.Add("User");
                    names.Add("Use SSL");
                    names.Add("Verbosity");
                    names.Add("Views");
                    // The ReadOnlyCollection wraps a copied array, so callers of Keys cannot add
                    // or remove names from the cached list.
                    keys = new ReadOnlyCollection<string>(names.ToArray());
                }
                return keys;
            }
        }

        /// <summary>
        /// Compares the keyword against each typed keyword, ignoring case. On a match it removes
        /// the base entry, and only when that succeeds does it restore the field's default and
        /// return true. For example, Remove("port") after Port was set to "1234" removes the entry
        /// and puts the field back to "27017".
        /// </summary>
        public override bool Remove(string keyword) {
            if (keyComparer.Compare(keyword, "Auth Database") == 0 && base.Remove(keyword)) { authDatabase = ""; return true; }
            if (keyComparer.Compare(keyword, "Auth Mechanism") == 0 && base.Remove(keyword)) { authMechanism = "NONE"; return true; }
            if (keyComparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) { autoCache = false; return true; }
            if (keyComparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) { cacheConnection = ""; return true; }
            if (keyComparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) { cacheLocation = ""; return true; }
            if (keyComparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) { cacheMetadata = false; return true; }
            if (keyComparer.Compare(keyword, "Cache Provider") == 0 && base.Remove(keyword)) { cacheProvider = ""; return true; }
            if (keyComparer.Compare(keyword, "Cache Query Result") == 0 && base.Remove(keyword)) { cacheQueryResult = false; return true; }
            if (keyComparer.Compare(keyword, "Database") == 0 && base.Remove(keyword)) { database = ""; return true; }
            if (keyComparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) { firewallPassword = ""; return true; }
            if (keyComparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) { firewallPort = ""; return true; }
            if (keyComparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) { firewallServer = ""; return true; }
            if (keyComparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) { firewallType = "NONE"; return true; }
            if (keyComparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) { firewallUser = ""; return true; }
            if (keyComparer.Compare(keyword, "Flatten Arrays") == 0 && base.Remove(keyword)) { flattenArrays = ""; return true; }
            if (keyComparer.Compare(keyword, "Flatten Objects") == 0 && base.Remove(keyword)) { flattenObjects = true; return true; }
            if (keyComparer.Compare(keyword, "Generate Schema Files") == 0 && base.Remove(keyword)) { generateSchemaFiles = "Never"; return true; }
            if (keyComparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) { location = ""; return true; }
            if (keyComparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) { logfile = ""; return true; }
            if (keyComparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) { maxLogFileSize = ""; return true; }
            if (keyComparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) { offline = false; return true; }
            if (keyComparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) { other = ""; return true; }
            if (keyComparer.Compare(keyword, "Password") == 0 && base.Remove(keyword)) { password = ""; return true; }
            if (keyComparer.Compare(keyword, "Pool Idle Timeout") == 0 && base.Remove(keyword)) { poolIdleTimeout = ""; return true; }
            if (keyComparer.Compare(keyword, "Pool Max Size") == 0 && base.Remove(keyword)) { poolMaxSize = "100"; return true; }
            if (keyComparer.Compare(keyword, "Pool Wait Time") == 0 && base.Remove(keyword)) { poolWaitTime = ""; return true; }
            if (keyComparer.Compare(keyword, "Port") == 0 && base.Remove(keyword)) { port = "27017"; return true; }
            if (keyComparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) { pseudoColumns = ""; return true; }
            if (keyComparer.Compare(keyword, "Query Passthrough") == 0 && base.Remove(keyword)) { queryPassthrough = false; return true; }
            if (keyComparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) { readOnly = false; return true; }
            if (keyComparer.Compare(keyword, "Read Preference") == 0 && base.Remove(keyword)) { readPreference = ""; return true; }
            if (keyComparer.Compare(keyword, "Replica Set") == 0 && base.Remove(keyword)) { replicaSet = ""; return true; }
            if (keyComparer.Compare(keyword, "Row Scan Depth") == 0 && base.Remove(keyword)) { rowScanDepth = "100"; return true; }
            if (keyComparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) { runtimeKey = ""; return true; }
            if (keyComparer.Compare(keyword, "Server") == 0 && base.Remove(keyword)) { this.server = ""; return true; }
            if (keyComparer.Compare(keyword, "Slave OK") == 0 && base.Remove(keyword)) { slaveOk = false; return true; }
            if (keyComparer.Compare(keyword, "SSL Server Cert") == 0 && base.Remove(keyword)) { this.sslServerCert = ""; return true; }
            if (keyComparer.Compare(keyword, "Support Enhanced SQL") == 0 && base.Remove(keyword)) { supportEnhancedSql = true; return true; }
            if (keyComparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) { this.tables = ""; return true; }
            if (keyComparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) { this.timeout = "60"; return true; }
            if (keyComparer.Compare(keyword, "Type Detection Scheme") == 0 && base.Remove(keyword)) { this.typeDetectionScheme = "RowScan,Recent"; return true; }
            if (keyComparer.Compare(keyword, "Use Connection Pooling") == 0 && base.Remove(keyword)) { useConnectionPooling = false; return true; }
            if (keyComparer.Compare(keyword, "User") == 0 && base.Remove(keyword)) { this.user = ""; return true; }
            if (keyComparer.Compare(keyword, "Use SSL") == 0 && base.Remove(keyword)) { useSsl = false; return true; }
            if (keyComparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) { this.verbosity = "1"; return true; }
            if (keyComparer.Compare(keyword, "Views") == 0 && base.Remove(keyword)) { views = ""; return true; }
            // Reached for keywords outside this list, which never reach base.Remove, and for
            // listed keywords that had no entry, whose field keeps its current value.
            return false;
        }

        /// <summary>
        /// Builds the exception thrown by the indexer; the format text and the keyword as its only
        /// argument are passed to ExceptionFactory.H.
        /// </summary>
        private Exception KeywordNotSupported(string keyword) {
            string format = "Keyword not supported: '{0}'";
            return new ArgumentException(ExceptionFactory.H(format, new object[] { keyword }));
        }

        /// <summary>
        /// Mirrors a property value into the base dictionary as text from Convert.ToString. A null
        /// value is passed as null, which the base indexer treats as removing the keyword. That
        /// removal can run the Remove override, resetting the field to its default when the keyword
        /// was present.
        /// </summary>
        private void SetKeywordValue(string keyword, object value) {
            base[keyword] = value == null ? null : Convert.ToString(value);
        }

        /// <summary>
        /// Gives other code in the assembly access to the extra values, creating an empty
        /// dictionary on the first call. Keys should be stored in lower case because
        /// BuildConnectionString looks them up case-sensitively. After Clear, the next call starts
        /// a fresh empty dictionary.
        /// </summary>
        internal Dictionary<string, string> GetExtraValues() {
            if (extraValues == null) {
                extraValues = new Dictionary<string, string>();
            }
            return extraValues;
        }

        /// <summary>
        /// Builds the extra-key list once per instance and returns the same list afterwards.
        /// </summary>
        private List<string> GetExtraKeys() {
            if (extraKeys == null) {
                extraKeys = CreateExtraKeys();
            }
            return extraKeys;
        }

        /// <summary>
        /// Defines which extra keywords BuildConnectionString may emit and in what order. The names
        /// are lower case without spaces, which is the form used for the lookup in the extra
        /// dictionary.
        /// </summary>
        private static List<string> CreateExtraKeys() {
            string[] names = new string[] {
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
            };
            // A new list is made from the array on each call, but GetExtraKeys calls this only
            // once per instance.
            return new List<string>(names);
        }
    }
}
