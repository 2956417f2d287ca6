/*
 * Supplies the connection's fixed catalogue of option names by overriding the OptionStore member
 * that reports them. GetPropertyNames fills a new list with 106 hard-coded names and returns it.
 * Nothing is read from instance state or from option values, so every call gives the same names in
 * the same order. The names are display-style, with spaces and mixed case, and run in alphabetical
 * order once case and spaces are ignored.
 */
namespace SharePointConnector {
    internal sealed class ConnectionOptions : OptionStore {
        /// <summary>
        /// Takes no input and cannot fail on missing values. Because the list is created inside the
        /// call, a caller that sorts, filters or appends to the result changes only its own copy,
        /// and later calls still start from the full set.
        /// </summary>
        public override System.Collections.Generic.List<string> GetPropertyNames() {
            // A fresh local list per call, with no cached field, keeps each caller's copy apart
            // from every other caller's copy.
            System.Collections.Generic.List<string> _results_ = new System.Collections.Generic.List<string>();
            // A name added here should follow the ordering rule: compare the names with spaces
            // removed and case folded. For example, "Auth Scheme" becomes "authscheme" and "Auto
            // Cache" becomes "autocache". Since 'h' sorts before 'o', Auth Scheme comes first.
            _results_.Add("Auth Scheme");
            _results_.Add("Auto Cache");
            _results_.Add("Azure Environment");
            _results_.Add("Azure Tenant");
            _results_.Add("Batch Size");
            _results_.Add("Browsable Schemas");
            _results_.Add("Cache Connection");
            _results_.Add("Cache Driver");
            _results_.Add("Cache Location");
            _results_.Add("Cache Metadata");
            _results_.Add("Cache Provider");
            _results_.Add("Cache Tolerance");
            _results_.Add("Calculated Data Type");
            _results_.Add("Callback URL");
            _results_.Add("Continue On Error");
            _results_.Add("Create ID Columns");
            _results_.Add("Default Domain");
            _results_.Add("Disable Filter Limit");
            _results_.Add("Enable Foreign Key Detection");
            _results_.Add("Firewall Password");
            _results_.Add("Firewall Port");
            _results_.Add("Firewall Server");
            _results_.Add("Firewall Type");
            _results_.Add("Firewall User");
            _results_.Add("Folder Option");
            _results_.Add("Get Columns Metadata");
            _results_.Add("Include Dual Table");
            _results_.Add("Include Lookup Columns");
            _results_.Add("Include Lookup Display Value Columns");
            _results_.Add("Initiate OAuth");
            _results_.Add("Kerberos KDC");
            _results_.Add("Kerberos Keytab File");
            _results_.Add("Kerberos Realm");
            _results_.Add("Kerberos Service KDC");
            _results_.Add("Kerberos Service Realm");
            _results_.Add("Kerberos SPN");
            _results_.Add("Kerberos Ticket Cache");
            _results_.Add("Kerberos User");
            _results_.Add("Limit Key Size");
            _results_.Add("Location");
            // "Logfile" sits above "Log Modules" because spaces are ignored when ordering. The
            // comparison is "logfile" against "logmodules", and 'f' sorts before 'm'. A plain
            // ordinal sort would put the space first and swap them.
            _results_.Add("Logfile");
            _results_.Add("Log Modules");
            _results_.Add("Map Bigint To Varchar");
            _results_.Add("Map To Int");
            _results_.Add("Map To Long Varchar");
            _results_.Add("Map To WVarchar");
            _results_.Add("Maximum Column Size");
            _results_.Add("Max Log File Count");
            _results_.Add("Max Log File Size");
            _results_.Add("Max Rows");
            _results_.Add("OAuth Access Token");
            _results_.Add("OAuth Client Id");
            _results_.Add("OAuth Client Secret");
            _results_.Add("OAuth Expires In");
            _results_.Add("OAuth Grant Type");
            _results_.Add("OAuth JWT Cert");
            _results_.Add("OAuth JWT Cert Password");
            _results_.Add("OAuth JWT Cert Type");
            _results_.Add("OAuth JWT Issuer");
            _results_.Add("OAuth Refresh Token");
            _results_.Add("OAuth Settings Location");
            _results_.Add("OAuth Token Timestamp");
            _results_.Add("OAuth Verifier");
            _results_.Add("Offline");
            _results_.Add("Other");
            _results_.Add("Pagesize");
            _results_.Add("Password");
            _results_.Add("Proxy Auth Scheme");
            _results_.Add("Proxy Auto Detect");
            _results_.Add("Proxy Exceptions");
            _results_.Add("Proxy Password");
            _results_.Add("Proxy Port");
            _results_.Add("Proxy Server");
            _results_.Add("Proxy SSL Type");
            _results_.Add("Proxy User");
            _results_.Add("Pseudo Columns");
            _results_.Add("Readonly");
            // All-capital names such as this one follow the same case-folded rule, so "readonly"
            // against "rtk" compares 'e' with 't'.
            _results_.Add("RTK");
            _results_.Add("Schema");
            _results_.Add("Scope");
            _results_.Add("Share Point Edition");
            _results_.Add("Show Hidden Columns");
            _results_.Add("Show Predefined Columns");
            _results_.Add("Show Version Views");
            _results_.Add("SSL Client Cert");
            _results_.Add("SSL Client Cert Password");
            _results_.Add("SSL Client Cert Subject");
            _results_.Add("SSL Client Cert Type");
            _results_.Add("SSL Server Cert");
            _results_.Add("SSO Domain");
            _results_.Add("SSO Login URL");
            _results_.Add("SSO Properties");
            _results_.Add("State");
            _results_.Add("STSURL");
            _results_.Add("Tables");
            _results_.Add("Timeout");
            _results_.Add("Upper Case Identifiers");
            _results_.Add("URL");
            _results_.Add("Use Display Names");
            _results_.Add("Use Entity Type Name");
            // The Use entries are interleaved with "User" by the same rule. "usentlmv1" sorts
            // before "user" because 'n' comes before 'r'. "userdefinedviews" sorts before
            // "usesimplenames" because 'r' comes before 's'.
            _results_.Add("Use NTLMV1");
            _results_.Add("User");
            _results_.Add("User Defined Views");
            _results_.Add("Use Simple Names");
            _results_.Add("Verbosity");
            _results_.Add("Views");
            // The caller receives the list itself, with entries in exactly the order they were
            // added above.
            return _results_;
        }
    }
}
