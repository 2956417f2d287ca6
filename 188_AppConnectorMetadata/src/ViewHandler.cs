/*
 * Handler on ViewHandlerBase whose virtual PrepareView passes the context to the inherited r.
 * GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ViewHandler : ViewHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void PrepareView (ConnectionContext context) {
      r (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }
}
