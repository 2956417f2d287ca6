/*
 * Obsolete StorageClient subclass. Its listener overload passes the DefaultStorageListener on as
 * the report writer.
 */
using System;

namespace DataProviders
{
    [Obsolete]
    internal class LegacyStorageClient : StorageClient
    {
        [Obsolete]
        public LegacyStorageClient() : base()
        {
        }

        [Obsolete]
        public LegacyStorageClient(DefaultStorageListener bVar) : base((IReportWriter) bVar)
        {
        }
    }
}
