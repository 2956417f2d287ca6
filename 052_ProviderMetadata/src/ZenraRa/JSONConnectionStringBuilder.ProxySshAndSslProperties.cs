/*
 * Declares part of the JSON connection-string builder: a long run of public string, bool and int
 * properties for OAuth, caching, proxy, SSH, SSL, SSO, cloud storage and schema options. Every
 * property follows one pattern. The getter returns a private backing field. The setter writes that
 * field and then calls SetValue with a key that is exactly the property's DisplayName text. The
 * component-model attributes on each property control how a property grid shows it: grouping, help
 * text, default, masking, custom editors and, for enumerated options, a candidate list paired with
 * JSONConnectionStringBuilderConverter.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ZenraRa {
    public partial class JSONConnectionStringBuilder : DbConnectionStringBuilder {
        /// <summary>
        /// DefaultValue only tells designers which value counts as the default, for reset and for
        /// showing a value as changed. It does not assign the backing field, whose starting value
        /// is set elsewhere. The Editor attribute makes the grid use FileSelector as this
        /// property's UITypeEditor instead of plain text entry.
        /// </summary>
        [DisplayName("OAuth Settings Location")]
        [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
        [DefaultValue("%APPDATA%\\EvdeFen\\JSON Data Provider\\OAuthSettings.txt")]
        [Category("OAuth")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthSettingsLocation {
            // Reads only the backing field. The getter does not look up the builder's own
            // key/value entries, so it reports whatever was last written to the field.
            get {
                return this._OAuthSettingsLocation;
            }
            set {
                // The field is written before SetValue runs. If SetValue throws, the getter
                // already returns the new value even though the SetValue call did not complete.
                this._OAuthSettingsLocation = value;
                // The key is the DisplayName text "OAuth Settings Location", not the C# name
                // OAuthSettingsLocation. Every setter in this class follows that rule, so changing
                // a DisplayName without changing its SetValue key would make the two disagree.
                SetValue("OAuth Settings Location", value);
            }
        }

        /// <summary>
        /// The description speaks of a millisecond epoch timestamp, but the property is a string,
        /// so no numeric parsing or range check happens here. Any text, numeric or not, is stored
        /// verbatim.
        /// </summary>
        [DefaultValue("")]
        [Category("OAuth")]
        [Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
        [DisplayName("OAuth Token Timestamp")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthTokenTimestamp {
            get {
                return this._OAuthTokenTimestamp;
            }
            set {
                this._OAuthTokenTimestamp = value;
                SetValue("OAuth Token Timestamp", value);
            }
        }

        /// <summary>
        /// The verifier comes from outside the builder. The setter copies it into the field and on
        /// to SetValue unchanged, with no trimming or format check.
        /// </summary>
        [DefaultValue("")]
        [Category("OAuth")]
        [DisplayName("OAuth Verifier")]
        [Description("The verifier code returned from the OAuth authorization URL.")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthVerifier {
            get {
                return this._OAuthVerifier;
            }
            set {
                this._OAuthVerifier = value;
                SetValue("OAuth Verifier", value);
            }
        }

        /// <summary>
        /// Every property in this class that carries a CandidateValue list also names
        /// JSONConnectionStringBuilderConverter as its TypeConverter. RefreshProperties.All,
        /// present on every property here, makes a property grid re-query and redraw all properties
        /// after this one changes.
        /// </summary>
        [CandidateValue("Disabled,1.0,2.0")]
        [Category("OAuth")]
        [DefaultValue("Disabled")]
        [Description("The version of OAuth being used.")]
        [DisplayName("OAuth Version")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string OAuthVersion {
            get {
                return this._OAuthVersion;
            }
            set {
                // The setter does not compare the value with the candidate list
                // "Disabled,1.0,2.0". A string such as "3.0" is stored just as readily as "2.0".
                this._OAuthVersion = value;
                SetValue("OAuth Version", value);
            }
        }

        /// <summary>
        /// A bool property with default false. SetValue receives the bool itself rather than a
        /// string, in the same way the int properties Pagesize, ProxyPort and Timeout pass their
        /// ints.
        /// </summary>
        [DefaultValue(false)]
        [Category("Caching")]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [DisplayName("Offline")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Offline {
            get {
                return this._Offline;
            }
            set {
                this._Offline = value;
                SetValue("Offline", value);
            }
        }

        /// <summary>
        /// A plain string pass-through in the Connection category. The setter neither trims nor
        /// validates the namespace.
        /// </summary>
        [DefaultValue("")]
        [Category("Connection")]
        [Description("The Oracle Cloud Object Storage namespace to use.")]
        [DisplayName("Oracle Namespace")]
        [RefreshProperties(RefreshProperties.All)]
        public string OracleNamespace {
            get {
                return this._OracleNamespace;
            }
            set {
                this._OracleNamespace = value;
                SetValue("Oracle Namespace", value);
            }
        }

        /// <summary>
        /// Other shares an empty Category name with several unrelated settings such as Pagesize,
        /// Readonly, RowScanDepth and Timeout. Its value is one free-form string that the setter
        /// passes through unparsed.
        /// </summary>
        [DefaultValue("")]
        [Category("")]
        [Description("These hidden properties are used only in specific use cases.")]
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other {
            get {
                return this._Other;
            }
            set {
                this._Other = value;
                SetValue("Other", value);
            }
        }

        /// <summary>
        /// An int whose DefaultValue is the integer literal 1000. A designer compares the
        /// attribute's value with the current value, so the literal's type must match the
        /// property's int type for 1000 to count as the default. No bounds are enforced: 0 or -5 is
        /// stored as given.
        /// </summary>
        [DefaultValue(1000)]
        [Category("")]
        [Description("The maximum number of results to return per page from JSON.")]
        [DisplayName("Pagesize")]
        [RefreshProperties(RefreshProperties.All)]
        public int Pagesize {
            get {
                return this._Pagesize;
            }
            set {
                this._Pagesize = value;
                SetValue("Pagesize", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText(true) makes a property grid mask the text it displays. It does not
        /// change the stored value, which the getter returns unmasked. ProxyPassword,
        /// SSHClientCertPassword, SSHPassword and SSLClientCertPassword carry the same attribute.
        /// </summary>
        [MyBrowsable]
        [DefaultValue("")]
        [Category("Authentication")]
        [Description("The password used to authenticate the user.")]
        [DisplayName("Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Password {
            get {
                return this._Password;
            }
            set {
                this._Password = value;
                SetValue("Password", value);
            }
        }

        /// <summary>
        /// The default is a single underscore. Because the type is string, the setter also accepts
        /// a value of several characters, or an empty one.
        /// </summary>
        [DefaultValue("_")]
        [Category("")]
        [Description("Determines the character which will be used to replace the file separator.")]
        [DisplayName("Path Separator")]
        [RefreshProperties(RefreshProperties.All)]
        public string PathSeparator {
            get {
                return this._PathSeparator;
            }
            set {
                this._PathSeparator = value;
                SetValue("Path Separator", value);
            }
        }

        /// <summary>
        /// ProjectId, OracleNamespace, Region and StorageBaseURL share the Connection category and
        /// the plain string pattern. Each is independent, and setting one does not clear or change
        /// the others.
        /// </summary>
        [DefaultValue("")]
        [Category("Connection")]
        [Description("The Id of the project where your Google Cloud Storage instance resides.")]
        [DisplayName("Project Id")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProjectId {
            get {
                return this._ProjectId;
            }
            set {
                this._ProjectId = value;
                SetValue("Project Id", value);
            }
        }

        /// <summary>
        /// The default BASIC is the first of six candidates. The value is kept in the exact case
        /// given, so "basic" is stored as lowercase text rather than being converted to "BASIC".
        /// </summary>
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [Category("Proxy")]
        [DefaultValue("BASIC")]
        [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
        [DisplayName("Proxy Auth Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string ProxyAuthScheme {
            get {
                return this._ProxyAuthScheme;
            }
            set {
                this._ProxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// Defaults to true. The description says it outranks ProxyServer, ProxyPort and the other
        /// proxy settings, but this setter applies no such precedence. It stores the flag and
        /// touches no other property.
        /// </summary>
        [DefaultValue(true)]
        [Category("Proxy")]
        [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
        [DisplayName("Proxy Auto Detect")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect {
            get {
                return this._ProxyAutoDetect;
            }
            set {
                this._ProxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
        }

        /// <summary>
        /// The semicolon-separated host list is held as a single string. The setter neither splits
        /// it nor removes empty entries, so "a;;b" is stored as written.
        /// </summary>
        [DefaultValue("")]
        [Category("Proxy")]
        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
        [DisplayName("Proxy Exceptions")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyExceptions {
            get {
                return this._ProxyExceptions;
            }
            set {
                this._ProxyExceptions = value;
                SetValue("Proxy Exceptions", value);
            }
        }

        [DefaultValue("")]
        [Category("Proxy")]
        [Description("A password to be used to authenticate to the ProxyServer proxy.")]
        [DisplayName("Proxy Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPassword {
            get {
                return this._ProxyPassword;
            }
            set {
                this._ProxyPassword = value;
                SetValue("Proxy Password", value);
            }
        }

        /// <summary>
        /// Default 80. The setter has no range check, so values outside the TCP port range 0–65535,
        /// such as 70000 or -1, reach the field and SetValue unchanged.
        /// </summary>
        [DefaultValue(80)]
        [Category("Proxy")]
        [Description("The TCP port the ProxyServer proxy is running on.")]
        [DisplayName("Proxy Port")]
        [RefreshProperties(RefreshProperties.All)]
        public int ProxyPort {
            get {
                return this._ProxyPort;
            }
            set {
                this._ProxyPort = value;
                SetValue("Proxy Port", value);
            }
        }

        /// <summary>
        /// Hostname or IP text is stored as given. Nothing here resolves or parses it, and
        /// ProxyPort is kept separately rather than as part of this value.
        /// </summary>
        [DefaultValue("")]
        [Category("Proxy")]
        [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyServer {
            get {
                return this._ProxyServer;
            }
            set {
                this._ProxyServer = value;
                SetValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// Four candidates with default AUTO. As with the other enumerated settings, the candidate
        /// list and converter shape what a property grid offers, while the setter itself accepts
        /// any string.
        /// </summary>
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [Category("Proxy")]
        [DefaultValue("AUTO")]
        [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
        [DisplayName("Proxy SSL Type")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string ProxySSLType {
            get {
                return this._ProxySSLType;
            }
            set {
                this._ProxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
        }

        [DefaultValue("")]
        [Category("Proxy")]
        [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
        [DisplayName("Proxy User")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser {
            get {
                return this._ProxyUser;
            }
            set {
                this._ProxyUser = value;
                SetValue("Proxy User", value);
            }
        }

        /// <summary>
        /// Although the description reads like a yes/no option, the property is a string with an
        /// empty default. Whatever text is assigned is passed to SetValue as is.
        /// </summary>
        [DefaultValue("")]
        [Category("")]
        [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
        [DisplayName("Pseudo Columns")]
        [RefreshProperties(RefreshProperties.All)]
        public string PseudoColumns {
            get {
                return this._PseudoColumns;
            }
            set {
                this._PseudoColumns = value;
                SetValue("Pseudo Columns", value);
            }
        }

        /// <summary>
        /// The attributes are in a different order from the other enumerated properties, with
        /// Category first and CandidateValue later. Attribute order has no effect on how the
        /// property is described. The three candidates are None, Parent and Full, with None as the
        /// default.
        /// </summary>
        [Category("Schema")]
        [DefaultValue("None")]
        [Description("Controls whether the provider will use relative column names.")]
        [DisplayName("Qualify Columns")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("None,Parent,Full")]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string QualifyColumns {
            get {
                return this._QualifyColumns;
            }
            set {
                this._QualifyColumns = value;
                SetValue("Qualify Columns", value);
            }
        }

        /// <summary>
        /// A bool with default false, grouped under the empty Category. Setting it only records the
        /// flag; this class does not switch any other property in response.
        /// </summary>
        [DefaultValue(false)]
        [Category("")]
        [Description("You can use this property to enforce read-only access to JSON from the provider.")]
        [DisplayName("Readonly")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly {
            get {
                return this._Readonly;
            }
            set {
                this._Readonly = value;
                SetValue("Readonly", value);
            }
        }

        [DefaultValue("")]
        [Category("Connection")]
        [Description("The hosting region for your S3-like Web Services.")]
        [DisplayName("Region")]
        [RefreshProperties(RefreshProperties.All)]
        public string Region {
            get {
                return this._Region;
            }
            set {
                this._Region = value;
                SetValue("Region", value);
            }
        }

        /// <summary>
        /// Stored as a string with the string default "100", unlike the int-typed Pagesize and
        /// Timeout. Text such as "abc" is therefore accepted, and the setter performs no conversion
        /// to a number.
        /// </summary>
        [DefaultValue("100")]
        [Category("")]
        [Description("The number of rows to scan when dynamically determining columns for the table.")]
        [DisplayName("Row Scan Depth")]
        [RefreshProperties(RefreshProperties.All)]
        public string RowScanDepth {
            get {
                return this._RowScanDepth;
            }
            set {
                this._RowScanDepth = value;
                SetValue("Row Scan Depth", value);
            }
        }

        /// <summary>
        /// A plain pass-through: the DisplayName and the SetValue key are both exactly "RTK".
        /// </summary>
        [DefaultValue("")]
        [Category("")]
        [Description("The runtime key used for licensing.")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        public string RTK {
            get {
                return this._RTK;
            }
            set {
                this._RTK = value;
                SetValue("RTK", value);
            }
        }

        /// <summary>
        /// The scope text is stored as one string. Space- or comma-separated scope lists are not
        /// split here.
        /// </summary>
        [DefaultValue("")]
        [Category("OAuth")]
        [Description("Specify scope to obtain the initial access and refresh token.")]
        [DisplayName("Scope")]
        [RefreshProperties(RefreshProperties.All)]
        public string Scope {
            get {
                return this._Scope;
            }
            set {
                this._Scope = value;
                SetValue("Scope", value);
            }
        }

        /// <summary>
        /// In the Authentication category with an empty default. The setter copies the value into
        /// the field and on to SetValue without change.
        /// </summary>
        [DefaultValue("")]
        [Category("Authentication")]
        [Description("Your  account secret key. This value is accessible from your security credentials page.")]
        [DisplayName("Secret Key")]
        [RefreshProperties(RefreshProperties.All)]
        public string SecretKey {
            get {
                return this._SecretKey;
            }
            set {
                this._SecretKey = value;
                SetValue("Secret Key", value);
            }
        }

        /// <summary>
        /// The default OFF is the first of two candidates. The other candidate contains a hyphen
        /// and spaces, and the setter stores whichever string it receives, inside the list or not.
        /// </summary>
        [CandidateValue("OFF,S3-Managed Keys")]
        [Category("AWS Authentication")]
        [DefaultValue("OFF")]
        [Description("When activated, file uploads into Amazon S3 buckets will be server-side encrypted.")]
        [DisplayName("Server Side Encryption")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string ServerSideEncryption {
            get {
                return this._ServerSideEncryption;
            }
            set {
                this._ServerSideEncryption = value;
                SetValue("Server Side Encryption", value);
            }
        }

        /// <summary>
        /// The DisplayName splits the word as "Share Point Edition", and the SetValue key copies
        /// that spacing exactly. The key is therefore "Share Point Edition", not "SharePoint
        /// Edition" or the property name.
        /// </summary>
        [MyBrowsable]
        [Category("Authentication")]
        [CandidateValue("SharePointOnline,SharePointOnPremise")]
        [DefaultValue("SharePointOnline")]
        [Description("The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.")]
        [DisplayName("Share Point Edition")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string SharePointEdition {
            get {
                return this._SharePointEdition;
            }
            set {
                this._SharePointEdition = value;
                SetValue("Share Point Edition", value);
            }
        }

        /// <summary>
        /// A byte threshold kept as a string with an empty default. For example, 5 MiB would be
        /// written as "5242880" (5 × 1024 × 1024) and kept as text; the setter does no numeric
        /// check.
        /// </summary>
        [DefaultValue("")]
        [Category("Connection")]
        [Description("This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.")]
        [DisplayName("Simple Upload Limit")]
        [RefreshProperties(RefreshProperties.All)]
        public string SimpleUploadLimit {
            get {
                return this._SimpleUploadLimit;
            }
            set {
                this._SimpleUploadLimit = value;
                SetValue("Simple Upload Limit", value);
            }
        }

        /// <summary>
        /// Three candidates (None, Password, Public_Key) with default Password. Their spelling,
        /// including the underscore and mixed case in Public_Key, is taken exactly from the
        /// candidate string.
        /// </summary>
        [CandidateValue("None,Password,Public_Key")]
        [Category("SSH")]
        [DefaultValue("Password")]
        [Description("The authentication method to be used to log on to an SFTP server.")]
        [DisplayName("SSH Auth Mode")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string SSHAuthMode {
            get {
                return this._SSHAuthMode;
            }
            set {
                this._SSHAuthMode = value;
                SetValue("SSH Auth Mode", value);
            }
        }

        /// <summary>
        /// MultilineStringEditor, from System.ComponentModel.Design, gives the grid a multi-line
        /// text box, so key material that spans several lines can be pasted and edited in place.
        /// SSLClientCert and SSLServerCert use the same editor.
        /// </summary>
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
        [Category("SSH")]
        [Description("A private key to be used for authenticating the user.")]
        [DisplayName("SSH Client Cert")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSHClientCert {
            get {
                return this._SSHClientCert;
            }
            set {
                this._SSHClientCert = value;
                SetValue("SSH Client Cert", value);
            }
        }

        /// <summary>
        /// Masked in the grid like the other password properties. The stored value is plain text in
        /// the field.
        /// </summary>
        [DefaultValue("")]
        [Category("SSH")]
        [Description("The password of the SSHClientCert key if it has one.")]
        [DisplayName("SSH Client Cert Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string SSHClientCertPassword {
            get {
                return this._SSHClientCertPassword;
            }
            set {
                this._SSHClientCertPassword = value;
                SetValue("SSH Client Cert Password", value);
            }
        }

        /// <summary>
        /// The default is a single asterisk, the same default as SSLClientCertSubject. The setter
        /// stores the subject text as given.
        /// </summary>
        [DefaultValue("*")]
        [Category("SSH")]
        [Description("The subject of the SSH client certificate.")]
        [DisplayName("SSH Client Cert Subject")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSHClientCertSubject {
            get {
                return this._SSHClientCertSubject;
            }
            set {
                this._SSHClientCertSubject = value;
                SetValue("SSH Client Cert Subject", value);
            }
        }

        /// <summary>
        /// Twelve candidates with default PEMKEY_FILE. The list overlaps SSLClientCertType but is
        /// not identical: it has PPKBLOB, and it lacks the PUBLIC_KEY, SSHPUBLIC_KEY and P7BFILE
        /// entries.
        /// </summary>
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
        [Category("SSH")]
        [DefaultValue("PEMKEY_FILE")]
        [Description("The type of SSHClientCert private key.")]
        [DisplayName("SSH Client Cert Type")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string SSHClientCertType {
            get {
                return this._SSHClientCertType;
            }
            set {
                this._SSHClientCertType = value;
                SetValue("SSH Client Cert Type", value);
            }
        }

        /// <summary>
        /// Stored unmasked in the field and passed unchanged to SetValue. Only the grid display is
        /// masked.
        /// </summary>
        [DefaultValue("")]
        [Category("SSH")]
        [Description("The SSH password.")]
        [DisplayName("SSH Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string SSHPassword {
            get {
                return this._SSHPassword;
            }
            set {
                this._SSHPassword = value;
                SetValue("SSH Password", value);
            }
        }

        /// <summary>
        /// Plain user-name text with an empty default. It is kept apart from ProxyUser and from the
        /// Password property.
        /// </summary>
        [DefaultValue("")]
        [Category("SSH")]
        [Description("The SSH user.")]
        [DisplayName("SSH User")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSHUser {
            get {
                return this._SSHUser;
            }
            set {
                this._SSHUser = value;
                SetValue("SSH User", value);
            }
        }

        /// <summary>
        /// In the SSL category, with the multi-line editor so that certificate text spanning lines
        /// can be entered. The paired password and subject properties follow it.
        /// </summary>
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
        [Category("SSL")]
        [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
        [DisplayName("SSL Client Cert")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLClientCert {
            get {
                return this._SSLClientCert;
            }
            set {
                this._SSLClientCert = value;
                SetValue("SSL Client Cert", value);
            }
        }

        /// <summary>
        /// Masked in the grid. The getter returns the stored text unchanged.
        /// </summary>
        [DefaultValue("")]
        [Category("SSL")]
        [Description("The password for the TLS/SSL client certificate.")]
        [DisplayName("SSL Client Cert Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLClientCertPassword {
            get {
                return this._SSLClientCertPassword;
            }
            set {
                this._SSLClientCertPassword = value;
                SetValue("SSL Client Cert Password", value);
            }
        }

        /// <summary>
        /// The default asterisk matches SSHClientCertSubject. The two properties are independent,
        /// and changing one leaves the other as it was.
        /// </summary>
        [DefaultValue("*")]
        [Category("SSL")]
        [Description("The subject of the TLS/SSL client certificate.")]
        [DisplayName("SSL Client Cert Subject")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLClientCertSubject {
            get {
                return this._SSLClientCertSubject;
            }
            set {
                this._SSLClientCertSubject = value;
                SetValue("SSL Client Cert Subject", value);
            }
        }

        /// <summary>
        /// Sixteen candidates with default USER, the first entry. This list includes the
        /// PUBLIC_KEY, SSHPUBLIC_KEY and P7BFILE types, and it has PPKFILE but no PPKBLOB.
        /// </summary>
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
        [Category("SSL")]
        [DefaultValue("USER")]
        [Description("The type of key store containing the TLS/SSL client certificate.")]
        [DisplayName("SSL Client Cert Type")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string SSLClientCertType {
            get {
                return this._SSLClientCertType;
            }
            set {
                this._SSLClientCertType = value;
                SetValue("SSL Client Cert Type", value);
            }
        }

        /// <summary>
        /// Four candidates with default AUTOMATIC. It sits in the SSL category while its
        /// description refers to FTP or FTPS servers; the setter treats it like every other string.
        /// </summary>
        [Category("SSL")]
        [CandidateValue("AUTOMATIC,NONE,IMPLICIT,EXPLICIT")]
        [DefaultValue("AUTOMATIC")]
        [Description("The authentication mechanism to be used when connecting to the FTP or FTPS server.")]
        [DisplayName("SSL Mode")]
        [MyBrowsable]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string SSLMode {
            get {
                return this._SSLMode;
            }
            set {
                this._SSLMode = value;
                SetValue("SSL Mode", value);
            }
        }

        /// <summary>
        /// Uses the multi-line editor, so a certificate pasted with line breaks is kept intact in
        /// the stored string.
        /// </summary>
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [Category("SSL")]
        [DefaultValue("")]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [DisplayName("SSL Server Cert")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSLServerCert {
            get {
                return this._SSLServerCert;
            }
            set {
                this._SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }

        /// <summary>
        /// The login URL is stored as plain text. Nothing here checks that it parses as a URI.
        /// </summary>
        [Category("SSO")]
        [DefaultValue("")]
        [Description("The identity provider's login URL.")]
        [DisplayName("SSO Login URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSOLoginURL {
            get {
                return this._SSOLoginURL;
            }
            set {
                this._SSOLoginURL = value;
                SetValue("SSO Login URL", value);
            }
        }

        /// <summary>
        /// A semicolon-separated list held as one string, like ProxyExceptions. The setter does not
        /// split it into separate name/value pairs.
        /// </summary>
        [Category("SSO")]
        [DefaultValue("")]
        [Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
        [DisplayName("SSO Properties")]
        [RefreshProperties(RefreshProperties.All)]
        public string SSOProperties {
            get {
                return this._SSOProperties;
            }
            set {
                this._SSOProperties = value;
                SetValue("SSO Properties", value);
            }
        }

        /// <summary>
        /// Base URL text is stored unchanged. The setter does not add or remove a trailing slash.
        /// </summary>
        [DefaultValue("")]
        [Category("Connection")]
        [Description("The URL of a cloud storage service provider.")]
        [DisplayName("Storage Base URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string StorageBaseURL {
            get {
                return this._StorageBaseURL;
            }
            set {
                this._StorageBaseURL = value;
                SetValue("Storage Base URL", value);
            }
        }

        /// <summary>
        /// The comma-separated table list is stored as one string. The setter does not split or
        /// trim it, so "TableA, TableB" keeps its space.
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
        [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        public string Tables {
            get {
                return this._Tables;
            }
            set {
                this._Tables = value;
                SetValue("Tables", value);
            }
        }

        /// <summary>
        /// An int measured in seconds with default 60. The setter enforces no range, so 0 or a
        /// negative number is stored as given.
        /// </summary>
        [DefaultValue(60)]
        [Category("")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public int Timeout {
            get {
                return this._Timeout;
            }
            set {
                this._Timeout = value;
                SetValue("Timeout", value);
            }
        }

        /// <summary>
        /// Two candidates with default RowScan. RowScanDepth is a separate property, and setting
        /// this one does not change it.
        /// </summary>
        [CandidateValue("None,RowScan")]
        [Category("")]
        [DefaultValue("RowScan")]
        [Description("Determines how to determine the data types of columns.")]
        [DisplayName("Type Detection Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
        public string TypeDetectionScheme {
            get {
                return this._TypeDetectionScheme;
            }
            set {
                this._TypeDetectionScheme = value;
                SetValue("Type Detection Scheme", value);
            }
        }

        /// <summary>
        /// Like OAuthSettingsLocation, this property uses FileSelector as its editor. The chosen
        /// path or URI text is stored verbatim through the same field-then-SetValue pattern.
        /// </summary>
        [DefaultValue("")]
        [Category("Connection")]
        [Description("The Uniform Resource Identifier (URI) for the JSON resource location.")]
        [DisplayName("URI")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public string URI {
            get {
                return this._URI;
            }
            // The field is written first and the keyed value second, in the same order as every
            // other setter here.
            set {
                this._URI = value;
                SetValue("URI", value);
            }
        }
    }
}
