/*
 * Holds one set of connection settings in inherited typed properties and maps them to 57 named
 * settings. Each setting can be written three ways: a spaced display name such as "Max Log File
 * Size", a compact PascalCase name such as "MaxLogFileSize", and a lowercase key such as
 * "maxlogfilesize". Disconnect and HasSetting restore defaults, TryGetSetting and SetSetting read
 * and write a property by lowercase key, GetSetting and RemoveSetting recognize the display and
 * compact spellings, and Apply copies every value as text into a PropertyMap wherever no entry
 * exists yet. Each of these walks an if-else chain in the order GetSettingNames lists the names,
 * so the first match wins. Property names do not follow setting names (the "Password" setting
 * lives in Filter, "Cache Location" in Password), so a new or changed setting must use the same
 * property in every method.
 */
using System;
using System.Collections.Generic;

namespace ConnectionProperties {
/// <summary>
/// Sealed subclass that supplies the concrete name-to-property table for ProviderSettingsBase. It
/// declares no fields of its own; every value it reads or writes is an inherited property, and each
/// setting maps to the same property in all seven methods.
/// </summary>
internal sealed class ProviderSettings : ProviderSettingsBase
{
    /// <summary>
    /// Resets all 57 backing properties to their defaults in one pass, in the order GetSettingNames
    /// lists them. The values are exactly the ones HasSetting restores one at a time, so a changed
    /// default has to be edited in both methods to keep them equal. After this call, Apply writes
    /// these defaults for any key its map lacks.
    /// </summary>
    public override void Disconnect()
    {
        // UseSsl backs the "Auto Cache" setting. Every assignment below follows the same name
        // order, so the Nth line here belongs to the Nth name in GetSettingNames.
        UseSsl = false;
        // Port backs "Batch Size"; it is an int, so SetSetting converts its input with
        // Convert.ToInt32.
        this.Port = 0;
        Server = "";
        this.Database = "";
        User = "";
        // This Password property backs "Cache Location", not the "Password" setting. Its default
        // is a path kept as literal text with the %APPDATA% variable unexpanded; nothing in this
        // class expands it.
        Password = "%APPDATA%\\EvdeFen\\OracleSalesCloud Data Provider";
        this.Pooling = false;
        Schema = "";
        // Timeout backs "Cache Tolerance". The "Timeout" setting is stored in Threads instead.
        Timeout = 600;
        this.ApiVersion = "";
        Verbose = false;
        // Logging backs "Expand Fields" and is one of the few booleans whose default is true.
        Logging = true;
        LogFile = "";
        MaxRows = 0;
        Culture = "";
        // Domain backs "Firewall Type" and defaults to the word NONE rather than an empty string.
        Domain = "NONE";
        ProxyHost = "";
        // ProxyUser backs "Generate Schema Files", so it holds the mode word Never rather than a
        // user name.
        this.ProxyUser = "Never";
        ProxyPassword = "";
        // ProxyEnabled backs "Include Custom Fields" and defaults to true.
        this.ProxyEnabled = true;
        UseCache = false;
        ReadOnly = false;
        // CacheTimeout backs "Limit Key Size"; HasSetting restores the same 255.
        this.CacheTimeout = 255;
        // CachePath backs "Location"; its default is the Cache Location path with a further Schema
        // folder appended.
        CachePath = "%APPDATA%\\EvdeFen\\OracleSalesCloud Data Provider\\Schema";
        Locale = "";
        // Token backs "Log Modules" and starts empty.
        this.Token = ""; 
        Compress = false;
        this.Trace = false;
        // TraceFile backs "Map To Long Varchar" and is a string, so its default "-1" is text, not
        // a number.
        this.TraceFile = "-1";
        // SkipSchema backs "Map To WVarchar" and defaults to true.
        this.SkipSchema = true;
        // PageSize backs "Maximum Column Size". The "Pagesize" setting is BatchSize, set further
        // down.
        this.PageSize = 16000;
        // RetryCount backs "Max Log File Count". Attempts, which backs "Max Rows", shares the same
        // -1 default.
        this.RetryCount = -1;
        // Endpoint backs "Max Log File Size" and keeps the size as text with its unit. Nothing in
        // this class parses it.
        Endpoint = "100MB";
        this.Attempts = -1;
        this.IncludeDeleted = false;
        OrderBy = "";
        // BatchSize backs the "Pagesize" setting, so TryGetSetting("pagesize") reads this 100.
        this.BatchSize = 100;
        // Filter backs the "Password" setting; it is read and written under the names "password"
        // and "Password".
        this.Filter = "";
        // Certificate backs "Proxy Auth Scheme" and defaults to the scheme word BASIC.
        Certificate = "BASIC";
        // Encrypt backs "Proxy Auto Detect" and defaults to true.
        this.Encrypt = true;
        this.KeyFile = "";
        this.Realm = "";
        // LockTimeout backs "Proxy Port" and is an int.
        this.LockTimeout = 80;
        this.Scope = "";
        // Tenant backs "Proxy SSL Type" and defaults to AUTO.
        this.Tenant = "AUTO";
        this.ClientId = "";
        this.ClientSecret = "";
        this.AllowInsecure = false;
        this.Region = "";
        this.Instance = "";
        this.Service = "";
        // Threads backs the "Timeout" setting and is an int.
        this.Threads = 60;
        this.Debug = false;
        this.Prefix = "";
        this.Suffix = "";
        // Host backs "Verbosity" and is a string, so its default is the text "1".
        this.Host = "1";
        // Url backs "Views", the last of the 57 names.
        this.Url = "";
    }
    /// <summary>
    /// Besides answering, this method resets: when given a spaced display name it restores only
    /// that setting's property to the default Disconnect uses and returns true. Text that matches
    /// no spaced name changes nothing and returns false. Example: HasSetting("Max Rows") sets
    /// Attempts to -1 and returns true, and every other property keeps its value.
    /// </summary>
    public override bool HasSetting(string b)
    {
        // Each test compares against the spaced display name only. The chain stops at the first
        // match, so at most one property changes per call.
        if (KeyComparer.Compare(b, "Auto Cache") == 0) {
            this.UseSsl = false;
            return true;
        } else if (KeyComparer.Compare(b, "Batch Size") == 0) {
            this.Port = 0;
            return true;
        } else if (KeyComparer.Compare(b, "Browsable Schemas") == 0) {
            this.Server = "";
            return true;
        } else if (KeyComparer.Compare(b, "Cache Connection") == 0) {
            this.Database = "";
            return true;
        } else if (KeyComparer.Compare(b, "Cache Driver") == 0) {
            this.User = "";
            return true;
        } else if (KeyComparer.Compare(b, "Cache Location") == 0) {
            // "Cache Location" resets the Password property to the %APPDATA% path text.
            this.Password = "%APPDATA%\\EvdeFen\\OracleSalesCloud Data Provider";
            return true;
        } else if (KeyComparer.Compare(b, "Cache Metadata") == 0) {
            this.Pooling = false;
            return true;
        } else if (KeyComparer.Compare(b, "Cache Provider") == 0) {
            this.Schema = "";
            return true;
        } else if (KeyComparer.Compare(b, "Cache Tolerance") == 0) {
            this.Timeout = 600;
            return true;
        } else if (KeyComparer.Compare(b, "Default Domain") == 0) {
            // "Default Domain" resets ApiVersion to empty text.
            this.ApiVersion = "";
            return true;
        } else if (KeyComparer.Compare(b, "Enable Foreign Key Detection") == 0) {
            this.Verbose = false;
            return true;
        } else if (KeyComparer.Compare(b, "Expand Fields") == 0) {
            this.Logging = true;
            return true;
        } else if (KeyComparer.Compare(b, "Firewall Password") == 0) {
            this.LogFile = "";
            return true;
        } else if (KeyComparer.Compare(b, "Firewall Port") == 0) {
            this.MaxRows = 0;
            return true;
        } else if (KeyComparer.Compare(b, "Firewall Server") == 0) {
            this.Culture = "";
            return true;
        } else if (KeyComparer.Compare(b, "Firewall Type") == 0) {
            // "Firewall Type" restores Domain to NONE, matching Disconnect.
            this.Domain = "NONE";
            return true;
        } else if (KeyComparer.Compare(b, "Firewall User") == 0) {
            this.ProxyHost = "";
            return true;
        } else if (KeyComparer.Compare(b, "Generate Schema Files") == 0) {
            // "Generate Schema Files" restores ProxyUser to Never.
            this.ProxyUser = "Never";
            return true;
        } else if (KeyComparer.Compare(b, "Host URL") == 0) {
            this.ProxyPassword = "";
            return true;
        } else if (KeyComparer.Compare(b, "Include Custom Fields") == 0) {
            this.ProxyEnabled = true;
            return true;
        } else if (KeyComparer.Compare(b, "Include Custom Objects") == 0) {
            this.UseCache = false;
            return true;
        } else if (KeyComparer.Compare(b, "Include Dual Table") == 0) {
            this.ReadOnly = false;
            return true;
        } else if (KeyComparer.Compare(b, "Limit Key Size") == 0) {
            this.CacheTimeout = 255;
            return true;
        } else if (KeyComparer.Compare(b, "Location") == 0) {
            // "Location" resets CachePath to the Schema folder path.
            this.CachePath = "%APPDATA%\\EvdeFen\\OracleSalesCloud Data Provider\\Schema";
            return true;
        } else if (KeyComparer.Compare(b, "Logfile") == 0) {
            this.Locale = "";
            return true;
        } else if (KeyComparer.Compare(b, "Log Modules") == 0) {
            this.Token = ""; 
            return true;
        } else if (KeyComparer.Compare(b, "Map Bigint To Varchar") == 0) {
            this.Compress = false;
            return true;
        } else if (KeyComparer.Compare(b, "Map To Int") == 0) {
            this.Trace = false;
            return true;
        } else if (KeyComparer.Compare(b, "Map To Long Varchar") == 0) {
            // "Map To Long Varchar" resets TraceFile to the text "-1".
            this.TraceFile = "-1";
            return true;
        } else if (KeyComparer.Compare(b, "Map To WVarchar") == 0) {
            this.SkipSchema = true;
            return true;
        } else if (KeyComparer.Compare(b, "Maximum Column Size") == 0) {
            this.PageSize = 16000;
            return true;
        } else if (KeyComparer.Compare(b, "Max Log File Count") == 0) {
            this.RetryCount = -1;
            return true;
        } else if (KeyComparer.Compare(b, "Max Log File Size") == 0) {
            // "Max Log File Size" resets Endpoint to "100MB".
            this.Endpoint = "100MB";
            return true;
        } else if (KeyComparer.Compare(b, "Max Rows") == 0) {
            this.Attempts = -1;
            return true;
        } else if (KeyComparer.Compare(b, "Offline") == 0) {
            this.IncludeDeleted = false;
            return true;
        } else if (KeyComparer.Compare(b, "Other") == 0) {
            this.OrderBy = "";
            return true;
        } else if (KeyComparer.Compare(b, "Pagesize") == 0) {
            // "Pagesize" resets BatchSize to 100; PageSize is left alone.
            this.BatchSize = 100;
            return true;
        } else if (KeyComparer.Compare(b, "Password") == 0) {
            // The "Password" setting resets Filter and leaves the Password property untouched.
            this.Filter = "";
            return true;
        } else if (KeyComparer.Compare(b, "Proxy Auth Scheme") == 0) {
            this.Certificate = "BASIC";
            return true;
        } else if (KeyComparer.Compare(b, "Proxy Auto Detect") == 0) {
            this.Encrypt = true;
            return true;
        } else if (KeyComparer.Compare(b, "Proxy Exceptions") == 0) {
            this.KeyFile = "";
            return true;
        } else if (KeyComparer.Compare(b, "Proxy Password") == 0) {
            this.Realm = "";
            return true;
        } else if (KeyComparer.Compare(b, "Proxy Port") == 0) {
            // "Proxy Port" resets LockTimeout to 80.
            this.LockTimeout = 80;
            return true;
        } else if (KeyComparer.Compare(b, "Proxy Server") == 0) {
            this.Scope = "";
            return true;
        } else if (KeyComparer.Compare(b, "Proxy SSL Type") == 0) {
            this.Tenant = "AUTO";
            return true;
        } else if (KeyComparer.Compare(b, "Proxy User") == 0) {
            this.ClientId = "";
            return true;
        } else if (KeyComparer.Compare(b, "Pseudo Columns") == 0) {
            this.ClientSecret = "";
            return true;
        } else if (KeyComparer.Compare(b, "Readonly") == 0) {
            this.AllowInsecure = false;
            return true;
        } else if (KeyComparer.Compare(b, "RTK") == 0) {
            this.Region = "";
            return true;
        } else if (KeyComparer.Compare(b, "SSL Server Cert") == 0) {
            this.Instance = "";
            return true;
        } else if (KeyComparer.Compare(b, "Tables") == 0) {
            this.Service = "";
            return true;
        } else if (KeyComparer.Compare(b, "Timeout") == 0) {
            // "Timeout" resets Threads, not the Timeout property.
            this.Threads = 60;
            return true;
        } else if (KeyComparer.Compare(b, "Upper Case Identifiers") == 0) {
            this.Debug = false;
            return true;
        } else if (KeyComparer.Compare(b, "User Defined Views") == 0) {
            this.Prefix = "";
            return true;
        } else if (KeyComparer.Compare(b, "Username") == 0) {
            this.Suffix = "";
            return true;
        } else if (KeyComparer.Compare(b, "Verbosity") == 0) {
            // "Verbosity" resets Host to the text "1".
            this.Host = "1";
            return true;
        } else if (KeyComparer.Compare(b, "Views") == 0) {
            this.Url = "";
            return true;
        } else {
            // No spaced name matched, so no property was touched.
            return false;
        }
    }
    /// <summary>
    /// Builds a new list on each call holding the 57 spaced display names, in the order every other
    /// method tests them. Each caller gets its own list, so adding to or removing from it does not
    /// affect later calls. These are the spellings HasSetting matches and GetSetting returns.
    /// </summary>
    public override List<string> GetSettingNames()
    {
        List<string> list = new List<string>();
        list.Add("Auto Cache");
        list.Add("Batch Size");
        list.Add("Browsable Schemas");
        list.Add("Cache Connection");
        list.Add("Cache Driver");
        list.Add("Cache Location");
        list.Add("Cache Metadata");
        list.Add("Cache Provider");
        list.Add("Cache Tolerance");
        list.Add("Default Domain");
        list.Add("Enable Foreign Key Detection");
        list.Add("Expand Fields");
        list.Add("Firewall Password");
        list.Add("Firewall Port");
        list.Add("Firewall Server");
        list.Add("Firewall Type");
        list.Add("Firewall User");
        list.Add("Generate Schema Files");
        list.Add("Host URL");
        list.Add("Include Custom Fields");
        list.Add("Include Custom Objects");
        list.Add("Include Dual Table");
        list.Add("Limit Key Size");
        list.Add("Location");
        list.Add("Logfile");
        list.Add("Log Modules");
        list.Add("Map Bigint To Varchar");
        list.Add("Map To Int");
        list.Add("Map To Long Varchar");
        list.Add("Map To WVarchar");
        list.Add("Maximum Column Size");
        list.Add("Max Log File Count");
        list.Add("Max Log File Size");
        list.Add("Max Rows");
        list.Add("Offline");
        list.Add("Other");
        list.Add("Pagesize");
        list.Add("Password");
        list.Add("Proxy Auth Scheme");
        list.Add("Proxy Auto Detect");
        list.Add("Proxy Exceptions");
        list.Add("Proxy Password");
        list.Add("Proxy Port");
        list.Add("Proxy Server");
        list.Add("Proxy SSL Type");
        list.Add("Proxy User");
        list.Add("Pseudo Columns");
        list.Add("Readonly");
        list.Add("RTK");
        list.Add("SSL Server Cert");
        list.Add("Tables");
        list.Add("Timeout");
        list.Add("Upper Case Identifiers");
        list.Add("User Defined Views");
        list.Add("Username");
        list.Add("Verbosity");
        list.Add("Views");
        List<string> result;
        // The list is handed back as built: it is neither sorted nor made read-only.
        result = list;
        return result;
    }
    /// <summary>
    /// Answers whether the text names a known setting in either its compact or spaced spelling. It
    /// assigns nothing, so the setting's current value stays as it was. Example:
    /// RemoveSetting("ProxyPort") and RemoveSetting("Proxy Port") both take the same branch and
    /// return true.
    /// </summary>
    public override bool RemoveSetting(string b)
    {
        // The compact spelling is tested first and the spaced one second; either match ends the
        // chain.
        if (KeyComparer.Compare(b, "AutoCache") == 0 || KeyComparer.Compare(b, "Auto Cache") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "BatchSize") == 0 || KeyComparer.Compare(b, "Batch Size") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "BrowsableSchemas") == 0 || KeyComparer.Compare(b, "Browsable Schemas") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "CacheConnection") == 0 || KeyComparer.Compare(b, "Cache Connection") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "CacheDriver") == 0 || KeyComparer.Compare(b, "Cache Driver") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "CacheLocation") == 0 || KeyComparer.Compare(b, "Cache Location") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "CacheMetadata") == 0 || KeyComparer.Compare(b, "Cache Metadata") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "CacheProvider") == 0 || KeyComparer.Compare(b, "Cache Provider") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "CacheTolerance") == 0 || KeyComparer.Compare(b, "Cache Tolerance") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "DefaultDomain") == 0 || KeyComparer.Compare(b, "Default Domain") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "EnableForeignKeyDetection") == 0 || KeyComparer.Compare(b, "Enable Foreign Key Detection") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ExpandFields") == 0 || KeyComparer.Compare(b, "Expand Fields") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "FirewallPassword") == 0 || KeyComparer.Compare(b, "Firewall Password") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "FirewallPort") == 0 || KeyComparer.Compare(b, "Firewall Port") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "FirewallServer") == 0 || KeyComparer.Compare(b, "Firewall Server") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "FirewallType") == 0 || KeyComparer.Compare(b, "Firewall Type") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "FirewallUser") == 0 || KeyComparer.Compare(b, "Firewall User") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "GenerateSchemaFiles") == 0 || KeyComparer.Compare(b, "Generate Schema Files") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "HostURL") == 0 || KeyComparer.Compare(b, "Host URL") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "IncludeCustomFields") == 0 || KeyComparer.Compare(b, "Include Custom Fields") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "IncludeCustomObjects") == 0 || KeyComparer.Compare(b, "Include Custom Objects") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "IncludeDualTable") == 0 || KeyComparer.Compare(b, "Include Dual Table") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "LimitKeySize") == 0 || KeyComparer.Compare(b, "Limit Key Size") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Location") == 0 || KeyComparer.Compare(b, "Location") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Logfile") == 0 || KeyComparer.Compare(b, "Logfile") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "LogModules") == 0 || KeyComparer.Compare(b, "Log Modules") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MapBigintToVarchar") == 0 || KeyComparer.Compare(b, "Map Bigint To Varchar") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MapToInt") == 0 || KeyComparer.Compare(b, "Map To Int") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MapToLongVarchar") == 0 || KeyComparer.Compare(b, "Map To Long Varchar") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MapToWVarchar") == 0 || KeyComparer.Compare(b, "Map To WVarchar") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MaximumColumnSize") == 0 || KeyComparer.Compare(b, "Maximum Column Size") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MaxLogFileCount") == 0 || KeyComparer.Compare(b, "Max Log File Count") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MaxLogFileSize") == 0 || KeyComparer.Compare(b, "Max Log File Size") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "MaxRows") == 0 || KeyComparer.Compare(b, "Max Rows") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Offline") == 0 || KeyComparer.Compare(b, "Offline") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Other") == 0 || KeyComparer.Compare(b, "Other") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Pagesize") == 0 || KeyComparer.Compare(b, "Pagesize") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Password") == 0 || KeyComparer.Compare(b, "Password") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxyAuthScheme") == 0 || KeyComparer.Compare(b, "Proxy Auth Scheme") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxyAutoDetect") == 0 || KeyComparer.Compare(b, "Proxy Auto Detect") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxyExceptions") == 0 || KeyComparer.Compare(b, "Proxy Exceptions") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxyPassword") == 0 || KeyComparer.Compare(b, "Proxy Password") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxyPort") == 0 || KeyComparer.Compare(b, "Proxy Port") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxyServer") == 0 || KeyComparer.Compare(b, "Proxy Server") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxySSLType") == 0 || KeyComparer.Compare(b, "Proxy SSL Type") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "ProxyUser") == 0 || KeyComparer.Compare(b, "Proxy User") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "PseudoColumns") == 0 || KeyComparer.Compare(b, "Pseudo Columns") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Readonly") == 0 || KeyComparer.Compare(b, "Readonly") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "RTK") == 0 || KeyComparer.Compare(b, "RTK") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "SSLServerCert") == 0 || KeyComparer.Compare(b, "SSL Server Cert") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Tables") == 0 || KeyComparer.Compare(b, "Tables") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Timeout") == 0 || KeyComparer.Compare(b, "Timeout") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "UpperCaseIdentifiers") == 0 || KeyComparer.Compare(b, "Upper Case Identifiers") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "UserDefinedViews") == 0 || KeyComparer.Compare(b, "User Defined Views") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Username") == 0 || KeyComparer.Compare(b, "Username") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Verbosity") == 0 || KeyComparer.Compare(b, "Verbosity") == 0) {
            return true;
        } else if (KeyComparer.Compare(b, "Views") == 0 || KeyComparer.Compare(b, "Views") == 0) {
            return true;
        } else {
            // Unknown names return false, and again nothing changes.
            return false;
        }
    }
    /// <summary>
    /// Looks up a setting by its lowercase compact key and boxes the current property value into e:
    /// a bool or int property comes back boxed, a text property as its string. It returns false and
    /// leaves e null when no key matches, so callers must check the result before using e. Example:
    /// right after Disconnect, TryGetSetting("pagesize", out v) returns true with v holding the
    /// boxed int 100 from BatchSize.
    /// </summary>
    public override bool TryGetSetting(string b, out object e)
    {
        // Assigned before any test so that every path out of the method has set the out parameter,
        // as C# requires. The miss path relies on it still being null.
        e = null;
        if (KeyComparer.Compare(b, "autocache") == 0) {
            // The value is boxed, so later changes to UseSsl do not change what the caller already
            // holds.
            e = this.UseSsl;
            return true;
        } else if (KeyComparer.Compare(b, "batchsize") == 0) {
            e = this.Port;
            return true;
        } else if (KeyComparer.Compare(b, "browsableschemas") == 0) {
            e = this.Server;
            return true;
        } else if (KeyComparer.Compare(b, "cacheconnection") == 0) {
            e = this.Database;
            return true;
        } else if (KeyComparer.Compare(b, "cachedriver") == 0) {
            e = this.User;
            return true;
        } else if (KeyComparer.Compare(b, "cachelocation") == 0) {
            // The "cachelocation" key answers with the Password property.
            e = Password;
            return true;
        } else if (KeyComparer.Compare(b, "cachemetadata") == 0) {
            e = this.Pooling;
            return true;
        } else if (KeyComparer.Compare(b, "cacheprovider") == 0) {
            e = this.Schema;
            return true;
        } else if (KeyComparer.Compare(b, "cachetolerance") == 0) {
            // The "cachetolerance" key answers with Timeout, as a boxed int.
            e = this.Timeout;
            return true;
        } else if (KeyComparer.Compare(b, "defaultdomain") == 0) {
            e = this.ApiVersion;
            return true;
        } else if (KeyComparer.Compare(b, "enableforeignkeydetection") == 0) {
            e = this.Verbose;
            return true;
        } else if (KeyComparer.Compare(b, "expandfields") == 0) {
            e = this.Logging;
            return true;
        } else if (KeyComparer.Compare(b, "firewallpassword") == 0) {
            e = this.LogFile;
            return true;
        } else if (KeyComparer.Compare(b, "firewallport") == 0) {
            e = this.MaxRows;
            return true;
        } else if (KeyComparer.Compare(b, "firewallserver") == 0) {
            e = this.Culture;
            return true;
        } else if (KeyComparer.Compare(b, "firewalltype") == 0) {
            e = Domain;
            return true;
        } else if (KeyComparer.Compare(b, "firewalluser") == 0) {
            e = this.ProxyHost;
            return true;
        } else if (KeyComparer.Compare(b, "generateschemafiles") == 0) {
            e = this.ProxyUser;
            return true;
        } else if (KeyComparer.Compare(b, "hosturl") == 0) {
            e = this.ProxyPassword;
            return true;
        } else if (KeyComparer.Compare(b, "includecustomfields") == 0) {
            e = this.ProxyEnabled;
            return true;
        } else if (KeyComparer.Compare(b, "includecustomobjects") == 0) {
            e = this.UseCache;
            return true;
        } else if (KeyComparer.Compare(b, "includedualtable") == 0) {
            e = this.ReadOnly;
            return true;
        } else if (KeyComparer.Compare(b, "limitkeysize") == 0) {
            e = this.CacheTimeout;
            return true;
        } else if (KeyComparer.Compare(b, "location") == 0) {
            // The "location" key answers with CachePath.
            e = CachePath;
            return true;
        } else if (KeyComparer.Compare(b, "logfile") == 0) {
            e = this.Locale;
            return true;
        } else if (KeyComparer.Compare(b, "logmodules") == 0) {
            e = this.Token; 
            return true;
        } else if (KeyComparer.Compare(b, "mapbiginttovarchar") == 0) {
            e = this.Compress;
            return true;
        } else if (KeyComparer.Compare(b, "maptoint") == 0) {
            e = this.Trace;
            return true;
        } else if (KeyComparer.Compare(b, "maptolongvarchar") == 0) {
            // "maptolongvarchar" returns TraceFile as a string, so after Disconnect the caller
            // gets the text "-1", not an int.
            e = this.TraceFile;
            return true;
        } else if (KeyComparer.Compare(b, "maptowvarchar") == 0) {
            e = this.SkipSchema;
            return true;
        } else if (KeyComparer.Compare(b, "maximumcolumnsize") == 0) {
            e = this.PageSize;
            return true;
        } else if (KeyComparer.Compare(b, "maxlogfilecount") == 0) {
            e = this.RetryCount;
            return true;
        } else if (KeyComparer.Compare(b, "maxlogfilesize") == 0) {
            e = Endpoint;
            return true;
        } else if (KeyComparer.Compare(b, "maxrows") == 0) {
            e = this.Attempts;
            return true;
        } else if (KeyComparer.Compare(b, "offline") == 0) {
            e = this.IncludeDeleted;
            return true;
        } else if (KeyComparer.Compare(b, "other") == 0) {
            e = this.OrderBy;
            return true;
        } else if (KeyComparer.Compare(b, "pagesize") == 0) {
            // The "pagesize" key answers with BatchSize; PageSize answers "maximumcolumnsize".
            e = this.BatchSize;
            return true;
        } else if (KeyComparer.Compare(b, "password") == 0) {
            // The "password" key answers with Filter.
            e = this.Filter;
            return true;
        } else if (KeyComparer.Compare(b, "proxyauthscheme") == 0) {
            e = Certificate;
            return true;
        } else if (KeyComparer.Compare(b, "proxyautodetect") == 0) {
            e = this.Encrypt;
            return true;
        } else if (KeyComparer.Compare(b, "proxyexceptions") == 0) {
            e = this.KeyFile;
            return true;
        } else if (KeyComparer.Compare(b, "proxypassword") == 0) {
            e = this.Realm;
            return true;
        } else if (KeyComparer.Compare(b, "proxyport") == 0) {
            e = this.LockTimeout;
            return true;
        } else if (KeyComparer.Compare(b, "proxyserver") == 0) {
            e = this.Scope;
            return true;
        } else if (KeyComparer.Compare(b, "proxyssltype") == 0) {
            e = this.Tenant;
            return true;
        } else if (KeyComparer.Compare(b, "proxyuser") == 0) {
            e = this.ClientId;
            return true;
        } else if (KeyComparer.Compare(b, "pseudocolumns") == 0) {
            e = this.ClientSecret;
            return true;
        } else if (KeyComparer.Compare(b, "readonly") == 0) {
            e = this.AllowInsecure;
            return true;
        } else if (KeyComparer.Compare(b, "rtk") == 0) {
            e = this.Region;
            return true;
        } else if (KeyComparer.Compare(b, "sslservercert") == 0) {
            e = this.Instance;
            return true;
        } else if (KeyComparer.Compare(b, "tables") == 0) {
            e = this.Service;
            return true;
        } else if (KeyComparer.Compare(b, "timeout") == 0) {
            // The "timeout" key answers with Threads; the Timeout property answers
            // "cachetolerance".
            e = this.Threads;
            return true;
        } else if (KeyComparer.Compare(b, "uppercaseidentifiers") == 0) {
            e = this.Debug;
            return true;
        } else if (KeyComparer.Compare(b, "userdefinedviews") == 0) {
            e = this.Prefix;
            return true;
        } else if (KeyComparer.Compare(b, "username") == 0) {
            e = this.Suffix;
            return true;
        } else if (KeyComparer.Compare(b, "verbosity") == 0) {
            e = this.Host;
            return true;
        } else if (KeyComparer.Compare(b, "views") == 0) {
            e = this.Url;
            return true;
        }
        // Reached only when no key matched; e is still null from the first assignment.
        return false;
    }
    /// <summary>
    /// Writes one setting by its lowercase compact key. In each branch, e is converted with
    /// System.Convert to that property's type: ToBoolean, ToInt32 or ToString. Returns true once
    /// the matching property is assigned, or false with nothing changed when no key matches.
    /// Conversion errors are not caught: SetSetting("batchsize", "abc") throws FormatException,
    /// "3000000000" throws OverflowException, and in both cases the property keeps its old value.
    /// </summary>
    public override bool SetSetting(string b, object e)
    {
        if (KeyComparer.Compare(b, "autocache") == 0) {
            // Convert.ToBoolean accepts a bool, a number (0 gives false, anything else true) or
            // the strings "True"/"False" in any letter case, and a null e gives false. Any other
            // string, such as "yes", throws FormatException.
            this.UseSsl = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "batchsize") == 0) {
            // Convert.ToInt32 parses a numeric string such as "8080" and gives 0 for a null e. A
            // double is rounded to the nearest integer with halves going to the even one, so 2.5
            // becomes 2 and 3.5 becomes 4.
            this.Port = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "browsableschemas") == 0) {
            // Convert.ToString turns a null e into an empty string, so a null argument does not
            // leave Server null.
            this.Server = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "cacheconnection") == 0) {
            this.Database = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "cachedriver") == 0) {
            this.User = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "cachelocation") == 0) {
            // "cachelocation" writes the Password property; the text is stored as given, without
            // expanding environment variables.
            this.Password = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "cachemetadata") == 0) {
            this.Pooling = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "cacheprovider") == 0) {
            this.Schema = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "cachetolerance") == 0) {
            // "cachetolerance" writes the int Timeout property.
            this.Timeout = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "defaultdomain") == 0) {
            this.ApiVersion = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "enableforeignkeydetection") == 0) {
            this.Verbose = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "expandfields") == 0) {
            this.Logging = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "firewallpassword") == 0) {
            this.LogFile = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "firewallport") == 0) {
            this.MaxRows = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "firewallserver") == 0) {
            this.Culture = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "firewalltype") == 0) {
            this.Domain = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "firewalluser") == 0) {
            this.ProxyHost = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "generateschemafiles") == 0) {
            // "generateschemafiles" writes ProxyUser as free text. No check limits it to the Never
            // default or any other word.
            this.ProxyUser = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "hosturl") == 0) {
            this.ProxyPassword = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "includecustomfields") == 0) {
            this.ProxyEnabled = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "includecustomobjects") == 0) {
            this.UseCache = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "includedualtable") == 0) {
            this.ReadOnly = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "limitkeysize") == 0) {
            this.CacheTimeout = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "location") == 0) {
            this.CachePath = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "logfile") == 0) {
            this.Locale = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "logmodules") == 0) {
            this.Token = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "mapbiginttovarchar") == 0) {
            this.Compress = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "maptoint") == 0) {
            this.Trace = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "maptolongvarchar") == 0) {
            this.TraceFile = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "maptowvarchar") == 0) {
            this.SkipSchema = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "maximumcolumnsize") == 0) {
            // "maximumcolumnsize" writes PageSize; a value of 16000.0 converts to 16000.
            this.PageSize = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "maxlogfilecount") == 0) {
            this.RetryCount = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "maxlogfilesize") == 0) {
            // "maxlogfilesize" stores the text unchanged, so "100MB" keeps its unit and a numeric
            // e such as 5 becomes "5".
            this.Endpoint = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "maxrows") == 0) {
            this.Attempts = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "offline") == 0) {
            this.IncludeDeleted = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "other") == 0) {
            this.OrderBy = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "pagesize") == 0) {
            // "pagesize" writes BatchSize.
            this.BatchSize = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "password") == 0) {
            // "password" writes Filter; the Password property is not involved.
            this.Filter = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxyauthscheme") == 0) {
            this.Certificate = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxyautodetect") == 0) {
            this.Encrypt = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxyexceptions") == 0) {
            this.KeyFile = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxypassword") == 0) {
            this.Realm = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxyport") == 0) {
            // "proxyport" writes LockTimeout as an int, so "8080" becomes 8080 and "80a" throws.
            this.LockTimeout = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxyserver") == 0) {
            this.Scope = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxyssltype") == 0) {
            this.Tenant = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "proxyuser") == 0) {
            this.ClientId = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "pseudocolumns") == 0) {
            this.ClientSecret = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "readonly") == 0) {
            this.AllowInsecure = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "rtk") == 0) {
            this.Region = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "sslservercert") == 0) {
            this.Instance = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "tables") == 0) {
            this.Service = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "timeout") == 0) {
            // "timeout" writes Threads, not Timeout.
            this.Threads = Convert.ToInt32(e);
            return true;
        } else if (KeyComparer.Compare(b, "uppercaseidentifiers") == 0) {
            this.Debug = Convert.ToBoolean(e);
            return true;
        } else if (KeyComparer.Compare(b, "userdefinedviews") == 0) {
            this.Prefix = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "username") == 0) {
            this.Suffix = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "verbosity") == 0) {
            // "verbosity" stores text, so SetSetting("verbosity", 3) leaves Host as "3".
            this.Host = Convert.ToString(e);
            return true;
        } else if (KeyComparer.Compare(b, "views") == 0) {
            this.Url = Convert.ToString(e);
            return true;
        }
        // No key matched; no property was assigned and no conversion ran.
        return false;
    }
    /// <summary>
    /// Maps a compact or spaced spelling to the canonical spaced display name, and returns an empty
    /// string when neither matches. Example: GetSetting("MaxLogFileSize") matches the first test of
    /// its branch and returns "Max Log File Size", as does GetSetting("Max Log File Size"). The
    /// result is in the form HasSetting accepts.
    /// </summary>
    public override string GetSetting(string b)
    {
        // The compact form is checked first, but both forms give the same display name, so the
        // order of the two tests does not change the result.
        if (KeyComparer.Compare(b, "AutoCache") == 0 || KeyComparer.Compare(b, "Auto Cache") == 0) {
            return "Auto Cache";
        } else if (KeyComparer.Compare(b, "BatchSize") == 0 || KeyComparer.Compare(b, "Batch Size") == 0) {
            return "Batch Size";
        } else if (KeyComparer.Compare(b, "BrowsableSchemas") == 0 || KeyComparer.Compare(b, "Browsable Schemas") == 0) {
            return "Browsable Schemas";
        } else if (KeyComparer.Compare(b, "CacheConnection") == 0 || KeyComparer.Compare(b, "Cache Connection") == 0) {
            return "Cache Connection";
        } else if (KeyComparer.Compare(b, "CacheDriver") == 0 || KeyComparer.Compare(b, "Cache Driver") == 0) {
            return "Cache Driver";
        } else if (KeyComparer.Compare(b, "CacheLocation") == 0 || KeyComparer.Compare(b, "Cache Location") == 0) {
            return "Cache Location";
        } else if (KeyComparer.Compare(b, "CacheMetadata") == 0 || KeyComparer.Compare(b, "Cache Metadata") == 0) {
            return "Cache Metadata";
        } else if (KeyComparer.Compare(b, "CacheProvider") == 0 || KeyComparer.Compare(b, "Cache Provider") == 0) {
            return "Cache Provider";
        } else if (KeyComparer.Compare(b, "CacheTolerance") == 0 || KeyComparer.Compare(b, "Cache Tolerance") == 0) {
            return "Cache Tolerance";
        } else if (KeyComparer.Compare(b, "DefaultDomain") == 0 || KeyComparer.Compare(b, "Default Domain") == 0) {
            return "Default Domain";
        } else if (KeyComparer.Compare(b, "EnableForeignKeyDetection") == 0 || KeyComparer.Compare(b, "Enable Foreign Key Detection") == 0) {
            return "Enable Foreign Key Detection";
        } else if (KeyComparer.Compare(b, "ExpandFields") == 0 || KeyComparer.Compare(b, "Expand Fields") == 0) {
            return "Expand Fields";
        } else if (KeyComparer.Compare(b, "FirewallPassword") == 0 || KeyComparer.Compare(b, "Firewall Password") == 0) {
            return "Firewall Password";
        } else if (KeyComparer.Compare(b, "FirewallPort") == 0 || KeyComparer.Compare(b, "Firewall Port") == 0) {
            return "Firewall Port";
        } else if (KeyComparer.Compare(b, "FirewallServer") == 0 || KeyComparer.Compare(b, "Firewall Server") == 0) {
            return "Firewall Server";
        } else if (KeyComparer.Compare(b, "FirewallType") == 0 || KeyComparer.Compare(b, "Firewall Type") == 0) {
            return "Firewall Type";
        } else if (KeyComparer.Compare(b, "FirewallUser") == 0 || KeyComparer.Compare(b, "Firewall User") == 0) {
            return "Firewall User";
        } else if (KeyComparer.Compare(b, "GenerateSchemaFiles") == 0 || KeyComparer.Compare(b, "Generate Schema Files") == 0) {
            return "Generate Schema Files";
        } else if (KeyComparer.Compare(b, "HostURL") == 0 || KeyComparer.Compare(b, "Host URL") == 0) {
            return "Host URL";
        } else if (KeyComparer.Compare(b, "IncludeCustomFields") == 0 || KeyComparer.Compare(b, "Include Custom Fields") == 0) {
            return "Include Custom Fields";
        } else if (KeyComparer.Compare(b, "IncludeCustomObjects") == 0 || KeyComparer.Compare(b, "Include Custom Objects") == 0) {
            return "Include Custom Objects";
        } else if (KeyComparer.Compare(b, "IncludeDualTable") == 0 || KeyComparer.Compare(b, "Include Dual Table") == 0) {
            return "Include Dual Table";
        } else if (KeyComparer.Compare(b, "LimitKeySize") == 0 || KeyComparer.Compare(b, "Limit Key Size") == 0) {
            return "Limit Key Size";
        } else if (KeyComparer.Compare(b, "Location") == 0 || KeyComparer.Compare(b, "Location") == 0) {
            // Single-word names come back unchanged because both spellings are the same text.
            return "Location";
        } else if (KeyComparer.Compare(b, "Logfile") == 0 || KeyComparer.Compare(b, "Logfile") == 0) {
            return "Logfile";
        } else if (KeyComparer.Compare(b, "LogModules") == 0 || KeyComparer.Compare(b, "Log Modules") == 0) {
            return "Log Modules";
        } else if (KeyComparer.Compare(b, "MapBigintToVarchar") == 0 || KeyComparer.Compare(b, "Map Bigint To Varchar") == 0) {
            return "Map Bigint To Varchar";
        } else if (KeyComparer.Compare(b, "MapToInt") == 0 || KeyComparer.Compare(b, "Map To Int") == 0) {
            return "Map To Int";
        } else if (KeyComparer.Compare(b, "MapToLongVarchar") == 0 || KeyComparer.Compare(b, "Map To Long Varchar") == 0) {
            return "Map To Long Varchar";
        } else if (KeyComparer.Compare(b, "MapToWVarchar") == 0 || KeyComparer.Compare(b, "Map To WVarchar") == 0) {
            return "Map To WVarchar";
        } else if (KeyComparer.Compare(b, "MaximumColumnSize") == 0 || KeyComparer.Compare(b, "Maximum Column Size") == 0) {
            return "Maximum Column Size";
        } else if (KeyComparer.Compare(b, "MaxLogFileCount") == 0 || KeyComparer.Compare(b, "Max Log File Count") == 0) {
            return "Max Log File Count";
        } else if (KeyComparer.Compare(b, "MaxLogFileSize") == 0 || KeyComparer.Compare(b, "Max Log File Size") == 0) {
            // For example, "MaxLogFileSize" becomes "Max Log File Size".
            return "Max Log File Size";
        } else if (KeyComparer.Compare(b, "MaxRows") == 0 || KeyComparer.Compare(b, "Max Rows") == 0) {
            return "Max Rows";
        } else if (KeyComparer.Compare(b, "Offline") == 0 || KeyComparer.Compare(b, "Offline") == 0) {
            return "Offline";
        } else if (KeyComparer.Compare(b, "Other") == 0 || KeyComparer.Compare(b, "Other") == 0) {
            return "Other";
        } else if (KeyComparer.Compare(b, "Pagesize") == 0 || KeyComparer.Compare(b, "Pagesize") == 0) {
            return "Pagesize";
        } else if (KeyComparer.Compare(b, "Password") == 0 || KeyComparer.Compare(b, "Password") == 0) {
            return "Password";
        } else if (KeyComparer.Compare(b, "ProxyAuthScheme") == 0 || KeyComparer.Compare(b, "Proxy Auth Scheme") == 0) {
            return "Proxy Auth Scheme";
        } else if (KeyComparer.Compare(b, "ProxyAutoDetect") == 0 || KeyComparer.Compare(b, "Proxy Auto Detect") == 0) {
            return "Proxy Auto Detect";
        } else if (KeyComparer.Compare(b, "ProxyExceptions") == 0 || KeyComparer.Compare(b, "Proxy Exceptions") == 0) {
            return "Proxy Exceptions";
        } else if (KeyComparer.Compare(b, "ProxyPassword") == 0 || KeyComparer.Compare(b, "Proxy Password") == 0) {
            return "Proxy Password";
        } else if (KeyComparer.Compare(b, "ProxyPort") == 0 || KeyComparer.Compare(b, "Proxy Port") == 0) {
            return "Proxy Port";
        } else if (KeyComparer.Compare(b, "ProxyServer") == 0 || KeyComparer.Compare(b, "Proxy Server") == 0) {
            return "Proxy Server";
        } else if (KeyComparer.Compare(b, "ProxySSLType") == 0 || KeyComparer.Compare(b, "Proxy SSL Type") == 0) {
            return "Proxy SSL Type";
        } else if (KeyComparer.Compare(b, "ProxyUser") == 0 || KeyComparer.Compare(b, "Proxy User") == 0) {
            return "Proxy User";
        } else if (KeyComparer.Compare(b, "PseudoColumns") == 0 || KeyComparer.Compare(b, "Pseudo Columns") == 0) {
            return "Pseudo Columns";
        } else if (KeyComparer.Compare(b, "Readonly") == 0 || KeyComparer.Compare(b, "Readonly") == 0) {
            return "Readonly";
        } else if (KeyComparer.Compare(b, "RTK") == 0 || KeyComparer.Compare(b, "RTK") == 0) {
            return "RTK";
        } else if (KeyComparer.Compare(b, "SSLServerCert") == 0 || KeyComparer.Compare(b, "SSL Server Cert") == 0) {
            return "SSL Server Cert";
        } else if (KeyComparer.Compare(b, "Tables") == 0 || KeyComparer.Compare(b, "Tables") == 0) {
            return "Tables";
        } else if (KeyComparer.Compare(b, "Timeout") == 0 || KeyComparer.Compare(b, "Timeout") == 0) {
            return "Timeout";
        } else if (KeyComparer.Compare(b, "UpperCaseIdentifiers") == 0 || KeyComparer.Compare(b, "Upper Case Identifiers") == 0) {
            return "Upper Case Identifiers";
        } else if (KeyComparer.Compare(b, "UserDefinedViews") == 0 || KeyComparer.Compare(b, "User Defined Views") == 0) {
            return "User Defined Views";
        } else if (KeyComparer.Compare(b, "Username") == 0 || KeyComparer.Compare(b, "Username") == 0) {
            return "Username";
        } else if (KeyComparer.Compare(b, "Verbosity") == 0 || KeyComparer.Compare(b, "Verbosity") == 0) {
            return "Verbosity";
        } else if (KeyComparer.Compare(b, "Views") == 0 || KeyComparer.Compare(b, "Views") == 0) {
            return "Views";
        } else {
            // An empty string, rather than null, marks an unknown name, so callers can test for
            // length zero.
            return "";
        }
    }
    /// <summary>
    /// Fills the given PropertyMap with this object's values as text, one compact name at a time in
    /// the usual order. It writes only names the map does not already hold, so entries present
    /// before the call keep their values. Each name is checked through PropertyNameValidator.af and
    /// written through b.j under PropertyNameValidator.aO. ToString is called on every string
    /// property, so each must be non-null here; Disconnect assigns non-null text to all of them.
    /// Example: after Disconnect, on an empty map, BatchSize 100 goes in under Pagesize as "100".
    /// </summary>
    public override void Apply(PropertyMap b)
    {
        if (!b.ContainsKey(PropertyNameValidator.af("AutoCache"))) {
            // Auto Cache takes its value from UseSsl; bool.ToString writes "True" or "False" with
            // a capital first letter.
            b.j(PropertyNameValidator.aO("AutoCache"), this.UseSsl.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("BatchSize"))) {
            // Int values are written as their decimal text, for example Port 0 as "0".
            b.j(PropertyNameValidator.aO("BatchSize"), this.Port.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("BrowsableSchemas"))) {
            // ToString on a string returns the same text, so Disconnect's empty defaults are
            // written as empty values rather than skipped.
            b.j(PropertyNameValidator.aO("BrowsableSchemas"), this.Server.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("CacheConnection"))) {
            b.j(PropertyNameValidator.aO("CacheConnection"), this.Database.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("CacheDriver"))) {
            b.j(PropertyNameValidator.aO("CacheDriver"), this.User.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("CacheLocation"))) {
            // CacheLocation takes its value from the Password property.
            b.j(PropertyNameValidator.aO("CacheLocation"), Password.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("CacheMetadata"))) {
            b.j(PropertyNameValidator.aO("CacheMetadata"), this.Pooling.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("CacheProvider"))) {
            b.j(PropertyNameValidator.aO("CacheProvider"), this.Schema.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("CacheTolerance"))) {
            // CacheTolerance takes its value from Timeout, so after Disconnect it is written as
            // "600".
            b.j(PropertyNameValidator.aO("CacheTolerance"), this.Timeout.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("DefaultDomain"))) {
            b.j(PropertyNameValidator.aO("DefaultDomain"), this.ApiVersion.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("EnableForeignKeyDetection"))) {
            b.j(PropertyNameValidator.aO("EnableForeignKeyDetection"), Verbose.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ExpandFields"))) {
            b.j(PropertyNameValidator.aO("ExpandFields"), Logging.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("FirewallPassword"))) {
            b.j(PropertyNameValidator.aO("FirewallPassword"), this.LogFile.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("FirewallPort"))) {
            b.j(PropertyNameValidator.aO("FirewallPort"), this.MaxRows.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("FirewallServer"))) {
            b.j(PropertyNameValidator.aO("FirewallServer"), this.Culture.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("FirewallType"))) {
            b.j(PropertyNameValidator.aO("FirewallType"), Domain.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("FirewallUser"))) {
            b.j(PropertyNameValidator.aO("FirewallUser"), this.ProxyHost.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("GenerateSchemaFiles"))) {
            // GenerateSchemaFiles takes its value from ProxyUser, so after Disconnect it is
            // written as Never.
            b.j(PropertyNameValidator.aO("GenerateSchemaFiles"), ProxyUser.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("HostURL"))) {
            b.j(PropertyNameValidator.aO("HostURL"), ProxyPassword.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("IncludeCustomFields"))) {
            b.j(PropertyNameValidator.aO("IncludeCustomFields"), this.ProxyEnabled.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("IncludeCustomObjects"))) {
            b.j(PropertyNameValidator.aO("IncludeCustomObjects"), UseCache.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("IncludeDualTable"))) {
            b.j(PropertyNameValidator.aO("IncludeDualTable"), ReadOnly.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("LimitKeySize"))) {
            b.j(PropertyNameValidator.aO("LimitKeySize"), this.CacheTimeout.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Location"))) {
            // Location takes its value from CachePath.
            b.j(PropertyNameValidator.aO("Location"), CachePath.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Logfile"))) {
            b.j(PropertyNameValidator.aO("Logfile"), Locale.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("LogModules"))) {
            b.j(PropertyNameValidator.aO("LogModules"), this.Token.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MapBigintToVarchar"))) {
            b.j(PropertyNameValidator.aO("MapBigintToVarchar"), this.Compress.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MapToInt"))) {
            b.j(PropertyNameValidator.aO("MapToInt"), this.Trace.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MapToLongVarchar"))) {
            // MapToLongVarchar writes TraceFile, which is already text, so "-1" goes in unchanged.
            b.j(PropertyNameValidator.aO("MapToLongVarchar"), this.TraceFile.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MapToWVarchar"))) {
            b.j(PropertyNameValidator.aO("MapToWVarchar"), this.SkipSchema.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MaximumColumnSize"))) {
            b.j(PropertyNameValidator.aO("MaximumColumnSize"), this.PageSize.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MaxLogFileCount"))) {
            // MaxLogFileCount takes its value from RetryCount; a negative int keeps its minus sign
            // in the text.
            b.j(PropertyNameValidator.aO("MaxLogFileCount"), this.RetryCount.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MaxLogFileSize"))) {
            // MaxLogFileSize writes Endpoint, whose text keeps its unit, such as "100MB".
            b.j(PropertyNameValidator.aO("MaxLogFileSize"), Endpoint.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("MaxRows"))) {
            b.j(PropertyNameValidator.aO("MaxRows"), this.Attempts.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Offline"))) {
            b.j(PropertyNameValidator.aO("Offline"), this.IncludeDeleted.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Other"))) {
            b.j(PropertyNameValidator.aO("Other"), OrderBy.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Pagesize"))) {
            // Pagesize takes its value from BatchSize, not PageSize.
            b.j(PropertyNameValidator.aO("Pagesize"), BatchSize.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Password"))) {
            // Password takes its value from Filter.
            b.j(PropertyNameValidator.aO("Password"), this.Filter.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxyAuthScheme"))) {
            b.j(PropertyNameValidator.aO("ProxyAuthScheme"), Certificate.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxyAutoDetect"))) {
            b.j(PropertyNameValidator.aO("ProxyAutoDetect"), this.Encrypt.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxyExceptions"))) {
            b.j(PropertyNameValidator.aO("ProxyExceptions"), this.KeyFile.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxyPassword"))) {
            b.j(PropertyNameValidator.aO("ProxyPassword"), this.Realm.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxyPort"))) {
            // ProxyPort takes its value from LockTimeout, written as decimal text.
            b.j(PropertyNameValidator.aO("ProxyPort"), this.LockTimeout.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxyServer"))) {
            b.j(PropertyNameValidator.aO("ProxyServer"), this.Scope.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxySSLType"))) {
            b.j(PropertyNameValidator.aO("ProxySSLType"), Tenant.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("ProxyUser"))) {
            b.j(PropertyNameValidator.aO("ProxyUser"), ClientId.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("PseudoColumns"))) {
            b.j(PropertyNameValidator.aO("PseudoColumns"), this.ClientSecret.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Readonly"))) {
            b.j(PropertyNameValidator.aO("Readonly"), this.AllowInsecure.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("RTK"))) {
            b.j(PropertyNameValidator.aO("RTK"), this.Region.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("SSLServerCert"))) {
            b.j(PropertyNameValidator.aO("SSLServerCert"), this.Instance.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Tables"))) {
            b.j(PropertyNameValidator.aO("Tables"), this.Service.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Timeout"))) {
            // Timeout takes its value from Threads.
            b.j(PropertyNameValidator.aO("Timeout"), this.Threads.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("UpperCaseIdentifiers"))) {
            b.j(PropertyNameValidator.aO("UpperCaseIdentifiers"), this.Debug.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("UserDefinedViews"))) {
            b.j(PropertyNameValidator.aO("UserDefinedViews"), this.Prefix.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Username"))) {
            b.j(PropertyNameValidator.aO("Username"), this.Suffix.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Verbosity"))) {
            // Verbosity takes its value from Host, which is already text.
            b.j(PropertyNameValidator.aO("Verbosity"), this.Host.ToString());
        }
        if (!b.ContainsKey(PropertyNameValidator.af("Views"))) {
            // Views, from Url, is the last of the 57 names; once it is done, every setting either
            // has an entry it kept or a newly written one.
            b.j(PropertyNameValidator.aO("Views"), this.Url.ToString());
        }
    }
}
} // namespace
