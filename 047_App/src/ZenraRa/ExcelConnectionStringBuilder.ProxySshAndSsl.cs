/*
 * Holds one group of connection settings as typed properties that a property grid can show and
 * edit. Every property uses the same two-step template. The setter first stores the value in its
 * private backing field and then passes the same value to SetValue, under a spaced key that
 * matches its DisplayName text. The getter returns only the field. The attributes carry grid
 * metadata only: category, description, default, masking, editors, and for choice-style strings a
 * converter with a CandidateValue list. No setter checks, trims or converts what it is given.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZenraRa;
namespace ZenraRa {
	public partial class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
		/// <summary>
		/// Boolean setting with default false. RefreshProperties.All tells a property grid to
		/// re-query every property after this one changes, so any display that depends on it is
		/// redrawn. Each property in this file carries that attribute.
		/// </summary>
		[System.ComponentModel.DisplayNameAttribute("Offline")]
[System.ComponentModel.DescriptionAttribute("Use offline mode to get the data from the cache instead of the live source.")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.CategoryAttribute("Caching")]
[System.ComponentModel.DefaultValueAttribute(false)]
public bool Offline 
		{
			// The getter reads only the field and never looks up the builder's key/value store. It
			// therefore returns whatever was last written to _Offline, whether through this setter
			// or any other code that writes the field.
			get {
				bool value = this._Offline;
				return value;
			}
			set {
				// The field is assigned before SetValue runs. If SetValue throws, the field
				// already holds the new value, so the getter reports it even though the store may
				// not.
				this._Offline = value;
				// The key text "Offline" is the same as the DisplayName string. Every property
				// here keeps that pairing, and renaming one without the other makes the grid label
				// and the key differ.
				SetValue("Offline", value);
			}
		}
		/// <summary>
		/// The key "Oracle Namespace" contains a space that the property name lacks; the spaced
		/// form is what SetValue receives. With a DefaultValue of empty, the grid treats an empty
		/// value as unchanged and shows any other text in bold.
		/// </summary>
		[System.ComponentModel.DisplayNameAttribute("Oracle Namespace")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The Oracle Cloud Object Storage namespace to use.")]
[System.ComponentModel.CategoryAttribute("Connection")]
[System.ComponentModel.DefaultValueAttribute("")]
public string OracleNamespace 
		{
			get {
				string value = this._OracleNamespace;
				return value;
			}
			set {
				this._OracleNamespace = value;
				// The string is forwarded exactly as assigned, including null. Nothing here
				// replaces null with the empty default.
				SetValue("Oracle Namespace", value);
			}
		}
		/// <summary>
		/// This is a choice-style string: the converter attribute and the CandidateValue list name
		/// Horizontal and Vertical, and the default is Vertical. The property type is still string
		/// and the setter has no check, so assigning "Diagonal" in code stores "Diagonal" and
		/// passes it to SetValue unchanged.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("Horizontal,Vertical")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Indicates whether the data in Excel is laid out horizontally or vertically.")]
[System.ComponentModel.DefaultValueAttribute("Vertical")]
[System.ComponentModel.CategoryAttribute("Connection")]
[System.ComponentModel.DisplayNameAttribute("Orientation")]
public string Orientation 
		{
			get {
				string value = this._Orientation;
				return value;
			}
			set {
				this._Orientation = value;
				SetValue("Orientation", value);
			}
		}
		/// <summary>
		/// Free-form string with no choice list and no custom editor. Whatever text is assigned
		/// goes to SetValue whole, under the key "Other".
		/// </summary>
		[System.ComponentModel.DisplayNameAttribute("Other")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("These hidden properties are used only in specific use cases.")]
[System.ComponentModel.CategoryAttribute("")]
[System.ComponentModel.DefaultValueAttribute("")]
public string Other 
		{
			get {
				string value = this._Other;
				return value;
			}
			set {
				this._Other = value;
				SetValue("Other", value);
			}
		}
		/// <summary>
		/// PasswordPropertyText only masks the value in the grid's display. The getter and SetValue
		/// still receive the plain string. This is one of five properties in this partial class
		/// marked with MyBrowsable; the others are SharePointEdition, SSLMode, URI and User.
		/// </summary>
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
[MyBrowsable()]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The password used to authenticate the user.")]
[System.ComponentModel.CategoryAttribute("Authentication")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Password")]
public string Password 
		{
			get {
				string value = this._Password;
				return value;
			}
			set {
				this._Password = value;
				SetValue("Password", value);
			}
		}
		/// <summary>
		/// String setting stored under the key "Project Id". It has no choice list, and an empty
		/// value matches its DefaultValue.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The Id of the project where your Google Cloud Storage instance resides.")]
[System.ComponentModel.CategoryAttribute("Connection")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Project Id")]
public string ProjectId 
		{
			get {
				string value = this._ProjectId;
				return value;
			}
			set {
				this._ProjectId = value;
				SetValue("Project Id", value);
			}
		}
		/// <summary>
		/// There are six candidate strings, and the default BASIC is one of them. The converter and
		/// the candidate list shape what a grid offers, but code that assigns the property directly
		/// can store any string.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The authentication type to use to authenticate to the ProxyServer proxy.")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute("BASIC")]
[System.ComponentModel.DisplayNameAttribute("Proxy Auth Scheme")]
public string ProxyAuthScheme 
		{
			get {
				string value = this._ProxyAuthScheme;
				return value;
			}
			set {
				this._ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		/// <summary>
		/// DefaultValue(true) is metadata for the grid and for serializers; it never assigns
		/// _ProxyAutoDetect. A grid's Reset command uses it to decide what value to restore, and
		/// shows the property in bold whenever the field holds false.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute(true)]
[System.ComponentModel.DisplayNameAttribute("Proxy Auto Detect")]
public bool ProxyAutoDetect 
		{
			get {
				bool value = this._ProxyAutoDetect;
				return value;
			}
			set {
				this._ProxyAutoDetect = value;
				// The bool is handed to SetValue as a bool; any conversion to text is left to
				// SetValue.
				SetValue("Proxy Auto Detect", value);
			}
		}
		/// <summary>
		/// The list is not split here. A value such as "a;b;c" is stored and forwarded as one
		/// string, so separators and spacing reach SetValue exactly as typed.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Proxy Exceptions")]
public string ProxyExceptions 
		{
			get {
				string value = this._ProxyExceptions;
				return value;
			}
			set {
				this._ProxyExceptions = value;
				SetValue("Proxy Exceptions", value);
			}
		}
		/// <summary>
		/// Masked in the grid through PasswordPropertyText, in the same way as the other
		/// password-style properties in the Proxy, SSH and SSL categories.
		/// </summary>
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("A password to be used to authenticate to the ProxyServer proxy.")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Proxy Password")]
public string ProxyPassword 
		{
			get {
				string value = this._ProxyPassword;
				return value;
			}
			set {
				this._ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}
		/// <summary>
		/// Integer port with default 80. There is no range check: 0, -1 or 70000 are all stored and
		/// passed to SetValue as given.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The TCP port the ProxyServer proxy is running on.")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute(80)]
[System.ComponentModel.DisplayNameAttribute("Proxy Port")]
public int ProxyPort 
		{
			get {
				int value = this._ProxyPort;
				return value;
			}
			set {
				this._ProxyPort = value;
				// An int is passed here, unlike the string properties, so SetValue receives a
				// boxed number rather than text.
				SetValue("Proxy Port", value);
			}
		}
		/// <summary>
		/// Free-text host value with no format check. An empty string equals its DefaultValue, so
		/// the grid shows it as not set.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The hostname or IP address of a proxy to route HTTP traffic through.")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Proxy Server")]
public string ProxyServer 
		{
			get {
				string value = this._ProxyServer;
				return value;
			}
			set {
				this._ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}
		/// <summary>
		/// The four candidates are AUTO, ALWAYS, NEVER and TUNNEL, and the default is AUTO. As with
		/// the other converter-backed strings, the candidate list limits only what the grid offers.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The SSL type to use when connecting to the ProxyServer proxy.")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute("AUTO")]
[System.ComponentModel.DisplayNameAttribute("Proxy SSL Type")]
public string ProxySSLType 
		{
			get {
				string value = this._ProxySSLType;
				return value;
			}
			set {
				this._ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		/// <summary>
		/// User-name string forwarded under "Proxy User". It is not masked, unlike ProxyPassword
		/// just above.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("A user name to be used to authenticate to the ProxyServer proxy.")]
[System.ComponentModel.CategoryAttribute("Proxy")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Proxy User")]
public string ProxyUser 
		{
			get {
				string value = this._ProxyUser;
				return value;
			}
			set {
				this._ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}
		/// <summary>
		/// Plain string with an empty category and an empty default. The value is passed through
		/// without any parsing.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("This property indicates whether or not to include pseudo columns as columns to the table.")]
[System.ComponentModel.CategoryAttribute("")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Pseudo Columns")]
public string PseudoColumns 
		{
			get {
				string value = this._PseudoColumns;
				return value;
			}
			set {
				this._PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}
		/// <summary>
		/// Boolean with default false. The key "Readonly" is written exactly like the property
		/// name, with no added space.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("You can use this property to enforce read-only access to Microsoft Excel from the provider.")]
[System.ComponentModel.CategoryAttribute("")]
[System.ComponentModel.DefaultValueAttribute(false)]
[System.ComponentModel.DisplayNameAttribute("Readonly")]
public bool Readonly 
		{
			get {
				bool value = this._Readonly;
				return value;
			}
			set {
				this._Readonly = value;
				SetValue("Readonly", value);
			}
		}
		/// <summary>
		/// Boolean in the Data category whose default is true. Setting it to false therefore makes
		/// the grid show it as a changed value.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Indicates whether to recalculate all formulas when data is read.")]
[System.ComponentModel.CategoryAttribute("Data")]
[System.ComponentModel.DefaultValueAttribute(true)]
[System.ComponentModel.DisplayNameAttribute("Recalculate")]
public bool Recalculate 
		{
			get {
				bool value = this._Recalculate;
				return value;
			}
			set {
				this._Recalculate = value;
				SetValue("Recalculate", value);
			}
		}
		/// <summary>
		/// Free-text region string with an empty default; no list of allowed regions is attached.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The hosting region for your S3-like Web Services.")]
[System.ComponentModel.CategoryAttribute("Connection")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Region")]
public string Region 
		{
			get {
				string value = this._Region;
				return value;
			}
			set {
				this._Region = value;
				SetValue("Region", value);
			}
		}
		/// <summary>
		/// Integer with default 15. No lower or upper bound is applied: assigning 0 or -5 stores
		/// exactly that and forwards it to SetValue.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The maximum number of rows to scan to look for the columns available in a table.")]
[System.ComponentModel.CategoryAttribute("")]
[System.ComponentModel.DefaultValueAttribute(15)]
[System.ComponentModel.DisplayNameAttribute("Row Scan Depth")]
public int RowScanDepth 
		{
			get {
				int value = this._RowScanDepth;
				return value;
			}
			set {
				// The field write and the SetValue call use the same argument, so both hold the
				// same number right after assignment.
				this._RowScanDepth = value;
				SetValue("Row Scan Depth", value);
			}
		}
		/// <summary>
		/// String stored under the key "RTK" with an empty default. The value goes to SetValue
		/// unchanged, and this code does not inspect it.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The runtime key used for licensing.")]
[System.ComponentModel.CategoryAttribute("")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("RTK")]
public string RTK 
		{
			get {
				string value = this._RTK;
				return value;
			}
			set {
				this._RTK = value;
				SetValue("RTK", value);
			}
		}
		/// <summary>
		/// Scope text is kept as a single string; any separators inside it are not interpreted
		/// here.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Specify scope to obtain the initial access and refresh token.")]
[System.ComponentModel.CategoryAttribute("OAuth")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Scope")]
public string Scope 
		{
			get {
				string value = this._Scope;
				return value;
			}
			set {
				this._Scope = value;
				SetValue("Scope", value);
			}
		}
		/// <summary>
		/// Stored under "Secret Key" in the Authentication category. The setter follows the same
		/// field-then-SetValue order as every other property.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Your  account secret key. This value is accessible from your security credentials page.")]
[System.ComponentModel.CategoryAttribute("Authentication")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Secret Key")]
public string SecretKey 
		{
			get {
				string value = this._SecretKey;
				return value;
			}
			set {
				this._SecretKey = value;
				SetValue("Secret Key", value);
			}
		}
		/// <summary>
		/// Combines MyBrowsable with a two-entry candidate list. Its default, SharePointOnline, is
		/// the first entry in that list.
		/// </summary>
		[MyBrowsable()]
[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("SharePointOnline,SharePointOnPremise")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.")]
[System.ComponentModel.CategoryAttribute("Authentication")]
[System.ComponentModel.DefaultValueAttribute("SharePointOnline")]
[System.ComponentModel.DisplayNameAttribute("Share Point Edition")]
public string SharePointEdition 
		{
			get {
				string value = this._SharePointEdition;
				return value;
			}
			set {
				this._SharePointEdition = value;
				SetValue("Share Point Edition", value);
			}
		}
		/// <summary>
		/// Boolean in the Data category with default false; key "Show Empty Rows".
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Indicates whether or not the empty rows should be pushed.")]
[System.ComponentModel.CategoryAttribute("Data")]
[System.ComponentModel.DefaultValueAttribute(false)]
[System.ComponentModel.DisplayNameAttribute("Show Empty Rows")]
public bool ShowEmptyRows 
		{
			get {
				bool value = this._ShowEmptyRows;
				return value;
			}
			set {
				this._ShowEmptyRows = value;
				SetValue("Show Empty Rows", value);
			}
		}
		/// <summary>
		/// Integer with default 0, so the grid treats 0 as unchanged and any other number as
		/// changed. For example, assigning 3 stores 3. A negative number is also stored, since
		/// nothing checks the range.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Skips the number of rows specified starting from the top.")]
[System.ComponentModel.CategoryAttribute("Data")]
[System.ComponentModel.DefaultValueAttribute(0)]
[System.ComponentModel.DisplayNameAttribute("Skip Top")]
public int SkipTop 
		{
			get {
				int value = this._SkipTop;
				return value;
			}
			set {
				this._SkipTop = value;
				SetValue("Skip Top", value);
			}
		}
		/// <summary>
		/// The candidates are None, Password and Public_Key, mixing capitalized and underscored
		/// forms; the default Password matches the middle entry exactly. Nothing here changes the
		/// case of an assigned value.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("None,Password,Public_Key")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The authentication method to be used to log on to an SFTP server.")]
[System.ComponentModel.CategoryAttribute("SSH")]
[System.ComponentModel.DefaultValueAttribute("Password")]
[System.ComponentModel.DisplayNameAttribute("SSH Auth Mode")]
public string SSHAuthMode 
		{
			get {
				string value = this._SSHAuthMode;
				return value;
			}
			set {
				this._SSHAuthMode = value;
				SetValue("SSH Auth Mode", value);
			}
		}
		/// <summary>
		/// MultilineStringEditor lets the grid edit text that spans several lines. Pasted key text
		/// keeps its line breaks and is stored and forwarded whole.
		/// </summary>
		[System.ComponentModel.EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("A private key to be used for authenticating the user.")]
[System.ComponentModel.CategoryAttribute("SSH")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSH Client Cert")]
public string SSHClientCert 
		{
			get {
				string value = this._SSHClientCert;
				return value;
			}
			set {
				this._SSHClientCert = value;
				SetValue("SSH Client Cert", value);
			}
		}
		/// <summary>
		/// Masked in the grid. The getter still returns the plain text, so any code reading
		/// SSHClientCertPassword sees the real value.
		/// </summary>
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The password of the SSHClientCert key if it has one.")]
[System.ComponentModel.CategoryAttribute("SSH")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSH Client Cert Password")]
public string SSHClientCertPassword 
		{
			get {
				string value = this._SSHClientCertPassword;
				return value;
			}
			set {
				this._SSHClientCertPassword = value;
				SetValue("SSH Client Cert Password", value);
			}
		}
		/// <summary>
		/// The default is the one-character string "*" rather than empty. Assigning an empty string
		/// therefore differs from the default, and the grid shows it in bold.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The subject of the SSH client certificate.")]
[System.ComponentModel.CategoryAttribute("SSH")]
[System.ComponentModel.DefaultValueAttribute("*")]
[System.ComponentModel.DisplayNameAttribute("SSH Client Cert Subject")]
public string SSHClientCertSubject 
		{
			get {
				string value = this._SSHClientCertSubject;
				return value;
			}
			set {
				this._SSHClientCertSubject = value;
				SetValue("SSH Client Cert Subject", value);
			}
		}
		/// <summary>
		/// Twelve candidate store types, with default PEMKEY_FILE. The list shares its first eight
		/// entries with SSLClientCertType, includes PPKBLOB, and lacks the PUBLIC_KEY,
		/// SSHPUBLIC_KEY and P7BFILE entries that the SSL list has.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The type of SSHClientCert private key.")]
[System.ComponentModel.CategoryAttribute("SSH")]
[System.ComponentModel.DefaultValueAttribute("PEMKEY_FILE")]
[System.ComponentModel.DisplayNameAttribute("SSH Client Cert Type")]
public string SSHClientCertType 
		{
			get {
				string value = this._SSHClientCertType;
				return value;
			}
			set {
				this._SSHClientCertType = value;
				SetValue("SSH Client Cert Type", value);
			}
		}
		/// <summary>
		/// Masked password string in the SSH category. It is forwarded to SetValue unchanged.
		/// </summary>
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The SSH password.")]
[System.ComponentModel.CategoryAttribute("SSH")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSH Password")]
public string SSHPassword 
		{
			get {
				string value = this._SSHPassword;
				return value;
			}
			set {
				this._SSHPassword = value;
				SetValue("SSH Password", value);
			}
		}
		/// <summary>
		/// Plain user-name string in the SSH category with an empty default.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The SSH user.")]
[System.ComponentModel.CategoryAttribute("SSH")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSH User")]
public string SSHUser 
		{
			get {
				string value = this._SSHUser;
				return value;
			}
			set {
				this._SSHUser = value;
				SetValue("SSH User", value);
			}
		}
		/// <summary>
		/// Uses the same multiline editor as SSHClientCert and SSLServerCert, so certificate text
		/// with line breaks can be entered in the grid.
		/// </summary>
		[System.ComponentModel.EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
[System.ComponentModel.CategoryAttribute("SSL")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSL Client Cert")]
public string SSLClientCert 
		{
			get {
				string value = this._SSLClientCert;
				return value;
			}
			set {
				this._SSLClientCert = value;
				SetValue("SSL Client Cert", value);
			}
		}
		/// <summary>
		/// Masked like SSHClientCertPassword, but stored under its own key, "SSL Client Cert
		/// Password". The two settings never share a field or a key.
		/// </summary>
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The password for the TLS/SSL client certificate.")]
[System.ComponentModel.CategoryAttribute("SSL")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSL Client Cert Password")]
public string SSLClientCertPassword 
		{
			get {
				string value = this._SSLClientCertPassword;
				return value;
			}
			set {
				this._SSLClientCertPassword = value;
				SetValue("SSL Client Cert Password", value);
			}
		}
		/// <summary>
		/// Like SSHClientCertSubject, the default is "*". An empty assignment is therefore a
		/// non-default value.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The subject of the TLS/SSL client certificate.")]
[System.ComponentModel.CategoryAttribute("SSL")]
[System.ComponentModel.DefaultValueAttribute("*")]
[System.ComponentModel.DisplayNameAttribute("SSL Client Cert Subject")]
public string SSLClientCertSubject 
		{
			get {
				string value = this._SSLClientCertSubject;
				return value;
			}
			set {
				this._SSLClientCertSubject = value;
				SetValue("SSL Client Cert Subject", value);
			}
		}
		/// <summary>
		/// Sixteen candidates with default USER. The list adds PUBLIC_KEY_FILE, PUBLIC_KEY_BLOB,
		/// SSHPUBLIC_KEY_FILE, SSHPUBLIC_KEY_BLOB and P7BFILE to the SSH list but has no PPKBLOB.
		/// The two Type properties therefore accept different choices in the grid.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The type of key store containing the TLS/SSL client certificate.")]
[System.ComponentModel.CategoryAttribute("SSL")]
[System.ComponentModel.DefaultValueAttribute("USER")]
[System.ComponentModel.DisplayNameAttribute("SSL Client Cert Type")]
public string SSLClientCertType 
		{
			get {
				string value = this._SSLClientCertType;
				return value;
			}
			set {
				this._SSLClientCertType = value;
				SetValue("SSL Client Cert Type", value);
			}
		}
		/// <summary>
		/// Carries both MyBrowsable and the converter. It has four candidates, and the default
		/// AUTOMATIC is the first of them.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[MyBrowsable()]
[CandidateValue("AUTOMATIC,NONE,IMPLICIT,EXPLICIT")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The authentication mechanism to be used when connecting to the FTP or FTPS server.")]
[System.ComponentModel.CategoryAttribute("SSL")]
[System.ComponentModel.DefaultValueAttribute("AUTOMATIC")]
[System.ComponentModel.DisplayNameAttribute("SSL Mode")]
public string SSLMode 
		{
			get {
				string value = this._SSLMode;
				return value;
			}
			set {
				this._SSLMode = value;
				SetValue("SSL Mode", value);
			}
		}
		/// <summary>
		/// Multiline certificate text with an empty default. The value is stored verbatim.
		/// </summary>
		[System.ComponentModel.EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The certificate to be accepted from the server when connecting using TLS/SSL.")]
[System.ComponentModel.CategoryAttribute("SSL")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSL Server Cert")]
public string SSLServerCert 
		{
			get {
				string value = this._SSLServerCert;
				return value;
			}
			set {
				this._SSLServerCert = value;
				SetValue("SSL Server Cert", value);
			}
		}
		/// <summary>
		/// URL string with no format validation. Any text, including a relative or malformed
		/// address, is stored and forwarded.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The identity provider's login URL.")]
[System.ComponentModel.CategoryAttribute("SSO")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSO Login URL")]
public string SSOLoginURL 
		{
			get {
				string value = this._SSOLoginURL;
				return value;
			}
			set {
				this._SSOLoginURL = value;
				SetValue("SSO Login URL", value);
			}
		}
		/// <summary>
		/// The semicolon-separated list stays one string. It is not split into separate keys before
		/// SetValue is called.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
[System.ComponentModel.CategoryAttribute("SSO")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("SSO Properties")]
public string SSOProperties 
		{
			get {
				string value = this._SSOProperties;
				return value;
			}
			set {
				this._SSOProperties = value;
				SetValue("SSO Properties", value);
			}
		}
		/// <summary>
		/// Free-text URL in the Connection category; an empty value matches its DefaultValue.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The URL of a cloud storage service provider.")]
[System.ComponentModel.CategoryAttribute("Connection")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Storage Base URL")]
public string StorageBaseURL 
		{
			get {
				string value = this._StorageBaseURL;
				return value;
			}
			set {
				this._StorageBaseURL = value;
				SetValue("Storage Base URL", value);
			}
		}
		/// <summary>
		/// A comma list such as "TableA,TableB" is kept as one string. Splitting it and checking
		/// the names are not done here.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
[System.ComponentModel.CategoryAttribute("Schema")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Tables")]
public string Tables 
		{
			get {
				string value = this._Tables;
				return value;
			}
			set {
				this._Tables = value;
				SetValue("Tables", value);
			}
		}
		/// <summary>
		/// Integer with default 60. Assigning 0 or a negative number stores it as is, because the
		/// setter has no range check.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The value in seconds until the timeout error is thrown, canceling the operation.")]
[System.ComponentModel.CategoryAttribute("")]
[System.ComponentModel.DefaultValueAttribute(60)]
[System.ComponentModel.DisplayNameAttribute("Timeout")]
public int Timeout 
		{
			get {
				int value = this._Timeout;
				return value;
			}
			set {
				this._Timeout = value;
				SetValue("Timeout", value);
			}
		}
		/// <summary>
		/// Four candidates, with default ColumnFormat, which is the third entry. The grid can offer
		/// these four, but direct assignment can store other text.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(ZenraRa.ExcelConnectionStringBuilderConverter))]
[CandidateValue("None,RowScan,ColumnFormat,ColumnStyle")]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Determines how the provider detects the data types of columns.")]
[System.ComponentModel.CategoryAttribute("Data")]
[System.ComponentModel.DefaultValueAttribute("ColumnFormat")]
[System.ComponentModel.DisplayNameAttribute("Type Detection Scheme")]
public string TypeDetectionScheme 
		{
			get {
				string value = this._TypeDetectionScheme;
				return value;
			}
			set {
				this._TypeDetectionScheme = value;
				SetValue("Type Detection Scheme", value);
			}
		}
		/// <summary>
		/// The editor is the FileSelector type registered as a UITypeEditor, instead of the
		/// multiline editor used by the certificate fields. The value itself is still a plain
		/// string with no path or URI check.
		/// </summary>
		[System.ComponentModel.Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
[MyBrowsable()]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The Uniform Resource Identifier (URI) for the Excel resource location.")]
[System.ComponentModel.CategoryAttribute("Connection")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("URI")]
public string URI 
		{
			get {
				string value = this._URI;
				return value;
			}
			set {
				this._URI = value;
				SetValue("URI", value);
			}
		}
		/// <summary>
		/// Boolean with default false, stored under the key "Use Fast Insert".
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Indicates whether to use the fastInsert when executing Insert Statement.")]
[System.ComponentModel.CategoryAttribute("Data")]
[System.ComponentModel.DefaultValueAttribute(false)]
[System.ComponentModel.DisplayNameAttribute("Use Fast Insert")]
public bool UseFastInsert 
		{
			get {
				bool value = this._UseFastInsert;
				return value;
			}
			set {
				this._UseFastInsert = value;
				SetValue("Use Fast Insert", value);
			}
		}
		/// <summary>
		/// One of the five MyBrowsable properties. The user string is stored unmasked, unlike
		/// Password above.
		/// </summary>
		[MyBrowsable()]
[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The user account used to authenticate.")]
[System.ComponentModel.CategoryAttribute("Authentication")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("User")]
public string User 
		{
			get {
				string value = this._User;
				return value;
			}
			set {
				this._User = value;
				SetValue("User", value);
			}
		}
		/// <summary>
		/// Holds a file path as text. The setter does not check whether the file exists or whether
		/// it can be read.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("A filepath pointing to the JSON configuration file containing your custom views.")]
[System.ComponentModel.CategoryAttribute("")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("User Defined Views")]
public string UserDefinedViews 
		{
			get {
				string value = this._UserDefinedViews;
				return value;
			}
			set {
				this._UserDefinedViews = value;
				SetValue("User Defined Views", value);
			}
		}
		/// <summary>
		/// Boolean with default true. Setting it to false stores false in the field and passes
		/// false to SetValue; no other property here is changed as a result.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
[System.ComponentModel.CategoryAttribute("Connection")]
[System.ComponentModel.DefaultValueAttribute(true)]
[System.ComponentModel.DisplayNameAttribute("Use Virtual Hosting")]
public bool UseVirtualHosting 
		{
			get {
				bool value = this._UseVirtualHosting;
				return value;
			}
			set {
				this._UseVirtualHosting = value;
				SetValue("Use Virtual Hosting", value);
			}
		}
		/// <summary>
		/// This is a string whose DefaultValue is the text "1", not a number. The comparison with
		/// the default is therefore string equality: "1" counts as unchanged, while "01" or " 1"
		/// counts as changed.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("The verbosity level that determines the amount of detail included in the log file.")]
[System.ComponentModel.CategoryAttribute("Logging")]
[System.ComponentModel.DefaultValueAttribute("1")]
[System.ComponentModel.DisplayNameAttribute("Verbosity")]
public string Verbosity 
		{
			get {
				string value = this._Verbosity;
				return value;
			}
			set {
				this._Verbosity = value;
				SetValue("Verbosity", value);
			}
		}
		/// <summary>
		/// The comma list of names is kept as a single string, in the same way as Tables. It is the
		/// last property in this part of the class.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
[System.ComponentModel.DescriptionAttribute("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
[System.ComponentModel.CategoryAttribute("Schema")]
[System.ComponentModel.DefaultValueAttribute("")]
[System.ComponentModel.DisplayNameAttribute("Views")]
public string Views 
		{
			get {
				string value = this._Views;
				return value;
			}
			set {
				this._Views = value;
				SetValue("Views", value);
			}
		}
	}
}
