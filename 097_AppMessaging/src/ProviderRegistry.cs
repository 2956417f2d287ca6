/*
 * Keeps an ordered list of registered providers, with at most one per runtime type, and hands out
 * the most recently registered one. Register ignores a provider whose exact type is already in the
 * list. GetProvider falls back to a shared DefaultProvider when providers.F() is not positive.
 */
using System;

namespace App.Messaging {

  internal sealed class ProviderRegistry {

    private static ResultList<ProviderBase> providers = new ResultList<ProviderBase>();
    private static ConfigSource settings = GlobalConfig.DefaultSettings;

    private static DefaultProvider defaultProvider = new DefaultProvider();

    public static void Register(ProviderBase provider) {
      ProviderBase registered;
      bool g;
      using(Enumerator<ProviderBase> enumerator = providers.k()) {
        while(enumerator.MoveNext()) {
          registered = enumerator.get_Current();
          g = !provider.GetType().Equals(registered.GetType());
          if(!g) {
            return;
          }
        }
      }

      // Inserting at index 0 puts the newest type first, and index 0 is the entry GetProvider
      // returns.
      providers.Insert(0, provider);
    }

    public static ProviderBase GetProvider() {
      ProviderBase provider;
      bool c = providers.F() <= 0;
      if(!c) {
        provider = providers.V(0);
      } else {
        provider = defaultProvider;
      }

      return provider;
    }
  }
}
