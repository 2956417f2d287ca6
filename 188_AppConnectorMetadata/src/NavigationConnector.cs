/*
 * Prepares and runs an entity update. ApplyNavigation first calls the overridable UpdateEntity
 * declared here, which calls r. It sets the flags, reads BindOnNavigations through cve.xM passing
 * true, gives X the timestamp pattern, and configures cvb and S through the connector. Finally it
 * calls the base class's UpdateEntity.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class NavigationConnector : UpdateCommand, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void UpdateEntity (ConnectionContext context) {
      r (context);
    }

    protected internal void ApplyNavigation (ConnectionContext context, ConnectorBase connector) {
      UpdateEntity (context);
    
      cvd = false;
      M = true;
      cvi = cve.xM("BindOnNavigations", true);
      cvh = true;

      this.X ("yyyy-MM-dd'T'HH:mm:ss.fffZ");
      connector.ConfigureConnection (context, cvb);
      S = connector.ODataVersion (context);

      base.UpdateEntity (context);
    }

    public string GetDefaultString () {
      string value = "";
      return value;
    }
  }

}
