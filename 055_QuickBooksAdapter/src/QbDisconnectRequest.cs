/*
 * Closes the QuickBooks connections tied to the current connection. CloseConnections builds a
 * request store from the inputs and the connection settings. It then writes every entry of the
 * shared ConnectionGuids map whose value is this connection's guid as indexed connectionguid
 * values and removes those entries. Finally it dispatches a CloseConnectionHandler with the store.
 */
namespace QuickBooksAdapter {
    using System;

    internal class QbDisconnectRequest : QbRequestBase2, IRequestHandler {
        public void Execute(RequestContext context) {
            CloseConnections(context);
        }
        public void CloseConnections(RequestContext context) {
            this.Context = context;
            this.Connection = ((ConnectionInfo)(context.GetArgValue("connection")));
            this.Request = context.CreateStore();
            StringHelper2.Copy(context.GetInputs(), this.Request, false);
            ConnectionSettings.ApplyConnectionSettings(
                context,
                this.Request
            );
            // Matching keys are written at indexes 0, 1, 2 and so on in iteration order, so two
            // matches fill connectionguid at indexes 0 and 1.
            string currentGuid = this.Connection.GetConnectionGuid();
            int guidIndex = 0;
            IBoxedValue keys = QbRequestBase2.ConnectionGuids.Keys();
            while (keys.HasNext()) {
                string connectionGuid = keys.Next().ToString();
                bool matches = currentGuid.Equals(
                                  QbRequestBase2.ConnectionGuids.Get(
                                      connectionGuid
                                  ));
                if (matches) {
                    this.Request.SetText(
                        "connectionguid",
                        connectionGuid,
                        guidIndex
                    );
                    guidIndex++;
                    QbRequestBase2.ConnectionGuids.Remove(connectionGuid);
                }
            }
            context.Dispatch(new CloseConnectionHandler(), this.Request);
        }
        public string GetTagName() {
            string result = "";
            return result;
        }
        public QbDisconnectRequest() {
        }
    }
}
