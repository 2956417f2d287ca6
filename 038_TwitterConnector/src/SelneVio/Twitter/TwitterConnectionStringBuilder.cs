/*
 * Exposes the settings of a Twitter data-provider connection string as typed properties on top of
 * DbConnectionStringBuilder, and keeps each documented setting in two places: a private backing
 * field that every getter reads, and the base dictionary, which records which settings were
 * explicitly assigned. Property setters, the string indexer and TrySetValue all funnel into the
 * same fields, and SetValue mirrors each assignment into the base dictionary under the spaced
 * display name. Keys are matched after removing whitespace and lowercasing, so "Proxy SSL Type",
 * "proxyssltype" and "PROXY SSL TYPE" reach the same setting. A fixed list of extra lowercase
 * names is accepted as well and kept in a separate dictionary. The ConnectionString getter writes
 * only the assigned documented settings plus any stored extra names, and the setter re-serializes
 * incoming text through the connector's reader and writer before the base class parses it.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.ComponentModel.Design;


namespace SelneVio.Twitter {
	/// <summary>
	/// DefaultProperty marks CallbackURL as the property a designer grid selects first, and the
	/// class-level TypeConverter attribute hands the designer's handling of the whole builder to
	/// TwitterConnectionStringBuilderPropertySorter.
	/// </summary>
	[DefaultProperty("CallbackURL")]
	[TypeConverter(typeof(TwitterConnectionStringBuilderPropertySorter))]
	public class TwitterConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Passing "" runs the same Clear-then-parse path as the other constructor, with the empty
		/// string taking the branch of the setter that hands the value straight to the base class.
		/// </summary>
		public TwitterConnectionStringBuilder() : this("") {
		}
		/// <summary>
		/// Clear must run before parsing, because the field initial values are not the setting
		/// defaults: without it, unset string settings would read null instead of "" or "NONE", and
		/// ProxyAutoDetect would read false instead of true.
		/// </summary>
		public TwitterConnectionStringBuilder(string connString) {
			this.Clear();
			// Goes through the ConnectionString declared below, not the base one, so the text is
			// re-serialized first.
			this.ConnectionString = connString;
		}
		/// <summary>
		/// This declaration hides the base ConnectionString rather than overriding it, so code that
		/// holds the object as a DbConnectionStringBuilder reaches the base version, which knows
		/// nothing of the extra names kept in UndocumentedProperties.
		/// </summary>
		public string ConnectionString {
			get {
                // A fresh writer is built on every read; the text is never cached, so it always
                // reflects the current fields.
                TwitterConnector.ConnectionStringWriter writer = new TwitterConnector.ConnectionStringWriter();
				// Keys yields the fixed display names in their declared order, so the output order
				// never depends on the order in which settings were assigned.
				foreach (string key in this.Keys) {
					// "Account Id" becomes "account id"; the spaces stay, so this spaced lowercase
					// form is the name that appears in the produced text.
					string keyLower = key.ToLowerInvariant();
					object value = null;
					// TryGetValue succeeds for every documented name and returns defaults for
					// settings that were never set, so ShouldSerialize, which looks the name up in
					// the base dictionary that SetValue fills, is what keeps unassigned settings
					// such as FirewallType "NONE" out of the output.
					if (this.ShouldSerialize(keyLower) && this.TryGetValue(keyLower, out value)) {
						// Reading through the indexer runs TryGetValue again; formatting with the
						// invariant culture turns bool settings into "True" or "False" whatever
						// the thread culture is.
						writer.Append(keyLower, this[keyLower] == null ? null : Convert.ToString(this[keyLower], System.Globalization.CultureInfo.InvariantCulture));
					}
				}
				// Extra names come after all documented settings, in the order of the default
				// list, and only those actually stored are written.
				foreach (string key in this.ProviderUndocumentedPropertyList) {
					string keyLower = key.ToLowerInvariant();
					if(this.UndocumentedProperties.ContainsKey(keyLower)) {
						// The stored text is written as is; a value assigned as null through the
						// indexer was stored by TrySetValue as "", not null.
						writer.Append(keyLower, this.UndocumentedProperties[keyLower]);
					}
				}
				return writer.GetConnectionString();
			}
			set {
				// For null or empty input the base setter receives the value unchanged and clears
				// the builder, with no reader involved.
				if (String.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
				} else {
					// The connector's reader splits the text into key and value entries; Read
					// returns null once no entry is left, which ends the loop.
					TwitterConnector.ConnectionStringReader reader = new TwitterConnector.ConnectionStringReader(value);
					TwitterConnector.ConnectionStringWriter safeBuilder = new TwitterConnector.ConnectionStringWriter();
					TwitterConnector.ConnectionStringEntry row;
					while (null != (row = reader.Read())) {
						// Each entry is appended unchanged to a new writer, so the base class only
						// parses text in the form that writer produces.
						safeBuilder.Append(row.Key, row.Value);
					}
					// The base parser clears the builder and assigns every parsed pair back
					// through the overridden indexer, so each key reaches TrySetValue, and an
					// unsupported keyword raises the ArgumentException from InvalidKeyword.
					base.ConnectionString = safeBuilder.GetConnectionString();
				}
			}
		}

        /// <summary>
        /// Backing field that the getter reads; the base dictionary holds only a text copy, used to
        /// tell whether the setting was assigned.
        /// </summary>
        private string _AccountId;
        
        /// <summary>
        /// The DefaultValue here has to agree with the value Clear and Remove restore, and the
        /// DisplayName has to be the same text passed to SetValue and listed in Keys, because
        /// Remove compares against that spaced form.
        /// </summary>
        [Description("広告アカウントの識別子。このID は、指定されるアカウントの分析情報を取得するために使われます。AddAccounts ビューを使ってID のあるアカウントのリストを取得することができます。"), DisplayName("Account Id"), RefreshProperties(RefreshProperties.All), Category("Authentication"), DefaultValue("")]
        public string AccountId {
            get { return _AccountId; }
            set {
                _AccountId = value;
                // SetValue records the assignment in the base dictionary, which is what makes the
                // setting appear in ConnectionString; assigning the default value still marks it
                // as assigned.
                SetValue("Account Id", value);
            }
        }
        
        /// <summary>
        /// Bool settings keep a real bool here, while the base dictionary holds "True" or "False"
        /// as produced by Convert.ToString.
        /// </summary>
        private bool _AutoCache;
        
        /// <summary>
        /// Like every setting here, RefreshProperties.All makes a designer grid re-query all
        /// properties after this one changes.
        /// </summary>
        [Category("Caching"),  RefreshProperties(RefreshProperties.All)]
        [Description("SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。"), DisplayName("Auto Cache"), DefaultValue(false)]
        public bool AutoCache {
            get { return _AutoCache; }
            set {
                // TrySetValue reaches this setter with Convert.ToBoolean of the incoming value, so
                // a connection string value must be text that Boolean parsing accepts.
                _AutoCache = value;
                SetValue("Auto Cache", value);
            }
        }
        
        private string _CacheConnection;
        
        [Description("キャッシュデータベースの接続文字列。常に CacheProvider と一緒に使用します。両プロパティを設定すると、データをキャッシュするための CacheLocation のバリューセットがオーバーライドされます。"), RefreshProperties(RefreshProperties.All), Category("Caching"), DisplayName("Cache Connection"), DefaultValue("")]
        public string CacheConnection {
            get { return _CacheConnection; }
            set {
                _CacheConnection = value;
                SetValue("Cache Connection", value);
            }
        }
        
        private string _CacheLocation;
        
        [Description("キャッシュデータベースへのパスとファイル名を指定します。"), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Caching"), DisplayName("Cache Location")]
        public string CacheLocation {
            get { return _CacheLocation; }
            set {
                _CacheLocation = value;
                SetValue("Cache Location", value);
            }
        }
        
        private bool _CacheMetadata;
        
        [Category("Caching"),  RefreshProperties(RefreshProperties.All)]
        [Description("テーブルメタデータをファイルストアにキャッシュするかどうか。"), DisplayName("Cache Metadata"), DefaultValue(false)]
        public bool CacheMetadata {
            get { return _CacheMetadata; }
            set {
                _CacheMetadata = value;
                SetValue("Cache Metadata", value);
            }
        }
        
        private string _CacheProvider;
        
        [Description("データのキャッシュに使用されるプロバイダーの名前。"), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Caching"), DisplayName("Cache Provider")]
        public string CacheProvider {
            get { return _CacheProvider; }
            set {
                _CacheProvider = value;
                SetValue("Cache Provider", value);
            }
        }
        
        private bool _CacheQueryResult;
        
        [Category("Caching"),  RefreshProperties(RefreshProperties.All)]
        [Description("AutoCache を設定すると、SELECT クエリの結果の各行をキャッシュすることができます。この設定をしない場合、provider は、レプリケーションデータベースに対して実際のクエリを実行する前にテーブルを完全に複製しようとします。"), DisplayName("Cache Query Result"), DefaultValue(false)]
        public bool CacheQueryResult {
            get { return _CacheQueryResult; }
            set {
                _CacheQueryResult = value;
                SetValue("Cache Query Result", value);
            }
        }
        
        /// <summary>
        /// The setting named by the class-level DefaultProperty attribute.
        /// </summary>
        private string _CallbackURL;
        
        [Description("認証時にリダイレクトされるOAuth コールバックURL。この値をアプリケーションに指定したコールバックURL と同じ値に設定します。"), RefreshProperties(RefreshProperties.All), Category("OAuth"), DisplayName("Callback URL"), DefaultValue("")]
        public string CallbackURL {
            get { return _CallbackURL; }
            set {
                _CallbackURL = value;
                SetValue("Callback URL", value);
            }
        }
        
        private string _FirewallPassword;
        
        /// <summary>
        /// PasswordPropertyText makes a property grid mask the value; the value itself is stored
        /// and serialized as plain text like any other setting.
        /// </summary>
        [PasswordPropertyText(true), DefaultValue("")]
        [Description("プロキシベースのファイアウォールへの認証に使われるパスワード。"), DisplayName("Firewall Password"), RefreshProperties(RefreshProperties.All), Category("Firewall")]
        public string FirewallPassword {
            get { return _FirewallPassword; }
            set {
                _FirewallPassword = value;
                SetValue("Firewall Password", value);
            }
        }
        
        private string _FirewallPort;
        
        [Description("プロキシベースのファイアウォールのTCP ポート。"), Category("Firewall"), DisplayName("Firewall Port"), RefreshProperties(RefreshProperties.All), DefaultValue("")]
        public string FirewallPort {
            get { return _FirewallPort; }
            set {
                _FirewallPort = value;
                SetValue("Firewall Port", value);
            }
        }
        
        private string _FirewallServer;
        
        [Description("プロキシベースのファイアウォールの名前もしくはIP アドレス。"), Category("Firewall"), DisplayName("Firewall Server"), RefreshProperties(RefreshProperties.All), DefaultValue("")]
        public string FirewallServer {
            get { return _FirewallServer; }
            set {
                _FirewallServer = value;
                SetValue("Firewall Server", value);
            }
        }
        
        private string _FirewallType;
        
        /// <summary>
        /// FirewallType is one of three settings with a non-empty text default; "NONE" must match
        /// Clear and Remove, and the allowed choices are given to CandidateValue as a single
        /// comma-separated string while the setter itself stores whatever string it receives.
        /// </summary>
        [DefaultValue("NONE")]
        [Description("プロキシベースのファイアウォールで使われるプロトコル。"), RefreshProperties(RefreshProperties.All), Category("Firewall"), DisplayName("Firewall Type"), TypeConverter(typeof(TwitterConnectionStringBuilderConverter)), CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType {
            get { return _FirewallType; }
            set {
                _FirewallType = value;
                SetValue("Firewall Type", value);
            }
        }
        
        private string _FirewallUser;
        
        [Description("プロキシベースのファイアウォールに認証するために使うユーザー名。"), RefreshProperties(RefreshProperties.All), Category("Firewall"), DisplayName("Firewall User"), DefaultValue("")]
        public string FirewallUser {
            get { return _FirewallUser; }
            set {
                _FirewallUser = value;
                SetValue("Firewall User", value);
            }
        }
        
        private string _Location;
        
        /// <summary>
        /// The designer edits this path with FolderSelector; the builder stores the text unchanged.
        /// </summary>
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [Description("テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。"), DefaultValue(""), DisplayName("Location"), Category("Schema"), RefreshProperties(RefreshProperties.All)]
        public string Location {
            get { return _Location; }
            set {
                _Location = value;
                SetValue("Location", value);
            }
        }
        
        private string _Logfile;
        
        /// <summary>
        /// The designer edits this path with FileSelector; the builder stores the text unchanged.
        /// </summary>
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [Description("ログファイルへのパス。"), Category("Logging"), DisplayName("Logfile"), RefreshProperties(RefreshProperties.All), DefaultValue("")]
        public string Logfile {
            get { return _Logfile; }
            set {
                _Logfile = value;
                SetValue("Logfile", value);
            }
        }
        
        private string _MaxLogFileSize;
        
        [Description("ログファイルの最大バイトサイズ（例：10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。"), RefreshProperties(RefreshProperties.All), Category("Logging"), DisplayName("Max Log File Size"), DefaultValue("")]
        public string MaxLogFileSize {
            get { return _MaxLogFileSize; }
            set {
                _MaxLogFileSize = value;
                SetValue("Max Log File Size", value);
            }
        }
        
        private string _MaxRateLimitDelay;
        
        /// <summary>
        /// Numeric settings such as this one are kept as strings, so their "60" default is text and
        /// no range is checked here; an empty Category leaves the setting without a named category.
        /// </summary>
        [Description("レートリミットの場合に、リクエストを送信する前にディレイする時間（秒単位）の最大値。"), RefreshProperties(RefreshProperties.All), DefaultValue("60"), Category(""), DisplayName("Max Rate Limit Delay")]
        public string MaxRateLimitDelay {
            get { return _MaxRateLimitDelay; }
            set {
                _MaxRateLimitDelay = value;
                SetValue("Max Rate Limit Delay", value);
            }
        }
        
        private string _OAuthAccessToken;
        
        /// <summary>
        /// The OAuth token and client settings are plain strings stored and serialized like every
        /// other setting.
        /// </summary>
        [Description("OAuth を使用して接続するためのアクセストークン。"), MyBrowsable, Category("OAuth"), DisplayName("OAuth Access Token"), RefreshProperties(RefreshProperties.All), DefaultValue("")]
        public string OAuthAccessToken {
            get { return _OAuthAccessToken; }
            set {
                _OAuthAccessToken = value;
                SetValue("OAuth Access Token", value);
            }
        }
        
        private string _OAuthAccessTokenSecret;
        
        [Description("OAuth を使用して接続するためのアクセストークンのトークン シークレット。"), MyBrowsable, Category("OAuth"), RefreshProperties(RefreshProperties.All), DefaultValue(""), DisplayName("OAuth Access Token Secret")]
        public string OAuthAccessTokenSecret {
            get { return _OAuthAccessTokenSecret; }
            set {
                _OAuthAccessTokenSecret = value;
                SetValue("OAuth Access Token Secret", value);
            }
        }
        
        private string _OAuthClientId;
        
        [Description("OAuth 認証サーバーを使用してアプリケーションを登録する場合に割り当てられたクライアントID。"), DefaultValue(""), Category("OAuth"), MyBrowsable, DisplayName("OAuth Client Id"), RefreshProperties(RefreshProperties.All)]
        public string OAuthClientId {
            get { return _OAuthClientId; }
            set {
                _OAuthClientId = value;
                SetValue("OAuth Client Id", value);
            }
        }
        
        private string _OAuthClientSecret;
        
        [Description("OAuth 認証サーバーにアプリケーションを登録する場合に割り当てられたクライアントシークレット。"), MyBrowsable, DefaultValue(""), RefreshProperties(RefreshProperties.All), Category("OAuth"), DisplayName("OAuth Client Secret")]
        public string OAuthClientSecret {
            get { return _OAuthClientSecret; }
            set {
                _OAuthClientSecret = value;
                SetValue("OAuth Client Secret", value);
            }
        }
        
        private bool _Offline;
        
        [Category("Caching"),  RefreshProperties(RefreshProperties.All)]
        [Description("オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。"), DisplayName("Offline"), DefaultValue(false)]
        public bool Offline {
            get { return _Offline; }
            set {
                _Offline = value;
                SetValue("Offline", value);
            }
        }
        
        private string _Other;
        
        [Description("ユーザー名やパスワードなど、データソースへの接続に必要なその他のパラメータ（該当する場合）。"), Category(""), DisplayName("Other"), RefreshProperties(RefreshProperties.All), DefaultValue("")]
        public string Other {
            get { return _Other; }
            set {
                _Other = value;
                SetValue("Other", value);
            }
        }
        
        private string _Password;
        
        /// <summary>
        /// Masked in a property grid like FirewallPassword, but written into ConnectionString as
        /// plain text once assigned.
        /// </summary>
        [PasswordPropertyText(true)]
        [Description("Twitter パスワード。OAuth アクセストークンが指定されていない場合にのみ指定します。"), Category("XAuth"), RefreshProperties(RefreshProperties.All), DefaultValue(""), DisplayName("Password")]
        public string Password {
            get { return _Password; }
            set {
                _Password = value;
                SetValue("Password", value);
            }
        }
        
        private string _ProxyAuthScheme;
        
        /// <summary>
        /// "BASIC" must match the value Clear and Remove restore; the CandidateValue string lists
        /// the choices offered through TwitterConnectionStringBuilderConverter.
        /// </summary>
        [DefaultValue("BASIC")]
        [Description("ProxyServer プロキシへの認証で使われる認証タイプ。"), RefreshProperties(RefreshProperties.All), Category("Proxy"), DisplayName("Proxy Auth Scheme"), TypeConverter(typeof(TwitterConnectionStringBuilderConverter)), CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        public string ProxyAuthScheme {
            get { return _ProxyAuthScheme; }
            set {
                _ProxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
        }
        
        private bool _ProxyAutoDetect;
        
        /// <summary>
        /// One of two bool settings whose default is true, so Clear, Remove and this DefaultValue
        /// all set true, and a new builder reads true while the setting is still absent from the
        /// base dictionary.
        /// </summary>
        [Category("Proxy"),  RefreshProperties(RefreshProperties.All)]
        [Description("これは、システムプロキシ設定を使用するかどうかを示します。カスタムプロキシ設定を使用するには、ProxyAutoDetect をFALSE に設定します。これは他のプロキシ設定より優先されます。"), DisplayName("Proxy Auto Detect"), DefaultValue(true)]
        public bool ProxyAutoDetect {
            get { return _ProxyAutoDetect; }
            set {
                _ProxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
        }
        
        private string _ProxyPassword;
        
        [PasswordPropertyText(true)]
        [Description("ProxyServer プロキシへの認証に使われるパスワード。"), RefreshProperties(RefreshProperties.All), Category("Proxy"), DisplayName("Proxy Password"), DefaultValue("")]
        public string ProxyPassword {
            get { return _ProxyPassword; }
            set {
                _ProxyPassword = value;
                SetValue("Proxy Password", value);
            }
        }
        
        private string _ProxyPort;
        
        /// <summary>
        /// The port is text with a default of "80"; nothing here checks that it is numeric.
        /// </summary>
        [Description("ProxyServer プロキシが起動しているTCP ポート。"), RefreshProperties(RefreshProperties.All), Category("Proxy"), DisplayName("Proxy Port"), DefaultValue("80")]
        public string ProxyPort {
            get { return _ProxyPort; }
            set {
                _ProxyPort = value;
                SetValue("Proxy Port", value);
            }
        }
        
        private string _ProxyServer;
        
        [Description("HTTP トラフィックをルートするためのプロキシのホストネームもしくはIP アドレス。"), RefreshProperties(RefreshProperties.All), Category("Proxy"), DisplayName("Proxy Server"), DefaultValue("")]
        public string ProxyServer {
            get { return _ProxyServer; }
            set {
                _ProxyServer = value;
                SetValue("Proxy Server", value);
            }
        }
        
        private string _ProxySSLType;
        
        /// <summary>
        /// "AUTO" must match the value Clear and Remove restore.
        /// </summary>
        [DefaultValue("AUTO")]
        [Description("ProxyServer プロキシへの接続時に使用するSSL タイプ。"), RefreshProperties(RefreshProperties.All), Category("Proxy"), DisplayName("Proxy SSL Type"), TypeConverter(typeof(TwitterConnectionStringBuilderConverter)), CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySSLType {
            get { return _ProxySSLType; }
            set {
                _ProxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
        }
        
        private string _ProxyUser;
        
        [Description("ProxyServer プロキシへの認証に使われるユーザー名。"), RefreshProperties(RefreshProperties.All), Category("Proxy"), DisplayName("Proxy User"), DefaultValue("")]
        public string ProxyUser {
            get { return _ProxyUser; }
            set {
                _ProxyUser = value;
                SetValue("Proxy User", value);
            }
        }
        
        private bool _Readonly;
        
        [Category(""),  RefreshProperties(RefreshProperties.All)]
        [Description("このプロパティを使用して、provider からTwitter へのアクセスを読み取り専用に設定できます。"), DisplayName("Readonly"), DefaultValue(false)]
        public bool Readonly {
            get { return _Readonly; }
            set {
                _Readonly = value;
                SetValue("Readonly", value);
            }
        }
        
        private string _SearchTerms;
        
        [Description("何も指定されなかった場合のデフォルトのSearchTerms。SearchTerms を指定できるTweets などの一部のテーブルで使用されます。"), RefreshProperties(RefreshProperties.All), Category("Misc"), DefaultValue(""), DisplayName("Search Terms")]
        public string SearchTerms {
            get { return _SearchTerms; }
            set {
                _SearchTerms = value;
                SetValue("Search Terms", value);
            }
        }
        
        private string _SSLServerCert;
        
        /// <summary>
        /// MultilineStringEditor lets a designer enter the certificate text over several lines; the
        /// builder stores it unchanged.
        /// </summary>
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        [Description("TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。"), DisplayName("SSL Server Cert"), RefreshProperties(RefreshProperties.All), Category(""), DefaultValue("")]
        public string SSLServerCert {
            get { return _SSLServerCert; }
            set {
                _SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }
        
        private string _StreamPageSize;
        
        /// <summary>
        /// Default "50" is text; Clear and Remove restore the same string.
        /// </summary>
        [Description("返されるページごとのTwitter ストリームから取得されたデータの結果数。"), RefreshProperties(RefreshProperties.All), DisplayName("Stream Page Size"), DefaultValue("50"), Category("")]
        public string StreamPageSize {
            get { return _StreamPageSize; }
            set {
                _StreamPageSize = value;
                SetValue("Stream Page Size", value);
            }
        }
        
        private string _StreamTimeout;
        
        /// <summary>
        /// Default "0" is text; Clear and Remove restore the same string.
        /// </summary>
        [Description("ツイートが返ってこなかった秒数の数値。この値に達して、ツイートが返ってこない場合には、接続は閉じられます。"), RefreshProperties(RefreshProperties.All), Category(""), DisplayName("Stream Timeout"), DefaultValue("0")]
        public string StreamTimeout {
            get { return _StreamTimeout; }
            set {
                _StreamTimeout = value;
                SetValue("Stream Timeout", value);
            }
        }
        
        private bool _SupportEnhancedSQL;
        
        [Category(""),  RefreshProperties(RefreshProperties.All)]
        [Description("API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。"), DisplayName("Support Enhanced SQL"), DefaultValue(true)]
        public bool SupportEnhancedSQL {
            get { return _SupportEnhancedSQL; }
            set {
                _SupportEnhancedSQL = value;
                SetValue("Support Enhanced SQL", value);
            }
        }
        
        private string _Tables;
        
        /// <summary>
        /// The comma-separated list is stored as one string and is not split or checked by the
        /// builder.
        /// </summary>
        [Description("リストされるテーブルのカンマ区切りのリスト。例：Tables=TableA,TableB,TableC"), RefreshProperties(RefreshProperties.All), DisplayName("Tables"), Category("Schema"), DefaultValue("")]
        public string Tables {
            get { return _Tables; }
            set {
                _Tables = value;
                SetValue("Tables", value);
            }
        }
        
        private string _Timeout;
        
        [Description("タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。"), RefreshProperties(RefreshProperties.All), Category(""), DisplayName("Timeout"), DefaultValue("60")]
        public string Timeout {
            get { return _Timeout; }
            set {
                _Timeout = value;
                SetValue("Timeout", value);
            }
        }
        
        private string _User;
        
        [Description("Twitter ユーザーアカウント。アクセストークンが指定されていない場合にのみ指定します。"), DisplayName("User"), Category("XAuth"), RefreshProperties(RefreshProperties.All), DefaultValue("")]
        public string User {
            get { return _User; }
            set {
                _User = value;
                SetValue("User", value);
            }
        }
        
        private string _Verbosity;
        
        /// <summary>
        /// Default "1" is text; Clear and Remove restore the same string.
        /// </summary>
        [Description("ログファイルに含まれる詳細の量を決定するメッセージレベル。"), RefreshProperties(RefreshProperties.All), DisplayName("Verbosity"), Category("Logging"), DefaultValue("1")]
        public string Verbosity {
            get { return _Verbosity; }
            set {
                _Verbosity = value;
                SetValue("Verbosity", value);
            }
        }
        
        private string _Views;
        
        /// <summary>
        /// Last documented setting; any new setting needs matching entries in Clear, Keys, Remove,
        /// TryGetValue and TrySetValue.
        /// </summary>
        [Description("リストされるビューのカンマ区切りのリスト。例：Views=ViewsA,ViewsB,ViewsC"), Category("Schema"), DisplayName("Views"), DefaultValue(""), RefreshProperties(RefreshProperties.All)]
        public string Views {
            get { return _Views; }
            set {
                _Views = value;
                SetValue("Views", value);
            }
        }
		/// <summary>
		/// Cache of the display names returned by Keys, built on first access; Clear does not reset
		/// it because the list never changes.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Case-insensitive comparer used by Remove, TryGetValue and TrySetValue to match key
		/// names.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
	
			/// <summary>
			/// Unlike TryGetValue, which returns false, this indexer throws ArgumentException for
			/// an unknown key; an extra name that was never set is not an error and reads as null.
			/// </summary>
			public override object this[string key] {
			get {
				object value = null;
				if (this.TryGetValue(key, out value)) {
					return value;
				} else {
					throw InvalidKeyword(key);
				}
			}
			set {
				// Conversion happens inside TrySetValue, so a value Convert.ToBoolean cannot read,
				// such as "yes" for "Auto Cache", fails there with a conversion exception rather
				// than the keyword error below.
				bool validKeyword = this.TrySetValue(key, value);
				if (!validKeyword) {
					throw InvalidKeyword(key);
				}
			}
		}
        
        
		/// <summary>
		/// Resets the builder to a new state: base.Clear empties the dictionary, so nothing is
		/// written by ConnectionString, and each field returns to the default named in its
		/// DefaultValue attribute.
		/// </summary>
		public override void Clear() {
		    base.Clear();
		    
		    // These defaults must stay in step with the DefaultValue attributes and with the reset
		    // values in Remove.
		    _AccountId = "";
		    _AutoCache = false;
		    _CacheConnection = "";
		    _CacheLocation = "";
		    _CacheMetadata = false;
		    _CacheProvider = "";
		    _CacheQueryResult = false;
		    _CallbackURL = "";
		    _FirewallPassword = "";
		    _FirewallPort = "";
		    _FirewallServer = "";
		    _FirewallType = "NONE";
		    _FirewallUser = "";
		    _Location = "";
		    _Logfile = "";
		    _MaxLogFileSize = "";
		    _MaxRateLimitDelay = "60";
		    _OAuthAccessToken = "";
		    _OAuthAccessTokenSecret = "";
		    _OAuthClientId = "";
		    _OAuthClientSecret = "";
		    _Offline = false;
		    _Other = "";
		    _Password = "";
		    _ProxyAuthScheme = "BASIC";
		    _ProxyAutoDetect = true;
		    _ProxyPassword = "";
		    _ProxyPort = "80";
		    _ProxyServer = "";
		    _ProxySSLType = "AUTO";
		    _ProxyUser = "";
		    _Readonly = false;
		    _SearchTerms = "";
		    _SSLServerCert = "";
		    _StreamPageSize = "50";
		    _StreamTimeout = "0";
		    _SupportEnhancedSQL = true;
		    _Tables = "";
		    _Timeout = "60";
		    _User = "";
		    _Verbosity = "1";
		    _Views = "";
            // Dropped rather than emptied; the UndocumentedProperties getter creates a new
            // dictionary on next use.
            _undocumentedProperties = null;
		}
		
		/// <summary>
		/// Returns the 42 documented display names whether or not they were assigned, so this
		/// collection never shows which settings are present, and it leaves out the extra names.
		/// </summary>
		public override System.Collections.ICollection Keys {
			get {
				// Built once per instance; the list order fixes the order of settings in the
				// ConnectionString output.
				if (_validKeyWords == null) {                   
	                List<string> boolOwnedPropList = new List<string>();
		                           // Each name here has to be the exact spaced text used by the
		                           // property's SetValue call and matched by Remove.
		                           boolOwnedPropList.Add("Account Id");
	                                   boolOwnedPropList.Add("Auto Cache");
	                                   boolOwnedPropList.Add("Cache Connection");
	                                   boolOwnedPropList.Add("Cache Location");
	                                   boolOwnedPropList.Add("Cache Metadata");
	                                   boolOwnedPropList.Add("Cache Provider");
	                                   boolOwnedPropList.Add("Cache Query Result");
	                                   boolOwnedPropList.Add("Callback URL");
	                                   boolOwnedPropList.Add("Firewall Password");
	                                   boolOwnedPropList.Add("Firewall Port");
	                                   boolOwnedPropList.Add("Firewall Server");
	                                   boolOwnedPropList.Add("Firewall Type");
	                                   boolOwnedPropList.Add("Firewall User");
	                                   boolOwnedPropList.Add("Location");
	                                   boolOwnedPropList.Add("Logfile");
	                                   boolOwnedPropList.Add("Max Log File Size");
	                                   boolOwnedPropList.Add("Max Rate Limit Delay");
	                                   boolOwnedPropList.Add("OAuth Access Token");
	                                   boolOwnedPropList.Add("OAuth Access Token Secret");
	                                   boolOwnedPropList.Add("OAuth Client Id");
	                                   boolOwnedPropList.Add("OAuth Client Secret");
	                                   boolOwnedPropList.Add("Offline");
	                                   boolOwnedPropList.Add("Other");
	                                   boolOwnedPropList.Add("Password");
	                                   boolOwnedPropList.Add("Proxy Auth Scheme");
	                                   boolOwnedPropList.Add("Proxy Auto Detect");
	                                   boolOwnedPropList.Add("Proxy Password");
	                                   boolOwnedPropList.Add("Proxy Port");
	                                   boolOwnedPropList.Add("Proxy Server");
	                                   boolOwnedPropList.Add("Proxy SSL Type");
	                                   boolOwnedPropList.Add("Proxy User");
	                                   boolOwnedPropList.Add("Readonly");
	                                   boolOwnedPropList.Add("Search Terms");
	                                   boolOwnedPropList.Add("SSL Server Cert");
	                                   boolOwnedPropList.Add("Stream Page Size");
	                                   boolOwnedPropList.Add("Stream Timeout");
	                                   boolOwnedPropList.Add("Support Enhanced SQL");
	                                   boolOwnedPropList.Add("Tables");
	                                   boolOwnedPropList.Add("Timeout");
	                                   boolOwnedPropList.Add("User");
	                                   boolOwnedPropList.Add("Verbosity");
	                                   boolOwnedPropList.Add("Views");
	                                   // Wrapping the array in a ReadOnlyCollection keeps callers
	                                   // from altering the shared key list.
	                                   _validKeyWords = new ReadOnlyCollection<string>(boolOwnedPropList.ToArray());
                }
				return _validKeyWords;
			}
		}
		/// <summary>
		/// Returns true only when something was actually removed, and returns false for an unknown
		/// name instead of throwing as the indexer does.
		/// </summary>
		public override bool Remove(string key) {			
		    // Extra names are normalized like the indexer's keys, so "Cache Driver" removes the
		    // stored "cachedriver" entry.
		    if(UndocumentedProperties.Remove(Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant())) {
		        return true;
		    }
		    // The name is compared with its spaces intact, unlike TryGetValue and TrySetValue, so
		    // "AccountId" does not match here. A setting is reset to its default only when the
		    // base dictionary actually held the key; otherwise the chain moves on and ends up
		    // returning false. Extra keys are removed from UndocumentedProperties first, before the
		    // chain runs.
		    if(0 == _comparer.Compare(key, "Account Id") && base.Remove(key)) {
		        // The reset value matches Clear, so a removed setting reads the same as one that
		        // was never set.
		        _AccountId = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Auto Cache") && base.Remove(key)) {
		        _AutoCache = false;
		        return true;
		    } else if(0 == _comparer.Compare(key, "Cache Connection") && base.Remove(key)) {
		        _CacheConnection = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Cache Location") && base.Remove(key)) {
		        _CacheLocation = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Cache Metadata") && base.Remove(key)) {
		        _CacheMetadata = false;
		        return true;
		    } else if(0 == _comparer.Compare(key, "Cache Provider") && base.Remove(key)) {
		        _CacheProvider = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Cache Query Result") && base.Remove(key)) {
		        _CacheQueryResult = false;
		        return true;
		    } else if(0 == _comparer.Compare(key, "Callback URL") && base.Remove(key)) {
		        _CallbackURL = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Firewall Password") && base.Remove(key)) {
		        _FirewallPassword = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Firewall Port") && base.Remove(key)) {
		        _FirewallPort = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Firewall Server") && base.Remove(key)) {
		        _FirewallServer = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Firewall Type") && base.Remove(key)) {
		        _FirewallType = "NONE";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Firewall User") && base.Remove(key)) {
		        _FirewallUser = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Location") && base.Remove(key)) {
		        _Location = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Logfile") && base.Remove(key)) {
		        _Logfile = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Max Log File Size") && base.Remove(key)) {
		        _MaxLogFileSize = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Max Rate Limit Delay") && base.Remove(key)) {
		        _MaxRateLimitDelay = "60";
		        return true;
		    } else if(0 == _comparer.Compare(key, "OAuth Access Token") && base.Remove(key)) {
		        _OAuthAccessToken = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "OAuth Access Token Secret") && base.Remove(key)) {
		        _OAuthAccessTokenSecret = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "OAuth Client Id") && base.Remove(key)) {
		        _OAuthClientId = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "OAuth Client Secret") && base.Remove(key)) {
		        _OAuthClientSecret = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Offline") && base.Remove(key)) {
		        _Offline = false;
		        return true;
		    } else if(0 == _comparer.Compare(key, "Other") && base.Remove(key)) {
		        _Other = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Password") && base.Remove(key)) {
		        _Password = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Proxy Auth Scheme") && base.Remove(key)) {
		        _ProxyAuthScheme = "BASIC";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Proxy Auto Detect") && base.Remove(key)) {
		        _ProxyAutoDetect = true;
		        return true;
		    } else if(0 == _comparer.Compare(key, "Proxy Password") && base.Remove(key)) {
		        _ProxyPassword = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Proxy Port") && base.Remove(key)) {
		        _ProxyPort = "80";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Proxy Server") && base.Remove(key)) {
		        _ProxyServer = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Proxy SSL Type") && base.Remove(key)) {
		        _ProxySSLType = "AUTO";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Proxy User") && base.Remove(key)) {
		        _ProxyUser = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Readonly") && base.Remove(key)) {
		        _Readonly = false;
		        return true;
		    } else if(0 == _comparer.Compare(key, "Search Terms") && base.Remove(key)) {
		        _SearchTerms = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "SSL Server Cert") && base.Remove(key)) {
		        _SSLServerCert = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Stream Page Size") && base.Remove(key)) {
		        _StreamPageSize = "50";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Stream Timeout") && base.Remove(key)) {
		        _StreamTimeout = "0";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Support Enhanced SQL") && base.Remove(key)) {
		        _SupportEnhancedSQL = true;
		        return true;
		    } else if(0 == _comparer.Compare(key, "Tables") && base.Remove(key)) {
		        _Tables = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Timeout") && base.Remove(key)) {
		        _Timeout = "60";
		        return true;
		    } else if(0 == _comparer.Compare(key, "User") && base.Remove(key)) {
		        _User = "";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Verbosity") && base.Remove(key)) {
		        _Verbosity = "1";
		        return true;
		    } else if(0 == _comparer.Compare(key, "Views") && base.Remove(key)) {
		        _Views = "";
		        return true;
		    } else {
				// Reached both for unknown names and for documented names that were never
				// assigned.
				return false;
			}
		}
		
		/// <summary>
		/// Builds the exception without throwing it; the indexer throws it so the throw stays
		/// visible at the call site.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(TwitterConnector.ExceptionFactory.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}
		
		/// <summary>
		/// Writes through base[key] so the overridden indexer is bypassed; going through this[key]
		/// would call TrySetValue, which calls the property setter, which calls SetValue again.
		/// </summary>
		private void SetValue(string key, object value) {
			// Non-null values are stored as text, so a bool arrives as "True" or "False"; null is
			// passed on unchanged.
			base[key] = (value == null ? null : Convert.ToString(value));
		}
		
		/// <summary>
		/// Reads the backing fields, never the base dictionary, so it returns true with the default
		/// value for any documented name even if that setting was never assigned.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			// "Max Rate Limit Delay" becomes "maxratelimitdelay"; all whitespace, tabs included,
			// is removed before matching, so spacing and case in the caller's key never matter.
			key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();
			value = null;
            if(0 == _comparer.Compare(key, "accountid")) {				
				value = this.AccountId;
				return true;
            } else if(0 == _comparer.Compare(key, "autocache")) {				
				// Bool settings come back boxed as bool, not as the "True" or "False" text held in
				// the base dictionary.
				value = this.AutoCache;
				return true;
            } else if(0 == _comparer.Compare(key, "cacheconnection")) {				
				value = this.CacheConnection;
				return true;
            } else if(0 == _comparer.Compare(key, "cachelocation")) {				
				value = this.CacheLocation;
				return true;
            } else if(0 == _comparer.Compare(key, "cachemetadata")) {				
				value = this.CacheMetadata;
				return true;
            } else if(0 == _comparer.Compare(key, "cacheprovider")) {				
				value = this.CacheProvider;
				return true;
            } else if(0 == _comparer.Compare(key, "cachequeryresult")) {				
				value = this.CacheQueryResult;
				return true;
            } else if(0 == _comparer.Compare(key, "callbackurl")) {				
				value = this.CallbackURL;
				return true;
            } else if(0 == _comparer.Compare(key, "firewallpassword")) {				
				value = this.FirewallPassword;
				return true;
            } else if(0 == _comparer.Compare(key, "firewallport")) {				
				value = this.FirewallPort;
				return true;
            } else if(0 == _comparer.Compare(key, "firewallserver")) {				
				value = this.FirewallServer;
				return true;
            } else if(0 == _comparer.Compare(key, "firewalltype")) {				
				value = this.FirewallType;
				return true;
            } else if(0 == _comparer.Compare(key, "firewalluser")) {				
				value = this.FirewallUser;
				return true;
            } else if(0 == _comparer.Compare(key, "location")) {				
				value = this.Location;
				return true;
            } else if(0 == _comparer.Compare(key, "logfile")) {				
				value = this.Logfile;
				return true;
            } else if(0 == _comparer.Compare(key, "maxlogfilesize")) {				
				value = this.MaxLogFileSize;
				return true;
            } else if(0 == _comparer.Compare(key, "maxratelimitdelay")) {				
				value = this.MaxRateLimitDelay;
				return true;
            } else if(0 == _comparer.Compare(key, "oauthaccesstoken")) {				
				value = this.OAuthAccessToken;
				return true;
            } else if(0 == _comparer.Compare(key, "oauthaccesstokensecret")) {				
				value = this.OAuthAccessTokenSecret;
				return true;
            } else if(0 == _comparer.Compare(key, "oauthclientid")) {				
				value = this.OAuthClientId;
				return true;
            } else if(0 == _comparer.Compare(key, "oauthclientsecret")) {				
				value = this.OAuthClientSecret;
				return true;
            } else if(0 == _comparer.Compare(key, "offline")) {				
				value = this.Offline;
				return true;
            } else if(0 == _comparer.Compare(key, "other")) {				
				value = this.Other;
				return true;
            } else if(0 == _comparer.Compare(key, "password")) {				
				value = this.Password;
				return true;
            } else if(0 == _comparer.Compare(key, "proxyauthscheme")) {				
				value = this.ProxyAuthScheme;
				return true;
            } else if(0 == _comparer.Compare(key, "proxyautodetect")) {				
				value = this.ProxyAutoDetect;
				return true;
            } else if(0 == _comparer.Compare(key, "proxypassword")) {				
				value = this.ProxyPassword;
				return true;
            } else if(0 == _comparer.Compare(key, "proxyport")) {				
				value = this.ProxyPort;
				return true;
            } else if(0 == _comparer.Compare(key, "proxyserver")) {				
				value = this.ProxyServer;
				return true;
            } else if(0 == _comparer.Compare(key, "proxyssltype")) {				
				value = this.ProxySSLType;
				return true;
            } else if(0 == _comparer.Compare(key, "proxyuser")) {				
				value = this.ProxyUser;
				return true;
            } else if(0 == _comparer.Compare(key, "readonly")) {				
				value = this.Readonly;
				return true;
            } else if(0 == _comparer.Compare(key, "searchterms")) {				
				value = this.SearchTerms;
				return true;
            } else if(0 == _comparer.Compare(key, "sslservercert")) {				
				value = this.SSLServerCert;
				return true;
            } else if(0 == _comparer.Compare(key, "streampagesize")) {				
				value = this.StreamPageSize;
				return true;
            } else if(0 == _comparer.Compare(key, "streamtimeout")) {				
				value = this.StreamTimeout;
				return true;
            } else if(0 == _comparer.Compare(key, "supportenhancedsql")) {				
				value = this.SupportEnhancedSQL;
				return true;
            } else if(0 == _comparer.Compare(key, "tables")) {				
				value = this.Tables;
				return true;
            } else if(0 == _comparer.Compare(key, "timeout")) {				
				value = this.Timeout;
				return true;
            } else if(0 == _comparer.Compare(key, "user")) {				
				value = this.User;
				return true;
            } else if(0 == _comparer.Compare(key, "verbosity")) {				
				value = this.Verbosity;
				return true;
            } else if(0 == _comparer.Compare(key, "views")) {				
				value = this.Views;
				return true;
            } else if (this.ProviderUndocumentedPropertyList.Contains(key)) {
                // An extra name that was never set still counts as valid, so the lookup succeeds
                // with a null value.
                if (UndocumentedProperties.ContainsKey(key)) {
				    value = this.UndocumentedProperties[key];
                } else {
                    value = null;
                }
				return true;
			} else {
				// Only names that are neither documented nor in the extra list are rejected.
				return false;
			}
		}
		#region UndocumenetedProperties
        
        /// <summary>
        /// Holds values for the extra names, keyed by their lowercase whitespace-free form; they
        /// never enter the base dictionary, so only this class's ConnectionString getter writes
        /// them out.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties {
            get {
                // Created on first use, and again after Clear sets the field to null.
                if (_undocumentedProperties == null) {
                    _undocumentedProperties = new Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }
        }
        
        /// <summary>
        /// Built per instance on first use and never reset, since its content is fixed.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;
        private Dictionary<string, string> _undocumentedProperties;

        /// <summary>
        /// Lazily filled from GetDefaultUndocumentedPropertyList, so each builder gets its own
        /// list.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList {
            get {
                if (_providerUndocumentedPropertyList == null) {
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                }
                return _providerUndocumentedPropertyList;
            }
        }

        /// <summary>
        /// Returns a new list on each call; entries must be lowercase with no spaces, because keys
        /// are normalized that way before lookup and an entry like "Cache Driver" would never
        /// match.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList() {
			return new List<string>(new string[] { 
				"allowreadonlycolumnsinupdate",
				"cachecommandtimeout",
				"cachedriver",
				"cacheoptions",
				"cachetransactionsize",
				"charset",
				"checkpromptmode",
				"clientculture",
				"connectonopen",
				"culture",
				"defaultcolumnsize",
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
				"initiateoauth",
				"limitkeysize",
				"maptoint",
				"maptolongvarchar",
				"maptowvarchar",
				"maximumcolumnsize",
				"maxprecision",
				"oauthsettingslocation",
				"oauthtokenleasetime",
				"oauthverifier",
				"poolidletimeout",
				"poolmaxsize",
				"poolwaittime",
				"preloaddatalocation",
				"pseudocolumns",
				"querycache",
				"replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"rtk",
				"schemacacheduration",
				"setbigstringtryclob",
				"sslcert",
				"supportaccesslinkedmode",
				"uppercaseidentifiers",
				"url",
				"useapponlyauthentication",
				"usecacheinaccesslinkedmode",
				"useconnectionpooling",
			} );
        }

        /// <summary>
        /// Routes each documented key through its public property setter, so SetValue also records
        /// the assignment in the base dictionary.
        /// </summary>
        private bool TrySetValue(string key, object value) {
            // Uses the same normalization as TryGetValue, so both accept exactly the same key
            // spellings.
            key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();
            if(0 == _comparer.Compare(key, "accountid")) {				
                // Convert.ToString turns null into "", so assigning null through the indexer
                // stores an empty string and keeps the setting marked as assigned.
                this.AccountId = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "autocache")) {				
                // Convert.ToBoolean reads "true" or "False" in any case and maps null to false;
                // other text such as "1" or "yes" throws before the setting changes.
                this.AutoCache = Convert.ToBoolean(value);
                return true;
            } else if(0 == _comparer.Compare(key, "cacheconnection")) {				
                this.CacheConnection = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "cachelocation")) {				
                this.CacheLocation = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "cachemetadata")) {				
                this.CacheMetadata = Convert.ToBoolean(value);
                return true;
            } else if(0 == _comparer.Compare(key, "cacheprovider")) {				
                this.CacheProvider = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "cachequeryresult")) {				
                this.CacheQueryResult = Convert.ToBoolean(value);
                return true;
            } else if(0 == _comparer.Compare(key, "callbackurl")) {				
                this.CallbackURL = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "firewallpassword")) {				
                this.FirewallPassword = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "firewallport")) {				
                this.FirewallPort = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "firewallserver")) {				
                this.FirewallServer = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "firewalltype")) {				
                this.FirewallType = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "firewalluser")) {				
                this.FirewallUser = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "location")) {				
                this.Location = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "logfile")) {				
                this.Logfile = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "maxlogfilesize")) {				
                this.MaxLogFileSize = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "maxratelimitdelay")) {				
                this.MaxRateLimitDelay = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "oauthaccesstoken")) {				
                this.OAuthAccessToken = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "oauthaccesstokensecret")) {				
                this.OAuthAccessTokenSecret = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "oauthclientid")) {				
                this.OAuthClientId = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "oauthclientsecret")) {				
                this.OAuthClientSecret = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "offline")) {				
                this.Offline = Convert.ToBoolean(value);
                return true;
            } else if(0 == _comparer.Compare(key, "other")) {				
                this.Other = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "password")) {				
                this.Password = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "proxyauthscheme")) {				
                this.ProxyAuthScheme = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "proxyautodetect")) {				
                this.ProxyAutoDetect = Convert.ToBoolean(value);
                return true;
            } else if(0 == _comparer.Compare(key, "proxypassword")) {				
                this.ProxyPassword = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "proxyport")) {				
                this.ProxyPort = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "proxyserver")) {				
                this.ProxyServer = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "proxyssltype")) {				
                this.ProxySSLType = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "proxyuser")) {				
                this.ProxyUser = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "readonly")) {				
                this.Readonly = Convert.ToBoolean(value);
                return true;
            } else if(0 == _comparer.Compare(key, "searchterms")) {				
                this.SearchTerms = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "sslservercert")) {				
                this.SSLServerCert = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "streampagesize")) {				
                this.StreamPageSize = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "streamtimeout")) {				
                this.StreamTimeout = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "supportenhancedsql")) {				
                this.SupportEnhancedSQL = Convert.ToBoolean(value);
                return true;
            } else if(0 == _comparer.Compare(key, "tables")) {				
                this.Tables = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "timeout")) {				
                this.Timeout = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "user")) {				
                this.User = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "verbosity")) {				
                this.Verbosity = Convert.ToString(value);
                return true;
            } else if(0 == _comparer.Compare(key, "views")) {				
                this.Views = Convert.ToString(value);
                return true;
			} else if(ProviderUndocumentedPropertyList.Contains(key)) {
                if (UndocumentedProperties.ContainsKey(key))
                    this.UndocumentedProperties[key] = Convert.ToString(value);
                else
                    this.UndocumentedProperties.Add(key, Convert.ToString(value));
				return true;
			} else {
				// Returning false makes the indexer throw the unsupported-keyword
				// ArgumentException.
				return false;
			}
		
		}
		#endregion
    }
}
