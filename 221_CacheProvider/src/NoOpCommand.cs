/*
 * Does nothing when run and returns a zero-row result; ResetState is empty and PassThrough returns
 * its argument as is.
 */
namespace CacheProvider {
  internal sealed class NoOpCommand : CommandBase {
    protected internal override void ResetState() {
    }

    protected internal CommandResult PassThrough(CommandResult result) {
      CommandResult passed = result;
      return passed;
    }

    protected internal override CommandResult RunCommand() {
      CommandResult result = new RowCountResult(0);
      return result;
    }
  }
}
