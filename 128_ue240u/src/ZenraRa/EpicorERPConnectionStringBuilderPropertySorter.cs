using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the EpicorERP builder's settings in a property grid in the order of its keyword list,
    /// unless the grid is sorted alphabetically.
    /// </summary>
    public class EpicorERPConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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
                "ApiKey",
                "ApiVersion",
                "AuthScheme",
                "AutoCache",
                "AzureTenant",
                "BatchSize",
                "BrowsableSchemas",
                "CacheConnection",
                "CacheDriver",
                "CacheLocation",
                "CacheMetadata",
                "CacheProvider",
                "CacheTolerance",
                "CallbackURL",
                "Company",
                "DefaultDomain",
                "EnableForeignKeyDetection",
                "ERPInstance",
                "FirewallPassword",
                "FirewallPort",
                "FirewallServer",
                "FirewallType",
                "FirewallUser",
                "IncludeDualTable",
                "InitiateOAuth",
                "LimitKeySize",
                "Location",
                "Logfile",
                "LogModules",
                "MapBigintToVarchar",
                "MapToInt",
                "MapToLongVarchar",
                "MapToWVarchar",
                "MaximumColumnSize",
                "MaxLogFileCount",
                "MaxLogFileSize",
                "MaxRows",
                "OAuthAccessToken",
                "OAuthClientId",
                "OAuthClientSecret",
                "OAuthExpiresIn",
                "OAuthRefreshToken",
                "OAuthSettingsLocation",
                "OAuthTokenTimestamp",
                "OAuthVerifier",
                "Offline",
                "Other",
                "Pagesize",
                "Password",
                "ProxyAuthScheme",
                "ProxyAutoDetect",
                "ProxyExceptions",
                "ProxyPassword",
                "ProxyPort",
                "ProxyServer",
                "ProxySSLType",
                "ProxyUser",
                "PseudoColumns",
                "Readonly",
                "RTK",
                "Service",
                "SSLServerCert",
                "Tables",
                "Timeout",
                "UpperCaseIdentifiers",
                "URL",
                "User",
                "UserDefinedViews",
                "Verbosity",
                "Views"
            });
        }
    }
}
