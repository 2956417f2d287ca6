/*
 * Supplies the fixed catalogue of connection property names that ConnectionProperties2 reports
 * through the ConnectionPropertiesBase contract. The single method builds the list from string
 * literals alone and reads no instance state, so every call yields the same names in the same
 * order.
 */
using System.Collections.Generic;
namespace DataProviders {
internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase {
/// <summary>
/// Builds a new list on every call, so a caller that adds, removes or reorders entries changes only
/// its own copy and never what later calls return. The result holds 105 names in ascending order
/// when spaces are skipped and letter case is ignored; for example "AWSS3 Bucket" falls between
/// "AWS Region" and "AWS Secret Key" because "AWSS3" sorts after "AWSR" and before "AWSSe". A name
/// added here should keep that order if consumers depend on it.
/// </summary>
public override List<string>  GetPropertyNames() {
// Holds each name exactly as it is spelled, with its spaces and capitals, so code that matches
// against this list must use the same text.
List<string> names=new List<string>();
names.Add("Allow Prepared Statement");
names.Add("Application Name");
names.Add("Async Query Timeout");
names.Add("Auth Scheme");
names.Add("Auto Cache");
names.Add("AWS Access Key");
names.Add("AWS Region");
names.Add("AWSS3 Bucket");
names.Add("AWS Secret Key");
names.Add("Azure Access Key");
names.Add("Azure Blob Container");
names.Add("Azure Client Id");
names.Add("Azure Client Secret");
names.Add("Azure Storage Account");
names.Add("Azure Tenant");
names.Add("Azure Tenant Id");
names.Add("Batch Size");
names.Add("Browsable Schemas");
names.Add("Cache Connection");
names.Add("Cache Driver");
names.Add("Cache Location");
names.Add("Cache Metadata");
names.Add("Cache Provider");
names.Add("Cache Tolerance");
names.Add("Callback URL");
names.Add("Catalog");
names.Add("Check SQL Warehouse Availability");
names.Add("Cloud Storage Type");
names.Add("Connect Retry Wait Time");
names.Add("Database");
names.Add("Databricks Account Id");
names.Add("Default Column Size");
names.Add("Default Domain");
names.Add("Describe Command");
names.Add("Detect View");
names.Add("Enable Foreign Key Detection");
names.Add("Firewall Password");
names.Add("Firewall Port");
names.Add("Firewall Server");
names.Add("Firewall Type");
names.Add("Firewall User");
names.Add("HTTP Path");
names.Add("Include Dual Table");
names.Add("Initiate OAuth");
names.Add("Limit Key Size");
names.Add("Location");
names.Add("Logfile");
names.Add("Log Modules");
names.Add("Map Bigint To Varchar");
names.Add("Map To Int");
names.Add("Map To Long Varchar");
names.Add("Map To WVarchar");
names.Add("Maximum Column Size");
names.Add("Max Log File Count");
names.Add("Max Log File Size");
names.Add("Max Rows");
names.Add("OAuth Access Token");
names.Add("OAuth Client Id");
names.Add("OAuth Client Secret");
names.Add("OAuth Expires In");
names.Add("OAuth Level");
names.Add("OAuth Refresh Token");
names.Add("OAuth Settings Location");
names.Add("OAuth Token Timestamp");
names.Add("OAuth Verifier");
names.Add("Offline");
names.Add("Other");
names.Add("Primary Key Identifiers");
names.Add("Protocol Version");
names.Add("Proxy Auth Scheme");
names.Add("Proxy Auto Detect");
names.Add("Proxy Exceptions");
names.Add("Proxy Password");
names.Add("Proxy Port");
names.Add("Proxy Server");
names.Add("Proxy SSL Type");
names.Add("Proxy User");
names.Add("Pseudo Columns");
names.Add("Query All Metadata");
names.Add("Query Passthrough");
names.Add("Query Table Details");
names.Add("Readonly");
names.Add("RTK");
names.Add("Server");
names.Add("Server Configurations");
names.Add("Server Time Zone");
names.Add("SSL Client Cert");
names.Add("SSL Client Cert Password");
names.Add("SSL Client Cert Subject");
names.Add("SSL Client Cert Type");
names.Add("SSL Server Cert");
names.Add("Store Table In Cloud");
names.Add("Tables");
names.Add("Timeout");
names.Add("Token");
names.Add("Upper Case Identifiers");
names.Add("Use Cloud Fetch");
names.Add("Use Desc Table Query");
names.Add("Use Insert Select Syntax");
names.Add("Use Legacy Data Model");
names.Add("User");
names.Add("User Defined Views");
names.Add("Use Upload Api");
names.Add("Verbosity");
names.Add("Views");
// Hands back the list that was just filled; the local result is the same object as names, not a
// copy.
List<string> result=names;
return result;
}}}
