/*
 * Wraps a database command so callers can ask for it to be cancelled through DbCommand.Cancel.
 */
namespace App.FileWriting
{
    internal class DbCommandCanceller : DbOperationBase
    {
        private System.Data.Common.DbCommand command;

        public DbCommandCanceller(OperationContext context, OperationSettings settings):base(context,settings)
        {
        }

        public void CancelCommand()
        {
            // A null command means there is nothing to cancel, so the call returns without doing
            // anything.
            bool b = this.command == null;
            if (!b)
            {
                this.command.Cancel();
            }
        }
    }
}
