/*
 * Wraps the Box REST API and keeps resource ids as text, with an "f:" prefix for files and a "d:"
 * prefix for folders. Public operations first check ids with ValidateResourceId. They then build a
 * URL with BuildResourceUrl, write any JSON body through base.writer and hand it to S with a
 * numeric method code. SendBytes merges query parameters through BuildRequestUrl, and
 * FinishRequest then clears the per-request flags unless suppressFinish holds them. ParseResource
 * reads responses by paths such as "/json/id" into TransferSettings items, and ParseEntries adds
 * each item to resourceItems and forwards it as a row to the owner when the owner is an
 * IBatchWriter. Settings are read and written by name through ResolveSetting, and ResetAll
 * restores the values set in InitializeState.
 */
using System;

namespace ConnectionProperties
{

internal class BoxResourceManager : JsonPathNode, IBatchWriter, IValueWriter, IBlockWriter
{
	public BoxResourceManager(object owner, object context) : base(owner, context)
	{
		// The owner becomes the batch writer only when it implements IBatchWriter; otherwise
		// batchWriter stays null and the three forwarding methods at the end do nothing.
		bool notWriter = !(owner is IBatchWriter);
		if (!notWriter)
		{
			batchWriter = (IBatchWriter) owner;
		}

		multipartBuilder = new MessageHeaderSet(owner, context);
		// authHandler is created before InitializeState runs, because InitializeState calls G on
		// it again, and ResolveSetting and SendBytes use it.
		authHandler = new AuthHandler(null, context, this);
		authHandler.G("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
		this.InitializeState();
	}

	/// <summary>
	/// Shared by the constructor and ResetAll, so a reset object ends up in the same state as a new
	/// one. previousListMode starts at -1 so the first ListItems call can't count as a
	/// continuation, and maxResults and maxSearchResults start at -1 so no "limit" parameter is
	/// sent.
	/// </summary>
	private void InitializeState()
	{
		// Inicializar propriedades
		createLinkAccess = 0; createLinkAllowDownloads = true; downloadType = 0; eei = -1; hashSimpleUploads = false; suppressContentType = false; skipDefaultParameters = false; previousListMode = -1;
		maxResults = -1; maxSearchResults = -1; suppressFinish = false; thumbnailFormat = 0; thumbnailSize = 0;

		Es("application/json");
		Qp(1);
		transferState.Reset();

		// Limpar cadeias de caracteres
		createLinkExpiration.a(); createLinkPassword.a(); defaultAccountFields.B("address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role,space_amount,space_used,status,type");
		defaultResourceFields.B("content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at,file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purged_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");

		// Limpar propriedades
		extraItems.Clear(); metadataUpdateOrder.a(); multipartBuilder.p(); defaultParameters.Clear(); resourceItems.Clear();

		uploadContent.o(); paginationMarker.a(); sessionUrl.a(); retryAfter.a(); searchOffset.a(); uploadTempFile.a();

		clientCreatedTime.a(); clientModifiedTime.a(); uploadExpDate.a(); versionId.a(); versionsOffset.a();

		accessToken.a();

		authHandler.G("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
	}

	public override void SetAccessToken(string value)
	{
		// The value is also kept locally; SendBytes asks authHandler for a token only while this
		// local copy's H() is zero, so a token set here takes precedence.
		accessToken.B(value);
		base.SetAccessToken(value);
	}

	public override string GetAccessToken()
	{
		string token = accessToken.w();
		return token;
	}

	// Obter valor para inteiro CreateLinkAccess
	public int GetPathValue()
	{
		// ResolveSetting reports CreateLinkAccess through this getter; SetCreateLinkAccess keeps
		// the value in 0 to 2.
		int value = createLinkAccess;
		return value;
	}

	// Definir CreateLinkAccess
	public void SetCreateLinkAccess(int value)
	{
		bool valid = value >= 0 && !(value > 2);

		if (!valid)
		{
			throw new EdiException(202, "CreateLinkAccess must be set to 0, 1, or 2.");
		}

		createLinkAccess = value;
	}

	// Obter valor para inteiro MaxResults
	public int GetMaxResults()
	{
		int value = maxResults;
		return value;
	}

	// Definir MaxResults
	public void SetMaxResults(int value)
	{
		// -1 is let through as a separate case. ListItems adds a "limit" parameter only when the
		// value is above zero, so -1 sends no limit. For example, 0 and 1001 both fail with error
		// 202.
		bool valid = (value == -1 || value >= 1) && !(value > 1000);

		if (!valid)
		{
			throw new EdiException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
		}

		maxResults = value;
	}

	// Obter valor para int MaxSearchResults
	public int GetMaxSearchResults()
	{
		int value = this.maxSearchResults;
		return value;
	}

	// Definir MaxSearchResults
	public void SetMaxSearchResults(int value)
	{
		// Same rule as MaxResults but capped at 200, and used by ListItems for search (mode 1)
		// only.
		bool valid = (value == -1 || value >= 1) && !(value > 200);

		if (!valid)
		{
			throw new EdiException(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
		}

		this.maxSearchResults = value;
	}

	public string GetPaginationMarker()
	{
		string value = this.paginationMarker.w();
		return value;
	}

	public void SetPaginationMarker(string value)
	{
		this.paginationMarker.B(value);
	}

	public NodeList GetResourceItems()
	{
		NodeList items = resourceItems;
		return items;
	}

	// Obter valor para inteiro ThumbnailFormat
	public int GetThumbnailFormat()
	{
		int value = thumbnailFormat;
		return value;
	}

	// Definir ThumbnailFormat
	public void SetThumbnailFormat(int value)
	{
		// FormatThumbnailExtension turns 1 into "png" and any other value into "jpg".
		bool valid = value >= 0 && !(value > 1);

		if (!valid)
		{
			throw new EdiException(202, "ThumbnailFormat must be set to 0 or 1");
		}

		thumbnailFormat = value;
	}

	// Obter valor para inteiro ThumbnailSize
	public int GetThumbnailSize()
	{
		int value = thumbnailSize;
		return value;
	}

	// Definir ThumbnailSize
	public void SetThumbnailSize(int value)
	{
		// FormatThumbnailSize maps 0 to "32", 1 to "64", 2 to "94", 3 to "128", 4 to "160", 5 to
		// "256" and 6 to "320", so this range covers every case it handles.
		bool valid = value >= 0 && !(value > 6);

		if (!valid)
		{
			throw new EdiException(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
		}

		thumbnailSize = value;
	}

	// Redefinir propriedades
	public override void ResetAll()
	{
		// The base reset runs first, and then this class's own fields are put back.
		base.ResetAll();
		this.InitializeState();
	}

	// Obter ou definir o valor de uma propriedade específica pelo nome
	protected internal override string ResolveSetting(ChannelRequest setting)
	{
		// Each branch matches the setting by name with u(). In most branches l() decides
		// direction: when l() is true the current value comes back as text, and otherwise the
		// value from i() or a() is stored and an empty string comes back. A range check in a
		// setter throws error 202. A name that no branch matches falls through to authHandler and
		// finally to the base class.
		int index;

		// Only the l() case is handled here, so a write for this name matches no later branch and
		// reaches authHandler or the base class.
		bool skip = !setting.u("AccountMaxFileSize") || !setting.l();
		if (!skip)
		{
			return string.Concat(transferState.GetTotalBytes());
		}

		skip = !setting.u("ClientCreatedTime");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return clientCreatedTime.w();
			}

			clientCreatedTime.B(setting.i());
			return "";
		}

		skip = !setting.u("ClientModifiedTime");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return clientModifiedTime.w();
			}

			clientModifiedTime.B(setting.i());
			return "";
		}

		skip = !setting.u("CreateLinkAccess");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return string.Concat(this.GetPathValue());
			}

			// Goes through the setter so that a value outside 0 to 2 throws here rather than being
			// stored.
			SetCreateLinkAccess(setting.a());
			return "";
		}

		skip = !setting.u("CreateLinkAllowDownloads");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return createLinkAllowDownloads ? "True" : "False";
			}

			createLinkAllowDownloads = setting.G();
			return "";
		}

		skip = !setting.u("CreateLinkExpiration");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return createLinkExpiration.w();
			}

			createLinkExpiration.B(setting.i());
			return "";
		}

		skip = !setting.u("CreateLinkPassword");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return createLinkPassword.w();
			}

			createLinkPassword.B(setting.i());
			return "";
		}

		skip = !setting.u("DefaultAccountFields");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return defaultAccountFields.w();
			}

			defaultAccountFields.B(setting.i());
			return "";
		}

		skip = !setting.u("DefaultResourceFields");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return defaultResourceFields.w();
			}

			defaultResourceFields.B(setting.i());
			return "";
		}

		skip = !setting.u("HashSimpleUploads");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return hashSimpleUploads ? "True" : "False";
			}

			hashSimpleUploads = setting.G();
			return "";
		}

		skip = !setting.u("MaxResults");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return string.Concat(GetMaxResults());
			}

			SetMaxResults(setting.a());
			return "";
		}

		skip = !setting.u("MaxSearchResults");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return string.Concat(this.GetMaxSearchResults());
			}

			SetMaxSearchResults(setting.a());
			return "";
		}

		skip = !setting.u("MetadataUpdateOrder");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return metadataUpdateOrder.w();
			}

			metadataUpdateOrder.B(setting.i());
			return "";
		}

		skip = !setting.u("ResourceClientCreatedTime") || !setting.l();
		if (!skip)
		{
			// The per-resource names take a zero-based index from H(); any value outside
			// 0..Count-1 throws 605. For example, with 3 items, index 3 fails. ParseResource
			// stores content_created_at through SetLocalPath, so GetLocalPath returns that field
			// here.
			index = setting.H();
			skip = index >= 0 && index < resourceItems.Count;
			if (!skip)
			{
				throw new EdiException(605, "Invalid index.");
			}

			return ((TransferSettings) resourceItems[index]).GetLocalPath();
		}

		skip = !setting.u("ResourceClientModifiedTime") || !setting.l();
		if (!skip)
		{
			index = setting.H();
			skip = index >= 0 && index < resourceItems.Count;
			if (!skip)
			{
				throw new EdiException(605, "Invalid index.");
			}

			// ParseResource stores content_modified_at through SetRemotePath.
			return ((TransferSettings) resourceItems[index]).GetRemotePath();
		}

		skip = !setting.u("ResourceExpirationTime") || !setting.l();
		if (!skip)
		{
			index = setting.H();
			skip = index >= 0 && index < resourceItems.Count;
			if (!skip)
			{
				throw new EdiException(605, "Invalid index.");
			}

			// ParseResource stores expires_at through SetTimeText.
			return ((TransferSettings) resourceItems[index]).GetTimeText();
		}

		skip = !setting.u("ResourcePurgeTime") || !setting.l();
		if (!skip)
		{
			index = setting.H();
			skip = index >= 0 && index < resourceItems.Count;
			if (!skip)
			{
				throw new EdiException(605, "Invalid index.");
			}

			// ParseResource stores purged_at through SetStorage.
			return ((TransferSettings) resourceItems[index]).GetStorage();
		}

		skip = !setting.u("ResourceSharedLinkCanDownload") || !setting.l();
		if (!skip)
		{
			index = setting.H();
			skip = index >= 0 && index < resourceItems.Count;
			if (!skip)
			{
				throw new EdiException(605, "Invalid index.");
			}

			// ParseResource stores shared_link/permissions/can_download in the IsDirectory flag.
			return ((TransferSettings) resourceItems[index]).GetIsDirectory() ? "True" : "False";
		}

		skip = !setting.u("ResourceSharedLinkDownloadURL") || !setting.l();
		if (!skip)
		{
			index = setting.H();
			skip = index >= 0 && index < resourceItems.Count;
			if (!skip)
			{
				throw new EdiException(605, "Invalid index.");
			}

			// ParseResource stores shared_link/download_url through SetKey.
			return ((TransferSettings) resourceItems[index]).GetKey();
		}

		skip = !setting.u("ResourceSharedLinkExpiration") || !setting.l();
		if (!skip)
		{
			index = setting.H();
			skip = index >= 0 && index < resourceItems.Count;
			if (!skip)
			{
				throw new EdiException(605, "Invalid index.");
			}

			// ParseResource stores shared_link/unshared_at through SetToken.
			return ((TransferSettings) resourceItems[index]).GetToken();
		}

		skip = !setting.u("RetryAfter");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return retryAfter.w();
			}

			retryAfter.B(setting.i());
			return "";
		}

		skip = !setting.u("ThumbnailFormat");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return string.Concat(this.GetThumbnailFormat());
			}

			SetThumbnailFormat(setting.a());
			return "";
		}

		skip = !setting.u("ThumbnailSize");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return string.Concat(GetThumbnailSize());
			}

			SetThumbnailSize(setting.a());
			return "";
		}

		// Read-only: ParseUploadSession sets this from session_expires_at, and a write falls
		// through to the later branches.
		skip = !setting.u("UploadExpDate") || !setting.l();
		if (!skip)
		{
			return uploadExpDate.w();
		}

		// Both names report eei, which ParseUploadSession sets from part_size and which starts at
		// -1. A write returns an empty string and changes nothing here.
		skip = !setting.u("UploadFragmentSize") && !setting.u("FragmentSize");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return string.Concat(eei);
			}

			return "";
		}

		skip = !setting.u("UploadTempFile");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return uploadTempFile.w();
			}

			uploadTempFile.B(setting.i());
			return "";
		}

		skip = !setting.u("VersionId");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return versionId.w();
			}

			versionId.B(setting.i());
			return "";
		}

		// This check comes before the LogLevel branch, so any name that authHandler accepts
		// through e() is answered by X() and never reaches the base class.
		skip = authHandler == null || !authHandler.e(setting);
		if (!skip)
		{
			return authHandler.X(setting);
		}

		skip = !setting.u("LogLevel");
		if (!skip)
		{
			skip = !setting.l();
			if (!skip)
			{
				return base.ResolveSetting(setting);
			}

			// On a write, LogLevel goes to authHandler as well as to the base class, so both keep
			// the same level.
			authHandler.X(setting);
			return base.ResolveSetting(setting);
		}

		return base.ResolveSetting(setting);
	}

	// Método para copiar um recurso e especificar o arquivo/pasta de destino
	public string CopyFile(string resourceId, string parentId, string newName)
	{
		// The source must be a file or folder id and can't be empty. The parent may be empty, but
		// only a folder id is accepted.
		ValidateResourceId("ResourceId", resourceId, true, true, false);
		ValidateResourceId("ParentId", parentId, false, true, true);

		TextBuilder url = new TextBuilder();

		bool isFile = IsFileId(resourceId);
		this.BuildResourceUrl("/copy", resourceId, url);

		ResetWriter();

		base.writer.rM();
		WriteConditionalString("name", newName, 2);
		base.writer.Tw("parent");
		base.writer.rM();
		// An empty parent becomes "d:0", and the prefix is then stripped. For example, "d:42"
		// becomes "42" and an empty parent becomes "0".
		this.WriteNamedString("id", StripIdPrefix(((EmptyBytes) this).V(parentId) > 0 ? parentId : "d:0"));
		base.writer.rx();
		// The version field is written only for files; for folders an empty value goes to
		// WriteConditionalString.
		WriteConditionalString("version", isFile ? versionId.w() : "", 2);
		base.writer.rx();

		S(url.w(), 2, base.writer.r());

		// The new id gets the same prefix as the source, because isFile was taken from resourceId.
		string newId = ParseNewResourceId(isFile);
		return newId;
	}

	// Método para criar uma nova pasta
	public string CreateFolder(string folderName, string parentId)
	{
		// The body is {"name":..., "parent":{"id":...}} with the same "d:0" default for an empty
		// parent as CopyFile.
		Dv(folderName, "FolderName must be specified when calling this method.");
		ValidateResourceId("ParentId", parentId, false, true, true);

		ResetWriter();

		base.writer.rM();
		this.WriteNamedString("name", folderName);
		base.writer.Tw("parent");
		base.writer.rM();
		this.WriteNamedString("id", StripIdPrefix(((EmptyBytes) this).V(parentId) > 0 ? parentId : "d:0"));
		base.writer.rx();
		base.writer.rx();

		S("https://api.box.com/2.0/folders", 2, base.writer.r());

		string newId = ParseNewResourceId(false);
		return newId;
	}

	// Método para excluir um arquivo ou pasta
	public void DeleteResource(string resourceId)
	{
		ValidateResourceId("ResourceId", resourceId, true, true, false);

		TransferSettings item = new TransferSettings();
		TextBuilder url = new TextBuilder();
		TextBuilder headers = new TextBuilder();
		TextBuilder savedHeaders = new TextBuilder();

		// LoadItem uses the cached entry in resourceItems when the id is found there; otherwise it
		// fetches the resource. This gives the trashed flag and etag needed below.
		this.LoadItem(resourceId, item);

		this.BuildResourceUrl("", resourceId, url);
		// The current headers are saved so that the finally block can restore them after the
		// If-Match header is added for this request only.
		savedHeaders.B(cR());

		try
		{
			// ParseResource sets IsHidden when item_status differs from "active". Such an item is
			// removed through its "/trash" URL instead.
			bool skip = !item.GetIsHidden();
			if (!skip)
			{
				url.G("/trash");
			}

			skip = ((EmptyBytes) this).V(item.GetModeText()) <= 0;
			if (!skip)
			{
				// When an etag is known, it is sent as If-Match, so the request is tied to the
				// version that was just read.
				headers.G("If-Match: %s\r\n", new object[] { item.GetModeText() });
			}

			skip = !IsFolderId(resourceId);
			if (!skip)
			{
				// Folders get recursive=true so that a folder that isn't empty can still be
				// removed.
				DG("recursive", "true");
			}

			Ef(headers.w());
			S(url.w(), 6, "");
		}
		finally
		{
			Ef(savedHeaders.w());
			FinishRequest();
		}
	}

	public void DownloadFile(string fileId)
	{
		// A file id is required: folders give 607, and an empty id gives 604.
		if (((EmptyBytes) this).V(fileId) == 0)
		{
			throw new EdiException(604, "FileId must be specified when calling this method.");
		}

		if (!IsFileId(fileId))
		{
			throw new EdiException(607, "The specified resource is a folder and cannot be downloaded.");
		}

		TextBuilder suffix = new TextBuilder();

		long size = -1;
		bool isContent;

		// downloadType 0 fetches the file content, and any other value fetches a thumbnail.
		// InitializeState sets it to 0.
		if (downloadType == 0)
		{
			// Este é para baixar o arquivo em vez da miniatura.
			size = this.GetFileSize(fileId, versionId.w());
			suffix.B("/content");

			// Para baixar versão, precisamos especificar a versão
			DD("version", versionId.w());

			isContent = true;
		}
		else
		{
			TextBuilder format = new TextBuilder();
			FormatThumbnailExtension(thumbnailFormat, format);
			suffix.G("/thumbnail.%s", new object[] { format.w() });

			// The same size text is sent as both min_height and min_width. For example,
			// thumbnailSize 3 sends 128 for both.
			FormatThumbnailSize(thumbnailSize, format);

			DG("min_height", format.w());
			DG("min_width", format.w());

			// Limpar o tempo limite de repetição
			retryAfter.a();

			isContent = false;
		}

		TextBuilder url = new TextBuilder();
		this.BuildResourceUrl(suffix.w(), fileId, url);
		DownloadContent(url.w(), isContent, size);

		if (downloadType == 1)
		{
			// The Retry-After header from this response is kept. When it is above zero, the
			// thumbnail isn't ready, and the caller gets 700 and can read RetryAfter through
			// ResolveSetting.
			retryAfter.B(RN("Retry-After"));

			bool notPending = retryAfter.H() <= 0;
			if (!notPending)
			{
				throw new EdiException(700, "The thumbnail is not ready yet; retry the request later.");
			}
		}
	}

	public void ListFolderItems(string folderId)
	{
		// When e() reports "trash" as equal to folderId, the trash is listed in mode 2 with offset
		// paging. Otherwise the id must be an empty value or a folder id, and an empty one lists
		// "d:0".
		bool notTrash = !(((EmptyBytes) this).e("trash", folderId) == 0);
		if (!notTrash)
		{
			ListItems(2, "d:trash");
		}
		else
		{
			ValidateResourceId("ResourceId", folderId, false, true, true);
			ListItems(0, ((EmptyBytes) this).V(folderId) > 0 ? folderId : "d:0");
		}
	}

	public void UpdateItemInCollection(string resourceId)
	{
		// The id is checked only by form here; FindItem then requires it to be already in
		// resourceItems from an earlier listing.
		ValidateResourceId("ResourceId", resourceId, true, true, true);

		TransferSettings item = FindItem(((EmptyBytes) this).V(resourceId) > 0 ? resourceId : "d:0");

		bool found = !(item == null);
		if (!found)
		{
			TextBuilder message = new TextBuilder();
			message.B("Could not find an item in the Resource");
			message.G("s collection property");
			message.G(" with the specified resource Id.");

			throw new EdiException(604, message.w());
		}

		// Metadata goes first with nameOnly false, which sends name, description, tags and, for
		// folders, sync_state.
		this.UpdateResourceMetadata(item, false);

		// For files (priority 0), the response to the metadata update is parsed into a fresh item
		// and that item drives a content update through UploadResource with isUpdate true.
		bool notFile = item.GetPriority() != 0;
		if (!notFile)
		{
			TransferSettings updated = new TransferSettings();
			ParseResource("/json", updated);
			this.UploadResource(updated, true);
		}
	}

	// Método para carregar um novo arquivo
	public string HasJoinedName(string fileName, string parentId)
	{
		Dv(fileName, "FileName must be specified when calling this method.");
		ValidateResourceId("ParentId", parentId, false, true, true);

		TransferSettings item = new TransferSettings();

		item.SetChecksum(fileName);
		item.SetRegion(((EmptyBytes) this).V(parentId) > 0 ? parentId : "d:0");

		this.UploadResource(item, false);

		string newId = ParseNewResourceId(true);
		return newId;
	}

	private void BuildResourceUrl(string suffix, string resourceId, TextBuilder url)
	{
		// Verificar se é o arquivo/pasta
		bool notFile = !IsFileId(resourceId);
		if (!notFile)
		{
			url.B("https://api.box.com/2.0/files");
		}
		else
		{
			bool notFolder = !IsFolderId(resourceId);
			if (!notFolder)
			{
				url.B("https://api.box.com/2.0/folders");
			}
			else
			{
				throw new EdiException(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
			}
		}

		url.w('/');
		url.G(StripIdPrefix(resourceId));
		url.G(suffix);
	}

	/// <summary>
	/// Reads offset, then adds limit, then compares with total_count. Only a positive sum below
	/// total_count is passed to offset.l(). For example, offset 0, limit 100 and total 250 give
	/// 100, while a total of 100 gives nothing. Callers treat an empty holder as the end of paging.
	/// </summary>
	private void UpdateNextOffset(TextBuilder offset)
	{
		offset.a();

		bool hasPaging = TestPath("/json/total_count") && TestPath("/json/limit") && HasName("/json/offset");
		if (!hasPaging)
		{
			return;
		}

		int next = ParseInt();
		this.SetPathValue("/json/limit");
		next = next + ParseInt();

		this.SetPathValue("/json/total_count");
		bool hasMore = next > 0 && next < ParseInt();
		if (!hasMore)
		{
			return;
		}

		offset.l(next);
	}

	// Validar o valor de uma Id de recurso
	private void ValidateResourceId(string parameterName, string value, bool allowFile, bool allowFolder, bool allowEmpty)
	{
		// An id passes when any allowed case matches: empty with allowEmpty, a file id with
		// allowFile, or a folder id with allowFolder. For example, "f:9" fails when only folders
		// and empty values are allowed.
		bool invalid = (!allowEmpty || ((EmptyBytes) this).V(value) != 0)
			&& (!allowFile || !IsFileId(value))
			&& (!allowFolder || !IsFolderId(value));

		if (invalid)
		{
			TextBuilder message = new TextBuilder();

			message.G("Invalid value \"%s\" provided for the '%s' parameter.", new object[] { value, parameterName });

			throw new EdiException(604, message.w());
		}
	}

	private void DownloadContent(string url, bool isContent, long size)
	{
		TextBuilder headers = new TextBuilder();
		TextBuilder savedHeaders = new TextBuilder();

		try
		{
			// The headers are saved before the Range header is added; the finally block restores
			// them even when the transfer throws.
			savedHeaders.B(cR());
			Ra(isContent);

			// When base.A is above zero, a Range header starting at that byte offset is added. The
			// current headers get a trailing CRLF if they lack one, so the new line stays
			// separate.
			bool skip = base.A <= 0;
			if (!skip)
			{
				headers.B(cR());

				skip = headers.H() <= 0 || headers.GC("\r\n");
				if (!skip)
				{
					headers.G("\r\n");
				}

				headers.G("Range: bytes=");
				headers.a(base.A);
				headers.G("-\r\n");

				Ef(headers.w());
			}

			// Set only for this request: SendBytes blanks the content type while it is set, and
			// FinishRequest clears the flag.
			suppressContentType = true;

			Q(isContent, size);
			this.xO(url, 1, "", false);
		}
		finally
		{
			Ef(savedHeaders.w());
			hR();
		}

		j(uploadContent, isContent);
	}

	// Obter um item da propriedade de coleção de recursos a partir da Id fornecida
	private TransferSettings FindItem(string resourceId)
	{
		int index;
		TransferSettings item;

		// An empty id returns null without scanning. Otherwise the first item whose HashText
		// compares equal through y() is returned.
		bool skip = !(((EmptyBytes) this).V(resourceId) == 0);
		if (!skip)
		{
			return null;
		}

		for (index = 0; index < resourceItems.Count; index++)
		{
			item = (TransferSettings) resourceItems[index];

			skip = !(((EmptyBytes) this).y(resourceId, item.GetHashText()) == 0);
			if (!skip)
			{
				return item;
			}
		}

		return null;
	}

	private void LoadItem(string resourceId, TransferSettings item)
	{
		TransferSettings known = FindItem(resourceId);
		bool notKnown = known == null;
		if (!notKnown)
		{
			item.CopyFrom(known);
			return;
		}

		FetchItem(resourceId, item);
	}

	/// <summary>
	/// Turns effective_access into the CreateLinkAccess scale: "collaborators" gives 2, "company"
	/// gives 1, and any other value gives 0.
	/// </summary>
	private int ParseSharedLinkAccess(string access)
	{
		bool skip = !(((EmptyBytes) this).y(access, "collaborators") == 0);
		if (!skip)
		{
			return 2;
		}

		skip = !(((EmptyBytes) this).y(access, "company") == 0);
		if (!skip)
		{
			return 1;
		}

		return 0;
	}

	// Obter as informações de um recurso e popular um objeto TransferSettings
	protected internal void FetchItem(string resourceId, TransferSettings item)
	{
		TextBuilder url = new TextBuilder();

		// Tentativa de carregar o item especificado
		this.BuildResourceUrl("", resourceId, url);

		// Verificar qual conjunto de campos usar
		bool hasFields = Db(this.O, "fields");
		if (!hasFields)
		{
			DG("fields", defaultResourceFields.w());
		}

		try
		{
			// FinishRequest does nothing while suppressFinish is set, so the query parameters
			// added above remain for the "/trash" retry. The flag is cleared in finally before
			// FinishRequest runs for real.
			suppressFinish = true;
			S(url.w(), 1, "");
		}
		catch (EdiException ex)
		{
			// ParseErrorResponse raises 702 when the error text contains "[trashed]". In that case
			// the same URL is retried with "/trash" appended, and any other error is rethrown.
			bool notTrashed = !(ex.G() == 702);
			if (!notTrashed)
			{
				url.G("/trash");

				S(url.w(), 1, "");
			}
			else
			{
				throw;
			}
		}
		finally
		{
			suppressFinish = false;
			FinishRequest();
		}

		ParseResource("/json", item);
	}

	private int ParseSyncState(string state)
	{
		// "partially_synced" is tested before "not_synced" and "synced", and an unknown state
		// gives 0.
		bool skip = !(((EmptyBytes) this).y(state, "partially_synced") == 0);
		if (!skip)
		{
			return 3;
		}

		skip = !(((EmptyBytes) this).y(state, "not_synced") == 0);
		if (!skip)
		{
			return 2;
		}

		skip = !(((EmptyBytes) this).y(state, "synced") == 0);
		if (!skip)
		{
			return 1;
		}

		return 0;
	}

	private void FormatSyncState(int state, TextBuilder text)
	{
		int value = state;

		switch (value)
		{
			case 1: text.B("synced");  break;

			case 2: text.B("not_synced");  break;

			// FormatSyncState has no case for 3, so 0 and 3 both go to the default branch.
			default: text.a();  break;

		}
	}

	private void FormatThumbnailExtension(int format, TextBuilder text)
	{
		bool notPng = !(format == 1);

		if (!notPng)
		{
			text.B("png");
		}

		else
		{
			text.B("jpg");
		}
	}

	private void FormatThumbnailSize(int size, TextBuilder text)
	{
		int value = size;

		switch (value)
		{
			case 1: text.B("64");  break;

			case 2: text.B("94");  break;

			case 3: text.B("128");  break;

			case 4: text.B("160");  break;

			case 5: text.B("256");  break;

			case 6: text.B("320");  break;

			default: text.B("32");  break;

		}
	}

	private void ComputeSha1(FileContent content, string path, bool isStreamed, bool isChunk, TextBuilder digest)
	{
		h("sha1", path, content, uploadContent, isStreamed, isChunk, digest);
	}

	private bool IsFolderId(string resourceId)
	{
		// An id must be longer than two characters, so a bare "d:" or "f:" is rejected by both
		// tests.
		bool result = ((EmptyBytes) this).V(resourceId) > 2 && G("d:", resourceId, 2) == 0;
		return result;
	}

	private bool IsFileId(string resourceId)
	{
		bool result = ((EmptyBytes) this).V(resourceId) > 2 && G("f:", resourceId, 2) == 0;
		return result;
	}

	/// <summary>
	/// mode 0 lists folder items with marker paging, mode 1 searches with searchOffset, mode 2
	/// lists the trash with offsets kept in paginationMarker, and mode 3 lists the versions of
	/// target with versionsOffset.
	/// </summary>
	private void ListItems(int mode, string target)
	{
		TextBuilder url = new TextBuilder();
		bool continuing = false;
		bool skip;

		switch (mode)
		{
			case 0: case 2:

				this.BuildResourceUrl("/items", target, url);

				skip = maxResults <= 0;
				if (!skip)
				{
					((ParameterizedRequest) this).N("limit", maxResults);
				}

				skip = !(mode == 0);
				if (!skip)
				{
					DG("usemarker", "true");
				}

				// The stored marker is used only when the previous listing had the same mode. For
				// example, a search between two folder listings makes the second folder listing
				// start again from the first page.
				continuing = previousListMode == mode && this.paginationMarker.H() > 0;
				skip = !continuing;
				if (!skip)
				{
					DG(mode == 0 ? "marker" : "offset", this.paginationMarker.w());
				}

				break;

			case 1:

				url.B("https://api.box.com/2.0/search");

				DG("query", target);

				skip = this.maxSearchResults <= 0;
				if (!skip)
				{
					((ParameterizedRequest) this).N("limit", this.maxSearchResults);
				}

				continuing = searchOffset.H() > 0;
				skip = !continuing;
				if (!skip)
				{
					DG("offset", searchOffset.w());
				}

				// The ancestor_folder_ids default parameter is rewritten in place with "d:" passed
				// to l(), so search receives the id form used in the API URLs.
				int parameterIndex = DK(defaultParameters, "ancestor_folder_ids");
				skip = parameterIndex <= -1;
				if (!skip)
				{
					QueryParameter parameter = (QueryParameter) defaultParameters[parameterIndex];

					TextBuilder value = new TextBuilder();
					value.B(parameter.F());
					value.l("d:", "");
					parameter.D(value.w());
				}

				break;

			case 3:

				this.BuildResourceUrl("/versions", target, url);

				skip = maxResults <= 0;
				if (!skip)
				{
					((ParameterizedRequest) this).N("limit", maxResults);
				}

				continuing = versionsOffset.H() > 0;
				skip = !continuing;
				if (!skip)
				{
					DG("offset", versionsOffset.w());
				}

				break;
		}

		// Version listings don't add "fields"; every other mode requests defaultResourceFields.
		skip = mode == 3;
		if (!skip)
		{
			DG("fields", defaultResourceFields.w());
		}

		suppressContentType = true;

		S(url.w(), 1, "");

		// resourceItems is kept only when eeb is set, the mode matches the last call and this is a
		// continuation. In every other case the collection is emptied before the new page is
		// parsed.
		skip = !eeb || previousListMode != mode ? false : continuing;
		if (!skip)
		{
			resourceItems.Clear();
		}

		// For versions, target is passed so that each parsed version keeps the file's id as its
		// HashText.
		ParseEntries(mode == 3 ? target : "");

		switch (mode)
		{
			case 0:
				// In mode 0, next_marker is stored when present and not null; otherwise an empty
				// string is stored, which ends marker paging.
				SetPaginationMarker(HasName("/json/next_marker") && !IsNull() ? base.GetText() : "");

				break;

			case 1:
				UpdateNextOffset(searchOffset);

				break;

			case 2:
				UpdateNextOffset(this.paginationMarker);

				break;

			case 3:
				UpdateNextOffset(versionsOffset);

				break;

		}

		// Recorded last, so a listing that throws doesn't count as the previous mode for the next
		// continuation check.
		previousListMode = mode;
	}

	private string StripIdPrefix(string resourceId)
	{
		// Uses the shared eet builder, so the result must be taken before another call to
		// StripIdPrefix or AddIdPrefix. The first two characters are removed only when the
		// character at index 1 is ':', as in "d:7", and anything else comes back unchanged.
		eet.B(resourceId);

		string stripped;

		bool noPrefix = !(eet.GK(1) == ':');
		if (!noPrefix)
		{
			eet.z(2);
		}

		stripped = eet.w();
		return stripped;
	}

	private void ParseEntries(string versionOf)
	{
		TextBuilder path = new TextBuilder();

		// Entries are addressed one-based as "/json/entries/[1]" to "[count]". Entries of type
		// "web_link" are skipped, so resourceItems can end up shorter than the entries array.
		this.SetPathValue("/json/entries");

		int count = GetChildCount();
		int index;

		for (index = 1; index <= count; index++)
		{
			path.G("/json/entries/[%d]", new object[] { index });
			AppendPath(path.w(), "/type");

			bool isItem = !(((EmptyBytes) this).y("web_link", base.GetText()) == 0);
			if (!isItem)
			{
				continue;
			}

			TransferSettings item = new TransferSettings();

			// HashText is set before ParseResource. For a file_version, ParseResource writes "/id"
			// into Extra instead, so the version keeps its file's id.
			item.SetHashText(versionOf);

			ParseResource(path.w(), item);

			resourceItems.Add(item);

			// The row arguments come from the getters in the order the batch writer expects; for
			// example, GetChecksum supplies the name and GetSizeText the sha1.
			WriteBatchRow(item.GetHashText(), item.GetChecksum(), item.GetGroupName(), item.GetPriority(), item.GetOwnerName(), item.GetEtag(), item.GetSize(), item.GetExtra(), item.GetModeText(), item.GetSizeText(), item.GetIsHidden(), item.GetTag());
		}
	}

	private void ParseResource(string path, TransferSettings item)
	{
		TextBuilder text = new TextBuilder();


		AppendPath(path, "/type");
		text.B(base.GetText());


		// "file_version" and "file" both count as files (priority 0) and "folder" as priority 1.
		// Any other type throws 600 before any field is read.
		bool isVersion = text.GJ("file_version");
		bool skip = !isVersion && !text.Gl("file");


		StringList tags;

		if (!skip)
		{
			item.SetPriority(0);
		}

		else
		{
			skip = !text.GJ("folder");
			if (!skip)
			{
				item.SetPriority(1);
			}

			else
			{
				throw new EdiException(600, "Couldn't parse resource; unsupported type.");
			}
		}

		// Timestamp fields are read only when present and not JSON null, so a null leaves the
		// item's earlier value in place.
		skip = !base.HasJoinedName(path, "/content_created_at") || IsNull();
		if (!skip)
		{
			item.SetLocalPath(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/content_modified_at") || IsNull();
		if (!skip)
		{
			item.SetRemotePath(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/created_by/login");
		if (!skip)
		{
			item.SetTargetPath(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/created_at") || IsNull();
		if (!skip)
		{
			item.SetOwnerName(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/description");
		if (!skip)
		{
			item.SetGroupName(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/etag") || IsNull();
		if (!skip)
		{
			item.SetModeText(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/expires_at") || IsNull();
		if (!skip)
		{
			item.SetTimeText(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/sha1");
		if (!skip)
		{
			item.SetSizeText(base.GetText());
		}

		// For a version, "/id" is the version id and goes into Extra; for other types it becomes
		// HashText with the "f:" or "d:" prefix chosen by the priority set above.
		skip = !base.HasJoinedName(path, "/id");
		if (!skip)
		{
			skip = !isVersion;
			if (!skip)
			{
				item.SetExtra(base.GetText());
			}

			else
			{
				item.SetHashText(this.AddIdPrefix(base.GetText(), item.GetPriority() == 0));
			}
		}

		skip = !base.HasJoinedName(path, "/modified_by/login");
		if (!skip)
		{
			item.SetContentType(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/modified_at");
		if (!skip)
		{
			item.SetEtag(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/name");
		if (!skip)
		{
			item.SetChecksum(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/owned_by/login");
		if (!skip)
		{
			item.SetLocation(base.GetText());
		}

		skip = !base.HasJoinedName(path, "/parent/id");
		if (!skip)
		{
			// The parent is always a folder, so it gets the "d:" prefix.
			item.SetRegion(this.AddIdPrefix(base.GetText(), false));
		}

		skip = !base.HasJoinedName(path, "/purged_at") || IsNull();
		if (!skip)
		{
			item.SetStorage(base.GetText());
		}

		// The shared_link sub-fields are read only when shared_link exists and isn't null, so an
		// item without a link keeps default link values.
		skip = !base.HasJoinedName(path, "/shared_link") || IsNull();
		if (!skip)
		{
			skip = !base.HasJoinedName(path, "/shared_link/url");
			if (!skip)
			{
				item.SetTag(base.GetText());
			}

			skip = !base.HasJoinedName(path, "/shared_link/effective_access");
			if (!skip)
			{
				item.SetRetryCount(this.ParseSharedLinkAccess(base.GetText()));
			}

			skip = !base.HasJoinedName(path, "/shared_link/permissions/can_download");
			if (!skip)
			{
				item.SetIsDirectory(IsTrue());
			}

			skip = !base.HasJoinedName(path, "/shared_link/download_url") || IsNull();
			if (!skip)
			{
				item.SetKey(base.GetText());
			}

			skip = !base.HasJoinedName(path, "/shared_link/unshared_at") || IsNull();
			if (!skip)
			{
				item.SetToken(base.GetText());
			}

			skip = !base.HasJoinedName(path, "/shared_link/is_password_enabled");
			if (!skip)
			{
				item.SetIsLink(IsTrue());
			}
		}

		skip = !base.HasJoinedName(path, "/size");
		if (!skip)
		{
			item.SetSize(ParseLong());
		}

		skip = !base.HasJoinedName(path, "/sync_state");
		if (!skip)
		{
			item.SetDepth(this.ParseSyncState(base.GetText()));
		}

		skip = !base.HasJoinedName(path, "/tags");
		if (!skip)
		{
			tags = new StringList();

			// The tag values are joined with "," into MimeType, and UpdateResourceMetadata splits
			// them on the same separator when writing "tags".
			WriteChildValues(tags);
			w(tags, ",", text);
			item.SetMimeType(text.w());
		}

		skip = !base.HasJoinedName(path, "/item_status");
		if (!skip)
		{
			// Any status other than "active" marks the item as hidden, which DeleteResource treats
			// as already trashed.
			item.SetIsHidden(!(((EmptyBytes) this).y("active", base.GetText()) == 0));
		}

		skip = !base.HasJoinedName(path, "/trashed_at") || IsNull();
		if (!skip)
		{
			item.SetEncoding(base.GetText());
		}

		// When a file carries a nested file_version, its id overrides Extra, so Extra holds the
		// current version id for both files and versions.
		skip = !base.HasJoinedName(path, "/file_version/id");
		if (!skip)
		{
			item.SetExtra(base.GetText());
		}
	}

	private string ParseNewResourceId(bool isFile)
	{
		string resourceId;

		// A plain "/json/id" is preferred; otherwise the first entry's id is used. For example, an
		// upload response with {"entries":[{"id":"5"}]} and isFile true gives "f:5".
		bool skip = !HasName("/json/id");
		if (!skip)
		{
			resourceId = this.AddIdPrefix(base.GetText(), isFile);
		}

		else
		{
			skip = !base.HasJoinedName("/json/entries", "/[1]/id");
			if (!skip)
			{
				resourceId = this.AddIdPrefix(base.GetText(), isFile);
			}

			else
			{
				throw new EdiException(600, "Cannot parse resource Id from response.");
			}
		}

		return resourceId;
	}

	// Analisar os detalhes do ponto final da sessão de resposta
	private void ParseUploadSession()
	{
		this.SetPathValue("/json/session_endpoints/status");
		sessionUrl.B(base.GetText());

		this.SetPathValue("/json/session_expires_at");
		uploadExpDate.B(base.GetText());

		this.SetPathValue("/json/part_size");
		eei = ParseInt();

		this.SetPathValue("/json/num_parts_processed");
		// base.A becomes the offset to resume from, as part_size times num_parts_processed. For
		// example, part_size 1000 with 4 parts processed gives 4000.
		base.A = eei * ParseLong();
	}

	private string AddIdPrefix(string id, bool isFile)
	{
		eet.B(isFile ? "f:" : "d:");
		eet.G(id);

		string prefixed = eet.w();
		return prefixed;
	}

	private void StartUploadSession(string url, string body)
	{
		// Default query parameters are left off for this request; FinishRequest sets the flag
		// back.
		skipDefaultParameters = true;

		Es("application/json");
		S(url, 2, body);

		// Analisar detalhes do ponto final da sessão
		ParseUploadSession();
	}

	// Método para obter uma lista de partes atualmente contidas pela sessão de upload.
	private void ListUploadedParts(TextBuilder parts)
	{
		TextBuilder url = new TextBuilder();
		// Dv throws with this text when sessionUrl is empty, so the session must have been started
		// or set first.
		Dv(sessionUrl.w(), "ResumeURL must be set before attempting to retrieve list of already uploaded fragments.");

		url.B(sessionUrl.w());
		url.G("/parts");
		Es("");

		parts.a();
		TextBuilder page = new TextBuilder();
		bool skip;
		bool more;

		do
		{
			skipDefaultParameters = true;

			skip = page.H() <= 0;
			if (!skip)
			{
				DG("offset", page.w());
			}

			S(url.w(), 1, "");

			// Each page goes through TryReadInto; a missing entries array throws 600.
			reader.z(true);

			skip = this.TryReadInto("/json/entries", page);
			if (!skip)
			{
				throw new EdiException(600, "Failed to commit resumable upload.");
			}

			// Keeps only the text between the '[' found by GM and the ']' found by GE, so the
			// pages join into one comma-separated list that the commit writes inside the "parts"
			// array.
			page.a(page.GM('[') + 1, page.GE(']'));
			page.G();

			skip = parts.H() <= 0;
			if (!skip)
			{
				parts.w(',');
			}

			parts.G(page.w());

			// page becomes the next offset, or nothing. The loop runs again only while page's H()
			// is above zero.
			UpdateNextOffset(page);

			more = page.H() > 0;
		} while (more);
	}

	// Método para carregar um arquivo em uma pasta de Box usando o destino e o arquivo.
	private void UploadResource(TransferSettings item, bool isUpdate)
	{
		// A resume needs een and a nonzero base.A, which ParseUploadSession or the caller sets,
		// plus a known sessionUrl; otherwise 609 is thrown.
		bool resuming = een && base.A > 0;

		TextBuilder tempPath;
		bool createdTemp;

		long fileSize;
		bool skip;

		if (resuming && sessionUrl.H() == 0)
		{
			throw new EdiException(609, "UploadSessionId must be set before attempting to resume an upload.");
		}

		hc();

		tempPath = new TextBuilder();
		createdTemp = false;

		fileSize = Rg(uploadContent);

		// Only files are uploaded. A content update with zero size returns without sending
		// anything, while a new file can be created empty.
		if (!(item.GetPriority() == 0 && (fileSize != 0 || !isUpdate)))
		{
			return;
		}

		// When hT() holds and there is content or a stream in eep, the data is first written to a
		// temporary file. fileSize is then taken from that file, and the finally block deletes it.
		skip = fileSize <= 0 && eep == null || !hT();
		if (!skip)
		{
			Rx(tempPath);
			JZ(tempPath.w(), true, uploadContent, eep);

			createdTemp = true;
			fileSize = Re(tempPath.w());
		}

		// A chunked session is used when resuming or when een is set with known content; otherwise
		// the file goes as one multipart request.
		bool chunked = resuming || een && fileSize > 0;
		long fragmentSize = -1;

		bool streamed;

		skip = !chunked || createdTemp || eep == null;
		if (!skip)
		{
			fragmentSize = this.hA();
		}

		streamed = En();

		TextBuilder savedContentType = new TextBuilder();
		TextBuilder savedHeaders = new TextBuilder();
		try
		{
			// The content type and headers are saved before anything below changes them; the
			// finally block restores both whether the upload succeeds or throws.
			savedContentType.B(cn());
			savedHeaders.B(cR());


			TextBuilder attributes = new TextBuilder();

			RJ();
			// eer stays true for the whole upload, so SendBytes skips its RJ() call between the
			// requests of this upload.
			eer = true;

			if (!resuming)
			{
				ResetWriter();
				base.writer.rM();

				if (!isUpdate)
				{
					// A session request names the file "file_name" and adds file_size and
					// folder_id. A single upload uses "name" with a nested parent id and optional
					// timestamps.
					this.WriteNamedString(chunked ? "file_name" : "name", item.GetChecksum());
				}

				if (chunked)
				{
					WriteLong("file_size", fileSize);

					if (!isUpdate)
					{
						this.WriteNamedString("folder_id", StripIdPrefix(item.GetRegion()));
					}
				}
				else
				{
					WriteConditionalString("content_modified_at", clientModifiedTime.w(), 2);

					if (!isUpdate)
					{
						WriteConditionalString("content_created_at", clientCreatedTime.w(), 2);

						base.writer.Tw("parent");
						base.writer.rM();
						this.WriteNamedString("id", StripIdPrefix(item.GetRegion()));
						base.writer.rx();
					}
				}

				base.writer.rx();
				attributes.B(base.writer.r());

				// When the body is exactly "{}", as for an update with no timestamps, attributes
				// are emptied so that UploadMultipart leaves out the attributes part.
				skip = !attributes.GJ("{}");
				if (!skip)
				{
					attributes.a();
				}
			}

			TextBuilder url = new TextBuilder();

			url.B("https://upload.box.com/api/2.0/files");

			skip = !isUpdate ? true : resuming;
			if (!skip)
			{
				url.k("/%s", new object[] { StripIdPrefix(item.GetHashText()) });
			}

			if (!chunked)
			{
				url.G("/content");
				UploadMultipart(url.w(), item.GetChecksum(), isUpdate ? item.GetModeText() : "", attributes, tempPath.w());
			}
			else
			{
				// Solicitando uma sessão de upload
				skip = resuming;
				if (!skip)
				{
					url.G("/upload_sessions");
					StartUploadSession(url.w(), attributes.w());
				}

				skip = fragmentSize <= -1;
				if (!skip)
				{
					Qm(false);
				}

				G(fileSize, uploadContent, tempPath.w());

				TextBuilder headers = new TextBuilder();
				TextBuilder digest = new TextBuilder();

				RR(fragmentSize);

				// The digest is computed over the whole file and sent as the Digest header for the
				// commit. It is built before ListUploadedParts, which then refills the same
				// builder with the parts list.
				ComputeSha1(null, tempPath.w(), streamed, true, digest);
				headers.G("Digest: sha=%s\r\n", new object[] { digest.w() });

				skip = !isUpdate || !(((EmptyBytes) this).V(item.GetModeText()) > 0);
				if (!skip)
				{
					headers.k("If-Match: %s\r\n", new object[] { item.GetModeText() });
				}

				Ef(headers.w());

				ListUploadedParts(digest);
				Es("application/json");

				ResetWriter();
				base.writer.rM();

				skip = clientModifiedTime.H() <= 0;
				if (!skip)
				{
					base.writer.Tw("attributes");
					base.writer.rM();
					this.WriteNamedString("content_modified_at", clientModifiedTime.w());
					base.writer.rx();
				}

				base.writer.Tw("parts");
				base.writer.re();

				base.writer.Tm(digest.w());
				base.writer.rH();

				base.writer.rx();

				url.B(sessionUrl.w());
				url.G("/commit");

				skipDefaultParameters = true;
				// The commit body holds the optional content_modified_at and the parts array, and
				// goes to sessionUrl plus "/commit".
				S(url.w(), 2, base.writer.r());
			}
		}
		finally
		{
			skip = !createdTemp;
			if (!skip)
			{
				RM(tempPath.w());
			}

			Es(savedContentType.w());
			Ef(savedHeaders.w());

			eer = false;

			FinishRequest();

			Qm(streamed);
		}
	}

	private long GetFileSize(string fileId, string version)
	{
		long size = -1;
		TextBuilder url;
		long result;


		// Returns -1 for a folder id, for a missing "size" field and for any EdiException, so
		// callers get a size only on success.
		bool isFile = IsFileId(fileId);
		if (!isFile)
		{
			result = size;
		}
		else
		{
			url = new TextBuilder();
			this.BuildResourceUrl("", fileId, url);
			DD("version", version);

			DG("fields", "size");

			try
			{
				S(url.w(), 1, "");

				bool noSize = !HasName("/json/size");
				if (!noSize)
				{
					size = ParseLong();
				}
			}
			catch (EdiException)
			{
			}

			result = size;
		}

		return result;
	}

	private void UpdateResourceMetadata(TransferSettings item, bool nameOnly)
	{
		TextBuilder text = new TextBuilder();

		ResetWriter();

		base.writer.rM();

		// The parent is written only when the item's region strips to a value whose H() is above
		// zero, so an item without a parent isn't moved.
		text.B(StripIdPrefix(item.GetRegion()));

		StringList tags;
		TextBuilder url, headers, savedHeaders;


		bool skip = text.H() <= 0;
		if (!skip)
		{
			base.writer.Tw("parent");

			base.writer.rM();
			this.WriteNamedString("id", text.w());
			base.writer.rx();
		}

		// nameOnly writes just the name, if set. The full form also writes description and tags
		// rebuilt from the comma-joined MimeType, plus sync_state for folders only.
		skip = !nameOnly;
		if (!skip)
		{
			WriteConditionalString("name", item.GetChecksum(), 2);
		}
		else
		{
			tags = new StringList();

			this.WriteNamedString("name", item.GetChecksum());
			this.WriteNamedString("description", item.GetGroupName());

			this.B(item.GetMimeType(), ",", tags);
			WriteArray("tags", tags, 2);

			skip = !(item.GetPriority() == 1);
			if (!skip)
			{
				FormatSyncState(item.GetDepth(), text);
				WriteConditionalString("sync_state", text.w(), 2);
			}
		}

		base.writer.rx();

		url = new TextBuilder();
		headers = new TextBuilder();
		savedHeaders = new TextBuilder();

		// The URL comes from HashText, so the item needs a prefixed id; the etag goes as If-Match
		// when known.
		this.BuildResourceUrl("", item.GetHashText(), url);
		savedHeaders.B(cR());

		skip = ((EmptyBytes) this).V(item.GetModeText()) <= 0;
		if (!skip)
		{
			headers.G("If-Match: %s\r\n", new object[] { item.GetModeText() });
		}

		try
		{
			skipDefaultParameters = true;
			Ef(headers.w());


			DG("fields", defaultResourceFields.w());

			S(url.w(), 5, base.writer.r());
		}
		finally
		{
			Ef(savedHeaders.w());
			FinishRequest();
		}
	}

	private void UploadMultipart(string url, string fileName, string etag, TextBuilder attributes, string filePath)
	{
		TextBuilder headers = new TextBuilder();

		TextBuilder digest;
		// With hashSimpleUploads, the SHA-1 of filePath goes into a Content-MD5 header.
		if (hashSimpleUploads)
		{
			digest = new TextBuilder();

			ComputeSha1(null, filePath, false, false, digest);
			headers.G("Content-MD5: %s\r\n", new object[] { digest.w() });
		}

		bool skip = ((EmptyBytes) this).V(etag) <= 0;
		if (!skip)
		{
			headers.k("If-Match: %s\r\n", new object[] { etag });
		}

		// p() is called before any part is added, so parts from an earlier upload can't carry
		// over.
		multipartBuilder.p();

		MimeEntity part;

		skip = attributes.H() <= 0;
		if (!skip)
		{
			part = new MimeEntity();

			part.H(4);
			part.t("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r\n");

			part.z(StringUtil.kR(attributes.w()));

			multipartBuilder.Dl().Add(part);
		}

		part = new MimeEntity();
		// The file part takes the first available source in this order: filePath, the eep stream,
		// a path from hv() when base.J.X() is positive, and finally the bytes in uploadContent.
		skip = ((EmptyBytes) this).V(filePath) <= 0;
		if (!skip)
		{
			part.u(filePath);
		}
		else
		{
			skip = eep == null;
			if (!skip)
			{
				part.gQ(eep);
			}
			else
			{
				skip = base.J.X() <= 0;
				if (!skip)
				{
					part.u(hv());
				}
				else
				{
					skip = uploadContent.D() <= 0;
					if (!skip)
					{
						part.fmj = uploadContent.w();
					}
				}
			}
		}

		TextBuilder disposition = new TextBuilder();

		disposition.G("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/octet-stream\r\n", new object[] { fileName });

		part.H(4);
		part.t(disposition.w());

		multipartBuilder.Dl().Add(part);


		bool useTempFile = false;

		try
		{
			// When uploadTempFile is set, the multipart body is written to that file and sent from
			// it, and the finally block deletes the file. Otherwise the body is built in memory
			// and sent as bytes.
			skip = uploadTempFile.H() <= 0;
			if (!skip)
			{
				useTempFile = true;
				multipartBuilder.e(uploadTempFile.w());
				multipartBuilder.w();

				((FtpClientBase) this).N(uploadTempFile.w());
			}
			else
			{
				// Construir o corpo da solicitação
				multipartBuilder.u();
			}

			TextBuilder contentType = new TextBuilder();
			// The boundary comes from the builder, so the Content-Type header must be set after
			// the body is built.
			contentType.G("multipart/form-data; boundary=\"%s\"", new object[] { multipartBuilder.y() });

			Es(contentType.w());
			Ef(headers.w());
			skipDefaultParameters = true;

			skip = !useTempFile;
			if (!skip)
			{
				RF(Re(uploadTempFile.w()));
				S(url, 2, "");
			}
			else
			{
				byte[] body = multipartBuilder.k();

				RF(body.Length);
				SendBytes(url, 2, body, body.Length, true);
			}
		}
		finally
		{
			skip = !useTempFile;
			if (!skip)
			{
				RM(uploadTempFile.w());
			}
		}
	}

	protected internal override void UploadChunk(FileContent chunk, long totalSize)
	{
		skipDefaultParameters = true;

		TextBuilder digest = new TextBuilder();
		TextBuilder headers = new TextBuilder();


		ComputeSha1(chunk, "", false, true, digest);
		// The range covers this chunk within the whole file. For example, base.A 1000 with a chunk
		// of 500 in a 2500-byte file gives "bytes 1000-1499/2500". base.A then moves to 1500
		// below.
		headers.G("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", new object[] { base.A, base.A + chunk.D() - 1, totalSize, digest.w() });

		Ef(headers.w());
		Es("application/octet-stream");

		SendBytes(sessionUrl.w(), 5, chunk.w(), chunk.D(), true);

		base.A = base.A + chunk.D();
	}

	private void BuildRequestUrl(string url, TextBuilder result)
	{
		result.B(url);
		result.u();

		int index;
		QueryParameter parameter;


		// The default parameters are added to the request's parameter list unless the caller set
		// skipDefaultParameters for this request.
		if (!skipDefaultParameters)
		{
			for (index = 0; index < defaultParameters.Count; index++)
			{
				parameter = (QueryParameter) defaultParameters[index];
				DG(parameter.t(), parameter.F());
			}
		}

		// A query already in the URL is cut off and re-added pair by pair. For example, "a=b"
		// gives a=b, "flag" and "x=" keep the whole text as a name with an empty value, and "=v"
		// is dropped.
		int queryStart = result.GM('?');
		if (queryStart >= 0)
		{
			StringList pairs = new StringList();

			this.B(result.GB(queryStart + 1), "&", pairs);
			result.a(0, queryStart);


			TextBuilder name = new TextBuilder();
			TextBuilder value = new TextBuilder();

			for (index = 0; index < pairs.w(); index++)
			{
				name.B(pairs.X(index));

				int separator = name.GM('=');
				if (separator < 0 || separator >= name.H() - 1)
				{
					value.a();
				}
				else if (separator > 0)
				{
					value.B(name.GB(separator + 1));
					name.a(0, separator);
				}
				else
				{
					continue;
				}

				DG(name.w(), value.w());
			}
		}

		/*Build Query String*/
		for (index = 0; index < this.O.Count; index++)
		{
			parameter = (QueryParameter) this.O[index];

			// The query is rebuilt from O, with "?" before the first pair and "&" before each
			// later pair, and each name and value passed through Go().
			result.w(index > 0 ? '&' : '?');
			result.Go(parameter.t());
			result.w('=');
			result.Go(parameter.F());
		}
	}

	protected internal override void SendBytes(string url, int method, byte[] data, int length, bool completeRequest)
	{
		// A negative length means the whole array.
		bool skip = length >= 0;
		if (!skip)
		{
			length = data.Length;
		}

		// authHandler supplies the token only while no token was set through SetAccessToken.
		// y(false) runs first when e() holds.
		skip = !authHandler.a() || accessToken.H() != 0;
		if (!skip)
		{
			skip = !authHandler.e();
			if (!skip)
			{
				authHandler.y(false);
			}
			base.SetAccessToken(authHandler.F());
		}

		TextBuilder requestUrl = new TextBuilder();
		TextBuilder savedContentType = new TextBuilder();
		try
		{
			// suppressContentType blanks the content type for this request; the finally block
			// restores the saved value.
			skip = !suppressContentType;
			if (!skip)
			{
				savedContentType.B(cn());
				Es("");
			}
			this.BuildRequestUrl(url, requestUrl);

			eW(requestUrl.w());
			S(data, 0, length);

			w(method, completeRequest);
		}
		finally
		{
			skip = savedContentType.H() <= 0;
			if (!skip)
			{
				Es(savedContentType.w());
			}
			// During UploadResource, eer is true and RJ() is skipped here; UploadResource calls
			// RJ() once itself.
			skip = eer;
			if (!skip)
			{
				RJ();
			}
			RY();
			FinishRequest();
		}
	}

	protected internal override void FinishRequest()
	{
		// FetchItem sets suppressFinish so that its trash retry keeps the request state; while it
		// is set, neither flag is cleared and the base is not called.
		bool suppressed = suppressFinish;
		if (!suppressed)
		{
			suppressContentType = false;
			skipDefaultParameters = false;
			base.FinishRequest();
		}
	}

	// Levantar um erro a partir da resposta do servidor
	protected internal override void ParseErrorResponse(TextBuilder response)
	{
		TextBuilder message = new TextBuilder();
		ResetReader();

		try
		{
			// The error body is parsed as "Server Error [code]: message", with the message part
			// added only when present. Any parse failure replaces the text with a fixed message.
			reader.m(response.w());
			reader.rr();

			// Obter o erro da resposta
			reader.C("/json/code");
			message.G("Server Error [%s]", new object[] { base.GetText() });

			bool noMessage = !HasName("/json/message");
			if (!noMessage)
			{
				message.k(": %s", new object[] { base.GetText() });
			}
		}
		catch (System.Exception)
		{
			message.B("Unable to parse the response error from the received data.");
		}

		// Auth-related codes become 603 and "[trashed]" becomes 702, which FetchItem catches to
		// retry under "/trash". Everything else becomes 600, and the method never returns
		// normally.
		bool skip = !message.Ga("unauthorized") && !message.Ga("invalid_grant") && !message.Ga("access_denied_insufficient_permissions");
		if (!skip)
		{
			throw new EdiException(603, message.w());
		}

		skip = !message.Ga("[trashed]");
		if (!skip)
		{
			throw new EdiException(702, message.w());
		}

		throw new EdiException(600, message.w());
	}

	public override void ReportFlags(int code, int value, bool[] flags)
	{
		bool noWriter = batchWriter == null;
		if (!noWriter)
		{
			batchWriter.ReportFlags(code, value, flags);
		}
	}

	public void WriteBatch(string value1, string value2, int value3, string value4, string value5, string value6)
	{
		bool noWriter = batchWriter == null;
		if (!noWriter)
		{
			batchWriter.WriteBatch(value1, value2, value3, value4, value5, value6);
		}
	}

	public void WriteBatchRow(string id, string name, string description, int type, string owner, string modified, long size, string versionId, string etag, string sha1, bool trashed, string sharedLink)
	{
		bool noWriter = batchWriter == null;
		if (!noWriter)
		{
			batchWriter.WriteBatchRow(id, name, description, type, owner, modified, size, versionId, etag, sha1, trashed, sharedLink);
		}
	}

	private int createLinkAccess;
	private bool createLinkAllowDownloads;
	/// <summary>
	/// Chooses content (0) or thumbnail (1) in DownloadFile; InitializeState sets it to 0.
	/// </summary>
	private int downloadType;
	private bool hashSimpleUploads;

	private int maxResults;
	private int maxSearchResults;
	private int thumbnailFormat;
	private int thumbnailSize;

	private MessageHeaderSet multipartBuilder;
	private AuthHandler authHandler;

	/// <summary>
	/// Per-request flags that SendBytes and BuildRequestUrl read; FinishRequest clears both unless
	/// suppressFinish is set.
	/// </summary>
	private bool suppressContentType;
	private bool skipDefaultParameters;
	/// <summary>
	/// The mode of the last ListItems call, or -1 before any call; it decides whether a stored
	/// marker or offset continues.
	/// </summary>
	private int previousListMode;
	private bool suppressFinish;

	private TransferState3 transferState = new TransferState3();
	private NodeList extraItems = new NodeList();
	private NodeList defaultParameters = new NodeList();
	/// <summary>
	/// Holds TransferSettings from the latest listings; FindItem, ResolveSetting and
	/// UpdateItemInCollection read it by index or id.
	/// </summary>
	private NodeList resourceItems = new NodeList();
	private TextBuilder accessToken = new TextBuilder();
	private TextBuilder createLinkExpiration = new TextBuilder();
	private TextBuilder createLinkPassword = new TextBuilder();
	private TextBuilder defaultAccountFields = new TextBuilder();
	private TextBuilder defaultResourceFields = new TextBuilder();
	private TextBuilder metadataUpdateOrder = new TextBuilder();
	private FileContent uploadContent = new FileContent();
	private TextBuilder paginationMarker = new TextBuilder();
	/// <summary>
	/// The session endpoint set by ParseUploadSession, used for listing parts, sending chunks and
	/// the commit.
	/// </summary>
	private TextBuilder sessionUrl = new TextBuilder();
	private TextBuilder retryAfter = new TextBuilder();
	private TextBuilder searchOffset = new TextBuilder();
	private TextBuilder clientCreatedTime = new TextBuilder();
	private TextBuilder clientModifiedTime = new TextBuilder();

	private TextBuilder uploadExpDate = new TextBuilder();
	private TextBuilder versionId = new TextBuilder();
	private TextBuilder versionsOffset = new TextBuilder();

	private IBatchWriter batchWriter = null;
	private TextBuilder uploadTempFile = new TextBuilder();
}
}
