/*
 * Client for the B2 cloud storage HTTP API (v2), covering authorization, bucket and file listing,
 * copy, delete, download, simple upload and large-file upload in parts. Most public operations
 * call EnsureAuthorized first, which runs Authorize2 when no account token is held;
 * ParseAuthorizationResponse then fills apiUrl, downloadUrl, accountInfo and the default part
 * sizing. Each call builds its endpoint with BuildApiUrl, sends through the base request
 * machinery, and reads the JSON reply through the path helpers into buckets, files or parts,
 * reporting rows to the owner's IStatWriterExt when there is one. requestKind records which token
 * a request used, so ThrowServerError can map auth failures to distinct codes, and
 * ClearUploadState resets it after every request. Large uploads keep largeFileId, partNumber and
 * the part upload URL and token across calls, so an interrupted upload can resume through
 * ResumableUploadState.
 */
using System;

namespace ConnectionProperties
{
	internal class FileStorageClient : JsonPathNode, IStatWriterExt, IValueWriter, IBlockWriter
	{
		/// <summary>
		/// Authorization results by slot: first accountId, second the allowed bucketId, third the
		/// allowed bucketName, fourth the allowed namePrefix, fifth the token, sixth the
		/// capabilities, plus absoluteMinimumPartSize and recommendedPartSize as start and end
		/// offsets.
		/// </summary>
		private RangeState accountInfo = new RangeState();

		private bool listWithMetadata;

		/// <summary>
		/// -1 is the unset value, as for the other two Max fields; the setters accept only -1 or
		/// their stated range.
		/// </summary>
		private int maxAppKeyResults;

		private int maxPartResults;

		private int maxResults;

		private bool sendMetadataOnCopy;

		/// <summary>
		/// -1 turns off automatic switching to large-file upload in UploadFile. Any other value is
		/// the byte size above which the large-file path is taken, and authorization sets it to
		/// twice the recommended part size.
		/// </summary>
		protected internal long SimpleUploadLimit;

		/// <summary>
		/// Number given to the next part sent by SendPart. It is 0 when no large upload is in
		/// progress, and a resumable state needs it to be positive.
		/// </summary>
		private int partNumber;

		/// <summary>
		/// Selects how ThrowServerError treats auth errors: -1 authorization, 0 an ordinary API
		/// call using authorizationToken, 1 a download with DownloadAuthToken, 2 a simple upload, 3
		/// a part upload. ClearUploadState sets it back to 0 after every request.
		/// </summary>
		private int requestKind;

		/// <summary>
		/// Raised when a different key or key id replaces one that was already set. It makes the
		/// next authorization recompute the fragment size and SimpleUploadLimit even when they were
		/// already set.
		/// </summary>
		private bool credentialsChanged;

		/// <summary>
		/// True only while TransferPart resends a part, so that ClearUploadState keeps the base
		/// state in place during the retry.
		/// </summary>
		private bool retryingPart;

		/// <summary>
		/// List kind of the previous ListFiles call (0 names, 1 unfinished large files, 2
		/// versions); -1 before any listing. A pagination key is only continued when the kind
		/// matches.
		/// </summary>
		private int lastListKind;

		private NodeList extraEntries = new NodeList();

		private NodeList buckets = new NodeList();

		private NodeList files = new NodeList();

		private NodeList metadata = new NodeList();

		private NodeList pendingEntries = new NodeList();

		private NodeList queryParameters = new NodeList();

		private TextBuilder apiUrl = new TextBuilder();

		private TextBuilder extraText = new TextBuilder();

		private TextBuilder applicationKey = new TextBuilder();

		private TextBuilder applicationKeyId = new TextBuilder();

		private TextBuilder clientModifiedTime = new TextBuilder();

		private TextBuilder fileContentType = new TextBuilder();

		private TextBuilder delimiter = new TextBuilder();

		private TextBuilder downloadAuthToken = new TextBuilder();

		private TextBuilder downloadUrl = new TextBuilder();

		private FileContent fileData = new FileContent();

		/// <summary>
		/// Continuation key shared by file-name listing (holding nextFileName) and
		/// unfinished-large-file listing (holding nextFileId).
		/// </summary>
		private TextBuilder paginationKey = new TextBuilder();

		private TextBuilder ifRevision = new TextBuilder();

		private TextBuilder pendingText = new TextBuilder();

		private TextBuilder namePrefix = new TextBuilder();

		private TextBuilder headerText = new TextBuilder();

		/// <summary>
		/// Continuation key for version listing: nextFileName, optionally followed by the separator
		/// and nextFileId.
		/// </summary>
		private TextBuilder versionPaginationKey = new TextBuilder();

		private TextBuilder partUploadToken = new TextBuilder();

		private TextBuilder largeFileId = new TextBuilder();

		private TextBuilder partUploadUrl = new TextBuilder();

		/// <summary>
		/// Set only when the owner implements IStatWriterExt. Otherwise every reporting method
		/// below does nothing.
		/// </summary>
		private IStatWriterExt statWriter = null;

		private TextBuilder authorizationToken = new TextBuilder();

		public FileStorageClient(object owner, object context) : base(owner, context)
		{
			if (owner is IStatWriterExt)
			{
				statWriter = (IStatWriterExt)owner;
			}
			// Starts from the same defaults that ResetAll restores.
			ResetState();
		}

		private void ResetState()
		{
			credentialsChanged = false;
			requestKind = 0;
			// The fragment size starts at -1, so the first authorization fills it from
			// recommendedPartSize.
			eei = -1;
			lastListKind = -1;
			listWithMetadata = false;
			maxAppKeyResults = -1;
			maxPartResults = -1;
			maxResults = -1;
			partNumber = 0;
			ees = true;
			sendMetadataOnCopy = false;
			SimpleUploadLimit = -1L;
			retryingPart = false;
			accountInfo.Reset();
			apiUrl.a();
			extraText.a();
			extraEntries.Clear();
			applicationKey.a();
			applicationKeyId.a();
			authorizationToken.a();
			partUploadToken.a();
			largeFileId.a();
			partUploadUrl.a();
			buckets.Clear();
			clientModifiedTime.a();
			fileContentType.a();
			delimiter.a();
			downloadAuthToken.a();
			downloadUrl.a();
			fileData.o();
			paginationKey.a();
			files.Clear();
			ifRevision.a();
			metadata.Clear();
			pendingText.a();
			pendingEntries.Clear();
			namePrefix.a();
			queryParameters.Clear();
			headerText.a();
			versionPaginationKey.a();
		}

		public void SetApplicationKey(string value)
		{
			// Only a change to a key that was already set counts. Setting it for the first time,
			// or setting the same value again, leaves credentialsChanged alone.
			if (applicationKey.H() > 0 && !applicationKey.GJ(value))
			{
				credentialsChanged = true;
			}
			applicationKey.B(value);
		}

		public void SetApplicationKeyId(string value)
		{
			if (applicationKeyId.H() > 0 && !applicationKeyId.GJ(value))
			{
				credentialsChanged = true;
			}
			applicationKeyId.B(value);
		}

		public NodeList GetBuckets()
		{
			NodeList result = buckets;
			return result;
		}

		public void SetDelimiter(string value)
		{
			delimiter.B(value);
		}

		public string GetPaginationKey()
		{
			string result = paginationKey.w();
			return result;
		}

		public void HasName(string value)
		{
			paginationKey.B(value);
		}

		public NodeList GetFiles()
		{
			NodeList result = files;
			return result;
		}

		public override int GetFragmentSize()
		{
			int result = eei;
			return result;
		}

		public override void SetFragmentSize(int value)
		{
			// 5242880 bytes is 5 MiB, the lower bound named in the message.
			if (value < 5242880 || value > int.MaxValue)
			{
				throw new EdiException(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
			}
			eei = value;
		}

		private int GetMaxAppKeyResults()
		{
			int result = maxAppKeyResults;
			return result;
		}

		private void SetMaxAppKeyResults(int value)
		{
			if (value != -1 && (value < 1 || value > 10000))
			{
				throw new EdiException(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
			}
			maxAppKeyResults = value;
		}

		private int GetMaxPartResults()
		{
			int result = maxPartResults;
			return result;
		}

		private void SetMaxPartResults(int value)
		{
			if (value != -1 && (value < 1 || value > 1000))
			{
				throw new EdiException(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
			}
			maxPartResults = value;
		}

		private int GetMaxResults()
		{
			int result = maxResults;
			return result;
		}

		private void SetMaxResults(int value)
		{
			if (value != -1 && (value < 1 || value > 10000))
			{
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
			}
			maxResults = value;
		}

		public string GetNamePrefix()
		{
			string result = namePrefix.w();
			return result;
		}

		public void TestPath(string value)
		{
			namePrefix.B(value);
		}

		public string GetResumableUploadState()
		{
			string result;
			// With no large upload in progress there is nothing to resume, so an empty string is
			// returned.
			if (partNumber <= 0 || largeFileId.H() == 0)
			{
				result = "";
			}
			else
			{
				// The format is largeFileId, separator, partNumber, and then separator, URL,
				// separator, token only when both part-upload values are held. For example, id F
				// at part 3 with no part URL gives "F<#[|]#>3".
				eet.Gr(largeFileId);
				eet.G("<#[|]#>");
				eet.l(partNumber);
				if (partUploadUrl.H() > 0 && partUploadToken.H() > 0)
				{
					eet.G("<#[|]#>");
					eet.G(partUploadUrl.w());
					eet.G("<#[|]#>");
					eet.G(partUploadToken.w());
				}
				result = eet.w();
			}
			return result;
		}

		public void SetResumableUploadState(string value)
		{
			StringList parts = new StringList();
			B(value, "<#[|]#>", parts);
			// Two fields restore the file id and part number; four also restore the part upload
			// URL and token, so the upload can go on without requesting a new URL.
			if (parts.w() != 2 && parts.w() != 4)
			{
				throw new EdiException(202, "Invalid ResumableUploadState value.");
			}
			largeFileId.B(parts.X(0));
			partNumber = parts.r(1);
			if (partNumber <= 0)
			{
				throw new EdiException(202, "Invalid ResumableUploadState value.");
			}
			if (parts.w() == 4)
			{
				partUploadUrl.B(parts.X(2));
				partUploadToken.B(parts.X(3));
			}
		}

		public long GetSimpleUploadLimit()
		{
			long result = SimpleUploadLimit;
			return result;
		}

		public void SetSimpleUploadLimit(long value)
		{
			// -1 disables the switch to large-file upload. With 0, any file larger than zero bytes
			// goes to the large-file path.
			if (value < -1)
			{
				throw new EdiException(202, "Invalid SimpleUploadLimit value.");
			}
			SimpleUploadLimit = value;
		}

		public string GetAllowedCapabilities()
		{
			string result = versionPaginationKey.w();
			return result;
		}

		public override void ResetAll()
		{
			base.ResetAll();
			ResetState();
		}

		/// <summary>
		/// Handles named config values. In each branch the setting either returns the current value
		/// or stores a new one, and stores end by returning "". Numeric values go through the
		/// validating setters, so their range checks apply, and unrecognised names are passed to
		/// the base class.
		/// </summary>
		protected internal override string ResolveSetting(ChannelRequest setting)
		{
			if (setting.u("APIURL") || setting.u("URL"))
			{
				if (setting.l())
				{
					return apiUrl.w();
				}
				apiUrl.B(setting.i());
			}
			else if (setting.u("APIVersion") && setting.l())
			{
				return "v2";
			}
			else if (setting.u("ClientModifiedTime"))
			{
				if (setting.l())
				{
					return clientModifiedTime.w();
				}
				clientModifiedTime.B(setting.i());
			}
			else if (setting.u("DownloadAuthToken"))
			{
				if (setting.l())
				{
					return downloadAuthToken.w();
				}
				downloadAuthToken.B(setting.i());
			}
			else if (setting.u("DownloadURL"))
			{
				if (setting.l())
				{
					return downloadUrl.w();
				}
				downloadUrl.B(setting.i());
			}
			else if (setting.u("FragmentSize"))
			{
				if (setting.l())
				{
					return GetFragmentSize().ToString();
				}
				SetFragmentSize(setting.a());
			}
			else if (setting.u("IfRevision"))
			{
				if (setting.l())
				{
					return ifRevision.w();
				}
				ifRevision.B(setting.i());
			}
			else if (setting.u("ListWithMetadata"))
			{
				if (setting.l())
				{
					return (listWithMetadata ? "True" : "False");
				}
				listWithMetadata = setting.G();
			}
			else if (setting.u("MaxAppKeyResults"))
			{
				if (setting.l())
				{
					return GetMaxAppKeyResults().ToString();
				}
				SetMaxAppKeyResults(setting.a());
			}
			else if (setting.u("MaxPartResults"))
			{
				if (setting.l())
				{
					return GetMaxPartResults().ToString();
				}
				SetMaxPartResults(setting.a());
			}
			else if (setting.u("MaxResults"))
			{
				if (setting.l())
				{
					return GetMaxResults().ToString();
				}
				SetMaxResults(setting.a());
			}
			else if (setting.u("ResumableUploadState"))
			{
				if (setting.l())
				{
					return GetResumableUploadState();
				}
				SetResumableUploadState(setting.i());
			}
			else if (setting.u("SendMetadataOnCopy"))
			{
				if (setting.l())
				{
					return sendMetadataOnCopy ? "True" : "False";
				}
				sendMetadataOnCopy = setting.G();
			}
			else
			{
				if (!setting.u("SimpleUploadLimit"))
				{
					return base.ResolveSetting(setting);
				}
				if (setting.l())
				{
					return GetSimpleUploadLimit().ToString();
				}
				SetSimpleUploadLimit(setting.F());
			}
			return "";
		}

		public void CancelLargeFile(string fileId)
		{
			EnsureAuthorized();
			// The last argument marks the id as required; the message is the one raised when it is
			// missing.
			V(fileId, "MultipartFileId must be specified when calling this method.", true);
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_cancel_large_file", url);
			DG("fileId", fileId);
			S(url.w(), 1, "");
		}

		public void Authorize2()
		{
			Dv(applicationKeyId.w(), "The ApplicationKeyId property must be set before calling this method.");
			Dv(applicationKey.w(), "The ApplicationKey property must be set before calling this method.");
			// The account credentials are handed over just before the authorize request, and
			// ClearUploadState blanks them again once the request ends.
			QV(0);
			EI(applicationKeyId.w());
			EL(applicationKey.w());
			// -1 matches none of the cases in ThrowServerError, so a failed authorization throws
			// code 700 without clearing any stored token.
			requestKind = -1;
			S("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
			ParseAuthorizationResponse();
		}

		public void FinishLargeFile(string fileId)
		{
			EnsureAuthorized();
			V(fileId, "MultipartFileId must be specified when calling this method.", true);
			try
			{
				// eer stays set until finally, so that each SendBody skips its RJ step during this
				// multi-request operation; RJ runs once here instead.
				eer = true;
				RJ();
				NodeList parts = new NodeList();
				eet.a();
				// Reads the parts 1000 at a time. The nextPartNumber cursor lives in eet and the
				// loop ends once a page returns no next number, so parts holds every part before
				// finishing.
				do
				{
					ListParts(fileId, 1000, false, parts, eet);
				}
				while (eet.H() > 0);
				TextBuilder url = new TextBuilder();
				BuildApiUrl("b2_finish_large_file", url);
				ResetWriter();
				writer.rM();
				WriteNamedString("fileId", fileId);
				writer.Tw("partSha1Array");
				writer.re();
				// The SHA1 values are written in the order the listing returned the parts.
				for (int i = 0; i < parts.Count; i++)
				{
					CursorState part = (CursorState)parts[i];
					writer.r(part.GetValue(), 2);
				}
				writer.rH();
				writer.rx();
				S(url.w(), 2, writer.r());
			}
			finally
			{
				eer = false;
				ClearUploadState();
			}
		}

		public string CopyFile(string sourceFileId, string destinationBucketId, string destinationFileName)
		{
			EnsureAuthorized();
			V(sourceFileId, "SrcFileId must be specified when calling this method.", true);
			V(destinationFileName, "DestFileName must be specified when calling this method.", true);
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_copy_file", url);
			ResetWriter();
			writer.rM();
			WriteNamedString("sourceFileId", sourceFileId);
			WriteConditionalString("destinationBucketId", destinationBucketId, 2);
			WriteNamedString("fileName", destinationFileName);
			WriteConditionalString("range", eek.w(), 2);
			// Metadata is replaced only when SendMetadataOnCopy is on and there is something to
			// send (content type, modified time or metadata). Otherwise the source's metadata is
			// copied.
			if (sendMetadataOnCopy && (fileContentType.H() > 0 || clientModifiedTime.H() > 0 || metadata.Count > 0))
			{
				WriteNamedString("metadataDirective", "REPLACE");
				// b2/x-auto is sent when no content type is set, here and in the other upload
				// paths.
				WriteNamedString("contentType", (fileContentType.H() > 0) ? fileContentType.w() : "b2/x-auto");
				WriteFileInfo("fileInfo", false);
			}
			else
			{
				WriteNamedString("metadataDirective", "COPY");
			}
			writer.rx();
			S(url.w(), 2, writer.r());
			SetPathValue("/json/fileId");
			string result = GetText();
			return result;
		}

		public string CreateBucket(string bucketName, string bucketType)
		{
			EnsureAuthorized();
			V(bucketName, "BucketName must be specified when calling this method.", true);
			// When the check on bucketType returns 0, the type falls back to allPrivate.
			if (V(bucketType) == 0)
			{
				bucketType = "allPrivate";
			}
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_create_bucket", url);
			ResetWriter();
			writer.rM();
			WriteNamedString("accountId", accountInfo.GetFirst());
			WriteNamedString("bucketName", bucketName);
			WriteNamedString("bucketType", bucketType);
			WriteFileInfo("bucketInfo", false);
			writer.rx();
			S(url.w(), 2, writer.r());
			SetPathValue("/json/bucketId");
			string result = GetText();
			return result;
		}

		public void DeleteBucket(string bucketId)
		{
			EnsureAuthorized();
			V(bucketId, "BucketId must be specified when calling this method.", true);
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_delete_bucket", url);
			// Passes the accountId from authorization alongside the bucket.
			DG("accountId", accountInfo.GetFirst());
			DG("bucketId", bucketId);
			S(url.w(), 1, "");
		}

		public void DeleteAllFileVersions(string bucketId, string fileName)
		{
			EnsureAuthorized();
			V(bucketId, "BucketId must be specified when calling this method.", true);
			V(fileName, "FileName must be specified when calling this method.", true);
			try
			{
				eer = true;
				RJ();
				StringList fileIds = new StringList();
				TextBuilder url = new TextBuilder();
				// All matching ids are gathered first, and only then does deletion start.
				CollectFileVersionIds(bucketId, fileName, fileIds);
				BuildApiUrl("b2_delete_file_version", url);
				// Goes from the last collected id back to the first, sending one delete per
				// version with the same fileName.
				for (int index = fileIds.w() - 1; index >= 0; index--)
				{
					DG("fileName", fileName);
					DG("fileId", fileIds.X(index));
					S(url.w(), 1, "");
				}
			}
			finally
			{
				eer = false;
				ClearUploadState();
			}
		}

		public void DeleteFileVersion(string fileId)
		{
			EnsureAuthorized();
			V(fileId, "FileId must be specified when calling this method.", true);
			try
			{
				eer = true;
				RJ();
				SpanState fileInfo = new SpanState();
				TextBuilder url = new TextBuilder();
				// The delete call needs the file's name as well as its id, so file info is fetched
				// first; ReadFileEntry stores the name in the label.
				GetFileInfo(fileId, fileInfo);
				BuildApiUrl("b2_delete_file_version", url);
				DG("fileName", fileInfo.GetLabel());
				DG("fileId", fileId);
				S(url.w(), 1, "");
			}
			finally
			{
				eer = false;
				ClearUploadState();
			}
		}

		public void DownloadFileByName(string bucketName, string fileName)
		{
			// Without an account token: a DownloadAuthToken needs a DownloadURL; a DownloadURL
			// alone needs credentials and triggers authorization; neither triggers authorization;
			// both set skips authorization and uses them directly.
			if (authorizationToken.H() == 0)
			{
				if (downloadAuthToken.H() > 0 && downloadUrl.H() == 0)
				{
					throw new EdiException(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
				}
				if (downloadAuthToken.H() == 0 && downloadUrl.H() > 0)
				{
					if (applicationKeyId.H() == 0 && applicationKey.H() == 0)
					{
						throw new EdiException(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
					}
					Authorize2();
				}
				if (downloadAuthToken.H() == 0 && downloadUrl.H() == 0)
				{
					Authorize2();
				}
			}
			else if (downloadUrl.H() == 0)
			{
				throw new EdiException(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
			}
			V(bucketName, "BucketName must be specified when calling this method.", true);
			V(fileName, "FileName must be specified when calling this method.", true);
			TextBuilder url = new TextBuilder();
			// The request URL is downloadUrl, "/file/", the bucket name, "/" and the file name.
			url.B(downloadUrl.w());
			url.G("/file/");
			url.Go(bucketName);
			url.w('/');
			url.Go(fileName);
			// requestKind 1 makes an auth failure with the download token throw 701 instead of
			// clearing the account token.
			if (downloadAuthToken.H() > 0)
			{
				requestKind = 1;
			}
			// The download token takes priority over the account token.
			DownloadToContent(url.w(), (downloadAuthToken.H() > 0) ? downloadAuthToken.w() : authorizationToken.w());
		}

		public void ListBuckets()
		{
			EnsureAuthorized();
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_list_buckets", url);
			DG("accountId", accountInfo.GetFirst());
			// Also passes the bucketId from the second accountInfo slot, set when authorization
			// allows only one bucket.
			DD("bucketId", accountInfo.GetSecond());
			S(url.w(), 1, "");
			buckets.Clear();
			// Bucket info is reported only when ListWithMetadata is on, and it is never kept in
			// metadata.
			ReadBuckets(listWithMetadata, false);
		}

		public void ListFileNamesInBucket(string bucketId)
		{
			EnsureAuthorized();
			V(bucketId, "BucketId must be specified when calling this method.", true);
			ListFiles(0, bucketId);
		}

		public void ListFileVersionsInBucket(string bucketId)
		{
			EnsureAuthorized();
			V(bucketId, "BucketId must be specified when calling this method.", true);
			ListFiles(2, bucketId);
		}

		public string StartLargeFile(string bucketId, string fileName)
		{
			EnsureAuthorized();
			V(bucketId, "BucketId must be specified when calling this method.", true);
			V(fileName, "FileName must be specified when calling this method.", true);
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_start_large_file", url);
			ResetWriter();
			writer.rM();
			WriteNamedString("bucketId", bucketId);
			WriteNamedString("fileName", fileName);
			WriteNamedString("contentType", (fileContentType.H() > 0) ? fileContentType.w() : "b2/x-auto");
			WriteFileInfo("fileInfo", false);
			writer.rx();
			S(url.w(), 2, writer.r());
			SetPathValue("/json/fileId");
			string result = GetText();
			return result;
		}

		public string UploadFile(string bucketId, string fileName)
		{
			EnsureAuthorized();
			V(bucketId, "BucketId must be specified when calling this method.", true);
			V(fileName, "FileName must be specified when calling this method.", true);
			// The size check runs only when a limit is set. Files larger than the limit go to
			// UploadLargeFile and never reach the simple upload below.
			if (SimpleUploadLimit != -1)
			{
				hc();
				long size = Rg(fileData);
				if (size > SimpleUploadLimit)
				{
					return UploadLargeFile(bucketId, fileName, size);
				}
			}
			try
			{
				eer = true;
				RJ();
				TextBuilder uploadUrl = new TextBuilder();
				TextBuilder uploadToken = new TextBuilder();
				TextBuilder encoded = new TextBuilder();
				RequestUploadUrl(bucketId, false, uploadUrl, uploadToken);
				encoded.Go(fileName);
				// Both the file name and each metadata value pass through Go before being used as
				// header values.
				y("X-Bz-File-Name", encoded.w());
				Es((fileContentType.H() > 0) ? fileContentType.w() : "b2/x-auto");
				// The client modified time goes in the same info header set as metadata, under
				// src_last_modified_millis.
				a("X-Bz-Info-src_last_modified_millis", clientModifiedTime.w());
				for (int i = 0; i < metadata.Count; i++)
				{
					DualBuffer entry = (DualBuffer)metadata[i];
					// Each metadata entry becomes an X-Bz-Info- header, so a key "color" is sent
					// as X-Bz-Info-color.
					eet.B("X-Bz-Info-");
					eet.G(entry.GetFirst());
					encoded.a();
					encoded.Go(entry.GetSecond());
					y(eet.w(), encoded.w());
				}
				// Uploads authorize with the URL-specific token, so requestKind 2 makes an auth
				// failure throw 702 instead of clearing the account token.
				requestKind = 2;
				UploadContent(uploadUrl.w(), uploadToken.w(), true);
			}
			finally
			{
				eer = false;
				ClearUploadState();
			}
			// Reads fileId from the reply of the upload request.
			SetPathValue("/json/fileId");
			string result = GetText();
			return result;
		}

		private void WriteFileInfo(string name, bool always)
		{
			// includeModified depends on the y check of name against "fileInfo" and on a client
			// modified time being set.
			bool includeModified = ((EmptyBytes)this).y("fileInfo", name) == 0 && clientModifiedTime.H() > 0;
			// When always is false and there is no metadata or modified time to send, the named
			// object is left out of the request entirely.
			if (!always && metadata.Count == 0 && !includeModified)
			{
				return;
			}
			writer.Tw(name);
			writer.rM();
			if (includeModified)
			{
				WriteNamedString("src_last_modified_millis", clientModifiedTime.w());
			}
			for (int i = 0; i < metadata.Count; i++)
			{
				DualBuffer entry = (DualBuffer)metadata[i];
				WriteNamedString(entry.GetFirst(), entry.GetSecond());
			}
			writer.rx();
		}

		private void EnsureAuthorized()
		{
			// Authorizes lazily: only when no account token is held. ThrowServerError clears the
			// token after an auth failure on an ordinary call, so the next call authorizes again.
			if (authorizationToken.H() == 0)
			{
				Authorize2();
			}
		}

		private void BuildApiUrl(string operation, TextBuilder result)
		{
			// For example, an apiUrl ending in host h with operation b2_list_buckets gives
			// h/b2api/v2/b2_list_buckets.
			result.B(apiUrl.w());
			result.G("/b2api/");
			result.G("v2");
			result.w('/');
			result.G(operation);
		}

		private void DownloadToContent(string url, string token)
		{
			RT(eet);
			a("Range", eet.w());
			try
			{
				Ra(true);
				RB(true);
				base.EK(token);
				xO(url, 1, "", false);
			}
			finally
			{
				hR();
			}
			// fileData is handed to j only after the finally step.
			j(fileData, true);
		}

		protected internal bool TryDeleteFile(string bucketName, string fileName)
		{
			TextBuilder url = new TextBuilder();
			url.B(downloadUrl.w());
			url.G("/file/");
			url.Go(bucketName);
			url.w('/');
			url.Go(fileName);
			try
			{
				// Reports success as true and turns any EdiException from the request into false
				// instead of throwing.
				S(url.w(), 3, "");
				return true;
			}
			catch (EdiException)
			{
			}
			return false;
		}

		private void ComputeSha1(string path, FileContent content, TextBuilder result)
		{
			h("sha1", path, content, fileData, false, false, result);
		}

		private void GetFileInfo(string fileId, SpanState fileInfo)
		{
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_get_file_info", url);
			DG("fileId", fileId);
			S(url.w(), 1, "");
			ReadFileEntry("/json", fileInfo);
		}

		private void ListFiles(int kind, string bucketId)
		{
			TextBuilder url = new TextBuilder();
			// Pagination continues only when this list kind matches the previous call and a
			// continuation key for it is stored. Anything else starts from the beginning.
			bool continuing = lastListKind == kind
				&& (kind == 2 ? versionPaginationKey.H() > 0 : paginationKey.H() > 0);
			// If authorization limited the key to a name prefix and none is set, that prefix is
			// stored and used from then on.
			if (V(accountInfo.GetFourth()) > 0 && namePrefix.H() == 0)
			{
				namePrefix.B(accountInfo.GetFourth());
			}
			DG("bucketId", bucketId);
			// The unfinished-large-files call takes the prefix as namePrefix; the other two take
			// it as prefix.
			DD((kind == 1) ? "namePrefix" : "prefix", namePrefix.w());
			switch (kind)
			{
			case 0:
				BuildApiUrl("b2_list_file_names", url);
				DD("delimiter", delimiter.w());
				j(maxResults != -1, "maxFileCount", maxResults);
				if (continuing)
				{
					DG("startFileName", paginationKey.w());
				}
				break;
			case 1:
				BuildApiUrl("b2_list_unfinished_large_files", url);
				if (continuing)
				{
					DG("startFileId", paginationKey.w());
				}
				break;
			case 2:
				{
					BuildApiUrl("b2_list_file_versions", url);
					DD("delimiter", delimiter.w());
					j(maxResults != -1, "maxFileCount", maxResults);
					if (!continuing)
					{
						break;
					}
					StringList keys = new StringList();
					// The version key splits into the start name and, when there are two parts,
					// the start file id.
					B(versionPaginationKey.w(), "<#[|]#>", keys);
					DG("startFileName", keys.X(0));
					D(keys.w() == 2, "startFileId", keys.X(1));
					break;
				}
			}
			S(url.w(), 1, "");
			// Earlier pages are kept only when eeb is set and this call continues a listing of the
			// same kind. Otherwise files is emptied before the new page is read.
			if (!eeb || lastListKind != kind || !continuing)
			{
				files.Clear();
			}
			ReadFileEntries();
			switch (kind)
			{
			case 0:
				if (!TryReadValue("/json/nextFileName", true, paginationKey))
				{
					paginationKey.a();
				}
				break;
			case 1:
				if (!TryReadValue("/json/nextFileId", true, paginationKey))
				{
					paginationKey.a();
				}
				break;
			case 2:
				// The version cursor needs both values. With nextFileName "a.txt" and nextFileId
				// X, the key becomes "a.txt<#[|]#>X".
				if (TryReadValue("/json/nextFileName", true, versionPaginationKey))
				{
					if (base.HasName("/json/nextFileId") && !IsNull())
					{
						versionPaginationKey.G("<#[|]#>");
						versionPaginationKey.G(GetText());
					}
				}
				else
				{
					versionPaginationKey.a();
				}
				break;
			}
			// Recorded after the reply is read, so a failed request leaves the previous kind in
			// place.
			lastListKind = kind;
		}

		private void CollectFileVersionIds(string bucketId, string fileName, StringList fileIds)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder nextFileName = new TextBuilder();
			TextBuilder nextFileId = new TextBuilder();
			BuildApiUrl("b2_list_file_versions", url);
			do
			{
				DG("bucketId", bucketId);
				// Asks for 10000 entries per page with fileName as a prefix.
				N("maxFileCount", 10000);
				DG("prefix", fileName);
				DD("startFileName", nextFileName.w());
				DD("startFileId", nextFileId.w());
				S(url.w(), 1, "");
				SetPathValue("/json/files");
				int count = GetChildCount();
				for (int i = 1; i <= count; i++)
				{
					AppendIndexed("/json/files", i, "/fileName");
					// A prefix listing can return longer names too, so each returned name is
					// checked against fileName before its id is kept.
					if (((EmptyBytes)this).y(fileName, GetText()) == 0)
					{
						AppendIndexed("/json/files", i, "/fileId");
						fileIds.a(GetText());
					}
				}
				if (!TryReadValue("/json/nextFileName", true, nextFileName))
				{
					nextFileName.a();
				}
				if (!TryReadValue("/json/nextFileId", true, nextFileId))
				{
					nextFileId.a();
				}
			}
			while (nextFileName.H() > 0 || nextFileId.H() > 0);
		}

		private void ListParts(string fileId, int maxCount, bool report, NodeList parts, TextBuilder nextPartNumber)
		{
			TextBuilder url = new TextBuilder();
			BuildApiUrl("b2_list_parts", url);
			DG("fileId", fileId);
			// A page starts at startPartNumber only when a cursor is held; maxPartCount is sent
			// only when maxCount is not -1.
			j(nextPartNumber.H() > 0, "startPartNumber", nextPartNumber.V());
			j(maxCount != -1, "maxPartCount", maxCount);
			S(url.w(), 1, "");
			// The list is emptied on the first page, and also on each page when reporting without
			// eeb. Otherwise pages are appended.
			if ((report && !eeb) || nextPartNumber.H() == 0)
			{
				parts.Clear();
			}
			ReadParts(report, parts);
			if (!TryReadValue("/json/nextPartNumber", true, nextPartNumber))
			{
				nextPartNumber.a();
			}
		}

		private void ParseAuthorizationResponse()
		{
			// Both URLs are required; without either one, nothing else is stored and error 600 is
			// raised.
			if (!TryReadInto("/json/apiUrl", apiUrl) || !TryReadInto("/json/downloadUrl", downloadUrl))
			{
				throw new EdiException(600, "The server's response did not include the required information.");
			}
			if (base.HasName("/json/accountId"))
			{
				accountInfo.SetFirst(GetText());
			}
			if (base.HasName("/json/allowed/bucketId") && !IsNull())
			{
				accountInfo.SetSecond(GetText());
			}
			if (base.HasName("/json/allowed/bucketName") && !IsNull())
			{
				accountInfo.SetThird(GetText());
			}
			if (base.HasName("/json/allowed/namePrefix") && !IsNull())
			{
				accountInfo.SetFourth(GetText());
			}
			if (base.HasName("/json/authorizationToken"))
			{
				accountInfo.SetFifth(GetText());
				authorizationToken.B(GetText());
			}
			if (base.HasName("/json/allowed/capabilities"))
			{
				StringList capabilities = new StringList();
				WriteChildValues(capabilities);
				// The capability names are stored in slot six as one string joined with ",".
				w(capabilities, ",", eet);
				accountInfo.SetSixth(eet.w());
			}
			if (base.HasName("/json/absoluteMinimumPartSize"))
			{
				accountInfo.SetStartOffset(ParseLong());
			}
			if (!base.HasName("/json/recommendedPartSize"))
			{
				return;
			}
			long recommended = ParseLong();
			accountInfo.SetEndOffset(recommended);
			// The defaults come from the recommended size only when no fragment size is set or the
			// credentials changed, so a fragment size set by the user survives re-authorization.
			// For a recommended size of 100000000, the fragment size becomes 100000000 and
			// SimpleUploadLimit becomes 200000000.
			if (eei == -1 || credentialsChanged)
			{
				// Capped at int.MaxValue because the fragment size is an int.
				eei = ((recommended > int.MaxValue) ? int.MaxValue : ((int)recommended));
				SimpleUploadLimit = 2 * recommended;
				credentialsChanged = false;
			}
		}

		private void ReadBuckets(bool withInfo, bool keepInfo)
		{
			SetPathValue("/json/buckets");
			TextBuilder path = new TextBuilder();
			int count = GetChildCount();
			// JSON array children are addressed from index 1.
			for (int i = 1; i <= count; i++)
			{
				AppendIndex("/json/buckets", i);
				path.B(GetPathValue());
				LabelState bucket = new LabelState();
				if (HasJoinedName(path.w(), "/bucketId"))
				{
					bucket.SetFirst(GetText());
				}
				if (HasJoinedName(path.w(), "/bucketType"))
				{
					bucket.SetSecond(GetText());
				}
				if (HasJoinedName(path.w(), "/bucketName"))
				{
					bucket.SetThird(GetText());
				}
				if (HasJoinedName(path.w(), "/revision"))
				{
					bucket.SetIndex(ParseLong());
				}
				buckets.Add(bucket);
				// Each bucket is reported as id, name, type and revision.
				WriteKeyed(bucket.GetFirst(), bucket.GetThird(), bucket.GetSecond(), bucket.GetIndex());
				if (withInfo && HasJoinedName(path.w(), "/bucketInfo") && GetChildCount() > 0)
				{
					path.B(GetPathValue());
					// Info entries are reported with the bucket id as owner and an empty file id.
					// They are added to metadata only when keepInfo is set.
					ReadInfoEntries(path.w(), bucket.GetFirst(), "", keepInfo ? metadata : null);
				}
			}
		}

		private void ReadFileEntries()
		{
			SetPathValue("/json/files");
			TextBuilder path = new TextBuilder();
			int count = GetChildCount();
			for (int i = 1; i <= count; i++)
			{
				AppendIndex("/json/files", i);
				path.B(GetPathValue());
				SpanState file = new SpanState();
				ReadFileEntry(path.w(), file);
				files.Add(file);
				WriteSpan(file.GetKind(), file.GetLabel(), file.GetName(), file.GetMarkIndex(), file.GetValue(), file.GetStartIndex(), file.GetEndIndex(), file.GetText(), file.GetExtra());
				if (listWithMetadata && HasJoinedName(path.w(), "/fileInfo") && GetChildCount() > 0)
				{
					path.B(GetPathValue());
					// File info is reported with the bucket id and the file id and is never
					// stored.
					ReadInfoEntries(path.w(), file.GetName(), file.GetKind(), null);
				}
			}
		}

		private void ReadFileEntry(string path, SpanState file)
		{
			// Mapping into SpanState: bucketId to Name, contentType to Value, uploadTimestamp to
			// StartIndex, fileId to Kind, action to Text, contentMd5 to Tag,
			// src_last_modified_millis to EndIndex, fileName to Label, contentSha1 to Extra and
			// contentLength to MarkIndex.
			if (HasJoinedName(path, "/bucketId"))
			{
				file.SetName(GetText());
			}
			if (HasJoinedName(path, "/contentType") && !IsNull())
			{
				file.SetValue(GetText());
			}
			if (HasJoinedName(path, "/uploadTimestamp"))
			{
				file.SetStartIndex(ParseLong());
			}
			if (HasJoinedName(path, "/fileId") && !IsNull())
			{
				file.SetKind(GetText());
			}
			if (HasJoinedName(path, "/action"))
			{
				file.SetText(GetText());
			}
			if (HasJoinedName(path, "/contentMd5") && !IsNull())
			{
				file.SetTag(GetText());
			}
			if (HasJoinedName(path, "/fileInfo/src_last_modified_millis") && !IsNull())
			{
				file.SetEndIndex(ParseLong());
			}
			if (HasJoinedName(path, "/fileName"))
			{
				file.SetLabel(GetText());
			}
			// The SHA1 is stored only when its check against "none" is nonzero; otherwise Extra is
			// left as it was.
			if (HasJoinedName(path, "/contentSha1") && !IsNull() && ((EmptyBytes)this).e("none", GetText()) != 0)
			{
				file.SetExtra(GetText());
			}
			if (HasJoinedName(path, "/contentLength"))
			{
				file.SetMarkIndex(ParseLong());
			}
		}

		private void ReadInfoEntries(string path, string ownerId, string fileId, NodeList entries)
		{
			// Reporting depends on ownerId passing the V check; entries may be null when values
			// should only be reported.
			bool report = V(ownerId) > 0;
			SetPathValue(path);
			int count = GetChildCount();
			for (int i = 1; i <= count; i++)
			{
				AppendIndex(path, i);
				if (entries != null)
				{
					DualBuffer entry = new DualBuffer();
					entry.SetFirst(GetElementName());
					entry.SetSecond(GetText());
					entries.Add(entry);
				}
				if (report)
				{
					WriteIndex(ownerId, fileId, GetElementName(), GetText());
				}
			}
		}

		private void ReadParts(bool report, NodeList parts)
		{
			SetPathValue("/json/parts");
			TextBuilder path = new TextBuilder();
			int count = GetChildCount();
			for (int i = 1; i <= count; i++)
			{
				AppendIndex("/json/parts", i);
				path.B(GetPathValue());
				CursorState part = new CursorState();
				// Mapping into CursorState: uploadTimestamp to Anchor, contentMd5 to Name,
				// partNumber to Depth, contentSha1 to Value and contentLength to Total.
				// FinishLargeFile reads Value as the part SHA1.
				if (HasJoinedName(path.w(), "/uploadTimestamp"))
				{
					part.SetAnchor(ParseLong());
				}
				if (HasJoinedName(path.w(), "/contentMd5") && !IsNull())
				{
					part.SetName(GetText());
				}
				if (HasJoinedName(path.w(), "/partNumber"))
				{
					part.SetDepth(ParseInt());
				}
				if (HasJoinedName(path.w(), "/contentSha1"))
				{
					part.SetValue(GetText());
				}
				if (HasJoinedName(path.w(), "/contentLength"))
				{
					part.SetTotal(ParseLong());
				}
				parts.Add(part);
				if (report)
				{
					WriteOffset(part.GetDepth(), part.GetName(), part.GetTotal(), part.GetAnchor(), part.GetValue());
				}
			}
		}

		private void RequestUploadUrl(string id, bool forPart, TextBuilder uploadUrl, TextBuilder uploadToken)
		{
			// uploadUrl first holds the API endpoint and is then overwritten with the upload URL
			// returned in the reply.
			BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", uploadUrl);
			DG(forPart ? "fileId" : "bucketId", id);
			S(uploadUrl.w(), 1, "");
			SetPathValue("/json/uploadUrl");
			uploadUrl.B(GetText());
			SetPathValue("/json/authorizationToken");
			uploadToken.B(GetText());
		}

		private string UploadLargeFile(string bucketId, string fileName, long size)
		{
			TextBuilder tempFile = new TextBuilder();
			bool tempCreated = false;
			try
			{
				eer = true;
				RJ();
				// A held largeFileId means a resumed upload, so no new large file is started and
				// partNumber keeps its restored value.
				bool resuming = largeFileId.H() > 0;
				if (!resuming)
				{
					largeFileId.B(StartLargeFile(bucketId, fileName));
					partNumber = 1;
				}
				// A is advanced by SendPart for each part sent, so this block runs only while
				// bytes remain to be sent.
				if (base.A < size)
				{
					if (size > 0 || eep != null)
					{
						if (hT())
						{
							Rx(tempFile);
							JZ(tempFile.w(), true, fileData, eep);
							tempCreated = true;
							size = Re(tempFile.w());
						}
					}
					// A new part URL is requested only when no URL and token were kept or
					// restored.
					if (partUploadUrl.H() == 0 || partUploadToken.H() == 0)
					{
						RequestUploadUrl(largeFileId.w(), true, partUploadUrl, partUploadToken);
					}
					G(size, fileData, tempFile.w());
				}
				FinishLargeFile(largeFileId.w());
				// The id is copied before the state is cleared, because the clearing below empties
				// largeFileId.
				eet.B(largeFileId.w());
				// Resetting the counters and the part URL makes the next large upload start fresh
				// instead of resuming.
				base.A = 0L;
				partNumber = 0;
				partUploadUrl.a();
				partUploadToken.a();
				largeFileId.a();
				return eet.w();
			}
			finally
			{
				eer = false;
				if (tempCreated)
				{
					RM(tempFile.w());
				}
				ClearUploadState();
			}
		}

		private void UploadContent(string url, string token, bool allowTempFile)
		{
			hc();
			TextBuilder tempFile = new TextBuilder();
			bool tempCreated = false;
			long size = Rg(fileData);
			// Content is staged through a temporary file only when allowed, when there is content
			// or eep is set, and when hT allows it.
			if (allowTempFile && (size > 0 || eep != null) && hT())
			{
				Rx(tempFile);
				JZ(tempFile.w(), true, fileData, eep);
				tempCreated = true;
				size = Re(tempFile.w());
			}
			try
			{
				RF(size);
				// The SHA1 header is computed from the temporary file path (empty when none was
				// created) and fileData.
				ComputeSha1(tempFile.w(), null, eet);
				y("X-Bz-Content-Sha1", eet.w());
				base.EK(token);
				if (RJ(tempFile.w()))
				{
					SendBody(url, 2, fileData.w(), fileData.D(), true);
				}
				else
				{
					S(url, 2, "");
				}
			}
			finally
			{
				RO();
				// The temporary file created above is handed to RM in finally, whether or not the
				// request succeeded.
				if (tempCreated)
				{
					RM(tempFile.w());
				}
			}
		}

		protected internal override void TransferPart(FileContent part, long offset)
		{
			TextBuilder sha1 = new TextBuilder();
			try
			{
				try
				{
					ComputeSha1("", part, sha1);
					SendPart(part, sha1.w());
				}
				catch (EdiException ex)
				{
					// 702 comes from a failed upload token or from service_unavailable or busy.
					// The part is retried once with a freshly requested part URL and the same
					// SHA1, and a second failure propagates.
					if (ex.G() == 702)
					{
						// Set before ClearUploadState so the base state is kept and only the
						// header and query lists are emptied before the resend.
						retryingPart = true;
						ClearUploadState();
						RequestUploadUrl(largeFileId.w(), true, partUploadUrl, partUploadToken);
						SendPart(part, sha1.w());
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
				ClearUploadState();
			}
		}

		private void SendPart(FileContent part, string sha1)
		{
			// requestKind 3 makes an auth failure clear the part URL and token, so the retry in
			// TransferPart fetches new ones.
			requestKind = 3;
			base.EK(partUploadToken.w());
			u("X-Bz-Part-Number", partNumber);
			y("X-Bz-Content-Sha1", sha1);
			SendBody(partUploadUrl.w(), 2, part.w(), part.D(), true);
			// A and partNumber advance only after SendBody returns, so a failed part is resent
			// under the same number.
			base.A += part.D();
			partNumber++;
		}

		private void BuildRequestUrl(string url, TextBuilder result)
		{
			result.B(url);
			result.u();
			for (int i = 0; i < queryParameters.Count; i++)
			{
				QueryParameter parameter = (QueryParameter)queryParameters[i];
				DG(parameter.t(), parameter.F());
			}
			// A query already present on the URL is split into "&"-separated pairs and passed on,
			// and the text from "?" on is dropped from result.
			int queryStart = result.GM('?');
			if (queryStart > -1)
			{
				StringList pairs = new StringList();
				B(result.GB(queryStart + 1), "&", pairs);
				result.a(0, queryStart);
				TextBuilder name = new TextBuilder();
				TextBuilder value = new TextBuilder();
				for (int i = 0; i < pairs.w(); i++)
				{
					name.B(pairs.X(i));
					int separator = name.GM('=');
					// A pair with no "=" or with "=" as its last character goes through with an
					// empty value; a pair starting with "=" is skipped. For example, "a=1&b&=x"
					// gives a with value 1, b with an empty value, and drops "=x".
					if (separator < 0 || separator >= name.H() - 1)
					{
						value.a();
					}
					else
					{
						if (separator <= 0)
						{
							continue;
						}
						value.B(name.GB(separator + 1));
						name.a(0, separator);
					}
					DG(name.w(), value.w());
				}
			}
			// The query is rebuilt from base.O, with "?" before the first entry and "&" between
			// the rest.
			for (int i = 0; i < base.O.Count; i++)
			{
				QueryParameter parameter = (QueryParameter)base.O[i];
				result.w((i > 0) ? '&' : '?');
				result.Go(parameter.t());
				result.w('=');
				result.Go(parameter.F());
			}
		}

		protected internal void ParseResponseHeaders()
		{
			TextBuilder line = new TextBuilder();
			HeaderReader lines = new HeaderReader();
			HeaderEntry2 header = null;
			// Splits headerText at CRLF. A line with a colon starts a new entry named by the text
			// before the colon and valued by the text after it; a line without a colon is appended
			// to the previous entry after a space; lines before the first entry are ignored.
			lines.e(headerText.w(), "\r\n");
			lines.k(true);
			while (lines.G())
			{
				line.B(lines.N());
				int colon = line.GM(':');
				if (colon >= 0)
				{
					header = new HeaderEntry2();
					header.Q(line.w(), colon);
					line.Gi(colon + 1);
					line.G();
					header.D(line.w());
					eeq.Add(header);
				}
				else if (header != null)
				{
					line.G();
					header.e(" ");
					header.e(line.w());
				}
			}
		}

		private void WriteRequestHeaders()
		{
			TextBuilder headers = new TextBuilder();
			for (int i = 0; i < eeq.Count; i++)
			{
				QueryParameter header = (QueryParameter)eeq[i];
				// Each entry is written as "Name: value" followed by CRLF.
				headers.G(header.t());
				headers.G(": ");
				headers.G(header.F());
				headers.G("\r\n");
			}
			Ef(headers.w());
		}

		protected internal override void SendBody(string url, int method, byte[] body, int length, bool readResponse)
		{
			// A negative length means the whole body.
			if (length < 0)
			{
				length = body.Length;
			}
			TextBuilder requestUrl = new TextBuilder();
			try
			{
				// Only ordinary API calls use the account token here. Downloads and uploads set
				// their own token before sending.
				if (requestKind == 0)
				{
					EK(authorizationToken.w());
				}
				BuildRequestUrl(url, requestUrl);
				// headerText is parsed into eeq before WriteRequestHeaders reads it back, so
				// custom header text goes out with each request.
				ParseResponseHeaders();
				WriteRequestHeaders();
				eW(requestUrl.w());
				S(body, 0, length);
				w(method, readResponse);
			}
			finally
			{
				// Operations that send several requests set eer and call RJ once themselves, so RJ
				// runs here only for single requests.
				if (!eer)
				{
					RJ();
				}
				RY();
				// Runs after every request, success or failure, so requestKind and the credentials
				// handed to the base never carry over to the next call.
				ClearUploadState();
			}
		}

		protected internal override void ClearUploadState()
		{
			requestKind = 0;
			if (retryingPart)
			{
				eeq.Clear();
				queryParameters.Clear();
			}
			else
			{
				base.ClearUploadState();
			}
			EI("");
			EL("");
			EK("");
			Es("");
			Ef("");
			nZ("");
		}

		protected internal override void ThrowServerError(TextBuilder response)
		{
			TextBuilder message = new TextBuilder();
			ResetReader();
			int code;
			try
			{
				// The code and message are read from the JSON error body. If it cannot be parsed,
				// a fixed message is used, and the keyword checks below then match nothing.
				reader.m(response.w());
				reader.rr();
				reader.C("/json/code");
				message.G("Server Error [%s]", GetText());
				if (base.HasName("/json/message") && !IsNull())
				{
					message.k(": %s", GetText());
				}
			}
			catch (System.Exception)
			{
				message.B("Unable to parse the response error from the received data.");
			}
			// Auth errors throw 700 by default. On ordinary calls the account token is dropped so
			// the next call re-authorizes; downloads throw 701; uploads throw 702; part uploads
			// also drop the part URL and token so TransferPart can retry.
			if (message.Ga("bad_auth_token") || message.Ga("expired_auth_token"))
			{
				code = 700;
				switch (requestKind)
				{
				case 0:
					authorizationToken.a();
					break;
				case 1:
					code = 701;
					break;
				case 2:
					code = 702;
					break;
				case 3:
					partUploadToken.a();
					partUploadUrl.a();
					code = 702;
					break;
				}
				throw new EdiException(code, message.w());
			}
			// Busy and unavailable replies also throw 702, so a part upload retries them.
			if (message.Ga("service_unavailable") || message.Ga("busy"))
			{
				throw new EdiException(702, message.w());
			}
			if (message.Ga("unauthorized") || message.Ga("unsupported"))
			{
				throw new EdiException(603, message.w());
			}
			// Any other error throws 600.
			throw new EdiException(600, message.w());
		}

		public void WriteExt(string ac, string ae, string ag, string ai, string aj, long al)
		{
			// This and the Write methods below pass each call on to the owner's IStatWriterExt
			// when there is one, and otherwise drop it.
			if (statWriter != null)
			{
				statWriter.WriteExt(ac, ae, ag, ai, aj, al);
			}
		}

		public void WriteKeyed(string ac, string ae, string ag, long ai)
		{
			if (statWriter != null)
			{
				statWriter.WriteKeyed(ac, ae, ag, ai);
			}
		}

		public void WriteSpan(string ac, string ae, string ag, long ai, string aj, long al, long an, string aq, string ar)
		{
			if (statWriter != null)
			{
				statWriter.WriteSpan(ac, ae, ag, ai, aj, al, an, aq, ar);
			}
		}

		public override void ReportFlags(int ac, int ae, bool[] ag)
		{
			if (statWriter != null)
			{
				statWriter.ReportFlags(ac, ae, ag);
			}
		}

		public void WriteIndex(string ac, string ae, string ag, string ai)
		{
			if (statWriter != null)
			{
				statWriter.WriteIndex(ac, ae, ag, ai);
			}
		}

		public void WriteOffset(int ac, string ae, long ag, long ai, string aj)
		{
			if (statWriter != null)
			{
				statWriter.WriteOffset(ac, ae, ag, ai, aj);
			}
		}
	}
}
