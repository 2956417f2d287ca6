/*
 * Implements feed:diff, which keeps the items of feed whose key does not appear in base. Both URLs
 * are fetched into FeedFetchWorkItem record lists, with only the base feed optionally moved to the
 * thread pool. CollectRecord builds a key from the filter attributes of each record. Feed records
 * add entries while IsCollectingFeed is true, and base records then remove matching keys. Execute
 * emits one item per remaining entry, and IsCollectingFeed is not reset afterwards.
 */
using System;

namespace App.Reporting {
  internal class FeedDiffOperation : FeedOperationBase, IFeedOperation {
    /// <summary>
    /// Maps each key string to a DiffEntry; only feed records create entries and only base records
    /// remove them.
    /// </summary>
    private ValueMap entries = new ValueMap();
    private ValueList filterAttributes = new ValueList();

    private string feedUrl = "";
    private string baseUrl = "";

    /// <summary>
    /// Position of the record within the current phase, used in the key when a record lacks a
    /// filter attribute.
    /// </summary>
    private int recordNumber = 0;

    internal bool IsCollectingFeed = true;

    /// <summary>
    /// Holds the first feed record seen for a key and its source URLs. Only feedUrl is ever added,
    /// and only once, so Sources always has one element.
    /// </summary>
    internal sealed class DiffEntry {
      public FeedItem Record;
      public ObjectList2 Sources = new ObjectList2();
    }

    public string GetDescription() {
      string description = "" +
        "<rsb:info desc='Gets the difference between two feeds, returning items that " +
        "are present in feed but not in base.'>" +
        "<ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/>" +
        "<input name=proxy_user desc='The proxy user requesting authentication.'/>" +
        "<input name=proxy_password desc='The proxy password to use for authentication.'/>" +
        "<input name=proxy_server desc='The proxy server to use.'/>" +
        "<input name=proxy_port desc='The proxy port to use.'/>" +
        "<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>" +
        "<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>" +
        "<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>" +
        "<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>" +
        "<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>" +
        "<input name=feed desc='The url of the feed that is the superset.' required=true/>" +
        "<input name=base desc='The url of the feed that is the subset.' required=true/>" +
        "<input name=feed:user desc='The user requesting authentication.'/>" +
        "<input name=feed:password desc='The password to use for authentication.'/>" +
        "<input name=feed:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" +
        "<input name=base:user desc='The user requesting authentication.'/>" +
        "<input name=base:password desc='The password to use for authentication.'/>" +
        "<input name=base:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" +
        "<input name=filter desc='A comma separated list of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' />" +
        "<input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/>" +

          "<output name='feed:source' desc='The source feed of the item.' />" +

          "<output name='*:*' desc='Attributes from the feeds specified.'/>" +
        "</rsb:info>";

      return description;
    } // GetDescription

    public void Execute(IRequestContext e) {
      if (FeedHelpers.U())
        FeedHelpers.qq(e, null);

      string[] feeds = new string[2];

      bool parallel = ValueParser.U(e.lG("parallel"));
      filterAttributes = FeedHelpers.n(e.lG("filter"), " ,");

      FeedFetchWorkItem feed = new FeedFetchWorkItem();
      feed.Connection = feed.Input = e;
      feed.FeedUrl = feedUrl = e.lG("feed");
      // The prefix makes the fetch read feed:user, feed:password and feed:auth, while the base
      // fetch reads the base: versions.
      feed.ConfigPrefix = "feed:";

      FeedFetchWorkItem baseFeed = new FeedFetchWorkItem();
      baseFeed.Connection = baseFeed.Input = e;
      baseFeed.FeedUrl = baseUrl = e.lG("base");
      baseFeed.ConfigPrefix = "base:";

      feeds[0] = feedUrl;
      feeds[1] = baseUrl;

      if ("true".Equals(e.lG("nolocal"))) {
        ValidateLocalFeeds(feeds);
      } // if

      // Only the base feed may run on the pool; the main feed is always fetched on this thread.
      if (parallel) {
        QueueWork(baseFeed);
      } else {
        baseFeed.Fetch();
      }

      feed.Fetch();

      if (parallel) {
        // The base worker has to finish before its Error is read. The later WaitOne returns at
        // once because a ManualResetEvent stays signaled.
        baseFeed.Completed.WaitOne();
      } // if

      // Error is set only by RunWorkItem; in sequential mode a base fetch failure has already
      // propagated from Fetch.
      if (parallel && baseFeed.Error != null) {
        throw new FeedException("feed:diff", CodedMessageBase.U(baseFeed.Error));
      } // if

      // Feed records are keyed while IsCollectingFeed is still true, so they populate entries
      // before any base record is compared.
      for (int j = 0; j < feed.collectedRecords.g(); j++) {
        FeedItem record = (FeedItem) feed.collectedRecords.y(j);
        CollectRecord(record);
      } // for

      // wait until the base feed has been fetched
      if (parallel) {
        baseFeed.Completed.WaitOne();
      } // if

      // Resetting the counter gives a base record that lacks a filter attribute the same
      // positional key as the feed record at that position. For example, a third record with no
      // rss:guid in each feed yields rss:guid:3 both times, and the two cancel out.
      recordNumber = 0;
      IsCollectingFeed = false;

      for (int j = 0; j < baseFeed.collectedRecords.g(); j++) {
        FeedItem record = (FeedItem) baseFeed.collectedRecords.y(j);
        CollectRecord(record);
      }

      // For each surviving key, Execute sets feed:count to the Sources size (1) and each source
      // URL under feed:source via bh, hands the stored record to e.lr().Mu, and calls lX.
      ItemEnumerator keys = entries.I();

      while (keys.Mk()) {
        e.lr().Mk("*");
        string key = (string) keys.MN();
        DiffEntry count = (DiffEntry) entries.x(key);

        e.XX("feed:count", "" + count.Sources.g());

        for (int j = 0; j < count.Sources.g(); j++) {
          e.bh("feed:source", (string) count.Sources.y(j), j);
        } // for

        e.lr().Mu(count.Record);

        e.lX();
      }
    } // Execute

    /// <summary>
    /// Concatenates, for each filter attribute, its name, a colon and all its values with no
    /// separator; for example, rss:guid with value abc gives rss:guid:abc. An empty filter list
    /// gives an empty key, so all such records share one entry.
    /// </summary>
    public void CollectRecord(FeedItem item) {
      FeedItem customNode = item;
      string temp = "";

      recordNumber++;

      for (int j = 0; j < filterAttributes.I(); j++) {
        string attribute = (string) filterAttributes.a(j);
        temp = temp + attribute + ":";

        if (item.Mc(attribute) == 0) {
          temp = temp + recordNumber;
        } // if

        for (int i = 0; i < item.Mc(attribute); i++) {
          temp = temp + item.@or(attribute, i);
        } // for
      } // for

      // In the feed phase only the first record for a key is kept and later duplicates are
      // ignored. In the base phase a match removes the entry, and a key found only in base is
      // ignored.
      DiffEntry count = (DiffEntry) entries.x(temp);
      if (count == null) {
        if (IsCollectingFeed) {
          count = new DiffEntry();
          count.Record = customNode;
          count.Sources.Add(feedUrl);
          entries.g(temp, count);
        }
      } else {
        if (!IsCollectingFeed) {
          entries.V(temp);
        } // if
      } // if
    } // CollectRecord
  } // FeedDiffOperation
} // ns
