/*
 * Builds and caches schema stores keyed by a flag combination, layering decorators over a base
 * store from the connection according to the bits set. BaseFlags and FullFlags are fixed in the
 * constructor; both hold the query-wrapper bit, and the factory and user-view bits under the same
 * conditions, while only FullFlags can add the prefetch bit. GetStore creates a store at most once
 * per key with double-checked locking on the dictionary, and ClearStores disposes and removes
 * every cached store under the same lock.
 */
using System;
using System.Data.Common;

namespace ConnectionProperties {
  using ConnectionProperties;
  
  internal partial class SchemaConnection
  {
    internal sealed class SchemaStoreRegistry
    {
      public readonly long BaseFlags;
      public readonly long FullFlags;
      private SchemaConnection connection;
      private ContextVariables<long, WarningNode> stores = new ContextVariables<long, WarningNode>();
      public SchemaStoreRegistry(SchemaConnection owner) {
        this.connection = owner;
        BaseFlags = ComputeBaseFlags();
        FullFlags = this.ComputeFullFlags();
      }

      /// <summary>
      /// If CreateStore throws, nothing is cached for that key, so a later call tries again.
      /// </summary>
      public WarningNode GetStore(long flags) {
        WarningNode store = stores.g(flags);
        if (store == null) {
          bool locked = false;
          try {
            System.Threading.Monitor.Enter((object) stores, ref locked);
            store = stores.g(flags);
            if (store == null) {
              store = CreateStore(flags);
              stores.w(flags, store);
            }
          } finally {
            if (locked) {
              System.Threading.Monitor.Exit((object) stores);
            }
          }
        }

        return store;
      }

      public void ClearStores() {
        ContextVariables<long, WarningNode> lockTarget = stores;
        bool locked = false;
        try {
          System.Threading.Monitor.Enter((object) lockTarget, ref locked);
          ChildIterator keys = stores.E();
          while (keys.Xm()) {
            long key = (long) keys.oz();
            WarningNode store = stores.g(key);
            // Only stores implementing IDisposableStore get po called; the key is removed either
            // way.
            if (store is IDisposableStore) {
              ((IDisposableStore) store).po();
            }

            stores.M(key);
          }
        } finally {
          if (locked) {
            System.Threading.Monitor.Exit((object) lockTarget);
          }
        }
      }

      /// <summary>
      /// Layers are applied in a fixed order, each wrapping the previous one: query wrapper,
      /// prefetching store, custom factory store, user view store. For flags 2|4|16, for example,
      /// the result is a UserViewStore around a PrefetchingStore around a SchemaQueryWrapper around
      /// the base store.
      /// </summary>
      private WarningNode CreateStore(long flags) {
        WarningNode store = this.connection.lW();
        if ((flags & FlagQueryWrapper) > 0) {
          store = new SchemaConnection.SchemaQueryWrapper(store, this.connection);
        }

        if ((flags & FlagPrefetch) > 0) {
          store = new PrefetchingStore(this.connection, store);
          try {
            // Runs at creation, so a failure surfaces from GetStore; it is logged at level 1 and
            // rethrown as a new exception with the same message and the original as inner
            // exception.
            store.fd();
          } catch (System.Exception ex) {
            string message = PropertyNameValidator.rO(ex);
            this.connection.Yl(1, LogLevel.RI, message);
            throw new System.Exception(message, ex);
          }
        }

        if ((flags & FlagCustomFactory) > 0) {
          store = new CustomFactoryStore(this.connection, store, CreateFactory());
        }

        if ((flags & FlagUserViews) > 0) {
          store = new UserViewStore(this.connection, store);
          // A user-defined views source is registered first when that connection value is not
          // null, and the source from DefaultViewsSource.F is registered after it in every case.
          if (this.connection.v("UserDefinedViewsStore") != null) {
            object viewsStore = this.connection.v("UserDefinedViewsStore");
            ((UserViewStore) store).w((IUserViewSource) new UserDefinedViewsSource(this.connection, viewsStore));
          }

          ((UserViewStore) store).w(DefaultViewsSource.F(this.connection, this.connection.RB()));
        }

        return store;
      }

      private long ComputeBaseFlags() {
        long flags = FlagQueryWrapper;
        System.Type factoryType = (System.Type) this.connection.lG(ProviderOption.MetadataStoreFactory);
        if (factoryType != (System.Type) null) {
          flags |= FlagCustomFactory;
        }

        if (!PropertyNameValidator.aE(this.connection.RB())) {
          flags |= FlagUserViews;
        }

        long result = flags;
        return result;
      }

      private long ComputeFullFlags() {
        long flags = FlagQueryWrapper;
        // The prefetch bit is considered only when bxi.L() is false or ForceMetadataCache is set,
        // and is added only if yy accepts the cache descriptor.
        if (!this.connection.bxi.L() || this.connection.nm("ForceMetadataCache", false)) {
          CacheDescriptor descriptor = PrefetchingStore.c(this.connection);
          if (SchemaConnection.yy(descriptor)) {
            flags |= FlagPrefetch;
          }
        }

        System.Type factoryType = (System.Type) this.connection.lG(ProviderOption.MetadataStoreFactory);
        if (factoryType != (System.Type) null) {
          flags |= FlagCustomFactory;
        }

        if (!PropertyNameValidator.aE(this.connection.RB())) {
          flags |= FlagUserViews;
        }

        long result = flags;
        return result;
      }

      private IStoreFactory CreateFactory() {
        System.Type factoryType = (System.Type) this.connection.lG(ProviderOption.MetadataStoreFactory);
        // Uses the type's parameterless constructor and then passes the connection to tl; a null
        // type gives a null factory.
        IStoreFactory factory = factoryType == (System.Type) null ? null : (IStoreFactory) System.Activator.CreateInstance(factoryType);
        if (factoryType != (System.Type) null) {
          factory.tl(this.connection);
        }

        IStoreFactory result = factory;
        return result;
      }

      /// <summary>
      /// Distinct bits, so each combination is one cache key; the '&gt; 0' tests in CreateStore
      /// hold because every value is positive.
      /// </summary>
      private static long FlagQueryWrapper = 2;

      private static long FlagPrefetch = 4;

      private static long FlagCustomFactory = 8;

      public static long FlagUserViews = 16;
    }
  }
}
