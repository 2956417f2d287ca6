/*
 * Merges several feeds into their union. Each feed is fetched by its own FeedFetchTask; the items
 * are grouped by a key built from the filter attributes, and one item is pushed per group with its
 * source feeds and channel details attached. With parallel set, every task except the first is
 * queued, the first runs on the calling thread, and the method then waits for all of them.
 * AddToGroups reads the groups, currentSource and itemCounter fields, which Execute sets for the
 * current feed before each call.
 */
using System;
using Addressing;
  
  namespace Addressing {
	
	internal class UnionFeedOperation : FeedOperationHelper, IOperation {
		public string Describe() {
			string result = "<rsb:info desc='Gets the items from all the feeds avoiding repetitions, i.e. the union of the feeds specified.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to compare.' required=true/><input name=filter desc='List of attributes used to determine uniqueness. for e.g. cust:name, cust:email' default='rss:guid' /><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><output name='feed:source#' desc='The source feeds of the item.' /><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='feed:count' desc='The number of repetitions of this item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
			return result;
		}
		
		public void Execute(RequestContext context) {
			this.currentContext = context;
			String source;
			
			if (OperationInitializer.IsAppEngine()) {
				OperationInitializer.Initialize(context, null);
			}
			bool parallel = ValueConverter.ToBool(context.GetParameter("parallel"));
			
			this.filterAttributes = OperationInitializer.Split(context.GetParameter("filter"), " ,");
			FeedFetchTask[] fs = new FeedFetchTask[context.GetParameterCount("feed")];
			String[] feed = new String[context.GetParameterCount("feed")];
			// The user, password and auth parameters are read at the same index as the feed, so
			// the i-th credentials apply to the i-th feed.
			for (int i = 0; i < fs.Length; i++) {
				fs[i] = new FeedFetchTask();
				fs[i].url = context.GetParameterAt("feed", i);
				fs[i].feedContext = fs[i].context = context;
				fs[i].Url = context.GetParameterAt("user", i);
				fs[i].Password = context.GetParameterAt("password", i);
				fs[i].AuthScheme = context.GetParameterAt("auth", i);
				feed[i] = context.GetParameterAt("feed", i);
			}
			if ("true".Equals(context.GetParameter("nolocal"))){
				ValidateRemoteUrls(feed);
			}
			// The loop starts at 1 because task 0 always runs on the calling thread below.
			for (int i = 1; i < fs.Length; i++) {
				if (parallel) {
					FeedOperationHelper.QueueOperation((AsyncFeedOperation)fs[i]);
				} else {
					fs[i].Run();
				}
			}
			fs[0].Run();
			// Task 0 was run directly instead of being queued, so its done signal is set here by
			// hand.
			fs[0].done.Set();
			if (parallel) {
				FeedOperationHelper.WaitForOperations(fs);
			}
			for (int j = 0; j < fs.Length; j++) {
				// itemCounter restarts for each feed, so the counter used in keys is the item's
				// position within its own feed.
				itemCounter = 0;
				FeedFetchTask task = fs[j];
				currentSource = task.url;
				FeedElement item2 = ((ContextAdapter) context).GetSession().GetChannel();
				// Each task's channel is merged into the session channel before that task's items
				// are grouped, so AddToGroups reads the channel as it stands after this merge.
				item2.Merge(task.Session, false);
				for (int i = 0; i < task.Items.Count(); i++) {
					FeedItem each = (FeedItem) task.Items.Get(i);
					AddToGroups(each);							
				}
			}
			KeyEnumerator iter = groups.Keys();
			while (iter.HasNext()) {
				source = (String) iter.Next();
				UniqueGroup entry = (UniqueGroup) groups.Get(source);
				// Attributes are cleared before each group is written, so values from the previous
				// group do not carry over; feed:count is the number of items that fell into the
				// group.
				context.GetCurrentItem().ClearAttrs("*");
				context.SetOutput("feed:count", "" + entry.Sources.Count());
				for (int i = 0; i < entry.Sources.Count(); i++) {
					context.SetOutputAt("feed:source", (String) entry.Sources.Get(i), i);
				}
				for (int i = 0; i < entry.Links.Count(); i++) {
					context.SetOutputAt("feed:link", (String) entry.Links.Get(i), i);
				}
				for (int i = 0; i < entry.Descriptions.Count(); i++) {
					context.SetOutputAt("feed:description", (String) entry.Descriptions.Get(i), i);
				}
				for (int i = 0; i < entry.Titles.Count(); i++) {
					context.SetOutputAt("feed:title", (String) entry.Titles.Get(i), i);
				}
				context.GetCurrentItem().CopyFrom(entry.Source);
				context.PushItem();
			}
		}
		
		private void AddToGroups(FeedItem item) {
			FeedItem item2 = item;
			itemCounter++;
			
			// Compute key
			String key = "";
			// For each filter attribute, the key gets "name:" followed by all of that attribute's
			// values run together; an item without the attribute gets its position instead. For
			// example, filter "rss:guid" gives "rss:guid:abc" for guid abc, and "rss:guid:3" for
			// the third item of a feed whose items have no guid.
			for (int i = 0; i < filterAttributes.Count(); i++) {
				String each = (String) filterAttributes.Get(i);
				key += each + ":";
				if (item.GetAttrCount(each) == 0) {
					key += "" + itemCounter;
				}
				for (int j = 0; j < item.GetAttrCount(each); j++) {
					String val = item.GetAttr(each, j);
					key += val;
				}
			}
			
			// Look for items in the list
			UniqueGroup into = (UniqueGroup) groups.Get(key);
			// The first item seen with a given key becomes the group's Source; later matches only
			// add their source URL and channel details.
			if (into == null) { 
				into = new UniqueGroup();
				into.Source = item2;
			}
			// One entry is added per matching item, so two matches from the same feed list that
			// feed twice and raise feed:count to 2.
			into.Sources.Add(currentSource);
			
			FeedElement item3 = ((ContextAdapter) currentContext).GetSession().GetChannel();
			// A missing channel title, description or link becomes an empty string, so the three
			// lists stay aligned with Sources.
			String title = item3.GetValue("rss:title", false) == null ? "" : item3.GetValue("rss:title", false); 
			String description = item3.GetValue("rss:description", false) == null ? "" : item3.GetValue("rss:description", false); 
			String link = item3.GetValue("rss:link", false) == null ? "" : item3.GetValue("rss:link", false); 
			
			into.Descriptions.Add(description);
			into.Links.Add(link);
			into.Titles.Add(title);
			groups.Put(key, into);
		}
		
		private ItemIndex groups = new ItemIndex();
		private StringList filterAttributes = new StringList();
		private String currentSource = "";
		private int itemCounter = 0;

		/// <summary>
		/// Holds one group per distinct key: the first item seen and, for each matching item, its
		/// feed URL and that feed's channel title, description and link, in parallel lists.
		/// </summary>
		internal sealed class UniqueGroup {
			public FeedItem Source;
			public ItemList Sources = new ItemList();
			public ItemList Titles = new ItemList();
			public ItemList Descriptions = new ItemList();
			public ItemList Links = new ItemList();
		}
	}
}
