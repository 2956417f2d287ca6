/*
 * Describes a procedure with one required connectionid input; running it passes that input's
 * ctx.JK value to ConnectionManager.P.
 */
namespace OfxRequests {
    internal class CloseConnectionProcedure : IProcedure {
      public string Describe() {
        string info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
        return info;
      }

        public void Run(ProcedureContext ctx) {
            ConnectionManager.P(ctx.JK("connectionid"));
        }
    }
}
