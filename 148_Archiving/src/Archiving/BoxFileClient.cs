/*
 * Calls the Box REST API for files, folders, shared links, metadata, locks, versions and uploads,
 * and keeps the settings and results of recent calls in fields of one client object. Public
 * operations check their ids, which carry an 'f:' or 'd:' prefix, and build a URL with
 * BuildResourceUrl. They then write any JSON body through primaryWriter and pass the URL and body
 * to b, q or SendRequestBody. SendRequestBody assembles the final URL in BuildRequestUrl and then
 * calls ResetRequestState, so one-shot flags such as omitContentType and skipQueryParameters
 * normally last for a single request. Responses are read back by '/json/...' paths into
 * BoxResource, BoxUser and MetadataOperation objects held in resources, currentUser and
 * metadataItems, and each parsed resource or metadata entry is forwarded through the IBoxCallbacks
 * methods. Configuration keys arrive through ResolveXPathValue, and ResetWriter restores the
 * defaults through ResetState.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Client for the Box cloud storage REST API.
	/// </summary>
	internal class BoxFileClient : JsonXPathWriter, IBoxCallbacks, IBlobRequestTarget, ISecureClient
	{
		/// <summary>
		/// Both endpoints go to authSession.e, with an empty third argument, in the constructor and
		/// again at the end of ResetState.
		/// </summary>
		private const string AuthorizeUrl = "https://app.box.com/api/oauth2/authorize";
		private const string TokenUrl = "https://api.box.com/oauth2/token";

		/// <summary>
		/// Shared link access code for UpdateSharedLink: 0 writes 'open', 1 'company' and 2
		/// 'collaborators', as mapped in GetSharedLinkAccess. The setter rejects anything outside
		/// 0–2.
		/// </summary>
		private int createLinkAccess;
		private bool createLinkAllowDownloads;
		/// <summary>
		/// Selects the DownloadFile branch: 0 fetches the file content, 1 fetches a thumbnail.
		/// </summary>
		private int downloadType;
		/// <summary>
		/// When true, UploadMultipart adds a Content-MD5 header holding the ComputeHash result for
		/// non-chunked uploads.
		/// </summary>
		private bool hashSimpleUploads;
		/// <summary>
		/// A value of -1 means no 'limit' parameter: ListItems adds 'limit' only for positive
		/// values, using maxResults for folder, trash and version listings and maxSearchResults for
		/// search.
		/// </summary>
		private int maxResults;
		private int maxSearchResults;
		private int thumbnailFormat;
		private int thumbnailSize;
		private MimeMessage2 multipart;
		/// <summary>
		/// Receives this client as its third constructor argument. ResolveXPathValue and
		/// SendRequestBody consult it for its own configuration items and for tokens.
		/// </summary>
		private AuthSession authSession;
		/// <summary>
		/// One-shot flag: SendRequestBody saves the content type from vN, passes an empty one to
		/// dWo for the request, and restores it afterwards. ResetRequestState clears the flag.
		/// </summary>
		private bool omitContentType;
		/// <summary>
		/// One-shot flag: while set, BuildRequestUrl leaves out the user pairs in queryParameters.
		/// Resume, commit, chunk, link and update requests set it so their URLs stay as built.
		/// </summary>
		private bool skipQueryParameters;
		/// <summary>
		/// The listType of the last ListItems call, or -1 after a reset. A stored page marker or
		/// offset is reused only when the next listing has the same type.
		/// </summary>
		private int lastListType;
		/// <summary>
		/// While true, ResetRequestState does nothing, so the request settings survive between the
		/// two attempts in FetchResource.
		/// </summary>
		private bool keepRequestState;
		private BoxUser currentUser = new BoxUser();
		/// <summary>
		/// MetadataOperation entries filled by GetMetadata and sent by UpdateMetadataItems. The
		/// comma-separated indexes in metadataUpdateOrder point into this list.
		/// </summary>
		private ObjectList metadataItems = new ObjectList();
		/// <summary>
		/// Pairs added through AddQueryParameter. They are copied into each request URL unless
		/// skipQueryParameters is set.
		/// </summary>
		private ObjectList queryParameters = new ObjectList();
		/// <summary>
		/// BoxResource results of GetResource and the listings. Configuration reads by index and
		/// lookups in FindResource work on this list.
		/// </summary>
		private ObjectList resources = new ObjectList();
		/// <summary>
		/// A token set explicitly through SetAccessToken. While it is empty, SendRequestBody takes
		/// the token from authSession instead.
		/// </summary>
		private TextBuffer accessToken = new TextBuffer();
		private TextBuffer linkExpiration = new TextBuffer();
		private TextBuffer linkPassword = new TextBuffer();
		private TextBuffer defaultAccountFields = new TextBuffer();
		private TextBuffer defaultResourceFields = new TextBuffer();
		private TextBuffer metadataUpdateOrder = new TextBuffer();
		private ByteBuffer body = new ByteBuffer();
		/// <summary>
		/// Shared by two listings: a folder listing stores its 'marker' here and a trash listing
		/// stores its 'offset'. Comparing listType with lastListType keeps one from being sent to
		/// the other.
		/// </summary>
		private TextBuffer pageMarker = new TextBuffer();
		/// <summary>
		/// Session endpoint read by ParseUploadSession. Chunk requests, the parts listing and the
		/// commit are all sent to this URL.
		/// </summary>
		private TextBuffer resumeUrl = new TextBuffer();
		/// <summary>
		/// Retry-After header of the last thumbnail download; it is cleared before each thumbnail
		/// request.
		/// </summary>
		private TextBuffer retryAfter = new TextBuffer();
		private TextBuffer searchOffset = new TextBuffer();
		private TextBuffer clientCreatedTime = new TextBuffer();
		private TextBuffer clientModifiedTime = new TextBuffer();
		/// <summary>
		/// Expiry of the current upload session. ResolveXPathValue exposes it for reading only.
		/// </summary>
		private TextBuffer uploadExpDate = new TextBuffer();
		private TextBuffer versionId = new TextBuffer();
		private TextBuffer versionsOffset = new TextBuffer();
		/// <summary>
		/// Set only when the owner implements IBoxCallbacks; while it is null the three event
		/// methods do nothing.
		/// </summary>
		private IBoxCallbacks callbacks = null;
		/// <summary>
		/// When set, UploadMultipart writes the multipart body to this file, sends it from there,
		/// and deletes the file afterwards.
		/// </summary>
		private TextBuffer uploadTempFile = new TextBuffer();

		/// <summary>
		/// The owner doubles as the event sink when it implements IBoxCallbacks. authSession is
		/// built with this client as its third argument, and ResetState runs last so every field
		/// starts from its default.
		/// </summary>
		public BoxFileClient(object owner, object settings) : base(owner, settings)
		{
			if ( owner is IBoxCallbacks ) {
				callbacks = (IBoxCallbacks)owner;
			}
			multipart = new MimeMessage2(owner, settings);
			authSession = new AuthSession(null, settings, this);
			authSession.e(AuthorizeUrl, TokenUrl, "");
			ResetState();
		}

		/// <summary>
		/// Default values shared by the constructor and ResetWriter. ekv goes to -1, as in
		/// CancelUploadSession, and lastListType goes to -1 so the first listing after a reset
		/// never continues an earlier page. The list fields are emptied in place rather than
		/// replaced.
		/// </summary>
		private void ResetState()
		{
			createLinkAccess = 0;
			createLinkAllowDownloads = true;
			downloadType = 0;
			ekv = -1;
			hashSimpleUploads = false;
			omitContentType = false;
			skipQueryParameters = false;
			lastListType = -1;
			maxResults = -1;
			maxSearchResults = -1;
			keepRequestState = false;
			thumbnailFormat = 0;
			thumbnailSize = 0;
			dWo("application/json");
			Ou(1);
			currentUser.X();
			linkExpiration.D();
			linkPassword.D();
			// These comma-separated lists become the 'fields' query value in FetchCurrentUser,
			// FetchResource, ListItems and UpdateResourceInfo. They can be replaced through the
			// DefaultAccountFields and DefaultResourceFields keys.
			defaultAccountFields.dRo("address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role,space_amount,space_used,status,type");
			defaultResourceFields.dRo("content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at,file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purged_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");
			metadataItems.Clear();
			metadataUpdateOrder.D();
			multipart.gr();
			queryParameters.Clear();
			resources.Clear();
			body.dSm();
			pageMarker.D();
			resumeUrl.D();
			retryAfter.D();
			searchOffset.D();
			uploadTempFile.D();
			clientCreatedTime.D();
			clientModifiedTime.D();
			uploadExpDate.D();
			versionId.D();
			versionsOffset.D();
			accessToken.D();
			authSession.e(AuthorizeUrl, TokenUrl, "");
		}

		/// <summary>
		/// Returns the BoxUser instance that FetchCurrentUser refills. The field is never
		/// reassigned, so callers keep seeing the same object across fetches.
		/// </summary>
		public BoxUser GetFirstName()
		{
			return currentUser;
		}

		/// <summary>
		/// Records the value in accessToken as well as passing it to the base class. A non-empty
		/// accessToken stops SendRequestBody from fetching a token through authSession.
		/// </summary>
		public override void SetAccessToken(string value)
		{
			accessToken.dRo(value);
			base.SetAccessToken(value);
		}

		public override string GetAccessToken()
		{
			return accessToken.y();
		}

		public int GetCreateLinkAccess()
		{
			return createLinkAccess;
		}

		public void SetCreateLinkAccess(int value)
		{
			// The 0–2 range matches GetSharedLinkAccess. Any other value throws error 202 and
			// leaves the stored setting unchanged.
			if ( value < 0 || value > 2 ) {
				throw new EdiException(202, "CreateLinkAccess must be set to 0, 1, or 2.");
			}
			createLinkAccess = value;
		}

		public int GetDownloadType()
		{
			return downloadType;
		}

		public void SetDownloadType(int value)
		{
			if ( value < 0 || value > 1 ) {
				throw new EdiException(202, "DownloadType must be set to 0 or 1.");
			}
			downloadType = value;
		}

		public int GetItemCount()
		{
			return maxResults;
		}

		public void SetMaxResults(int value)
		{
			// Only -1 or 1 to 1000 pass. For example 0 and 1001 both throw 202, while 1000 is
			// accepted.
			if ( !((value == -1 || value >= 1) && value <= 1000) ) {
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = value;
		}

		public int GetMaxSearchResults()
		{
			return maxSearchResults;
		}

		public void SetMaxSearchResults(int value)
		{
			// Same rule as MaxResults with a lower ceiling: -1 or 1 to 200.
			if ( !((value == -1 || value >= 1) && value <= 200) ) {
				throw new EdiException(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
			}
			maxSearchResults = value;
		}

		/// <summary>
		/// Returns the live metadataItems list. GetMetadata clears and refills it, and
		/// UpdateMetadataItems reads from it.
		/// </summary>
		public ObjectList GetCurrentName()
		{
			return metadataItems;
		}

		public ObjectList GetQueryParameters()
		{
			return queryParameters;
		}

		public byte[] GetBody()
		{
			return body.dlv();
		}

		public void SetBody(byte[] value)
		{
			body.dCl(value);
		}

		/// <summary>
		/// Returns the marker or offset that the last folder or trash listing stored for its next
		/// page, or an empty string when no page follows.
		/// </summary>
		public string ConfigureSecondaryWriter()
		{
			return pageMarker.y();
		}

		public void SetPageMarker(string value)
		{
			pageMarker.dRo(value);
		}

		public ObjectList GetCurrentText()
		{
			return resources;
		}

		public string GetResumeUrl()
		{
			return resumeUrl.y();
		}

		/// <summary>
		/// Sets the session URL used by ResumeUpload, CancelUploadSession and resumed uploads in
		/// UploadResource.
		/// </summary>
		public void MatchesPath(string value)
		{
			resumeUrl.dRo(value);
		}

		public string GetSearchOffset()
		{
			return searchOffset.y();
		}

		public void SetSearchOffset(string value)
		{
			searchOffset.dRo(value);
		}

		public int GetThumbnailFormat()
		{
			return thumbnailFormat;
		}

		public void SetThumbnailFormat(int value)
		{
			// Format 0 requests '.jpg' and 1 requests '.png', as chosen in GetThumbnailExtension.
			if ( value < 0 || value > 1 ) {
				throw new EdiException(202, "ThumbnailFormat must be set to 0 or 1");
			}
			thumbnailFormat = value;
		}

		public int GetThumbnailSize()
		{
			return thumbnailSize;
		}

		public void SetThumbnailSize(int value)
		{
			// Each value selects a pixel size in GetThumbnailDimension, from 0 giving 32 up to 6
			// giving 320.
			if ( value < 0 || value > 6 ) {
				throw new EdiException(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
			}
			thumbnailSize = value;
		}

		public string GetVersionsOffset()
		{
			return versionsOffset.y();
		}

		public void SetVersionsOffset(string value)
		{
			versionsOffset.dRo(value);
		}

		public AuthResult GetUploadSession()
		{
			return authSession.c();
		}

		/// <summary>
		/// The base state is cleared first; then ResetState restores this client's own defaults.
		/// </summary>
		public override void ResetWriter()
		{
			base.ResetWriter();
			ResetState();
		}

		private BoxResource GetIndexedResource(ConfigItem item)
		{
			// The index comes from item.dlp(). With two cached resources, index 2 or -1 throws 605
			// instead of failing on the list.
			int index = item.dlp();
			if ( index < 0 || index >= resources.Count ) {
				throw new EdiException(605, "Invalid index.");
			}
			return (BoxResource)resources[index];
		}

		/// <summary>
		/// Each branch returns the current value when item.dlz() holds, and otherwise stores the
		/// new value and returns an empty string. Keys that are only read here (AccountMaxFileSize,
		/// the Resource* keys and UploadExpDate) fall through to the later checks when written.
		/// Keys not matched here go to authSession if it claims them, and then to the base class.
		/// </summary>
		protected internal override string ResolveXPathValue(ConfigItem item)
		{
			if ( item.dCh("AccountMaxFileSize") && item.dlz() ) {
				return string.Concat(currentUser.y());
			}
			if ( item.dCh("ClientCreatedTime") ) {
				if ( item.dlz() ) {
					return clientCreatedTime.y();
				}
				clientCreatedTime.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("ClientModifiedTime") ) {
				if ( item.dlz() ) {
					return clientModifiedTime.y();
				}
				clientModifiedTime.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("CreateLinkAccess") ) {
				if ( item.dlz() ) {
					return string.Concat(GetCreateLinkAccess());
				}
				// Writes go through SetCreateLinkAccess, so configuration values get the same 0–2
				// check and error 202 as direct calls.
				SetCreateLinkAccess(item.dSg());
				return "";
			}
			if ( item.dCh("CreateLinkAllowDownloads") ) {
				if ( item.dlz() ) {
					return createLinkAllowDownloads ? "True" : "False";
				}
				createLinkAllowDownloads = item.dSi();
				return "";
			}
			if ( item.dCh("CreateLinkExpiration") ) {
				if ( item.dlz() ) {
					return linkExpiration.y();
				}
				linkExpiration.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("CreateLinkPassword") ) {
				if ( item.dlz() ) {
					return linkPassword.y();
				}
				linkPassword.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("DefaultAccountFields") ) {
				if ( item.dlz() ) {
					return defaultAccountFields.y();
				}
				defaultAccountFields.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("DefaultResourceFields") ) {
				if ( item.dlz() ) {
					return defaultResourceFields.y();
				}
				defaultResourceFields.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("HashSimpleUploads") ) {
				if ( item.dlz() ) {
					return hashSimpleUploads ? "True" : "False";
				}
				hashSimpleUploads = item.dSi();
				return "";
			}
			if ( item.dCh("MaxResults") ) {
				if ( item.dlz() ) {
					return string.Concat(GetItemCount());
				}
				// Routed through SetMaxResults so the -1 or 1–1000 rule also applies to
				// configuration writes.
				SetMaxResults(item.dSg());
				return "";
			}
			if ( item.dCh("MaxSearchResults") ) {
				if ( item.dlz() ) {
					return string.Concat(GetMaxSearchResults());
				}
				SetMaxSearchResults(item.dSg());
				return "";
			}
			if ( item.dCh("MetadataUpdateOrder") ) {
				if ( item.dlz() ) {
					return metadataUpdateOrder.y();
				}
				metadataUpdateOrder.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("ResourceClientCreatedTime") && item.dlz() ) {
				// Each Resource* key reads one field of the resource at the item's index.
				// GetIndexedResource throws 605 when the index is out of range.
				return GetIndexedResource(item).q();
			}
			if ( item.dCh("ResourceClientModifiedTime") && item.dlz() ) {
				return GetIndexedResource(item).r();
			}
			if ( item.dCh("ResourceExpirationTime") && item.dlz() ) {
				return GetIndexedResource(item).G();
			}
			if ( item.dCh("ResourcePurgeTime") && item.dlz() ) {
				return GetIndexedResource(item).qq();
			}
			if ( item.dCh("ResourceSharedLinkCanDownload") && item.dlz() ) {
				return GetIndexedResource(item).qd() ? "True" : "False";
			}
			if ( item.dCh("ResourceSharedLinkDownloadURL") && item.dlz() ) {
				return GetIndexedResource(item).ql();
			}
			if ( item.dCh("ResourceSharedLinkExpiration") && item.dlz() ) {
				return GetIndexedResource(item).qW();
			}
			if ( item.dCh("RetryAfter") ) {
				if ( item.dlz() ) {
					return retryAfter.y();
				}
				retryAfter.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("ThumbnailFormat") ) {
				if ( item.dlz() ) {
					return string.Concat(GetThumbnailFormat());
				}
				SetThumbnailFormat(item.dSg());
				return "";
			}
			if ( item.dCh("ThumbnailSize") ) {
				if ( item.dlz() ) {
					return string.Concat(GetThumbnailSize());
				}
				SetThumbnailSize(item.dSg());
				return "";
			}
			if ( item.dCh("UploadExpDate") && item.dlz() ) {
				return uploadExpDate.y();
			}
			// Both key names report ekv, which ParseUploadSession fills from part_size and which
			// is -1 outside a session. Writes are accepted and have no effect.
			if ( item.dCh("UploadFragmentSize") || item.dCh("FragmentSize") ) {
				if ( item.dlz() ) {
					return string.Concat(ekv);
				}
				return "";
			}
			if ( item.dCh("UploadTempFile") ) {
				if ( item.dlz() ) {
					return uploadTempFile.y();
				}
				uploadTempFile.dRo(item.dSd());
				return "";
			}
			if ( item.dCh("VersionId") ) {
				if ( item.dlz() ) {
					return versionId.y();
				}
				versionId.dRo(item.dSd());
				return "";
			}
			// Items that authSession recognises through b are answered entirely by authSession.K.
			if ( authSession != null && authSession.b(item) ) {
				return authSession.K(item);
			}
			// A LogLevel write that authSession did not claim is still passed to authSession.K,
			// and then falls through to the base class as well.
			if ( item.dCh("LogLevel") && !item.dlz() ) {
				authSession.K(item);
			}
			return base.ResolveXPathValue(item);
		}

		/// <summary>
		/// yT is given the message for an unset resume URL, and the session URL is sent method code
		/// 6 without user query parameters. Clearing resumeUrl, uploadExpDate, elc and ekv
		/// afterwards matters: UploadResource resumes only while elc is above zero, so the next
		/// upload starts a fresh session.
		/// </summary>
		public void CancelUploadSession()
		{
			yT(resumeUrl.y(), "ResumeURL must be set before calling this method.");
			skipQueryParameters = true;
			q(resumeUrl.y(), 6, "", false);
			resumeUrl.D();
			uploadExpDate.D();
			elc = 0L;
			ekv = -1;
		}

		/// <summary>
		/// The pair goes into queryParameters. BuildRequestUrl adds it to every later request that
		/// does not set skipQueryParameters.
		/// </summary>
		public void AddQueryParameter(string name, string value)
		{
			r(queryParameters, name, value, false);
		}

		/// <summary>
		/// Uses base.SetAccessToken, so the accessToken field, which SendRequestBody checks, keeps
		/// its earlier value.
		/// </summary>
		public void EndUploadSession()
		{
			authSession.f(true);
			base.SetAccessToken(authSession.I());
		}

		/// <summary>
		/// The source may be a file or a folder but not empty; the parent may be a folder or empty.
		/// The parent id falls back to 'd:0' when b gives 0 for parentId, and a version is written
		/// only for files. The returned id takes the source's type, so copying 'f:12' yields an
		/// 'f:' id.
		/// </summary>
		public string CopyFile(string resourceId, string parentId, string newName)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);
			TextBuffer url = new TextBuffer();
			bool isFile = IsFileId(resourceId);
			BuildResourceUrl("/copy", resourceId, url);
			ConfigureWriter();
			primaryWriter.xD();
			WriteOptionalString("name", newName, 2);
			primaryWriter.dkl("parent");
			primaryWriter.xD();
			WriteString("id", StripResourcePrefix(b(parentId) > 0 ? parentId : "d:0"));
			primaryWriter.Bc();
			WriteOptionalString("version", isFile ? versionId.y() : "", 2);
			primaryWriter.Bc();
			b(url.y(), 2, primaryWriter.n());
			return ParseResourceId(isFile);
		}

		/// <summary>
		/// Needs a name; the parent may be a folder or empty, in which case 'd:0' is sent. The new
		/// id is read with the folder prefix.
		/// </summary>
		public string CreateFolder(string folderName, string parentId)
		{
			yT(folderName, "FolderName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);
			ConfigureWriter();
			primaryWriter.xD();
			WriteString("name", folderName);
			primaryWriter.dkl("parent");
			primaryWriter.xD();
			WriteString("id", StripResourcePrefix(b(parentId) > 0 ? parentId : "d:0"));
			primaryWriter.Bc();
			primaryWriter.Bc();
			b("https://api.box.com/2.0/folders", 2, primaryWriter.n());
			return ParseResourceId(false);
		}

		/// <summary>
		/// Sends the createLink* settings through UpdateSharedLink, asking only for the shared_link
		/// field, then reads /json/shared_link/url from that response. An id for which b gives 0 is
		/// replaced by 'd:0'.
		/// </summary>
		public string GetSharedLink(string resourceId)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			UpdateSharedLink(b(resourceId) > 0 ? resourceId : "d:0", false);
			base.AppendRaw("/json/shared_link/url");
			return base.GetCurrentText();
		}

		/// <summary>
		/// Sends the pending metadataItems operations as a patch. Scope and template default to
		/// 'global' and 'properties' when b gives 0 for them.
		/// </summary>
		public void UpdateMetadata(string resourceId, string scope, string template)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			UpdateMetadataItems(resourceId, b(scope) > 0 ? scope : "global", b(template) > 0 ? template : "properties", false);
		}

		/// <summary>
		/// Accepts file ids only. It requests just the expiring_embed_link field, without user
		/// query parameters, and returns the value read at /json/expiring_embed_link/url.
		/// </summary>
		public string AppendRaw(string fileId)
		{
			ValidateResourceId("FileId", fileId, true, false, false);
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("", fileId, url);
			yn("fields", "expiring_embed_link");
			skipQueryParameters = true;
			b(url.y(), 1, "");
			base.AppendRaw("/json/expiring_embed_link/url");
			return GetContextValue();
		}

		public void CreateMetadata(string resourceId, string scope, string template)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("/metadata", resourceId, url);
			// The URL becomes '/metadata/{scope}/{template}' on top of the resource URL, with the
			// same 'global' and 'properties' defaults as UpdateMetadata.
			url.f("/%s/%s", new object[] { b(scope) > 0 ? scope : "global", b(template) > 0 ? template : "properties" });
			b(url.y(), 6, "");
		}

		/// <summary>
		/// The item comes from the resources cache when present and is fetched otherwise. When qy()
		/// is true, which OnResourceChanged passes as 'trashed', the URL gets '/trash'. The etag
		/// from O() becomes an If-Match header, and folders also get recursive=true. The header
		/// text saved from vC is restored in finally, even when the request throws.
		/// </summary>
		public void DeleteFile(string resourceId)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			BoxResource resource = new BoxResource();
			TextBuffer url = new TextBuffer();
			TextBuffer headers = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			LoadResource(resourceId, resource);
			BuildResourceUrl("", resourceId, url);
			savedHeaders.dRo(vC());
			try {
				if ( resource.qy() ) {
					url.dRu("/trash");
				}
				if ( b(resource.O()) > 0 ) {
					headers.t("If-Match: %s\r\n", new object[] { resource.O() });
				}
				if ( IsFolderId(resourceId) ) {
					yn("recursive", "true");
				}
				dim(headers.y());
				b(url.y(), 6, "");
			}
			finally {
				dim(savedHeaders.y());
				ResetRequestState();
			}
		}

		public void DownloadFile(string fileId)
		{
			// Both checks throw before any request is made. For example, a 'd:5' id fails with 607
			// because only 'f:' ids can be downloaded.
			if ( b(fileId) == 0 ) {
				throw new EdiException(604, "FileId must be specified when calling this method.");
			}
			if ( !IsFileId(fileId) ) {
				throw new EdiException(607, "The specified resource is a folder and cannot be downloaded.");
			}
			TextBuffer path = new TextBuffer();
			long size = -1L;
			bool isContent;
			if ( downloadType == 0 ) {
				// The size comes from a separate metadata request and stays -1 when that request
				// fails; it is then passed on to DownloadContent.
				size = GetFileSize(fileId, versionId.y());
				path.dRo("/content");
				yC("version", versionId.y());
				isContent = true;
			}
			else {
				// Format and size choose the file extension and the pixel value. For example,
				// format 1 with size 3 requests '/thumbnail.png' with min_height and min_width
				// both set to 128.
				TextBuffer value = new TextBuffer();
				GetThumbnailExtension(thumbnailFormat, value);
				path.t("/thumbnail.%s", new object[] { value.y() });
				GetThumbnailDimension(thumbnailSize, value);
				yn("min_height", value.y());
				yn("min_width", value.y());
				retryAfter.D();
				isContent = false;
			}
			TextBuffer url = new TextBuffer();
			BuildResourceUrl(path.y(), fileId, url);
			DownloadContent(url.y(), isContent, size);
			if ( downloadType == 1 ) {
				// A non-empty Retry-After header after a thumbnail request means the image is not
				// ready. The header text stays in retryAfter and the call throws 700.
				retryAfter.dRo(jn("Retry-After"));
				if ( retryAfter.j() > 0 ) {
					throw new EdiException(700, "The thumbnail is not ready yet; retry the request later.");
				}
			}
		}

		/// <summary>
		/// Sends the defaultAccountFields list as 'fields' and no content type, then clears
		/// currentUser with X and refills it from the response.
		/// </summary>
		public void FetchCurrentUser()
		{
			omitContentType = true;
			yn("fields", defaultAccountFields.y());
			b("https://api.box.com/2.0/users/me", 1, "");
			currentUser.X();
			ParseUser(currentUser);
		}

		public void GetResource(string resourceId)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			BoxResource resource = new BoxResource();
			// The cache is replaced by this single resource, so configuration index 0 refers to it
			// afterwards. An id for which b gives 0 becomes 'd:0'.
			FetchResource(b(resourceId) > 0 ? resourceId : "d:0", resource);
			resources.Clear();
			resources.Add(resource);
			OnResourceChanged(resource.j(), resource.s(), resource.y(), resource.qO(), resource.A(), resource.e(), resource.qM(), resource.qF(), resource.O(), resource.K(), resource.qy(), resource.qC());
		}

		public void GetMetadata(string resourceId, string scope, string template)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			// Scope and template must be given together or both left out. Passing only one throws
			// 202 before any request.
			if ( (b(scope) > 0 && b(template) == 0) || (b(scope) == 0 && b(template) > 0) ) {
				throw new EdiException(202, "Scope and Schema must be specified together or not at all when calling this method.");
			}
			bool listAll = b(scope) == 0;
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("/metadata", resourceId, url);
			if ( !listAll ) {
				url.f("/%s/%s", new object[] { scope, template });
			}
			b(url.y(), 1, "");
			// metadataItems is cleared only after the request call returns. With no scope, every
			// entry under /json/entries is parsed; with a scope, the single response object is
			// parsed.
			metadataItems.Clear();
			if ( listAll ) {
				ParseMetadataEntries();
			}
			else {
				ParseMetadata("/json");
			}
		}

		public void ListFolderItems(string resourceId)
		{
			// When BF reports 0 for 'trash' against the argument, the trash is listed through the
			// 'd:trash' id. Otherwise the id must be a folder or empty, and an empty id becomes
			// 'd:0'.
			if ( BF("trash", resourceId) == 0 ) {
				ListItems(2, "d:trash");
			}
			else {
				ValidateResourceId("ResourceId", resourceId, false, true, true);
				ListItems(0, b(resourceId) > 0 ? resourceId : "d:0");
			}
		}

		public void ListFileVersions(string fileId)
		{
			ValidateResourceId("FileId", fileId, true, false, false);
			ListItems(3, fileId);
		}

		/// <summary>
		/// Only file ids are accepted. The lock body carries an optional expires_at, and
		/// is_download_prevented is the negation of allowDownload, so passing true sends false.
		/// </summary>
		public void LockFile(string fileId, string expiresAt, bool allowDownload)
		{
			ValidateResourceId("FileId", fileId, true, false, false);
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("", fileId, url);
			ConfigureWriter();
			primaryWriter.xD();
			primaryWriter.dkl("lock");
			primaryWriter.xD();
			WriteString("type", "lock");
			WriteOptionalString("expires_at", expiresAt, 2);
			WriteBoolean("is_download_prevented", !allowDownload);
			primaryWriter.Bc();
			primaryWriter.Bc();
			b(url.y(), 5, primaryWriter.n());
		}

		public void UpdateResource(string resourceId, string parentId, string name)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);
			BoxResource resource = new BoxResource();
			// Builds an unsaved BoxResource to carry id, type, parent and name into
			// UpdateResourceInfo. With nameOnly set, only the parent and name are written.
			resource.n(resourceId);
			resource.hU(IsFileId(resourceId) ? 0 : 1);
			resource.I(b(parentId) > 0 ? parentId : "d:0");
			resource.j(name);
			UpdateResourceInfo(resource, true);
		}

		/// <summary>
		/// Reads the session state from resumeUrl. ParseUploadSession then reloads resumeUrl,
		/// uploadExpDate, ekv and elc, so the next upload continues after the parts the server has
		/// already processed.
		/// </summary>
		public void ResumeUpload()
		{
			yT(resumeUrl.y(), "ResumeURL must be set before calling this method.");
			skipQueryParameters = true;
			b(resumeUrl.y(), 1, "");
			ParseUploadSession();
		}

		public void SetCurrentVersion(string fileId, string version)
		{
			ValidateResourceId("FileId", fileId, true, false, false);
			yT(version, "VersionId must be specified when calling this method.");
			TextBuffer url = new TextBuffer();
			TextBuffer payload = new TextBuffer();
			BuildResourceUrl("/versions/current", fileId, url);
			// The version text is placed into the JSON payload exactly as passed.
			payload.t("{\"type\":\"file_version\",\"id\":\"%s\"}", new object[] { version });
			b(url.y(), 2, payload.y());
		}

		public void RenameItem(string resourceId, string parentId, string name)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("", resourceId, url);
			ConfigureWriter();
			primaryWriter.xD();
			WriteOptionalString("name", name, 2);
			// A parent object is written only when b gives more than 0 for parentId. With neither
			// a name nor a parent the body is '{}'.
			if ( b(parentId) > 0 ) {
				primaryWriter.dkl("parent");
				primaryWriter.xD();
				WriteString("id", StripResourcePrefix(parentId));
				primaryWriter.Bc();
			}
			primaryWriter.Bc();
			// For an empty '{}' body the writer is configured again and the request is sent
			// without a content type.
			if ( Ba("{}", primaryWriter.n()) == 0 ) {
				ConfigureWriter();
				omitContentType = true;
			}
			b(url.y(), 2, primaryWriter.n());
		}

		public void RemoveSharedLink(string resourceId)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			// Writes shared_link as null through UpdateSharedLink. An id for which b gives 0
			// becomes 'd:0'.
			UpdateSharedLink(b(resourceId) > 0 ? resourceId : "d:0", true);
		}

		public void SearchItems(string query)
		{
			ListItems(1, query);
		}

		public void SendRequest(string httpMethod, string requestPath, string requestBody)
		{
			// r converts the method name to a code, and only codes 1, 2, 3, 5 and 6 pass.
			int method = r(httpMethod, 1);
			if ( !(method == 1 || method == 2 || method == 3 || method == 5 || method == 6) ) {
				throw new EdiException(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");
			}
			if ( b(requestPath) == 0 ) {
				throw new EdiException(202, "RequestPath must not be empty.");
			}
			TextBuffer url = new TextBuffer();
			url.dRo("https://api.box.com/2.0");
			// A missing leading slash is added. For example, 'users/me' becomes the API base
			// followed by '/users/me'.
			if ( requestPath[0] != '/' ) {
				url.dRz('/');
			}
			url.dRu(requestPath);
			// Without a body no content type is sent. JSON responses are also passed to
			// WriteBufferContent so they can be queried by path afterwards.
			if ( b(requestBody) == 0 ) {
				omitContentType = true;
			}
			n(false, -1L, false);
			q(url.y(), method, requestBody, false);
			I(body, false);
			if ( IsJsonContent() ) {
				TextBuffer response = new TextBuffer();
				jH(response);
				WriteBufferContent(response);
			}
		}

		public void UnlockFile(string fileId)
		{
			ValidateResourceId("FileId", fileId, true, false, false);
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("", fileId, url);
			// Sends the lock as JSON null to the file URL with method code 5.
			b(url.y(), 5, "{\"lock\":null}");
		}

		public void DeleteMetadata(string resourceId, string scope, string template)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			UpdateMetadataItems(resourceId, b(scope) > 0 ? scope : "global", b(template) > 0 ? template : "properties", true);
		}

		public void RefreshResource(string resourceId)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			// The resource must already be in the resources cache; this method does not fetch it.
			// After the full attribute update, a file (type 0) has its response parsed into a new
			// resource and goes through UploadResource as an update, which sends content only when
			// the pending body is non-empty.
			BoxResource resource = FindResource(b(resourceId) > 0 ? resourceId : "d:0");
			if ( resource == null ) {
				TextBuffer message = new TextBuffer();
				message.dRo("Could not find an item in the Resource");
				message.dRu("s collection property");
				message.dRu(" with the specified resource Id.");
				throw new EdiException(604, message.y());
			}
			UpdateResourceInfo(resource, false);
			if ( resource.qO() == 0 ) {
				BoxResource updated = new BoxResource();
				ParseResource("/json", updated);
				UploadResource(updated, true);
			}
		}

		public string CreateFile(string fileName, string parentId)
		{
			// Needs a name; the parent may be a folder or empty, in which case 'd:0' is used. The
			// new id is read with the file prefix.
			yT(fileName, "FileName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);
			BoxResource resource = new BoxResource();
			resource.j(fileName);
			resource.I(b(parentId) > 0 ? parentId : "d:0");
			UploadResource(resource, false);
			return ParseResourceId(true);
		}

		/// <summary>
		/// Writes one JSON Patch object with 'op' and an escaped 'path'. Codes 1, 2 and 6 (add,
		/// replace, test) also carry 'value'; codes 3 and 4 (copy, move) carry an escaped 'from';
		/// code 5 (remove) carries neither.
		/// </summary>
		private void WritePatchOperation(MetadataOperation operation, bool isGlobalProperties)
		{
			TextBuffer value = new TextBuffer();
			primaryWriter.xD();
			GetOperationName(operation.c(), value);
			WriteString("op", value.y());
			value.dRo("/");
			value.dRu(EscapePointer(operation.K()));
			WriteString("path", value.y());
			switch ( operation.c() ) {
				case 1:
				case 2:
				case 6:
					primaryWriter.dkl("value");
					WriteMetadataValue(operation, isGlobalProperties);
					break;

				case 3:
				case 4:
					value.dRo("/");
					value.dRu(EscapePointer(operation.D()));
					WriteString("from", value.y());
					break;
			}
			primaryWriter.Bc();
		}

		private void WriteMetadataValue(MetadataOperation operation, bool isGlobalProperties)
		{
			// Outside global/properties, a value of type 2 holds the comma-joined list that
			// ParseMetadataValue builds for array nodes, and here it is split back into a JSON
			// array. Type 1 is written with kind 3, and everything else, including every
			// global/properties value, with kind 2.
			if ( !isGlobalProperties && operation.H() == 2 ) {
				StringList values = new StringList();
				e(operation.X(), ",", values);
				WriteNamedArray("", values, 2);
			}
			else {
				int kind = !isGlobalProperties && operation.H() == 1 ? 3 : 2;
				primaryWriter.e(operation.X(), kind);
			}
		}

		/// <summary>
		/// The prefix picks the collection and is dropped from the id. For example, 'd:42' with
		/// '/items' gives the folders URL followed by '/42/items'. An id with neither prefix throws
		/// 604.
		/// </summary>
		private void BuildResourceUrl(string path, string resourceId, TextBuffer url)
		{
			if ( IsFileId(resourceId) ) {
				url.dRo("https://api.box.com/2.0/files");
			}
			else if ( IsFolderId(resourceId) ) {
				url.dRo("https://api.box.com/2.0/folders");
			}
			else {
				throw new EdiException(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
			}
			url.dRz('/');
			url.dRu(StripResourcePrefix(resourceId));
			url.dRu(path);
		}

		/// <summary>
		/// Always clears offset first, and stores the next start only when total_count, limit and
		/// offset are all present. Example: offset 100 and limit 100 give 200, which is kept when
		/// total_count is 250. At offset 200 the sum 300 is not below 250, so offset stays empty
		/// and paging stops.
		/// </summary>
		private void UpdateNextOffset(TextBuffer offset)
		{
			offset.D();
			if ( TestPresence("/json/total_count") && TestPresence("/json/limit") && base.MatchesPath("/json/offset") ) {
				int next = ReadInteger();
				base.AppendRaw("/json/limit");
				next += ReadInteger();
				base.AppendRaw("/json/total_count");
				if ( next > 0 && next < ReadInteger() ) {
					offset.dRJ(next);
				}
			}
		}

		/// <summary>
		/// An id passes when it is empty and allowEmpty is set, or is a file id and allowFile is
		/// set, or is a folder id and allowFolder is set; otherwise error 604 names the parameter.
		/// Example: 'f:7' checked with allowFile false fails, because only the folder test remains.
		/// </summary>
		private void ValidateResourceId(string parameterName, string value, bool allowFile, bool allowFolder, bool allowEmpty)
		{
			bool invalid;
			if ( (!allowEmpty || b(value) != 0) && (!allowFile || !IsFileId(value)) ) {
				invalid = !allowFolder || !IsFolderId(value);
			}
			else {
				invalid = false;
			}
			if ( invalid ) {
				TextBuffer message = new TextBuffer();
				message.t("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, parameterName });
				throw new EdiException(604, message.y());
			}
		}

		/// <summary>
		/// With patch set, the body is a JSON array of patch operations sent with method code 5 and
		/// the json-patch content type. Otherwise it is an object of key/value pairs sent with code
		/// 2. When metadataUpdateOrder is set for a patch, its comma-separated indexes give the
		/// sending order, and indexes that match no item are skipped. For example, '2,0' sends item
		/// 2 before item 0.
		/// </summary>
		private void UpdateMetadataItems(string resourceId, string scope, string template, bool patch)
		{
			TextBuffer url = new TextBuffer();
			// The global/properties pair sends every value as kind 2 in WriteMetadataValue,
			// without the array and kind 3 cases.
			bool isGlobalProperties = Ba("global", scope) == 0 && Ba("properties", template) == 0;
			BuildResourceUrl("/metadata", resourceId, url);
			url.f("/%s/%s", new object[] { scope, template });
			ConfigureWriter();
			IntList sent = new IntList();
			if ( patch ) {
				primaryWriter.BM();
			}
			else {
				primaryWriter.xD();
			}
			if ( patch && metadataUpdateOrder.j() > 0 ) {
				StringList order = new StringList();
				e(metadataUpdateOrder.y(), ",", order);
				for ( int k = 0; k < order.r(); k++ ) {
					int index = order.dCl(k);
					MetadataOperation operation = GetMetadataOperation(index, resourceId, scope, template, true);
					if ( operation != null ) {
						WritePatchOperation(operation, isGlobalProperties);
						sent.j(index);
					}
				}
			}
			else {
				for ( int k = 0; k < metadataItems.Count; k++ ) {
					MetadataOperation operation = GetMetadataOperation(k, resourceId, scope, template, patch);
					if ( operation != null ) {
						if ( patch ) {
							WritePatchOperation(operation, isGlobalProperties);
						}
						else {
							primaryWriter.dkl(operation.K());
							WriteMetadataValue(operation, isGlobalProperties);
						}
						sent.j(k);
					}
				}
			}
			if ( patch ) {
				primaryWriter.Bn();
			}
			else {
				primaryWriter.Bc();
			}
			// A patch with no matching operation ends here with error 701 before any request is
			// sent.
			if ( Ba("[]", primaryWriter.n()) == 0 ) {
				throw new EdiException(701, "No valid metadata item modification operations to send.");
			}
			TextBuffer savedContentType = new TextBuffer();
			// The content type from vN is saved and handed back to dWo in finally, so the
			// json-patch type lasts only for this request.
			savedContentType.dRo(vN());
			try {
				if ( patch ) {
					dWo("application/json-patch+json");
				}
				b(url.y(), patch ? 5 : 2, primaryWriter.n());
				// Each item that was actually sent gets r(0) after the request call returns. When
				// the request throws, the items are left as they were.
				for ( int k = 0; k < sent.D(); k++ ) {
					((MetadataOperation)metadataItems[sent.y(k)]).r(0);
				}
			}
			finally {
				dWo(savedContentType.y());
			}
		}

		private void DownloadContent(string url, bool isContent, long size)
		{
			TextBuffer headers = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			try {
				savedHeaders.dRo(vC());
				jF(isContent);
				if ( elc > 0L ) {
					headers.dRo(vC());
					if ( headers.j() > 0 && !headers.dTg("\r\n") ) {
						headers.dRu("\r\n");
					}
					headers.dRu("Range: bytes=");
					headers.dRF(elc);
					headers.dRu("-\r\n");
					dim(headers.y());
				}
				omitContentType = true;
				f(isContent, size);
				q(url, 1, "", false);
			}
			finally {
				dim(savedHeaders.y());
				zF();
			}
			I(body, isContent);
		}

		/// <summary>
		/// A linear search of the cache. It returns null for an id for which b gives 0 and for any
		/// id not found.
		/// </summary>
		private BoxResource FindResource(string resourceId)
		{
			if ( b(resourceId) == 0 ) {
				return null;
			}
			for ( int k = 0; k < resources.Count; k++ ) {
				BoxResource resource = (BoxResource)resources[k];
				if ( Ba(resourceId, resource.j()) == 0 ) {
					return resource;
				}
			}
			return null;
		}

		/// <summary>
		/// Prefers the cached copy, copied in through Bs, and fetches from the server only when the
		/// id is not cached.
		/// </summary>
		private void LoadResource(string resourceId, BoxResource resource)
		{
			BoxResource found = FindResource(resourceId);
			if ( found != null ) {
				resource.Bs(found);
			}
			else {
				FetchResource(resourceId, resource);
			}
		}

		/// <summary>
		/// Maps role text by test order: 'admin' gives 2, 'coadmin' gives 1, and anything else
		/// gives 0.
		/// </summary>
		private int ParseRole(string value)
		{
			if ( Ba(value, "admin") == 0 ) {
				return 2;
			}
			if ( Ba(value, "coadmin") == 0 ) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Maps status text to 3, 2 or 1 for the three named values and to 0 for any other text.
		/// </summary>
		private int ParseStatus(string value)
		{
			if ( Ba(value, "cannot_delete_edit_upload") == 0 ) {
				return 3;
			}
			if ( Ba(value, "cannot_delete_edit") == 0 ) {
				return 2;
			}
			if ( Ba(value, "inactive") == 0 ) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Inverse of GetSharedLinkAccess, except that every text other than 'collaborators' or
		/// 'company', including 'open', gives 0.
		/// </summary>
		private int ParseAccessLevel(string value)
		{
			if ( Ba(value, "collaborators") == 0 ) {
				return 2;
			}
			if ( Ba(value, "company") == 0 ) {
				return 1;
			}
			return 0;
		}

		private void GetSharedLinkAccess(int access, TextBuffer result)
		{
			switch ( access ) {
				case 1:
					result.dRo("company");
					break;

				case 2:
					result.dRo("collaborators");
					break;

				default:
					result.dRo("open");
					break;
			}
		}

		/// <summary>
		/// Returns null for an out-of-range index or an item whose e check against resource, scope
		/// and template fails. With includeAll, any operation code above 0 qualifies; without it
		/// only code 1 (add) does. This is why a non-patch metadata create sends only added items.
		/// </summary>
		private MetadataOperation GetMetadataOperation(int index, string resourceId, string scope, string template, bool includeAll)
		{
			if ( index < 0 || index >= metadataItems.Count ) {
				return null;
			}
			MetadataOperation operation = (MetadataOperation)metadataItems[index];
			return ((includeAll && operation.c() > 0) || operation.c() == 1) && operation.e(resourceId, scope, template) ? operation : null;
		}

		private void GetOperationName(int operation, TextBuffer result)
		{
			switch ( operation ) {
				case 1:
					result.dRo("add");
					break;

				case 2:
					result.dRo("replace");
					break;

				case 3:
					result.dRo("copy");
					break;

				case 4:
					result.dRo("move");
					break;

				case 5:
					result.dRo("remove");
					break;

				case 6:
					result.dRo("test");
					break;

				default:
					result.D();
					break;
			}
		}

		/// <summary>
		/// The resource URL is tried first. Error 702, which ThrowApiError raises for a '[trashed]'
		/// reply, leads to one retry at the '/trash' URL. keepRequestState stays set across both
		/// attempts so the 'fields' parameter is not cleared in between. Default fields are added
		/// only when elj has no 'fields' entry yet.
		/// </summary>
		protected internal void FetchResource(string resourceId, BoxResource resource)
		{
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("", resourceId, url);
			if ( !yG(elj, "fields") ) {
				yn("fields", defaultResourceFields.y());
			}
			try {
				try {
					keepRequestState = true;
					b(url.y(), 1, "");
				}
				catch ( EdiException ex ) {
					if ( ex.G() == 702 ) {
						url.dRu("/trash");
						b(url.y(), 1, "");
					}
					else {
						throw;
					}
				}
			}
			finally {
				keepRequestState = false;
				ResetRequestState();
			}
			ParseResource("/json", resource);
		}

		/// <summary>
		/// Maps sync text to 3, 2 or 1 for the three named states and to 0 for anything else.
		/// </summary>
		private int ParseSyncState(string value)
		{
			if ( Ba(value, "partially_synced") == 0 ) {
				return 3;
			}
			if ( Ba(value, "not_synced") == 0 ) {
				return 2;
			}
			if ( Ba(value, "synced") == 0 ) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Only states 1 and 2 have names; any other state gives an empty name.
		/// </summary>
		private void GetSyncStateName(int state, TextBuffer result)
		{
			switch ( state ) {
				case 1:
					result.dRo("synced");
					break;

				case 2:
					result.dRo("not_synced");
					break;

				default:
					result.D();
					break;
			}
		}

		private void GetThumbnailExtension(int format, TextBuffer result)
		{
			if ( format == 1 ) {
				result.dRo("png");
			}
			else {
				result.dRo("jpg");
			}
		}

		/// <summary>
		/// Size code to pixel value: 1→64, 2→94, 3→128, 4→160, 5→256, 6→320, and anything else 32.
		/// The same value is used for height and width.
		/// </summary>
		private void GetThumbnailDimension(int size, TextBuffer result)
		{
			switch ( size ) {
				case 1:
					result.dRo("64");
					break;

				case 2:
					result.dRo("94");
					break;

				case 3:
					result.dRo("128");
					break;

				case 4:
					result.dRo("160");
					break;

				case 5:
					result.dRo("256");
					break;

				case 6:
					result.dRo("320");
					break;

				default:
					result.dRo("32");
					break;
			}
		}

		private void ComputeHash(ByteBuffer data, string fileName, bool keepPosition, bool encode, TextBuffer result)
		{
			// Passes 'sha1', the file name, the data, the body buffer and both flags to l. A null
			// chunk together with a file name is how the whole-file digest is requested.
			l("sha1", fileName, data, body, keepPosition, encode, result);
		}

		private bool IsFolderId(string resourceId)
		{
			// An id needs more than two characters, so 'd:' alone is neither a folder nor a file
			// id.
			return b(resourceId) > 2 && O("d:", resourceId, 2) == 0;
		}

		private bool IsFileId(string resourceId)
		{
			return b(resourceId) > 2 && O("f:", resourceId, 2) == 0;
		}

		/// <summary>
		/// JSON Pointer escaping. '~' is handled before '/' so the '~1' produced for a slash is not
		/// escaped again; for example, 'a/b~c' becomes 'a~1b~0c'.
		/// </summary>
		private string EscapePointer(string value)
		{
			base.T.dRo(value);
			base.T.JA("~", "~0");
			base.T.JA("/", "~1");
			return base.T.y();
		}

		/// <summary>
		/// listType 0 is a folder listing with marker paging, 1 is search, 2 is trash with offset
		/// paging, and 3 is file versions. Each type reads and writes its own marker or offset
		/// field. lastListType is recorded at the end so the next call can tell whether it
		/// continues this listing.
		/// </summary>
		private void ListItems(int listType, string target)
		{
			TextBuffer url = new TextBuffer();
			bool paging = false;
			switch ( listType ) {
				case 0:
				case 2:
					BuildResourceUrl("/items", target, url);
					if ( maxResults > 0 ) {
						yE("limit", maxResults);
					}
					if ( listType == 0 ) {
						yn("usemarker", "true");
					}
					// Paging resumes only when the previous call had the same type. This keeps a
					// trash offset from being sent as a folder marker, since both share
					// pageMarker.
					paging = lastListType == listType && pageMarker.j() > 0;
					if ( paging ) {
						yn(listType == 0 ? "marker" : "offset", pageMarker.y());
					}
					break;

				case 1: {
					url.dRo("https://api.box.com/2.0/search");
					yn("query", target);
					if ( maxSearchResults > 0 ) {
						yE("limit", maxSearchResults);
					}
					paging = searchOffset.j() > 0;
					if ( paging ) {
						yn("offset", searchOffset.y());
					}
					// The ancestor_folder_ids value added by the caller has its 'd:' prefixes
					// removed in place, so 'd:1,d:2' becomes '1,2'.
					int index = yp(queryParameters, "ancestor_folder_ids");
					if ( index > -1 ) {
						QueryParameter parameter = (QueryParameter)queryParameters[index];
						TextBuffer folderIds = new TextBuffer();
						folderIds.dRo(parameter.b());
						folderIds.JA("d:", "");
						parameter.n(folderIds.y());
					}
					break;
				}

				case 3:
					BuildResourceUrl("/versions", target, url);
					if ( maxResults > 0 ) {
						yE("limit", maxResults);
					}
					paging = versionsOffset.j() > 0;
					if ( paging ) {
						yn("offset", versionsOffset.y());
					}
					break;
			}
			if ( listType != 3 ) {
				yn("fields", defaultResourceFields.y());
			}
			omitContentType = true;
			b(url.y(), 1, "");
			// The cache is kept only when p is set and this call continues a page of the same
			// listing; in every other case the new page replaces the list.
			if ( !(p && lastListType == listType && paging) ) {
				resources.Clear();
			}
			ParseEntries(listType == 3 ? target : "");
			switch ( listType ) {
				case 0:
					// Folder listings take next_marker unless it is a JSON null. The other types
					// compute the next offset, which stays empty on the last page.
					SetPageMarker(base.MatchesPath("/json/next_marker") && !IsNullLiteral() ? base.GetCurrentText() : "");
					break;

				case 1:
					UpdateNextOffset(searchOffset);
					break;

				case 2:
					UpdateNextOffset(pageMarker);
					break;

				case 3:
					UpdateNextOffset(versionsOffset);
					break;
			}
			lastListType = listType;
		}

		/// <summary>
		/// Drops the first two characters when the second is ':', so 'f:123' gives '123' and a
		/// plain '123' is unchanged. EscapePointer and MakeResourceId build their results in the
		/// same base.T buffer.
		/// </summary>
		private string StripResourcePrefix(string resourceId)
		{
			base.T.dRo(resourceId);
			if ( base.T.dTa(1) == ':' ) {
				base.T.dTd(2);
			}
			return base.T.y();
		}

		/// <summary>
		/// Each field is set only when its path exists in the response, so a field missing from the
		/// reply leaves the value from the earlier X call. my_tags is joined with commas into
		/// base.T.
		/// </summary>
		private void ParseUser(BoxUser user)
		{
			if ( base.MatchesPath("/json/address") ) {
				user.f(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/created_at") ) {
				user.b(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/login") ) {
				user.K(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/enterprise/id") ) {
				user.V(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/id") ) {
				user.y(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/max_upload_size") ) {
				user.A(ReadLong());
			}
			if ( base.MatchesPath("/json/modified_at") ) {
				user.D(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/name") ) {
				user.s(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/phone") ) {
				user.t(base.GetCurrentText());
			}
			if ( base.MatchesPath("/json/role") ) {
				user.G(ParseRole(base.GetCurrentText()));
			}
			if ( base.MatchesPath("/json/status") ) {
				user.q(ParseStatus(base.GetCurrentText()));
			}
			if ( base.MatchesPath("/json/my_tags") ) {
				StringList tags = new StringList();
				AddItemTexts(tags);
				w(tags, ",", base.T);
				user.L(base.T.y());
			}
			if ( base.MatchesPath("/json/space_amount") ) {
				user.U(ReadLong());
			}
			if ( base.MatchesPath("/json/space_used") ) {
				user.O(ReadLong());
			}
		}

		/// <summary>
		/// Entries are addressed by one-based index, from '/json/entries/[1]' up to the item count.
		/// </summary>
		private void ParseMetadataEntries()
		{
			TextBuffer path = new TextBuffer();
			base.AppendRaw("/json/entries");
			int count = base.GetItemCount();
			for ( int k = 1; k <= count; k++ ) {
				path.t("/json/entries/[%d]", new object[] { k });
				ParseMetadata(path.y());
			}
		}

		/// <summary>
		/// '$parent' is rewritten from the 'file_' and 'folder_' forms into this client's 'f:' and
		/// 'd:' ids, so results match the ids passed to UpdateMetadataItems. Each key other than
		/// the '$' ones becomes one MetadataOperation carrying parent, scope and template, and is
		/// announced through OnEntryAdded.
		/// </summary>
		private void ParseMetadata(string path)
		{
			TextBuffer parent = new TextBuffer();
			TextBuffer scope = new TextBuffer();
			TextBuffer template = new TextBuffer();
			AppendText(path, "/$parent");
			parent.dRo(base.GetCurrentText());
			parent.JA("file_", "f:");
			parent.JA("folder_", "d:");
			AppendText(path, "/$scope");
			scope.dRo(base.GetCurrentText());
			AppendText(path, "/$template");
			template.dRo(base.GetCurrentText());
			base.AppendRaw(path);
			for ( MetadataNode node = secondaryWriter.e().dWB(); node != null; node = node.dWN() ) {
				if ( O("$", node.dWk(), 1) != 0 ) {
					MetadataOperation operation = new MetadataOperation();
					operation.b(parent.y());
					operation.V(scope.y());
					operation.U(template.y());
					operation.G(node.dWk());
					ParseMetadataValue(node, operation);
					metadataItems.Add(operation);
					OnEntryAdded(operation.K(), operation.X(), operation.H(), operation.n(), operation.G(), operation.I());
				}
			}
		}

		/// <summary>
		/// Node kinds 2 and 4 store the node value, 3 also sets P(1), and 5 stores nothing. Kind 1
		/// sets P(2) and joins its non-empty children with commas, so children 'a', '' and 'b' give
		/// 'a,b'. Any other kind throws 600.
		/// </summary>
		private void ParseMetadataValue(MetadataNode node, MetadataOperation operation)
		{
			switch ( node.dWh() ) {
				case 2:
				case 4:
					operation.O(node.dWJ());
					break;

				case 5:
					break;

				case 3:
					operation.P(1);
					operation.O(node.dWJ());
					break;

				case 1: {
					operation.P(2);
					TextBuffer values = new TextBuffer();
					for ( MetadataNode child = node.dWB(); child != null; child = child.dWN() ) {
						if ( b(child.dWJ()) > 0 ) {
							if ( values.j() > 0 ) {
								values.dRz(',');
							}
							values.dRu(child.dWJ());
						}
					}
					operation.O(values.y());
					break;
				}

				default:
					throw new EdiException(600, "Could not parse metadata item type.");
			}
		}

		/// <summary>
		/// Entries of type web_link are skipped, so resource indexes follow only files, folders and
		/// versions. For a version listing each resource is given the file id first, because
		/// ParseResource puts a version's own id into hI instead.
		/// </summary>
		private void ParseEntries(string fileId)
		{
			TextBuffer path = new TextBuffer();
			base.AppendRaw("/json/entries");
			int count = base.GetItemCount();
			for ( int k = 1; k <= count; k++ ) {
				path.t("/json/entries/[%d]", new object[] { k });
				AppendText(path.y(), "/type");
				if ( Ba("web_link", base.GetCurrentText()) != 0 ) {
					BoxResource resource = new BoxResource();
					resource.n(fileId);
					ParseResource(path.y(), resource);
					resources.Add(resource);
					OnResourceChanged(resource.j(), resource.s(), resource.y(), resource.qO(), resource.A(), resource.e(), resource.qM(), resource.qF(), resource.O(), resource.K(), resource.qy(), resource.qC());
				}
			}
		}

		private void ParseResource(string path, BoxResource resource)
		{
			TextBuffer type = new TextBuffer();
			AppendText(path, "/type");
			type.dRo(base.GetCurrentText());
			// 'file_version' and values that dTh accepts for 'file' both become type 0, 'folder'
			// becomes 1, and any other type throws 600 before a field is read.
			bool isVersion = type.dTW("file_version");
			if ( isVersion || type.dTh("file") ) {
				resource.hU(0);
			}
			else if ( type.dTW("folder") ) {
				resource.hU(1);
			}
			else {
				throw new EdiException(600, "Couldn't parse resource; unsupported type.");
			}
			// Fields whose value is a JSON null are skipped and keep the resource's earlier
			// values.
			if ( MatchesCombinedPath(path, "/content_created_at") && !IsNullLiteral() ) {
				resource.s(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/content_modified_at") && !IsNullLiteral() ) {
				resource.P(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/created_by/login") ) {
				resource.A(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/created_at") && !IsNullLiteral() ) {
				resource.K(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/description") ) {
				resource.D(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/etag") && !IsNullLiteral() ) {
				resource.f(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/expires_at") && !IsNullLiteral() ) {
				resource.M(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/sha1") ) {
				resource.G(base.GetCurrentText());
			}
			// For a version the id goes to hI, keeping the file id set by ParseEntries. Otherwise
			// the prefix comes from the type set above, so id '5' of a folder becomes 'd:5'.
			if ( MatchesCombinedPath(path, "/id") ) {
				if ( isVersion ) {
					resource.hI(base.GetCurrentText());
				}
				else {
					resource.n(MakeResourceId(base.GetCurrentText(), resource.qO() == 0));
				}
			}
			if ( MatchesCombinedPath(path, "/modified_by/login") ) {
				resource.X(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/modified_at") ) {
				resource.V(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/name") ) {
				resource.j(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/owned_by/login") ) {
				resource.U(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/parent/id") ) {
				resource.I(MakeResourceId(base.GetCurrentText(), false));
			}
			if ( MatchesCombinedPath(path, "/purged_at") && !IsNullLiteral() ) {
				resource.hs(base.GetCurrentText());
			}
			// The link details are read only when shared_link itself is not null. can_download and
			// is_password_enabled are taken through IsTrueLiteral.
			if ( MatchesCombinedPath(path, "/shared_link") && !IsNullLiteral() ) {
				if ( MatchesCombinedPath(path, "/shared_link/url") ) {
					resource.hP(base.GetCurrentText());
				}
				if ( MatchesCombinedPath(path, "/shared_link/effective_access") ) {
					resource.hA(ParseAccessLevel(base.GetCurrentText()));
				}
				if ( MatchesCombinedPath(path, "/shared_link/permissions/can_download") ) {
					resource.hK(IsTrueLiteral());
				}
				if ( MatchesCombinedPath(path, "/shared_link/download_url") && !IsNullLiteral() ) {
					resource.hD(base.GetCurrentText());
				}
				if ( MatchesCombinedPath(path, "/shared_link/unshared_at") && !IsNullLiteral() ) {
					resource.hf(base.GetCurrentText());
				}
				if ( MatchesCombinedPath(path, "/shared_link/is_password_enabled") ) {
					resource.hM(IsTrueLiteral());
				}
			}
			if ( MatchesCombinedPath(path, "/size") ) {
				resource.hG(ReadLong());
			}
			if ( MatchesCombinedPath(path, "/sync_state") ) {
				resource.hn(ParseSyncState(base.GetCurrentText()));
			}
			if ( MatchesCombinedPath(path, "/tags") ) {
				StringList tags = new StringList();
				AddItemTexts(tags);
				// The type buffer is no longer needed here, so it is reused to hold the
				// comma-joined tags.
				w(tags, ",", type);
				resource.hX(type.y());
			}
			if ( MatchesCombinedPath(path, "/item_status") ) {
				// Any item_status other than 'active' is passed to hV as true.
				resource.hV(Ba("active", base.GetCurrentText()) != 0);
			}
			if ( MatchesCombinedPath(path, "/trashed_at") && !IsNullLiteral() ) {
				resource.hj(base.GetCurrentText());
			}
			if ( MatchesCombinedPath(path, "/file_version/id") ) {
				resource.hI(base.GetCurrentText());
			}
		}

		/// <summary>
		/// Accepts either a top-level id or the first entry's id, and adds the prefix chosen by the
		/// caller. Any other reply shape throws 600.
		/// </summary>
		private string ParseResourceId(bool isFile)
		{
			if ( base.MatchesPath("/json/id") ) {
				return MakeResourceId(base.GetCurrentText(), isFile);
			}
			if ( MatchesCombinedPath("/json/entries", "/[1]/id") ) {
				return MakeResourceId(base.GetCurrentText(), isFile);
			}
			throw new EdiException(600, "Cannot parse resource Id from response.");
		}

		/// <summary>
		/// elc is the resume position: ekv times the processed part count. For example, a part_size
		/// of 1000 with 3 parts processed gives elc 3000, so the next chunk starts at byte 3000.
		/// </summary>
		private void ParseUploadSession()
		{
			base.AppendRaw("/json/session_endpoints/status");
			resumeUrl.dRo(base.GetCurrentText());
			base.AppendRaw("/json/session_expires_at");
			uploadExpDate.dRo(base.GetCurrentText());
			base.AppendRaw("/json/part_size");
			ekv = ReadInteger();
			base.AppendRaw("/json/num_parts_processed");
			elc = ekv * ReadLong();
		}

		private string MakeResourceId(string id, bool isFile)
		{
			base.T.dRo(isFile ? "f:" : "d:");
			base.T.dRu(id);
			return base.T.y();
		}

		/// <summary>
		/// Sends the session attributes as JSON without user query parameters, then loads the
		/// session URL, expiry, part size and resume position from the reply.
		/// </summary>
		private void StartUploadSession(string url, string payload)
		{
			skipQueryParameters = true;
			dWo("application/json");
			b(url, 2, payload);
			ParseUploadSession();
		}

		/// <summary>
		/// Pages through '{resumeUrl}/parts'. Each page's /json/entries text is cut at the '[' and
		/// ']' positions and appended to parts, with a comma between pages. The loop ends when
		/// UpdateNextOffset leaves no next offset, and an entries value that cannot be read throws
		/// 600.
		/// </summary>
		private void ListUploadedParts(TextBuffer parts)
		{
			TextBuffer url = new TextBuffer();
			yT(resumeUrl.y(), "ResumeURL must be set before attempting to retrieve list of already uploaded fragments.");
			url.dRo(resumeUrl.y());
			url.dRu("/parts");
			dWo("");
			parts.D();
			TextBuffer offset = new TextBuffer();
			do {
				skipQueryParameters = true;
				if ( offset.j() > 0 ) {
					yn("offset", offset.y());
				}
				b(url.y(), 1, "");
				secondaryWriter.dkR(true);
				if ( !TryReadText("/json/entries", offset) ) {
					throw new EdiException(600, "Failed to commit resumable upload.");
				}
				offset.e(offset.dTT('[') + 1, offset.dTS(']'));
				offset.K();
				if ( parts.j() > 0 ) {
					parts.dRz(',');
				}
				parts.dRu(offset.y());
				UpdateNextOffset(offset);
			} while ( offset.j() > 0 );
		}

		/// <summary>
		/// Uploads file content as a new file or a new version. A non-empty body, or a stream in
		/// elh, is sent either as one multipart request or, when ele is set, through an upload
		/// session: start, chunks, parts list and commit. Folder resources, and updates with an
		/// empty body, send nothing.
		/// </summary>
		private void UploadResource(BoxResource resource, bool isUpdate)
		{
			// Resuming needs ele, a positive elc and a session URL; a positive elc without
			// resumeUrl throws 609 before anything is sent.
			bool resuming = ele && elc > 0L;
			if ( resuming && resumeUrl.j() == 0 ) {
				throw new EdiException(609, "UploadSessionId must be set before attempting to resume an upload.");
			}
			zY();
			TextBuffer tempFile = new TextBuffer();
			bool createdTempFile = false;
			long size = jk(body);
			// For an update an empty body sends nothing, which is how RefreshResource leaves
			// content alone. A create sends even an empty body.
			if ( resource.qO() == 0 && (size != 0L || !isUpdate) ) {
				if ( (size > 0L || elh != null) && zC() ) {
					ja(tempFile);
					P(tempFile.y(), true, body, elh);
					createdTempFile = true;
					size = jr(tempFile.y());
				}
				// Chunked mode needs ele together with a known positive size, unless an upload is
				// being resumed.
				bool chunked = resuming || (ele && size > 0L);
				long position = -1L;
				// For a chunked stream upload with no temporary file, the position from zu is kept
				// so that jj can be given it before the whole-file digest is computed.
				if ( chunked && !createdTempFile && elh != null ) {
					position = zu();
				}
				bool savedFlag = pN();
				TextBuffer savedContentType = new TextBuffer();
				TextBuffer savedHeaders = new TextBuffer();
				try {
					savedContentType.dRo(vN());
					savedHeaders.dRo(vC());
					zz();
					// elk stays true for the whole upload, so SendRequestBody skips its zz() call
					// after each inner request; the finally block clears it.
					elk = true;
					TextBuffer attributes = new TextBuffer();
					if ( !resuming ) {
						ConfigureWriter();
						primaryWriter.xD();
						if ( !isUpdate ) {
							// Sessions expect 'file_name', 'file_size' and 'folder_id', while a
							// single multipart request takes 'name', times and a parent object.
							// Updates leave out name and parent in both forms.
							WriteString(chunked ? "file_name" : "name", resource.s());
						}
						if ( chunked ) {
							WriteLong("file_size", size);
							if ( !isUpdate ) {
								WriteString("folder_id", StripResourcePrefix(resource.qP()));
							}
						}
						else {
							WriteOptionalString("content_modified_at", clientModifiedTime.y(), 2);
							if ( !isUpdate ) {
								WriteOptionalString("content_created_at", clientCreatedTime.y(), 2);
								primaryWriter.dkl("parent");
								primaryWriter.xD();
								WriteString("id", StripResourcePrefix(resource.qP()));
								primaryWriter.Bc();
							}
						}
						primaryWriter.Bc();
						attributes.dRo(primaryWriter.n());
						// An empty '{}' attribute object is dropped, so UploadMultipart adds no
						// attributes part.
						if ( attributes.dTW("{}") ) {
							attributes.D();
						}
					}
					TextBuffer url = new TextBuffer();
					url.dRo("https://upload.box.com/api/2.0/files");
					// New versions of an existing file go under that file's id, for example
					// '.../files/123'. A resumed upload keeps its earlier session URL instead.
					if ( isUpdate && !resuming ) {
						url.f("/%s", new object[] { StripResourcePrefix(resource.j()) });
					}
					if ( chunked ) {
						if ( !resuming ) {
							url.dRu("/upload_sessions");
							StartUploadSession(url.y(), attributes.y());
						}
						if ( position > -1L ) {
							sv(false);
						}
						c(size, body, tempFile.y());
						TextBuffer headers = new TextBuffer();
						TextBuffer digest = new TextBuffer();
						jj(position);
						// The Digest header carries the whole-file value computed by ComputeHash.
						// The commit also gets If-Match when updating a resource that has an etag.
						ComputeHash(null, tempFile.y(), savedFlag, true, digest);
						headers.t("Digest: sha=%s\r\n", new object[] { digest.y() });
						if ( isUpdate && b(resource.O()) > 0 ) {
							headers.f("If-Match: %s\r\n", new object[] { resource.O() });
						}
						dim(headers.y());
						// digest is reused here: after its value has gone into the header,
						// ListUploadedParts fills it with the parts list that becomes the commit's
						// 'parts' array.
						ListUploadedParts(digest);
						dWo("application/json");
						ConfigureWriter();
						primaryWriter.xD();
						if ( clientModifiedTime.j() > 0 ) {
							primaryWriter.dkl("attributes");
							primaryWriter.xD();
							WriteString("content_modified_at", clientModifiedTime.y());
							primaryWriter.Bc();
						}
						primaryWriter.dkl("parts");
						primaryWriter.BM();
						primaryWriter.dkS(digest.y());
						primaryWriter.Bn();
						primaryWriter.Bc();
						url.dRo(resumeUrl.y());
						url.dRu("/commit");
						skipQueryParameters = true;
						b(url.y(), 2, primaryWriter.n());
					}
					else {
						url.dRu("/content");
						UploadMultipart(url.y(), resource.s(), isUpdate ? resource.O() : "", attributes, tempFile.y());
					}
				}
				finally {
					// The temporary file, content type, headers, elk and request state are all put
					// back in finally, whether the upload succeeds or throws.
					if ( createdTempFile ) {
						jc(tempFile.y());
					}
					dWo(savedContentType.y());
					dim(savedHeaders.y());
					elk = false;
					ResetRequestState();
					sv(savedFlag);
				}
			}
		}

		/// <summary>
		/// Returns -1 for a non-file id, for a missing size field, and for any EdiException from
		/// the request, so a failed lookup does not stop the download.
		/// </summary>
		private long GetFileSize(string fileId, string version)
		{
			long size = -1L;
			if ( !IsFileId(fileId) ) {
				return size;
			}
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("", fileId, url);
			yC("version", version);
			yn("fields", "size");
			try {
				b(url.y(), 1, "");
				if ( base.MatchesPath("/json/size") ) {
					size = ReadLong();
				}
			}
			catch ( EdiException ) {
			}
			return size;
		}

		/// <summary>
		/// With nameOnly, the body has only the parent and an optional name. Otherwise name,
		/// description and tags are written too, and sync_state for folders. The update sends the
		/// etag as If-Match and asks for the default fields, and the saved header text is restored
		/// in finally.
		/// </summary>
		private void UpdateResourceInfo(BoxResource resource, bool nameOnly)
		{
			TextBuffer value = new TextBuffer();
			ConfigureWriter();
			primaryWriter.xD();
			value.dRo(StripResourcePrefix(resource.qP()));
			if ( value.j() > 0 ) {
				primaryWriter.dkl("parent");
				primaryWriter.xD();
				WriteString("id", value.y());
				primaryWriter.Bc();
			}
			if ( nameOnly ) {
				WriteOptionalString("name", resource.s(), 2);
			}
			else {
				StringList tags = new StringList();
				WriteString("name", resource.s());
				WriteString("description", resource.y());
				e(resource.qA(), ",", tags);
				WriteNamedArray("tags", tags, 2);
				// sync_state is written only for folders (type 1), and only when GetSyncStateName
				// gives a name.
				if ( resource.qO() == 1 ) {
					GetSyncStateName(resource.qN(), value);
					WriteOptionalString("sync_state", value.y(), 2);
				}
			}
			primaryWriter.Bc();
			TextBuffer url = new TextBuffer();
			TextBuffer headers = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			BuildResourceUrl("", resource.j(), url);
			savedHeaders.dRo(vC());
			if ( b(resource.O()) > 0 ) {
				headers.t("If-Match: %s\r\n", new object[] { resource.O() });
			}
			try {
				skipQueryParameters = true;
				dim(headers.y());
				yn("fields", defaultResourceFields.y());
				b(url.y(), 5, primaryWriter.n());
			}
			finally {
				dim(savedHeaders.y());
				ResetRequestState();
			}
		}

		/// <summary>
		/// The link settings come from the createLink* fields. A password of the literal text
		/// 'null' sends JSON null, any other non-empty text sends that text, and an empty value
		/// leaves the password out. can_download is written only when access is not 2
		/// (collaborators).
		/// </summary>
		private void UpdateSharedLink(string resourceId, bool remove)
		{
			ConfigureWriter();
			primaryWriter.xD();
			if ( remove ) {
				WriteNull("shared_link");
			}
			else {
				TextBuffer access = new TextBuffer();
				GetSharedLinkAccess(createLinkAccess, access);
				primaryWriter.dkl("shared_link");
				primaryWriter.xD();
				WriteString("access", access.y());
				WriteOptionalString("unshared_at", linkExpiration.y(), 2);
				if ( linkPassword.dTW("null") ) {
					WriteNull("password");
				}
				else if ( linkPassword.j() > 0 ) {
					WriteString("password", linkPassword.y());
				}
				if ( createLinkAccess != 2 ) {
					primaryWriter.dkl("permissions");
					primaryWriter.xD();
					WriteBoolean("can_download", createLinkAllowDownloads);
					primaryWriter.Bc();
				}
				primaryWriter.Bc();
			}
			primaryWriter.Bc();
			TextBuffer url = new TextBuffer();
			BuildResourceUrl("", resourceId, url);
			yn("fields", "shared_link");
			skipQueryParameters = true;
			b(url.y(), 5, primaryWriter.n());
		}

		/// <summary>
		/// Builds a form-data body with an optional JSON 'attributes' part and a 'file' part. The
		/// file part takes its content from the first source present: the temporary file, the elh
		/// stream, the file named by zR when ekw has entries, or the bytes in body. The boundary
		/// from multipart.gw goes into the content type.
		/// </summary>
		private void UploadMultipart(string url, string fileName, string etag, TextBuffer attributes, string tempFile)
		{
			TextBuffer headers = new TextBuffer();
			if ( hashSimpleUploads ) {
				TextBuffer hash = new TextBuffer();
				ComputeHash(null, tempFile, false, false, hash);
				headers.t("Content-MD5: %s\r\n", new object[] { hash.y() });
			}
			if ( b(etag) > 0 ) {
				headers.f("If-Match: %s\r\n", new object[] { etag });
			}
			multipart.gr();
			if ( attributes.j() > 0 ) {
				MimePart attributesPart = new MimePart();
				attributesPart.dhl(4);
				attributesPart.dhQ("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r\n");
				attributesPart.dhu(ByteConverter.sg(attributes.y()));
				multipart.KK().Add(attributesPart);
			}
			MimePart filePart = new MimePart();
			if ( b(tempFile) > 0 ) {
				filePart.dhE(tempFile);
			}
			else if ( elh != null ) {
				filePart.dhJ(elh);
			}
			else if ( ekw.D() > 0 ) {
				filePart.dhE(zR());
			}
			else if ( body.dSd() > 0 ) {
				filePart.p = body.dlv();
			}
			TextBuffer partHeaders = new TextBuffer();
			partHeaders.t("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/octet-stream\r\n", new object[] { fileName });
			filePart.dhl(4);
			filePart.dhQ(partHeaders.y());
			multipart.KK().Add(filePart);
			bool useTempFile = false;
			try {
				// When uploadTempFile is set, the multipart body is written to that file and sent
				// from it, and the file is deleted in finally even on failure. Otherwise the body
				// is built in memory and its byte length is passed to jS.
				if ( uploadTempFile.j() > 0 ) {
					useTempFile = true;
					multipart.j(uploadTempFile.y());
					multipart.gK();
					n(uploadTempFile.y());
				}
				else {
					multipart.gD();
				}
				TextBuffer contentType = new TextBuffer();
				contentType.t("multipart/form-data; boundary=\"%s\"", new object[] { multipart.gw() });
				dWo(contentType.y());
				dim(headers.y());
				skipQueryParameters = true;
				if ( useTempFile ) {
					jS(jr(uploadTempFile.y()));
					b(url, 2, "");
				}
				else {
					byte[] content = multipart.gH();
					jS(content.Length);
					SendRequestBody(url, 2, content, content.Length, true);
				}
			}
			finally {
				if ( useTempFile ) {
					jc(uploadTempFile.y());
				}
			}
		}

		/// <summary>
		/// Each chunk is sent to the session URL with its byte range and its own digest, and elc
		/// moves past it. For example, with elc 0, a 1000-byte chunk and a total of 2500, the range
		/// is 'bytes 0-999/2500' and elc becomes 1000.
		/// </summary>
		protected internal override void SendChunk(ByteBuffer chunk, long totalSize)
		{
			skipQueryParameters = true;
			TextBuffer digest = new TextBuffer();
			TextBuffer headers = new TextBuffer();
			ComputeHash(chunk, "", false, true, digest);
			headers.t("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", new object[] { elc, elc + chunk.dSd() - 1L, totalSize, digest.y() });
			dim(headers.y());
			dWo("application/octet-stream");
			SendRequestBody(resumeUrl.y(), 5, chunk.dlv(), chunk.dSd(), true);
			elc += chunk.dSd();
		}

		/// <summary>
		/// User pairs are added through yn first, unless skipped. Any query already in baseUrl is
		/// then split off and re-added pair by pair, so 'x?a=1&amp;c' contributes a=1 and c with an
		/// empty value, and a pair beginning with '=' is dropped. Finally every elj entry is
		/// appended, starting with '?' and then '&amp;'.
		/// </summary>
		private void BuildRequestUrl(string baseUrl, TextBuffer url)
		{
			url.dRo(baseUrl);
			url.e();
			if ( !skipQueryParameters ) {
				for ( int k = 0; k < queryParameters.Count; k++ ) {
					QueryParameter parameter = (QueryParameter)queryParameters[k];
					yn(parameter.f(), parameter.b());
				}
			}
			int queryStart = url.dTT('?');
			if ( queryStart > -1 ) {
				StringList pairs = new StringList();
				e(url.dTx(queryStart + 1), "&", pairs);
				url.e(0, queryStart);
				TextBuffer name = new TextBuffer();
				TextBuffer value = new TextBuffer();
				for ( int k = 0; k < pairs.r(); k++ ) {
					name.dRo(pairs.dCh(k));
					int separator = name.dTT('=');
					if ( separator >= 0 && separator < name.j() - 1 ) {
						if ( separator <= 0 ) {
							continue;
						}
						value.dRo(name.dTx(separator + 1));
						name.e(0, separator);
					}
					else {
						value.D();
					}
					yn(name.y(), value.y());
				}
			}
			for ( int k = 0; k < elj.Count; k++ ) {
				QueryParameter parameter = (QueryParameter)elj[k];
				url.dRz(k > 0 ? '&' : '?');
				url.dTp(parameter.f());
				url.dRz('=');
				url.dTp(parameter.b());
			}
		}

		protected internal override void SendRequestBody(string url, int method, byte[] content, int length, bool readResponse)
		{
			// A negative length means the whole content array is sent.
			if ( length < 0 ) {
				length = content.Length;
			}
			// The token is taken from authSession only when authSession.j() holds and no explicit
			// token was set, with authSession.f(false) called first when authSession.O() holds.
			if ( authSession.j() && accessToken.j() == 0 ) {
				if ( authSession.O() ) {
					authSession.f(false);
				}
				base.SetAccessToken(authSession.I());
			}
			TextBuffer fullUrl = new TextBuffer();
			TextBuffer savedContentType = new TextBuffer();
			try {
				if ( omitContentType ) {
					savedContentType.dRo(vN());
					dWo("");
				}
				BuildRequestUrl(url, fullUrl);
				jS(fullUrl.y());
				b(content, 0, length);
				Z(method, readResponse);
			}
			finally {
				// The saved content type is restored only when omitContentType had saved a
				// non-empty one. ResetRequestState runs after every request, so one-shot flags
				// never carry over to the next call.
				if ( savedContentType.j() > 0 ) {
					dWo(savedContentType.y());
				}
				if ( !elk ) {
					zz();
				}
				zv();
				ResetRequestState();
			}
		}

		protected internal override void ResetRequestState()
		{
			// Skipped entirely while keepRequestState is true, which FetchResource relies on so
			// its retry keeps the same settings.
			if ( !keepRequestState ) {
				omitContentType = false;
				skipQueryParameters = false;
				base.ResetRequestState();
			}
		}

		/// <summary>
		/// The message reads 'Server Error [code]' plus ': message' when one is present, or a fixed
		/// text when the reply cannot be parsed. Authorization-related codes raise 603, '[trashed]'
		/// raises 702, which FetchResource catches to retry in the trash, and everything else
		/// raises 600.
		/// </summary>
		protected internal override void ThrowApiError(TextBuffer response)
		{
			TextBuffer message = new TextBuffer();
			base.ConfigureSecondaryWriter();
			try {
				secondaryWriter.dhF(response.y());
				secondaryWriter.xt();
				secondaryWriter.dkg("/json/code");
				message.t("Server Error [%s]", new object[] { base.GetCurrentText() });
				if ( base.MatchesPath("/json/message") ) {
					message.f(": %s", new object[] { base.GetCurrentText() });
				}
			}
			catch ( Exception ) {
				message.dRo("Unable to parse the response error from the received data.");
			}
			if ( message.dTQ("unauthorized") || message.dTQ("invalid_grant") || message.dTQ("access_denied_insufficient_permissions") ) {
				throw new EdiException(603, message.y());
			}
			if ( message.dTQ("[trashed]") ) {
				throw new EdiException(702, message.y());
			}
			throw new EdiException(600, message.y());
		}

		public override void OnSettingsChanged(int first, int second, bool[] flags)
		{
			// Each event is forwarded only when the owner implements IBoxCallbacks, and is dropped
			// otherwise.
			if ( callbacks != null ) {
				callbacks.OnSettingsChanged(first, second, flags);
			}
		}

		public void OnEntryAdded(string key, string value, int valueType, string parentId, string name, string scope)
		{
			if ( callbacks != null ) {
				callbacks.OnEntryAdded(key, value, valueType, parentId, name, scope);
			}
		}

		public void OnResourceChanged(string id, string name, string description, int type, string createdBy, string createdTime, long size, string parentId, string etag, string modifiedTime, bool trashed, string sharedLink)
		{
			if ( callbacks != null ) {
				callbacks.OnResourceChanged(id, name, description, type, createdBy, createdTime, size, parentId, etag, modifiedTime, trashed, sharedLink);
			}
		}
	}
}
