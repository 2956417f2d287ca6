/*
 * IOperation built directly on FeedBase. GetSourceName returns an empty string.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class TokenHandlerB : FeedBase, IOperation {

    public void Execute (ConnectionContext context) {
    }

    public string GetSourceName () {
      string name = "";
      return name;
    }
  }

}
