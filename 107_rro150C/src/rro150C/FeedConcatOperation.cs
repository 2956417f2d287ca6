/*
 * Concatenates several feeds into the caller's output. uF builds one ConcatFeedFetcher per feed#
 * value, each with its own maxitems# limit and the shared syncRoot, optionally rejects non-HTTP
 * feeds, then runs the fetchers. In parallel mode, all but the last go to the thread pool while
 * the last runs on the calling thread; the operation then waits for all of them and rethrows the
 * first pool error. Otherwise every fetcher runs in order on the calling thread, and errors
 * propagate at once.
 */
namespace rro150C {
    using System;
    using Wid;


    internal class FeedConcatOperation : FeedOperationBase, EA {
        /// <summary>
        /// Returns the operation's description markup, which lists its inputs and its feed:source,
        /// feed:title, feed:description and feed:link outputs.
        /// </summary>
        public string HF() {
            
            string info = "<rsb:info desc='Concatenates the feeds specified.'><ns prefix='feed' name='http://ns.feedops.example/ns?FeedOps/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to be concatenated.' required=true /><input name=maxitems# desc='The maximum number of items to picked from each feed, use -1 for all.' default='-1'/><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><output name='feed:source' desc='The feed that the item belongs to.'/><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
            
            return info;
        }

        public void uF(WdK context) {

            long maxItems = -1;
            bool skip = !Vr.J();

            if (!skip) {
                Vr.fU(context, null);
            }

            // At least one feed# value is needed. With none, the arrays are empty and indexing the
            // last fetcher below throws IndexOutOfRangeException.
            ConcatFeedFetcher[] fetchers = new ConcatFeedFetcher[context.mN("feed")];
            string[] feeds = new string[context.mN("feed")];
            int index;
            for (index = 0; index < fetchers.Length; index++) {
                string maxItemsValue = context.HO("maxitems", index);
                // A missing maxitems# gives -1, and a value for which BMY.h throws also falls back
                // to -1. So a bad limit means no limit rather than an error.
                skip = maxItemsValue != null;

                if (!skip) {
                    maxItems = -1L;
                }
                else {
                    try {
                        maxItems = BMY.h(maxItemsValue);
                    }
                    catch (Exception) {
                        maxItems = -1L;
                    }
                }

                ConcatFeedFetcher fetcher = new ConcatFeedFetcher();
                fetcher.Context = fetcher.Caller = context;
                fetcher.FeedUrl = context.HO("feed", index);
                fetcher.MaxItems = maxItems;
                fetcher.SyncRoot = this.syncRoot;
                fetchers[index] = fetcher;
                feeds[index] = context.HO("feed", index);
            }

            // nolocal must be exactly the lowercase string true. The check runs before any fetch
            // starts, so one local feed stops the whole run.
            skip = !"true".Equals(context.mX("nolocal"));

            if (!skip) {
                FeedOperationBase.EnsureRemoteFeeds(feeds);
            }

            bool parallel = BMY.M(context.mX("parallel"));

            // The loop stops one short of the end. In both modes the last fetcher is run
            // afterwards on the calling thread.
            for (index = 0; index < fetchers.Length - 1; index++) {

                ConcatFeedFetcher fetcher = fetchers[index];
                skip = !parallel;
                if (!skip) {
                    FeedOperationBase.QueueFetch(fetcher);
                }
                else {
                    fetcher.Fetch();
                }
            }

            fetchers[fetchers.Length - 1].Fetch();
            // The last fetcher never passes through FetchWorker, so its Done is set by hand;
            // without it, WaitForAll would wait for it indefinitely. If its Fetch throws, the
            // exception propagates directly and this line is skipped.
            fetchers[fetchers.Length - 1].Done.Set();
            skip = !parallel;

            if (!skip) {
                FeedOperationBase.WaitForAll(fetchers);
                // Pool errors are checked in index order, and only the first is rethrown, wrapped
                // in a feed:concat CodedException. The last fetcher is left out because nothing
                // sets its Error.
                for (index = 0; index < fetchers.Length - 1; index++) {
                    ConcatFeedFetcher fetcher = fetchers[index];
                    skip = fetcher.Error == null;
                    if (!skip) {
                        throw new CodedException("feed:concat", WSH.r(fetcher.Error));
                    }
                }
            }
        }

        /// <summary>
        /// One lock object per operation instance, given to every fetcher so that their writes to
        /// the caller are serialized.
        /// </summary>
        private object syncRoot = new object();

        public FeedConcatOperation() {
        }
    }
}
