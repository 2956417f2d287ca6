/*
 * Extends the query base with a way to cancel a held database command.
 */
namespace App.Records {
    internal class CancellableCommand: QueryBase {
        private System.Data.Common.DbCommand command;
        
        public CancellableCommand(ResolverOptions options, QueryContext context): base (options, context) {
        }
        
        public void CancelCommand() {
            // With no command held, cancelling is a no-op instead of dereferencing null.
            bool noCommand=command==null;
            if (!noCommand) {
                command.Cancel();
            }
        }
    }
}
