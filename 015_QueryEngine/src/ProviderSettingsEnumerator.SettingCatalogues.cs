/*
 * Builds five fixed catalogues of connection settings and picks one of them by a product key
 * passed in as item. Each catalogue is a flat string array in which every setting takes twelve
 * consecutive strings. Keywords is written out whole. The other four catalogues are each a
 * hand-written list followed, through Combine, by the shared block that CommonHiddenSettings
 * returns. The key is lowercased and compared exactly against five names whose positions line up
 * with the five catalogues. A match stores that catalogue in items, while a null or unknown key
 * leaves items unassigned; the cursor index and the finished flag are set either way.
 */
using System;
using System.Collections;

namespace QueryEngine
{
	internal partial class ProviderSettingsEnumerator : IEnumerator
	{
		/// <summary>
		/// All five catalogues are built on every call, before item is even looked at, so a null or
		/// unmatched key still pays for them: 624 strings for Keywords, 1668 for Operators, 1596
		/// for Symbols, 1668 for Delimiters and 1620 for Literals. The string values are literals,
		/// but every array is newly allocated. Only the one catalogue chosen by item ends up in
		/// items. The other four stay reachable only through their own properties.
		/// </summary>
		public ProviderSettingsEnumerator(string item, bool finished)
		{
			// Each record is twelve strings: name, spaced display name, default value,
			// comma-separated allowed values (empty when free-form), description, "true" only for
			// Password, URL and User, category (empty when uncategorised), type name ("bool",
			// "string" or "int"), a flag that is "true" in every record here, a flag that is
			// "false" in every record in the file, a flag that is "true" only for
			// FirewallPassword, ProxyPassword and SSLClientCertPassword, and a space-separated
			// option list. This catalogue holds 52 records in name order and is not passed through
			// Combine, so it has no hidden block. It is the only catalogue with ConnectionLifeTime
			// and UseConnectionPooling, and the only one with non-empty defaults for CacheLocation
			// and Location.
			this.Keywords = new string[]
			{
				"AutoCache", "Auto Cache", "false", "", "SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。", "false", "Caching", "bool", "true", "false", "false", "",
				"BasicAuthPassword", "Basic Auth Password", "", "", "Basic 認証を使用するドメインに必要な追加のパスワード。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"BasicAuthUser", "Basic Auth User", "", "", "Basic 認証を使用するドメインに必要な追加のユーザー名。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"CacheConnection", "Cache Connection", "", "", "キャッシュデータベースの接続文字列。このプロパティは、常に CacheProvider と一緒に使用します。両プロパティを設定すると、データをキャッシュするための CacheLocation のバリューセットがオーバーライドされます。", "false", "Caching", "string", "true", "false", "false", "",
				"CacheLocation", "Cache Location", "%APPDATA%\\EvdeFen\\Garoon Data Provider", "", "キャッシュデータベースへのパスとファイル名を指定します。", "false", "Caching", "string", "true", "false", "false", "",
				"CacheMetadata", "Cache Metadata", "false", "", "このプロパティは、テーブルメタデータをファイルストアにキャッシュするかどうかを決定します。", "false", "Caching", "bool", "true", "false", "false", "",
				"CacheProvider", "Cache Provider", "", "", "データのキャッシュに使用されるプロバイダーの名前。", "false", "Caching", "string", "true", "false", "false", "",
				"CacheTolerance", "Cache Tolerance", "600", "", "AutoCache 使用時のキャッシュ内の失効データに対する許容範囲の秒数。", "false", "Caching", "string", "true", "false", "false", "",
				"ConnectionLifeTime", "Connection Life Time", "0", "", "接続の最大有効期間（秒単位）。その時間が経過すると、接続オブジェクトは削除されます。", "false", "", "string", "true", "false", "false", "",
				"FirewallPassword", "Firewall Password", "", "", "プロキシベースのファイアウォールへの認証に使われるパスワード。", "false", "Firewall", "string", "true", "false", "true", "PASSWORD ORDINAL=4",
				"FirewallPort", "Firewall Port", "", "", "プロキシベースのファイアウォールのTCP ポート。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=5",
				"FirewallServer", "Firewall Server", "", "", "プロキシベースのファイアウォールの名前もしくはIP アドレス。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=2",
				"FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "プロキシベースのファイアウォールで使われるプロトコル。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=1",
				"FirewallUser", "Firewall User", "", "", "プロキシベースのファイアウォールに認証するために使うユーザー名。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
				"Location", "Location", "%APPDATA%\\EvdeFen\\Garoon Data Provider\\Schema", "", "テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
				"Logfile", "Logfile", "", "", "ログファイルへのパス。", "false", "Logging", "string", "true", "false", "false", "FILESELECTOR",
				"MaxLogFileCount", "Max Log File Count", "", "", "ログファイルの最大ファイル数を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成され、最も古いログファイルが削除されます。", "false", "Logging", "string", "true", "false", "false", "",
				"MaxLogFileSize", "Max Log File Size", "100MB", "", "ログファイルの最大バイトサイズ（例えば、10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。", "false", "Logging", "string", "true", "false", "false", "",
				"MaxRows", "Max Rows", "-1", "", "クエリで集計またはグループ化を使用しない場合に返される行数を制限します。これにより、設計時にパフォーマンスの問題を回避できます。", "false", "", "string", "true", "false", "false", "",
				"Offline", "Offline", "false", "", "オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。", "false", "Caching", "bool", "true", "false", "false", "",
				"Other", "Other", "", "", "これらの隠しプロパティは特定のユースケースでのみ使用されます。", "false", "", "string", "true", "false", "false", "",
				"Pagesize", "Pagesize", "1000", "", "各リクエストで返されるレコードの数。1000以下を指定する必要があります。", "false", "Other", "int", "true", "false", "false", "CATORDINAL=1 ORDINAL=3",
				"Password", "Password", "", "", "現在の認証ユーザーのパスワード。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"PoolIdleTimeout", "Pool Idle Timeout", "", "", "接続が閉じられる前に許容されたアイドル時間。", "false", "", "string", "true", "false", "false", "",
				"PoolMaxSize", "Pool Max Size", "100", "", "プールの最大接続数。", "false", "", "string", "true", "false", "false", "",
				"PoolMinSize", "Pool Min Size", "1", "", "プール内の最小接続数。", "false", "", "string", "true", "false", "false", "",
				"PoolWaitTime", "Pool Wait Time", "", "", "使用可能な接続を待機する最大秒数。", "false", "", "string", "true", "false", "false", "",
				"ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "ProxyServer プロキシへの認証で使われる認証タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
				"ProxyAutoDetect", "Proxy Auto Detect", "True", "", "これは、システムプロキシ設定を使用するかどうかを示します。これは他のプロキシ設定よりも優先されるため、カスタムプロキシ設定を使用するにはProxyAutoDetect をFALSE に設定する必要があります。", "false", "Proxy", "bool", "true", "false", "false", "ORDINAL=1",
				"ProxyExceptions", "Proxy Exceptions", "", "", "ProxyServer 経由での接続が免除される宛先ホスト名またはIP のセミコロン区切りのリスト。", "false", "Proxy", "string", "true", "false", "false", "",
				"ProxyPassword", "Proxy Password", "", "", "ProxyServer プロキシへの認証に使われるパスワード。", "false", "Proxy", "string", "true", "false", "true", "PASSWORD ORDINAL=5",
				"ProxyPort", "Proxy Port", "80", "", "ProxyServer プロキシが起動しているTCP ポート。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=6",
				"ProxyServer", "Proxy Server", "", "", "HTTP トラフィックをルートするためのプロキシのホストネームもしくはIP アドレス。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=2",
				"ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "ProxyServer プロキシへの接続時に使用するSSL タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=7",
				"ProxyUser", "Proxy User", "", "", "ProxyServer プロキシへの認証に使われるユーザー名。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=4",
				"PseudoColumns", "Pseudo Columns", "", "", "このプロパティは、テーブルのカラムとして疑似カラムが含まれているかどうかを示します。", "false", "", "string", "true", "false", "false", "",
				"Readonly", "Readonly", "false", "", "このプロパティを使用して、provider からGaroon へのアクセスを読み取り専用に設定できます。", "false", "", "bool", "true", "false", "false", "",
				"RTK", "RTK", "", "", "ライセンス供与で使用されるランタイムキー。", "false", "", "string", "true", "false", "false", "",
				"SSLClientCert", "SSL Client Cert", "", "", "SSL クライアント認証（2-way SSL）のためのTLS/SSL クライアント証明書ストア。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=1 MULTILINE",
				"SSLClientCertPassword", "SSL Client Cert Password", "", "", "TLS/SSL クライアント証明書のパスワード。", "false", "SSL", "string", "true", "false", "true", "CATORDINAL=4 ORDINAL=3 PASSWORD",
				"SSLClientCertSubject", "SSL Client Cert Subject", "*", "", "TLS/SSL クライアント証明書の件名。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=4",
				"SSLClientCertType", "SSL Client Cert Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "TLS/SSL クライアント証明書を格納するキーストアの種類。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=2",
				"SSLServerCert", "SSL Server Cert", "", "", "TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。", "false", "", "string", "true", "false", "false", "MULTILINE",
				"SupportEnhancedSQL", "Support Enhanced SQL", "true", "", "このプロパティは、API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。", "false", "", "bool", "true", "false", "false", "",
				"Tables", "Tables", "", "", "このプロパティは、レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例えば、Tables=TableA,TableB,TableC です。", "false", "Schema", "string", "true", "false", "false", "",
				"Timeout", "Timeout", "60", "", "タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。", "false", "", "string", "true", "false", "false", "",
				"URL", "URL", "", "", "Garoon アカウントのURL。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=1",
				"UseClientSidePaging", "Use Client Side Paging", "true", "", "EvdeFen ADO.NET Provider for Garoon が新しいページングを使用するかどうか。", "false", "", "bool", "true", "false", "false", "",
				"UseConnectionPooling", "Use Connection Pooling", "False", "", "このプロパティは、コネクションプーリングを有効にします。", "false", "", "bool", "true", "false", "false", "",
				"User", "User", "", "", "現在の認証ユーザーのユーザー名。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"Verbosity", "Verbosity", "1", "", "ログファイルに含まれる詳細の量を決定するメッセージレベル。", "false", "Logging", "string", "true", "false", "false", "",
				"Views", "Views", "", "", "レポートされたビューを使用可能なテーブルのサブセットに制限します。例えば、Views=ViewA,ViewB,ViewC です。", "false", "Schema", "string", "true", "false", "false", ""
			};
			// The head holds 12 described records followed by 38 records for settings that
			// Keywords also describes. In those 38 the description is blank and the ninth field is
			// "false" instead of "true", while the defaults, categories, types and options match
			// Keywords, except for CacheLocation and Location, whose defaults are empty. So the
			// same setting name can carry a different ninth field in different catalogues. Worked
			// size: 50 records × 12 = 600 strings, plus 1068 from CommonHiddenSettings, gives
			// 1668.
			this.Operators = ProviderSettingsEnumerator.Combine(new string[]
			{
				"BasicAuthPassword", "Basic Auth Password", "", "", "Basic 認証を使用するドメインに必要な追加のパスワード。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"BasicAuthUser", "Basic Auth User", "", "", "Basic 認証を使用するドメインに必要な追加のユーザー名。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"MaxRows", "Max Rows", "-1", "", "クエリで集計またはグループ化を使用しない場合に返される行数を制限します。これにより、設計時にパフォーマンスの問題を回避できます。", "false", "", "string", "true", "false", "false", "",
				"Pagesize", "Pagesize", "1000", "", "各リクエストで返されるレコードの数。1000以下を指定する必要があります。", "false", "Other", "int", "true", "false", "false", "CATORDINAL=1 ORDINAL=3",
				"Password", "Password", "", "", "現在の認証ユーザーのパスワード。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"PseudoColumns", "Pseudo Columns", "", "", "このプロパティは、テーブルのカラムとして疑似カラムが含まれているかどうかを示します。", "false", "", "string", "true", "false", "false", "",
				"SSLServerCert", "SSL Server Cert", "", "", "TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。", "false", "", "string", "true", "false", "false", "MULTILINE",
				"SupportEnhancedSQL", "Support Enhanced SQL", "true", "", "このプロパティは、API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。", "false", "", "bool", "true", "false", "false", "",
				"Timeout", "Timeout", "60", "", "タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。", "false", "", "string", "true", "false", "false", "",
				"URL", "URL", "", "", "Garoon アカウントのURL。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=1",
				"UseClientSidePaging", "Use Client Side Paging", "true", "", "EvdeFen ADO.NET Provider for Garoon が新しいページングを使用するかどうか。", "false", "", "bool", "true", "false", "false", "",
				"User", "User", "", "", "現在の認証ユーザーのユーザー名。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"AutoCache", "Auto Cache", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"CacheConnection", "Cache Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheLocation", "Cache Location", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheMetadata", "Cache Metadata", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"CacheProvider", "Cache Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheTolerance", "Cache Tolerance", "600", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"FirewallPassword", "Firewall Password", "", "", "", "false", "Firewall", "string", "false", "false", "true", "PASSWORD ORDINAL=4",
				"FirewallPort", "Firewall Port", "", "", "", "false", "Firewall", "string", "false", "false", "false", "ORDINAL=5",
				"FirewallServer", "Firewall Server", "", "", "", "false", "Firewall", "string", "false", "false", "false", "ORDINAL=2",
				"FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "", "false", "Firewall", "string", "false", "false", "false", "ORDINAL=1",
				"FirewallUser", "Firewall User", "", "", "", "false", "Firewall", "string", "false", "false", "false", "ORDINAL=3",
				"Location", "Location", "", "", "", "false", "Schema", "string", "false", "false", "false", "DEFAULT FOLDERSELECTOR",
				"Logfile", "Logfile", "", "", "", "false", "Logging", "string", "false", "false", "false", "FILESELECTOR",
				"MaxLogFileCount", "Max Log File Count", "", "", "", "false", "Logging", "string", "false", "false", "false", "",
				"MaxLogFileSize", "Max Log File Size", "100MB", "", "", "false", "Logging", "string", "false", "false", "false", "",
				"Offline", "Offline", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"Other", "Other", "", "", "", "false", "", "string", "false", "false", "false", "",
				"PoolIdleTimeout", "Pool Idle Timeout", "", "", "", "false", "", "string", "false", "false", "false", "",
				"PoolMaxSize", "Pool Max Size", "100", "", "", "false", "", "string", "false", "false", "false", "",
				"PoolMinSize", "Pool Min Size", "1", "", "", "false", "", "string", "false", "false", "false", "",
				"PoolWaitTime", "Pool Wait Time", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "", "false", "Proxy", "string", "false", "false", "false", "ORDINAL=3",
				"ProxyAutoDetect", "Proxy Auto Detect", "True", "", "", "false", "Proxy", "bool", "false", "false", "false", "ORDINAL=1",
				"ProxyExceptions", "Proxy Exceptions", "", "", "", "false", "Proxy", "string", "false", "false", "false", "",
				"ProxyPassword", "Proxy Password", "", "", "", "false", "Proxy", "string", "false", "false", "true", "PASSWORD ORDINAL=5",
				"ProxyPort", "Proxy Port", "80", "", "", "false", "Proxy", "string", "false", "false", "false", "ORDINAL=6",
				"ProxyServer", "Proxy Server", "", "", "", "false", "Proxy", "string", "false", "false", "false", "ORDINAL=2",
				"ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "", "false", "Proxy", "string", "false", "false", "false", "ORDINAL=7",
				"ProxyUser", "Proxy User", "", "", "", "false", "Proxy", "string", "false", "false", "false", "ORDINAL=4",
				"Readonly", "Readonly", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"RTK", "RTK", "", "", "", "false", "", "string", "false", "false", "false", "",
				"SSLClientCert", "SSL Client Cert", "", "", "", "false", "SSL", "string", "false", "false", "false", "CATORDINAL=4 ORDINAL=1 MULTILINE",
				"SSLClientCertPassword", "SSL Client Cert Password", "", "", "", "false", "SSL", "string", "false", "false", "true", "CATORDINAL=4 ORDINAL=3 PASSWORD",
				"SSLClientCertSubject", "SSL Client Cert Subject", "*", "", "", "false", "SSL", "string", "false", "false", "false", "CATORDINAL=4 ORDINAL=4",
				"SSLClientCertType", "SSL Client Cert Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "", "false", "SSL", "string", "false", "false", "false", "CATORDINAL=4 ORDINAL=2",
				"Tables", "Tables", "", "", "", "false", "Schema", "string", "false", "false", "false", "",
				"Verbosity", "Verbosity", "1", "", "", "false", "Logging", "string", "false", "false", "false", "",
				"Views", "Views", "", "", "", "false", "Schema", "string", "false", "false", "false", ""
			}, ProviderSettingsEnumerator.CommonHiddenSettings());
			// Every record in this head is described and has "true" in the ninth field, so the
			// only undescribed entries come from the shared tail. The 44 records leave out
			// CacheConnection, CacheProvider, the four Pool settings, ConnectionLifeTime and
			// UseConnectionPooling. CacheLocation and Location have empty defaults here, as in
			// Operators. Worked size: 44 × 12 = 528 strings, plus 1068, gives 1596.
			this.Symbols = ProviderSettingsEnumerator.Combine(new string[]
			{
				"AutoCache", "Auto Cache", "false", "", "SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。", "false", "Caching", "bool", "true", "false", "false", "",
				"BasicAuthPassword", "Basic Auth Password", "", "", "Basic 認証を使用するドメインに必要な追加のパスワード。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"BasicAuthUser", "Basic Auth User", "", "", "Basic 認証を使用するドメインに必要な追加のユーザー名。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"CacheLocation", "Cache Location", "", "", "キャッシュデータベースへのパスとファイル名を指定します。", "false", "Caching", "string", "true", "false", "false", "",
				"CacheMetadata", "Cache Metadata", "false", "", "このプロパティは、テーブルメタデータをファイルストアにキャッシュするかどうかを決定します。", "false", "Caching", "bool", "true", "false", "false", "",
				"CacheTolerance", "Cache Tolerance", "600", "", "AutoCache 使用時のキャッシュ内の失効データに対する許容範囲の秒数。", "false", "Caching", "string", "true", "false", "false", "",
				"FirewallPassword", "Firewall Password", "", "", "プロキシベースのファイアウォールへの認証に使われるパスワード。", "false", "Firewall", "string", "true", "false", "true", "PASSWORD ORDINAL=4",
				"FirewallPort", "Firewall Port", "", "", "プロキシベースのファイアウォールのTCP ポート。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=5",
				"FirewallServer", "Firewall Server", "", "", "プロキシベースのファイアウォールの名前もしくはIP アドレス。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=2",
				"FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "プロキシベースのファイアウォールで使われるプロトコル。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=1",
				"FirewallUser", "Firewall User", "", "", "プロキシベースのファイアウォールに認証するために使うユーザー名。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
				"Location", "Location", "", "", "テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
				"Logfile", "Logfile", "", "", "ログファイルへのパス。", "false", "Logging", "string", "true", "false", "false", "FILESELECTOR",
				"MaxLogFileCount", "Max Log File Count", "", "", "ログファイルの最大ファイル数を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成され、最も古いログファイルが削除されます。", "false", "Logging", "string", "true", "false", "false", "",
				"MaxLogFileSize", "Max Log File Size", "100MB", "", "ログファイルの最大バイトサイズ（例えば、10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。", "false", "Logging", "string", "true", "false", "false", "",
				"MaxRows", "Max Rows", "-1", "", "クエリで集計またはグループ化を使用しない場合に返される行数を制限します。これにより、設計時にパフォーマンスの問題を回避できます。", "false", "", "string", "true", "false", "false", "",
				"Offline", "Offline", "false", "", "オフラインモードを使用して、ライブソースではなくキャッシュからデータを取得します。", "false", "Caching", "bool", "true", "false", "false", "",
				"Other", "Other", "", "", "これらの隠しプロパティは特定のユースケースでのみ使用されます。", "false", "", "string", "true", "false", "false", "",
				"Pagesize", "Pagesize", "1000", "", "各リクエストで返されるレコードの数。1000以下を指定する必要があります。", "false", "Other", "int", "true", "false", "false", "CATORDINAL=1 ORDINAL=3",
				"Password", "Password", "", "", "現在の認証ユーザーのパスワード。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "ProxyServer プロキシへの認証で使われる認証タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
				"ProxyAutoDetect", "Proxy Auto Detect", "True", "", "これは、システムプロキシ設定を使用するかどうかを示します。これは他のプロキシ設定よりも優先されるため、カスタムプロキシ設定を使用するにはProxyAutoDetect をFALSE に設定する必要があります。", "false", "Proxy", "bool", "true", "false", "false", "ORDINAL=1",
				"ProxyExceptions", "Proxy Exceptions", "", "", "ProxyServer 経由での接続が免除される宛先ホスト名またはIP のセミコロン区切りのリスト。", "false", "Proxy", "string", "true", "false", "false", "",
				"ProxyPassword", "Proxy Password", "", "", "ProxyServer プロキシへの認証に使われるパスワード。", "false", "Proxy", "string", "true", "false", "true", "PASSWORD ORDINAL=5",
				"ProxyPort", "Proxy Port", "80", "", "ProxyServer プロキシが起動しているTCP ポート。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=6",
				"ProxyServer", "Proxy Server", "", "", "HTTP トラフィックをルートするためのプロキシのホストネームもしくはIP アドレス。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=2",
				"ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "ProxyServer プロキシへの接続時に使用するSSL タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=7",
				"ProxyUser", "Proxy User", "", "", "ProxyServer プロキシへの認証に使われるユーザー名。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=4",
				"PseudoColumns", "Pseudo Columns", "", "", "このプロパティは、テーブルのカラムとして疑似カラムが含まれているかどうかを示します。", "false", "", "string", "true", "false", "false", "",
				"Readonly", "Readonly", "false", "", "このプロパティを使用して、provider からGaroon へのアクセスを読み取り専用に設定できます。", "false", "", "bool", "true", "false", "false", "",
				"RTK", "RTK", "", "", "ライセンス供与で使用されるランタイムキー。", "false", "", "string", "true", "false", "false", "",
				"SSLClientCert", "SSL Client Cert", "", "", "SSL クライアント認証（2-way SSL）のためのTLS/SSL クライアント証明書ストア。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=1 MULTILINE",
				"SSLClientCertPassword", "SSL Client Cert Password", "", "", "TLS/SSL クライアント証明書のパスワード。", "false", "SSL", "string", "true", "false", "true", "CATORDINAL=4 ORDINAL=3 PASSWORD",
				"SSLClientCertSubject", "SSL Client Cert Subject", "*", "", "TLS/SSL クライアント証明書の件名。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=4",
				"SSLClientCertType", "SSL Client Cert Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "TLS/SSL クライアント証明書を格納するキーストアの種類。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=2",
				"SSLServerCert", "SSL Server Cert", "", "", "TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。", "false", "", "string", "true", "false", "false", "MULTILINE",
				"SupportEnhancedSQL", "Support Enhanced SQL", "true", "", "このプロパティは、API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。", "false", "", "bool", "true", "false", "false", "",
				"Tables", "Tables", "", "", "このプロパティは、レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例えば、Tables=TableA,TableB,TableC です。", "false", "Schema", "string", "true", "false", "false", "",
				"Timeout", "Timeout", "60", "", "タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。", "false", "", "string", "true", "false", "false", "",
				"URL", "URL", "", "", "Garoon アカウントのURL。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=1",
				"UseClientSidePaging", "Use Client Side Paging", "true", "", "EvdeFen ADO.NET Provider for Garoon が新しいページングを使用するかどうか。", "false", "", "bool", "true", "false", "false", "",
				"User", "User", "", "", "現在の認証ユーザーのユーザー名。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"Verbosity", "Verbosity", "1", "", "ログファイルに含まれる詳細の量を決定するメッセージレベル。", "false", "Logging", "string", "true", "false", "false", "",
				"Views", "Views", "", "", "レポートされたビューを使用可能なテーブルのサブセットに制限します。例えば、Views=ViewA,ViewB,ViewC です。", "false", "Schema", "string", "true", "false", "false", ""
			}, ProviderSettingsEnumerator.CommonHiddenSettings());
			// The head holds 33 described records followed by 17 undescribed ones (the caching,
			// logging, Pool, Readonly, RTK and Verbosity entries), again with a blank description
			// and "false" in the ninth field. The record count matches Operators (50), but which
			// settings are described differs. Worked size: 600 + 1068 = 1668 strings. Lookups must
			// go by name or by record position, never by assuming two catalogues share an order.
			this.Delimiters = ProviderSettingsEnumerator.Combine(new string[]
			{
				"BasicAuthPassword", "Basic Auth Password", "", "", "Basic 認証を使用するドメインに必要な追加のパスワード。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"BasicAuthUser", "Basic Auth User", "", "", "Basic 認証を使用するドメインに必要な追加のユーザー名。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"FirewallPassword", "Firewall Password", "", "", "プロキシベースのファイアウォールへの認証に使われるパスワード。", "false", "Firewall", "string", "true", "false", "true", "PASSWORD ORDINAL=4",
				"FirewallPort", "Firewall Port", "", "", "プロキシベースのファイアウォールのTCP ポート。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=5",
				"FirewallServer", "Firewall Server", "", "", "プロキシベースのファイアウォールの名前もしくはIP アドレス。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=2",
				"FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "プロキシベースのファイアウォールで使われるプロトコル。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=1",
				"FirewallUser", "Firewall User", "", "", "プロキシベースのファイアウォールに認証するために使うユーザー名。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
				"Location", "Location", "", "", "テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
				"MaxRows", "Max Rows", "-1", "", "クエリで集計またはグループ化を使用しない場合に返される行数を制限します。これにより、設計時にパフォーマンスの問題を回避できます。", "false", "", "string", "true", "false", "false", "",
				"Other", "Other", "", "", "これらの隠しプロパティは特定のユースケースでのみ使用されます。", "false", "", "string", "true", "false", "false", "",
				"Pagesize", "Pagesize", "1000", "", "各リクエストで返されるレコードの数。1000以下を指定する必要があります。", "false", "Other", "int", "true", "false", "false", "CATORDINAL=1 ORDINAL=3",
				"Password", "Password", "", "", "現在の認証ユーザーのパスワード。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "ProxyServer プロキシへの認証で使われる認証タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
				"ProxyAutoDetect", "Proxy Auto Detect", "True", "", "これは、システムプロキシ設定を使用するかどうかを示します。これは他のプロキシ設定よりも優先されるため、カスタムプロキシ設定を使用するにはProxyAutoDetect をFALSE に設定する必要があります。", "false", "Proxy", "bool", "true", "false", "false", "ORDINAL=1",
				"ProxyExceptions", "Proxy Exceptions", "", "", "ProxyServer 経由での接続が免除される宛先ホスト名またはIP のセミコロン区切りのリスト。", "false", "Proxy", "string", "true", "false", "false", "",
				"ProxyPassword", "Proxy Password", "", "", "ProxyServer プロキシへの認証に使われるパスワード。", "false", "Proxy", "string", "true", "false", "true", "PASSWORD ORDINAL=5",
				"ProxyPort", "Proxy Port", "80", "", "ProxyServer プロキシが起動しているTCP ポート。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=6",
				"ProxyServer", "Proxy Server", "", "", "HTTP トラフィックをルートするためのプロキシのホストネームもしくはIP アドレス。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=2",
				"ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "ProxyServer プロキシへの接続時に使用するSSL タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=7",
				"ProxyUser", "Proxy User", "", "", "ProxyServer プロキシへの認証に使われるユーザー名。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=4",
				"PseudoColumns", "Pseudo Columns", "", "", "このプロパティは、テーブルのカラムとして疑似カラムが含まれているかどうかを示します。", "false", "", "string", "true", "false", "false", "",
				"SSLClientCert", "SSL Client Cert", "", "", "SSL クライアント認証（2-way SSL）のためのTLS/SSL クライアント証明書ストア。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=1 MULTILINE",
				"SSLClientCertPassword", "SSL Client Cert Password", "", "", "TLS/SSL クライアント証明書のパスワード。", "false", "SSL", "string", "true", "false", "true", "CATORDINAL=4 ORDINAL=3 PASSWORD",
				"SSLClientCertSubject", "SSL Client Cert Subject", "*", "", "TLS/SSL クライアント証明書の件名。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=4",
				"SSLClientCertType", "SSL Client Cert Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "TLS/SSL クライアント証明書を格納するキーストアの種類。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=2",
				"SSLServerCert", "SSL Server Cert", "", "", "TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。", "false", "", "string", "true", "false", "false", "MULTILINE",
				"SupportEnhancedSQL", "Support Enhanced SQL", "true", "", "このプロパティは、API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。", "false", "", "bool", "true", "false", "false", "",
				"Tables", "Tables", "", "", "このプロパティは、レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例えば、Tables=TableA,TableB,TableC です。", "false", "Schema", "string", "true", "false", "false", "",
				"Timeout", "Timeout", "60", "", "タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。", "false", "", "string", "true", "false", "false", "",
				"URL", "URL", "", "", "Garoon アカウントのURL。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=1",
				"UseClientSidePaging", "Use Client Side Paging", "true", "", "EvdeFen ADO.NET Provider for Garoon が新しいページングを使用するかどうか。", "false", "", "bool", "true", "false", "false", "",
				"User", "User", "", "", "現在の認証ユーザーのユーザー名。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"Views", "Views", "", "", "レポートされたビューを使用可能なテーブルのサブセットに制限します。例えば、Views=ViewA,ViewB,ViewC です。", "false", "Schema", "string", "true", "false", "false", "",
				"AutoCache", "Auto Cache", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"CacheConnection", "Cache Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheLocation", "Cache Location", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheMetadata", "Cache Metadata", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"CacheProvider", "Cache Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheTolerance", "Cache Tolerance", "600", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"Logfile", "Logfile", "", "", "", "false", "Logging", "string", "false", "false", "false", "FILESELECTOR",
				"MaxLogFileCount", "Max Log File Count", "", "", "", "false", "Logging", "string", "false", "false", "false", "",
				"MaxLogFileSize", "Max Log File Size", "100MB", "", "", "false", "Logging", "string", "false", "false", "false", "",
				"Offline", "Offline", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"PoolIdleTimeout", "Pool Idle Timeout", "", "", "", "false", "", "string", "false", "false", "false", "",
				"PoolMaxSize", "Pool Max Size", "100", "", "", "false", "", "string", "false", "false", "false", "",
				"PoolMinSize", "Pool Min Size", "1", "", "", "false", "", "string", "false", "false", "false", "",
				"PoolWaitTime", "Pool Wait Time", "", "", "", "false", "", "string", "false", "false", "false", "",
				"Readonly", "Readonly", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"RTK", "RTK", "", "", "", "false", "", "string", "false", "false", "false", "",
				"Verbosity", "Verbosity", "1", "", "", "false", "Logging", "string", "false", "false", "false", ""
			}, ProviderSettingsEnumerator.CommonHiddenSettings());
			// The head holds 37 described records followed by 9 undescribed ones. No Pool setting,
			// ConnectionLifeTime or UseConnectionPooling appears here in any form.
			// MaxLogFileCount, MaxLogFileSize, Readonly and Verbosity are described here, although
			// Delimiters leaves them undescribed. Worked size: 46 × 12 = 552 strings, plus 1068,
			// gives 1620. CommonHiddenSettings is called again for this catalogue, so each of the
			// four combined catalogues is built from its own copy of the shared block.
			this.Literals = ProviderSettingsEnumerator.Combine(new string[]
			{
				"BasicAuthPassword", "Basic Auth Password", "", "", "Basic 認証を使用するドメインに必要な追加のパスワード。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"BasicAuthUser", "Basic Auth User", "", "", "Basic 認証を使用するドメインに必要な追加のユーザー名。", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"FirewallPassword", "Firewall Password", "", "", "プロキシベースのファイアウォールへの認証に使われるパスワード。", "false", "Firewall", "string", "true", "false", "true", "PASSWORD ORDINAL=4",
				"FirewallPort", "Firewall Port", "", "", "プロキシベースのファイアウォールのTCP ポート。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=5",
				"FirewallServer", "Firewall Server", "", "", "プロキシベースのファイアウォールの名前もしくはIP アドレス。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=2",
				"FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "プロキシベースのファイアウォールで使われるプロトコル。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=1",
				"FirewallUser", "Firewall User", "", "", "プロキシベースのファイアウォールに認証するために使うユーザー名。", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
				"Location", "Location", "", "", "テーブル、ビュー、およびストアドプロシージャを定義するスキーマファイルを格納するディレクトリへのパス。", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
				"MaxLogFileCount", "Max Log File Count", "", "", "ログファイルの最大ファイル数を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成され、最も古いログファイルが削除されます。", "false", "Logging", "string", "true", "false", "false", "",
				"MaxLogFileSize", "Max Log File Size", "100MB", "", "ログファイルの最大バイトサイズ（例えば、10MB）を指定する文字列。サイズリミットを超えると、日付と時刻が末尾に追加された新しいログが同じフォルダ内に作成されます。", "false", "Logging", "string", "true", "false", "false", "",
				"MaxRows", "Max Rows", "-1", "", "クエリで集計またはグループ化を使用しない場合に返される行数を制限します。これにより、設計時にパフォーマンスの問題を回避できます。", "false", "", "string", "true", "false", "false", "",
				"Other", "Other", "", "", "これらの隠しプロパティは特定のユースケースでのみ使用されます。", "false", "", "string", "true", "false", "false", "",
				"Pagesize", "Pagesize", "1000", "", "各リクエストで返されるレコードの数。1000以下を指定する必要があります。", "false", "Other", "int", "true", "false", "false", "CATORDINAL=1 ORDINAL=3",
				"Password", "Password", "", "", "現在の認証ユーザーのパスワード。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=3",
				"ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "ProxyServer プロキシへの認証で使われる認証タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
				"ProxyAutoDetect", "Proxy Auto Detect", "True", "", "これは、システムプロキシ設定を使用するかどうかを示します。これは他のプロキシ設定よりも優先されるため、カスタムプロキシ設定を使用するにはProxyAutoDetect をFALSE に設定する必要があります。", "false", "Proxy", "bool", "true", "false", "false", "ORDINAL=1",
				"ProxyExceptions", "Proxy Exceptions", "", "", "ProxyServer 経由での接続が免除される宛先ホスト名またはIP のセミコロン区切りのリスト。", "false", "Proxy", "string", "true", "false", "false", "",
				"ProxyPassword", "Proxy Password", "", "", "ProxyServer プロキシへの認証に使われるパスワード。", "false", "Proxy", "string", "true", "false", "true", "PASSWORD ORDINAL=5",
				"ProxyPort", "Proxy Port", "80", "", "ProxyServer プロキシが起動しているTCP ポート。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=6",
				"ProxyServer", "Proxy Server", "", "", "HTTP トラフィックをルートするためのプロキシのホストネームもしくはIP アドレス。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=2",
				"ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "ProxyServer プロキシへの接続時に使用するSSL タイプ。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=7",
				"ProxyUser", "Proxy User", "", "", "ProxyServer プロキシへの認証に使われるユーザー名。", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=4",
				"PseudoColumns", "Pseudo Columns", "", "", "このプロパティは、テーブルのカラムとして疑似カラムが含まれているかどうかを示します。", "false", "", "string", "true", "false", "false", "",
				"Readonly", "Readonly", "false", "", "このプロパティを使用して、provider からGaroon へのアクセスを読み取り専用に設定できます。", "false", "", "bool", "true", "false", "false", "",
				"SSLClientCert", "SSL Client Cert", "", "", "SSL クライアント認証（2-way SSL）のためのTLS/SSL クライアント証明書ストア。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=1 MULTILINE",
				"SSLClientCertPassword", "SSL Client Cert Password", "", "", "TLS/SSL クライアント証明書のパスワード。", "false", "SSL", "string", "true", "false", "true", "CATORDINAL=4 ORDINAL=3 PASSWORD",
				"SSLClientCertSubject", "SSL Client Cert Subject", "*", "", "TLS/SSL クライアント証明書の件名。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=4",
				"SSLClientCertType", "SSL Client Cert Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "TLS/SSL クライアント証明書を格納するキーストアの種類。", "false", "SSL", "string", "true", "false", "false", "CATORDINAL=4 ORDINAL=2",
				"SSLServerCert", "SSL Server Cert", "", "", "TLS/SSL を使用して接続するときに、サーバーが受け入れ可能な証明書。", "false", "", "string", "true", "false", "false", "MULTILINE",
				"SupportEnhancedSQL", "Support Enhanced SQL", "true", "", "このプロパティは、API から直接サポートされる範囲を超えるSQL 機能の拡張は、インメモリによるクライアントサイド処理を有効にすることで可能になります。", "false", "", "bool", "true", "false", "false", "",
				"Tables", "Tables", "", "", "このプロパティは、レポートされたテーブルを使用可能なテーブルのサブセットに制限します。例えば、Tables=TableA,TableB,TableC です。", "false", "Schema", "string", "true", "false", "false", "",
				"Timeout", "Timeout", "60", "", "タイムアウトエラーがスローされ、処理をキャンセルするまでの秒数。", "false", "", "string", "true", "false", "false", "",
				"URL", "URL", "", "", "Garoon アカウントのURL。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=1",
				"UseClientSidePaging", "Use Client Side Paging", "true", "", "EvdeFen ADO.NET Provider for Garoon が新しいページングを使用するかどうか。", "false", "", "bool", "true", "false", "false", "",
				"User", "User", "", "", "現在の認証ユーザーのユーザー名。", "true", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=2",
				"Verbosity", "Verbosity", "1", "", "ログファイルに含まれる詳細の量を決定するメッセージレベル。", "false", "Logging", "string", "true", "false", "false", "",
				"Views", "Views", "", "", "レポートされたビューを使用可能なテーブルのサブセットに制限します。例えば、Views=ViewA,ViewB,ViewC です。", "false", "Schema", "string", "true", "false", "false", "",
				"AutoCache", "Auto Cache", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"CacheConnection", "Cache Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheLocation", "Cache Location", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheMetadata", "Cache Metadata", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"CacheProvider", "Cache Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheTolerance", "Cache Tolerance", "600", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"Logfile", "Logfile", "", "", "", "false", "Logging", "string", "false", "false", "false", "FILESELECTOR",
				"Offline", "Offline", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"RTK", "RTK", "", "", "", "false", "", "string", "false", "false", "false", ""
			}, ProviderSettingsEnumerator.CommonHiddenSettings());
			// The raw argument is kept, not the lowercased copy, so currentItem keeps the caller's
			// casing and is null when item was null.
			this.currentItem = item;
			// Minus twelve is exactly one record width before offset 0. A cursor that steps
			// forward one twelve-field record therefore reaches the first record's name at offset
			// 0, then 12, 24 and so on. Any stride other than twelve would misalign fields from
			// records.
			this.index = -12;
			// The flag is stored as given; nothing in this constructor reads or changes it.
			this.finished = finished;
			// Guards the ToLower call below, which would throw NullReferenceException on a null
			// item. With null, the whole selection is skipped and items is left unassigned.
			bool flag = item != null;
			if (flag)
			{
				string text = item.ToLower();
				// The position of each name is what ties it to a catalogue: index i here picks
				// array2[i] below. Reordering either array without the other would silently map
				// keys to the wrong settings.
				string[] array = new string[]
				{
					"ado",
					"cloudhub",
					"apiserver",
					"datasync",
					"arcesb"
				};
				// This array must stay the same length and in the same order as the names above.
				// The loop is bounded by the names array, so a shorter array2 would throw
				// IndexOutOfRangeException on a late match. Worked example: "datasync" sits at
				// index 3 in the names, and array2[3] is Delimiters.
				string[][] array2 = new string[][]
				{
					this.Keywords,
					this.Operators,
					this.Symbols,
					this.Delimiters,
					this.Literals
				};
				// A linear scan over the five names; the first and only equal one decides the
				// catalogue.
				for (int i = 0; i < array.Length; i++)
				{
					// string.Equals(string) is an ordinal, case-sensitive comparison. Matching
					// therefore depends entirely on the ToLower step above, and near-misses such
					// as "ado.net" or "cloud hub" are rejected.
					bool flag2 = array[i].Equals(text);
					// On a match, only items is set; index and finished have already been
					// assigned, so returning early skips nothing.
					if (flag2)
					{
						// Array assignment copies the reference, not the contents. Writes through
						// items therefore show up in the matching catalogue property, and the
						// reverse is also true.
						this.items = array2[i];
						// The five names are distinct, so at most one can match. Leaving at once
						// avoids the remaining comparisons. Falling out of the loop without a
						// match leaves items unassigned, just like a null key.
						return;
					}
				}
			}
		}
		/// <summary>
		/// Concatenates two record arrays, head first and then tail, into a new array; neither
		/// input is modified. A null argument throws NullReferenceException when its Length is
		/// read. Empty arrays are fine and simply contribute nothing. When both inputs are whole
		/// twelve-string records, as every caller here passes, the result is too, so record
		/// boundaries stay aligned at multiples of twelve.
		/// </summary>
		private static string[] Combine(string[] head, string[] tail)
		{
			// The result is sized to hold both inputs exactly, e.g. 600 + 1068 = 1668 for
			// Operators. No deduplication is done, so a name present in both head and tail would
			// appear twice.
			string[] result = new string[head.Length + tail.Length];
			// Head fills offsets 0 through head.Length − 1, keeping the hand-written settings at
			// the front of each combined catalogue.
			head.CopyTo(result, 0);
			// Tail starts right after head, e.g. at offset 600 for Operators and at 552 for
			// Literals, so the shared block always forms the catalogue's trailing records.
			tail.CopyTo(result, head.Length);
			// The returned array is new, and its contents are the same string references as the
			// inputs.
			return result;
		}
		/// <summary>
		/// Supplies 89 twelve-string records (1068 strings) appended to the Operators, Symbols,
		/// Delimiters and Literals catalogues but not to Keywords. Every record has an empty
		/// description and "false" in the sixth, ninth, tenth and eleventh fields. Defaults are
		/// empty except for a few, such as "300", "3600", "5", "All", "0" and various true or false
		/// spellings. Categories are mostly empty, apart from some Caching, Logging and OAuth
		/// entries. None of these names occurs in the hand-written heads, so combining adds no
		/// duplicates.
		/// </summary>
		private static string[] CommonHiddenSettings()
		{
			// A fresh array is built on each call, so no two catalogues share this block's array
			// instance, although Combine copies it into a new array anyway. Adding a setting here
			// adds it to all four combined catalogues at once and shifts no offsets in their
			// heads. Each addition must still be exactly twelve strings so that record alignment
			// holds.
			return new string[]
			{
				"AllowLoadLocalInfile", "Allow Load Local Infile", "", "", "", "false", "", "string", "false", "false", "false", "",
				"AllowLocalInfile", "Allow Local Infile", "", "", "", "false", "", "string", "false", "false", "false", "",
				"AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"BooleanAsBit", "Boolean As Bit", "True", "", "", "false", "", "bool", "false", "false", "false", "",
				"BooleanColumnSize", "Boolean Column Size", "", "", "", "false", "", "string", "false", "false", "false", "",
				"CacheCommandTimeout", "Cache Command Timeout", "300", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheOptions", "Cache Options", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheSchema", "Cache Schema", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheStatusConnection", "Cache Status Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheStatusProvider", "Cache Status Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CacheTransactionSize", "Cache Transaction Size", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"CallbackURL", "Callback URL", "", "", "", "false", "OAuth", "string", "false", "false", "false", "",
				"Charset", "Charset", "", "", "", "false", "", "string", "false", "false", "false", "",
				"CheckPromptMode", "Check Prompt Mode", "True", "", "", "false", "", "bool", "false", "false", "false", "",
				"Class", "Class", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ClientCulture", "Client Culture", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ConnectTimeout", "Connect Timeout", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ContentBidiFormatStr", "Content Bidi Format Str", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ConvertDatetimeToGMT", "Convert Datetime To GMT", "", "", "", "false", "", "bool", "false", "false", "false", "",
				"Culture", "Culture", "", "", "", "false", "", "string", "false", "false", "false", "",
				"Database", "Database", "", "", "", "false", "", "string", "false", "false", "false", "",
				"DateStringFormat", "Date String Format", "", "", "", "false", "", "string", "false", "false", "false", "",
				"DateTimeStringFormat", "Date Time String Format", "", "", "", "false", "", "string", "false", "false", "false", "",
				"DefaultColumnSize", "Default Column Size", "", "", "", "false", "", "string", "false", "false", "false", "",
				"DefaultDecimalPrecision", "Default Decimal Precision", "", "", "", "false", "", "string", "false", "false", "false", "",
				"DefaultDecimalScale", "Default Decimal Scale", "", "", "", "false", "", "string", "false", "false", "false", "",
				"DefaultTimestampScale", "Default Timestamp Scale", "", "", "", "false", "", "string", "false", "false", "false", "",
				"DisableTelemetry", "Disable Telemetry", "", "", "", "false", "", "string", "false", "false", "false", "",
				"Driver", "Driver", "", "", "", "false", "", "string", "false", "false", "false", "",
				"EmptyDateValue", "Empty Date Value", "", "", "", "false", "", "string", "false", "false", "false", "",
				"EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"EnableMultipeSyncs", "Enable Multipe Syncs", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"EncAlgo", "Enc Algo", "", "", "", "false", "", "string", "false", "false", "false", "",
				"EncIV", "Enc IV", "", "", "", "false", "", "string", "false", "false", "false", "",
				"EncKey", "Enc Key", "", "", "", "false", "", "string", "false", "false", "false", "",
				"EncKeyLen", "Enc Key Len", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "False", "", "", "false", "", "string", "false", "false", "false", "",
				"ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "True", "", "", "false", "", "string", "false", "false", "false", "",
				"HideConnectionStringInLog", "Hide Connection String In Log", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"IgnoreTypeErrors", "Ignore Type Errors", "", "", "", "false", "", "string", "false", "false", "false", "",
				"IgnoreTypes", "Ignore Types", "", "", "", "false", "", "string", "false", "false", "false", "",
				"IncludeSynonyms", "Include Synonyms", "", "", "", "false", "", "string", "false", "false", "false", "",
				"Jar", "Jar", "", "", "", "false", "", "string", "false", "false", "false", "",
				"JdbcDriverClassName", "Jdbc Driver Class Name", "", "", "", "false", "", "string", "false", "false", "false", "",
				"JdbcURL", "Jdbc URL", "", "", "", "false", "", "string", "false", "false", "false", "",
				"LogPrefix", "Log Prefix", "", "", "", "false", "Logging", "string", "false", "false", "false", "",
				"MaxKeyColumnSize", "Max Key Column Size", "", "", "", "false", "", "string", "false", "false", "false", "",
				"MaxPrecision", "Max Precision", "", "", "", "false", "", "string", "false", "false", "false", "",
				"MaxThreads", "Max Threads", "5", "", "", "false", "", "string", "false", "false", "false", "",
				"MetadataBidiFormatStr", "Metadata Bidi Format Str", "", "", "", "false", "", "string", "false", "false", "false", "",
				"MinimumDateTime", "Minimum Date Time", "", "", "", "false", "", "bool", "false", "false", "false", "",
				"OAuthTokenLeaseTime", "OAuth Token Lease Time", "0", "", "", "false", "", "int", "false", "false", "false", "MULTILINE",
				"OdaDriverClass", "Oda Driver Class", "", "", "", "false", "", "string", "false", "false", "false", "",
				"OdaJndiName", "Oda Jndi Name", "", "", "", "false", "", "string", "false", "false", "false", "",
				"OdaPassword", "Oda Password", "", "", "", "false", "", "string", "false", "false", "false", "",
				"OdaPropertyConfigId", "Oda Property Config Id", "", "", "", "false", "", "string", "false", "false", "false", "",
				"OdaURL", "Oda URL", "", "", "", "false", "", "string", "false", "false", "false", "",
				"OdaUser", "Oda User", "", "", "", "false", "", "string", "false", "false", "false", "",
				"OEMKey", "OEM Key", "", "", "", "false", "", "string", "false", "false", "false", "",
				"PreferredDateFormats", "Preferred Date Formats", "", "", "", "false", "", "string", "false", "false", "false", "",
				"PreloadDataLocation", "Preload Data Location", "", "", "", "false", "", "string", "false", "false", "false", "",
				"Prompt", "Prompt", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ProviderCapabilities", "Provider Capabilities", "All", "", "", "false", "", "string", "false", "false", "false", "",
				"PWD", "PWD", "", "", "", "false", "", "string", "false", "false", "false", "",
				"QueryCache", "Query Cache", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"RemarksReporting", "Remarks Reporting", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
				"ReplicateInterval", "Replicate Interval", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"ReplicateStartDate", "Replicate Start Date", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
				"ReturnCatalog", "Return Catalog", "", "", "", "false", "", "bool", "false", "false", "false", "",
				"ReturnSchema", "Return Schema", "", "", "", "false", "", "bool", "false", "false", "false", "",
				"ReturnViewsAsTables", "Return Views As Tables", "", "", "", "false", "", "string", "false", "false", "false", "",
				"SchemaCacheDuration", "Schema Cache Duration", "3600", "", "", "false", "", "string", "false", "false", "false", "",
				"SelectMethod", "Select Method", "", "", "", "false", "", "string", "false", "false", "false", "",
				"SetBigStringTryClob", "Set Big String Try Clob", "", "", "", "false", "", "bool", "false", "false", "false", "",
				"SSLCert", "SSL Cert", "", "", "", "false", "", "string", "false", "false", "false", "MULTILINE",
				"SupportAccessLinkedMode", "Support Access Linked Mode", "True", "", "", "false", "", "bool", "false", "false", "false", "",
				"SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "False", "", "", "false", "", "bool", "false", "false", "false", "",
				"SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "False", "", "", "false", "", "bool", "false", "false", "false", "",
				"ThrowsKeyNotFound", "Throws Key Not Found", "", "", "", "false", "", "bool", "false", "false", "false", "",
				"TimeStringFormat", "Time String Format", "", "", "", "false", "", "string", "false", "false", "false", "",
				"TransactionAsBatch", "Transaction As Batch", "false", "", "", "false", "", "bool", "false", "false", "false", "",
				"UID", "UID", "", "", "", "false", "", "string", "false", "false", "false", "",
				"UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "", "", "", "false", "", "string", "false", "false", "false", "",
				"Username", "Username", "", "", "", "false", "", "string", "false", "false", "false", "",
				"ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "False", "", "", "false", "", "string", "false", "false", "false", ""
			};
		}
	}
}
