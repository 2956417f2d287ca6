/*
 * Implements a Box cloud-drive client on top of DriveServiceBase. Its public operations (copy,
 * create folder, list, search, download, upload, lock, shared links, metadata, versions) build Box
 * REST URLs and JSON bodies, hand them to the inherited request methods, and parse the JSON
 * replies into DriveResource, DriveAccount and MetadataItem objects. Those objects are kept in
 * collections and also forwarded through the IDriveEvents callbacks to the owner. Per-request
 * flags (suppressContentType, skipQueryParams, keepRequestState) are set just before a send, read
 * by Kd and BuildRequestUrl, and cleared by Zb. Paging tokens and upload-session state (resumeUrl,
 * ekp, ekk) carry over between calls, so repeated listing calls fetch further pages and a session
 * can be resumed.
 */
using QueryRewriting;
namespace QueryRewriting {
	using System;
	
	
	internal class BoxDriveClient : DriveServiceBase, IDriveEvents, IApiSession, IDriveConfigurable {
		
		/// <summary>
		/// OAuth helper created in the constructor with the Box authorize and token endpoints; Kd
		/// consults it for a value passed to base.VKm whenever the local authorization copy is
		/// empty.
		/// </summary>
		private OAuthAuthenticator oauth;
		
		/// <summary>
		/// Shared-link access level, kept in 0..2 by j(int); FormatSharedLinkAccess turns 1 into
		/// company, 2 into collaborators and anything else into open, and with 2 no permissions
		/// block is written.
		/// </summary>
		private int createLinkAccess;
		
		/// <summary>
		/// Written as can_download inside the shared-link permissions object, which SetSharedLink
		/// leaves out when createLinkAccess is 2; Reset sets it to true.
		/// </summary>
		private bool createLinkAllowDownloads;
		
		/// <summary>
		/// Selects what z(string) downloads: 0 fetches the file content, 1 fetches a thumbnail;
		/// L(int) rejects other values.
		/// </summary>
		private int downloadType;
		
		/// <summary>
		/// When true, UploadSimple adds a Content-MD5 header whose value is produced by ComputeSha1
		/// over the upload source.
		/// </summary>
		private bool hashSimpleUploads;
		
		/// <summary>
		/// Page size for folder, trash and version listings; -1 (the Reset value) sends no limit,
		/// otherwise M(int) keeps it in 1..1000.
		/// </summary>
		private int maxResults;
		
		/// <summary>
		/// Page size for searches; -1 sends no limit, otherwise v(int) keeps it in 1..200.
		/// </summary>
		private int maxSearchResults;
		
		/// <summary>
		/// Thumbnail file extension chooser: 1 gives png, 0 gives jpg.
		/// </summary>
		private int thumbnailFormat;
		
		/// <summary>
		/// Index 0..6 into the table in FormatThumbnailDimension, for example 3 gives 128, which
		/// z(string) sends as both min_height and min_width.
		/// </summary>
		private int thumbnailSize;
		
		/// <summary>
		/// Local copy of the last value given to VKm; Kd only asks the OAuth helper for a value
		/// while this is empty.
		/// </summary>
		private TextBuffer authorization = new TextBuffer();
		
		/// <summary>
		/// Sent under unshared_at when a shared link is created.
		/// </summary>
		private TextBuffer createLinkExpiration = new TextBuffer();
		
		/// <summary>
		/// Shared-link password; the literal text null takes the base.G branch, any other nonempty
		/// text is written as the password, and empty text writes neither.
		/// </summary>
		private TextBuffer createLinkPassword = new TextBuffer();
		
		/// <summary>
		/// Comma-separated field list sent as fields when iw reads the current user.
		/// </summary>
		private TextBuffer defaultAccountFields = new TextBuffer();
		
		/// <summary>
		/// Comma-separated field list sent as fields by listings, single-resource lookups and
		/// updates, so the replies carry what ParseResource reads.
		/// </summary>
		private TextBuffer defaultResourceFields = new TextBuffer();
		
		/// <summary>
		/// Metadata entries filled by t(string, string, string) and read by UpdateMetadata;
		/// metadataUpdateOrder refers to them by index.
		/// </summary>
		private AssertionList metadataItems = new AssertionList();
		
		/// <summary>
		/// Comma-separated indexes into metadataItems; when nonempty in patch mode only these items
		/// are sent, in this order.
		/// </summary>
		private TextBuffer metadataUpdateOrder = new TextBuffer();
		
		/// <summary>
		/// Upload bytes exposed by A and q(byte[]); also passed to the inherited L call after
		/// downloads and custom requests.
		/// </summary>
		private ByteBuffer uploadData = new ByteBuffer();
		
		/// <summary>
		/// Next-page token shared by folder listings (sent as marker) and trash listings (sent as
		/// offset); it is only reused when lastListMode equals the current mode.
		/// </summary>
		private TextBuffer listMarker = new TextBuffer();
		
		/// <summary>
		/// Upload session status URL set by ParseUploadSession; /parts and /commit are appended to
		/// it, and eQ sends fragments directly to it.
		/// </summary>
		private TextBuffer resumeUrl = new TextBuffer();
		
		/// <summary>
		/// Retry-After header value from the last thumbnail download; nonempty makes z(string)
		/// throw 700.
		/// </summary>
		private TextBuffer retryAfter = new TextBuffer();
		
		/// <summary>
		/// Offset for the next search page, maintained by SetNextOffset.
		/// </summary>
		private TextBuffer searchOffset = new TextBuffer();
		
		/// <summary>
		/// Sent as content_created_at when a new file is uploaded in one request.
		/// </summary>
		private TextBuffer clientCreatedTime = new TextBuffer();
		
		/// <summary>
		/// Sent as content_modified_at in simple uploads and in the attributes object of a session
		/// commit.
		/// </summary>
		private TextBuffer clientModifiedTime = new TextBuffer();
		
		/// <summary>
		/// session_expires_at of the current upload session; readable only through VVU.
		/// </summary>
		private TextBuffer uploadExpDate = new TextBuffer();
		
		/// <summary>
		/// File version sent as version by copy, content download and GetFileSize; set through VVU.
		/// </summary>
		private TextBuffer versionId = new TextBuffer();
		
		/// <summary>
		/// Offset for the next page of file versions, maintained by SetNextOffset.
		/// </summary>
		private TextBuffer versionsOffset = new TextBuffer();
		
		/// <summary>
		/// Caller-added query parameters; BuildRequestUrl copies them into every request unless
		/// skipQueryParams is set.
		/// </summary>
		private AssertionList queryParams = new AssertionList();
		
		/// <summary>
		/// Resources from the last listing or lookup; FindResource searches it and VVU reads
		/// per-index values from it.
		/// </summary>
		private AssertionList resources = new AssertionList();
		
		/// <summary>
		/// Account details filled by iw through ParseAccount.
		/// </summary>
		private DriveAccount account = new DriveAccount();
		
		/// <summary>
		/// Multipart body builder for single-request uploads; UploadSimple resets it before adding
		/// parts.
		/// </summary>
		private MultipartContent multipart;
		
		/// <summary>
		/// When set, Kd blanks the content type for one send and restores it afterwards; Zb clears
		/// the flag.
		/// </summary>
		private bool suppressContentType;
		
		/// <summary>
		/// When set, BuildRequestUrl leaves queryParams out; set for session, shared-link and
		/// upload URLs so caller parameters are not attached to them.
		/// </summary>
		private bool skipQueryParams;
		
		/// <summary>
		/// Owner that receives forwarded events, or null when the owner does not implement
		/// IDriveEvents.
		/// </summary>
		private IDriveEvents eventSink = null;
		
		/// <summary>
		/// Mode of the previous ListResources call, -1 after Reset; paging and keeping earlier
		/// pages both need it to match the current mode.
		/// </summary>
		private int lastListMode;
		
		/// <summary>
		/// Path of a file that UploadSimple writes the multipart body into and sends from; the path
		/// is handed to sE once the send finishes or fails.
		/// </summary>
		private TextBuffer uploadTempFile = new TextBuffer();
		
		/// <summary>
		/// While true, Zb keeps the request flags and base state; q(string, DriveResource) sets it
		/// so its parameters survive a retry at the /trash URL.
		/// </summary>
		private bool keepRequestState;
		
		/// <summary>
		/// Lets an update with zero-length data still go through the upload path.
		/// </summary>
		private bool allowEmptyUpload;
		
		/// <summary>
		/// The owner becomes the event sink only if it implements IDriveEvents; the OAuth endpoints
		/// are set here before Reset applies the remaining defaults.
		/// </summary>
		public BoxDriveClient(object owner, object context) : 
				base(owner, context) {
			if ((owner is IDriveEvents)) {
				this.eventSink = ((IDriveEvents)(owner));
			}
			this.multipart = new MultipartContent(owner, context);
			this.oauth = new OAuthAuthenticator(null, context, this);
			this.oauth.h("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
			this.oauth.D().F(3);
			this.Reset();
		}
		
		/// <summary>
		/// Restores every setting and buffer to its default; used by the constructor and by HU, so
		/// the fields and paging tokens start empty after either.
		/// </summary>
		private void Reset() {
			this.createLinkAccess = 0;
			this.createLinkAllowDownloads = true;
			this.downloadType = 0;
			// ekk holds the session part size from ParseUploadSession; -1 means no session is
			// known.
			this.ekk = -1;
			this.hashSimpleUploads = false;
			this.suppressContentType = false;
			this.skipQueryParams = false;
			this.lastListMode = -1;
			this.maxResults = -1;
			this.maxSearchResults = -1;
			this.keepRequestState = false;
			this.allowEmptyUpload = false;
			this.thumbnailFormat = 0;
			this.thumbnailSize = 0;
			// Default content type used for JSON requests; some requests blank it through
			// suppressContentType.
			this.VKJ("application/json");
			this.uC(1);
			this.account.k();
			this.createLinkExpiration.v();
			this.createLinkPassword.v();
			this.defaultAccountFields.k("address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role," +
					"space_amount,space_used,status,type");
			this.defaultResourceFields.k("content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at" +
					",file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purge" +
					"d_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");
			this.metadataItems.Clear();
			this.metadataUpdateOrder.v();
			this.multipart.v();
			this.queryParams.Clear();
			this.resources.Clear();
			this.uploadData.G();
			this.listMarker.v();
			this.resumeUrl.v();
			this.retryAfter.v();
			this.searchOffset.v();
			this.uploadTempFile.v();
			this.clientCreatedTime.v();
			this.clientModifiedTime.v();
			this.uploadExpDate.v();
			this.versionId.v();
			this.versionsOffset.v();
			this.authorization.v();
			// The OAuth endpoints are set again only when base.p is true.
			if (base.p) {
				this.oauth.h("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
				this.oauth.D().F(3);
			}
		}
		
		/// <summary>
		/// Returns the live account object, so later iw calls change what earlier callers hold.
		/// </summary>
		public DriveAccount N() {
			DriveAccount result = this.account;
			return result;
		}
		
		/// <summary>
		/// Keeps the local authorization copy in step with the base value so Kd can tell whether a
		/// value has been supplied.
		/// </summary>
		public override void VKm(string value) {
			this.authorization.k(value);
			base.VKm(value);
		}
		
		public override string ZQ() {
			string result = this.authorization.L();
			return result;
		}
		
		public int t() {
			int result = this.createLinkAccess;
			return result;
		}
		
		/// <summary>
		/// Rejects values outside 0..2 with code 202, for example 3 throws and 2 is stored.
		/// </summary>
		public void j(int value) {
			if (((value < 0) 
						|| (value > 2))) {
				throw new As4Exception(202, "CreateLinkAccess must be set to 0, 1, or 2.");
			}
			this.createLinkAccess = value;
		}
		
		public int D() {
			int result = this.downloadType;
			return result;
		}
		
		/// <summary>
		/// Only 0 and 1 are accepted.
		/// </summary>
		public void L(int value) {
			if (((value < 0) 
						|| (value > 1))) {
				throw new As4Exception(202, "DownloadType must be set to 0 or 1.");
			}
			this.downloadType = value;
		}
		
		public int Y() {
			int result = this.maxResults;
			return result;
		}
		
		/// <summary>
		/// Accepts -1 or 1..1000: 0 and 1001 both throw 202, while -1 turns the limit off.
		/// </summary>
		public void M(int value) {
			if ((((value != -1)
						&& (value < 1))
						|| (value > 1000))) {
				throw new As4Exception(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			this.maxResults = value;
		}
		
		public int j() {
			int result = this.maxSearchResults;
			return result;
		}
		
		/// <summary>
		/// Accepts -1 or 1..200, the same rule as M(int) with a lower cap.
		/// </summary>
		public void v(int value) {
			if ((((value != -1)
						&& (value < 1))
						|| (value > 200))) {
				throw new As4Exception(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
			}
			this.maxSearchResults = value;
		}
		
		/// <summary>
		/// Returns the live metadata list; callers edit its items before calling the metadata
		/// update methods.
		/// </summary>
		public AssertionList G() {
			AssertionList result = this.metadataItems;
			return result;
		}
		
		public AssertionList x() {
			AssertionList result = this.queryParams;
			return result;
		}
		
		public byte[] A() {
			byte[] result = this.uploadData.u();
			return result;
		}
		
		public void q(byte[] value) {
			this.uploadData.i(value);
		}
		
		public string B() {
			string result = this.listMarker.L();
			return result;
		}
		
		public void o(string value) {
			this.listMarker.k(value);
		}
		
		public AssertionList ie() {
			AssertionList result = this.resources;
			return result;
		}
		
		public string ii() {
			string result = this.resumeUrl.L();
			return result;
		}
		
		public void k(string value) {
			this.resumeUrl.k(value);
		}
		
		public string iN() {
			string result = this.searchOffset.L();
			return result;
		}
		
		public void i(string value) {
			this.searchOffset.k(value);
		}
		
		public int it() {
			int result = this.thumbnailFormat;
			return result;
		}
		
		/// <summary>
		/// Only 0 (jpg) and 1 (png) are accepted.
		/// </summary>
		public void u(int value) {
			if (((value < 0) 
						|| (value > 1))) {
				throw new As4Exception(202, "ThumbnailFormat must be set to 0 or 1");
			}
			this.thumbnailFormat = value;
		}
		
		public int iD() {
			int result = this.thumbnailSize;
			return result;
		}
		
		/// <summary>
		/// Accepts 0..6, the indexes FormatThumbnailDimension knows.
		/// </summary>
		public void F(int value) {
			if (((value < 0) 
						|| (value > 6))) {
				throw new As4Exception(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
			}
			this.thumbnailSize = value;
		}
		
		public string iY() {
			string result = this.versionsOffset.L();
			return result;
		}
		
		public void G(string value) {
			this.versionsOffset.k(value);
		}
		
		public OAuthSettings iS() {
			OAuthSettings result = this.oauth.D();
			return result;
		}
		
		/// <summary>
		/// The base is reset first, then Reset reapplies this client's defaults on top.
		/// </summary>
		public override void HU() {
			base.HU();
			this.Reset();
		}
		
		/// <summary>
		/// Handles named settings; each writable branch returns the current value as text when
		/// reader.q() is true and otherwise stores the value taken from the reader, returning an
		/// empty string. Unknown names go to the OAuth helper or the base.
		/// </summary>
		protected internal override string VVU(ConfigReader2 reader) {
			int index;
			// Read-only; the value comes from the account loaded by the last iw call.
			if (reader.k("AccountMaxFileSize") && reader.q()) {
				return this.account.j().ToString();
			}
			else if (reader.k("AllowEmptyUpload")) {
				if (reader.q()) {
					return (this.allowEmptyUpload ? "True" : "False");
				}
				this.allowEmptyUpload = reader.W();
			}
			else if (reader.k("ClientCreatedTime")) {
				if (reader.q()) {
					return this.clientCreatedTime.L();
				}
				this.clientCreatedTime.k(reader.k());
			}
			else if (reader.k("ClientModifiedTime")) {
				if (reader.q()) {
					return this.clientModifiedTime.L();
				}
				this.clientModifiedTime.k(reader.k());
			}
			else if (reader.k("CreateLinkAccess")) {
				if (reader.q()) {
					return this.t().ToString();
				}
				// Goes through j(int), so the same 0..2 range check applies to configured values.
				this.j(reader.E());
			}
			else if (reader.k("CreateLinkAllowDownloads")) {
				if (reader.q()) {
					return (this.createLinkAllowDownloads ? "True" : "False");
				}
				this.createLinkAllowDownloads = reader.W();
			}
			else if (reader.k("CreateLinkExpiration")) {
				if (reader.q()) {
					return this.createLinkExpiration.L();
				}
				this.createLinkExpiration.k(reader.k());
			}
			else if (reader.k("CreateLinkPassword")) {
				if (reader.q()) {
					return this.createLinkPassword.L();
				}
				this.createLinkPassword.k(reader.k());
			}
			else if (reader.k("DefaultAccountFields")) {
				if (reader.q()) {
					return this.defaultAccountFields.L();
				}
				this.defaultAccountFields.k(reader.k());
			}
			else if (reader.k("DefaultResourceFields")) {
				if (reader.q()) {
					return this.defaultResourceFields.L();
				}
				this.defaultResourceFields.k(reader.k());
			}
			else if (reader.k("HashSimpleUploads")) {
				if (reader.q()) {
					return (this.hashSimpleUploads ? "True" : "False");
				}
				this.hashSimpleUploads = reader.W();
			}
			else if (reader.k("MaxResults")) {
				if (reader.q()) {
					return this.Y().ToString();
				}
				this.M(reader.E());
			}
			else if (reader.k("MaxSearchResults")) {
				if (reader.q()) {
					return this.j().ToString();
				}
				this.v(reader.E());
			}
			else if (reader.k("MetadataUpdateOrder")) {
				if (reader.q()) {
					return this.metadataUpdateOrder.L();
				}
				this.metadataUpdateOrder.k(reader.k());
			}
			else if ((reader.k("ResourceClientCreatedTime") && reader.q())) {
				index = reader.o();
				if (((index < 0) 
							|| (index >= this.resources.Count))) {
					throw new As4Exception(605, "Invalid index.");
				}
				return ((DriveResource)(this.resources[index])).N();
			}
			else if ((reader.k("ResourceClientModifiedTime") && reader.q())) {
				index = reader.o();
				if (((index < 0) 
							|| (index >= this.resources.Count))) {
					throw new As4Exception(605, "Invalid index.");
				}
				return ((DriveResource)(this.resources[index])).v();
			}
			else if ((reader.k("ResourceExpirationTime") && reader.q())) {
				index = reader.o();
				if (((index < 0) 
							|| (index >= this.resources.Count))) {
					throw new As4Exception(605, "Invalid index.");
				}
				return ((DriveResource)(this.resources[index])).W();
			}
			else if ((reader.k("ResourcePurgeTime") && reader.q())) {
				index = reader.o();
				if (((index < 0) 
							|| (index >= this.resources.Count))) {
					throw new As4Exception(605, "Invalid index.");
				}
				return ((DriveResource)(this.resources[index])).fN();
			}
			else if ((reader.k("ResourceSharedLinkCanDownload") && reader.q())) {
				index = reader.o();
				if (((index < 0) 
							|| (index >= this.resources.Count))) {
					throw new As4Exception(605, "Invalid index.");
				}
				return (((DriveResource)(this.resources[index])).fu() ? "True" : "False");
			}
			else if ((reader.k("ResourceSharedLinkDownloadURL") 
						&& reader.q())) {
				index = reader.o();
				if (((index < 0) 
							|| (index >= this.resources.Count))) {
					throw new As4Exception(605, "Invalid index.");
				}
				return ((DriveResource)(this.resources[index])).fL();
			}
			else if ((reader.k("ResourceSharedLinkExpiration") 
						&& reader.q())) {
				index = reader.o();
				if (((index < 0) 
							|| (index >= this.resources.Count))) {
					throw new As4Exception(605, "Invalid index.");
				}
				return ((DriveResource)(this.resources[index])).fY();
			}
			else if (reader.k("RetryAfter")) {
				if (reader.q()) {
					return this.retryAfter.L();
				}
				this.retryAfter.k(reader.k());
			}
			else if (reader.k("ThumbnailFormat")) {
				if (reader.q()) {
					return this.it().ToString();
				}
				this.u(reader.E());
			}
			else if (reader.k("ThumbnailSize")) {
				if (reader.q()) {
					return this.iD().ToString();
				}
				this.F(reader.E());
			}
			else if ((reader.k("UploadExpDate") && reader.q())) {
				return this.uploadExpDate.L();
			}
			else if ((!reader.k("UploadFragmentSize") 
						&& !reader.k("FragmentSize"))) {
				if (reader.k("UploadTempFile")) {
					if (reader.q()) {
						return this.uploadTempFile.L();
					}
					this.uploadTempFile.k(reader.k());
				}
				else if (reader.k("VersionId")) {
					if (reader.q()) {
						return this.versionId.L();
					}
					this.versionId.k(reader.k());
				}
				else if (reader.k("GetFileID")) {
					TextBuffer fileId = new TextBuffer();
					string fileName = reader.k();
					string parentId = "";
					int separator = fileName.LastIndexOf(";", System.StringComparison.Ordinal);
					if ((separator > 0)) {
						parentId = StringHelper.SD(fileName, (separator + 1));
						fileName = StringHelper.Lw(fileName, 0, separator);
					}
					this.Y(fileName, parentId, fileId);
					return fileId.L();
				}
				else if ((((this.oauth != null)) 
							&& this.oauth.B(reader))) {
					return this.oauth.F(reader);
				}
				else if (reader.k("LogLevel")) {
					if (reader.q()) {
						return base.VVU(reader);
					}
					this.oauth.F(reader);
					return base.VVU(reader);
				}
				else {
					return base.VVU(reader);
				}
			}
			else if (reader.q()) {
				return this.ekk.ToString();
			}
			return "";
		}
		
		/// <summary>
		/// Requires a session URL, calls dZ on it with code 6, then clears the URL, the expiry, the
		/// byte position ekp and the part size ekk so the next upload starts a new session.
		/// </summary>
		public void ij() {
			this.hn(this.resumeUrl.L(), "ResumeURL must be set before calling this method.");
			this.skipQueryParams = true;
			this.dZ(this.resumeUrl.L(), 6, "", false);
			this.resumeUrl.v();
			this.uploadExpDate.v();
			this.ekp = 0;
			this.ekk = -1;
		}
		
		/// <summary>
		/// Passes queryParams and the pair to OT; BuildRequestUrl later copies that list into each
		/// request.
		/// </summary>
		public void L(string name, string value) {
			this.OT(this.queryParams, name, value, false);
		}
		
		/// <summary>
		/// Calls oauth.k(true) and hands oauth.t() straight to base.VKm, so the local authorization
		/// copy is not updated.
		/// </summary>
		public void iQ() {
			this.oauth.k(true);
			base.VKm(this.oauth.t());
		}
		
		/// <summary>
		/// Copies a file or folder into parentId (d:0 when empty) under newName. The body is
		/// {"name":..,"parent":{"id":..},"version":..}, with the version only for files, and the
		/// returned id gets f: or d: to match the source.
		/// </summary>
		public string B(string resourceId, string parentId, string newName) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			this.ValidateResourceId("ParentId", parentId, false, true, true);
			TextBuffer url = new TextBuffer();
			bool isFile = this.IsFileId(resourceId);
			this.BuildResourceUrl("/copy", resourceId, url);
			base.j();
			this.esd.mB();
			this.pT("name", newName, 2);
			this.esd.F("parent");
			this.esd.mB();
			// StripIdPrefix removes the d: so the API receives the bare number, for example d:0
			// becomes 0.
			this.W("id", this.StripIdPrefix((((EmptyArrays)this).A(parentId) > 0) ? parentId : "d:0"));
			this.esd.mq();
			this.pT("version", isFile ? this.versionId.L() : "", 2);
			this.esd.mq();
			this.v(url.L(), 2, this.esd.G());
			string result = this.ParseResourceId(isFile);
			return result;
		}
		
		/// <summary>
		/// Creates folderName under parentId (d:0 when empty) and returns the new id with a d:
		/// prefix.
		/// </summary>
		public string t(string folderName, string parentId) {
			this.hn(folderName, "FolderName must be specified when calling this method.");
			this.ValidateResourceId("ParentId", parentId, false, true, true);
			base.j();
			this.esd.mB();
			this.W("name", folderName);
			this.esd.F("parent");
			this.esd.mB();
			this.W("id", this.StripIdPrefix((((EmptyArrays)this).A(parentId) > 0) ? parentId : "d:0"));
			this.esd.mq();
			this.esd.mq();
			this.v("https://api.box.com/2.0/folders", 2, this.esd.G());
			string result = this.ParseResourceId(false);
			return result;
		}
		
		/// <summary>
		/// Creates or updates the shared link using the CreateLink settings and returns
		/// /json/shared_link/url; an empty id targets d:0.
		/// </summary>
		public string h(string resourceId) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, true);
			this.SetSharedLink(((((EmptyArrays)this).A(resourceId) > 0) ? resourceId : "d:0"), false);
			this.M("/json/shared_link/url");
			string result = this.E();
			return result;
		}
		
		/// <summary>
		/// Sends the metadata as a full object (not a patch), defaulting scope to global and
		/// template to properties.
		/// </summary>
		public void h(string resourceId, string scope, string template) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			this.UpdateMetadata(resourceId, ((((EmptyArrays)this).A(scope) > 0) ? scope : "global"), ((((EmptyArrays)this).A(template) > 0) ? template : "properties"), false);
		}
		
		/// <summary>
		/// Requests only the expiring_embed_link field of a file and returns its url;
		/// skipQueryParams keeps caller parameters out of this request.
		/// </summary>
		public string s(string fileId) {
			this.ValidateResourceId("FileId", fileId, true, false, false);
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("", fileId, url);
			this.z("fields", "expiring_embed_link");
			this.skipQueryParams = true;
			this.v(url.L(), 1, "");
			this.M("/json/expiring_embed_link/url");
			string result = this.F();
			return result;
		}
		
		/// <summary>
		/// Calls the metadata instance URL with code 6, using global and properties when scope or
		/// template is empty.
		/// </summary>
		public void q(string resourceId, string scope, string template) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("/metadata", resourceId, url);
			url.s("/%s/%s", ((((EmptyArrays)this).A(scope) > 0) ? scope : "global"), ((((EmptyArrays)this).A(template) > 0) ? template : "properties"));
			this.v(url.L(), 6, "");
		}
		
		/// <summary>
		/// The resource is taken from the cache or fetched, so its trash state and etag are known.
		/// Trashed items use the /trash URL, an etag becomes If-Match, and folders add
		/// recursive=true. The previous extra headers are restored in finally whether or not the
		/// send succeeds.
		/// </summary>
		public void r(string resourceId) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			DriveResource resource = new DriveResource();
			TextBuffer url = new TextBuffer();
			TextBuffer headers = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			this.LoadResource(resourceId, resource);
			this.BuildResourceUrl("", resourceId, url);
			savedHeaders.k(this.Zw());
			try {
				if (resource.fh()) {
					url.B("/trash");
				}
				if ((((EmptyArrays)this).A(resource.Y()) > 0)) {
					headers.C("If-Match: %s\r\n", resource.Y());
				}
				if (this.IsFolderId(resourceId)) {
					this.z("recursive", "true");
				}
				this.VKa(headers.L());
				this.v(url.L(), 6, "");
			}
			finally {
				this.VKa(savedHeaders.L());
				this.Zb();
			}
		}
		
		/// <summary>
		/// Fails early with 604 for an empty id and 607 for a folder id, since only f: ids have
		/// content or thumbnails.
		/// </summary>
		public void z(string fileId) {
			if ((((EmptyArrays)this).A(fileId) == 0)) {
				throw new As4Exception(604, "FileId must be specified when calling this method.");
			}
			if (!this.IsFileId(fileId)) {
				throw new As4Exception(607, "The specified resource is a folder and cannot be downloaded.");
			}
			TextBuffer path = new TextBuffer();
			long fileSize = -1;
			bool isContent;
			// Content mode fetches the size first so DownloadContent knows the expected length; -1
			// means the size is unknown.
			if ((this.downloadType == 0)) {
				fileSize = this.GetFileSize(fileId, this.versionId.L());
				path.k("/content");
				this.hB("version", this.versionId.L());
				isContent = true;
			}
			else {
				// Thumbnail mode builds /thumbnail.jpg or .png; with thumbnailSize 3 both
				// min_height and min_width are 128.
				TextBuffer value = new TextBuffer();
				this.FormatThumbnailExtension(this.thumbnailFormat, value);
				path.C("/thumbnail.%s", value.L());
				this.FormatThumbnailDimension(this.thumbnailSize, value);
				this.z("min_height", value.L());
				this.z("min_width", value.L());
				this.retryAfter.v();
				isContent = false;
			}
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl(path.L(), fileId, url);
			this.DownloadContent(url.L(), isContent, fileSize);
			// A nonempty Retry-After after a thumbnail request means the image is not ready,
			// reported as 700 with retryAfter left readable.
			if ((this.downloadType == 1)) {
				this.retryAfter.k(this.sX("Retry-After"));
				if ((this.retryAfter.q() > 0)) {
					throw new As4Exception(700, "The thumbnail is not ready yet; retry the request later.");
				}
			}
		}
		
		/// <summary>
		/// Reads the current user with the default account fields and refills the account object,
		/// clearing it first so fields missing from the reply stay empty.
		/// </summary>
		public void iw() {
			this.suppressContentType = true;
			this.z("fields", this.defaultAccountFields.L());
			this.v("https://api.box.com/2.0/users/me", 1, "");
			this.account.k();
			this.ParseAccount(this.account);
		}
		
		/// <summary>
		/// Fetches one resource (d:0 when empty), makes it the only entry in resources and raises
		/// the resource event for it.
		/// </summary>
		public void wj(string resourceId) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, true);
			DriveResource resource = new DriveResource();
			this.q(((((EmptyArrays)this).A(resourceId) > 0) ? resourceId : "d:0"), resource);
			this.resources.Clear();
			this.resources.Add(resource);
			this.V(resource.P(), resource.B(), resource.L(), resource.fs(), resource.u(), resource.h(), resource.ft(), resource.Nr(), resource.Y(), resource.t(), resource.fh(), resource.fv());
		}
		
		/// <summary>
		/// Lists metadata for a resource: with no scope and template every instance is read from
		/// /json/entries, otherwise only the named instance. Passing just one of the two throws
		/// 202. Existing metadataItems are cleared before parsing.
		/// </summary>
		public void t(string resourceId, string scope, string template) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			if ((((((EmptyArrays)this).A(scope) > 0) 
						&& (((EmptyArrays)this).A(template) == 0)) 
						|| ((((EmptyArrays)this).A(scope) == 0) 
						&& (((EmptyArrays)this).A(template) > 0)))) {
				throw new As4Exception(202, "Scope and Schema must be specified together or not at all when calling this meth" +
						"od.");
			}
			bool listAll = (((EmptyArrays)this).A(scope) == 0);
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("/metadata", resourceId, url);
			if (!listAll) {
				url.s("/%s/%s", scope, template);
			}
			this.v(url.L(), 1, "");
			this.metadataItems.Clear();
			if (listAll) {
				this.ParseMetadataEntries();
			}
			else {
				this.ParseMetadataInstance("/json");
			}
		}
		
		/// <summary>
		/// When j("trash", folderId) returns 0 the trash is listed (mode 2); otherwise the folder,
		/// d:0 when empty, is listed in mode 0.
		/// </summary>
		public void wL(string folderId) {
			if ((this.j("trash", folderId) == 0)) {
				this.ListResources(2, "d:trash");
			}
			else {
				this.ValidateResourceId("ResourceId", folderId, false, true, true);
				this.ListResources(0, (((((EmptyArrays)this).A(folderId) > 0) ? folderId : "d:0")));
			}
		}
		
		/// <summary>
		/// Lists the versions of a file one page at a time through versionsOffset.
		/// </summary>
		public void wM(string fileId) {
			this.ValidateResourceId("FileId", fileId, true, false, false);
			this.ListResources(3, fileId);
		}
		
		/// <summary>
		/// Sends {"lock":{"type":"lock","expires_at":..,"is_download_prevented":..}} with code 5;
		/// is_download_prevented is the inverse of allowDownload.
		/// </summary>
		public void r(string fileId, string expiresAt, bool allowDownload) {
			this.ValidateResourceId("FileId", fileId, true, false, false);
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("", fileId, url);
			base.j();
			this.esd.mB();
			this.esd.F("lock");
			this.esd.mB();
			this.W("type", "lock");
			this.pT("expires_at", expiresAt, 2);
			this.G("is_download_prevented", !allowDownload);
			this.esd.mq();
			this.esd.mq();
			this.v(url.L(), 5, this.esd.G());
		}
		
		/// <summary>
		/// Moves or renames by building a stub resource and sending only parent and name, with no
		/// etag check since the stub has none.
		/// </summary>
		public void k(string resourceId, string parentId, string newName) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			this.ValidateResourceId("ParentId", parentId, false, true, true);
			DriveResource resource = new DriveResource();
			resource.o(resourceId);
			resource.kw((this.IsFileId(resourceId) ? 0 : 1));
			resource.Xk(((((EmptyArrays)this).A(parentId) > 0) ? parentId : "d:0"));
			resource.N(newName);
			this.UpdateResource(resource, true);
		}
		
		/// <summary>
		/// Reads the upload session at resumeUrl so ParseUploadSession refreshes the URL, expiry,
		/// part size and byte position before a resume.
		/// </summary>
		public void iV() {
			this.hn(this.resumeUrl.L(), "ResumeURL must be set before calling this method.");
			this.skipQueryParams = true;
			this.v(this.resumeUrl.L(), 1, "");
			this.ParseUploadSession();
		}
		
		/// <summary>
		/// Posts {"type":"file_version","id":version} to /versions/current of the file.
		/// </summary>
		public void Y(string fileId, string version) {
			this.ValidateResourceId("FileId", fileId, true, false, false);
			this.hn(version, "VersionId must be specified when calling this method.");
			TextBuffer url = new TextBuffer();
			TextBuffer body = new TextBuffer();
			this.BuildResourceUrl("/versions/current", fileId, url);
			body.C("{\"type\":\"file_version\",\"id\":\"%s\"}", version);
			this.v(url.L(), 2, body.L());
		}
		
		/// <summary>
		/// Updates name and, only when parentId is given, the parent. If the body text is exactly
		/// {}, base.j() runs again and the content type is suppressed before sending.
		/// </summary>
		public void L(string resourceId, string parentId, string newName) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			this.ValidateResourceId("ParentId", parentId, false, true, true);
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("", resourceId, url);
			base.j();
			this.esd.mB();
			this.pT("name", newName, 2);
			if ((((EmptyArrays)this).A(parentId) > 0)) {
				this.esd.F("parent");
				this.esd.mB();
				this.W("id", this.StripIdPrefix(parentId));
				this.esd.mq();
			}
			this.esd.mq();
			if ((((EmptyArrays)this).C("{}", this.esd.G()) == 0)) {
				base.j();
				this.suppressContentType = true;
			}
			this.v(url.L(), 2, this.esd.G());
		}
		
		/// <summary>
		/// Removes the shared link of the resource, d:0 when the id is empty.
		/// </summary>
		public void wv(string resourceId) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, true);
			this.SetSharedLink(((((EmptyArrays)this).A(resourceId) > 0) ? resourceId : "d:0"), true);
		}
		
		public void wq(string query) {
			this.ListResources(1, query);
		}
		
		public void v(string httpMethod, string requestPath, string body) {
			int method = this.B(httpMethod, 1);
			if ((!((method == 1) 
						|| (method == 3)) 
						&& !((method == 2) 
						|| (method == 5)) 
						&& (method != 6))) {
				throw new As4Exception(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");
			}
			if ((((EmptyArrays)this).A(requestPath) == 0)) {
				throw new As4Exception(202, "RequestPath must not be empty.");
			}
			TextBuffer url = new TextBuffer();
			url.k("https://api.box.com/2.0");
			if ((requestPath[0] != '/')) {
				url.D('/');
			}
			url.B(requestPath);
			if ((((EmptyArrays)this).A(body) == 0)) {
				this.suppressContentType = true;
			}
			this.j(false, (long)(-1), false);
			this.dZ(url.L(), method, body, false);
			this.L(this.uploadData, false);
			if (this.W()) {
				TextBuffer response = new TextBuffer();
				this.sC(response);
				this.VKZ(response);
			}
		}
		
		/// <summary>
		/// Clears a lock by sending {"lock":null} with code 5.
		/// </summary>
		public void wo(string fileId) {
			this.ValidateResourceId("FileId", fileId, true, false, false);
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("", fileId, url);
			this.v(url.L(), 5, "{\"lock\":null}");
		}
		
		/// <summary>
		/// Same as h(string, string, string) but sends the items as patch operations.
		/// </summary>
		public void x(string resourceId, string scope, string template) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, false);
			this.UpdateMetadata(resourceId, ((((EmptyArrays)this).A(scope) > 0) ? scope : "global"), ((((EmptyArrays)this).A(template) > 0) ? template : "properties"), true);
		}
		
		/// <summary>
		/// Updates a resource already in the resources collection (d:0 when empty), throwing 604
		/// when it is not there. When fs() is 0, the reply is parsed into a new object and its
		/// content is uploaded with that object's details.
		/// </summary>
		public void wk(string resourceId) {
			this.ValidateResourceId("ResourceId", resourceId, true, true, true);
			DriveResource resource = this.FindResource((((((EmptyArrays)this).A(resourceId) > 0) ? resourceId : "d:0")));
			if ((resource == null)) {
				TextBuffer message = new TextBuffer();
				message.k("Could not find an item in the Resource");
				message.B("s collection property");
				message.B(" with the specified resource Id.");
				throw new As4Exception(604, message.L());
			}
			this.UpdateResource(resource, false);
			if ((resource.fs() != 0)) {
				return;
			}
			DriveResource updated = new DriveResource();
			this.ParseResource("/json", updated);
			this.UploadResource(updated, true);
		}
		
		/// <summary>
		/// Sends name and parent to /files/content with code 9 and JSON content type. On failure
		/// with status 409, the reply is parsed and /json/context_info/conflicts/id, prefixed f:,
		/// is written to fileId; any other failure is rethrown. On success fileId stays as it was.
		/// </summary>
		public void Y(string fileName, string parentId, TextBuffer fileId) {
			this.hn(fileName, "FileName must be specified when calling this method.");
			this.ValidateResourceId("ParentId", parentId, false, true, true);
			TextBuffer url = new TextBuffer();
			url.k("https://api.box.com/2.0");
			url.B("/files/content");
			base.j();
			this.esd.mB();
			this.W("name", fileName);
			this.esd.F("parent");
			this.esd.mB();
			this.W("id", this.StripIdPrefix((((EmptyArrays)this).A(parentId) > 0) ? parentId : "d:0"));
			this.esd.mq();
			this.esd.mq();
			this.VKJ("application/json");
			try {
				this.v(url.L(), 9, this.esd.G());
			}
			catch (As4Exception ex) {
				if ((this.xp(this.f).Equals("409") == true)) {
					TextBuffer response = new TextBuffer();
					base.x();
					this.sC(response);
					base.X.x(response.L());
					base.X.mY();
					bool hasConflict = false;
					hasConflict = base.X.xu("/json/context_info/conflicts/id");
					if ((hasConflict == true)) {
						base.X.o("/json/context_info/conflicts/id");
						fileId.k(this.AddIdPrefix(this.E(), true));
						return;
					}
				}
				throw ex;
			}
		}
		
		/// <summary>
		/// Uploads new content as fileName under parentId (d:0 when empty) and returns the new id,
		/// read from /json/id or the first entry, with an f: prefix.
		/// </summary>
		public string N(string fileName, string parentId) {
			this.hn(fileName, "FileName must be specified when calling this method.");
			this.ValidateResourceId("ParentId", parentId, false, true, true);
			DriveResource resource = new DriveResource();
			resource.N(fileName);
			resource.Xk(((((EmptyArrays)this).A(parentId) > 0) ? parentId : "d:0"));
			this.UploadResource(resource, false);
			string result = this.ParseResourceId(true);
			return result;
		}
		
		/// <summary>
		/// Writes one patch object: op name, path "/" plus the escaped key, then value for
		/// operations 1, 2 and 6 or from for 3 and 4. Operation 5 carries only op and path. A key
		/// a/b becomes the path /a~1b.
		/// </summary>
		private void WritePatchOperation(MetadataItem item, bool asList) {
			TextBuffer value = new TextBuffer();
			this.esd.mB();
			this.FormatPatchOperation(item.VTV(), value);
			this.W("op", value.L());
			value.k("/");
			value.B(this.EscapeJsonPointer(item.VTK()));
			this.W("path", value.L());
			switch (item.VTV()) {
				case 1:
				case 2:
				case 6:
					this.esd.F("value");
					this.WriteMetadataValue(item, asList);
					break;
				case 3:
				case 4:
					value.k("/");
					value.B(this.EscapeJsonPointer(item.VTO()));
					this.W("from", value.L());
					break;
			}
			this.esd.mq();
		}
		
		/// <summary>
		/// The asList parameter receives isGlobalProperties from UpdateMetadata. Outside
		/// global/properties, an item whose VTp() is 2 is split at commas and written as an array,
		/// and VTp() of 1 is written with type code 3. Every other case uses type code 2.
		/// </summary>
		private void WriteMetadataValue(MetadataItem item, bool asList) {
			if ((!asList 
						&& (item.VTp() == 2))) {
				StringList values = new StringList();
				this.L(item.VTU(), ",", values);
				this.UH("", values, 2);
			}
			else {
				int valueType = ((!asList 
							&& (item.VTp() == 1)) ? 3 : 2);
				this.esd.k(item.VTU(), valueType);
			}
		}
		
		private void BuildResourceUrl(string suffix, string resourceId, TextBuffer url) {
			if (this.IsFileId(resourceId)) {
				url.k("https://api.box.com/2.0/files");
			}
			else if (this.IsFolderId(resourceId)) {
				url.k("https://api.box.com/2.0/folders");
			}
			else {
				throw new As4Exception(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
			}
			url.D('/');
			url.B(this.StripIdPrefix(resourceId));
			url.B(suffix);
		}
		
		/// <summary>
		/// Clears the buffer, then, when offset, limit and total_count are all present, stores
		/// offset plus limit only if it is positive and below total_count. With offset 0, limit 100
		/// and total 250 it stores 100; with offset 200 it stays empty, which ends paging.
		/// </summary>
		private void SetNextOffset(TextBuffer offset) {
			offset.v();
			if (((base.h("/json/total_count") 
						&& base.h("/json/limit")) 
						&& this.A("/json/offset"))) {
				int next = this.NH();
				this.M("/json/limit");
				next = (next + this.NH());
				this.M("/json/total_count");
				if (((next > 0) 
							&& (next < this.NH()))) {
					offset.N(next);
				}
			}
		}
		
		/// <summary>
		/// Accepts a value when any one allowed form matches: empty when allowEmpty, f: when
		/// allowFile, d: when allowFolder. A bare "d:" fails because the prefix checks need more
		/// than two characters.
		/// </summary>
		private void ValidateResourceId(string paramName, string value, bool allowFile, bool allowFolder, bool allowEmpty) {
			if ((!(allowEmpty 
						&& (((EmptyArrays)this).A(value) == 0)) 
						&& !(allowFile 
						&& this.IsFileId(value)) 
						&& !(allowFolder 
						&& this.IsFolderId(value)))) {
				TextBuffer message = new TextBuffer();
				message.C("Invalid value \"%s\" provided for the \'%s\' parameter.", value, paramName);
				throw new As4Exception(604, message.L());
			}
		}
		
		/// <summary>
		/// Builds either a JSON Patch array (patch) or a plain key-to-value object from
		/// metadataItems matching the resource, scope and template. The global/properties pair is
		/// passed down so its values are written with type code 2.
		/// </summary>
		private void UpdateMetadata(string resourceId, string scope, string template, bool patch) {
			TextBuffer url = new TextBuffer();
			bool isGlobalProperties = ((((EmptyArrays)this).C("global", scope) == 0) 
						&& (((EmptyArrays)this).C("properties", template) == 0));
			this.BuildResourceUrl("/metadata", resourceId, url);
			url.s("/%s/%s", scope, template);
			base.j();
			IntegerList sentIndexes = new IntegerList();
			if (patch) {
				this.esd.mz();
			}
			else {
				this.esd.mB();
			}
			// In patch mode a nonempty order list replaces the natural order; unknown or
			// out-of-range indexes simply return null and are skipped.
			if ((patch 
						&& (this.metadataUpdateOrder.q() > 0))) {
				StringList order = new StringList();
				this.L(this.metadataUpdateOrder.L(), ",", order);
				MetadataItem item = null;
				for (int i = 0; (i < order.k()); i = (i + 1)) {
					int index = order.A(i);
					item = this.GetMetadataItem(index, resourceId, scope, template, true);
					if ((item != null)) {
						this.WritePatchOperation(item, isGlobalProperties);
						sentIndexes.E(index);
					}
				}
			}
			else {
				MetadataItem item = null;
				for (int index = 0; (index < this.metadataItems.Count); index = (index + 1)) {
					item = this.GetMetadataItem(index, resourceId, scope, template, patch);
					if ((item != null)) {
						if (patch) {
							this.WritePatchOperation(item, isGlobalProperties);
						}
						else {
							this.esd.F(item.VTK());
							this.WriteMetadataValue(item, isGlobalProperties);
						}
						sentIndexes.E(index);
					}
				}
			}
			if (patch) {
				this.esd.AW();
			}
			else {
				this.esd.mq();
			}
			// A patch with no eligible items ("[]") is refused with 701 before any request is
			// made.
			if ((((EmptyArrays)this).C("[]", this.esd.G()) == 0)) {
				throw new As4Exception(701, "No valid metadata item modification operations to send.");
			}
			TextBuffer savedContentType = new TextBuffer();
			savedContentType.k(this.Zl());
			try {
				if (patch) {
					this.VKJ("application/json-patch+json");
				}
				// Items are passed r(0) only after the send returns, so a failed send leaves their
				// state unchanged; the content type is restored in finally either way.
				this.v(url.L(), (patch ? 5 : 2), this.esd.G());
				for (int i = 0; (i < sentIndexes.L()); i = (i + 1)) {
					((MetadataItem)(this.metadataItems[sentIndexes.h(i)])).r(0);
				}
			}
			finally {
				this.VKJ(savedContentType.L());
			}
		}
		
		/// <summary>
		/// Downloads url into the inherited output. When ekp is above zero an open-ended Range
		/// header continues from there, for example ekp 1048576 adds "Range: bytes=1048576-". The
		/// extra headers are restored in finally, before L consumes uploadData.
		/// </summary>
		private void DownloadContent(string url, bool isContent, long fileSize) {
			TextBuffer headers = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			try {
				savedHeaders.k(this.Zw());
				this.sa(isContent);
				if ((this.ekp > 0)) {
					headers.k(this.Zw());
					// A separator is added only if the existing header text does not already end
					// in CRLF, so headers stay one per line.
					if (((headers.q() > 0) 
								&& !headers.IA("\r\n"))) {
						headers.B("\r\n");
					}
					headers.B("Range: bytes=");
					headers.P(this.ekp);
					headers.B("-\r\n");
					this.VKa(headers.L());
				}
				this.suppressContentType = true;
				this.k(isContent, fileSize);
				this.dZ(url, 1, "", false);
			}
			finally {
				this.VKa(savedHeaders.L());
				this.Fj();
			}
			this.L(this.uploadData, isContent);
		}
		
		/// <summary>
		/// Returns the first cached resource whose P() compares equal to the id by C, or null for
		/// an empty id or no match.
		/// </summary>
		private DriveResource FindResource(string resourceId) {
			if ((((EmptyArrays)this).A(resourceId) == 0)) {
				return null;
			}
			for (int i = 0; (i < this.resources.Count); i = (i + 1)) {
				DriveResource resource = ((DriveResource)(this.resources[i]));
				if ((((EmptyArrays)this).C(resourceId, resource.P()) == 0)) {
					return resource;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Prefers a copy of the cached resource, via kk, over a network lookup.
		/// </summary>
		private void LoadResource(string resourceId, DriveResource resource) {
			DriveResource cached = this.FindResource(resourceId);
			if ((cached != null)) {
				resource.kk(cached);
			}
			else {
				this.q(resourceId, resource);
			}
		}
		
		/// <summary>
		/// admin gives 2, coadmin gives 1, anything else 0.
		/// </summary>
		private int ParseRole(string value) {
			int result;
			if ((((EmptyArrays)this).C(value, "admin") == 0)) {
				result = 2;
			}
			else if ((((EmptyArrays)this).C(value, "coadmin") == 0)) {
				result = 1;
			}
			else {
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Exact matches only: cannot_delete_edit_upload 3, cannot_delete_edit 2, inactive 1,
		/// anything else 0.
		/// </summary>
		private int ParseStatus(string value) {
			int result;
			if ((((EmptyArrays)this).C(value, "cannot_delete_edit_upload") == 0)) {
				result = 3;
			}
			else if ((((EmptyArrays)this).C(value, "cannot_delete_edit") == 0)) {
				result = 2;
			}
			else if ((((EmptyArrays)this).C(value, "inactive") == 0)) {
				result = 1;
			}
			else {
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Inverse of FormatSharedLinkAccess: collaborators 2, company 1, others, including open,
		/// 0.
		/// </summary>
		private int ParseSharedLinkAccess(string value) {
			int result;
			if ((((EmptyArrays)this).C(value, "collaborators") == 0)) {
				result = 2;
			}
			else if ((((EmptyArrays)this).C(value, "company") == 0)) {
				result = 1;
			}
			else {
				result = 0;
			}
			return result;
		}
		
		private void FormatSharedLinkAccess(int access, TextBuffer value) {
			switch (access) {
				case 1:
					value.k("company");
					break;
				case 2:
					value.k("collaborators");
					break;
				default:
					value.k("open");
					break;
			}
		}
		
		/// <summary>
		/// Returns the item at index only if its operation is eligible and item.v matches resource,
		/// scope and template. Patch mode takes any operation above 0; full-object mode takes only
		/// 1. Out-of-range indexes give null.
		/// </summary>
		private MetadataItem GetMetadataItem(int index, string resourceId, string scope, string template, bool anyOperation) {
			if (((index < 0) 
						|| (index >= this.metadataItems.Count))) {
				return null;
			}
			MetadataItem item = ((MetadataItem)(this.metadataItems[index]));
			return ((((anyOperation 
						&& (item.VTV() > 0)) 
						|| (item.VTV() == 1)) 
						&& item.v(resourceId, scope, template)) ? item : null);
		}
		
		/// <summary>
		/// Maps 1..6 to add, replace, copy, move, remove, test; any other code gives an empty op.
		/// </summary>
		private void FormatPatchOperation(int operation, TextBuffer value) {
			switch (operation) {
				case 1:
					value.k("add");
					break;
				case 2:
					value.k("replace");
					break;
				case 3:
					value.k("copy");
					break;
				case 4:
					value.k("move");
					break;
				case 5:
					value.k("remove");
					break;
				case 6:
					value.k("test");
					break;
				default:
					value.v();
					break;
			}
		}
		
		/// <summary>
		/// Fetches one resource into resource. Default fields are added only when no fields
		/// parameter is already in ekw. keepRequestState holds the request state for the whole try
		/// block, so a 702 failure, which VKH raises for trashed items, can retry at the /trash
		/// URL; Zb then runs in finally.
		/// </summary>
		protected internal void q(string resourceId, DriveResource resource) {
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("", resourceId, url);
			bool hasFields = this.hh(this.ekw, "fields");
			if (!hasFields) {
				this.z("fields", this.defaultResourceFields.L());
			}
			try {
				this.keepRequestState = true;
				this.v(url.L(), 1, "");
			}
			catch (As4Exception ex) {
				if ((ex.N() == 702)) {
					url.B("/trash");
					this.v(url.L(), 1, "");
				}
				else {
					throw;
				}
			}
			finally {
				this.keepRequestState = false;
				this.Zb();
			}
			this.ParseResource("/json", resource);
		}
		
		/// <summary>
		/// partially_synced 3, not_synced 2, synced 1, anything else 0.
		/// </summary>
		private int ParseSyncState(string value) {
			int result;
			if ((((EmptyArrays)this).C(value, "partially_synced") == 0)) {
				result = 3;
			}
			else if ((((EmptyArrays)this).C(value, "not_synced") == 0)) {
				result = 2;
			}
			else if ((((EmptyArrays)this).C(value, "synced") == 0)) {
				result = 1;
			}
			else {
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Only 1 and 2 have text; 0 and 3 give empty text.
		/// </summary>
		private void FormatSyncState(int state, TextBuffer value) {
			switch (state) {
				case 1:
					value.k("synced");
					break;
				case 2:
					value.k("not_synced");
					break;
				default:
					value.v();
					break;
			}
		}
		
		private void FormatThumbnailExtension(int format, TextBuffer value) {
			if ((format == 1)) {
				value.k("png");
			}
			else {
				value.k("jpg");
			}
		}
		
		/// <summary>
		/// Size codes 1..6 give 64, 94, 128, 160, 256 and 320; 0 and any other value give 32.
		/// </summary>
		private void FormatThumbnailDimension(int size, TextBuffer value) {
			switch (size) {
				case 1:
					value.k("64");
					break;
				case 2:
					value.k("94");
					break;
				case 3:
					value.k("128");
					break;
				case 4:
					value.k("160");
					break;
				case 5:
					value.k("256");
					break;
				case 6:
					value.k("320");
					break;
				default:
					value.k("32");
					break;
			}
		}
		
		/// <summary>
		/// Hashes either the given buffer or the named file through the inherited e helper;
		/// keepPosition and encode are passed through unchanged.
		/// </summary>
		private void ComputeSha1(ByteBuffer data, string fileName, bool keepPosition, bool encode, TextBuffer hash) {
			this.e("sha1", fileName, data, this.uploadData, keepPosition, encode, hash);
		}
		
		/// <summary>
		/// True only for text longer than two characters starting with d:, so "d:" alone is not a
		/// folder id.
		/// </summary>
		private bool IsFolderId(string resourceId) {
			return ((((EmptyArrays)this).A(resourceId) > 2) 
						&& (((EmptyArrays)this).pT("d:", resourceId, 2) == 0));
		}
		
		private bool IsFileId(string resourceId) {
			return ((((EmptyArrays)this).A(resourceId) > 2) 
						&& (((EmptyArrays)this).pT("f:", resourceId, 2) == 0));
		}
		
		/// <summary>
		/// Escapes ~ before /, so a/b~c becomes a~1b~0c; the other order would turn the ~ created
		/// for / into ~01. The result lives in the shared elb buffer and is copied out before
		/// return.
		/// </summary>
		private string EscapeJsonPointer(string value) {
			this.elb.k(value);
			this.elb.t("~", "~0");
			this.elb.t("/", "~1");
			string result = this.elb.L();
			return result;
		}
		
		/// <summary>
		/// Runs one listing page. Mode 0 is folder items with marker paging, 1 is search, 2 is
		/// items of the given id with offset paging, and 3 is versions. Each mode keeps its own
		/// next-page state, and lastListMode records the mode for the next call.
		/// </summary>
		private void ListResources(int mode, string id) {
			TextBuffer url = new TextBuffer();
			bool paging = false;
			switch (mode) {
				case 0:
				case 2:
					this.BuildResourceUrl("/items", id, url);
					if ((this.maxResults > 0)) {
						this.W("limit", this.maxResults);
					}
					if ((mode == 0)) {
						this.z("usemarker", "true");
					}
					// The stored token is reused only for the same mode, so switching between
					// folder and trash listing starts at the first page.
					paging = ((this.lastListMode == mode) 
								&& (this.listMarker.q() > 0));
					if (paging) {
						this.z(((mode == 0) ? "marker" : "offset"), this.listMarker.L());
					}
					break;
				case 1:
					url.k("https://api.box.com/2.0/search");
					this.z("query", id);
					if ((this.maxSearchResults > 0)) {
						this.W("limit", this.maxSearchResults);
					}
					paging = (this.searchOffset.q() > 0);
					if (paging) {
						this.z("offset", this.searchOffset.L());
					}
					// ancestor_folder_ids in queryParams is rewritten in place without d:
					// prefixes, so d:1,d:2 becomes 1,2.
					int ancestorIndex = this.hq(this.queryParams, "ancestor_folder_ids");
					if ((ancestorIndex > -1)) {
						QueryParameter param = ((QueryParameter)(this.queryParams[ancestorIndex]));
						TextBuffer value = new TextBuffer();
						value.k(param.A());
						value.t("d:", "");
						param.j(value.L());
					}
					break;
				case 3:
					this.BuildResourceUrl("/versions", id, url);
					if ((this.maxResults > 0)) {
						this.W("limit", this.maxResults);
					}
					paging = (this.versionsOffset.q() > 0);
					if (paging) {
						this.z("offset", this.versionsOffset.L());
					}
					break;
			}
			// Version listings get no fields list; the other modes use the default resource
			// fields.
			if ((mode != 3)) {
				this.z("fields", this.defaultResourceFields.L());
			}
			this.suppressContentType = true;
			this.v(url.L(), 1, "");
			// Earlier results are kept only when base.H is true, the mode repeats and a page token
			// was sent, so later pages add to the collection.
			if (!((base.H 
						&& (this.lastListMode == mode)) 
						&& paging)) {
				this.resources.Clear();
			}
			// Version entries receive the file id because ParseResource stores a file_version's
			// own id through kX rather than o.
			this.ParseResourceEntries(((mode == 3) ? id : ""));
			switch (mode) {
				case 0:
					// next_marker is taken only when present and NK() is false; otherwise the
					// marker is cleared, which ends paging.
					this.o(((this.A("/json/next_marker") && !this.NK()) ? this.E() : ""));
					break;
				case 1:
					this.SetNextOffset(this.searchOffset);
					break;
				case 2:
					this.SetNextOffset(this.listMarker);
					break;
				case 3:
					this.SetNextOffset(this.versionsOffset);
					break;
			}
			this.lastListMode = mode;
		}
		
		/// <summary>
		/// Drops the first two characters when the second is ':', so d:0 becomes 0 and 42 stays 42.
		/// The result is copied out of the shared elb buffer.
		/// </summary>
		private string StripIdPrefix(string resourceId) {
			this.elb.k(resourceId);
			string result;
			if ((this.elb.JN(1) == ':')) {
				this.elb.h(2);
			}
			result = this.elb.L();
			return result;
		}
		
		/// <summary>
		/// Sets only the fields present in the reply; role and status go through their parsers, and
		/// my_tags is joined with commas.
		/// </summary>
		private void ParseAccount(DriveAccount target) {
			if (this.A("/json/address")) {
				target.r(this.E());
			}
			if (this.A("/json/created_at")) {
				target.u(this.E());
			}
			if (this.A("/json/login")) {
				target.C(this.E());
			}
			if (this.A("/json/enterprise/id")) {
				target.G(this.E());
			}
			if (this.A("/json/id")) {
				target.D(this.E());
			}
			if (this.A("/json/max_upload_size")) {
				target.i(this.NN());
			}
			if (this.A("/json/modified_at")) {
				target.x(this.E());
			}
			if (this.A("/json/name")) {
				target.k(this.E());
			}
			if (this.A("/json/phone")) {
				target.Y(this.E());
			}
			if (this.A("/json/role")) {
				target.s(this.ParseRole(this.E()));
			}
			if (this.A("/json/status")) {
				target.N(this.ParseStatus(this.E()));
			}
			if (this.A("/json/my_tags")) {
				StringList tags = new StringList();
				this.u(tags);
				this.C(tags, ",", this.elb);
				target.E(this.elb.L());
			}
			if (this.A("/json/space_amount")) {
				target.z(this.NN());
			}
			if (this.A("/json/space_used")) {
				target.fr(this.NN());
			}
		}
		
		/// <summary>
		/// Entries are addressed with 1-based paths: /json/entries/[1] up to the count read from
		/// /json/entries.
		/// </summary>
		private void ParseMetadataEntries() {
			TextBuffer path = new TextBuffer();
			this.M("/json/entries");
			int count = this.v();
			for (int i = 1; (i <= count); i = (i + 1)) {
				path.C("/json/entries/[%d]", i);
				this.ParseMetadataInstance(path.L());
			}
		}
		
		/// <summary>
		/// The $parent value file_123 becomes f:123 and folder_9 becomes d:9. Every child key not
		/// starting with $ becomes a MetadataItem that is stored and reported through l.
		/// </summary>
		private void ParseMetadataInstance(string path) {
			TextBuffer parent = new TextBuffer();
			TextBuffer scope = new TextBuffer();
			TextBuffer template = new TextBuffer();
			this.P(path, "/$parent");
			parent.k(this.E());
			parent.t("file_", "f:");
			parent.t("folder_", "d:");
			this.P(path, "/$scope");
			scope.k(this.E());
			this.P(path, "/$template");
			template.k(this.E());
			this.M(path);
			JsonNode node = base.X.B().v();
			for (
			; (node != null); 
					) {
				if ((((EmptyArrays)this).pT("$", node.M(), 1) != 0)) {
					MetadataItem item = new MetadataItem();
					item.L(parent.L());
					item.Y(scope.L());
					item.E(template.L());
					item.G(node.M());
					this.ParseMetadataValue(node, item);
					this.metadataItems.Add(item);
					this.l(item.VTK(), item.VTU(), item.VTp(), item.ZZ(), item.VTT(), item.VTd());
				}
				node = node.z();
			}
		}
		
		/// <summary>
		/// Node kind 1 has its children joined with commas, skipping empty ones (children a, empty,
		/// b give a,b) and VTp set to 2. Kinds 2 and 4 take the value as is, kind 3 also sets 1,
		/// kind 5 is ignored, and any other kind throws 600.
		/// </summary>
		private void ParseMetadataValue(JsonNode node, MetadataItem item) {
			switch (node.s()) {
				case 2:
				case 4:
					item.k(node.QY());
					break;
				case 3:
					item.j(1);
					item.k(node.QY());
					break;
				case 5:
					break;
				case 1:
					item.j(2);
					TextBuffer values = new TextBuffer();
					JsonNode child = node.v();
					for (
					; (child != null); 
							) {
						if ((((EmptyArrays)this).A(child.QY()) > 0)) {
							if ((values.q() > 0)) {
								values.D(',');
							}
							values.B(child.QY());
						}
						child = child.z();
					}
					item.k(values.L());
					break;
				default:
					throw new As4Exception(600, "Could not parse metadata item type.");
			}
		}
		
		/// <summary>
		/// Entries of type web_link are skipped; every other entry is parsed, stored and reported
		/// through V.
		/// </summary>
		private void ParseResourceEntries(string fileId) {
			TextBuffer path = new TextBuffer();
			this.M("/json/entries");
			int count = this.v();
			for (int i = 1; (i <= count); i = (i + 1)) {
				path.C("/json/entries/[%d]", i);
				this.P(path.L(), "/type");
				if ((((EmptyArrays)this).C("web_link", this.E()) == 0)) {
					continue;
				}
				DriveResource resource = new DriveResource();
				resource.o(fileId);
				this.ParseResource(path.L(), resource);
				this.resources.Add(resource);
				this.V(resource.P(), resource.B(), resource.L(), resource.fs(), resource.u(), resource.h(), resource.ft(), resource.Nr(), resource.Y(), resource.t(), resource.fh(), resource.fv());
			}
		}
		
		/// <summary>
		/// Reads one resource at path. A file_version, or a type IW matches against file, becomes
		/// kind 0 and a folder kind 1; other types throw 600. Fields whose NK() is true are left
		/// unset.
		/// </summary>
		private void ParseResource(string path, DriveResource resource) {
			TextBuffer type = new TextBuffer();
			this.P(path, "/type");
			type.k(this.E());
			bool isVersion = type.z("file_version");
			if ((isVersion || type.IW("file"))) {
				resource.kw(0);
			}
			else if (type.z("folder")) {
				resource.kw(1);
			}
			else {
				throw new As4Exception(600, "Couldn\'t parse resource; unsupported type.");
			}
			if ((this.r(path, "/content_created_at") 
						&& !this.NK())) {
				resource.k(this.E());
			}
			if ((this.r(path, "/content_modified_at") 
						&& !this.NK())) {
				resource.B(this.E());
			}
			if (this.r(path, "/created_by/login")) {
				resource.F(this.E());
			}
			if ((this.r(path, "/created_at") 
						&& !this.NK())) {
				resource.G(this.E());
			}
			if (this.r(path, "/description")) {
				resource.t(this.E());
			}
			if ((this.r(path, "/etag") 
						&& !this.NK())) {
				resource.P(this.E());
			}
			if ((this.r(path, "/expires_at") 
						&& !this.NK())) {
				resource.j(this.E());
			}
			if (this.r(path, "/sha1")) {
				resource.u(this.E());
			}
			// A version keeps its own id in kX; other items get f: or d: added according to the
			// kind just set.
			if (this.r(path, "/id")) {
				if (isVersion) {
					resource.kX(this.E());
				}
				else {
					resource.o(this.AddIdPrefix(this.E(), (resource.fs() == 0)));
				}
			}
			if (this.r(path, "/modified_by/login")) {
				resource.L(this.E());
			}
			if (this.r(path, "/modified_at")) {
				resource.v(this.E());
			}
			if (this.r(path, "/name")) {
				resource.N(this.E());
			}
			if (this.r(path, "/owned_by/login")) {
				resource.z(this.E());
			}
			// Parent ids always receive d:.
			if (this.r(path, "/parent/id")) {
				resource.Xk(this.AddIdPrefix(this.E(), false));
			}
			if ((this.r(path, "/purged_at") 
						&& !this.NK())) {
				resource.XB(this.E());
			}
			if ((this.r(path, "/shared_link") 
						&& !this.NK())) {
				if (this.r(path, "/shared_link/url")) {
					resource.XF(this.E());
				}
				if (this.r(path, "/shared_link/effective_access")) {
					resource.XG(this.ParseSharedLinkAccess(this.E()));
				}
				if (this.r(path, "/shared_link/permissions/can_download")) {
					resource.Xt(base.Y());
				}
				if ((this.r(path, "/shared_link/download_url") 
							&& !this.NK())) {
					resource.XP(this.E());
				}
				if ((this.r(path, "/shared_link/unshared_at") 
							&& !this.NK())) {
					resource.Xj(this.E());
				}
				if (this.r(path, "/shared_link/is_password_enabled")) {
					resource.Xu(base.Y());
				}
			}
			if (this.r(path, "/size")) {
				resource.Xo(this.NN());
			}
			if (this.r(path, "/sync_state")) {
				resource.XL(this.ParseSyncState(this.E()));
			}
			// Tags are joined into the type buffer, which is no longer needed for the type at this
			// point.
			if (this.r(path, "/tags")) {
				StringList tags = new StringList();
				this.u(tags);
				this.C(tags, ",", type);
				resource.Xv(type.L());
			}
			// Any item_status other than active is passed to XN as true.
			if (this.r(path, "/item_status")) {
				resource.XN((((EmptyArrays)this).C("active", this.E()) != 0));
			}
			if ((this.r(path, "/trashed_at") 
						&& !this.NK())) {
				resource.Xz(this.E());
			}
			if (this.r(path, "/file_version/id")) {
				resource.kX(this.E());
			}
		}
		
		/// <summary>
		/// Upload replies carry the id under /json/entries/[1], other replies under /json/id; when
		/// neither is present it throws 600.
		/// </summary>
		private string ParseResourceId(bool isFile) {
			string result;
			if (this.A("/json/id")) {
				result = this.AddIdPrefix(this.E(), isFile);
			}
			else if (this.r("/json/entries", "/[1]/id")) {
				result = this.AddIdPrefix(this.E(), isFile);
			}
			else {
				throw new As4Exception(600, "Cannot parse resource Id from response.");
			}
			return result;
		}
		
		/// <summary>
		/// Stores the session status URL, the expiry and part size ekk, then sets ekp to ekk times
		/// num_parts_processed; a part size of 8388608 with 3 parts gives 25165824.
		/// </summary>
		private void ParseUploadSession() {
			this.M("/json/session_endpoints/status");
			this.resumeUrl.k(this.E());
			this.M("/json/session_expires_at");
			this.uploadExpDate.k(this.E());
			this.M("/json/part_size");
			this.ekk = this.NH();
			this.M("/json/num_parts_processed");
			this.ekp = (this.ekk * this.NN());
		}
		
		private string AddIdPrefix(string id, bool isFile) {
			this.elb.k(((isFile ? "f:" : "d:")));
			this.elb.B(id);
			string result = this.elb.L();
			return result;
		}
		
		/// <summary>
		/// Creates the upload session with a JSON body while skipping caller query parameters, then
		/// records its endpoints through ParseUploadSession.
		/// </summary>
		private void CreateUploadSession(string url, string body) {
			this.skipQueryParams = true;
			this.VKJ("application/json");
			this.v(url, 2, body);
			this.ParseUploadSession();
		}
		
		/// <summary>
		/// Collects every uploaded part from resumeUrl/parts, page by page. Each page's entries
		/// text is cut between the positions from Ix('[') and IP(']') and joined with commas; the
		/// page buffer doubles as the offset for SetNextOffset, so the loop stops once that leaves
		/// it empty.
		/// </summary>
		private void ListUploadedParts(TextBuffer parts) {
			TextBuffer url = new TextBuffer();
			this.hn(this.resumeUrl.L(), "ResumeURL must be set before attempting to retrieve list of already uploaded fra" +
					"gments.");
			url.k(this.resumeUrl.L());
			url.B("/parts");
			this.VKJ("");
			parts.v();
			TextBuffer page = new TextBuffer();
			do {
				this.skipQueryParams = true;
				if ((page.q() > 0)) {
					this.z("offset", page.L());
				}
				this.v(url.L(), 1, "");
				base.X.M(true);
				if ((this.E("/json/entries", page) == false)) {
					throw new As4Exception(600, "Failed to commit resumable upload.");
				}
				page.i((page.Ix('[') + 1), page.IP(']'));
				page.o();
				if ((parts.q() > 0)) {
					parts.D(',');
				}
				parts.B(page.L());
				this.SetNextOffset(page);
			}
			while ((page.q() > 0));
		}
		
		/// <summary>
		/// Uploads content, either as one multipart request or through a chunked session. Nothing
		/// is sent unless fs() is 0 and the data is nonempty, the upload is new, or
		/// allowEmptyUpload is set. Headers and content type are restored in finally, and a temp
		/// file is handed to sE.
		/// </summary>
		private void UploadResource(DriveResource resource, bool isUpdate) {
			// Resuming needs c and a byte position above zero, and then also a known session URL,
			// otherwise 609.
			bool resuming = (this.c 
						&& (this.ekp > 0));
			if (((resuming 
						&& (this.resumeUrl.q() == 0)))) {
				throw new As4Exception(609, "UploadSessionId must be set before attempting to resume an upload.");
			}
			this.Fs();
			TextBuffer tempFile = new TextBuffer();
			bool usesTempFile = false;
			long fileSize = this.sY(this.uploadData);
			if (((resource.fs() == 0) 
						&& ((fileSize != 0) 
						|| !isUpdate 
						|| this.allowEmptyUpload))) {
				if ((!((fileSize <= 0) 
							&& (this.eku == null)) 
							&& this.FF())) {
					this.sQ(tempFile);
					this.dH(tempFile.L(), true, this.uploadData, this.eku);
					usesTempFile = true;
					fileSize = this.sG(tempFile.L());
				}
				// A session is used when resuming, or when c is true and the size reaches 20971520
				// bytes (20 MiB); a 10 MiB file goes in one request.
				bool chunked = (resuming 
							|| (this.c 
							&& (fileSize >= 20971520)));
				long position = -1;
				if (((((chunked 
							&& !usesTempFile) 
							&& (this.eku != null)) 
							&& resuming))) {
					position = this.FI();
				}
				bool keepPosition = this.Hl();
				TextBuffer savedContentType = new TextBuffer();
				TextBuffer savedHeaders = new TextBuffer();
				try {
					savedContentType.k(this.Zl());
					savedHeaders.k(this.Zw());
					this.FO();
					this.ekx = true;
					TextBuffer attributes = new TextBuffer();
					if ((resuming == false)) {
						base.j();
						this.esd.mB();
						if ((isUpdate == false)) {
							// Session bodies use file_name and folder_id, while single requests
							// use name and a nested parent object.
							this.W((chunked ? "file_name" : "name"), resource.B());
						}
						if (chunked) {
							this.A("file_size", fileSize);
							if ((isUpdate == false)) {
								this.W("folder_id", this.StripIdPrefix(resource.fr()));
							}
						}
						else {
							this.pT("content_modified_at", this.clientModifiedTime.L(), 2);
							if ((isUpdate == false)) {
								this.pT("content_created_at", this.clientCreatedTime.L(), 2);
								this.esd.F("parent");
								this.esd.mB();
								this.W("id", this.StripIdPrefix(resource.fr()));
								this.esd.mq();
							}
						}
						this.esd.mq();
						attributes.k(this.esd.G());
						// An attributes object with no members is dropped, so UploadSimple adds no
						// attributes part.
						if ((attributes.z("{}") == true)) {
							attributes.v();
						}
					}
					TextBuffer url = new TextBuffer();
					url.k("https://upload.box.com/api/2.0/files");
					if ((isUpdate 
								&& !resuming)) {
						url.s("/%s", this.StripIdPrefix(resource.P()));
					}
					if (chunked) {
						if ((resuming == false)) {
							url.B("/upload_sessions");
							this.CreateUploadSession(url.L(), attributes.L());
						}
						TextBuffer hash = new TextBuffer();
						if ((position > -1)) {
							this.fE(false);
						}
						// The SHA-1 is requested only for new sessions; a resumed upload computes
						// it separately from the temp file.
						this.M(fileSize, this.uploadData, tempFile.L(), (resuming ? "" : "sha1"), hash);
						TextBuffer headers = new TextBuffer();
						if (resuming) {
							this.ss(position);
							this.ComputeSha1(null, tempFile.L(), keepPosition, true, hash);
						}
						// The commit carries the whole-file digest and, for updates, the etag as
						// If-Match; the body lists every uploaded part and an optional
						// content_modified_at.
						headers.C("Digest: sha=%s\r\n", hash.L());
						if ((isUpdate 
									&& (((EmptyArrays)this).A(resource.Y()) > 0))) {
							headers.s("If-Match: %s\r\n", resource.Y());
						}
						TextBuffer parts = new TextBuffer();
						this.VKa(headers.L());
						this.ListUploadedParts(parts);
						this.VKJ("application/json");
						base.j();
						this.esd.mB();
						if ((this.clientModifiedTime.q() > 0)) {
							this.esd.F("attributes");
							this.esd.mB();
							this.W("content_modified_at", this.clientModifiedTime.L());
							this.esd.mq();
						}
						this.esd.F("parts");
						this.esd.mz();
						this.esd.L(parts.L());
						this.esd.AW();
						this.esd.mq();
						url.k(this.resumeUrl.L());
						url.B("/commit");
						this.skipQueryParams = true;
						this.v(url.L(), 2, this.esd.G());
					}
					else {
						url.B("/content");
						this.UploadSimple(url.L(), resource.B(), (isUpdate ? resource.Y() : ""), attributes, tempFile.L());
					}
				}
				finally {
					if ((usesTempFile == true)) {
						this.sE(tempFile.L());
					}
					this.VKJ(savedContentType.L());
					this.VKa(savedHeaders.L());
					this.ekx = false;
					this.Zb();
					this.fE(keepPosition);
				}
			}
		}
		
		/// <summary>
		/// Returns the size of a file version, or -1 for a non-file id, a reply without size, or
		/// any request failure, since As4Exception is caught here.
		/// </summary>
		private long GetFileSize(string fileId, string version) {
			long size = -1;
			if ((this.IsFileId(fileId) == false)) {
				return size;
			}
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("", fileId, url);
			this.hB("version", version);
			this.z("fields", "size");
			try {
				this.v(url.L(), 1, "");
				if ((this.A("/json/size") == true)) {
					size = this.NN();
				}
			}
			catch (As4Exception) {
			}
			return size;
		}
		
		/// <summary>
		/// Updates a resource with code 5. The parent is written only when present; renameOnly
		/// sends just the name, otherwise name, description and tags go too, plus sync_state when
		/// fs() is 1. The etag becomes If-Match, and the headers are restored in finally.
		/// </summary>
		private void UpdateResource(DriveResource resource, bool renameOnly) {
			TextBuffer value = new TextBuffer();
			base.j();
			this.esd.mB();
			value.k(this.StripIdPrefix(resource.fr()));
			if ((value.q() > 0)) {
				this.esd.F("parent");
				this.esd.mB();
				this.W("id", value.L());
				this.esd.mq();
			}
			if (renameOnly) {
				this.pT("name", resource.B(), 2);
			}
			else {
				StringList tags = new StringList();
				this.W("name", resource.B());
				this.W("description", resource.L());
				this.L(resource.fk(), ",", tags);
				this.UH("tags", tags, 2);
				if ((resource.fs() == 1)) {
					this.FormatSyncState(resource.fP(), value);
					this.pT("sync_state", value.L(), 2);
				}
			}
			this.esd.mq();
			TextBuffer url = new TextBuffer();
			TextBuffer headers = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			this.BuildResourceUrl("", resource.P(), url);
			savedHeaders.k(this.Zw());
			if ((((EmptyArrays)this).A(resource.Y()) > 0)) {
				headers.C("If-Match: %s\r\n", resource.Y());
			}
			try {
				this.skipQueryParams = true;
				this.VKa(headers.L());
				this.z("fields", this.defaultResourceFields.L());
				this.v(url.L(), 5, this.esd.G());
			}
			finally {
				this.VKa(savedHeaders.L());
				this.Zb();
			}
		}
		
		/// <summary>
		/// Builds {"shared_link":{...}} from the CreateLink settings, or calls
		/// base.G("shared_link") in place of the object when remove is true. The reply is limited
		/// to the shared_link field.
		/// </summary>
		private void SetSharedLink(string resourceId, bool remove) {
			base.j();
			this.esd.mB();
			if (remove) {
				base.G("shared_link");
			}
			else {
				TextBuffer access = new TextBuffer();
				this.FormatSharedLinkAccess(this.createLinkAccess, access);
				this.esd.F("shared_link");
				this.esd.mB();
				this.W("access", access.L());
				this.pT("unshared_at", this.createLinkExpiration.L(), 2);
				if ((this.createLinkPassword.z("null") == true)) {
					base.G("password");
				}
				else if ((this.createLinkPassword.q() > 0)) {
					this.W("password", this.createLinkPassword.L());
				}
				if ((this.createLinkAccess != 2)) {
					this.esd.F("permissions");
					this.esd.mB();
					this.G("can_download", this.createLinkAllowDownloads);
					this.esd.mq();
				}
				this.esd.mq();
			}
			this.esd.mq();
			TextBuffer url = new TextBuffer();
			this.BuildResourceUrl("", resourceId, url);
			this.z("fields", "shared_link");
			this.skipQueryParams = true;
			this.v(url.L(), 5, this.esd.G());
		}
		
		/// <summary>
		/// Builds a multipart body with an optional attributes part and a file part. The file
		/// source is chosen in this order: the temp file, the eku stream, the ContentSource path
		/// when base.I.A() is above zero, then uploadData bytes.
		/// </summary>
		private void UploadSimple(string url, string fileName, string etag, TextBuffer attributes, string tempFile) {
			TextBuffer headers = new TextBuffer();
			if (this.hashSimpleUploads) {
				TextBuffer hash = new TextBuffer();
				this.ComputeSha1(null, tempFile, false, false, hash);
				headers.C("Content-MD5: %s\r\n", hash.L());
			}
			if ((((EmptyArrays)this).A(etag) > 0)) {
				headers.s("If-Match: %s\r\n", etag);
			}
			this.multipart.v();
			if ((attributes.q() > 0)) {
				ContentPart attributesPart = new ContentPart();
				attributesPart.s(4);
				attributesPart.mA("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r" +
						"\n");
				attributesPart.mP(StringHelper.qI(attributes.L()));
				this.multipart.KP().Add(attributesPart);
			}
			ContentPart filePart = new ContentPart();
			if ((((EmptyArrays)this).A(tempFile) > 0)) {
				filePart.mG(tempFile);
			}
			else if ((this.eku != null)) {
				filePart.mk(this.eku);
			}
			else if ((base.I.A() > 0)) {
				filePart.mG(((ContentSource)this).N());
			}
			else if ((this.uploadData.D() > 0)) {
				filePart.e = this.uploadData.u();
			}
			TextBuffer disposition = new TextBuffer();
			disposition.C("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/" +
					"octet-stream\r\n", fileName);
			filePart.s(4);
			filePart.mA(disposition.L());
			this.multipart.KP().Add(filePart);
			bool usesTempFile = false;
			try {
				// With uploadTempFile set, the body is written to that file and its size comes
				// from sG; otherwise the body is built in memory by KG and sent through Kd.
				if ((this.uploadTempFile.q() > 0)) {
					usesTempFile = true;
					this.multipart.A(this.uploadTempFile.L());
					this.multipart.q();
					((FileStreamBase)this).h(this.uploadTempFile.L());
				}
				else {
					this.multipart.F();
				}
				TextBuffer contentType = new TextBuffer();
				contentType.C("multipart/form-data; boundary=\"%s\"", this.multipart.Kt());
				this.VKJ(contentType.L());
				this.VKa(headers.L());
				this.skipQueryParams = true;
				if (usesTempFile) {
					this.sK(this.sG(this.uploadTempFile.L()));
					this.v(url, 2, "");
				}
				else {
					byte[] body = this.multipart.KG();
					this.sK(body.Length);
					this.Kd(url, 2, body, body.Length, true);
				}
			}
			finally {
				if ((usesTempFile == true)) {
					this.sE(this.uploadTempFile.L());
				}
			}
		}
		
		/// <summary>
		/// Sends one session fragment starting at ekp: at ekp 0 an 8388608-byte fragment of a
		/// 20000000-byte file gets "Content-Range: bytes 0-8388607/20000000". ekp then advances by
		/// the fragment length.
		/// </summary>
		protected internal override void eQ(ByteBuffer fragment, long totalSize) {
			this.skipQueryParams = true;
			TextBuffer hash = new TextBuffer();
			TextBuffer headers = new TextBuffer();
			this.ComputeSha1(fragment, "", false, true, hash);
			headers.C("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", this.ekp, ((this.ekp + fragment.D()) 
							- 1), totalSize, hash.L());
			this.VKa(headers.L());
			this.VKJ("application/octet-stream");
			this.Kd(this.resumeUrl.L(), 5, fragment.u(), fragment.D(), true);
			this.ekp = (this.ekp + fragment.D());
		}
		
		/// <summary>
		/// Rebuilds url with all parameters in ekw. Caller parameters are added unless
		/// skipQueryParams is set. An existing query string is split at &amp; and re-added pair by
		/// pair, and a pair starting with = is skipped. Each ekw entry is then appended with ?
		/// before the first and &amp; between the rest.
		/// </summary>
		private void BuildRequestUrl(string url, TextBuffer result) {
			result.k(url);
			result.k();
			if ((!this.skipQueryParams 
						&& (this.queryParams.Count > 0))) {
				for (int i = 0; (i < this.queryParams.Count); i = (i + 1)) {
					QueryParameter param = ((QueryParameter)(this.queryParams[i]));
					this.z(param.u(), param.A());
				}
			}
			int queryStart = result.Ix('?');
			if ((queryStart > -1)) {
				StringList pairs = new StringList();
				this.L(result.JA((queryStart + 1)), "&", pairs);
				result.i(0, queryStart);
				TextBuffer name = new TextBuffer();
				TextBuffer value = new TextBuffer();
				for (int i = 0; (i < pairs.k()); i = (i + 1)) {
					name.k(pairs.E(i));
					int separator = name.Ix('=');
					if (((separator < 0) 
								|| (separator >= (name.q() - 1)))) {
						value.v();
					}
					else if ((separator > 0)) {
						value.k(name.JA((separator + 1)));
						name.i(0, separator);
					}
					else {
						continue;
					}
					this.z(name.L(), value.L());
				}
			}
			for (int i = 0; (i < this.ekw.Count); i = (i + 1)) {
				QueryParameter param = ((QueryParameter)(this.ekw[i]));
				result.D((((i > 0) ? '&' : '?')));
				result.Ju(param.u());
				result.D('=');
				result.Ju(param.A());
			}
		}
		
		/// <summary>
		/// A negative length means the whole array. The OAuth value is applied only when the local
		/// authorization copy is empty.
		/// </summary>
		protected internal override void Kd(string url, int method, byte[] data, int length, bool readResponse) {
			if ((length < 0)) {
				length = data.Length;
			}
			if ((this.oauth.i() 
						&& (this.authorization.q() == 0))) {
				if (this.oauth.N()) {
					this.oauth.k(false);
				}
				base.VKm(this.oauth.t());
			}
			TextBuffer requestUrl = new TextBuffer();
			TextBuffer savedContentType = new TextBuffer();
			try {
				if (this.suppressContentType) {
					savedContentType.k(this.Zl());
					this.VKJ("");
				}
				this.BuildRequestUrl(url, requestUrl);
				this.xg(requestUrl.L());
				this.j(data, 0, length);
				this.x(method, readResponse);
			}
			finally {
				// The content type is restored only if one was saved; FO runs unless ekx marks an
				// upload in progress, and then FY and Zb reset per-request state.
				if ((savedContentType.q() > 0)) {
					this.VKJ(savedContentType.L());
				}
				if ((this.ekx == false)) {
					this.FO();
				}
				this.FY();
				this.Zb();
			}
		}
		
		/// <summary>
		/// Skips the reset while keepRequestState is true, so a retry in q(string, DriveResource)
		/// keeps its parameters.
		/// </summary>
		protected internal override void Zb() {
			if ((this.keepRequestState == false)) {
				this.suppressContentType = false;
				this.skipQueryParams = false;
				base.Zb();
			}
		}
		
		/// <summary>
		/// Turns an error reply into an exception whose message reads "Server Error [code]:
		/// message", or a fixed text when parsing fails. Texts containing unauthorized,
		/// invalid_grant or access_denied_insufficient_permissions throw 603, ones containing
		/// [trashed] throw 702, and all others throw 600.
		/// </summary>
		protected internal override void VKH(TextBuffer response) {
			TextBuffer message = new TextBuffer();
			base.x();
			try {
				base.X.x(response.L());
				base.X.mY();
				base.X.o("/json/code");
				message.C("Server Error [%s]", this.E());
				if ((this.A("/json/message") == true)) {
					message.s(": %s", this.E());
				}
			}
			catch (System.Exception) {
				message.k("Unable to parse the response error from the received data.");
			}
			if ((((message.Io("unauthorized") 
						|| message.Io("invalid_grant")) 
						|| message.Io("access_denied_insufficient_permissions")) == true)) {
				throw new As4Exception(603, message.L());
			}
			if ((message.Io("[trashed]") == true)) {
				throw new As4Exception(702, message.L());
			}
			throw new As4Exception(600, message.L());
		}
		
		/// <summary>
		/// Forwards to the owner when it implements IDriveEvents; otherwise the call does nothing.
		/// </summary>
		public override void UR(int index, int count, bool[] flags) {
			if ((this.eventSink != null)) {
				this.eventSink.UR(index, count, flags);
			}
		}
		
		/// <summary>
		/// Forwards each parsed metadata item to the event sink, if there is one.
		/// </summary>
		public void l(string key, string value, int valueType, string parentId, string scope, string template) {
			if ((this.eventSink != null)) {
				this.eventSink.l(key, value, valueType, parentId, scope, template);
			}
		}
		
		/// <summary>
		/// Forwards each parsed resource to the event sink, if there is one.
		/// </summary>
		public void V(string id, string name, string description, int type, string sha1, string created, long size, string modified, string etag, string owner, bool trashed, string version) {
			if ((this.eventSink != null)) {
				this.eventSink.V(id, name, description, type, sha1, created, size, modified, etag, owner, trashed, version);
			}
		}
	}
}
