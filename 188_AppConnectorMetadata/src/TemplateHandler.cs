/*
 * SearchRequest subclass whose virtual PrepareWrapper passes the context to the inherited r.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class TemplateHandler : SearchRequest {

    protected internal virtual void PrepareWrapper (ConnectionContext context) {
      r (context);
    }
  }

}
