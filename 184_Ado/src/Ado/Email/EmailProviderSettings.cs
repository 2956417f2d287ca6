/*
 * Holds 65 connection settings for an email data provider as typed properties, each paired with
 * one fixed setting name. Reset assigns every default. HasSetting writes that same default back
 * for one matching name. TryGetSetting and TrySetSetting read, or convert and store, a value by
 * the lowercase space-free form of a name. GetSetting turns a compact or spaced name into its
 * spaced form, GetSettingNames lists the spaced forms, and Subscribe copies current values into a
 * UserInputStore for keys it lacks. Each lookup is a chain of KeyComparer.Compare tests against 0,
 * walked in the same order in every method.
 */
using System;
using System.Collections.Generic;

namespace Ado.Email {
	/// <summary>
	/// Overrides the ConnectionSettingsBase members, and the class is sealed so nothing overrides
	/// them further. Each property is reached under a single setting name in every method here, and
	/// that name, not the property's own identifier, decides which property a caller touches. For
	/// example, the name "Timeout" reads and writes Attempts, while the Timeout property belongs to
	/// "Cache Tolerance".
	/// </summary>
	sealed class EmailProviderSettings : ConnectionSettingsBase {
		/// <summary>
		/// Assigns the 65 defaults in the order GetSettingNames lists their names. HasSetting
		/// repeats each value literally, so a default changed here must also be changed in the
		/// matching HasSetting branch, or probing a name would restore a different value than Reset
		/// does.
		/// </summary>
		public override void Reset() {
			// Belongs to "Auto Cache"; each following assignment belongs to the next name in the
			// list, so Port is "Batch Size", Server is "Browsable Schemas", and so on.
			this.UseSsl = false;

			this.Port = 0;
			this.Server = "";
			this.Database = "";
			this.User = "";
			// This is the "Cache Location" default. The %APPDATA% token stays in the text as
			// written, because nothing in this class expands environment variables; Subscribe and
			// TryGetSetting pass the raw string on.
			this.Password = "%APPDATA%\\EvdeFen\\Email Data Provider";
			this.Pooling = false;
			this.Schema = "";
			// Timeout is the "Cache Tolerance" value (600). The name "Timeout" maps to Attempts
			// instead, whose default is 60.
			this.Timeout = 600;
			this.Account = "";
			this.Token = "Other";
			this.Verbose = false;
			this.LogFile = "";
			this.MaxRetries = 0;
			this.ProxyServer = "";
			// "Firewall Type" starts as the text NONE rather than an empty string, so Subscribe
			// writes "NONE" for it after a Reset.
			this.ProxyUser = "NONE";
			this.ProxyPassword = "";
			this.UseProxy = false;
			this.IgnoreCertificateErrors = false;
			this.UseCompression = true;
			this.AllowInsecure = true;
			// Integer default for "Limit Key Size"; TryGetSetting hands it back as a boxed int
			// 255.
			this.BufferSize = 255;
			this.Folder = "All";
			// "Location" default, again a raw path string with an unexpanded %APPDATA% token.
			this.Mailbox = "%APPDATA%\\EvdeFen\\Email Data Provider\\Schema";
			this.EncodingName = "";
			this.CacheLocation = "";
			this.ReadOnly = false;
			this.TraceEnabled = false;
			// Scope holds "-1" as text, whereas Limit and RetryDelay below hold the integer -1.
			// TryGetSetting therefore yields a string for "Map To Long Varchar" but an int for
			// "Max Log File Count" and "Max Rows".
			this.Scope = "-1";
			this.IncludeSubfolders = true;
			// "Maximum Column Size" starts at the integer 16000.
			this.PageSize = 16000;
			// "Max Items" is stored as the string "100", not a number, so TrySetSetting stores
			// whatever text Convert.ToString produces for it.
			this.Filter = "100";
			this.Limit = -1;
			// "Max Log File Size" keeps the unit inside the string ("100MB"); nothing here parses
			// it.
			this.SortOrder = "100MB";
			this.RetryDelay = -1;
			// "Message Charset" default is the text UTF-8, held in Certificate.
			this.Certificate = "UTF-8";
			this.Secure = false;
			this.Domain = "";
			this.Realm = "";
			this.Header = "";
			this.Signature = "IMAP";
			this.Identity = "BASIC";
			this.Enabled = true;
			this.Label = "";
			this.Tag = "";
			// "Proxy Port" is the integer 80, held in Offset.
			this.Offset = 80;
			this.Locale = "";
			this.TimeZone = "AUTO";
			this.Culture = "";
			this.Region = "";
			this.Async = false;
			this.Endpoint = "";
			this.Resource = "";
			// "SMTP Port" is held as the string "25", unlike "Proxy Port", which is an int, so
			// TrySetSetting given the int 25 stores "25".
			this.ProtocolVersion = "25";
			this.Agent = "";
			this.Referrer = "NONE";
			this.Cookie = "";
			this.SessionId = "";
			// "Timeout" resolves to Attempts, and its default is 60.
			this.Attempts = 60;
			this.Keepalive = false;
			this.Verify = false;
			this.ProxyUrl = "";
			this.Boundary = "";
			// "Verbosity" is the text "1", not a number.
			this.Sender = "1";
			this.Recipient = "";
		}

		/// <summary>
		/// Besides answering whether the spaced name is known, a match writes the Reset default
		/// back into the paired property before returning true. Probing a name therefore discards
		/// any value set earlier through TrySetSetting. For example, "Max Rows" sets RetryDelay to
		/// -1 and returns true. Only the spaced forms are compared here, so "MaxRows" matches only
		/// if KeyComparer treats the two spellings as equal.
		/// </summary>
		public override bool HasSetting(string name) {
			// Each branch has the same shape: one name, one property, and the literal from Reset.
			if (KeyComparer.Compare(name, "Auto Cache") == 0) {
				this.UseSsl = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Batch Size") == 0) {
				this.Port = 0;
				return true;
			}

			if (KeyComparer.Compare(name, "Browsable Schemas") == 0) {
				this.Server = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Cache Connection") == 0) {
				this.Database = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Cache Driver") == 0) {
				this.User = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Cache Location") == 0) {
				this.Password = "%APPDATA%\\EvdeFen\\Email Data Provider";
				return true;
			}

			if (KeyComparer.Compare(name, "Cache Metadata") == 0) {
				this.Pooling = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Cache Provider") == 0) {
				this.Schema = "";
				return true;
			}

			// "Cache Tolerance" restores Timeout to 600, the same literal Reset uses.
			if (KeyComparer.Compare(name, "Cache Tolerance") == 0) {
				this.Timeout = 600;
				return true;
			}

			if (KeyComparer.Compare(name, "Default Domain") == 0) {
				this.Account = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Email Service") == 0) {
				this.Token = "Other";
				return true;
			}

			if (KeyComparer.Compare(name, "Enable Foreign Key Detection") == 0) {
				this.Verbose = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Firewall Password") == 0) {
				this.LogFile = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Firewall Port") == 0) {
				this.MaxRetries = 0;
				return true;
			}

			if (KeyComparer.Compare(name, "Firewall Server") == 0) {
				this.ProxyServer = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Firewall Type") == 0) {
				this.ProxyUser = "NONE";
				return true;
			}

			if (KeyComparer.Compare(name, "Firewall User") == 0) {
				this.ProxyPassword = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Include Dual Table") == 0) {
				this.UseProxy = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Include Message") == 0) {
				this.IgnoreCertificateErrors = false;
				return true;
			}

			// "Is HTML" restores UseCompression to true, one of the few defaults here that are
			// true.
			if (KeyComparer.Compare(name, "Is HTML") == 0) {
				this.UseCompression = true;
				return true;
			}

			if (KeyComparer.Compare(name, "Keep Alive") == 0) {
				this.AllowInsecure = true;
				return true;
			}

			if (KeyComparer.Compare(name, "Limit Key Size") == 0) {
				this.BufferSize = 255;
				return true;
			}

			if (KeyComparer.Compare(name, "List Mailboxes") == 0) {
				this.Folder = "All";
				return true;
			}

			// "Location" has no space in either form, so this single comparison covers both
			// spellings.
			if (KeyComparer.Compare(name, "Location") == 0) {
				this.Mailbox = "%APPDATA%\\EvdeFen\\Email Data Provider\\Schema";
				return true;
			}

			if (KeyComparer.Compare(name, "Logfile") == 0) {
				this.EncodingName = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Log Modules") == 0) {
				this.CacheLocation = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Map Bigint To Varchar") == 0) {
				this.ReadOnly = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Map To Int") == 0) {
				this.TraceEnabled = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Map To Long Varchar") == 0) {
				this.Scope = "-1";
				return true;
			}

			if (KeyComparer.Compare(name, "Map To WVarchar") == 0) {
				this.IncludeSubfolders = true;
				return true;
			}

			if (KeyComparer.Compare(name, "Maximum Column Size") == 0) {
				this.PageSize = 16000;
				return true;
			}

			if (KeyComparer.Compare(name, "Max Items") == 0) {
				this.Filter = "100";
				return true;
			}

			if (KeyComparer.Compare(name, "Max Log File Count") == 0) {
				this.Limit = -1;
				return true;
			}

			if (KeyComparer.Compare(name, "Max Log File Size") == 0) {
				this.SortOrder = "100MB";
				return true;
			}

			if (KeyComparer.Compare(name, "Max Rows") == 0) {
				this.RetryDelay = -1;
				return true;
			}

			if (KeyComparer.Compare(name, "Message Charset") == 0) {
				this.Certificate = "UTF-8";
				return true;
			}

			if (KeyComparer.Compare(name, "Offline") == 0) {
				this.Secure = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Other") == 0) {
				this.Domain = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Password") == 0) {
				this.Realm = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Port") == 0) {
				this.Header = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Protocol") == 0) {
				this.Signature = "IMAP";
				return true;
			}

			if (KeyComparer.Compare(name, "Proxy Auth Scheme") == 0) {
				this.Identity = "BASIC";
				return true;
			}

			if (KeyComparer.Compare(name, "Proxy Auto Detect") == 0) {
				this.Enabled = true;
				return true;
			}

			if (KeyComparer.Compare(name, "Proxy Exceptions") == 0) {
				this.Label = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Proxy Password") == 0) {
				this.Tag = "";
				return true;
			}

			// "Proxy Port" restores Offset to 80.
			if (KeyComparer.Compare(name, "Proxy Port") == 0) {
				this.Offset = 80;
				return true;
			}

			if (KeyComparer.Compare(name, "Proxy Server") == 0) {
				this.Locale = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Proxy SSL Type") == 0) {
				this.TimeZone = "AUTO";
				return true;
			}

			if (KeyComparer.Compare(name, "Proxy User") == 0) {
				this.Culture = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Pseudo Columns") == 0) {
				this.Region = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Readonly") == 0) {
				this.Async = false;
				return true;
			}

			if (KeyComparer.Compare(name, "RTK") == 0) {
				this.Endpoint = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Server") == 0) {
				this.Resource = "";
				return true;
			}

			// "SMTP Port" restores the string "25", not an integer.
			if (KeyComparer.Compare(name, "SMTP Port") == 0) {
				this.ProtocolVersion = "25";
				return true;
			}

			if (KeyComparer.Compare(name, "SMTP Server") == 0) {
				this.Agent = "";
				return true;
			}

			if (KeyComparer.Compare(name, "SSL Mode") == 0) {
				this.Referrer = "NONE";
				return true;
			}

			if (KeyComparer.Compare(name, "SSL Server Cert") == 0) {
				this.Cookie = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Tables") == 0) {
				this.SessionId = "";
				return true;
			}

			// The name "Timeout" restores Attempts to 60 and leaves the Timeout property alone.
			if (KeyComparer.Compare(name, "Timeout") == 0) {
				this.Attempts = 60;
				return true;
			}

			if (KeyComparer.Compare(name, "UID Mode") == 0) {
				this.Keepalive = false;
				return true;
			}

			if (KeyComparer.Compare(name, "Upper Case Identifiers") == 0) {
				this.Verify = false;
				return true;
			}

			if (KeyComparer.Compare(name, "User") == 0) {
				this.ProxyUrl = "";
				return true;
			}

			if (KeyComparer.Compare(name, "User Defined Views") == 0) {
				this.Boundary = "";
				return true;
			}

			if (KeyComparer.Compare(name, "Verbosity") == 0) {
				this.Sender = "1";
				return true;
			}

			if (KeyComparer.Compare(name, "Views") == 0) {
				this.Recipient = "";
				return true;
			}
			// An unknown name, empty or otherwise, reaches here without any property having been
			// written.
			return false;
		}

		/// <summary>
		/// Builds a new list on every call, so a caller may change it freely without affecting
		/// later calls. It holds the 65 spaced names in ascending order of their lowercase
		/// space-free forms. For example, "Logfile" comes before "Log Modules" because "logfile"
		/// sorts before "logmodules". Every other method tests names in this same order. These are
		/// the spellings HasSetting compares against and GetSetting returns.
		/// </summary>
		public override List<string> GetSettingNames() {
			List<string> names= new List<string>();

			names.Add("Auto Cache");
			names.Add("Batch Size");
			names.Add("Browsable Schemas");
			names.Add("Cache Connection");
			names.Add("Cache Driver");
			names.Add("Cache Location");
			names.Add("Cache Metadata");
			names.Add("Cache Provider");
			names.Add("Cache Tolerance");
			names.Add("Default Domain");
			names.Add("Email Service");
			names.Add("Enable Foreign Key Detection");
			names.Add("Firewall Password");
			names.Add("Firewall Port");
			names.Add("Firewall Server");
			names.Add("Firewall Type");
			names.Add("Firewall User");
			names.Add("Include Dual Table");
			names.Add("Include Message");
			names.Add("Is HTML");
			names.Add("Keep Alive");
			names.Add("Limit Key Size");
			names.Add("List Mailboxes");
			names.Add("Location");
			names.Add("Logfile");
			names.Add("Log Modules");
			names.Add("Map Bigint To Varchar");
			names.Add("Map To Int");
			names.Add("Map To Long Varchar");
			names.Add("Map To WVarchar");
			names.Add("Maximum Column Size");
			names.Add("Max Items");
			names.Add("Max Log File Count");
			names.Add("Max Log File Size");
			names.Add("Max Rows");
			names.Add("Message Charset");
			names.Add("Offline");
			names.Add("Other");
			names.Add("Password");
			names.Add("Port");
			names.Add("Protocol");
			names.Add("Proxy Auth Scheme");
			names.Add("Proxy Auto Detect");
			names.Add("Proxy Exceptions");
			names.Add("Proxy Password");
			names.Add("Proxy Port");
			names.Add("Proxy Server");
			names.Add("Proxy SSL Type");
			names.Add("Proxy User");
			names.Add("Pseudo Columns");
			names.Add("Readonly");
			names.Add("RTK");
			names.Add("Server");
			names.Add("SMTP Port");
			names.Add("SMTP Server");
			names.Add("SSL Mode");
			names.Add("SSL Server Cert");
			names.Add("Tables");
			names.Add("Timeout");
			names.Add("UID Mode");
			names.Add("Upper Case Identifiers");
			names.Add("User");
			names.Add("User Defined Views");
			names.Add("Verbosity");
			names.Add("Views");
			return names;
		}

		/// <summary>
		/// Returns true when the name matches either the compact or the spaced form of any of the
		/// 65 names, and false otherwise. It assigns no property and touches no other state, so a
		/// known name keeps its current value. HasSetting is the method here that writes a default
		/// back.
		/// </summary>
		public override bool RemoveSetting(string name) {
			// The first operand is the compact form ("AutoCache") and the second is the spaced
			// form ("Auto Cache"); either one equal under KeyComparer is enough.
			if (KeyComparer.Compare(name, "AutoCache") == 0 || KeyComparer.Compare(name, "Auto Cache") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "BatchSize") == 0 || KeyComparer.Compare(name, "Batch Size") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "BrowsableSchemas") == 0 || KeyComparer.Compare(name, "Browsable Schemas") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "CacheConnection") == 0 || KeyComparer.Compare(name, "Cache Connection") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "CacheDriver") == 0 || KeyComparer.Compare(name, "Cache Driver") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "CacheLocation") == 0 || KeyComparer.Compare(name, "Cache Location") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "CacheMetadata") == 0 || KeyComparer.Compare(name, "Cache Metadata") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "CacheProvider") == 0 || KeyComparer.Compare(name, "Cache Provider") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "CacheTolerance") == 0 || KeyComparer.Compare(name, "Cache Tolerance") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "DefaultDomain") == 0 || KeyComparer.Compare(name, "Default Domain") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "EmailService") == 0 || KeyComparer.Compare(name, "Email Service") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "EnableForeignKeyDetection") == 0 || KeyComparer.Compare(name, "Enable Foreign Key Detection") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "FirewallPassword") == 0 || KeyComparer.Compare(name, "Firewall Password") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "FirewallPort") == 0 || KeyComparer.Compare(name, "Firewall Port") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "FirewallServer") == 0 || KeyComparer.Compare(name, "Firewall Server") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "FirewallType") == 0 || KeyComparer.Compare(name, "Firewall Type") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "FirewallUser") == 0 || KeyComparer.Compare(name, "Firewall User") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "IncludeDualTable") == 0 || KeyComparer.Compare(name, "Include Dual Table") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "IncludeMessage") == 0 || KeyComparer.Compare(name, "Include Message") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "IsHTML") == 0 || KeyComparer.Compare(name, "Is HTML") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "KeepAlive") == 0 || KeyComparer.Compare(name, "Keep Alive") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "LimitKeySize") == 0 || KeyComparer.Compare(name, "Limit Key Size") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ListMailboxes") == 0 || KeyComparer.Compare(name, "List Mailboxes") == 0) {
				return true;
			}

			// For single-word names both operands are the same text, so the second comparison can
			// only repeat the result of the first.
			if (KeyComparer.Compare(name, "Location") == 0 || KeyComparer.Compare(name, "Location") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Logfile") == 0 || KeyComparer.Compare(name, "Logfile") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "LogModules") == 0 || KeyComparer.Compare(name, "Log Modules") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MapBigintToVarchar") == 0 || KeyComparer.Compare(name, "Map Bigint To Varchar") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MapToInt") == 0 || KeyComparer.Compare(name, "Map To Int") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MapToLongVarchar") == 0 || KeyComparer.Compare(name, "Map To Long Varchar") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MapToWVarchar") == 0 || KeyComparer.Compare(name, "Map To WVarchar") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MaximumColumnSize") == 0 || KeyComparer.Compare(name, "Maximum Column Size") == 0) {
				return true;
			}

			// "MaxItems" or "Max Items" is accepted and Filter is left unchanged.
			if (KeyComparer.Compare(name, "MaxItems") == 0 || KeyComparer.Compare(name, "Max Items") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MaxLogFileCount") == 0 || KeyComparer.Compare(name, "Max Log File Count") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MaxLogFileSize") == 0 || KeyComparer.Compare(name, "Max Log File Size") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MaxRows") == 0 || KeyComparer.Compare(name, "Max Rows") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "MessageCharset") == 0 || KeyComparer.Compare(name, "Message Charset") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Offline") == 0 || KeyComparer.Compare(name, "Offline") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Other") == 0 || KeyComparer.Compare(name, "Other") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Password") == 0 || KeyComparer.Compare(name, "Password") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Port") == 0 || KeyComparer.Compare(name, "Port") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Protocol") == 0 || KeyComparer.Compare(name, "Protocol") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxyAuthScheme") == 0 || KeyComparer.Compare(name, "Proxy Auth Scheme") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxyAutoDetect") == 0 || KeyComparer.Compare(name, "Proxy Auto Detect") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxyExceptions") == 0 || KeyComparer.Compare(name, "Proxy Exceptions") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxyPassword") == 0 || KeyComparer.Compare(name, "Proxy Password") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxyPort") == 0 || KeyComparer.Compare(name, "Proxy Port") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxyServer") == 0 || KeyComparer.Compare(name, "Proxy Server") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxySSLType") == 0 || KeyComparer.Compare(name, "Proxy SSL Type") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "ProxyUser") == 0 || KeyComparer.Compare(name, "Proxy User") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "PseudoColumns") == 0 || KeyComparer.Compare(name, "Pseudo Columns") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Readonly") == 0 || KeyComparer.Compare(name, "Readonly") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "RTK") == 0 || KeyComparer.Compare(name, "RTK") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Server") == 0 || KeyComparer.Compare(name, "Server") == 0) {
				return true;
			}

			// "SMTPPort" keeps the capitals of its abbreviation in the compact form, the same
			// spelling GetSetting and Subscribe use.
			if (KeyComparer.Compare(name, "SMTPPort") == 0 || KeyComparer.Compare(name, "SMTP Port") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "SMTPServer") == 0 || KeyComparer.Compare(name, "SMTP Server") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "SSLMode") == 0 || KeyComparer.Compare(name, "SSL Mode") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "SSLServerCert") == 0 || KeyComparer.Compare(name, "SSL Server Cert") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Tables") == 0 || KeyComparer.Compare(name, "Tables") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Timeout") == 0 || KeyComparer.Compare(name, "Timeout") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "UIDMode") == 0 || KeyComparer.Compare(name, "UID Mode") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "UpperCaseIdentifiers") == 0 || KeyComparer.Compare(name, "Upper Case Identifiers") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "User") == 0 || KeyComparer.Compare(name, "User") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "UserDefinedViews") == 0 || KeyComparer.Compare(name, "User Defined Views") == 0) {
				return true;
			}

			if (KeyComparer.Compare(name, "Verbosity") == 0 || KeyComparer.Compare(name, "Verbosity") == 0) {
				return true;
			}

			// Last known name; anything else falls through to false.
			if (KeyComparer.Compare(name, "Views") == 0 || KeyComparer.Compare(name, "Views") == 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hands back the paired property boxed as whatever type it holds: bool, int or string. The
		/// caller must unbox to the matching type, for example int 0 for "batchsize" after Reset
		/// but string "100" for "maxitems". The keys are lowercase with no spaces, unlike the
		/// spaced names of HasSetting and GetSettingNames.
		/// </summary>
		public override bool TryGetSetting(string name, out object value) {
			// Assigned before any test so that the out parameter is set on every path; an unknown
			// name returns false with value left null.
			value= null;

			// Matches "autocache". A spaced or mixed-case input such as "Auto Cache" succeeds only
			// if KeyComparer treats it as equal to this text.
			if (KeyComparer.Compare(name, "autocache") == 0) {
				value= this.UseSsl;
				return true;
			}

			if (KeyComparer.Compare(name, "batchsize") == 0) {
				value= this.Port;
				return true;
			}

			if (KeyComparer.Compare(name, "browsableschemas") == 0) {
				value= this.Server;
				return true;
			}

			if (KeyComparer.Compare(name, "cacheconnection") == 0) {
				value= this.Database;
				return true;
			}

			if (KeyComparer.Compare(name, "cachedriver") == 0) {
				value= this.User;
				return true;
			}

			if (KeyComparer.Compare(name, "cachelocation") == 0) {
				value= this.Password;
				return true;
			}

			if (KeyComparer.Compare(name, "cachemetadata") == 0) {
				value= this.Pooling;
				return true;
			}

			if (KeyComparer.Compare(name, "cacheprovider") == 0) {
				value= this.Schema;
				return true;
			}

			if (KeyComparer.Compare(name, "cachetolerance") == 0) {
				value= this.Timeout;
				return true;
			}

			if (KeyComparer.Compare(name, "defaultdomain") == 0) {
				value= this.Account;
				return true;
			}

			if (KeyComparer.Compare(name, "emailservice") == 0) {
				value= this.Token;
				return true;
			}

			if (KeyComparer.Compare(name, "enableforeignkeydetection") == 0) {
				value= this.Verbose;
				return true;
			}

			if (KeyComparer.Compare(name, "firewallpassword") == 0) {
				value= this.LogFile;
				return true;
			}

			if (KeyComparer.Compare(name, "firewallport") == 0) {
				value= this.MaxRetries;
				return true;
			}

			if (KeyComparer.Compare(name, "firewallserver") == 0) {
				value= this.ProxyServer;
				return true;
			}

			if (KeyComparer.Compare(name, "firewalltype") == 0) {
				value= this.ProxyUser;
				return true;
			}

			if (KeyComparer.Compare(name, "firewalluser") == 0) {
				value= this.ProxyPassword;
				return true;
			}

			if (KeyComparer.Compare(name, "includedualtable") == 0) {
				value= this.UseProxy;
				return true;
			}

			if (KeyComparer.Compare(name, "includemessage") == 0) {
				value= this.IgnoreCertificateErrors;
				return true;
			}

			// "ishtml" yields UseCompression as a boxed bool, true after Reset.
			if (KeyComparer.Compare(name, "ishtml") == 0) {
				value= this.UseCompression;
				return true;
			}

			if (KeyComparer.Compare(name, "keepalive") == 0) {
				value= this.AllowInsecure;
				return true;
			}

			if (KeyComparer.Compare(name, "limitkeysize") == 0) {
				value= this.BufferSize;
				return true;
			}

			if (KeyComparer.Compare(name, "listmailboxes") == 0) {
				value= this.Folder;
				return true;
			}

			if (KeyComparer.Compare(name, "location") == 0) {
				value= this.Mailbox;
				return true;
			}

			if (KeyComparer.Compare(name, "logfile") == 0) {
				value= this.EncodingName;
				return true;
			}

			if (KeyComparer.Compare(name, "logmodules") == 0) {
				value= this.CacheLocation;
				return true;
			}

			if (KeyComparer.Compare(name, "mapbiginttovarchar") == 0) {
				value= this.ReadOnly;
				return true;
			}

			if (KeyComparer.Compare(name, "maptoint") == 0) {
				value= this.TraceEnabled;
				return true;
			}

			if (KeyComparer.Compare(name, "maptolongvarchar") == 0) {
				value= this.Scope;
				return true;
			}

			if (KeyComparer.Compare(name, "maptowvarchar") == 0) {
				value= this.IncludeSubfolders;
				return true;
			}

			if (KeyComparer.Compare(name, "maximumcolumnsize") == 0) {
				value= this.PageSize;
				return true;
			}

			// "maxitems" yields Filter as a string, so casting the result to int throws
			// InvalidCastException.
			if (KeyComparer.Compare(name, "maxitems") == 0) {
				value= this.Filter;
				return true;
			}

			if (KeyComparer.Compare(name, "maxlogfilecount") == 0) {
				value= this.Limit;
				return true;
			}

			if (KeyComparer.Compare(name, "maxlogfilesize") == 0) {
				value= this.SortOrder;
				return true;
			}

			if (KeyComparer.Compare(name, "maxrows") == 0) {
				value= this.RetryDelay;
				return true;
			}

			if (KeyComparer.Compare(name, "messagecharset") == 0) {
				value= this.Certificate;
				return true;
			}

			if (KeyComparer.Compare(name, "offline") == 0) {
				value= this.Secure;
				return true;
			}

			if (KeyComparer.Compare(name, "other") == 0) {
				value= this.Domain;
				return true;
			}

			if (KeyComparer.Compare(name, "password") == 0) {
				value= this.Realm;
				return true;
			}

			if (KeyComparer.Compare(name, "port") == 0) {
				value= this.Header;
				return true;
			}

			if (KeyComparer.Compare(name, "protocol") == 0) {
				value= this.Signature;
				return true;
			}

			if (KeyComparer.Compare(name, "proxyauthscheme") == 0) {
				value= this.Identity;
				return true;
			}

			if (KeyComparer.Compare(name, "proxyautodetect") == 0) {
				value= this.Enabled;
				return true;
			}

			if (KeyComparer.Compare(name, "proxyexceptions") == 0) {
				value= this.Label;
				return true;
			}

			if (KeyComparer.Compare(name, "proxypassword") == 0) {
				value= this.Tag;
				return true;
			}

			// "proxyport" yields the int Offset, 80 after Reset.
			if (KeyComparer.Compare(name, "proxyport") == 0) {
				value= this.Offset;
				return true;
			}

			if (KeyComparer.Compare(name, "proxyserver") == 0) {
				value= this.Locale;
				return true;
			}

			if (KeyComparer.Compare(name, "proxyssltype") == 0) {
				value= this.TimeZone;
				return true;
			}

			if (KeyComparer.Compare(name, "proxyuser") == 0) {
				value= this.Culture;
				return true;
			}

			if (KeyComparer.Compare(name, "pseudocolumns") == 0) {
				value= this.Region;
				return true;
			}

			if (KeyComparer.Compare(name, "readonly") == 0) {
				value= this.Async;
				return true;
			}

			if (KeyComparer.Compare(name, "rtk") == 0) {
				value= this.Endpoint;
				return true;
			}

			if (KeyComparer.Compare(name, "server") == 0) {
				value= this.Resource;
				return true;
			}

			if (KeyComparer.Compare(name, "smtpport") == 0) {
				value= this.ProtocolVersion;
				return true;
			}

			if (KeyComparer.Compare(name, "smtpserver") == 0) {
				value= this.Agent;
				return true;
			}

			if (KeyComparer.Compare(name, "sslmode") == 0) {
				value= this.Referrer;
				return true;
			}

			if (KeyComparer.Compare(name, "sslservercert") == 0) {
				value= this.Cookie;
				return true;
			}

			if (KeyComparer.Compare(name, "tables") == 0) {
				value= this.SessionId;
				return true;
			}

			// "timeout" yields Attempts (60 after Reset), not the Timeout property.
			if (KeyComparer.Compare(name, "timeout") == 0) {
				value= this.Attempts;
				return true;
			}

			if (KeyComparer.Compare(name, "uidmode") == 0) {
				value= this.Keepalive;
				return true;
			}

			if (KeyComparer.Compare(name, "uppercaseidentifiers") == 0) {
				value= this.Verify;
				return true;
			}

			// "user" yields ProxyUrl, a string that is empty after Reset.
			if (KeyComparer.Compare(name, "user") == 0) {
				value= this.ProxyUrl;
				return true;
			}

			if (KeyComparer.Compare(name, "userdefinedviews") == 0) {
				value= this.Boundary;
				return true;
			}

			if (KeyComparer.Compare(name, "verbosity") == 0) {
				value= this.Sender;
				return true;
			}

			if (KeyComparer.Compare(name, "views") == 0) {
				value= this.Recipient;
				return true;
			}
			// No key matched; value is still the null set at the top.
			return false;
		}

		/// <summary>
		/// Converts value with System.Convert to the type of the paired property and stores it. A
		/// null value becomes false, 0 or an empty string. Unparseable text raises FormatException,
		/// an out-of-range number raises OverflowException, and a type with no conversion raises
		/// InvalidCastException. Nothing here catches these, so false means only that the name was
		/// not recognised, and a thrown exception leaves the property unchanged.
		/// </summary>
		public override bool TrySetSetting(string name, object value) {
			if (KeyComparer.Compare(name, "autocache") == 0) {
				// Convert.ToBoolean accepts "True" or "false" in any case and throws on text such
				// as "yes"; for numbers any nonzero value gives true, so 1 becomes true and 0
				// becomes false.
				this.UseSsl= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "batchsize") == 0) {
				// Convert.ToInt32 parses "8" to 8 and rounds doubles to the nearest even integer,
				// so 2.5 gives 2 and 3.5 gives 4; "3000000000" throws OverflowException.
				this.Port= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "browsableschemas") == 0) {
				// Convert.ToString formats numbers with the current culture, so a double 1.5 can
				// become "1,5" where a comma is the decimal separator.
				this.Server= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "cacheconnection") == 0) {
				this.Database= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "cachedriver") == 0) {
				this.User= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "cachelocation") == 0) {
				this.Password= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "cachemetadata") == 0) {
				this.Pooling= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "cacheprovider") == 0) {
				this.Schema= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "cachetolerance") == 0) {
				// "cachetolerance" writes the Timeout property; the "timeout" key further down
				// writes Attempts.
				this.Timeout= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "defaultdomain") == 0) {
				this.Account= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "emailservice") == 0) {
				this.Token= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "enableforeignkeydetection") == 0) {
				this.Verbose= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "firewallpassword") == 0) {
				this.LogFile= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "firewallport") == 0) {
				this.MaxRetries= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "firewallserver") == 0) {
				this.ProxyServer= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "firewalltype") == 0) {
				this.ProxyUser= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "firewalluser") == 0) {
				this.ProxyPassword= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "includedualtable") == 0) {
				this.UseProxy= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "includemessage") == 0) {
				this.IgnoreCertificateErrors= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "ishtml") == 0) {
				this.UseCompression= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "keepalive") == 0) {
				this.AllowInsecure= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "limitkeysize") == 0) {
				this.BufferSize= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "listmailboxes") == 0) {
				this.Folder= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "location") == 0) {
				this.Mailbox= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "logfile") == 0) {
				this.EncodingName= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "logmodules") == 0) {
				this.CacheLocation= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "mapbiginttovarchar") == 0) {
				this.ReadOnly= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maptoint") == 0) {
				this.TraceEnabled= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maptolongvarchar") == 0) {
				this.Scope= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maptowvarchar") == 0) {
				this.IncludeSubfolders= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maximumcolumnsize") == 0) {
				this.PageSize= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maxitems") == 0) {
				// "maxitems" takes any value as text, so the int 100 becomes "100" and the string
				// "abc" is kept as is.
				this.Filter= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maxlogfilecount") == 0) {
				this.Limit= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maxlogfilesize") == 0) {
				this.SortOrder= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "maxrows") == 0) {
				this.RetryDelay= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "messagecharset") == 0) {
				this.Certificate= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "offline") == 0) {
				this.Secure= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "other") == 0) {
				this.Domain= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "password") == 0) {
				this.Realm= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "port") == 0) {
				this.Header= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "protocol") == 0) {
				this.Signature= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxyauthscheme") == 0) {
				this.Identity= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxyautodetect") == 0) {
				this.Enabled= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxyexceptions") == 0) {
				this.Label= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxypassword") == 0) {
				this.Tag= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxyport") == 0) {
				// "proxyport" needs a value that converts to int; the string "8080" works, while
				// "8080x" throws FormatException.
				this.Offset= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxyserver") == 0) {
				this.Locale= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxyssltype") == 0) {
				this.TimeZone= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "proxyuser") == 0) {
				this.Culture= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "pseudocolumns") == 0) {
				this.Region= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "readonly") == 0) {
				this.Async= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "rtk") == 0) {
				this.Endpoint= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "server") == 0) {
				this.Resource= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "smtpport") == 0) {
				// "smtpport" is stored as text, so the int 25 becomes "25" and no range check is
				// made.
				this.ProtocolVersion= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "smtpserver") == 0) {
				this.Agent= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "sslmode") == 0) {
				this.Referrer= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "sslservercert") == 0) {
				this.Cookie= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "tables") == 0) {
				this.SessionId= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "timeout") == 0) {
				this.Attempts= Convert.ToInt32(value);

				return true;
			}

			if (KeyComparer.Compare(name, "uidmode") == 0) {
				this.Keepalive= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "uppercaseidentifiers") == 0) {
				this.Verify= Convert.ToBoolean(value);

				return true;
			}

			if (KeyComparer.Compare(name, "user") == 0) {
				// "user" writes ProxyUrl; a null value stores an empty string.
				this.ProxyUrl= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "userdefinedviews") == 0) {
				this.Boundary= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "verbosity") == 0) {
				this.Sender= Convert.ToString(value);

				return true;
			}

			if (KeyComparer.Compare(name, "views") == 0) {
				this.Recipient= Convert.ToString(value);

				return true;
			}
			// An unknown name changes nothing, and the value is not converted, so bad input raises
			// no exception on this path.
			return false;
		}

		/// <summary>
		/// Returns the spaced form of a setting name, not its value. Either the compact or the
		/// spaced spelling is accepted, and the result is spelled as in GetSettingNames. For
		/// example, "ProxySSLType" and "Proxy SSL Type" both return "Proxy SSL Type". The result
		/// suits HasSetting, but TryGetSetting and TrySetSetting compare against the lowercase
		/// space-free form instead.
		/// </summary>
		public override string GetSetting(string name) {
			// The first operand is the compact spelling and the second the spaced one; a match on
			// either returns the spaced one.
			if (KeyComparer.Compare(name, "AutoCache") == 0 || KeyComparer.Compare(name, "Auto Cache") == 0) {
				return "Auto Cache";
			}

			if (KeyComparer.Compare(name, "BatchSize") == 0 || KeyComparer.Compare(name, "Batch Size") == 0) {
				return "Batch Size";
			}

			if (KeyComparer.Compare(name, "BrowsableSchemas") == 0 || KeyComparer.Compare(name, "Browsable Schemas") == 0) {
				return "Browsable Schemas";
			}

			if (KeyComparer.Compare(name, "CacheConnection") == 0 || KeyComparer.Compare(name, "Cache Connection") == 0) {
				return "Cache Connection";
			}

			if (KeyComparer.Compare(name, "CacheDriver") == 0 || KeyComparer.Compare(name, "Cache Driver") == 0) {
				return "Cache Driver";
			}

			if (KeyComparer.Compare(name, "CacheLocation") == 0 || KeyComparer.Compare(name, "Cache Location") == 0) {
				return "Cache Location";
			}

			if (KeyComparer.Compare(name, "CacheMetadata") == 0 || KeyComparer.Compare(name, "Cache Metadata") == 0) {
				return "Cache Metadata";
			}

			if (KeyComparer.Compare(name, "CacheProvider") == 0 || KeyComparer.Compare(name, "Cache Provider") == 0) {
				return "Cache Provider";
			}

			if (KeyComparer.Compare(name, "CacheTolerance") == 0 || KeyComparer.Compare(name, "Cache Tolerance") == 0) {
				return "Cache Tolerance";
			}

			if (KeyComparer.Compare(name, "DefaultDomain") == 0 || KeyComparer.Compare(name, "Default Domain") == 0) {
				return "Default Domain";
			}

			if (KeyComparer.Compare(name, "EmailService") == 0 || KeyComparer.Compare(name, "Email Service") == 0) {
				return "Email Service";
			}

			if (KeyComparer.Compare(name, "EnableForeignKeyDetection") == 0 || KeyComparer.Compare(name, "Enable Foreign Key Detection") == 0) {
				return "Enable Foreign Key Detection";
			}

			if (KeyComparer.Compare(name, "FirewallPassword") == 0 || KeyComparer.Compare(name, "Firewall Password") == 0) {
				return "Firewall Password";
			}

			if (KeyComparer.Compare(name, "FirewallPort") == 0 || KeyComparer.Compare(name, "Firewall Port") == 0) {
				return "Firewall Port";
			}

			if (KeyComparer.Compare(name, "FirewallServer") == 0 || KeyComparer.Compare(name, "Firewall Server") == 0) {
				return "Firewall Server";
			}

			if (KeyComparer.Compare(name, "FirewallType") == 0 || KeyComparer.Compare(name, "Firewall Type") == 0) {
				return "Firewall Type";
			}

			if (KeyComparer.Compare(name, "FirewallUser") == 0 || KeyComparer.Compare(name, "Firewall User") == 0) {
				return "Firewall User";
			}

			if (KeyComparer.Compare(name, "IncludeDualTable") == 0 || KeyComparer.Compare(name, "Include Dual Table") == 0) {
				return "Include Dual Table";
			}

			if (KeyComparer.Compare(name, "IncludeMessage") == 0 || KeyComparer.Compare(name, "Include Message") == 0) {
				return "Include Message";
			}

			// "IsHTML" keeps the capitals of its abbreviation, and the spaced result is "Is HTML".
			if (KeyComparer.Compare(name, "IsHTML") == 0 || KeyComparer.Compare(name, "Is HTML") == 0) {
				return "Is HTML";
			}

			if (KeyComparer.Compare(name, "KeepAlive") == 0 || KeyComparer.Compare(name, "Keep Alive") == 0) {
				return "Keep Alive";
			}

			if (KeyComparer.Compare(name, "LimitKeySize") == 0 || KeyComparer.Compare(name, "Limit Key Size") == 0) {
				return "Limit Key Size";
			}

			if (KeyComparer.Compare(name, "ListMailboxes") == 0 || KeyComparer.Compare(name, "List Mailboxes") == 0) {
				return "List Mailboxes";
			}

			// Single-word names return themselves, so "Location" maps to "Location".
			if (KeyComparer.Compare(name, "Location") == 0 || KeyComparer.Compare(name, "Location") == 0) {
				return "Location";
			}

			if (KeyComparer.Compare(name, "Logfile") == 0 || KeyComparer.Compare(name, "Logfile") == 0) {
				return "Logfile";
			}

			if (KeyComparer.Compare(name, "LogModules") == 0 || KeyComparer.Compare(name, "Log Modules") == 0) {
				return "Log Modules";
			}

			if (KeyComparer.Compare(name, "MapBigintToVarchar") == 0 || KeyComparer.Compare(name, "Map Bigint To Varchar") == 0) {
				return "Map Bigint To Varchar";
			}

			if (KeyComparer.Compare(name, "MapToInt") == 0 || KeyComparer.Compare(name, "Map To Int") == 0) {
				return "Map To Int";
			}

			if (KeyComparer.Compare(name, "MapToLongVarchar") == 0 || KeyComparer.Compare(name, "Map To Long Varchar") == 0) {
				return "Map To Long Varchar";
			}

			if (KeyComparer.Compare(name, "MapToWVarchar") == 0 || KeyComparer.Compare(name, "Map To WVarchar") == 0) {
				return "Map To WVarchar";
			}

			if (KeyComparer.Compare(name, "MaximumColumnSize") == 0 || KeyComparer.Compare(name, "Maximum Column Size") == 0) {
				return "Maximum Column Size";
			}

			if (KeyComparer.Compare(name, "MaxItems") == 0 || KeyComparer.Compare(name, "Max Items") == 0) {
				return "Max Items";
			}

			if (KeyComparer.Compare(name, "MaxLogFileCount") == 0 || KeyComparer.Compare(name, "Max Log File Count") == 0) {
				return "Max Log File Count";
			}

			if (KeyComparer.Compare(name, "MaxLogFileSize") == 0 || KeyComparer.Compare(name, "Max Log File Size") == 0) {
				return "Max Log File Size";
			}

			if (KeyComparer.Compare(name, "MaxRows") == 0 || KeyComparer.Compare(name, "Max Rows") == 0) {
				return "Max Rows";
			}

			if (KeyComparer.Compare(name, "MessageCharset") == 0 || KeyComparer.Compare(name, "Message Charset") == 0) {
				return "Message Charset";
			}

			if (KeyComparer.Compare(name, "Offline") == 0 || KeyComparer.Compare(name, "Offline") == 0) {
				return "Offline";
			}

			if (KeyComparer.Compare(name, "Other") == 0 || KeyComparer.Compare(name, "Other") == 0) {
				return "Other";
			}

			if (KeyComparer.Compare(name, "Password") == 0 || KeyComparer.Compare(name, "Password") == 0) {
				return "Password";
			}

			if (KeyComparer.Compare(name, "Port") == 0 || KeyComparer.Compare(name, "Port") == 0) {
				return "Port";
			}

			if (KeyComparer.Compare(name, "Protocol") == 0 || KeyComparer.Compare(name, "Protocol") == 0) {
				return "Protocol";
			}

			if (KeyComparer.Compare(name, "ProxyAuthScheme") == 0 || KeyComparer.Compare(name, "Proxy Auth Scheme") == 0) {
				return "Proxy Auth Scheme";
			}

			if (KeyComparer.Compare(name, "ProxyAutoDetect") == 0 || KeyComparer.Compare(name, "Proxy Auto Detect") == 0) {
				return "Proxy Auto Detect";
			}

			if (KeyComparer.Compare(name, "ProxyExceptions") == 0 || KeyComparer.Compare(name, "Proxy Exceptions") == 0) {
				return "Proxy Exceptions";
			}

			if (KeyComparer.Compare(name, "ProxyPassword") == 0 || KeyComparer.Compare(name, "Proxy Password") == 0) {
				return "Proxy Password";
			}

			if (KeyComparer.Compare(name, "ProxyPort") == 0 || KeyComparer.Compare(name, "Proxy Port") == 0) {
				return "Proxy Port";
			}

			if (KeyComparer.Compare(name, "ProxyServer") == 0 || KeyComparer.Compare(name, "Proxy Server") == 0) {
				return "Proxy Server";
			}

			// "ProxySSLType" or "Proxy SSL Type" both return "Proxy SSL Type".
			if (KeyComparer.Compare(name, "ProxySSLType") == 0 || KeyComparer.Compare(name, "Proxy SSL Type") == 0) {
				return "Proxy SSL Type";
			}

			if (KeyComparer.Compare(name, "ProxyUser") == 0 || KeyComparer.Compare(name, "Proxy User") == 0) {
				return "Proxy User";
			}

			if (KeyComparer.Compare(name, "PseudoColumns") == 0 || KeyComparer.Compare(name, "Pseudo Columns") == 0) {
				return "Pseudo Columns";
			}

			if (KeyComparer.Compare(name, "Readonly") == 0 || KeyComparer.Compare(name, "Readonly") == 0) {
				return "Readonly";
			}

			if (KeyComparer.Compare(name, "RTK") == 0 || KeyComparer.Compare(name, "RTK") == 0) {
				return "RTK";
			}

			if (KeyComparer.Compare(name, "Server") == 0 || KeyComparer.Compare(name, "Server") == 0) {
				return "Server";
			}

			if (KeyComparer.Compare(name, "SMTPPort") == 0 || KeyComparer.Compare(name, "SMTP Port") == 0) {
				return "SMTP Port";
			}

			if (KeyComparer.Compare(name, "SMTPServer") == 0 || KeyComparer.Compare(name, "SMTP Server") == 0) {
				return "SMTP Server";
			}

			if (KeyComparer.Compare(name, "SSLMode") == 0 || KeyComparer.Compare(name, "SSL Mode") == 0) {
				return "SSL Mode";
			}

			if (KeyComparer.Compare(name, "SSLServerCert") == 0 || KeyComparer.Compare(name, "SSL Server Cert") == 0) {
				return "SSL Server Cert";
			}

			if (KeyComparer.Compare(name, "Tables") == 0 || KeyComparer.Compare(name, "Tables") == 0) {
				return "Tables";
			}

			if (KeyComparer.Compare(name, "Timeout") == 0 || KeyComparer.Compare(name, "Timeout") == 0) {
				return "Timeout";
			}

			if (KeyComparer.Compare(name, "UIDMode") == 0 || KeyComparer.Compare(name, "UID Mode") == 0) {
				return "UID Mode";
			}

			if (KeyComparer.Compare(name, "UpperCaseIdentifiers") == 0 || KeyComparer.Compare(name, "Upper Case Identifiers") == 0) {
				return "Upper Case Identifiers";
			}

			if (KeyComparer.Compare(name, "User") == 0 || KeyComparer.Compare(name, "User") == 0) {
				return "User";
			}

			if (KeyComparer.Compare(name, "UserDefinedViews") == 0 || KeyComparer.Compare(name, "User Defined Views") == 0) {
				return "User Defined Views";
			}

			if (KeyComparer.Compare(name, "Verbosity") == 0 || KeyComparer.Compare(name, "Verbosity") == 0) {
				return "Verbosity";
			}

			// Last known name before the empty-string fallback.
			if (KeyComparer.Compare(name, "Views") == 0 || KeyComparer.Compare(name, "Views") == 0) {
				return "Views";
			}
			// Unknown names, including empty input, return an empty string rather than null, so
			// callers test for length and not for null.
			return "";
		}

		/// <summary>
		/// For each of the 65 names in list order, asks store.ContainsKey about the key that
		/// StringUtil2.DJ builds from the compact name. Only when that returns false does it call
		/// store.w with the key from StringUtil2.DH and the paired property's text. Entries already
		/// in the store are never overwritten. Booleans become "True" or "False", and integers use
		/// the current culture, so -1 becomes "-1" under the invariant culture. Every string
		/// property must be non-null here, because calling ToString on a null reference throws
		/// NullReferenceException.
		/// </summary>
		public override void Subscribe(UserInputStore store) {
			// Uses the compact mixed-case spelling ("AutoCache"), the same text as the first
			// operand in GetSetting.
			if(!store.ContainsKey(StringUtil2.DJ("AutoCache"))) {
				// After Reset UseSsl is false, so the text passed is "False".
				store.w(StringUtil2.DH("AutoCache"), this.UseSsl.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("BatchSize"))) {
				store.w(StringUtil2.DH("BatchSize"), this.Port.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("BrowsableSchemas"))) {
				store.w(StringUtil2.DH("BrowsableSchemas"), this.Server.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("CacheConnection"))) {
				store.w(StringUtil2.DH("CacheConnection"), this.Database.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("CacheDriver"))) {
				store.w(StringUtil2.DH("CacheDriver"), this.User.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("CacheLocation"))) {
				store.w(StringUtil2.DH("CacheLocation"), this.Password.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("CacheMetadata"))) {
				store.w(StringUtil2.DH("CacheMetadata"), this.Pooling.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("CacheProvider"))) {
				store.w(StringUtil2.DH("CacheProvider"), this.Schema.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("CacheTolerance"))) {
				// Under "CacheTolerance" the Timeout property is written, for example "600" after
				// Reset.
				store.w(StringUtil2.DH("CacheTolerance"), this.Timeout.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("DefaultDomain"))) {
				store.w(StringUtil2.DH("DefaultDomain"), this.Account.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("EmailService"))) {
				store.w(StringUtil2.DH("EmailService"), this.Token.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("EnableForeignKeyDetection"))) {
				store.w(StringUtil2.DH("EnableForeignKeyDetection"), this.Verbose.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("FirewallPassword"))) {
				store.w(StringUtil2.DH("FirewallPassword"), this.LogFile.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("FirewallPort"))) {
				store.w(StringUtil2.DH("FirewallPort"), this.MaxRetries.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("FirewallServer"))) {
				store.w(StringUtil2.DH("FirewallServer"), this.ProxyServer.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("FirewallType"))) {
				store.w(StringUtil2.DH("FirewallType"), this.ProxyUser.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("FirewallUser"))) {
				store.w(StringUtil2.DH("FirewallUser"), this.ProxyPassword.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("IncludeDualTable"))) {
				store.w(StringUtil2.DH("IncludeDualTable"), this.UseProxy.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("IncludeMessage"))) {
				store.w(StringUtil2.DH("IncludeMessage"), this.IgnoreCertificateErrors.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("IsHTML"))) {
				// UseCompression is true after Reset, so the text is "True".
				store.w(StringUtil2.DH("IsHTML"), this.UseCompression.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("KeepAlive"))) {
				store.w(StringUtil2.DH("KeepAlive"), this.AllowInsecure.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("LimitKeySize"))) {
				store.w(StringUtil2.DH("LimitKeySize"), this.BufferSize.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ListMailboxes"))) {
				store.w(StringUtil2.DH("ListMailboxes"), this.Folder.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Location"))) {
				// The Mailbox path goes in as is, including its unexpanded %APPDATA% token.
				store.w(StringUtil2.DH("Location"), this.Mailbox.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Logfile"))) {
				store.w(StringUtil2.DH("Logfile"), this.EncodingName.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("LogModules"))) {
				store.w(StringUtil2.DH("LogModules"), this.CacheLocation.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MapBigintToVarchar"))) {
				store.w(StringUtil2.DH("MapBigintToVarchar"), this.ReadOnly.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MapToInt"))) {
				store.w(StringUtil2.DH("MapToInt"), this.TraceEnabled.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MapToLongVarchar"))) {
				store.w(StringUtil2.DH("MapToLongVarchar"), this.Scope.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MapToWVarchar"))) {
				store.w(StringUtil2.DH("MapToWVarchar"), this.IncludeSubfolders.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MaximumColumnSize"))) {
				store.w(StringUtil2.DH("MaximumColumnSize"), this.PageSize.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MaxItems"))) {
				store.w(StringUtil2.DH("MaxItems"), this.Filter.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MaxLogFileCount"))) {
				// Limit is -1 after Reset and is written as "-1" under the current culture's
				// negative sign.
				store.w(StringUtil2.DH("MaxLogFileCount"), this.Limit.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MaxLogFileSize"))) {
				store.w(StringUtil2.DH("MaxLogFileSize"), this.SortOrder.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MaxRows"))) {
				store.w(StringUtil2.DH("MaxRows"), this.RetryDelay.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("MessageCharset"))) {
				store.w(StringUtil2.DH("MessageCharset"), this.Certificate.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Offline"))) {
				store.w(StringUtil2.DH("Offline"), this.Secure.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Other"))) {
				store.w(StringUtil2.DH("Other"), this.Domain.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Password"))) {
				store.w(StringUtil2.DH("Password"), this.Realm.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Port"))) {
				store.w(StringUtil2.DH("Port"), this.Header.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Protocol"))) {
				store.w(StringUtil2.DH("Protocol"), this.Signature.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxyAuthScheme"))) {
				store.w(StringUtil2.DH("ProxyAuthScheme"), this.Identity.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxyAutoDetect"))) {
				store.w(StringUtil2.DH("ProxyAutoDetect"), this.Enabled.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxyExceptions"))) {
				store.w(StringUtil2.DH("ProxyExceptions"), this.Label.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxyPassword"))) {
				store.w(StringUtil2.DH("ProxyPassword"), this.Tag.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxyPort"))) {
				// Offset is 80 after Reset, written as "80".
				store.w(StringUtil2.DH("ProxyPort"), this.Offset.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxyServer"))) {
				store.w(StringUtil2.DH("ProxyServer"), this.Locale.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxySSLType"))) {
				store.w(StringUtil2.DH("ProxySSLType"), this.TimeZone.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("ProxyUser"))) {
				store.w(StringUtil2.DH("ProxyUser"), this.Culture.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("PseudoColumns"))) {
				store.w(StringUtil2.DH("PseudoColumns"), this.Region.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Readonly"))) {
				store.w(StringUtil2.DH("Readonly"), this.Async.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("RTK"))) {
				store.w(StringUtil2.DH("RTK"), this.Endpoint.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Server"))) {
				store.w(StringUtil2.DH("Server"), this.Resource.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("SMTPPort"))) {
				// ProtocolVersion is already a string, so ToString passes "25" through unchanged.
				store.w(StringUtil2.DH("SMTPPort"), this.ProtocolVersion.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("SMTPServer"))) {
				store.w(StringUtil2.DH("SMTPServer"), this.Agent.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("SSLMode"))) {
				store.w(StringUtil2.DH("SSLMode"), this.Referrer.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("SSLServerCert"))) {
				store.w(StringUtil2.DH("SSLServerCert"), this.Cookie.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Tables"))) {
				store.w(StringUtil2.DH("Tables"), this.SessionId.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Timeout"))) {
				// Under "Timeout" the text comes from Attempts, "60" after Reset.
				store.w(StringUtil2.DH("Timeout"), this.Attempts.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("UIDMode"))) {
				store.w(StringUtil2.DH("UIDMode"), this.Keepalive.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("UpperCaseIdentifiers"))) {
				store.w(StringUtil2.DH("UpperCaseIdentifiers"), this.Verify.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("User"))) {
				// ProxyUrl is empty after Reset, so "User" is offered as an empty string when the
				// store lacks it.
				store.w(StringUtil2.DH("User"), this.ProxyUrl.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("UserDefinedViews"))) {
				store.w(StringUtil2.DH("UserDefinedViews"), this.Boundary.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Verbosity"))) {
				store.w(StringUtil2.DH("Verbosity"), this.Sender.ToString());
			}

			if(!store.ContainsKey(StringUtil2.DJ("Views"))) {
				// The last name in the list; once it is done, every name the store lacked has been
				// passed to store.w.
				store.w(StringUtil2.DH("Views"), this.Recipient.ToString());
			}
		}
	}
}
