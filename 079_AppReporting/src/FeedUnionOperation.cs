/*
 * Keeps only items that appear in every listed feed, as its description states. Execute applies
 * per-feed authentication and a temporary proxy override, records the feed URLs and applies the
 * nolocal check. It then passes itself as the IFeedItemSink to the host's I, together with
 * feedUnion and node.hz(). ProcessRecord calls lX only for items whose feed:source values include
 * every recorded URL. Proxy settings are restored in finally, even when validation or the call
 * throws.
 */
using System;
using System.Collections.Generic;

namespace App.Reporting {
  internal class FeedUnionOperation : FeedOperationBase, IFeedOperation, IFeedItemSink {
    public string GetDescription() {
      string description = "" +
        "<rsb:info desc='Gets the items that exist in all the feeds, or in other words the intersection of the feeds specified.'>" +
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
          "<input name=feed# desc='The urls of the feeds to compare.' required=true/>" +
          "<input name=filter desc='List of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' />" +
          "<output name='feed:source#' desc='The source feeds of the item.' />" +
          "<output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/>" +
          "<output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/>" +
          "<output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/>" +
          "<output name='feed:count' desc='The number of repetitions of this item.' />" +
          "<output name='*:*' desc='Attributes from the feeds specified.'/>" +
        "</rsb:info>";

      return description;
    } // GetDescription

    public void Execute(IRequestContext node) {
      if (FeedHelpers.U())
        FeedHelpers.qq(node, null);

      // Stored for ProcessRecord, which calls lX on it.
      Context = node;

      // addr stays null if ApplyAuthentication throws, so the finally block restores nothing in
      // that case.
      ProxySettings addr = null;
      try {
        ApplyAuthentication(node);
        addr = SaveProxySettings(node);

        feeds = new string[node.le("feed")];

        for (int j = 0; j < feeds.Length; j++) {
          feeds[j] = node.Xi("feed", j);
        } // for

        if ("true".Equals(node.lG("nolocal"))) {
          ValidateLocalFeeds(feeds);
        } // if

        ((IFeedHost) node).I("feedUnion", node.hz(), this);
      } finally {
        RestoreProxySettings(node, addr); //reset proxy info
      }
    } // Execute

    public void ProcessRecord(FeedItem x) {
      // For each expected URL, scans the item's feed:source values. If the scan reaches the count
      // returned by Mc without a match, the item is missing from that feed and is dropped. For
      // example, with feeds A and B and sources A only, the scan for B ends at 1, equal to the
      // count, so the method returns.
      for (int j = 0; j < feeds.Length; j++) {
        int count = 0;

        for (count = 0; count < x.Mc("feed:source"); count++) {
          // The match is exact and case-sensitive; a null source value throws.
          if (x.@or("feed:source", count).Equals(feeds[j])) {
            break;
          } // if
        } // for

        if (count == x.Mc("feed:source")) {
          return;
        } // if
      } // for

      // Only items found in all feeds reach this call; with an empty feeds array, every item does.
      Context.lX();
    } // ProcessRecord

    private string[] feeds = null;
  } // FeedUnionOperation
} // ns 
