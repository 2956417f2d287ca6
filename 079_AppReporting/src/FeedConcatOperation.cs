/*
 * Implements feed concatenation. GetDescription returns the rsb:info metadata for the inputs and
 * outputs. Execute builds one FeedConcatWorkItem per feed# value, each with its own maxitems limit
 * and one shared lock object, and then applies the nolocal check. All feeds except the last are
 * fetched inline or on the thread pool, depending on parallel, while the last is always fetched on
 * the calling thread. In parallel mode, Execute waits for every item and then throws a
 * FeedException for the first pooled item that recorded an error.
 */
using System;

namespace App.Reporting {
  internal class FeedConcatOperation : FeedOperationBase, IFeedOperation {
    public string GetDescription() {
      string description = "" +
        "<rsb:info desc='Concatenates the feeds specified.'>" +

          "<ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/>" +

          "<input name=user# desc='The user requesting authentication.'/>" +
          "<input name=password# desc='The password to use for authentication.'/>" +
          "<input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" +
          "<input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>" +
          "<input name=proxy_user desc='The proxy user requesting authentication.'/>" +
          "<input name=proxy_password desc='The proxy password to use for authentication.'/>" +
          "<input name=proxy_server desc='The proxy server to use.'/>" +
          "<input name=proxy_port desc='The proxy port to use.'/>" +
          "<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>" +
          "<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>" +
          "<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>" +
          "<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>" +
          "<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>" +
          "<input name=feed# desc='The urls of the feeds to be concatenated.' required=true />" +
          "<input name=maxitems# desc='The maximum number of items to picked from each feed, use -1 for all.' default='-1'/>" +
          "<input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/>" +

          "<output name='feed:source' desc='The feed that the item belongs to.'/>" +
          "<output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/>" +
          "<output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/>" +
          "<output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/>" +

          "<output name='*:*' desc='Attributes from the feeds specified.'/>" +
        "</rsb:info>";

      return description;
    } // GetDescription

    public void Execute(IRequestContext node) {
      // A value of -1 means no limit, which FeedConcatWorkItem.ProcessRecord checks explicitly.
      long maxItems = -1;

      if (FeedHelpers.U())
        FeedHelpers.qq(node, null);

      // Both arrays are sized from the number of feed values. With zero values ops is empty, and
      // the later ops[ops.Length - 1] index throws IndexOutOfRangeException.
      FeedConcatWorkItem[] ops = new FeedConcatWorkItem[node.le("feed")];
      string[] local_feeds = new string[node.le("feed")];

      for (int j = 0; j < ops.Length; j++) {
        // Each feed index reads its own maxitems value. A missing or unparseable value resets to
        // -1 instead of carrying over the previous feed's limit.
        string maxItemsText = node.Xi("maxitems", j);

        if (maxItemsText == null) {
          maxItems = -1; // default
        } else {
          try {
            maxItems = ValueParser.x(maxItemsText);
          } catch (Exception) {
            maxItems = -1;
          } // try
        } // if

        FeedConcatWorkItem op = new FeedConcatWorkItem();
        // Connection and Input start as the same context. ProcessRecord passes the record on to
        // Input only once they differ, which happens when RunWorkItem replaces Connection for a
        // pooled item.
        op.Connection = op.Input = node;
        op.FeedUrl = node.Xi("feed", j);
        op.MaxItems = maxItems;
        // All items share one lock, so their ProcessRecord calls write to the shared request one
        // record at a time even when fetched in parallel.
        op.SyncRoot = syncRoot;
        ops[j] = op;

        local_feeds[j] = node.Xi("feed", j);
      } // for

      if ("true".Equals(node.lG("nolocal"))) {
        ValidateLocalFeeds(local_feeds);
      } // if

      bool parallel = ValueParser.U(node.lG("parallel"));

      // Stops one short of the end because the last feed is fetched below on this thread, whether
      // or not parallel is set.
      for (int j = 0; j < ops.Length - 1; j++) {
        FeedConcatWorkItem op = ops[j];

        if (parallel) {
          QueueWork(op);
        } else {
          op.Fetch();
        }
      } //for

      ops[ops.Length - 1].Fetch();

      // The last item never goes through RunWorkItem, so its Completed event is set here. Without
      // this, WaitForAll would block forever on that handle.
      ops[ops.Length - 1].Completed.Set();

      if (parallel) {
        WaitForAll(ops);

        // Error is assigned only in RunWorkItem, so only pooled items are checked; a failure in
        // the last item's Fetch already propagated. The first failing item in feed order is
        // reported.
        for (int j = 0; j < ops.Length - 1; j++) {
          FeedConcatWorkItem _op = ops[j];

          if (_op.Error != null) {
            throw new FeedException("feed:concat", CodedMessageBase.U(_op.Error));
          }
        } // for
      } //end of if parallel == true
    } // Execute

    /// <summary>
    /// One lock per operation instance, handed to every work item it creates.
    /// </summary>
    private Object syncRoot = new object(); // for sync
  } // FeedConcatOperation
} // ns
