/*
 * Turns a protocol name into a connector handle in two steps. FindConnector looks the name up in
 * ProtocolNames, ignoring case under the current culture. The matching index then picks the key at
 * the same position in connectorKeys, and ResolveProvider turns that key into a provider instance.
 * The two arrays are read in parallel, so they must keep the same length and order.
 */
using System;

namespace SalesforceConnector
{
    internal class ConnectorRegistry
    {
        /// <summary>
        /// Position matters here: entry i pairs with connectorKeys[i]. For example, "cloudhub" at
        /// index 1 selects "datahubh", which resolves to ProviderSettings.Default.
        /// </summary>
        public static readonly string[] ProtocolNames = { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
        private static readonly string[] connectorKeys = { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };
        public static ConnectorHandle FindConnector(string pakID)
        {
            int index = -1;
            for (int i = 0; i < ProtocolNames.Length; i++)
            {
                if (ProtocolNames[i].Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                {
                    index = i;
                    break;
                }
            }  
            // A null or unknown name never matches, so index stays -1 and the caller gets null
            // instead of an exception.
            if (index == -1)
                return null;
            ProviderBase h = ResolveProvider(connectorKeys[index]);
            if (h == null)
                return null;
            // Each successful lookup wraps the provider in a new handle, so two calls with the
            // same name return two distinct handle objects.
            return new ConnectorHandle(h);
        }
        /// <summary>
        /// Compares the key against each known key in turn and returns the static Instance or
        /// Default member of the matching class, or null when nothing matches.
        /// </summary>
        private static ProviderBase ResolveProvider(string pakID)
        {
            if ("ado".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return PropertyCatalog.Instance;
            if ("datahubh".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return ProviderSettings.Default;
            if ("odatah".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return SalesforceConnectionSettings.Instance;
            if ("synch".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return ConnectionPropertyCatalog2.Default;
            if ("connector".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return ConnectionPropertyCatalog3.Instance;
            if ("xls".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return ConnectionPropertyCatalog.Instance;
            if ("rssis".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return ConnectionPropertyCatalog4.Default;
            if ("bt".Equals(pakID, StringComparison.CurrentCultureIgnoreCase))
                return ConnectionProperties.Default;
            return null;
        }
    }
}
