using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the AmazonS3 builder's settings in a property grid in the order of its keyword list,
    /// unless the grid is sorted alphabetically.
    /// </summary>
    public class AmazonS3ConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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
                "AWSAccessKey",
                "AWSCognitoRegion",
                "AWSExternalId",
                "AWSIdentityPoolId",
                "AWSPrincipalARN",
                "AWSRegion",
                "AWSRoleARN",
                "AWSSecretKey",
                "AWSSessionToken",
                "AWSUserPoolClientAppId",
                "AWSUserPoolClientAppSecret",
                "AWSUserPoolId",
                "AWSWebIdentityToken",
                "BatchSize",
                "BrowsableSchemas",
                "Buckets",
                "CacheConnection",
                "CacheDriver",
                "CacheLocation",
                "CacheMetadata",
                "CacheProvider",
                "CacheTolerance",
                "CreateFoldersOnDownload",
                "CredentialsLocation",
                "CustomURL",
                "DefaultDomain",
                "EnableForeignKeyDetection",
                "EncodeFilename",
                "FirewallPassword",
                "FirewallPort",
                "FirewallServer",
                "FirewallType",
                "FirewallUser",
                "IncludeDualTable",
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
                "MaxThreads",
                "MFASerialNumber",
                "MFAToken",
                "Offline",
                "Other",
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
                "RTK",
                "ServerSideEncryption",
                "SimpleUploadLimit",
                "SSEContext",
                "SSEEnableS3BucketKeys",
                "SSEKey",
                "SSLServerCert",
                "SSOExchangeUrl",
                "SSOLoginURL",
                "SSOProperties",
                "STSEndpointOverride",
                "Tables",
                "TemporaryTokenDuration",
                "Timeout",
                "UpperCaseIdentifiers",
                "UseLakeFormation",
                "User",
                "UserDefinedViews",
                "UseVirtualHosting",
                "Verbosity",
                "Views"
            });
        }
    }
}
