/*
 * Builds the layered data access chain for a connection, innermost first: root, cache, an optional
 * retry stage, validation and an optional proxy stage. The retry stage is added only for
 * Passthrough mappings, and the proxy stage only when Kp is false for config key 178. A
 * caller-supplied chain serves as a template only: a new instance of its type is created around
 * the built chain. The result is wrapped in CachedMetadataProvider while useCache is set.
 */
namespace JiraConnector {
    internal class ConnectionChainFactory {
        private static RouteMap<string, int> optionFlags;

        static ConnectionChainFactory()
        {
            optionFlags = new RouteMap<string, int>();
            optionFlags.R(ConnectionStringParser.KB("oauthaccesstoken"), 196611);
            optionFlags.R(ConnectionStringParser.KB("oauthclientid"), 196610);
            optionFlags.R(ConnectionStringParser.KB("oauthclientsecret"), 196610);
            optionFlags.R(ConnectionStringParser.KB(""), 196610);
        }

        public static DataAccessChain CreateChain(ConnectionInfo a, ClrTypeMapping b, DataAccessChain d) {
            return BuildChain(a, b, StageKind.clw, d);
        }

        public static DataAccessChain BuildChain(ConnectionInfo a, ClrTypeMapping b, StageKind d, DataAccessChain e) {
            var useProxy = !ConnectionStringParser.Kp(((OptionProvider)a).EE((ConfigKey)178, null));
            var useRetry = b == ClrTypeMapping.Passthrough;

            DataAccessChain root = new RootStage(a, null);
            DataAccessChain cache = new CacheStage(a, root);
            DataAccessChain retry = useRetry ? (new RetryStage(a, cache, d)) : cache;
            DataAccessChain validation = new ValidationStage(a, retry);
            DataAccessChain chain = (useProxy ? (new ProxyStage(a, validation)) : validation);

            DataAccessChain result = chain;
            if (e != null) {
                var type = e.GetType();
                // Activator needs a public constructor on that type that takes a ConnectionInfo
                // and a DataAccessChain in that order, or this call throws.
                result = (DataAccessChain)System.Activator.CreateInstance(type, new object[] { a, chain });
            }

            if (CachedMetadataProvider.useCache)
                return new CachedMetadataProvider(a, result);
            return result;
        }
    }
}
