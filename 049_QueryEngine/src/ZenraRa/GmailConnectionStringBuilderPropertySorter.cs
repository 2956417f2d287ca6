using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the Gmail builder's settings in a property grid in the order of its keyword list,
    /// unless the grid is sorted alphabetically.
    /// </summary>
    public class GmailConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

            // Handle rendering for PropertyGrid and preserve category-based sorting
            System.Windows.Forms.Control c = context == null ? null : context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
            if (c != null && c.Parent is System.Windows.Forms.PropertyGrid) {
                System.Windows.Forms.PropertyGrid pGrid = (System.Windows.Forms.PropertyGrid)c.Parent;
                if (pGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
                    return props;
            }

            // Sort the property descriptors in the given order
            return props.Sort(new string[] {
                "AuthScheme",
                "AutoCache",
                "BrowsableSchemas",
                "CacheConnection",
                "CacheLocation",
                "CacheMetadata",
                "CacheProvider",
                "CacheTolerance",
                "CallbackURL",
                "FirewallPassword",
                "FirewallPort",
                "FirewallServer",
                "FirewallType",
                "FirewallUser",
                "IncludeMessage",
                "InitiateOAuth",
                "IsHTML",
                "KeepAlive",
                "ListMailboxes",
                "Location",
                "Logfile",
                "LogModules",
                "MaximumColumnSize",
                "MaxItems",
                "MaxLogFileCount",
                "MaxLogFileSize",
                "MaxRows",
                "MessageCharset",
                "OAuthAccessToken",
                "OAuthClientId",
                "OAuthClientSecret",
                "OAuthExpiresIn",
                "OAuthJWTCert",
                "OAuthJWTCertPassword",
                "OAuthJWTCertSubject",
                "OAuthJWTCertType",
                "OAuthJWTIssuer",
                "OAuthJWTSubject",
                "OAuthRefreshToken",
                "OAuthSettingsLocation",
                "OAuthTokenTimestamp",
                "OAuthVerifier",
                "Offline",
                "Other",
                "Password",
                "PeekMode",
                "ProxyAuthScheme",
                "ProxyAutoDetect",
                "ProxyExceptions",
                "ProxyPassword",
                "ProxyPort",
                "ProxyServer",
                "ProxySSLType",
                "ProxyUser",
                "PseudoColumns",
                "QueryFullDetails",
                "Readonly",
                "RTK",
                "Schema",
                "Scope",
                "SSLServerCert",
                "Tables",
                "Timeout",
                "UIDMode",
                "User",
                "UserDefinedViews",
                "Verbosity",
                "Views"
            });
        }
    }
}
