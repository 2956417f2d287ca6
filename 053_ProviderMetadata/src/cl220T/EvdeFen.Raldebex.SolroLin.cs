/*
 * Lets a caller request cancellation of a held database command by passing it on to
 * DbCommand.Cancel.
 */
using System.Data.Common;

namespace cl220T
{
    internal class CancellableCommand : HuT
    {
        private DbCommand command;
        public CancellableCommand(HuP owner, JnW context) : base(owner, context)
        {
        }
        public void Cancel()
        {
            // With no command held, Cancel does nothing.
            var isEmpty = command == null;
            if (!isEmpty)
            {
                command.Cancel();
            }
        }
    }
}
