/*
 * Lets a host built from a column set and partition cancel its database command on request.
 */
using System.Data.Common;
using App.Records;

namespace App.Records
{
    internal class CommandCanceller : CommandHostBase
    {
        private DbCommand command;

        public CommandCanceller(IColumnSet columns, QueryPartition partition) : base(columns, partition) { }

        public void CancelCommand()
        {
            // With no command held, the call does nothing.
            bool isNull = this.command == null;
            if (isNull == false)
            {
                this.command.Cancel();
            }
        }
    }
}
