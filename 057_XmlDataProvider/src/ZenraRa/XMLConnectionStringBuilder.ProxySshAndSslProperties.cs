/*
 * Exposes the XML provider's connection settings as typed properties on a connection-string
 * builder, so that a designer such as a property grid can edit them. Every property uses the same
 * pattern. The setter first stores the value in a private backing field and then calls SetValue
 * with a key spelled exactly like the property's DisplayName. The getter returns only that backing
 * field. Component-model attributes supply the grid label, help text, grouping, default marker,
 * masking and editors, and properties with a CandidateValue list also name
 * XMLConnectionStringBuilderConverter as their type converter. No setter here checks its input
 * against a range or a list of choices.
 */
namespace ZenraRa
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data.Common;
    using System.Drawing.Design;

    public partial class XMLConnectionStringBuilder : DbConnectionStringBuilder 
    {
        /// <summary>
        /// The key passed to SetValue matches the DisplayName text character for character, spaces
        /// included, and so does every key below. Renaming one without the other makes the grid
        /// label and the stored key differ.
        /// </summary>
        [DisplayName("OAuth Verifier")]
        [Description("The verifier code returned from the OAuth authorization URL.")]
        [Category("OAuth")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]

        public string OAuthVerifier
        {
            get
            {
                // The getter reads only _OAuthVerifier and does not read the value back from the
                // builder's entries. Every getter in this part works the same way.
                return this._OAuthVerifier;
            }
            set
            { 
                // The field is written before SetValue runs. If SetValue throws, the getter
                // already returns the new value. Every setter below uses this order.
                this._OAuthVerifier = value;
                SetValue("OAuth Verifier", value);
            }
        }

        /// <summary>
        /// The default "Disabled" is the first entry in the comma-separated CandidateValue list.
        /// The setter itself stores any string, not only "Disabled", "1.0" or "2.0".
        /// </summary>
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("Disabled,1.0,2.0")]
        [Description("The version of OAuth being used.")]
        [DisplayName("OAuth Version")]
        [Category("OAuth")]
        [DefaultValue("Disabled")]

        public string OAuthVersion
        {
            get
            {
                return this._OAuthVersion;
            }
            set
            { 
                this._OAuthVersion = value;
                SetValue("OAuth Version", value);
            }
        }

         /// <summary>
         /// A bool setting hands the bool itself to SetValue. DefaultValue(false) only tells a
         /// designer that false is the default, which affects bold display and reset. The attribute
         /// does not set the starting value of _Offline.
         /// </summary>
         [Description("Use offline mode to get the data from the cache instead of the live source.")]
         [Category("Caching")]
         [DefaultValue(false)]
         [DisplayName("Offline")]
         [RefreshProperties(RefreshProperties.All)]


        public bool Offline
        {
            get
            {
                return this._Offline;
            }
            set
            { 
                this._Offline = value;
                SetValue("Offline", value);
            }
        }

        /// <summary>
        /// The empty-string default means an unset namespace matches the designer default and is
        /// not shown as changed.
        /// </summary>
        [DisplayName("Oracle Namespace")]
        [Category("Connection")]
        [Description("The Oracle Cloud Object Storage namespace to use.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]


        public string OracleNamespace
        {
            get
            {
                return this._OracleNamespace;
            }
            set
            { 
                this._OracleNamespace = value;
                SetValue("Oracle Namespace", value);
            }
        }

        /// <summary>
        /// Category is empty here. It is also empty for Pagesize, Path Separator, Pseudo Columns,
        /// Readonly, Row Scan Depth, RTK, Timeout, Type Detection Scheme and URI Separator. The
        /// value is kept as one string, and nothing in this setter splits or parses it.
        /// </summary>
        [Category("")]
        [Description("These hidden properties are used only in specific use cases.")]
        [DisplayName("Other")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]

        public string Other
        {
            get
            {
                return this._Other;
            }
            set
            { 
                this._Other = value;
                SetValue("Other", value);
            }
        }

         /// <summary>
         /// The property is typed int, and DefaultValue(1000) is an int literal, so a designer
         /// comparing 1000 with the current value compares like types. Zero or negative page sizes
         /// are stored unchanged.
         /// </summary>
         [DisplayName("Pagesize")]
         [Description("The maximum number of results to return per page from XML.")]
         [Category("")]
         [DefaultValue(1000)]
         [RefreshProperties(RefreshProperties.All)]

        public int Pagesize
        {
            get
            {
                return this._Pagesize;
            }
            set
            { 
                this._Pagesize = value;
                SetValue("Pagesize", value);
            }
        }

         /// <summary>
         /// PasswordPropertyText(true) makes a property grid mask the value on screen. The backing
         /// field and the value passed to SetValue still hold the text as given. Password, Share
         /// Point Edition, SSL Mode and User are the properties in this part marked MyBrowsable.
         /// </summary>
         [MyBrowsable]
         [DisplayName("Password")]
         [RefreshProperties(RefreshProperties.All)]
         [PasswordPropertyText(true)]
         [Description("The password used to authenticate the user.")]
         [Category("Authentication")]
         [DefaultValue("")]

        public string Password
        {
            get
            {
                return this._Password;
            }
            set
            { 
                this._Password = value;
                SetValue("Password", value);
            }
        }

        /// <summary>
        /// The default is a single underscore. The setter accepts an empty string or a
        /// multi-character string exactly as given.
        /// </summary>
        [Description("Determines the character which will be used to replace the file separator.")]
        [Category("")]
        [DefaultValue("_")]
        [DisplayName("Path Separator")]
        [RefreshProperties(RefreshProperties.All)]


        public string PathSeparator
        {
            get
            {
                return this._PathSeparator;
            }
            set
            { 
                this._PathSeparator = value;
                SetValue("Path Separator", value);
            }
        }

         /// <summary>
         /// Grouped under Connection together with Oracle Namespace, Region, Simple Upload Limit,
         /// Storage Base URL and URI.
         /// </summary>
         [DisplayName("Project Id")]
         [Category("Connection")]
         [Description("The Id of the project where your Google Cloud Storage instance resides.")]
         [DefaultValue("")]
         [RefreshProperties(RefreshProperties.All)]

        public string ProjectId
        {
            get
            {
                return this._ProjectId;
            }
            set
            { 
                this._ProjectId = value;
                SetValue("Project Id", value);
            }
        }

        /// <summary>
        /// The default "BASIC" is the first of six candidates. The value keeps the caller's casing,
        /// so "basic" and "BASIC" reach SetValue as different strings.
        /// </summary>
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
        [Category("Proxy")]
        [DefaultValue("BASIC")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Auth Scheme")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]


        public string ProxyAuthScheme
        {
            get
            {
                return this._ProxyAuthScheme;
            }
            set
            { 
                this._ProxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
        }

         /// <summary>
         /// Defaults to true, and the attribute marks true, not false, as the unchanged state.
         /// Changing this flag does not clear or alter Proxy Server, Port, User or Password. The
         /// setter only stores the bool.
         /// </summary>
         [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
         [DisplayName("Proxy Auto Detect")]
         [Category("Proxy")]
         [DefaultValue(true)]
         [RefreshProperties(RefreshProperties.All)]
    
        public bool ProxyAutoDetect
        {
            get
            {
                return this._ProxyAutoDetect;
            }
            set
            { 
                this._ProxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
        }

        /// <summary>
        /// The list is kept as one string. For example, "hostA;hostB" is stored and passed to
        /// SetValue without being split on the semicolon.
        /// </summary>
        [DisplayName("Proxy Exceptions")]
        [Category("Proxy")]
        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]


        public string ProxyExceptions
        {
            get
            {
                return this._ProxyExceptions;
            }
            set
            { 
                this._ProxyExceptions = value;
                SetValue("Proxy Exceptions", value);
            }
        }

         /// <summary>
         /// Masked in a property grid by PasswordPropertyText, like Password. The setter stores the
         /// plain string.
         /// </summary>
         [Description("A password to be used to authenticate to the ProxyServer proxy.")]
         [PasswordPropertyText(true)]
         [DisplayName("Proxy Password")]
         [Category("Proxy")]
         [DefaultValue("")]
         [RefreshProperties(RefreshProperties.All)]


        public string ProxyPassword
        {
            get
            {
                return this._ProxyPassword;
            }
            set
            { 
                this._ProxyPassword = value;
                SetValue("Proxy Password", value);
            }
        }

         /// <summary>
         /// DefaultValue(80) is an int to match the property type. The setter accepts numbers
         /// outside the TCP port range 0 to 65535, such as -1 or 70000, without complaint.
         /// </summary>
         [Description("The TCP port the ProxyServer proxy is running on.")]
         [DisplayName("Proxy Port")]
         [Category("Proxy")]
         [DefaultValue(80)]
         [RefreshProperties(RefreshProperties.All)]

        public int ProxyPort
        {
            get
            {
                return this._ProxyPort;
            }
            set
            { 
                this._ProxyPort = value;
                SetValue("Proxy Port", value);
            }
        }

        /// <summary>
        /// An empty default means no proxy host is set. The string is stored as given, with no
        /// trimming.
        /// </summary>
        [DisplayName("Proxy Server")]
        [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
        [Category("Proxy")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]


        public string ProxyServer
        {
            get
            {
                return this._ProxyServer;
            }
            set
            { 
                this._ProxyServer = value;
                SetValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// The default "AUTO" heads the four-entry candidate list. As with every CandidateValue
        /// property here, a value outside the list is still stored by the setter.
        /// </summary>
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
        [DisplayName("Proxy SSL Type")]
        [Category("Proxy")]
        [DefaultValue("AUTO")]
        [RefreshProperties(RefreshProperties.All)]


        public string ProxySSLType
        {
            get
            {
                return this._ProxySSLType;
            }
            set
            { 
                this._ProxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
        }

        /// <summary>
        /// Sits in the Proxy category with Proxy Password. Both default to the empty string.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("Proxy User")]
        [Category("Proxy")]
        [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
        [RefreshProperties(RefreshProperties.All)]


        public string ProxyUser
        {
            get
            {
                return this._ProxyUser;
            }
            set
            { 
                this._ProxyUser = value;
                SetValue("Proxy User", value);
            }
        }

         /// <summary>
         /// A string with an empty default. The setter does not interpret the format of the value.
         /// </summary>
         [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
         [DisplayName("Pseudo Columns")]
         [Category("")]
         [DefaultValue("")]
         [RefreshProperties(RefreshProperties.All)]

        public string PseudoColumns
        {
            get
            {
                return this._PseudoColumns;
            }
            set
            { 
                this._PseudoColumns = value;
                SetValue("Pseudo Columns", value);
            }
        }

        /// <summary>
        /// Defaults to true, while the other two bool settings with a false default, Offline and
        /// Readonly, are in categories other than Schema.
        /// </summary>
        [Description("Set PushAttributes to true to push any identified attributes as columns.")]
        [Category("Schema")]
        [DefaultValue(true)]
        [DisplayName("Push Attributes")]
        [RefreshProperties(RefreshProperties.All)]


        public bool PushAttributes
        {
            get
            {
                return this._PushAttributes;
            }
            set
            { 
                this._PushAttributes = value;
                SetValue("Push Attributes", value);
            }
        }

         /// <summary>
         /// The default "None" is the first of three candidates: None, Parent and Full.
         /// </summary>
         [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
         [CandidateValue("None,Parent,Full")]
         [Description("Controls whether the provider will use relative column names.")]
         [DisplayName("Qualify Columns")]
         [Category("Schema")]
         [DefaultValue("None")]
         [RefreshProperties(RefreshProperties.All)]

        public string QualifyColumns
        {
            get
            {
                return this._QualifyColumns;
            }
            set
            { 
                this._QualifyColumns = value;
                SetValue("Qualify Columns", value);
            }
        }

        /// <summary>
        /// The setter only records the flag. Nothing in this part blocks any other setter while
        /// Readonly is true.
        /// </summary>
        [Description("You can use this property to enforce read-only access to XML from the provider.")]
        [Category("")]
         [DefaultValue(false)]
         [DisplayName("Readonly")]
         [RefreshProperties(RefreshProperties.All)]

        public bool Readonly
        {
            get
            {
                return this._Readonly;
            }
            set
            { 
                this._Readonly = value;
                SetValue("Readonly", value);
            }
        }

        /// <summary>
        /// An empty default. Any region text, including an empty string, is stored unchanged.
        /// </summary>
        [DisplayName("Region")]
        [Category("Connection")]
        [Description("The hosting region for your S3-like Web Services.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]


        public string Region
        {
            get
            {
                return this._Region;
            }
            set
            { 
                this._Region = value;
                SetValue("Region", value);
            }
        }

        /// <summary>
        /// This property holds a number as text. DefaultValue is the string "100", not an int,
        /// which matches the string property type. A value like "50" stays text, and "abc" or ""
        /// are stored just as readily, because nothing here parses it.
        /// </summary>
        [Description("The number of rows to scan when dynamically determining columns for the table.")]
        [DefaultValue("100")]
        [DisplayName("Row Scan Depth")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]


        public string RowScanDepth
        {
            get
            {
                return this._RowScanDepth;
            }
            set
            { 
                this._RowScanDepth = value;
                SetValue("Row Scan Depth", value);
            }
        }

        /// <summary>
        /// Stored exactly as given, with an empty default.
        /// </summary>
        [Description("The runtime key used for licensing.")]
        [Category("")]
        [DefaultValue("")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]

        public string RTK
        {
            get
            {
                return this._RTK;
            }
            set
            { 
                this._RTK = value;
                SetValue("RTK", value);
            }
        }

        /// <summary>
        /// A free-form string kept whole. Whatever separators a caller uses between scopes pass
        /// through to SetValue unchanged.
        /// </summary>
        [Description("Specify scope to obtain the initial access and refresh token.")]
        [DisplayName("Scope")]
        [DefaultValue("")]
        [Category("OAuth")]
        [RefreshProperties(RefreshProperties.All)]


        public string Scope
        {
            get
            {
                return this._Scope;
            }
            set
            { 
                this._Scope = value;
                SetValue("Scope", value);
            }
        }

        /// <summary>
        /// This property has no PasswordPropertyText attribute, unlike Password, Proxy Password and
        /// the certificate passwords, so a property grid shows its text as typed.
        /// </summary>
        [DisplayName("Secret Key")]
        [Category("Authentication")]
        [Description("Your  account secret key. This value is accessible from your security credentials page.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]


        public string SecretKey
        {
            get
            {
                return this._SecretKey;
            }
            set
            { 
                this._SecretKey = value;
                SetValue("Secret Key", value);
            }
        }

         /// <summary>
         /// The two-entry candidate list has a second entry that contains a space and a hyphen.
         /// DefaultValue "OFF" is the first entry.
         /// </summary>
         [DisplayName("Server Side Encryption")]
         [Description("When activated, file uploads into Amazon S3 buckets will be server-side encrypted.")]
         [CandidateValue("OFF,S3-Managed Keys")]
         [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
         [Category("AWS Authentication")]
         [DefaultValue("OFF")]
         [RefreshProperties(RefreshProperties.All)]

        public string ServerSideEncryption
        {
            get
            {
                return this._ServerSideEncryption;
            }
            set
            { 
                this._ServerSideEncryption = value;
                SetValue("Server Side Encryption", value);
            }
        }

        /// <summary>
        /// The default "SharePointOnline" is the first of the two candidates. The property carries
        /// both MyBrowsable and a type converter.
        /// </summary>
        [DisplayName("Share Point Edition")]
        [CandidateValue("SharePointOnline,SharePointOnPremise")]
        [Description("The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.")]
        [MyBrowsable]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        [Category("Authentication")]
        [DefaultValue("SharePointOnline")]


        public string SharePointEdition
        {
            get
            {
                return this._SharePointEdition;
            }
            set
            { 
                this._SharePointEdition = value;
                SetValue("Share Point Edition", value);
            }
        }

        /// <summary>
        /// A byte threshold held as a string with an empty default. For example, "5242880" stays
        /// text, and no numeric check happens in this setter.
        /// </summary>
        [DisplayName("Simple Upload Limit")]
        [Category("Connection")]
        [DefaultValue("")]
        [Description("This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.")]
        [RefreshProperties(RefreshProperties.All)]


        public string SimpleUploadLimit
        {
            get
            {
                return this._SimpleUploadLimit;
            }
            set
            { 
                this._SimpleUploadLimit = value;
                SetValue("Simple Upload Limit", value);
            }
        }

         /// <summary>
         /// The default "Password" is the middle one of three candidates, not the first, so a
         /// designer marks None and Public_Key as changed values.
         /// </summary>
         [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
         [CandidateValue("None,Password,Public_Key")]
         [Description("The authentication method to be used to log on to an SFTP server.")]
         [Category("SSH")]
         [DefaultValue("Password")]
         [RefreshProperties(RefreshProperties.All)]
         [DisplayName("SSH Auth Mode")]

        public string SSHAuthMode
        {
            get
            {
                return this._SSHAuthMode;
            }
            set
            { 
                this._SSHAuthMode = value;
                SetValue("SSH Auth Mode", value);
            }
        }

        /// <summary>
        /// MultilineStringEditor lets a designer edit the value in a multi-line box, so key text
        /// that contains line breaks can be pasted in. The setter keeps those breaks.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("SSH Client Cert")]
        [DefaultValue("")]
        [Description("A private key to be used for authenticating the user.")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [Category("SSH")]

        public string SSHClientCert
        {
            get
            {
                return this._SSHClientCert;
            }
            set
            { 
                this._SSHClientCert = value;
                SetValue("SSH Client Cert", value);
            }
        }

        /// <summary>
        /// Masked in a property grid. An empty value is stored like any other string.
        /// </summary>
        [Description("The password of the SSHClientCert key if it has one.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [Category("SSH")]
        [DisplayName("SSH Client Cert Password")]
        public string SSHClientCertPassword
        {
            get
            {
                return this._SSHClientCertPassword;
            }
            set
            { 
                this._SSHClientCertPassword = value;
                SetValue("SSH Client Cert Password", value);
            }
        }

        /// <summary>
        /// The default is "*" rather than empty, so clearing the value to "" counts as a change
        /// from the default.
        /// </summary>
        [DisplayName("SSH Client Cert Subject")]
        [Category("SSH")]
        [Description("The subject of the SSH client certificate.")]
        [DefaultValue("*")]
        [RefreshProperties(RefreshProperties.All)]


        public string SSHClientCertSubject
        {
            get
            {
                return this._SSHClientCertSubject;
            }
            set
            { 
                this._SSHClientCertSubject = value;
                SetValue("SSH Client Cert Subject", value);
            }
        }

        /// <summary>
        /// There are twelve candidates, and the default PEMKEY_FILE is the seventh. This list has
        /// PPKBLOB but has none of the PUBLIC_KEY, SSHPUBLIC_KEY or P7BFILE entries that the SSL
        /// Client Cert Type list offers.
        /// </summary>
        [DisplayName("SSH Client Cert Type")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
        [Description("The type of SSHClientCert private key.")]
        [Category("SSH")]
        [DefaultValue("PEMKEY_FILE")]
        [RefreshProperties(RefreshProperties.All)]


        public string SSHClientCertType
        {
            get
            {
                return this._SSHClientCertType;
            }
            set
            { 
                this._SSHClientCertType = value;
                SetValue("SSH Client Cert Type", value);
            }
        }

        /// <summary>
        /// Masked like the other password properties. It is separate from Password, Proxy Password
        /// and the certificate passwords, and each has its own backing field and key.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("SSH Password")]
        [PasswordPropertyText(true)]
        [Description("The SSH password.")]
        [Category("SSH")]

        public string SSHPassword
        {
            get
            {
                return this._SSHPassword;
            }
            set
            { 
                this._SSHPassword = value;
                SetValue("SSH Password", value);
            }
        }

        /// <summary>
        /// Stored as given, with an empty default. It is kept apart from User and Proxy User.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("SSH User")]
        [Category("SSH")]
        [Description("The SSH user.")]

        public string SSHUser
        {
            get
            {
                return this._SSHUser;
            }
            set
            { 
                this._SSHUser = value;
                SetValue("SSH User", value);
            }
        }

        /// <summary>
        /// Uses the multi-line editor, like SSH Client Cert and SSL Server Cert, so certificate
        /// text with line breaks survives editing.
        /// </summary>
        [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("SSL")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [DisplayName("SSL Client Cert")]

        public string SSLClientCert
        {
            get
            {
                return this._SSLClientCert;
            }
            set
            { 
                this._SSLClientCert = value;
                SetValue("SSL Client Cert", value);
            }
        }

        /// <summary>
        /// Masked in a property grid. It is stored and passed to SetValue as plain text.
        /// </summary>
        [Description("The password for the TLS/SSL client certificate.")]
        [Category("SSL")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("SSL Client Cert Password")]
        [PasswordPropertyText(true)]

        public string SSLClientCertPassword
        {
            get
            {
                return this._SSLClientCertPassword;
            }
            set
            { 
                this._SSLClientCertPassword = value;
                SetValue("SSL Client Cert Password", value);
            }
        }

        /// <summary>
        /// Like SSH Client Cert Subject, the default is "*", not the empty string.
        /// </summary>
        [DefaultValue("*")]
        [Category("SSL")]
        [DisplayName("SSL Client Cert Subject")]
        [Description("The subject of the TLS/SSL client certificate.")]
        [RefreshProperties(RefreshProperties.All)]


        public string SSLClientCertSubject
        {
            get
            {
                return this._SSLClientCertSubject;
            }
            set
            { 
                this._SSLClientCertSubject = value;
                SetValue("SSL Client Cert Subject", value);
            }
        }

         /// <summary>
         /// There are sixteen candidates, with USER first and the default. The SSH list defaults to
         /// PEMKEY_FILE instead, so the two certificate-type properties start from different
         /// stores.
         /// </summary>
         [DisplayName("SSL Client Cert Type")]
         [Description("The type of key store containing the TLS/SSL client certificate.")]
         [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
         [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
         [Category("SSL")]
         [DefaultValue("USER")]
         [RefreshProperties(RefreshProperties.All)]

        public string SSLClientCertType
        {
            get
            {
                return this._SSLClientCertType;
            }
            set
            { 
                this._SSLClientCertType = value;
                SetValue("SSL Client Cert Type", value);
            }
        }

        /// <summary>
        /// The default "AUTOMATIC" is the first of four candidates. This is one of the four
        /// properties marked MyBrowsable.
        /// </summary>
        [DisplayName("SSL Mode")]
        [CandidateValue("AUTOMATIC,NONE,IMPLICIT,EXPLICIT")]
        [Description("The authentication mechanism to be used when connecting to the FTP or FTPS server.")]
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        [Category("SSL")]
        [DefaultValue("AUTOMATIC")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]


        public string SSLMode
        {
            get
            {
                return this._SSLMode;
            }
            set
            { 
                this._SSLMode = value;
                SetValue("SSL Mode", value);
            }
        }

        /// <summary>
        /// Edited with the multi-line editor. The value is kept as one string, with its line breaks
        /// intact.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("SSL Server Cert")]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("SSL")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]

        public string SSLServerCert
        {
            get
            {
                return this._SSLServerCert;
            }
            set
            { 
                this._SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }

        /// <summary>
        /// An empty default. The URL text is not checked or normalized in this setter.
        /// </summary>
        [DisplayName("SSO Login URL")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The identity provider's login URL.")]
        [Category("SSO")]

        public string SSOLoginURL
        {
            get
            {
                return this._SSOLoginURL;
            }
            set
            { 
                this._SSOLoginURL = value;
                SetValue("SSO Login URL", value);
            }
        }

        /// <summary>
        /// The semicolon-separated list is stored as a single string. For example, "a=1;b=2"
        /// reaches SetValue whole.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("SSO")]
        [DefaultValue("")]
        [Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
        [DisplayName("SSO Properties")]

        public string SSOProperties
        {
            get
            {
                return this._SSOProperties;
            }
            set
            { 
                this._SSOProperties = value;
                SetValue("SSO Properties", value);
            }
        }

         /// <summary>
         /// Kept as given. No trailing-slash or scheme handling takes place in this setter.
         /// </summary>
         [DisplayName("Storage Base URL")]
         [Category("Connection")]
         [Description("The URL of a cloud storage service provider.")]
         [RefreshProperties(RefreshProperties.All)]
         [DefaultValue("")]

        public string StorageBaseURL
        {
            get
            {
                return this._StorageBaseURL;
            }
            set
            { 
                this._StorageBaseURL = value;
                SetValue("Storage Base URL", value);
            }
        }

        /// <summary>
        /// The list is stored unsplit. For example, "Orders,Items" reaches SetValue as one string,
        /// and duplicates or spaces are kept.
        /// </summary>
        [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Schema")]
        [DisplayName("Tables")]

        public string Tables
        {
            get
            {
                return this._Tables;
            }
            set
            { 
                this._Tables = value;
                SetValue("Tables", value);
            }
        }

         /// <summary>
         /// Seconds, typed int, with default 60. The setter stores 0 or negative values unchanged.
         /// </summary>
         [Category("")]
         [DefaultValue(60)]
         [DisplayName("Timeout")]
         [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
         [RefreshProperties(RefreshProperties.All)]

        public int Timeout
        {
            get
            {
                return this._Timeout;
            }
            set
            { 
                this._Timeout = value;
                SetValue("Timeout", value);
            }
        }

        /// <summary>
        /// The default "RowScan" is the second of the two candidates, so "None" shows as a change
        /// from the default.
        /// </summary>
        [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("None,RowScan")]
        [Description("Determines how to determine the data types of columns.")]
        [Category("")]
        [DefaultValue("RowScan")]
        [DisplayName("Type Detection Scheme")]


        public string TypeDetectionScheme
        {
            get
            {
                return this._TypeDetectionScheme;
            }
            set
            { 
                this._TypeDetectionScheme = value;
                SetValue("Type Detection Scheme", value);
            }
        }

        /// <summary>
        /// Uses FileSelector as its designer editor. The value is stored whole, and splitting on
        /// the URI Separator value does not happen in this setter.
        /// </summary>
        [Category("Connection")]
        [DefaultValue("")]
        [DisplayName("URI")]
        [Description("The Uniform Resource Identifier (URI) for the XML resource location.")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]


        public string URI
        {
            get
            {
                return this._URI;
            }
            set
            { 
                this._URI = value;
                SetValue("URI", value);
            }
        }

        /// <summary>
        /// The default is a single comma. Any string, including one several characters long, is
        /// accepted.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(",")]
        [Category("")]
        [Description("A delimiter used to separate different values in the URI property.")]
        [DisplayName("URI Separator")]

        public string URISeparator
        {
            get
            {
                return this._URISeparator;
            }
            set
            { 
                this._URISeparator = value;
                SetValue("URI Separator", value);
            }
        }

        /// <summary>
        /// One of the four MyBrowsable properties. It is independent of SSH User and Proxy User,
        /// each of which has its own field and key.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("")]
        [DisplayName("User")]
        [Description("The user account used to authenticate.")]
        [MyBrowsable]

        public string User
        {
            get
            {
                return this._User;
            }
            set
            { 
                this._User = value;
                // Like every setter here, it records the field first and then forwards the same
                // value under the "User" key.
                SetValue("User", value);
            }
        }
    }
}
