/*
 * Gives the connection-string builder's properties a fixed, grouped order in a property grid
 * instead of the default alphabetical listing.
 */
using System;
using System.ComponentModel;

namespace ZenraRa {
  public sealed class OracleSalesCloudConnectionStringBuilderPropertySorter : TypeConverter {
    /// <summary>
    /// These are property names, not display names. Listed properties come first, in this order,
    /// and any unlisted ones follow alphabetically, as PropertyDescriptorCollection.Sort does.
    /// </summary>
    private static string[] orderedNames = {"Username", "Password", "Location", "Views", "Tables", "HostURL", "UserDefinedViews", "ExpandFields", "Timeout", "Pagesize", "BrowsableSchemas", "IncludeCustomFields", "IncludeCustomObjects", "UpperCaseIdentifiers", "DefaultDomain", "IncludeDualTable", "MapToWVarchar", "PseudoColumns", "Other", "LimitKeySize", "EnableForeignKeyDetection", "MapToInt", "MapToLongVarchar", "ReadOnly", "ProxyAutoDetect", "ProxyServer", "ProxyPort", "ProxyAuthScheme", "ProxyUser", "ProxyPassword", "ProxyExceptions", "ProxySSLType", "FirewallType", "FirewallServer", "FirewallPort", "FirewallUser", "FirewallPassword", "AutoCache", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance", "GenerateSchemaFiles", "MaximumColumnSize", "Offline", "MapBigintToVarchar", "Logfile", "MaxLogFileSize", "MaxLogFileCount", "LogModules", "Verbosity", "RTK"};

    static OracleSalesCloudConnectionStringBuilderPropertySorter() {
    }

    public OracleSalesCloudConnectionStringBuilderPropertySorter() {
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      // Collects the descriptors of the instance being edited, filtered by the attributes the
      // caller passes, such as a grid's browsable filter.
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
      // Sort returns a new collection and leaves props as it was.
      return props.Sort(ZenraRa.OracleSalesCloudConnectionStringBuilderPropertySorter.orderedNames);
    }
  }
}
