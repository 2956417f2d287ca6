/*
 * Adds each item received for one feed to the shared Caller output, tagging it with the feed's
 * channel title, description, link and URL. All fetchers of one concat run share the lock taken
 * here. ItemCount and MaxItems cap how many items from this feed are passed on.
 */
namespace rro150C {
    using System.Threading;
    using Wid;

    internal sealed class ConcatFeedFetcher : FeedFetcher {
        public long MaxItems = -1;
        public int ItemCount = 0;
        public object SyncRoot;
        
        public override void uZ(WMW item) {
            this.ItemCount++;
            WWu channel;
            string title, description, link;
            bool locked;
            bool skip;
            // ItemCount grows before the test. With MaxItems 2, the first two items pass and the
            // third gives 3 > 2 and is dropped; -1 means no limit.
            skip = this.MaxItems != -1 && this.ItemCount > this.MaxItems;
            object lockTarget = null;
            if (!skip) {
                locked = false;
                try {
                    // SyncRoot must be set before items arrive, since Monitor.Enter throws on
                    // null. The lock keeps parallel fetchers from interleaving writes to the same
                    // Caller.
                    Monitor.Enter(lockTarget = SyncRoot, ref locked);
                    // For a fetcher run directly, Caller and Context are the same object, so the
                    // copy into Caller's item is skipped. Missing channel values become empty
                    // strings.
                    skip = (object)this.Caller == (object)this.Context;
                    if (!skip) {
                        this.Caller.mS().CopyFrom(item);
                    }
                    channel = ((WdV)this.Context).p().l();
                    title = channel.HD("rss:title", false) == null ? "" : channel.HD("rss:title", false);
                    description = channel.HD("rss:description", false) == null ? "" : channel.HD("rss:description", false);
                    link = channel.HD("rss:link", false) == null ? "" : channel.HD("rss:link", false);
                    this.Caller.HH("feed:title", title);
                    this.Caller.HH("feed:description", description);
                    this.Caller.HH("feed:link", link);
                    this.Caller.HH("feed:source", this.FeedUrl);
                    this.Caller.mH();
                }
                finally {
                    skip = !locked;
                    if (!skip) {
                        Monitor.Exit(lockTarget);
                    }
                }
            }
        }
    }
}
