using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the Dynamics365ConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class Dynamics365ConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "ADFSServer", "AllowDuplicateRecords", "ApiVersion", "AuthScheme", "AutoCache",
            "AzureEnvironment", "AzureTenant", "BatchSize", "BrowsableSchemas", "CacheConnection",
            "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance",
            "CallbackURL", "ContinueOnError", "CrossCompany", "CustomUrlParams", "DefaultDomain", "Edition",
            "EnableAtomicBatchOperations", "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "IncludeDualTable", "IncludeFormattedValues",
            "IncludeLookUpLogicalName", "IncludeNavigationKeys", "IncludeNavigationProperties",
            "InitiateOAuth", "LimitKeySize", "Location", "Logfile", "LogModules", "MapBigintToVarchar",
            "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount",
            "MaxLogFileSize", "MaxRows", "MinimumColumnSize", "OAuthAccessToken", "OAuthClientId",
            "OAuthClientSecret", "OAuthExpiresIn", "OAuthGrantType", "OAuthJWTCert", "OAuthJWTCertPassword",
            "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthJWTIssuer", "OAuthJWTSubject",
            "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier", "Offline",
            "OrganizationURL", "Other", "Pagesize", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns",
            "Readonly", "RTK", "SSLServerCert", "Tables", "Timeout", "UpperCaseIdentifiers",
            "UseClientSidePaging", "UseDynamicStoredProcedures", "UseEntityDefinitions", "UserDefinedViews",
            "Verbosity", "Views"
        };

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

            return props.Sort(orderedNames);
        }
    }
}
