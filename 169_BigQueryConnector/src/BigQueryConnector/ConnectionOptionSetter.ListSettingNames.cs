/*
 * Supplies the fixed list of setting names for this connector by overriding
 * ProviderSettings.ListSettingNames. Each call builds and returns its own list, so callers can
 * change the result without affecting later calls. The names are written with spaces between
 * words, for example "Auth Scheme" and "OAuth Client Id".
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
namespace BigQueryConnector
{
    internal sealed partial class ConnectionOptionSetter : ProviderSettings
    {
        ///<summary>
        ///<para>Gets the names of all available settings.</para>
        ///</summary>
        public override List<String> ListSettingNames()
        {
            // The 111 names are in case-insensitive alphabetical order when spaces are ignored.
            // That is why "Allowed Table Types" sits between "Allow Aggregate Parameters" and
            // "Allow Large Result Sets": comparing "allowa", "allowe" and "allowl" gives a < e <
            // l. A new name should go in the same order. The list is built fresh here rather than
            // kept in a shared field, so one caller's Add or Remove never shows up in another
            // call's result.
            List<String> ret = new List<String> { "Allow Aggregate Parameters", "Allowed Table Types", "Allow Large Result Sets", "Allow Updates Without Key", "Application Name", "Audit Limit", "Audit Mode", "Auth Scheme", "Auto Cache", "AWS Workload Identity Config", "Big Query Options", "Billing Project Id", "Browsable Schemas", "Cache Connection", "Cache Driver", "Cache Location", "Cache Metadata", "Cache Provider", "Cache Tolerance", "Callback URL", "Dataset Id", "Default Domain", "Delegated Service Accounts", "Destination Table", "Empty Arrays As Null", "Enable Foreign Key Detection", "Filter Columns", "Firewall Password", "Firewall Port", "Firewall Server", "Firewall Type", "Firewall User", "Flatten Objects", "GCS Bucket", "GCS Bucket Folder", "Generate Schema Files", "Hide Partition Columns", "Include Dual Table", "Initiate OAuth", "Insert Mode", "Limit Key Size", "Location", "Logfile", "Log Modules", "Map Bigint To Varchar", "Map To Int", "Map To Long Varchar", "Map To WVarchar", "Maximum Billing Tier", "Maximum Bytes Billed", "Maximum Column Size", "Max Log File Count", "Max Log File Size", "Max Rows", "OAuth Access Token", "OAuth Client Id", "OAuth Client Secret", "OAuth Expires In", "OAuth JWT Cert", "OAuth JWT Cert Password", "OAuth JWT Cert Subject", "OAuth JWT Cert Type", "OAuth JWT Issuer", "OAuth JWT Subject", "OAuth Refresh Token", "OAuth Settings Location", "OAuth Token Timestamp", "OAuth Verifier", "Offline", "Other", "Page Size", "Polling Interval", "Primary Key Identifiers", "Private Endpoint Name", "Project Id", "Proxy Auth Scheme", "Proxy Auto Detect", "Proxy Exceptions", "Proxy Password", "Proxy Port", "Proxy Server", "Proxy SSL Type", "Proxy User", "Pseudo Columns", "Query Passthrough", "Readonly", "Refresh View Schemas", "Requesting Service Account", "RTK", "Scope", "Show Table Descriptions", "SSL Server Cert", "Storage Page Size", "Storage Threshold", "Storage Timeout", "Support Case Sensitive Tables", "Tables", "Table Sample Percent", "Temp Table Dataset", "Timeout", "Upper Case Identifiers", "Use Arrow Format", "Use Legacy SQL", "Use Query Cache", "User Defined Views", "Use Storage API", "Verbosity", "Views", "Wait For Batch Results", "Workload Pool Id", "Workload Project Id", "Workload Provider Id" };
            // Returns the list itself, not a read-only wrapper, so the caller owns it and may
            // sort, filter or extend it.
            return ret;
        }
    }
}
