/*
 * Runs ApplyNavigation with a CrossCompanyConnector. nf returns GetCrossCompanySuffix for cve:
 * "?cross-company=true" when the CrossCompany setting passes Ym, otherwise empty.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class NavigationCrossCompanyHandler : NavigationConnector, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyNavigation (context, new CrossCompanyConnector());
    }

    protected internal override string nf () {
      string suffix = CrossCompanyConnector.GetCrossCompanySuffix(cve);
      return suffix;
    }

    public string GetDefaultString () {
      string value = "";
      return value;
    }
  }
}
