/*
 * Supplies the fixed set of SQL Server connection property names that the connection editor can
 * offer, by overriding the provider's GetPropertyNames. The list is built from hard-coded literals
 * on every call, so each caller receives its own new list and changes to it do not reach later
 * calls. Nothing is read from or shared with other state, and the method can be called in any
 * order.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ConnectionEditor {
  internal sealed partial class SqlServerConnectionProperties : ConnectionPropertyProvider {
    /// <summary>
    /// Returns 103 display names, written with spaces and mixed case, ordered alphabetically when
    /// case and spaces are ignored.
    /// </summary>
    public override List<String> GetPropertyNames() {
      // A new list per call keeps callers from seeing each other's edits.
      List<String> returnValue = new List<String>();
      returnValue.Add("Application Intent");
      returnValue.Add("Application Name");
      returnValue.Add("Auth Scheme");
      returnValue.Add("Auto Cache");
      returnValue.Add("Azure Environment");
      returnValue.Add("Azure Tenant");
      returnValue.Add("Batch Mode");
      returnValue.Add("Batch Size");
      returnValue.Add("Browsable Schemas");
      returnValue.Add("Cache Connection");
      returnValue.Add("Cache Driver");
      returnValue.Add("Cache Location");
      returnValue.Add("Cache Metadata");
      returnValue.Add("Cache Provider");
      returnValue.Add("Cache Tolerance");
      returnValue.Add("Callback URL");
      returnValue.Add("Database");
      returnValue.Add("Default Domain");
      returnValue.Add("Domain");
      returnValue.Add("Enable Foreign Key Detection");
      returnValue.Add("Encrypt");
      returnValue.Add("Firewall Password");
      returnValue.Add("Firewall Port");
      returnValue.Add("Firewall Server");
      returnValue.Add("Firewall Type");
      returnValue.Add("Firewall User");
      returnValue.Add("Include Dual Table");
      returnValue.Add("Include System Schemas");
      returnValue.Add("Include Table Types");
      returnValue.Add("Initiate OAuth");
      returnValue.Add("Integrated Security");
      returnValue.Add("Kerberos KDC");
      returnValue.Add("Kerberos Keytab File");
      returnValue.Add("Kerberos Realm");
      returnValue.Add("Kerberos Service KDC");
      returnValue.Add("Kerberos Service Realm");
      returnValue.Add("Kerberos SPN");
      returnValue.Add("Kerberos Ticket Cache");
      returnValue.Add("Kerberos User");
      returnValue.Add("Limit Key Size");
      returnValue.Add("Location");
      // "Logfile" precedes "Log Modules" because, with the space ignored, f sorts before m.
      returnValue.Add("Logfile");
      returnValue.Add("Log Modules");
      returnValue.Add("Map Bigint To Varchar");
      returnValue.Add("Map To Int");
      returnValue.Add("Map To Long Varchar");
      returnValue.Add("Map To WVarchar");
      // "Maximum Column Size" precedes "Max Log File Count" because, with spaces ignored, i sorts
      // before l.
      returnValue.Add("Maximum Column Size");
      returnValue.Add("Max Log File Count");
      returnValue.Add("Max Log File Size");
      returnValue.Add("Max Rows");
      returnValue.Add("NTLM Version");
      returnValue.Add("OAuth Access Token");
      returnValue.Add("OAuth Client Id");
      returnValue.Add("OAuth Client Secret");
      returnValue.Add("OAuth Expires In");
      returnValue.Add("OAuth Grant Type");
      returnValue.Add("OAuth JWT Cert");
      returnValue.Add("OAuth JWT Cert Password");
      returnValue.Add("OAuth JWT Cert Subject");
      returnValue.Add("OAuth JWT Cert Type");
      returnValue.Add("OAuth Refresh Token");
      returnValue.Add("OAuth Settings Location");
      returnValue.Add("OAuth Token Timestamp");
      returnValue.Add("OAuth Verifier");
      // "Offline" follows every "OAuth" entry because, ignoring case, a sorts before f.
      returnValue.Add("Offline");
      returnValue.Add("Other");
      returnValue.Add("Password");
      returnValue.Add("Port");
      returnValue.Add("Proxy Auth Scheme");
      returnValue.Add("Proxy Auto Detect");
      returnValue.Add("Proxy Exceptions");
      returnValue.Add("Proxy Password");
      returnValue.Add("Proxy Port");
      // "Proxy Server" precedes "Proxy SSL Type" because, ignoring case, e sorts before s.
      returnValue.Add("Proxy Server");
      returnValue.Add("Proxy SSL Type");
      returnValue.Add("Proxy User");
      returnValue.Add("Query Passthrough");
      returnValue.Add("Readonly");
      returnValue.Add("RTK");
      // "Server" comes before the "SSH" and "SSL" entries because, ignoring case, e sorts before
      // s.
      returnValue.Add("Server");
      returnValue.Add("SSH Auth Mode");
      returnValue.Add("SSH Client Cert");
      returnValue.Add("SSH Client Cert Password");
      returnValue.Add("SSH Client Cert Subject");
      returnValue.Add("SSH Client Cert Type");
      returnValue.Add("SSH Password");
      returnValue.Add("SSH Port");
      returnValue.Add("SSH Server");
      returnValue.Add("SSH Server Fingerprint");
      returnValue.Add("SSH User");
      returnValue.Add("SSL Client Cert");
      returnValue.Add("SSL Client Cert Password");
      returnValue.Add("SSL Client Cert Subject");
      returnValue.Add("SSL Client Cert Type");
      returnValue.Add("SSL Server Cert");
      returnValue.Add("Tables");
      returnValue.Add("Timeout");
      returnValue.Add("Upper Case Identifiers");
      returnValue.Add("User");
      // "Use SSH" follows "User" because, with the space ignored, r sorts before s.
      returnValue.Add("Use SSH");
      returnValue.Add("Verbosity");
      returnValue.Add("Views");
      // Each name occurs once.
      return returnValue;
    }
  }
}
