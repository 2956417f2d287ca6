/*
 * Wraps a cloud object store's v2 HTTP API (the b2_* endpoints) around ApiClientBase, offering
 * settings, listings, and upload and download operations. Public operations first make sure an
 * account token exists, then build an endpoint URL from the apiUrl learned at authorization, add
 * request values and hand off to inherited request code. SendRequest assembles the final URL and
 * headers, and ResetUploadState clears per-request state after every call. JSON replies fill the
 * buckets, files and part lists, and each item is also forwarded to an optional IStorageObserver.
 * requestKind records which token a request used, so ParseErrorResponse can clear the right
 * credentials and choose an error code.
 */
using System;
namespace Compression
{
	/// <summary>
	/// Implements IStorageObserver itself so that every notification can be passed on to the owner
	/// when the owner also implements that interface.
	/// </summary>
	internal class StorageClient : ApiClientBase, IStorageObserver, IFileRequestHandler, IRequestSettings
	{
		/// <summary>
		/// Holds values read from the authorization reply: account id, allowed bucket and prefix,
		/// token, capabilities and part sizes. Account-scoped requests read from it later.
		/// </summary>
		private AccountInfo2 account = new AccountInfo2();

		/// <summary>
		/// When true, ListBuckets and ListFiles also walk each item's bucketInfo or fileInfo object
		/// and report its entries through NotifyFileHeader.
		/// </summary>
		private bool listWithMetadata;

		/// <summary>
		/// -1 means no limit is sent. In this class maxAppKeyResults and maxPartResults are only
		/// validated and reported through ApplyParameter, while maxResults becomes maxFileCount in
		/// listings.
		/// </summary>
		private int maxAppKeyResults;

		private int maxPartResults;

		private int maxResults;

		private HeaderCollection applicationKeys = new HeaderCollection();

		private HeaderCollection buckets = new HeaderCollection();

		private HeaderCollection files = new HeaderCollection();

		/// <summary>
		/// Name/value pairs sent as X-Bz-Info-* headers on simple uploads and as a fileInfo or
		/// bucketInfo object on copy, bucket creation and large-file start.
		/// </summary>
		private HeaderCollection fileMetadata = new HeaderCollection();

		private HeaderCollection parts = new HeaderCollection();

		/// <summary>
		/// Extra query parameters that BuildRequestUrl merges into every request URL.
		/// </summary>
		private HeaderCollection queryParams = new HeaderCollection();

		private TextBuffer apiUrl = new TextBuffer();

		private TextBuffer accountIdText = new TextBuffer();

		private TextBuffer applicationKey = new TextBuffer();

		private TextBuffer applicationKeyId = new TextBuffer();

		private TextBuffer clientModifiedTime = new TextBuffer();

		private TextBuffer contentType = new TextBuffer();

		private TextBuffer delimiter = new TextBuffer();

		private TextBuffer downloadAuthToken = new TextBuffer();

		private TextBuffer downloadUrl = new TextBuffer();

		private ByteBuffer2 uploadData = new ByteBuffer2();

		/// <summary>
		/// Listing cursor for file-name and unfinished-large-file listings. Version listings use
		/// nextFileKey instead.
		/// </summary>
		private TextBuffer startPosition = new TextBuffer();

		private TextBuffer ifRevision = new TextBuffer();

		private TextBuffer fileIdText = new TextBuffer();

		private TextBuffer namePrefix = new TextBuffer();

		/// <summary>
		/// Raw header text separated by CRLF. ParseHeaders re-reads it on every request.
		/// </summary>
		private TextBuffer otherHeaders = new TextBuffer();

		private bool sendMetadataOnCopy;

		/// <summary>
		/// -1 disables the switch to multi-part upload. Authorization may set it to twice the
		/// recommended part size.
		/// </summary>
		protected internal long SimpleUploadLimitValue;

		/// <summary>
		/// Version-listing cursor: the next file name, optionally followed by the separator and the
		/// next file id.
		/// </summary>
		private TextBuffer nextFileKey = new TextBuffer();

		private TextBuffer uploadAuthToken = new TextBuffer();

		/// <summary>
		/// largeFileId, partNumber, uploadUrl and uploadAuthToken together make up the resumable
		/// multi-part upload state exposed by ResumableUploadState.
		/// </summary>
		private TextBuffer largeFileId = new TextBuffer();

		/// <summary>
		/// Number of the next part to send. 0 means no multi-part upload is in progress.
		/// </summary>
		private int partNumber;

		private TextBuffer uploadUrl = new TextBuffer();

		/// <summary>
		/// 0 means an ordinary API call using authToken, -1 means authorizing, 1 means a download
		/// with DownloadAuthToken, 2 means a simple upload and 3 means a part upload.
		/// ResetUploadState puts it back to 0 after each request.
		/// </summary>
		private int requestKind;

		/// <summary>
		/// Set when a non-empty key or key id is replaced with a different value. This lets the
		/// next authorization overwrite a fragment size that was already set.
		/// </summary>
		private bool credentialsChanged;

		/// <summary>
		/// While true, ResetUploadState keeps the inherited upload state so a failed part can be
		/// sent again.
		/// </summary>
		private bool retryingPart;

		private IStorageObserver observer = null;

		/// <summary>
		/// Mode of the previous ListFiles call, or -1 before any listing. A cursor is only reused
		/// when the mode is unchanged.
		/// </summary>
		private int lastListMode;

		/// <summary>
		/// Account authorization token. While it is empty, EnsureAuthorized calls Authorize2.
		/// </summary>
		private TextBuffer authToken = new TextBuffer();

		public StorageClient(object owner, object context)
			: base(owner, context)
		{
			// Notifications go to the owner only if it implements IStorageObserver; otherwise
			// observer stays null and the Notify methods do nothing.
			bool notObserver = !(owner is IStorageObserver);
			if (!notObserver)
			{
				observer = (IStorageObserver)owner;
			}
			InitializeState();
		}

		/// <summary>
		/// Restores every setting to its default. esf and the result limits go back to -1 (unset),
		/// so the next authorization can fill in the fragment size and upload limit again.
		/// </summary>
		private void InitializeState()
		{
			credentialsChanged = false;
			requestKind = 0;
			esf = -1;
			lastListMode = -1;
			listWithMetadata = false;
			maxAppKeyResults = -1;
			maxPartResults = -1;
			maxResults = -1;
			partNumber = 0;
			esz = true;
			sendMetadataOnCopy = false;
			SimpleUploadLimitValue = -1L;
			retryingPart = false;
			account.c();
			apiUrl.D();
			accountIdText.D();
			applicationKeys.Clear();
			applicationKey.D();
			applicationKeyId.D();
			this.authToken.D();
			this.uploadAuthToken.D();
			largeFileId.D();
			this.uploadUrl.D();
			buckets.Clear();
			clientModifiedTime.D();
			contentType.D();
			delimiter.D();
			downloadAuthToken.D();
			downloadUrl.D();
			uploadData.a();
			startPosition.D();
			files.Clear();
			ifRevision.D();
			fileMetadata.Clear();
			fileIdText.D();
			parts.Clear();
			namePrefix.D();
			queryParams.Clear();
			otherHeaders.D();
			nextFileKey.D();
		}

		public void SetApplicationKey(string value)
		{
			// Flags a credential change only when a key was already stored and u(value) is false.
			// Setting the first key therefore leaves credentialsChanged false.
			bool unchanged = applicationKey.a() <= 0 || applicationKey.u(value);
			if (!unchanged)
			{
				credentialsChanged = true;
			}
			applicationKey.o(value);
		}

		public void SetApplicationKeyId(string value)
		{
			bool unchanged = applicationKeyId.a() <= 0 || applicationKeyId.u(value);
			if (!unchanged)
			{
				credentialsChanged = true;
			}
			applicationKeyId.o(value);
		}

		public HeaderCollection GetBucketList()
		{
			HeaderCollection result = buckets;
			return result;
		}

		public void SetDelimiter(string value)
		{
			delimiter.o(value);
		}

		public string GetStartPosition()
		{
			string result = startPosition.e();
			return result;
		}

		public void SetStartPosition(string value)
		{
			startPosition.o(value);
		}

		public HeaderCollection GetFileList()
		{
			HeaderCollection result = files;
			return result;
		}

		public override int GetFragmentSize()
		{
			int result = esf;
			return result;
		}

		public override void SetFragmentSize(int value)
		{
			// The lower bound 5242880 equals 5 × 1024 × 1024.
			bool valid = value >= 5242880 && !(value > 2147483647);
			if (!valid)
			{
				throw new PgpException(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
			}
			esf = value;
		}

		private int GetMaxAppKeyResults()
		{
			int result = maxAppKeyResults;
			return result;
		}

		private void SetMaxAppKeyResults(int value)
		{
			// Accepts -1 (no limit) or 1 to 10000. 0 and values below -1 are rejected.
			bool valid = (value == -1 || value >= 1) && !(value > 10000);
			if (!valid)
			{
				throw new PgpException(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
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
			// Parts allow a smaller ceiling of 1000.
			bool valid = (value == -1 || value >= 1) && !(value > 1000);
			if (!valid)
			{
				throw new PgpException(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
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
			bool valid = (value == -1 || value >= 1) && !(value > 10000);
			if (!valid)
			{
				throw new PgpException(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
			}
			maxResults = value;
		}

		public string GetNamePrefix()
		{
			string result = namePrefix.e();
			return result;
		}

		public void SetNamePrefix(string value)
		{
			namePrefix.o(value);
		}

		public string GetResumableUploadState()
		{
			string result;
			// The state is only exported while a large file id is held and at least one part
			// number has been assigned; otherwise the empty string is returned.
			bool hasState = partNumber > 0 && largeFileId.a() != 0;
			if (!hasState)
			{
				result = "";
			}
			else
			{
				// Format is largeFileId, separator, partNumber, for example id X at part 3 gives
				// X<#[|]#>3. The upload URL and token are appended only when both are non-empty,
				// which gives four fields.
				eta.gr(largeFileId);
				eta.w("<#[|]#>");
				eta.B(partNumber);
				// Reuses hasState to mean the part URL or token is missing.
				hasState = this.uploadUrl.a() <= 0 || !(this.uploadAuthToken.a() > 0);
				if (!hasState)
				{
					eta.w("<#[|]#>");
					eta.w(this.uploadUrl.e());
					eta.w("<#[|]#>");
					eta.w(this.uploadAuthToken.e());
				}
				result = eta.e();
			}
			return result;
		}

		public void SetResumableUploadState(string value)
		{
			// Accepts only the two-field or four-field form written by GetResumableUploadState,
			// and a part number above 0.
			CertificateInfo items = new CertificateInfo();
			z(value, "<#[|]#>", items);
			bool valid = items.a() == 2 || items.a() == 4;
			if (!valid)
			{
				throw new PgpException(202, "Invalid ResumableUploadState value.");
			}
			largeFileId.o(items.w(0));
			partNumber = items.D(1);
			valid = partNumber > 0;
			if (!valid)
			{
				throw new PgpException(202, "Invalid ResumableUploadState value.");
			}
			// In the four-field form the stored part upload URL and token are restored, so the
			// next upload skips asking for a new part URL.
			valid = !(items.a() == 4);
			if (!valid)
			{
				this.uploadUrl.o(items.w(2));
				this.uploadAuthToken.o(items.w(3));
			}
		}

		public long GetSimpleUploadLimit()
		{
			long result = SimpleUploadLimitValue;
			return result;
		}

		public void SetSimpleUploadLimit(long value)
		{
			// -1 disables the size check, and any value from 0 upward is a byte threshold.
			bool valid = value >= -1;
			if (!valid)
			{
				throw new PgpException(202, "Invalid SimpleUploadLimit value.");
			}
			SimpleUploadLimitValue = value;
		}

		public string GetNextFileKey()
		{
			string result = nextFileKey.e();
			return result;
		}

		public override void ResetAll()
		{
			base.ResetAll();
			InitializeState();
		}

		protected internal override string ApplyParameter(ConfigReader reader)
		{
			string result;
			// Each recognized setting has two branches: when reader.X() is true the current value
			// is returned as text, otherwise the value from reader is stored and the method
			// returns an empty string. APIURL and URL are aliases for the same field.
			bool skip = !reader.a("APIURL") && !reader.a("URL");
			if (!skip)
			{
				skip = !reader.X();
				if (!skip)
				{
					result = apiUrl.e();
					goto L0;
				}
				apiUrl.o(reader.m());
			}
			else
			{
				// APIVersion only answers in its read branch, always with v2. In the other branch
				// the name matches nothing below and reaches the base class.
				skip = !reader.a("APIVersion") || !reader.X();
				if (!skip)
				{
					result = "v2";
					goto L0;
				}
				skip = !reader.a("ClientModifiedTime");
				if (!skip)
				{
					skip = !reader.X();
					if (!skip)
					{
						result = clientModifiedTime.e();
						goto L0;
					}
					clientModifiedTime.o(reader.m());
				}
				else
				{
					skip = !reader.a("DownloadAuthToken");
					if (!skip)
					{
						skip = !reader.X();
						if (!skip)
						{
							result = downloadAuthToken.e();
							goto L0;
						}
						downloadAuthToken.o(reader.m());
					}
					else
					{
						skip = !reader.a("DownloadURL");
						if (!skip)
						{
							skip = !reader.X();
							if (!skip)
							{
								result = downloadUrl.e();
								goto L0;
							}
							downloadUrl.o(reader.m());
						}
						else
						{
							skip = !reader.a("FragmentSize");
							if (!skip)
							{
								skip = !reader.X();
								if (!skip)
								{
									result = string.Concat((object)this.GetFragmentSize());
									goto L0;
								}
								SetFragmentSize(reader.e());
							}
							else
							{
								skip = !reader.a("IfRevision");
								if (!skip)
								{
									skip = !reader.X();
									if (!skip)
									{
										result = ifRevision.e();
										goto L0;
									}
									ifRevision.o(reader.m());
								}
								else
								{
									skip = !reader.a("ListWithMetadata");
									if (!skip)
									{
										skip = !reader.X();
										if (!skip)
										{
											result = listWithMetadata ? "True" : "False";
											goto L0;
										}
										listWithMetadata = reader.a();
									}
									else
									{
										skip = !reader.a("MaxAppKeyResults");
										if (!skip)
										{
											skip = !reader.X();
											if (!skip)
											{
												result = string.Concat((object)this.GetMaxAppKeyResults());
												goto L0;
											}
											this.SetMaxAppKeyResults(reader.e());
										}
										else
										{
											skip = !reader.a("MaxPartResults");
											if (!skip)
											{
												skip = !reader.X();
												if (!skip)
												{
													result = string.Concat((object)this.GetMaxPartResults());
													goto L0;
												}
												SetMaxPartResults(reader.e());
											}
											else
											{
												skip = !reader.a("MaxResults");
												if (!skip)
												{
													skip = !reader.X();
													if (!skip)
													{
														result = string.Concat((object)GetMaxResults());
														goto L0;
													}
													this.SetMaxResults(reader.e());
												}
												else
												{
													skip = !reader.a("ResumableUploadState");
													if (!skip)
													{
														skip = !reader.X();
														if (!skip)
														{
															result = this.GetResumableUploadState();
															goto L0;
														}
														this.SetResumableUploadState(reader.m());
													}
													else
													{
														skip = !reader.a("SendMetadataOnCopy");
														if (!skip)
														{
															skip = !reader.X();
															if (!skip)
															{
																result = sendMetadataOnCopy ? "True" : "False";
																goto L0;
															}
															sendMetadataOnCopy = reader.a();
														}
														else
														{
															skip = !reader.a("SimpleUploadLimit");
															if (!skip)
															{
																skip = !reader.X();
																if (!skip)
																{
																	result = string.Concat((object)GetSimpleUploadLimit());
																	goto L0;
																}
																this.SetSimpleUploadLimit(reader.f());
															}
															else
															{
																// Names not handled here go to ApiClientBase.
																result = base.ApplyParameter(reader);
																goto L0;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Only the store branches reach this point, so writes return an empty string.
			result = "";
			L0:
			return result;
		}

		public void CancelLargeFile(string fileId)
		{
			// Like most operations, this authorizes on demand the first time, when authToken is
			// still empty.
			EnsureAuthorized();
			aq(fileId, "MultipartFileId must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			BuildApiUrl("b2_cancel_large_file", url);
			tW("fileId", fileId);
			N(url.e(), 1, "");
		}

		public void Authorize2()
		{
			// Key id and key must both be non-empty; the error text names the missing property.
			tn(applicationKeyId.e(), "The ApplicationKeyId property must be set before calling this method.");
			tn(applicationKey.e(), "The ApplicationKey property must be set before calling this method.");
			this.jL(0);
			base.tV(applicationKeyId.e());
			base.tI(applicationKey.e());
			// -1 matches no case in ParseErrorResponse, so an auth failure here clears no token
			// and surfaces as code 700.
			requestKind = -1;
			N("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
			// Fills apiUrl, downloadUrl, account and authToken, which all later endpoint URLs
			// depend on.
			this.ParseAuthorizeResponse();
		}

		public void FinishLargeFile(string fileId)
		{
			EnsureAuthorized();
			aq(fileId, "MultipartFileId must be specified when calling this method.", true);
			try
			{
				// esv stays true for the whole multi-request operation, so SendRequest skips its
				// per-request tl() call; tl() runs once here instead.
				esv = true;
				tl();
				HeaderCollection partList = new HeaderCollection();
				// eta is the part-number cursor for ListParts. It is cleared first so the first
				// page starts from the beginning, and the loop keeps fetching pages of up to 1000
				// parts until no nextPartNumber comes back.
				eta.D();
				TextBuffer url;
				PartInfo part;
				int index;
				bool more;
				do
				{
					this.ListParts(fileId, 1000, false, partList, eta);
					more = eta.a() > 0;
				}
				while (more);
				url = new TextBuffer();
				BuildApiUrl("b2_finish_large_file", url);
				// The request body lists fileId, then partSha1Array with each part's v() value in
				// the order the parts were listed.
				this.f();
				base.S.di();
				base.m("fileId", fileId);
				base.S.tm("partSha1Array");
				base.S.dN();
				part = null;
				index = 0;
				goto L1;
				L0:
				part = (PartInfo)partList[index];
				base.S.c(part.v(), 2);
				index++;
				L1:
				more = index < partList.Count;
				if (more)
				{
					goto L0;
				}
				base.S.ds();
				base.S.@do();
				N(url.e(), 2, base.S.e());
			}
			finally
			{
				esv = false;
				// Always runs, even on failure, so later requests do not inherit this operation's
				// headers or parameters.
				this.ResetUploadState();
			}
		}

		public string CopyFile(string sourceFileId, string destinationBucketId, string destinationFileName)
		{
			EnsureAuthorized();
			aq(sourceFileId, "SrcFileId must be specified when calling this method.", true);
			aq(destinationFileName, "DestFileName must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			BuildApiUrl("b2_copy_file", url);
			this.f();
			base.S.di();
			base.m("sourceFileId", sourceFileId);
			G("destinationBucketId", destinationBucketId, 2);
			base.m("fileName", destinationFileName);
			G("range", base.n.e(), 2);
			string result;
			// REPLACE is used only when SendMetadataOnCopy is on and at least one of content type,
			// client modified time or metadata is set; every other case keeps the source's
			// metadata with COPY.
			bool copyMetadata = !sendMetadataOnCopy || contentType.a() <= 0 && clientModifiedTime.a() <= 0 && !(fileMetadata.Count > 0);
			if (!copyMetadata)
			{
				base.m("metadataDirective", "REPLACE");
				// b2/x-auto is the content type sent whenever none was set.
				base.m("contentType", (contentType.a() > 0) ? contentType.e() : "b2/x-auto");
				WriteFileInfo("fileInfo", false);
			}
			else
			{
				base.m("metadataDirective", "COPY");
			}
			base.S.@do();
			N(url.e(), 2, base.S.e());
			a("/json/fileId");
			result = base.T();
			return result;
		}

		public string CreateBucket(string bucketName, string bucketType)
		{
			EnsureAuthorized();
			aq(bucketName, "BucketName must be specified when calling this method.", true);
			TextBuffer url;
			string result;
			// When P(bucketType) is 0 the bucket type defaults to allPrivate.
			bool hasType = !(((ByteDefaults)this).P(bucketType) == 0);
			if (!hasType)
			{
				bucketType = "allPrivate";
			}
			url = new TextBuffer();
			BuildApiUrl("b2_create_bucket", url);
			this.f();
			base.S.di();
			base.m("accountId", account.P());
			base.m("bucketName", bucketName);
			base.m("bucketType", bucketType);
			WriteFileInfo("bucketInfo", false);
			base.S.@do();
			N(url.e(), 2, base.S.e());
			a("/json/bucketId");
			result = base.T();
			return result;
		}

		public void DeleteBucket(string bucketId)
		{
			EnsureAuthorized();
			aq(bucketId, "BucketId must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			BuildApiUrl("b2_delete_bucket", url);
			// The account id comes from the last authorization, so this needs an authorized
			// account.
			tW("accountId", account.P());
			tW("bucketId", bucketId);
			N(url.e(), 1, "");
		}

		public void DeleteFileVersions(string bucketId, string fileName)
		{
			EnsureAuthorized();
			aq(bucketId, "BucketId must be specified when calling this method.", true);
			aq(fileName, "FileName must be specified when calling this method.", true);
			try
			{
				esv = true;
				tl();
				CertificateInfo fileIds = new CertificateInfo();
				TextBuffer url = new TextBuffer();
				// Gathers the id of every stored version of the exact file name first. Then one
				// delete request is sent per version.
				CollectFileVersionIds(bucketId, fileName, fileIds);
				BuildApiUrl("b2_delete_file_version", url);
				// Walks the collected ids from last to first. With no matching versions the loop
				// body never runs.
				int index = fileIds.a() - 1;
				goto L1;
				L0:
				tW("fileName", fileName);
				tW("fileId", fileIds.w(index));
				N(url.e(), 1, "");
				index--;
				L1:
				bool more = index >= 0;
				if (more)
				{
					goto L0;
				}
			}
			finally
			{
				esv = false;
				this.ResetUploadState();
			}
		}

		public void DeleteFileVersion(string fileId)
		{
			EnsureAuthorized();
			aq(fileId, "FileId must be specified when calling this method.", true);
			try
			{
				esv = true;
				tl();
				FileInfo2 info = new FileInfo2();
				TextBuffer url = new TextBuffer();
				// The delete call needs the file name as well as the id, so the name is looked up
				// first.
				this.GetFileInfo(fileId, info);
				BuildApiUrl("b2_delete_file_version", url);
				tW("fileName", info.T());
				tW("fileId", fileId);
				N(url.e(), 1, "");
			}
			finally
			{
				esv = false;
				this.ResetUploadState();
			}
		}

		public void DownloadFile(string bucketName, string fileName)
		{
			TextBuffer url;
			// Without an account token, the download can run on a preset DownloadURL plus
			// DownloadAuthToken. A token without a URL is rejected, and a URL without a token
			// needs stored keys so that Authorize2 can run.
			bool flag = !(this.authToken.a() == 0);
			if (!flag)
			{
				flag = downloadAuthToken.a() <= 0 || downloadUrl.a() != 0;
				if (!flag)
				{
					throw new PgpException(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
				}
				// A preset DownloadURL without a token triggers authorization, which also replaces
				// downloadUrl with the one the server returns.
				flag = downloadAuthToken.a() != 0 || !(downloadUrl.a() > 0);
				if (!flag)
				{
					flag = applicationKeyId.a() != 0 || applicationKey.a() != 0;
					if (!flag)
					{
						throw new PgpException(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
					}
					Authorize2();
				}
				// When neither download value was preset, the normal authorization supplies both.
				flag = downloadAuthToken.a() != 0 || downloadUrl.a() != 0;
				if (!flag)
				{
					Authorize2();
				}
			}
			else
			{
				// An account token exists, but the download URL still has to come from
				// authorization or from configuration.
				flag = !(downloadUrl.a() == 0);
				if (!flag)
				{
					throw new PgpException(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
				}
			}
			aq(bucketName, "BucketName must be specified when calling this method.", true);
			aq(fileName, "FileName must be specified when calling this method.", true);
			url = new TextBuffer();
			url.o(downloadUrl.e());
			url.w("/file/");
			url.gX(bucketName);
			url.i('/');
			url.gX(fileName);
			// requestKind 1 makes an expired DownloadAuthToken surface as error 701 without
			// clearing the account token.
			flag = downloadAuthToken.a() <= 0;
			if (!flag)
			{
				requestKind = 1;
			}
			Download(url.e(), (downloadAuthToken.a() > 0) ? downloadAuthToken.e() : this.authToken.e());
		}

		public void ListBuckets()
		{
			EnsureAuthorized();
			TextBuffer url = new TextBuffer();
			BuildApiUrl("b2_list_buckets", url);
			tW("accountId", account.P());
			// Listing is limited to the authorization's bucket when account.D() is non-empty.
			tt("bucketId", account.D());
			N(url.e(), 1, "");
			// Results replace the previous bucket list. Bucket metadata is only reported to the
			// observer, never stored, because storeMetadata is false.
			buckets.Clear();
			ParseBuckets(listWithMetadata, false);
		}

		public void ListFileNames(string bucketId)
		{
			EnsureAuthorized();
			aq(bucketId, "BucketId must be specified when calling this method.", true);
			// Mode 0 lists file names; ListFileVersions uses mode 2 for versions.
			this.ListFiles(0, bucketId);
		}

		public void ListFileVersions(string bucketId)
		{
			EnsureAuthorized();
			aq(bucketId, "BucketId must be specified when calling this method.", true);
			this.ListFiles(2, bucketId);
		}

		public string StartLargeFile(string bucketId, string fileName)
		{
			EnsureAuthorized();
			aq(bucketId, "BucketId must be specified when calling this method.", true);
			aq(fileName, "FileName must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			BuildApiUrl("b2_start_large_file", url);
			this.f();
			base.S.di();
			base.m("bucketId", bucketId);
			base.m("fileName", fileName);
			// b2/x-auto is the content type sent whenever none was set.
			base.m("contentType", (contentType.a() > 0) ? contentType.e() : "b2/x-auto");
			WriteFileInfo("fileInfo", false);
			base.S.@do();
			N(url.e(), 2, base.S.e());
			a("/json/fileId");
			string result = base.T();
			return result;
		}

		public string UploadFile(string bucketId, string fileName)
		{
			EnsureAuthorized();
			aq(bucketId, "BucketId must be specified when calling this method.", true);
			aq(fileName, "FileName must be specified when calling this method.", true);
			long size;
			TextBuffer url;
			TextBuffer token;
			TextBuffer encoded;
			NameValuePair2 entry;
			int index;
			string result;
			// When a limit is set, the data size is measured first. Anything larger goes through
			// the multi-part path; for example, with a limit of 200000000 a 300000000-byte source
			// is sent as a large file.
			bool flag = SimpleUploadLimitValue == -1;
			if (!flag)
			{
				tm();
				size = tv(uploadData);
				flag = (size <= SimpleUploadLimitValue);
				if (!flag)
				{
					result = UploadLargeFile(bucketId, fileName, size);
					goto L2;
				}
			}
			try
			{
				esv = true;
				tl();
				url = new TextBuffer();
				token = new TextBuffer();
				encoded = new TextBuffer();
				// Each simple upload asks for a fresh upload URL and token for the bucket.
				GetUploadUrl(bucketId, false, url, token);
				encoded.gX(fileName);
				base.r("X-Bz-File-Name", encoded.e());
				base.tK((contentType.a() > 0) ? contentType.e() : "b2/x-auto");
				// The client modified time travels as the src_last_modified_millis info header.
				Q("X-Bz-Info-src_last_modified_millis", clientModifiedTime.e());
				entry = null;
				index = 0;
				goto L1;
				// Each metadata entry becomes an X-Bz-Info-<name> header, with its value passed
				// through gX.
				L0:
				entry = (NameValuePair2)fileMetadata[index];
				eta.o("X-Bz-Info-");
				eta.w(entry.j());
				encoded.D();
				encoded.gX(entry.i());
				base.r(eta.e(), encoded.e());
				index++;
				L1:
				flag = index < fileMetadata.Count;
				if (flag)
				{
					goto L0;
				}
				// requestKind 2 makes an auth-token error surface as retryable code 702 instead of
				// clearing the account token.
				requestKind = 2;
				this.UploadSimple(url.e(), token.e(), true);
			}
			finally
			{
				esv = false;
				this.ResetUploadState();
			}
			// The new file's id is read from the upload response.
			a("/json/fileId");
			result = base.T();
			L2:
			return result;
		}

		private void WriteFileInfo(string name, bool force)
		{
			// The src_last_modified_millis entry is added only when j("fileInfo", name) is 0 and a
			// client modified time is set. Calls writing bucketInfo therefore carry only
			// fileMetadata.
			bool addModifiedTime = this.j("fileInfo", name) == 0 && clientModifiedTime.a() > 0;
			NameValuePair2 entry;
			int index;
			// Writes nothing when there is no metadata, no time to add and force is false.
			bool flag = force || fileMetadata.Count != 0 || addModifiedTime;
			if (!flag)
			{
			}
			else
			{
				base.S.tm(name);
				base.S.di();
				flag = !addModifiedTime;
				if (!flag)
				{
					base.m("src_last_modified_millis", clientModifiedTime.e());
				}
				entry = null;
				index = 0;
				goto L1;
				L0:
				entry = (NameValuePair2)fileMetadata[index];
				base.m(entry.j(), entry.i());
				index++;
				L1:
				flag = index < fileMetadata.Count;
				if (flag)
				{
					goto L0;
				}
				base.S.@do();
			}
		}

		private void EnsureAuthorized()
		{
			// authToken is empty until Authorize2 succeeds or ParseErrorResponse clears it after
			// an auth error.
			bool authorized = !(this.authToken.a() == 0);
			if (!authorized)
			{
				Authorize2();
			}
		}

		private void BuildApiUrl(string method, TextBuffer url)
		{
			// For example, an apiUrl of H and method b2_list_buckets give
			// H/b2api/v2/b2_list_buckets.
			url.o(apiUrl.e());
			url.w("/b2api/");
			url.w("v2");
			url.i('/');
			url.w(method);
		}

		private void Download(string url, string token)
		{
			// The Range header takes whatever tS leaves in eta.
			tS(eta);
			Q("Range", eta.e());
			try
			{
				tx(true);
				td(true);
				base.tF(token);
				v(url, 1, "", false);
			}
			finally
			{
				// tG runs even if the request throws.
				tG();
			}
			// Runs only after a successful request, passing uploadData and true to P.
			P(uploadData, true);
		}

		protected internal bool TryHideFile(string bucketName, string fileName)
		{
			// Uses the same downloadUrl/file/<bucket>/<name> form as DownloadFile.
			TextBuffer url = new TextBuffer();
			url.o(downloadUrl.e());
			url.w("/file/");
			url.gX(bucketName);
			url.i('/');
			url.gX(fileName);
			bool result;
			try
			{
				N(url.e(), 3, "");
				result = true;
			}
			catch (PgpException)
			{
				// Any PgpException becomes a false return; other exceptions still propagate.
				goto L0;
			}
			goto L1;
			L0:
			result = false;
			L1:
			return result;
		}

		private void ComputeSha1(string path, ByteBuffer2 data, TextBuffer hash)
		{
			// Passes the path or the in-memory data, plus uploadData, to W with algorithm sha1,
			// writing the digest into hash.
			W("sha1", path, data, uploadData, false, false, hash);
		}

		private void GetFileInfo(string fileId, FileInfo2 info)
		{
			TextBuffer url = new TextBuffer();
			BuildApiUrl("b2_get_file_info", url);
			tW("fileId", fileId);
			N(url.e(), 1, "");
			ParseFileInfo("/json", info);
		}

		private void ListFiles(int mode, string bucketId)
		{
			TextBuffer url = new TextBuffer();
			// A listing continues from the saved cursor only when the previous call used the same
			// mode and that cursor is non-empty. Switching mode restarts from the beginning.
			bool continuing = lastListMode == mode && (mode == 2 ? nextFileKey.a() > 0 : startPosition.a() > 0);
			CertificateInfo keyParts;
			// When namePrefix is empty and account.j() holds a value, that value becomes the
			// prefix, so listings stay inside the authorization's allowed prefix.
			bool flag = ((ByteDefaults)this).P(account.j()) <= 0 || namePrefix.a() != 0;
			if (!flag)
			{
				namePrefix.o(account.j());
			}
			tW("bucketId", bucketId);
			// The unfinished-large-files endpoint names this parameter namePrefix; the other two
			// use prefix.
			tt((mode == 1) ? "namePrefix" : "prefix", namePrefix.e());
			int kind = mode;
			switch (kind)
			{
			case 0:
				BuildApiUrl("b2_list_file_names", url);
				tt("delimiter", delimiter.e());
				h(maxResults != -1, "maxFileCount", maxResults);
				flag = !continuing;
				if (!flag)
				{
					tW("startFileName", startPosition.e());
				}
				break;
			case 1:
				BuildApiUrl("b2_list_unfinished_large_files", url);
				flag = !continuing;
				if (!flag)
				{
					tW("startFileId", startPosition.e());
				}
				break;
			case 2:
				BuildApiUrl("b2_list_file_versions", url);
				tt("delimiter", delimiter.e());
				h(maxResults != -1, "maxFileCount", maxResults);
				flag = !continuing;
				if (!flag)
				{
					keyParts = new CertificateInfo();
					// Splits nextFileKey back into startFileName and, when present, startFileId.
					// For example, a.txt<#[|]#>4_z gives a.txt and 4_z.
					z(nextFileKey.e(), "<#[|]#>", keyParts);
					tW("startFileName", keyParts.w(0));
					this.X(keyParts.a() == 2, "startFileId", keyParts.w(1));
				}
				break;
			}
			N(url.e(), 1, "");
			// Results are appended only when ery is true and this call continues the same listing;
			// otherwise the list starts over.
			flag = ery && lastListMode == mode && continuing;
			if (!flag)
			{
				files.Clear();
			}
			this.ParseFiles();
			kind = mode;
			switch (kind)
			{
			case 0:
				// A missing next cursor clears the position, so the following call starts from the
				// beginning.
				flag = v("/json/nextFileName", true, startPosition);
				if (!flag)
				{
					startPosition.D();
				}
				break;
			case 1:
				flag = v("/json/nextFileId", true, startPosition);
				if (!flag)
				{
					startPosition.D();
				}
				break;
			case 2:
				// nextFileKey becomes nextFileName, plus the separator and nextFileId when the
				// reply carries a non-null id.
				flag = !v("/json/nextFileName", true, nextFileKey);
				if (!flag)
				{
					flag = !P("/json/nextFileId") || HP();
					if (!flag)
					{
						nextFileKey.w("<#[|]#>");
						nextFileKey.w(base.T());
					}
				}
				else
				{
					nextFileKey.D();
				}
				break;
			}
			// Recorded last, so a listing that throws does not change the saved mode.
			lastListMode = mode;
		}

		private void CollectFileVersionIds(string bucketId, string fileName, CertificateInfo fileIds)
		{
			TextBuffer url = new TextBuffer();
			TextBuffer nextFileName = new TextBuffer();
			TextBuffer nextFileId = new TextBuffer();
			// Pages through all versions under the file name used as a prefix, up to 10000 per
			// request. It keeps only entries where j(fileName, name) is 0, so other files sharing
			// the prefix are skipped.
			BuildApiUrl("b2_list_file_versions", url);
			int count, index;
			bool flag;
			do
			{
				tW("bucketId", bucketId);
				// Request values are added again on every loop pass because each request consumes
				// them.
				i("maxFileCount", 10000);
				tW("prefix", fileName);
				tt("startFileName", nextFileName.e());
				tt("startFileId", nextFileId.e());
				N(url.e(), 1, "");
				a("/json/files");
				count = this.k();
				index = 1;
				goto L1;
				L0:
				h("/json/files", index, "/fileName");
				flag = this.j(fileName, base.T()) == 0;
				if (!flag)
				{
				}
				else
				{
					h("/json/files", index, "/fileId");
					fileIds.B(base.T());
				}
				index++;
				L1:
				flag = index <= count;
				if (flag)
				{
					goto L0;
				}
				flag = v("/json/nextFileName", true, nextFileName);
				if (!flag)
				{
					nextFileName.D();
				}
				flag = v("/json/nextFileId", true, nextFileId);
				if (!flag)
				{
					nextFileId.D();
				}
				// Continues while either cursor is non-empty; the first page sends both start
				// values empty.
				flag = nextFileName.a() > 0 || nextFileId.a() > 0;
			}
			while (flag);
		}

		private void ListParts(string fileId, int maxCount, bool notify, HeaderCollection partList, TextBuffer nextPartNumber)
		{
			TextBuffer url = new TextBuffer();
			BuildApiUrl("b2_list_parts", url);
			tW("fileId", fileId);
			// startPartNumber is sent only once a cursor exists, and maxPartCount only when
			// maxCount is not -1.
			h(nextPartNumber.a() > 0, "startPartNumber", nextPartNumber.o());
			h(maxCount != -1, "maxPartCount", maxCount);
			N(url.e(), 1, "");
			// With notify false, the list is cleared only for the first page (empty cursor), so
			// later pages accumulate into partList.
			bool flag = (!notify || ery) && nextPartNumber.a() != 0;
			if (!flag)
			{
				partList.Clear();
			}
			ParseParts(notify, partList);
			// An absent nextPartNumber empties the cursor, which ends FinishLargeFile's paging
			// loop.
			flag = v("/json/nextPartNumber", true, nextPartNumber);
			if (!flag)
			{
				nextPartNumber.D();
			}
		}

		private void ParseAuthorizeResponse()
		{
			CertificateInfo capabilities;
			long partSize;
			// Both URLs are required; without them no later request could be built, so error 600
			// is raised.
			bool flag = base.l("/json/apiUrl", apiUrl) && base.l("/json/downloadUrl", downloadUrl);
			if (!flag)
			{
				throw new PgpException(600, "The server's response did not include the required information.");
			}
			flag = !P("/json/accountId");
			if (!flag)
			{
				account.l(base.T());
			}
			// Optional allowed fields are stored only when present and non-null.
			flag = !P("/json/allowed/bucketId") || HP();
			if (!flag)
			{
				account.w(base.T());
			}
			flag = !P("/json/allowed/bucketName") || HP();
			if (!flag)
			{
				account.G(base.T());
			}
			flag = !P("/json/allowed/namePrefix") || HP();
			if (!flag)
			{
				account.P(base.T());
			}
			flag = !P("/json/authorizationToken");
			if (!flag)
			{
				account.h(base.T());
				this.authToken.o(base.T());
			}
			// The capability list is joined with commas into a single string on account.
			flag = !P("/json/allowed/capabilities");
			if (!flag)
			{
				capabilities = new CertificateInfo();
				c(capabilities);
				j(capabilities, ",", eta);
				account.f(eta.e());
			}
			flag = !P("/json/absoluteMinimumPartSize");
			if (!flag)
			{
				account.T(HX());
			}
			flag = !P("/json/recommendedPartSize");
			if (!flag)
			{
				partSize = HX();
				account.j(partSize);
				// The recommended size sets fragment size and upload limit only when fragment size
				// is still -1 or the credentials changed. Example: 100000000 gives esf 100000000
				// and SimpleUploadLimitValue 200000000; sizes above int range clamp esf to
				// 2147483647.
				flag = esf != -1 && !credentialsChanged;
				if (!flag)
				{
					esf = ((partSize > 2147483647) ? 2147483647 : ((int)partSize));
					SimpleUploadLimitValue = 2 * partSize;
					credentialsChanged = false;
				}
			}
		}

		private void ParseBuckets(bool withMetadata, bool storeMetadata)
		{
			// Array items are addressed with 1-based indices, so the loop runs from 1 to count
			// inclusive.
			a("/json/buckets");
			TextBuffer item = new TextBuffer();
			int count = this.k();
			int index = 1;
			goto L1;
			L0:
			base.P("/json/buckets", index);
			item.o(base.j());
			BucketInfo bucket = new BucketInfo();
			bool flag = !base.B(item.e(), "/bucketId");
			if (!flag)
			{
				bucket.f(base.T());
			}
			flag = !base.B(item.e(), "/bucketType");
			if (!flag)
			{
				bucket.Q(base.T());
			}
			flag = !base.B(item.e(), "/bucketName");
			if (!flag)
			{
				bucket.B(base.T());
			}
			flag = !base.B(item.e(), "/revision");
			if (!flag)
			{
				bucket.h(HX());
			}
			buckets.Add((object)bucket);
			NotifyBucket(bucket.h(), bucket.X(), bucket.i(), bucket.o());
			// Metadata is walked only when requested and the bucketInfo object has at least one
			// entry.
			flag = !withMetadata || !base.B(item.e(), "/bucketInfo") || !(this.k() > 0);
			if (!flag)
			{
				item.o(base.j());
				// With storeMetadata true the entries are copied into fileMetadata; otherwise
				// target is null and they only reach the observer.
				ParseMetadata(item.e(), bucket.h(), "", storeMetadata ? fileMetadata : null);
			}
			index++;
			L1:
			flag = index <= count;
			if (flag)
			{
				goto L0;
			}
		}

		private void ParseFiles()
		{
			// Every listed file is stored in files and reported through NotifyFile before its
			// metadata is walked.
			a("/json/files");
			TextBuffer item = new TextBuffer();
			int count = this.k();
			int index = 1;
			goto L1;
			L0:
			base.P("/json/files", index);
			item.o(base.j());
			FileInfo2 file = new FileInfo2();
			ParseFileInfo(item.e(), file);
			files.Add((object)file);
			NotifyFile(file.u(), file.T(), file.P(), file.m(), file.k(), file.i(), file.w(), file.j(), file.f());
			// Per-file metadata is only reported, never stored, because target is null.
			bool flag = !listWithMetadata || !base.B(item.e(), "/fileInfo") || !(this.k() > 0);
			if (!flag)
			{
				item.o(base.j());
				ParseMetadata(item.e(), file.P(), file.u(), null);
			}
			index++;
			L1:
			flag = index <= count;
			if (flag)
			{
				goto L0;
			}
		}

		private void ParseFileInfo(string path, FileInfo2 info)
		{
			// Each field is copied only when present. Several are also skipped when the value is
			// JSON null.
			bool flag = !base.B(path, "/bucketId");
			if (!flag)
			{
				info.i(base.T());
			}
			flag = !base.B(path, "/contentType") || HP();
			if (!flag)
			{
				info.f(base.T());
			}
			flag = !base.B(path, "/uploadTimestamp");
			if (!flag)
			{
				info.y(HX());
			}
			flag = !base.B(path, "/fileId") || HP();
			if (!flag)
			{
				info.T(base.T());
			}
			flag = !base.B(path, "/action");
			if (!flag)
			{
				info.a(base.T());
			}
			flag = !base.B(path, "/contentMd5") || HP();
			if (!flag)
			{
				info.Q(base.T());
			}
			flag = !base.B(path, "/fileInfo/src_last_modified_millis") || HP();
			if (!flag)
			{
				info.r(HX());
			}
			flag = !base.B(path, "/fileName");
			if (!flag)
			{
				info.m(base.T());
			}
			// A contentSha1 of the literal none is not stored.
			flag = !base.B(path, "/contentSha1") || HP() || o("none", base.T()) == 0;
			if (!flag)
			{
				info.G(base.T());
			}
			flag = !base.B(path, "/contentLength");
			if (!flag)
			{
				info.B(HX());
			}
		}

		private void ParseMetadata(string path, string bucketId, string fileName, HeaderCollection target)
		{
			// The observer is called only when P(bucketId) is positive. Values go into target only
			// when one is given.
			bool notify = ((ByteDefaults)this).P(bucketId) > 0;
			a(path);
			int count = this.k();
			int index = 1;
			goto L1;
			L0:
			base.P(path, index);
			NameValuePair2 entry;
			bool flag = target == null;
			if (!flag)
			{
				entry = new NameValuePair2();
				entry.j(base.i());
				entry.o(base.T());
				target.Add((object)entry);
			}
			flag = !notify;
			if (!flag)
			{
				NotifyFileHeader(bucketId, fileName, base.i(), base.T());
			}
			index++;
			L1:
			flag = index <= count;
			if (flag)
			{
				goto L0;
			}
		}

		private void ParseParts(bool notify, HeaderCollection partList)
		{
			// Every part is added to partList. The observer sees it only when notify is true,
			// which FinishLargeFile never sets.
			a("/json/parts");
			TextBuffer item = new TextBuffer();
			int count = this.k();
			int index = 1;
			goto L1;
			L0:
			base.P("/json/parts", index);
			item.o(base.j());
			PartInfo part = new PartInfo();
			bool flag = !base.B(item.e(), "/uploadTimestamp");
			if (!flag)
			{
				part.m(HX());
			}
			flag = !base.B(item.e(), "/contentMd5") || HP();
			if (!flag)
			{
				part.e(base.T());
			}
			flag = !base.B(item.e(), "/partNumber");
			if (!flag)
			{
				part.G(base.c());
			}
			flag = !base.B(item.e(), "/contentSha1");
			if (!flag)
			{
				part.h(base.T());
			}
			flag = !base.B(item.e(), "/contentLength");
			if (!flag)
			{
				part.m(HX());
			}
			partList.Add((object)part);
			flag = !notify;
			if (!flag)
			{
				NotifyPart(part.h(), part.G(), part.P(), part.e(), part.v());
			}
			index++;
			L1:
			flag = index <= count;
			if (flag)
			{
				goto L0;
			}
		}

		private void GetUploadUrl(string id, bool forPart, TextBuffer url, TextBuffer token)
		{
			// The part endpoint takes the large file's id, while the simple endpoint takes the
			// bucket id. The url buffer is first used for the request URL, then overwritten with
			// the returned upload URL.
			BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", url);
			tW(forPart ? "fileId" : "bucketId", id);
			N(url.e(), 1, "");
			a("/json/uploadUrl");
			url.o(base.T());
			a("/json/authorizationToken");
			token.o(base.T());
		}

		private string UploadLargeFile(string bucketId, string fileName, long size)
		{
			TextBuffer tempPath = new TextBuffer();
			bool tempCreated = false;
			bool resuming;
			string result;
			bool flag;
			try
			{
				esv = true;
				tl();
				// A non-empty largeFileId, for example from SetResumableUploadState, resumes that
				// upload. Otherwise a new large file is started and numbering begins at part 1.
				resuming = largeFileId.a() > 0;
				flag = resuming;
				if (!flag)
				{
					largeFileId.o(StartLargeFile(bucketId, fileName));
					partNumber = 1;
				}
				// When esm already covers size, all bytes have been sent and only the finish step
				// remains.
				flag = esm >= size;
				if (!flag)
				{
					// The same spooling test as UploadSimple: the data is copied to a temporary
					// path and size is taken from that copy.
					flag = size <= 0 && ess == null || !Q();
					if (!flag)
					{
						tG(tempPath);
						X(tempPath.e(), true, uploadData, ess);
						tempCreated = true;
						size = th(tempPath.e());
					}
					// A part URL and token restored from the resumable state are reused; otherwise
					// a new pair is fetched.
					flag = this.uploadUrl.a() != 0 && this.uploadAuthToken.a() != 0;
					if (!flag)
					{
						GetUploadUrl(largeFileId.e(), true, this.uploadUrl, this.uploadAuthToken);
					}
					y(size, uploadData, tempPath.e());
				}
				// After the finish, all resumable state is cleared, so GetResumableUploadState
				// returns an empty string again.
				FinishLargeFile(largeFileId.e());
				// The id is copied to eta before largeFileId is cleared, because it is the return
				// value.
				eta.o(largeFileId.e());
				esm = 0L;
				partNumber = 0;
				this.uploadUrl.D();
				this.uploadAuthToken.D();
				largeFileId.D();
				result = eta.e();
			}
			finally
			{
				esv = false;
				flag = !tempCreated;
				if (!flag)
				{
					te(tempPath.e());
				}
				this.ResetUploadState();
			}
			return result;
		}

		private void UploadSimple(string url, string token, bool spool)
		{
			tm();
			TextBuffer tempPath = new TextBuffer();
			bool tempCreated = false;
			long length = tv(uploadData);
			bool sendBuffer;
			// Spooling to a temporary path happens only when spool is true, Q() holds, and there
			// is data or ess is set.
			bool flag = !spool || length <= 0 && ess == null || !Q();
			if (!flag)
			{
				tG(tempPath);
				X(tempPath.e(), true, uploadData, ess);
				tempCreated = true;
				length = th(tempPath.e());
			}
			try
			{
				tB(length);
				// The SHA-1 header is always computed, from the temporary path when one was
				// created.
				ComputeSha1(tempPath.e(), null, eta);
				base.r("X-Bz-Content-Sha1", eta.e());
				base.tF(token);
				// tP on the path decides whether the body goes from uploadData's buffer or through
				// N.
				sendBuffer = tP(tempPath.e());
				flag = !sendBuffer;
				if (!flag)
				{
					SendRequest(url, 2, uploadData.v(), uploadData.f(), true);
				}
				else
				{
					N(url, 2, "");
				}
			}
			finally
			{
				// The cleanup runs even when sending fails, and the temporary path is passed to te
				// only if this method created it.
				tv();
				flag = !tempCreated;
				if (!flag)
				{
					te(tempPath.e());
				}
			}
		}

		protected internal override void UploadPart(ByteBuffer2 data, long offset)
		{
			TextBuffer sha1 = new TextBuffer();
			try
			{
				try
				{
					// The hash is computed once and reused by the retry.
					ComputeSha1("", data, sha1);
					SendPart(data, sha1.e());
				}
				catch (PgpException ex)
				{
					// Only code 702 (expired upload token, busy or unavailable service) is
					// retried, and only once. ParseErrorResponse has already cleared the part URL
					// and token for part uploads, so a fresh pair is fetched.
					bool notRetryable = !(ex.y() == 702);
					if (!notRetryable)
					{
						retryingPart = true;
						this.ResetUploadState();
						GetUploadUrl(largeFileId.e(), true, this.uploadUrl, this.uploadAuthToken);
						SendPart(data, sha1.e());
					}
					else
					{
						throw;
					}
				}
			}
			finally
			{
				// Clears the retry flag before the final reset, so that reset also clears the
				// inherited upload state.
				retryingPart = false;
				this.ResetUploadState();
			}
		}

		private void SendPart(ByteBuffer2 data, string sha1)
		{
			// requestKind 3 tells ParseErrorResponse to discard the part URL and token on an auth
			// error.
			requestKind = 3;
			base.tF(this.uploadAuthToken.e());
			c("X-Bz-Part-Number", partNumber);
			base.r("X-Bz-Content-Sha1", sha1);
			SendRequest(this.uploadUrl.e(), 2, data.v(), data.f(), true);
			// esm and partNumber advance only after SendRequest returns. A failed part therefore
			// keeps its number and is not counted as sent. Example: part 3 of 5242880 bytes
			// succeeds, esm grows by 5242880 and the next part is 4.
			esm += data.f();
			partNumber++;
		}

		private void BuildRequestUrl(string baseUrl, TextBuffer url)
		{
			// Every queryParams entry is passed to tW before the query already on baseUrl is
			// examined.
			url.o(baseUrl);
			url.h();
			int index = 0;
			goto L1;
			L0:
			NameValuePair param = (NameValuePair)queryParams[index];
			tW(param.a(), param.c());
			index++;
			L1:
			int queryStart;
			CertificateInfo pairs;
			TextBuffer name;
			TextBuffer value;
			int separator;
			bool flag = index < queryParams.Count;
			if (flag)
			{
				goto L0;
			}
			// A query already in the URL is cut off and its pairs passed on one by one, so the
			// whole query is rebuilt from esu in a single place.
			queryStart = url.gT('?');
			flag = queryStart <= -1;
			if (!flag)
			{
				pairs = new CertificateInfo();
				z(url.gs(queryStart + 1), "&", pairs);
				url.r(0, queryStart);
				name = new TextBuffer();
				value = new TextBuffer();
				index = 0;
				goto L4;
				L2:
				name.o(pairs.w(index));
				separator = name.gT('=');
				// A pair such as x=1 splits into name x and value 1. A pair with no = or with = as
				// its last character keeps the whole text as the name with an empty value.
				flag = separator >= 0 && separator < name.a() - 1;
				if (!flag)
				{
					value.D();
				}
				else
				{
					// Pairs starting with = have no name and are dropped.
					flag = separator > 0;
					if (!flag)
					{
						goto L3;
					}
					value.o(name.gs(separator + 1));
					name.r(0, separator);
				}
				tW(name.e(), value.e());
				L3:
				index++;
				L4:
				flag = index < pairs.a();
				if (flag)
				{
					goto L2;
				}
			}
			// Rebuilds the query: ? before the first pair and & before the others, with names and
			// values passed through gX.
			index = 0;
			goto L6;
			L5:
			param = (NameValuePair)esu[index];
			url.i((index > 0) ? '&' : '?');
			url.gX(param.a());
			url.i('=');
			url.gX(param.c());
			index++;
			L6:
			flag = index < esu.Count;
			if (flag)
			{
				goto L5;
			}
		}

		protected internal void ParseHeaders()
		{
			// Splits otherHeaders on CRLF. Each line with a colon starts a new header, using the
			// text before the colon as the name and the rest as the value.
			TextBuffer line = new TextBuffer();
			LineReader reader = new LineReader();
			HeaderBuilder header = null;
			reader.y(otherHeaders.e(), "\r\n");
			reader.j(true);
			goto L1;
			L0:
			line.o(reader.s());
			int colon = line.gT(':');
			bool flag = colon < 0;
			if (!flag)
			{
				header = new HeaderBuilder();
				header.j(line.e(), colon);
				line.gf(colon + 1);
				line.v();
				header.e(line.e());
				est.Add((object)header);
			}
			else
			{
				// A line without a colon continues the previous header, joined with a space; for
				// example A: 1 followed by 2 gives A with value 1 2. Such lines before any header
				// are dropped.
				flag = header == null;
				if (!flag)
				{
					line.v();
					header.v(" ");
					header.v(line.e());
				}
			}
			L1:
			flag = reader.B();
			if (flag)
			{
				goto L0;
			}
		}

		private void BuildHeaders()
		{
			// Joins every est entry as name: value plus CRLF and passes the text to tC.
			TextBuffer text = new TextBuffer();
			NameValuePair header = null;
			int index = 0;
			goto L1;
			L0:
			header = (NameValuePair)est[index];
			text.w(header.a());
			text.w(": ");
			text.w(header.c());
			text.w("\r\n");
			index++;
			L1:
			bool flag = index < est.Count;
			if (flag)
			{
				goto L0;
			}
			base.tC(text.e());
		}

		protected internal override void SendRequest(string url, int method, byte[] body, int length, bool readResponse)
		{
			TextBuffer fullUrl;
			// A negative length means the whole body array.
			bool flag = length >= 0;
			if (!flag)
			{
				length = body.Length;
			}
			fullUrl = new TextBuffer();
			try
			{
				// Only requestKind 0 uses the account token here; the other kinds set their own
				// token before calling.
				flag = !(requestKind == 0);
				if (!flag)
				{
					tF(this.authToken.e());
				}
				BuildRequestUrl(url, fullUrl);
				ParseHeaders();
				BuildHeaders();
				jV(fullUrl.e());
				N(body, 0, length);
				B(method, readResponse);
			}
			finally
			{
				// Multi-request operations set esv and call tl() themselves, so it is skipped here
				// while they run.
				flag = esv;
				if (!flag)
				{
					tl();
				}
				tP();
				this.ResetUploadState();
			}
		}

		protected internal override void ResetUploadState()
		{
			// Runs after every request, so a token or kind set for one call never leaks into the
			// next.
			requestKind = 0;
			// During a part retry only est and queryParams are cleared; the inherited upload state
			// is kept for the resend.
			bool notRetrying = !retryingPart;
			if (!notRetrying)
			{
				est.Clear();
				queryParams.Clear();
			}
			else
			{
				base.ResetUploadState();
			}
			base.tV("");
			base.tI("");
			base.tF("");
			base.tK("");
			base.tC("");
			base.HH("");
		}

		protected internal override void ParseErrorResponse(TextBuffer response)
		{
			TextBuffer message = new TextBuffer();
			// Builds Server Error [code], adding : message when the reply has a non-null message.
			// A body that cannot be parsed gives a fixed text instead.
			base.m();
			int code;
			object[] args;
			bool flag;
			try
			{
				base.y.e(response.e());
				base.y.dj();
				base.y.k("/json/code");
				args = new object[1]
				{
					base.T()
				};
				message.P("Server Error [%s]", args);
				flag = !P("/json/message") || HP();
				if (!flag)
				{
					args = new object[1]
					{
						base.T()
					};
					message.G(": %s", args);
				}
			}
			catch (Exception)
			{
				message.o("Unable to parse the response error from the received data.");
			}
			// Auth-token failures are mapped by requestKind. An API call clears authToken so the
			// next call re-authorizes, a download gives 701, and uploads give 702. A part upload
			// also drops its URL and token.
			flag = !message.gP("bad_auth_token") && !message.gP("expired_auth_token");
			if (!flag)
			{
				code = 700;
				switch (requestKind)
				{
				case 0:
					this.authToken.D();
					break;
				case 1:
					code = 701;
					break;
				case 2:
					code = 702;
					break;
				case 3:
					this.uploadAuthToken.D();
					this.uploadUrl.D();
					code = 702;
					break;
				}
				throw new PgpException(code, message.e());
			}
			flag = !message.gP("service_unavailable") || !message.gP("busy");
			if (!flag)
			{
				throw new PgpException(702, message.e());
			}
			// Permission-type errors surface as 603; everything else not matched earlier is 600.
			flag = !message.gP("unauthorized") && !message.gP("unsupported");
			if (!flag)
			{
				throw new PgpException(603, message.e());
			}
			throw new PgpException(600, message.e());
		}

		public void NotifyFileInfo(string arg1, string arg2, string arg3, string arg4, string arg5, long arg6)
		{
			// Each Notify method forwards only when the owner implemented IStorageObserver;
			// otherwise the call does nothing.
			bool noObserver = observer == null;
			if (!noObserver)
			{
				observer.NotifyFileInfo(arg1, arg2, arg3, arg4, arg5, arg6);
			}
		}

		public void NotifyBucket(string bucketId, string bucketName, string bucketType, long revision)
		{
			bool noObserver = observer == null;
			if (!noObserver)
			{
				observer.NotifyBucket(bucketId, bucketName, bucketType, revision);
			}
		}

		public void NotifyFile(string arg1, string arg2, string arg3, long arg4, string arg5, long arg6, long arg7, string arg8, string arg9)
		{
			bool noObserver = observer == null;
			if (!noObserver)
			{
				observer.NotifyFile(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9);
			}
		}

		public override void NotifyPartStates(int start, int count, bool[] states)
		{
			bool noObserver = observer == null;
			if (!noObserver)
			{
				observer.NotifyPartStates(start, count, states);
			}
		}

		public void NotifyFileHeader(string bucketId, string fileName, string name, string value)
		{
			bool noObserver = observer == null;
			if (!noObserver)
			{
				observer.NotifyFileHeader(bucketId, fileName, name, value);
			}
		}

		public void NotifyPart(int number, string sha1, long size, long timestamp, string md5)
		{
			bool noObserver = observer == null;
			if (!noObserver)
			{
				observer.NotifyPart(number, sha1, size, timestamp, md5);
			}
		}
	}
}
