/*
 * Defines a base class whose two virtual methods return null unless overridden, plus sealed flag
 * holders made of public bool fields, some starting true and the rest false.
 */
namespace QueryRewriting
{
    internal class CacheProviderBase
    {
        /// <summary>
        /// Returns null rather than an empty array, so callers must check for null when this is not
        /// overridden.
        /// </summary>
        public virtual object[] GetParameters()
        {
            object[] parameters = null;
            return parameters;
        }

        /// <summary>
        /// Ignores name and returns null.
        /// </summary>
        public virtual CacheProviderBase CreateWithName(string name)
        {
            CacheProviderBase provider = null;
            return provider;
        }
    }

    internal sealed class ProviderFeatureFlags
    {
        /// <summary>
        /// Only EnableCaching starts true; a new instance has the other four false.
        /// </summary>
        public bool EnableCaching = true;
        public bool UsePolling;
        public bool ShowErrors;
        public bool LogChanges;
        public bool Verbose;
    }

    internal sealed class SqlFeatureFlags
    {
        /// <summary>
        /// AllowSelect and AllowInsert start true, so update, delete and merge stay off until set.
        /// </summary>
        public bool AllowSelect = true;
        public bool AllowInsert = true;
        public bool AllowUpdate;
        public bool AllowDelete;
        public bool AllowMerge;
    }

    internal sealed class NotificationFlags
    {
        public bool Active = true;
        public bool Visible = true;
        public bool Locked;
        public bool Dirty;
        public bool Deferred;
        public bool Bypass;
        public bool Unique;
    }

    internal sealed class ConnectionFlags
    {
        public bool Rebuild = true;
        public bool Refresh = true;
        public bool Suspended;
        public bool Disposed;
        public bool Strict;
    }

    internal sealed class QueryFlags
    {
        public bool Pinned = true;
        public bool Cleanable = true;
        public bool Logging;
        public bool Truncate;
    }

    internal sealed class SchemaFlags
    {
        public bool Trace = true;
        public bool Sorted = true;
        public bool Compressed;
        public bool Encrypted;
        public bool Archived;
    }
}
