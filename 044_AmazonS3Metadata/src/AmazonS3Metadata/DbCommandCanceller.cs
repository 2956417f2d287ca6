/*
 * Lets a metadata command cancel its database command, doing nothing when none is held.
 */
using System.Data.Common;

namespace AmazonS3Metadata {
  internal class DbCommandCanceller : MetadataCommandBase {

    private DbCommand command;

    public DbCommandCanceller(ProviderContext context, CommandRequest request)
      : base(context, request) {
    }

    public void CancelCommand() {
      // Without a command, cancelling is a no-op.
      if(command != null) {
        command.Cancel();
      }
    }
  }
}
