/*
 * Reads the table name from the parsed release clause and, unless StringUtil.pb rejects it, passes
 * it to CacheStorage.R with false. The result always reports zero rows.
 */
namespace CacheProvider {
  internal sealed class CacheReleaseCommand : CommandBase {
    protected internal override void ResetState() {
    }

    protected internal CommandResult PassThrough(CommandResult result) {
      CommandResult passed = result;
      return passed;
    }

    protected internal override CommandResult RunCommand() {
      xtK release = this.c.uQ();
      string tableName = release.V();
      if (!StringUtil.pb(tableName)) {
        CacheStorage.R(tableName, false);
      }

      CommandResult result = new RowCountResult(0);
      return result;
    }
  }
}
