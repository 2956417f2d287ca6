/*
 * Forwards a cancel request to its database command, if it holds one.
 */
namespace djo220Y {
  internal class CommandCanceller : bCx {
    private System.Data.Common.DbCommand command;
    public CommandCanceller(bCE owner, OIj options) : base(owner, options) {
    }
    public void Cancel() {
      // A null command makes Cancel do nothing.
      bool noCommand = this.command == null;
      if (!noCommand) {
        this.command.Cancel();
      }
    }
  }
}
