namespace ProviderMetadata {
    internal class CommandCanceller : QueryContext {
        private System.Data.Common.DbCommand command;

        public CommandCanceller(ConnectionSettings settings, QueryScope scope)
            : base(settings, scope) {
        }

        /// <summary>
        /// Returns without doing anything when no command is held, so callers may invoke it at any
        /// time.
        /// </summary>
        public void CancelCommand() {
            bool noCommand = command == null;
            if (noCommand) {
                return;
            }

            // DbCommand.Cancel asks the provider to stop the command's execution.
            command.Cancel();
        }
    }
}
