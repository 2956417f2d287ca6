/*
 * Exposes a Google Drive v2 file, permission, parent, change and child API over TransferContext,
 * built from five EntryClient requests that share the base CurrentIndex. Each public operation
 * sets CurrentIndex before sending, so OnResponseStarted and GetCurrentEntry route every parsed
 * entry to the matching request, list and owner callback. File metadata lives in the JSON fields
 * of FileRequest: setters write fields and getters read them back, so what Id(), Title() and the
 * others return depends on the last file step that ran. Uploads first send metadata, read the
 * Location header from the response, and then send the content to that location, either whole or
 * in fragments. The content comes from a local path, a byte buffer, a stream or an encrypted temp
 * file. Downloads choose a sink (file, stream, decrypting stream, temp file or in-memory buffer)
 * before sending, and they restore the saved headers afterwards.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Data;

namespace CalendarEvents
{
	#region DriveFileClient

	/// <summary>
	/// Implements IDriveCallbacks itself and passes this as the third argument to every
	/// EntryClient, so request events come back here first and are then relayed to the owner when
	/// the owner implements the interface.
	/// </summary>
	internal sealed class DriveFileClient : TransferContext, IDriveCallbacks, IDriveOperations
	{

		/// <summary>
		/// Stays null when the owner does not implement IDriveCallbacks; every Notify and On method
		/// checks it and then does nothing, so events are dropped silently rather than failing.
		/// </summary>
		private IDriveCallbacks callbacks = null;

		protected internal EntryClient FileRequest;
		protected internal EntryClient PermissionRequest;
		protected internal EntryClient ChangeRequest;
		protected internal EntryClient ParentRequest;
		protected internal EntryClient ChildrenRequest;
		/// <summary>
		/// uploadChunkFlag is handed to FileRequest.cV in SetContentRange. chunkedUpload makes
		/// UploadFileResumable send fragments and makes AddUploadHeaders add
		/// X-Upload-Content-Length; ResetState sets it back to false.
		/// </summary>
		private bool convertToGoogleDocs, overwrite, includeFiles, includeFolders, listOnlyRootItems, uploadChunkFlag, includeFolderProperties, chunkedUpload;
		/// <summary>
		/// Byte position for resuming. A nonzero value makes DownloadFile send a Range header, and
		/// it makes UploadInFragments skip starting a new session and seek the reader forward.
		/// </summary>
		private long transferOffset;
		/// <summary>
		/// fragmentSize sets the byte count of each chunk in UploadInFragments; currentFragment and
		/// fragmentCount track progress, and encryptionAlgorithm selects key sizes and the cipher
		/// class.
		/// </summary>
		private int fragmentSize, currentFragment, fragmentCount, encryptionAlgorithm;

		/// <summary>
		/// changes is filled from CurrentIndex 2 responses, parents is rebuilt after every file
		/// step, and children is filled from CurrentIndex 4 responses.
		/// </summary>
		private ObjectList changes = new ObjectList();
		private ObjectList parents = new ObjectList();
		private ObjectList children = new ObjectList();

		/// <summary>
		/// Serves as the upload source when no local path is set, and it receives the downloaded or
		/// decrypted bytes when no path, stream or temp file is the target.
		/// </summary>
		private ByteBuffer2 fileContent = new ByteBuffer2();

		/// <summary>
		/// These buffers are reused by the getters that join JSON arrays into comma-separated text;
		/// each getter clears its own buffer at the start of the call.
		/// </summary>
		private TextBuffer additionalRolesBuffer = new TextBuffer();
		private TextBuffer exportLinksBuffer = new TextBuffer();
		private TextBuffer ownerNamesBuffer = new TextBuffer();
		private FileNameInfo localFile = new FileNameInfo();

		/// <summary>
		/// rawRequest and rawResponse are only touched by ClearRawLog and AppendRawLog, and only
		/// while FileRequest.hk() is true.
		/// </summary>
		private TextBuffer rawRequest = new TextBuffer();
		private TextBuffer rawResponse = new TextBuffer();
		/// <summary>
		/// ReadLocation fills this from the response to the metadata request, and every later
		/// content send in the upload methods targets this value.
		/// </summary>
		private TextBuffer uploadLocation = new TextBuffer();

		private ContentStream uploadStream = null;
		private ContentStream downloadStream = null;

		/// <summary>
		/// If any of password, key or IV is nonempty, uploads and downloads switch to the encrypted
		/// path that goes through a temp file or a decrypting stream.
		/// </summary>
		private TextBuffer encryptionKey = new TextBuffer();
		private TextBuffer encryptionIv = new TextBuffer();
		private TextBuffer password = new TextBuffer();
		private TextBuffer tempPath = new TextBuffer();
		/// <summary>
		/// ResetState does not clear this. It is set through the "DownloadTempFile" property or
		/// created by DownloadFile, and it is cleared once decryption finishes.
		/// </summary>
		private TextBuffer downloadTempFile = new TextBuffer();

		public DriveFileClient(object owner, object context)
			: base(owner, context)
		{
			// Any owner that does not implement the interface leaves callbacks null, and the
			// client still works, only without notifications.
			if (owner is IDriveCallbacks)
			{
				callbacks = (IDriveCallbacks)owner;
			}

			try
			{

				// These defaults are set only here. ResetState never touches includeFiles,
				// includeFolders, listOnlyRootItems, includeFolderProperties or uploadChunkFlag,
				// so these values survive ResetAll.
				uploadChunkFlag = true;

				includeFiles = true;
				includeFolders = true;

				includeFolderProperties = false;
				listOnlyRootItems = false;

				// Every request gets this client as its callback target, so their parsed entries
				// reach OnResponseStarted here.
				FileRequest = new EntryClient(owner, context, this); // file information
				PermissionRequest = new EntryClient(owner, context, this); // file permissions
				ChangeRequest = new EntryClient(owner, context, this); // file changes
				ParentRequest = new EntryClient(owner, context, this); // file parent
				ChildrenRequest = new EntryClient(owner, context, this);   // children

				// The order of the adds matches the CurrentIndex values 0 to 4 that
				// GetCurrentEntry and OnResponseStarted use (file, permission, change, parent,
				// children). Reordering these lines would route responses to the wrong request.
				Entries.Add(FileRequest);
				Entries.Add(PermissionRequest);
				Entries.Add(ChangeRequest);
				Entries.Add(ParentRequest);
				Entries.Add(ChildrenRequest);

				// ResetState must run after the requests exist, because it writes the base URLs
				// into FileRequest and ChangeRequest.
				ResetState();
			}
			catch (DriveException)
			{
			}
		}

		/// <summary>
		/// Returns the per-operation state to its defaults: CurrentIndex 0, no conversion,
		/// overwrite or chunking, algorithm 0, empty lists, buffers and key material, and no
		/// streams. It then writes the two fixed base URLs.
		/// </summary>
		private void ResetState()
		{
			base.CurrentIndex = 0;
			convertToGoogleDocs = false;
			overwrite = false;
			chunkedUpload = false;
			encryptionAlgorithm = 0;
			// The default fragment is 10485760 bytes, which is 10 × 1024 × 1024.
			fragmentSize = 10485760;
			fragmentCount = 0;
			currentFragment = 0;
			transferOffset = 0;

			changes.Clear();
			parents.Clear();
			children.Clear();
			fileContent.n();

			localFile.u();
			uploadLocation.O();
			additionalRolesBuffer.O();
			exportLinksBuffer.O();
			ownerNamesBuffer.O();

			// Only the file and change requests get fixed base URLs. Permission and parent URLs
			// depend on Id(), so SetPermissionsUrl and SetParentsUrl build them on each call.
			FileRequest.AppendBody("https://www.googleapis.com/drive/v2/files");
			ChangeRequest.AppendBody("https://www.googleapis.com/drive/v2/changes");

			encryptionKey.O();
			encryptionIv.O();
			password.O();
			tempPath.O();

			// Only the references are dropped here; the streams themselves belong to the caller.
			uploadStream = null;
			downloadStream = null;
		}

		public bool GetReturnRawString()
		{
			// Returns includeFiles. ListFiles and the "IncludeFiles" property both use this method
			// as the include-files switch.
			bool value = includeFiles;
			return value;
		}

		public void SetIncludeFiles(bool value)
		{
			includeFiles = value;
		}

		public bool IncludeFolders()
		{
			bool value = includeFolders;
			return value;
		}

		public void SetIncludeFolders(bool value)
		{
			includeFolders = value;
		}

		public bool ListOnlyRootItems()
		{
			bool value = listOnlyRootItems;
			return value;
		}

		public void SetListOnlyRootItems(bool value)
		{
			listOnlyRootItems = value;
		}

		public bool ConvertToGoogleDocs()
		{
			bool value = convertToGoogleDocs;
			return value;
		}

		public void SetConvertToGoogleDocs(bool value)
		{
			convertToGoogleDocs = value;
		}

		public int EncryptionAlgorithm()
		{
			int value = encryptionAlgorithm;
			return value;
		}

		public string EncryptionKey()
		{
			string value = encryptionKey.g();
			return value;
		}

		public void SetEncryptionKey(string value)
		{
			encryptionKey.F(value);
		}

		/// <summary>
		/// Returns the IV text; GetTransferredValue uses it to read the "EncryptionIV" property.
		/// </summary>
		public string GetCurrentParent()
		{
			string value = encryptionIv.g();
			return value;
		}

		public void SetEncryptionIv(string value)
		{
			encryptionIv.F(value);
		}

		public string Password()
		{
			string value = password.g();
			return value;
		}

		public string TempPath()
		{
			string value = tempPath.g();
			return value;
		}

		public void SetTempPath(string value)
		{
			tempPath.F(value);
		}

		public int GetCurrentElement()
		{
			int value = FileRequest.r();
			return value;
		}

		public string GetPosition()
		{
			string value = FileRequest.GetFieldValue("createdDate");
			return value;
		}

		public string ResourceBody()
		{
			string value = FileRequest.GetHeaders();
			return value;
		}

		public void SetQueryString(string value)
		{
			FileRequest.SetNextPageToken(value);
		}

		public string PermissionBody()
		{
			string value = PermissionRequest.GetHeaders();
			return value;
		}

		public void SetPermissionData(string value)
		{
			PermissionRequest.SetNextPageToken(value);
		}

		public byte[] FileContent()
		{
			byte[] value = fileContent.m();
			return value;
		}

		public void SetFileContent(byte[] value)
		{
			fileContent.x(value);
		}

		public ObjectList FlushCurrent()
		{
			ObjectList value = parents;
			return value;
		}

		public string GetCurrentSubTree()
		{
			string value = FileRequest.GetFieldValue("description");
			return value;
		}

		public void SetDescription(string value)
		{
			FileRequest.SetOrAddField("description", value, true);
		}

		public string ResourceJson()
		{
			string value = ((TransferRequest)FileRequest).GetRequestLine();
			return value;
		}

		public string FileExtension()
		{
			string value = FileRequest.GetFieldValue("fileExtension");
			return value;
		}

		public string Id()
		{
			string value = FileRequest.GetFieldValue("id");
			return value;
		}

		public void SetId(string value)
		{
			FileRequest.SetOrAddField("id", value, true);
		}

		public void ExecuteFileStep(int index)
		{
			ExecuteFileStepWithFlag(index, false);
		}

		/// <summary>
		/// After FileRequest.SetStatusCode, LoadParents(false) rebuilds parents from the "parents"
		/// array of the current file JSON. FlushCurrent and a later WriteParents therefore reflect
		/// the file selected by this step.
		/// </summary>
		public void ExecuteFileStepWithFlag(int index, bool flag)
		{
			FileRequest.SetStatusCode(index, flag);
			LoadParents(false);
		}

		/// <summary>
		/// Returns 1 when m gives 0 for the current mimeType against the folder mime type, and 0
		/// otherwise. DownloadFile refuses a 1, and OnResponseStarted passes the value on as the
		/// isFolder argument.
		/// </summary>
		public int IsFile()
		{
			int value;
			if (m(MimeType(), "application/vnd.google-apps.folder") == 0)
			{
				value = 1;
			}
			else
			{
				value = 0;
			}
			return value;
		}

		/// <summary>
		/// Joins the child names of "exportLinks", which are the keys and not the URLs. The comma
		/// goes only between entries, so three links give two separators and no trailing comma. An
		/// absent node yields the cleared buffer.
		/// </summary>
		public string ExportLinks()
		{
			exportLinksBuffer.O();
			JsonNode links = FileRequest.FindEntry("exportLinks");
			if (links != null)
			{
				int count = links.GetChildCount(), i;
				for (i = 0; i < count; i++)
				{
					JsonNode link = links.GetChild(i);
					exportLinksBuffer.V(link.GetName());
					if (i != count - 1)
					{
						exportLinksBuffer.V(",");
					}
				}
			}
			string result = exportLinksBuffer.g();
			return result;
		}

		public bool IsHidden()
		{
			bool value = FileRequest.GetBoolField("labels", "hidden");
			return value;
		}

		public bool IsRestricted()
		{
			bool value = FileRequest.GetBoolField("labels", "restricted");
			return value;
		}

		public bool IsStarred()
		{
			bool value = FileRequest.GetBoolField("labels", "starred");
			return value;
		}

		public bool IsTrashed()
		{
			bool value = FileRequest.GetBoolField("labels", "trashed");
			return value;
		}

		public bool IsViewed()
		{
			bool value = FileRequest.GetBoolField("labels", "viewed");
			return value;
		}

		public void SetHidden(bool value)
		{
			FileRequest.SetBoolField("labels", "hidden", value, true);
		}

		public void SetRestricted(bool value)
		{
			FileRequest.SetBoolField("labels", "restricted", value, true);
		}

		public void SetStarred(bool value)
		{
			FileRequest.SetBoolField("labels", "starred", value, true);
		}

		public void SetViewed(bool value)
		{
			FileRequest.SetBoolField("labels", "viewed", value, true);
		}

		public string MimeType()
		{
			string value = FileRequest.GetFieldValue("mimeType");
			return value;
		}

		public void SetMimeType(string value)
		{
			FileRequest.SetOrAddField("mimeType", value, true);
		}

		public string ModifiedDate()
		{
			string value = FileRequest.GetFieldValue("modifiedDate");
			return value;
		}

		/// <summary>
		/// Same join pattern as ExportLinks, but it takes each child's value instead of its name.
		/// </summary>
		public string OwnerNames()
		{
			ownerNamesBuffer.O();
			JsonNode owners = FileRequest.FindEntry("ownerNames");
			if (owners != null)
			{
				int count = owners.GetChildCount(), i;
				for (i = 0; i < count; i++)
				{
					JsonNode owner = owners.GetChild(i);
					ownerNamesBuffer.V(owner.GetValue());
					if (i != count - 1)
					{
						ownerNamesBuffer.V(",");
					}
				}
			}
			string result = ownerNamesBuffer.g();
			return result;
		}

		/// <summary>
		/// Reads the "fileSize" field as text and converts it through a temporary TextBuffer into a
		/// long.
		/// </summary>
		public long FileSize()
		{
			TextBuffer size = new TextBuffer();
			size.V(FileRequest.GetFieldValue("fileSize"));
			long value = size.m();
			return value;
		}

		public string Title()
		{
			string value = FileRequest.GetFieldValue("title");
			return value;
		}

		public void SetTitle(string value)
		{
			FileRequest.SetOrAddField("title", value, true);
		}

		/// <summary>
		/// Reads from PermissionRequest, so the result reflects the permission selected by the last
		/// permission step.
		/// </summary>
		public string AdditionalRoles()
		{
			additionalRolesBuffer.O();
			JsonNode roles = PermissionRequest.FindEntry("additionalRoles");
			if (roles != null)
			{
				int count = roles.GetChildCount(), i;
				for (i = 0; i < count; i++)
				{
					JsonNode role = roles.GetChild(i);
					additionalRolesBuffer.V(role.GetValue());
					if (i != count - 1)
					{
						additionalRolesBuffer.V(",");
					}
				}
			}
			string result = additionalRolesBuffer.g();
			return result;
		}

		/// <summary>
		/// Collects the parts from StringUtil.XV, then clears the existing "additionalRoles"
		/// children and adds one child per part. The call replaces the list rather than merging
		/// into it.
		/// </summary>
		public void SetAdditionalRoles(string value)
		{
			StringList roleList = new StringList();
			string[] parts = StringUtil.XV(value, ",");
			int i;
			for (i = 0; i < parts.Length; i++)
			{
				roleList.d(parts[i]);
			}
			JsonNode roles = PermissionRequest.FindOrAddEntry("additionalRoles", true);
			roles.ClearChildren();
			for (i = 0; i < roleList.u(); i++)
			{
				JsonNode role = new JsonNode();
				role.SetValue(roleList.x(i));
				roles.AddChildNode(role);
			}
		}

		public string AuthKey()
		{
			string value = PermissionRequest.GetFieldValue("authKey");
			return value;
		}

		public int PermissionItemCount()
		{
			int value = PermissionRequest.r();
			return value;
		}

		public string PermissionJson()
		{
			string value = ((TransferRequest)PermissionRequest).GetRequestLine();
			return value;
		}

		public string PermissionId()
		{
			string value = PermissionRequest.GetFieldValue("id");
			return value;
		}

		public void SetPermissionId(string value)
		{
			PermissionRequest.SetOrAddField("id", value, true);
		}

		public void ExecutePermissionStep(int index)
		{
			ExecutePermissionStepWithFlag(index, false);
		}

		public void ExecutePermissionStepWithFlag(int index, bool flag)
		{
			PermissionRequest.SetStatusCode(index, flag);
		}

		public string PermissionName()
		{
			string value = PermissionRequest.GetFieldValue("name");
			return value;
		}

		/// <summary>
		/// Maps "owner" to 2 and "writer" to 1. Any other role text, including an absent field,
		/// maps to 0, which FormatRole writes back as "reader".
		/// </summary>
		public int PermissionRole()
		{
			int value = ParseRole(PermissionRequest.GetFieldValue("role"));
			return value;
		}

		public void SetPermissionRole(int value)
		{
			// Only 0, 1 and 2 are accepted; the check runs before FormatRole, so an invalid role
			// never reaches the JSON.
			if (value < 0 || value > 2)
			{
				throw new DriveException(623, "Invalid permission role value.");
			}
			TextBuffer role = new TextBuffer();
			FormatRole(value, role);
			PermissionRequest.SetOrAddField("role", role.g(), true);
		}

		public int PermissionType()
		{
			int value = ParseType(PermissionRequest.GetFieldValue("type"));
			return value;
		}

		public void SetPermissionType(int value)
		{
			// Only 0 to 3 are accepted: 3 anyone, 2 domain, 1 group, 0 user.
			if (value < 0 || value > 3)
			{
				throw new DriveException(624, "Invalid permission type value.");
			}
			TextBuffer type = new TextBuffer();
			FormatType(value, type);
			PermissionRequest.SetOrAddField("type", type.g(), true);
		}

		public string PermissionValue()
		{
			string value = PermissionRequest.GetFieldValue("value");
			return value;
		}

		public void SetPermissionValue(string value)
		{
			PermissionRequest.SetOrAddField("value", value, true);
		}

		public string LocalPath()
		{
			string value = localFile.r();
			return value;
		}

		public int LocalPathLength()
		{
			int value = localFile.L();
			return value;
		}

		public FileNameInfo LocalFileInfo()
		{
			FileNameInfo value = localFile;
			return value;
		}

		/// <summary>
		/// Setting a path also refreshes fileExtension and mimeType from the name. When
		/// localFile.L() is nonzero, it drops both streams, so a path and a stream are not both
		/// active as source or target.
		/// </summary>
		public void SetLocalPath(string value)
		{
			localFile.y(value);
			UpdateFileTypeFromLocalPath();
			if (localFile.L() != 0)
			{
				this.SetUploadStream(null);
				this.SetDownloadStream(null);
			}
		}

		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		public bool Overwrite()
		{
			bool value = overwrite;
			return value;
		}

		/// <summary>
		/// Each Notify method only relays to the owner; the lists it relates to are filled in
		/// OnResponseStarted before the call.
		/// </summary>
		public void NotifyFileInfo(string id, string json, string title, string description, int isFolder, string extension)
		{
			if (callbacks != null)
			{
				callbacks.NotifyFileInfo(id, json, title, description, isFolder, extension);
			}
		}

		public void NotifyFlag(string id, bool flag)
		{
			if (callbacks != null)
			{
				callbacks.NotifyFlag(id, flag);
			}
		}

		public void NotifyMessage(string id, string link)
		{
			if (callbacks != null)
			{
				callbacks.NotifyMessage(id, link);
			}
		}

		public void NotifyStatus(string id, string fileId, bool deleted)
		{
			if (callbacks != null)
			{
				callbacks.NotifyStatus(id, fileId, deleted);
			}
		}

		public void NotifyPermission(string id, string json, int role, int type, string value)
		{
			if (callbacks != null)
			{
				callbacks.NotifyPermission(id, json, role, type, value);
			}
		}

		public void NotifyProgress(int current, int total, bool[] abort)
		{
		}

		/// <summary>
		/// The On overrides relay the base transfer events unchanged when callbacks is set.
		/// </summary>
		public override void OnHeader(int code, string text)
		{
			if (callbacks != null)
			{
				callbacks.OnHeader(code, text);
			}
		}

		public override void OnData(int code, string text)
		{
			if (callbacks != null)
			{
				callbacks.OnData(code, text);
			}
		}

		public override void OnResetIndex(int index)
		{
			if (callbacks != null)
			{
				callbacks.OnResetIndex(index);
			}
		}

		public override void OnError(int code, string text)
		{
			if (callbacks != null)
			{
				callbacks.OnError(code, text);
			}
		}

		public override void OnPair(string name, string value)
		{
			if (callbacks != null)
			{
				callbacks.OnPair(name, value);
			}
		}

		public override void OnRequestLine(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (callbacks != null)
			{
				callbacks.OnRequestLine(first, second, third, fourth, fifth, flag);
			}
		}

		public override void OnEntryIndex(int index)
		{
			if (callbacks != null)
			{
				callbacks.OnEntryIndex(index);
			}
		}

		public override void OnChunk(string name, int length, string text)
		{
			if (callbacks != null)
			{
				callbacks.OnChunk(name, length, text);
			}
		}

		public override void OnRange(int direction, long offset, int length, byte[] data)
		{
			if (callbacks != null)
			{
				callbacks.OnRange(direction, offset, length, data);
			}
		}

		public override void OnMessage(string message)
		{
			if (callbacks != null)
			{
				callbacks.OnMessage(message);
			}
		}

		public override void OnPayload(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (callbacks != null)
			{
				callbacks.OnPayload(data, first, second, third, flags);
			}
		}

		/// <summary>
		/// The base reset runs first, then ResetState, which clears this client's lists and buffers
		/// and writes the base URLs again.
		/// </summary>
		public override void ResetAll()
		{
			base.ResetAll();
			ResetState();
		}

		/// <summary>
		/// Builds the parents URL from Id() (throwing 626 when there is no id), sets CurrentIndex
		/// to 3 so the response is handled as a parent entry, and posts a parentReference body. It
		/// returns the id parsed back from the response.
		/// </summary>
		public string CreateParentReference(string parentId)
		{
			SetParentsUrl();

			base.CurrentIndex = 3;
			ParentRequest.SetStatusCode(-1, true);
			ParentRequest.SetOrAddField("kind", "drive#parentReference", true);
			ParentRequest.SetOrAddField("id", parentId, true);

			ParentRequest.AddToCollection(HeaderPairs, base.IncludeQueryParams);
			ParentRequest.SetStatusCode(0, true);

			string id = ParentRequest.GetFieldValue("id");
			return id;
		}

		/// <summary>
		/// Sets the permissions URL for the current file and CurrentIndex 1, posts the permission
		/// fields set earlier, then selects entry 0 of the response and returns its id.
		/// </summary>
		public string CreatePermission()
		{
			SetPermissionsUrl();

			base.CurrentIndex = 1;
			PermissionRequest.SetOrAddField("kind", "drive#permission", true);
			PermissionRequest.AddToCollection(HeaderPairs, base.IncludeQueryParams);
			ExecutePermissionStepWithFlag(0, true);

			string id = PermissionId();
			return id;
		}

		/// <summary>
		/// Uses CurrentIndex 0. Parents are written into the body only when includeFolderProperties
		/// is true; otherwise FileRequest.y(-1) runs before the fields are set. It returns the id
		/// of the created folder from the response.
		/// </summary>
		public string CreateFolder(string title)
		{
			base.CurrentIndex = 0;
			string id;
			if (!includeFolderProperties)
			{
				FileRequest.y(-1);
			}
			FileRequest.SetOrAddField("kind", "drive#file", true);
			FileRequest.SetOrAddField("title", title, true);
			FileRequest.SetOrAddField("mimeType", "application/vnd.google-apps.folder", true);
			if (includeFolderProperties)
			{
				WriteParents();
			}
			FileRequest.AddToCollection(HeaderPairs, base.IncludeQueryParams);
			ExecuteFileStepWithFlag(0, true);

			id = Id();
			return id;
		}

		public void DeleteFile()
		{
			// A missing id throws 626 before any request is made, so nothing is sent for an
			// unselected file.
			if (this.y(Id()) == 0)
			{
				throw new DriveException(626, "Resource id not specified.");
			}
			base.CurrentIndex = 0;
			FileRequest.OnSent();
		}

		public void DeletePermission()
		{
			// Throws 626 through SetPermissionsUrl when no file id is set, and it acts on the
			// permission currently held in PermissionRequest.
			SetPermissionsUrl();

			base.CurrentIndex = 1;
			PermissionRequest.OnSent();
		}

		/// <summary>
		/// Downloads the current file, or the export link named by format, into the stream, temp
		/// file, local path or fileContent. Folders are refused with 636. A nonzero transferOffset
		/// resumes the download with a Range header.
		/// </summary>
		public void DownloadFile(string format)
		{
			if (IsFile() == 1)
			{
				throw new DriveException(636, "The specified resource is a folder and cannot be downloaded.");
			}

			// On a fresh download, an existing local file is refused unless overwrite is true,
			// which gives error 610.
			if (transferOffset == 0)
			{
				if (!overwrite && new LocalFile(LocalPath()).p())
				{
					throw new DriveException(610, "LocalFile exists and Overwrite is set to False.");
				}
			}
			else
			{
				// For an unencrypted resume, FileRequest.E(true) runs only when there is a local
				// path to continue writing into.
				if (password.n() == 0 && encryptionKey.n() == 0 && encryptionIv.n() == 0)
				{
					if (LocalPathLength() > 0)
					{
						FileRequest.E(true);
					}
				}
				else
				{
					// For an encrypted resume, a stream target is refused with 642; resuming
					// requires the ciphertext in downloadTempFile.
					if (downloadStream != null)
					{
						throw new DriveException(642, "Resuming a download of an encrypted file to a stream is not supported.");
					}
					if (downloadTempFile.n() > 0)
					{
						FileRequest.E(true);
					}
				}
			}

			TextBuffer url = new TextBuffer();
			GetDownloadUrl(format, url);
			// An empty URL means the file has no "downloadUrl", for example when a native document
			// needs a format. The download fails with 628 instead of sending.
			if (url.n() == 0)
			{
				throw new DriveException(628, "The download URL could not be generated because a file format is required.");
			}

			TextBuffer headers = new TextBuffer();
			TextBuffer savedHeaders = new TextBuffer();
			// The current headers are saved and then extended. With transferOffset 1048576, the
			// added line reads "Range: bytes=1048576-", an open-ended range. The saved copy is
			// restored after the send.
			if (transferOffset > 0)
			{
				headers.F(((TransferRequest)FileRequest).GetHeaders());
				savedHeaders.F(((TransferRequest)FileRequest).GetHeaders());
				// Adds a CRLF first when the existing headers do not already end with one, so the
				// Range line does not join onto the previous header.
				if (headers.n() > 0 && !headers.n("\r\n"))
				{
					headers.V("\r\n");
				}
				headers.V("Range: bytes=");
				headers.d(transferOffset);
				headers.V("-\r\n");
				((TransferRequest)FileRequest).AddHeader(headers.g());
			}

			// Encrypted content is either decrypted on the fly through an EncryptedStream wrapped
			// around the caller's stream, or written as ciphertext to a temp file that is
			// decrypted after the send.
			if (password.n() > 0 || encryptionIv.n() > 0 || encryptionKey.n() > 0)
			{
				if (downloadStream != null)
				{
					SymmetricCipher decryptor = CreateDecryptor();
					EncryptedStream decrypting = new EncryptedStream(downloadStream, decryptor);
					FileRequest.SetResponseSink(decrypting);
				}
				else
				{
					if (downloadTempFile.n() == 0)
					{
						if (transferOffset > 0)
						{
							throw new DriveException(643, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						}
						// A fresh encrypted download gets a temp file path created from TempPath.
						ReadTempFileInto(downloadTempFile);
					}
					FileRequest.AddParameter(downloadTempFile.g());
				}
			}
			else
			{
				if (downloadStream != null)
				{
					FileRequest.SetResponseSink(downloadStream);
				}
				else
				{
					if (LocalPathLength() > 0)
					{
						FileRequest.AddParameters(LocalFileInfo());
					}
				}
			}

			FileRequest.x(2);
			FileRequest.SendText(url.g(), 1, 1, "");

			// When no file, temp file or stream target exists, the response body is copied into
			// fileContent, where FileContent() returns it.
			if (downloadTempFile.n() == 0 && LocalPathLength() == 0 && downloadStream == null)
			{
				byte[] content = FileRequest.hd();
				fileContent.x(content);
			}

			// Restores the sink and parameters that were changed for this download, so a later
			// request does not write into the same target.
			if (downloadStream != null)
			{
				FileRequest.SetResponseSink(null);
			}
			if (LocalPathLength() > 0 || downloadTempFile.n() > 0)
			{
				FileRequest.AddParameter("");
			}
			if (transferOffset > 0)
			{
				((TransferRequest)FileRequest).AddHeader(savedHeaders.g());
			}
			// Decrypts the temp file into LocalPath or fileContent through ProcessEncryption,
			// deletes the temp file, and clears the name so the next download starts fresh.
			if (downloadTempFile.n() > 0)
			{
				ProcessEncryption(downloadTempFile.g(), false, (byte[])null, 0, (ContentStream)null);
				this.DeleteTempFile(downloadTempFile.g());
				downloadTempFile.O();
			}
		}

		public void ModifyFile(string value)
		{
			base.CurrentIndex = 0;

			// A value for which y gives 0 throws 627 before anything is sent.
			if (this.y(value) == 0)
			{
				throw new DriveException(627, "Resource id not specified.");
			}
			FileRequest.AddHeader(value);
			ExecuteFileStepWithFlag(0, true);
		}

		/// <summary>
		/// Lists files in CurrentIndex 0. When files and folders are both included and the listing
		/// is not restricted to root, the header pairs go out unchanged; otherwise every "q" query
		/// is rewritten with mimeType and parent clauses.
		/// </summary>
		public void ListFiles()
		{
			base.CurrentIndex = 0;

			// With both switches false nothing could match, so the call fails with 605 before
			// sending.
			if (!GetReturnRawString() && !this.IncludeFolders())
			{
				throw new DriveException(605, "The IncludeFiles and IncludeFolders configuration settings should not both be set to false.");
			}

			if (GetReturnRawString() && this.IncludeFolders() && !this.ListOnlyRootItems())
			{
				FileRequest.BuildListRequest(HeaderPairs, GetMaxResults());
			}
			else
			{
				ObjectList criteria = new ObjectList();
				bool queryFound = false;
				int i;
				// Each pair for which m(criteria, "q") is nonzero is copied unchanged. A "q" pair
				// is replaced by a new "q" criterion whose text is the original options plus the
				// extra clauses. For example, "title contains 'a'" with includeFiles false becomes
				// "title contains 'a' and mimeType = 'application/vnd.google-apps.folder'".
				for (i = 0; i < HeaderPairs.A(); i++)
				{
					ImapFetchCriteria item = (ImapFetchCriteria)HeaderPairs.y(i);
					if (m(item.GetCriteria(), "q") != 0)
					{
						criteria.Add(item);
					}
					else
					{
						ImapFetchCriteria query = new ImapFetchCriteria();
						TextBuffer text = new TextBuffer();
						query.AddCriterion("q");
						text.F(item.GetOptions());

						if (!GetReturnRawString())
						{
							if (text.n() > 0)
							{
								text.V(" and mimeType = 'application/vnd.google-apps.folder'");
							}
							else
							{
								text.V("mimeType = 'application/vnd.google-apps.folder'");
							}
						}
						else if (!this.IncludeFolders())
						{
							if (text.n() > 0)
							{
								text.V(" and mimeType != 'application/vnd.google-apps.folder'");
							}
							else
							{
								text.V("mimeType != 'application/vnd.google-apps.folder'");
							}
						}

						if (this.ListOnlyRootItems())
						{
							if (text.n() > 0)
							{
								text.V(" and 'root' in parents");
							}
							else
							{
								text.V("'root' in parents");
							}
						}

						query.AddOption(text.g());
						criteria.Add(query);
						queryFound = true;
					}
				}

				// With no "q" pair present, one is created from the clauses alone. For example,
				// files only and root only gives "mimeType != 'application/vnd.google-apps.folder'
				// and 'root' in parents". With both switches true and root only, the text is just
				// "'root' in parents".
				if (!queryFound)
				{
					ImapFetchCriteria query = new ImapFetchCriteria();
					TextBuffer text = new TextBuffer();
					query.AddCriterion("q");
					if (!GetReturnRawString())
					{
						text.F("mimeType = 'application/vnd.google-apps.folder'");
					}
					else if (!this.IncludeFolders())
					{
						text.F("mimeType != 'application/vnd.google-apps.folder'");
					}
					if (this.ListOnlyRootItems())
					{
						if (text.n() > 0)
						{
							text.V(" and 'root' in parents");
						}
						else
						{
							text.V("'root' in parents");
						}
					}
					query.AddOption(text.g());
					criteria.Add(query);
				}
				FileRequest.BuildListRequest(criteria, GetMaxResults());
			}
			ExecuteFileStepWithFlag(0, true);
		}

		public void ListPermissions()
		{
			// Throws 626 when there is no file id. CurrentIndex 1 makes each returned entry go
			// through the permission branch of OnResponseStarted.
			SetPermissionsUrl();
			base.CurrentIndex = 1;
			PermissionRequest.ListAllEntries();
			ExecutePermissionStepWithFlag(0, true);
		}

		public void TrashFile()
		{
			if (this.y(Id()) == 0)
			{
				throw new DriveException(626, "Resource id not specified.");
			}

			// Posts to the file's entry path plus "/trash"; UntrashFile below differs only in
			// "/untrash" and in the second SendText argument.
			base.CurrentIndex = 0;
			TextBuffer path = new TextBuffer();
			FileRequest.BuildEntryPath(Id(), path);
			path.V("/trash");
			FileRequest.x(2);
			FileRequest.SendText(path.g(), 8, 2, "");
		}

		public void UntrashFile()
		{
			if (this.y(Id()) == 0)
			{
				throw new DriveException(626, "Resource id not specified.");
			}

			base.CurrentIndex = 0;
			TextBuffer path = new TextBuffer();
			FileRequest.BuildEntryPath(Id(), path);
			path.V("/untrash");
			FileRequest.x(2);
			FileRequest.SendText(path.g(), 9, 2, "");
		}

		/// <summary>
		/// Updates an existing file: metadata is sent to the file's URL, and if there is content it
		/// then goes to the returned Location in a single send. A temp file is used when encryption
		/// is configured.
		/// </summary>
		public void UploadFile()
		{
			base.CurrentIndex = 0;

			// A path that is set but does not exist fails here with 638, before any request or
			// temp file is made.
			CheckLocalFile();
			ClearRawLog();
			FileRequest.SetOrAddField("kind", "drive#file", true);

			long length = 0;
			bool encrypted = false;

			TextBuffer tempFile = new TextBuffer();

			// The length is computed only when a path, byte content or stream exists. Otherwise
			// the call is a metadata-only update with length 0.
			if (!(LocalPathLength() == 0 && fileContent.j() == 0 && uploadStream == null))
			{
				length = GetUploadLength();
				if (length != 0)
				{
					// When any key material is set, the source is encrypted into a fresh temp
					// file, and the length sent becomes the ciphertext size instead of the plain
					// size.
					if (password.n() > 0 || encryptionKey.n() > 0 || encryptionIv.n() > 0)
					{
						encrypted = true;
						ReadTempFileInto(tempFile);
						ProcessEncryption(tempFile.g(), true, fileContent.m(), fileContent.j(), uploadStream);
						length = this.GetFileLength(tempFile.g());
					}

					AddUploadHeaders(length);
				}
			}

			TextBuffer url = new TextBuffer();
			// If y gives nonzero for the feed URL, the entry path is used. Otherwise content
			// uploads go to the upload endpoint plus "/" and the id, and metadata-only updates use
			// the entry path.
			if (this.y(FileRequest.GetFeedUrl()) != 0)
			{
				FileRequest.BuildEntryPath(Id(), url);
			}
			else if (length > 0)
			{
				url.F("https://www.googleapis.com/upload/drive/v2/files");
				url.V("/");
				url.V(Id());
			}
			else
			{
				FileRequest.BuildEntryPath(Id(), url);
			}

			// Only uploads that carry content get "?uploadType=resumable" and the convert flag,
			// for example "?uploadType=resumable&convert=false".
			if (length > 0)
			{
				url.V("?uploadType=resumable");
				if (ConvertToGoogleDocs())
				{
					url.V("&convert=true");
				}
				else
				{
					url.V("&convert=false");
				}
			}

			// Writes the parents list into the body; that list came from the last file step, so
			// the file keeps the parents loaded then.
			WriteParents();
			FileRequest.UpdateEntry(url.g(), false, HeaderPairs, base.IncludeQueryParams);
			AppendRawLog();
			this.ReadLocation(uploadLocation);
			// UploadSingle returns at once when length is 0, so for a metadata-only update the
			// step below just parses the metadata response.
			this.UploadSingle(length, tempFile.g());
			ExecuteFileStepWithFlag(0, true);

			if (encrypted)
			{
				this.DeleteTempFile(tempFile.g());
			}
		}

		public void UpdatePermission()
		{
			SetPermissionsUrl();

			base.CurrentIndex = 1;
			PermissionRequest.SetOrAddField("kind", "drive#permission", true);
			PermissionRequest.UpdateCurrentEntry(HeaderPairs, base.IncludeQueryParams);
			ExecutePermissionStepWithFlag(0, true);
		}

		/// <summary>
		/// Creates a new file with the given title through a resumable session on the upload
		/// endpoint. The content is sent whole, or in fragments when chunkedUpload is set. The
		/// method returns the new id.
		/// </summary>
		public string UploadFileResumable(string title)
		{
			base.CurrentIndex = 0;

			if (chunkedUpload)
			{
				// In chunked mode, an unencrypted stream source is refused with 637. An encrypted
				// stream is allowed because it is first copied into a temp file.
				if (password.n() == 0 && encryptionKey.n() == 0 && encryptionIv.n() == 0 && uploadStream != null)
				{
					throw new DriveException(637, "Resumable uploads are not support with streams.");
				}
			}

			TextBuffer savedHeaders = new TextBuffer();
			TextBuffer savedContentType = new TextBuffer();
			CheckLocalFile();
			// The content type and headers are saved here, because SetContentRange and
			// AddUploadHeaders change them; both are restored at the end of the method.
			savedContentType.F(FileRequest.hw());
			savedHeaders.F(((TransferRequest)FileRequest).GetHeaders());
			ClearRawLog();

			FileRequest.SetOrAddField("kind", "drive#file", true);
			this.SetTitle(title);

			bool encrypted = false;

			TextBuffer tempFile = new TextBuffer();
			TextBuffer url = new TextBuffer();

			if (GetUploadLength() > 0 && (password.n() > 0 || encryptionKey.n() > 0 || encryptionIv.n() > 0))
			{
				encrypted = true;
				ReadTempFileInto(tempFile);
				ProcessEncryption(tempFile.g(), true, fileContent.m(), fileContent.j(), uploadStream);
			}

			// The length used for the headers and fragments is the ciphertext size when the
			// content was encrypted, and the plain source size otherwise.
			long length = encrypted ? this.GetFileLength(tempFile.g()) : GetUploadLength();
			WriteParents();

			url.F("https://www.googleapis.com/upload/drive/v2/files");
			url.V("?uploadType=resumable");
			if (ConvertToGoogleDocs())
			{
				url.V("&convert=true");
			}
			else
			{
				url.V("&convert=false");
			}

			try
			{
				if (chunkedUpload)
				{
					// The FileRequest.hm() setting is held at 0 only while fragments are sent and
					// then put back.
					int savedSetting = FileRequest.hm();
					FileRequest.cX(0);
					UploadInFragments(tempFile.g(), url.g(), length);
					FileRequest.cX(savedSetting);
				}
				else
				{
					UploadWhole(tempFile.g(), url.g(), length);
				}
			}
			finally
			{
				// The finally block removes the encrypted temp file even when a fragment or the
				// session start throws.
				if (encrypted)
				{
					this.DeleteTempFile(tempFile.g());
				}
			}
			ExecuteFileStepWithFlag(0, true);

			FileRequest.cV(false);
			FileRequest.SetRequestSink(null);
			((ContentSource)FileRequest).L("");
			FileRequest.ha(savedContentType.g());
			AddHeaderToCurrent(savedHeaders.g());
			return Id();
		}

		/// <summary>
		/// A non-null stream clears the local path through SetLocalPath(""), so the path no longer
		/// acts as source or target.
		/// </summary>
		public void SetDownloadStream(ContentStream stream)
		{
			uploadStream = stream;
			if (stream != null)
			{
				this.SetLocalPath("");
			}
		}

		public void SetUploadStream(ContentStream stream)
		{
			downloadStream = stream;
			if (stream != null)
			{
				this.SetLocalPath("");
			}
		}

		/// <summary>
		/// Called once per parsed entry and dispatched on CurrentIndex: 0 selects the file and
		/// reports its info, 3 reports a parent, 2 records a change, 1 reports a permission, and 4
		/// records a child. Other values are ignored.
		/// </summary>
		public override void OnResponseStarted(int index)
		{
			if (base.CurrentIndex == 0)
			{
				this.ExecuteFileStep(index);
				NotifyFileInfo(Id(), this.ResourceJson(), Title(), GetCurrentSubTree(), IsFile(), FileExtension());
			}
			else if (base.CurrentIndex == 3)
			{
				ParentRequest.y(index);
				NotifyFlag(ParentRequest.GetFieldValue("id"), ParentRequest.GetFieldBool("isRoot"));
			}
			else if (base.CurrentIndex == 2)
			{
				// Each change is kept in changes as id, fileId and the deleted flag before the
				// owner is notified.
				OptionState change = new OptionState();
				ChangeRequest.y(index);
				change.SetFirst(ChangeRequest.GetFieldValue("id"));
				change.SetSecond(ChangeRequest.GetFieldValue("fileId"));
				change.SetEnabled(ChangeRequest.GetFieldBool("deleted"));
				changes.Add(change);
				NotifyStatus(change.GetFirst(), change.GetSecond(), change.IsEnabled());
			}
			else if (base.CurrentIndex == 1)
			{
				this.ExecutePermissionStep(index);
				this.NotifyPermission(PermissionId(), PermissionJson(), PermissionRole(), PermissionType(), PermissionValue());
			}
			else if (base.CurrentIndex == 4)
			{
				// Each child keeps its id and selfLink in children, and the same pair goes to
				// NotifyMessage.
				StringPair child = new StringPair();
				ChildrenRequest.y(index);
				child.SetFirst(ChildrenRequest.GetFieldValue("id"));
				child.SetSecond(ChildrenRequest.GetFieldValue("selfLink"));
				children.Add(child);
				NotifyMessage(child.GetFirst(), child.GetSecond());
			}
		}

		public void DeleteTempFile(string path)
		{
			// A null or empty path is ignored. Failures while deleting are swallowed, so cleanup
			// never replaces the result or exception of the main operation.
			if (path == null || path.Length == 0)
			{
				return;
			}
			try
			{
				new LocalFile(path).L();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Encrypts or decrypts a file through UploadRequest. To encrypt, the input is the stream,
		/// else the byte content when contentLength &gt; 0, else LocalPath, and in each case the
		/// output is the temp path. To decrypt, the input is the temp path and the output is
		/// LocalPath, which honors Overwrite, or fileContent when there is no path.
		/// </summary>
		private void ProcessEncryption(string path, bool encrypt, byte[] content, int contentLength, ContentStream stream)
		{
			UploadRequest request = new UploadRequest(null, ack);
			if (encrypt)
			{
				if (stream != null)
				{
					request.ar(stream);
					request.F(path);
				}
				else if (contentLength > 0)
				{
					request.B(content);
					request.F(path);
				}
				else
				{
					request.H(LocalPath());
					request.F(path);
				}
			}
			else
			{
				request.H(path);
				if (this.y(LocalPath()) > 0)
				{
					request.n(Overwrite());
					request.F(LocalPath());
				}
			}

			request.y(EncryptionAlgorithm());

			// A password takes precedence. Only without one are the IV and key text decoded
			// through DecodeKeyMaterial and passed on directly.
			if (password.n() > 0)
			{
				request.Z(Password());
			}
			else
			{
				TextBuffer iv = new TextBuffer();
				TextBuffer key = new TextBuffer();
				DecodeKeyMaterial(encryptionIv.c(), iv);
				DecodeKeyMaterial(encryptionKey.c(), key);
				request.r(iv.c());
				request.L(key.c());
			}
			if (encrypt)
			{
				request.g();
			}
			else
			{
				((UploadRequestBase)request).W();

				// Without a local path, the decrypted bytes are stored in fileContent so the
				// caller can read them through FileContent().
				if (this.y(LocalPath()) == 0)
				{
					fileContent.x(request.H());
				}
			}
			request.n(false);
		}

		/// <summary>
		/// Runs the given bytes through a ByteCodec with the settings shown and writes its output
		/// to output. If the codec throws a DriveException, ErrorCodes.k is written first and the
		/// codec output is written after it.
		/// </summary>
		private int DecodeKeyMaterial(byte[] data, TextBuffer output)
		{
			int result = 0;
			ByteCodec codec = new ByteCodec(null, new object());
			codec.K(false);
			codec.O(data);
			codec.L(8);
			try
			{
				codec.i();
			}
			catch (DriveException)
			{
				output.E(ErrorCodes.k);
			}
			output.E(codec.L());
			return result;
		}

		private void GetKeyAndIv(TextBuffer key, TextBuffer iv)
		{
			KeyDeriver deriver = new KeyDeriver();
			byte[] keyBytes = null;
			byte[] ivBytes = null;

			// When both key and IV text are set, they are decoded and used as they are, and the
			// password is ignored.
			if (encryptionKey.n() > 0 && encryptionIv.n() > 0)
			{
				DecodeKeyMaterial(encryptionKey.c(), key);
				DecodeKeyMaterial(encryptionIv.c(), iv);
				return;
			}

			deriver.Q(password.g());

			// The key and IV byte sizes depend on encryptionAlgorithm: for example 0 gives a
			// 32-byte key and 16-byte IV, 1 gives 56 and 8, 6 gives 128 and no IV, and 8 gives 24
			// and 8.
			if (encryptionAlgorithm == 0)
			{
				keyBytes = new byte[32];
				ivBytes = new byte[16];
			}
			else if (encryptionAlgorithm == 1)
			{
				keyBytes = new byte[56];
				ivBytes = new byte[8];
			}
			else if (encryptionAlgorithm == 2)
			{
				keyBytes = new byte[16];
				ivBytes = new byte[8];
			}
			else if (encryptionAlgorithm == 3)
			{
				keyBytes = new byte[8];
				ivBytes = new byte[8];
			}
			else if (encryptionAlgorithm == 4)
			{
				keyBytes = new byte[16];
				ivBytes = new byte[8];
			}
			else if (encryptionAlgorithm == 5)
			{
				keyBytes = new byte[16];
				ivBytes = new byte[8];
			}
			else if (encryptionAlgorithm == 6)
			{
				keyBytes = new byte[128];
				ivBytes = new byte[0];
			}
			else if (encryptionAlgorithm == 7)
			{
				keyBytes = new byte[16];
				ivBytes = new byte[8];
			}
			else if (encryptionAlgorithm == 8)
			{
				keyBytes = new byte[24];
				ivBytes = new byte[8];
			}
			else if (encryptionAlgorithm == 9)
			{
				keyBytes = new byte[32];
				ivBytes = new byte[16];
			}

			try
			{
				// The derivation fills both arrays from the password; any failure, including one
				// from an index outside 0 to 9, becomes DriveException 2801.
				deriver.v(10, keyBytes, ivBytes, false);
				key.E(keyBytes);
				iv.E(ivBytes);
			}
			catch (Exception)
			{
				throw new DriveException(2801, "Error when get key and iv.");
			}
		}

		/// <summary>
		/// Builds the cipher for a decrypting download from GetKeyAndIv. Every supported index uses
		/// CBC with PKCS7, and index 7 also passes 64; any other index throws 2801.
		/// </summary>
		private SymmetricCipher CreateDecryptor()
		{
			TextBuffer key = new TextBuffer();
			TextBuffer iv = new TextBuffer();
			GetKeyAndIv(key, iv);

			SymmetricCipher cipher;
			if (encryptionAlgorithm == 0)
			{
				cipher = new CipherAlgorithm0(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 1)
			{
				cipher = new CipherAlgorithm1(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 2)
			{
				cipher = new CipherAlgorithm2(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 3)
			{
				cipher = new CipherAlgorithm3(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 4)
			{
				cipher = new CipherAlgorithm4(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 5)
			{
				cipher = new CipherAlgorithm5(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 6)
			{
				cipher = new CipherAlgorithm6(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 7)
			{
				cipher = new CipherAlgorithm7(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (encryptionAlgorithm == 8)
			{
				cipher = new CipherAlgorithm8(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (encryptionAlgorithm == 9)
			{
				cipher = new CipherAlgorithm9(key.c(), iv.c(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else
			{
				throw new DriveException(2801, "Error when get decryptor.");
			}
			return cipher;
		}

		/// <summary>
		/// Writes into output the path of the file that LocalFile.E creates from TempPath; callers
		/// then use that path as their temp file.
		/// </summary>
		public void ReadTempFileInto(TextBuffer output)
		{
			LocalFile file = LocalFile.E(tempPath.g());
			string path = file.r();
			file.L();
			output.F(path);
		}

		/// <summary>
		/// Handles the client-specific properties. When property.K() is true the current value is
		/// returned; otherwise the value carried by the property is stored. Names not listed here
		/// go to the base class.
		/// </summary>
		protected internal override string GetTransferredValue(PropertyBag property)
		{
			if (property.T("PermissionAuthKey"))
			{
				if (property.K())
				{
					return AuthKey();
				}
			}
			else if (property.T("PermissionName"))
			{
				if (property.K())
				{
					return PermissionName();
				}
			}
			else if (property.T("IncludeFiles"))
			{
				if (property.K())
				{
					return string.Concat(GetReturnRawString());
				}
				SetIncludeFiles(property.A());
			}
			else if (property.T("IncludeFolders"))
			{
				if (property.K())
				{
					return string.Concat(this.IncludeFolders());
				}
				this.SetIncludeFolders(property.A());
			}
			else if (property.T("ListOnlyRootItems"))
			{
				if (property.K())
				{
					return string.Concat(this.ListOnlyRootItems());
				}
				SetListOnlyRootItems(property.A());
			}
			else if (property.T("IncludeFolderProperties"))
			{
				if (property.K())
				{
					return string.Concat(includeFolderProperties);
				}
				includeFolderProperties = property.A();
			}
			else if (property.T("RawRequest"))
			{
				// RawRequest and RawResponse are only filled while FileRequest.hk() is true, so
				// reading either of them otherwise throws 631.
				if (!FileRequest.hk())
				{
					throw new DriveException(631, "You must set TransferredRequest to On first.");
				}
				if (property.K())
				{
					return rawRequest.g();
				}
			}
			else if (property.T("RawResponse"))
			{
				if (!FileRequest.hk())
				{
					throw new DriveException(631, "You must set TransferredRequest to On first.");
				}
				if (property.K())
				{
					return rawResponse.g();
				}
			}
			else if (property.T("EncryptionKey"))
			{
				if (property.K())
				{
					return EncryptionKey();
				}
				SetEncryptionKey(property.y());
			}
			else if (property.T("EncryptionIV"))
			{
				if (property.K())
				{
					return GetCurrentParent();
				}
				SetEncryptionIv(property.y());
			}
			else if (property.T("TempPath"))
			{
				if (property.K())
				{
					return TempPath();
				}
				SetTempPath(property.y());
			}
			else if (property.T("FragmentSize"))
			{
				if (property.K())
				{
					return string.Concat(fragmentSize);
				}
				// A new fragment size takes effect on the next UploadInFragments call, which
				// derives fragmentCount from it.
				fragmentSize = property.W();
			}
			else if (property.T("DownloadTempFile"))
			{
				if (property.K())
				{
					return downloadTempFile.g();
				}
				downloadTempFile.F(property.y());
			}
			else if (property.T("Interrupt"))
			{
				if (property.K())
				{
					base.FlushCurrent();
					return "";
				}
			}
			else
			{
				return base.GetTransferredValue(property);
			}

			return "";
		}

		/// <summary>
		/// Maps CurrentIndex to its request in the same order as the constructor's Entries list;
		/// any index outside 0 to 4 falls back to FileRequest.
		/// </summary>
		protected internal override EntryClient GetCurrentEntry()
		{
			EntryClient entry;
			if (base.CurrentIndex == 0)
			{
				entry = FileRequest;
			}
			else if (base.CurrentIndex == 1)
			{
				entry = PermissionRequest;
			}
			else if (base.CurrentIndex == 2)
			{
				entry = ChangeRequest;
			}
			else if (base.CurrentIndex == 4)
			{
				entry = ChildrenRequest;
			}
			else if (base.CurrentIndex == 3)
			{
				entry = ParentRequest;
			}
			else
			{
				entry = FileRequest;
			}
			return entry;
		}

		private void ClearRawLog()
		{
			// Like AppendRawLog, this does nothing unless FileRequest.hk() is true, so the logs
			// only cover operations run while it was on.
			if (!FileRequest.hk())
			{
				return;
			}

			rawRequest.O();
			rawResponse.O();
		}

		private void AppendRawLog()
		{
			if (!FileRequest.hk())
			{
				return;
			}

			// Each call appends a bracketed block, so an upload holds one block for the metadata
			// request and one per content send.
			rawRequest.V("*********BEGIN REQUEST*********\r\n");
			FileRequest.WriteHeaderBlock(rawRequest);
			rawRequest.V("\r\n*********END REQUEST*********\r\n");

			rawResponse.V("*********BEGIN RESPONSE*********\r\n");
			FileRequest.WriteStatusLine(rawResponse);
			rawResponse.V("\r\n*********END RESPONSE*********\r\n");
		}

		private int ParseRole(string role)
		{
			if (m(role, "owner") == 0)
			{
				return 2;
			}
			else if (m(role, "writer") == 0)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private void FormatRole(int role, TextBuffer output)
		{
			if (role == 2)
			{
				output.F("owner");
			}
			else if (role == 1)
			{
				output.F("writer");
			}
			else
			{
				output.F("reader");
			}
		}

		/// <summary>
		/// Maps "anyone", "domain" and "group" to 3, 2 and 1; any other text, including "user",
		/// maps to 0.
		/// </summary>
		private int ParseType(string type)
		{
			if (m(type, "anyone") == 0)
			{
				return 3;
			}
			else if (m(type, "domain") == 0)
			{
				return 2;
			}
			else if (m(type, "group") == 0)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private void FormatType(int type, TextBuffer output)
		{
			if (type == 3)
			{
				output.F("anyone");
			}
			else if (type == 2)
			{
				output.F("domain");
			}
			else if (type == 1)
			{
				output.F("group");
			}
			else
			{
				output.F("user");
			}
		}

		/// <summary>
		/// Sets the parent URL to FileRequest's entry path for Id() followed by "/parents", and
		/// throws 626 first when there is no id.
		/// </summary>
		private void SetParentsUrl()
		{
			if (this.y(Id()) == 0)
			{
				throw new DriveException(626, "Resource id not specified.");
			}
			TextBuffer path = new TextBuffer();
			FileRequest.BuildEntryPath(Id(), path);
			path.V("/parents");
			ParentRequest.AppendBody(path.g());
		}

		/// <summary>
		/// Same as SetParentsUrl but with "/permissions", and the URL goes to PermissionRequest.
		/// </summary>
		private void SetPermissionsUrl()
		{
			if (this.y(Id()) == 0)
			{
				throw new DriveException(626, "Resource id not specified.");
			}
			TextBuffer path = new TextBuffer();
			FileRequest.BuildEntryPath(Id(), path);
			path.V("/permissions");
			PermissionRequest.AppendBody(path.g());
		}

		/// <summary>
		/// Clears parents and rebuilds it either from ParentRequest entries or from the "parents"
		/// array in the current file JSON. In the JSON case, each array element contributes its
		/// "id" and "isRoot" children, and other children are ignored.
		/// </summary>
		private void LoadParents(bool fromParentRequest)
		{
			parents.Clear();
			int count, i;
			FlaggedBuffer parent;
			JsonNode list, item;
			int fieldCount, j;
			JsonNode field;
			if (fromParentRequest)
			{
				count = ParentRequest.r();
				for (i = 0; i < count; i++)
				{
					parent = new FlaggedBuffer();
					ParentRequest.y(i);
					parent.SetBuffer(ParentRequest.GetFieldValue("id"));
					parent.SetEnabled(ParentRequest.GetFieldBool("isRoot"));
					parents.Add(parent);
				}
			}
			else
			{
				list = FileRequest.FindEntry("parents");
				if (list != null)
				{
					count = list.GetChildCount();
					for (i = 0; i < count; i++)
					{
						parent = new FlaggedBuffer();
						item = list.GetChild(i);
						fieldCount = item.GetChildCount();
						for (j = 0; j < fieldCount; j++)
						{
							field = item.GetChild(j);
							if (m(field.GetName(), "id") == 0)
							{
								parent.SetBuffer(field.GetValue());
							}
							else if (m(field.GetName(), "isRoot") == 0)
							{
								parent.SetEnabled(field.IsTrue());
							}
						}
						parents.Add(parent);
					}
				}
			}
		}

		/// <summary>
		/// Replaces the "parents" array in the FileRequest body with one object per entry in
		/// parents, each holding a kind, an id and a flag. An empty list writes an empty array.
		/// </summary>
		private void WriteParents()
		{
			JsonNode list = FileRequest.FindOrAddEntry("parents", true);
			list.SetKind(1);
			list.ClearChildren();
			int count = parents.A();
			int i;
			for (i = 0; i < count; i++)
			{
				FlaggedBuffer parent = (FlaggedBuffer)parents.y(i);
				JsonNode item = new JsonNode();
				item.SetKind(2);
				item.AddChild("kind", "drive#parentReference");
				item.AddChild("id", parent.GetBuffer());
				item.AddBoolChild("isiRoot", parent.IsEnabled());
				list.AddChildNode(item);
			}
		}

		private void GetDownloadUrl(string format, TextBuffer output)
		{
			// With no format, the file's own "downloadUrl" is used, and it may be empty, which
			// DownloadFile then rejects.
			if (this.y(format) == 0)
			{
				output.F(FileRequest.GetFieldValue("downloadUrl"));
				return;
			}

			// A format is matched against the export link names. For example, a format equal to a
			// link's key selects that link's value as the URL, and no match throws 628.
			JsonNode links = FileRequest.FindEntry("exportLinks");
			if (links != null)
			{
				int count = links.GetChildCount();
				for (int i = 0; i < count; i++)
				{
					JsonNode link = links.GetChild(i);
					if (m(link.GetName(), format) == 0)
					{
						output.F(link.GetValue());
						return;
					}
				}
			}

			throw new DriveException(628, "Invalid file format.");
		}

		private long GetUploadLength()
		{
			// Sources are checked in order: stream, then byte content (only when there is no local
			// path), then the local file size. A stream length that fails with IOException counts
			// as 0, and so does a missing file.
			if (uploadStream != null)
			{
				try
				{
					return uploadStream.hh();
				}
				catch (IOException)
				{
					return 0;
				}
			}
			else if (fileContent.j() != 0 && LocalPathLength() == 0)
			{
				return fileContent.j();
			}
			else if (LocalPathLength() != 0)
			{
				LocalFile file = new LocalFile(LocalPath());
				if (!file.p())
				{
					return 0;
				}
				return file.O();
			}
			return 0;
		}

		private void CheckLocalFile()
		{
			string path = LocalPath();

			// A path that is set but missing throws 638; an empty path passes, so byte or stream
			// uploads are not affected.
			if (this.y(path) > 0)
			{
				LocalFile file = new LocalFile(path);
				if (!file.p())
				{
					throw new DriveException(638, "Cannot open file \"" + path + "\" for reading.");
				}
			}
		}

		/// <summary>
		/// Returns 0 for an empty path or a missing file, which makes the upload methods treat the
		/// content as absent.
		/// </summary>
		private long GetFileLength(string path)
		{
			if (this.y(path) > 0)
			{
				LocalFile file = new LocalFile(path);
				if (!file.p())
				{
					return 0;
				}
				else
				{
					return file.O();
				}
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Extracts the Location header from the last response into output. The search result plus
		/// 9 skips the nine characters of "Location:", and the text is then cut at the next
		/// carriage return. A result of -1 takes the clearing branch.
		/// </summary>
		private void ReadLocation(TextBuffer output)
		{
			output.F(FileRequest.hB());
			int index = output.jj("Location:");
			if (index == -1)
			{
				output.O();
			}
			else
			{
				output.K(index + 9, output.n());
				output.K(0, output.jB('\r'));
				output.s();
			}
		}

		/// <summary>
		/// Starts from the current headers and appends the session headers. X-Upload-Content-Length
		/// is added only in chunked mode, and X-Upload-Content-Type uses MimeType(), which is first
		/// set to "application/octet-stream" when empty. That default stays in the file's mimeType
		/// field.
		/// </summary>
		private void AddUploadHeaders(long length)
		{
			TextBuffer headers = new TextBuffer();
			headers.F(((TransferRequest)FileRequest).GetHeaders());
			if (chunkedUpload)
			{
				headers.V("X-Upload-Content-Length");
				headers.V(": ");
				headers.d(length);
				headers.V("\r\n");
			}
			headers.V("X-Upload-Content-Type");
			headers.V(": ");
			if (this.y(MimeType()) == 0)
			{
				SetMimeType("application/octet-stream");
			}
			headers.V(MimeType());
			headers.V("\r\n");
			AddHeaderToCurrent(headers.g());
		}

		/// <summary>
		/// Sends the whole body to uploadLocation in one request. The source is checked in order:
		/// temp file, local path, byte content, stream. The content type, sink and headers are
		/// restored afterwards. A length of 0 sends nothing.
		/// </summary>
		private void UploadSingle(long length, string tempFile)
		{
			if (length == 0)
			{
				return;
			}

			TextBuffer savedHeaders = new TextBuffer();
			TextBuffer savedContentType = new TextBuffer();
			savedContentType.F(FileRequest.hw());
			savedHeaders.F(((TransferRequest)FileRequest).GetHeaders());

			// The range covers the whole body; for 1000 bytes the arguments are total 1000, length
			// 1000, first 0 and last 999.
			SetContentRange(length, length, 0, length - 1);
			if (this.y(tempFile) > 0)
			{
				((ContentSource)FileRequest).L(tempFile);
				FileRequest.SendText(uploadLocation.g(), 4, 5, "");
			}
			else if (LocalPathLength() > 0)
			{
				((ContentSource)FileRequest).L(LocalPath());
				FileRequest.SendText(uploadLocation.g(), 4, 5, "");
			}
			else if (fileContent.j() > 0)
			{
				FileRequest.SendBytes(uploadLocation.g(), 4, 5, fileContent.m());
			}
			else if (uploadStream != null)
			{
				FileRequest.SetRequestSink(uploadStream);
				FileRequest.SendText(uploadLocation.g(), 4, 5, "");
			}

			AppendRawLog();

			FileRequest.cV(false);
			FileRequest.SetRequestSink(null);
			((ContentSource)FileRequest).L("");
			FileRequest.ha(savedContentType.g());
			AddHeaderToCurrent(savedHeaders.g());
		}

		/// <summary>
		/// Builds the Content-Length line and a Content-Range line of the form "bytes
		/// first-last/total" from the literal pieces, adds them to FileRequest, and sets the
		/// content type from MimeType().
		/// </summary>
		private void SetContentRange(long total, long length, long first, long last)
		{
			TextBuffer headers = new TextBuffer();
			headers.V("Content-Length: ");
			headers.d(length);
			headers.V("\r\n");
			headers.V("Content-Range: bytes ");
			headers.d(first);
			headers.O('-');
			headers.d(last);
			headers.O('/');
			headers.d(total);
			headers.V("\r\n");
			((TransferRequest)FileRequest).AddHeader(headers.g());
			FileRequest.ha(MimeType());
			FileRequest.cV(uploadChunkFlag);
		}

		/// <summary>
		/// Sends the content in fragmentSize pieces to uploadLocation. A session is started first
		/// unless transferOffset shows a resume, and the file reader is positioned at
		/// transferOffset. A byte-buffer source needs no reader.
		/// </summary>
		private void UploadInFragments(string tempFile, string url, long length)
		{
			if (length == 0)
			{
				return;
			}

			if (transferOffset <= 0)
			{
				this.StartUploadSession(url, length);
			}

			FileStreamReader reader = null;
			if (LocalPathLength() > 0 || this.y(tempFile) > 0)
			{
				string path;
				if (this.y(tempFile) <= 0)
				{
					path = LocalPath();
				}
				else
				{
					path = tempFile;
				}

				LocalFile file = new LocalFile(path);
				if (!file.p())
				{
					throw new DriveException(638, "Cannot open file \"" + path + "\" for reading.");
				}

				try
				{
					reader = new FileStreamReader(path);
					if (transferOffset > 0)
					{
						reader.hX(transferOffset);
					}
				}
				catch (Exception)
				{
					throw new DriveException(638, "Cannot open file \"" + path + "\" for reading.");
				}
			}

			// Rounds up: 26214400 bytes with the default 10485760-byte fragment gives 2 whole
			// fragments plus a remainder, so 3.
			this.fragmentCount = (int)(length / fragmentSize) + (length % fragmentSize != 0 ? 1 : 0);
			// On a resume, the starting fragment number comes from the offset; an offset of
			// 20971520 starts at fragment 2.
			this.currentFragment = (int)(transferOffset / fragmentSize);

			// The loop runs until transferOffset reaches length. A failing fragment closes the
			// reader before the exception propagates, so the file handle is not left open.
			while (transferOffset < length)
			{
				try
				{
					this.UploadFragment(reader, length, tempFile);
				}
				catch (DriveException ex)
				{
					// The reader is closed before the exception is rethrown.
					if (reader != null)
					{
						try
						{
							reader.ht();
						}
						catch (IOException)
						{
						}
					}
					throw ex;
				}

				currentFragment++;
				bool[] abort = new bool[2];
				abort[0] = false;
				NotifyProgress(currentFragment, fragmentCount, abort);
				if (abort[0] && LocalPathLength() > 0)
				{
					try
					{
						reader.ht();
					}
					catch (IOException)
					{
					}
					throw new DriveException(640, "Upload was aborted by user.");
				}
			}
			// Progress state is cleared only after the loop completes; if an exception leaves the
			// loop early, transferOffset keeps its value for a later resume.
			transferOffset = 0;
			currentFragment = 0;
			fragmentCount = 0;

			if (reader != null)
			{
				try
				{
					reader.ht();
				}
				catch (IOException ex)
				{
					throw new DriveException(638, "Error when closing file: " + DriveException.m(ex));
				}
			}
		}

		private void UploadWhole(string tempFile, string url, long length)
		{
			this.StartUploadSession(url, length);
			this.UploadSingle(length, tempFile);
		}

		private void StartUploadSession(string url, long length)
		{
			AddUploadHeaders(length);
			FileRequest.AddEntry(url, HeaderPairs, base.IncludeQueryParams);
			AppendRawLog();
			this.ReadLocation(uploadLocation);
		}

		/// <summary>
		/// Sends one fragment starting at transferOffset. Its size is whatever is left, capped at
		/// fragmentSize: with length 26214400 and offset 20971520 it is 5242880.
		/// </summary>
		private void UploadFragment(FileStreamReader reader, long length, string tempFile)
		{
			int size = (int)(length - transferOffset > fragmentSize ? fragmentSize : length - transferOffset);
			ByteBuffer2 fragment = new ByteBuffer2();
			int remaining = size;

			if (LocalPathLength() > 0 || this.y(tempFile) > 0)
			{
				// Reads repeat until the fragment is full, because a single read may return fewer
				// bytes than requested. Each pass allocates a buffer of the full fragment size.
				while (remaining > 0)
				{
					byte[] buffer = new byte[size];
					int read = 0;
					try
					{
						read = reader.v(buffer, 0, buffer.Length);
					}
					catch (IOException ex)
					{
						throw new DriveException(639, "Error when reading file: " + DriveException.m(ex));
					}
					fragment.L(buffer, read);

					remaining -= read;
				}
			}
			else
			{
				// A byte-buffer source is sliced from transferOffset, so this path does not use a
				// reader.
				fragment.u(fileContent.s((int)transferOffset), size);
			}

			SetContentRange(length, size, transferOffset, transferOffset + fragment.j() - 1);

			try
			{
				FileRequest.SendRange(uploadLocation.g(), 4, 5, fragment.m(), fragment.j());
				// After a send that does not throw, transferOffset becomes length, which ends the
				// loop in UploadInFragments.
				transferOffset = length;
			}
			catch (DriveException ex)
			{
				// A failed send is not rethrown when ResumeFromRange returns 0, that is, when it
				// has read a resume offset from the response.
				if (ResumeFromRange() > 0)
				{
					throw ex;
				}
			}

			AppendRawLog();
		}

		/// <summary>
		/// Reads the resume point from a response whose status text contains "308". The search
		/// result plus 6 skips the six characters of "Range:", and the text after the dash, up to
		/// the carriage return, is taken as the last stored byte. transferOffset becomes that value
		/// plus 1, so a range ending at 524287 gives 524288. It returns 0 on success and 605
		/// otherwise.
		/// </summary>
		private int ResumeFromRange()
		{
			TextBuffer headers = new TextBuffer();
			TextBuffer status = new TextBuffer();
			status.F(FileRequest.hq());
			if (status.jj("308") > 0)
			{
				headers.F(FileRequest.hB());
				int index = headers.jj("Range:");
				if (index > 0)
				{
					headers.K(index + 6, headers.n());
					index = headers.jj("-");
					if (index > 0)
					{
						headers.K(index + 1, headers.jB('\r'));
						transferOffset = headers.m() + 1;
						return 0;
					}
				}
			}

			return 605;
		}

		private void UpdateFileTypeFromLocalPath()
		{
			// With no local path, both fileExtension and mimeType are removed. A name without a
			// dot removes only fileExtension and leaves mimeType as it was.
			if (localFile.L() == 0)
			{
				FileRequest.RemoveEntry("fileExtension");
				FileRequest.RemoveEntry("mimeType");
				return;
			}

			TextBuffer name = new TextBuffer();
			name.F(localFile.j());
			int dot = name.jI('.');
			if (dot == -1)
			{
				FileRequest.RemoveEntry("fileExtension");
				return;
			}

			// fileExtension is set from the text after the dot, so "report.pdf" gives "pdf".
			name.K(0, dot);
			name.F(localFile.j());
			name.H(dot + 1);
			FileRequest.SetOrAddField("fileExtension", name.g(), true);

			name.F(localFile.j());
			name.p();

			// The name is matched against uppercase suffixes, and each match sets mimeType. ".DOC"
			// is checked before ".DOCX", which is harmless because a ".DOCX" name does not end in
			// ".DOC". Any unknown extension gets "application/octet-stream".
			if (name.n(".CSV"))
			{
				SetMimeType("text/csv");
			}
			else if (name.n(".TSV"))
			{
				SetMimeType("text/tab-separated-values");
			}
			else if (name.n(".TAB"))
			{
				SetMimeType("text/tab-separated-values");
			}
			else if (name.n(".HTML"))
			{
				SetMimeType("text/html");
			}
			else if (name.n(".HTM"))
			{
				SetMimeType("text/html");
			}
			else if (name.n(".DOC"))
			{
				SetMimeType("application/msword");
			}
			else if (name.n(".DOCX"))
			{
				SetMimeType("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
			}
			else if (name.n(".ODS"))
			{
				SetMimeType("application/x-vnd.oasis.opendocument.spreadsheet");
			}
			else if (name.n(".ODT"))
			{
				SetMimeType("application/vnd.oasis.opendocument.text");
			}
			else if (name.n(".RTF"))
			{
				SetMimeType("application/rtf");
			}
			else if (name.n(".SXW"))
			{
				SetMimeType("application/vnd.sun.xml.writer");
			}
			else if (name.n(".TXT"))
			{
				SetMimeType("text/plain");
			}
			else if (name.n(".XLS"))
			{
				SetMimeType("application/vnd.ms-excel");
			}
			else if (name.n(".XLSX"))
			{
				SetMimeType("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
			}
			else if (name.n(".PDF"))
			{
				SetMimeType("application/pdf");
			}
			else if (name.n(".PPT"))
			{
				SetMimeType("application/vnd.ms-powerpoint");
			}
			else if (name.n(".PPS"))
			{
				SetMimeType("application/vnd.ms-powerpoint");
			}
			else if (name.n(".PPTX"))
			{
				SetMimeType("application/vnd.openxmlformats-officedocument.presentationml.presentation");
			}
			else if (name.n(".WMF"))
			{
				SetMimeType("image/x-wmf");
			}
			else if (name.n(".PNG"))
			{
				SetMimeType("image/png");
			}
			else if (name.n(".GIF"))
			{
				SetMimeType("image/gif");
			}
			else if (name.n(".JPG"))
			{
				SetMimeType("image/jpeg");
			}
			else if (name.n(".JPEG"))
			{
				SetMimeType("image/jpeg");
			}
			else if (name.n(".BMP"))
			{
				SetMimeType("image/bmp");
			}
			else
			{
				SetMimeType("application/octet-stream");
			}
		}
	}

	#endregion // DriveFileClient

}
