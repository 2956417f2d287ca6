/*
 * Holds a result source and resolves connection options through a per-key table of OptionTable
 * handlers. It falls back on the shared OperationRegistry.OptionMap when GetCacheKey returns null
 * or no handler is stored under that key. Subclasses supply the key and the Release behaviour.
 */
using System;

namespace QueryEngine {
  internal abstract class CachedSessionBase : IResultProvider, IOwnedComponent {
    private IResultSource connection;
    private SyncHashtable<string, OptionTable> handlers;

    public void SetConnection(IResultSource source) {
      connection = source;
      // Each call replaces the handler table with an empty one, and the table exists only from
      // here on. So SetConnection must run before LookupHandler whenever GetCacheKey can return a
      // non-null key.
      handlers = new SyncHashtable<string, OptionTable>();
    }

    public IResultSource GetConnection() {
      IResultSource source = connection;
      return source;
    }

    public IResultSource GetResult() {
      IResultSource source = connection;
      return source;
    }

    public Object Resolve(ConnectionOption option) {
      Object value = LookupHandler().GetValue(option);
      return value;
    }

    protected internal OptionTable LookupHandler() {
      string key = GetCacheKey();
      OptionTable handler;
      if (key != null && handlers.ContainsKey(key)) {
        handler = handlers.Get(key);
      } else {
        handler = OperationRegistry.OptionMap;
      }

      return handler;
    }

    public abstract void Release();

    protected internal abstract string GetCacheKey();
  }
}
