/*
 * Wraps the Drive v3 REST API: each public operation checks its arguments, queues query parameters
 * and an optional JSON body, sends one or more requests through the inherited request machinery,
 * and parses the JSON reply into the shared collections (files, searchFiles, changes, permissions,
 * sharedDrives) or the about object, raising one listener notification per parsed item. The list
 * methods read a paging token field before each request and overwrite it from the reply's
 * nextPageToken, so calling them repeatedly walks the pages. Uploads are metadata-only, multipart
 * or resumable, with the resumable offset kept in ekp and recovered from 308 replies. The
 * SendMediaRequest override attaches the OAuth payload and builds the URL through BuildUrl and
 * MergeQueryParameters. GetParameterValue exposes the settings by name and passes unknown names to
 * the OAuth object and then to the base class.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// Handles Google Drive operations.
	/// </summary>
	internal class DriveResourceService : DriveServiceBase, IDriveListener, IApiSession, IDriveConfigurable
	{
		/// <summary>
		/// listResourcesMode (0 to 2), listResourcesScope (0 to 3) and the max* counts are
		/// range-checked by their setters; -1 in a max* field is the value for which the list
		/// methods pass false as the pageSize condition.
		/// </summary>
		private bool includeFolderProperties; private bool includeItemsFromAllDrives; private int listResourcesMode; private int listResourcesScope; private int maxPermissionResults; private int maxResults;
        /// <summary>
        /// GetAboutInfo fills this object field by field from the about endpoint, and
        /// GetAboutResource hands out this same object.
        /// </summary>
        private AboutResource about = new AboutResource();
        /// <summary>
        /// The list methods replace or extend the result collections; queryFilters instead keeps
        /// the filters from AddQueryFilter, which MergeQueryParameters adds to every URL BuildUrl
        /// builds until ResetDefaults clears them.
        /// </summary>
        private AssertionList changes = new AssertionList(); private AssertionList searchFiles = new AssertionList(); private AssertionList permissions = new AssertionList(); private AssertionList queryFilters = new AssertionList();
        /// <summary>
        /// ListFiles, LoadResourcesById and ListRevisions all fill files, so revision results
        /// replace file results; payload holds only a value given through SetPayload, which
        /// SendMediaRequest checks before using the OAuth value.
        /// </summary>
        private AssertionList files = new AssertionList(); private AssertionList sharedDrives = new AssertionList(); private int maxRevisionResults; private int maxSharedDriveResults; private TextBuffer payload = new TextBuffer();
        /// <summary>
        /// The setters keep pageToken and nextPageToken from both staying non-empty, and
        /// ListChanges reads both; startPageToken is the paging token of the ListFilesInFolders
        /// results, not of changes.
        /// </summary>
        private TextBuffer pageToken = new TextBuffer(); private TextBuffer startPageToken = new TextBuffer(); private TextBuffer docsExportFormat = new TextBuffer(); private TextBuffer drawingsExportFormat = new TextBuffer();
        /// <summary>
        /// The four *ExportFormat settings hold the extensions GetExportMimeType checks against its
        /// lists of known formats, raising 202 for an unknown one.
        /// </summary>
        private TextBuffer sheetsExportFormat = new TextBuffer(); private TextBuffer slidesExportFormat = new TextBuffer(); private TextBuffer nextPageToken = new TextBuffer(); private TextBuffer permissionsPageToken = new TextBuffer();
        /// <summary>
        /// Uploads read from mediaContent, and SendRequest and DownloadMedia pass it to L after
        /// their request; resumeUrl is the session address CreateUploadSession takes from the
        /// Location header.
        /// </summary>
        private ByteBuffer mediaContent = new ByteBuffer(); private TextBuffer searchPageToken = new TextBuffer(); private TextBuffer revisionsPageToken = new TextBuffer(); private TextBuffer resumeUrl = new TextBuffer();
        /// <summary>
        /// searchIncomplete reflects incompleteSearch from the last ListResources reply;
        /// ListResources needs driveId only when listResourcesScope is 2; requestedFields is the
        /// marker "default", "*" or a caller's list (see SetFields).
        /// </summary>
        private bool searchIncomplete; private TextBuffer driveId = new TextBuffer(); private TextBuffer drivesPageToken = new TextBuffer(); private TextBuffer requestedFields = new TextBuffer(); private TextBuffer clientCreatedTime = new TextBuffer();
        /// <summary>
        /// When clientCreatedTime or clientModifiedTime is set, create and update bodies use it
        /// instead of times copied from an existing FileResource; a set revisionId sends file
        /// requests to /revisions/{revisionId}; updateResourceFields limits which fields an update
        /// writes.
        /// </summary>
        private TextBuffer clientModifiedTime = new TextBuffer(); private TextBuffer revisionId = new TextBuffer(); private TextBuffer updateResourceFields = new TextBuffer(); private bool transferOwnership; private TextBuffer fileFields = new TextBuffer();
        /// <summary>
        /// useMultipartUpload matters only for zero-size updates with no revision; listener is the
        /// Environment object when it implements IDriveListener and null otherwise; absoluteUrl
        /// makes BuildUrl take the path as a full address instead of prefixing hostName.
        /// </summary>
        private bool useMultipartUpload; private IDriveListener listener = null; private OAuthAuthenticator oauth; private bool absoluteUrl; private TextBuffer hostName = new TextBuffer();
        /// <summary>
        /// While keepRequestState is true the ResetRequest override does nothing; ExportResource
        /// relies on this to carry its parameters across two requests.
        /// </summary>
        private bool useDomainAdminAccess; private bool keepRequestState;
        
        /// <summary>
        /// Initializes a new <see cref="DriveResourceService" /> object.
        /// </summary>
        public DriveResourceService(object Environment, object Host) : base(Environment, Host)
        {
            // Create the OAuth object.

            if (Environment is IDriveListener)
            {
                // Notifications reach the host environment only when it implements IDriveListener;
                // otherwise every Notify method returns without doing anything.
                listener = (IDriveListener)Environment;
            }

            // The authenticator must exist before ResetDefaults runs, because ResetDefaults calls
            // it again when base.p is true.
            oauth = new OAuthAuthenticator(null, Host, this);
            // The authorization endpoint, the token endpoint and the full Drive scope are passed
            // to h as literal strings.
            oauth.h("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
            oauth.D().F(1);
            this.ResetDefaults();
        }
        /// <summary>
        /// Resets this object to its default state.
        /// </summary>
        private void ResetDefaults()
        {
            // Clearing absoluteUrl means that after a reset partway through a resumable upload,
            // BuildUrl prefixes hostName again.
            absoluteUrl = false;
            this.includeFolderProperties = false;
            // Defaults to true, so ListChanges and ListResources send includeItemsFromAllDrives
            // unless a caller turns it off.
            this.includeItemsFromAllDrives = true;
            this.listResourcesMode = 0;
            this.listResourcesScope = 0;
            this.maxPermissionResults = -1;
            this.maxResults = -1;
            this.maxRevisionResults = -1;
            this.maxSharedDriveResults = -1;
            this.searchIncomplete = false;
            this.keepRequestState = false;
            this.transferOwnership = false;
            this.useDomainAdminAccess = false;
            this.VKJ("application/json");
            this.about.h();
            this.changes.Clear();
            this.searchFiles.Clear();
            this.pageToken.v();
            this.startPageToken.v();
            // Default export extensions. GetExportMimeType maps each to its MIME type, for example
            // docx to the wordprocessingml document type.
            this.docsExportFormat.k("docx");
            this.drawingsExportFormat.k("png");
            this.sheetsExportFormat.k("xlsx");
            this.slidesExportFormat.k("pptx");
            this.hostName.k("https://www.googleapis.com");
            this.nextPageToken.v();
            this.permissions.Clear();
            this.permissionsPageToken.v();
            this.queryFilters.Clear();
            this.files.Clear();
            this.mediaContent.G();
            this.searchPageToken.v();
            // The "default" marker makes SetFields send each method's own field list rather than a
            // caller-supplied one.
            this.requestedFields.k("default");
            this.resumeUrl.v();
            this.driveId.v();
            this.sharedDrives.Clear();
            this.drivesPageToken.v();
            this.clientCreatedTime.v();
            this.clientModifiedTime.v();
            this.revisionsPageToken.v();
            this.revisionId.v();
            this.payload.v();
            this.updateResourceFields.v();
            // The field list for ListResources. It names nextPageToken and incompleteSearch
            // because ListResources reads both from the reply.
            this.fileFields.k("files(copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink),nextPageToken,incompleteSearch");
            this.useMultipartUpload = false;
            // When base.p is set, the endpoints and scope are applied again, repeating the
            // constructor's OAuth setup after a state reset.
            if (base.p)
            {
                this.oauth.h("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
                this.oauth.D().F(1);
            }
        }
        /// <summary>
        /// The storage and usage quota for the authenticated user.
        /// </summary>
		public AboutResource GetAboutResource()
		{
			return this.about;
		}
		/// <summary>
		/// The value is kept locally as well as in the base class; GetPayload returns the local
		/// copy, and SendMediaRequest checks it to decide whether to install the OAuth value.
		/// </summary>
		public override void SetPayload(string Value)
		{
			this.payload.k(Value);
			base.SetPayload(Value);
		}
		public override string GetPayload()
		{
			string result;
			// Only the local copy is returned, so GetPayload does not report a value installed
			// through base.SetPayload by RequestConsent or SendMediaRequest.
			result = this.payload.L();
			return result;
		}
		/// <summary>
		/// The next change token to use in the ListChanges method.
		/// </summary>
		public string GetPageToken()
		{
			string result;
			result = this.pageToken.L();
			return result;
		}
		/// <summary>
		/// The next change token to use in the ListChanges method.
		/// </summary>
		public void SetPageToken(string Value)
		{
			// When EmptyArrays.A is positive for both the new page token and the current next page
			// token, the next token is cleared, so ListChanges, which prefers pageToken, acts on
			// one token; SetNextPageToken does the mirror image.
			if (((EmptyArrays)this).A(Value) > 0 && ((EmptyArrays)this).A(this.GetNextPageToken()) > 0)
			{
				this.SetNextPageToken("");
			}
			this.pageToken.k(Value);
		}
		public string GetStartPageToken()
		{
			string result;
			result = this.startPageToken.L();
			return result;
		}
		public void SetStartPageToken(string Value)
		{
			this.startPageToken.k(Value);
		}
		/// <summary>
		/// The collection of changes that is returned by the ListChanges method.
		/// </summary>
		public AssertionList GetChanges()
		{
			AssertionList result;
			result = this.changes;
			return result;
		}
		public AssertionList GetSearchFiles()
		{
			AssertionList result;
			result = this.searchFiles;
			return result;
		}
		/// <summary>
		/// Determines which type of resources is returned by the ListResources method.
		/// </summary>
		public int GetListResourcesMode()
		{
			int result;
			result = this.listResourcesMode;
			return result;
		}
		/// <summary>
		/// Determines which type of resources is returned by the ListResources method.
		/// </summary>
		public void SetListResourcesMode(int Value)
		{
			// Mode 0 adds no filter; in ListResources, 1 adds a q clause that excludes folders and
			// 2 adds one that selects only folders.
			if (Value < 0 || Value > 2)
			{
				throw new As4Exception(202, "ListResourcesMode must be set to 0, 1, or 2.");
			}
			this.listResourcesMode = Value;
		}
		/// <summary>
		/// Determines what scope of resources will be returned by the ListResources method.
		/// </summary>
		public int GetListResourcesScope()
		{
			int result;
			result = this.listResourcesScope;
			return result;
		}
		/// <summary>
		/// Determines what scope of resources will be returned by the ListResources method.
		/// </summary>
		public void SetListResourcesScope(int Value)
		{
			// The four values are those GetCorpora spells as user (0), domain (1), drive (2) and
			// allDrives (3); in ListResources, scope 2 also needs SharedDriveId.
			if (Value < 0 || Value > 3)
			{
				throw new As4Exception(202, "ListResourcesScope must be set to 0, 1, 2, or 3.");
			}
			this.listResourcesScope = Value;
		}
		/// <summary>
		/// The maximum number of permissions that will be returned.<para>Valid values are -1 or 1-100 (inclusive).</para></summary>
		public int GetMaxPermissionResults()
		{
			int result;
			result = this.maxPermissionResults;
			return result;
		}
		/// <summary>
		/// The maximum number of permissions that will be returned.<para>Valid values are -1 or 1-100 (inclusive).</para></summary>
		public void SetMaxPermissionResults(int Value)
		{
			// The test accepts -1 and 1 to 100: 0 and -5 fail the first clause and 101 fails the
			// second, each raising 202.
			if ((Value != -1 && Value < 1) || Value > 100)
			{
				throw new As4Exception(202, "Valid values for MaxPermissionResults are -1 or 1-100 (inclusive).");
			}
			this.maxPermissionResults = Value;
		}
		/// <summary>
		/// The maximum number of resources that will be returned.<para>Valid values are -1 or 1-1000 (inclusive).</para></summary>
		public int GetMaxResults()
		{
			int result;
			result = this.maxResults;
			return result;
		}
		/// <summary>
		/// The maximum number of resources that will be returned.<para>Valid values are -1 or 1-1000 (inclusive).</para></summary>
		public void SetMaxResults(int Value)
		{
			// Same test as SetMaxPermissionResults but with an upper bound of 1000.
			if ((Value != -1 && Value < 1) || Value > 1000)
			{
				throw new As4Exception(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			this.maxResults = Value;
		}
		/// <summary>
		/// The page token to include in the next ListRevisions request.
		/// </summary>
		public void SetRevisionsPageToken(string Value)
		{
			this.revisionsPageToken.k(Value);
		}
		/// <summary>
		/// The maximum number of shared drives that will be returned.<para>Valid values are -1 or 1-100 (inclusive).</para></summary>
		public int GetMaxSharedDriveResults()
		{
			int result;
			result = this.maxSharedDriveResults;
			return result;
		}
		/// <summary>
		/// The maximum number of shared drives that will be returned.<para>Valid values are -1 or 1-100 (inclusive).</para></summary>
		public void SetMaxSharedDriveResults(int Value)
		{
			if ((Value != -1 && Value < 1) || Value > 100)
			{
				throw new As4Exception(202, "Valid values for MaxSharedDriveResults are -1 or 1-100 (inclusive).");
			}
			this.maxSharedDriveResults = Value;
		}
		/// <summary>
		/// The new page token that was returned by the ListChanges method.
		/// </summary>
		public string GetNextPageToken()
		{
			string result;
			result = this.nextPageToken.L();
			return result;
		}
		/// <summary>
		/// The new page token that was returned by the ListChanges method.
		/// </summary>
		public void SetNextPageToken(string Value)
		{
			// Mirror of SetPageToken. Storing a non-empty next token clears a non-empty page
			// token, which is how ListChanges stops paging once the reply carries
			// newStartPageToken.
			if (((EmptyArrays)this).A(Value) > 0 && ((EmptyArrays)this).A(this.GetPageToken()) > 0)
			{
				this.SetPageToken("");
			}
			this.nextPageToken.k(Value);
		}
		/// <summary>
		/// The page token that was returned by the ListPermissions method.
		/// </summary>
		public string GetPermissionsPageToken()
		{
			string result;
			result = this.permissionsPageToken.L();
			return result;
		}
		/// <summary>
		/// The page token that was returned by the ListPermissions method.
		/// </summary>
		public void SetPermissionsPageToken(string Value)
		{
			this.permissionsPageToken.k(Value);
		}
		/// <summary>
		/// The collection of permissions that is returned for a resource.
		/// </summary>
		public AssertionList GetPermissions()
		{
			AssertionList result;
			result = this.permissions;
			return result;
		}
		public AssertionList GetQueryFilters()
		{
			AssertionList result;
			result = this.queryFilters;
			return result;
		}
		/// <summary>
		/// The Range setting in GetParameterValue uses the same ekn value; DownloadMedia adds a
		/// Range header when ekn.q() is above zero.
		/// </summary>
		public override string GetRange()
		{
			string result;
			result = this.ekn.L();
			return result;
		}
		public override void SetRange(string Value)
		{
			this.ekn.k(Value);
		}
		public byte[] GetMediaContent()
		{
			byte[] result;
			result = this.mediaContent.u();
			return result;
		}
		public void SetMediaContent(byte[] Value)
		{
			this.mediaContent.i(Value);
		}
		public string GetSearchPageToken()
		{
			string result;
			result = this.searchPageToken.L();
			return result;
		}
		public void SetSearchPageToken(string Value)
		{
			this.searchPageToken.k(Value);
		}
		/// <summary>
		/// The collection of resources that is returned by the list methods.
		/// </summary>
		public AssertionList GetFiles()
		{
			AssertionList result;
			result = this.files;
			return result;
		}
		/// <summary>
		/// The resumable upload session link.
		/// </summary>
		public string GetResumeUrl()
		{
			string result;
			result = this.resumeUrl.L();
			return result;
		}
		/// <summary>
		/// The resumable upload session link.
		/// </summary>
		public void SetResumeUrl(string Value)
		{
			this.resumeUrl.k(Value);
		}
		public string GetDriveId()
		{
			string result;
			result = this.driveId.L();
			return result;
		}
		public void SetDriveId(string Value)
		{
			this.driveId.k(Value);
		}
		public string GetDrivesPageToken()
		{
			string result;
			result = this.drivesPageToken.L();
			return result;
		}
		public void SetDrivesPageToken(string Value)
		{
			this.drivesPageToken.k(Value);
		}
		/// <summary>
		/// The collection of shared drives that is returned by the ListSharedDrives method.
		/// </summary>
		public AssertionList GetSharedDrives()
		{
			AssertionList result;
			result = this.sharedDrives;
			return result;
		}
		/// <summary>
		/// The OAuth settings that are used for authentication.
		/// </summary>
		public OAuthSettings GetServiceConfig() {
			OAuthSettings result;
			// This is the same oauth.D() object on which the constructor and ResetDefaults call
			// F(1).
			result = this.oauth.D();
			return result;
		}
		public override void ResetState()
		{
			// The base state is reset first, then every local default, including the OAuth setup
			// in ResetDefaults.
			base.ResetState();
			this.ResetDefaults();
		}
		/// <summary>
		/// Gets or sets the specified value.
		/// </summary>
		/// <returns>The value requested. An empty string will be returned if no value is found.</returns>
		protected internal override string GetParameterValue(ConfigReader2 Tag)
		{
			// Each branch matches Tag by name. When Tag.q() is true the branch returns the current
			// value; otherwise it passes Tag.k(), Tag.W() or Tag.E() to the field or its setter,
			// and the method ends by returning an empty string. Names not matched here go to the
			// OAuth object and then to the base class.
			int i;
			TextBuffer text;
			if (Tag.k("ClientCreatedTime"))
			{
				if (Tag.q())
				{
					return this.clientCreatedTime.L();
				}
				this.clientCreatedTime.k(Tag.k());
			}
			else if (Tag.k("ClientModifiedTime"))
			{
				if (Tag.q())
				{
					return this.clientModifiedTime.L();
				}
				this.clientModifiedTime.k(Tag.k());
			}
			else if (Tag.k("DocsExportFormat"))
			{
				if (Tag.q())
				{
					return this.docsExportFormat.L();
				}
				this.docsExportFormat.k(Tag.k());
			}
			else if (Tag.k("DrawingsExportFormat"))
			{
				if (Tag.q())
				{
					return this.drawingsExportFormat.L();
				}
				this.drawingsExportFormat.k(Tag.k());
			}
			else if (Tag.k("HostName") || Tag.k("URL"))
			{
				if (Tag.q())
				{
					return this.hostName.L();
				}
				this.hostName.k(Tag.k());
			}
			else if (Tag.k("IconLink") && Tag.q())
			{
				// IconLink, NormalizedFileName and ResourceKey answer only the Tag.q() case and
				// index files by Tag.o(). An index outside 0 to files.Count-1 raises 605. When
				// Tag.q() is false, these names fall through to the OAuth and base lookups.
				i = Tag.o();
				if (i < 0 || i >= this.files.Count)
				{
					throw new As4Exception(605, "Invalid index.");
				}
				return ((FileResource)this.files[i]).VTy();
			}
			else if (Tag.k("IncludeFolderProperties"))
			{
				if (Tag.q())
				{
					return (this.includeFolderProperties ? "True" : "False");
				}
				this.includeFolderProperties = Tag.W();
			}
			else if (Tag.k("IncludeItemsFromAllDrives"))
			{
				if (Tag.q())
				{
					return (this.includeItemsFromAllDrives ? "True" : "False");
				}
				this.includeItemsFromAllDrives = Tag.W();
			}
			else if (Tag.k("ListResourcesMode"))
			{
				if (Tag.q())
				{
					return this.GetListResourcesMode().ToString();
				}
				// Integer settings go through the public setters, so the same range checks and 202
				// errors apply here.
				this.SetListResourcesMode(Tag.E());
			}
			else if (Tag.k("ListResourcesScope"))
			{
				if (Tag.q())
				{
					return this.GetListResourcesScope().ToString();
				}
				this.SetListResourcesScope(Tag.E());
			}
			else if (Tag.k("MaxPermissionResults"))
			{
				if (Tag.q())
				{
					return this.GetMaxPermissionResults().ToString();
				}
				this.SetMaxPermissionResults(Tag.E());
			}
			else if (Tag.k("MaxResults"))
			{
				if (Tag.q())
				{
					return this.GetMaxResults().ToString();
				}
				this.SetMaxResults(Tag.E());
			}
			else if (Tag.k("MaxSharedDriveResults"))
			{
				if (Tag.q())
				{
					return this.GetMaxSharedDriveResults().ToString();
				}
				this.SetMaxSharedDriveResults(Tag.E());
			}
			else if (Tag.k("NormalizedFileName") && Tag.q())
			{
				i = Tag.o();
				if (i < 0 || i >= this.files.Count)
				{
					throw new As4Exception(605, "Invalid index.");
				}
				text = new TextBuffer();
				// GetNormalizedFileName builds the name, adding the export suffix for native
				// document types.
				this.GetNormalizedFileName((FileResource)this.files[i], text);
				return text.L();
			}
			else if (Tag.k("ResourceKey") && Tag.q())
			{
				i = Tag.o();
				if (i < 0 || i >= this.files.Count)
				{
					throw new As4Exception(605, "Invalid index.");
				}
				return ((FileResource)this.files[i]).VTS();
			}
			else if (Tag.k("SearchIncomplete") && Tag.q())
			{
				// Read-only. bool.ToString() yields "True" or "False", the same spelling the other
				// flags return.
				return this.searchIncomplete.ToString();
			}
			else if (Tag.k("SharedDriveId"))
			{
				if (Tag.q())
				{
					return this.GetDriveId();
				}
				this.SetDriveId(Tag.k());
			}
			else if (Tag.k("SheetsExportFormat"))
			{
				if (Tag.q())
				{
					return this.sheetsExportFormat.L();
				}
				this.sheetsExportFormat.k(Tag.k());
			}
			else if (Tag.k("SlidesExportFormat"))
			{
				if (Tag.q())
				{
					return this.slidesExportFormat.L();
				}
				this.slidesExportFormat.k(Tag.k());
			}
			else if (Tag.k("TransferOwnership"))
			{
				if (Tag.q())
				{
					return (this.transferOwnership ? "True" : "False");
				}
				this.transferOwnership = Tag.W();
			}
			else if (Tag.k("UseDomainAdminAccess"))
			{
				if (Tag.q())
				{
					return (this.useDomainAdminAccess ? "True" : "False");
				}
				this.useDomainAdminAccess = Tag.W();
			}
			else if (Tag.k("IncludeAllFields"))
			{
				if (Tag.q())
				{
					// IncludeAllFields reads as true only while requestedFields passes the z("*")
					// test.
					return (this.requestedFields.z("*") ? "True" : "False");
				}
				// Setting it to false restores the "default" marker, which also throws away any
				// list set through RequestedFields.
				if (Tag.W())
				{
					this.requestedFields.k("*");
				}
				else
				{
					this.requestedFields.k("default");
				}
			}
			else if (Tag.k("RequestedFields"))
			{
				if (Tag.q())
				{
					return this.requestedFields.L();
				}
				this.requestedFields.k(Tag.k());
			}
			else if (Tag.k("RevisionId"))
			{
				if (Tag.q())
				{
					return this.revisionId.L();
				}
				this.revisionId.k(Tag.k());
			}
			else if (Tag.k("UpdateResourceFields"))
			{
				if (Tag.q())
				{
					return this.updateResourceFields.L();
				}
				this.updateResourceFields.k(Tag.k());
			}
			else if (this.oauth != null && this.oauth.B(Tag))
			{
				// This test comes after every Drive-specific name, so the OAuth object resolves a
				// name only when none of the names above matched.
				return this.oauth.F(Tag);
			}
			else if (Tag.k("LogLevel"))
			{
				if (Tag.q())
				{
					return base.GetParameterValue(Tag);
				}
				// A new LogLevel goes to the OAuth object as well before the base class handles
				// it.
				this.oauth.F(Tag);
				return base.GetParameterValue(Tag);
			}
			else if (Tag.k("Range"))
			{
				if (Tag.q())
				{
					return this.ekn.L();
				}
				this.ekn.k(Tag.k());
			}
			else
			{
				// Every other name, including unknown ones, is left to the base class.
				return base.GetParameterValue(Tag);
			}
			return "";
		}
		/// <summary>
		/// Adds parents only: UpdateParents gets an empty RemoveParents and this comma list, and it
		/// sends nothing when both lists come out empty.
		/// </summary>
		public void SetResourceField(string Id, string ParentIds)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			this.UpdateParents(Id, "", ParentIds);
		}
		public void AddQueryFilter(string Name, string Value)
		{
			// Filters go into queryFilters rather than the current request parameters, so
			// MergeQueryParameters applies them to every later URL, ANDing a "q" filter with any
			// other q.
			this.OT(this.queryFilters, Name, Value, false);
		}
		/// <summary>
		/// Creates a permission on a shared drive for the specified member.
		/// </summary>
		/// <returns>The Id of the new permission.</returns>
		public string CreateDrivePermission(string SharedDriveId, int Role, int GranteeType, string Email)
		{
			string result;
			this.XX(SharedDriveId, "Must specify a shared drive Id when calling this method.", true);
			this.hn(Email, "Must specify an email when calling this method.");
			// 3 is rejected because ParseRole and GetRoleText use it for owner. The accepted
			// values are reader 0, commenter 1, writer 2, fileOrganizer 4 and organizer 5.
			if (Role < 0 || Role > 5 || Role == 3)
			{
				throw new As4Exception(202, "Invalid role, must be 0, 1, 2, 4, or 5.");
			}
			// GetPermissionTypeText spells 0 and 1 as user and group, the two types for which
			// ApplyPermission writes an emailAddress.
			if (GranteeType < 0 || GranteeType > 1)
			{
				throw new As4Exception(202, "Invalid permission type, must be 0 or 1.");
			}
			PermissionResource xTmpPermission = new PermissionResource();
			xTmpPermission.u(Role);
			xTmpPermission.B(GranteeType);
			xTmpPermission.F(Email);
			// CreateDrivePermission, UpdatePermissionRole and DeletePermission call A with 1, 2
			// and 3 before ApplyPermission, whose branches test o() for these three values.
			xTmpPermission.A(1);
			this.ApplyPermission(SharedDriveId, xTmpPermission);
			// The new permission's id is taken from /json/id of the reply to the request that
			// ApplyPermission sent.
			this.M("/json/id");
			result = this.E();
			return result;
		}
		/// <summary>
		/// Requests user consent again when authorizing.
		/// </summary>
		public void RequestConsent()
		{
			// The prompt=consent pair is added only when oauth.D().Y() holds and
			// oauth.Nm("prompt") is empty, so repeated calls never add a second prompt.
			if (this.oauth.D().Y() && this.oauth.Nm("prompt").Length == 0)
			{
				this.oauth.Y().Add(new KeyValuePair2("prompt", "consent"));
			}
			this.oauth.k(true);
			// Calling base.SetPayload directly leaves the local payload field unchanged, so
			// SendMediaRequest's check on that field is not affected.
			base.SetPayload(this.oauth.t());
		}
		/// <summary>
		/// Copies a file and assigns a name to the new copy.
		/// </summary>
		/// <returns>A new file Id that was assigned by the method.</returns>
		public string CopyResource(string SourceResourceId, string TargetResourceName, string ParentIds)
		{
			string result;
			this.XX(SourceResourceId, "Must specify a resource Id when calling this method.", true);
			this.hn(TargetResourceName, "Must specify a new name when calling this method.");
			TextBuffer xUrl = new TextBuffer();
			StringList xFileFields = new StringList();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			// The URL becomes /drive/v3/files/{SourceResourceId}/copy.
			xUrl.Ju(SourceResourceId);
			xUrl.B("/copy");
			// The comma-separated ParentIds fill xFileFields, which is written as the parents
			// array; a set clientModifiedTime becomes the copy's modifiedTime.
			this.L(ParentIds, ",", xFileFields);
			this.z("supportsAllDrives", "true");
			base.j();
			this.esd.mB();
			base.W("name", TargetResourceName);
			this.UZ("parents", xFileFields, 2);
			this.pT("modifiedTime", this.clientModifiedTime.L(), 2);
			this.esd.mq();
			// The body text from esd.G() is sent with method code 2, and the new copy's id is then
			// read from /json/id.
			this.v(xUrl.L(), 2, this.esd.G());
			this.M("/json/id");
			result = this.E();
			return result;
		}
		/// <summary>
		/// Creates a new folder.
		/// </summary>
		public string CreateFolder(string Name, string FolderWhereCreated)
		{
			string result;
			this.hn(Name, "Must specify a name when calling this method.");
			StringList xParentFields = new StringList();
			this.L(FolderWhereCreated, ",", xParentFields);
			this.z("supportsAllDrives", "true");
			base.j();
			this.esd.mB();
			base.W("kind", "drive#file");
			base.W("name", Name);
			base.W("mimeType", "application/vnd.google-apps.folder");
			this.UZ("parents", xParentFields, 2);
			this.pT("createdTime", this.clientCreatedTime.L(), 2);
			this.pT("modifiedTime", this.clientModifiedTime.L(), 2);
			// With includeFolderProperties set and at least one resource loaded, description and
			// starred are copied from files[0], and so are its created and modified times unless
			// the matching client time is set. For example, a set clientCreatedTime makes this
			// createdTime call pass "" instead of the folder item's time.
			if (this.includeFolderProperties && this.files.Count > 0)
			{
				FileResource xFolderItem = (FileResource)this.files[0];
				this.pT("createdTime", this.clientCreatedTime.q() > 0 ? "" : xFolderItem.VTp(), 2);
				this.pT("description", xFolderItem.VTn(), 2);
				this.pT("modifiedTime", this.clientModifiedTime.q() > 0 ? "" : xFolderItem.VTR(), 2);
				this.pT("starred", xFolderItem.VTa() ? "true" : "", 4);
			}
			this.esd.mq();
			this.v("/drive/v3/files", 2, this.esd.G());
			this.M("/json/id");
			result = this.E();
			return result;
		}
		/// <summary>
		/// Creates a new shared drive.
		/// </summary>
		/// <returns>The shared drive Id of the new shared drive.</returns>
		public string CreateSharedDrive(string Name, string RequestId)
		{
			string result;
			this.hn(Name, "Must specify a name when calling this method.");
			// RequestId is required and is sent as the requestId query parameter; this method
			// never generates one.
			this.hn(RequestId, "Must specify a non-empty request Id when calling this method.");
			this.z("requestId", RequestId);
			base.j();
			this.esd.mB();
			base.W("kind", "drive#drive");
			base.W("name", Name);
			this.esd.mq();
			this.v("/drive/v3/drives", 2, this.esd.G());
			this.M("/json/id");
			result = this.E();
			return result;
		}
		/// <summary>
		/// Deletes a resource.
		/// </summary>
		public void DeleteResource(string Id)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(Id);
			this.z("supportsAllDrives", "true");
			// With revisionId set, the URL becomes /files/{Id}/revisions/{revisionId}, so the
			// request targets that one revision.
			if (this.revisionId.q() > 0)
			{
				xUrl.B("/revisions/");
				xUrl.Ju(this.revisionId.L());
			}
			this.v(xUrl.L(), 6, "");
		}
		/// <summary>
		/// Deletes a shared drive.
		/// </summary>
		public void DeleteSharedDrive(string SharedDriveId)
		{
			this.XX(SharedDriveId, "Must specify a shared drive Id when calling this method.", true);
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/drives");
			xUrl.D('/');
			xUrl.Ju(SharedDriveId);
			this.v(xUrl.L(), 6, "");
		}
		/// <summary>
		/// Downloads the content of a resource, exporting Google documents to the specified or configured format.
		/// </summary>
		public void DownloadResource(string Id, string ExportMimeType)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			FileResource xFile = new FileResource();
			// Only mimeType and size are fetched first. The folder check compares VTH() with 1,
			// the value ParseFile passes to sV for the folder MIME type.
			this.RequestResource(Id, "mimeType,size", xFile);
			if (xFile.VTH() == 1)
			{
				throw new As4Exception(607, "The specified resource is a folder and cannot be downloaded.");
			}
			TextBuffer xExportMimeType = new TextBuffer();
			TextBuffer xRequestMimeType = new TextBuffer();
			xExportMimeType.k(ExportMimeType);
			// An explicit ExportMimeType skips GetExportMimeType, so xRequestMimeType stays empty
			// and the suffix block below is skipped. Otherwise the resource's own MIME type is
			// mapped through the export settings.
			if (xExportMimeType.q() == 0)
			{
				xExportMimeType.k(xFile.VTe());
				this.GetExportMimeType(xExportMimeType, xRequestMimeType);
			}
			// A non-empty export type sends the document through ExportResource. When
			// xExportMimeType.q() is zero, as after GetExportMimeType's final else branch,
			// DownloadMedia fetches the raw bytes using the size VTm() from the first request.
			if (xExportMimeType.q() > 0)
			{
				// This block runs only when I.A() is positive and a suffix was produced. It uses
				// the same comparison pattern as GetNormalizedFileName to decide whether I.t
				// receives the suffix before VKX(I).
				if (this.I.A() > 0 && xRequestMimeType.q() > 0)
				{
					TextBuffer new_value = new TextBuffer();
					TextBuffer xLeft = new TextBuffer();
					new_value.k(this.I.i());
					xLeft.IE(xRequestMimeType);
					new_value.i();
					xLeft.i();
					if (new_value.IA(xLeft.L()) == false)
					{
						this.I.t(xRequestMimeType.L());
						this.VKX(this.I);
					}
				}
				this.ExportResource(Id, xExportMimeType.L());
			}
			else
			{
				this.DownloadMedia(Id, xFile.VTm());
			}
		}
		/// <summary>
		/// Empties the trash for the authenticated user.
		/// </summary>
		public void EmptyTrash()
		{
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			// Path /drive/v3/files/trash, sent with method code 6 and no body.
			xUrl.B("/trash");
			this.v(xUrl.L(), 6, "");
		}
		/// <summary>
		/// Gets the Drive metadata for the authenticated user.
		/// </summary>
		public void GetAboutInfo()
		{
			// SetFields sends this list only while requestedFields is "default".
			this.SetFields("canCreateDrives,storageQuota(usageInDrive,limit,usage,usageInDriveTrash),user(emailAddress,displayName,permissionId)");
			this.v("/drive/v3/about", 1, "");
			// about.h() runs after the request and before parsing; each JSON field that is present
			// is then copied in, and absent ones are skipped.
			this.about.h();
			if (base.A("/json/canCreateDrives"))
			{
				this.about.j(base.Y());
			}
			if (base.A("/json/storageQuota/usageInDrive"))
			{
				this.about.s(this.NN());
			}
			if (base.A("/json/user/emailAddress"))
			{
				this.about.M(this.E());
			}
			if (base.A("/json/user/displayName"))
			{
				this.about.i(this.E());
			}
			if (base.A("/json/user/permissionId"))
			{
				this.about.Y(this.E());
			}
			if (base.A("/json/storageQuota/limit"))
			{
				this.about.B(this.NN());
			}
			if (base.A("/json/storageQuota/usage"))
			{
				this.about.D(this.NN());
			}
			if (base.A("/json/storageQuota/usageInDriveTrash"))
			{
				this.about.v(this.NN());
			}
		}
		/// <summary>
		/// Gets the current start page token that the ListChanges method requires.
		/// </summary>
		public void FetchStartPageToken()
		{
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/changes");
			xUrl.B("/startPageToken");
			this.z("supportsAllDrives", "true");
			this.hB("driveId", this.driveId.L());
			this.v(xUrl.L(), 1, "");
			this.M("/json/startPageToken");
			// Storing the token through SetNextPageToken clears a non-empty pageToken, so
			// ListChanges then starts from this token.
			this.SetNextPageToken(this.E());
		}
		/// <summary>
		/// Gets the metadata for a specified permission Id.
		/// </summary>
		public void UpdatePermission(string Id, string PermissionId)
		{
			this.XX(Id, "Must specify a file, folder, or shared drive Id when calling this method.", true);
			this.XX(PermissionId, "Must specify a permission Id when calling this method.", true);
			TextBuffer xUrl = new TextBuffer();
			PermissionResource xPermission = new PermissionResource();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(Id);
			xUrl.B("/permissions/");
			xUrl.Ju(PermissionId);
			this.z("supportsAllDrives", "true");
			// The reply goes through method code 1 into one PermissionResource, which replaces the
			// whole permissions collection; the emptied permissionsPageToken makes the next
			// ListPermissions start at the first page.
			this.SetFields("allowFileDiscovery,domain,emailAddress,id,role,type");
			this.B(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.v(xUrl.L(), 1, "");
			this.ParsePermission("/json", xPermission);
			this.permissions.Clear();
			this.SetPermissionsPageToken("");
			this.permissions.Add(xPermission);
			this.NotifyPermission(xPermission.q(), xPermission.k(), xPermission.i(), xPermission.v(), xPermission.M(), xPermission.L());
		}
		/// <summary>
		/// Gets the resources whose Ids are given in a comma-delimited list.
		/// </summary>
		public void LoadResourcesById(string IdList)
		{
			StringList xIdList = new StringList();
			// A set revisionId switches the whole batch to revisions: RequestResource targets
			// /revisions/{revisionId} for each Id, and the default field list shrinks to the
			// revision fields.
			bool xValidateRevisions = this.revisionId.q() > 0;
			this.L(IdList, ",", xIdList);
			try
			{
				// Every request finishes before files is touched, so an exception on any Id
				// propagates while files and its paging token are still unchanged.
				AssertionList xResults = new AssertionList();
				int i = 0;
				while (i < xIdList.k())
				{
					FileResource xResource = new FileResource();
					TextBuffer xRequestedFields = new TextBuffer();
					if (this.requestedFields.z("default"))
					{
						xRequestedFields.k(xValidateRevisions ? "id,mimeType,modifiedTime,originalFilename,md5Checksum,size" : "copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink");
					}
					else
					{
						xRequestedFields.k(this.requestedFields.L());
					}
					this.RequestResource(xIdList.E(i), xRequestedFields.L(), xResource);
					xResults.Add(xResource);
					i++;
				}
				// Both branches clear files. They differ only in which paging token they empty,
				// since the new contents belong to no revision or search page.
				if (xValidateRevisions)
				{
					this.files.Clear();
					this.SetRevisionsPageToken("");
				}
				else
				{
					this.files.Clear();
					this.SetSearchPageToken("");
				}
				i = 0;
				while (i < xResults.Count)
				{
					FileResource xResource = (FileResource)xResults[i];
					this.files.Add(xResource);
					this.NotifyFile(xResource.VTl(), xResource.VTw(), xResource.VTg(), xResource.VTn(), xResource.VTH(), xResource.VTc(), xResource.VTp(), xResource.VTR(), xResource.VTm(), xResource.VTX());
					i++;
				}
			}
			finally
			{
				// ResetRequest runs on every exit; it does nothing while keepRequestState is true.
				this.ResetRequest();
			}
		}
		/// <summary>
		/// Gets the metadata of a shared drive.
		/// </summary>
		public void GetSharedDrive(string SharedDriveId)
		{
			this.XX(SharedDriveId, "Must specify a shared drive Id when calling this method.", true);
			TextBuffer xUrl = new TextBuffer();
			SharedDriveResource xSharedDrive = new SharedDriveResource();
			xUrl.k("/drive/v3/drives");
			xUrl.D('/');
			xUrl.Ju(SharedDriveId);
			this.SetFields("capabilities,createdTime,hidden,id,name,restrictions");
			this.B(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.v(xUrl.L(), 1, "");
			this.ParseSharedDrive("/json", xSharedDrive);
			// As in UpdatePermission, the single parsed drive replaces sharedDrives and
			// drivesPageToken is emptied.
			this.sharedDrives.Clear();
			this.SetDrivesPageToken("");
			this.sharedDrives.Add(xSharedDrive);
			this.NotifySharedDrive(xSharedDrive.Y(), xSharedDrive.j(), xSharedDrive.t(), xSharedDrive.D(), xSharedDrive.N(), xSharedDrive.G());
		}
		/// <summary>
		/// Asks the server how much of an interrupted upload was received.
		/// </summary>
		public void ResumeUpload()
		{
			// Needs a session address, set by CreateUploadSession or SetResumeUrl.
			this.hn(this.resumeUrl.L(), "ResumeURL must be set before calling this method.");
			int xCurrentLogLevel = this.Ku();
			TextBuffer xOriginalRequest = new TextBuffer();
			TextBuffer xRequest = new TextBuffer();
			xOriginalRequest.k(this.Zw());
			xRequest.B("Content-Length: 0\r\n");
			xRequest.B("Content-Range: bytes */*\r\n");
			// uC(0) applies for this query. The level from Ku() and the saved Zw() text are passed
			// back to uC and VKa in finally.
			this.uC(0);
			this.VKa(xRequest.L());
			try
			{
				try
				{
					this.absoluteUrl = true;
					this.v(this.resumeUrl.L(), 5, "");
				}
				catch (As4Exception)
				{
					// An incomplete upload comes back as an error. CheckResumeOffset returns 0 and
					// updates ekp for a 308 reply that carries a Range header, so only other
					// failures are rethrown.
					if (this.CheckResumeOffset() > 0)
					{
						throw;
					}
				}
			}
			finally
			{
				this.uC(xCurrentLogLevel);
				this.VKa(xOriginalRequest.L());
				this.absoluteUrl = false;
			}
		}
		/// <summary>
		/// Lists the changes since the current page token.
		/// </summary>
		public void ListChanges()
		{
			// With neither token set, FetchStartPageToken fills nextPageToken, so the first call
			// lists changes from the current start point.
			if (this.pageToken.q() == 0 && this.nextPageToken.q() == 0)
			{
				this.FetchStartPageToken();
			}
			// pageToken is used when set, else nextPageToken. For example, after a reply with
			// nextPageToken P, SetPageToken(P) clears nextPageToken and the next call sends P.
			this.z("pageToken", this.pageToken.q() > 0 ? this.pageToken.L() : this.nextPageToken.L());
			this.z("supportsAllDrives", "true");
			if (this.includeItemsFromAllDrives)
			{
				this.z("includeItemsFromAllDrives", "true");
				this.hB("driveId", this.driveId.L());
			}
			this.Y(!(this.maxResults == -1), "pageSize", this.maxResults);
			this.v("/drive/v3/changes", 1, "");
			// Changes are cleared unless base.H is true and a page token was sent; with base.H
			// set, later pages are added after earlier ones.
			if (!(base.H && this.pageToken.q() != 0))
			{
				this.changes.Clear();
			}
			this.ParseChanges();
			// nextPageToken means more pages and is stored in pageToken. newStartPageToken marks
			// the last page and is stored as nextPageToken for a future call, which clears
			// pageToken.
			if (base.A("/json/nextPageToken"))
			{
				this.SetPageToken(this.E());
			}
			else if (base.A("/json/newStartPageToken"))
			{
				this.SetNextPageToken(this.E());
			}
		}
		/// <summary>
		/// Lists the resources that are located directly inside the specified folders.
		/// </summary>
		public void ListFilesInFolders(string FolderIdList)
		{
			StringList xFolderList = new StringList();
			this.L(FolderIdList, ",", xFolderList);
			// At least one folder Id is required; otherwise 604 is raised.
			if (xFolderList.k() == 0)
			{
				throw new As4Exception(604, "Must supply at least one folder Id when calling this method.");
			}
			TextBuffer text = new TextBuffer();
			int i = 0;
			// Builds an OR of parent tests, each Id passed through EscapeQueryValue; for example
			// "a,b" becomes 'a' in parents or 'b' in parents.
			while (i < xFolderList.k())
			{
				if (i > 0)
				{
					text.B(" or ");
				}
				text.D('\'');
				text.B(EscapeQueryValue(xFolderList.E(i)));
				text.B("' in parents");
				i++;
			}
			// The clause goes into ekw as a q entry, which MergeQueryParameters later ANDs with
			// the mode filter and any query filters; the results go to searchFiles, paged by
			// startPageToken.
			this.OT(this.ekw, "q", text.L(), true);
			this.ListResources(true);
		}
		private static string EscapeQueryValue(string Value)
		{
			if (Value == null)
			{
				return "";
			}
			// Backslashes are doubled before quotes are escaped, because the other order would
			// double the backslash just added to each quote. For example, it's becomes it\'s and
			// a\b becomes a\\b; null becomes "".
			return Value.Replace("\\", "\\\\").Replace("'", "\\'");
		}
		/// <summary>
		/// Loads the parent folders of a resource.
		/// </summary>
		public void ListResourceParents(string Id)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			FileResource xParentItem = new FileResource();
			try
			{
				// ekx is set while FO() and the parent lookup run, and cleared in finally;
				// SendMediaRequest skips its own FO() call while ekx is true.
				this.ekx = true;
				this.FO();
				this.RequestResource(Id, "parents", xParentItem);
				// The comma-joined parents from VTf() are the Id list LoadResourcesById expects,
				// so the parent folders then replace the files collection.
				this.LoadResourcesById(xParentItem.VTf());
			}
			finally
			{
				this.ekx = false;
			}
		}
		/// <summary>
		/// Lists the permissions of a resource.
		/// </summary>
		public void ListPermissions(string Id)
		{
			this.XX(Id, "Must specify a file, folder, or shared drive Id when calling this method.", true);
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(Id);
			xUrl.B("/permissions");
			this.z("supportsAllDrives", "true");
			this.SetFields("permissions(allowFileDiscovery,domain,emailAddress,id,role,type),nextPageToken");
			// An empty permissionsPageToken requests the first page. The reply's nextPageToken, or
			// "" on the last page, is stored back, so calling again while the token is non-empty
			// walks every page.
			this.hB("pageToken", this.permissionsPageToken.L());
			this.Y(!(this.maxPermissionResults == -1), "pageSize", this.maxPermissionResults);
			this.B(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.v(xUrl.L(), 1, "");
			// The collection is kept and extended only when base.H is true and a page token was
			// sent.
			if (!(base.H && this.permissionsPageToken.q() != 0))
			{
				this.permissions.Clear();
			}
			this.ParsePermissions();
			this.SetPermissionsPageToken(base.A("/json/nextPageToken") ? this.E() : "");
		}
		public void ListFiles()
		{
			// Lists into files, paged by searchPageToken.
			this.ListResources(false);
		}
		/// <summary>
		/// Lists all revisions of a file.
		/// </summary>
		public void ListRevisions(string Id)
		{
			this.XX(Id, "Must specify a file Id when calling this method.", true);
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(Id);
			xUrl.B("/revisions");
			this.Y(!(this.maxRevisionResults == -1), "pageSize", this.maxRevisionResults);
			this.hB("pageToken", this.revisionsPageToken.L());
			this.SetFields("revisions(id,mimeType,modifiedTime,originalFilename,md5Checksum,size),nextPageToken");
			this.v(xUrl.L(), 1, "");
			// Revisions are parsed into files, so a first page of revisions replaces any listed
			// files; revisionsPageToken carries the paging.
			if (!(base.H && this.revisionsPageToken.q() != 0))
			{
				this.files.Clear();
			}
			this.ParseRevisions();
			this.SetRevisionsPageToken(base.A("/json/nextPageToken") ? this.E() : "");
		}
		/// <summary>
		/// Lists the shared drives that are associated with the authenticated user's account.
		/// </summary>
		public void ListSharedDrives()
		{
			// Same paging scheme as ListPermissions, using drivesPageToken and the sharedDrives
			// collection.
			this.SetFields("drives(capabilities,createdTime,hidden,id,name,restrictions),nextPageToken");
			this.hB("pageToken", this.drivesPageToken.L());
			this.Y(!(this.maxSharedDriveResults == -1), "pageSize", this.maxSharedDriveResults);
			this.B(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.v("/drive/v3/drives", 1, "");
			if (!(base.H && this.drivesPageToken.q() != 0))
			{
				this.sharedDrives.Clear();
			}
			this.ParseSharedDrives();
			this.SetDrivesPageToken(base.A("/json/nextPageToken") ? this.E() : "");
		}
		/// <summary>
		/// Moves a resource to another folder.
		/// </summary>
		public void MoveResource(string Id, string FolderWhereAdded)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			FileResource xParentItem = new FileResource();
			try
			{
				this.ekx = true;
				this.FO();
				// Every current parent is passed as RemoveParents and FolderWhereAdded as
				// AddParents, so afterwards the resource sits only in the new folders.
				this.RequestResource(Id, "parents", xParentItem);
				this.UpdateParents(Id, xParentItem.VTf(), FolderWhereAdded);
			}
			finally
			{
				this.ekx = false;
			}
		}
		public void AddParent(string Id, string ParentIds)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			this.UpdateParents(Id, ParentIds, "");
		}
		/// <summary>
		/// Removes the specified permission Id from a shared drive.
		/// </summary>
		public void DeletePermission(string SharedDriveId, string PermissionId)
		{
			this.XX(SharedDriveId, "Must specify a shared drive Id when calling this method.", true);
			this.XX(PermissionId, "Must specify a permission Id when calling this method.", true);
			PermissionResource xPermission = new PermissionResource();
			// Y receives PermissionId and A receives 3. With o() at 3, ApplyPermission appends q()
			// to the URL, writes no JSON object and uses method code 6.
			xPermission.Y(PermissionId);
			xPermission.A(3);
			this.ApplyPermission(SharedDriveId, xPermission);
		}
		/// <summary>
		/// Restores a trashed resource.
		/// </summary>
		public void UntrashResource(string Id)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			// Shares SetTrashed with TrashResource; only the trashed flag differs.
			this.SetTrashed(Id, false);
		}
		/// <summary>
		/// Sends an ad hoc request using the specified <b>RequestPath</b>.
		/// </summary>
		public void SendRequest(string HttpMethod, string RequestPath, string Data)
		{
			TextBuffer xUrl;
			// B(HttpMethod, 1) must give 1, 2, 3, 5, 6 or 7; any other result raises 202.
			int iMethod = this.B(HttpMethod, 1);
			if (iMethod != 1 && iMethod != 2 && iMethod != 3 && iMethod != 5 && iMethod != 6 && iMethod != 7)
			{
				throw new As4Exception(202, "HttpMethod must be GET, HEAD, POST, PUT, PATCH, or DELETE.");
			}
			if (((EmptyArrays)this).A(RequestPath) == 0)
			{
				throw new As4Exception(202, "RequestPath must not be empty.");
			}
			xUrl = new TextBuffer();
			xUrl.k("/drive/v3");
			// The emptiness check comes before RequestPath[0] is read, and a path with no leading
			// slash gets one, so files/abc becomes /drive/v3/files/abc.
			if (RequestPath[0] != '/')
			{
				xUrl.D('/');
			}
			xUrl.B(RequestPath);
			this.j(false, -1L, false);
			this.dZ(xUrl.L(), iMethod, Data, false);
			// After the request, mediaContent is passed to L. When W() is true, the content type
			// from sC is passed to VKZ.
			this.L(this.mediaContent, false);
			if (this.W())
			{
				TextBuffer xContentType = new TextBuffer();
				this.sC(xContentType);
				this.VKZ(xContentType);
			}
		}
		/// <summary>
		/// Hides or shows a shared drive.
		/// </summary>
		public void SetSharedDriveHidden(string SharedDriveId, bool Hidden)
		{
			this.XX(SharedDriveId, "Must specify a shared drive Id when calling this method.", true);
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/drives");
			xUrl.D('/');
			xUrl.Ju(SharedDriveId);
			xUrl.B(Hidden ? "/hide" : "/unhide");
			this.v(xUrl.L(), 2, "");
		}
		/// <summary>
		/// Moves a resource to the trash.
		/// </summary>
		public void TrashResource(string Id)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			this.SetTrashed(Id, true);
		}
		/// <summary>
		/// Applies the permissions in the permission collection to a resource.
		/// </summary>
		public void UpdatePermissions(string Id)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			// FO() runs once up front, and ekx stays true for the whole loop, so SendMediaRequest
			// does not call FO() between the per-permission requests.
			this.FO();
			this.ekx = true;
			int i = 0;
			while (i < this.permissions.Count)
			{
				PermissionResource xPermission = (PermissionResource)this.permissions[i];
				try
				{
					this.ApplyPermission(Id, xPermission);
				}
				catch (Exception CatchException)
				{
					// The first failure stops the loop, and permissions before it have already
					// been applied. The new message names the index, for example "...at index 2: "
					// followed by the original text, and keeps the original error code.
					this.ekx = false;
					TextBuffer xMessage = new TextBuffer();
					xMessage.k("The following error occurred while processing the Permission item at index ");
					xMessage.N(i);
					xMessage.B(": ");
					xMessage.B(As4Exception.t(CatchException));
					throw new As4Exception(As4Exception.v(CatchException), xMessage.L());
				}
				i++;
			}
			this.ekx = false;
		}
		/// <summary>
		/// Updates a resource's metadata.
		/// </summary>
		public void RemoveResource(string Id)
		{
			this.XX(Id, "Must specify a resource Id when calling this method.", true);
			// Only a resource already loaded into files can be updated. The item found supplies
			// the name, MIME type and metadata that UploadResource writes.
			FileResource xFile = this.FindResourceById(Id);
			if (xFile == null)
			{
				TextBuffer xMessage = new TextBuffer();
				xMessage.k("Could not find an item in the Resource");
				xMessage.B("s collection property");
				xMessage.B(" with the specified resource Id.");
				throw new As4Exception(604, xMessage.L());
			}
			// With ConvertToExisting true, UploadResource sends an update of this Id, and only the
			// fields listed in updateResourceFields are written.
			this.UploadResource("", "", xFile, true);
		}
		/// <summary>
		/// Updates a shared drive's name and restrictions.
		/// </summary>
		public void UpdateSharedDriveRestrictions(string SharedDriveId, string NewDriveName, int SetRestrictions, int UnsetRestrictions)
		{
			this.XX(SharedDriveId, "Must specify a shared drive Id when calling this method.", true);
			int i;
			// No request is sent when EmptyArrays.A(NewDriveName) is zero and both masks are zero.
			if (((EmptyArrays)this).A(NewDriveName) == 0 && SetRestrictions == 0 && UnsetRestrictions == 0)
			{
				return;
			}
			// Only the low four bits are allowed: 16 | 15 is 31, not 15, so it fails, while 5 | 15
			// is 15 and passes; a negative value always fails.
			if ((SetRestrictions | 15) != 15)
			{
				throw new As4Exception(202, "Invalid flag present in SetRestrictions value.");
			}
			if ((UnsetRestrictions | 15) != 15)
			{
				throw new As4Exception(202, "Invalid flag present in UnsetRestrictions value.");
			}
			// A flag cannot be both set and unset; for example, Set 3 and Unset 2 share bit 2.
			if ((SetRestrictions & UnsetRestrictions) != 0)
			{
				throw new As4Exception(202, "No flag may be present in both SetRestrictions and UnsetRestrictions.");
			}
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/drives");
			xUrl.D('/');
			xUrl.Ju(SharedDriveId);
			this.B(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
			base.j();
			this.esd.mB();
			this.pT("name", NewDriveName, 2);
			if (SetRestrictions != 0 || UnsetRestrictions != 0)
			{
				this.esd.F("restrictions");
				this.esd.mB();
				// i, the union of both masks, decides through ht which restriction fields are
				// written, and ht on SetRestrictions gives each written value. The bits match
				// ParseSharedDrive: 1 adminManagedRestrictions, 2 copyRequiresWriterPermission, 4
				// domainUsersOnly, 8 driveMembersOnly.
				i = (SetRestrictions | UnsetRestrictions);
				if (this.ht(i, 1))
				{
					this.G("adminManagedRestrictions", this.ht(SetRestrictions, 1));
				}
				if (this.ht(i, 2))
				{
					this.G("copyRequiresWriterPermission", this.ht(SetRestrictions, 2));
				}
				if (this.ht(i, 4))
				{
					this.G("domainUsersOnly", this.ht(SetRestrictions, 4));
				}
				if (this.ht(i, 8))
				{
					this.G("driveMembersOnly", this.ht(SetRestrictions, 8));
				}
				this.esd.mq();
			}
			this.esd.mq();
			// Sent with method code 7; the body holds only the name and the selected restrictions.
			this.v(xUrl.L(), 7, this.esd.G());
		}
		/// <summary>
		/// Updates the role of a specified permission Id for a shared drive.
		/// </summary>
		public void UpdatePermissionRole(string SharedDriveId, string PermissionId, int NewRole)
		{
			this.XX(SharedDriveId, "Must specify a shared drive Id when calling this method.", true);
			this.XX(PermissionId, "Must specify a permission Id when calling this method.", true);
			// Same role check as CreateDrivePermission; owner (3) is rejected.
			if (NewRole < 0 || NewRole > 5 || NewRole == 3)
			{
				throw new As4Exception(202, "Invalid role, must be 0, 1, 2, 4, or 5.");
			}
			PermissionResource xPermission = new PermissionResource();
			xPermission.Y(PermissionId);
			xPermission.u(NewRole);
			xPermission.A(2);
			this.ApplyPermission(SharedDriveId, xPermission);
		}
		/// <summary>
		/// Uploads a new resource.
		/// </summary>
		/// <returns>The new resource Id of the resource that was uploaded.</returns>
		public string RenameResource(string Name, string MIMEType)
		{
			string result;
			this.hn(Name, "Must specify a file name to use as the new resource name when calling this method.");
			// When files[0] exists, WriteFileMetadata copies its description, times, starred flag
			// and parents. With nothing loaded, only the name, MIME type and client times go into
			// the body.
			FileResource xCurrentFolderItem = (this.files.Count > 0 ? (FileResource)this.files[0] : null);
			this.UploadResource(Name, MIMEType, xCurrentFolderItem, false);
			this.M("/json/id");
			if (xCurrentFolderItem != null)
			{
				// The new id is passed to L on files[0], the same call ParseFile makes for /id.
				xCurrentFolderItem.L(this.E());
			}
			result = this.E();
			return result;
		}
		private void SetFields(string Value)
		{
			// Only the "default" marker lets a method's own field list through. Any other
			// requestedFields value, including "*", replaces that list in every method that calls
			// SetFields.
			if (this.requestedFields.z("default"))
			{
				this.z("fields", Value);
			}
			else
			{
				this.hB("fields", this.requestedFields.L());
			}
		}
		private void ApplyPermission(string SharedDriveId, PermissionResource ResourcePermission)
		{
			int iRequest = ResourcePermission.o();
			// No request is sent when o() returns 0.
			if (iRequest == 0)
			{
				return;
			}
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(SharedDriveId);
			xUrl.B("/permissions");
			// Values of 2 and above address an existing permission, so its id from q() is added to
			// the path.
			if (iRequest >= 2)
			{
				xUrl.D('/');
				xUrl.Ju(ResourcePermission.q());
			}
			this.z("supportsAllDrives", "true");
			this.B(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
			base.j();
			// Values 1 and 2 carry a body with role, plus transferOwnership when it is set. Value
			// 1 also writes type, then emailAddress for user and group, or allowFileDiscovery for
			// domain and anyone, with domain added for the domain type.
			if (iRequest == 1 || iRequest == 2)
			{
				this.B(this.transferOwnership, "transferOwnership", "true");
				TextBuffer xText = new TextBuffer();
				this.esd.mB();
				this.GetRoleText(ResourcePermission.k(), xText);
				base.W("role", xText.L());
				if (iRequest == 1)
				{
					this.GetPermissionTypeText(ResourcePermission.i(), xText);
					base.W("type", xText.L());
					if (ResourcePermission.i() <= 1)
					{
						base.W("emailAddress", ResourcePermission.v());
					}
					else
					{
						if (ResourcePermission.i() == 2)
						{
							base.W("domain", ResourcePermission.M());
						}
						this.G("allowFileDiscovery", ResourcePermission.L());
					}
				}
				this.esd.mq();
			}
			int HttpMethod;
			// o() values 1, 2 and anything else map to method codes 2, 7 and 6.
			switch (iRequest)
			{
				case 1:
					HttpMethod = 2;
					break;
				case 2:
					HttpMethod = 7;
					break;
				default:
					HttpMethod = 6;
					break;
			}
			this.v(xUrl.L(), HttpMethod, this.esd.G());
			// A(0) runs after the request; for value 1 the returned id is then passed to Y.
			ResourcePermission.A(0);
			if (iRequest == 1)
			{
				this.M("/json/id");
				ResourcePermission.Y(this.E());
			}
		}
		/// <summary>
		/// Builds the JSON body for UploadResource. WrappedData marks an update:
		/// updateResourceFields fills xParentList, which is passed to every t and pV call, and
		/// createdTime and parents are written only for new resources. ParentFile supplies copied
		/// metadata, except that copyRequiresWriterPermission is skipped when VTH() is 1. Client
		/// times take precedence: a set clientModifiedTime blanks the copied modifiedTime and is
		/// written at the end.
		/// </summary>
		private void WriteFileMetadata(string FileName, string MIMEType, FileResource ParentFile, bool WrappedData)
		{
			StringList xParentList = new StringList();
			if (WrappedData)
			{
				this.L(this.updateResourceFields.L(), ",", xParentList);
			}
			base.j();
			this.esd.mB();
			base.W("kind", "drive#file");
			base.W("name", FileName);
			this.t("mimeType", MIMEType, 2, xParentList);
			if (ParentFile != null)
			{
				if (ParentFile.VTH() != 1)
				{
					this.pV("copyRequiresWriterPermission", ParentFile.VTU(), xParentList);
				}
				this.t("description", ParentFile.VTn(), 2, xParentList);
				this.t("modifiedTime", (this.clientModifiedTime.q() > 0 ? "" : ParentFile.VTR()), 2, xParentList);
				this.pV("starred", ParentFile.VTa(), xParentList);
				if (!WrappedData)
				{
					StringList xTmpParentList = new StringList();
					this.pT("createdTime", (this.clientCreatedTime.q() > 0 ? "" : ParentFile.VTp()), 2);
					this.L(ParentFile.VTf(), ",", xTmpParentList);
					this.UZ("parents", xTmpParentList, 2);
				}
				if (WrappedData)
				{
					this.pV("trashed", ParentFile.VTX(), xParentList);
				}
			}
			if (!WrappedData)
			{
				this.pT("createdTime", this.clientCreatedTime.L(), 2);
			}
			this.t("modifiedTime", this.clientModifiedTime.L(), 2, xParentList);
			this.esd.mq();
		}
		/// <summary>
		/// Fetches raw bytes with alt=media, from /revisions/{revisionId} when a revision is set.
		/// When ekp is positive or ekn is non-empty, a Range header built by sd is added to the
		/// Zw() text, after a CRLF when IA reports the text lacks one; finally restores the
		/// original text. j's third argument is true only for a non-negative NumberOfBytes, and
		/// mediaContent is passed to L after the request.
		/// </summary>
		public void DownloadMedia(string Id, long NumberOfBytes)
		{
			TextBuffer xUrl = new TextBuffer();
			TextBuffer xRequest = new TextBuffer();
			TextBuffer xOriginalRequest = new TextBuffer();
			try
			{
				xOriginalRequest.k(this.Zw());
				xUrl.k("/drive/v3/files");
				xUrl.D('/');
				xUrl.Ju(Id);
				this.z("alt", "media");
				this.z("supportsAllDrives", "true");
				this.sa(true);
				if (this.revisionId.q() > 0)
				{
					xUrl.B("/revisions/");
					xUrl.Ju(this.revisionId.L());
				}

				if (this.ekp > 0 || this.ekn.q() > 0)
				{
					xRequest.k(this.Zw());
					if (xRequest.q() > 0 && xRequest.IA("\r\n") == false)
					{
						xRequest.B("\r\n");
					}
					TextBuffer xRange = new TextBuffer();
					this.sd(xRange);
					xRequest.B("Range: ");
					xRequest.B(xRange.L());
					xRequest.B("\r\n");
					this.VKa(xRequest.L());
				}
				this.j(true, NumberOfBytes, NumberOfBytes >= 0);
				this.dZ(xUrl.L(), 1, "", false);
			}
			finally
			{
				this.VKa(xOriginalRequest.L());
				this.Fj();
			}
			this.L(this.mediaContent, true);
		}
		/// <summary>
		/// Exports a native document with two requests on /files/{Id}/export: a method-code-3
		/// request whose Content-Length header, read through sX, is passed to k, and then a
		/// method-code-1 request for the content. keepRequestState stays true across the first
		/// request so the ResetRequest override skips its reset between the two; finally clears it
		/// again if either request fails.
		/// </summary>
		private void ExportResource(string Id, string MIMEType)
		{
			this.Fq();
			TextBuffer xUrl = new TextBuffer();
			try
			{
				xUrl.k("/drive/v3/files");
				xUrl.D('/');
				xUrl.Ju(Id);
				xUrl.B("/export");
				this.z("mimeType", MIMEType);
				this.z("supportsAllDrives", "true");
				this.Y("Range", "bytes=0-");
				this.Y("Accept-Encoding", "identity");
				this.keepRequestState = true;
				this.dZ(xUrl.L(), 3, "", false);
				this.keepRequestState = false;
				this.k(false, ((EmptyArrays)this).q(this.sX("Content-Length")));
				this.dZ(xUrl.L(), 1, "", false);
			}
			finally
			{
				this.keepRequestState = false;
				this.Fj();
			}
			if (this.I.A() == 0 && this.ekt == null)
			{
				this.sp(this.mediaContent);
			}
		}
		/// <summary>
		/// Returns the item in the resource collection with the specified <b>Id</b>.
		/// </summary>
		protected internal FileResource FindResourceById(string Id)
		{
			// Linear search of files. The first entry for which EmptyArrays.C of Id and VTl() is 0
			// is returned, and null means the resource is not loaded.
			int i = 0;
			while (i < this.files.Count)
			{
				FileResource xResource = (FileResource)this.files[i];
				if (((EmptyArrays)this).C(Id, xResource.VTl()) == 0)
				{
					return xResource;
				}
				i++;
			}
			return null;
		}
		/// <summary>
		/// Gets the enumeration value that is represented by the specified text string.
		/// </summary>
		private int ParseChangeType(string Text)
		{
			int result;
			// Only "drive" maps to 1; any other text, including "file" or an empty string, maps to
			// 0.
			result = (((EmptyArrays)this).C(Text, "drive") == 0 ? 1 : 0);
			return result;
		}
		/// <summary>
		/// Gets the text string that represents the specified enumeration value.
		/// </summary>
		private void GetCorpora(int Value, TextBuffer ParameterValue)
		{
			// Turns ListResourcesScope values into corpora names; any value outside 1 to 3 falls
			// back to user.
			switch (Value)
			{
				case 3:
					ParameterValue.k("allDrives");
					break;
				case 2:
					ParameterValue.k("drive");
					break;
				case 1:
					ParameterValue.k("domain");
					break;
				default:
					ParameterValue.k("user");
					break;
			}
		}
		/// <summary>
		/// Returns the normalized file name for the specified file.
		/// </summary>
		private void GetNormalizedFileName(FileResource File, TextBuffer ParameterValue)
		{
			TextBuffer xFileExtension = new TextBuffer();
			TextBuffer xChildExtension = new TextBuffer();
			// Starts from the resource name and, for native document types, adds the suffix from
			// GetExportMimeType unless the IA comparison with the suffix succeeds. For example, a
			// sheet under the default xlsx setting gets the suffix .xlsx.
			ParameterValue.k(File.VTw());
			xFileExtension.k(File.VTe());
			if (ParameterValue.q() > 0 && xFileExtension.q() > 0)
			{
				this.GetExportMimeType(xFileExtension, xChildExtension);
				if (xFileExtension.q() > 0 && xChildExtension.q() > 0)
				{
					TextBuffer new_value = new TextBuffer();
					TextBuffer xLeft = new TextBuffer();
					new_value.IE(ParameterValue);
					xLeft.IE(xChildExtension);
					new_value.i();
					xLeft.i();
					if (new_value.IA(xLeft.L()) == false)
					{
						ParameterValue.B(xChildExtension.L());
					}
				}
			}
		}
		/// <summary>
		/// Gets the enumeration value that is represented by the specified text string.
		/// </summary>
		private int ParseRole(string Text)
		{
			// Unknown text, including "reader", gives 0, which GetRoleText writes back as reader,
			// so the two methods round-trip.
			int result;
			if (((EmptyArrays)this).C(Text, "organizer") == 0)
			{
				result = 5;
			}
			else if (((EmptyArrays)this).C(Text, "fileOrganizer") == 0)
			{
				result = 4;
			}
			else if (((EmptyArrays)this).C(Text, "owner") == 0)
			{
				result = 3;
			}
			else if (((EmptyArrays)this).C(Text, "writer") == 0)
			{
				result = 2;
			}
			else if (((EmptyArrays)this).C(Text, "commenter") == 0)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Gets the text string that represents the specified enumeration value.
		/// </summary>
		private void GetRoleText(int Value, TextBuffer ParameterValue)
		{
			switch (Value)
			{
				case 5:
					ParameterValue.k("organizer");
					break;
				case 4:
					ParameterValue.k("fileOrganizer");
					break;
				case 3:
					ParameterValue.k("owner");
					break;
				case 2:
					ParameterValue.k("writer");
					break;
				case 1:
					ParameterValue.k("commenter");
					break;
				default:
					ParameterValue.k("reader");
					break;
			}
		}
		/// <summary>
		/// Gets the enumeration value that is represented by the specified text string.
		/// </summary>
		private int ParsePermissionType(string Text)
		{
			// Unknown text, including "user", gives 0, which GetPermissionTypeText writes back as
			// user.
			int result;
			if (((EmptyArrays)this).C(Text, "anyone") == 0)
			{
				result = 3;
			}
			else if (((EmptyArrays)this).C(Text, "domain") == 0)
			{
				result = 2;
			}
			else if (((EmptyArrays)this).C(Text, "group") == 0)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Gets the text string that represents the specified enumeration value.
		/// </summary>
		private void GetPermissionTypeText(int Value, TextBuffer ParameterValue)
		{
			switch (Value)
			{
				case 3:
					ParameterValue.k("anyone");
					break;
				case 2:
					ParameterValue.k("domain");
					break;
				case 1:
					ParameterValue.k("group");
					break;
				default:
					ParameterValue.k("user");
					break;
			}
		}
		/// <summary>
		/// Wraps RequestResource: sets ekx and calls FO() first, and clears ekx even when the
		/// request fails.
		/// </summary>
		protected internal void FetchResource(string MetadataPath, string IncludedFields, FileResource File)
		{
			try
			{
				this.ekx = true;
				this.FO();
				this.RequestResource(MetadataPath, IncludedFields, File);
			}
			finally
			{
				this.ekx = false;
			}
		}
		private void RequestResource(string MetadataPath, string IncludedFields, FileResource File)
		{
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(MetadataPath);
			this.hB("fields", IncludedFields);
			// With a revision set, the request targets /revisions/{revisionId} and omits
			// supportsAllDrives. The same test after the request picks ParseRevision instead of
			// ParseFile.
			if (this.revisionId.q() > 0)
			{
				xUrl.B("/revisions/");
				xUrl.Ju(this.revisionId.L());
			}
			else
			{
				this.z("supportsAllDrives", "true");
			}
			this.v(xUrl.L(), 1, "");
			if (this.revisionId.q() > 0)
			{
				this.ParseRevision("/json", File);
			}
			else
			{
				this.ParseFile("/json", File);
			}
		}
		private void ListResources(bool GetSearchResources)
		{
			// Scope 2 needs driveId; this is checked before any parameter is queued, so a rejected
			// call leaves no parameters behind.
			if (this.listResourcesScope == 2 && this.driveId.q() == 0)
			{
				throw new As4Exception(604, "SharedDrive must be set to a valid shared drive Id when ListResourcesScope is set to 2.");
			}
			TextBuffer xCorpora = new TextBuffer();
			this.z("supportsAllDrives", "true");
			this.GetCorpora(this.listResourcesScope, xCorpora);
			this.z("corpora", xCorpora.L());
			this.SetFields(this.fileFields.L());
			this.hB("pageToken", (GetSearchResources ? this.startPageToken.L() : this.searchPageToken.L()));
			this.Y(!(this.maxResults == -1), "pageSize", this.maxResults);
			// includeItemsFromAllDrives is forced for scopes 2 and 3, and driveId is sent only for
			// scope 2.
			this.B(this.listResourcesScope >= 2 || this.includeItemsFromAllDrives, "includeItemsFromAllDrives", "true");
			this.B(this.listResourcesScope == 2, "driveId", this.driveId.L());
			// Mode filters are added to ekw as q entries; MergeQueryParameters ANDs them with a
			// folder clause from ListFilesInFolders and with any query filters.
			if (this.listResourcesMode == 1)
			{
				this.OT(this.ekw, "q", "mimeType != 'application/vnd.google-apps.folder'", true);
			}
			else if (this.listResourcesMode == 2)
			{
				this.OT(this.ekw, "q", "mimeType = 'application/vnd.google-apps.folder'", true);
			}
			this.v("/drive/v3/files", 1, "");
			// Results are cleared unless base.H is true and the matching page token was sent:
			// startPageToken for search results, searchPageToken for plain listings.
			if (GetSearchResources && !(base.H && this.startPageToken.q() != 0))
			{
				this.searchFiles.Clear();
			}
			else if (!(base.H && this.searchPageToken.q() != 0))
			{
				this.files.Clear();
			}
			this.ParseFiles(GetSearchResources);
			if (GetSearchResources)
			{
				this.SetStartPageToken(base.A("/json/nextPageToken") ? this.E() : "");
			}
			else
			{
				this.SetSearchPageToken(base.A("/json/nextPageToken") ? this.E() : "");
			}
			// True only when incompleteSearch is present and base.Y() holds.
			this.searchIncomplete = (base.A("/json/incompleteSearch") && base.Y());
		}
		private void UpdateParents(string Id, string RemoveParents, string AddParents)
		{
			TextBuffer xRemoveParents = new TextBuffer();
			TextBuffer xAddParents = new TextBuffer();
			this.XK(RemoveParents, ",", xRemoveParents);
			this.XK(AddParents, ",", xAddParents);
			// No request is sent when both lists come out empty.
			if (xRemoveParents.q() == 0 && xAddParents.q() == 0)
			{
				return;
			}
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(Id);
			this.z("supportsAllDrives", "true");
			this.z("fields", "id,parents");
			this.hB("removeParents", xRemoveParents.L());
			this.hB("addParents", xAddParents.L());
			base.j();
			// The parent changes travel as removeParents and addParents parameters. The body holds
			// only modifiedTime, and only when clientModifiedTime is set.
			if (this.clientModifiedTime.q() > 0)
			{
				this.esd.mB();
				this.pT("modifiedTime", this.clientModifiedTime.L(), 2);
				this.esd.mq();
			}
			this.v(xUrl.L(), 7, this.esd.G());
		}
		private void ParseChanges()
		{
			TextBuffer xPath = new TextBuffer();
			xPath.k("/json/changes");
			this.M(xPath.L());
			// JSON arrays are addressed from 1, so loop index i reads /json/changes/[i+1]; the
			// first change is /json/changes/[1].
			int iSize = this.v();
			int i = 0;
			while (i < iSize)
			{
				ChangeResource xResult = new ChangeResource();
				xPath.k("/json/changes");
				xPath.B("/[");
				xPath.N(i + 1);
				xPath.D(']');
				this.ParseChange(xPath.L(), xResult);
				this.changes.Add(xResult);
				this.NotifyChange(xResult.t(), xResult.D(), xResult.N(), xResult.Y(), xResult.j());
				i++;
			}
		}
		private void ParseChange(string BaseChangePath, ChangeResource Result)
		{
			// Each field is copied only when it is present under the change's path; absent fields
			// keep the values of the new ChangeResource.
			if (this.r(BaseChangePath, "/removed"))
			{
				Result.B(base.Y());
			}
			if (this.r(BaseChangePath, "/fileId"))
			{
				Result.A(this.E());
			}
			if (this.r(BaseChangePath, "/driveId"))
			{
				Result.W(this.E());
			}
			if (this.r(BaseChangePath, "/time"))
			{
				Result.N(this.E());
			}
			if (this.r(BaseChangePath, "/changeType"))
			{
				Result.F(this.ParseChangeType(this.E()));
			}
		}
		private void ParsePermissions()
		{
			TextBuffer xPath = new TextBuffer();
			xPath.k("/json/permissions");
			this.M(xPath.L());
			int iSize = this.v();
			int i = 0;
			while (i < iSize)
			{
				PermissionResource xResult = new PermissionResource();
				xPath.k("/json/permissions");
				xPath.B("/[");
				xPath.N(i + 1);
				xPath.D(']');
				this.ParsePermission(xPath.L(), xResult);
				// Each parsed permission is appended and then reported to the listener, in reply
				// order.
				this.permissions.Add(xResult);
				this.NotifyPermission(xResult.q(), xResult.k(), xResult.i(), xResult.v(), xResult.M(), xResult.L());
				i++;
			}
		}
		private void ParsePermission(string BasePermissionPath, PermissionResource Result)
		{
			// A(0) runs before any field is read; ApplyPermission makes the same call after it
			// sends a request.
			Result.A(0);
			if (this.r(BasePermissionPath, "/allowFileDiscovery"))
			{
				Result.W(base.Y());
			}
			if (this.r(BasePermissionPath, "/domain"))
			{
				Result.j(this.E());
			}
			if (this.r(BasePermissionPath, "/emailAddress"))
			{
				Result.F(this.E());
			}
			if (this.r(BasePermissionPath, "/id"))
			{
				Result.Y(this.E());
			}
			if (this.r(BasePermissionPath, "/role"))
			{
				Result.u(this.ParseRole(this.E()));
			}
			if (this.r(BasePermissionPath, "/type"))
			{
				Result.B(this.ParsePermissionType(this.E()));
			}
		}
		private void ParseRevisions()
		{
			TextBuffer xPath = new TextBuffer();
			xPath.k("/json/revisions");
			this.M(xPath.L());
			int iSize = this.v();
			int i = 0;
			while (i < iSize)
			{
				FileResource xResult = new FileResource();
				xPath.k("/json/revisions");
				xPath.B("/[");
				xPath.N(i + 1);
				xPath.D(']');
				this.ParseRevision(xPath.L(), xResult);
				// Revisions go into files, the collection FindResourceById and the indexed
				// settings in GetParameterValue read.
				this.files.Add(xResult);
				this.NotifyFile(xResult.VTl(), xResult.VTw(), xResult.VTg(), xResult.VTn(), xResult.VTH(), xResult.VTc(), xResult.VTp(), xResult.VTR(), xResult.VTm(), xResult.VTX());
				i++;
			}
		}
		private void ParseRevision(string BaseRevisionPath, FileResource Result)
		{
			// ParseRevision passes 2 to sV, while ParseFile passes 1 for the folder MIME type and
			// 0 otherwise.
			Result.sV(2);
			if (this.r(BaseRevisionPath, "/id"))
			{
				Result.L(this.E());
			}
			if (this.r(BaseRevisionPath, "/mimeType"))
			{
				Result.i(this.E());
			}
			if (this.r(BaseRevisionPath, "/modifiedTime"))
			{
				Result.k(this.E());
			}
			if (this.r(BaseRevisionPath, "/originalFilename"))
			{
				Result.D(this.E());
			}
			if (this.r(BaseRevisionPath, "/md5Checksum"))
			{
				Result.F(this.E());
			}
			if (this.r(BaseRevisionPath, "/size"))
			{
				Result.o(this.NN());
			}
		}
		private void ParseFiles(bool IsSearchResources)
		{
			TextBuffer xPath = new TextBuffer();
			xPath.k("/json/files");
			this.M(xPath.L());
			int iSize = this.v();
			int i = 0;
			while (i < iSize)
			{
				FileResource xResult = new FileResource();
				xPath.k("/json/files");
				xPath.B("/[");
				xPath.N(i + 1);
				xPath.D(']');
				this.ParseFile(xPath.L(), xResult);
				// IsSearchResources sends entries to searchFiles (ListFilesInFolders) or to files
				// (ListFiles).
				if (IsSearchResources)
				{
					this.searchFiles.Add(xResult);
				}
				else
				{
					this.files.Add(xResult);
				}
				this.NotifyFile(xResult.VTl(), xResult.VTw(), xResult.VTg(), xResult.VTn(), xResult.VTH(), xResult.VTc(), xResult.VTp(), xResult.VTR(), xResult.VTm(), xResult.VTX());
				i++;
			}
		}
		private void ParseFile(string BaseFilePath, FileResource Result)
		{
			if (this.r(BaseFilePath, "/copyRequiresWriterPermission"))
			{
				Result.E(!base.Y());
			}
			if (this.r(BaseFilePath, "/createdTime"))
			{
				Result.s(this.E());
			}
			if (this.r(BaseFilePath, "/description"))
			{
				Result.W(this.E());
			}
			if (this.r(BaseFilePath, "/fullFileExtension"))
			{
				Result.Y(this.E());
			}
			if (this.r(BaseFilePath, "/iconLink"))
			{
				Result.h(this.E());
			}
			if (this.r(BaseFilePath, "/id"))
			{
				Result.L(this.E());
			}
			if (this.r(BaseFilePath, "/md5Checksum"))
			{
				Result.F(this.E());
			}
			if (this.r(BaseFilePath, "/mimeType"))
			{
				Result.i(this.E());
				// The folder test is an EmptyArrays.C comparison of the stored MIME type with the
				// folder MIME type.
				Result.sV((((EmptyArrays)this).C(Result.VTe(), "application/vnd.google-apps.folder") == 0 ? 1 : 0));
			}
			if (this.r(BaseFilePath, "/modifiedTime"))
			{
				Result.k(this.E());
			}
			if (this.r(BaseFilePath, "/name"))
			{
				Result.G(this.E());
			}
			if (this.r(BaseFilePath, "/originalFilename"))
			{
				Result.D(this.E());
			}
			// Only the first owner's displayName and emailAddress are kept.
			if (this.r(BaseFilePath, "/owners/[1]/displayName"))
			{
				Result.M(this.E());
			}
			if (this.r(BaseFilePath, "/owners/[1]/emailAddress"))
			{
				Result.N(this.E());
			}
			if (this.r(BaseFilePath, "/parents"))
			{
				TextBuffer xPath = new TextBuffer();
				xPath.k(BaseFilePath);
				xPath.B("/parents");
				StringList xParents = new StringList();
				// Entries /parents/[1] to /parents/[iSize] are read one by one and joined with
				// commas into one string, the form MoveResource and ListResourceParents pass on as
				// a parent list.
				int iSize = this.v();
				int i = 1;
				while (i <= iSize)
				{
					this.Y(xPath.L(), i);
					xParents.j(this.E());
					i++;
				}
				this.C(xParents, ",", xPath);
				Result.r(xPath.L());
			}
			if (this.r(BaseFilePath, "/driveId"))
			{
				Result.ss(this.E());
			}
			if (this.r(BaseFilePath, "/resourceKey"))
			{
				Result.t(this.E());
			}
			if (this.r(BaseFilePath, "/size"))
			{
				Result.o(this.NN());
			}
			if (this.r(BaseFilePath, "/starred"))
			{
				Result.sE(base.Y());
			}
			if (this.r(BaseFilePath, "/trashed"))
			{
				Result.sW(base.Y());
			}
			if (this.r(BaseFilePath, "/viewedByMe"))
			{
				Result.sY(base.Y());
			}
			if (this.r(BaseFilePath, "/webViewLink"))
			{
				Result.sh(this.E());
			}
		}
		private void ParseSharedDrives()
		{
			TextBuffer xPath = new TextBuffer();
			xPath.k("/json/drives");
			this.M(xPath.L());
			int iSize = this.v();
			int i = 0;
			while (i < iSize)
			{
				SharedDriveResource xResult = new SharedDriveResource();
				xPath.k("/json/drives");
				xPath.B("/[");
				xPath.N(i + 1);
				xPath.D(']');
				this.ParseSharedDrive(xPath.L(), xResult);
				this.sharedDrives.Add(xResult);
				this.NotifySharedDrive(xResult.Y(), xResult.j(), xResult.t(), xResult.D(), xResult.N(), xResult.G());
				i++;
			}
		}
		private void ParseSharedDrive(string BaseSharedDrivePath, SharedDriveResource Result)
		{
			// Each true capability sets one bit, from 1 for canAddChildren up to 131072 for
			// canTrashChildren in the order listed; missing or false entries leave their bit
			// clear. For example, only canAddChildren and canCopy true gives 1 | 64 = 65.
			if (this.r(BaseSharedDrivePath, "/capabilities"))
			{
				TextBuffer xPath = new TextBuffer();
				xPath.k(BaseSharedDrivePath);
				xPath.B("/capabilities");
				int iPrivilege = 0;
				if (this.r(xPath.L(), "/canAddChildren") && base.Y())
				{
					iPrivilege |= 1;
				}
				if (this.r(xPath.L(), "/canChangeCopyRequiresWriterPermissionRestriction") && base.Y())
				{
					iPrivilege |= 2;
				}
				if (this.r(xPath.L(), "/canChangeDomainUsersOnlyRestriction") && base.Y())
				{
					iPrivilege |= 4;
				}
				if (this.r(xPath.L(), "/canChangeDriveBackground") && base.Y())
				{
					iPrivilege |= 8;
				}
				if (this.r(xPath.L(), "/canChangeDriveMembersOnlyRestriction") && base.Y())
				{
					iPrivilege |= 16;
				}
				if (this.r(xPath.L(), "/canComment") && base.Y())
				{
					iPrivilege |= 32;
				}
				if (this.r(xPath.L(), "/canCopy") && base.Y())
				{
					iPrivilege |= 64;
				}
				if (this.r(xPath.L(), "/canDeleteChildren") && base.Y())
				{
					iPrivilege |= 128;
				}
				if (this.r(xPath.L(), "/canDeleteDrive") && base.Y())
				{
					iPrivilege |= 256;
				}
				if (this.r(xPath.L(), "/canDownload") && base.Y())
				{
					iPrivilege |= 512;
				}
				if (this.r(xPath.L(), "/canEdit") && base.Y())
				{
					iPrivilege |= 1024;
				}
				if (this.r(xPath.L(), "/canListChildren") && base.Y())
				{
					iPrivilege |= 2048;
				}
				if (this.r(xPath.L(), "/canManageMembers") && base.Y())
				{
					iPrivilege |= 4096;
				}
				if (this.r(xPath.L(), "/canReadRevisions") && base.Y())
				{
					iPrivilege |= 8192;
				}
				if (this.r(xPath.L(), "/canRename") && base.Y())
				{
					iPrivilege |= 16384;
				}
				if (this.r(xPath.L(), "/canRenameDrive") && base.Y())
				{
					iPrivilege |= 32768;
				}
				if (this.r(xPath.L(), "/canShare") && base.Y())
				{
					iPrivilege |= 65536;
				}
				if (this.r(xPath.L(), "/canTrashChildren") && base.Y())
				{
					iPrivilege |= 131072;
				}
				Result.i(iPrivilege);
			}
			if (this.r(BaseSharedDrivePath, "/createdTime"))
			{
				Result.N(this.E());
			}
			if (this.r(BaseSharedDrivePath, "/hidden"))
			{
				Result.t(base.Y());
			}
			if (this.r(BaseSharedDrivePath, "/id"))
			{
				Result.D(this.E());
			}
			if (this.r(BaseSharedDrivePath, "/name"))
			{
				Result.Y(this.E());
			}
			if (this.r(BaseSharedDrivePath, "/restrictions"))
			{
				TextBuffer xPath = new TextBuffer();
				xPath.k(BaseSharedDrivePath);
				xPath.B("/restrictions");
				// The restriction bits use the same 1, 2, 4, 8 layout that
				// UpdateSharedDriveRestrictions accepts.
				int iRestriction = 0;
				if (this.r(xPath.L(), "/adminManagedRestrictions") && base.Y())
				{
					iRestriction |= 1;
				}
				if (this.r(xPath.L(), "/copyRequiresWriterPermission") && base.Y())
				{
					iRestriction |= 2;
				}
				if (this.r(xPath.L(), "/domainUsersOnly") && base.Y())
				{
					iRestriction |= 4;
				}
				if (this.r(xPath.L(), "/driveMembersOnly") && base.Y())
				{
					iRestriction |= 8;
				}
				Result.j(iRestriction);
			}
		}
		/// <summary>
		/// Returns 0 and updates ekp when IF finds 308 in the KB() status and the Range header
		/// holds a dash after its first character; otherwise returns 600, and callers rethrow on a
		/// positive result. The next offset is the number after the dash plus one, so Range
		/// bytes=0-1023 gives 1024.
		/// </summary>
		private int CheckResumeOffset()
		{
			TextBuffer xHeader = new TextBuffer();
			TextBuffer xIndex = new TextBuffer();
			xIndex.k(this.KB());
			if (xIndex.IF("308") > 0)
			{
				xHeader.k(this.sX("Range"));
				if (xHeader.q() > 0)
				{
					int i = xHeader.IF("-");
					if (i > 0)
					{
						xHeader.h(i + 1);
						this.ekp = xHeader.G() + 1;
						return 0;
					}
				}
			}
			return 600;
		}
		/// <summary>
		/// Starts a resumable session. Headers for the total size (when base.c) and the content
		/// type (when given) are added to the Zw() text. The request goes to /upload/drive/v3/files
		/// with uploadType=resumable and the esd.G() metadata: method code 2 for a new file, or 7
		/// with ExistingId appended. The original header text is restored even on failure, and the
		/// Location header becomes resumeUrl; an empty one raises 600.
		/// </summary>
		private void CreateUploadSession(long FileSize, string FileMIMEType, string ExistingId)
		{
			TextBuffer xUrl = new TextBuffer();
			TextBuffer xRequest = new TextBuffer();
			TextBuffer xOriginalRequest = new TextBuffer();
			xOriginalRequest.k(this.Zw());
			xRequest.k(this.Zw());
			// The CRLF added when IA reports false keeps the new header lines apart from the
			// existing text.
			if (xRequest.q() > 0 && xRequest.IA("\r\n") == false)
			{
				xRequest.B("\r\n");
			}
			if (base.c)
			{
				xRequest.B("X-Upload-Content-Length");
				xRequest.B(": ");
				xRequest.P(FileSize);
				xRequest.B("\r\n");
			}
			if (((EmptyArrays)this).A(FileMIMEType) != 0)
			{
				xRequest.B("X-Upload-Content-Type");
				xRequest.B(": ");
				xRequest.B(FileMIMEType);
				xRequest.B("\r\n");
			}
			xUrl.k("/upload/drive/v3/files");
			if (((EmptyArrays)this).A(ExistingId) > 0)
			{
				xUrl.D('/');
				xUrl.Ju(ExistingId);
			}
			this.z("supportsAllDrives", "true");
			this.z("uploadType", "resumable");
			this.VKa(xRequest.L());
			try
			{
				this.dZ(xUrl.L(), (((EmptyArrays)this).A(ExistingId) == 0 ? 2 : 7), this.esd.G(), false);
			}
			finally
			{
				this.VKa(xOriginalRequest.L());
			}
			this.resumeUrl.k(this.sX("Location"));
			if (this.resumeUrl.q() == 0)
			{
				throw new As4Exception(600, "Failed to create upload session.");
			}
		}
		private void UploadMultipart(string FileName, string MIMEType, FileResource ParentFile, bool WrappedData, string FilePath)
		{
			string xContentType = (((EmptyArrays)this).A(MIMEType) > 0 ? MIMEType : WrappedData && ParentFile != null ? ParentFile.VTe() : "");
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/upload/drive/v3/files");
			if (WrappedData)
			{
				xUrl.D('/');
				xUrl.Ju(ParentFile.VTl());
			}
			MultipartContent xMultipart = new MultipartContent(null, this.edu);
			xMultipart.v();
			ContentPart xMetadataPart = new ContentPart();
			xMetadataPart.s(4);
			xMetadataPart.mA("Content-Type: application/json; charset=UTF-8\r\n");
			xMetadataPart.mP(StringHelper.qI(this.esd.G()));
			xMultipart.KP().Add(xMetadataPart);
			ContentPart xFilePart = new ContentPart();
			if (((EmptyArrays)this).A(FilePath) > 0)
			{
				xFilePart.mG(FilePath);
			}
			else if (this.eku != null)
			{
				xFilePart.mk(this.eku);
			}
			else if (this.I.A() > 0)
			{
				xFilePart.mG(((ContentSource)this).N());
			}
			else if (this.mediaContent.D() > 0)
			{
				xFilePart.e = this.mediaContent.u();
			}
			xFilePart.s(4);
			xFilePart.mA("Content-Type: " + (((EmptyArrays)this).A(xContentType) > 0 ? xContentType : "application/octet-stream") + "\r\n");
			xMultipart.KP().Add(xFilePart);
			xMultipart.F();
			this.z("supportsAllDrives", "true");
			this.z("uploadType", "multipart");
			this.VKJ("multipart/related; boundary=\"" + xMultipart.Kt() + "\"");
			this.VKa("");
			byte[] xBuffer = xMultipart.KG();
			this.sK(xBuffer.Length);
			this.SendMediaRequest(xUrl.L(), (WrappedData ? 7 : 2), xBuffer, xBuffer.Length, true);
		}
		/// <summary>
		/// The shared path behind RenameResource and RemoveResource. A resume (base.c with ekp
		/// above 0) without resumeUrl is rejected with 609. When FF() holds, the content goes
		/// through dH to the path from sQ and sE removes it in finally. Zero-size content gives a
		/// metadata-only request, multipart for updates with useMultipartUpload and no revision;
		/// otherwise the bytes go through a resumable session. Content type, Zw() text, log level
		/// and ekx are restored on every exit.
		/// </summary>
		private void UploadResource(string FileName, string MIMEType, FileResource ParentFile, bool ConvertToExisting)
		{
			if (base.c && this.ekp > 0 && this.resumeUrl.q() == 0)
			{
				throw new As4Exception(609, "ResumeURL must be set before attempting to resume an upload.");
			}
			this.Fs();
			TextBuffer xSaveFilePath = new TextBuffer();
			bool xDeleteSavedFile = false;
			long xFileSize = this.sY(this.mediaContent);
			if ((xFileSize > 0 || this.eku != null) && this.FF())
			{
				this.sQ(xSaveFilePath);
				this.dH(xSaveFilePath.L(), true, this.mediaContent, this.eku);
				xDeleteSavedFile = true;
				xFileSize = this.sG(xSaveFilePath.L());
			}
			TextBuffer xCurrentContentType = new TextBuffer();
			TextBuffer xCurrentContentTransfer = new TextBuffer();
			int xCurrentLogLevel = this.Ku();
			try
			{
				xCurrentContentType.k(this.Zl());
				xCurrentContentTransfer.k(this.Zw());
				this.FO();
				this.ekx = true;
				if (ConvertToExisting)
				{
					// An update sends the resource's own MIME type only when there is content; a
					// metadata-only update leaves mimeType empty.
					this.WriteFileMetadata(ParentFile.VTw(), (xFileSize > 0 ? ParentFile.VTe() : ""), ParentFile, true);
				}
				else
				{
					this.WriteFileMetadata(FileName, MIMEType, ParentFile, false);
				}
				if (xFileSize == 0)
				{
					if (ConvertToExisting && this.useMultipartUpload && this.revisionId.q() == 0)
					{
						this.UploadMultipart(FileName, MIMEType, ParentFile, true, xSaveFilePath.L());
					}
					else
					{
						TextBuffer xUrl = new TextBuffer();
						xUrl.k("/drive/v3/files");
						if (ConvertToExisting)
						{
							xUrl.D('/');
							xUrl.Ju(ParentFile.VTl());
							if (this.revisionId.q() > 0)
							{
								xUrl.B("/revisions/");
								xUrl.Ju(this.revisionId.L());
							}
						}
						else
						{
							this.sK(0);
						}
						this.z("supportsAllDrives", "true");
						this.v(xUrl.L(), (ConvertToExisting ? 7 : 2), this.esd.G());
					}
				}
				else
				{
					// A resume with base.c set and ekp above 0 reuses resumeUrl instead of
					// creating a new session.
					if (!(base.c && this.ekp > 0))
					{
						this.CreateUploadSession(xFileSize, MIMEType, (ConvertToExisting ? ParentFile.VTl() : ""));
					}

					this.VKJ(MIMEType);
					if (base.c)
					{
						this.uC(0);
						this.W(xFileSize, this.mediaContent, xSaveFilePath.L());
					}
					else
					{
						this.UploadContent(xFileSize, xSaveFilePath.L());
					}
				}
			}
			finally
			{
				if (xDeleteSavedFile)
				{
					this.sE(xSaveFilePath.L());
				}
				this.VKJ(xCurrentContentType.L());
				this.VKa(xCurrentContentTransfer.L());
				this.uC(xCurrentLogLevel);
				this.ekx = false;
				this.ResetRequest();
			}
		}
		/// <summary>
		/// Sends a body holding only trashed set to Delete, with method code 7, and asks for just
		/// id and trashed in return.
		/// </summary>
		private void SetTrashed(string Id, bool Delete)
		{
			TextBuffer xUrl = new TextBuffer();
			xUrl.k("/drive/v3/files");
			xUrl.D('/');
			xUrl.Ju(Id);
			this.z("supportsAllDrives", "true");
			this.z("fields", "id,trashed");
			base.j();
			this.esd.mB();
			this.G("trashed", Delete);
			this.esd.mq();
			this.v(xUrl.L(), 7, this.esd.G());
		}
		/// <summary>
		/// Maps the native MIME type passed in ResultMimeType to an export MIME type in the same
		/// buffer and a suffix in SuffixList. Docs, drawings, sheets and slides use their
		/// ExportFormat settings: a setting containing a comma takes the branch that reads
		/// ResultMimeType from the setting itself, a known extension maps to a fixed type, and any
		/// other value raises 202. Forms and scripts have fixed zip and json exports. For other
		/// types the buffers go through v() and no suffix is made.
		/// </summary>
		private void GetExportMimeType(TextBuffer ResultMimeType, TextBuffer SuffixList)
		{
			TextBuffer xExtensions = new TextBuffer();
			int iSeparatorIndex;
			if (ResultMimeType.z("application/vnd.google-apps.document"))
			{
				xExtensions.k(this.docsExportFormat.L());
				if (xExtensions.Ix('.') == 0)
				{
					xExtensions.h(1);
				}
				iSeparatorIndex = xExtensions.Ix(',');
				if (iSeparatorIndex != -1)
				{
					ResultMimeType.k(xExtensions.JA(iSeparatorIndex + 1));
					xExtensions.i(0, iSeparatorIndex);
				}
				else if (this.j(xExtensions.L(), "docx") == 0)
				{
					ResultMimeType.k("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
				}
				else if (this.j(xExtensions.L(), "epub") == 0)
				{
					ResultMimeType.k("application/epub+zip");
				}
				else if (this.j(xExtensions.L(), "htm") == 0 || this.j(xExtensions.L(), "html") == 0)
				{
					ResultMimeType.k("text/html");
				}
				else if (this.j(xExtensions.L(), "odt") == 0)
				{
					ResultMimeType.k("application/vnd.oasis.opendocument.text");
				}
				else if (this.j(xExtensions.L(), "pdf") == 0)
				{
					ResultMimeType.k("application/pdf");
				}
				else if (this.j(xExtensions.L(), "rtf") == 0)
				{
					ResultMimeType.k("application/rtf");
				}
				else if (this.j(xExtensions.L(), "txt") == 0)
				{
					ResultMimeType.k("text/plain");
				}
				else if (this.j(xExtensions.L(), "zip") == 0)
				{
					ResultMimeType.k("application/zip");
				}
				else
				{
					throw new As4Exception(202, "Invalid value set for DocsExportFormat setting.");
				}
			}
			else if (ResultMimeType.z("application/vnd.google-apps.drawing"))
			{
				xExtensions.k(this.drawingsExportFormat.L());
				if (xExtensions.Ix('.') == 0)
				{
					xExtensions.h(1);
				}
				iSeparatorIndex = xExtensions.Ix(',');
				if (iSeparatorIndex != -1)
				{
					ResultMimeType.k(xExtensions.JA(iSeparatorIndex + 1));
					xExtensions.i(0, iSeparatorIndex);
				}
				else if (this.j(xExtensions.L(), "jpg") == 0 || this.j(xExtensions.L(), "jpeg") == 0)
				{
					ResultMimeType.k("image/jpeg");
				}
				else if (this.j(xExtensions.L(), "pdf") == 0)
				{
					ResultMimeType.k("application/pdf");
				}
				else if (this.j(xExtensions.L(), "png") == 0)
				{
					ResultMimeType.k("image/png");
				}
				else if (this.j(xExtensions.L(), "svg") == 0)
				{
					ResultMimeType.k("");
				}
				else
				{
					throw new As4Exception(202, "Invalid value set for DrawingsExportFormat setting.");
				}
			}
			else if (ResultMimeType.z("application/vnd.google-apps.form"))
			{
				ResultMimeType.k("application/zip");
				xExtensions.k("zip");
			}
			else if (ResultMimeType.z("application/vnd.google-apps.script"))
			{
				ResultMimeType.k("application/vnd.google-apps.script+json");
				xExtensions.k("json");
			}
			else if (ResultMimeType.z("application/vnd.google-apps.spreadsheet"))
			{
				xExtensions.k(this.sheetsExportFormat.L());
				if (xExtensions.Ix('.') == 0)
				{
					xExtensions.h(1);
				}
				iSeparatorIndex = xExtensions.Ix(',');
				if (iSeparatorIndex != -1)
				{
					ResultMimeType.k(xExtensions.JA(iSeparatorIndex + 1));
					xExtensions.i(0, iSeparatorIndex);
				}
				else if (this.j(xExtensions.L(), "csv") == 0)
				{
					ResultMimeType.k("text/csv");
				}
				else if (this.j(xExtensions.L(), "ods") == 0)
				{
					ResultMimeType.k("application/vnd.oasis.opendocument.spreadsheet");
				}
				else if (this.j(xExtensions.L(), "pdf") == 0)
				{
					ResultMimeType.k("application/pdf");
				}
				else if (this.j(xExtensions.L(), "tsv") == 0)
				{
					ResultMimeType.k("text/tab-separated-values");
				}
				else if (this.j(xExtensions.L(), "xlsx") == 0)
				{
					ResultMimeType.k("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
				}
				else if (this.j(xExtensions.L(), "zip") == 0)
				{
					ResultMimeType.k("application/zip");
				}
				else
				{
					throw new As4Exception(202, "Invalid value set for SheetsExportFormat setting.");
				}
			}
			else if (ResultMimeType.z("application/vnd.google-apps.presentation"))
			{
				xExtensions.k(this.slidesExportFormat.L());
				if (xExtensions.Ix('.') == 0)
				{
					xExtensions.h(1);
				}
				iSeparatorIndex = xExtensions.Ix(',');
				if (iSeparatorIndex != -1)
				{
					ResultMimeType.k(xExtensions.JA(iSeparatorIndex + 1));
					xExtensions.i(0, iSeparatorIndex);
				}
				else if (this.j(xExtensions.L(), "odp") == 0)
				{
					ResultMimeType.k("application/vnd.oasis.opendocument.presentation");
				}
				else if (this.j(xExtensions.L(), "pdf") == 0)
				{
					ResultMimeType.k("application/pdf");
				}
				else if (this.j(xExtensions.L(), "pptx") == 0)
				{
					ResultMimeType.k("application/vnd.openxmlformats-officedocument.presentationml.presentation");
				}
				else if (this.j(xExtensions.L(), "txt") == 0)
				{
					ResultMimeType.k("text/plain");
				}
				else
				{
					throw new As4Exception(202, "Invalid value set for SlidesExportFormat setting.");
				}
			}
			else
			{
				ResultMimeType.v();
				SuffixList.v();
			}
			// A suffix is made only from a non-empty extension, for example "." and pdf for a docs
			// setting of pdf.
			if (xExtensions.q() > 0)
			{
				SuffixList.k(".");
				SuffixList.B(xExtensions.L());
			}
		}
		/// <summary>
		/// Sends the whole file as a single range on the session, Content-Range bytes
		/// 0-(size-1)/size, so 500 bytes give bytes 0-499/500. resumeUrl is used as an absolute
		/// address, and Fg() runs in finally.
		/// </summary>
		private void UploadContent(long FileSize, string OriginalFilePath)
		{
			this.SetContentRangeHeaders(FileSize, 0, FileSize - 1, FileSize);
			bool xHaveLocalFile = this.si(OriginalFilePath);
			if (xHaveLocalFile == false || this.mediaContent.D() != 0)
			{
				try
				{
					this.sK(FileSize);
					this.absoluteUrl = true;
					if (xHaveLocalFile)
					{
						this.SendMediaRequest(this.resumeUrl.L(), 5, this.mediaContent.u(), this.mediaContent.D(), true);
					}
					else
					{
						this.v(this.resumeUrl.L(), 5, "");
					}
				}
				finally
				{
					this.Fg();
				}
			}
		}
		/// <summary>
		/// Sends one chunk starting at ekp; for example, ekp 1024 with Buffer.D() of 512 and 4096
		/// in total gives bytes 1024-1535/4096. On success ekp becomes NumberOfBytes. On failure
		/// absoluteUrl is cleared, and a 308 reply with a Range header updates ekp through
		/// CheckResumeOffset instead of raising.
		/// </summary>
		protected internal override void UploadChunk(ByteBuffer Buffer, long NumberOfBytes)
		{
			this.absoluteUrl = true;
			this.SetContentRangeHeaders(Buffer.D(), this.ekp, this.ekp + Buffer.D() - 1, NumberOfBytes);
			try
			{
				this.SendMediaRequest(this.resumeUrl.L(), 5, Buffer.u(), Buffer.D(), true);
				this.ekp = NumberOfBytes;
			}
			catch (As4Exception)
			{
				this.absoluteUrl = false;
				if (this.CheckResumeOffset() > 0)
				{
					throw;
				}
			}
		}
		/// <summary>
		/// Produces Content-Length: BufferSize and Content-Range: bytes
		/// OffsetBegin-OffsetEnd/NumberOfBytes, each line ending in CRLF, and passes the text to
		/// VKa.
		/// </summary>
		private void SetContentRangeHeaders(long BufferSize, long OffsetBegin, long OffsetEnd, long NumberOfBytes)
		{
			TextBuffer xRequest = new TextBuffer();
			xRequest.k("Content-Length: ");
			xRequest.P(BufferSize);
			xRequest.B("\r\nContent-Range: bytes ");
			xRequest.P(OffsetBegin);
			xRequest.D('-');
			xRequest.P(OffsetEnd);
			xRequest.D('/');
			xRequest.P(NumberOfBytes);
			xRequest.B("\r\n");
			this.VKa(xRequest.L());
		}
		/// <summary>
		/// Combines every q entry in ekw into one, then adds the query filters. The first loop runs
		/// backwards so RemoveAt does not shift entries still to be visited; entries are wrapped in
		/// parentheses and joined with and, so q=A queued before q=B yields (B) and (A).
		/// iQueryIndex relies on z adding the merged q at the end of ekw. A q filter Y then makes
		/// ((B) and (A)) and (Y); with no q present, the first q filter becomes the entry. Other
		/// filters are added unchanged.
		/// </summary>
		private void MergeQueryParameters()
		{
			TextBuffer xText = new TextBuffer();
			int i = this.ekw.Count - 1;
			while (i >= 0)
			{
				QueryParameter currentAssignment = (QueryParameter)this.ekw[i];
				if (((EmptyArrays)this).C(currentAssignment.u(), "q") == 0)
				{
					if (xText.q() > 0)
					{
						xText.B(" and ");
					}
					xText.D('(');
					xText.B(currentAssignment.A());
					xText.D(')');
					this.ekw.RemoveAt(i);
				}
				i--;
			}
			int iQueryIndex = -1;
			if (xText.q() > 0)
			{
				iQueryIndex = this.ekw.Count;
				this.z("q", xText.L());
			}
			i = 0;
			while (i < this.queryFilters.Count)
			{
				QueryParameter xAssignment = (QueryParameter)this.queryFilters[i];
				if (((EmptyArrays)this).C(xAssignment.u(), "q") == 0)
				{
					if (iQueryIndex >= 0)
					{
						if (((EmptyArrays)this).A(xAssignment.A()) > 0)
						{
							QueryParameter incomingRange = (QueryParameter)this.ekw[iQueryIndex];
							TextBuffer xNormalizedText = new TextBuffer();
							xNormalizedText.D('(');
							xNormalizedText.B(incomingRange.A());
							xNormalizedText.B(") and (");
							xNormalizedText.B(xAssignment.A());
							xNormalizedText.D(')');
							incomingRange.j(xNormalizedText.L());
						}
					}
					else
					{
						iQueryIndex = this.ekw.Count;
						this.z(xAssignment.u(), xAssignment.A());
					}
				}
				else
				{
					this.z(xAssignment.u(), xAssignment.A());
				}
				i++;
			}
		}
		/// <summary>
		/// Assembles the URL in ParameterList: hostName, with a trailing slash trimmed, or nothing
		/// when absoluteUrl is set, followed by XmlCommand. After MergeQueryParameters, a query
		/// string inside the path is cut off and its pairs are re-added through z, so a resume URL
		/// keeps its own parameters. A pair without "=" or ending in "=" gets an empty value, and
		/// one starting with "=" is dropped. A q in the path is added after merging, so it is not
		/// combined with the others.
		/// </summary>
		private void BuildUrl(string XmlCommand, TextBuffer ParameterList)
		{
			int i;
			if (this.absoluteUrl == false)
			{
				ParameterList.k(this.hostName.L());
				if (ParameterList.IA("/"))
				{
					ParameterList.i(0, ParameterList.q() - 1);
				}
			}
			else
			{
				ParameterList.v();
			}
			ParameterList.B(XmlCommand);
			ParameterList.k();
			this.MergeQueryParameters();
			i = ParameterList.Ix('?');
			if (i > -1)
			{
				StringList xTmpList = new StringList();
				this.L(ParameterList.JA(i + 1), "&", xTmpList);
				ParameterList.i(0, i);
				TextBuffer xParameterTag = new TextBuffer();
				TextBuffer xParameterValue = new TextBuffer();
				i = 0;
				while (i < xTmpList.k())
				{
					xParameterTag.k(xTmpList.E(i));
					int xSeparator = xParameterTag.Ix('=');
					if (xSeparator < 0 || xSeparator >= xParameterTag.q() - 1)
					{
						xParameterValue.v();
						this.z(xParameterTag.L(), xParameterValue.L());
					}
					else if (xSeparator > 0)
					{
						xParameterValue.k(xParameterTag.JA(xSeparator + 1));
						xParameterTag.i(0, xSeparator);
						this.z(xParameterTag.L(), xParameterValue.L());
					}
					i++;
				}
			}
			i = 0;
			while (i < this.ekw.Count)
			{
				QueryParameter xAssignment = (QueryParameter)this.ekw[i];
				ParameterList.D(i > 0 ? '&' : '?');
				ParameterList.Ju(xAssignment.u());
				ParameterList.D('=');
				ParameterList.Ju(xAssignment.A());
				i++;
			}
		}
		/// <summary>
		/// A negative WriteDataLength means the whole array. When oauth.i() holds and no payload
		/// was set through SetPayload, the value from oauth.t() is installed, after oauth.k(false)
		/// when oauth.N() holds, so an explicit payload wins. In finally, FO() is skipped while ekx
		/// is true, because the multi-request operations that set ekx call FO() themselves; FY()
		/// and ResetRequest always run.
		/// </summary>
		protected internal override void SendMediaRequest(string XmlCommand, int HttpMethod, byte[] WriteData, int WriteDataLength, bool IsMultiPart)
		{
			if(WriteDataLength < 0)
			{
				WriteDataLength = WriteData.Length;
			}
			if (this.oauth.i() && this.payload.q() == 0)
			{
				if (this.oauth.N())
				{
					this.oauth.k(false);
				}
				base.SetPayload(this.oauth.t());
			}
			TextBuffer xParameterList = new TextBuffer();
			try
			{
				this.BuildUrl(XmlCommand, xParameterList);
				base.xg(xParameterList.L());
				this.j(WriteData, 0, WriteDataLength);
				this.x(HttpMethod, IsMultiPart);
			}
			finally
			{
				if (!this.ekx)
				{
					this.FO();
				}
				this.FY();
				this.ResetRequest();
			}
		}
		/// <summary>
		/// While keepRequestState is true nothing is reset: neither absoluteUrl nor the base
		/// request state.
		/// </summary>
		protected internal override void ResetRequest()
		{
			if(!this.keepRequestState)
			{
				this.absoluteUrl = false;
				base.ResetRequest();
			}
		}
		/// <summary>
		/// Always throws. The reply body is parsed as JSON for /json/error/message, with a fixed
		/// fallback text when parsing fails. Messages that Io matches with Invalid Credentials or
		/// Login Required raise 603; all others raise 600.
		/// </summary>
		protected internal override void HandleError(TextBuffer ConnectionResult)
		{
			TextBuffer xMessageText = new TextBuffer();
			base.x();
			try
			{
				base.X.x(ConnectionResult.L());
				base.X.mY();
				base.X.o("/json/error/message");
				xMessageText.k(base.X.mP());
			}
			catch (Exception)
			{
				xMessageText.k("Unable to parse the response error from the received data.");
			}
			if (xMessageText.Io("Invalid Credentials") || xMessageText.Io("Login Required"))
			{
				throw new As4Exception(603, xMessageText.L());
			}
			throw new As4Exception(600, xMessageText.L());
		}
		public void NotifyChange(string Token, string FileId, bool Removed, string DriveId, int Type)
		{
			// Each Notify method forwards to listener only when it is set, so with an environment
			// that does not implement IDriveListener the parse loops report nothing.
			if (this.listener != null)
			{
				this.listener.NotifyChange(Token, FileId, Removed, DriveId, Type);
			}
		}
		public override void NotifyBatch(int Counter, int TotalCounter, bool[] Abort)
		{
			if (this.listener != null)
			{
				this.listener.NotifyBatch(Counter, TotalCounter, Abort);
			}
		}
		public void NotifyPermission(string Id, int PermissionId, int Type, string EmailAddress, string Domain, bool AllowFileDiscovery)
		{
			if (this.listener != null)
			{
				this.listener.NotifyPermission(Id, PermissionId, Type, EmailAddress, Domain, AllowFileDiscovery);
			}
		}
		public void NotifyFile(string Id, string MIMEType, string FileExtension, string Name, int Collection, string Md5checksum, string CreatedTime, string ModifiedTime, long Size, bool Trashed)
		{
			if (this.listener != null)
			{
				this.listener.NotifyFile(Id, MIMEType, FileExtension, Name, Collection, Md5checksum, CreatedTime, ModifiedTime, Size, Trashed);
			}
		}
		public void NotifySharedDrive(string Id, string LightMode, string DarkMode, bool Default, int Restrictions, int Capabilities)
		{
			if (this.listener != null)
			{
				this.listener.NotifySharedDrive(Id, LightMode, DarkMode, Default, Restrictions, Capabilities);
			}
		}
	}
}
