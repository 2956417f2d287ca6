/*
 * Streams a slice of one feed. Execute reads the zero-based, inclusive bounds first and last, then
 * calls the feed with itself as the item sink. ProcessItem pushes only the items whose running
 * position falls inside those bounds. Request and proxy settings from the context are applied
 * before the call, and the finally block restores the saved proxy settings even when the call
 * fails.
 */
using System;
using Addressing;

namespace Addressing {
	internal class FeedRangeOperation : FeedOperationHelper, IOperation, IItemSink {
		public string Describe() {
			string result = "<rsb:info desc='Gets a range of items from a feed.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the input feed.' required='true'/><input name=first desc='The index of the first item returned (starting from 0).' required=true default='0'/><input name=last desc='The index of the last item returned (starting from 0).' required=true default='end'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
			return result;
		}

		public void Execute(RequestContext context) {
			SavedProxySettings fs = null;
			String[] feed;
			String lastStr;

			// On the app-engine platform, the operation environment is initialized before any
			// parameter is read.
			if (OperationInitializer.IsAppEngine()) {
				OperationInitializer.Initialize(context, null);
			}

			this.currentContext = context;

			try {
				feed = new String[] { context.GetParameter("feed") };
				// When nolocal is "true", ValidateRemoteUrls checks the feed URL before anything
				// is fetched.
				if ("true".Equals(context.GetParameter("nolocal"))){
					ValidateRemoteUrls(feed);
				}
	
				FeedOperationHelper.ApplyRequestSettings(context);
	
				fs = FeedOperationHelper.SaveProxySettings(context);
	
				this.StartIndex = ValueConverter.ToLong(context.GetParameter("first"));
	
				lastStr = context.GetParameter("last");
				// The literal "end" means no upper bound, so every item from first onward is
				// pushed.
				if (lastStr.Equals("end")) {
					this.EndIndex = long.MaxValue;
				} else {
					this.EndIndex = ValueConverter.ToLong(lastStr);
				}
				// CurrentIndex must start at zero for each call, because ProcessItem counts
				// positions from it.
				this.CurrentIndex = 0;
				((ContextAdapter) context).CallFeed(context.GetParameter("feed"), context.CreateItem(), this);
			} finally {
				FeedOperationHelper.RestoreProxySettings(context, fs); 
			}
		}

		public void ProcessItem(FeedItem item) {
			// Both bounds are inclusive. For example, first=2 and last=4 push the items at
			// positions 2, 3 and 4 (the third to fifth) and skip the rest. An EndIndex of -1 is
			// also treated as unbounded.
			if (this.CurrentIndex >= this.StartIndex && (this.EndIndex == -1 || this.CurrentIndex <= this.EndIndex)) {
				this.currentContext.PushItem();
			}
			// The position advances for every item, whether it was pushed or not.
			this.CurrentIndex++;
		}

		protected internal long StartIndex = 0;
		protected internal long EndIndex = 0;
		protected internal long CurrentIndex = 0;
	}
}
