/*
 * Runs a delete through a connector. RunSafely calls the overridable InitializeSession, sets cvd
 * false and M true, and configures cvb. It then gives X the timestamp pattern, takes S from the
 * connector, and calls DeleteEntity.
 */
using System;

using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ResourceAwareConnector : DeleteRequest, IOperation {

    public void Execute (ConnectionContext context) {
    }

    protected internal virtual void InitializeSession (ConnectionContext context) {
      r (context);
    }

    protected internal void RunSafely (ConnectionContext context, ConnectorBase connector) {
      InitializeSession(context);

      cvd = false;
      M = true;

      connector.ConfigureConnection (context, cvb);
      X ("yyyy-MM-dd'T'HH:mm:ss.fffZ");

      S = connector.ODataVersion (context);

      // Exception handling
      try {
          DeleteEntity(context);
      } catch (ConnectorException e) {
          string errMsg = StringHelper.MB(e);
          if (errMsg.Contains("Resource not found")) {
              throw new BatchException(errMsg);
          } else {
              throw e;
          }
      }
    }

    public string GetDefaultValue () {
      string value = "";
      return value;
    }
  }
}
