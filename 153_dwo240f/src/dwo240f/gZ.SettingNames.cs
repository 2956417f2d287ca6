/*
 * Supplies, as gZ's override of gh's B, a fixed list of 180 setting names written as spaced words
 * such as "Auth Scheme". Each call allocates and fills a new list, and no state is kept between
 * calls.
 */
using dwo240f;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing.Design;

namespace dwo240f
{
  internal sealed partial class gZ : gh
  {
    
    /// <summary>
    /// The names are string literals added one by one and returned exactly as written. Letter case
    /// and inner spaces are kept as they are, so a lookup with ordinal comparison must match that
    /// spelling, for example "Logfile" as one word next to "Log Modules" as two.
    /// </summary>
    public override List<string> B() {
      // The list starts at default capacity and grows as entries are added. The order of the Add
      // calls is the order callers get back.
      List<string> list = new List<string>();
      // The entries are in alphabetical order if spaces and letter case are ignored. For example,
      // "Auth Key", "Authorization Header Prefix" and "Auth Scheme" compare as AuthKey <
      // AuthorizationHeaderPrefix < AuthScheme. Likewise "FMT" comes after "Flatten Objects"
      // because l sorts before M when case is ignored. Insert a new name at its matching place to
      // keep this order.
      list.Add("Access Key");
      list.Add("Api Key");
      list.Add("Auth Key");
      list.Add("Authorization Header Prefix");
      list.Add("Auth Scheme");
      list.Add("Auth Token");
      list.Add("Auto Cache");
      list.Add("AWS Access Key");
      list.Add("AWS Credentials File");
      list.Add("AWS Credentials File Profile");
      list.Add("AWS External Id");
      list.Add("AWS Principal ARN");
      list.Add("AWS Region");
      list.Add("AWS Role ARN");
      list.Add("AWS Secret Key");
      list.Add("AWS Session Token");
      list.Add("AWS Web Identity Token");
      list.Add("Azure Access Key");
      list.Add("Azure Environment");
      list.Add("Azure Shared Access Signature");
      list.Add("Azure Storage Account");
      list.Add("Azure Tenant");
      list.Add("Backwards Compatibility Mode");
      list.Add("Batch Size");
      list.Add("Browsable Schemas");
      list.Add("Cache Connection");
      list.Add("Cache Driver");
      list.Add("Cache Location");
      list.Add("Cache Metadata");
      list.Add("Cache Provider");
      list.Add("Cache Tolerance");
      list.Add("Callback URL");
      list.Add("Charset");
      list.Add("Client Culture");
      list.Add("Credentials Location");
      list.Add("Culture");
      list.Add("Custom Headers");
      list.Add("Custom Url Params");
      list.Add("Data Model");
      list.Add("Data Source");
      list.Add("Default Domain");
      list.Add("Directory Retrieval Depth");
      list.Add("Enable Foreign Key Detection");
      list.Add("Exclude Files");
      list.Add("Firewall Password");
      list.Add("Firewall Port");
      list.Add("Firewall Server");
      list.Add("Firewall Type");
      list.Add("Firewall User");
      list.Add("Flatten Arrays");
      list.Add("Flatten Objects");
      list.Add("FMT");
      list.Add("Folder Id");
      list.Add("Format");
      list.Add("Generate Schema Files");
      list.Add("Impersonate User Mode");
      list.Add("Include Column Headers");
      list.Add("Include Dropbox Team Resources");
      list.Add("Include Dual Table");
      list.Add("Include Files");
      list.Add("Include Items From All Drives");
      list.Add("Initiate OAuth");
      list.Add("JSON Format");
      list.Add("Kerberos KDC");
      list.Add("Kerberos Keytab File");
      list.Add("Kerberos Realm");
      list.Add("Kerberos Service KDC");
      list.Add("Kerberos Service Realm");
      list.Add("Kerberos SPN");
      list.Add("Kerberos Ticket Cache");
      list.Add("Kerberos User");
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
      list.Add("Metadata Discovery URI");
      list.Add("MFA Serial Number");
      list.Add("MFA Token");
      // Related names are kept as separate full strings rather than built from shared prefixes.
      // "OAuth Access Token", "OAuth Access Token Secret" and "OAuth Access Token URL" are three
      // independent entries, so removing one leaves the other two unchanged.
      list.Add("OAuth Access Token");
      list.Add("OAuth Access Token Secret");
      list.Add("OAuth Access Token URL");
      list.Add("OAuth Authorization URL");
      list.Add("OAuth Client Id");
      list.Add("OAuth Client Secret");
      list.Add("OAuth Expires In");
      list.Add("OAuth Grant Type");
      list.Add("OAuth Include Callback URL");
      list.Add("OAuth JWT Audience");
      list.Add("OAuth JWT Cert");
      list.Add("OAuth JWT Cert Password");
      list.Add("OAuth JWT Cert Subject");
      list.Add("OAuth JWT Cert Type");
      list.Add("OAuth JWT Encryption");
      list.Add("OAuth JWT Encryption Key");
      list.Add("OAuth JWT Headers");
      list.Add("OAuth JWT Issuer");
      list.Add("OAuth JWT Public Key Id");
      list.Add("OAuth JWT Subject");
      list.Add("OAuth JWT Subject Type");
      list.Add("OAuth JWT Validity Time");
      list.Add("OAuth Params");
      list.Add("OAuth Password Grant Mode");
      list.Add("OAuth Refresh Token");
      list.Add("OAuth Refresh Token URL");
      list.Add("OAuth Request Token URL");
      list.Add("OAuth Settings Location");
      list.Add("OAuth Token Timestamp");
      list.Add("OAuth Verifier");
      list.Add("OAuth Version");
      list.Add("Offline");
      list.Add("Oracle Namespace");
      list.Add("Other");
      list.Add("Pagesize");
      list.Add("Password");
      list.Add("PKCE Verifier");
      list.Add("Project Id");
      list.Add("Proxy Auth Scheme");
      list.Add("Proxy Auto Detect");
      list.Add("Proxy Exceptions");
      list.Add("Proxy Password");
      list.Add("Proxy Port");
      list.Add("Proxy Server");
      list.Add("Proxy SSL Type");
      list.Add("Proxy User");
      list.Add("Pseudo Columns");
      list.Add("Qualify Columns");
      list.Add("Readonly");
      list.Add("Region");
      list.Add("Row Scan Depth");
      list.Add("RTK");
      list.Add("Scope");
      list.Add("Secret Key");
      list.Add("Server Side Encryption");
      list.Add("Share Point Edition");
      list.Add("Simple Upload Limit");
      list.Add("SSE Context");
      list.Add("SSE Enable S3 Bucket Keys");
      list.Add("SSE Key");
      list.Add("SSH Auth Mode");
      list.Add("SSH Client Cert");
      list.Add("SSH Client Cert Password");
      list.Add("SSH Client Cert Subject");
      list.Add("SSH Client Cert Type");
      list.Add("SSH Password");
      list.Add("SSH User");
      list.Add("SSL Client Cert");
      list.Add("SSL Client Cert Password");
      list.Add("SSL Client Cert Subject");
      list.Add("SSL Client Cert Type");
      list.Add("SSL Mode");
      list.Add("SSL Server Cert");
      list.Add("SSO Exchange Url");
      list.Add("SSO Login URL");
      list.Add("SSO Properties");
      list.Add("Storage Base URL");
      list.Add("Subject Id");
      list.Add("Subject Type");
      list.Add("Tables");
      list.Add("Temporary Token Duration");
      list.Add("Timeout");
      list.Add("Type Detection Scheme");
      list.Add("Upper Case Identifiers");
      list.Add("URI");
      list.Add("URI Separator");
      list.Add("Use Lake Formation");
      // Because spaces are ignored in the ordering, "User" and "User Defined Views" sit between
      // "Use Lake Formation" and "Use Virtual Hosting". Compared without spaces, UseL < User <
      // UserD < UseV.
      list.Add("User");
      list.Add("User Defined Views");
      list.Add("Use Virtual Hosting");
      list.Add("Verbosity");
      list.Add("Views");
      list.Add("XML Format");
      list.Add("XPath");
      // The caller receives a list that no other call shares. Adding to it or removing from it
      // does not change what the next call to B returns.
      return list;
    }
  }
}
