/*
 * Receives the records of one concatenated feed. Each call increments ItemCount, and records past
 * MaxItems are skipped (-1 means no limit). Accepted records are handled under the shared SyncRoot
 * lock. The record goes to Input.lr().Mu only when Input and Connection differ. Then feed:title,
 * feed:description and feed:link are set from the response's rss values, empty when absent, and
 * feed:source is set from FeedUrl before lX is called.
 */
namespace App.Reporting {
  internal sealed class FeedConcatWorkItem : FeedWorkItem {
    public long MaxItems = -1; // throttle
    public int ItemCount = 0;
    public object SyncRoot = null;

    public override void ProcessRecord(FeedItem record) {
      ItemCount++;

      // With MaxItems 2, the third record makes ItemCount 3 and is skipped, while counting
      // continues for later records.
      if (MaxItems == -1 || ItemCount <= MaxItems) {
        lock (SyncRoot) {
          if (Input != Connection) {
            Input.lr().Mu(record);
          }

          FeedResponse inputNode = ((IFeedHost) Connection).E().I();
          string title = (inputNode.Xt("rss:title", false) == null) ? "" : inputNode.Xt("rss:title", false);

          string description = (inputNode.Xt("rss:description", false) == null) ? "" : inputNode.Xt("rss:description", false);

          string link = (inputNode.Xt("rss:link", false) == null) ? "" : inputNode.Xt("rss:link", false);

          Input.XX("feed:title", title);
          Input.XX("feed:description", description);
          Input.XX("feed:link", link);

          Input.XX("feed:source", FeedUrl);
          Input.lX();
        }
      }//end if throttle
    } // ProcessRecord
  } // FeedConcatWorkItem
} // ns
