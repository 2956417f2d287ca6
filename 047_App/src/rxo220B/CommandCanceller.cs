namespace rxo220B {
    internal class CommandCanceller : pmZ {
        /// <summary>
        /// The command that Cancel stops; it may be null.
        /// </summary>
        private System.Data.Common.DbCommand command;
        public CommandCanceller(pmb owner, olm context) : base(owner, context) { }

        public void Cancel() {
            // When no command is held, Cancel does nothing instead of throwing.
            bool noCommand = this.command == null;
            if (!noCommand) {
                this.command.Cancel();
            }
        }
    }
}
