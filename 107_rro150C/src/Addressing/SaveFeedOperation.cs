/*
 * Writes a feed's items to a file through a FeedWriter, then reports the file name, the number of
 * items written and the file size. Execute opens the file with the session's "file.service",
 * applies request and proxy settings, starts the writer and calls the feed with itself as the
 * sink. ProcessItem writes each item until maxItems is reached. The writer and file are kept in
 * fields so that the finally block can finish and close them when a step fails. On success, both
 * are set to null first, so they are not finished or closed a second time.
 */
using System;
using Addressing;

namespace Addressing {
	internal class SaveFeedOperation : IOperation, IItemSink {
		
		public string Describe() {
			string result = "<rsb:info desc='Saves a feed to a file.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to save.' required=true/><input name=file desc='The file that the feed will be saved to.' required='true'/><input name=maxitems desc='Maximum number of items to save to the file.' default='-1'/><output name=file desc='The name of the file that the feed was saved to.'/><output name=items desc='The number of items saved in the file.'/><output name=size desc='The size of the file.'/></rsb:info>";
			return result;
		}

		public void Execute(RequestContext context) {
			FileHandle file = null;

			// On the app-engine platform this operation is refused before any parameter is read.
			if (OperationInitializer.IsAppEngine()) {
				throw new FeedException("", "Oops! This operation doesn't work in GAE platform.");
			}

			String fname = context.GetParameter("file");
			SavedProxySettings fs = null;
			this.session = ((ContextAdapter)context).GetSession();
			
            try {
                String[] feed;

                feed = new String[] { context.GetParameter("feed") };
                if ("true".Equals(context.GetParameter("nolocal"))){
		            FeedOperationHelper.ValidateRemoteUrls(feed);
                }
				// A missing or unparsable maxitems falls back to -1, which means no limit.
				this.maxItems = -1;
				try {
					this.maxItems = ValueConverter.ToLong(context.GetParameter("maxitems"));
				} catch (Exception) {
					this.maxItems = -1;
				}

				FileService fsh = (FileService)session.GetService("file.service");
				file = (FileHandle)fsh.Open(fname, "wf", true);
				FeedOperationHelper.ApplyRequestSettings(context);
				fs = FeedOperationHelper.SaveProxySettings(context);
				this.writer = new FeedWriter();
				this.writer.Output = file;
				this.writer.Start(session);
				((ContextAdapter) context).CallFeed(context.GetParameter("feed"), context.CreateItem(), this);
				context.GetCurrentItem().ClearAttrs("rsb");
				this.writer.Finish(session);
				this.writer = null;
				file.Close();
				file = null;
	
				FileEntry ff2 = new FileEntry(fname);
				context.SetOutput("file", fname);
				// ProcessItem counts every item but writes only the first maxItems, so the
				// reported count is capped. For example, maxitems=10 with 25 items reports 10,
				// while maxitems=-1 reports all 25.
				context.SetOutput("items", "" + (this.maxItems != -1 && this.itemCount > this.maxItems ? this.maxItems : this.itemCount));
				context.SetOutput("size", "" + ff2.Length());
				context.Log("Feed " + context.GetParameter("feed") + " saved to file " + fname, null);
			} catch (System.IO.IOException ex) {
				throw new FeedException("rsb:savefeed", "Could not save the feed to the file '" + fname + "' because of the following error." + ErrorMessageHelper.GetMessage(ex));
			} catch (FeedException e) {
				throw new FeedException("rsb:savefeed", ErrorMessageHelper.GetMessage(e));
			} finally {
				if (this.writer != null) {
					this.writer.Finish(session);
				}
				// An IOException thrown while closing here replaces any exception already on its
				// way out.
				if (file != null) {
					try {
						file.Close();
					} catch (System.IO.IOException ex) {
						throw new FeedException("rsb:savefeed", "Could not save the feed to the file '" + fname + "' because of the following error." + ErrorMessageHelper.GetMessage(ex));
					}
				}
				// This runs on every path, including when fs is still null because the failure
				// came before SaveProxySettings.
				FeedOperationHelper.RestoreProxySettings(context, fs); 
			}
		}

		public void ProcessItem(FeedItem item) {
			// itemCount rises for every item. With maxItems=2, for example, the third item makes
			// itemCount 3, which is greater than 2, so it and every later item are skipped.
			itemCount++;
			FeedElement itemX;
			if (this.maxItems == -1 || this.maxItems >= this.itemCount) {
				// The cast requires the feed's items to be ElementItem instances; any other item
				// throws InvalidCastException.
				itemX = ((ElementItem) item).ToElement();
				this.writer.WriteItem(session, itemX);
			}
		}

		private int itemCount = 0;
		private long maxItems = -1;
		private FeedSession session = null;
		private FeedWriter writer = null;
	}
}
