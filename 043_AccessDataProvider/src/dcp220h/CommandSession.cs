/*
 * Holds an optional database command and lets callers cancel it.
 */
using System.Data.Common;

namespace dcp220h
{
    internal class CommandSession : XDb
    {
        private DbCommand command;
        public CommandSession(XoL owner, tIg settings) : base(owner, settings) { }
        /// <summary>
        /// Does nothing while no command is set.
        /// </summary>
        public void CancelCommand() { bool noCommand = command == null; if (noCommand == false) { command.Cancel(); } }
    }
}
