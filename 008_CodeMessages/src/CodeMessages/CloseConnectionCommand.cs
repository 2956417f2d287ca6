/*
 * Procedure that describes itself as needing one required connectionid input, and that on
 * execution passes that input's value to ConnectionManager.CloseConnections.
 */
using System;

namespace CodeMessages {

  internal class CloseConnectionCommand : IProcedure {

    public CloseConnectionCommand() {
    }

    public String Describe() {
      // The description is an rsb:info XML fragment that declares a single input, connectionid,
      // and marks it as required.
      String info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
      return info;
    }

    public void Execute(ExecutionContext context) {
      ConnectionManager.CloseConnections(context.GetInput("connectionid"));
    }
  }
}
