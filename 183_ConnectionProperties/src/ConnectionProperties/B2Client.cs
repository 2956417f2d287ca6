/*
 * Implements a client for the b2api v2 HTTP endpoints. It covers account authorization, bucket and
 * file listing, copying, deletion, downloads, and simple or multipart uploads. Most public
 * operations call EnsureAuthorized, build an endpoint URL from the apiUrl that authorization
 * returned, queue query parameters or a JSON body, send, then read results from the parsed JSON by
 * path. Multi-request operations set keepConnection, close any open connection first, and call
 * ClearState in a finally block. requestKind records which token a request carries, so ParseError
 * can map auth failures to distinct codes and drop the stale token.
 */
#pragma warning disable 1591
using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Options, results, listing markers and multipart progress live in instance fields, so one
	/// instance carries state from call to call until Reset.
	/// </summary>
	internal class B2Client : B2ClientBase, IB2Listener, IB2Session, EventListener
	{
		/// <summary>
		/// A name-only entry reads the current value back as text; an entry with a value stores it
		/// and yields an empty string. APIVersion is read-only and always reports v2, and
		/// unrecognized names go to the base class.
		/// </summary>
		protected internal override string ApplyOption(SettingEntry entry) {
			// APIURL and URL both map to apiUrl, which ParseAuthorization also overwrites on every
			// authorization.
			if (entry.MatchesKey("APIURL") || entry.MatchesKey("URL"))
			{
				if (entry.IsNameOnly())
				{
					return apiUrl.ToText();
				}
				apiUrl.Set(entry.GetValue());
			}
			else if (entry.MatchesKey("APIVersion") && entry.IsNameOnly())
			{
				return "v2";
			}
			else if (entry.MatchesKey("ClientModifiedTime"))
			{
				if (entry.IsNameOnly())
				{
					return clientModifiedTime.ToText();
				}
				clientModifiedTime.Set(entry.GetValue());
			}
			else if (entry.MatchesKey("DownloadAuthToken"))
			{
				if (entry.IsNameOnly())
				{
					return downloadAuthToken.ToText();
				}
				downloadAuthToken.Set(entry.GetValue());
			}
			else if (entry.MatchesKey("DownloadURL"))
			{
				if (entry.IsNameOnly())
				{
					return downloadUrl.ToText();
				}
				downloadUrl.Set(entry.GetValue());
			}
			else if (entry.MatchesKey("FragmentSize"))
			{
				if (entry.IsNameOnly())
				{
					return GetFragmentSize() + "";
				}
				// The setters reached from here validate their ranges and throw, so a rejected
				// value leaves the old one in place.
				SetFragmentSize(entry.GetInteger());
			}
			else if (entry.MatchesKey("IfRevision"))
			{
				if (entry.IsNameOnly())
				{
					return ifRevision.ToText();
				}
				ifRevision.Set(entry.GetValue());
			}
			else if (entry.MatchesKey("ListWithMetadata"))
			{
				if (entry.IsNameOnly())
				{
					return listWithMetadata ? "True" : "False";
				}
				listWithMetadata = entry.GetBool();
			}
			else if (entry.MatchesKey("MaxAppKeyResults"))
			{
				if (entry.IsNameOnly())
				{
					return GetMaxAppKeyResults() + "";
				}
				SetMaxAppKeyResults(entry.GetInteger());
			}
			else if (entry.MatchesKey("MaxPartResults"))
			{
				if (entry.IsNameOnly())
				{
					return GetMaxPartResults() + "";
				}
				SetMaxPartResults(entry.GetInteger());
			}
			else if (entry.MatchesKey("MaxResults"))
			{
				if (entry.IsNameOnly())
				{
					return GetMaxResults() + "";
				}
				SetMaxResults(entry.GetInteger());
			}
			else if (entry.MatchesKey("ResumableUploadState"))
			{
				if (entry.IsNameOnly())
				{
					return GetResumableUploadState();
				}
				// Expects the separator-joined format that GetResumableUploadState produces.
				SetResumableUploadState(entry.GetValue());
			}
			else if (entry.MatchesKey("SendMetadataOnCopy"))
			{
				if (entry.IsNameOnly())
				{
					return sendMetadataOnCopy ? "True" : "False";
				}
				sendMetadataOnCopy = entry.GetBool();
			}
			else if (entry.MatchesKey("SimpleUploadLimit"))
			{
				if (entry.IsNameOnly())
				{
					return GetSimpleUploadLimit() + "";
				}
				// A limit of -1 turns off the switch to multipart uploads in UploadFile.
				SetSimpleUploadLimit(entry.GetLong());
			}
			else
			{
				return base.ApplyOption(entry);
			}
			// Reached only after a value was stored.
			return "";
		}
		/// <summary>
		/// Sends b2_cancel_large_file with the id as a query parameter; the local largeFileId and
		/// partNumber are left untouched.
		/// </summary>
		public void CancelLargeFile(string fileId) {
			EnsureAuthorized();
			base.CheckRequired(fileId, "MultipartFileId must be specified when calling this method.", true);
			ByteBuffer2 url = new ByteBuffer2();
			BuildApiUrl("b2_cancel_large_file", url);
			AddParam("fileId", fileId);
			SendRequest(url.ToText(), 1, "");
		}
		/// <summary>
		/// Exchanges the key id and key, sent as basic credentials, for an account token at a fixed
		/// authorization endpoint. ParseAuthorization then stores the apiUrl, downloadUrl and token
		/// that every other call depends on.
		/// </summary>
		public void Authorize2() {
			RequireValue(applicationKeyId.ToText(), "The ApplicationKeyId property must be set before calling this method.");
			RequireValue(applicationKey.ToText(), "The ApplicationKey property must be set before calling this method.");
			SetAuthMode(0);
			base.SetUser(applicationKeyId.ToText());
			base.SetPassword(applicationKey.ToText());
			// requestKind -1 matches no case in SendBody or ParseError, so the empty account token
			// is not set as Authorization and an auth failure here raises 700 without clearing
			// anything.
			requestKind = -1;
			SendRequest("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
			ParseAuthorization();
		}
		/// <summary>
		/// Gathers the SHA1 of every uploaded part by paging b2_list_parts 1000 at a time, then
		/// posts them in part order as partSha1Array to b2_finish_large_file.
		/// </summary>
		public void FinishLargeFile(string fileId) {
			EnsureAuthorized();
			base.CheckRequired(fileId, "MultipartFileId must be specified when calling this method.", true);
			try
			{
				// keepConnection stops SendBody from closing the connection between the listing
				// and finishing requests; the finally restores it and clears request state even if
				// a request throws.
				keepConnection = true;
				CloseConnection();
				ObjectList parts = new ObjectList();
				// base.buffer carries the next part number between pages. It must start empty so
				// the first ListParts call starts from the first part and clears the list.
				base.buffer.Clear();
				ByteBuffer2 url;
				bool more;
				do
				{
					ListParts(fileId, 1000, false, parts, base.buffer);
					// ListParts empties the buffer when the response has no nextPartNumber, which
					// ends the loop.
					more = (base.buffer.Length() > 0);
				}
				while(more);
				url = new ByteBuffer2();
				BuildApiUrl("b2_finish_large_file", url);
				base.ResetJson();
				jsonWriter.StartObject();
				WriteJsonString("fileId", fileId);
				jsonWriter.WriteName("partSha1Array");
				jsonWriter.StartArray();
				for (int index = 0; index < parts.Count; index++)
				{
					PartInfo part = (PartInfo) parts[index];
					jsonWriter.WriteValue(part.GetContentSha1(), 2);
				}
				jsonWriter.EndArray();
				jsonWriter.EndObject();
				SendRequest(url.ToText(), 2, jsonWriter.GetText());
			}
			finally
			{
				keepConnection = false;
				ClearState();
			}
		}
		/// <summary>
		/// Copies a source file by id to destFileName, optionally into another bucket and limited
		/// to the configured range, and returns the new file id from the response.
		/// </summary>
		public string CopyFile(string srcFileId, string destBucketId, string destFileName) {
			EnsureAuthorized();
			base.CheckRequired(srcFileId, "SrcFileId must be specified when calling this method.", true);
			base.CheckRequired(destFileName, "DestFileName must be specified when calling this method.", true);
			ByteBuffer2 url = new ByteBuffer2();
			BuildApiUrl("b2_copy_file", url);
			base.ResetJson();
			jsonWriter.StartObject();
			WriteJsonString("sourceFileId", srcFileId);
			base.WriteJsonValue("destinationBucketId", destBucketId, 2);
			WriteJsonString("fileName", destFileName);
			base.WriteJsonValue("range", copyRange.ToText(), 2);
			string newFileId;
			bool replaceMetadata;
			// Metadata is replaced only when SendMetadataOnCopy is on and there is something to
			// send: a content type, a modified time or at least one metadata entry. Otherwise the
			// server is told to COPY the source metadata.
			replaceMetadata = sendMetadataOnCopy && (contentType.Length() > 0 || clientModifiedTime.Length() > 0 || fileMetadata.Count > 0);
			if (replaceMetadata)
			{
				WriteJsonString("metadataDirective", "REPLACE");
				// b2/x-auto is sent whenever no content type is set, as in StartLargeFile and
				// UploadFile.
				WriteJsonString("contentType", contentType.Length() > 0 ? contentType.ToText() : "b2/x-auto");
				WriteFileInfo("fileInfo", false);
			}
			else
			{
				WriteJsonString("metadataDirective", "COPY");
			}
			jsonWriter.EndObject();
			SendRequest(url.ToText(), 2, jsonWriter.GetText());
			SelectPath("/json/fileId");
			newFileId = base.GetJsonValue();
			return newFileId;
		}
		public string CreateBucket(string bucketName, string bucketType) {
			EnsureAuthorized();
			base.CheckRequired(bucketName, "BucketName must be specified when calling this method.", true);
			ByteBuffer2 url;
			string bucketId;
			// An empty or missing bucket type becomes allPrivate.
			if (MeasureLength(bucketType) == 0)
			{
				bucketType = "allPrivate";
			}
			url = new ByteBuffer2();
			BuildApiUrl("b2_create_bucket", url);
			base.ResetJson();
			jsonWriter.StartObject();
			WriteJsonString("accountId", account.GetAccountId());
			WriteJsonString("bucketName", bucketName);
			WriteJsonString("bucketType", bucketType);
			// Because the object is named bucketInfo, WriteFileInfo leaves out the client modified
			// time here.
			WriteFileInfo("bucketInfo", false);
			jsonWriter.EndObject();
			SendRequest(url.ToText(), 2, jsonWriter.GetText());
			SelectPath("/json/bucketId");
			bucketId = base.GetJsonValue();
			return bucketId;
		}
		public void DeleteBucket(string bucketId) {
			EnsureAuthorized();
			base.CheckRequired(bucketId, "BucketId must be specified when calling this method.", true);
			ByteBuffer2 url = new ByteBuffer2();
			BuildApiUrl("b2_delete_bucket", url);
			AddParam("accountId", account.GetAccountId());
			AddParam("bucketId", bucketId);
			SendRequest(url.ToText(), 1, "");
		}
		/// <summary>
		/// Deletes every version whose name exactly matches fileName. CollectFileVersionIds pages
		/// through the prefix listing first, then each id is deleted in its own request on the
		/// kept-open connection.
		/// </summary>
		public void DeleteFileVersions(string bucketId, string fileName) {
			EnsureAuthorized();
			base.CheckRequired(bucketId, "BucketId must be specified when calling this method.", true);
			base.CheckRequired(fileName, "FileName must be specified when calling this method.", true);
			try
			{
				keepConnection = true;
				CloseConnection();
				StringList fileIds = new StringList();
				ByteBuffer2 url = new ByteBuffer2();
				CollectFileVersionIds(bucketId, fileName, fileIds);
				BuildApiUrl("b2_delete_file_version", url);
				// Walks the collected ids from last to first, queuing both parameters again before
				// every request.
				for (int index = fileIds.Count() - 1; index >= 0; index--)
				{
					AddParam("fileName", fileName);
					AddParam("fileId", fileIds.GetItem(index));
					SendRequest(url.ToText(), 1, "");
				}
			}
			finally
			{
				keepConnection = false;
				ClearState();
			}
		}
		/// <summary>
		/// The delete endpoint needs the file name as well as the id, so the name is fetched first
		/// with b2_get_file_info on the same connection.
		/// </summary>
		public void DeleteFileVersion(string fileId) {
			EnsureAuthorized();
			base.CheckRequired(fileId, "FileId must be specified when calling this method.", true);
			try
			{
				keepConnection = true;
				CloseConnection();
				FileInfo2 info = new FileInfo2();
				ByteBuffer2 url = new ByteBuffer2();
				GetFileInfo(fileId, info);
				BuildApiUrl("b2_delete_file_version", url);
				AddParam("fileName", info.GetFileName());
				AddParam("fileId", fileId);
				SendRequest(url.ToText(), 1, "");
			}
			finally
			{
				keepConnection = false;
				ClearState();
			}
		}
		/// <summary>
		/// Chooses credentials, then downloads from downloadUrl plus /file/, the encoded bucket
		/// name, a slash and the encoded file name. With no account token, a DownloadAuthToken
		/// without DownloadURL is rejected, a DownloadURL alone falls back on Authorize2, and
		/// neither set also runs Authorize2. When both are set, the download token is used without
		/// authorizing. With an account token, downloadUrl must be non-empty.
		/// </summary>
		public void DownloadFileByName(string bucketName, string fileName) {
			ByteBuffer2 url;
			if (authorizationToken.Length() == 0)
			{
				if (downloadAuthToken.Length() > 0 && downloadUrl.Length() == 0)
				{
					throw new PgpException(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
				}
				if (downloadAuthToken.Length() == 0 && downloadUrl.Length() > 0)
				{
					// Throws here only when both the key id and the key are empty; if just one is
					// set, Authorize2's own checks report the missing one.
					if (applicationKeyId.Length() == 0 && applicationKey.Length() == 0)
					{
						throw new PgpException(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
					}
					Authorize2();
				}
				if (downloadAuthToken.Length() == 0 && downloadUrl.Length() == 0)
				{
					Authorize2();
				}
			}
			else if (downloadUrl.Length() == 0)
			{
				throw new PgpException(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
			}
			base.CheckRequired(bucketName, "BucketName must be specified when calling this method.", true);
			base.CheckRequired(fileName, "FileName must be specified when calling this method.", true);
			url = new ByteBuffer2();
			url.Set(downloadUrl.ToText());
			url.Append("/file/");
			url.AppendUrlEncoded(bucketName);
			url.AppendChar('/');
			url.AppendUrlEncoded(fileName);
			if (downloadAuthToken.Length() > 0)
			{
				// requestKind 1 keeps SendBody from replacing Authorization with the account token
				// and makes ParseError report an auth failure as 701 without clearing the account
				// token.
				requestKind = 1;
			}
			// The download token wins over the account token when both are present.
			DownloadFile(url.ToText(), downloadAuthToken.Length() > 0 ? downloadAuthToken.ToText() : authorizationToken.ToText());
		}
		public void ListBuckets() {
			EnsureAuthorized();
			ByteBuffer2 url = new ByteBuffer2();
			BuildApiUrl("b2_list_buckets", url);
			AddParam("accountId", account.GetAccountId());
			// A restricted key carries an allowed bucket id, and passing it limits the listing to
			// that bucket.
			AddParamIfSet("bucketId", account.GetAllowedBucketId());
			SendRequest(url.ToText(), 1, "");
			buckets.Clear();
			// Bucket metadata is only reported to the listener, and only when ListWithMetadata is
			// on; it is not stored.
			ParseBuckets(listWithMetadata, false);
		}
		public void ListFileNames(string bucketId) {
			EnsureAuthorized();
			base.CheckRequired(bucketId, "BucketId must be specified when calling this method.", true);
			ListFiles(0, bucketId);
		}
		public void ListFileVersions(string bucketId) {
			EnsureAuthorized();
			base.CheckRequired(bucketId, "BucketId must be specified when calling this method.", true);
			ListFiles(2, bucketId);
		}
		/// <summary>
		/// The returned id is what all later part uploads, part listings and the finish call refer
		/// to. Because the object is named fileInfo, the client modified time is included in it.
		/// </summary>
		public string StartLargeFile(string bucketId, string fileName) {
			EnsureAuthorized();
			base.CheckRequired(bucketId, "BucketId must be specified when calling this method.", true);
			base.CheckRequired(fileName, "FileName must be specified when calling this method.", true);
			ByteBuffer2 url = new ByteBuffer2();
			BuildApiUrl("b2_start_large_file", url);
			base.ResetJson();
			jsonWriter.StartObject();
			WriteJsonString("bucketId", bucketId);
			WriteJsonString("fileName", fileName);
			WriteJsonString("contentType", contentType.Length() > 0 ? contentType.ToText() : "b2/x-auto");
			WriteFileInfo("fileInfo", false);
			jsonWriter.EndObject();
			SendRequest(url.ToText(), 2, jsonWriter.GetText());
			SelectPath("/json/fileId");
			string fileId = base.GetJsonValue();
			return fileId;
		}
		/// <summary>
		/// Sends the data in one request unless SimpleUploadLimit is not -1 and the data is longer
		/// than it. For example, with a limit of 200, 250 bytes go through UploadLargeFile while
		/// 150 bytes, or any size with a limit of -1, go in one request.
		/// </summary>
		public string UploadFile(string bucketId, string fileName) {
			EnsureAuthorized();
			base.CheckRequired(bucketId, "BucketId must be specified when calling this method.", true);
			base.CheckRequired(fileName, "FileName must be specified when calling this method.", true);
			long dataLength;
			ByteBuffer2 uploadUrl;
			ByteBuffer2 uploadToken;
			ByteBuffer2 encoded;
			if (simpleUploadLimit != -1)
			{
				PrepareUpload();
				dataLength = GetDataLength(dataBuffer);
				if (dataLength > simpleUploadLimit)
				{
					return UploadLargeFile(bucketId, fileName, dataLength);
				}
			}
			try
			{
				keepConnection = true;
				CloseConnection();
				uploadUrl = new ByteBuffer2();
				uploadToken = new ByteBuffer2();
				encoded = new ByteBuffer2();
				// Every simple upload gets a fresh upload URL and token from b2_get_upload_url for
				// the bucket.
				GetUploadUrl(bucketId, false, uploadUrl, uploadToken);
				encoded.AppendUrlEncoded(fileName);
				SetHeader("X-Bz-File-Name", encoded.ToText());
				base.SetContentType(contentType.Length() > 0 ? contentType.ToText() : "b2/x-auto");
				SetHeaderIfSet("X-Bz-Info-src_last_modified_millis", clientModifiedTime.ToText());
				// Each metadata entry becomes an X-Bz-Info- header named after the entry, with the
				// value URL-encoded and the name added as is.
				for (int index = 0; index < fileMetadata.Count; index++)
				{
					FileMetadata meta = (FileMetadata) fileMetadata[index];
					base.buffer.Set("X-Bz-Info-");
					base.buffer.Append(meta.GetName());
					encoded.Clear();
					encoded.AppendUrlEncoded(meta.GetValue());
					SetHeader(base.buffer.ToText(), encoded.ToText());
				}
				// requestKind 2 makes ParseError report an auth failure as 702 and keeps the
				// account token.
				requestKind = 2;
				UploadContent(uploadUrl.ToText(), uploadToken.ToText(), true);
			}
			finally
			{
				keepConnection = false;
				ClearState();
			}
			// The fileId is read after the finally block, from the upload response left in the
			// JSON parser.
			SelectPath("/json/fileId");
			return base.GetJsonValue();
		}
		/// <summary>
		/// Writes metadata entries as a named JSON object, skipping the object entirely when always
		/// is false and there is nothing to write. src_last_modified_millis is added only when the
		/// name is exactly fileInfo and a modified time is set, so bucketInfo never carries it.
		/// </summary>
		private void WriteFileInfo(string name, bool always) {
			bool addModifiedTime = (CompareOrdinal("fileInfo", name) == 0 && clientModifiedTime.Length() > 0);
			bool write;
			write = ((always || fileMetadata.Count != 0) ? true : addModifiedTime);
			if (!write)
			{
				return;
			}
			jsonWriter.WriteName(name);
			jsonWriter.StartObject();
			if (addModifiedTime)
			{
				WriteJsonString("src_last_modified_millis", clientModifiedTime.ToText());
			}
			for (int index = 0; index < fileMetadata.Count; index++)
			{
				FileMetadata meta = (FileMetadata) fileMetadata[index];
				WriteJsonString(meta.GetName(), meta.GetValue());
			}
			jsonWriter.EndObject();
		}
		/// <summary>
		/// Authorizes lazily: an empty account token triggers Authorize2, and a present one is
		/// reused. ParseError clears it after an auth failure on a kind-0 request, so the following
		/// call authorizes again.
		/// </summary>
		private void EnsureAuthorized() {
			if (authorizationToken.Length() == 0)
			{
				Authorize2();
			}
		}
		/// <summary>
		/// Produces apiUrl followed by /b2api/v2/ and the method name, for example apiUrl plus
		/// /b2api/v2/b2_list_buckets.
		/// </summary>
		private void BuildApiUrl(string method, ByteBuffer2 url) {
			url.Set(apiUrl.ToText());
			url.Append("/b2api/");
			url.Append("v2");
			url.AppendChar('/');
			url.Append(method);
		}
		/// <summary>
		/// Adds any configured byte range as a Range header, sends the request with the given token
		/// while streaming and keeping the response, ends the download even on failure, then copies
		/// the body into dataBuffer.
		/// </summary>
		private void DownloadFile(string url, string token) {
			BuildRangeHeader(base.buffer);
			SetHeaderIfSet("Range", base.buffer.ToText());
			try
			{
				SetStreamResponse(true);
				SetKeepResponse(true);
				base.SetAuthorization(token);
				SendRawRequest(url, 1, "", false);
			}
			finally
			{
				EndDownload();
			}
			ReadResponseInto(dataBuffer, true);
		}
		/// <summary>
		/// Requests the file's path under downloadUrl. Any PgpException from that request, whatever
		/// its code, is reported as the file not existing.
		/// </summary>
		protected internal bool FileExists(string bucketName, string fileName) {
			ByteBuffer2 url = new ByteBuffer2();
			url.Set(downloadUrl.ToText());
			url.Append("/file/");
			url.AppendUrlEncoded(bucketName);
			url.AppendChar('/');
			url.AppendUrlEncoded(fileName);
			bool exists;
			try
			{
				SendRequest(url.ToText(), 3, "");
				exists = true;
			}
			catch(PgpException)
			{
				exists = false;
			}
			return exists;
		}
		/// <summary>
		/// Passes the sha1 algorithm, the path or data, and dataBuffer to ComputeHash, which writes
		/// into result.
		/// </summary>
		private void ComputeSha1(string path, BufferWriter data, ByteBuffer2 result) {
			ComputeHash("sha1", path, data, dataBuffer, false, false, result);
		}
		private void GetFileInfo(string fileId, FileInfo2 info) {
			ByteBuffer2 url = new ByteBuffer2();
			BuildApiUrl("b2_get_file_info", url);
			AddParam("fileId", fileId);
			SendRequest(url.ToText(), 1, "");
			ParseFileInfo("/json", info);
		}
		/// <summary>
		/// Lists one page for kind 0 (file names), 1 (unfinished large files) or 2 (file versions).
		/// It continues from a stored marker only when the last listing had the same kind and a
		/// marker is set. Results append to the previous page only if appendResults is on and this
		/// is such a continuation. The next-page marker from the response is then stored, or
		/// cleared when absent.
		/// </summary>
		private void ListFiles(int kind, string bucketId) {
			ByteBuffer2 url = new ByteBuffer2();
			// For kind 2 a set nextFileMarker counts as a marker, and for every kind a set
			// startFileName does too.
			bool continuing = ((lastListKind == kind) && ((kind == 2 && nextFileMarker.Length() > 0) || startFileName.Length() > 0));
			StringList marker;
			bool flag;
			// A key limited to a name prefix fills an empty NamePrefix with that prefix, and the
			// value stays in namePrefix for later calls.
			flag = (MeasureLength(account.GetAllowedNamePrefix()) > 0 && namePrefix.Length() == 0);
			if (flag)
			{
				namePrefix.Set(account.GetAllowedNamePrefix());
			}
			AddParam("bucketId", bucketId);
			// The unfinished-large-files endpoint names this parameter namePrefix; the other two
			// name it prefix.
			AddParamIfSet((kind == 1 ? "namePrefix" : "prefix"), namePrefix.ToText());
			switch (kind)
			{
				case 0:
					BuildApiUrl("b2_list_file_names", url);
					AddParamIfSet("delimiter", delimiter.ToText());
					// maxFileCount is sent only when MaxResults is not -1.
					AddIntParamIf((maxResults != -1), "maxFileCount", maxResults);
					if (continuing)
					{
						AddParam("startFileName", startFileName.ToText());
					}
					break;
				case 1:
					BuildApiUrl("b2_list_unfinished_large_files", url);
					if (continuing)
					{
						AddParam("startFileId", startFileName.ToText());
					}
					break;
				case 2:
					BuildApiUrl("b2_list_file_versions", url);
					AddParamIfSet("delimiter", delimiter.ToText());
					AddIntParamIf((maxResults != -1), "maxFileCount", maxResults);
					if (continuing)
					{
						marker = new StringList();
						// The marker holds the next name and, optionally, the next id joined by
						// the separator. name<#[|]#>id gives startFileName=name and
						// startFileId=id, while a bare name yields one item and no startFileId.
						SplitText(nextFileMarker.ToText(), "<#[|]#>", marker);
						AddParam("startFileName", marker.GetItem(0));
						AddParamIf(marker.Count() == 2, "startFileId", marker.GetItem(1));
					}
					break;
			}
			SendRequest(url.ToText(), 1, "");
			flag = (appendResults && lastListKind == kind && continuing);
			if (!flag)
			{
				files.Clear();
			}
			ParseFiles();
			switch (kind)
			{
				case 0:
					flag = TryGetJsonValue("/json/nextFileName", true, startFileName);
					if (!flag)
					{
						startFileName.Clear();
					}
					break;
				case 1:
					flag = TryGetJsonValue("/json/nextFileId", true, startFileName);
					if (!flag)
					{
						startFileName.Clear();
					}
					break;
				case 2:
					// Builds the kind-2 marker in the same name-plus-optional-id form that the
					// continuation branch splits.
					flag = TryGetJsonValue("/json/nextFileName", true, nextFileMarker);
					if (flag)
					{
						flag = (base.PathExists("/json/nextFileId") && !IsJsonNull());
						if (flag)
						{
							nextFileMarker.Append("<#[|]#>");
							nextFileMarker.Append(base.GetJsonValue());
						}
					}
					else
					{
						nextFileMarker.Clear();
					}
					break;
			}
			lastListKind = kind;
		}
		/// <summary>
		/// Pages through b2_list_file_versions with fileName as prefix, up to 10000 entries per
		/// page. Only ids whose name matches exactly are kept, since the prefix also matches longer
		/// names. The loop repeats while either a next name or a next id came back.
		/// </summary>
		private void CollectFileVersionIds(string bucketId, string fileName, StringList fileIds) {
			ByteBuffer2 url = new ByteBuffer2();
			ByteBuffer2 nextName = new ByteBuffer2();
			ByteBuffer2 nextId = new ByteBuffer2();
			BuildApiUrl("b2_list_file_versions", url);
			int count;
			bool more;
			do
			{
				AddParam("bucketId", bucketId);
				AddIntParam("maxFileCount", 10000);
				AddParam("prefix", fileName);
				AddParamIfSet("startFileName", nextName.ToText());
				AddParamIfSet("startFileId", nextId.ToText());
				SendRequest(url.ToText(), 1, "");
				SelectPath("/json/files");
				count = base.GetChildCount();
				// JSON array children are addressed with 1-based indexes here and in the other
				// parsers.
				for (int index = 1; index <= count; index++)
				{
					SelectChildPath("/json/files", index, "/fileName");
					if (CompareOrdinal(fileName, base.GetJsonValue()) == 0)
					{
						SelectChildPath("/json/files", index, "/fileId");
						fileIds.Add(base.GetJsonValue());
					}
				}
				more = TryGetJsonValue("/json/nextFileName", true, nextName);
				if (!more)
				{
					nextName.Clear();
				}
				more = TryGetJsonValue("/json/nextFileId", true, nextId);
				if (!more)
				{
					nextId.Clear();
				}
				more = (nextName.Length() > 0 || nextId.Length() > 0);
			}
			while(more);
		}
		/// <summary>
		/// nextPart is both input and output: a non-empty value is sent as startPartNumber, and the
		/// response's nextPartNumber replaces it, or it is emptied when absent. Existing parts are
		/// kept only when continuing from a part number and either notify is off or appendResults
		/// is on.
		/// </summary>
		private void ListParts(string fileId, int maxCount, bool notify, ObjectList parts, ByteBuffer2 nextPart) {
			ByteBuffer2 url = new ByteBuffer2();
			BuildApiUrl("b2_list_parts", url);
			AddParam("fileId", fileId);
			AddIntParamIf((nextPart.Length() > 0), "startPartNumber", nextPart.ToInt());
			AddIntParamIf((maxCount != -1), "maxPartCount", maxCount);
			SendRequest(url.ToText(), 1, "");
			bool keep = (!notify || appendResults) && nextPart.Length() != 0;
			if (!keep)
			{
				parts.Clear();
			}
			ParseParts(notify, parts);
			keep = TryGetJsonValue("/json/nextPartNumber", true, nextPart);
			if (!keep)
			{
				nextPart.Clear();
			}
		}
		/// <summary>
		/// Both apiUrl and downloadUrl must be present or the response is rejected. Every other
		/// field is optional, and restrictions that come back as JSON null are skipped.
		/// </summary>
		private void ParseAuthorization() {
			StringList capabilities;
			long partSize;
			bool found = (ReadJsonValue("/json/apiUrl", apiUrl) && ReadJsonValue("/json/downloadUrl", downloadUrl));
			if (!found)
			{
				throw new PgpException(600, "The server's response did not include the required information.");
			}
			if (base.PathExists("/json/accountId"))
			{
				account.SetAccountId(base.GetJsonValue());
			}
			if (base.PathExists("/json/allowed/bucketId") && !IsJsonNull())
			{
				account.SetAllowedBucketId(base.GetJsonValue());
			}
			if (base.PathExists("/json/allowed/bucketName") && !IsJsonNull())
			{
				account.SetAllowedBucketName(base.GetJsonValue());
			}
			if (base.PathExists("/json/allowed/namePrefix") && !IsJsonNull())
			{
				account.SetAllowedNamePrefix(base.GetJsonValue());
			}
			if (base.PathExists("/json/authorizationToken"))
			{
				account.SetAuthorizationToken(base.GetJsonValue());
				authorizationToken.Set(base.GetJsonValue());
			}
			if (base.PathExists("/json/allowed/capabilities"))
			{
				capabilities = new StringList();
				ReadJsonArray(capabilities);
				// The capability array is stored as one comma-joined string.
				JoinList(capabilities, ",", base.buffer);
				account.SetCapabilities(base.buffer.ToText());
			}
			if (base.PathExists("/json/absoluteMinimumPartSize"))
			{
				account.SetAbsoluteMinimumPartSize(GetJsonLong());
			}
			if (base.PathExists("/json/recommendedPartSize"))
			{
				partSize = GetJsonLong();
				account.SetRecommendedPartSize(partSize);
				// The recommended part size becomes the fragment size, and twice it becomes the
				// simple upload limit, unless a fragment size is already set and the credentials
				// did not change. A recommended size of 100000000 gives 100000000 and 200000000.
				// Above int.MaxValue the fragment size is capped, but the limit is doubled from
				// the uncapped value. Any limit set earlier is overwritten when this runs.
				bool keepFragmentSize = (base.fragmentSize != -1 && !credentialsChanged);
				if (!keepFragmentSize)
				{
					base.fragmentSize = (partSize > 2147483647L) ? int.MaxValue : (int) partSize;
					simpleUploadLimit = 2L*partSize;
					credentialsChanged = false;
				}
			}
		}
		/// <summary>
		/// Appends one BucketInfo per array element and notifies the listener for each one. With
		/// withMetadata, every non-empty bucketInfo object is reported entry by entry and also
		/// stored in fileMetadata when keepMetadata is set.
		/// </summary>
		private void ParseBuckets(bool withMetadata, bool keepMetadata) {
			SelectPath("/json/buckets");
			ByteBuffer2 path = new ByteBuffer2();
			int count = base.GetChildCount();
			for (int index = 1; index <= count; index++)
			{
				SelectChild("/json/buckets", index);
				// The element path is captured once so every field can be looked up relative to
				// it, even after the cursor has moved to a field.
				path.Set(GetCurrentPath());
				BucketInfo bucket = new BucketInfo();
				if (TrySelect(path.ToText(), "/bucketId"))
				{
					bucket.SetBucketId(base.GetJsonValue());
				}
				if (TrySelect(path.ToText(), "/bucketType"))
				{
					bucket.SetBucketType(base.GetJsonValue());
				}
				if (TrySelect(path.ToText(), "/bucketName"))
				{
					bucket.SetBucketName(base.GetJsonValue());
				}
				if (TrySelect(path.ToText(), "/revision"))
				{
					bucket.SetRevision(GetJsonLong());
				}
				buckets.Add(bucket);
				NotifyBucketChanged(bucket.GetBucketId(), bucket.GetBucketName(), bucket.GetBucketType(), bucket.GetRevision());
				if (withMetadata && TrySelect(path.ToText(), "/bucketInfo") && base.GetChildCount() > 0)
				{
					path.Set(GetCurrentPath());
					ParseFileMetadata(path.ToText(), bucket.GetBucketId(), "", keepMetadata ? fileMetadata : null);
				}
			}
		}
		private void ParseFiles() {
			SelectPath("/json/files");
			ByteBuffer2 path = new ByteBuffer2();
			int count = base.GetChildCount();
			for (int index = 1; index <= count; index++)
			{
				SelectChild("/json/files", index);
				path.Set(GetCurrentPath());
				FileInfo2 info = new FileInfo2();
				ParseFileInfo(path.ToText(), info);
				files.Add(info);
				NotifyFileChanged(info.GetFileId(), info.GetFileName(), info.GetBucketId(), info.GetContentLength(), info.GetContentType(), info.GetModifiedTime(), info.GetUploadTimestamp(), info.GetAction(), info.GetContentSha1());
				// File metadata is reported with the file's bucket and file ids, and only when
				// ListWithMetadata is on. It is never stored.
				bool skipMetadata = (!listWithMetadata || !TrySelect(path.ToText(), "/fileInfo") || base.GetChildCount() <= 0);
				if (!skipMetadata)
				{
					path.Set(GetCurrentPath());
					ParseFileMetadata(path.ToText(), info.GetBucketId(), info.GetFileId(), null);
				}
			}
		}
		/// <summary>
		/// Missing fields stay unset. JSON null is skipped for contentType, fileId, contentMd5, the
		/// modified time and contentSha1, and a contentSha1 of none in any letter case counts as
		/// absent.
		/// </summary>
		private void ParseFileInfo(string path, FileInfo2 info) {
			if (TrySelect(path, "/bucketId"))
			{
				info.SetBucketId(base.GetJsonValue());
			}
			if (TrySelect(path, "/contentType") && !IsJsonNull())
			{
				info.SetContentType(base.GetJsonValue());
			}
			if (TrySelect(path, "/uploadTimestamp"))
			{
				info.SetUploadTimestamp(GetJsonLong());
			}
			if (TrySelect(path, "/fileId") && !IsJsonNull())
			{
				info.SetFileId(base.GetJsonValue());
			}
			if (TrySelect(path, "/action"))
			{
				info.SetAction(base.GetJsonValue());
			}
			if (TrySelect(path, "/contentMd5") && !IsJsonNull())
			{
				info.SetContentMd5(base.GetJsonValue());
			}
			if (TrySelect(path, "/fileInfo/src_last_modified_millis") && !IsJsonNull())
			{
				info.SetModifiedTime(GetJsonLong());
			}
			if (TrySelect(path, "/fileName"))
			{
				info.SetFileName(base.GetJsonValue());
			}
			bool skipSha1 = !TrySelect(path, "/contentSha1") || IsJsonNull() || CompareIgnoreCase("none", base.GetJsonValue()) == 0;
			if (!skipSha1)
			{
				info.SetContentSha1(base.GetJsonValue());
			}
			if (TrySelect(path, "/contentLength"))
			{
				info.SetContentLength(GetJsonLong());
			}
		}
		/// <summary>
		/// Walks the object's children. Each name and value pair is added to target when one is
		/// given, and reported through NotifyPartInfo when ownerId is non-empty.
		/// </summary>
		private void ParseFileMetadata(string path, string ownerId, string fileId, ObjectList target) {
			bool notify = MeasureLength(ownerId) > 0;
			SelectPath(path);
			int count = base.GetChildCount();
			for (int index = 1; index <= count; index++)
			{
				SelectChild(path, index);
				if (target != null)
				{
					FileMetadata meta = new FileMetadata();
					meta.SetName(base.GetJsonName());
					meta.SetValue(base.GetJsonValue());
					target.Add(meta);
				}
				if (notify)
				{
					NotifyPartInfo(ownerId, fileId, base.GetJsonName(), base.GetJsonValue());
				}
			}
		}
		/// <summary>
		/// Appends one PartInfo per element without clearing parts (ListParts decides that) and
		/// notifies the listener per part when notify is set.
		/// </summary>
		private void ParseParts(bool notify, ObjectList parts) {
			SelectPath("/json/parts");
			ByteBuffer2 path = new ByteBuffer2();
			int count = base.GetChildCount();
			for (int index = 1; index <= count; index++)
			{
				SelectChild("/json/parts", index);
				path.Set(GetCurrentPath());
				PartInfo part = new PartInfo();
				if (TrySelect(path.ToText(), "/uploadTimestamp"))
				{
					part.SetUploadTimestamp(GetJsonLong());
				}
				if (TrySelect(path.ToText(), "/contentMd5") && !IsJsonNull())
				{
					part.SetContentMd5(base.GetJsonValue());
				}
				if (TrySelect(path.ToText(), "/partNumber"))
				{
					part.SetPartNumber(GetJsonInt());
				}
				if (TrySelect(path.ToText(), "/contentSha1"))
				{
					part.SetContentSha1(base.GetJsonValue());
				}
				if (TrySelect(path.ToText(), "/contentLength"))
				{
					part.SetContentLength(GetJsonLong());
				}
				parts.Add(part);
				if (notify)
				{
					NotifyPartUploaded(part.GetPartNumber(), part.GetContentMd5(), part.GetContentLength(), part.GetUploadTimestamp(), part.GetContentSha1());
				}
			}
		}
		/// <summary>
		/// Asks for an upload URL and its token, per bucket for whole files or per large-file id
		/// for parts. url first holds the endpoint and is then overwritten with the returned upload
		/// URL.
		/// </summary>
		private void GetUploadUrl(string id, bool forPart, ByteBuffer2 url, ByteBuffer2 token) {
			BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", url);
			AddParam(forPart ? "fileId" : "bucketId", id);
			SendRequest(url.ToText(), 1, "");
			SelectPath("/json/uploadUrl");
			url.Set(base.GetJsonValue());
			SelectPath("/json/authorizationToken");
			token.Set(base.GetJsonValue());
		}
		/// <summary>
		/// Runs a multipart upload that can resume. A stored largeFileId and partNumber, for
		/// example restored through ResumableUploadState, are reused; otherwise a new large file is
		/// started at part 1. Parts are sent only while fewer bytes were uploaded than dataLength.
		/// Then the file is finished and all progress state is cleared, so the next upload starts
		/// fresh.
		/// </summary>
		private string UploadLargeFile(string bucketId, string fileName, long dataLength) {
			ByteBuffer2 tempFile = new ByteBuffer2();
			bool tempCreated = false;
			string fileId;
			try
			{
				keepConnection = true;
				CloseConnection();
				if (!(largeFileId.Length() > 0))
				{
					largeFileId.Set(StartLargeFile(bucketId, fileName));
					partNumber = 1;
				}
				if (!(base.bytesUploaded >= dataLength))
				{
					// Staging is skipped when there is neither a data length nor a stream, or when
					// ShouldUseTempFile declines.
					bool skipTempFile = (dataLength <= 0L && uploadStream == null || !ShouldUseTempFile());
					if (!skipTempFile)
					{
						CreateTempFileName(tempFile);
						WriteTempFile(tempFile.ToText(), true, dataBuffer, uploadStream);
						tempCreated = true;
						// When the data is staged, the temp file's size replaces the measured
						// length.
						dataLength = GetFileLength(tempFile.ToText());
					}
					// A part URL and token are fetched only when either is missing, so ones
					// restored from resume state are reused.
					if (!(partUploadUrl.Length() != 0 && partUploadToken.Length() != 0))
					{
						GetUploadUrl(largeFileId.ToText(), true, partUploadUrl, partUploadToken);
					}
					UploadParts(dataLength, dataBuffer, tempFile.ToText());
				}
				FinishLargeFile(largeFileId.ToText());
				// The id is kept before largeFileId is cleared so it can still be returned.
				base.buffer.Set(largeFileId.ToText());
				base.bytesUploaded = 0L;
				partNumber = 0;
				partUploadUrl.Clear();
				partUploadToken.Clear();
				largeFileId.Clear();
				fileId = base.buffer.ToText();
			}
			finally
			{
				keepConnection = false;
				if (tempCreated)
				{
					DeleteTempFile(tempFile.ToText());
				}
				ClearState();
			}
			return fileId;
		}
		/// <summary>
		/// Sends the whole body in one request with its length and an X-Bz-Content-Sha1 header. The
		/// body comes from a temp file when one was made, otherwise from dataBuffer's bytes.
		/// </summary>
		private void UploadContent(string url, string token, bool useTempFile) {
			PrepareUpload();
			ByteBuffer2 tempFile = new ByteBuffer2();
			bool tempCreated = false;
			long dataLength = GetDataLength(dataBuffer);
			bool skipTempFile = !useTempFile || dataLength <= 0L && uploadStream == null || !ShouldUseTempFile();
			if (!skipTempFile)
			{
				CreateTempFileName(tempFile);
				WriteTempFile(tempFile.ToText(), true, dataBuffer, uploadStream);
				tempCreated = true;
				dataLength = GetFileLength(tempFile.ToText());
			}
			try
			{
				SetContentLength(dataLength);
				ComputeSha1(tempFile.ToText(), null, base.buffer);
				SetHeader("X-Bz-Content-Sha1", base.buffer.ToText());
				base.SetAuthorization(token);
				// When no temp file was created its name is empty, which selects the in-memory
				// SendBody path.
				if (IsNoFile(tempFile.ToText()))
				{
					SendBody(url, 2, dataBuffer.GetBytes(), dataBuffer.Length(), true);
				}
				else
				{
					SendRequest(url, 2, "");
				}
			}
			finally
			{
				// EndUpload and temp file deletion run even when the send throws.
				EndUpload();
				if (tempCreated)
				{
					DeleteTempFile(tempFile.ToText());
				}
			}
		}
		/// <summary>
		/// Uploads one part with its SHA1. If the send fails with code 702, which ParseError raises
		/// for bad or expired upload tokens and for busy or unavailable responses, a new part URL
		/// and token are fetched once and the same data is resent. Any other error, or a second
		/// failure, propagates.
		/// </summary>
		protected internal override void UploadPart(BufferWriter data, long offset) {
			ByteBuffer2 sha1 = new ByteBuffer2();
			try
			{
				try
				{
					ComputeSha1("", data, sha1);
					SendPart(data, sha1.ToText());
				}
				catch(PgpException ex)
				{
					if (ex.GetCode() == 702)
					{
						// With retryingPart set, ClearState clears only the request headers and
						// extra parameters instead of calling the base ClearState. The finally
						// resets the flag.
						retryingPart = true;
						ClearState();
						GetUploadUrl(largeFileId.ToText(), true, partUploadUrl, partUploadToken);
						SendPart(data, sha1.ToText());
					}
					else
					{
						throw;
					}
				}
			}
			finally
			{
				retryingPart = false;
				ClearState();
			}
		}
		private void SendPart(BufferWriter data, string sha1) {
			// requestKind 3 makes ParseError drop the part URL and token on an auth failure.
			requestKind = 3;
			base.SetAuthorization(partUploadToken.ToText());
			SetIntHeader("X-Bz-Part-Number", partNumber);
			SetHeader("X-Bz-Content-Sha1", sha1);
			SendBody(partUploadUrl.ToText(), 2, data.GetBytes(), data.Length(), true);
			// bytesUploaded and partNumber advance only after SendBody returns, so a failed send
			// leaves both unchanged for the retry.
			base.bytesUploaded += data.Length();
			partNumber++;
		}
		/// <summary>
		/// Extra parameters are queued first. Any query already in url is then cut off and its
		/// name=value pairs are queued, and finally every entry in urlParams is appended
		/// URL-encoded.
		/// </summary>
		private void BuildRequestUrl(string url, ByteBuffer2 target) {
			target.Set(url);
			target.Normalize();
			for (int index = 0; index < extraParams.Count; index++)
			{
				HeaderPair param = (HeaderPair) extraParams[index];
				AddParam(param.GetName(), param.GetValue());
			}
			int queryStart = target.IndexOf('?');
			if (queryStart > -1)
			{
				StringList pairs = new StringList();
				SplitText(target.Substring(queryStart + 1), "&", pairs);
				target.KeepRange(0, queryStart);
				ByteBuffer2 name = new ByteBuffer2();
				ByteBuffer2 value = new ByteBuffer2();
				for (int index = 0; index < pairs.Count(); index++)
				{
					name.Set(pairs.GetItem(index));
					int equalsAt = name.IndexOf('=');
					// A pair with no '=' or ending in '=' is queued whole as the name with an
					// empty value, so y stays y and x= stays x=. A pair starting with '=' and
					// followed by a value, such as =5, is dropped.
					if (equalsAt >= 0 && equalsAt < name.Length() - 1)
					{
						if (equalsAt <= 0)
						{
							continue;
						}
						value.Set(name.Substring(equalsAt + 1));
						name.KeepRange(0, equalsAt);
					}
					else
					{
						value.Clear();
					}
					AddParam(name.ToText(), value.ToText());
				}
			}
			for (int index = 0; index < urlParams.Count; index++)
			{
				HeaderPair param = (HeaderPair) urlParams[index];
				// The first appended pair gets '?' and the rest '&'. The original query was
				// already cut off, so only one '?' appears.
				target.AppendChar(index > 0 ? '&' : '?');
				target.AppendUrlEncoded(param.GetName());
				target.AppendChar('=');
				target.AppendUrlEncoded(param.GetValue());
			}
		}
		/// <summary>
		/// Splits otherHeaders on CR LF into name and value entries added to requestHeaders. A line
		/// without a colon is folded into the previous header's value, joined by a space, and is
		/// dropped when no header precedes it.
		/// </summary>
		protected internal void ParseResponseHeaders() {
			ByteBuffer2 line = new ByteBuffer2();
			StringTokenizer tokenizer = new StringTokenizer();
			HeaderLine header = null;
			tokenizer.Restart(otherHeaders.ToText(), "\r\n");
			tokenizer.SetSkipDelimiters(true);
			while (tokenizer.HasMoreTokens())
			{
				line.Set(tokenizer.NextToken());
				int colon = line.IndexOf(':');
				if (colon >= 0)
				{
					header = new HeaderLine();
					header.SetName(line.ToText(), colon);
					line.KeepFrom(colon + 1);
					line.Trim();
					header.SetValue(line.ToText());
					requestHeaders.Add(header);
				}
				else if (header != null)
				{
					line.Trim();
					header.AppendValue(" ");
					header.AppendValue(line.ToText());
				}
			}
		}
		/// <summary>
		/// Writes requestHeaders back as name: value lines ending in CR LF and hands the text to
		/// the base as its other headers.
		/// </summary>
		private void BuildHeaderText() {
			ByteBuffer2 text = new ByteBuffer2();
			for (int index = 0; index < requestHeaders.Count; index++)
			{
				HeaderPair header = (HeaderPair) requestHeaders[index];
				text.Append(header.GetName());
				text.Append(": ");
				text.Append(header.GetValue());
				text.Append("\r\n");
			}
			base.SetOtherHeaders(text.ToText());
		}
		/// <summary>
		/// A negative length means the whole array. Only kind-0 requests get the account token as
		/// Authorization; the other kinds set their own token beforehand. The finally closes the
		/// connection unless keepConnection is set, and it always ends the request and calls
		/// ClearState.
		/// </summary>
		protected internal override void SendBody(string url, int method, byte[] body, int length, bool readResponse) {
			ByteBuffer2 fullUrl;
			if (length < 0)
			{
				length = body.Length;
			}
			fullUrl = new ByteBuffer2();
			try
			{
				if (requestKind == 0)
				{
					SetAuthorization(authorizationToken.ToText());
				}
				BuildRequestUrl(url, fullUrl);
				ParseResponseHeaders();
				BuildHeaderText();
				SetRequestUrl(fullUrl.ToText());
				SetRequestBody(body, 0, length);
				ReceiveResponse(method, readResponse);
			}
			finally
			{
				if (!keepConnection)
				{
					CloseConnection();
				}
				EndRequest();
				ClearState();
			}
		}
		/// <summary>
		/// Resets requestKind to 0 and blanks the user, password, authorization, content type,
		/// other headers and extra text on the base. During a part retry only the request headers
		/// and extra parameters are cleared instead of the full base state.
		/// </summary>
		protected internal override void ClearState() {
			requestKind = 0;
			if (retryingPart)
			{
				requestHeaders.Clear();
				extraParams.Clear();
			}
			else
			{
				base.ClearState();
			}
			base.SetUser("");
			base.SetPassword("");
			base.SetAuthorization("");
			base.SetContentType("");
			base.SetOtherHeaders("");
			base.SetExtraText("");
		}
		/// <summary>
		/// Builds a message from the JSON error body's code and optional message, or a fixed text
		/// when the body does not parse. It then throws with a code chosen by substring match: auth
		/// token errors give 700, 701 or 702 depending on requestKind, service_unavailable or busy
		/// give 702, unauthorized or unsupported give 603, and anything else gives 600.
		/// </summary>
		protected internal override void ParseError(ByteBuffer2 response) {
			ByteBuffer2 message = new ByteBuffer2();
			ResetParser();
			int code;
			object[] args;
			try
			{
				jsonParser.Load(response.ToText());
				jsonParser.Parse();
				jsonParser.SelectPath("/json/code");
				args = new object[1];
				args[0] = base.GetJsonValue();
				message.Format("Server Error [%s]", args);
				if (base.PathExists("/json/message") && !IsJsonNull())
				{
					args = new object[1];
					args[0] = base.GetJsonValue();
					message.AppendFormat(": %s", args);
				}
			}
			catch(Exception)
			{
				message.Set("Unable to parse the response error from the received data.");
			}
			// Matching runs on the formatted text, so the words may come from either the code or
			// the message part.
			if (message.Contains("bad_auth_token") || message.Contains("expired_auth_token"))
			{
				code = 700;
				switch (requestKind)
				{
					case 0:
						// Dropping the account token makes EnsureAuthorized authorize again on the
						// next call.
						authorizationToken.Clear();
						break;
					case 1:
						code = 701;
						break;
					case 2:
						code = 702;
						break;
					case 3:
						// Dropping the part URL and token makes the later GetUploadUrl call in
						// UploadPart's 702 retry supply fresh ones.
						partUploadToken.Clear();
						partUploadUrl.Clear();
						code = 702;
						break;
				}
				throw new PgpException(code, message.ToText());
			}
			if (message.Contains("service_unavailable") || message.Contains("busy"))
			{
				throw new PgpException(702, message.ToText());
			}
			if (message.Contains("unauthorized") || message.Contains("unsupported"))
			{
				throw new PgpException(603, message.ToText());
			}
			throw new PgpException(600, message.ToText());
		}
		/// <summary>
		/// These forwarders do nothing when the owner passed to the constructor does not implement
		/// IB2Listener.
		/// </summary>
		public void NotifyFileInfo(string fileId, string fileName, string bucketId, string contentType, string action, long contentLength) {
			if (listener != null)
			{
				listener.NotifyFileInfo(fileId, fileName, bucketId, contentType, action, contentLength);
			}
		}
		public void NotifyBucketChanged(string bucketId, string bucketName, string bucketType, long revision) {
			if (listener != null)
			{
				listener.NotifyBucketChanged(bucketId, bucketName, bucketType, revision);
			}
		}
		public void NotifyFileChanged(string fileId, string fileName, string bucketId, long contentLength, string contentType, long modifiedTime, long uploadTimestamp, string action, string contentSha1) {
			if (listener != null)
			{
				listener.NotifyFileChanged(fileId, fileName, bucketId, contentLength, contentType, modifiedTime, uploadTimestamp, action, contentSha1);
			}
		}
		public override void NotifyPartCounts(int completed, int total, bool[] states) {
			if (listener != null)
			{
				listener.NotifyPartCounts(completed, total, states);
			}
		}
		public void NotifyPartInfo(string ownerId, string fileId, string name, string value) {
			if (listener != null)
			{
				listener.NotifyPartInfo(ownerId, fileId, name, value);
			}
		}
		public void NotifyPartUploaded(int partNumber, string contentMd5, long contentLength, long uploadTimestamp, string contentSha1) {
			if (listener != null)
			{
				listener.NotifyPartUploaded(partNumber, contentMd5, contentLength, uploadTimestamp, contentSha1);
			}
		}
		/// <summary>
		/// Identity, restrictions and part sizes from the last authorization.
		/// </summary>
		private AccountInfo account = new AccountInfo();
		private int maxAppKeyResults;
		private int maxPartResults;
		private int maxResults;
		private bool sendMetadataOnCopy;
		/// <summary>
		/// -1 disables switching large uploads to multipart.
		/// </summary>
		protected internal long simpleUploadLimit;
		/// <summary>
		/// Next part number to send; 0 means no multipart upload is in progress.
		/// </summary>
		private int partNumber;
		/// <summary>
		/// 0 account token, 1 download token, 2 upload token, 3 part token, -1 authorization
		/// request. It selects the Authorization header in SendBody and the exception code in
		/// ParseError.
		/// </summary>
		private int requestKind;
		private ObjectList keyList = new ObjectList();
		private ObjectList buckets = new ObjectList();
		private ObjectList files = new ObjectList();
		private ObjectList fileMetadata = new ObjectList();
		private ByteBuffer2 apiUrl = new ByteBuffer2();
		private ByteBuffer2 extraText = new ByteBuffer2();
		private ByteBuffer2 applicationKey = new ByteBuffer2();
		private ByteBuffer2 applicationKeyId = new ByteBuffer2();
		private ByteBuffer2 clientModifiedTime = new ByteBuffer2();
		private ByteBuffer2 contentType = new ByteBuffer2();
		private ByteBuffer2 delimiter = new ByteBuffer2();
		/// <summary>
		/// Set when a non-empty key or key id is replaced with a different value; it lets
		/// ParseAuthorization overwrite a fragment size set earlier.
		/// </summary>
		private bool credentialsChanged;
		private ByteBuffer2 downloadAuthToken = new ByteBuffer2();
		private ByteBuffer2 downloadUrl = new ByteBuffer2();
		private BufferWriter dataBuffer = new BufferWriter();
		/// <summary>
		/// True only while UploadPart retries a part, narrowing what ClearState clears.
		/// </summary>
		private bool retryingPart;
		/// <summary>
		/// Continuation marker for name and unfinished-file listings, and also a user-settable
		/// starting point.
		/// </summary>
		private ByteBuffer2 startFileName = new ByteBuffer2();
		private ByteBuffer2 ifRevision = new ByteBuffer2();
		private ObjectList partList = new ObjectList();
		private ByteBuffer2 extraText2 = new ByteBuffer2();
		private ObjectList extraParams = new ObjectList();
		private ByteBuffer2 namePrefix = new ByteBuffer2();
		private bool listWithMetadata;
		private ByteBuffer2 otherHeaders = new ByteBuffer2();
		/// <summary>
		/// Continuation for version listings: the next file name, optionally followed by the
		/// separator and the next file id.
		/// </summary>
		private ByteBuffer2 nextFileMarker = new ByteBuffer2();
		private ByteBuffer2 partUploadToken = new ByteBuffer2();
		/// <summary>
		/// Id of the multipart upload in progress; cleared once the upload finishes.
		/// </summary>
		private ByteBuffer2 largeFileId = new ByteBuffer2();
		private ByteBuffer2 partUploadUrl = new ByteBuffer2();
		private IB2Listener listener = null;
		/// <summary>
		/// -1 until the first listing; a listing of a different kind never continues the previous
		/// one.
		/// </summary>
		private int lastListKind;
		/// <summary>
		/// Empty means not authorized.
		/// </summary>
		private ByteBuffer2 authorizationToken = new ByteBuffer2();

		public B2Client(object owner, object context) : base(owner, context)
		{
			// The owner becomes the listener only if it implements IB2Listener; otherwise
			// notifications are dropped.
			if (owner is IB2Listener)
			{
				listener = (IB2Listener) owner;
			}
			Initialize();
		}

		/// <summary>
		/// Restores every default: -1 for the fragment size, result limits and simple upload limit,
		/// empty text, no results and no upload in progress. Called by the constructor and by
		/// Reset.
		/// </summary>
		private void Initialize() {
			credentialsChanged = false;
			requestKind = 0;
			base.fragmentSize = -1;
			lastListKind = -1;
			listWithMetadata = false;
			maxAppKeyResults = -1;
			maxPartResults = -1;
			maxResults = -1;
			partNumber = 0;
			defaultsApplied = true;
			sendMetadataOnCopy = false;
			simpleUploadLimit = -1L;
			retryingPart = false;
			account.Reset();
			apiUrl.Clear();
			extraText.Clear();
			keyList.Clear();
			applicationKey.Clear();
			applicationKeyId.Clear();
			authorizationToken.Clear();
			partUploadToken.Clear();
			largeFileId.Clear();
			partUploadUrl.Clear();
			buckets.Clear();
			clientModifiedTime.Clear();
			contentType.Clear();
			delimiter.Clear();
			downloadAuthToken.Clear();
			downloadUrl.Clear();
			dataBuffer.Reset();
			startFileName.Clear();
			files.Clear();
			ifRevision.Clear();
			fileMetadata.Clear();
			extraText2.Clear();
			partList.Clear();
			namePrefix.Clear();
			extraParams.Clear();
			otherHeaders.Clear();
			nextFileMarker.Clear();
		}

		/// <summary>
		/// Flags a credential change only when a non-empty key is replaced by a different value;
		/// setting the first key does not count.
		/// </summary>
		public void SetApplicationKey(string value) {
			bool unchanged = applicationKey.Length() <= 0 || applicationKey.EqualsText(value);
			if (!unchanged)
			{
				credentialsChanged = true;
			}
			applicationKey.Set(value);
		}

		/// <summary>
		/// Same rule as SetApplicationKey, for the key id.
		/// </summary>
		public void SetApplicationKeyId(string value) {
			bool unchanged = applicationKeyId.Length() <= 0 || applicationKeyId.EqualsText(value);
			if (!unchanged)
			{
				credentialsChanged = true;
			}
			applicationKeyId.Set(value);
		}

		public ObjectList GetBucketResults() {
			return buckets;
		}

		public void SetDelimiter(string value) {
			delimiter.Set(value);
		}

		public string GetStartFileName() {
			return startFileName.ToText();
		}

		public void SetStartFileName(string value) {
			startFileName.Set(value);
		}

		public ObjectList GetFileResults() {
			return files;
		}

		public override int GetFragmentSize() {
			return base.fragmentSize;
		}

		/// <summary>
		/// Accepts 5242880 through int.MaxValue. The -1 state can only come from Initialize, and it
		/// lets the next authorization derive the size.
		/// </summary>
		public override void SetFragmentSize(int size) {
			bool valid = (size >= 5242880 && size <= 2147483647);
			if (!valid)
			{
				throw new PgpException(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
			}
			base.fragmentSize = size;
		}

		private int GetMaxAppKeyResults() {
			return maxAppKeyResults;
		}

		private void SetMaxAppKeyResults(int value) {
			// -1 means unset; any other value must lie from 1 to 10000.
			bool valid = (value == -1 || (value >= 1 && value <= 10000));
			if (!valid)
			{
				throw new PgpException(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
			}
			maxAppKeyResults = value;
		}

		private int GetMaxPartResults() {
			return maxPartResults;
		}

		private void SetMaxPartResults(int value) {
			// -1 means unset; any other value must lie from 1 to 1000.
			bool valid = (value == -1 || (value >= 1 && value <= 1000));
			if (!valid)
			{
				throw new PgpException(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
			}
			maxPartResults = value;
		}

		private int GetMaxResults() {
			return maxResults;
		}

		private void SetMaxResults(int value) {
			// -1 means unset and omits maxFileCount from listings; any other value must lie from 1
			// to 10000.
			bool valid = (value == -1 || (value >= 1 && value <= 10000));
			if (!valid)
			{
				throw new PgpException(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
			}
			maxResults = value;
		}

		public string GetNamePrefix() {
			return namePrefix.ToText();
		}

		public void SetNamePrefix(string value) {
			namePrefix.Set(value);
		}

		/// <summary>
		/// Serializes multipart progress as largeFileId and partNumber joined by the separator,
		/// plus the part URL and token when both are set, giving 2 or 4 fields. It is empty when no
		/// upload is in progress. For example, id ABC at part 3 with no URL gives
		/// ABC&lt;#[|]#&gt;3.
		/// </summary>
		public string GetResumableUploadState() {
			string state;
			bool hasState = !(partNumber <= 0 || largeFileId.Length() == 0);
			if (!hasState)
			{
				state = "";
			}
			else
			{
				base.buffer.SetFrom(largeFileId);
				base.buffer.Append("<#[|]#>");
				base.buffer.AppendInt(partNumber);
				bool skipUrl = partUploadUrl.Length() <= 0 || !(partUploadToken.Length() > 0);
				if (!skipUrl)
				{
					base.buffer.Append("<#[|]#>");
					base.buffer.Append(partUploadUrl.ToText());
					base.buffer.Append("<#[|]#>");
					base.buffer.Append(partUploadToken.ToText());
				}
				state = base.buffer.ToText();
			}
			return state;
		}

		/// <summary>
		/// Accepts only 2 or 4 fields with a positive part number. With 2 fields, the part URL and
		/// token already held are left as they are.
		/// </summary>
		public void SetResumableUploadState(string value) {
			StringList parts = new StringList();
			SplitText(value, "<#[|]#>", parts);
			bool valid = parts.Count() == 2 || parts.Count() == 4;
			if (!valid)
			{
				throw new PgpException(202, "Invalid ResumableUploadState value.");
			}
			largeFileId.Set(parts.GetItem(0));
			partNumber = parts.GetInt(1);
			if (partNumber <= 0)
			{
				throw new PgpException(202, "Invalid ResumableUploadState value.");
			}
			if (parts.Count() == 4)
			{
				partUploadUrl.Set(parts.GetItem(2));
				partUploadToken.Set(parts.GetItem(3));
			}
		}

		public long GetSimpleUploadLimit() {
			return simpleUploadLimit;
		}

		/// <summary>
		/// Values below -1 are rejected. A limit of 0 sends any non-empty upload through the
		/// multipart path.
		/// </summary>
		public void SetSimpleUploadLimit(long value) {
			if (value < -1L)
			{
				throw new PgpException(202, "Invalid SimpleUploadLimit value.");
			}
			simpleUploadLimit = value;
		}

		public string GetAuthorizationToken() {
			return nextFileMarker.ToText();
		}

		/// <summary>
		/// Resets the base, then restores this class's defaults, which also empties the account
		/// token so the next call authorizes again.
		/// </summary>
		public override void Reset() {
			base.Reset();
			Initialize();
		}
	}
}
