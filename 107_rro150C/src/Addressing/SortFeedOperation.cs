/*
 * Collects every item of a feed, sorts them with an ItemComparer built from the sort and type
 * parameters, and pushes them in sorted order. During CallFeed, ProcessItem copies each incoming
 * item into a private list, so sorting can start only after the call returns. Each sorted item is
 * then copied into the context's current item before PushItem emits it.
 */
using System;
using Addressing;
  
  namespace Addressing {
	internal class SortFeedOperation : FeedOperationHelper, IOperation, IItemSink {
		public string Describe() {
			string result = "<rsb:info desc='Sort the items of a feed based on a particular item element.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of a feed to call and sort.' required='true' default=''/><input name=sort desc='List of attributes to sort by, use the prefix + for ascending sort and - for descending. for e.g (+rss:pubdate, -rss:title) would sort by pudate ascending and title descending.' required='true' default='rss:title'/><input name=type desc='The type of the sort:  text, date, textnocase, or numeric for e.g. date, text.' values='date, text, numeric' default='text'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
			return result;
		}
	
		public void Execute(RequestContext context) {
			this.currentContext = context;
			
			if (OperationInitializer.IsAppEngine()) {
				OperationInitializer.Initialize(context, null);
			}
			SavedProxySettings fs = null;
			try {

				String[] feed;

				feed = new String[] { context.GetParameter("feed") };
				if ("true".Equals(context.GetParameter("nolocal"))){
					ValidateRemoteUrls(feed);
				}

				FeedOperationHelper.ApplyRequestSettings(context);
				((ContextAdapter) context).CallFeed(context.GetParameter("feed"), context.CreateItem(), this);
				fs = FeedOperationHelper.SaveProxySettings(context);
				// Both lists are split on spaces and commas, so "+rss:pubdate, -rss:title" yields
				// two sort keys.
				StringList sorted = OperationInitializer.Split(context.GetParameter("sort"), " ,");
				StringList types = OperationInitializer.Split(context.GetParameter("type"), " ,");
				String[] vars = new String[sorted.Count()];
				bool[] ascending = new bool[sorted.Count()];
				int[] ts = new int[sorted.Count()];
				for (int i = 0; i < sorted.Count(); i++) {
					bool asc = true;
					int type = ItemComparer.Text;
					String s = (String) sorted.Get(i);
					// A leading "-" makes the key descending, and a leading "+" or no sign keeps
					// it ascending; the sign is stripped from the attribute name.
					if (s[0] == '-') {
						asc = false;
						s = StringHelper.Substring(s, 1);
					} else if (s[0] == '+') {
						asc = true;
						s = StringHelper.Substring(s, 1);
					}
					// Types are matched to keys by position and compared without regard to case; a
					// key with no matching type, or with an unrecognized one, sorts as text. For
					// example, sort="+rss:pubdate,-rss:title" with type="date" sorts pubdate as
					// dates ascending, then title as text descending.
					if (types.Count() > i) {
						String ty = (String)types.Get(i);
						if (ty.ToLower().Equals("date")) {
							type = ItemComparer.Date;
						} else if (ty.ToLower().Equals("numeric")) {
							type = ItemComparer.Numeric;
						} else if (ty.ToLower().Equals("textnocase")) {
							type = ItemComparer.TextNoCase;
						}
					}
					vars[i] = s; 
					ascending[i] = asc;
					ts[i] = type;
				}
				ItemComparer comp = new ItemComparer(vars, ascending, ts);
				items.Sort(comp);
				for (int i = 0; i < items.Count(); i++) {
					FeedItem item = (FeedItem) items.Get(i);
					// Each sorted item's attributes are copied into the context's current item,
					// which PushItem then emits.
					context.GetCurrentItem().CopyFrom(item);
					context.PushItem();
				}
			} finally {
				FeedOperationHelper.RestoreProxySettings(context, fs); 
			}
		}

		public void ProcessItem(FeedItem item) {
			// Items are copied into new items created from the context, so the list holds its own
			// copies rather than the objects passed to ProcessItem.
			FeedItem copy = currentContext.CreateItem();
			copy.CopyFrom(item);
			items.Add(copy);
		}

		private ItemList items = new ItemList();
	}
}
