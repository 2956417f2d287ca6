/*
 * Keeps a process-wide table of connection contexts by id, capped at maxConnections (255 by
 * default). All members touch the static fields under the same syncRoot lock, and the single
 * instance from GetInstance shares them.
 */
namespace CacheProvider {
  internal class ConnectionPool {
    private ConnectionPool() {
    }

    public void RemoveConnection(string id) {
      lock (syncRoot) {
        connections.E(id);
      }
    }

    public void AddConnection(string id, ConnectionContext context) {
      lock (syncRoot) {
        // Once the count reaches the cap, each further add throws until a removal; lowering the
        // cap removes no existing entries.
        if (connections.M() >= maxConnections) {
          throw ExceptionFactory.S("ConnectionException", "Too many open connections. You have configured the " +
                  "provider to have no more than {0} connections open at " +
                  "a time. Ensure that connections are closed after use.", maxConnections);
        }
        connections.I(id, context);
      }
    }

    public static ConnectionPool GetInstance() {
      return instance;
    }

    public static void SetMaxConnections(int max) {
      lock (syncRoot) {
        maxConnections = max;
      }
    }

    private static LookupTable<string, ConnectionContext> connections = new LookupTable<string, ConnectionContext>();
    private static object syncRoot = new object();
    private static int maxConnections = 255;
    private static ConnectionPool instance = new ConnectionPool();
  }
}
