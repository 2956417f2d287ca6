/*
 * Base class for one feed fetch. Fetch applies per-feed authentication and any proxy override to
 * Connection's batch and runs the host's c with this item as the sink. It then restores the proxy
 * settings in finally. Error and Completed are filled in by FeedOperationBase.RunWorkItem for
 * pooled items.
 */
using System;
using System.Threading;

namespace App.Reporting {
  internal abstract class FeedWorkItem : IFeedItemSink {
    public Exception Error;
    public IRequestContext Input;
    public IRequestContext Connection;
    public string FeedUrl;
    public ManualResetEvent Completed = new ManualResetEvent(false);

    public abstract void ProcessRecord(FeedItem record);

    public virtual void Fetch() {
      FeedOperationBase.ApplyAuthentication(Connection);
      ProxySettings addr = FeedOperationBase.SaveProxySettings(Connection);

      try {
        ((IFeedHost) Connection).c(FeedUrl, Connection.li(), (IFeedItemSink) this, Connection.lr(), Connection.li());
      } finally {
        FeedOperationBase.RestoreProxySettings(Connection, addr);
      } // try
    }
  } // FeedWorkItem
} // ns
