using System;

namespace DataProvider
{
	/// <summary>
	/// Driver implementation of the DataProvider API.
	/// </summary>
	internal class GcsStorageAdapter : IPool, IResettable
	{
		private readonly ConnectionSettings4 settings;

		private readonly ConnectionHandler2 handler;

		private readonly string bucketName;

		private HttpRequest request = null;

		public GcsStorageAdapter(ConnectionSettings4 settings, ConnectionHandler2 handler) {
			this.settings = settings;
			this.handler = handler;

			//note: intercept and rephrase GCloud API error messages
			this.bucketName = settings.GetRequired("BucketName");
			AttributeCollection2 attributes = this.settings.GetAttributes();
			string[] messagePaths = new string[]{"/json/error/message"};
			string[] codePaths = new string[]{"/json/error/code"};
			// Google error JSON puts its message and code under error.message and error.code.
			StringUtil.RegisterErrorPaths(attributes, messagePaths, codePaths);
		}

		public void Download(RemoteItem item) {
			string url = (("https://storage.googleapis.com/storage/v1/b/" + StringUtil.UrlEncode(this.bucketName))
						+ ("/o/"
						+ (StringUtil.UrlEncode(item.GetFullPath())
						+ "?alt=media")));
			HttpRequest2 requestSettings = new HttpRequest2(this.settings.GetAttributes(), this.settings.GetLogger());
			request = new HttpRequest(requestSettings);

			requestSettings.SetAuthorization(("Bearer " + this.settings.GetValue("token")));

			//note: raise the max-response-length limit
			requestSettings.SetTransferDataLimit(10000000);

			requestSettings.SetUrl(url);
			request.SetHandler(handler);
			request.Get();
		}

		public FilteredNodeList List(RemoteItem item) {
			string path = item.GetFullPath();

			//note: to restrict listing to a named folder, the target resource
			//folder is specified in the "name prefix" parameter; in addition,
			//browsing requires that the target attribute ends with a trailing
			//delimiter; otherwise, the command will return all pseudofiles
			//within all pseudofolders
			if (((0 < path.Length) 
						&& (path.EndsWith("/") == false))) {
				// Without the trailing "/", the prefix would also match sibling names such as
				// "dir2/…".
				path += "/";
			}
			string prefix = path;

			GcsStorageAdapter.ObjectListCollector collector = new GcsStorageAdapter.ObjectListCollector(this.settings);
			string pageToken = null;
			do {

				//note: create the HTTP request payload
				RecordList2<NameValuePair4> parameters = new RecordList2<NameValuePair4>();

				//note: specify the API protocol output data payload
				parameters.Add(new NameValuePair4("prettyPrint", "false"));

				//note: specify the minimum attributes needed to support
				//iterative resource exploration (e.g., names, date-created);
				//the unspecified attributes are set to their adapter defaults
				parameters.Add(new NameValuePair4("fields", "items(name,updated,timeCreated),nextPageToken"));

				//note: specify the target GCloud project identifier
				parameters.Add(new NameValuePair4("project", this.settings.GetValue("ProjectId")));

				//note: specify the attribute-name prefix; effectively limits
				//listing to the specified folder
				if ((StringUtil.IsNullOrEmpty(prefix) == false)) {
					parameters.Add(new NameValuePair4("prefix", prefix));
				}

				//note: specify an optional pagination key; the API returns a
				//null result if database contains zero resource matches; or
				//the next-page key used to fetch the next result set
				if ((pageToken != null)) {
					parameters.Add(new NameValuePair4("pageToken", pageToken));
				}

				//note: concatenate HTTP GET URL
				string url = ((("https://storage.googleapis.com/storage/v1/b/" + StringUtil.UrlEncode(this.bucketName))
							+ ("/o"
							+ ConnectionHelper.BuildQueryString(parameters))));

				//note: send request, iterate result set
				pageToken = ListPage(this.settings, url, "/json/items", collector);
			} while (StringUtil.IsNullOrEmpty(pageToken) == false);
			FilteredNodeList result = collector.Result();
			return result;
		}

		public void Flush() {
			if ((handler != null)) {
				handler.AbortSession();
			}
			if ((request != null)) {
				request.Release();
			}
		}

		/// <summary>
		/// Despite its name, this method sends an HTTP DELETE; any failure is logged and reported
		/// as false.
		/// </summary>
		public bool Exists(RemoteItem item) {
			string url;
			HttpRequest2 requestSettings;

			bool result;
			try {

				//note: specify the target URL
				url = ((("https://storage.googleapis.com/storage/v1/b/" + StringUtil.UrlEncode(this.bucketName))
							+ ("/o/"
							+ (StringUtil.UrlEncode(item.GetFullPath())
							+ ("?project=" + this.settings.GetValue("ProjectId"))))));
				requestSettings = new HttpRequest2(this.settings.GetAttributes(), this.settings.GetLogger());
				request = new HttpRequest(requestSettings);

				//note: transmit the DELETE request
				requestSettings.SetAuthorization(("Bearer " + this.settings.GetValue("token")));
				requestSettings.SetUrl(url);
				request.Delete();

				//note: interpret the HTTP result code
				result = StorageHelper.IsSuccessStatus(request.GetStatusCode());
			} catch (Exception e) {
				StorageHelper.LogError(this.settings.GetLogger(), e);
				result = false;
			}
			return result;
		}

		public void Copy(RemoteItem source, RemoteItem target) {

			//note: intercept and handle 'folder' copy criteria
			if (source.IsDirectory()) {
				if (target.IsFile()) {
					throw new ParseException("[GCloud Storage][COPY] The " + target.GetFullPath() + " destination path must point to a folder.");
				}

				//note: snapshot matched resources
				RecordList2<RemoteItem> matches;
				// The folder is listed first, so objects added while the copy is running are not
				// included.
				matches = this.List(source);

				//note: establish resource-source and resource-target
				//parents; these values provide string segments (of each record
				//name) to be removed/appended by the iterative rename logic
				//below
				string sourcePath = source.GetFullPath();
				string targetFolder = (target.GetFullPath() 
							+ ("/" 
							+ (source.GetFileName() 
							+ "/")));
				// Repeated slashes are collapsed; source "a/b" and target "c" give "c/b/".
				targetFolder = StringUtil.RegexReplace(targetFolder, "\\/+", "/");

				//note: iterate the matched pseudofiles
				ItemEnumerator<RemoteItem> enumerator = matches.CreateEnumerator();
				try {
					while (enumerator.MoveNext()) {
						RemoteItem entry = enumerator.Current;
						if (entry.IsFile() == true) {
							string entryPath = entry.GetFullPath();
							// Example: entry "a/b/x/y.txt" with source "a/b" gives relative
							// "/x/y.txt" and target "c/b/x/y.txt".
							string relativePath = StringSlicer.SubstringFrom(entryPath, sourcePath.Length);
							string targetPath = StringUtil.RegexReplace((targetFolder + relativePath), "\\/+", "/");
							Rewrite(entry, new RemoteItem(EntryKind.GoogleCloudStorage, targetPath, entry.GetFileName(), true));
						}
					}
				}
				finally { if ((enumerator != null)) {
					((IDisposable)(enumerator)).Dispose();
				}
				}

			} else {
				// A single object copies to target folder + "/" + name; for example "c" and
				// "f.txt" give "c/f.txt".
				Rewrite(source, new RemoteItem(EntryKind.GoogleCloudStorage, StringUtil.RegexReplace(((target.GetFullPath() + "/") 
							+ source.GetFileName()), "\\/+", "/"), source.GetFileName(), true));
			}
		}

		public void Move(RemoteItem source, RemoteItem target) {
			throw new ParseException("The \'MOVE\' operation is not supported for this storage.");
		}

		public void Upload(RemoteItem item, DataStream stream) {
			ResumableUploader uploader = new ResumableUploader(this.settings);
			uploader.UploadInChunks(this.bucketName, item.GetFullPath(), stream, item.GetAttributes());
		}

		public void ClearValue() {
			if ((handler != null)) {
				handler.CloseSession();
			}
			if ((request != null)) {
				request.Reset();
			}
		}

		public static EntryKind[] GetRewriteScopes() {
			EntryKind[] kinds = new EntryKind[] {EntryKind.GoogleCloudStorage};
			return kinds;
		}

		/// <summary>
		/// Large rewrites need several calls; each call passes back the last rewriteToken until
		/// "done" is true. The same request body is reused for every call.
		/// </summary>
		private void Rewrite(RemoteItem source, RemoteItem target) {

				//note: POST <source file> RewriteTo
				string url = ((("https://storage.googleapis.com/storage/v1/b/" + StringUtil.UrlEncode(this.bucketName))
							+ ("/o/"
							+ (StringUtil.UrlEncode(source.GetFullPath())
							+ ("/rewriteTo/b/"
							+ (StringUtil.UrlEncode(this.bucketName)
							+ ("/o/"
							+ (StringUtil.UrlEncode(target.GetFullPath())
							+ ("?project=" + this.settings.GetValue("ProjectId"))))))))));
				HttpRequest2 requestSettings = new HttpRequest2(this.settings.GetAttributes(), this.settings.GetLogger());
				request = new HttpRequest(requestSettings);

				requestSettings.SetAuthorization(("Bearer " + this.settings.GetValue("token")));
				requestSettings.SetContentType("application/json");

				//note: register destination metadata
				JsonBody body = new JsonBody();
				body.SetValue("/json/temporaryHold", "false", JsonFieldNames<JsonNode>.Boolean);
				body.SetValue("/json/eventBasedHold", "false", JsonFieldNames<JsonNode>.Boolean);
				request.SetBody(body.ToString());

				string rewriteToken = null;
				bool done;
				do {
					string requestUrl = url;
					if ((StringUtil.IsNullOrEmpty(rewriteToken) == false)) {
						requestUrl = (url + ("&rewriteToken=" + StringUtil.EscapeToken(rewriteToken)));
					}
					requestSettings.SetUrl(requestUrl);
					string response = new ReplayListener().Execute(request);
					JsonDocument document = new JsonDocument();
					document.SetValidate(true);
					document.SetInput(response);
					document.Parse();

					//note: exit criteria
					document.SetXPath("/json/done");
					// A missing or unparsable "done" value reads as false, so the loop keeps
					// going.
					done = StringUtil.ToBoolean(StringUtil.ToText(document.GetValue(), true), false);

					//note: update rewrite token
					if (document.HasPath("/json/rewriteToken")) {
						document.SetXPath("/json/rewriteToken");
						rewriteToken = StringUtil.ToText(document.GetValue(), true);
					}
				} while (done == false);
		}

//note: supports listing for a particular folder; note: the GCloud storage API
//specifically returns a null result "nextPageToken" parameter once resource-results
//have been fully delivered

		private static string ListPage(ConnectionSettings4 settings, string url, string itemsPath, IOutputSink sink) {

				//note: configure the remainder of the request
				HttpRequest2 requestSettings = new HttpRequest2(settings.GetAttributes(), settings.GetLogger());
				requestSettings.SetUrl(url);

				requestSettings.SetAuthorization(("Bearer " + settings.GetAttributes().GetValue("token")));
				requestSettings.SetAccept("application/json");
				requestSettings.SetContentType("application/json");

				//note: polymorphically emit the GET request
				string response = new ReplayListener().ExecuteWithMethod(new HttpRequest(requestSettings), "GET");

				//note: use pagination token to determine if the current list
				//request terminated
				JsonStream stream = new JsonStream(settings.GetContext());
				// The nextPageToken value is captured while items are streamed to the sink; a
				// missing token ends paging.
				stream.SetFragment("/json/nextPageToken");
				stream.SetPageEnabled(false);
				stream.WritePath(itemsPath);
				stream.SetSink(sink);
				stream.ParseMarkup(response);
				string nextPageToken = stream.GetLastValue();
				return nextPageToken;
		}

		private sealed class ObjectListCollector : IOutputSink
		{
			 private readonly FilteredNodeList items;

			 public ObjectListCollector(ConnectionSettings4 settings) {
				 this.items = StorageHelper.CreateList(settings);
			 }

			 public void AddObjectFromJson(RequestContext context) {

				 //note: implements iterator; called once for each serialized
				 //item

				 //note: fetch the contextual item reference for the iteration
				 //implementation
				 AttributeCollection2 attributes = context.GetAttributes();

				 // Names ending in "/" are placeholder folder objects and are marked as non-files.
				 string fullName = attributes.GetValue("name");

				 //note: strip the file name from the absolute resource path
				 int separator = fullName.LastIndexOf("/");

				 //note: determine whether this is a directory or file
				 bool isFile = (fullName.EndsWith("/") == false);

				 // Example: "a/b/c.txt" gives the name "c.txt". For a folder name such as "a/b/",
				 // the part after the last "/" is empty.
				 string name = ((-1 != separator)
							 ? StringSlicer.SubstringFrom(fullName, (separator + 1))
							 : fullName);

				 //note: extract the last-modified timestamp
				 long updated = ((StringUtil.IsNullOrEmpty(attributes.GetValue("updated")) == false)
							 ? DateTimeParser.Parse(attributes.GetValue("updated")).GetTime()
							 : -1);

				 //note: extract the creation timestamp
				 long created = ((StringUtil.IsNullOrEmpty(attributes.GetValue("timeCreated")) == false)
							 ? DateTimeParser.Parse(attributes.GetValue("timeCreated")).GetTime()
							 : -1);

				 //note: add to current result set
				 this.items.Add(new RemoteItem(EntryKind.GoogleCloudStorage, fullName, name, isFile, updated, created));
			 }


			 public FilteredNodeList Result() {
				 FilteredNodeList result = this.items;
				 return result;
			 }
		}
	}

}
