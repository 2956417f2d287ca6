/*
 * Factory whose Hm method returns a new DeleteOperationForwarder, typed as OperationBase, on every
 * call.
 */
using System.Xml.Xsl;
using System.Threading;namespace Records {
  sealed class DynamoDbHandlerFactory :HandlerFactoryBase {
    public override OperationBase Hm () {
      OperationBase handler = (OperationBase)new DeleteOperationForwarder ();
      return handler;
    }
  }
}
