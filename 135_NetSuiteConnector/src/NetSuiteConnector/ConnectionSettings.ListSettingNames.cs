/*
 * Builds the list of connection-setting names that this partial settings class reports through its
 * base class's override point. Each call creates a new list, appends the fixed display names one
 * after another, and hands it back. No fields or other state are read, so callers always get the
 * same names in the same order.
 */
using System;
using System.Collections.Generic;

namespace NetSuiteConnector
{
  internal sealed partial class ConnectionSettings : ConnectionSettingsBase
  {
    /// <summary>
    /// Overrides the base listing with 107 literal names, one per Add call. The names are spaced
    /// display forms such as "Account Id", not compact identifiers. A new setting shows up here
    /// only if a line is added for it.
    /// </summary>
    public override List<string> ListSettingNames()
    {
      // The list is built fresh on every call, so a caller that adds to or sorts the result
      // changes only its own copy and not later results.
      List<string> t = new List<string>();

      // The names are kept in case-insensitive alphabetical order with spaces ignored. For
      // example, "Logfile" comes before "Log Modules" because "logf" sorts before "logm". Likewise
      // "User" precedes "Use Simple Names" because "user" sorts before "uses". Inserting a new
      // name where that rule puts it keeps the order intact.
      t.Add("Account Id");
      t.Add("Account Supports Suite Analytics Connect");
      t.Add("Aggregate Column Mode");
      t.Add("Application Id");
      t.Add("Auth Key");
      t.Add("Auth Scheme");
      t.Add("Auth Token");
      t.Add("Auto Cache");
      t.Add("Browsable Schemas");
      t.Add("Cache Connection");
      t.Add("Cache Driver");
      t.Add("Cache Location");
      t.Add("Cache Metadata");
      t.Add("Cache Provider");
      t.Add("Cache Tolerance");
      t.Add("Callback URL");
      t.Add("Custom Field Permissions");
      t.Add("Default Domain");
      t.Add("Enable Foreign Key Detection");
      t.Add("Firewall Password");
      t.Add("Firewall Port");
      t.Add("Firewall Server");
      t.Add("Firewall Type");
      t.Add("Firewall User");
      t.Add("Include Child Tables");
      t.Add("Include Custom Field Columns");
      t.Add("Include Custom List Tables");
      t.Add("Include Custom Record Tables");
      t.Add("Include Dual Table");
      t.Add("Include Long Text Columns");
      t.Add("Include Reference Columns");
      t.Add("Initiate OAuth");
      t.Add("JWT Scope");
      t.Add("Limit Key Size");
      t.Add("Location");
      t.Add("Logfile");
      t.Add("Log Modules");
      t.Add("Map Bigint To Varchar");
      t.Add("Map To Int");
      t.Add("Map To Long Varchar");
      t.Add("Map To WVarchar");
      t.Add("Maximum Column Size");
      t.Add("Maximum Concurrent Sessions");
      t.Add("Max Log File Count");
      t.Add("Max Log File Size");
      t.Add("Max Rows");
      t.Add("Netsuite Date Format");
      t.Add("Netsuite Long Date Format");
      t.Add("Netsuite Metadata Folder");
      t.Add("OAuth Access Token");
      t.Add("OAuth Access Token Secret");
      t.Add("OAuth Client Id");
      t.Add("OAuth Client Secret");
      t.Add("OAuth Expires In");
      t.Add("OAuth JWT Cert");
      t.Add("OAuth JWT Cert Password");
      t.Add("OAuth JWT Cert Subject");
      t.Add("OAuth JWT Cert Type");
      t.Add("OAuth JWT Encryption");
      t.Add("OAuth JWT Encryption Key");
      t.Add("OAuth JWT Headers");
      t.Add("OAuth JWT Issuer");
      t.Add("OAuth JWT Validity Time");
      t.Add("OAuth Refresh Token");
      t.Add("OAuth Settings Location");
      t.Add("OAuth Token Timestamp");
      t.Add("OAuth Verifier");
      t.Add("OAuth Version");
      t.Add("Offline");
      t.Add("Other");
      t.Add("Pagesize");
      t.Add("Password");
      t.Add("Proxy Auth Scheme");
      t.Add("Proxy Auto Detect");
      t.Add("Proxy Exceptions");
      t.Add("Proxy Password");
      t.Add("Proxy Port");
      t.Add("Proxy Server");
      t.Add("Proxy SSL Type");
      t.Add("Proxy User");
      t.Add("Pseudo Columns");
      t.Add("Readonly");
      t.Add("Report Doubles As Decimal");
      t.Add("Request Memorized Transactions");
      t.Add("Role Id");
      t.Add("Row Scan Depth");
      t.Add("RTK");
      t.Add("Schema");
      t.Add("Scope");
      t.Add("SSL Server Cert");
      t.Add("Suite QL Date Format");
      t.Add("Suite QL Datetime Format");
      t.Add("Suite QL Datetime Formula");
      t.Add("Tables");
      t.Add("Timeout");
      t.Add("Upper Case Identifiers");
      t.Add("Use Async Services");
      t.Add("Use Internal Names For Customizations");
      t.Add("User");
      t.Add("User Defined Views");
      t.Add("User Timezone Offset");
      t.Add("Use Simple Names");
      t.Add("Use Upserts");
      t.Add("Verbosity");
      t.Add("Version");
      t.Add("Views");
      t.Add("Web Service Host");

      // Returns the filled list. It is never empty or null.
      return t;
    }
  }
}
