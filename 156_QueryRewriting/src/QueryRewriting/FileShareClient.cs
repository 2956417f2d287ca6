/*
 * Client for a storage file service. It keeps account, share and request settings in fields and
 * turns each public operation into a URL plus query entries and headers, then hands them to
 * SendMessage or DispatchMessage. Share-level calls pick one of two targets through UsesTokenAuth:
 * the account's file endpoint built by BuildFileUri, or the management.azure.com resource path
 * built by BuildManagementUri with a JSON body. The SendRequest override finishes every request:
 * it composes the final URL, adds headers, picks explicit, OAuth or shared-key authorization, and
 * resets per-request state in a finally block. Results come back through header lookups and XML or
 * JSON navigation into the entries, ranges, shareList, metadata and copy fields, and listed items
 * are also forwarded to an owner that implements IEventWriter.
 */
using System;

namespace QueryRewriting {
	/// <summary>
	/// Implements IEventWriter itself, so progress counters, listed entries and share summaries
	/// pass through this class before they reach the owner's writer, when the owner has one.
	/// </summary>
	internal class FileShareClient : CloudRequestBase, IEventWriter, IBoxRequestHandler, IStreamWriter2 {

		/// <summary>
		/// Zero means no quota is sent: CreateShare adds the quota header only when this is above
		/// zero, and BuildSharePropertiesJson writes shareQuota under the same test.
		/// </summary>
		private int createShareQuota;
		private bool deleteShareSnapshots;
		/// <summary>
		/// -1 means unset. ListDirectory and ListShares send maxresults or maxpagesize only when
		/// this is above zero, and SetMaxResults enforces the allowed range.
		/// </summary>
		private int maxResults;
		private bool sendMetadata;
		/// <summary>
		/// Read only by CopyFile. The create and metadata calls test sendMetadata instead, so each
		/// flag governs its own group of operations.
		/// </summary>
		private bool sendMetadataOnCopy;
		private bool useHttps;
		private OAuthAuthenticator oauth;
		/// <summary>
		/// Reused to build JSON request bodies in token mode; BuildSharePropertiesJson calls TO()
		/// on it before each body.
		/// </summary>
		private JsonDocument requestJson;
		/// <summary>
		/// Reused to parse JSON responses from the management endpoint, in GetShareStats and
		/// ParseShareListJson.
		/// </summary>
		private JsonDocument responseJson;
		private AccountSigner signer;
		/// <summary>
		/// Flows both ways. AddMetadata queues entries for outgoing headers or JSON, while
		/// ReadMetadataHeaders and ParseShareJson clear the list and refill it from responses, so a
		/// properties or stats call replaces anything queued for the next write.
		/// </summary>
		private ObjectList2 metadata = new ObjectList2();
		private ObjectList2 queryParams = new ObjectList2();
		/// <summary>
		/// Filled by ListFileRanges with one PageRange per range element; it is cleared only after
		/// the request returns.
		/// </summary>
		private ObjectList2 ranges = new ObjectList2();
		/// <summary>
		/// Holds FileInfoEntry results: a single entry after GetResourceProperties, or a listing
		/// page from ParseDirectoryListing, which may append across pages.
		/// </summary>
		private ObjectList2 entries = new ObjectList2();
		/// <summary>
		/// Holds ShareInfo results from ListShares and GetShareStats, and GetStatsList returns this
		/// same list.
		/// </summary>
		private ObjectList2 shareList = new ObjectList2();

		private TextBuilder2 accessKey = new TextBuilder2();
		private TextBuilder2 accountName = new TextBuilder2();
		private TextBuilder2 subscriptionId = new TextBuilder2();
		private TextBuilder2 resourceGroupName = new TextBuilder2();
		/// <summary>
		/// The four copy fields are written by ReadCopyHeaders after CopyFile and after file
		/// property reads, and ApplyOption returns them as read-only options.
		/// </summary>
		private TextBuilder2 copyId = new TextBuilder2();
		private TextBuilder2 copyProgress = new TextBuilder2();
		private TextBuilder2 copyStatus = new TextBuilder2();
		private TextBuilder2 copyStatusDesc = new TextBuilder2();
		private TextBuilder2 endpointSuffix = new TextBuilder2();
		private TextBuilder2 listPrefix = new TextBuilder2();
		/// <summary>
		/// Shared byte buffer: DownloadFile fills it, while WriteAt and UploadFile take upload data
		/// from it when no fragment is passed.
		/// </summary>
		private ByteBuffer3 content = new ByteBuffer3();
		/// <summary>
		/// Paging marker for ListDirectory. It is sent as the marker query value, then replaced
		/// from NextMarker or cleared after parsing.
		/// </summary>
		private TextBuilder2 continuationMarker = new TextBuilder2();
		private TextBuilder2 shareName = new TextBuilder2();
		private TextBuilder2 sharedAccessSignature = new TextBuilder2();
		/// <summary>
		/// Paging marker for ListShares. In file-endpoint mode it holds NextMarker; in token mode
		/// ParseShareListJson stores the nextLink value here, and the next call uses it as the
		/// whole request URL.
		/// </summary>
		private TextBuilder2 listMarker = new TextBuilder2();
		/// <summary>
		/// Although its accessors are named Get/SetResponseHeaders, AddRequestHeaders parses this
		/// text as CRLF-separated request header lines for every request.
		/// </summary>
		private TextBuilder2 otherHeaders = new TextBuilder2();
		/// <summary>
		/// Exposed through Get/SetRequestHeaders. When it is set, SetAuthorization sends it as the
		/// authorization value, and UsesTokenAuth returns true.
		/// </summary>
		private TextBuilder2 authorization = new TextBuilder2();
		private TextBuilder2 oauthProfile = new TextBuilder2();
		private TextBuilder2 tenantId = new TextBuilder2();
		private IEventWriter eventWriter = null;
		/// <summary>
		/// Target URL for fragment uploads. UploadFile computes it, and OnFragmentReceived reads it
		/// for each fragment.
		/// </summary>
		private TextBuilder2 uploadPath = new TextBuilder2();

		/// <summary>
		/// The owner is kept as eventWriter only when it implements IEventWriter; otherwise the
		/// forwarding methods at the end of the class do nothing. Initialize runs last because it
		/// resets signer and oauth, which must exist first.
		/// </summary>
		public FileShareClient(object owner, object config) : base(owner, config) {
			bool b = owner is IEventWriter;
			if (b) {
				eventWriter = (IEventWriter)owner;
			}

			signer = new AccountSigner(config);
			oauth = new OAuthAuthenticator(null, config, this);
			oauth.c("", "", "");
			requestJson = new JsonDocument(owner, config);
			responseJson = new JsonDocument(owner, config);

			Initialize();
		}

		/// <summary>
		/// Shared by construction and Restart to bring every setting back to its default. OAuth
		/// data is cleared again here only when OAuthResetData is set, so a restart can keep an
		/// obtained token.
		/// </summary>
		private void Initialize() {
			createShareQuota = 0;
			deleteShareSnapshots = false;
			// 4194304 bytes is 4 MiB per upload fragment. A write to the FragmentSize option is
			// accepted by ApplyOption without changing this value.
			FragmentSize = 4194304;
			maxResults = -1;
			sendMetadata = false;
			sendMetadataOnCopy = false;
			useHttps = true;

			accessKey.c();
			accountName.c();
			signer.I();
			copyId.c();
			copyProgress.c();
			copyStatus.c();
			copyStatusDesc.c();
			endpointSuffix.V(".core.windows.net");

			metadata.Clear();
			listPrefix.c();
			queryParams.Clear();
			ranges.Clear();
			entries.Clear();
			content.Y();

			continuationMarker.c();
			shareName.c();
			sharedAccessSignature.c();
			shareList.Clear();
			listMarker.c();
			uploadPath.c();
			authorization.c();
			otherHeaders.c();
			subscriptionId.c();
			resourceGroupName.c();
			oauthProfile.V("files");
			tenantId.c();

			if (OAuthResetData) {
				oauth.c("", "", "");
			}
		}

		public string GetAccessKey() {
			string b = accessKey.b();
			return b;
		}

		public void SetAccessKey(string value) {
			accessKey.V(value);
		}

		public string GetAccountName() {
			string b = accountName.b();
			return b;
		}

		public void SetAccountName(string value) {
			accountName.V(value);
		}

		public string GetEndpointSuffix() {
			string b = endpointSuffix.b();
			return b;
		}

		/// <summary>
		/// A value that comes out empty after m() restores the default suffix. Otherwise, when the
		/// '/' test on yc matches, the stored suffix is shortened by one character, because
		/// BuildFileUri appends its own '/' right after the suffix.
		/// </summary>
		public void SetEndpointSuffix(string value) {
			endpointSuffix.V(value);
			endpointSuffix.m();
			bool b = !(endpointSuffix.S() == 0);
			if (!b) {
				endpointSuffix.V(".core.windows.net");
			} else {
				b = !endpointSuffix.yc("/");
				if (!b) {
					endpointSuffix.X(0, endpointSuffix.S() - 1);
				}
			}
		}

		private int GetMaxResults() {
			int b = maxResults;
			return b;
		}

		private void SetMaxResults(int value) {
			// Examples: -1, 1 and 5000 are accepted; 0, -2 and 5001 throw error 202.
			bool b = (value == -1 || value >= 1) && !(value > 5000);
			if (!b) {
				throw new PgpException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
			}

			maxResults = value;
		}

		public ObjectList2 GetMetadata() {
			ObjectList2 b = metadata;
			return b;
		}

		public string GetResponseHeaders() {
			string b = otherHeaders.b();
			return b;
		}

		public void SetResponseHeaders(string value) {
			otherHeaders.V(value);
		}

		public string GetListPrefix() {
			string b = listPrefix.b();
			return b;
		}

		public void SetListPrefix(string value) {
			listPrefix.V(value);
		}

		public ObjectList2 GetQueryParams() {
			ObjectList2 b = queryParams;
			return b;
		}

		public override string GetRange() {
			string b = RangeHeader.b();
			return b;
		}

		public override void SetRange(string value) {
			RangeHeader.V(value);
		}

		public ObjectList2 GetRangeList() {
			ObjectList2 b = ranges;
			return b;
		}

		public byte[] GetContent() {
			byte[] b = content.c();
			return b;
		}

		public void SetContent(byte[] value) {
			content.b(value);
		}

		public string GetContinuationMarker() {
			string b = continuationMarker.b();
			return b;
		}

		public void SetContinuationMarker(string value) {
			continuationMarker.V(value);
		}

		public ObjectList2 GetEntries() {
			ObjectList2 b = entries;
			return b;
		}

		public string GetShareName() {
			string b = shareName.b();
			return b;
		}

		/// <summary>
		/// CheckShare only tests that this value is non-empty, so any value left after the '/'
		/// replacement and q() counts as a share.
		/// </summary>
		public void SetShareName(string value) {
			shareName.V(value);
			shareName.A("/", "");
			shareName.q();
		}

		public string GetSharedAccessSignature() {
			string b = sharedAccessSignature.b();
			return b;
		}

		public string GetListMarker() {
			string b = listMarker.b();
			return b;
		}

		public void SetListMarker(string value) {
			listMarker.V(value);
		}

		public ObjectList2 GetStatsList() {
			ObjectList2 b = shareList;
			return b;
		}

		public bool IsUseHttps() {
			bool b = useHttps;
			return b;
		}

		public void SetUseHttps(bool value) {
			useHttps = value;
		}

		public HttpSettings GetOAuthToken() {
			HttpSettings b = oauth.t();
			return b;
		}

		public string GetRequestHeaders() {
			string b = authorization.b();
			return b;
		}

		public void SetRequestHeaders(string value) {
			authorization.V(value);
		}

		/// <summary>
		/// Only values matching "files" or "shares" are accepted. The same oauth.t() slots that
		/// ApplyOAuthSettings reads back (A, X, O, along with one more) are blanked, so scope and
		/// URLs are derived again for the new profile.
		/// </summary>
		private void SetOAuthProfile(string value) {
			TextBuilder2 profile = new TextBuilder2();
			profile.V(value);
			bool b = profile.yR("files") || profile.yR("shares");
			if (!b) {
				throw new PgpException(202, "Valid values for OAuthProfile.");
			}

			oauthProfile.V(value);
			oauth.t().D("");
			oauth.t().J("");
			oauth.t().I("");
			oauth.t().A("");
		}

		public override void Restart() {
			base.Restart();
			Initialize();
		}

		/// <summary>
		/// Each option is read when option.k() is true and written otherwise. Names not handled
		/// here go next to oauth, and only then to LogLevel, Range and the base class, so an option
		/// that oauth.b claims never reaches those later branches.
		/// </summary>
		protected internal override string ApplyOption(ConfigReader option) {
			// APIVersion is read-only and matches the x-ms-version and sv values used elsewhere.
			if (option.U("APIVersion") && option.k()) {
				return "2022-11-02";
			}

			if (option.U("CopyId") && option.k()) {
				return copyId.b();
			}

			if (option.U("CopyProgress") && option.k()) {
				return copyProgress.b();
			}

			if (option.U("CopyStatus") && option.k()) {
				return copyStatus.b();
			}

			if (option.U("CopyStatusDesc") && option.k()) {
				return copyStatusDesc.b();
			}

			if (option.U("CreateShareQuota")) {
				if (option.k()) {
					return createShareQuota.ToString();
				}

				createShareQuota = option.l();
				return "";
			}

			if (option.U("DeleteShareSnapshots")) {
				if (option.k()) {
					return deleteShareSnapshots ? "True" : "False";
				}

				deleteShareSnapshots = option.X();
				return "";
			}

			if (option.U("Endpoint")) {
				if (option.k()) {
					return GetEndpointSuffix();
				}

				SetEndpointSuffix(option.J());
				return "";
			}

			if (option.U("FragmentSize") && !option.k()) {
				return "";
			}

			if (option.U("LastStringToSign") && option.k()) {
				return signer.b();
			}

			if (option.U("MaxResults")) {
				if (option.k()) {
					return GetMaxResults().ToString();
				}

				SetMaxResults(option.l());
				return "";
			}

			if (option.U("SendMetadata")) {
				if (option.k()) {
					return sendMetadata ? "True" : "False";
				}

				sendMetadata = option.X();
				return "";
			}

			if (option.U("SendMetadataOnCopy")) {
				if (option.k()) {
					return sendMetadataOnCopy ? "True" : "False";
				}

				sendMetadataOnCopy = option.X();
				return "";
			}

			if (option.U("SharedAccessSignature")) {
				if (option.k()) {
					return sharedAccessSignature.b();
				}

				sharedAccessSignature.V(option.J());
				return "";
			}

			if (option.U("SubscriptionID")) {
				if (option.k()) {
					return subscriptionId.b();
				}

				subscriptionId.V(option.J());
				return "";
			}

			if (option.U("ResourceGroupName")) {
				if (option.k()) {
					return resourceGroupName.b();
				}

				resourceGroupName.V(option.J());
				return "";
			}

			if (option.U("OAuthProfile")) {
				if (option.k()) {
					return oauthProfile.b();
				}

				SetOAuthProfile(option.J());
				return "";
			}

			if (option.U("TenantID")) {
				if (option.k()) {
					return tenantId.b();
				}

				tenantId.V(option.J());
				return "";
			}

			if (oauth != null && oauth.b(option)) {
				return oauth.X(option);
			}

			// A LogLevel write goes to oauth and also to the base class, so both log at the same
			// level.
			if (option.U("LogLevel")) {
				if (!option.k()) {
					oauth.X(option);
				}

				return base.ApplyOption(option);
			}

			if (option.U("Range")) {
				if (option.k()) {
					return RangeHeader.b();
				}

				RangeHeader.V(option.J());
				return "";
			}

			return base.ApplyOption(option);
		}

		/// <summary>
		/// The copy is addressed by the destination file URL; comp=copy, copyid and the abort
		/// action together tell the service which pending copy to stop.
		/// </summary>
		public void AbortCopy(string filePath, string copyIdValue) {
			CheckShare();
			ValidateNotEmpty(filePath, "DestFilePath must be specified when calling this method.", true);
			ValidateArgument(copyIdValue, "CopyId must be specified when calling this method.");
			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), filePath, url);
			AddExtraHeader("comp", "copy");
			AddExtraHeader("copyid", copyIdValue);
			AddHeader("x-ms-copy-action", "abort");
			SendMessage(url.b(), 5, "");
		}

		public void AddMetadata(string name, string value) {
			MetadataEntry entry = new MetadataEntry();
			entry.A(name);
			entry.V(value);
			metadata.Add(entry);
		}

		public void AddQueryParam(string name, string value) {
			SetHeader(queryParams, name, value, false);
		}

		/// <summary>
		/// Example: first 0 and last 511 pass all checks; first 10 with last 5 fails the last
		/// check. The x-ms-range value is formatted from the two bounds into PendingBuffer before
		/// AddHeader reads it.
		/// </summary>
		public void ClearRange(string filePath, long first, long last) {
			CheckShare();
			ValidateNotEmpty(filePath, "DestFilePath must be specified when calling this method.", true);
			bool b = first >= 0L;
			if (!b) {
				throw new PgpException(202, "First must be greater than or equal to 0.");
			}

			b = last >= 0L;
			if (!b) {
				throw new PgpException(202, "Last must be greater than or equal to 0.");
			}

			b = last >= first;
			if (!b) {
				throw new PgpException(202, "Last must be greater than or equal to First.");
			}

			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), filePath, url);
			AddExtraHeader("comp", "range");
			AddHeader("x-ms-write", "clear");
			PendingBuffer.Y("bytes=%lld-%lld", new object[] { first, last });
			AddHeader("x-ms-range", PendingBuffer.b());
			SendMessage(url.b(), 5, "");
		}

		/// <summary>
		/// An empty destShare means copy within the current share. The source URL comes from
		/// BuildFileUri, so it carries the shared access signature too, and it is sent in
		/// x-ms-copy-source.
		/// </summary>
		public string CopyFile(string fromPath, string toPath, string destShare) {
			CheckShare();
			ValidateNotEmpty(fromPath, "FromFilePath must be specified when calling this method.", true);
			ValidateNotEmpty(toPath, "ToFilePath must be specified when calling this method.", true);
			TextBuilder2 targetShare = new TextBuilder2();
			targetShare.V(W(destShare) > 0 ? destShare : shareName.b());
			targetShare.q();

			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(targetShare.b(), toPath, url);
			BuildFileUri(shareName.b(), fromPath, PendingBuffer);
			AddHeader("x-ms-copy-source", PendingBuffer.b());
			if (sendMetadataOnCopy) {
				AddMetadataHeaders();
			}

			SendMessage(url.b(), 5, "");
			ReadCopyHeaders();

			// A copy the service reports as pending returns its copy id for AbortCopy or polling;
			// any other status returns an empty string.
			string result = copyStatus.yR("pending") ? copyId.b() : "";
			return result;
		}

		/// <summary>
		/// The returned path is the normalized form held in PendingBuffer. UploadFile calls this
		/// first, so the file exists with the full length before ranges are written.
		/// </summary>
		public string CreateFile(string filePath, long length) {
			CheckShare();
			ValidateNotEmpty(filePath, "NewFilePath must be specified when calling this method.", true);
			bool b = length >= 0L;
			if (!b) {
				throw new PgpException(202, "FileLength must be greater than or equal to 0.");
			}

			NormalizePath(filePath, PendingBuffer);
			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), PendingBuffer.b(), url);
			AddHeader("x-ms-type", "file");
			AddLongHeader("x-ms-content-length", length);
			if (sendMetadata) {
				AddMetadataHeaders();
			}

			SendMessage(url.b(), 5, "");
			string result = PendingBuffer.b();
			return result;
		}

		public string CreateDirectory(string folderPath) {
			CheckShare();
			ValidateNotEmpty(folderPath, "NewFolderPath must be specified when calling this method.", true);
			NormalizePath(folderPath, PendingBuffer);
			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), PendingBuffer.b(), url);
			AddExtraHeader("restype", "directory");
			if (sendMetadata) {
				AddMetadataHeaders();
			}

			SendMessage(url.b(), 5, "");
			string result = PendingBuffer.b();
			return result;
		}

		/// <summary>
		/// Token mode sends the quota and, when sendMetadata is set, the metadata in a JSON body to
		/// the management endpoint. Key or SAS mode sends them as headers on the file endpoint
		/// instead.
		/// </summary>
		public void CreateShare() {
			CheckShare();
			TextBuilder2 url = new TextBuilder2();
			if (UsesTokenAuth()) {
				TextBuilder2 body = new TextBuilder2();
				BuildManagementUri(shareName.b(), url);
				AddExtraHeader("api-version", "2023-01-01");
				BuildSharePropertiesJson(createShareQuota, body);
				SendMessage(url.b(), 5, body.b());
			} else {
				BuildFileUri(shareName.b(), "", url);
				AddExtraHeader("restype", "share");
				if (createShareQuota > 0) {
					AddIntHeader("x-ms-share-quota", createShareQuota);
				}

				if (sendMetadata) {
					AddMetadataHeaders();
				}

				SendMessage(url.b(), 5, "");
			}
		}

		/// <summary>
		/// The request URL names the new path, and the old path's full URL goes in the
		/// rename-source header. Only file renames honour Overwrite; RenameDirectory never sends
		/// the replace header.
		/// </summary>
		public void RenameFile(string oldPath, string newPath) {
			CheckShare();
			ValidateNotEmpty(oldPath, "OldFilePath must be specified when calling this method.", true);
			ValidateNotEmpty(newPath, "NewFilePath must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 source = new TextBuilder2();
			BuildFileUri(shareName.b(), newPath, url);
			BuildFileUri(shareName.b(), oldPath, source);
			AddExtraHeader("comp", "rename");
			AddHeader("x-ms-file-rename-source", source.b());
			if (Overwrite) {
				AddHeader("x-ms-file-rename-replace-if-exists", "true");
			}

			SendMessage(url.b(), 5, "");
		}

		public void RenameDirectory(string oldPath, string newPath) {
			CheckShare();
			ValidateNotEmpty(oldPath, "oldDirPath must be specified when calling this method.", true);
			ValidateNotEmpty(newPath, "newDirPath must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 source = new TextBuilder2();
			BuildFileUri(shareName.b(), newPath, url);
			BuildFileUri(shareName.b(), oldPath, source);
			AddExtraHeader("comp", "rename");
			AddExtraHeader("restype", "directory");
			AddHeader("x-ms-file-rename-source", source.b());
			SendMessage(url.b(), 5, "");
		}

		public void DeleteFile(string filePath) {
			CheckShare();
			ValidateNotEmpty(filePath, "FilePath must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), filePath, url);
			SendMessage(url.b(), 6, "");
		}

		public void DeleteDirectory(string dirPath) {
			CheckShare();
			ValidateNotEmpty(dirPath, "FilePath must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), dirPath, url);
			AddExtraHeader("restype", "directory");
			SendMessage(url.b(), 6, "");
		}

		/// <summary>
		/// The snapshot option maps to a $include query value on the management path, and to the
		/// x-ms-delete-snapshots header on the file path.
		/// </summary>
		public void DeleteShare() {
			CheckShare();
			TextBuilder2 url = new TextBuilder2();
			if (UsesTokenAuth()) {
				BuildManagementUri(shareName.b(), url);
				AddExtraHeader("api-version", "2023-01-01");
				if (deleteShareSnapshots) {
					AddExtraHeader("$include", "snapshots");
				}
			} else {
				BuildFileUri(shareName.b(), "", url);
				AddExtraHeader("restype", "share");
				if (deleteShareSnapshots) {
					AddHeader("x-ms-delete-snapshots", "include");
				}
			}

			SendMessage(url.b(), 6, "");
		}

		/// <summary>
		/// The range header is added only when BuildRangeHeader yields a value, so a download with
		/// no range fetches the whole file into content.
		/// </summary>
		public void DownloadFile(string filePath) {
			CheckShare();
			ValidateNotEmpty(filePath, "FilePath must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 range = new TextBuilder2();
			BuildFileUri(shareName.b(), filePath, url);
			BuildRangeHeader(range);
			AddHeaderIfValue("x-ms-range", range.b());
			try {
				try {
					PrepareResume(true);
					StartTransfer(true);
					DispatchMessage(url.b(), 1, "", false);
				} catch (PgpException ex) {
					// On error code 301 the cached response body is still read into content. A
					// failure during that read is ignored so the original exception is the one
					// rethrown.
					if (ex.D() == 301) {
						try {
							ReadCachedBody(content);
						} catch (Exception) {
						}
					}

					throw;
				}
			} finally {
				CleanupTransfer();
			}

			// CleanupTransfer runs on every path, but CompleteDownload runs only when no exception
			// escaped.
			CompleteDownload(content, true);
		}

		/// <summary>
		/// Resource type 0 makes GetResourceProperties also read the copy headers; directories use
		/// type 1 and skip them.
		/// </summary>
		public void GetFileProperties(string filePath) {
			CheckShare();
			ValidateNotEmpty(filePath, "FilePath must be specified when calling this method.", true);
			GetResourceProperties(filePath, 0);
		}

		public void GetDirectoryProperties(string dirPath) {
			CheckShare();
			ValidateNotEmpty(dirPath, "FilePath must be specified when calling this method.", true);
			GetResourceProperties(dirPath, 1);
		}

		/// <summary>
		/// Builds a signed URL for the share, or for one file in it. Permissions and expiry may be
		/// left out only when queryParams holds a non-empty "si" entry.
		/// </summary>
		public string BuildSasToken(string path, string permissions, string startTime, string expiryTime) {
			CheckShare();
			ValidateArgument(accountName.b(), "The Account property must be set before calling this method.");
			ValidateArgument(accessKey.b(), "The AccessKey property must be set before calling this method.");
			int index = IndexOfHeader(queryParams, "si");
			bool b = index >= 0 && W(((NameValuePair)queryParams[index]).I()) != 0;
			if (!b) {
				ValidateArgument(permissions, "Permissions must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
				ValidateArgument(expiryTime, "ExpiryTime must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
			}

			TextBuilder2 resource = new TextBuilder2();
			NormalizePath(path, resource);
			// A path matching "/" is reset, so the token is issued for the whole share with sr=s;
			// any other path gives sr=f.
			if (resource.yR("/")) {
				resource.c();
			}

			PendingBuffer.c();
			try {
				TextBuilder2 canonical = new TextBuilder2();
				AddExtraHeader("sv", "2022-11-02");
				AddOptionalHeader("sp", permissions);
				AddOptionalHeader("st", startTime);
				AddOptionalHeader("se", expiryTime);
				AddExtraHeader("sr", resource.S() > 0 ? "f" : "s");
				// The canonical resource is the share name followed by the normalized path, and
				// the signer uses it together with the query entries added so far.
				canonical.V(shareName.b());
				if (resource.S() > 0) {
					canonical.R(resource.b());
				}

				// Passing true keeps sv, sp, st, se and sr from being overridden by user query
				// parameters with the same names.
				AddQueryParams(true);
				signer.I(accountName.b(), accessKey.b());
				signer.c("file", canonical.b(), ExtraHeaders, PendingBuffer);
				AddExtraHeader("sig", PendingBuffer.b());
				// The canonical builder is reused to hold the file URL. BuildRequestUrl then
				// writes the final URL, with every query entry including sig, into PendingBuffer,
				// which is the return value.
				BuildFileUri(shareName.b(), resource.b(), canonical);
				BuildRequestUrl(canonical.b(), PendingBuffer);
			} finally {
				// ResetState runs on every exit, including failed signing.
				ResetState();
			}

			string result = PendingBuffer.b();
			return result;
		}

		public void ListFileRanges(string filePath) {
			CheckShare();
			ValidateNotEmpty(filePath, "FilePath must be specified when calling this method.", true);
			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), filePath, url);
			AddExtraHeader("comp", "rangelist");
			SendMessage(url.b(), 1, "");
			// Range elements are indexed from 1. Because the list is cleared only after
			// SendMessage returns, a failed request keeps the previous ranges.
			U("/Ranges");
			ranges.Clear();
			int count = k();
			for (int i = 1; i <= count; i++) {
				PageRange range = new PageRange();
				D("/Ranges", i, "/Start");
				range.b(O());
				D("/Ranges", i, "/End");
				range.X(O());
				ranges.Add(range);
			}
		}

		/// <summary>
		/// With SuppressLog set, SendRequest skips its own ClearLogs call, so the single ClearLogs
		/// here leaves the log covering both requests of the file-endpoint path.
		/// </summary>
		public void GetShareStats() {
			CheckShare();
			ShareInfo info = new ShareInfo();

			try {
				SuppressLog = true;
				ClearLogs();
				TextBuilder2 url = new TextBuilder2();
				if (UsesTokenAuth()) {
					TextBuilder2 body = new TextBuilder2();
					BuildManagementUri(shareName.b(), url);
					AddExtraHeader("api-version", "2023-01-01");
					AddExtraHeader("$expand", "stats");
					SendMessage(url.b(), 1, "");
					responseJson.TO();
					responseJson.D(true);
					responseJson.F(3);
					ReadErrorText(body);
					if (body.S() > 0) {
						responseJson.I(body.b());
						responseJson.Tm();
						responseJson.O("/json/id");
						JsonNode node = responseJson.c();
						ParseShareJson(node, info);
					}
				} else {
					BuildFileUri(shareName.b(), "", url);
					AddExtraHeader("restype", "share");
					// The first request reads share properties from headers (etag, modified time,
					// quota, metadata). The second, with comp=stats, reads usage from the XML body
					// on the same URL.
					SendMessage(url.b(), 3, "");
					FillShareInfo(shareName.b(), info);
					ReadMetadataHeaders();
					AddExtraHeader("restype", "share");
					AddExtraHeader("comp", "stats");
					SendMessage(url.b(), 1, "");
					U("/ShareStats/ShareUsageBytes");
					info.D(base.G());
				}

				// The list is replaced by one ShareInfo, so GetStatsList returns only this share
				// after the call.
				shareList.Clear();
				shareList.Add(info);
			} finally {
				SuppressLog = false;
			}

			WriteSummary(info.F(), info.N(), info.S(), info.G());
		}

		/// <summary>
		/// Paging: continuationMarker is sent as the marker, and afterwards it holds NextMarker or
		/// is cleared. Calling again until it is empty walks every page.
		/// </summary>
		public void ListDirectory(string dirPath) {
			CheckShare();
			TextBuilder2 dir = new TextBuilder2();
			TextBuilder2 url = new TextBuilder2();
			NormalizePath(dirPath, dir);
			BuildFileUri(shareName.b(), dir.b(), url);
			AddExtraHeader("restype", "directory");
			AddExtraHeader("comp", "list");
			AddExtraHeader("include", "Timestamps,ETag,Attributes");
			AddOptionalHeader("marker", continuationMarker.b());
			AddOptionalHeader("prefix", listPrefix.b());
			if (maxResults > 0) {
				AddExtraIntHeader("maxresults", maxResults);
			}

			SendMessage(url.b(), 1, "");
			// Earlier entries are kept only when AccumulatePages is on and this call continued
			// from a marker; a first page always starts a fresh list.
			bool keep = AccumulatePages && continuationMarker.S() != 0;
			if (!keep) {
				entries.Clear();
			}

			ParseDirectoryListing(shareName.b(), dir.b());
			if (!p("/EnumerationResults/NextMarker", continuationMarker)) {
				continuationMarker.c();
			}
		}

		/// <summary>
		/// Unlike the share-level calls, this needs no share name, so CheckShare is not called.
		/// </summary>
		public void ListShares() {
			TextBuilder2 url = new TextBuilder2();
			if (UsesTokenAuth()) {
				// In token mode a stored marker is the nextLink URL itself, so it replaces the
				// built URL and its query values.
				if (listMarker.S() > 0) {
					url.V(listMarker.b());
				} else {
					BuildManagementUri("", url);
					AddExtraHeader("api-version", "2023-01-01");
					if (maxResults > 0) {
						AddExtraIntHeader("maxpagesize", maxResults);
					}

					if (listPrefix.S() > 0) {
						AddExtraHeader("$filter", listPrefix.b());
					}
				}

				SendMessage(url.b(), 1, "");
				bool keep = AccumulatePages && listMarker.S() != 0;
				if (!keep) {
					shareList.Clear();
				}

				ParseShareListJson();
			} else {
				BuildFileUri("", "", url);
				AddExtraHeader("comp", "list");
				AddOptionalHeader("marker", listMarker.b());
				AddOptionalHeader("prefix", listPrefix.b());
				if (maxResults > 0) {
					AddExtraIntHeader("maxresults", maxResults);
				}

				SendMessage(url.b(), 1, "");
				bool keep = AccumulatePages && listMarker.S() != 0;
				if (!keep) {
					shareList.Clear();
				}

				ParseShareListXml();
				if (!p("/EnumerationResults/NextMarker", listMarker)) {
					listMarker.c();
				}
			}
		}

		/// <summary>
		/// Passing null data makes WriteRange take the bytes from content or the upload source.
		/// </summary>
		public void WriteAt(string filePath, long offset) {
			CheckShare();
			ValidateNotEmpty(filePath, "FilePath must be specified when calling this method.", true);
			bool b = offset >= 0L;
			if (!b) {
				throw new PgpException(202, "WriteOffset must be greater than or equal to 0.");
			}

			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), filePath, url);
			WriteRange(url.b(), offset, null);
		}

		public void ResizeFile(string filePath, long newSize) {
			CheckShare();
			ValidateNotEmpty(filePath, "FilePath must be specified when calling this method.", true);
			bool b = newSize >= 0L;
			if (!b) {
				throw new PgpException(202, "NewSize must be greater than or equal to 0.");
			}

			TextBuilder2 url = new TextBuilder2();
			BuildFileUri(shareName.b(), filePath, url);
			AddExtraHeader("comp", "properties");
			AddLongHeader("x-ms-content-length", newSize);
			SendMessage(url.b(), 5, "");
		}

		/// <summary>
		/// Example: quota 0 throws 202. Token mode sends action 7 with a JSON body, while
		/// CreateShare sends action 5.
		/// </summary>
		public void SetShareQuota(int quota) {
			CheckShare();
			bool b = quota >= 1;
			if (!b) {
				throw new PgpException(202, "Quota must be greater than or equal to 1.");
			}

			TextBuilder2 url = new TextBuilder2();
			if (UsesTokenAuth()) {
				TextBuilder2 body = new TextBuilder2();
				BuildManagementUri(shareName.b(), url);
				AddExtraHeader("api-version", "2023-01-01");
				BuildSharePropertiesJson(quota, body);
				SendMessage(url.b(), 7, body.b());
			} else {
				BuildFileUri(shareName.b(), "", url);
				AddExtraHeader("restype", "share");
				AddExtraHeader("comp", "properties");
				AddIntHeader("x-ms-share-quota", quota);
				SendMessage(url.b(), 5, "");
			}
		}

		/// <summary>
		/// Resource type 0 addresses a file, 1 a directory and 2 the share. Types 0 and 1 need a
		/// path; for example, type 1 with an empty path throws 604 with "...ResourceType of 1.".
		/// </summary>
		public void SetResourceMetadata(string path, int resourceType) {
			CheckShare();
			bool b = resourceType >= 0 && !(resourceType > 2);
			if (!b) {
				throw new PgpException(202, "ResourceType must be 0, 1, or 2.");
			}

			b = resourceType >= 2 || path != null && W(path) != 0;
			if (!b) {
				TextBuilder2 message = new TextBuilder2();
				message.Y("Path must be specified when calling this method with a ResourceType of %d.", new object[] { resourceType });
				throw new PgpException(604, message.b());
			}

			TextBuilder2 url = new TextBuilder2();
			// Quota 0 keeps shareQuota out of the JSON body, and BuildSharePropertiesJson writes
			// the metadata only when sendMetadata is set; the file-endpoint branch sends metadata
			// headers unconditionally.
			if (resourceType == 2 && UsesTokenAuth()) {
				TextBuilder2 body = new TextBuilder2();
				BuildManagementUri(shareName.b(), url);
				AddExtraHeader("api-version", "2023-01-01");
				BuildSharePropertiesJson(0, body);
				SendMessage(url.b(), 7, body.b());
			} else {
				BuildFileUri(shareName.b(), resourceType < 2 ? path : "", url);
				AddMetadataHeaders();
				AddExtraHeader("comp", "metadata");
				if (resourceType == 1) {
					AddExtraHeader("restype", "directory");
				} else if (resourceType == 2) {
					AddExtraHeader("restype", "share");
				}

				SendMessage(url.b(), 5, "");
			}
		}

		/// <summary>
		/// Returns the normalized path copied into PendingBuffer after the upload finishes.
		/// </summary>
		public string StoreFile(string filePath) {
			CheckShare();
			ValidateNotEmpty(filePath, "NewFilePath must be specified when calling this method.", true);
			TextBuilder2 path = new TextBuilder2();
			NormalizePath(filePath, path);
			UploadFile(path.b());
			PendingBuffer.ym(path);
			string result = PendingBuffer.b();
			return result;
		}

		/// <summary>
		/// Entries whose names fail the yJ test against "x-ms-meta-" are rebuilt from that prefix
		/// followed by the entry name, so callers may add names with or without the prefix.
		/// </summary>
		private void AddMetadataHeaders() {
			TextBuilder2 name = new TextBuilder2();
			for (int i = 0; i < metadata.Count; i++) {
				MetadataEntry entry = (MetadataEntry)metadata[i];
				name.V(entry.R());
				if (!name.yJ("x-ms-meta-")) {
					name.V("x-ms-meta-");
					name.R(entry.R());
				}

				AddHeader(name.b(), entry.p());
			}
		}

		/// <summary>
		/// Writes a "metadata" object with one member per entry. Nothing is written when the list
		/// is empty.
		/// </summary>
		private void WriteMetadataJson() {
			if (metadata.Count != 0) {
				requestJson.Z("metadata");
				requestJson.Tb();
				for (int i = 0; i < metadata.Count; i++) {
					MetadataEntry entry = (MetadataEntry)metadata[i];
					requestJson.I(entry.R(), entry.p(), 2);
				}

				requestJson.TD();
			}
		}

		/// <summary>
		/// Produces the body {"properties": {...}} used by create, quota and metadata calls in
		/// token mode. requestJson is reset first so earlier bodies do not carry over.
		/// </summary>
		private void BuildSharePropertiesJson(int quota, TextBuilder2 output) {
			requestJson.TO();
			requestJson.Tb();
			requestJson.Z("properties");
			requestJson.Tb();
			if (quota > 0) {
				TextBuilder2 text = new TextBuilder2();
				text.J(quota);
				requestJson.I("shareQuota", text.b(), 3);
			}

			if (sendMetadata) {
				WriteMetadataJson();
			}

			requestJson.TD();
			requestJson.TD();
			output.V(requestJson.k());
		}

		/// <summary>
		/// The URL is made from scheme, account, ".file", the endpoint suffix and '/'. The share
		/// and encoded path are appended only when present, so both empty give the account root
		/// that ListShares uses. The shared access signature is appended last in every case.
		/// </summary>
		private void BuildFileUri(string share, string path, TextBuilder2 url) {
			url.V(useHttps ? "https://" : "http://");
			url.R(accountName.b());
			url.R(".file");
			url.R(endpointSuffix.b());
			url.t('/');
			if (W(share) > 0) {
				url.R(share);
				if (W(path) > 0) {
					if (I("/", path, 1) != 0) {
						url.t('/');
					}

					AccountSigner.X(path, url);
					if (url.yc("/")) {
						url.X(0, url.S() - 1);
					}
				}
			}

			AppendSharedAccessSignature(url);
		}

		/// <summary>
		/// Management resource path for the account's default file service. An empty share gives
		/// the shares collection that ListShares queries.
		/// </summary>
		private void BuildManagementUri(string share, TextBuilder2 url) {
			url.V(useHttps ? "https://" : "http://");
			url.R("management.azure.com/subscriptions/");
			url.R(subscriptionId.b());
			url.R("/resourceGroups/");
			url.R(resourceGroupName.b());
			url.R("/providers/Microsoft.Storage/storageAccounts/");
			url.R(accountName.b());
			url.R("/fileServices/default/shares");
			if (W(share) > 0) {
				url.t('/');
				url.R(share);
			}
		}

		private void NormalizePath(string path, TextBuilder2 output) {
			output.c();
			if (I("/", path, 1) != 0) {
				output.t('/');
			}

			output.R(path);
			if (output.S() > 1 && output.yc("/")) {
				output.X(0, output.S() - 1);
			}
		}

		/// <summary>
		/// The path normalized into PendingBuffer is reused after SendMessage, both for
		/// FillFileInfo and as the entry's path.
		/// </summary>
		private void GetResourceProperties(string path, int resourceType) {
			TextBuilder2 url = new TextBuilder2();
			NormalizePath(path, PendingBuffer);
			BuildFileUri(shareName.b(), PendingBuffer.b(), url);
			if (resourceType == 1) {
				AddExtraHeader("restype", "directory");
			}

			FileInfoEntry entry = new FileInfoEntry();
			SendMessage(url.b(), 3, "");
			FillFileInfo(shareName.b(), PendingBuffer.b(), resourceType, entry);
			ReadMetadataHeaders();
			if (resourceType == 0) {
				ReadCopyHeaders();
			}

			// The entries list is replaced by this one entry, and the entry is also forwarded
			// through WriteEntry.
			entries.Clear();
			entries.Add(entry);
			WriteEntry(entry.A(), entry.q(), entry.R(), entry.yb(), entry.X(), entry.yc(), entry.N());
		}

		private void ReadCopyHeaders() {
			copyId.V(FindCookie("x-ms-copy-id"));
			copyProgress.V(FindCookie("x-ms-copy-progress"));
			copyStatus.V(FindCookie("x-ms-copy-status"));
			copyStatusDesc.V(FindCookie("x-ms-copy-status-description"));
		}

		/// <summary>
		/// Starts from an empty list so metadata reflects only the latest response. 10 is the
		/// character count of "x-ms-meta-", which Z removes from each matching header name.
		/// </summary>
		private void ReadMetadataHeaders() {
			metadata.Clear();
			TextBuilder2 name = new TextBuilder2();
			ObjectList2 headers = Is();
			for (int i = 0; i < headers.Count; i++) {
				HeaderEntry header = (HeaderEntry)headers[i];
				name.V(header.R());
				if (name.yJ("x-ms-meta-")) {
					name.Z(10);
					AddMetadata(name.b(), header.p());
				}
			}
		}

		/// <summary>
		/// The entry name is the text after the last '/' of the path, taken with yV and Z. A
		/// missing Content-Length header gives a size of 0.
		/// </summary>
		private void FillFileInfo(string share, string path, int resourceType, FileInfoEntry entry) {
			TextBuilder2 text = new TextBuilder2();
			TextBuilder2 attributes = new TextBuilder2();
			entry.c(FindCookie("Content-MD5"));
			entry.X(FindCookie("Content-Type"));
			entry.q(FindCookie("ETag"));
			entry.D(FindCookie("Last-Modified"));
			entry.O(FindCookie("x-ms-file-creation-time"));
			entry.F(FindCookie("x-ms-file-last-write-time"));
			entry.V(FindCookie("x-ms-file-change-time"));
			text.V(path);
			text.Z(text.yV('/') + 1);
			entry.t(text.b());
			entry.G(path);
			entry.U(share);
			text.V(FindCookie("Content-Length"));
			entry.W(text.S() > 0 ? text.t() : 0L);
			entry.ic(resourceType);
			attributes.V(FindCookie("x-ms-file-attributes"));
			ParseAttributes(attributes, entry);
		}

		/// <summary>
		/// Elements are indexed from 1. Entry type 0 is given only to elements named File; any
		/// other element counts as a directory (1), and only files get a Content-Length.
		/// </summary>
		private void ParseDirectoryListing(string share, string dirPath) {
			U("/EnumerationResults/Entries");
			int count = k();
			TextBuilder2 path = new TextBuilder2();
			TextBuilder2 name = new TextBuilder2();
			TextBuilder2 lastModified = new TextBuilder2();
			TextBuilder2 creationTime = new TextBuilder2();
			TextBuilder2 lastAccessTime = new TextBuilder2();
			TextBuilder2 lastWriteTime = new TextBuilder2();
			TextBuilder2 changeTime = new TextBuilder2();
			TextBuilder2 attributes = new TextBuilder2();
			TextBuilder2 etag = new TextBuilder2();
			TextBuilder2 encoded = new TextBuilder2();

			for (int i = 1; i <= count; i++) {
				b("/EnumerationResults/Entries", i);
				int entryType = D("File", Y()) == 0 ? 0 : 1;
				path.V(dirPath);
				if (!path.yR("/")) {
					path.t('/');
				}

				D("/EnumerationResults/Entries", i, "/Name");
				name.V(base.l());
				if (!I(base.m(), "Encoded", encoded)) {
					encoded.V("");
				}

				// Names flagged with Encoded="true" pass through H() before they are joined to the
				// directory path.
				if (encoded.yU("true")) {
					name.H();
				}

				path.R(name.b());
				D("/EnumerationResults/Entries", i, "/Properties/Last-Modified");
				lastModified.V(base.l());
				D("/EnumerationResults/Entries", i, "/Properties/CreationTime");
				creationTime.V(base.l());
				D("/EnumerationResults/Entries", i, "/Properties/LastAccessTime");
				lastAccessTime.V(base.l());
				D("/EnumerationResults/Entries", i, "/Properties/LastWriteTime");
				lastWriteTime.V(base.l());
				D("/EnumerationResults/Entries", i, "/Properties/ChangeTime");
				changeTime.V(base.l());
				D("/EnumerationResults/Entries", i, "/Properties/Etag");
				etag.V(base.l());
				D("/EnumerationResults/Entries", i, "/Attributes");
				attributes.V(base.l());

				FileInfoEntry entry = new FileInfoEntry();
				entry.t(name.b());
				entry.G(path.b());
				entry.U(share);
				entry.ic(entryType);
				entry.D(lastModified.b());
				entry.O(creationTime.b());
				entry.E(lastAccessTime.b());
				entry.F(lastWriteTime.b());
				entry.V(changeTime.b());
				entry.q(etag.b());
				ParseAttributes(attributes, entry);
				if (entryType == 0) {
					D("/EnumerationResults/Entries", i, "/Properties/Content-Length");
					entry.W(O());
				}

				entries.Add(entry);
				WriteEntry(entry.A(), entry.q(), entry.R(), entry.yb(), entry.X(), entry.yc(), entry.N());
			}
		}

		/// <summary>
		/// Walks sibling nodes from the given node. Top-level etag and name go straight into info,
		/// and the children of properties hold the time, usage, quota and metadata.
		/// </summary>
		private void ParseShareJson(JsonNode node, ShareInfo info) {
			while (node != null) {
				if (D(node.A(), "etag") == 0) {
					info.p(node.W());
				} else if (D(node.A(), "properties") == 0) {
					for (JsonNode property = node.J(); property != null; property = property.l()) {
						if (D(property.A(), "lastModifiedTime") == 0) {
							info.U(property.W());
						} else if (D(property.A(), "shareUsageBytes") == 0) {
							// Usage bytes are parsed as long and capped at the int range the field holds,
							// so usage above about 2 GiB does not fail.
							info.D((int)Math.Min(long.Parse(property.W()), int.MaxValue));
						} else if (D(property.A(), "shareQuota") == 0) {
							info.N(int.Parse(property.W()));
						} else if (D(property.A(), "metadata") == 0) {
							// A metadata object replaces the client's metadata list, the same as
							// ReadMetadataHeaders does for header responses.
							metadata.Clear();
							for (JsonNode item = property.J(); item != null; item = item.l()) {
								AddMetadata(item.A(), item.W());
							}
						}
					}
				} else if (D(node.A(), "name") == 0) {
					info.V(node.W());
				}

				node = node.l();
			}
		}

		private void FillShareInfo(string share, ShareInfo info) {
			TextBuilder2 quota = new TextBuilder2();
			info.p(FindCookie("ETag"));
			info.U(FindCookie("Last-Modified"));
			info.V(share);
			quota.V(FindCookie("x-ms-share-quota"));
			info.N(quota.l());
		}

		/// <summary>
		/// Parsing happens only when ReadErrorText yields body text. Each element of /json/value
		/// becomes one ShareInfo, and nextLink, when present, becomes listMarker for the next
		/// ListShares call.
		/// </summary>
		private void ParseShareListJson() {
			TextBuilder2 body = new TextBuilder2();
			responseJson.TO();
			responseJson.D(true);
			responseJson.F(3);
			ReadErrorText(body);
			if (body.S() != 0) {
				responseJson.I(body.b());
				responseJson.Tm();
				responseJson.O("/json/value");
				for (JsonNode item = responseJson.c().J(); item != null; item = item.l()) {
					ShareInfo info = new ShareInfo();
					ParseShareJson(item.J(), info);
					shareList.Add(info);
					WriteSummary(info.F(), info.N(), info.S(), info.G());
				}

				bool hasNext = responseJson.MY("/json/nextLink");
				listMarker.c();
				if (hasNext) {
					listMarker.V(responseJson.Tq());
				}
			}
		}

		/// <summary>
		/// Shares are indexed from 1 under /EnumerationResults/Shares; each one is appended and
		/// reported through WriteSummary.
		/// </summary>
		private void ParseShareListXml() {
			U("/EnumerationResults/Shares");
			int count = k();
			for (int i = 1; i <= count; i++) {
				ShareInfo info = new ShareInfo();
				D("/EnumerationResults/Shares", i, "/Properties/Etag");
				info.p(base.l());
				D("/EnumerationResults/Shares", i, "/Properties/Last-Modified");
				info.U(base.l());
				D("/EnumerationResults/Shares", i, "/Name");
				info.V(base.l());
				D("/EnumerationResults/Shares", i, "/Properties/Quota");
				info.N(base.G());
				shareList.Add(info);
				WriteSummary(info.F(), info.N(), info.S(), info.G());
			}
		}

		/// <summary>
		/// The attribute text is split on '|' and each known name sets its flag. Names not matched
		/// by any test are ignored, so an empty attribute string sets no flag.
		/// </summary>
		private void ParseAttributes(TextBuilder2 attributes, FileInfoEntry entry) {
			string[] names = StringHelper2.I(attributes.b(), "|", true, false);
			for (int i = 0; i < names.Length; i++) {
				string name = names[i];
				if (I(name, "None") == 0) {
					entry.iX(true);
				}

				if (I(name, "ReadOnly") == 0) {
					entry.iq(true);
				}

				if (I(name, "Hidden") == 0) {
					entry.iD(true);
				}

				if (I(name, "System") == 0) {
					entry.iO(true);
				}

				if (I(name, "Archive") == 0) {
					entry.iE(true);
				}

				if (I(name, "Temporary") == 0) {
					entry.iF(true);
				}

				if (I(name, "Offline") == 0) {
					entry.iV(true);
				}

				if (I(name, "NotContentIndexed") == 0) {
					entry.it(true);
				}

				if (I(name, "NoScrubData") == 0) {
					entry.iG(true);
				}
			}
		}

		/// <summary>
		/// The range end is offset plus length minus one. For example, offset 100 and length 50
		/// give 100-149, while a length of 0 gives an end equal to offset.
		/// </summary>
		private void WriteRange(string url, long offset, ByteBuffer3 data) {
			TextBuilder2 range = new TextBuilder2();
			long length = data != null ? data.J() : GetRemainingLength(content);
			long last = length;
			if (last > 0L) {
				last--;
			}

			last += offset;
			AddExtraHeader("comp", "range");
			AddHeader("x-ms-write", "update");
			range.V("bytes=");
			range.A(offset);
			range.t('-');
			range.A(last);
			AddHeader("x-ms-range", range.b());

			try {
				BeginProgress(length);
				// A fragment passed in is sent directly. Otherwise content is sent when
				// OpenUploadSource succeeds, and the last branch sends no body after giving the
				// signer the length.
				if (data != null) {
					SendRequest(url, 5, data.c(), data.J(), false);
				} else if (OpenUploadSource("")) {
					SendRequest(url, 5, content.c(), content.J(), false);
				} else {
					signer.G(length);
					SendMessage(url, 5, "");
				}
			} finally {
				EndProgress();
			}
		}

		private void UploadFile(string path) {
			CheckLocalFileReadable();
			TextBuilder2 tempFile = new TextBuilder2();
			bool transformed = false;
			long length = GetRemainingLength(content);
			// With encryption enabled, the data is first transformed into a temporary file, and
			// the upload length becomes that file's length rather than the raw content length.
			if ((length > 0L || UploadStream != null) && IsEncryptionEnabled()) {
				ReadTempFile(tempFile);
				TransformFile(tempFile.b(), true, content, UploadStream);
				transformed = true;
				length = GetLocalFileLength(tempFile.b());
			}

			try {
				SuppressLog = true;
				ClearLogs();

				// A non-zero StartByte resumes an earlier upload, so the file is not created again
				// and its existing ranges stay.
				if (StartByte == 0L) {
					CreateFile(path, length);
				}

				// uploadPath must be set before TransferFragments, because OnFragmentReceived
				// writes each fragment to it.
				BuildFileUri(shareName.b(), path, uploadPath);
				TransferFragments(length, content, tempFile.b());
			} finally {
				SuppressLog = false;

				if (transformed) {
					DeleteLocalFile(tempFile.b());
				}

				ResetState();
			}
		}

		/// <summary>
		/// Every operation that addresses a share calls this first, so an unset share fails with
		/// 604 before any URL is built.
		/// </summary>
		private void CheckShare() {
			bool b = !(shareName.S() == 0);
			if (!b) {
				throw new PgpException(604, "Share must be set before calling this method.");
			}
		}

		/// <summary>
		/// Fragments are written one after another: each lands at StartByte, which then advances by
		/// its size. With 4194304-byte fragments the second starts at 4194304.
		/// </summary>
		protected internal override void OnFragmentReceived(ByteBuffer3 data, long total) {
			WriteRange(uploadPath.b(), StartByte, data);
			StartByte += data.J();
		}

		/// <summary>
		/// The signature text is cut after its first '?' when it has one (the pos &gt; -1 branch).
		/// It is then joined with '?' when yX('?') finds none in the URL and with '&amp;'
		/// otherwise.
		/// </summary>
		private void AppendSharedAccessSignature(TextBuilder2 url) {
			if (W(GetSharedAccessSignature()) > 0) {
				TextBuilder2 sas = new TextBuilder2();
				sas.V(GetSharedAccessSignature());
				int pos = sas.yX('?');
				if (pos > -1) {
					sas.Z(pos + 1);
				}

				pos = url.yX('?');
				if (pos == -1) {
					url.R("?");
				} else {
					url.R("&");
				}

				url.R(sas.b());
			}
		}

		/// <summary>
		/// With skipExisting true, user parameters never override entries already in ExtraHeaders;
		/// with false, every user parameter is added.
		/// </summary>
		private void AddQueryParams(bool skipExisting) {
			for (int i = 0; i < queryParams.Count; i++) {
				NameValuePair param = (NameValuePair)queryParams[i];
				if (skipExisting && ContainsHeader(ExtraHeaders, param.D())) {
					continue;
				}

				AddExtraHeader(param.D(), param.I());
			}
		}

		/// <summary>
		/// Query pairs already in the URL are moved into ExtraHeaders, and the list is then
		/// rendered back as ?name=value&amp;... with Rg applied to each side.
		/// </summary>
		private void BuildRequestUrl(string url, TextBuilder2 output) {
			output.V(url);
			output.E();
			for (int i = 0; i < queryParams.Count; i++) {
				NameValuePair param = (NameValuePair)queryParams[i];
				if (ContainsHeader(ExtraHeaders, param.D())) {
					continue;
				}
				AddExtraHeader(param.D(), param.I());
			}

			int pos = output.yX('?');
			if (pos > -1) {
				StringList3 parts = new StringList3();
				ReadLinesInto(output.RU(pos + 1), "&", parts);
				output.X(0, pos);
				TextBuilder2 name = new TextBuilder2();
				TextBuilder2 value = new TextBuilder2();
				for (int i = 0; i < parts.X(); i++) {
					name.V(parts.c(i));
					int eq = name.yX('=');
					// Worked cases: "x=1" adds x with value 1, a pair beginning with '=' is
					// skipped, and a pair with no '=' or with '=' as its last character is added
					// whole with an empty value.
					if (eq >= 0 && eq < name.S() - 1) {
						if (eq <= 0) {
							continue;
						}

						value.V(name.RU(eq + 1));
						value.p();
						name.X(0, eq);
					} else {
						value.c();
					}

					AddExtraHeader(name.b(), value.b());
				}
			}

			for (int i = 0; i < ExtraHeaders.Count; i++) {
				NameValuePair param = (NameValuePair)ExtraHeaders[i];
				output.t(i > 0 ? '&' : '?');
				output.Rg(param.D());
				output.t('=');
				output.Rg(param.I());
			}
		}

		/// <summary>
		/// Every request gets x-ms-version first. A line of otherHeaders with ':' starts a new
		/// header split at the colon; a line without one continues the previous header after a
		/// space, and such a line before any header is dropped.
		/// </summary>
		private void AddRequestHeaders() {
			TextBuilder2 line = new TextBuilder2();
			AddHeader("x-ms-version", "2022-11-02");
			LineReader reader = new LineReader();
			HeaderPair header = null;
			reader.S(otherHeaders.b(), "\r\n");
			reader.A(true);
			while (reader.F()) {
				line.V(reader.p());
				int colon = line.yX(':');
				if (colon >= 0) {
					header = new HeaderPair();
					header.t(line.b(), colon);
					line.RL(colon + 1);
					line.m();
					header.N(line.b());
					RequestHeaders.Add(header);
				} else if (header != null) {
					line.m();
					header.b(" ");
					header.b(line.b());
				}
			}
		}

		/// <summary>
		/// Explicit authorization text wins, then an OAuth token, then a shared-key signature. The
		/// signature covers the action, the final URL, ExtraHeaders and RequestHeaders, so it must
		/// be computed after all of them are complete.
		/// </summary>
		private void SetAuthorization(int action, string url) {
			if (authorization.S() == 0) {
				if (W(oauth.A()) > 0) {
					AddHeader("x-ms-file-request-intent", "backup");
					base.dny(oauth.A());
				} else {
					TextBuilder2 actionName = new TextBuilder2();
					TextBuilder2 signature = new TextBuilder2();
					WriteHttpActionName(action, actionName);
					signer.I(accountName.b(), accessKey.b());
					signer.X(actionName.b(), url, ExtraHeaders, RequestHeaders, signature);
					base.dny(signature.b());
				}
			} else {
				AddHeader("x-ms-file-request-intent", "backup");
				base.dny(authorization.b());
			}
		}

		/// <summary>
		/// Renders RequestHeaders as "Name: value" lines ending in CRLF for the base request.
		/// </summary>
		private void BuildRequestHeaderText() {
			TextBuilder2 text = new TextBuilder2();
			for (int i = 0; i < RequestHeaders.Count; i++) {
				NameValuePair header = (NameValuePair)RequestHeaders[i];
				text.R(header.D());
				text.R(": ");
				text.R(header.I());
				text.R("\r\n");
			}

			base.dnu(text.b());
		}

		/// <summary>
		/// Checked in order: explicit authorization or an OAuth token gives true; account name with
		/// access key, or a shared access signature, gives false; with none of these set, the
		/// client defaults to token mode.
		/// </summary>
		private bool UsesTokenAuth() {
			if (authorization.S() > 0) {
				return true;
			}

			if (oauth.b() && oauth.t().U().Length > 0) {
				return true;
			}

			if (accountName.S() > 0 && accessKey.S() > 0) {
				return false;
			}

			if (sharedAccessSignature.S() > 0) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Scope and URLs are filled only where they are empty, so values set through oauth options
		/// take precedence. The {account} and {tenant} placeholders are replaced from accountName
		/// and tenantId, and the resulting token is passed to the base class.
		/// </summary>
		public void ApplyOAuthSettings() {
			TextBuilder2 scope = new TextBuilder2();
			TextBuilder2 authorizeUrl = new TextBuilder2();
			TextBuilder2 tokenUrl = new TextBuilder2();
			scope.V(oauth.t().A());
			authorizeUrl.V(oauth.t().X());
			tokenUrl.V(oauth.t().O());
			if (scope.S() == 0) {
				if (oauthProfile.yR("files")) {
					// The "shares" profile targets the management endpoint instead of the
					// account's file endpoint.
					scope.V("offline_access https://{account}.file.core.windows.net/user_impersonation");
					scope.A("{account}", accountName.b());
				} else if (oauthProfile.yR("shares")) {
					scope.V("https://management.azure.com/user_impersonation");
				}
			}

			if (authorizeUrl.S() == 0) {
				authorizeUrl.V("https://login.microsoftonline.com/{tenant}/oauth2/v2.0/authorize");
				authorizeUrl.A("{tenant}", tenantId.b());
			}

			if (tokenUrl.S() == 0) {
				tokenUrl.V("https://login.microsoftonline.com/{tenant}/oauth2/v2.0/token");
				tokenUrl.A("{tenant}", tenantId.b());
			}

			oauth.t().A(scope.b());
			oauth.t().X(authorizeUrl.b());
			oauth.t().O(tokenUrl.b());
			oauth.J(true);
			base.dny(oauth.A());
		}

		protected internal override void SendRequest(string url, int action, byte[] data, int length, bool flag) {
			// A negative length means the whole data array is sent.
			if (length < 0) {
				length = data.Length;
			}

			// When no explicit authorization is set and token mode is active, a true oauth.X()
			// leads to oauth.J(false), and the resulting token is passed to the base class before
			// the request is built.
			if (authorization.S() == 0 && UsesTokenAuth() && oauth.X()) {
				oauth.J(false);
				base.dny(oauth.A());
			}

			try {
				TextBuilder2 fullUrl = new TextBuilder2();
				AddQueryParams(false);
				BuildRequestUrl(url, fullUrl);
				AddRequestHeaders();
				// The length goes to the signer only for non-empty bodies, since it is part of the
				// string the signer builds.
				if (length > 0) {
					signer.G(length);
				}

				SetAuthorization(action, fullUrl.b());
				BuildRequestHeaderText();
				base.Nd(fullUrl.b());
				A(data, 0, length);
				ExecuteRequest(action, flag);
			} finally {
				// Logs are kept across calls only while SuppressLog is set; the transaction is
				// logged and per-request state reset even when the request throws.
				if (!SuppressLog) {
					ClearLogs();
				}

				LogTransaction();
				ResetState();
			}
		}

		/// <summary>
		/// Clears the four request-level values on the base class, besides what base.ResetState
		/// resets, so none of them leaks into the next request.
		/// </summary>
		protected internal override void ResetState() {
			base.ResetState();
			base.dny("");
			base.dnn("");
			base.dnu("");
			base.SetRange("");
		}

		/// <summary>
		/// An x-ms-error-code header turns an otherwise completed response into an exception: 603
		/// when the message contains AuthenticationFailed, and 600 otherwise. A failure while
		/// building the message is ignored, and an empty message throws nothing.
		/// </summary>
		protected internal override void OnRequestComplete() {
			string errorCode = FindCookie("x-ms-error-code");
			if (W(errorCode) > 0) {
				TextBuilder2 message = new TextBuilder2();
				try {
					message.Y("Server Error [%s]: ", new object[] { errorCode });
					message.R(NO(ID()));
				} catch (Exception) {
				}

				if (message.S() != 0) {
					if (message.yt("AuthenticationFailed")) {
						throw new PgpException(603, message.b());
					}

					throw new PgpException(600, message.b());
				}
			}
		}

		/// <summary>
		/// Always throws. The XML error body supplies code, message, reason and header name when
		/// present, and a body that cannot be parsed gives a fixed message with code 600.
		/// </summary>
		protected internal override void HandleErrorResponse(TextBuilder2 body) {
			TextBuilder2 message = new TextBuilder2();
			base.D();
			try {
				base.y.I(body.b());
				base.y.Km();
				U("/Error/Code");
				message.Y("Server Error [%s]", new object[] { base.l() });

				if (G("/Error/Message")) {
					message.R(": ");
					message.R(base.l());
				}

				if (G("/Error/Reason")) {
					message.R(" (Reason: ");
					message.R(base.l());
					message.t(')');
				}

				if (G("/Error/HeaderName")) {
					message.R(" (HeaderName: ");
					message.R(base.l());
					message.t(')');
				}
			} catch (Exception) {
				message.V("Unable to parse the response error from the received data.");
			}

			if (message.yt("AuthenticationFailed")) {
				throw new PgpException(603, message.b());
			}

			throw new PgpException(600, message.b());
		}

		/// <summary>
		/// Progress only reaches the owner when it implements IEventWriter; with no writer this
		/// does nothing.
		/// </summary>
		public override void OnFragmentProgress(int current, int total, bool[] cancel) {
			bool b = eventWriter == null;
			if (!b) {
				eventWriter.WriteCounters(current, total, cancel);
			}
		}

		/// <summary>
		/// Explicit interface form that routes through OnFragmentProgress, so a subclass override
		/// of that method also sees counters sent through the interface.
		/// </summary>
		void IEventWriter.WriteCounters(int current, int total, bool[] cancel) {
			OnFragmentProgress(current, total, cancel);
		}

		/// <summary>
		/// Called for each entry from GetResourceProperties and ParseDirectoryListing; the values
		/// are forwarded only when an owner writer exists.
		/// </summary>
		public void WriteEntry(string name, string etag, string path, int type, string modified, long size, string share) {
			bool b = eventWriter == null;
			if (!b) {
				eventWriter.WriteEntry(name, etag, path, type, modified, size, share);
			}
		}

		/// <summary>
		/// Called once per share from the list parsers and GetShareStats, and forwarded only when
		/// an owner writer exists.
		/// </summary>
		public void WriteSummary(string name, string etag, string modified, int quota) {
			bool b = eventWriter == null;
			if (!b) {
				eventWriter.WriteSummary(name, etag, modified, quota);
			}
		}
	}
}
