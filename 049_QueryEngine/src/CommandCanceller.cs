using System.Data.Common;

namespace QueryEngine
{
    internal class CommandCanceller : QueryInfo
    {
        // a member variable to hold the provider stored command object
        private DbCommand command;

        public CommandCanceller(AdapterOptions options, SessionContext context) : base(options, context)
        {
        }

        public void CancelCommand()
        {
            // Does nothing while no command is held, so it can be called before any command runs.
            bool flag2 = command != null;
            if (flag2)
            {
                command.Cancel();
            }
        }
    }
}
