/*
 * Lets the provider executor be swapped. A ServiceFactory creates a HubSpotProviderBase, and
 * DefaultServiceFactory returns a HubSpotProvider. FactoryRegistry keeps the registered factories
 * and hands out the most recently registered one, or the default when none is registered.
 */
using System;

namespace Formatters
{
    internal abstract class ServiceFactory
    {
        public abstract HubSpotProviderBase CreateExecutor();
    }

    internal sealed class DefaultServiceFactory : ServiceFactory
    {
        public override HubSpotProviderBase CreateExecutor()
        {
            HubSpotProviderBase executor = new HubSpotProvider();
            return executor;
        }
    }

    internal sealed class FactoryRegistry
    {
        private static ResultSet<ServiceFactory> factories = new ResultSet<ServiceFactory>();
        private static ConnectionSettings connectionSettings = HubSpotRegistry.ConnectionProperties;
        private static DefaultServiceFactory defaultFactory = new DefaultServiceFactory();

        /// <summary>
        /// A factory whose runtime type is already registered is ignored, and the earlier instance
        /// stays. A new type is inserted at the front, so GetDefault returns it.
        /// </summary>
        public static void Register(ServiceFactory factory)
        {
            Enumerator<ServiceFactory> enumerator = factories.Iterate();
            try
            {
                while (enumerator.MoveNext())
                {
                    ServiceFactory existing = enumerator.Current;
                    if (factory.GetType().Equals(existing.GetType()))
                    {
                        return;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            factories.Insert(0, factory);
        }

        /// <summary>
        /// Falls back to the built-in default only while no factory is registered.
        /// </summary>
        public static ServiceFactory GetDefault()
        {
            ServiceFactory factory;
            if (factories.Size() > 0)
            {
                factory = factories.ItemAt(0);
            }
            else
            {
                factory = defaultFactory;
            }
            return factory;
        }
    }
}
