/*
 * Archive handler built on AssociationCommand. Its virtual PrepareArchive hook passes the context
 * to the inherited r, and GetDefaultString returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ArchiveHandler : AssociationCommand, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void PrepareArchive (ConnectionContext context) {
      r (context);
    }

    public string GetDefaultString () {
      string value = "";
      return value;
    }
  }

}
