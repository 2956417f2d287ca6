/*
 * Holds a database command for a query request so callers can cancel it.
 */
using System.Data.Common;

namespace ExcelOnline.Settings {
    internal class CancellableCommand : CommandBase {

        private DbCommand command;
        public CancellableCommand(IDataProvider b, QueryRequest f) : base(b, f) { }
        /// <summary>
        /// Does nothing while no command is held.
        /// </summary>
        public void CancelCommand() => command?.Cancel();
    }
}
