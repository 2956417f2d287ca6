/*
 * Drives the Box REST API for a caller: file and folder ids carry an "f:" or "d:" prefix, request
 * URLs are built under api.box.com/2.0 or upload.box.com, JSON bodies are assembled through the
 * inherited fkl builder, and responses are read back by JSON path into BoxItem, CurrentUser2 and
 * MetadataOperation objects. Each public operation validates its ids, builds a URL and body, then
 * calls SendMessage; the overridden SendRequest turns ExtraHeaders and queryParams into the query
 * string through BuildUrl, executes, logs and calls ResetState. ResetState clears the per-request
 * flags omitContentType and skipQueryParams unless holdRequestState is set. Listings page through
 * markers or offsets kept in fields between calls, and uploads go either as one multipart request
 * or through a chunked upload session whose resume data lives in resumeUrl, StartByte and
 * FragmentSize. Reset must run at construction and again on Restart so all of this state starts
 * from defaults.
 */
namespace QueryRewriting
{
	using System;

	/// <summary>
	/// Implements IAuditWriter itself and also keeps the owner's IAuditWriter when the owner has
	/// one; every progress, summary and detail event raised here is forwarded to that owner and
	/// silently dropped when the owner does not implement the interface.
	/// </summary>
	internal class BoxResourceClient : BoxClientBase, IAuditWriter, IBoxRequestHandler, IStreamWriter2 {
		/// <summary>
		/// Shared-link access level, kept within 0-2 by its setter; WriteAccessName turns 1 into
		/// "company", 2 into "collaborators" and anything else into "open".
		/// </summary>
		private int createLinkAccess;
		/// <summary>
		/// Sent as can_download in the shared-link permissions, but only while createLinkAccess is
		/// not 2.
		/// </summary>
		private bool createLinkAllowDownloads;
		/// <summary>
		/// 0 downloads file content through /content; 1 downloads a thumbnail using thumbnailFormat
		/// and thumbnailSize.
		/// </summary>
		private int downloadType;
		/// <summary>
		/// When true, UploadMultipart adds a hash header built by ComputeSha1 to single-request
		/// uploads; chunked uploads always send a Digest header regardless.
		/// </summary>
		private bool hashSimpleUploads;
		/// <summary>
		/// -1 sends no limit parameter; 1-1000 is sent as limit for folder, trash and version
		/// listings.
		/// </summary>
		private int maxResults;
		/// <summary>
		/// Same rule as maxResults but for search, with an upper bound of 200.
		/// </summary>
		private int maxSearchResults;
		private int thumbnailFormat;
		private int thumbnailSize;
		private MultipartBody multipartBody;
		private OAuthAuthenticator oauth;
		/// <summary>
		/// One-request flag: SendRequest blanks the content type for the next request and restores
		/// it afterwards; ResetState clears the flag.
		/// </summary>
		private bool omitContentType;
		/// <summary>
		/// One-request flag: while set, BuildUrl does not copy queryParams into the URL, which
		/// keeps caller parameters off session, link and upload calls; ResetState clears it.
		/// </summary>
		private bool skipQueryParams;
		/// <summary>
		/// Kind passed to the last ListItems call, or -1 before any; a stored marker for folder or
		/// trash listings is only reused when the new call has the same kind.
		/// </summary>
		private int lastListKind;
		/// <summary>
		/// While true, ResetState does nothing, so flags and extra headers survive across
		/// FetchResource's first request and its /trash retry.
		/// </summary>
		private bool holdRequestState;
		private CurrentUser2 currentUser = new CurrentUser2();
		/// <summary>
		/// Filled by LoadMetadata, edited by the caller, and read by SendMetadataChanges, which
		/// picks operations by index and matching resource, scope and template.
		/// </summary>
		private ObjectList2 metadataOperations = new ObjectList2();
		/// <summary>
		/// Caller-added name/value pairs from SendQueryRequest; BuildUrl appends them to each
		/// request unless skipQueryParams is set for that request.
		/// </summary>
		private ObjectList2 queryParams = new ObjectList2();
		/// <summary>
		/// Holds the results of listings and LoadItemDetails; FindResource also searches it as a
		/// local cache before DeleteResource or SyncResource act on an id.
		/// </summary>
		private ObjectList2 resources = new ObjectList2();
		/// <summary>
		/// A non-empty value set by the caller makes SendRequest skip the OAuth step that would
		/// otherwise call base.SetUserAgent before each request.
		/// </summary>
		private TextBuilder2 userAgent = new TextBuilder2();
		private TextBuilder2 createLinkExpiration = new TextBuilder2();
		/// <summary>
		/// The literal text "null" asks UpdateSharedLink to clear the password; an empty value
		/// leaves the password out of the body.
		/// </summary>
		private TextBuilder2 createLinkPassword = new TextBuilder2();
		/// <summary>
		/// Comma-separated field list sent as the fields parameter of LoadCurrentUser.
		/// </summary>
		private TextBuilder2 defaultAccountFields = new TextBuilder2();
		/// <summary>
		/// Comma-separated field list sent as the fields parameter of item fetches, listings
		/// (except versions) and updates.
		/// </summary>
		private TextBuilder2 defaultResourceFields = new TextBuilder2();
		/// <summary>
		/// Comma-separated indexes into metadataOperations; when set, a patch sends only the listed
		/// operations and in that order, skipping indexes out of range.
		/// </summary>
		private TextBuilder2 metadataUpdateOrder = new TextBuilder2();
		/// <summary>
		/// Receives downloaded content in CompleteDownload and serves as upload data when no
		/// stream, local path or temp file supplies it.
		/// </summary>
		private ByteBuffer3 fileBytes = new ByteBuffer3();
		/// <summary>
		/// For folder listings holds next_marker from the response; for trash listings holds the
		/// next offset computed by UpdateNextOffset.
		/// </summary>
		private TextBuilder2 listMarker = new TextBuilder2();
		/// <summary>
		/// Status endpoint of the active upload session, set by ParseUploadSession; /parts and
		/// /commit are appended to it, and fragment requests are sent to it directly.
		/// </summary>
		private TextBuilder2 resumeUrl = new TextBuilder2();
		/// <summary>
		/// Retry-After value from the last thumbnail download; cleared before each thumbnail
		/// request.
		/// </summary>
		private TextBuilder2 retryAfter = new TextBuilder2();
		private TextBuilder2 searchOffset = new TextBuilder2();
		private TextBuilder2 clientCreatedTime = new TextBuilder2();
		private TextBuilder2 clientModifiedTime = new TextBuilder2();
		private TextBuilder2 uploadExpDate = new TextBuilder2();
		/// <summary>
		/// Sent as the version parameter on file downloads and size lookups, and as the version
		/// field when copying a file.
		/// </summary>
		private TextBuilder2 versionId = new TextBuilder2();
		private TextBuilder2 versionsMarker = new TextBuilder2();
		private IAuditWriter auditWriter = null;
		/// <summary>
		/// When set, UploadMultipart stages the multipart body in this local file and deletes it
		/// afterwards, even if the request fails.
		/// </summary>
		private TextBuilder2 uploadTempFile = new TextBuilder2();

		/// <summary>
		/// Wires the OAuth helper to the Box authorize and token endpoints, then runs Reset so
		/// every field starts from its default.
		/// </summary>
		public BoxResourceClient(object owner, object context) : base(owner, context) {
			if (owner is IAuditWriter) {
				this.auditWriter = (IAuditWriter)owner;
			}
			multipartBody = new MultipartBody(owner, context);
			oauth = new OAuthAuthenticator(null, context, this);
			// Box authorize and token endpoints; Reset repeats this same call when
			// base.OAuthResetData is set.
			oauth.c("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
			oauth.t().F(3);
			Reset();
		}

		/// <summary>
		/// Restores every option and result field to its default; both the constructor and Restart
		/// depend on it, so a new field that holds per-session state must also be cleared here.
		/// </summary>
		private void Reset() {
			createLinkAccess = 0;
			createLinkAllowDownloads = true;
			downloadType = 0;
			base.FragmentSize = -1;
			hashSimpleUploads = false;
			omitContentType = false;
			skipQueryParams = false;
			// -1 matches no listing kind, so the first ListItems after a reset never continues
			// from an old marker.
			lastListKind = -1;
			maxResults = -1;
			maxSearchResults = -1;
			holdRequestState = false;
			thumbnailFormat = 0;
			thumbnailSize = 0;
			// JSON is the default content type; methods that switch to another type restore the
			// previous one in a finally block.
			this.dnn("application/json");
			Ri(1);
			currentUser.S();
			createLinkExpiration.c();
			createLinkPassword.c();
			defaultAccountFields.V("address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role,space_amount,space_used,status,type");
			defaultResourceFields.V("content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at,file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purged_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");
			metadataOperations.Clear();
			metadataUpdateOrder.c();
			multipartBody.BR();
			queryParams.Clear();
			resources.Clear();
			fileBytes.Y();
			listMarker.c();
			resumeUrl.c();
			retryAfter.c();
			searchOffset.c();
			uploadTempFile.c();
			clientCreatedTime.c();
			clientModifiedTime.c();
			uploadExpDate.c();
			versionId.c();
			versionsMarker.c();
			userAgent.c();
			// OAuth endpoints are set again only when base.OAuthResetData requests it; otherwise
			// the helper keeps its current configuration across restarts.
			if (base.OAuthResetData) {
				oauth.c("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
				oauth.t().F(3);
			}
		}

		public CurrentUser2 GetCurrentUser() {
			return currentUser;
		}

		/// <summary>
		/// Stores the value locally as well, because SendRequest checks whether the caller set one
		/// before applying the OAuth value.
		/// </summary>
		public override void SetUserAgent(string value) {
			userAgent.V(value);
			base.SetUserAgent(value);
		}

		public override string GetUserAgent() {
			return userAgent.b();
		}

		public int GetCreateLinkAccess() {
			return createLinkAccess;
		}

		public void SetCreateLinkAccess(int value) {
			// Only 0, 1 and 2 are accepted; anything else throws before the field changes.
			if (value < 0 || value > 2) {
				throw new PgpException(202, "CreateLinkAccess must be set to 0, 1, or 2.");
			}
			createLinkAccess = value;
		}

		public int GetDownloadType() {
			return downloadType;
		}

		public void SetDownloadType(int value) {
			if (value < 0 || value > 1) {
				throw new PgpException(202, "DownloadType must be set to 0 or 1.");
			}
			downloadType = value;
		}

		public int GetMaxResults() {
			return maxResults;
		}

		public void SetMaxResults(int value) {
			// Accepts -1 (no limit) or 1 through 1000: 0 and -5 are rejected by the first test,
			// 1001 by the second.
			if ((value != -1 && value < 1) || value > 1000) {
				throw new PgpException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = value;
		}

		public int GetMaxSearchResults() {
			return maxSearchResults;
		}

		public void SetMaxSearchResults(int value) {
			// Accepts -1 (no limit) or 1 through 200; 201 is rejected.
			if ((value != -1 && value < 1) || value > 200) {
				throw new PgpException(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
			}
			maxSearchResults = value;
		}

		public ObjectList2 GetMetadataOperations() {
			return metadataOperations;
		}

		public ObjectList2 GetQueryParams() {
			return queryParams;
		}

		public byte[] GetFileBytes() {
			return fileBytes.c();
		}

		public void SetFileBytes(byte[] value) {
			fileBytes.b(value);
		}

		public string GetListMarker() {
			return listMarker.b();
		}

		public void SetListMarker(string value) {
			listMarker.V(value);
		}

		public ObjectList2 GetResources() {
			return resources;
		}

		public string GetResumeUrl() {
			return resumeUrl.b();
		}

		public void SetResumeUrl(string value) {
			resumeUrl.V(value);
		}

		public string GetSearchOffset() {
			return searchOffset.b();
		}

		public void SetSearchOffset(string value) {
			searchOffset.V(value);
		}

		public int GetThumbnailFormat() {
			return thumbnailFormat;
		}

		public void SetThumbnailFormat(int value) {
			if (value < 0 || value > 1) {
				throw new PgpException(202, "ThumbnailFormat must be set to 0 or 1");
			}
			thumbnailFormat = value;
		}

		public int GetThumbnailSize() {
			return thumbnailSize;
		}

		public void SetThumbnailSize(int value) {
			// Each value 0-6 selects a pixel size in WriteThumbnailDimension: 0 is 32, 3 is 128, 6
			// is 320.
			if (value < 0 || value > 6) {
				throw new PgpException(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
			}
			thumbnailSize = value;
		}

		public string GetVersionsMarker() {
			return versionsMarker.b();
		}

		public void SetVersionsMarker(string value) {
			versionsMarker.V(value);
		}

		public HttpSettings GetOAuthSettings() {
			return oauth.t();
		}

		public override void Restart() {
			base.Restart();
			Reset();
		}

		/// <summary>
		/// Reads the index carried by the option and throws 605 when it falls outside the resources
		/// list, so resource options never index past the end.
		/// </summary>
		private BoxItem GetResourceAt(ConfigReader option) {
			int index = option.S();
			if (index < 0 || index >= resources.Count) {
				throw new PgpException(605, "Invalid index.");
			}
			return (BoxItem)resources[index];
		}

		/// <summary>
		/// Each recognized name has two branches chosen by the k check: one returns the current
		/// value as text, the other stores the option's value and returns an empty string. Names
		/// that only have the returning branch fall through to the later checks, so storing them
		/// ends in base.ApplyOption.
		/// </summary>
		protected internal override string ApplyOption(ConfigReader option) {
			if (option.U("AccountMaxFileSize") && option.k()) {
				return string.Concat((object)currentUser.X());
			}
			if (option.U("ClientCreatedTime")) {
				if (option.k()) {
					return clientCreatedTime.b();
				}
				clientCreatedTime.V(option.J());
				return "";
			}
			if (option.U("ClientModifiedTime")) {
				if (option.k()) {
					return clientModifiedTime.b();
				}
				clientModifiedTime.V(option.J());
				return "";
			}
			if (option.U("CreateLinkAccess")) {
				if (option.k()) {
					return string.Concat((object)GetCreateLinkAccess());
				}
				SetCreateLinkAccess(option.l());
				return "";
			}
			if (option.U("CreateLinkAllowDownloads")) {
				if (option.k()) {
					return createLinkAllowDownloads ? "True" : "False";
				}
				createLinkAllowDownloads = option.X();
				return "";
			}
			if (option.U("CreateLinkExpiration")) {
				if (option.k()) {
					return createLinkExpiration.b();
				}
				createLinkExpiration.V(option.J());
				return "";
			}
			if (option.U("CreateLinkPassword")) {
				if (option.k()) {
					return createLinkPassword.b();
				}
				createLinkPassword.V(option.J());
				return "";
			}
			if (option.U("DefaultAccountFields")) {
				if (option.k()) {
					return defaultAccountFields.b();
				}
				defaultAccountFields.V(option.J());
				return "";
			}
			if (option.U("DefaultResourceFields")) {
				if (option.k()) {
					return defaultResourceFields.b();
				}
				defaultResourceFields.V(option.J());
				return "";
			}
			if (option.U("HashSimpleUploads")) {
				if (option.k()) {
					return hashSimpleUploads ? "True" : "False";
				}
				hashSimpleUploads = option.X();
				return "";
			}
			if (option.U("MaxResults")) {
				if (option.k()) {
					return string.Concat((object)GetMaxResults());
				}
				SetMaxResults(option.l());
				return "";
			}
			if (option.U("MaxSearchResults")) {
				if (option.k()) {
					return string.Concat((object)GetMaxSearchResults());
				}
				SetMaxSearchResults(option.l());
				return "";
			}
			if (option.U("MetadataUpdateOrder")) {
				if (option.k()) {
					return metadataUpdateOrder.b();
				}
				metadataUpdateOrder.V(option.J());
				return "";
			}
			// Resource options read from the item at the index carried by the option;
			// GetResourceAt enforces the bounds.
			if (option.U("ResourceClientCreatedTime") && option.k()) {
				return GetResourceAt(option).c();
			}
			if (option.U("ResourceClientModifiedTime") && option.k()) {
				return GetResourceAt(option).k();
			}
			if (option.U("ResourceExpirationTime") && option.k()) {
				return GetResourceAt(option).l();
			}
			if (option.U("ResourcePurgeTime") && option.k()) {
				return GetResourceAt(option).Si();
			}
			if (option.U("ResourceSharedLinkCanDownload") && option.k()) {
				return GetResourceAt(option).Sk() ? "True" : "False";
			}
			if (option.U("ResourceSharedLinkDownloadURL") && option.k()) {
				return GetResourceAt(option).SY();
			}
			if (option.U("ResourceSharedLinkExpiration") && option.k()) {
				return GetResourceAt(option).Sa();
			}
			if (option.U("RetryAfter")) {
				if (option.k()) {
					return retryAfter.b();
				}
				retryAfter.V(option.J());
				return "";
			}
			if (option.U("ThumbnailFormat")) {
				if (option.k()) {
					return string.Concat((object)GetThumbnailFormat());
				}
				SetThumbnailFormat(option.l());
				return "";
			}
			if (option.U("ThumbnailSize")) {
				if (option.k()) {
					return string.Concat((object)GetThumbnailSize());
				}
				SetThumbnailSize(option.l());
				return "";
			}
			if (option.U("UploadExpDate") && option.k()) {
				return uploadExpDate.b();
			}
			// Both names report base.FragmentSize; storing is ignored and returns an empty string,
			// so the size only changes through ParseUploadSession's part_size.
			if (option.U("UploadFragmentSize") || option.U("FragmentSize")) {
				if (option.k()) {
					return string.Concat((object)base.FragmentSize);
				}
				return "";
			}
			if (option.U("UploadTempFile")) {
				if (option.k()) {
					return uploadTempFile.b();
				}
				uploadTempFile.V(option.J());
				return "";
			}
			if (option.U("VersionId")) {
				if (option.k()) {
					return versionId.b();
				}
				versionId.V(option.J());
				return "";
			}
			// Options the OAuth helper recognizes are answered by it and never reach the base
			// class.
			if (oauth != null && oauth.b(option)) {
				return oauth.X(option);
			}
			// A LogLevel value is passed to the OAuth helper and then still handled by
			// base.ApplyOption below.
			if (option.U("LogLevel") && !option.k()) {
				oauth.X(option);
			}
			return base.ApplyOption(option);
		}

		/// <summary>
		/// Ends the session at resumeUrl and then clears resumeUrl, uploadExpDate, StartByte and
		/// FragmentSize so the next upload starts a fresh session instead of resuming.
		/// </summary>
		public void AbortUploadSession() {
			this.ValidateArgument(resumeUrl.b(), "ResumeURL must be set before calling this method.");
			skipQueryParams = true;
			DispatchMessage(resumeUrl.b(), 6, "", false);
			resumeUrl.c();
			uploadExpDate.c();
			StartByte = 0L;
			base.FragmentSize = -1;
		}

		public void SendQueryRequest(string name, string value) {
			SetHeader(queryParams, name, value, false);
		}

		public void RefreshAuthToken() {
			oauth.J(true);
			base.SetUserAgent(oauth.A());
		}

		/// <summary>
		/// ResourceId may be a file or folder; ParentId must be a folder or empty, and an empty one
		/// targets folder 0. The new id returned carries the same prefix as the source, taken from
		/// the response id or the first entry.
		/// </summary>
		public string CopyFile(string resourceId, string parentId, string name) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);
			TextBuilder2 url = new TextBuilder2();
			bool isFile = IsFileId(resourceId);
			BuildResourceUrl("/copy", resourceId, url);
			V();
			fkl.Tb();
			A("name", name, 2);
			fkl.Z("parent");
			fkl.Tb();
			X("id", StripPrefix(((CryptoSettings)this).W(parentId) > 0 ? parentId : "d:0"));
			fkl.TD();
			// Only file copies send the configured VersionId; folder copies pass an empty value.
			A("version", isFile ? versionId.b() : "", 2);
			fkl.TD();
			SendMessage(url.b(), 2, fkl.k());
			return ParseResourceId(isFile);
		}

		/// <summary>
		/// Posts the name and parent to the folders endpoint; the returned id always gets the "d:"
		/// prefix.
		/// </summary>
		public string CreateFolder(string folderName, string parentId) {
			this.ValidateArgument(folderName, "FolderName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);
			V();
			fkl.Tb();
			X("name", folderName);
			fkl.Z("parent");
			fkl.Tb();
			X("id", StripPrefix(((CryptoSettings)this).W(parentId) > 0 ? parentId : "d:0"));
			fkl.TD();
			fkl.TD();
			SendMessage("https://api.box.com/2.0/folders", 2, fkl.k());
			return ParseResourceId(false);
		}

		public string CreateSharedLink(string resourceId) {
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			// An empty id targets folder 0; the link URL is read from shared_link/url of the
			// update response.
			UpdateSharedLink(((CryptoSettings)this).W(resourceId) > 0 ? resourceId : "d:0", false);
			base.D("/json/shared_link/url");
			return base.D();
		}

		/// <summary>
		/// Sends the full set form (patch false); a scope or template for which W returns zero
		/// falls back to "global" and "properties".
		/// </summary>
		public void SetMetadata(string resourceId, string scope, string template) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			SendMetadataChanges(resourceId, ((CryptoSettings)this).W(scope) > 0 ? scope : "global", ((CryptoSettings)this).W(template) > 0 ? template : "properties", false);
		}

		public string GetExpiringEmbedLink(string fileId) {
			ValidateResourceId("FileId", fileId, true, false, false);
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("", fileId, url);
			// Asks only for expiring_embed_link, whose URL is then read from the response.
			this.AddExtraHeader("fields", "expiring_embed_link");
			skipQueryParams = true;
			SendMessage(url.b(), 1, "");
			base.D("/json/expiring_embed_link/url");
			return this.I();
		}

		/// <summary>
		/// Sends action 6 with no body to /metadata/{scope}/{template}, the same action
		/// DeleteResource uses.
		/// </summary>
		public void UpdateMetadata(string resourceId, string scope, string template) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("/metadata", resourceId, url);
			url.m("/%s/%s", new object[] {
				((CryptoSettings)this).W(scope) > 0 ? scope : "global",
				((CryptoSettings)this).W(template) > 0 ? template : "properties"
			});
			SendMessage(url.b(), 6, "");
		}

		/// <summary>
		/// Needs the item's trashed state and etag first, taken from the resources cache when
		/// present or fetched otherwise. A trashed item is addressed through /trash, an etag
		/// becomes an If-Match header, and folders get recursive=true.
		/// </summary>
		public void DeleteResource(string resourceId) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			BoxItem item = new BoxItem();
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 headers = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			GetResource(resourceId, item);
			BuildResourceUrl("", resourceId, url);
			// The value read from Bx is kept so the finally block can hand it back to dnu, leaving
			// this call's If-Match line out of later requests.
			savedHeaders.V(Bx());
			try {
				if (item.Sm()) {
					url.R("/trash");
				}
				if (((CryptoSettings)this).W(item.X()) > 0) {
					headers.Y("If-Match: %s\r\n", new object[] { item.X() });
				}
				if (IsFolderId(resourceId)) {
					this.AddExtraHeader("recursive", "true");
				}
				dnu(headers.b());
				SendMessage(url.b(), 6, "");
			} finally {
				dnu(savedHeaders.b());
				ResetState();
			}
		}

		public void DownloadFile(string fileId) {
			if (((CryptoSettings)this).W(fileId) == 0) {
				throw new PgpException(604, "FileId must be specified when calling this method.");
			}
			if (!IsFileId(fileId)) {
				throw new PgpException(607, "The specified resource is a folder and cannot be downloaded.");
			}
			TextBuilder2 path = new TextBuilder2();
			long size = -1L;
			bool isFile;
			// File content: the size is looked up first (-1 if that fails) and passed on for the
			// transfer; the configured version is added when set.
			if (downloadType == 0) {
				size = GetFileSize(fileId, versionId.b());
				path.V("/content");
				this.AddOptionalHeader("version", versionId.b());
				isFile = true;
			} else {
				TextBuilder2 value = new TextBuilder2();
				// Thumbnail: the URL suffix and the min_height and min_width values come from the
				// format and size settings, e.g. format 1 with size 3 gives /thumbnail.png with
				// both dimensions 128.
				WriteThumbnailExtension(thumbnailFormat, value);
				path.Y("/thumbnail.%s", new object[] { value.b() });
				WriteThumbnailDimension(thumbnailSize, value);
				this.AddExtraHeader("min_height", value.b());
				this.AddExtraHeader("min_width", value.b());
				retryAfter.c();
				isFile = false;
			}
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl(path.b(), fileId, url);
			DownloadContent(url.b(), isFile, size);
			// A non-empty Retry-After after a thumbnail request means no image yet; error 700 is
			// thrown and retryAfter stays readable through the RetryAfter option.
			if (downloadType == 1) {
				retryAfter.V(this.FindCookie("Retry-After"));
				if (retryAfter.S() > 0) {
					throw new PgpException(700, "The thumbnail is not ready yet; retry the request later.");
				}
			}
		}

		/// <summary>
		/// Reads the users/me endpoint with the configured account fields and parses the result
		/// into currentUser.
		/// </summary>
		public void LoadCurrentUser() {
			omitContentType = true;
			this.AddExtraHeader("fields", defaultAccountFields.b());
			SendMessage("https://api.box.com/2.0/users/me", 1, "");
			currentUser.S();
			ParseUser(currentUser);
		}

		/// <summary>
		/// An empty id loads folder 0; the resources list is replaced by this single item so
		/// resource options index 0 refer to it.
		/// </summary>
		public void LoadItemDetails(string resourceId) {
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			BoxItem item = new BoxItem();
			FetchResource(((CryptoSettings)this).W(resourceId) > 0 ? resourceId : "d:0", item);
			resources.Clear();
			resources.Add((object)item);
			WriteDetail(item.U(), item.G(), item.m(), item.SX(), item.J(), item.R(), item.Sf(), item.Sl(), item.X(), item.H(), item.Sm(), item.SS());
		}

		public void LoadMetadata(string resourceId, string scope, string schema) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			int scopeLength = ((CryptoSettings)this).W(scope);
			int schemaLength = ((CryptoSettings)this).W(schema);
			// Scope and schema must both be given or both omitted: ("enterprise", "") throws, ("",
			// "") lists every instance, and both present loads one instance.
			if ((scopeLength > 0 && schemaLength == 0) || (scopeLength == 0 && schemaLength > 0)) {
				throw new PgpException(202, "Scope and Schema must be specified together or not at all when calling this method.");
			}
			bool listAll = scopeLength == 0;
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("/metadata", resourceId, url);
			if (!listAll) {
				url.m("/%s/%s", new object[] { scope, schema });
			}
			SendMessage(url.b(), 1, "");
			// The list is cleared only after the request succeeds, so a failed call leaves the
			// previous operations in place.
			metadataOperations.Clear();
			if (listAll) {
				ParseMetadataEntries();
			} else {
				ParseMetadataInstance("/json");
			}
		}

		public void ListFolderItems(string folderId) {
			// A folderId matching "trash" selects the trash listing (kind 2) instead of a folder;
			// an empty id lists folder 0.
			if (I("trash", folderId) == 0) {
				ListItems(2, "d:trash");
			} else {
				ValidateResourceId("ResourceId", folderId, false, true, true);
				ListItems(0, ((CryptoSettings)this).W(folderId) > 0 ? folderId : "d:0");
			}
		}

		public void ListFileVersions(string fileId) {
			ValidateResourceId("FileId", fileId, true, false, false);
			ListItems(3, fileId);
		}

		/// <summary>
		/// Writes a lock object with type "lock", the optional expires_at, and
		/// is_download_prevented as the inverse of allowDownload.
		/// </summary>
		public void LockFile(string fileId, string expiresAt, bool allowDownload) {
			ValidateResourceId("FileId", fileId, true, false, false);
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("", fileId, url);
			V();
			fkl.Tb();
			fkl.Z("lock");
			fkl.Tb();
			X("type", "lock");
			A("expires_at", expiresAt, 2);
			Y("is_download_prevented", !allowDownload);
			fkl.TD();
			fkl.TD();
			SendMessage(url.b(), 5, fkl.k());
		}

		/// <summary>
		/// Builds a BoxItem holding only id, type, parent and name; UpdateResource in move-only
		/// mode sends just the parent and name, so other attributes stay as they are.
		/// </summary>
		public void CreateItem(string resourceId, string parentId, string name) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);
			BoxItem item = new BoxItem();
			item.J(resourceId);
			item.YQ(IsFileId(resourceId) ? 0 : 1);
			item.Yr(((CryptoSettings)this).W(parentId) > 0 ? parentId : "d:0");
			item.YY(name);
			UpdateResource(item, true);
		}

		/// <summary>
		/// Reads the session status at resumeUrl so ParseUploadSession can refresh the expiry, part
		/// size and resume position.
		/// </summary>
		public void FinishUpload() {
			this.ValidateArgument(resumeUrl.b(), "ResumeURL must be set before calling this method.");
			skipQueryParams = true;
			SendMessage(resumeUrl.b(), 1, "");
			ParseUploadSession();
		}

		/// <summary>
		/// Promotes an existing version by sending a file_version reference to /versions/current.
		/// </summary>
		public void SetFileVersion(string fileId, string version) {
			ValidateResourceId("FileId", fileId, true, false, false);
			this.ValidateArgument(version, "VersionId must be specified when calling this method.");
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 body = new TextBuilder2();
			BuildResourceUrl("/versions/current", fileId, url);
			body.Y("{\"type\":\"file_version\",\"id\":\"%s\"}", new object[] { version });
			SendMessage(url.b(), 2, body.b());
		}

		/// <summary>
		/// The parent entry is written only when a ParentId is given, so an empty one leaves the
		/// folder where it is.
		/// </summary>
		public void UpdateFolder(string resourceId, string parentId, string name) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("", resourceId, url);
			V();
			fkl.Tb();
			A("name", name, 2);
			if (((CryptoSettings)this).W(parentId) > 0) {
				fkl.Z("parent");
				fkl.Tb();
				X("id", StripPrefix(parentId));
				fkl.TD();
			}
			fkl.TD();
			// When the body comes out as "{}", the builder is reset with V and the request goes
			// without a content type.
			if (D("{}", fkl.k()) == 0) {
				V();
				omitContentType = true;
			}
			SendMessage(url.b(), 2, fkl.k());
		}

		public void RemoveSharedLink(string resourceId) {
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			UpdateSharedLink(((CryptoSettings)this).W(resourceId) > 0 ? resourceId : "d:0", true);
		}

		public void SearchItems(string query) {
			ListItems(1, query);
		}

		public void SendApiRequest(string httpMethod, string requestPath, string body) {
			int action = ((TransferCore)this).ParseHttpAction(httpMethod, 1);
			if (action != 1 && action != 2 && action != 3 && action != 5 && action != 6) {
				throw new PgpException(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");
			}
			if (((CryptoSettings)this).W(requestPath) == 0) {
				throw new PgpException(202, "RequestPath must not be empty.");
			}
			TextBuilder2 url = new TextBuilder2();
			url.V("https://api.box.com/2.0");
			if (requestPath[0] != '/') {
				url.t('/');
			}
			url.R(requestPath);
			if (((CryptoSettings)this).W(body) == 0) {
				omitContentType = true;
			}
			// The raw response is collected into fileBytes rather than parsed by JSON path as the
			// other methods do.
			RunTransfer(false, -1L, false);
			DispatchMessage(url.b(), action, body, false);
			CompleteDownload(fileBytes, false);
			if (this.G()) {
				TextBuilder2 text = new TextBuilder2();
				ReadErrorText(text);
				HandleSuccessResponse(text);
			}
		}

		public void UnlockFile(string fileId) {
			ValidateResourceId("FileId", fileId, true, false, false);
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("", fileId, url);
			// Sending "lock" as null is how this class removes a lock.
			SendMessage(url.b(), 5, "{\"lock\":null}");
		}

		public void AddMetadata(string resourceId, string scope, string template) {
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			SendMetadataChanges(resourceId, ((CryptoSettings)this).W(scope) > 0 ? scope : "global", ((CryptoSettings)this).W(template) > 0 ? template : "properties", true);
		}

		/// <summary>
		/// Works on the copy held in resources, not a fresh fetch, so the caller must have listed
		/// or loaded the item and edited it first. For a file, the attributes update is followed by
		/// a content upload as a new version, which UploadFile skips when there is no data.
		/// </summary>
		public void SyncResource(string resourceId) {
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			BoxItem item = FindResource(((CryptoSettings)this).W(resourceId) > 0 ? resourceId : "d:0");
			if (item == null) {
				TextBuilder2 message = new TextBuilder2();
				message.V("Could not find an item in the Resource");
				message.R("s collection property");
				message.R(" with the specified resource Id.");
				throw new PgpException(604, message.b());
			}
			UpdateResource(item, false);
			if (item.SX() == 0) {
				BoxItem updated = new BoxItem();
				ParseResource("/json", updated);
				UploadFile(updated, true);
			}
		}

		/// <summary>
		/// Uploads a new file into ParentId (folder 0 when empty) and returns its id with the "f:"
		/// prefix.
		/// </summary>
		public string CreateFile(string fileName, string parentId) {
			this.ValidateArgument(fileName, "FileName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);
			BoxItem item = new BoxItem();
			item.YY(fileName);
			item.Yr(((CryptoSettings)this).W(parentId) > 0 ? parentId : "d:0");
			UploadFile(item, false);
			return ParseResourceId(true);
		}

		/// <summary>
		/// Writes one JSON Patch operation: op from the operation kind and path "/" plus the
		/// escaped name. add, replace and test carry a value, copy and move carry a from pointer,
		/// and remove carries neither.
		/// </summary>
		private void WritePatchOperation(MetadataOperation operation, bool asText) {
			TextBuilder2 value = new TextBuilder2();
			fkl.Tb();
			WriteOperationName(operation.b(), value);
			X("op", value.b());
			value.V("/");
			value.R(EscapePointer(operation.U()));
			X("path", value.b());
			switch (operation.b()) {
			case 1:
			case 2:
			case 6:
				fkl.Z("value");
				WriteOperationValue(operation, asText);
				break;
			case 3:
			case 4:
				value.V("/");
				value.R(EscapePointer(operation.N()));
				X("from", value.b());
				break;
			}
			fkl.TD();
		}

		private void WriteOperationValue(MetadataOperation operation, bool asText) {
			// asText is true only for the global properties template; outside it, a value of type
			// 2 is split on commas and written as a list, and type 1 is written with kind 3
			// instead of 2.
			if (!asText && operation.l() == 2) {
				StringList3 values = new StringList3();
				this.ReadLinesInto(operation.J(), ",", values);
				D("", values, 2);
			} else {
				int kind = !asText && operation.l() == 1 ? 3 : 2;
				fkl.D(operation.J(), kind);
			}
		}

		private void BuildResourceUrl(string suffix, string resourceId, TextBuilder2 url) {
			if (IsFileId(resourceId)) {
				url.V("https://api.box.com/2.0/files");
			} else if (IsFolderId(resourceId)) {
				url.V("https://api.box.com/2.0/folders");
			} else {
				throw new PgpException(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
			}
			url.t('/');
			url.R(StripPrefix(resourceId));
			url.R(suffix);
		}

		/// <summary>
		/// The next offset is the value read at /json/offset plus /json/limit and is kept only
		/// while it is positive and below total_count: offset 100, limit 100, total 250 gives 200,
		/// but offset 200 gives 300 and the target stays empty, ending paging.
		/// </summary>
		private void UpdateNextOffset(TextBuilder2 offset) {
			offset.c();
			if (p("/json/total_count") && p("/json/limit") && this.k("/json/offset")) {
				int next = base.O();
				base.D("/json/limit");
				next += base.O();
				base.D("/json/total_count");
				if (next > 0 && next < base.O()) {
					offset.J(next);
				}
			}
		}

		/// <summary>
		/// The flags pick the accepted forms: ParentId checks pass false, true, true, so "" and
		/// "d:5" are valid while "f:5" throws 604 naming the parameter.
		/// </summary>
		private void ValidateResourceId(string name, string value, bool allowFile, bool allowFolder, bool allowEmpty) {
			bool valid = (allowEmpty && ((CryptoSettings)this).W(value) == 0)
				|| (allowFile && IsFileId(value))
				|| (allowFolder && IsFolderId(value));
			if (!valid) {
				TextBuilder2 message = new TextBuilder2();
				message.Y("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, name });
				throw new PgpException(604, message.b());
			}
		}

		/// <summary>
		/// patch builds an array of JSON Patch operations sent with the json-patch content type;
		/// otherwise an object mapping each name to its value replaces the instance. Operations are
		/// matched to this resource, scope and template.
		/// </summary>
		private void SendMetadataChanges(string resourceId, string scope, string template, bool patch) {
			TextBuilder2 url = new TextBuilder2();
			bool asText = D("global", scope) == 0 && D("properties", template) == 0;
			BuildResourceUrl("/metadata", resourceId, url);
			url.m("/%s/%s", new object[] { scope, template });
			V();
			IndexList sent = new IndexList();
			if (patch) {
				fkl.Tc();
			} else {
				fkl.Tb();
			}
			MetadataOperation operation;
			// With metadataUpdateOrder set, only the listed indexes are sent and in that order;
			// indexes GetPendingOperation rejects are skipped.
			if (patch && metadataUpdateOrder.S() > 0) {
				StringList3 order = new StringList3();
				this.ReadLinesInto(metadataUpdateOrder.b(), ",", order);
				for (int position = 0; position < order.X(); position++) {
					int index = order.X(position);
					operation = GetPendingOperation(index, resourceId, scope, template, true);
					if (operation != null) {
						WritePatchOperation(operation, asText);
						sent.F(index);
					}
				}
			} else {
				for (int index = 0; index < metadataOperations.Count; index++) {
					operation = GetPendingOperation(index, resourceId, scope, template, patch);
					if (operation != null) {
						if (patch) {
							WritePatchOperation(operation, asText);
						} else {
							fkl.Z(operation.U());
							WriteOperationValue(operation, asText);
						}
						sent.F(index);
					}
				}
			}
			if (patch) {
				fkl.TG();
			} else {
				fkl.TD();
			}
			// A patch with no matching operations is refused with 701 before any request is sent.
			if (D("[]", fkl.k()) == 0) {
				throw new PgpException(701, "No valid metadata item modification operations to send.");
			}
			TextBuilder2 savedContentType = new TextBuilder2();
			savedContentType.V(Bv());
			try {
				if (patch) {
					this.dnn("application/json-patch+json");
				}
				SendMessage(url.b(), patch ? 5 : 2, fkl.k());
				// Runs only after SendMessage succeeds, so on failure the sent operations keep
				// their pending state for another attempt.
				for (int index = 0; index < sent.F(); index++) {
					((MetadataOperation)metadataOperations[sent.U(index)]).I(0);
				}
			} finally {
				// Restored in finally, so a failed patch does not leave the json-patch content
				// type on later requests.
				this.dnn(savedContentType.b());
			}
		}

		/// <summary>
		/// When a resume position is set, a Range line is appended to the current headers, ensuring
		/// they end in CRLF first: StartByte 1048576 adds "Range: bytes=1048576-". Headers and
		/// transfer state are restored in finally, and CompleteDownload runs only when the request
		/// did not throw.
		/// </summary>
		private void DownloadContent(string url, bool isFile, long size) {
			TextBuilder2 headers = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			try {
				savedHeaders.V(Bx());
				PrepareResume(isFile);
				if (StartByte > 0L) {
					headers.V(Bx());
					if (headers.S() > 0 && !headers.yc("\r\n")) {
						headers.R("\r\n");
					}
					headers.R("Range: bytes=");
					headers.A(StartByte);
					headers.R("-\r\n");
					dnu(headers.b());
				}
				omitContentType = true;
				StartTransferAt(isFile, size);
				DispatchMessage(url, 1, "", false);
			} finally {
				dnu(savedHeaders.b());
				CleanupTransfer();
			}
			CompleteDownload(fileBytes, isFile);
		}

		/// <summary>
		/// Returns the first cached item whose id matches; an empty id or no match returns null
		/// without any request.
		/// </summary>
		private BoxItem FindResource(string resourceId) {
			if (((CryptoSettings)this).W(resourceId) == 0) {
				return null;
			}
			for (int index = 0; index < resources.Count; index++) {
				BoxItem item = (BoxItem)resources[index];
				if (D(resourceId, item.U()) == 0) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Prefers the cached copy in resources and only asks the server when the id is not cached.
		/// </summary>
		private void GetResource(string resourceId, BoxItem item) {
			BoxItem cached = FindResource(resourceId);
			if (cached != null) {
				item.YH(cached);
			} else {
				FetchResource(resourceId, item);
			}
		}

		/// <summary>
		/// Unknown or missing roles map to 0.
		/// </summary>
		private int ParseRole(string value) {
			if (D(value, "admin") == 0) {
				return 2;
			}
			if (D(value, "coadmin") == 0) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Checked from the most specific status down; unknown values map to 0.
		/// </summary>
		private int ParseStatus(string value) {
			if (D(value, "cannot_delete_edit_upload") == 0) {
				return 3;
			}
			if (D(value, "cannot_delete_edit") == 0) {
				return 2;
			}
			if (D(value, "inactive") == 0) {
				return 1;
			}
			return 0;
		}

		private int ParseAccess(string value) {
			if (D(value, "collaborators") == 0) {
				return 2;
			}
			if (D(value, "company") == 0) {
				return 1;
			}
			return 0;
		}

		private void WriteAccessName(int access, TextBuilder2 output) {
			switch (access) {
			case 1:
				output.V("company");
				break;
			case 2:
				output.V("collaborators");
				break;
			default:
				output.V("open");
				break;
			}
		}

		/// <summary>
		/// Returns null for an out-of-range index, which lets bad entries in metadataUpdateOrder be
		/// skipped. With includeAll any kind above 0 qualifies, otherwise only kind 1 (add); in
		/// both cases the operation must match resourceId, scope and template.
		/// </summary>
		private MetadataOperation GetPendingOperation(int index, string resourceId, string scope, string template, bool includeAll) {
			if (index < 0 || index >= metadataOperations.Count) {
				return null;
			}
			MetadataOperation operation = (MetadataOperation)metadataOperations[index];
			return ((includeAll && operation.b() > 0) || operation.b() == 1) && operation.E(resourceId, scope, template) ? operation : null;
		}

		/// <summary>
		/// Maps operation kinds 1-6 to the JSON Patch op names; any other kind leaves the output
		/// empty.
		/// </summary>
		private void WriteOperationName(int kind, TextBuilder2 output) {
			switch (kind) {
			case 1:
				output.V("add");
				break;
			case 2:
				output.V("replace");
				break;
			case 3:
				output.V("copy");
				break;
			case 4:
				output.V("move");
				break;
			case 5:
				output.V("remove");
				break;
			case 6:
				output.V("test");
				break;
			default:
				output.c();
				break;
			}
		}

		/// <summary>
		/// Adds the default fields unless the caller already set a fields parameter.
		/// holdRequestState keeps those extra headers through the first request so that, when
		/// HandleErrorResponse reports a trashed item (702), the same request is retried against
		/// /trash. Any other error is rethrown; the state is released and reset in finally either
		/// way.
		/// </summary>
		protected internal void FetchResource(string resourceId, BoxItem item) {
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("", resourceId, url);
			if (!this.ContainsHeader(ExtraHeaders, "fields")) {
				this.AddExtraHeader("fields", defaultResourceFields.b());
			}
			try {
				try {
					holdRequestState = true;
					SendMessage(url.b(), 1, "");
				} catch (PgpException ex) {
					if (ex.D() == 702) {
						url.R("/trash");
						SendMessage(url.b(), 1, "");
					} else {
						throw;
					}
				}
			} finally {
				holdRequestState = false;
				ResetState();
			}
			ParseResource("/json", item);
		}

		private int ParseSyncState(string value) {
			if (D(value, "partially_synced") == 0) {
				return 3;
			}
			if (D(value, "not_synced") == 0) {
				return 2;
			}
			if (D(value, "synced") == 0) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Only 1 and 2 are written back; 3 (partially_synced) and 0 both produce an empty value,
		/// which UpdateResource then sends through its A call.
		/// </summary>
		private void WriteSyncState(int state, TextBuilder2 output) {
			switch (state) {
			case 1:
				output.V("synced");
				break;
			case 2:
				output.V("not_synced");
				break;
			default:
				output.c();
				break;
			}
		}

		private void WriteThumbnailExtension(int format, TextBuilder2 output) {
			if (format == 1) {
				output.V("png");
			} else {
				output.V("jpg");
			}
		}

		/// <summary>
		/// Maps 1-6 to 64, 94, 128, 160, 256 and 320 pixels; 0 and any other value give 32.
		/// </summary>
		private void WriteThumbnailDimension(int size, TextBuilder2 output) {
			switch (size) {
			case 1:
				output.V("64");
				break;
			case 2:
				output.V("94");
				break;
			case 3:
				output.V("128");
				break;
			case 4:
				output.V("160");
				break;
			case 5:
				output.V("256");
				break;
			case 6:
				output.V("320");
				break;
			default:
				output.V("32");
				break;
			}
		}

		/// <summary>
		/// Passes fileBytes along with the given data or path to ProcessData under the "sha1" name.
		/// </summary>
		private void ComputeSha1(ByteBuffer3 data, string path, bool first, bool second, TextBuilder2 output) {
			ProcessData("sha1", path, data, fileBytes, first, second, output);
		}

		/// <summary>
		/// Needs more than two characters, so "d:" alone is rejected while "d:0" is accepted.
		/// </summary>
		private bool IsFolderId(string resourceId) {
			return ((CryptoSettings)this).W(resourceId) > 2 && I("d:", resourceId, 2) == 0;
		}

		private bool IsFileId(string resourceId) {
			return ((CryptoSettings)this).W(resourceId) > 2 && I("f:", resourceId, 2) == 0;
		}

		/// <summary>
		/// JSON Pointer escaping: "~" must be replaced before "/", otherwise the "~1" from a slash
		/// would become "~01". "a/b~c" gives "a~1b~0c".
		/// </summary>
		private string EscapePointer(string value) {
			PendingBuffer.V(value);
			PendingBuffer.A("~", "~0");
			PendingBuffer.A("/", "~1");
			return PendingBuffer.b();
		}

		/// <summary>
		/// Kinds are 0 folder items (marker paging), 1 search, 2 trash (offset paging through
		/// listMarker) and 3 file versions. A stored marker or offset continues the listing; folder
		/// and trash markers count only when the previous call had the same kind. Results replace
		/// resources unless AccumulatePages is on and this call continues the same kind.
		/// </summary>
		private void ListItems(int kind, string target) {
			TextBuilder2 url = new TextBuilder2();
			bool continuing = false;
			switch (kind) {
			case 0:
			case 2:
				BuildResourceUrl("/items", target, url);
				if (maxResults > 0) {
					AddExtraIntHeader("limit", maxResults);
				}
				if (kind == 0) {
					this.AddExtraHeader("usemarker", "true");
				}
				continuing = lastListKind == kind && listMarker.S() > 0;
				if (continuing) {
					this.AddExtraHeader(kind == 0 ? "marker" : "offset", listMarker.b());
				}
				break;
			case 1:
				url.V("https://api.box.com/2.0/search");
				this.AddExtraHeader("query", target);
				if (maxSearchResults > 0) {
					AddExtraIntHeader("limit", maxSearchResults);
				}
				continuing = searchOffset.S() > 0;
				if (continuing) {
					this.AddExtraHeader("offset", searchOffset.b());
				}
				// Search accepts folder ids in the prefixed form in queryParams; each "d:" is
				// removed from the stored parameter itself before it is sent.
				int ancestorIndex = IndexOfHeader(queryParams, "ancestor_folder_ids");
				if (ancestorIndex > -1) {
					NameValuePair param = (NameValuePair)queryParams[ancestorIndex];
					TextBuilder2 ids = new TextBuilder2();
					ids.V(param.I());
					ids.A("d:", "");
					param.N(ids.b());
				}
				break;
			case 3:
				BuildResourceUrl("/versions", target, url);
				if (maxResults > 0) {
					AddExtraIntHeader("limit", maxResults);
				}
				continuing = versionsMarker.S() > 0;
				if (continuing) {
					this.AddExtraHeader("offset", versionsMarker.b());
				}
				break;
			}
			// Version listings do not send the default resource fields.
			if (kind != 3) {
				this.AddExtraHeader("fields", defaultResourceFields.b());
			}
			omitContentType = true;
			SendMessage(url.b(), 1, "");
			if (!(AccumulatePages && lastListKind == kind && continuing)) {
				resources.Clear();
			}
			// For versions the file id is handed down so each parsed version item records which
			// file it belongs to.
			ParseResources(kind == 3 ? target : "");
			switch (kind) {
			case 0:
				// An absent or null next_marker clears listMarker, so the next folder listing
				// starts from the beginning.
				SetListMarker(this.k("/json/next_marker") && !CX() ? base.D() : "");
				break;
			case 1:
				UpdateNextOffset(searchOffset);
				break;
			case 2:
				UpdateNextOffset(listMarker);
				break;
			case 3:
				UpdateNextOffset(versionsMarker);
				break;
			}
			lastListKind = kind;
		}

		/// <summary>
		/// Drops the first two characters only when the second is ':', so "f:123" gives "123" and
		/// "123" comes back unchanged.
		/// </summary>
		private string StripPrefix(string resourceId) {
			PendingBuffer.V(resourceId);
			if (PendingBuffer.RB(1) == ':') {
				PendingBuffer.Z(2);
			}
			return PendingBuffer.b();
		}

		/// <summary>
		/// Each field is copied only when present in the response; tags are joined with commas.
		/// </summary>
		private void ParseUser(CurrentUser2 user) {
			if (this.k("/json/address")) {
				user.W(base.D());
			}
			if (this.k("/json/created_at")) {
				user.U(base.D());
			}
			if (this.k("/json/login")) {
				user.E(base.D());
			}
			if (this.k("/json/enterprise/id")) {
				user.t(base.D());
			}
			if (this.k("/json/id")) {
				user.k(base.D());
			}
			if (this.k("/json/max_upload_size")) {
				user.A(Z());
			}
			if (this.k("/json/modified_at")) {
				user.p(base.D());
			}
			if (this.k("/json/name")) {
				user.I(base.D());
			}
			if (this.k("/json/phone")) {
				user.H(base.D());
			}
			if (this.k("/json/role")) {
				user.q(ParseRole(base.D()));
			}
			if (this.k("/json/status")) {
				user.J(ParseStatus(base.D()));
			}
			if (this.k("/json/my_tags")) {
				StringList3 tags = new StringList3();
				N(tags);
				JoinStrings(tags, ",", PendingBuffer);
				user.c(PendingBuffer.b());
			}
			if (this.k("/json/space_amount")) {
				user.F(Z());
			}
			if (this.k("/json/space_used")) {
				user.b(Z());
			}
		}

		private void ParseMetadataEntries() {
			TextBuilder2 path = new TextBuilder2();
			base.D("/json/entries");
			int count = base.E();
			// JSON array paths here are 1-based, so entries run from [1] to [count].
			for (int index = 1; index <= count; index++) {
				path.Y("/json/entries/[%d]", new object[] { index });
				ParseMetadataInstance(path.b());
			}
		}

		/// <summary>
		/// $parent values such as "file_123" become "f:123" and "folder_5" become "d:5". Every
		/// child whose name does not start with "$" becomes one MetadataOperation with the
		/// instance's parent, scope and template, and is reported through WriteSummary.
		/// </summary>
		private void ParseMetadataInstance(string path) {
			TextBuilder2 parent = new TextBuilder2();
			TextBuilder2 scope = new TextBuilder2();
			TextBuilder2 template = new TextBuilder2();
			this.G(path, "/$parent");
			parent.V(base.D());
			parent.A("file_", "f:");
			parent.A("folder_", "d:");
			this.G(path, "/$scope");
			scope.V(base.D());
			this.G(path, "/$template");
			template.V(base.D());
			base.D(path);
			for (JsonNode node = base.C.c().J(); node != null; node = node.l()) {
				if (I("$", node.A(), 1) != 0) {
					MetadataOperation operation = new MetadataOperation();
					operation.X(parent.b());
					operation.Y(scope.b());
					operation.D(template.b());
					operation.b(node.A());
					ParseMetadataValue(node, operation);
					metadataOperations.Add((object)operation);
					WriteSummary(operation.U(), operation.J(), operation.l(), operation.I(), operation.A(), operation.Y());
				}
			}
		}

		/// <summary>
		/// Node types 2 and 4 store their text as is, 5 stores nothing, 3 also sets F(1), and
		/// arrays (type 1) set F(2) and store their non-empty items joined by commas, e.g.
		/// ["a","","b"] gives "a,b". Any other type throws 600.
		/// </summary>
		private void ParseMetadataValue(JsonNode node, MetadataOperation operation) {
			switch (node.I()) {
			case 2:
			case 4:
				break;
			case 5:
				return;
			case 3:
				operation.F(1);
				break;
			case 1:
				operation.F(2);
				TextBuilder2 values = new TextBuilder2();
				for (JsonNode item = node.J(); item != null; item = item.l()) {
					if (((CryptoSettings)this).W(item.W()) > 0) {
						if (values.S() > 0) {
							values.t(',');
						}
						values.R(item.W());
					}
				}
				operation.S(values.b());
				return;
			default:
				throw new PgpException(600, "Could not parse metadata item type.");
			}
			operation.S(node.W());
		}

		private void ParseResources(string versionOf) {
			TextBuilder2 path = new TextBuilder2();
			base.D("/json/entries");
			int count = base.E();
			for (int index = 1; index <= count; index++) {
				path.Y("/json/entries/[%d]", new object[] { index });
				this.G(path.b(), "/type");
				// Entries of type web_link are skipped, so the resources count can be lower than
				// the entry count.
				if (D("web_link", base.D()) != 0) {
					BoxItem item = new BoxItem();
					item.J(versionOf);
					ParseResource(path.b(), item);
					resources.Add((object)item);
					WriteDetail(item.U(), item.G(), item.m(), item.SX(), item.J(), item.R(), item.Sf(), item.Sl(), item.X(), item.H(), item.Sm(), item.SS());
				}
			}
		}

		private void ParseResource(string path, BoxItem item) {
			TextBuilder2 value = new TextBuilder2();
			this.G(path, "/type");
			value.V(base.D());
			// A file_version entry is stored as a file, but its id goes to the version field
			// instead of the item id.
			bool isVersion = value.yR("file_version");
			if (isVersion || value.yJ("file")) {
				item.YQ(0);
			} else if (value.yR("folder")) {
				item.YQ(1);
			} else {
				throw new PgpException(600, "Couldn't parse resource; unsupported type.");
			}
			if (J(path, "/content_created_at") && !CX()) {
				item.k(base.D());
			}
			if (J(path, "/content_modified_at") && !CX()) {
				item.Y(base.D());
			}
			if (J(path, "/created_by/login")) {
				item.U(base.D());
			}
			if (J(path, "/created_at") && !CX()) {
				item.A(base.D());
			}
			if (J(path, "/description")) {
				item.I(base.D());
			}
			if (J(path, "/etag") && !CX()) {
				item.W(base.D());
			}
			if (J(path, "/expires_at") && !CX()) {
				item.H(base.D());
			}
			if (J(path, "/sha1")) {
				item.D(base.D());
			}
			if (J(path, "/id")) {
				if (isVersion) {
					item.Yf(base.D());
				} else {
					// The type was set just above, so SX here picks "f:" for files and "d:" for
					// folders.
					item.J(AddPrefix(base.D(), item.SX() == 0));
				}
			}
			if (J(path, "/modified_by/login")) {
				item.O(base.D());
			}
			if (J(path, "/modified_at")) {
				item.Yk(base.D());
			}
			if (J(path, "/name")) {
				item.YY(base.D());
			}
			if (J(path, "/owned_by/login")) {
				item.Yn(base.D());
			}
			if (J(path, "/parent/id")) {
				// Parent ids are always folders and get the "d:" prefix.
				item.Yr(AddPrefix(base.D(), false));
			}
			if (J(path, "/purged_at") && !CX()) {
				item.Yg(base.D());
			}
			if (J(path, "/shared_link") && !CX()) {
				if (J(path, "/shared_link/url")) {
					item.YM(base.D());
				}
				if (J(path, "/shared_link/effective_access")) {
					item.YU(ParseAccess(base.D()));
				}
				if (J(path, "/shared_link/permissions/can_download")) {
					item.Ye(base.b());
				}
				if (J(path, "/shared_link/download_url") && !CX()) {
					item.YT(base.D());
				}
				if (J(path, "/shared_link/unshared_at") && !CX()) {
					item.YA(base.D());
				}
				if (J(path, "/shared_link/is_password_enabled")) {
					item.YL(base.b());
				}
			}
			if (J(path, "/size")) {
				item.YC(Z());
			}
			if (J(path, "/sync_state")) {
				item.Ys(ParseSyncState(base.D()));
			}
			if (J(path, "/tags")) {
				StringList3 tags = new StringList3();
				N(tags);
				JoinStrings(tags, ",", value);
				item.YI(value.b());
			}
			if (J(path, "/item_status")) {
				item.YP(D("active", base.D()) != 0);
			}
			if (J(path, "/trashed_at") && !CX()) {
				item.YW(base.D());
			}
			if (J(path, "/file_version/id")) {
				item.Yf(base.D());
			}
		}

		/// <summary>
		/// Creation calls return the id at the top level, uploads inside the first entry; with
		/// neither, 600 is thrown.
		/// </summary>
		private string ParseResourceId(bool isFile) {
			if (this.k("/json/id")) {
				return AddPrefix(base.D(), isFile);
			}
			if (J("/json/entries", "/[1]/id")) {
				return AddPrefix(base.D(), isFile);
			}
			throw new PgpException(600, "Cannot parse resource Id from response.");
		}

		/// <summary>
		/// Stores the session's status URL, expiry and part size, and derives the resume position
		/// from parts already processed: part_size 8388608 with 3 parts processed gives StartByte
		/// 25165824.
		/// </summary>
		private void ParseUploadSession() {
			base.D("/json/session_endpoints/status");
			resumeUrl.V(base.D());
			base.D("/json/session_expires_at");
			uploadExpDate.V(base.D());
			base.D("/json/part_size");
			base.FragmentSize = base.O();
			base.D("/json/num_parts_processed");
			StartByte = base.FragmentSize * Z();
		}

		private string AddPrefix(string resourceId, bool isFile) {
			PendingBuffer.V(isFile ? "f:" : "d:");
			PendingBuffer.R(resourceId);
			return PendingBuffer.b();
		}

		private void CreateUploadSession(string url, string body) {
			skipQueryParams = true;
			this.dnn("application/json");
			SendMessage(url, 2, body);
			ParseUploadSession();
		}

		/// <summary>
		/// Pages through resumeUrl/parts until UpdateNextOffset leaves no offset. From each page,
		/// the text inside the brackets of /json/entries is appended to parts with a comma between
		/// pages, so parts ends up holding every page's entries for the commit body. Missing
		/// entries throw 600.
		/// </summary>
		private void CollectUploadedParts(TextBuilder2 parts) {
			TextBuilder2 url = new TextBuilder2();
			this.ValidateArgument(resumeUrl.b(), "ResumeURL must be set before attempting to retrieve list of already uploaded fragments.");
			url.V(resumeUrl.b());
			url.R("/parts");
			this.dnn("");
			parts.c();
			TextBuilder2 buffer = new TextBuilder2();
			do {
				skipQueryParams = true;
				if (buffer.S() > 0) {
					this.AddExtraHeader("offset", buffer.b());
				}
				SendMessage(url.b(), 1, "");
				base.C.W(true);
				if (!I("/json/entries", buffer)) {
					throw new PgpException(600, "Failed to commit resumable upload.");
				}
				buffer.X(buffer.yX('[') + 1, buffer.yV(']'));
				buffer.m();
				if (parts.S() > 0) {
					parts.t(',');
				}
				parts.R(buffer.b());
				UpdateNextOffset(buffer);
			} while (buffer.S() > 0);
		}

		/// <summary>
		/// Chooses between a chunked upload session and one multipart request, creating the session
		/// only when not resuming. Folders, and new versions with no data, return without any
		/// request. The content type, headers and log flag are restored in finally, and an
		/// encryption temp file is deleted.
		/// </summary>
		private void UploadFile(BoxItem item, bool newVersion) {
			bool resuming = isTransferring && StartByte > 0L;
			// Resuming needs the session URL from an earlier ParseUploadSession or from the
			// caller.
			if (resuming && resumeUrl.S() == 0) {
				throw new PgpException(609, "UploadSessionId must be set before attempting to resume an upload.");
			}
			CheckLocalFileReadable();
			TextBuilder2 tempFile = new TextBuilder2();
			bool useTempFile = false;
			long size = GetRemainingLength(fileBytes);
			if (item.SX() != 0 || (size == 0L && newVersion)) {
				return;
			}
			// With encryption on, the data is first transformed into a temp file, and the size
			// sent to the server is the size of that file.
			if ((size > 0L || UploadStream != null) && IsEncryptionEnabled()) {
				ReadTempFile(tempFile);
				this.TransformFile(tempFile.b(), true, fileBytes, UploadStream);
				useTempFile = true;
				size = GetLocalFileLength(tempFile.b());
			}
			bool chunked = resuming || isTransferring && size > 0L;
			long position = -1L;
			if (chunked && !useTempFile && UploadStream != null) {
				position = GetUploadPosition();
			}
			bool savedFlag = this.av();
			TextBuilder2 savedContentType = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			try {
				savedContentType.V(Bv());
				savedHeaders.V(Bx());
				ClearLogs();
				SuppressLog = true;
				TextBuilder2 attributes = new TextBuilder2();
				if (!resuming) {
					V();
					fkl.Tb();
					// Chunked sessions take file_name, file_size and folder_id; single requests
					// take name, timestamps and a parent object. New versions omit the name and
					// parent either way.
					if (!newVersion) {
						X(chunked ? "file_name" : "name", item.G());
					}
					if (chunked) {
						A("file_size", size);
						if (!newVersion) {
							X("folder_id", StripPrefix(item.Z()));
						}
					} else {
						A("content_modified_at", clientModifiedTime.b(), 2);
						if (!newVersion) {
							A("content_created_at", clientCreatedTime.b(), 2);
							fkl.Z("parent");
							fkl.Tb();
							X("id", StripPrefix(item.Z()));
							fkl.TD();
						}
					}
					fkl.TD();
					attributes.V(fkl.k());
					// An empty attribute object is dropped so UploadMultipart adds no attributes
					// part.
					if (attributes.yR("{}")) {
						attributes.c();
					}
				}
				TextBuilder2 url = new TextBuilder2();
				url.V("https://upload.box.com/api/2.0/files");
				if (newVersion && !resuming) {
					url.m("/%s", new object[] { StripPrefix(item.U()) });
				}
				if (chunked) {
					if (!resuming) {
						url.R("/upload_sessions");
						CreateUploadSession(url.b(), attributes.b());
					}
					if (position > -1L) {
						Ml(false);
					}
					// Fragments are sent by OnFragmentReceived; afterwards the stream is moved
					// back to the saved position so the whole content can be hashed for the
					// commit's Digest header.
					TransferFragments(size, fileBytes, tempFile.b());
					TextBuilder2 headers = new TextBuilder2();
					TextBuilder2 digest = new TextBuilder2();
					SeekUploadStream(position);
					ComputeSha1((ByteBuffer3)null, tempFile.b(), savedFlag, true, digest);
					headers.Y("Digest: sha=%s\r\n", new object[] { digest.b() });
					if (newVersion && ((CryptoSettings)this).W(item.X()) > 0) {
						headers.m("If-Match: %s\r\n", new object[] { item.X() });
					}
					dnu(headers.b());
					// The digest buffer is refilled with the uploaded part list, which becomes the
					// parts array of the commit body.
					CollectUploadedParts(digest);
					this.dnn("application/json");
					V();
					fkl.Tb();
					if (clientModifiedTime.S() > 0) {
						fkl.Z("attributes");
						fkl.Tb();
						X("content_modified_at", clientModifiedTime.b());
						fkl.TD();
					}
					fkl.Z("parts");
					fkl.Tc();
					fkl.MD(digest.b());
					fkl.TG();
					fkl.TD();
					url.V(resumeUrl.b());
					url.R("/commit");
					skipQueryParams = true;
					SendMessage(url.b(), 2, fkl.k());
				} else {
					url.R("/content");
					UploadMultipart(url.b(), item.G(), newVersion ? item.X() : "", attributes, tempFile.b());
				}
			} finally {
				if (useTempFile) {
					DeleteLocalFile(tempFile.b());
				}
				this.dnn(savedContentType.b());
				dnu(savedHeaders.b());
				SuppressLog = false;
				ResetState();
				Ml(savedFlag);
			}
		}

		/// <summary>
		/// Returns -1 for a non-file id, when size is missing, or when the request throws
		/// PgpException.
		/// </summary>
		private long GetFileSize(string fileId, string version) {
			long size = -1L;
			if (!IsFileId(fileId)) {
				return size;
			}
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("", fileId, url);
			this.AddOptionalHeader("version", version);
			this.AddExtraHeader("fields", "size");
			try {
				SendMessage(url.b(), 1, "");
				if (this.k("/json/size")) {
					size = Z();
				}
			} catch (PgpException) {
			}
			return size;
		}

		/// <summary>
		/// moveOnly sends only the parent and name; otherwise name, description, tags and, for
		/// folders only, sync_state are sent too. An etag becomes If-Match, and headers are
		/// restored in finally.
		/// </summary>
		private void UpdateResource(BoxItem item, bool moveOnly) {
			TextBuilder2 value = new TextBuilder2();
			V();
			fkl.Tb();
			value.V(StripPrefix(item.Z()));
			if (value.S() > 0) {
				fkl.Z("parent");
				fkl.Tb();
				X("id", value.b());
				fkl.TD();
			}
			if (moveOnly) {
				A("name", item.G(), 2);
			} else {
				StringList3 tags = new StringList3();
				X("name", item.G());
				X("description", item.m());
				this.ReadLinesInto(item.Sn(), ",", tags);
				D("tags", tags, 2);
				if (item.SX() == 1) {
					WriteSyncState(item.Sw(), value);
					A("sync_state", value.b(), 2);
				}
			}
			fkl.TD();
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 headers = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			BuildResourceUrl("", item.U(), url);
			savedHeaders.V(Bx());
			if (((CryptoSettings)this).W(item.X()) > 0) {
				headers.Y("If-Match: %s\r\n", new object[] { item.X() });
			}
			try {
				skipQueryParams = true;
				dnu(headers.b());
				this.AddExtraHeader("fields", defaultResourceFields.b());
				SendMessage(url.b(), 5, fkl.k());
			} finally {
				dnu(savedHeaders.b());
				ResetState();
			}
		}

		/// <summary>
		/// Clearing is done with b on "shared_link". Otherwise the body carries the access name,
		/// unshared_at, the password rules of createLinkPassword, and download permission unless
		/// access is 2.
		/// </summary>
		private void UpdateSharedLink(string resourceId, bool remove) {
			V();
			fkl.Tb();
			if (remove) {
				this.b("shared_link");
			} else {
				TextBuilder2 access = new TextBuilder2();
				WriteAccessName(createLinkAccess, access);
				fkl.Z("shared_link");
				fkl.Tb();
				X("access", access.b());
				A("unshared_at", createLinkExpiration.b(), 2);
				if (createLinkPassword.yR("null")) {
					this.b("password");
				} else if (createLinkPassword.S() > 0) {
					X("password", createLinkPassword.b());
				}
				if (createLinkAccess != 2) {
					fkl.Z("permissions");
					fkl.Tb();
					Y("can_download", createLinkAllowDownloads);
					fkl.TD();
				}
				fkl.TD();
			}
			fkl.TD();
			TextBuilder2 url = new TextBuilder2();
			BuildResourceUrl("", resourceId, url);
			this.AddExtraHeader("fields", "shared_link");
			skipQueryParams = true;
			SendMessage(url.b(), 5, fkl.k());
		}

		/// <summary>
		/// The attributes part, when present, comes before the file part. The file source is tried
		/// in order: temp file, upload stream, local path, then fileBytes. With uploadTempFile set
		/// the body is written to that file and sent from it; otherwise it is built in memory and
		/// sent in one call.
		/// </summary>
		private void UploadMultipart(string url, string fileName, string etag, TextBuilder2 attributes, string tempFile) {
			TextBuilder2 headers = new TextBuilder2();
			if (hashSimpleUploads) {
				TextBuilder2 hash = new TextBuilder2();
				ComputeSha1((ByteBuffer3)null, tempFile, false, false, hash);
				headers.Y("Content-MD5: %s\r\n", new object[] { hash.b() });
			}
			if (((CryptoSettings)this).W(etag) > 0) {
				headers.m("If-Match: %s\r\n", new object[] { etag });
			}
			multipartBody.BR();
			if (attributes.S() > 0) {
				MultipartPart attributesPart = new MultipartPart();
				attributesPart.X(4);
				attributesPart.R("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r\n");
				attributesPart.MD(StringHelper2.aY(attributes.b()));
				multipartBody.BE().Add((object)attributesPart);
			}
			MultipartPart filePart = new MultipartPart();
			if (((CryptoSettings)this).W(tempFile) > 0) {
				filePart.Z(tempFile);
			} else if (UploadStream != null) {
				filePart.MA(UploadStream);
			} else if (LocalPath.F() > 0) {
				filePart.Z(base.GetLocalPathText());
			} else if (fileBytes.J() > 0) {
				filePart.t = fileBytes.c();
			}
			TextBuilder2 disposition = new TextBuilder2();
			disposition.Y("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/octet-stream\r\n", new object[] { fileName });
			filePart.X(4);
			filePart.R(disposition.b());
			multipartBody.BE().Add((object)filePart);
			bool useTempFile = false;
			try {
				if (uploadTempFile.S() > 0) {
					useTempFile = true;
					multipartBody.N(uploadTempFile.b());
					multipartBody.E();
					((BoxUploadBase)this).p(uploadTempFile.b());
				} else {
					multipartBody.Z();
				}
				TextBuilder2 contentType = new TextBuilder2();
				contentType.Y("multipart/form-data; boundary=\"%s\"", new object[] { multipartBody.BW() });
				this.dnn(contentType.b());
				dnu(headers.b());
				skipQueryParams = true;
				if (useTempFile) {
					BeginProgress(GetLocalFileLength(uploadTempFile.b()));
					SendMessage(url, 2, "");
				} else {
					byte[] body = multipartBody.BJ();
					BeginProgress(body.Length);
					this.SendRequest(url, 2, body, body.Length, true);
				}
			} finally {
				if (useTempFile) {
					DeleteLocalFile(uploadTempFile.b());
				}
			}
		}

		/// <summary>
		/// Each fragment is sent to resumeUrl with its own Content-Range and Digest: StartByte 0,
		/// 1000 bytes of 2500 gives "bytes 0-999/2500", and StartByte then becomes 1000 for the
		/// next fragment.
		/// </summary>
		protected internal override void OnFragmentReceived(ByteBuffer3 fragment, long totalLength) {
			skipQueryParams = true;
			TextBuilder2 digest = new TextBuilder2();
			TextBuilder2 headers = new TextBuilder2();
			ComputeSha1(fragment, "", false, true, digest);
			headers.Y("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", new object[] {
				StartByte,
				StartByte + fragment.J() - 1L,
				totalLength,
				digest.b()
			});
			dnu(headers.b());
			this.dnn("application/octet-stream");
			this.SendRequest(resumeUrl.b(), 5, fragment.c(), fragment.J(), true);
			StartByte += fragment.J();
		}

		/// <summary>
		/// Moves every query parameter into ExtraHeaders, from queryParams unless skipped and from
		/// any query already in url, then rebuilds the URL with ExtraHeaders as ?name=value&amp;...
		/// pairs.
		/// </summary>
		private void BuildUrl(string url, TextBuilder2 target) {
			target.V(url);
			target.E();
			NameValuePair param;
			if (!skipQueryParams) {
				for (int index = 0; index < queryParams.Count; index++) {
					param = (NameValuePair)queryParams[index];
					this.AddExtraHeader(param.D(), param.I());
				}
			}
			int queryStart = target.yX('?');
			if (queryStart > -1) {
				StringList3 pairs = new StringList3();
				this.ReadLinesInto(target.RU(queryStart + 1), "&", pairs);
				target.X(0, queryStart);
				TextBuilder2 name = new TextBuilder2();
				TextBuilder2 value = new TextBuilder2();
				for (int index = 0; index < pairs.X(); index++) {
					name.V(pairs.c(index));
					int separator = name.yX('=');
					// A pair starting with '=' is dropped; a pair with no '=' is passed with an
					// empty value.
					if (separator >= 0 && separator < name.S() - 1) {
						if (separator <= 0) {
							continue;
						}
						value.V(name.RU(separator + 1));
						name.X(0, separator);
					} else {
						value.c();
					}
					this.AddExtraHeader(name.b(), value.b());
				}
			}
			for (int index = 0; index < ExtraHeaders.Count; index++) {
				param = (NameValuePair)ExtraHeaders[index];
				target.t(index > 0 ? '&' : '?');
				target.Rg(param.D());
				target.t('=');
				target.Rg(param.I());
			}
		}

		/// <summary>
		/// A negative length means the whole body. Without a caller-set user agent, the OAuth
		/// helper may refresh and its value is passed to base.SetUserAgent before the URL is built.
		/// Logs are cleared unless SuppressLog holds them across an upload, and ResetState always
		/// runs afterwards.
		/// </summary>
		protected internal override void SendRequest(string url, int action, byte[] body, int length, bool flag) {
			if (length < 0) {
				length = body.Length;
			}
			if (oauth.b() && userAgent.S() == 0) {
				if (oauth.X()) {
					oauth.J(false);
				}
				base.SetUserAgent(oauth.A());
			}
			TextBuilder2 fullUrl = new TextBuilder2();
			TextBuilder2 savedContentType = new TextBuilder2();
			try {
				if (omitContentType) {
					savedContentType.V(Bv());
					this.dnn("");
				}
				BuildUrl(url, fullUrl);
				Nd(fullUrl.b());
				A(body, 0, length);
				this.ExecuteRequest(action, flag);
			} finally {
				// The content type is restored only when one was saved, i.e. when omitContentType
				// blanked it for this request.
				if (savedContentType.S() > 0) {
					this.dnn(savedContentType.b());
				}
				if (!SuppressLog) {
					ClearLogs();
				}
				LogTransaction();
				ResetState();
			}
		}

		/// <summary>
		/// Does nothing while holdRequestState is set, so FetchResource's retry keeps the same
		/// flags and extra headers.
		/// </summary>
		protected internal override void ResetState() {
			if (!holdRequestState) {
				omitContentType = false;
				skipQueryParams = false;
				base.ResetState();
			}
		}

		/// <summary>
		/// Builds "Server Error [code]: message" from the JSON error, or a fixed text when parsing
		/// fails. Authorization failures map to 603, "[trashed]" to 702, which FetchResource
		/// catches to retry via /trash, and everything else to 600.
		/// </summary>
		protected internal override void HandleErrorResponse(TextBuilder2 response) {
			TextBuilder2 message = new TextBuilder2();
			base.l();
			try {
				base.C.I(response.b());
				base.C.Tm();
				base.C.O("/json/code");
				message.Y("Server Error [%s]", new object[] { base.D() });
				if (this.k("/json/message")) {
					message.m(": %s", new object[] { base.D() });
				}
			} catch (Exception) {
				message.V("Unable to parse the response error from the received data.");
			}
			if (message.yt("unauthorized") || message.yt("invalid_grant") || message.yt("access_denied_insufficient_permissions")) {
				throw new PgpException(603, message.b());
			}
			if (message.yt("[trashed]")) {
				throw new PgpException(702, message.b());
			}
			throw new PgpException(600, message.b());
		}

		public override void OnFragmentProgress(int current, int total, bool[] cancel) {
			if (this.auditWriter != null) {
				this.auditWriter.WriteCounters(current, total, cancel);
			}
		}

		/// <summary>
		/// Explicit interface calls go through OnFragmentProgress, so both paths reach the owner's
		/// writer.
		/// </summary>
		void IAuditWriter.WriteCounters(int current, int total, bool[] cancel) {
			OnFragmentProgress(current, total, cancel);
		}

		public void WriteSummary(string name, string value, int valueType, string parentId, string scope, string template) {
			if (this.auditWriter != null) {
				this.auditWriter.WriteSummary(name, value, valueType, parentId, scope, template);
			}
		}

		public void WriteDetail(string id, string name, string description, int type, string versionId, string createdBy, long size, string sha1, string etag, string expiresAt, bool trashed, string sharedLink) {
			if (this.auditWriter != null) {
				this.auditWriter.WriteDetail(id, name, description, type, versionId, createdBy, size, sha1, etag, expiresAt, trashed, sharedLink);
			}
		}
	}
}
