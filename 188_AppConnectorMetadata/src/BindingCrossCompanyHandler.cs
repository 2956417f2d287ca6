/*
 * Runs ApplyBinding with a CrossCompanyConnector. nf returns GetCrossCompanySuffix for cve:
 * "?cross-company=true" when the CrossCompany setting passes Ym, otherwise an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class BindingCrossCompanyHandler : BindingConnector, IOperation {

    public void Execute (ConnectionContext context) {
      ApplyBinding (context, new CrossCompanyConnector());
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
