/*
 * Static XML fragment templates for building a request context; the private constructor keeps the
 * class from being instantiated.
 */
namespace Aggregates {
  internal class XmlTemplates {
    private XmlTemplates() {
    }
    /// <summary>
    /// {0} takes the inner elements built from the other templates; besides a: and i:, this element
    /// declares the s: prefix that RoleKeyTemplate needs.
    /// </summary>
    public static string ContextWithSecurityTemplate = "  <context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:s=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Security\">\n" +
                             "{0}" +
                             "  </context>";
    public static string CultureNameTemplate = "    <a:CultureName>{0}</a:CultureName>\r\n";
    public static string CurrencyTypeTemplate = "    <a:CurrencyType>{0}</a:CurrencyType>\r\n";
    /// <summary>
    /// {0} is the company id, placed as the organization key's Id.
    /// </summary>
    public static string CompanyKeyTemplate = "    <a:OrganizationKey i:type=\"a:CompanyKey\">\r\n" +
                             "      <a:Id>{0}</a:Id>\r\n" +
                             "    </a:OrganizationKey>\r\n";
    public static string RoleKeyTemplate = "    <a:RoleKey i:type=\"s:RoleKey\">\r\n" +
                             "      <s:Id>{0}</s:Id>\r\n" +
                             "    </a:RoleKey>\r\n";
    public static string CurrencyTypeValueTemplate = "    <a:CurrencyType>{0}</a:CurrencyType>\r\n";
  }
}
