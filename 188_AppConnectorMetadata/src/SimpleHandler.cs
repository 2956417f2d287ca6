/*
 * FeedBuilder handler whose virtual PrepareRequest passes the context to the inherited r.
 * GetEmptyString returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class SimpleHandler : FeedBuilder, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void PrepareRequest (ConnectionContext context) {
      r (context);
    }

    public string GetEmptyString () {
      string value = "";
      return value;
    }
  }

}
