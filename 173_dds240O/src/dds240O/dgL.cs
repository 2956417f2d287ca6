/*
 * Implements a Drive v3 REST client that lists, copies, creates, deletes, downloads, exports and
 * uploads files, and raises an event for each listed file. Settings are read and written by name
 * through Gc, and ResetState restores their defaults. Every request goes through pp, which builds
 * the URL with BuildRequestUrl and MergeQueryParams and gets a token from the oauth helper when no
 * access token is stored. Downloads of native documents go through ResolveExportFormat to choose
 * an export MIME type. Uploads send a metadata-only request when there is no content; otherwise
 * they open a resumable session and send the content in one request or in chunks through jI.
 */
using System;
namespace dds240O
{
	internal class dgL : dtj, dLk, Oqg, Ls
	{
		private bool includeFolderProperties;

		private bool includeItemsFromAllDrives;

		/// <summary>
		/// Allowed values are 0 to 2. In ListResourcesCore, 1 adds a q filter that excludes
		/// folders, 2 adds one that keeps only folders, and 0 adds no filter.
		/// </summary>
		private int listResourcesMode;

		/// <summary>
		/// Allowed values are 0 to 3. GetCorpora maps them to user, domain, drive and allDrives.
		/// Scope 2 also needs sharedDriveId, and scopes 2 and 3 always send
		/// includeItemsFromAllDrives.
		/// </summary>
		private int listResourcesScope;

		/// <summary>
		/// -1 means no limit is set; otherwise the value is 1 to 100, enforced by C.
		/// </summary>
		private int maxPermissionResults;

		/// <summary>
		/// -1 leaves pageSize out of the list request; otherwise the value is 1 to 1000 and is sent
		/// as pageSize.
		/// </summary>
		private int maxResults;

		private int reservedLimit;

		/// <summary>
		/// -1 or 1 to 100, enforced by g(int).
		/// </summary>
		private int maxSharedDriveResults;

		/// <summary>
		/// Replaced after every listing with the response's incompleteSearch flag, or false when
		/// the flag is missing.
		/// </summary>
		private bool searchIncomplete;

		private bool transferOwnership;

		private bool useDomainAdminAccess;

		private dgU oauth;

		/// <summary>
		/// While true, BuildRequestUrl does not put hostUrl in front of the path. This is needed
		/// because upload requests pass the absolute resumeUrl as their path. fr clears it unless
		/// keepRequestState is set.
		/// </summary>
		private bool requestUsesFullUrl;

		/// <summary>
		/// Set only while ExportFile runs its first request, so that fr keeps the request state
		/// between that request and the download request that follows it.
		/// </summary>
		private bool keepRequestState;

		private dgs auxiliaryState = new dgs();

		private dRs auxItems = new dRs();

		/// <summary>
		/// Receives the results of a secondary listing so that the primary resources collection is
		/// left as it is.
		/// </summary>
		private dRs nextPageResources = new dRs();

		private dRs auxItems2 = new dRs();

		/// <summary>
		/// Extra query parameters added through R(name, value). MergeQueryParams appends them on
		/// every request, and any q entries among them are ANDed into the single q filter.
		/// </summary>
		private dRs queryParams = new dRs();

		/// <summary>
		/// Results of the primary listing. IconLink, NormalizedFileName and ResourceKey read
		/// entries here by index. Y(resourceId) looks files up by id here, and the first entry
		/// serves as a metadata template for folder creation and new uploads.
		/// </summary>
		private dRs resources = new dRs();

		private dRs auxItems3 = new dRs();

		private WLk accessToken = new WLk();

		private WLk auxText1 = new WLk();

		/// <summary>
		/// Page token for the secondary listing, kept apart from pageToken.
		/// </summary>
		private WLk secondaryPageToken = new WLk();

		/// <summary>
		/// An export format may be given as an extension, with or without a leading dot, or as
		/// "extension,mimetype". ResolveExportFormat reads all four export format fields.
		/// </summary>
		private WLk docsExportFormat = new WLk();

		private WLk drawingsExportFormat = new WLk();

		private WLk sheetsExportFormat = new WLk();

		private WLk slidesExportFormat = new WLk();

		private WLk auxText2 = new WLk();

		private WLk auxText3 = new WLk();

		private IIW transferBuffer = new IIW();

		private WLk pageToken = new WLk();

		private WLk auxText4 = new WLk();

		/// <summary>
		/// Filled from the Location header of the upload session response. Single and chunked
		/// uploads send their content to this absolute URL.
		/// </summary>
		private WLk resumeUrl = new WLk();

		private WLk sharedDriveId = new WLk();

		private WLk auxText5 = new WLk();

		/// <summary>
		/// The value "default" makes list requests send the built-in field list. Any other value is
		/// sent as the fields parameter unchanged, and "*" is what IncludeAllFields stores.
		/// </summary>
		private WLk requestedFields = new WLk();

		/// <summary>
		/// When this value is not empty, it takes the place of the template's createdTime in folder
		/// creation and uploads.
		/// </summary>
		private WLk clientCreatedTime = new WLk();

		/// <summary>
		/// When this value is not empty, it takes the place of the template's modifiedTime in
		/// copies, folder creation and uploads.
		/// </summary>
		private WLk clientModifiedTime = new WLk();

		/// <summary>
		/// When this value is not empty, delete, download, metadata and zero-length update requests
		/// address /revisions/{revisionId} under the file path.
		/// </summary>
		private WLk revisionId = new WLk();

		/// <summary>
		/// Set only when the owner implements dLk. When it is null, the event methods at the end of
		/// the class do nothing.
		/// </summary>
		private dLk eventSink = null;

		/// <summary>
		/// Base for every relative request path. BuildRequestUrl removes one trailing slash before
		/// adding the path.
		/// </summary>
		private WLk hostUrl = new WLk();

		public dgL(object owner, object settings) : base(owner, settings)
		{
			if (owner is dLk)
			{
				eventSink = (dLk)owner;
			}
			// The oauth helper receives this instance and the authorization endpoint, token
			// endpoint and Drive scope. ResetState passes the same three values again, so a reset
			// keeps them.
			oauth = new dgU(null, settings, this);
			oauth.g("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
			ResetState();
		}

		private void ResetState()
		{
			requestUsesFullUrl = false;
			includeFolderProperties = false;
			// This is the only flag that defaults to true, so listings include items from all
			// drives unless the setting is turned off.
			includeItemsFromAllDrives = true;
			listResourcesMode = 0;
			listResourcesScope = 0;
			// -1 is the "not set" value for every limit, and each limit setter accepts it.
			maxPermissionResults = -1;
			maxResults = -1;
			maxSharedDriveResults = -1;
			searchIncomplete = false;
			keepRequestState = false;
			transferOwnership = false;
			useDomainAdminAccess = false;
			reservedLimit = -1;
			this.yI("application/json");
			auxiliaryState.x();
			auxItems.Clear();
			nextPageResources.Clear();
			auxText1.h();
			secondaryPageToken.h();
			docsExportFormat.J("docx");
			drawingsExportFormat.J("png");
			sheetsExportFormat.J("xlsx");
			slidesExportFormat.J("pptx");
			hostUrl.J("https://www.googleapis.com");
			auxText2.h();
			auxItems2.Clear();
			auxText3.h();
			queryParams.Clear();
			resources.Clear();
			transferBuffer.B();
			pageToken.h();
			// "default" selects the built-in field list in ApplyFieldsParam.
			requestedFields.J("default");
			resumeUrl.h();
			sharedDriveId.h();
			auxItems3.Clear();
			auxText5.h();
			clientCreatedTime.h();
			clientModifiedTime.h();
			auxText4.h();
			revisionId.h();
			accessToken.h();
			oauth.g("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
		}

		/// <summary>
		/// The token is kept in accessToken as well as passed to the base class. While accessToken
		/// is not empty, pp does not ask the oauth helper for a token.
		/// </summary>
		public override void Vp(string token)
		{
			accessToken.J(token);
			base.Vp(token);
		}

		public override string fO()
		{
			return accessToken.R();
		}

		/// <summary>
		/// Stores the continuation token for the secondary listing. ListResourcesCore replaces it
		/// after each secondary page, with an empty string when the response has no nextPageToken.
		/// </summary>
		public void F(string token)
		{
			secondaryPageToken.J(token);
		}

		public int P()
		{
			return listResourcesMode;
		}

		public void h(int mode)
		{
			// Rejects values outside 0 to 2 with error 202 and leaves the current mode unchanged.
			if (mode < 0 || mode > 2)
			{
				throw new WIk(202, "ListResourcesMode must be set to 0, 1, or 2.");
			}
			listResourcesMode = mode;
		}

		public int a()
		{
			return listResourcesScope;
		}

		public void P(int scope)
		{
			if (scope < 0 || scope > 3)
			{
				throw new WIk(202, "ListResourcesScope must be set to 0, 1, 2, or 3.");
			}
			listResourcesScope = scope;
		}

		public int B()
		{
			return maxPermissionResults;
		}

		public void C(int value)
		{
			// Accepts -1 or 1 to 100. For example, 0 and 101 both throw error 202.
			if (!((value == -1 || value >= 1) && value <= 100))
			{
				throw new WIk(202, "Valid values for MaxPermissionResults are -1 or 1-100 (inclusive).");
			}
			maxPermissionResults = value;
		}

		public int i()
		{
			return maxResults;
		}

		public void v(int value)
		{
			// Accepts -1 or 1 to 1000. For example, 0 and 1001 both throw error 202.
			if (!((value == -1 || value >= 1) && value <= 1000))
			{
				throw new WIk(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = value;
		}

		public int h()
		{
			return maxSharedDriveResults;
		}

		public void g(int value)
		{
			if (!((value == -1 || value >= 1) && value <= 100))
			{
				throw new WIk(202, "Valid values for MaxSharedDriveResults are -1 or 1-100 (inclusive).");
			}
			maxSharedDriveResults = value;
		}

		public dRs U()
		{
			return queryParams;
		}

		public string d()
		{
			return pageToken.R();
		}

		public void o(string token)
		{
			pageToken.J(token);
		}

		public dRs m()
		{
			return resources;
		}

		public string k()
		{
			return sharedDriveId.R();
		}

		public void i(string driveId)
		{
			sharedDriveId.J(driveId);
		}

		/// <summary>
		/// Resets the base class first and then restores every local default, including the export
		/// formats and hostUrl.
		/// </summary>
		public override void yI()
		{
			base.yI();
			ResetState();
		}

		/// <summary>
		/// Looks up a setting by name. In each branch, when setting.a() is true the branch returns
		/// the current value; otherwise it stores the setting's value and ends at the final return
		/// of an empty string. Names not matched here go to the oauth helper and then to the base
		/// class.
		/// </summary>
		protected internal override string Gc(IWP setting)
		{
			int index;
			if (setting.F("ClientCreatedTime"))
			{
				if (setting.a())
				{
					return clientCreatedTime.R();
				}
				clientCreatedTime.J(setting.d());
			}
			else if (setting.F("ClientModifiedTime"))
			{
				if (setting.a())
				{
					return clientModifiedTime.R();
				}
				clientModifiedTime.J(setting.d());
			}
			else if (setting.F("DocsExportFormat"))
			{
				if (setting.a())
				{
					return docsExportFormat.R();
				}
				docsExportFormat.J(setting.d());
			}
			else if (setting.F("DrawingsExportFormat"))
			{
				if (setting.a())
				{
					return drawingsExportFormat.R();
				}
				drawingsExportFormat.J(setting.d());
			}
			else if (setting.F("HostName") || setting.F("URL"))
			{
				if (setting.a())
				{
					return hostUrl.R();
				}
				hostUrl.J(setting.d());
			}
			else if (setting.F("IconLink") && setting.a())
			{
				index = setting.m();
				if (index < 0 || index >= resources.Count)
				{
					throw new WIk(605, "Invalid index.");
				}
				return ((dgA)resources[index]).T();
			}
			else if (setting.F("IncludeFolderProperties"))
			{
				if (setting.a())
				{
					// Boolean settings return the text "True" or "False".
					return includeFolderProperties ? "True" : "False";
				}
				includeFolderProperties = setting.R();
			}
			else if (setting.F("IncludeItemsFromAllDrives"))
			{
				if (setting.a())
				{
					return includeItemsFromAllDrives ? "True" : "False";
				}
				includeItemsFromAllDrives = setting.R();
			}
			else if (setting.F("ListResourcesMode"))
			{
				if (setting.a())
				{
					return P().ToString();
				}
				// Writes go through the validating setter, so an out-of-range value throws error
				// 202 here too.
				h(setting.s());
			}
			else if (setting.F("ListResourcesScope"))
			{
				if (setting.a())
				{
					return a().ToString();
				}
				P(setting.s());
			}
			else if (setting.F("MaxPermissionResults"))
			{
				if (setting.a())
				{
					return B().ToString();
				}
				C(setting.s());
			}
			else if (setting.F("MaxResults"))
			{
				if (setting.a())
				{
					return i().ToString();
				}
				v(setting.s());
			}
			else if (setting.F("MaxSharedDriveResults"))
			{
				if (setting.a())
				{
					return h().ToString();
				}
				g(setting.s());
			}
			else if (setting.F("NormalizedFileName") && setting.a())
			{
				index = setting.m();
				if (index < 0 || index >= resources.Count)
				{
					throw new WIk(605, "Invalid index.");
				}
				WLk normalizedName = new WLk();
				GetNormalizedFileName((dgA)resources[index], normalizedName);
				return normalizedName.R();
			}
			else if (setting.F("ResourceKey") && setting.a())
			{
				index = setting.m();
				if (index < 0 || index >= resources.Count)
				{
					throw new WIk(605, "Invalid index.");
				}
				return ((dgA)resources[index]).Sn();
			}
			else if (setting.F("SearchIncomplete") && setting.a())
			{
				return searchIncomplete.ToString();
			}
			else if (setting.F("SharedDriveId"))
			{
				if (setting.a())
				{
					return k();
				}
				i(setting.d());
			}
			else if (setting.F("SheetsExportFormat"))
			{
				if (setting.a())
				{
					return sheetsExportFormat.R();
				}
				sheetsExportFormat.J(setting.d());
			}
			else if (setting.F("SlidesExportFormat"))
			{
				if (setting.a())
				{
					return slidesExportFormat.R();
				}
				slidesExportFormat.J(setting.d());
			}
			else if (setting.F("TransferOwnership"))
			{
				if (setting.a())
				{
					return transferOwnership ? "True" : "False";
				}
				transferOwnership = setting.R();
			}
			else if (setting.F("UseDomainAdminAccess"))
			{
				if (setting.a())
				{
					return useDomainAdminAccess ? "True" : "False";
				}
				useDomainAdminAccess = setting.R();
			}
			else if (setting.F("IncludeAllFields"))
			{
				if (setting.a())
				{
					return requestedFields.d("*") ? "True" : "False";
				}
				if (setting.R())
				{
					requestedFields.J("*");
				}
				else
				{
					requestedFields.J("default");
				}
			}
			else if (setting.F("RequestedFields"))
			{
				if (setting.a())
				{
					return requestedFields.R();
				}
				requestedFields.J(setting.d());
			}
			else if (setting.F("RevisionId"))
			{
				if (setting.a())
				{
					return revisionId.R();
				}
				revisionId.J(setting.d());
			}
			else if (oauth != null && oauth.Q(setting))
			{
				return oauth.m(setting);
			}
			else if (setting.F("LogLevel"))
			{
				if (!setting.a())
				{
					oauth.m(setting);
				}
				return base.Gc(setting);
			}
			else
			{
				return base.Gc(setting);
			}
			return "";
		}

		/// <summary>
		/// The parameter is kept in queryParams and added to every later request by
		/// MergeQueryParams.
		/// </summary>
		public void R(string name, string value)
		{
			this.k(queryParams, name, value, false);
		}

		/// <summary>
		/// Validates the id and the new name, then builds /drive/v3/files/{resourceId}/copy. The
		/// comma-separated parentIds become the parents list of the JSON body, which also carries
		/// the name and clientModifiedTime. The return value is the id read from the response at
		/// /json/id.
		/// </summary>
		public string Y(string resourceId, string newName, string parentIds)
		{
			h(resourceId, "Must specify a resource Id when calling this method.", true);
			n(newName, "Must specify a new name when calling this method.");
			WLk path = new WLk();
			IIk parents = new IIk();
			path.J("/drive/v3/files");
			path.o('/');
			path.To(resourceId);
			path.T("/copy");
			U(parentIds, ",", parents);
			Y("supportsAllDrives", "true");
			base.a();
			base.j.xt();
			v("name", newName);
			d("parents", parents, 2);
			C("modifiedTime", clientModifiedTime.R(), 2);
			base.j.xh();
			m(path.R(), 2, base.j.x());
			v("/json/id");
			return J();
		}

		/// <summary>
		/// Creates a folder by sending the folder MIME type with the name, the parents split from
		/// the comma-separated parentIds, and the client times. The new id is read from /json/id.
		/// </summary>
		public string x(string folderName, string parentIds)
		{
			n(folderName, "Must specify a name when calling this method.");
			IIk parents = new IIk();
			U(parentIds, ",", parents);
			Y("supportsAllDrives", "true");
			base.a();
			base.j.xt();
			v("kind", "drive#file");
			v("name", folderName);
			v("mimeType", "application/vnd.google-apps.folder");
			d("parents", parents, 2);
			C("createdTime", clientCreatedTime.R(), 2);
			C("modifiedTime", clientModifiedTime.R(), 2);
			// Takes the description, starred flag and times from resources[0]. For each time, an
			// empty string is passed in place of the template's value when the matching client
			// time is set.
			if (includeFolderProperties && resources.Count > 0)
			{
				dgA template = (dgA)resources[0];
				C("createdTime", (clientCreatedTime.l() > 0 ? "" : template.n()), 2);
				C("description", template.Q(), 2);
				C("modifiedTime", (clientModifiedTime.l() > 0 ? "" : template.U()), 2);
				C("starred", template.SC() ? "true" : "", 4);
			}
			base.j.xh();
			m("/drive/v3/files", 2, base.j.x());
			v("/json/id");
			return J();
		}

		/// <summary>
		/// Addresses the file, or its revision when revisionId is set, and sends request code 6
		/// with an empty body.
		/// </summary>
		public void x(string resourceId)
		{
			h(resourceId, "Must specify a resource Id when calling this method.", true);
			WLk path = new WLk();
			path.J("/drive/v3/files");
			path.o('/');
			path.To(resourceId);
			Y("supportsAllDrives", "true");
			if (revisionId.l() > 0)
			{
				path.T("/revisions/");
				path.To(revisionId.R());
			}
			m(path.R(), 6, "");
		}

		/// <summary>
		/// Fetches only mimeType and size and rejects folders with error 607. An explicit
		/// exportMimeType is used as given. When it is empty, the file's own MIME type goes through
		/// ResolveExportFormat, which clears both values for types that are not native documents,
		/// and the raw content is downloaded.
		/// </summary>
		public void h(string resourceId, string exportMimeType)
		{
			h(resourceId, "Must specify a resource Id when calling this method.", true);
			dgA resource = new dgA();
			FetchMetadata(resourceId, "mimeType,size", resource);
			if (resource.SP() == 1)
			{
				throw new WIk(607, "The specified resource is a folder and cannot be downloaded.");
			}
			WLk mimeType = new WLk();
			WLk extension = new WLk();
			mimeType.J(exportMimeType);
			if (mimeType.l() == 0)
			{
				mimeType.J(resource.P());
				ResolveExportFormat(mimeType, extension);
			}
			if (mimeType.l() > 0)
			{
				// Only the resolved path sets an extension, so the local file name is changed only
				// when exportMimeType was empty. For example, a document with DocsExportFormat
				// "docx" saved to "report" gets ".docx" added, unless the local name already ends
				// with that extension.
				if (((OzX)this).B.F() > 0 && extension.l() > 0)
				{
					WLk localFile = new WLk();
					WLk expectedExtension = new WLk();
					localFile.J(((OzX)this).B.R());
					expectedExtension.TG(extension);
					localFile.i();
					expectedExtension.i();
					if (!localFile.TT(expectedExtension.R()))
					{
						((OzX)this).B.F(extension.R());
						this.VO(((OzX)this).B);
					}
				}
				ExportFile(resourceId, mimeType.R());
			}
			else
			{
				DownloadFile(resourceId, resource.SQ());
			}
		}

		public void R()
		{
			ListResourcesCore(false);
		}

		public void T(string resourceId)
		{
			h(resourceId, "Must specify a resource Id when calling this method.", true);
			// The resource must already be in the resources collection, normally from an earlier
			// listing. It supplies the name, metadata and id of the update.
			dgA resource = Y(resourceId);
			if (resource == null)
			{
				WLk message = new WLk();
				message.J("Could not find an item in the Resource");
				message.T("s collection property");
				message.T(" with the specified resource Id.");
				throw new WIk(604, message.R());
			}
			UploadCore("", "", resource, true);
		}

		public string l(string fileName, string mimeType)
		{
			n(fileName, "Must specify a file name to use as the new resource name when calling this method.");
			// resources[0], when present, provides the description, starred flag, times and
			// parents of the new file. Afterwards the new id is stored on it in the same way
			// ParseResource stores /id.
			dgA template = ((resources.Count > 0) ? ((dgA)resources[0]) : null);
			UploadCore(fileName, mimeType, template, false);
			v("/json/id");
			if (template != null)
			{
				template.n(J());
			}
			return J();
		}

		private void ApplyFieldsParam(string defaultFields)
		{
			// "default" sends the built-in field list passed in. Any other value, "*" included, is
			// sent as given.
			if (requestedFields.d("default"))
			{
				Y("fields", defaultFields);
			}
			else
			{
				E("fields", requestedFields.R());
			}
		}

		/// <summary>
		/// Builds the JSON body for uploads. copyRequiresWriterPermission is left out for folders.
		/// Only creation adds parents and createdTime, and only an update adds trashed. For each
		/// time, an empty string is passed in place of the template's value when the matching
		/// client time is set.
		/// </summary>
		private void BuildMetadataJson(string name, string mimeType, dgA resource, bool update)
		{
			base.a();
			base.j.xt();
			v("kind", "drive#file");
			v("name", name);
			C("mimeType", mimeType, 2);
			if (resource != null)
			{
				if (resource.SP() != 1)
				{
					d("copyRequiresWriterPermission", resource.R());
				}
				C("description", resource.Q(), 2);
				C("modifiedTime", (clientModifiedTime.l() > 0 ? "" : resource.U()), 2);
				d("starred", resource.SC());
				if (!update)
				{
					IIk parents = new IIk();
					C("createdTime", (clientCreatedTime.l() > 0 ? "" : resource.n()), 2);
					U(resource.SR(), ",", parents);
					d("parents", parents, 2);
				}
				if (update)
				{
					d("trashed", resource.So());
				}
			}
			if (!update)
			{
				C("createdTime", clientCreatedTime.R(), 2);
			}
			C("modifiedTime", clientModifiedTime.R(), 2);
			base.j.xh();
		}

		private void DownloadFile(string resourceId, long size)
		{
			WLk path = new WLk();
			WLk headers = new WLk();
			WLk savedHeaders = new WLk();
			try
			{
				// The current extra headers are saved so that the finally block can restore them
				// after the Range header is added.
				savedHeaders.J(fM());
				path.J("/drive/v3/files");
				path.o('/');
				path.To(resourceId);
				Y("alt", "media");
				Y("supportsAllDrives", "true");
				Ps(true);
				if (revisionId.l() > 0)
				{
					path.T("/revisions/");
					path.To(revisionId.R());
				}
				// A positive efb resumes a download. For example, efb 1024 adds the header "Range:
				// bytes=1024-". A newline is added before it when the existing headers do not end
				// with one.
				if (efb > 0L)
				{
					headers.J(fM());
					if (headers.l() > 0 && !headers.TT("\r\n"))
					{
						headers.T("\r\n");
					}
					headers.T("Range: bytes=");
					headers.m(efb);
					headers.T("-\r\n");
					Vt(headers.R());
				}
				C(true, size);
				d(path.R(), 1, "", false);
			}
			finally
			{
				Vt(savedHeaders.R());
				xV();
			}
			U(transferBuffer, true);
		}

		/// <summary>
		/// Runs two requests. The first, with request code 3, asks for bytes=0- without compression
		/// so that its Content-Length can be read. The second, with request code 1, fetches the
		/// content. keepRequestState stops fr from resetting the state between the two.
		/// </summary>
		private void ExportFile(string resourceId, string mimeType)
		{
			xD();
			WLk path = new WLk();
			try
			{
				path.J("/drive/v3/files");
				path.o('/');
				path.To(resourceId);
				path.T("/export");
				Y("mimeType", mimeType);
				Y("supportsAllDrives", "true");
				k("Range", "bytes=0-");
				k("Accept-Encoding", "identity");
				keepRequestState = true;
				d(path.R(), 3, "", false);
				keepRequestState = false;
				C(false, J(Pd("Content-Length")));
				d(path.R(), 1, "", false);
			}
			finally
			{
				keepRequestState = false;
				xV();
			}
			// Runs only when there is no local file and efe is null, which leaves the exported
			// data in transferBuffer.
			if (((OzX)this).B.F() == 0 && efe == null)
			{
				PO(transferBuffer);
			}
		}

		/// <summary>
		/// Does a linear search of resources and returns the first entry whose id compares equal,
		/// or null. The result is only as current as the last primary listing.
		/// </summary>
		protected internal dgA Y(string resourceId)
		{
			for (int index = 0; index < resources.Count; index++)
			{
				dgA resource = (dgA)resources[index];
				if (((Ozk)this).n(resourceId, resource.o()) == 0)
				{
					return resource;
				}
			}
			return null;
		}

		private void GetCorpora(int scope, WLk corpora)
		{
			switch (scope)
			{
			case 3:
				corpora.J("allDrives");
				break;
			case 2:
				corpora.J("drive");
				break;
			case 1:
				corpora.J("domain");
				break;
			// Scope 0 and any value outside 1 to 3 map to "user". The scope setter keeps the value
			// within 0 to 3.
			default:
				corpora.J("user");
				break;
			}
		}

		/// <summary>
		/// Copies the resource's name and, for native documents, adds the export extension when the
		/// name does not already end with it. For example, a spreadsheet named "Budget" with
		/// SheetsExportFormat "xlsx" becomes "Budget.xlsx". Other names are returned unchanged, and
		/// an invalid export format setting throws error 202.
		/// </summary>
		private void GetNormalizedFileName(dgA resource, WLk fileName)
		{
			WLk mimeType = new WLk();
			WLk extension = new WLk();
			fileName.J(resource.Sg());
			mimeType.J(resource.P());
			if (fileName.l() > 0 && mimeType.l() > 0)
			{
				ResolveExportFormat(mimeType, extension);
				if (mimeType.l() > 0 && extension.l() > 0)
				{
					WLk lowerName = new WLk();
					WLk lowerExtension = new WLk();
					lowerName.TG(fileName);
					lowerExtension.TG(extension);
					lowerName.i();
					lowerExtension.i();
					if (!lowerName.TT(lowerExtension.R()))
					{
						fileName.T(extension.R());
					}
				}
			}
		}

		/// <summary>
		/// Sets base.A so that pp skips its xC call while the metadata request runs. The finally
		/// block clears the flag even when the fetch throws.
		/// </summary>
		protected internal void d(string resourceId, string fields, dgA resource)
		{
			try
			{
				base.A = true;
				xC();
				FetchMetadata(resourceId, fields, resource);
			}
			finally
			{
				base.A = false;
			}
		}

		private void FetchMetadata(string resourceId, string fields, dgA resource)
		{
			WLk path = new WLk();
			path.J("/drive/v3/files");
			path.o('/');
			path.To(resourceId);
			E("fields", fields);
			// A revision request leaves out supportsAllDrives and is parsed by ParseRevision
			// instead of ParseResource.
			if (revisionId.l() > 0)
			{
				path.T("/revisions/");
				path.To(revisionId.R());
			}
			else
			{
				Y("supportsAllDrives", "true");
			}
			m(path.R(), 1, "");
			if (revisionId.l() > 0)
			{
				ParseRevision("/json", resource);
			}
			else
			{
				ParseResource("/json", resource);
			}
		}

		private void ListResourcesCore(bool secondary)
		{
			// Checked before any parameter is added, so a failed call leaves the query unchanged.
			if (listResourcesScope == 2 && sharedDriveId.l() == 0)
			{
				throw new WIk(604, "SharedDrive must be set to a valid shared drive Id when ListResourcesScope is set to 2.");
			}
			WLk corpora = new WLk();
			Y("supportsAllDrives", "true");
			GetCorpora(listResourcesScope, corpora);
			Y("corpora", corpora.R());
			ApplyFieldsParam("files(copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink),nextPageToken,incompleteSearch");
			E("pageToken", secondary ? secondaryPageToken.R() : pageToken.R());
			Q(maxResults != -1, "pageSize", maxResults);
			// Scopes 2 and 3 send includeItemsFromAllDrives even when the setting is false.
			g(listResourcesScope >= 2 || includeItemsFromAllDrives, "includeItemsFromAllDrives", "true");
			g(listResourcesScope == 2, "driveId", sharedDriveId.R());
			// These q filters are added to efh. MergeQueryParams later combines them with any user
			// q.
			if (listResourcesMode == 1)
			{
				k(efh, "q", "mimeType != 'application/vnd.google-apps.folder'", true);
			}
			else if (listResourcesMode == 2)
			{
				k(efh, "q", "mimeType = 'application/vnd.google-apps.folder'", true);
			}
			m("/drive/v3/files", 1, "");
			// When eer is set and a page token was sent, the collection is kept and the new page
			// is appended to it. Otherwise the collection is cleared before parsing.
			if (secondary && !(eer && secondaryPageToken.l() != 0))
			{
				nextPageResources.Clear();
			}
			else if (!(eer && pageToken.l() != 0))
			{
				resources.Clear();
			}
			ParseResourceList(secondary);
			if (secondary)
			{
				// Without a nextPageToken the token becomes empty, which marks the last page.
				F(base.F("/json/nextPageToken") ? J() : "");
			}
			else
			{
				o(base.F("/json/nextPageToken") ? J() : "");
			}
			searchIncomplete = base.F("/json/incompleteSearch") && g();
		}

		private void ParseRevision(string basePath, dgA resource)
		{
			// Revisions are given type 2, unlike files, which ParseResource gives type 0 or 1.
			// Only id, mimeType, modifiedTime, originalFilename, md5Checksum and size are read.
			resource.qg(2);
			if (J(basePath, "/id"))
			{
				resource.n(J());
			}
			if (J(basePath, "/mimeType"))
			{
				resource.g(J());
			}
			if (J(basePath, "/modifiedTime"))
			{
				resource.m(J());
			}
			if (J(basePath, "/originalFilename"))
			{
				resource.J(J());
			}
			if (J(basePath, "/md5Checksum"))
			{
				resource.s(J());
			}
			if (J(basePath, "/size"))
			{
				resource.qw(base.R());
			}
		}

		private void ParseResourceList(bool secondary)
		{
			WLk path = new WLk();
			path.J("/json/files");
			v(path.R());
			int count = Q();
			for (int index = 0; index < count; index++)
			{
				dgA resource = new dgA();
				path.J("/json/files");
				path.T("/[");
				// Paths to array elements start at 1. For example, index 0 reads
				// "/json/files/[1]".
				path.C(index + 1);
				path.o(']');
				ParseResource(path.R(), resource);
				if (secondary)
				{
					nextPageResources.Add(resource);
				}
				else
				{
					resources.Add(resource);
				}
				// Raises the per-file event as each entry is added, so handlers see the files in
				// response order.
				t(resource.o(), resource.Sg(), resource.C(), resource.Q(), resource.SP(), resource.ST(), resource.n(), resource.U(), resource.SQ(), resource.So());
			}
		}

		private void ParseResource(string basePath, dgA resource)
		{
			if (J(basePath, "/copyRequiresWriterPermission"))
			{
				resource.B(!g());
			}
			if (J(basePath, "/createdTime"))
			{
				resource.d(J());
			}
			if (J(basePath, "/description"))
			{
				resource.T(J());
			}
			if (J(basePath, "/fullFileExtension"))
			{
				resource.w(J());
			}
			if (J(basePath, "/iconLink"))
			{
				resource.k(J());
			}
			if (J(basePath, "/id"))
			{
				resource.n(J());
			}
			if (J(basePath, "/md5Checksum"))
			{
				resource.s(J());
			}
			if (J(basePath, "/mimeType"))
			{
				resource.g(J());
				// The type is 1 when mimeType equals the folder MIME type and 0 otherwise. The
				// download method and BuildMetadataJson rely on this value.
				resource.qg(((Ozk)this).n(resource.P(), "application/vnd.google-apps.folder") != 0 ? 0 : 1);
			}
			if (J(basePath, "/modifiedTime"))
			{
				resource.m(J());
			}
			if (J(basePath, "/name"))
			{
				resource.i(J());
			}
			if (J(basePath, "/originalFilename"))
			{
				resource.J(J());
			}
			// Only the first owner is read.
			if (J(basePath, "/owners/[1]/displayName"))
			{
				resource.C(J());
			}
			if (J(basePath, "/owners/[1]/emailAddress"))
			{
				resource.qB(J());
			}
			if (J(basePath, "/parents"))
			{
				WLk parentsPath = new WLk();
				parentsPath.J(basePath);
				parentsPath.T("/parents");
				IIk parents = new IIk();
				int count = Q();
				for (int index = 1; index <= count; index++)
				{
					U(parentsPath.R(), index);
					parents.v(J());
				}
				// parentsPath is reused as the output buffer: the parent ids are joined with
				// commas, the same form that the copy and folder methods split again.
				w(parents, ",", parentsPath);
				resource.qd(parentsPath.R());
			}
			if (J(basePath, "/driveId"))
			{
				resource.qn(J());
			}
			if (J(basePath, "/resourceKey"))
			{
				resource.qT(J());
			}
			if (J(basePath, "/size"))
			{
				resource.qw(base.R());
			}
			if (J(basePath, "/starred"))
			{
				resource.qk(g());
			}
			if (J(basePath, "/trashed"))
			{
				resource.qs(g());
			}
			if (J(basePath, "/viewedByMe"))
			{
				resource.qm(g());
			}
			if (J(basePath, "/webViewLink"))
			{
				resource.qi(J());
			}
		}

		/// <summary>
		/// Returns 0 after a resumable-upload status containing "308" whose Range header has a
		/// dash. efb is then set to the last byte plus one. For example, "bytes=0-524287" gives efb
		/// 524288. In every other case it returns 600.
		/// </summary>
		private int RecoverUploadOffset()
		{
			WLk range = new WLk();
			WLk status = new WLk();
			status.J(AR());
			if (status.Tq("308") > 0)
			{
				range.J(Pd("Range"));
				if (range.l() > 0)
				{
					int dash = range.Tq("-");
					if (dash > 0)
					{
						range.E(dash + 1);
						efb = range.U() + 1;
						return 0;
					}
				}
			}
			return 600;
		}

		private void CreateUploadSession(long length, string mimeType, string resourceId)
		{
			WLk path = new WLk();
			WLk headers = new WLk();
			WLk savedHeaders = new WLk();
			savedHeaders.J(fM());
			headers.J(fM());
			if (headers.l() > 0 && !headers.TT("\r\n"))
			{
				headers.T("\r\n");
			}
			// The upload length header is sent only when efd is set. The content type header is
			// sent only when a MIME type is given.
			if (efd)
			{
				headers.T("X-Upload-Content-Length");
				headers.T(": ");
				headers.m(length);
				headers.T("\r\n");
			}
			if (((Ozk)this).U(mimeType) != 0)
			{
				headers.T("X-Upload-Content-Type");
				headers.T(": ");
				headers.T(mimeType);
				headers.T("\r\n");
			}
			path.J("/upload/drive/v3/files");
			if (((Ozk)this).U(resourceId) > 0)
			{
				path.o('/');
				path.To(resourceId);
			}
			Y("supportsAllDrives", "true");
			Y("uploadType", "resumable");
			Vt(headers.R());
			try
			{
				// A new file uses request code 2 on the bare upload path, and an existing id uses
				// code 7 on the path with the id. The saved headers are restored even when the
				// request fails.
				d(path.R(), ((Ozk)this).U(resourceId) == 0 ? 2 : 7, base.j.x(), false);
			}
			finally
			{
				Vt(savedHeaders.R());
			}
			resumeUrl.J(Pd("Location"));
			// Without a Location header there is no session URL to send the content to, so error
			// 600 is thrown.
			if (resumeUrl.l() == 0)
			{
				throw new WIk(600, "Failed to create upload session.");
			}
		}

		private void UploadCore(string fileName, string mimeType, dgA resource, bool update)
		{
			// Resuming needs the session URL from an earlier attempt. With efd set and efb
			// positive, an empty resumeUrl throws error 609 before anything is sent.
			if (efd && efb > 0 && resumeUrl.l() == 0)
			{
				throw new WIk(609, "ResumeURL must be set before attempting to resume an upload.");
			}
			xy();
			WLk tempFile = new WLk();
			bool tempCreated = false;
			long length = PH(transferBuffer);
			// When xQ() is true and there is data or eff is set, the data is first written to a
			// temporary file, and the length is then taken from that file.
			if (!(length <= 0 && eff == null) && xQ())
			{
				Px(tempFile);
				g(tempFile.R(), true, transferBuffer, eff);
				tempCreated = true;
				length = Pk(tempFile.R());
			}
			WLk savedContentType = new WLk();
			WLk savedHeaders = new WLk();
			int savedMode = AZ();
			try
			{
				savedContentType.J(fX());
				savedHeaders.J(fM());
				xC();
				base.A = true;
				if (update)
				{
					// With no content, the MIME type is passed as empty, so a metadata-only update
					// does not change the file's type.
					BuildMetadataJson(resource.Sg(), (length > 0L) ? resource.P() : "", resource, true);
				}
				else
				{
					BuildMetadataJson(fileName, mimeType, resource, false);
				}
				// Zero-length content is sent as a metadata-only request to the files path. An
				// update addresses the id, or its revision when one is set.
				if (length == 0L)
				{
					WLk path = new WLk();
					path.J("/drive/v3/files");
					if (update)
					{
						path.o('/');
						path.To(resource.o());
						if (revisionId.l() > 0)
						{
							path.T("/revisions/");
							path.To(revisionId.R());
						}
					}
					else
					{
						PA(0L);
					}
					Y("supportsAllDrives", "true");
					m(path.R(), update ? 7 : 2, base.j.x());
				}
				else
				{
					// A resumed upload (efd set and efb positive) reuses the existing resumeUrl
					// instead of opening a new session.
					if (!(efd && efb > 0))
					{
						CreateUploadSession(length, mimeType, update ? resource.o() : "");
					}
					yI(mimeType);
					if (efd)
					{
						kt(0);
						Y(length, transferBuffer, tempFile.R());
					}
					else
					{
						UploadSingleRequest(length, tempFile.R());
					}
				}
			}
			finally
			{
				// Deletes the temporary file and restores the content type, headers, mode and
				// base.A, whether or not the upload succeeded.
				if (tempCreated)
				{
					Pm(tempFile.R());
				}
				yI(savedContentType.R());
				Vt(savedHeaders.R());
				kt(savedMode);
				base.A = false;
				fr();
			}
		}

		/// <summary>
		/// Maps a native document MIME type to its export MIME type and sets the matching extension
		/// with a leading dot. Forms and scripts have fixed formats. Any other type clears both
		/// values, which makes callers download the raw content.
		/// </summary>
		private void ResolveExportFormat(WLk mimeType, WLk extension)
		{
			WLk format = new WLk();
			int comma;
			if (mimeType.d("application/vnd.google-apps.document"))
			{
				format.J(docsExportFormat.R());
				// Removes a leading dot, so ".pdf" works the same as "pdf".
				if (format.TY('.') == 0)
				{
					format.E(1);
				}
				// The custom form "extension,mimetype" bypasses the list below. For example,
				// "md,text/markdown" gives the MIME type text/markdown and the extension ".md".
				if ((comma = format.TY(',')) != -1)
				{
					mimeType.J(format.TJ(comma + 1));
					format.s(0, comma);
				}
				else if (B(format.R(), "docx") == 0)
				{
					mimeType.J("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
				}
				else if (B(format.R(), "epub") == 0)
				{
					mimeType.J("application/epub+zip");
				}
				else if (B(format.R(), "htm") == 0 || B(format.R(), "html") == 0)
				{
					mimeType.J("text/html");
				}
				else if (B(format.R(), "odt") == 0)
				{
					mimeType.J("application/vnd.oasis.opendocument.text");
				}
				else if (B(format.R(), "pdf") == 0)
				{
					mimeType.J("application/pdf");
				}
				else if (B(format.R(), "rtf") == 0)
				{
					mimeType.J("application/rtf");
				}
				else if (B(format.R(), "txt") == 0)
				{
					mimeType.J("text/plain");
				}
				else if (B(format.R(), "zip") == 0)
				{
					mimeType.J("application/zip");
				}
				else
				{
					throw new WIk(202, "Invalid value set for DocsExportFormat setting.");
				}
			}
			else if (mimeType.d("application/vnd.google-apps.drawing"))
			{
				format.J(drawingsExportFormat.R());
				if (format.TY('.') == 0)
				{
					format.E(1);
				}
				if ((comma = format.TY(',')) != -1)
				{
					mimeType.J(format.TJ(comma + 1));
					format.s(0, comma);
				}
				else if (B(format.R(), "jpg") == 0 || B(format.R(), "jpeg") == 0)
				{
					mimeType.J("image/jpeg");
				}
				else if (B(format.R(), "pdf") == 0)
				{
					mimeType.J("application/pdf");
				}
				else if (B(format.R(), "png") == 0)
				{
					mimeType.J("image/png");
				}
				else if (B(format.R(), "svg") == 0)
				{
					mimeType.J("");
				}
				else
				{
					throw new WIk(202, "Invalid value set for DrawingsExportFormat setting.");
				}
			}
			else if (mimeType.d("application/vnd.google-apps.form"))
			{
				mimeType.J("application/zip");
				format.J("zip");
			}
			else if (mimeType.d("application/vnd.google-apps.script"))
			{
				mimeType.J("application/vnd.google-apps.script+json");
				format.J("json");
			}
			else if (mimeType.d("application/vnd.google-apps.spreadsheet"))
			{
				format.J(sheetsExportFormat.R());
				if (format.TY('.') == 0)
				{
					format.E(1);
				}
				if ((comma = format.TY(',')) != -1)
				{
					mimeType.J(format.TJ(comma + 1));
					format.s(0, comma);
				}
				else if (B(format.R(), "csv") == 0)
				{
					mimeType.J("text/csv");
				}
				else if (B(format.R(), "ods") == 0)
				{
					mimeType.J("application/vnd.oasis.opendocument.spreadsheet");
				}
				else if (B(format.R(), "pdf") == 0)
				{
					mimeType.J("application/pdf");
				}
				else if (B(format.R(), "tsv") == 0)
				{
					mimeType.J("text/tab-separated-values");
				}
				else if (B(format.R(), "xlsx") == 0)
				{
					mimeType.J("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
				}
				else if (B(format.R(), "zip") == 0)
				{
					mimeType.J("application/zip");
				}
				else
				{
					throw new WIk(202, "Invalid value set for SheetsExportFormat setting.");
				}
			}
			else if (mimeType.d("application/vnd.google-apps.presentation"))
			{
				format.J(slidesExportFormat.R());
				if (format.TY('.') == 0)
				{
					format.E(1);
				}
				if ((comma = format.TY(',')) != -1)
				{
					mimeType.J(format.TJ(comma + 1));
					format.s(0, comma);
				}
				else if (B(format.R(), "odp") == 0)
				{
					mimeType.J("application/vnd.oasis.opendocument.presentation");
				}
				else if (B(format.R(), "pdf") == 0)
				{
					mimeType.J("application/pdf");
				}
				else if (B(format.R(), "pptx") == 0)
				{
					mimeType.J("application/vnd.openxmlformats-officedocument.presentationml.presentation");
				}
				else if (B(format.R(), "txt") == 0)
				{
					mimeType.J("text/plain");
				}
				else
				{
					throw new WIk(202, "Invalid value set for SlidesExportFormat setting.");
				}
			}
			else
			{
				mimeType.h();
				extension.h();
			}
			if (format.l() > 0)
			{
				extension.J(".");
				extension.T(format.R());
			}
		}

		/// <summary>
		/// Sends the whole content in one request to resumeUrl, for example with "Content-Range:
		/// bytes 0-499/500" for 500 bytes. When PI reports data but transferBuffer holds none,
		/// nothing is sent.
		/// </summary>
		private void UploadSingleRequest(long length, string tempFile)
		{
			SetContentRangeHeaders(length, 0L, length - 1, length);
			bool hasData = PI(tempFile);
			if (hasData && transferBuffer.J() == 0)
			{
				return;
			}
			try
			{
				PA(length);
				requestUsesFullUrl = true;
				if (hasData)
				{
					pp(resumeUrl.R(), 5, transferBuffer.Y(), transferBuffer.J(), true);
				}
				else
				{
					m(resumeUrl.R(), 5, "");
				}
			}
			finally
			{
				xU();
			}
		}

		/// <summary>
		/// Sends one chunk to resumeUrl starting at efb and moves efb to endOffset only after the
		/// request succeeds. For example, efb 0 with a 100-byte chunk gives "bytes 0-99/100" when
		/// endOffset is 100.
		/// </summary>
		protected internal override void jI(IIW chunk, long endOffset)
		{
			requestUsesFullUrl = true;
			SetContentRangeHeaders(chunk.J(), efb, efb + chunk.J() - 1, endOffset);
			try
			{
				pp(resumeUrl.R(), 5, chunk.Y(), chunk.J(), true);
				efb = endOffset;
			}
			catch (WIk)
			{
				requestUsesFullUrl = false;
				// A 308 reply with a Range header is treated as progress: the exception is
				// swallowed and efb is set from the server's Range value. Any other failure is
				// thrown again.
				if (RecoverUploadOffset() > 0)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Passes the headers to Vt as one text block, with each header ending in a newline.
		/// </summary>
		private void SetContentRangeHeaders(long contentLength, long start, long end, long total)
		{
			WLk headers = new WLk();
			headers.J("Content-Length: ");
			headers.m(contentLength);
			headers.T("\r\nContent-Range: bytes ");
			headers.m(start);
			headers.o('-');
			headers.m(end);
			headers.o('/');
			headers.m(total);
			headers.T("\r\n");
			Vt(headers.R());
		}

		private void MergeQueryParams()
		{
			WLk filter = new WLk();
			dOd param;
			// Walks backwards so that RemoveAt does not shift entries not yet visited. Each q
			// entry is wrapped in parentheses and joined with " and ", then the combined q is
			// added again at the end.
			for (int index = efh.Count - 1; index >= 0; index--)
			{
				param = (dOd)efh[index];
				if (((Ozk)this).n(param.g(), "q") == 0)
				{
					if (filter.l() > 0)
					{
						filter.T(" and ");
					}
					filter.o('(');
					filter.T(param.s());
					filter.o(')');
					efh.RemoveAt(index);
				}
			}
			int filterIndex = -1;
			if (filter.l() > 0)
			{
				filterIndex = efh.Count;
				Y("q", filter.R());
			}
			for (int index = 0; index < queryParams.Count; index++)
			{
				param = (dOd)queryParams[index];
				if (((Ozk)this).n(param.g(), "q") == 0)
				{
					// A user q is combined with the existing filter. For example, the folder
					// filter and "name contains 'a'" give "((mimeType = ...)) and (name contains
					// 'a')". Empty user q values are ignored.
					if (filterIndex >= 0)
					{
						if (((Ozk)this).U(param.s()) > 0)
						{
							dOd existing = (dOd)efh[filterIndex];
							WLk combined = new WLk();
							combined.o('(');
							combined.T(existing.s());
							combined.T(") and (");
							combined.T(param.s());
							combined.o(')');
							existing.i(combined.R());
						}
						continue;
					}
					// When there was no filter, the first user q becomes the filter slot that
					// later user q entries are combined into.
					filterIndex = efh.Count;
				}
				Y(param.g(), param.s());
			}
		}

		private void BuildRequestUrl(string path, WLk url)
		{
			if (!requestUsesFullUrl)
			{
				url.J(hostUrl.R());
				if (url.TT("/"))
				{
					url.s(0, url.l() - 1);
				}
			}
			else
			{
				url.h();
			}
			url.T(path);
			url.C();
			MergeQueryParams();
			// A query string already in the path is split at '&' and added again as parameters.
			// Parts that start with '=' are skipped, and parts with no value are added with an
			// empty value.
			int queryStart = url.TY('?');
			if (queryStart > -1)
			{
				IIk parts = new IIk();
				U(url.TJ(queryStart + 1), "&", parts);
				url.s(0, queryStart);
				WLk name = new WLk();
				WLk value = new WLk();
				for (int index = 0; index < parts.x(); index++)
				{
					name.J(parts.Y(index));
					int equals = name.TY('=');
					if (!(equals >= 0 && equals < name.l() - 1))
					{
						value.h();
					}
					else if (equals > 0)
					{
						value.J(name.TJ(equals + 1));
						name.s(0, equals);
					}
					else
					{
						continue;
					}
					Y(name.R(), value.R());
				}
			}
			// The first parameter is preceded by '?' and each later one by '&'.
			for (int index = 0; index < efh.Count; index++)
			{
				dOd param = (dOd)efh[index];
				url.o((index > 0) ? '&' : '?');
				url.To(param.g());
				url.o('=');
				url.To(param.s());
			}
		}

		protected internal override void pp(string path, int method, byte[] body, int length, bool flag)
		{
			if (length < 0)
			{
				length = body.Length;
			}
			// When oauth.m() is true and accessToken is empty, the helper's token is passed to
			// base.Vp rather than to this class's Vp. accessToken therefore stays empty, and the
			// helper is asked again on every request.
			if (oauth.m() && accessToken.l() == 0)
			{
				if (oauth.J())
				{
					oauth.P(false);
				}
				base.Vp(oauth.a());
			}
			WLk url = new WLk();
			try
			{
				BuildRequestUrl(path, url);
				yC(url.R());
				Y(body, 0, length);
				J(method, flag);
			}
			finally
			{
				// While base.A is set, by the metadata fetch in d or by uploads, xC is skipped. xI
				// and fr run after every request.
				if (!base.A)
				{
					xC();
				}
				xI();
				fr();
			}
		}

		protected internal override void fr()
		{
			// While ExportFile keeps the request state, both the full-URL flag and the base reset
			// are skipped.
			if (!keepRequestState)
			{
				requestUsesFullUrl = false;
				base.fr();
			}
		}

		/// <summary>
		/// Reads the message at /json/error/message, or uses a fixed text when the response cannot
		/// be parsed. Messages containing "Invalid Credentials" or "Login Required" give error 603,
		/// and all others give error 600.
		/// </summary>
		protected internal override void VL(WLk response)
		{
			WLk message = new WLk();
			Y();
			try
			{
				base.E.i(response.R());
				base.E.xK();
				base.E.m("/json/error/message");
				message.J(base.E.B());
			}
			catch (System.Exception)
			{
				message.J("Unable to parse the response error from the received data.");
			}
			if (message.TF("Invalid Credentials") || message.TF("Login Required"))
			{
				throw new WIk(603, message.R());
			}
			throw new WIk(600, message.R());
		}

		/// <summary>
		/// Each event method below forwards its arguments to eventSink unchanged, and does nothing
		/// when the owner does not implement dLk.
		/// </summary>
		public void pL(string ae, string af, bool ah, string ai, int aj)
		{
			if (eventSink != null)
			{
				eventSink.pL(ae, af, ah, ai, aj);
			}
		}

		public override void LK(int ae, int af, bool[] ah)
		{
			if (eventSink != null)
			{
				eventSink.LK(ae, af, ah);
			}
		}

		public void c(string ae, int af, int ah, string ai, string aj, bool ak)
		{
			if (eventSink != null)
			{
				eventSink.c(ae, af, ah, ai, aj, ak);
			}
		}

		public void t(string resourceId, string name, string owner, string description, int type, string ak, string createdTime, string modifiedTime, long size, bool trashed)
		{
			if (eventSink != null)
			{
				eventSink.t(resourceId, name, owner, description, type, ak, createdTime, modifiedTime, size, trashed);
			}
		}

		public void b(string ae, string af, string ah, bool ai, int aj, int ak)
		{
			if (eventSink != null)
			{
				eventSink.b(ae, af, ah, ai, aj, ak);
			}
		}
	}
}
