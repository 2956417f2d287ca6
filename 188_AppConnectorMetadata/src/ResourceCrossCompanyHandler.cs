/*
 * Runs RunSafely with a CrossCompanyConnector. nf returns GetCrossCompanySuffix for cve:
 * "?cross-company=true" when the CrossCompany setting passes Ym, otherwise empty.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ResourceCrossCompanyHandler : ResourceAwareConnector, IOperation {

    public void Execute (ConnectionContext context) {
      RunSafely(context, new CrossCompanyConnector());
    }

    protected internal override string nf () {
      string suffix = CrossCompanyConnector.GetCrossCompanySuffix(cve);
      return suffix;
    }

    public string GetDefaultValue () {
      string value = "";
      return value;
    }
  }
}
