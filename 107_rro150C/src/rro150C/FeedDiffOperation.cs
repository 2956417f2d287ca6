/*
 * Works out which feed items have no match in a base feed. uF fetches both sides with
 * DiffFeedFetcher, the base side on the thread pool when parallel is true, then calls AddItem for
 * every feed item and afterwards for every base item. AddItem builds a key for each item from the
 * filter attributes and updates the shared items table: the feed pass adds entries for new keys,
 * and the base pass calls items.W for keys it finds. Each entry the table then yields is written
 * to the context with its source and count. collectingFeed marks which pass AddItem is in, so feed
 * items must be added first.
 */
namespace rro150C {
    using System;
    using Wid;


    internal class FeedDiffOperation : FeedOperationBase, EA {

        public string HF() {
            
            string info = "<rsb:info desc='Gets the difference between two feeds, returning items that are present in feed but not in base.'><ns prefix='feed' name='http://ns.feedops.example/ns?FeedOps/v2/'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed that is the superset.' required=true/><input name=base desc='The url of the feed that is the subset.' required=true/><input name=feed:user desc='The user requesting authentication.'/><input name=feed:password desc='The password to use for authentication.'/><input name=feed:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=base:user desc='The user requesting authentication.'/><input name=base:password desc='The password to use for authentication.'/><input name=base:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=filter desc='A comma separated list of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' /><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><output name='feed:source' desc='The source feed of the item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
            
            return info;
        }

        public void uF(WdK context) {
            bool skip = !Vr.J();
            if (!skip) {
                Vr.fU(context, null);
            }

            string[] urls = new string[2];
            bool parallel = BMY.M(context.mX("parallel"));
            // filterAttributes, built by Vr.fR from the filter input, names the attributes whose
            // values make up each item's key in AddItem.
            this.filterAttributes = Vr.fR(context.mX("filter"), " ,");
            DiffFeedFetcher feedFetcher = new DiffFeedFetcher();
            feedFetcher.Context = feedFetcher.Caller = context;
            feedFetcher.FeedUrl = this.feedUrl = context.mX("feed");
            feedFetcher.Prefix = "feed:";

            DiffFeedFetcher baseFetcher = new DiffFeedFetcher();
            baseFetcher.Context = baseFetcher.Caller = context;
            baseFetcher.FeedUrl = this.baseUrl = context.mX("base");
            baseFetcher.Prefix = "base:";
            urls[0] = this.feedUrl;
            urls[1] = this.baseUrl;

            skip = !"true".Equals(context.mX("nolocal"));

            if (!skip) {
                FeedOperationBase.EnsureRemoteFeeds(urls);
            }

            // In sequential mode the base feed is downloaded before the feed, but its items are
            // still added only after the feed items.
            skip = !parallel;

            if (!skip) {
                FeedOperationBase.QueueFetch(baseFetcher);
            }
            else {
                baseFetcher.Fetch();
            }

            feedFetcher.Fetch();

            int index;
            // Feed items are added while collectingFeed is still true, so only they can create
            // entries. A key repeated within the feed keeps the first item.
            for (index = 0; index < feedFetcher.Items.mX(); index++) {
                WMW item = (WMW)feedFetcher.Items.W(index);
                AddItem(item);
            }

            skip = !parallel;
            if (!skip) {
                baseFetcher.Done.WaitOne();
            }

            // A base error is rethrown only in parallel mode, wrapped as feed:diff. In sequential
            // mode it has already propagated from baseFetcher.Fetch.
            skip = !parallel || baseFetcher.Error == null;
            if (!skip) {
                throw new CodedException("feed:diff", WSH.r(baseFetcher.Error));
            }

            // itemIndex restarts at 0 for the base pass, so the position numbers used for items
            // lacking a filter attribute line up with the feed pass. Base item 3 without rss:guid
            // yields the same key as feed item 3 without it.
            this.itemIndex = 0;
            this.collectingFeed = false;
            for (index = 0; index < baseFetcher.Items.mX(); index++) {
                WMW item = (WMW)baseFetcher.Items.W(index);
                AddItem(item);
            }

            // ClearAttrs("*") runs before each entry is written, so attributes from the previous
            // entry are not mixed in. Then the count, the sources and the item's attributes are
            // set before mH is called.
            WgS entries = this.items.d();

            while (entries.mN()) {
                context.mS().ClearAttrs("*");
                string key = (string)entries.mD();
                DiffItem entry = (DiffItem)this.items.J(key);
                // In AddItem, Sources only ever receives the feed URL, so feed:count is 1 and each
                // entry has a single feed:source value.
                context.HH("feed:count", string.Concat(entry.Sources.mX()));

                for (index = 0; index < entry.Sources.mX(); index++) {
                    context.Kj("feed:source", (string)entry.Sources.W(index), index);
                }

                context.mS().CopyFrom(entry.Item);

                context.mH();
            }
        }

        /// <summary>
        /// For each filter attribute, the key appends the attribute name, a colon and all of its
        /// values with no separator. With filter rss:guid, an item whose guid is abc gives
        /// rss:guid:abc, and a second item lacking a guid gives rss:guid:2. itemIndex is
        /// incremented before use, so numbering starts at 1.
        /// </summary>
        public void AddItem(WMW item) {

            WMW entryItem = item;
            string key = "";
            this.itemIndex++;

            int index;
            for (index = 0; index < this.filterAttributes.Y(); index++) {
                string attribute = (string)this.filterAttributes.l(index);
                key = key + attribute + ":";

                bool present = item.GetAttrCount(attribute) != 0;

                if (!present) {
                    key = string.Concat(key, this.itemIndex);
                }

                int valueIndex;
                for (valueIndex = 0; valueIndex < item.GetAttrCount(attribute); valueIndex++) {
                    key += item.GetAttr(attribute, valueIndex);
                }
            }

            DiffItem entry = (DiffItem)this.items.J(key);
            bool exists = entry != null;
            bool skip;

            // In the feed pass, a new key stores the item with the feed URL as its source. In the
            // base pass, an unknown key is ignored.
            if (!exists) {
                skip = !this.collectingFeed;

                if (!skip) {
                    entry = new DiffItem();
                    entry.Item = entryItem;
                    entry.Sources.Add(this.feedUrl);
                    this.items.b(key, entry);
                }
            }
            else {
                skip = this.collectingFeed;
                if (!skip) {
                    this.items.W(key);
                }
            }
        }
        /// <summary>
        /// items and collectingFeed are never reset here. A second uF on the same instance would
        /// start with the first call's entries and with collectingFeed already false.
        /// </summary>
        private WgQ items = new WgQ();

        private WgM filterAttributes = new WgM();

        private string feedUrl = "";

        private string baseUrl = "";

        private int itemIndex = 0;
        internal bool collectingFeed = true;

        public FeedDiffOperation() {
        }

        /// <summary>
        /// Pairs the first item seen for a key with the list of feed URLs it came from.
        /// </summary>
        internal sealed class DiffItem {
            public WMW Item;
            public WgE Sources = new WgE();

            public DiffItem() {
            }
        }
    }
}
