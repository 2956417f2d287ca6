/*
 * Gets a key from CacheStorage.c for this command and runs an xEr query with it. The key is
 * released through CacheStorage.u in finally, even when the query throws.
 */
namespace CacheProvider {
  internal sealed class ServerQueryCommand : CommandBase {
    protected internal override void ResetState() {
    }

    protected internal CommandResult PassThrough(CommandResult result) {
      CommandResult passed = result;
      return passed;
    }

    protected internal override CommandResult RunCommand() {
      string key = CacheStorage.c(this, CacheKeyFactory.I());
      try {
        xEr query = new xEr(this.N, this, this.c);
        return query.L(key);
      }
      finally {
        CacheStorage.u(key);
      }
    }
  }
}
