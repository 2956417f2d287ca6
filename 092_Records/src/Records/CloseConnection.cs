/*
 * Query handler whose info block declares one required input, connectionid; Execute passes
 * context.ST("connectionid") to ConnectionManager.X.
 */
using System;
using System.Threading;
namespace Records {
  class CloseConnection :IQueryHandler {
    public String GetInfo () {
      String info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
      return info;
    }
    public void Execute (ExecutionContext context) {
      ConnectionManager.X(context.ST("connectionid"));
    }
  }
}
