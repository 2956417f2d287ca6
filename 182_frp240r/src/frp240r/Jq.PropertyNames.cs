/*
 * Builds the list of spaced, human-readable property names that the sealed partial class Jq
 * reports through its override of Ji's member m. The single method fills a new list with 108 fixed
 * string literals and hands it back; it reads no fields and depends on no other state, so it can
 * be called at any time and in any order relative to the rest of Jq. The entries follow
 * case-insensitive alphabetical order with spaces ignored, which is why "User" comes before "Use
 * SSH" ("user" sorts before "usessh").
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.IO;

namespace frp240r
{
    internal sealed partial class Jq : Ji
    {
        /// <summary>
        /// Overrides Ji's m, so callers holding a Ji reference get this list. The result is the
        /// same 108 names on every call, and no call ever returns null or an empty list.
        /// </summary>
        public override List<String> m()
        {
            // A new list is allocated on each call instead of cached, so a caller can add, remove
            // or reorder entries without affecting the list any other call receives.
            List<String> properties = new List<String>();

            // Entries are stored exactly as written, including spaces and capitalisation such as
            // "AWS Role ARN" or "Db Groups"; a consumer that compares them against other text must
            // handle the spacing and case itself. To keep the ordering rule, compare a new name to
            // its neighbours with spaces removed and case ignored: "Db Groups" follows "Database"
            // because "dbgroups" sorts after "database".
            properties.Add("Allow Prepared Statement");
            properties.Add("Auth Scheme");
            properties.Add("Auto Cache");
            properties.Add("Auto Create");
            properties.Add("AWS Access Key");
            properties.Add("AWS Principal ARN");
            properties.Add("AWS Region");
            properties.Add("AWS Role ARN");
            properties.Add("AWS Secret Key");
            properties.Add("AWS Session Token");
            properties.Add("Azure Tenant");
            properties.Add("Batch Size");
            properties.Add("Browsable Schemas");
            properties.Add("Cache Connection");
            properties.Add("Cache Driver");
            properties.Add("Cache Location");
            properties.Add("Cache Metadata");
            properties.Add("Cache Provider");
            properties.Add("Cache Tolerance");
            properties.Add("Callback URL");
            properties.Add("COPY Conversion Parameters");
            properties.Add("Database");
            properties.Add("Db Groups");
            properties.Add("Default Domain");
            properties.Add("Enable Foreign Key Detection");
            properties.Add("Fetch Result Set Metadata");
            properties.Add("Firewall Password");
            properties.Add("Firewall Port");
            properties.Add("Firewall Server");
            properties.Add("Firewall Type");
            properties.Add("Firewall User");
            properties.Add("Ignored Schemas");
            properties.Add("Include Dual Table");
            properties.Add("Include Table Types");
            properties.Add("Initiate OAuth");
            properties.Add("Insert Mode");
            properties.Add("Is Serverless");
            properties.Add("Limit Key Size");
            properties.Add("Location");
            properties.Add("Logfile");
            properties.Add("Log Modules");
            properties.Add("LZ4 Compression");
            properties.Add("Map Bigint To Varchar");
            properties.Add("Map To Int");
            properties.Add("Map To Long Varchar");
            properties.Add("Map To WVarchar");
            properties.Add("Maximum Column Size");
            properties.Add("Max Log File Count");
            properties.Add("Max Log File Size");
            properties.Add("Max Rows");
            properties.Add("OAuth Access Token");
            properties.Add("OAuth Client Id");
            properties.Add("OAuth Client Secret");
            properties.Add("OAuth Expires In");
            properties.Add("OAuth Settings Location");
            properties.Add("OAuth Token Timestamp");
            properties.Add("OAuth Verifier");
            properties.Add("Offline");
            properties.Add("Other");
            properties.Add("Password");
            properties.Add("PKCE Verifier");
            properties.Add("Port");
            properties.Add("Proxy Auth Scheme");
            properties.Add("Proxy Auto Detect");
            properties.Add("Proxy Exceptions");
            properties.Add("Proxy Password");
            properties.Add("Proxy Port");
            properties.Add("Proxy Server");
            properties.Add("Proxy SSL Type");
            properties.Add("Proxy User");
            properties.Add("Query Passthrough");
            properties.Add("Readonly");
            properties.Add("Redshift To S3 Role ARN");
            properties.Add("RTK");
            properties.Add("S3 Bucket");
            properties.Add("S3 Bucket Folder");
            properties.Add("Scope");
            properties.Add("Server");
            properties.Add("SSH Auth Mode");
            properties.Add("SSH Client Cert");
            properties.Add("SSH Client Cert Password");
            properties.Add("SSH Client Cert Subject");
            properties.Add("SSH Client Cert Type");
            properties.Add("SSH Password");
            properties.Add("SSH Port");
            properties.Add("SSH Server");
            properties.Add("SSH Server Fingerprint");
            properties.Add("SSH User");
            properties.Add("SSL Client Cert");
            properties.Add("SSL Client Cert Password");
            properties.Add("SSL Client Cert Subject");
            properties.Add("SSL Client Cert Type");
            properties.Add("SSL Server Cert");
            properties.Add("SSO Exchange Url");
            properties.Add("SSO Login URL");
            properties.Add("SSO Properties");
            properties.Add("Strip Out Nulls");
            properties.Add("Tables");
            properties.Add("Timeout");
            // "Time Zone" sits after "Timeout" under the same rule, since "timezone" sorts after
            // "timeout" ('z' comes after 'o').
            properties.Add("Time Zone");
            properties.Add("Upper Case Identifiers");
            properties.Add("User");
            properties.Add("Use SSH");
            properties.Add("Use SSL");
            properties.Add("Use UID For Staging");
            properties.Add("Verbosity");
            properties.Add("Views");
            properties.Add("Visibility");

            // Returns the freshly built list to the caller, who owns it from here on.
            return properties;
        }
    }
}
