/*
 * Streams a feed through a FeedSource renderer. The header, each item and the footer are rendered
 * to text and written to the batch response at once as UTF-8. A null or empty render writes
 * nothing, and errors are not rendered but rethrown to the caller.
 */
using System;
namespace App.Reporting
{
	internal sealed class FeedResponseWriter : IFeedRenderer, IOutputHandler
	{
		private FeedSource source = null;
		private TextBuilder buffer = new TextBuilder();
		public FeedResponseWriter(FeedSource source)
		{
			this.source = source;
		}
		public void WriteItem(FeedRequestBatch batch, FeedResponse item)
		{
			FeedDocument document = new FeedDocument(item);
			document.SetStandalone(false);
			string text = source.RenderItem(document);
			if(text != null && !text.Equals(""))
			{
				this.buffer.Append(text);
				Flush(batch);
			}
		}
		public void WriteFooter(FeedRequestBatch batch)
		{
			string text = source.RenderFooter();
			if(text != null && !text.Equals(""))
			{
				this.buffer.Append(text);
				Flush(batch);
			}
		}
		private void Flush(FeedRequestBatch batch)
		{
			try
			{
				byte[] data = ByteConverter.GetUtf8Bytes(this.buffer.ToString());
				if(batch.Response != null)
				{
					batch.Response.Write(data);
					batch.Response.Flush();
				}
				// The buffer is replaced only after a successful write. If the write throws, the
				// text stays buffered and is resent ahead of the next flush. When Response is
				// null, the text is dropped.
				this.buffer = new TextBuilder();
			}
			catch(Exception ex)
			{
				throw new FeedException("rsb:repsonse", "Unable to write to the response.The write failed because of the following error." + CodedMessageBase.GetMessage(ex));
			}
		}
		public void WriteError(FeedRequestBatch batch, FeedException error)
		{
			throw error;
		}
		public void WriteHeader(FeedRequestBatch batch)
		{
			string text = source.RenderHeader(new FeedDocument(batch.GetFeedInfo()), null);
			if(text != null && !text.Equals(""))
			{
				this.buffer.Append(text);
				Flush(batch);
			}
		}
	}
}
