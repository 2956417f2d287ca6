/*
 * Supplies the fixed set of connection setting names that the connector recognizes, as an override
 * of the base translator's name list. The single method builds a new list on each call and fills
 * it with hard-coded, human-readable names that contain spaces, such as "OAuth Client Id". It
 * reads no state, so the result does not depend on any connection or on call order.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace SalesforceConnector{
/// <summary>
/// Sealed and internal, so this setting list is used only inside the assembly, through the
/// inherited OptionNameTranslator API.
/// </summary>
internal sealed class ConnectionDefaults : OptionNameTranslator {
  ///<summary>Get list of properties supported by this connection.</summary>
  public override List<String> GetSettingNames() {
    // A new list is created on every call, so a caller that adds, removes or sorts entries changes
    // only its own copy and never the names other callers get.
    List<String> ar_prop = new List<String>();
    // The 107 entries follow alphabetical order when spaces and letter case are ignored. For
    // example, "Location", "Logfile", "Login URL", "Log Modules" compare as location, logfile,
    // loginurl, logmodules. A new name should be inserted at the point that keeps this order. Each
    // name currently appears only once.
    ar_prop.Add("All Or None");
    ar_prop.Add("API Version");
    ar_prop.Add("Archive Mode");
	ar_prop.Add("Auth Scheme");
    ar_prop.Add("Auto Cache");
    ar_prop.Add("Browsable Schemas");
    ar_prop.Add("Bulk API Concurrency Mode");
    ar_prop.Add("Bulk API Version");
    ar_prop.Add("Bulk Polling Interval");
    ar_prop.Add("Bulk Query Timeout");
    ar_prop.Add("Bulk Upload Limit");
    ar_prop.Add("Cache Connection");
    ar_prop.Add("Cache Driver");
    ar_prop.Add("Cache Location");
    ar_prop.Add("Cache Metadata");
    ar_prop.Add("Cache Provider");
    ar_prop.Add("Cache Tolerance");
	ar_prop.Add("Callback URL");
	ar_prop.Add("Continue On Alter Exception");
	ar_prop.Add("Credentials Location");
	ar_prop.Add("Default Domain");
    ar_prop.Add("Enable Foreign Key Detection");
    ar_prop.Add("Expose Conceptual Entities");
    ar_prop.Add("Filter Scope");
    ar_prop.Add("Firewall Password");
    ar_prop.Add("Firewall Port");
    ar_prop.Add("Firewall Server");
    ar_prop.Add("Firewall Type");
    ar_prop.Add("Firewall User");
    ar_prop.Add("Include Dual Table");
    ar_prop.Add("Include Metadata Description");
    ar_prop.Add("Include Reports");
	ar_prop.Add("Initiate OAuth");
    ar_prop.Add("Limit Key Size");
	ar_prop.Add("Location");
    ar_prop.Add("Logfile");
	ar_prop.Add("Login URL");
    ar_prop.Add("Log Modules");
    ar_prop.Add("Map Bigint To Varchar");
    ar_prop.Add("Map To Int");
    ar_prop.Add("Map To Long Varchar");
    ar_prop.Add("Map To WVarchar");
    ar_prop.Add("Maximum Column Size");
    ar_prop.Add("Max Log File Count");
    ar_prop.Add("Max Log File Size");
    ar_prop.Add("Max Rows");
    ar_prop.Add("OAuth Access Token");
    ar_prop.Add("OAuth Access Token URL");
    ar_prop.Add("OAuth Authorization URL");
	ar_prop.Add("OAuth Client Id");
	ar_prop.Add("OAuth Client Secret");
	ar_prop.Add("OAuth Expires In");
	ar_prop.Add("OAuth Grant Type");
    ar_prop.Add("OAuth JWT Cert");
    ar_prop.Add("OAuth JWT Cert Password");
    ar_prop.Add("OAuth JWT Cert Subject");
    ar_prop.Add("OAuth JWT Cert Type");
    ar_prop.Add("OAuth JWT Issuer");
    ar_prop.Add("OAuth JWT Subject");
    ar_prop.Add("OAuth Refresh Token");
	ar_prop.Add("OAuth Server URL");
	ar_prop.Add("OAuth Settings Location");
	ar_prop.Add("OAuth Token Timestamp");
	ar_prop.Add("OAuth Verifier");
	ar_prop.Add("Offline");
	ar_prop.Add("Other");
	// Credential-style names such as "Password", "Security Token" and the OAuth secrets appear
	// here only as setting names. The list holds no values.
	ar_prop.Add("Password");
	ar_prop.Add("PKCE Verifier");
    ar_prop.Add("Proxy Auth Scheme");
    ar_prop.Add("Proxy Auto Detect");
    ar_prop.Add("Proxy Exceptions");
    ar_prop.Add("Proxy Password");
    ar_prop.Add("Proxy Port");
    ar_prop.Add("Proxy Server");
    ar_prop.Add("Proxy SSL Type");
    ar_prop.Add("Proxy User");
    ar_prop.Add("Pseudo Columns");
    ar_prop.Add("Query Passthrough");
	ar_prop.Add("Readonly");
    ar_prop.Add("Remove BOM Character");
    ar_prop.Add("Remove Private Char");
    ar_prop.Add("Replace Invalid UTF8 Chars");
    ar_prop.Add("Report Exact Picklist Length");
    ar_prop.Add("RTK");
    ar_prop.Add("Security Token");
    ar_prop.Add("Server Side Aggregation");
    ar_prop.Add("Session Timeout");
    ar_prop.Add("Skip Formula Fields");
    ar_prop.Add("Skip Pick List Translation");
    ar_prop.Add("Sort Columns");
	ar_prop.Add("SSL Server Cert");
    ar_prop.Add("SSO Exchange Url");
    ar_prop.Add("SSO Login URL");
    ar_prop.Add("SSO Properties");
	ar_prop.Add("Tables");
    ar_prop.Add("Timeout");
    ar_prop.Add("Translate Pick List Fields");
    ar_prop.Add("Upper Case Identifiers");
    ar_prop.Add("Use Bulk API");
    ar_prop.Add("Use Display Names");
	ar_prop.Add("User");
    ar_prop.Add("User Defined Views");
    ar_prop.Add("Use Sandbox");
    ar_prop.Add("Use Tooling API");
    ar_prop.Add("Verbosity");
	ar_prop.Add("Views");
    ar_prop.Add("Wait For Bulk Results");
    // The list is returned in insertion order with no sorting or deduplication, so its order is
    // exactly the order of the Add calls above.
    return ar_prop;
  }
}
}
