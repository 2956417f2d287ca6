/*
 * Handler on ReportHandlerBase whose virtual PrepareReport passes the context to the inherited r.
 * GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ReportHandler : ReportHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void PrepareReport (ConnectionContext context) {
      r (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
