/*
 * Holds a database command and lets a caller cancel it, doing nothing while no command is held.
 */
using System.Data.Common;

namespace cmo220L
{
    class CancelableCommandRunner : tpO
    {
        DbCommand command;

        public CancelableCommandRunner(tQv source, NiN context)
            : base(source, context)
        {
        }

        public void Cancel()
        {
            // Without a command there is nothing to stop, so Cancel returns quietly.
            if (command != null)
                command.Cancel();
        }
    }
}
