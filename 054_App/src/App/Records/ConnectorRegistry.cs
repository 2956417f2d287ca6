/*
 * Maps operation keys to the handler types that serve them, holds connector-wide settings, and
 * assembles the layered ConfigChain for a connection. The static constructor fills TypeRegistry
 * and ConnectorSettings before any static member is first used. CreateChain builds its layers
 * innermost first, hands each one the previous layer as its inner layer, and returns the
 * outermost.
 */
namespace App.Records {

    internal class ConnectorRegistry {
        /// <summary>
        /// Keyed by upper-case operation names; each value is the handler type paired with that key
        /// in the static constructor.
        /// </summary>
        public static ParameterMap<string, System.Type> TypeRegistry = new ParameterMap<string, System.Type>();

        public static ParameterMap<string, System.Type> DefaultTypes = null;

        public static SettingsMap ConnectorSettings = new SettingsMap();

        /// <summary>
        /// Every layer gets the same connection and the layer built just before it, so the order of
        /// these statements is the order of nesting; BaseChainLayer, created with a null inner
        /// layer, is always at the bottom.
        /// </summary>
        public static ConfigChain CreateChain(ConnectionBase connection, ChainMode mode) {
            ConfigChain baseLayer;
            ConfigChain columnLayer;
            ConfigChain retryLayer;
            ConfigChain cacheLayer;
            ConfigChain proxyLayer;
            ConfigChain chain;
            // ChainMode.w yields six layers: RetryChainLayer sits between ColumnResolver and
            // CacheChainLayer, and ResultChainLayer is on top. Any other mode yields four and
            // returns the RetryingProxy itself.
            if (mode == ChainMode.w) {
                baseLayer = new BaseChainLayer(connection, null);
                columnLayer = new ColumnResolver(connection, baseLayer);
                retryLayer = new RetryChainLayer(connection, columnLayer);
                cacheLayer = new CacheChainLayer(connection, retryLayer);
                proxyLayer = new RetryingProxy(connection, cacheLayer);
                chain = new ResultChainLayer(connection, proxyLayer);
            } else {
                baseLayer = new BaseChainLayer(connection, null);
                columnLayer = new ColumnResolver(connection, baseLayer);
                cacheLayer = new CacheChainLayer(connection, columnLayer);
                proxyLayer = new RetryingProxy(connection, cacheLayer);
                chain = proxyLayer;
            }
            return chain;
        }

        /// <summary>
        /// Field initializers run before this body, so TypeRegistry and ConnectorSettings already
        /// exist when m is called on them.
        /// </summary>
        static ConnectorRegistry() {
            TypeRegistry.m("MELMETRO.MAILCHIMPADOOPS.OAUTH", typeof(OAuthHandler));
            TypeRegistry.m("MELMETRO.MAILCHIMPADOOPS.TESTCONNECTION", typeof(TestConnectionHandler));
            TypeRegistry.m("MELMETRO.MAILCHIMPADOOPS.EXECUTEOPERATION", typeof(TableQueryHandler));
            TypeRegistry.m("MELMETRO.MAILCHIMPADOOPS.LISTTABLES", typeof(ListTablesProvider));
            TypeRegistry.m("MELMETRO.MAILCHIMPADOOPS.LISTVIEWS", typeof(TransactionalTablesProvider));
            TypeRegistry.m("MELMETRO.MAILCHIMPADOOPS.LISTTABLECOLUMNS", typeof(MailChimpColumnsReader));
            TypeRegistry.m("MELMETRO.MAILCHIMPADOOPS.EXECUTESTOREDPROCEDURE", typeof(CampaignActionHandler));

            // ResourceMappings, given below as the OperationType, is the OperationBase subclass
            // whose key-column table drives query expansion.
            ConnectorSettings.m(SettingKey.FilterRule, RuleFactory.elp);
            ConnectorSettings.m(SettingKey.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:sszzz" });
            ConnectorSettings.m(SettingKey.SupportsFiltering, true);
            ConnectorSettings.m(SettingKey.AuthenticationProperty, "APIKey");
            ConnectorSettings.m(SettingKey.TablePattern, "*");
            ConnectorSettings.m(SettingKey.RequiredProperties, new string[] { "Datacenter" });
            ConnectorSettings.m(SettingKey.DateRangeInputs, new string[] { "datefrom", "dateto" });
            ConnectorSettings.m(SettingKey.OperationType, typeof(ResourceMappings));
        }
    }
}
