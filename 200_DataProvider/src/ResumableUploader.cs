using System;


namespace DataProvider
{
	internal sealed class ResumableUploader
	{

		private readonly ConnectionSettings4 settings;

		public ResumableUploader(ConnectionSettings4 settings) {
			this.settings = settings;
		}

		public void UploadInChunks(string bucket, string objectName, DataStream stream, CookieJar metadata) {
			int chunkSize = GetChunkSize();

			//request session
			string sessionUrl = StartSession(bucket, objectName, metadata);

			// A chunk size of -1 sends the whole stream in one PUT; for 10 bytes the range is
			// "bytes 0-9/10". An empty stream gives "bytes 0--1/0".
			if ((chunkSize == -1)) {
				byte[] content = StringUtil.ReadAll(stream);
				SendChunk(sessionUrl, content, ("bytes 0-" + (content.Length - 1))
							+ ("/" + content.Length));

				//note: no further requests are required
			} else {
					//note: pipe the initial buffers, include its data in chunks
					long offset = 0;
					byte[] buffer = new byte[chunkSize];
					// One block is always read ahead, so the final chunk is the one that carries
					// the real total instead of "*".
					int read = StringUtil.ReadBlock(stream, buffer);
					if ((read <= 0)) {
						SendChunk(sessionUrl, new byte[0], "bytes */0");
					}
					while ((read > 0)) {

						//note: possibly slice buffer down to end of stream
						if ((read != chunkSize)) {
							// A short read is copied into an exactly sized array so no stale bytes
							// are sent.
							ByteBuilder builder = new ByteBuilder();
							builder.AppendBytes(buffer, 0, read);
							buffer = builder.ToArray();
						}

						//note: chunk package
						string first = StringUtil.ToText(offset);
						offset += read;
						string last = StringUtil.ToText(offset - 1);

						//note: lookahead one package to determine if another
						//chunk will be required (i.e., determines whether the
						//stream contains more data)
						byte[] next = new byte[chunkSize];
						read = StringUtil.ReadBlock(stream, next);
						bool isLast = (read <= 0);
						string total = (isLast ? StringUtil.ToText(offset) : "*");

						string range = ("bytes " + first
									+ ("-" + last)
									+ ("/" + total));
						SendChunk(sessionUrl, buffer, range);

						//note: prepare next package
						buffer = next;
					}
			}
		}

		private int GetChunkSize() {
			 // Size is given in megabytes (default 8); -1 turns chunking off. A non-empty
			 // "ChunkSizeB" overrides this with a byte count and bypasses the megabyte math.
			 int megabytes = StringUtil.ParseInt(settings.GetValue("ChunkSize"), StringUtil.ParseInt(settings.GetDefault("ChunkSize"), 8));
			 int size;
			 if ((megabytes == -1)) {
				 size = -1;
			 } else {
				 // Values above 2047 overflow int.
				 size = (megabytes * 1024 * 1024);
			 }
			 if ((StringUtil.IsNullOrEmpty(settings.GetValue("ChunkSizeB")) == false)) {
				 size = int.Parse(settings.GetValue("ChunkSizeB"));
			 }
			 return size;
		 }

		 private void SendChunk(string sessionUrl, byte[] content, string range) {
			 HttpRequest2 requestSettings = new HttpRequest2(settings.GetAttributes(), settings.GetLogger());
			 requestSettings.SetUrl(sessionUrl);
			 requestSettings.SetAuthorization(("Bearer " + settings.GetValue("token")));
			 requestSettings.SetHeader("Content-Range", range);
			 requestSettings.SetContentType("application/octet-stream");

			 HttpRequest request = new HttpRequest(requestSettings);
			 request.SetBodyBytes(content);
			 try {
				 request.Put();
			 } catch (Exception e) {

				 //note: only the final package flushes the response
				 if ((StringUtil.Contains(StringUtil.GetMessage(e), "308 Resume Incomplete", true) == false)) {
					 throw new ParseException(e);
				 }

			 }
			 finally { request.Reset();
			 }
		 }

		 private string StartSession(string bucket, string objectName, CookieJar metadata) {
			 HttpRequest2 requestSettings = new HttpRequest2(settings.GetAttributes(), settings.GetLogger());
			 requestSettings.SetAuthorization(("Bearer " + settings.GetValue("token")));
			 requestSettings.SetUrl(("https://storage.googleapis.com/upload/storage/v1/b/" + (StringUtil.UrlEncode(bucket) + ("/o"
							+ ("?uploadType=resumable&name=" + StringUtil.UrlEncode(objectName))))));
			 requestSettings.SetContentType("application/json");

			 HttpRequest request = new HttpRequest(requestSettings);
			 string location;
			 try {

				 //note: serialize JSON payload
				 JsonBody body = new JsonBody();
				 body.SetPretty(false);

				 //note: define the default values for eventBasedHold / temporaryHold
				 //note: default to false if not specified
				 body.SetValue("/json/temporaryHold", "false", JsonFieldNames<JsonNode>.Boolean);
				 body.SetValue("/json/eventBasedHold", "false", JsonFieldNames<JsonNode>.Boolean);

				 //note: overwrite defaults (if defined by metadata)
				 ConnectionStringEnumerator keys = StringUtil.GetKeys(metadata);
				 while (keys.MoveNext()) {
					 string key = ((string)(keys.GetCurrent()));

					 //note: intercept only supported metadata
					 bool supported = StringUtil.ContainsItem(SupportedMetadata, key, false);
					 if ((supported == false)) {
						 continue;
					 }

					 string value = ((string)(metadata.Get(key)));
					 if ((StringUtil.IsNullOrEmpty(value) == false)) {
						 body.SetValue(("/json/" + key), value, JsonFieldNames<JsonNode>.String);
					 }
				 }
				 request.SetBody(body.ToString());
				 request.Post();

				 //note: extract session-URI
				 location = request.GetResponseHeaders().Get("location").ToString();

			 } finally {request.Reset();}
			 return location;
		 }

		 /// <summary>
		 /// Only contentType is copied from item metadata; other keys are ignored.
		 /// </summary>
		 private static readonly string[] SupportedMetadata = new string[] {"contentType"};
	}

}
