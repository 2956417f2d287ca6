/*
 * Handler on ODataHandlerBase whose virtual PrepareRequest passes the context to the inherited r.
 * GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class PlainRequestHandler : ODataHandlerBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void PrepareRequest (ConnectionContext context) {
      r (context);
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }

}
