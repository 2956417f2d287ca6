/*
 * An obsolete StorageClient subclass whose constructors pass straight through to the base, casting
 * LegacyCallbacks to IStorageCallbacks.
 */
using System;

namespace BigQueryConnector {

[Obsolete]
internal class LegacyStorageClient : StorageClient {
  [Obsolete]
  public LegacyStorageClient()
  {
  }

  [Obsolete]
  public LegacyStorageClient(LegacyCallbacks remoteEventNotifier)
    : base((IStorageCallbacks)remoteEventNotifier)
  {
  }
}

}
