using System.Data.Common;

namespace TwitterConnector
{
    /// <summary>
    /// Provide Manager, create manager by cacheMod.
    /// </summary>
    sealed class ReplicatorFactory
    {
        /// <summary>
        /// Get the manager by Settings, e.g. the cache connection.
        /// </summary>
        internal static ReplicatorBase Create(ConnectionSettings settings, string catalog, string schema, string table, ReplicateMode cacheMod)
        {
            ReplicatorBase result;
            switch (cacheMod)
            {
                // Returns null for any other mode, so callers must handle null.
                case ReplicateMode.ALWAYSCACHEMOD:
                    result = new MonitorReplicator(settings, catalog, schema, table);
                    break;
                case ReplicateMode.CHECKMOD:
                    throw new ConnectionException("NotImplemented", "This feature is not yet implemented.");
                default:
                    result = null;
                    break;
            }


            return result;
        }
    }
}
