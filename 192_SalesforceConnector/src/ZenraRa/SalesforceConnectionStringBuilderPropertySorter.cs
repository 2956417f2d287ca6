using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the Salesforce builder's settings in a property grid in the order of its keyword list,
    /// unless the grid is sorted alphabetically.
    /// </summary>
    public class SalesforceConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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
                "AllOrNone",
                "APIVersion",
                "ArchiveMode",
                "AuthScheme",
                "AutoCache",
                "BrowsableSchemas",
                "BulkAPIConcurrencyMode",
                "BulkAPIVersion",
                "BulkPollingInterval",
                "BulkQueryTimeout",
                "BulkUploadLimit",
                "CacheConnection",
                "CacheDriver",
                "CacheLocation",
                "CacheMetadata",
                "CacheProvider",
                "CacheTolerance",
                "CallbackURL",
                "ContinueOnAlterException",
                "CredentialsLocation",
                "DefaultDomain",
                "EnableForeignKeyDetection",
                "ExposeConceptualEntities",
                "FilterScope",
                "FirewallPassword",
                "FirewallPort",
                "FirewallServer",
                "FirewallType",
                "FirewallUser",
                "IncludeDualTable",
                "IncludeMetadataDescription",
                "IncludeReports",
                "InitiateOAuth",
                "LimitKeySize",
                "Location",
                "Logfile",
                "LoginURL",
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
                "OAuthAccessTokenURL",
                "OAuthAuthorizationURL",
                "OAuthClientId",
                "OAuthClientSecret",
                "OAuthExpiresIn",
                "OAuthGrantType",
                "OAuthJWTCert",
                "OAuthJWTCertPassword",
                "OAuthJWTCertSubject",
                "OAuthJWTCertType",
                "OAuthJWTIssuer",
                "OAuthJWTSubject",
                "OAuthRefreshToken",
                "OAuthServerURL",
                "OAuthSettingsLocation",
                "OAuthTokenTimestamp",
                "OAuthVerifier",
                "Offline",
                "Other",
                "Password",
                "PKCEVerifier",
                "ProxyAuthScheme",
                "ProxyAutoDetect",
                "ProxyExceptions",
                "ProxyPassword",
                "ProxyPort",
                "ProxyServer",
                "ProxySSLType",
                "ProxyUser",
                "PseudoColumns",
                "QueryPassthrough",
                "Readonly",
                "RemoveBOMCharacter",
                "RemovePrivateChar",
                "ReplaceInvalidUTF8Chars",
                "ReportExactPicklistLength",
                "RTK",
                "SecurityToken",
                "ServerSideAggregation",
                "SessionTimeout",
                "SkipFormulaFields",
                "SkipPickListTranslation",
                "SortColumns",
                "SSLServerCert",
                "SSOExchangeUrl",
                "SSOLoginURL",
                "SSOProperties",
                "Tables",
                "Timeout",
                "TranslatePickListFields",
                "UpperCaseIdentifiers",
                "UseBulkAPI",
                "UseDisplayNames",
                "User",
                "UserDefinedViews",
                "UseSandbox",
                "UseToolingAPI",
                "Verbosity",
                "Views",
                "WaitForBulkResults"
            });
        }
    }
}
