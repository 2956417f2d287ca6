using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the AmazonDynamoDBConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class AmazonDynamoDBConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AuthScheme", "AutoCache", "AutoDetectIndex", "AWSAccessKey", "AWSCognitoRegion",
            "AWSCredentialsFile", "AWSCredentialsFileProfile", "AWSExternalId", "AWSIdentityPoolId",
            "AWSRegion", "AWSRoleARN", "AWSSecretKey", "AWSSessionToken", "AWSUserPoolClientAppId",
            "AWSUserPoolClientAppSecret", "AWSUserPoolId", "AWSWebIdentityToken", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CredentialsLocation", "DefaultDomain", "Domain",
            "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "FlattenArrays", "FlattenObjects", "FlexibleSchema",
            "GenerateSchemaFiles", "IgnoreTypes", "IncludeDualTable", "LimitKeySize", "Location", "Logfile",
            "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaximumRequestRetries", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "MFASerialNumber", "MFAToken", "Offline", "Other", "Pagesize", "Password", "ProxyAuthScheme",
            "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer",
            "ProxySSLType", "ProxyUser", "PseudoColumns", "QueryMode", "Readonly", "RetryWaitTime",
            "RowScanDepth", "RTK", "SeparatorCharacter", "SSLServerCert", "SSOExchangeUrl", "SSOLoginURL",
            "SSOProperties", "Tables", "TemporaryTokenDuration", "ThreadCount", "Timeout",
            "TypeDetectionScheme", "UpperCaseIdentifiers", "UseBatchWriteItemOperation",
            "UseConsistentReads", "UseLakeFormation", "User", "UserDefinedViews", "UseSimpleNames",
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
