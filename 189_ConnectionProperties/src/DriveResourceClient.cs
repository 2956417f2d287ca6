/*
 * Wraps the Drive v3 REST API to list, copy, create, delete, trash, upload and download or export
 * files. It builds each request's URL and JSON body and reads the JSON reply by path through
 * base-class helpers. Settings live in private fields: ResetState restores their defaults, and
 * ResolveSetting reads and writes them by name before falling through to the auth handler and then
 * to the base class. Listing fills the resources collection page by page, and TrashResource,
 * RenameResource, CreateFolder and the indexed settings read from it afterwards. Uploads open a
 * resumable session whose Location URL is kept in resumeUrl; while absoluteUrl is set, BuildUrl
 * sends to that URL as given, without the host prefix.
 */
using System;

namespace ConnectionProperties
{
	/// <summary>
	/// The four writer-interface methods at the end forward to the owner when the owner implements
	/// IPairWriterLegacy, and do nothing otherwise.
	/// </summary>
	internal class DriveResourceClient : JsonPathNode, IPairWriterLegacy, IValueWriter, IBlockWriter
	{
		private bool includeFolderProperties;
		private bool includeItemsFromAllDrives;
		/// <summary>
		/// Accepts 0 to 2. In ListResources, 1 adds a query for non-folders, 2 adds a query for
		/// folders only, and 0 adds no MIME filter.
		/// </summary>
		private int listResourcesMode;
		/// <summary>
		/// Accepts 0 to 3, which GetCorpora maps to user, domain, drive and allDrives; 2 also needs
		/// sharedDriveId to be set before listing.
		/// </summary>
		private int listResourcesScope;
		private int maxPermissionResults;
		/// <summary>
		/// -1 means no limit: pageSize is sent only when the value is not -1.
		/// </summary>
		private int maxResults;
		private int reservedLimit;
		private int maxSharedDriveResults;
		/// <summary>
		/// Taken from incompleteSearch in the last listing reply; it can only be read through
		/// ResolveSetting.
		/// </summary>
		private bool searchIncomplete;
		private bool transferOwnership;
		private bool useDomainAdminAccess;
		private AuthHandler auth;
		/// <summary>
		/// When true, BuildUrl treats the path as a complete URL (the resume URL). EndTransfer
		/// clears it unless keepConnection is set.
		/// </summary>
		private bool absoluteUrl;
		/// <summary>
		/// While true, the EndTransfer override does nothing, so state survives between the two
		/// requests that ExportResource sends.
		/// </summary>
		private bool keepConnection;
		private RequestOptions requestOptions = new RequestOptions();
		private NodeList permissions = new NodeList();
		/// <summary>
		/// Filled only by ListResources(true); childPageToken tracks its paging.
		/// </summary>
		private NodeList childResources = new NodeList();
		private NodeList sharedDrives = new NodeList();
		/// <summary>
		/// Filters added by callers. MergeQueryParameters copies them into the request, ANDing
		/// every "q" filter into a single q parameter.
		/// </summary>
		private NodeList queryFilters = new NodeList();
		/// <summary>
		/// Filled by listing. TrashResource searches it by id, RenameResource and CreateFolder use
		/// its first item, and the indexed settings read it by position.
		/// </summary>
		private NodeList resources = new NodeList();
		private NodeList revisions = new NodeList();
		/// <summary>
		/// Holds only a value the caller set. While it is non-empty, SendBinaryRequest does not
		/// fetch an OAuth token.
		/// </summary>
		private TextBuilder authorization = new TextBuilder();
		private TextBuilder folderId = new TextBuilder();
		private TextBuilder childPageToken = new TextBuilder();
		/// <summary>
		/// Each export format is either a known extension such as "docx" or a custom
		/// "ext,mime/type" pair; ResolveExportFormat strips one leading dot.
		/// </summary>
		private TextBuilder docsExportFormat = new TextBuilder();
		private TextBuilder drawingsExportFormat = new TextBuilder();
		private TextBuilder sheetsExportFormat = new TextBuilder();
		private TextBuilder slidesExportFormat = new TextBuilder();
		private TextBuilder permissionPageToken = new TextBuilder();
		private TextBuilder sharedDrivePageToken = new TextBuilder();
		/// <summary>
		/// In-memory content, used when no local file or stream is involved in an upload or
		/// download.
		/// </summary>
		private FileContent transferData = new FileContent();
		private TextBuilder nextPageToken = new TextBuilder();
		private TextBuilder revisionPageToken = new TextBuilder();
		/// <summary>
		/// Location header returned by CreateUploadSession; it must be set before an upload can
		/// resume at a nonzero offset.
		/// </summary>
		private TextBuilder resumeUrl = new TextBuilder();
		private TextBuilder sharedDriveId = new TextBuilder();
		private TextBuilder permissionId = new TextBuilder();
		/// <summary>
		/// "default" makes AddFieldsParameter send the caller's built-in field list, "*" is what
		/// IncludeAllFields sets, any other non-empty text is sent as is, and an empty value sends
		/// no fields parameter.
		/// </summary>
		private TextBuilder requestedFields = new TextBuilder();
		/// <summary>
		/// When non-empty, the client times are written into request bodies and take precedence
		/// over the times copied from a DriveFile.
		/// </summary>
		private TextBuilder clientCreatedTime = new TextBuilder();
		private TextBuilder clientModifiedTime = new TextBuilder();
		/// <summary>
		/// When set, metadata, download, delete and metadata-only update requests go to the
		/// files/{id}/revisions/{revisionId} sub-path.
		/// </summary>
		private TextBuilder revisionId = new TextBuilder();
		private IPairWriterLegacy pairWriter = null;
		/// <summary>
		/// Prefix for relative request paths; BuildUrl drops one trailing slash.
		/// </summary>
		private TextBuilder hostName = new TextBuilder();

		public DriveResourceClient(object owner, object context) : base(owner, context)
		{
			// Only an owner implementing IPairWriterLegacy is kept; otherwise pairWriter stays
			// null and the forwarding methods are no-ops.
			if (owner is IPairWriterLegacy)
			{
				pairWriter = (IPairWriterLegacy)owner;
			}
			// The handler is created before ResetState runs, because ResetState calls
			// auth.SetEndpoints again.
			auth = new AuthHandler(null, context, this);
			auth.SetEndpoints("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
			ResetState();
		}

		/// <summary>
		/// Restores every setting and collection to its default; it is called from the constructor
		/// and from ResetAll.
		/// </summary>
		private void ResetState()
		{
			absoluteUrl = false;
			includeFolderProperties = false;
			// Defaults to true, so ListResources sends includeItemsFromAllDrives=true in every
			// scope unless a caller turns it off.
			includeItemsFromAllDrives = true;
			listResourcesMode = 0;
			listResourcesScope = 0;
			maxPermissionResults = -1;
			maxResults = -1;
			maxSharedDriveResults = -1;
			searchIncomplete = false;
			keepConnection = false;
			transferOwnership = false;
			useDomainAdminAccess = false;
			reservedLimit = -1;
			SetContentType("application/json");
			requestOptions.Reset();
			permissions.Clear();
			childResources.Clear();
			folderId.Clear();
			childPageToken.Clear();
			docsExportFormat.Set("docx");
			drawingsExportFormat.Set("png");
			sheetsExportFormat.Set("xlsx");
			slidesExportFormat.Set("pptx");
			hostName.Set("https://www.googleapis.com");
			permissionPageToken.Clear();
			sharedDrives.Clear();
			sharedDrivePageToken.Clear();
			queryFilters.Clear();
			resources.Clear();
			transferData.Clear();
			nextPageToken.Clear();
			// The "default" marker makes AddFieldsParameter use each caller's own field list
			// rather than a custom one.
			requestedFields.Set("default");
			resumeUrl.Clear();
			sharedDriveId.Clear();
			revisions.Clear();
			permissionId.Clear();
			clientCreatedTime.Clear();
			clientModifiedTime.Clear();
			revisionPageToken.Clear();
			revisionId.Clear();
			authorization.Clear();
			auth.SetEndpoints("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
		}

		/// <summary>
		/// The value is kept locally as well as in the base class, so GetAuthorization returns it
		/// and SendBinaryRequest can tell that the caller set one.
		/// </summary>
		public override void SetAuthorization(string value)
		{
			authorization.Set(value);
			base.SetAuthorization(value);
		}

		public override string GetAuthorization()
		{
			return authorization.GetValue();
		}

		/// <summary>
		/// Sets the token for the next child listing; ListResources overwrites it with the reply's
		/// nextPageToken, or with an empty string when the reply has none.
		/// </summary>
		public void SetPageToken(string value)
		{
			childPageToken.Set(value);
		}

		/// <summary>
		/// Returns listResourcesMode; ResolveSetting uses it for the ListResourcesMode setting.
		/// </summary>
		public new int GetPathValue()
		{
			return listResourcesMode;
		}

		public void SetListResourcesMode(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new EdiException(202, "ListResourcesMode must be set to 0, 1, or 2.");
			}
			listResourcesMode = value;
		}

		public int GetListResourcesScope()
		{
			return listResourcesScope;
		}

		public void SetListResourcesScope(int value)
		{
			if (value < 0 || value > 3)
			{
				throw new EdiException(202, "ListResourcesScope must be set to 0, 1, 2, or 3.");
			}
			listResourcesScope = value;
		}

		public int GetMaxPermissionResults()
		{
			return maxPermissionResults;
		}

		public void SetMaxPermissionResults(int value)
		{
			// Accepts -1 or 1 through 100. For example, 0, -5 and 101 all throw, while -1 and 100
			// are stored.
			if (!((value == -1 || value >= 1) && value <= 100))
			{
				throw new EdiException(202, "Valid values for MaxPermissionResults are -1 or 1-100 (inclusive).");
			}
			maxPermissionResults = value;
		}

		public int GetMaxResults()
		{
			return maxResults;
		}

		public void SetMaxResults(int value)
		{
			// Same rule as MaxPermissionResults, with an upper bound of 1000.
			if (!((value == -1 || value >= 1) && value <= 1000))
			{
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = value;
		}

		public int GetMaxSharedDriveResults()
		{
			return maxSharedDriveResults;
		}

		public void SetMaxSharedDriveResults(int value)
		{
			if (!((value == -1 || value >= 1) && value <= 100))
			{
				throw new EdiException(202, "Valid values for MaxSharedDriveResults are -1 or 1-100 (inclusive).");
			}
			maxSharedDriveResults = value;
		}

		/// <summary>
		/// Returns the live queryFilters collection, so changes a caller makes to it apply to the
		/// next URL built.
		/// </summary>
		public new NodeList GetElementName()
		{
			return queryFilters;
		}

		public string GetNextPageToken()
		{
			return nextPageToken.GetValue();
		}

		public void SetNextPageToken(string value)
		{
			nextPageToken.Set(value);
		}

		public NodeList GetResources()
		{
			return resources;
		}

		/// <summary>
		/// GetChildren and SetPathValue read and write sharedDriveId, which the SharedDriveId
		/// setting uses.
		/// </summary>
		public new string GetChildren()
		{
			return sharedDriveId.GetValue();
		}

		public new void SetPathValue(string value)
		{
			sharedDriveId.Set(value);
		}

		public override void ResetAll()
		{
			// The base class is reset first, then the local fields are restored with ResetState.
			base.ResetAll();
			ResetState();
		}

		/// <summary>
		/// Matches the setting name in a fixed order. A write branch stores the value and falls
		/// through to the final return "". IconLink, NormalizedFileName, ResourceKey and
		/// SearchIncomplete match only on a read, so writing one of them passes on to the auth
		/// handler and then to the base class.
		/// </summary>
		protected internal override string ResolveSetting(ChannelRequest setting)
		{
			int index;
			if (setting.IsNamed("ClientCreatedTime"))
			{
				if (setting.IsRead())
				{
					return clientCreatedTime.GetValue();
				}
				clientCreatedTime.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("ClientModifiedTime"))
			{
				if (setting.IsRead())
				{
					return clientModifiedTime.GetValue();
				}
				clientModifiedTime.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("DocsExportFormat"))
			{
				if (setting.IsRead())
				{
					return docsExportFormat.GetValue();
				}
				docsExportFormat.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("DrawingsExportFormat"))
			{
				if (setting.IsRead())
				{
					return drawingsExportFormat.GetValue();
				}
				drawingsExportFormat.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("HostName") || setting.IsNamed("URL"))
			{
				if (setting.IsRead())
				{
					return hostName.GetValue();
				}
				hostName.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("IconLink") && setting.IsRead())
			{
				index = setting.GetIndex();
				// Indexed settings are checked against resources, so a listing must come first; an
				// index such as 5 with three listed items throws.
				if (index < 0 || index >= resources.Count)
				{
					throw new EdiException(605, "Invalid index.");
				}
				return ((DriveFile)resources[index]).GetIconLink();
			}
			else if (setting.IsNamed("IncludeFolderProperties"))
			{
				if (setting.IsRead())
				{
					return includeFolderProperties ? "True" : "False";
				}
				includeFolderProperties = setting.GetBoolValue();
			}
			else if (setting.IsNamed("IncludeItemsFromAllDrives"))
			{
				if (setting.IsRead())
				{
					return includeItemsFromAllDrives ? "True" : "False";
				}
				includeItemsFromAllDrives = setting.GetBoolValue();
			}
			else if (setting.IsNamed("ListResourcesMode"))
			{
				if (setting.IsRead())
				{
					return GetPathValue().ToString();
				}
				SetListResourcesMode(setting.GetIntValue());
			}
			else if (setting.IsNamed("ListResourcesScope"))
			{
				if (setting.IsRead())
				{
					return GetListResourcesScope().ToString();
				}
				SetListResourcesScope(setting.GetIntValue());
			}
			else if (setting.IsNamed("MaxPermissionResults"))
			{
				if (setting.IsRead())
				{
					return GetMaxPermissionResults().ToString();
				}
				SetMaxPermissionResults(setting.GetIntValue());
			}
			else if (setting.IsNamed("MaxResults"))
			{
				if (setting.IsRead())
				{
					return GetMaxResults().ToString();
				}
				SetMaxResults(setting.GetIntValue());
			}
			else if (setting.IsNamed("MaxSharedDriveResults"))
			{
				if (setting.IsRead())
				{
					return GetMaxSharedDriveResults().ToString();
				}
				SetMaxSharedDriveResults(setting.GetIntValue());
			}
			else if (setting.IsNamed("NormalizedFileName") && setting.IsRead())
			{
				index = setting.GetIndex();
				if (index < 0 || index >= resources.Count)
				{
					throw new EdiException(605, "Invalid index.");
				}
				TextBuilder fileName = new TextBuilder();
				GetNormalizedFileName((DriveFile)resources[index], fileName);
				return fileName.GetValue();
			}
			else if (setting.IsNamed("ResourceKey") && setting.IsRead())
			{
				index = setting.GetIndex();
				if (index < 0 || index >= resources.Count)
				{
					throw new EdiException(605, "Invalid index.");
				}
				return ((DriveFile)resources[index]).GetResourceKey();
			}
			else if (setting.IsNamed("SearchIncomplete") && setting.IsRead())
			{
				// bool.ToString yields "True" or "False", which matches the text the other boolean
				// settings return.
				return searchIncomplete.ToString();
			}
			else if (setting.IsNamed("SharedDriveId"))
			{
				if (setting.IsRead())
				{
					return GetChildren();
				}
				SetPathValue(setting.GetStringValue());
			}
			else if (setting.IsNamed("SheetsExportFormat"))
			{
				if (setting.IsRead())
				{
					return sheetsExportFormat.GetValue();
				}
				sheetsExportFormat.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("SlidesExportFormat"))
			{
				if (setting.IsRead())
				{
					return slidesExportFormat.GetValue();
				}
				slidesExportFormat.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("TransferOwnership"))
			{
				if (setting.IsRead())
				{
					return transferOwnership ? "True" : "False";
				}
				transferOwnership = setting.GetBoolValue();
			}
			else if (setting.IsNamed("UseDomainAdminAccess"))
			{
				if (setting.IsRead())
				{
					return useDomainAdminAccess ? "True" : "False";
				}
				useDomainAdminAccess = setting.GetBoolValue();
			}
			else if (setting.IsNamed("IncludeAllFields"))
			{
				// A read returns True only when requestedFields is exactly "*". Writing false sets
				// "default" and discards any custom RequestedFields value.
				if (setting.IsRead())
				{
					return requestedFields.EqualsText("*") ? "True" : "False";
				}
				if (setting.GetBoolValue())
				{
					requestedFields.Set("*");
				}
				else
				{
					requestedFields.Set("default");
				}
			}
			else if (setting.IsNamed("RequestedFields"))
			{
				if (setting.IsRead())
				{
					return requestedFields.GetValue();
				}
				requestedFields.Set(setting.GetStringValue());
			}
			else if (setting.IsNamed("RevisionId"))
			{
				if (setting.IsRead())
				{
					return revisionId.GetValue();
				}
				revisionId.Set(setting.GetStringValue());
			}
			else if (auth != null && auth.HandlesSetting(setting))
			{
				return auth.ResolveSetting(setting);
			}
			else if (setting.IsNamed("LogLevel"))
			{
				if (setting.IsRead())
				{
					return base.ResolveSetting(setting);
				}
				auth.ResolveSetting(setting);
				return base.ResolveSetting(setting);
			}
			else
			{
				return base.ResolveSetting(setting);
			}
			// Every write branch ends here and returns an empty string.
			return "";
		}

		public void AddQueryFilter(string name, string value)
		{
			// The filter is stored, not sent; MergeQueryParameters adds it when the URL is built.
			AddParameter(queryFilters, name, value, false);
		}

		/// <summary>
		/// Posts {name, parents, modifiedTime} to files/{id}/copy and returns the new id read from
		/// /json/id. The parents string is split on commas, so "a,b" becomes ["a","b"].
		/// </summary>
		public string CopyResource(string resourceId, string newName, string parents)
		{
			RequireValue(resourceId, "Must specify a resource Id when calling this method.", true);
			RequireNonEmpty(newName, "Must specify a new name when calling this method.");
			TextBuilder url = new TextBuilder();
			StringList parentList = new StringList();
			url.Set("/drive/v3/files");
			url.AppendChar('/');
			url.AppendEncoded(resourceId);
			url.Append("/copy");
			SplitInto(parents, ",", parentList);
			SetQueryParam("supportsAllDrives", "true");
			ResetWriter();
			base.writer.BeginObject();
			WriteNamedString("name", newName);
			WriteOptional("parents", parentList, 2);
			WriteConditionalString("modifiedTime", clientModifiedTime.GetValue(), 2);
			base.writer.EndObject();
			SendRequest(url.GetValue(), 2, base.writer.GetJson());
			base.SetPathValue("/json/id");
			// base.GetText returns the value at the path just selected with base.SetPathValue.
			return base.GetText();
		}

		/// <summary>
		/// Creates a folder by posting metadata with the folder MIME type, and returns the new id
		/// from /json/id.
		/// </summary>
		public string CreateFolder(string name, string parents)
		{
			RequireNonEmpty(name, "Must specify a name when calling this method.");
			StringList parentList = new StringList();
			SplitInto(parents, ",", parentList);
			SetQueryParam("supportsAllDrives", "true");
			ResetWriter();
			base.writer.BeginObject();
			WriteNamedString("kind", "drive#file");
			WriteNamedString("name", name);
			WriteNamedString("mimeType", "application/vnd.google-apps.folder");
			WriteOptional("parents", parentList, 2);
			WriteConditionalString("createdTime", clientCreatedTime.GetValue(), 2);
			WriteConditionalString("modifiedTime", clientModifiedTime.GetValue(), 2);
			// With IncludeFolderProperties on, description and starred are copied from the first
			// listed resource. Its created and modified times are copied only when the matching
			// client time is empty, because an empty value is passed instead.
			if (includeFolderProperties && resources.Count > 0)
			{
				DriveFile resource = (DriveFile)resources[0];
				WriteConditionalString("createdTime", clientCreatedTime.Length() > 0 ? "" : resource.GetCreatedTime(), 2);
				WriteConditionalString("description", resource.GetDescription(), 2);
				WriteConditionalString("modifiedTime", clientModifiedTime.Length() > 0 ? "" : resource.GetModifiedTime(), 2);
				WriteConditionalString("starred", resource.GetStarred() ? "true" : "", 4);
			}
			base.writer.EndObject();
			SendRequest("/drive/v3/files", 2, base.writer.GetJson());
			base.SetPathValue("/json/id");
			return base.GetText();
		}

		/// <summary>
		/// An empty body is sent to files/{id}, or to files/{id}/revisions/{revisionId} when
		/// revisionId is set.
		/// </summary>
		public void DeleteResource(string resourceId)
		{
			RequireValue(resourceId, "Must specify a resource Id when calling this method.", true);
			TextBuilder url = new TextBuilder();
			url.Set("/drive/v3/files");
			url.AppendChar('/');
			url.AppendEncoded(resourceId);
			SetQueryParam("supportsAllDrives", "true");
			if (revisionId.Length() > 0)
			{
				url.Append("/revisions/");
				url.AppendEncoded(revisionId.GetValue());
			}
			SendRequest(url.GetValue(), 6, "");
		}

		/// <summary>
		/// Downloads a resource. It first fetches only mimeType and size, and rejects folders,
		/// which ParseResource marks with resource type 1.
		/// </summary>
		public new void AppendPath(string resourceId, string exportMimeType)
		{
			RequireValue(resourceId, "Must specify a resource Id when calling this method.", true);
			DriveFile resource = new DriveFile();
			FetchMetadata(resourceId, "mimeType,size", resource);
			if (resource.GetResourceType() == 1)
			{
				throw new EdiException(607, "The specified resource is a folder and cannot be downloaded.");
			}
			TextBuilder mimeType = new TextBuilder();
			TextBuilder extension = new TextBuilder();
			mimeType.Set(exportMimeType);
			// With no explicit export type, ResolveExportFormat maps a Google-native MIME type to
			// an export type and extension, and clears both for any other type. A cleared type
			// leads to a plain media download below.
			if (mimeType.Length() == 0)
			{
				mimeType.Set(resource.GetMimeType());
				ResolveExportFormat(mimeType, extension);
			}
			if (mimeType.Length() > 0)
			{
				// The extension is added only when it was derived here and the local file name
				// does not already end with it, ignoring case. For example, "Report" becomes
				// "Report.docx", while "report.DOCX" is left as it is.
				if (base.localFile.GetLength() > 0 && extension.Length() > 0)
				{
					TextBuilder fileName = new TextBuilder();
					TextBuilder suffix = new TextBuilder();
					fileName.Set(base.localFile.GetValue());
					suffix.CopyFrom(extension);
					fileName.ToLower();
					suffix.ToLower();
					if (!fileName.EndsWith(suffix.GetValue()))
					{
						base.localFile.Append(extension.GetValue());
						SetLocalFile(base.localFile);
					}
				}
				ExportResource(resourceId, mimeType.GetValue());
			}
			else
			{
				DownloadMedia(resourceId, resource.GetSize());
			}
		}

		/// <summary>
		/// Lists one page of top-level resources into resources, continuing from nextPageToken when
		/// it is set.
		/// </summary>
		public new void GetText()
		{
			ListResources(false);
		}

		public void TrashResource(string resourceId)
		{
			RequireValue(resourceId, "Must specify a resource Id when calling this method.", true);
			// The resource must already be in resources from a listing. The update sends that
			// DriveFile's current fields, including whatever trashed value it holds.
			DriveFile resource = FindResource(resourceId);
			if (resource == null)
			{
				TextBuilder message = new TextBuilder();
				message.Set("Could not find an item in the Resource");
				message.Append("s collection property");
				message.Append(" with the specified resource Id.");
				throw new EdiException(604, message.GetValue());
			}
			UploadResource("", "", resource, true);
		}

		public string RenameResource(string fileName, string mimeType)
		{
			RequireNonEmpty(fileName, "Must specify a file name to use as the new resource name when calling this method.");
			// The first listed resource, if there is one, supplies the metadata. The request is
			// sent with update false, so it goes to files without an id, and the returned id is
			// written back into that resource.
			DriveFile resource = resources.Count > 0 ? (DriveFile)resources[0] : null;
			UploadResource(fileName, mimeType, resource, false);
			base.SetPathValue("/json/id");
			if (resource != null)
			{
				resource.SetId(base.GetText());
			}
			return base.GetText();
		}

		/// <summary>
		/// A custom RequestedFields value replaces defaultFields, and an empty one means no fields
		/// parameter is sent at all.
		/// </summary>
		private void AddFieldsParameter(string defaultFields)
		{
			if (requestedFields.EqualsText("default"))
			{
				SetQueryParam("fields", defaultFields);
			}
			else
			{
				SetQueryParamIfNotEmpty("fields", requestedFields.GetValue());
			}
		}

		/// <summary>
		/// Writes the JSON body used by CreateUploadSession and by metadata-only sends. Callers
		/// must run this first, because those requests send whatever the writer currently holds.
		/// </summary>
		private void WriteResourceBody(string name, string mimeType, DriveFile resource, bool update)
		{
			ResetWriter();
			base.writer.BeginObject();
			WriteNamedString("kind", "drive#file");
			WriteNamedString("name", name);
			WriteConditionalString("mimeType", mimeType, 2);
			if (resource != null)
			{
				// copyRequiresWriterPermission is left out for folders (resource type 1).
				if (resource.GetResourceType() != 1)
				{
					WriteBool("copyRequiresWriterPermission", resource.GetCopyRequiresWriterPermission());
				}
				WriteConditionalString("description", resource.GetDescription(), 2);
				WriteConditionalString("modifiedTime", clientModifiedTime.Length() > 0 ? "" : resource.GetModifiedTime(), 2);
				WriteBool("starred", resource.GetStarred());
				// Only a create sends the resource's createdTime and parents (comma list to
				// array), and only an update sends trashed.
				if (!update)
				{
					StringList parentList = new StringList();
					WriteConditionalString("createdTime", clientCreatedTime.Length() > 0 ? "" : resource.GetCreatedTime(), 2);
					SplitInto(resource.GetParents(), ",", parentList);
					WriteOptional("parents", parentList, 2);
				}
				if (update)
				{
					WriteBool("trashed", resource.GetTrashed());
				}
			}
			// The client times come last and are written whenever they are non-empty; the
			// resource's times above were suppressed in that case, so each time field comes from
			// only one source.
			if (!update)
			{
				WriteConditionalString("createdTime", clientCreatedTime.GetValue(), 2);
			}
			WriteConditionalString("modifiedTime", clientModifiedTime.GetValue(), 2);
			base.writer.EndObject();
		}

		/// <summary>
		/// Streams files/{id}?alt=media, or the revision when revisionId is set. Any caller headers
		/// are saved first and restored in finally.
		/// </summary>
		private void DownloadMedia(string resourceId, long size)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			savedHeaders.Set(GetOtherHeaders());
			try
			{
				url.Set("/drive/v3/files");
				url.AppendChar('/');
				url.AppendEncoded(resourceId);
				SetQueryParam("alt", "media");
				SetQueryParam("supportsAllDrives", "true");
				SetStreamingResponse(true);
				if (revisionId.Length() > 0)
				{
					url.Append("/revisions/");
					url.AppendEncoded(revisionId.GetValue());
				}
				// To resume, a Range header is added to the existing headers after making sure
				// they end in CRLF. For example, offset 1000 adds "Range: bytes=1000-".
				if (base.transferOffset > 0L)
				{
					headers.Set(GetOtherHeaders());
					if (headers.Length() > 0 && !headers.EndsWith("\r\n"))
					{
						headers.Append("\r\n");
					}
					headers.Append("Range: bytes=");
					headers.AppendLong(base.transferOffset);
					headers.Append("-\r\n");
					SetOtherHeaders(headers.GetValue());
				}
				PrepareDownload(true, size);
				SendRawRequest(url.GetValue(), 1, "", false);
			}
			finally
			{
				SetOtherHeaders(savedHeaders.GetValue());
				EndDownload();
			}
			// This runs only when the request did not throw, because the finally block above has
			// no catch.
			CompleteDownload(transferData, true);
		}

		/// <summary>
		/// Sends two requests to files/{id}/export. The first uses Range bytes=0- and identity
		/// encoding so that Content-Length tells the expected size, and the second fetches the
		/// data.
		/// </summary>
		private void ExportResource(string resourceId, string mimeType)
		{
			BeginDownload();
			TextBuilder url = new TextBuilder();
			try
			{
				url.Set("/drive/v3/files");
				url.AppendChar('/');
				url.AppendEncoded(resourceId);
				url.Append("/export");
				SetQueryParam("mimeType", mimeType);
				SetQueryParam("supportsAllDrives", "true");
				AddHeader("Range", "bytes=0-");
				AddHeader("Accept-Encoding", "identity");
				// While keepConnection is true the EndTransfer override is a no-op, so the first
				// response's state remains available to GetResponseHeader below.
				keepConnection = true;
				SendRawRequest(url.GetValue(), 3, "", false);
				keepConnection = false;
				PrepareDownload(false, ToLong(GetResponseHeader("Content-Length")));
				SendRawRequest(url.GetValue(), 1, "", false);
			}
			finally
			{
				keepConnection = false;
				EndDownload();
			}
			// When there is no local file and no stream, the exported bytes are kept in
			// transferData.
			if (base.localFile.GetLength() == 0 && base.downloadStream == null)
			{
				StoreDownloadedData(transferData);
			}
		}

		/// <summary>
		/// Linear search over resources that returns the first item whose id compares equal, or
		/// null when none matches.
		/// </summary>
		protected internal DriveFile FindResource(string resourceId)
		{
			for (int i = 0; i < resources.Count; i++)
			{
				DriveFile resource = (DriveFile)resources[i];
				if (Compare(resourceId, resource.GetId()) == 0)
				{
					return resource;
				}
			}
			return null;
		}

		/// <summary>
		/// Any value outside 1 to 3 falls to "user"; SetListResourcesScope already limits the value
		/// to 0 to 3.
		/// </summary>
		private void GetCorpora(int scope, TextBuilder corpora)
		{
			switch (scope)
			{
			case 3:
				corpora.Set("allDrives");
				break;
			case 2:
				corpora.Set("drive");
				break;
			case 1:
				corpora.Set("domain");
				break;
			default:
				corpora.Set("user");
				break;
			}
		}

		/// <summary>
		/// For a Google-native type, appends the export extension unless the name already ends with
		/// it, ignoring case; for example, a document "Notes" with DocsExportFormat "docx" gives
		/// "Notes.docx". An empty name, empty MIME type or non-native type leaves the name
		/// unchanged.
		/// </summary>
		private void GetNormalizedFileName(DriveFile resource, TextBuilder fileName)
		{
			TextBuilder mimeType = new TextBuilder();
			TextBuilder extension = new TextBuilder();
			fileName.Set(resource.GetName());
			mimeType.Set(resource.GetMimeType());
			if (fileName.Length() > 0 && mimeType.Length() > 0)
			{
				ResolveExportFormat(mimeType, extension);
				if (mimeType.Length() > 0 && extension.Length() > 0)
				{
					TextBuilder name = new TextBuilder();
					TextBuilder suffix = new TextBuilder();
					name.CopyFrom(fileName);
					suffix.CopyFrom(extension);
					name.ToLower();
					suffix.ToLower();
					if (!name.EndsWith(suffix.GetValue()))
					{
						fileName.Append(extension.GetValue());
					}
				}
			}
		}

		protected internal void UpdateMetadata(string resourceId, string fields, DriveFile resource)
		{
			// keepRequestState is set before ResetRequest, so earlier parameters are cleared but
			// SendBinaryRequest will not reset the request after the fetch; it is cleared again in
			// finally.
			try
			{
				keepRequestState = true;
				ResetRequest();
				FetchMetadata(resourceId, fields, resource);
			}
			finally
			{
				keepRequestState = false;
			}
		}

		private void FetchMetadata(string resourceId, string fields, DriveFile resource)
		{
			TextBuilder url = new TextBuilder();
			url.Set("/drive/v3/files");
			url.AppendChar('/');
			url.AppendEncoded(resourceId);
			SetQueryParamIfNotEmpty("fields", fields);
			// supportsAllDrives is added only for file metadata, not for revision metadata.
			if (revisionId.Length() > 0)
			{
				url.Append("/revisions/");
				url.AppendEncoded(revisionId.GetValue());
			}
			else
			{
				SetQueryParam("supportsAllDrives", "true");
			}
			SendRequest(url.GetValue(), 1, "");
			if (revisionId.Length() > 0)
			{
				ParseRevision("/json", resource);
			}
			else
			{
				ParseResource("/json", resource);
			}
		}

		/// <summary>
		/// Fetches one page of files into resources, or into childResources when children is true,
		/// and updates the matching page token afterwards.
		/// </summary>
		private void ListResources(bool children)
		{
			if (listResourcesScope == 2 && sharedDriveId.Length() == 0)
			{
				throw new EdiException(604, "SharedDrive must be set to a valid shared drive Id when ListResourcesScope is set to 2.");
			}
			TextBuilder corpora = new TextBuilder();
			SetQueryParam("supportsAllDrives", "true");
			GetCorpora(listResourcesScope, corpora);
			SetQueryParam("corpora", corpora.GetValue());
			AddFieldsParameter("files(copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink),nextPageToken,incompleteSearch");
			// The token sent is the one for the collection being listed; an empty token starts
			// from the first page.
			SetQueryParamIfNotEmpty("pageToken", children ? childPageToken.GetValue() : nextPageToken.GetValue());
			AddIntParamIf(maxResults != -1, "pageSize", maxResults);
			AddParamIf(listResourcesScope >= 2 || includeItemsFromAllDrives, "includeItemsFromAllDrives", "true");
			AddParamIf(listResourcesScope == 2, "driveId", sharedDriveId.GetValue());
			// These q entries are combined later in MergeQueryParameters. For example, mode 1 plus
			// a filter q "name contains 'x'" becomes "((mimeType !=
			// 'application/vnd.google-apps.folder')) and (name contains 'x')".
			if (listResourcesMode == 1)
			{
				AddParameter(base.queryParameters, "q", "mimeType != 'application/vnd.google-apps.folder'", true);
			}
			else if (listResourcesMode == 2)
			{
				AddParameter(base.queryParameters, "q", "mimeType = 'application/vnd.google-apps.folder'", true);
			}
			SendRequest("/drive/v3/files", 1, "");
			// The collection is kept only when appendResults is on and a page token was sent;
			// otherwise it is emptied before this page is parsed.
			if (children && !(appendResults && childPageToken.Length() != 0))
			{
				childResources.Clear();
			}
			else if (!(appendResults && nextPageToken.Length() != 0))
			{
				resources.Clear();
			}
			ParseResourceList(children);
			if (children)
			{
				// The token is replaced with the reply's nextPageToken, or with an empty string on
				// the last page, so the following call starts over.
				SetPageToken(HasName("/json/nextPageToken") ? base.GetText() : "");
			}
			else
			{
				SetNextPageToken(HasName("/json/nextPageToken") ? base.GetText() : "");
			}
			searchIncomplete = HasName("/json/incompleteSearch") && IsTrue();
		}

		/// <summary>
		/// Marks the object as resource type 2 and copies only the fields a revision reply has;
		/// missing fields keep their earlier values.
		/// </summary>
		private void ParseRevision(string path, DriveFile resource)
		{
			resource.SetResourceType(2);
			if (HasJoinedName(path, "/id"))
			{
				resource.SetId(base.GetText());
			}
			if (HasJoinedName(path, "/mimeType"))
			{
				resource.SetMimeType(base.GetText());
			}
			if (HasJoinedName(path, "/modifiedTime"))
			{
				resource.SetModifiedTime(base.GetText());
			}
			if (HasJoinedName(path, "/originalFilename"))
			{
				resource.SetOriginalFilename(base.GetText());
			}
			if (HasJoinedName(path, "/md5Checksum"))
			{
				resource.SetMd5Checksum(base.GetText());
			}
			if (HasJoinedName(path, "/size"))
			{
				resource.SetSize(ParseLong());
			}
		}

		/// <summary>
		/// Counts the items under /json/files, then parses each item using 1-based paths such as
		/// "/json/files/[1]". Each parsed resource is reported through WriteJoined as it is added.
		/// </summary>
		private void ParseResourceList(bool children)
		{
			TextBuilder path = new TextBuilder();
			path.Set("/json/files");
			base.SetPathValue(path.GetValue());
			int count = GetChildCount();
			for (int i = 0; i < count; i++)
			{
				DriveFile resource = new DriveFile();
				path.Set("/json/files");
				path.Append("/[");
				path.AppendInt(i + 1);
				path.AppendChar(']');
				ParseResource(path.GetValue(), resource);
				if (children)
				{
					childResources.Add(resource);
				}
				else
				{
					resources.Add(resource);
				}
				WriteJoined(resource.GetId(), resource.GetName(), resource.GetFullFileExtension(), resource.GetDescription(), resource.GetResourceType(), resource.GetOwnerName(), resource.GetCreatedTime(), resource.GetModifiedTime(), resource.GetSize(), resource.GetTrashed());
			}
		}

		/// <summary>
		/// Copies each field only when it appears under path, so fields that are absent keep their
		/// current values.
		/// </summary>
		private void ParseResource(string path, DriveFile resource)
		{
			if (HasJoinedName(path, "/copyRequiresWriterPermission"))
			{
				resource.SetCopyRequiresWriterPermission(!IsTrue());
			}
			if (HasJoinedName(path, "/createdTime"))
			{
				resource.SetCreatedTime(base.GetText());
			}
			if (HasJoinedName(path, "/description"))
			{
				resource.SetDescription(base.GetText());
			}
			if (HasJoinedName(path, "/fullFileExtension"))
			{
				resource.SetFullFileExtension(base.GetText());
			}
			if (HasJoinedName(path, "/iconLink"))
			{
				resource.SetIconLink(base.GetText());
			}
			if (HasJoinedName(path, "/id"))
			{
				resource.SetId(base.GetText());
			}
			if (HasJoinedName(path, "/md5Checksum"))
			{
				resource.SetMd5Checksum(base.GetText());
			}
			// The MIME type also sets resource type 1 for folders and 0 for everything else.
			if (HasJoinedName(path, "/mimeType"))
			{
				resource.SetMimeType(base.GetText());
				resource.SetResourceType(Compare(resource.GetMimeType(), "application/vnd.google-apps.folder") != 0 ? 0 : 1);
			}
			if (HasJoinedName(path, "/modifiedTime"))
			{
				resource.SetModifiedTime(base.GetText());
			}
			if (HasJoinedName(path, "/name"))
			{
				resource.SetName(base.GetText());
			}
			if (HasJoinedName(path, "/originalFilename"))
			{
				resource.SetOriginalFilename(base.GetText());
			}
			// Only the first owner's display name and email are kept.
			if (HasJoinedName(path, "/owners/[1]/displayName"))
			{
				resource.SetOwnerName(base.GetText());
			}
			if (HasJoinedName(path, "/owners/[1]/emailAddress"))
			{
				resource.SetOwnerEmail(base.GetText());
			}
			// Collects the parents array in 1-based order and joins it with commas, so ["a","b"]
			// becomes "a,b"; parentsPath is reused as the output buffer.
			if (HasJoinedName(path, "/parents"))
			{
				TextBuilder parentsPath = new TextBuilder();
				parentsPath.Set(path);
				parentsPath.Append("/parents");
				StringList parents = new StringList();
				int count = GetChildCount();
				for (int i = 1; i <= count; i++)
				{
					AppendIndex(parentsPath.GetValue(), i);
					parents.AddItem(base.GetText());
				}
				JoinInto(parents, ",", parentsPath);
				resource.SetParents(parentsPath.GetValue());
			}
			if (HasJoinedName(path, "/driveId"))
			{
				resource.SetDriveId(base.GetText());
			}
			if (HasJoinedName(path, "/resourceKey"))
			{
				resource.SetResourceKey(base.GetText());
			}
			if (HasJoinedName(path, "/size"))
			{
				resource.SetSize(ParseLong());
			}
			if (HasJoinedName(path, "/starred"))
			{
				resource.SetStarred(IsTrue());
			}
			if (HasJoinedName(path, "/trashed"))
			{
				resource.SetTrashed(IsTrue());
			}
			if (HasJoinedName(path, "/viewedByMe"))
			{
				resource.SetViewedByMe(IsTrue());
			}
			if (HasJoinedName(path, "/webViewLink"))
			{
				resource.SetWebViewLink(base.GetText());
			}
		}

		/// <summary>
		/// Returns 0 and sets transferOffset when the status line contains 308 after its first
		/// character and a Range header is present; otherwise it returns 600. For example,
		/// "bytes=0-524287" has its dash at index 7, keeps "524287", and sets the offset to 524288.
		/// </summary>
		private int ReadResumeOffset()
		{
			TextBuilder range = new TextBuilder();
			TextBuilder status = new TextBuilder();
			status.Set(GetStatusLine());
			if (status.IndexOf("308") > 0)
			{
				range.Set(GetResponseHeader("Range"));
				if (range.Length() > 0)
				{
					int dash = range.IndexOf("-");
					if (dash > 0)
					{
						range.KeepFrom(dash + 1);
						base.transferOffset = range.ToLong() + 1L;
						return 0;
					}
				}
			}
			return 600;
		}

		/// <summary>
		/// Opens a resumable upload session. It posts to upload/drive/v3/files for a new file, or
		/// sends the other method to upload/drive/v3/files/{id} for an existing one, with the JSON
		/// the writer already holds as the body.
		/// </summary>
		private void CreateUploadSession(long size, string contentType, string resourceId)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			savedHeaders.Set(GetOtherHeaders());
			headers.Set(GetOtherHeaders());
			if (headers.Length() > 0 && !headers.EndsWith("\r\n"))
			{
				headers.Append("\r\n");
			}
			// The upload length header is sent only for resumable uploads, and the content-type
			// header only when a type is given.
			if (resumableUpload)
			{
				headers.Append("X-Upload-Content-Length");
				headers.Append(": ");
				headers.AppendLong(size);
				headers.Append("\r\n");
			}
			if (SafeLength(contentType) != 0)
			{
				headers.Append("X-Upload-Content-Type");
				headers.Append(": ");
				headers.Append(contentType);
				headers.Append("\r\n");
			}
			url.Set("/upload/drive/v3/files");
			if (SafeLength(resourceId) > 0)
			{
				url.AppendChar('/');
				url.AppendEncoded(resourceId);
			}
			SetQueryParam("supportsAllDrives", "true");
			SetQueryParam("uploadType", "resumable");
			SetOtherHeaders(headers.GetValue());
			try
			{
				SendRawRequest(url.GetValue(), SafeLength(resourceId) == 0 ? 2 : 7, base.writer.GetJson(), false);
			}
			finally
			{
				SetOtherHeaders(savedHeaders.GetValue());
			}
			// The Location header becomes resumeUrl. Without it there is nothing to upload to, so
			// the method throws.
			resumeUrl.Set(GetResponseHeader("Location"));
			if (resumeUrl.Length() == 0)
			{
				throw new EdiException(600, "Failed to create upload session.");
			}
		}

		/// <summary>
		/// Creates or updates a file. With no content it sends metadata only; otherwise it opens a
		/// session (unless resuming) and then sends the data in chunks or in one request.
		/// </summary>
		private void UploadResource(string name, string mimeType, DriveFile resource, bool update)
		{
			if (resumableUpload && base.transferOffset > 0L && resumeUrl.Length() == 0)
			{
				throw new EdiException(609, "ResumeURL must be set before attempting to resume an upload.");
			}
			BeginUpload();
			TextBuilder tempFile = new TextBuilder();
			bool usedTempFile = false;
			long size = GetUploadSize(transferData);
			// When ShouldBufferUpload asks for it, the content is copied to a temp file, and the
			// size is taken from that file. The temp file is deleted in finally.
			if ((size > 0L || uploadStream != null) && ShouldBufferUpload())
			{
				CreateTempFileName(tempFile);
				WriteTempFile(tempFile.GetValue(), true, transferData, uploadStream);
				usedTempFile = true;
				size = GetFileSize(tempFile.GetValue());
			}
			TextBuilder savedContentType = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			int savedTimeout = GetTimeout();
			try
			{
				savedContentType.Set(GetContentType());
				savedHeaders.Set(GetOtherHeaders());
				// ResetRequest clears earlier parameters before keepRequestState is set, so the
				// session request and data requests below do not reset each other's state.
				ResetRequest();
				keepRequestState = true;
				if (update)
				{
					// An update sends the resource's MIME type in the body only when there is
					// content to upload.
					WriteResourceBody(resource.GetName(), size > 0L ? resource.GetMimeType() : "", resource, true);
				}
				else
				{
					WriteResourceBody(name, mimeType, resource, false);
				}
				if (size == 0L)
				{
					TextBuilder url = new TextBuilder();
					url.Set("/drive/v3/files");
					if (update)
					{
						url.AppendChar('/');
						url.AppendEncoded(resource.GetId());
						if (revisionId.Length() > 0)
						{
							url.Append("/revisions/");
							url.AppendEncoded(revisionId.GetValue());
						}
					}
					else
					{
						SetContentLength(0L);
					}
					SetQueryParam("supportsAllDrives", "true");
					SendRequest(url.GetValue(), update ? 7 : 2, base.writer.GetJson());
				}
				else
				{
					// When resuming (resumable, offset above 0), the existing resumeUrl is reused
					// instead of opening a new session.
					if (!(resumableUpload && base.transferOffset > 0L))
					{
						CreateUploadSession(size, mimeType, update ? resource.GetId() : "");
					}
					SetContentType(mimeType);
					if (resumableUpload)
					{
						// A timeout of 0 is set for the chunked transfer; the caller's timeout is
						// restored in finally.
						SetTimeout(0);
						UploadInChunks(size, transferData, tempFile.GetValue());
					}
					else
					{
						UploadSingle(size, tempFile.GetValue());
					}
				}
			}
			finally
			{
				if (usedTempFile)
				{
					DeleteTempFile(tempFile.GetValue());
				}
				SetContentType(savedContentType.GetValue());
				SetOtherHeaders(savedHeaders.GetValue());
				SetTimeout(savedTimeout);
				keepRequestState = false;
				EndTransfer();
			}
		}

		/// <summary>
		/// Maps a Google-native MIME type in mimeType to its export MIME type, and writes ".ext"
		/// into extension; any other MIME type clears both. For example, ".md,text/markdown" loses
		/// its dot, then splits at the comma into format "md" and MIME type "text/markdown", giving
		/// extension ".md".
		/// </summary>
		private void ResolveExportFormat(TextBuilder mimeType, TextBuilder extension)
		{
			TextBuilder format = new TextBuilder();
			int comma;
			if (mimeType.EqualsText("application/vnd.google-apps.document"))
			{
				format.Set(docsExportFormat.GetValue());
				if (format.IndexOfChar('.') == 0)
				{
					format.KeepFrom(1);
				}
				if ((comma = format.IndexOfChar(',')) != -1)
				{
					mimeType.Set(format.Substring(comma + 1));
					format.Keep(0, comma);
				}
				else if (CompareIgnoreCase(format.GetValue(), "docx") == 0)
				{
					mimeType.Set("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
				}
				else if (CompareIgnoreCase(format.GetValue(), "epub") == 0)
				{
					mimeType.Set("application/epub+zip");
				}
				else if (CompareIgnoreCase(format.GetValue(), "htm") == 0 || CompareIgnoreCase(format.GetValue(), "html") == 0)
				{
					mimeType.Set("text/html");
				}
				else if (CompareIgnoreCase(format.GetValue(), "odt") == 0)
				{
					mimeType.Set("application/vnd.oasis.opendocument.text");
				}
				else if (CompareIgnoreCase(format.GetValue(), "pdf") == 0)
				{
					mimeType.Set("application/pdf");
				}
				else if (CompareIgnoreCase(format.GetValue(), "rtf") == 0)
				{
					mimeType.Set("application/rtf");
				}
				else if (CompareIgnoreCase(format.GetValue(), "txt") == 0)
				{
					mimeType.Set("text/plain");
				}
				else if (CompareIgnoreCase(format.GetValue(), "zip") == 0)
				{
					mimeType.Set("application/zip");
				}
				else
				{
					// An extension that is not in the list and has no ",mime" part throws instead
					// of guessing a type.
					throw new EdiException(202, "Invalid value set for DocsExportFormat setting.");
				}
			}
			else if (mimeType.EqualsText("application/vnd.google-apps.drawing"))
			{
				format.Set(drawingsExportFormat.GetValue());
				if (format.IndexOfChar('.') == 0)
				{
					format.KeepFrom(1);
				}
				if ((comma = format.IndexOfChar(',')) != -1)
				{
					mimeType.Set(format.Substring(comma + 1));
					format.Keep(0, comma);
				}
				else if (CompareIgnoreCase(format.GetValue(), "jpg") == 0 || CompareIgnoreCase(format.GetValue(), "jpeg") == 0)
				{
					mimeType.Set("image/jpeg");
				}
				else if (CompareIgnoreCase(format.GetValue(), "pdf") == 0)
				{
					mimeType.Set("application/pdf");
				}
				else if (CompareIgnoreCase(format.GetValue(), "png") == 0)
				{
					mimeType.Set("image/png");
				}
				else if (CompareIgnoreCase(format.GetValue(), "svg") == 0)
				{
					mimeType.Set("");
				}
				else
				{
					throw new EdiException(202, "Invalid value set for DrawingsExportFormat setting.");
				}
			}
			else if (mimeType.EqualsText("application/vnd.google-apps.form"))
			{
				// Forms and scripts have fixed export types and ignore the configurable formats.
				mimeType.Set("application/zip");
				format.Set("zip");
			}
			else if (mimeType.EqualsText("application/vnd.google-apps.script"))
			{
				mimeType.Set("application/vnd.google-apps.script+json");
				format.Set("json");
			}
			else if (mimeType.EqualsText("application/vnd.google-apps.spreadsheet"))
			{
				format.Set(sheetsExportFormat.GetValue());
				if (format.IndexOfChar('.') == 0)
				{
					format.KeepFrom(1);
				}
				if ((comma = format.IndexOfChar(',')) != -1)
				{
					mimeType.Set(format.Substring(comma + 1));
					format.Keep(0, comma);
				}
				else if (CompareIgnoreCase(format.GetValue(), "csv") == 0)
				{
					mimeType.Set("text/csv");
				}
				else if (CompareIgnoreCase(format.GetValue(), "ods") == 0)
				{
					mimeType.Set("application/vnd.oasis.opendocument.spreadsheet");
				}
				else if (CompareIgnoreCase(format.GetValue(), "pdf") == 0)
				{
					mimeType.Set("application/pdf");
				}
				else if (CompareIgnoreCase(format.GetValue(), "tsv") == 0)
				{
					mimeType.Set("text/tab-separated-values");
				}
				else if (CompareIgnoreCase(format.GetValue(), "xlsx") == 0)
				{
					mimeType.Set("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
				}
				else if (CompareIgnoreCase(format.GetValue(), "zip") == 0)
				{
					mimeType.Set("application/zip");
				}
				else
				{
					throw new EdiException(202, "Invalid value set for SheetsExportFormat setting.");
				}
			}
			else if (mimeType.EqualsText("application/vnd.google-apps.presentation"))
			{
				format.Set(slidesExportFormat.GetValue());
				if (format.IndexOfChar('.') == 0)
				{
					format.KeepFrom(1);
				}
				if ((comma = format.IndexOfChar(',')) != -1)
				{
					mimeType.Set(format.Substring(comma + 1));
					format.Keep(0, comma);
				}
				else if (CompareIgnoreCase(format.GetValue(), "odp") == 0)
				{
					mimeType.Set("application/vnd.oasis.opendocument.presentation");
				}
				else if (CompareIgnoreCase(format.GetValue(), "pdf") == 0)
				{
					mimeType.Set("application/pdf");
				}
				else if (CompareIgnoreCase(format.GetValue(), "pptx") == 0)
				{
					mimeType.Set("application/vnd.openxmlformats-officedocument.presentationml.presentation");
				}
				else if (CompareIgnoreCase(format.GetValue(), "txt") == 0)
				{
					mimeType.Set("text/plain");
				}
				else
				{
					throw new EdiException(202, "Invalid value set for SlidesExportFormat setting.");
				}
			}
			else
			{
				mimeType.Clear();
				extension.Clear();
			}
			if (format.Length() > 0)
			{
				extension.Set(".");
				extension.Append(format.GetValue());
			}
		}

		/// <summary>
		/// Sends the whole body to resumeUrl in one request, with the range covering every byte;
		/// for example, size 500 gives "bytes 0-499/500".
		/// </summary>
		private void UploadSingle(long size, string tempFile)
		{
			SetContentRangeHeaders(size, 0L, size - 1L, size);
			bool inMemory = PrepareUploadData(tempFile);
			// Nothing is sent when the data is in memory and transferData is empty.
			if (!inMemory || transferData.Length() != 0)
			{
				try
				{
					SetContentLength(size);
					absoluteUrl = true;
					if (inMemory)
					{
						SendBinaryRequest(resumeUrl.GetValue(), 5, transferData.GetBytes(), transferData.Length(), true);
					}
					else
					{
						SendRequest(resumeUrl.GetValue(), 5, "");
					}
				}
				finally
				{
					ClearContentLength();
				}
			}
		}

		/// <summary>
		/// Sends one chunk to resumeUrl, with a range starting at transferOffset. For example,
		/// offset 262144, a 262144-byte chunk and a total of 1000000 give "bytes
		/// 262144-524287/1000000".
		/// </summary>
		protected internal override void SendChunk(FileContent chunk, long totalSize)
		{
			absoluteUrl = true;
			SetContentRangeHeaders(chunk.Length(), base.transferOffset, base.transferOffset + chunk.Length() - 1L, totalSize);
			try
			{
				SendBinaryRequest(resumeUrl.GetValue(), 5, chunk.GetBytes(), chunk.Length(), true);
				base.transferOffset = totalSize;
			}
			catch (EdiException)
			{
				absoluteUrl = false;
				if (ReadResumeOffset() > 0)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Replaces all other headers with Content-Length and Content-Range; UploadResource
		/// restores the caller's headers in finally.
		/// </summary>
		private void SetContentRangeHeaders(long length, long first, long last, long total)
		{
			TextBuilder headers = new TextBuilder();
			headers.Set("Content-Length: ");
			headers.AppendLong(length);
			headers.Append("\r\nContent-Range: bytes ");
			headers.AppendLong(first);
			headers.AppendChar('-');
			headers.AppendLong(last);
			headers.AppendChar('/');
			headers.AppendLong(total);
			headers.Append("\r\n");
			SetOtherHeaders(headers.GetValue());
		}

		private void MergeQueryParameters()
		{
			TextBuilder query = new TextBuilder();
			// Walks backwards so that RemoveAt does not shift items not yet visited. Each q value
			// is wrapped in parentheses and joined with " and ".
			for (int i = base.queryParameters.Count - 1; i >= 0; i--)
			{
				QueryParameter parameter = (QueryParameter)base.queryParameters[i];
				if (Compare(parameter.GetName(), "q") == 0)
				{
					if (query.Length() > 0)
					{
						query.Append(" and ");
					}
					query.AppendChar('(');
					query.Append(parameter.GetValue());
					query.AppendChar(')');
					base.queryParameters.RemoveAt(i);
				}
			}
			int queryIndex = -1;
			if (query.Length() > 0)
			{
				// Expects SetQueryParam to append, so that the merged q lands at the old Count.
				queryIndex = base.queryParameters.Count;
				SetQueryParam("q", query.GetValue());
			}
			// When no q exists yet, the first q filter becomes its own parameter. Later non-empty
			// q filters are ANDed into it, and empty ones are skipped.
			for (int i = 0; i < queryFilters.Count; i++)
			{
				QueryParameter filter = (QueryParameter)queryFilters[i];
				if (Compare(filter.GetName(), "q") == 0)
				{
					if (queryIndex >= 0)
					{
						if (SafeLength(filter.GetValue()) > 0)
						{
							QueryParameter existing = (QueryParameter)base.queryParameters[queryIndex];
							TextBuilder combined = new TextBuilder();
							combined.AppendChar('(');
							combined.Append(existing.GetValue());
							combined.Append(") and (");
							combined.Append(filter.GetValue());
							combined.AppendChar(')');
							existing.SetValue(combined.GetValue());
						}
						continue;
					}
					queryIndex = base.queryParameters.Count;
				}
				SetQueryParam(filter.GetName(), filter.GetValue());
			}
		}

		/// <summary>
		/// Prefixes hostName unless absoluteUrl is set, and merges the q parameters. Any query
		/// string already in path is split into name/value pairs and added as parameters, so that
		/// every pair is encoded the same way.
		/// </summary>
		private void BuildUrl(string path, TextBuilder url)
		{
			if (!absoluteUrl)
			{
				url.Set(hostName.GetValue());
				if (url.EndsWith("/"))
				{
					url.Keep(0, url.Length() - 1);
				}
			}
			else
			{
				url.Clear();
			}
			url.Append(path);
			url.Trim();
			MergeQueryParameters();
			int questionMark = url.IndexOfChar('?');
			if (questionMark > -1)
			{
				StringList pairs = new StringList();
				SplitInto(url.Substring(questionMark + 1), "&", pairs);
				url.Keep(0, questionMark);
				TextBuilder name = new TextBuilder();
				TextBuilder value = new TextBuilder();
				for (int i = 0; i < pairs.GetCount(); i++)
				{
					name.Set(pairs.GetAt(i));
					int equals = name.IndexOfChar('=');
					// For a pair such as "a=1", the text is split at '='. A pair without '=', such
					// as "b", is added with an empty value, and a pair starting with '=' followed
					// by a value is skipped.
					if (equals >= 0 && equals < name.Length() - 1)
					{
						if (equals <= 0)
						{
							continue;
						}
						value.Set(name.Substring(equals + 1));
						name.Keep(0, equals);
					}
					else
					{
						value.Clear();
					}
					SetQueryParam(name.GetValue(), value.GetValue());
				}
			}
			// The first parameter is preceded by '?' and the rest by '&'; names and values are
			// both URL-encoded.
			for (int i = 0; i < base.queryParameters.Count; i++)
			{
				QueryParameter parameter = (QueryParameter)base.queryParameters[i];
				url.AppendChar(i > 0 ? '&' : '?');
				url.AppendEncoded(parameter.GetName());
				url.AppendChar('=');
				url.AppendEncoded(parameter.GetValue());
			}
		}

		protected internal override void SendBinaryRequest(string path, int method, byte[] body, int length, bool flag)
		{
			// A negative length means the whole body array is sent.
			if (length < 0)
			{
				length = body.Length;
			}
			// The token goes to base.SetAuthorization rather than the override, so the local
			// authorization field stays empty and this check repeats on every request, refreshing
			// the token when the handler reports it needs refreshing.
			if (auth.IsConfigured() && authorization.Length() == 0)
			{
				if (auth.NeedsRefresh())
				{
					auth.Authorize(false);
				}
				base.SetAuthorization(auth.GetAuthorizationHeader());
			}
			TextBuilder url = new TextBuilder();
			try
			{
				BuildUrl(path, url);
				base.SetRequestUrl(url.GetValue());
				WriteRequestBody(body, 0, length);
				ExecuteRequest(method, flag);
			}
			finally
			{
				// With keepRequestState set, query parameters and other request state survive for
				// the next request in a multi-step operation.
				if (!keepRequestState)
				{
					ResetRequest();
				}
				ClearRequestBody();
				EndTransfer();
			}
		}

		protected internal override void EndTransfer()
		{
			// While keepConnection is set, this override skips the base EndTransfer and keeps
			// absoluteUrl as it is.
			if (!keepConnection)
			{
				absoluteUrl = false;
				base.EndTransfer();
			}
		}

		/// <summary>
		/// Always throws. The message comes from /json/error/message, or a fixed text when the
		/// reply cannot be parsed. Credential messages get a separate error code from all other
		/// errors.
		/// </summary>
		protected internal override void ProcessError(TextBuilder response)
		{
			TextBuilder message = new TextBuilder();
			ResetReader();
			try
			{
				base.reader.Load(response.GetValue());
				base.reader.Parse();
				base.reader.SelectPath("/json/error/message");
				message.Set(base.reader.GetValue());
			}
			catch (Exception)
			{
				message.Set("Unable to parse the response error from the received data.");
			}
			if (message.Contains("Invalid Credentials") || message.Contains("Login Required"))
			{
				throw new EdiException(603, message.GetValue());
			}
			throw new EdiException(600, message.GetValue());
		}

		public void WriteFlag(string name, string value, bool flag, string detail, int index)
		{
			if (pairWriter != null)
			{
				pairWriter.WriteFlag(name, value, flag, detail, index);
			}
		}

		public override void ReportFlags(int code, int count, bool[] flags)
		{
			if (pairWriter != null)
			{
				pairWriter.ReportFlags(code, count, flags);
			}
		}

		public void WriteWidth(string name, int width, int precision, string format, string detail, bool flag)
		{
			if (pairWriter != null)
			{
				pairWriter.WriteWidth(name, width, precision, format, detail, flag);
			}
		}

		/// <summary>
		/// Called once for each resource parsed by ParseResourceList, and does nothing when the
		/// owner did not implement IPairWriterLegacy.
		/// </summary>
		public void WriteJoined(string id, string name, string extension, string description, int type, string owner, string createdTime, string modifiedTime, long size, bool trashed)
		{
			if (pairWriter != null)
			{
				pairWriter.WriteJoined(id, name, extension, description, type, owner, createdTime, modifiedTime, size, trashed);
			}
		}

		public void WriteVerbose(string name, string value, string detail, bool flag, int level, int index)
		{
			if (pairWriter != null)
			{
				pairWriter.WriteVerbose(name, value, detail, flag, level, index);
			}
		}
	}
}
