/*
 * Prepares and runs an insert. ApplyBinding calls the overridable PrepareBinding and sets the
 * request flags. It reads BindOnNavigations into cvi through cve.xM, passing true, and gives X a
 * millisecond timestamp pattern. The connector then configures cvb and supplies S before RunInsert
 * is called.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class BindingConnector : InsertRequest, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void PrepareBinding (ConnectionContext context) {
      r (context);
    }

    protected internal void ApplyBinding (ConnectionContext context, ConnectorBase connector) {
      PrepareBinding(context);

      cvd = false;
      M = true;
      cvi = cve.xM("BindOnNavigations", true);
      cvh = true;

      X ("yyyy-MM-dd'T'HH:mm:ss.fffZ");

      connector.ConfigureConnection (context, cvb);

      S = connector.ODataVersion (context);

      RunInsert (context);
    }

    public string GetDefaultValue () {
      string value = "";
      return value;
    }
  }

}
