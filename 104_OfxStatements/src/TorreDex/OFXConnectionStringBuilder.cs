/*
 * Keeps a set of OFX connection settings in typed backing fields and copies each one into the base
 * DbConnectionStringBuilder dictionary, so ConnectionString reflects it. A write by keyword goes
 * through the indexer into TrySetValue. TrySetValue strips whitespace from the keyword and
 * lowercases it, then calls the matching property setter, whose SetValue call stores the text form
 * under the spaced display name. A read by keyword goes through TryGetValue and returns the typed
 * property value. Clear and Remove return fields to the same defaults. Keywords outside the fixed
 * set are accepted only if a per-instance list of names holds them, and their values go to a side
 * dictionary rather than the connection string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace TorreDex {
  [TypeConverter(typeof(OFXConnectionStringBuilderPropertySorter))]
  [DefaultProperty("OFXUser")]
  public partial class OFXConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Chains to the string constructor with an empty string, so a new builder starts from the
    /// default connection string, Offline=False, not from an empty one.
    /// </summary>
    public OFXConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Lazily built cache for Keys. Its display names must stay identical to the names the property
    /// setters pass to SetValue and the names Remove compares against, or enumeration and removal
    /// drift apart.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal and case-insensitive, and shared by every keyword match in TryGetValue, TrySetValue
    /// and Remove, so OFXUSER and ofxuser pick the same property.
    /// </summary>
    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    public OFXConnectionStringBuilder(string connString) {
      // Runs before the string is applied so each backing field holds its default; any keyword
      // absent from connString keeps that default.
      Clear();
      // Assigns through the ConnectionString declared below, so a null or empty argument is
      // replaced by the default string.
      ConnectionString = connString;
    }

    /// <summary>
    /// Declared without override, so it hides the base member. The empty-value substitution happens
    /// only when the builder is used through this type, while code typed as
    /// DbConnectionStringBuilder reaches the base setter directly.
    /// </summary>
    public string ConnectionString {
      get { return base.ConnectionString; }
      set {
        if(string.IsNullOrEmpty(value)) {
          // The default string is formatted from the current Offline field before the base parse
          // runs. With Offline true, assigning an empty string gives Offline=True, and the parse's
          // Clear returns every other setting to its default.
          base.ConnectionString = GetDefaultConnectionString();
        }
        else {
          // The base setter clears the builder and applies each parsed pair through the overridden
          // indexer. Every pair therefore passes through TrySetValue, and an unrecognised keyword
          // makes the assignment throw ArgumentException.
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// Depends on Offline alone; a bool formats as True or False, giving Offline=False on a fresh
    /// builder.
    /// </summary>
    public string GetDefaultConnectionString() {
      return string.Format("Offline={0}", Offline);
    }

    /// <summary>
    /// Both accessors strip whitespace from the keyword and compare without case, so this["ofx
    /// user"] and this["OFXUser"] reach the same property, while the exception message echoes the
    /// keyword as passed.
    /// </summary>
    public override object this[string key] {
      get { 
        object value = null;
        // Returns the typed property value, so boolean settings come back as a boxed bool rather
        // than the True or False text held in the base dictionary.
        if(TryGetValue(key, out value)) { 
          return value;
        }
        // TryGetValue does not look up keywords that are accepted only through the undocumented
        // list, so reading one through this getter throws even after it was set.
        throw InvalidKeyword(key);
      }
      set { 
        // Only an unmatched keyword becomes ArgumentException here. Conversion errors raised
        // inside TrySetValue, such as FormatException for a boolean given the text yes, propagate
        // as they are.
        if(!TrySetValue(key,value)) { 
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// This resets each backing field to the same value as its DefaultValue attribute and drops the
    /// undocumented map. It also calls base.Clear.
    /// </summary>
    public override void Clear() {
      // Empties the base dictionary first, then assigns the fields directly rather than through
      // their setters. After Clear the connection string is empty, yet getters report defaults
      // such as CHECKING for AccountType and 60 for Timeout.
      base.Clear();
      _AccountId = "";
      _AccountType = "CHECKING";
      _ApplicationId = "";
      _ApplicationVersion = "";
      _AutoCache = false;
      _BankId = "";
      _BrokerId = "";
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CCNumber = "";
      _ClientUID = "";
      _FIId = "";
      _FIOrganizationName = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _FIUrl = "";
      _IncludeDualTable = false;
      _LimitKeySize = "255";
      _Location = "";
      _Logfile = "";
      _MapToInt = false;
      _MapToLongVarchar = "-1";
      _MapToWVarchar = true;
      _MaximumColumnSize = "16000";
      _MaxLogFileSize = "";
      _Offline = false;
      _OFXPassword = "";
      _OFXUser = "";
      _OFXVersion = "102";
      _Other = "";
      _ProxyAuthScheme = "";
      _ProxyAutoDetect = true;
      _ProxyPassword = "";
      _ProxyPort = "";
      _ProxyServer = "";
      _ProxySSLType = "";
      _ProxyUser = "";
      _PseudoColumns = "";
      _QueryCache = "";
      _Readonly = false;
      _RTK = "";
      _SSLCert = "";
      _Tables = "";
      _Timeout = "60";
      _UpperCaseIdentifiers = false;
      _Verbosity = "1";
      // Drops only the stored undocumented values; the cached list of accepted undocumented names
      // survives Clear and is not rebuilt.
      _undocumentedProperties = null;
    }

    public override ICollection Keys {
      get { 
        // Filled once per instance, in a fixed order, with the fifty spaced display names.
        // Undocumented names are never included, so enumerating Keys does not show them.
        if(_validKeyWords == null) { 
          List<string> keyWords = new List<string>();
          keyWords.Add("Account Id");
          keyWords.Add("Account Type");
          keyWords.Add("Application Id");
          keyWords.Add("Application Version");
          keyWords.Add("Auto Cache");
          keyWords.Add("Bank Id");
          keyWords.Add("Broker Id");
          keyWords.Add("Cache Connection");
          keyWords.Add("Cache Location");
          keyWords.Add("Cache Metadata");
          keyWords.Add("CC Number");
          keyWords.Add("Client UID");
          keyWords.Add("FI Id");
          keyWords.Add("FI Organization Name");
          keyWords.Add("Firewall Password");
          keyWords.Add("Firewall Port");
          keyWords.Add("Firewall Server");
          keyWords.Add("Firewall Type");
          keyWords.Add("Firewall User");
          keyWords.Add("FI Url");
          keyWords.Add("Include Dual Table");
          keyWords.Add("Limit Key Size");
          keyWords.Add("Location");
          keyWords.Add("Logfile");
          keyWords.Add("Map To Int");
          keyWords.Add("Map To Long Varchar");
          keyWords.Add("Map To WVarchar");
          keyWords.Add("Maximum Column Size");
          keyWords.Add("Max Log File Size");
          keyWords.Add("Offline");
          keyWords.Add("OFX Password");
          keyWords.Add("OFX User");
          keyWords.Add("OFX Version");
          keyWords.Add("Other");
          keyWords.Add("Proxy Auth Scheme");
          keyWords.Add("Proxy Auto Detect");
          keyWords.Add("Proxy Password");
          keyWords.Add("Proxy Port");
          keyWords.Add("Proxy Server");
          keyWords.Add("Proxy SSL Type");
          keyWords.Add("Proxy User");
          keyWords.Add("Pseudo Columns");
          keyWords.Add("Query Cache");
          keyWords.Add("Readonly");
          keyWords.Add("RTK");
          keyWords.Add("SSL Cert");
          keyWords.Add("Tables");
          keyWords.Add("Timeout");
          keyWords.Add("Upper Case Identifiers");
          keyWords.Add("Verbosity");
          // Copied into an array and wrapped read-only so callers cannot add to or alter the
          // cached list.
          _validKeyWords = new ReadOnlyCollection<string>(keyWords.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Compares against the spaced display name only. Remove("Account Id") and Remove("ACCOUNT ID")
    /// work, but Remove("AccountId") returns false even though the indexer accepts that spelling.
    /// </summary>
    public override bool Remove(string key) {
      // Each field is reset only after base.Remove reports that the key was present, so removing a
      // setting that was never stored returns false. The reset value must match the one assigned
      // in Clear and the DefaultValue attribute.
      if(_comparer.Compare(key, "Account Id") == 0 && base.Remove(key)) { 
        _AccountId = "";
        return true;
      }
      if(_comparer.Compare(key, "Account Type") == 0 && base.Remove(key)) { 
        // One of the few non-empty defaults. After Remove("Account Type") the getter again returns
        // CHECKING, while the connection string no longer contains the key.
        _AccountType = "CHECKING";
        return true;
      }
      if(_comparer.Compare(key, "Application Id") == 0 && base.Remove(key)) { 
        _ApplicationId = "";
        return true;
      }
      if(_comparer.Compare(key, "Application Version") == 0 && base.Remove(key)) { 
        _ApplicationVersion = "";
        return true;
      }
      if(_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) { 
        _AutoCache = false;
        return true;
      }
      if(_comparer.Compare(key, "Bank Id") == 0 && base.Remove(key)) { 
        _BankId = "";
        return true;
      }
      if(_comparer.Compare(key, "Broker Id") == 0 && base.Remove(key)) { 
        _BrokerId = "";
        return true;
      }
      if(_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) { 
        _CacheConnection = "";
        return true;
      }
      if(_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) { 
        _CacheLocation = "";
        return true;
      }
      if(_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) { 
        _CacheMetadata = false;
        return true;
      }
      if(_comparer.Compare(key, "CC Number") == 0 && base.Remove(key)) { 
        _CCNumber = "";
        return true;
      }
      if(_comparer.Compare(key, "Client UID") == 0 && base.Remove(key)) { 
        _ClientUID = "";
        return true;
      }
      if(_comparer.Compare(key, "FI Id") == 0 && base.Remove(key)) { 
        _FIId = "";
        return true;
      }
      if(_comparer.Compare(key, "FI Organization Name") == 0 && base.Remove(key)) { 
        _FIOrganizationName = "";
        return true;
      }
      if(_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) { 
        _FirewallPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) { 
        _FirewallPort = "";
        return true;
      }
      if(_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) { 
        _FirewallServer = "";
        return true;
      }
      if(_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) { 
        _FirewallType = "NONE";
        return true;
      }
      if(_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) { 
        _FirewallUser = "";
        return true;
      }
      if(_comparer.Compare(key, "FI Url") == 0 && base.Remove(key)) { 
        _FIUrl = "";
        return true;
      }
      if(_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key)) { 
        _IncludeDualTable = false;
        return true;
      }
      if(_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key)) { 
        // Numeric defaults are restored as text, here "255", because the backing field is a
        // string.
        _LimitKeySize = "255";
        return true;
      }
      if(_comparer.Compare(key, "Location") == 0 && base.Remove(key)) { 
        _Location = "";
        return true;
      }
      if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) { 
        _Logfile = "";
        return true;
      }
      if(_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key)) { 
        _MapToInt = false;
        return true;
      }
      if(_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key)) { 
        _MapToLongVarchar = "-1";
        return true;
      }
      if(_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key)) { 
        // Restored to true, so removing Map To WVarchar leaves it true; only an explicit false
        // sets it false.
        _MapToWVarchar = true;
        return true;
      }
      if(_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) { 
        _MaximumColumnSize = "16000";
        return true;
      }
      if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) { 
        _MaxLogFileSize = "";
        return true;
      }
      if(_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) { 
        _Offline = false;
        return true;
      }
      if(_comparer.Compare(key, "OFX Password") == 0 && base.Remove(key)) { 
        _OFXPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "OFX User") == 0 && base.Remove(key)) { 
        _OFXUser = "";
        return true;
      }
      if(_comparer.Compare(key, "OFX Version") == 0 && base.Remove(key)) { 
        _OFXVersion = "102";
        return true;
      }
      if(_comparer.Compare(key, "Other") == 0 && base.Remove(key)) { 
        _Other = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) { 
        _ProxyAuthScheme = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) { 
        _ProxyAutoDetect = true;
        return true;
      }
      if(_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) { 
        _ProxyPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) { 
        _ProxyPort = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) { 
        _ProxyServer = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) { 
        _ProxySSLType = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) { 
        _ProxyUser = "";
        return true;
      }
      if(_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) { 
        _PseudoColumns = "";
        return true;
      }
      if(_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) { 
        _QueryCache = "";
        return true;
      }
      if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) { 
        _Readonly = false;
        return true;
      }
      if(_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) { 
        _RTK = "";
        return true;
      }
      if(_comparer.Compare(key, "SSL Cert") == 0 && base.Remove(key)) { 
        _SSLCert = "";
        return true;
      }
      if(_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) { 
        _Tables = "";
        return true;
      }
      if(_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) { 
        _Timeout = "60";
        return true;
      }
      if(_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key)) { 
        _UpperCaseIdentifiers = false;
        return true;
      }
      if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) { 
        _Verbosity = "1";
        return true;
      }
      // Undocumented keywords never match, so this returns false for them, and their values stay
      // in the side dictionary until Clear.
      return false;
    }

    /// <summary>
    /// Returns the exception instead of throwing it, so callers write throw InvalidKeyword(key) and
    /// the stack trace starts at the calling accessor.
    /// </summary>
    Exception InvalidKeyword(string keyword) {
      return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Every property setter calls this with its display name, so the base dictionary holds spaced
    /// keys and text values, for example Auto Cache=True. Convert.ToString turns a null value into
    /// the empty string.
    /// </summary>
    void SetValue(string key, object value) {
      base[key] = Convert.ToString(value);
    }

    public override bool TryGetValue(string key, out object value) {
      // Removes every run of whitespace, so "Account Id", "Account  Id" and "AccountId" all reduce
      // to accountid for the ignore-case comparisons below. A null key makes Regex.Replace throw
      // ArgumentNullException.
      key = Regex.Replace(key, @"\s+", String.Empty);
      // Stays null when nothing matches; the false result is what the indexer getter turns into
      // ArgumentException.
      value = null;
      if(_comparer.Compare(key, "accountid") == 0) { 
        // Values are read through the properties, so the result reflects the backing field even
        // when the base dictionary has no entry, for example a default after Clear.
        value = AccountId;
        return true;
      }
      if(_comparer.Compare(key, "accounttype") == 0) { 
        value = AccountType;
        return true;
      }
      if(_comparer.Compare(key, "applicationid") == 0) { 
        value = ApplicationId;
        return true;
      }
      if(_comparer.Compare(key, "applicationversion") == 0) { 
        value = ApplicationVersion;
        return true;
      }
      if(_comparer.Compare(key, "autocache") == 0) { 
        // Boolean settings are returned as bool, not as the text stored in the base dictionary.
        value = AutoCache;
        return true;
      }
      if(_comparer.Compare(key, "bankid") == 0) { 
        value = BankId;
        return true;
      }
      if(_comparer.Compare(key, "brokerid") == 0) { 
        value = BrokerId;
        return true;
      }
      if(_comparer.Compare(key, "cacheconnection") == 0) { 
        value = CacheConnection;
        return true;
      }
      if(_comparer.Compare(key, "cachelocation") == 0) { 
        value = CacheLocation;
        return true;
      }
      if(_comparer.Compare(key, "cachemetadata") == 0) { 
        value = CacheMetadata;
        return true;
      }
      if(_comparer.Compare(key, "ccnumber") == 0) { 
        value = CCNumber;
        return true;
      }
      if(_comparer.Compare(key, "clientuid") == 0) { 
        value = ClientUID;
        return true;
      }
      if(_comparer.Compare(key, "fiid") == 0) { 
        value = FIId;
        return true;
      }
      if(_comparer.Compare(key, "fiorganizationname") == 0) { 
        value = FIOrganizationName;
        return true;
      }
      if(_comparer.Compare(key, "firewallpassword") == 0) { 
        value = FirewallPassword;
        return true;
      }
      if(_comparer.Compare(key, "firewallport") == 0) { 
        value = FirewallPort;
        return true;
      }
      if(_comparer.Compare(key, "firewallserver") == 0) { 
        value = FirewallServer;
        return true;
      }
      if(_comparer.Compare(key, "firewalltype") == 0) { 
        value = FirewallType;
        return true;
      }
      if(_comparer.Compare(key, "firewalluser") == 0) { 
        value = FirewallUser;
        return true;
      }
      if(_comparer.Compare(key, "fiurl") == 0) { 
        value = FIUrl;
        return true;
      }
      if(_comparer.Compare(key, "includedualtable") == 0) { 
        value = IncludeDualTable;
        return true;
      }
      if(_comparer.Compare(key, "limitkeysize") == 0) { 
        value = LimitKeySize;
        return true;
      }
      if(_comparer.Compare(key, "location") == 0) { 
        value = Location;
        return true;
      }
      if(_comparer.Compare(key, "logfile") == 0) { 
        value = Logfile;
        return true;
      }
      if(_comparer.Compare(key, "maptoint") == 0) { 
        value = MapToInt;
        return true;
      }
      if(_comparer.Compare(key, "maptolongvarchar") == 0) { 
        value = MapToLongVarchar;
        return true;
      }
      if(_comparer.Compare(key, "maptowvarchar") == 0) { 
        value = MapToWVarchar;
        return true;
      }
      if(_comparer.Compare(key, "maximumcolumnsize") == 0) { 
        value = MaximumColumnSize;
        return true;
      }
      if(_comparer.Compare(key, "maxlogfilesize") == 0) { 
        value = MaxLogFileSize;
        return true;
      }
      if(_comparer.Compare(key, "offline") == 0) { 
        value = Offline;
        return true;
      }
      if(_comparer.Compare(key, "ofxpassword") == 0) { 
        value = OFXPassword;
        return true;
      }
      if(_comparer.Compare(key, "ofxuser") == 0) { 
        value = OFXUser;
        return true;
      }
      if(_comparer.Compare(key, "ofxversion") == 0) { 
        value = OFXVersion;
        return true;
      }
      if(_comparer.Compare(key, "other") == 0) { 
        value = Other;
        return true;
      }
      if(_comparer.Compare(key, "proxyauthscheme") == 0) { 
        value = ProxyAuthScheme;
        return true;
      }
      if(_comparer.Compare(key, "proxyautodetect") == 0) { 
        value = ProxyAutoDetect;
        return true;
      }
      if(_comparer.Compare(key, "proxypassword") == 0) { 
        value = ProxyPassword;
        return true;
      }
      if(_comparer.Compare(key, "proxyport") == 0) { 
        value = ProxyPort;
        return true;
      }
      if(_comparer.Compare(key, "proxyserver") == 0) { 
        value = ProxyServer;
        return true;
      }
      if(_comparer.Compare(key, "proxyssltype") == 0) { 
        value = ProxySSLType;
        return true;
      }
      if(_comparer.Compare(key, "proxyuser") == 0) { 
        value = ProxyUser;
        return true;
      }
      if(_comparer.Compare(key, "pseudocolumns") == 0) { 
        value = PseudoColumns;
        return true;
      }
      if(_comparer.Compare(key, "querycache") == 0) { 
        value = QueryCache;
        return true;
      }
      if(_comparer.Compare(key, "readonly") == 0) { 
        value = Readonly;
        return true;
      }
      if(_comparer.Compare(key, "rtk") == 0) { 
        value = RTK;
        return true;
      }
      if(_comparer.Compare(key, "sslcert") == 0) { 
        value = SSLCert;
        return true;
      }
      if(_comparer.Compare(key, "tables") == 0) { 
        value = Tables;
        return true;
      }
      if(_comparer.Compare(key, "timeout") == 0) { 
        value = Timeout;
        return true;
      }
      if(_comparer.Compare(key, "uppercaseidentifiers") == 0) { 
        value = UpperCaseIdentifiers;
        return true;
      }
      if(_comparer.Compare(key, "verbosity") == 0) { 
        value = Verbosity;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Values for accepted undocumented keywords, keyed by the lowercased, space-free name, and set
    /// back to null by Clear. Nothing writes them into the base dictionary, so they never appear in
    /// ConnectionString.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        // Created on demand, so the getter never returns null, including right after Clear.
        if(_undocumentedProperties == null) { 
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Accepted undocumented names, built on first use and kept for the life of the instance. Clear
    /// does not reset it, so a later change to the provider setting is not seen by an existing
    /// builder.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if(_providerUndocumentedPropertyList == null) {
          // A fresh list on each call, so the names appended below never change the built-in set
          // used by other instances.
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          // Comma-separated names from the provider settings; null or empty leaves only the
          // built-in names.
          string undocumentedPropertiesString = App.Items.ProviderSettings.p.U("UndocumentedProperties");
          if(!string.IsNullOrEmpty(undocumentedPropertiesString)){
            // RemoveEmptyEntries drops the gap in input such as a,,b, but an entry made only of
            // spaces survives and becomes the empty string after normalising.
            string[] undocumentedPropertyList = undocumentedPropertiesString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string undocumentedProperty in undocumentedPropertyList) {
              // Brought to the same shape TrySetValue produces, for example " Max Precision"
              // becomes maxprecision, because the later Contains check compares exactly.
              string formattedProperty = Regex.Replace(undocumentedProperty.ToLower(), "\\s+", string.Empty); 
              _providerUndocumentedPropertyList.Add(formattedProperty);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    private static List<string> GetDefaultUndocumentedPropertyList() {
      // Entries are lowercase and space-free because TrySetValue looks them up with List.Contains,
      // which is case-sensitive. timeout is also the Timeout property's keyword, and TrySetValue
      // checks that property first, so this entry is never reached.
      return new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" });
    }

    /// <summary>
    /// Unlike TryGetValue, this also lowercases the keyword; the ignore-case comparisons do not
    /// need it, but the case-sensitive lookup in the undocumented list at the end does. Example:
    /// this["Auto Cache"] = "true" becomes autocache, sets AutoCache to true, and SetValue stores
    /// Auto Cache=True.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();
      if(_comparer.Compare(key, "accountid") == 0) { 
        // Assigns through the property, not the field, so SetValue keeps the base dictionary in
        // step; Convert.ToString maps null to the empty string.
        AccountId = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "accounttype") == 0) { 
        AccountType = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "applicationid") == 0) { 
        ApplicationId = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "applicationversion") == 0) { 
        ApplicationVersion = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "autocache") == 0) { 
        // Convert.ToBoolean accepts a bool, a number (non-zero is true) or the text true or false
        // in any case with surrounding spaces. Other text such as 1 or yes throws FormatException,
        // and null gives false.
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "bankid") == 0) { 
        BankId = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "brokerid") == 0) { 
        BrokerId = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "cacheconnection") == 0) { 
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "cachelocation") == 0) { 
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "cachemetadata") == 0) { 
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "ccnumber") == 0) { 
        CCNumber = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "clientuid") == 0) { 
        ClientUID = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "fiid") == 0) { 
        FIId = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "fiorganizationname") == 0) { 
        FIOrganizationName = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "firewallpassword") == 0) { 
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "firewallport") == 0) { 
        FirewallPort = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "firewallserver") == 0) { 
        FirewallServer = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "firewalltype") == 0) { 
        FirewallType = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "firewalluser") == 0) { 
        FirewallUser = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "fiurl") == 0) { 
        FIUrl = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "includedualtable") == 0) { 
        IncludeDualTable = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "limitkeysize") == 0) { 
        LimitKeySize = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "location") == 0) { 
        Location = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "logfile") == 0) { 
        Logfile = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "maptoint") == 0) { 
        MapToInt = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "maptolongvarchar") == 0) { 
        MapToLongVarchar = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "maptowvarchar") == 0) { 
        MapToWVarchar = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "maximumcolumnsize") == 0) { 
        MaximumColumnSize = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "maxlogfilesize") == 0) { 
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "offline") == 0) { 
        // A parsed connection string supplies text, so Offline=yes fails here with FormatException
        // rather than as an unknown keyword.
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "ofxpassword") == 0) { 
        OFXPassword = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "ofxuser") == 0) { 
        OFXUser = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "ofxversion") == 0) { 
        OFXVersion = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "other") == 0) { 
        Other = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "proxyauthscheme") == 0) { 
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "proxyautodetect") == 0) { 
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "proxypassword") == 0) { 
        ProxyPassword = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "proxyport") == 0) { 
        ProxyPort = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "proxyserver") == 0) { 
        ProxyServer = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "proxyssltype") == 0) { 
        ProxySSLType = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "proxyuser") == 0) { 
        ProxyUser = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "pseudocolumns") == 0) { 
        PseudoColumns = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "querycache") == 0) { 
        QueryCache = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "readonly") == 0) { 
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "rtk") == 0) { 
        RTK = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "sslcert") == 0) { 
        SSLCert = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "tables") == 0) { 
        Tables = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "timeout") == 0) { 
        // Timeout is matched here before the undocumented list, so its value goes to the property
        // and the connection string, never to the side dictionary.
        Timeout = Convert.ToString(value);
        return true;
      }
      if(_comparer.Compare(key, "uppercaseidentifiers") == 0) { 
        UpperCaseIdentifiers = Convert.ToBoolean(value);
        return true;
      }
      if(_comparer.Compare(key, "verbosity") == 0) { 
        Verbosity = Convert.ToString(value);
        return true;
      }
      // Reached only when no documented keyword matched. The text is stored in the side
      // dictionary, overwriting an earlier value for the same name, and is not added to the
      // connection string.
      if(ProviderUndocumentedPropertyList.Contains(key)) {
        UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      }
      // Any other keyword returns false, which the indexer reports as ArgumentException; inside a
      // ConnectionString assignment that aborts the whole assignment.
      return false;
    }
  }
}
