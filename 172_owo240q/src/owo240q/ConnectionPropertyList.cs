/*
 * Returns the connection property names that this partial class reports through its override of
 * the base method g, as a new list on each call. The names are written out in full with spaces,
 * one literal per property, and the method keeps no state between calls.
 */
using System;
using System.Collections.Generic;

namespace owo240q
{
  internal sealed partial class eT : eD
  {
    /// <summary>
    /// Overrides the base member, so callers that hold an eD reference get this list when they call
    /// g. Each call builds and returns a new List, so a caller that adds or removes entries does
    /// not change what later calls return.
    /// </summary>
    public override System.Collections.Generic.List<string> g()
    {
      // Starts empty with default capacity; the 107 Add calls below let the list grow as needed.
      System.Collections.Generic.List<string> q = new System.Collections.Generic.List<string>();
      // Entries are added in the order written, and callers see that order. It runs mostly
      // alphabetically, but not strictly: Logfile comes before Log Modules and Map To WVarchar
      // before Maximum Column Size.
      q.Add("Account");
      q.Add("Allow Prepared Statement");
      q.Add("Allow User Variables");
      q.Add("Application Name");
      q.Add("Async Query Timeout");
      q.Add("Auth Scheme");
      q.Add("Auto Cache");
      q.Add("Azure Resource");
      q.Add("Azure Tenant");
      q.Add("Batch Mode");
      q.Add("Batch Size");
      q.Add("Binding Type");
      q.Add("Browsable Schemas");
      q.Add("Cache Connection");
      q.Add("Cache Driver");
      q.Add("Cache Location");
      q.Add("Cache Metadata");
      q.Add("Cache Provider");
      q.Add("Cache Tolerance");
      q.Add("Callback URL");
      q.Add("Credentials Location");
      q.Add("Custom Stage");
      q.Add("Database");
      q.Add("Default Domain");
      q.Add("Enable Foreign Key Detection");
      q.Add("External Stage AWS Access Key");
      q.Add("External Stage AWS Secret Key");
      q.Add("External Stage Azure SAS Token");
      q.Add("External Token");
      q.Add("Firewall Password");
      q.Add("Firewall Port");
      q.Add("Firewall Server");
      q.Add("Firewall Type");
      q.Add("Firewall User");
      q.Add("Ignore Case");
      q.Add("Include Dual Table");
      q.Add("Include Table Types");
      q.Add("Initiate OAuth");
      q.Add("Limit Key Size");
      q.Add("Location");
      q.Add("Logfile");
      q.Add("Log Modules");
      q.Add("Map Bigint To Varchar");
      q.Add("Map To Int");
      q.Add("Map To Long Varchar");
      q.Add("Map To WVarchar");
      q.Add("Maximum Column Size");
      q.Add("Max Log File Count");
      q.Add("Max Log File Size");
      q.Add("Max Rows");
      q.Add("Max Threads");
      q.Add("Merge Delete");
      q.Add("Merge Insert");
      q.Add("Merge Update");
      q.Add("MFA Passcode");
      q.Add("OAuth Access Token");
      q.Add("OAuth Access Token URL");
      q.Add("OAuth Authenticator");
      q.Add("OAuth Authorization URL");
      q.Add("OAuth Client Id");
      q.Add("OAuth Client Secret");
      q.Add("OAuth Expires In");
      q.Add("OAuth Refresh Token");
      q.Add("OAuth Settings Location");
      q.Add("OAuth Token Timestamp");
      q.Add("OAuth Verifier");
      q.Add("Offline");
      q.Add("Other");
      q.Add("Pagesize");
      q.Add("Password");
      q.Add("PKCE Verifier");
      q.Add("Private Key");
      q.Add("Private Key Password");
      q.Add("Private Key Subject");
      q.Add("Private Key Type"); 
      q.Add("Proof Key");
      q.Add("Proxy Auth Scheme");
      q.Add("Proxy Auto Detect");
      q.Add("Proxy Exceptions");
      q.Add("Proxy Password");
      q.Add("Proxy Port");
      q.Add("Proxy Server");
      q.Add("Proxy SSL Type");
      q.Add("Proxy User");
      q.Add("Query Passthrough");
      q.Add("Readonly");
      q.Add("Replace Invalid UTF8 Chars");
      q.Add("Retry On S3 Timeout");
      q.Add("Role Name");
      q.Add("RTK");
      q.Add("S3 Domain");
      q.Add("Schema");
      q.Add("Scope");
      q.Add("Session Idle Timeout");
      q.Add("Session Parameters");
      q.Add("SSL Server Cert");
      q.Add("SSO Properties");
      q.Add("State");
      q.Add("Tables");
      q.Add("Timeout");
      q.Add("Upper Case Identifiers");
      q.Add("URL");
      q.Add("User");
      q.Add("Use Virtual Hosting");
      q.Add("Verbosity");
      q.Add("Views");
      // This is the last of the 107 names, from Account on the first Add to Warehouse here.
      q.Add("Warehouse");

      // The list is returned directly rather than wrapped read-only, so the caller owns it and may
      // change it.
      return q;
    }
  }
}
