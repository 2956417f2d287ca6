/*
 * Fetches one feed on behalf of a multi-feed operation, copying each received item into its own
 * Items list and keeping the session channel in Session. When the Url, Password and AuthScheme
 * fields are all set, Run first registers matching request settings on the session, then starts
 * the base fetch.
 */
using System;
using Addressing;

namespace Addressing {
	internal sealed class FeedFetchTask : AsyncFeedOperation {
		private const int BasicAuth = 0;
		private const int DigestAuth = 1;

		public override void Run() {
			
			if (this.Url != null && this.Password != null && this.AuthScheme != null) {
				FeedSession session = ((ContextAdapter) this.feedContext).GetSession();
				RequestSettings sa = new RequestSettings();
				sa.User = this.Url;
				sa.Password = this.Password;
				sa.Url = this.url;
				// Only "basic" and "digest", in any letter case, pick a scheme; any other value
				// leaves AuthScheme as RequestSettings sets it.
				if (this.AuthScheme.ToLower().Equals("basic")) {
					sa.AuthScheme = BasicAuth;
				} else if (this.AuthScheme.ToLower().Equals("digest")) {
					sa.AuthScheme = DigestAuth;
				}
				session.AddRequestSettings(sa);
			}
			base.Run();
		}

		public override void HandleItem(FeedItem item) {
			FeedItem copy = this.feedContext.CreateItem();
			if (this.Session == null) {
				this.Session = ((ContextAdapter) this.feedContext).GetSession().GetChannel();
			}
			copy.CopyFrom(item);
			this.Items.Add(copy);
		}

		public ItemList Items = new ItemList();
		public FeedElement Session = null;
		public string Url = null;
		public string Password = null;
		public string AuthScheme = null;
	}
}
