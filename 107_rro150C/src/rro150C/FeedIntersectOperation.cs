/*
 * Emits only the items whose feed:source values include every requested feed URL. uF applies feed
 * credentials and proxy settings to the caller's context, records the feed# URLs and optionally
 * rejects non-HTTP ones. It then calls g with the name feedUnion and itself as handler, restoring
 * the proxy values in finally. uZ checks each item against the recorded URLs and calls mH on
 * Context only when all of them are present.
 */
namespace rro150C {
    using System;
    using Wid;


    internal class FeedIntersectOperation : FeedOperationBase, EA, fx {

        public string HF() {

            string info = "<rsb:info desc='Gets the items that exist in all the feeds, or in other words the intersection of the feeds specified.'><ns prefix='feed' name='http://ns.feedops.example/ns?FeedOps/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to compare.' required=true/><input name=filter desc='List of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' /><output name='feed:source#' desc='The source feeds of the item.' /><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='feed:count' desc='The number of repetitions of this item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
            
            return info;
        }

        public void uF(WdK context) {

            bool skip = !Vr.J();

            if (!skip) {
                Vr.fU(context, null);
            }

            // Context and feeds are set here because uZ reads both, so uF must run before any item
            // reaches uZ.
            Context = context;
            BBt savedProxy = null;

            try {
                FeedOperationBase.ApplyFeedCredentials(context);
                // savedProxy is assigned before the nolocal check, so the finally block restores
                // the proxy values even when a local feed is rejected.
                savedProxy = FeedOperationBase.ApplyProxySettings(context);

                feeds = new string[context.mN("feed")];
                int index;

                for (index = 0; index < feeds.Length; index++) {
                    feeds[index] = context.HO("feed", index);
                }

                skip = !"true".Equals(context.mX("nolocal"));

                if (!skip) {
                    FeedOperationBase.EnsureRemoteFeeds(feeds);
                }

                ((WdV)context).g("feedUnion", context.jZ(), this);
            }
            finally {
                FeedOperationBase.RestoreProxySettings(context, savedProxy);
            }
        }

        /// <summary>
        /// With feeds A and B, an item whose sources are B and A passes. An item with only A fails,
        /// because for B the inner loop ends with sourceIndex equal to the count of 1. URLs are
        /// compared with exact, case-sensitive Equals, and an empty feeds array lets every item
        /// pass.
        /// </summary>
        public void uZ(WMW item) {

            int feedIndex, sourceIndex;

            for (feedIndex = 0; feedIndex < feeds.Length; feedIndex++) {

                for (sourceIndex = 0; sourceIndex < item.GetAttrCount("feed:source"); sourceIndex++) {
                    bool found = item.GetAttr("feed:source", sourceIndex).Equals(this.feeds[feedIndex]);

                    if (found) {
                        break;
                    }
                }

                bool missing = sourceIndex == item.GetAttrCount("feed:source");
                if (missing) {
                    return;
                }
            }

            Context.mH();
        }

        private string[] feeds = null;

        public FeedIntersectOperation() {
        }
    }
}
