/*
 * Calls a storage service's b2api v2 operations: authorization with an application key id and key
 * fills apiUrl, downloadUrl, authToken and accountState, and every later operation URL is built
 * from that apiUrl. Public operations check their arguments, add query parameters or write a JSON
 * body through the inherited primaryWriter, send the request, then read the reply by JSON path
 * into bucket, file or part records that also go to the listener when one exists. Data measured
 * above SimpleUploadLimit takes the start, part upload and finish route, and largeFileId,
 * partNumber and the part upload URL and token can be saved and restored as a resumable state
 * string. Operations that send several requests set elk for their whole run and call ResetRequest
 * in a finally block. ParseErrorResponse turns error replies into exception codes, and
 * UploadPartWithRetry uses code 702 to retry a part once.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// All client options and cursors live in the fields below. ResetState puts them back to their
	/// defaults, and both the constructor and ResetWriter call it.
	/// </summary>
	internal class CloudStorageClient: JsonXPathWriter, IStorageListener, IBlobRequestTarget, ISecureClient
	{
		/// <summary>
		/// Filled by ParseAuthorizationResponse with the account id, the allowed bucket id and
		/// name, the allowed name prefix, the token, the joined capabilities and the minimum and
		/// recommended part sizes. CreateBucket, DeleteBucket, ListBuckets and ListFiles read it.
		/// </summary>
		PositionState accountState = new PositionState();

		ObjectList reservedItems = new ObjectList();
		/// <summary>
		/// ListBuckets clears and refills this list after each successful request, and GetItems
		/// returns the list object itself.
		/// </summary>
		ObjectList buckets = new ObjectList();
		/// <summary>
		/// ListFiles fills this list. It clears it first unless the call continues the previous
		/// listing of the same mode and the inherited p is true.
		/// </summary>
		ObjectList files = new ObjectList();
		/// <summary>
		/// Holds TextSlots name/value pairs. UploadFile sends them as X-Bz-Info- headers, and
		/// WriteMetadata writes them as a JSON object for copies, new buckets and new large files.
		/// </summary>
		ObjectList metadataItems = new ObjectList();
		ObjectList reservedEntries = new ObjectList();
		ObjectList queryParameters = new ObjectList();
		/// <summary>
		/// BuildApiUrl starts every operation URL with this value. It comes from the authorize
		/// reply or from the APIURL/URL config.
		/// </summary>
		TextBuffer apiUrl = new TextBuffer();
		TextBuffer reservedText = new TextBuffer();
		TextBuffer applicationKey = new TextBuffer();
		TextBuffer applicationKeyId = new TextBuffer();
		/// <summary>
		/// Sent as src_last_modified_millis, either as the upload header or inside the fileInfo
		/// object that WriteMetadata writes.
		/// </summary>
		TextBuffer clientModifiedTime = new TextBuffer();
		TextBuffer contentType = new TextBuffer();
		TextBuffer delimiter = new TextBuffer();
		/// <summary>
		/// DownloadFileByName uses this token instead of authToken when it is set, and then also
		/// needs downloadUrl.
		/// </summary>
		TextBuffer downloadAuthToken = new TextBuffer();
		TextBuffer downloadUrl = new TextBuffer();
		ByteBuffer dataBuffer = new ByteBuffer();
		/// <summary>
		/// Continuation marker for name listings and unfinished-large-file listings. It is exposed
		/// through GetScratchBuffer and SetScratchBuffer.
		/// </summary>
		TextBuffer nextMarker = new TextBuffer();
		TextBuffer ifRevision = new TextBuffer();
		TextBuffer reservedValue = new TextBuffer();
		TextBuffer namePrefix = new TextBuffer();
		TextBuffer otherHeaders = new TextBuffer();
		/// <summary>
		/// Continuation marker for version listings. It holds the next file name, followed by the
		/// separator and the next file id when the reply gave one.
		/// </summary>
		TextBuffer nextVersionMarker = new TextBuffer();
		TextBuffer uploadPartAuthToken = new TextBuffer();
		/// <summary>
		/// largeFileId, uploadPartUrl and uploadPartAuthToken, together with partNumber, make up a
		/// large upload that is in progress. UploadLargeFile clears all of them only after
		/// FinishLargeFile succeeds.
		/// </summary>
		TextBuffer largeFileId = new TextBuffer();
		TextBuffer uploadPartUrl = new TextBuffer();
		/// <summary>
		/// Set only when the constructor's owner implements IStorageListener. Every Forward method
		/// checks it for null before calling.
		/// </summary>
		IStorageListener listener = null;
		/// <summary>
		/// Token from the authorize reply. EnsureAuthorized authorizes again while authToken.j() is
		/// 0, and ParseErrorResponse calls authToken.D() on a token error during a requestKind 0
		/// call.
		/// </summary>
		TextBuffer authToken = new TextBuffer();

		private bool listWithMetadata;
		private int maxAppKeyResults;
		private int maxPartResults;
		private int maxResults;
		private bool sendMetadataOnCopy;
		/// <summary>
		/// The value -1 keeps UploadFile on the single-request path. Authorization sets it to twice
		/// the recommended part size whenever it also resets ekv.
		/// </summary>
		protected internal long simpleUploadLimit;
		/// <summary>
		/// Number of the next part to send. StartLargeFile via UploadLargeFile sets it to 1,
		/// UploadPart adds 1 after each part it sends, and a finished large file puts it back to 0.
		/// </summary>
		private int partNumber;
		/// <summary>
		/// Selects the token and error handling for the next request. The values are 0 for API
		/// calls that carry authToken, -1 for authorization, 1 for downloads with their own token,
		/// 2 for simple uploads and 3 for part uploads. ResetRequest returns it to 0.
		/// </summary>
		private int requestKind;
		/// <summary>
		/// When true, the next authorization resets ekv and simpleUploadLimit from the reply even
		/// if ekv was already set. Only ParseAuthorizationResponse clears it.
		/// </summary>
		private bool credentialsChanged;
		/// <summary>
		/// True only while UploadPartWithRetry makes its second attempt. It makes ResetRequest
		/// clear eli and queryParameters instead of calling base.ResetRequest.
		/// </summary>
		private bool retryingPart;
		/// <summary>
		/// Mode of the last ListFiles call that succeeded, or -1. A stored marker is sent only when
		/// the same mode is listed again.
		/// </summary>
		private int lastListMode;

		/// <summary>
		/// Listener callbacks reach owner only when it implements IStorageListener. All other state
		/// starts from ResetState.
		/// </summary>
		public CloudStorageClient(object owner, object context) : base(owner, context)
		{
			bool notListener = !(owner is IStorageListener);
			if (!notListener)
			{
				listener = (IStorageListener)owner;
			}
			
			ResetState();
		}

		/// <summary>
		/// Puts ekv and the result limits at -1, the value the request code checks for "not set".
		/// It also drops both tokens and the resumable-upload fields and empties every buffer and
		/// list, so a reset client has to authorize again.
		/// </summary>
		private void ResetState()
		{
			credentialsChanged = false;
			this.requestKind = 0;
			base.ekv = -1;
			this.lastListMode = -1;
			this.listWithMetadata = false;
			this.maxAppKeyResults = -1;
			this.maxPartResults = -1;
			this.maxResults = -1;
			this.partNumber = 0;
			this.eln = true;
			this.sendMetadataOnCopy = false;
			this.simpleUploadLimit = -1;
			this.retryingPart = false;
			this.accountState.Reset();
			this.apiUrl.D();
			this.reservedText.D();
			this.reservedItems.Clear();
			this.applicationKey.D();
			this.applicationKeyId.D();
			this.authToken.D();
			this.uploadPartAuthToken.D();
			this.largeFileId.D();
			this.uploadPartUrl.D();
			this.buckets.Clear();
			this.clientModifiedTime.D();
			this.contentType.D();
			this.delimiter.D();
			this.downloadAuthToken.D();
			this.downloadUrl.D();
			this.dataBuffer.dSm();
			this.nextMarker.D();
			this.files.Clear();
			this.ifRevision.D();
			this.metadataItems.Clear();
			this.reservedValue.D();
			this.reservedEntries.Clear();
			this.namePrefix.D();
			this.queryParameters.Clear();
			this.otherHeaders.D();
			this.nextVersionMarker.D();
		}

		/// <summary>
		/// The value is always stored. credentialsChanged is raised only when applicationKey.j() is
		/// positive and dTW(value) returns false, so the first assignment never raises it.
		/// </summary>
		public void SetApplicationKey(string value)
		{
			bool unchanged = this.applicationKey.j() <= 0 || this.applicationKey.dTW(value);
			if (!unchanged)
			{
				this.credentialsChanged = true;
			}
			
			this.applicationKey.dRo(value);
		}

		/// <summary>
		/// Follows the same rule as SetApplicationKey, applied to the key id buffer.
		/// </summary>
		public void SetApplicationKeyId(string value)
		{
			bool unchanged = this.applicationKeyId.j() <= 0 || this.applicationKeyId.dTW(value);
			if (!unchanged)
			{
				this.credentialsChanged = true;
			}
			
			this.applicationKeyId.dRo(value);
		}

		public ObjectList GetItems()
		{
			ObjectList result = this.buckets;
			return result;
		}

		public void SetDelimiter(string value)
		{
			this.delimiter.dRo(value);
		}

		/// <summary>
		/// Returns nextMarker. A value set through SetScratchBuffer is sent as the start marker
		/// only if the next ListFiles call repeats the mode of the previous successful one.
		/// </summary>
		public string GetScratchBuffer()
		{
			string result = this.nextMarker.y();
			return result;
		}

		public void SetScratchBuffer(string value)
		{
			this.nextMarker.dRo(value);
		}

		public ObjectList GetListedFiles()
		{
			ObjectList result = this.files;
			return result;
		}

		/// <summary>
		/// FragmentSize is kept in the inherited ekv. It stays -1 until this setter, the
		/// FragmentSize config or authorization assigns it.
		/// </summary>
		public override int GetFragmentSize()
		{
			int result = this.ekv;
			return result;
		}

		/// <summary>
		/// The lower bound 5242880 equals 5 × 1024 × 1024. A smaller value throws code 202, and
		/// this setter can't put ekv back to -1; only ResetState does that.
		/// </summary>
		public override void SetFragmentSize(int value)
		{
			bool valid = value >= 5242880 && !(value > System.Int32.MaxValue);
			if (!valid)
			{
				throw new EdiException(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
			}
			
			this.ekv = value;
		}

		private int GetMaxAppKeyResults()
		{
			int result = this.maxAppKeyResults;
			return result;
		}

		/// <summary>
		/// Accepts -1 or any value from 1 to 10000. Zero and other negative values throw code 202.
		/// </summary>
		private void SetMaxAppKeyResults(int value)
		{
			bool valid = (value == -1 || value >= 1) && !(value > 10000);
			if (!valid)
			{
				throw new EdiException(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
			}
			
			this.maxAppKeyResults = value;
		}

		private int GetMaxPartResults()
		{
			int result = this.maxPartResults;
			return result;
		}

		/// <summary>
		/// Accepts -1 or any value from 1 to 1000, so its upper bound is lower than that of the
		/// other two result limits.
		/// </summary>
		private void SetMaxPartResults(int value)
		{
			bool valid = (value == -1 || value >= 1) && !(value > 1000);
			if (!valid)
			{
				throw new EdiException(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
			}
			
			this.maxPartResults = value;
		}

		private int GetMaxResults()
		{
			int result = this.maxResults;
			return result;
		}

		/// <summary>
		/// ListFiles passes maxResults to base.L as maxFileCount, with the condition maxResults !=
		/// -1, for name and version listings only.
		/// </summary>
		private void SetMaxResults(int value)
		{
			bool valid = (value == -1 || value >= 1) && !(value > 10000);
			if (!valid)
			{
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
			}
			
			this.maxResults = value;
		}

		/// <summary>
		/// Returns namePrefix. ListFiles may have filled it from the allowed name prefix of the
		/// authorize reply.
		/// </summary>
		public string GetParentName()
		{
			string result = this.namePrefix.y();
			return result;
		}

		public void SetNamePrefix(string value)
		{
			this.namePrefix.dRo(value);
		}

		/// <summary>
		/// Joins largeFileId and partNumber with the separator, and adds the part URL and its token
		/// only when both are present, so the text splits into exactly 2 or 4 fields. It returns an
		/// empty string while partNumber is 0 or largeFileId.j() is 0. Example: id F at part 3 with
		/// no part URL gives F, the separator, then 3.
		/// </summary>
		public string BuildResumableUploadState()
		{
			string state;
			bool hasState = this.partNumber > 0 && this.largeFileId.j() != 0;
			if (!hasState)
			{
				state = "";
			}
			else
			{
				base.T.dTN(this.largeFileId);
				base.T.dRu("<#[|]#>");
				base.T.dRJ(this.partNumber);
				// Either both the URL and the token go in or neither does, which keeps the field
				// count at 2 or 4.
				bool noUploadUrl = this.uploadPartUrl.j() <= 0 || !(this.uploadPartAuthToken.j() > 0);
				if (!noUploadUrl)
				{
					base.T.dRu("<#[|]#>");
					base.T.dRu(this.uploadPartUrl.y());
					base.T.dRu("<#[|]#>");
					base.T.dRu(this.uploadPartAuthToken.y());
				}
				state = base.T.y();
			}
			return state;
		}

		/// <summary>
		/// Accepts only 2 or 4 fields and a positive part number, and throws code 202 otherwise.
		/// largeFileId is stored before the part number is checked. With 2 fields the current part
		/// URL and token are left as they are.
		/// </summary>
		public void ParseResumableUploadState(string value)
		{
			StringList parts = new StringList();
			this.e(value, "<#[|]#>", parts);
			bool valid = parts.r() == 2 || parts.r() == 4;
			if (!valid)
			{
				throw new EdiException(202, "Invalid ResumableUploadState value.");
			}
			
			this.largeFileId.dRo(parts.dCh(0));
			this.partNumber = parts.dCl(1);
			valid = this.partNumber > 0;
			if (!valid)
			{
				throw new EdiException(202, "Invalid ResumableUploadState value.");
			}
			
			bool noUploadUrl = !(parts.r() == 4);
			if (!noUploadUrl)
			{
				this.uploadPartUrl.dRo(parts.dCh(2));
				this.uploadPartAuthToken.dRo(parts.dCh(3));
			}
		}

		public long GetSimpleUploadLimit()
		{
			long result = this.simpleUploadLimit;
			return result;
		}

		/// <summary>
		/// Rejects values below -1. The value -1 keeps every upload on the single-request path, and
		/// 0 sends any data measuring above 0 through UploadLargeFile.
		/// </summary>
		public void SetSimpleUploadLimit(long value)
		{
			bool valid = value >= -1;
			if (!valid)
			{
				throw new EdiException(202, "Invalid SimpleUploadLimit value.");
			}
			
			this.simpleUploadLimit = value;
		}

		/// <summary>
		/// Returns nextVersionMarker in the form ListFiles builds it: a file name, optionally
		/// followed by the separator and a file id.
		/// </summary>
		public string ConfigureSecondaryWriter()
		{
			string result = this.nextVersionMarker.y();
			return result;
		}

		/// <summary>
		/// Base state is reset before this class's own fields.
		/// </summary>
		public override void ResetWriter()
		{
			base.ResetWriter();
			this.ResetState();
		}

		/// <summary>
		/// Gets or sets one named config value. When item.dlz() is true, the current value comes
		/// back as text. Otherwise the value from item.dSd, dSg, dSh or dSi is stored through the
		/// same validating setters, and the method ends by returning an empty string. Names not
		/// handled here go to the base class.
		/// </summary>
		protected internal override string ResolveXPathValue(ConfigItem item)
		{
			// APIURL and URL are two names for the same apiUrl buffer.
			bool skip = !item.dCh("APIURL") && !item.dCh("URL");
			if (!skip)
			{
				skip = !item.dlz();
				if (!skip)
				{
					return this.apiUrl.y();
				}
				this.apiUrl.dRo(item.dSd());
			}
			else
			{
				// APIVersion is handled only when it is read. Writing it matches none of the later
				// names and ends at base.ResolveXPathValue.
				skip = !item.dCh("APIVersion") || !item.dlz();
				if (!skip)
				{
					return "v2";
				}
				skip = !item.dCh("ClientModifiedTime");
				if (!skip)
				{
					skip = !item.dlz();
					if (!skip)
					{
						return this.clientModifiedTime.y();
					}
					this.clientModifiedTime.dRo(item.dSd());
				}
				else
				{
					skip = !item.dCh("DownloadAuthToken");
					if (!skip)
					{
						skip = !item.dlz();
						if (!skip)
						{
							return this.downloadAuthToken.y();
						}
						this.downloadAuthToken.dRo(item.dSd());
					}
					else
					{
						skip = !item.dCh("DownloadURL");
						if (!skip)
						{
							skip = !item.dlz();
							if (!skip)
							{
								return this.downloadUrl.y();
							}
							this.downloadUrl.dRo(item.dSd());
						}
						else
						{
							skip = !item.dCh("FragmentSize");
							if (!skip)
							{
								skip = !item.dlz();
								if (!skip)
								{
									return System.Convert.ToString(this.GetFragmentSize());
								}
								// The setters throw code 202 for values outside their ranges, so a
								// bad config value fails the same way a bad property value does.
								this.SetFragmentSize(item.dSg());
							}
							else
							{
								skip = !item.dCh("IfRevision");
								if (!skip)
								{
									skip = !item.dlz();
									if (!skip)
									{
										return this.ifRevision.y();
									}
									this.ifRevision.dRo(item.dSd());
								}
								else
								{
									skip = !item.dCh("ListWithMetadata");
									if (!skip)
									{
										skip = !item.dlz();
										if (!skip)
										{
											// Boolean configs are reported as True or False.
											return this.listWithMetadata ? "True" : "False";
										}
										this.listWithMetadata = item.dSi();
									}
									else
									{
										skip = !item.dCh("MaxAppKeyResults");
										if (!skip)
										{
											skip = !item.dlz();
											if (!skip)
											{
												return System.Convert.ToString(this.GetMaxAppKeyResults());
											}
											this.SetMaxAppKeyResults(item.dSg());
										}
										else
										{
											skip = !item.dCh("MaxPartResults");
											if (!skip)
											{
												skip = !item.dlz();
												if (!skip)
												{
													return System.Convert.ToString(this.GetMaxPartResults());
												}
												this.SetMaxPartResults(item.dSg());
											}
											else
											{
												skip = !item.dCh("MaxResults");
												if (!skip)
												{
													skip = !item.dlz();
													if (!skip)
													{
														return System.Convert.ToString(this.GetMaxResults());
													}
													this.SetMaxResults(item.dSg());
												}
												else
												{
													skip = !item.dCh("ResumableUploadState");
													if (!skip)
													{
														skip = !item.dlz();
														if (!skip)
														{
															return this.BuildResumableUploadState();
														}
														// Setting this value restores a large upload, which
														// the next oversized UploadFile continues instead of
														// starting a new one.
														this.ParseResumableUploadState(item.dSd());
													}
													else
													{
														skip = !item.dCh("SendMetadataOnCopy");
														if (!skip)
														{
															skip = !item.dlz();
															if (!skip)
															{
																return this.sendMetadataOnCopy ? "True" : "False";
															}
															this.sendMetadataOnCopy = item.dSi();
														}
														else
														{
															skip = !item.dCh("SimpleUploadLimit");
															if (!skip)
															{
																skip = !item.dlz();
																if (!skip)
																{
																	return System.Convert.ToString(this.GetSimpleUploadLimit());
																}
																this.SetSimpleUploadLimit(item.dSh());
															}
															else
															{
																return base.ResolveXPathValue(item);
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
			// Reached only after a value has been stored.
			return "";
		}

		/// <summary>
		/// Sends fileId as a query parameter in a request with method argument 1, the same form
		/// other query-only operations use. The client's own largeFileId and partNumber are not
		/// touched.
		/// </summary>
		public void CancelLargeFile(string fileId)
		{
			this.EnsureAuthorized();
			base.t(fileId, "MultipartFileId must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_cancel_large_file", url);
			base.yn("fileId", fileId);
			this.b(url.y(), 1, "");
		}

		/// <summary>
		/// Authorizes the account. Both key fields must be set, or yT throws with the shown
		/// message. requestKind -1 is non-zero, so SendBody won't add authToken, and a token error
		/// during this call gives code 700 without clearing anything. The reply is parsed right
		/// away into apiUrl, downloadUrl, authToken and accountState.
		/// </summary>
		public void GetContextValue()
		{
			base.yT(this.applicationKeyId.y(), "The ApplicationKeyId property must be set before calling this method.");
			base.yT(this.applicationKey.y(), "The ApplicationKey property must be set before calling this method.");
			this.OO(0);
			base.dWp(this.applicationKeyId.y());
			base.dWv(this.applicationKey.y());
			this.requestKind = -1;
			this.b("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
			this.ParseAuthorizationResponse();
		}

		/// <summary>
		/// Collects every part's contentSha1 by calling ListParts with up to 1000 parts per page,
		/// then posts fileId and partSha1Array in the order the parts were listed. elk stays true
		/// across all these requests, and the finally block resets request state even when a
		/// request fails.
		/// </summary>
		public void FinishLargeFile(string fileId)
		{
			this.EnsureAuthorized();
			base.t(fileId, "MultipartFileId must be specified when calling this method.", true);
			try
			{
				base.elk = true;
				this.zz();
				ObjectList parts = new ObjectList();
				// base.T is the page marker that ListParts reads and rewrites. Calling D() on it
				// first makes the first page start from the beginning and refill parts. The loop
				// runs while base.T.j() is positive, so 2500 parts returned 1000 per page take
				// three ListParts calls.
				base.T.D();
				do
				{
					this.ListParts(fileId, 1000, false, parts, base.T);
				} while (base.T.j() > 0);
				TextBuffer url = new TextBuffer();
				this.BuildApiUrl("b2_finish_large_file", url);
				base.ConfigureWriter();
				base.primaryWriter.xD();
				base.WriteString("fileId", fileId);
				base.primaryWriter.dkl("partSha1Array");
				base.primaryWriter.BM();
				for (int i = 0; i < parts.Count; i++)
				{
					ScopeState part = (ScopeState)parts[i];
					base.primaryWriter.e(part.GetSecondaryText(), 2);
				}
				base.primaryWriter.Bn();
				base.primaryWriter.Bc();
				this.b(url.y(), 2, base.primaryWriter.n());
			}
			finally
			{
				base.elk = false;
				this.ResetRequest();
			}
		}

		/// <summary>
		/// Copies a file and returns the new file's id from the reply. The range value comes from
		/// base.ela and is passed to WriteOptionalString.
		/// </summary>
		public string CopyFile(string sourceFileId, string destinationBucketId, string destinationFileName)
		{
			this.EnsureAuthorized();
			base.t(sourceFileId, "SrcFileId must be specified when calling this method.", true);
			base.t(destinationFileName, "DestFileName must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_copy_file", url);
			base.ConfigureWriter();
			base.primaryWriter.xD();
			base.WriteString("sourceFileId", sourceFileId);
			base.WriteOptionalString("destinationBucketId", destinationBucketId, 2);
			base.WriteString("fileName", destinationFileName);
			base.WriteOptionalString("range", base.ela.y(), 2);
			// COPY is sent when sendMetadataOnCopy is false, or when contentType.j() and
			// clientModifiedTime.j() are both at most 0 and metadataItems is empty. Otherwise
			// REPLACE sends contentType, with b2/x-auto in its place when it is empty, together
			// with the fileInfo object.
			bool keepMetadata = !this.sendMetadataOnCopy || this.contentType.j() <= 0 && this.clientModifiedTime.j() <= 0 && !(this.metadataItems.Count > 0);
			if (!keepMetadata)
			{
				base.WriteString("metadataDirective", "REPLACE");
				base.WriteString("contentType", (this.contentType.j() > 0 ? this.contentType.y() : "b2/x-auto"));
				this.WriteMetadata("fileInfo", false);
			}
			else
			{
				base.WriteString("metadataDirective", "COPY");
			}
			base.primaryWriter.Bc();
			this.b(url.y(), 2, base.primaryWriter.n());
			this.AppendRaw("/json/fileId");
			string fileId = this.GetCurrentText();
			return fileId;
		}

		/// <summary>
		/// Returns the bucketId of the new bucket. The account id comes from accountState, so
		/// authorization must have run first, and EnsureAuthorized makes sure of that.
		/// </summary>
		public string CreateBucket(string bucketName, string bucketType)
		{
			this.EnsureAuthorized();
			base.t(bucketName, "BucketName must be specified when calling this method.", true);
			// When base.b(bucketType) returns 0, allPrivate is used as the type.
			bool hasType = !(base.b(bucketType) == 0);
			if (!hasType)
			{
				bucketType = "allPrivate";
			}
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_create_bucket", url);
			base.ConfigureWriter();
			base.primaryWriter.xD();
			base.WriteString("accountId", this.accountState.GetPathText());
			base.WriteString("bucketName", bucketName);
			base.WriteString("bucketType", bucketType);
			this.WriteMetadata("bucketInfo", false);
			base.primaryWriter.Bc();
			this.b(url.y(), 2, base.primaryWriter.n());
			this.AppendRaw("/json/bucketId");
			string bucketId = this.GetCurrentText();
			return bucketId;
		}

		/// <summary>
		/// Sends accountId and bucketId as query parameters. The buckets list is left unchanged.
		/// </summary>
		public void DeleteBucket(string bucketId)
		{
			this.EnsureAuthorized();
			base.t(bucketId, "BucketId must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_delete_bucket", url);
			base.yn("accountId", this.accountState.GetPathText());
			base.yn("bucketId", bucketId);
			this.b(url.y(), 1, "");
		}

		/// <summary>
		/// Lists the versions with fileName as the prefix, keeps the ids whose name passes base.Ba
		/// against fileName, then deletes them one request at a time. If a deletion throws, the
		/// loop stops and the versions not yet reached remain.
		/// </summary>
		public void DeleteAllFileVersions(string bucketId, string fileName)
		{
			this.EnsureAuthorized();
			base.t(bucketId, "BucketId must be specified when calling this method.", true);
			base.t(fileName, "FileName must be specified when calling this method.", true);
			try
			{
				base.elk = true;
				this.zz();
				StringList versionIds = new StringList();
				TextBuffer url = new TextBuffer();
				this.CollectFileVersionIds(bucketId, fileName, versionIds);
				this.BuildApiUrl("b2_delete_file_version", url);

				// Deletion runs from the last id collected back to the first.
				for (int i = versionIds.r() - 1; i >= 0; i--)
				{
					base.yn("fileName", fileName);
					base.yn("fileId", versionIds.dCh(i));
					this.b(url.y(), 1, "");
				}
			}
			finally
			{
				base.elk = false;
				this.ResetRequest();
			}
		}

		/// <summary>
		/// The delete operation needs the file name as well as the id, so b2_get_file_info is sent
		/// first and its fileName is read from info.GetTypeText. elk spans both requests.
		/// </summary>
		public void DeleteFileVersion(string fileId)
		{
			this.EnsureAuthorized();
			base.t(fileId, "FileId must be specified when calling this method.", true);
			try
			{
				base.elk = true;
				this.zz();
				CursorState info = new CursorState();
				TextBuffer url = new TextBuffer();
				this.GetFileInfo(fileId, info);
				this.BuildApiUrl("b2_delete_file_version", url);
				base.yn("fileName", info.GetTypeText());
				base.yn("fileId", fileId);
				this.b(url.y(), 1, "");
			}
			finally
			{
				base.elk = false;
				this.ResetRequest();
			}
		}

		/// <summary>
		/// Settles which token and download URL to use, then fetches
		/// downloadUrl/file/bucketName/fileName into dataBuffer. The names are added through dTp.
		/// </summary>
		public void DownloadFileByName(string bucketName, string fileName)
		{
			// Without authToken, there are four cases. A download token with no download URL
			// throws. A download URL with no download token authorizes if either key field is set,
			// and throws if neither is. Neither of the two also authorizes. A download token
			// together with a download URL is used as is. With authToken present, downloadUrl must
			// be present.
			bool check = !(this.authToken.j() == 0);
			if (!check)
			{
				check = this.downloadAuthToken.j() <= 0 || this.downloadUrl.j() != 0;
				if (!check)
				{
					throw new EdiException(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
				}
				check = this.downloadAuthToken.j() != 0 || !(this.downloadUrl.j() > 0);
				if (!check)
				{
					check = this.applicationKeyId.j() != 0 || this.applicationKey.j() != 0;
					if (!check)
					{
						throw new EdiException(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
					}
					this.GetContextValue();
				}
				check = this.downloadAuthToken.j() != 0 || this.downloadUrl.j() != 0;
				if (!check)
				{
					this.GetContextValue();
				}
			}
			else
			{
				check = !(this.downloadUrl.j() == 0);
				if (!check)
				{
					throw new EdiException(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
				}
			}
			base.t(bucketName, "BucketName must be specified when calling this method.", true);
			base.t(fileName, "FileName must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			url.dRo(this.downloadUrl.y());
			url.dRu("/file/");
			url.dTp(bucketName);
			url.dRz('/');
			url.dTp(fileName);
			// requestKind 1 is set only when the download token is used, so a token error then
			// maps to 701 and authToken is kept. With authToken in use, requestKind stays 0.
			check = this.downloadAuthToken.j() <= 0;
			if (!check)
			{
				this.requestKind = 1;
			}
			this.DownloadToBuffer(url.y(), (this.downloadAuthToken.j() > 0 ? this.downloadAuthToken.y() : this.authToken.y()));
		}

		/// <summary>
		/// Adds accountId and the bucket id allowed at authorization. The buckets list is cleared
		/// only after the request returns, so a failed request leaves the previous list in place.
		/// Bucket metadata is forwarded but not kept, because keepMetadata is false.
		/// </summary>
		public void ListBuckets()
		{
			this.EnsureAuthorized();
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_list_buckets", url);
			base.yn("accountId", this.accountState.GetPathText());
			base.yC("bucketId", this.accountState.GetQueryText());
			this.b(url.y(), 1, "");
			this.buckets.Clear();
			this.ParseBuckets(this.listWithMetadata, false);
		}

		/// <summary>
		/// Mode 0 lists file names. Markers from an earlier call carry over only if the previous
		/// successful listing also used mode 0.
		/// </summary>
		public void ListFileNames(string bucketId)
		{
			this.EnsureAuthorized();
			base.t(bucketId, "BucketId must be specified when calling this method.", true);
			this.ListFiles(0, bucketId);
		}

		/// <summary>
		/// Mode 2 lists versions and continues with nextVersionMarker instead of nextMarker.
		/// </summary>
		public void ListFileVersions(string bucketId)
		{
			this.EnsureAuthorized();
			base.t(bucketId, "BucketId must be specified when calling this method.", true);
			this.ListFiles(2, bucketId);
		}

		/// <summary>
		/// Returns the new large file's id. It doesn't change largeFileId or partNumber;
		/// UploadLargeFile stores the result itself.
		/// </summary>
		public string StartLargeFile(string bucketId, string fileName)
		{
			this.EnsureAuthorized();
			base.t(bucketId, "BucketId must be specified when calling this method.", true);
			base.t(fileName, "FileName must be specified when calling this method.", true);
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_start_large_file", url);
			base.ConfigureWriter();
			base.primaryWriter.xD();
			base.WriteString("bucketId", bucketId);
			base.WriteString("fileName", fileName);
			base.WriteString("contentType", (this.contentType.j() > 0 ? this.contentType.y() : "b2/x-auto"));
			this.WriteMetadata("fileInfo", false);
			base.primaryWriter.Bc();
			this.b(url.y(), 2, base.primaryWriter.n());
			this.AppendRaw("/json/fileId");
			string fileId = this.GetCurrentText();
			return fileId;
		}

		/// <summary>
		/// Returns the id of the uploaded file. When simpleUploadLimit isn't -1 and the measured
		/// size is above it, UploadLargeFile does the work instead. Example: with limit 10000000,
		/// 25000000 bytes go the large-file route, and 8000000 bytes go in one request.
		/// </summary>
		public string UploadFile(string bucketId, string fileName)
		{
			this.EnsureAuthorized();
			base.t(bucketId, "BucketId must be specified when calling this method.", true);
			base.t(fileName, "FileName must be specified when calling this method.", true);
			bool noLimit = this.simpleUploadLimit == -1;
			if (!noLimit)
			{
				this.zY();
				long size = base.jk(this.dataBuffer);
				bool withinLimit = size <= this.simpleUploadLimit;
				if (!withinLimit)
				{
					return this.UploadLargeFile(bucketId, fileName, size);
				}
			}
			try
			{
				// elk is held across the upload URL request and the upload itself, and the finally
				// block resets request state whether or not they succeed.
				base.elk = true;
				this.zz();
				TextBuffer uploadUrl = new TextBuffer();
				TextBuffer uploadToken = new TextBuffer();
				TextBuffer value = new TextBuffer();
				this.GetUploadUrl(bucketId, false, uploadUrl, uploadToken);
				value.dTp(fileName);
				this.yr("X-Bz-File-Name", value.y());
				base.dWo(this.contentType.j() > 0 ? this.contentType.y() : "b2/x-auto");
				this.yx("X-Bz-Info-src_last_modified_millis", this.clientModifiedTime.y());
				for (int i = 0; i < this.metadataItems.Count; i++)
				{
					TextSlots item = (TextSlots)this.metadataItems[i];
					base.T.dRo("X-Bz-Info-");
					base.T.dRu(item.GetFirstText());
					value.D();
					value.dTp(item.GetSecondText());
					this.yr(base.T.y(), value.y());
				}
				// A non-zero requestKind keeps SendBody from replacing the upload token that
				// SendUpload passes to dWz, and it turns a token error into code 702.
				this.requestKind = 2;
				this.SendUpload(uploadUrl.y(), uploadToken.y(), true);
			}
			finally
			{
				base.elk = false;
				this.ResetRequest();
			}
			this.AppendRaw("/json/fileId");
			string fileId = this.GetCurrentText();
			return fileId;
		}

		/// <summary>
		/// Writes metadataItems as a JSON object under name. src_last_modified_millis goes in first
		/// when base.Ba("fileInfo", name) is 0 and clientModifiedTime.j() is positive. With force
		/// false, no pairs and no timestamp, the key is left out completely rather than written as
		/// an empty object.
		/// </summary>
		private void WriteMetadata(string name, bool force)
		{
			bool writeModified = (base.Ba("fileInfo", name) == 0 && this.clientModifiedTime.j() > 0);
			if (!force && this.metadataItems.Count == 0 && !writeModified)
			{
				return;
			}
			base.primaryWriter.dkl(name);
			base.primaryWriter.xD();
			if (writeModified)
			{
				base.WriteString("src_last_modified_millis", this.clientModifiedTime.y());
			}
			for (int i = 0; i < this.metadataItems.Count; i++)
			{
				TextSlots item = (TextSlots)this.metadataItems[i];
				this.WriteString(item.GetFirstText(), item.GetSecondText());
			}
			base.primaryWriter.Bc();
		}

		/// <summary>
		/// Authorizes only while authToken.j() is 0. Once ParseErrorResponse has called
		/// authToken.D() after a token error, the next operation authorizes again here.
		/// </summary>
		private void EnsureAuthorized()
		{
			bool authorized = !(this.authToken.j() == 0);
			if (!authorized)
			{
				this.GetContextValue();
			}
		}

		/// <summary>
		/// Appends the pieces in this order: apiUrl, /b2api/, v2, a slash, then the operation name.
		/// If apiUrl hasn't been filled yet, the path starts without a host, which is why
		/// operations call EnsureAuthorized first.
		/// </summary>
		private void BuildApiUrl(string operation, TextBuffer url)
		{
			url.dRo(this.apiUrl.y());
			url.dRu("/b2api/");
			url.dRu("v2");
			url.dRz('/');
			url.dRu(operation);
		}

		/// <summary>
		/// Adds the Range header built by jm(base.T) and sends with the given token. zF() runs even
		/// when the request throws, and base.I receives dataBuffer only after a request that
		/// succeeded.
		/// </summary>
		private void DownloadToBuffer(string url, string token)
		{
			this.jm(base.T);
			this.yx("Range", base.T.y());
			try
			{
				this.jF(true);
				this.jw(true);
				base.dWz(token);
				this.q(url, 1, "", false);
			}
			finally
			{
				this.zF();
			}
			base.I(this.dataBuffer, true);
		}

		/// <summary>
		/// Any EdiException from the request, whatever its code, returns false. Other exception
		/// types propagate to the caller.
		/// </summary>
		protected internal bool CheckFileExists(string bucketName, string fileName)
		{
			TextBuffer url = new TextBuffer();
			url.dRo(this.downloadUrl.y());
			url.dRu("/file/");
			url.dTp(bucketName);
			url.dRz('/');
			url.dTp(fileName);
			bool exists;
			try
			{
				this.b(url.y(), 3, "");
				exists = true;
			}
			catch (EdiException)
			{
				exists = false;
			}
			return exists;
		}

		private void ComputeSha1(string path, ByteBuffer data, TextBuffer result)
		{
			base.l("sha1", path, data, this.dataBuffer, false, false, result);
		}

		/// <summary>
		/// Sends b2_get_file_info and parses the top-level /json fields of the reply into info.
		/// </summary>
		private void GetFileInfo(string fileId, CursorState info)
		{
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_get_file_info", url);
			base.yn("fileId", fileId);
			this.b(url.y(), 1, "");
			this.ParseFileInfo("/json", info);
		}

		/// <summary>
		/// continuing is true only when the previous successful call used the same mode and that
		/// mode's marker j() is positive. Example: ListFileNames sends no start name, stores
		/// nextFileName, and the next ListFileNames sends it as startFileName. A ListFileVersions
		/// call in between changes lastListMode, so the next ListFileNames starts over.
		/// </summary>
		private void ListFiles(int mode, string bucketId)
		{
			TextBuffer url = new TextBuffer();
			bool continuing = this.lastListMode == mode
				&& (mode == 2 ? this.nextVersionMarker.j() > 0 : this.nextMarker.j() > 0);
			// When namePrefix.j() is 0 and the account has an allowed name prefix, that prefix is
			// copied into namePrefix and stays there for later calls.
			bool keepPrefix = base.b(this.accountState.GetSortText()) <= 0 || this.namePrefix.j() != 0;
			if (!keepPrefix)
			{
				this.namePrefix.dRo(this.accountState.GetSortText());
			}
			base.yn("bucketId", bucketId);
			// The unfinished-large-file listing takes namePrefix, and the other two listings take
			// prefix.
			base.yC((mode == 1 ? "namePrefix" : "prefix"), this.namePrefix.y());
			int listMode = mode;
			switch (listMode)
			{
			case 0:
				{
					this.BuildApiUrl("b2_list_file_names", url);
					base.yC("delimiter", this.delimiter.y());
					base.L(!(this.maxResults == -1), "maxFileCount", this.maxResults);
					// Each while (true) block runs at most once. It exists only so that break can
					// skip the start marker when the call isn't continuing.
					while (true)
					{
						if (!continuing)
						{
							break;
						}
						base.yn("startFileName", this.nextMarker.y());
						break;
					}
					break;
				}
			case 1:
				{
					this.BuildApiUrl("b2_list_unfinished_large_files", url);
					while (true)
					{
						if (!continuing)
						{
							break;
						}
						base.yn("startFileId", this.nextMarker.y());
						break;
					}
					break;
				}
			case 2:
				{
					this.BuildApiUrl("b2_list_file_versions", url);
					base.yC("delimiter", this.delimiter.y());
					base.L(!(this.maxResults == -1), "maxFileCount", this.maxResults);
					while (true)
					{
						if (!continuing)
						{
							break;
						}
						StringList markers = new StringList();
						// The version marker is split on the separator. startFileId is sent only
						// when markers.r() == 2.
						this.e(this.nextVersionMarker.y(), "<#[|]#>", markers);
						base.yn("startFileName", markers.dCh(0));
						base.K(markers.r() == 2, "startFileId", markers.dCh(1));
						break;
					}
					break;
				}
			}
			this.b(url.y(), 1, "");
			// Results are appended only when continuing the same mode and p is true. Otherwise
			// files keeps only this page.
			bool append = this.p && this.lastListMode == mode && continuing;
			if (!append)
			{
				this.files.Clear();
			}
			this.ParseFileList();
			int resultMode = mode;
			switch (resultMode)
			{
			case 0:
				{
					append = this.TryReadTextOrNonNull("/json/nextFileName", true, this.nextMarker);
					if (!append)
					{
						this.nextMarker.D();
					}
					break;
				}
			case 1:
				{
					append = this.TryReadTextOrNonNull("/json/nextFileId", true, this.nextMarker);
					if (!append)
					{
						this.nextMarker.D();
					}
					break;
				}
			case 2:
				{
					append = !this.TryReadTextOrNonNull("/json/nextFileName", true, this.nextVersionMarker);
					if (!append)
					{
						append = !this.MatchesPath("/json/nextFileId") || this.IsNullLiteral();
						if (!append)
						{
							this.nextVersionMarker.dRu("<#[|]#>");
							this.nextVersionMarker.dRu(this.GetCurrentText());
						}
					}
					else
					{
						this.nextVersionMarker.D();
					}
					break;
				}
			}
			// A request that throws leaves lastListMode unchanged, so repeating the call still
			// continues from the stored marker.
			this.lastListMode = mode;
		}

		/// <summary>
		/// Pages through b2_list_file_versions with fileName as the prefix and up to 10000 entries
		/// per page. The first page sends empty start values. The loop stops when both nextName.j()
		/// and nextId.j() are 0.
		/// </summary>
		private void CollectFileVersionIds(string bucketId, string fileName, StringList versionIds)
		{
			TextBuffer url = new TextBuffer();
			TextBuffer nextName = new TextBuffer();
			TextBuffer nextId = new TextBuffer();
			this.BuildApiUrl("b2_list_file_versions", url);
			do
			{
				base.yn("bucketId", bucketId);
				this.yE("maxFileCount", 10000);
				base.yn("prefix", fileName);
				this.yC("startFileName", nextName.y());
				this.yC("startFileId", nextId.y());
				this.b(url.y(), 1, "");
				this.AppendRaw("/json/files");
				int count = this.GetItemCount();
				// Items in the JSON array are addressed from 1, so i runs from 1 through count
				// inclusive, as in the other parsers.
				for (int i = 1; i <= count; i++)
				{
					this.AppendIndexedPath("/json/files", i, "/fileName");
					bool sameName = base.Ba(fileName, this.GetCurrentText()) == 0;
					if (!sameName)
					{
						continue;
					}
					this.AppendIndexedPath("/json/files", i, "/fileId");
					versionIds.dCR(this.GetCurrentText());
				}
				bool found = this.TryReadTextOrNonNull("/json/nextFileName", true, nextName);
				if (!found)
				{
					nextName.D();
				}
				found = this.TryReadTextOrNonNull("/json/nextFileId", true, nextId);
				if (!found)
				{
					nextId.D();
				}
			} while (nextName.j() > 0 || nextId.j() > 0);
		}

		/// <summary>
		/// marker carries startPartNumber into the request and receives nextPartNumber from the
		/// reply. parts is cleared unless marker.j() is non-zero and either notify is false or p is
		/// true. notify also decides whether each part is forwarded to the listener.
		/// </summary>
		private void ListParts(string fileId, int maxCount, bool notify, ObjectList parts, TextBuffer marker)
		{
			TextBuffer url = new TextBuffer();
			this.BuildApiUrl("b2_list_parts", url);
			base.yn("fileId", fileId);
			base.L((marker.j() > 0), "startPartNumber", marker.f());
			base.L(!(maxCount == -1), "maxPartCount", maxCount);
			this.b(url.y(), 1, "");
			bool append = (!notify || this.p) && marker.j() != 0;
			if (!append)
			{
				parts.Clear();
			}
			this.ParsePartList(notify, parts);
			append = this.TryReadTextOrNonNull("/json/nextPartNumber", true, marker);
			if (!append)
			{
				marker.D();
			}
		}

		/// <summary>
		/// apiUrl and downloadUrl are required, and code 600 is thrown if either can't be read. The
		/// remaining fields are copied into accountState only when present and not null. The token
		/// goes both to accountState and to authToken, and capabilities are joined with commas.
		/// </summary>
		private void ParseAuthorizationResponse()
		{
			bool complete = this.TryReadText("/json/apiUrl", this.apiUrl) && this.TryReadText("/json/downloadUrl", this.downloadUrl);
			if (!complete)
			{
				throw new EdiException(600, "The server's response did not include the required information.");
			}
			bool skip = !this.MatchesPath("/json/accountId");
			if (!skip)
			{
				this.accountState.SetPathText(this.GetCurrentText());
			}
			skip = !this.MatchesPath("/json/allowed/bucketId") || this.IsNullLiteral();
			if (!skip)
			{
				this.accountState.SetQueryText(this.GetCurrentText());
			}
			skip = !this.MatchesPath("/json/allowed/bucketName") || this.IsNullLiteral();
			if (!skip)
			{
				this.accountState.SetFilterText(this.GetCurrentText());
			}
			skip = !this.MatchesPath("/json/allowed/namePrefix") || this.IsNullLiteral();
			if (!skip)
			{
				this.accountState.SetSortText(this.GetCurrentText());
			}
			skip = !this.MatchesPath("/json/authorizationToken");
			if (!skip)
			{
				this.accountState.SetGroupText(this.GetCurrentText());
				this.authToken.dRo(this.GetCurrentText());
			}
			skip = !this.MatchesPath("/json/allowed/capabilities");
			if (!skip)
			{
				StringList capabilities = new StringList();
				this.AddItemTexts(capabilities);
				this.w(capabilities, ",", base.T);
				this.accountState.SetSelectText(base.T.y());
			}
			skip = !this.MatchesPath("/json/absoluteMinimumPartSize");
			if (!skip)
			{
				this.accountState.SetStartPosition(this.ReadLong());
			}
			// The recommended size always updates accountState. ekv and simpleUploadLimit are
			// reset only when ekv is -1 or credentialsChanged is set. Example: 100000000 gives ekv
			// 100000000 and a limit of 200000000. A value above 2147483647 caps ekv at 2147483647,
			// while the limit still doubles the full long.
			skip = !this.MatchesPath("/json/recommendedPartSize");
			if (!skip)
			{
				long partSize = this.ReadLong();
				this.accountState.SetEndPosition(partSize);
				skip = this.ekv != -1 && !this.credentialsChanged;
				if (!skip)
				{
					this.ekv = (partSize > 2147483647 ? Int32.MaxValue : (int)partSize);
					this.simpleUploadLimit = 2 * partSize;
					this.credentialsChanged = false;
				}
			}
		}

		/// <summary>
		/// Each bucket becomes a SpanState with PathText as id, QueryText as type, SortText as name
		/// and StartPosition as revision. It is added to buckets and forwarded. bucketInfo entries
		/// are handled only when withMetadata is true and the object has items, and they are added
		/// to metadataItems only when keepMetadata is true.
		/// </summary>
		private void ParseBuckets(bool withMetadata, bool keepMetadata)
		{
			this.AppendRaw("/json/buckets");
			TextBuffer path = new TextBuffer();
			int count = this.GetItemCount();
			for (int i = 1; i <= count; i++)
			{
				this.AppendIndexed("/json/buckets", i);
				// The value of base.GetContextValue right after AppendIndexed is kept in path, and
				// each field lookup for this bucket combines path with the field name.
				path.dRo(base.GetContextValue());
				SpanState bucket = new SpanState();
				bool skip = !this.MatchesCombinedPath(path.y(), "/bucketId");
				if (!skip)
				{
					bucket.SetPathText(this.GetCurrentText());
				}
				skip = !this.MatchesCombinedPath(path.y(), "/bucketType");
				if (!skip)
				{
					bucket.SetQueryText(this.GetCurrentText());
				}
				skip = !this.MatchesCombinedPath(path.y(), "/bucketName");
				if (!skip)
				{
					bucket.SetSortText(this.GetCurrentText());
				}
				skip = !this.MatchesCombinedPath(path.y(), "/revision");
				if (!skip)
				{
					bucket.SetStartPosition(this.ReadLong());
				}
				this.buckets.Add(bucket);
				this.ForwardBucketUpdate(bucket.GetPathText(), bucket.GetSortText(), bucket.GetQueryText(), bucket.GetStartPosition());
				skip = !withMetadata || !this.MatchesCombinedPath(path.y(), "/bucketInfo") || !(this.GetItemCount() > 0);
				if (!skip)
				{
					path.dRo(base.GetContextValue());
					this.ParseMetadata(path.y(), bucket.GetPathText(), "", (keepMetadata ? this.metadataItems : null));
				}
			}
		}

		/// <summary>
		/// Each listed file is parsed, added to files and forwarded with its fields in
		/// ForwardFileInfo order. With listWithMetadata set, its fileInfo entries are forwarded
		/// with the bucket id as owner and the file id.
		/// </summary>
		private void ParseFileList()
		{
			this.AppendRaw("/json/files");
			TextBuffer path = new TextBuffer();
			int count = this.GetItemCount();
			for (int i = 1; i <= count; i++)
			{
				this.AppendIndexed("/json/files", i);
				path.dRo(base.GetContextValue());
				CursorState file = new CursorState();
				this.ParseFileInfo(path.y(), file);
				this.files.Add(file);
				this.ForwardFileInfo(file.GetPrefixText(), file.GetTypeText(), file.GetKeyText(), file.GetOffset(), file.GetValueText(), file.GetBeginPosition(), file.GetEndPosition(), file.GetNamespaceText(), file.GetTextValue());
				bool skip = !this.listWithMetadata || !this.MatchesCombinedPath(path.y(), "/fileInfo") || !(this.GetItemCount() > 0);
				if (!skip)
				{
					path.dRo(base.GetContextValue());
					this.ParseMetadata(path.y(), file.GetKeyText(), file.GetPrefixText(), null);
				}
			}
		}

		/// <summary>
		/// Maps fields as follows: bucketId to KeyText, contentType to ValueText, uploadTimestamp
		/// to BeginPosition, fileId to PrefixText, action to NamespaceText, contentMd5 to
		/// LocalText, src_last_modified_millis to EndPosition, fileName to TypeText, contentSha1 to
		/// TextValue, contentLength to Offset. Null values leave the field unset, and a contentSha1
		/// for which base.BF("none", text) returns 0 is also skipped.
		/// </summary>
		private void ParseFileInfo(string path, CursorState file)
		{
			bool skip = !this.MatchesCombinedPath(path, "/bucketId");
			if (!skip)
			{
				file.SetKeyText(this.GetCurrentText());
			}
			skip = !this.MatchesCombinedPath(path, "/contentType") || this.IsNullLiteral();
			if (!skip)
			{
				file.SetValueText(this.GetCurrentText());
			}
			skip = !this.MatchesCombinedPath(path, "/uploadTimestamp");
			if (!skip)
			{
				file.SetBeginPosition(this.ReadLong());
			}
			skip = !this.MatchesCombinedPath(path, "/fileId") || this.IsNullLiteral();
			if (!skip)
			{
				file.SetPrefixText(this.GetCurrentText());
			}
			skip = !this.MatchesCombinedPath(path, "/action");
			if (!skip)
			{
				file.SetNamespaceText(this.GetCurrentText());
			}
			skip = !this.MatchesCombinedPath(path, "/contentMd5") || this.IsNullLiteral();
			if (!skip)
			{
				file.SetLocalText(this.GetCurrentText());
			}
			skip = !this.MatchesCombinedPath(path, "/fileInfo/src_last_modified_millis") || this.IsNullLiteral();
			if (!skip)
			{
				file.SetEndPosition(this.ReadLong());
			}
			skip = !this.MatchesCombinedPath(path, "/fileName");
			if (!skip)
			{
				file.SetTypeText(this.GetCurrentText());
			}
			skip = !this.MatchesCombinedPath(path, "/contentSha1") || this.IsNullLiteral() || base.BF("none", this.GetCurrentText()) == 0;
			if (!skip)
			{
				file.SetTextValue(this.GetCurrentText());
			}
			skip = !this.MatchesCombinedPath(path, "/contentLength");
			if (!skip)
			{
				file.SetOffset(this.ReadLong());
			}
		}

		/// <summary>
		/// Visits each entry under path. An entry is added to items only when items isn't null, and
		/// it is forwarded only when base.b(ownerId) is positive.
		/// </summary>
		private void ParseMetadata(string path, string ownerId, string fileId, ObjectList items)
		{
			bool notify = base.b(ownerId) > 0;
			this.AppendRaw(path);
			int count = this.GetItemCount();
			for (int i = 1; i <= count; i++)
			{
				this.AppendIndexed(path, i);
				bool noItems = items == null;
				if (!noItems)
				{
					TextSlots item = new TextSlots();
					item.SetFirstText(this.GetCurrentName());
					item.SetSecondText(this.GetCurrentText());
					items.Add(item);
				}
				bool skip = !notify;
				if (!skip)
				{
					this.ForwardHeaderUpdate(ownerId, fileId, this.GetCurrentName(), this.GetCurrentText());
				}
			}
		}

		/// <summary>
		/// Maps fields as follows: uploadTimestamp to StartPosition, contentMd5 to PrimaryText,
		/// partNumber to Level, contentSha1 to SecondaryText, contentLength to LastPosition.
		/// FinishLargeFile reads SecondaryText to build partSha1Array.
		/// </summary>
		private void ParsePartList(bool notify, ObjectList parts)
		{
			this.AppendRaw("/json/parts");
			TextBuffer path = new TextBuffer();
			int count = this.GetItemCount();
			for (int i = 1; i <= count; i++)
			{
				this.AppendIndexed("/json/parts", i);
				path.dRo(base.GetContextValue());
				ScopeState part = new ScopeState();
				bool skip = !this.MatchesCombinedPath(path.y(), "/uploadTimestamp");
				if (!skip)
				{
					part.SetStartPosition(this.ReadLong());
				}
				skip = !this.MatchesCombinedPath(path.y(), "/contentMd5") || this.IsNullLiteral();
				if (!skip)
				{
					part.SetPrimaryText(this.GetCurrentText());
				}
				skip = !this.MatchesCombinedPath(path.y(), "/partNumber");
				if (!skip)
				{
					part.SetLevel(this.ReadInteger());
				}
				skip = !this.MatchesCombinedPath(path.y(), "/contentSha1");
				if (!skip)
				{
					part.SetSecondaryText(this.GetCurrentText());
				}
				skip = !this.MatchesCombinedPath(path.y(), "/contentLength");
				if (!skip)
				{
					part.SetLastPosition(this.ReadLong());
				}
				parts.Add(part);
				skip = !notify;
				if (!skip)
				{
					this.ForwardPartUpload(part.GetLevel(), part.GetPrimaryText(), part.GetLastPosition(), part.GetStartPosition(), part.GetSecondaryText());
				}
			}
		}

		/// <summary>
		/// url first holds the operation URL and is then overwritten with uploadUrl from the reply.
		/// The id is the large file's id for parts and the bucket id otherwise.
		/// </summary>
		private void GetUploadUrl(string id, bool forPart, TextBuffer url, TextBuffer token)
		{
			this.BuildApiUrl((forPart ? "b2_get_upload_part_url" : "b2_get_upload_url"), url);
			base.yn((forPart ? "fileId" : "bucketId"), id);
			this.b(url.y(), 1, "");
			this.AppendRaw("/json/uploadUrl");
			url.dRo(this.GetCurrentText());
			this.AppendRaw("/json/authorizationToken");
			token.dRo(this.GetCurrentText());
		}

		/// <summary>
		/// Returns the finished large file's id. When largeFileId already holds a value, for
		/// example after ParseResumableUploadState, no new file is started and the restored
		/// partNumber is kept. The resumable fields and base.elc are cleared only after
		/// FinishLargeFile succeeds, so after an exception BuildResumableUploadState can still
		/// report the progress.
		/// </summary>
		private string UploadLargeFile(string bucketId, string fileName, long size)
		{
			TextBuffer tempPath = new TextBuffer();
			bool tempCreated = false;
			string fileId;
			try
			{
				base.elk = true;
				this.zz();
				bool resuming = this.largeFileId.j() > 0;
				bool skip = resuming;
				if (!skip)
				{
					this.largeFileId.dRo(this.StartLargeFile(bucketId, fileName));
					this.partNumber = 1;
				}
				// Part uploading is skipped when base.elc is already at least size, so a restored
				// upload that sent everything moves straight to FinishLargeFile.
				skip = base.elc >= size;
				if (!skip)
				{
					// No temporary copy is made when zC() is false, or when size is at most 0 and
					// base.elh is null. Otherwise size is measured again from the temporary file.
					skip = size <= 0 && base.elh == null || !this.zC();
					if (!skip)
					{
						this.ja(tempPath);
						this.P(tempPath.y(), true, this.dataBuffer, base.elh);
						tempCreated = true;
						size = this.jr(tempPath.y());
					}
					// A new part URL and token are fetched unless both are already held, for
					// example after a restore with 4 fields.
					skip = this.uploadPartUrl.j() != 0 && this.uploadPartAuthToken.j() != 0;
					if (!skip)
					{
						this.GetUploadUrl(this.largeFileId.y(), true, this.uploadPartUrl, this.uploadPartAuthToken);
					}
					this.c(size, this.dataBuffer, tempPath.y());
				}
				// base.T keeps the id because the fields that hold it are cleared next.
				this.FinishLargeFile(this.largeFileId.y());
				base.T.dRo(this.largeFileId.y());
				base.elc = 0;
				this.partNumber = 0;
				this.uploadPartUrl.D();
				this.uploadPartAuthToken.D();
				this.largeFileId.D();
				fileId = base.T.y();
			}
			finally
			{
				base.elk = false;
				if (tempCreated)
				{
					base.jc(tempPath.y());
				}
				this.ResetRequest();
			}
			return fileId;
		}

		/// <summary>
		/// Mirrors the temporary-file rule of UploadLargeFile. The SHA-1 header is computed before
		/// sending, and ju(tempPath) chooses between sending dataBuffer through SendBody and
		/// calling b with no body. zp() and removal of the temporary file always run.
		/// </summary>
		private void SendUpload(string url, string token, bool useTempFile)
		{
			this.zY();
			TextBuffer tempPath = new TextBuffer();
			bool tempCreated = false;
			long size = this.jk(this.dataBuffer);
			bool sendBuffer;
			if (useTempFile && (size > 0 || base.elh != null) && this.zC())
			{
				this.ja(tempPath);
				this.P(tempPath.y(), true, this.dataBuffer, base.elh);
				tempCreated = true;
				size = this.jr(tempPath.y());
			}
			try
			{
				this.jS(size);
				this.ComputeSha1(tempPath.y(), null, base.T);
				base.yr("X-Bz-Content-Sha1", base.T.y());
				base.dWz(token);
				sendBuffer = this.ju(tempPath.y());
				if (sendBuffer)
				{
					this.SendBody(url, 2, this.dataBuffer.dlv(), this.dataBuffer.dSd(), true);
				}
				else
				{
					this.b(url, 2, "");
				}
			}
			finally
			{
				this.zp();
				if (tempCreated)
				{
					this.jc(tempPath.y());
				}
			}
		}

		/// <summary>
		/// The SHA-1 is computed once and reused. On code 702, a new part URL and token are fetched
		/// and the part is sent one more time with retryingPart set. A second failure, or any other
		/// code, propagates. partNumber advances only after a part is sent, so the retry uses the
		/// same number.
		/// </summary>
		protected internal override void UploadPartWithRetry(ByteBuffer part, long offset)
		{
			TextBuffer sha1 = new TextBuffer();
			try
			{
				try
				{
					this.ComputeSha1("", part, sha1);
					this.UploadPart(part, sha1.y());
				}
				catch (EdiException ex)
				{
					if (ex.G() == 702)
					{
						this.retryingPart = true;
						this.ResetRequest();
						this.GetUploadUrl(this.largeFileId.y(), true, this.uploadPartUrl, this.uploadPartAuthToken);
						this.UploadPart(part, sha1.y());
					}
					else
					{
						throw;
					}
				}
			}
			finally
			{
				this.retryingPart = false;
				this.ResetRequest();
			}
		}

		/// <summary>
		/// requestKind 3 means a token error clears the part URL and token and maps to 702, which
		/// UploadPartWithRetry answers by fetching new ones. base.elc and partNumber change only
		/// after SendBody returns.
		/// </summary>
		private void UploadPart(ByteBuffer part, string sha1)
		{
			this.requestKind = 3;
			base.dWz(this.uploadPartAuthToken.y());
			this.yy("X-Bz-Part-Number", this.partNumber);
			this.yr("X-Bz-Content-Sha1", sha1);
			this.SendBody(this.uploadPartUrl.y(), 2, part.dlv(), part.dSd(), true);
			base.elc += part.dSd();
			this.partNumber++;
		}

		/// <summary>
		/// Passes queryParameters and any key=value pairs after ? in url to base.yn, trims result
		/// at ?, then appends elj entries. Example: a=1&amp;b=&amp;=c&amp;d gives a with 1, d with
		/// empty, and b= with empty as the whole key, because = is split only when a character
		/// follows it. =c is dropped.
		/// </summary>
		private void BuildRequestUrl(string url, TextBuffer result)
		{
			result.dRo(url);
			result.e();
			for (int i = 0; i < this.queryParameters.Count; i++)
			{
				QueryParameter parameter = (QueryParameter)this.queryParameters[i];
				base.yn(parameter.f(), parameter.b());
			}
			int queryStart = result.dTT('?');
			bool noQuery = queryStart <= -1;
			if (!noQuery)
			{
				StringList pairs = new StringList();
				this.e(result.dTx(queryStart + 1), "&", pairs);
				result.e(0, queryStart);
				TextBuffer key = new TextBuffer();
				TextBuffer value = new TextBuffer();
				for (int i = 0; i < pairs.r(); i++)
				{
					key.dRo(pairs.dCh(i));
					int separator = key.dTT('=');
					bool hasValue = separator >= 0 && separator < key.j() - 1;
					if (!hasValue)
					{
						value.D();
					}
					else
					{
						bool emptyKey = separator <= 0;
						if (!emptyKey)
						{
							value.dRo(key.dTx(separator + 1));
							key.e(0, separator);
						}
						else
						{
							continue;
						}
					}
					base.yn(key.y(), value.y());
				}
			}
			// The first elj entry is preceded by ? and the rest by &, with each name and value
			// added through dTp.
			for (int i = 0; i < this.elj.Count; i++)
			{
				QueryParameter parameter = (QueryParameter)this.elj[i];
				result.dRz(i > 0 ? '&' : '?');
				result.dTp(parameter.f());
				result.dRz('=');
				result.dTp(parameter.b());
			}
		}

		/// <summary>
		/// Splits otherHeaders on CRLF into HeaderEntry items in eli. A line with a colon starts a
		/// new entry split at that colon. A colon-less line is passed to the previous entry's X
		/// after a single space, and it is ignored when no entry exists yet.
		/// </summary>
		protected internal void ParseResponseHeaders()
		{
			TextBuffer line = new TextBuffer();
			EdiPathParser reader = new EdiPathParser();
			HeaderEntry header = null;
			reader.e(this.otherHeaders.y(), "\r\n");
			reader.H(true);
			while (reader.M())
			{
				line.dRo(reader.b());
				int colon = line.dTT(':');
				bool continuation = colon < 0;
				if (!continuation)
				{
					header = new HeaderEntry();
					header.K(line.y(), colon);
					line.dTo(colon + 1);
					line.K();
					header.n(line.y());
					this.eli.Add(header);
					continue;
				}
				bool noHeader = (header == null);
				if (!noHeader)
				{
					line.K();
					header.X(" ");
					header.X(line.y());
				}
			}
		}

		/// <summary>
		/// Writes each eli entry as its f(), ": ", its b() and CRLF, then hands the whole text to
		/// dim.
		/// </summary>
		private void FormatRequestHeaders()
		{
			TextBuffer text = new TextBuffer();
			QueryParameter header = null;
			for (int i = 0; i < this.eli.Count; i++)
			{
				header = (QueryParameter)this.eli[i];
				text.dRu(header.f());
				text.dRu(": ");
				text.dRu(header.b());
				text.dRu("\r\n");
			}
			base.dim(text.y());
		}

		/// <summary>
		/// A negative length means the whole array. Only requestKind 0 adds authToken. The steps
		/// run in order: URL, folding otherHeaders into eli, header text, then sending. The finally
		/// block skips zz() while elk is set, always calls zv(), and resets per-request state.
		/// </summary>
		protected internal override void SendBody(string url, int method, byte[] data, int length, bool flag)
		{
			bool hasLength = length >= 0;
			if (!hasLength)
			{
				length = data.Length;
			}
			TextBuffer fullUrl = new TextBuffer();
			try
			{
				bool ownToken = !(this.requestKind == 0);
				if (!ownToken)
				{
					this.dWz(this.authToken.y());
				}
				this.BuildRequestUrl(url, fullUrl);
				this.ParseResponseHeaders();
				this.FormatRequestHeaders();
				this.jS(fullUrl.y());
				this.b(data, 0, length);
				this.Z(method, flag);
			}
			finally
			{
				bool keepOpen = base.elk;
				if (!keepOpen)
				{
					this.zz();
				}
				this.zv();
				this.ResetRequest();
			}
		}

		/// <summary>
		/// requestKind always returns to 0. During a part retry only eli and queryParameters are
		/// cleared, instead of calling base.ResetRequest. Every credential and header setter then
		/// receives an empty string.
		/// </summary>
		protected internal override void ResetRequest()
		{
			this.requestKind = 0;
			bool fullReset = !this.retryingPart;
			if (!fullReset)
			{
				this.eli.Clear();
				this.queryParameters.Clear();
			}
			else
			{
				base.ResetRequest();
			}
			this.dWp("");
			this.dWv("");
			this.dWz("");
			this.dWo("");
			this.dim("");
			this.dWu("");
		}

		/// <summary>
		/// Builds "Server Error [code]" plus ": message" from the JSON body, or uses a fixed text
		/// if parsing throws, then picks an exception code from words that dTQ finds in that text.
		/// It always throws. Example: expired_auth_token during UploadPart clears the part URL and
		/// token and throws 702.
		/// </summary>
		protected internal override void ParseErrorResponse(TextBuffer response)
		{
			TextBuffer message = new TextBuffer();
			base.ConfigureSecondaryWriter();
			try
			{
				this.secondaryWriter.dhF(response.y());
				this.secondaryWriter.xt();

				this.secondaryWriter.dkg("/json/code");
				message.t("Server Error [%s]", this.GetCurrentText());
				bool noMessage = !this.MatchesPath("/json/message") || this.IsNullLiteral();
				if (!noMessage)
				{
					message.f(": %s", this.GetCurrentText());
				}
			}
			catch (System.Exception)
			{
				message.dRo("Unable to parse the response error from the received data.");
			}
			// For token errors, the code depends on requestKind: 0 calls authToken.D() and keeps
			// 700, 1 gives 701, 2 gives 702, and 3 drops the part URL and token and gives 702. Any
			// other kind, such as -1, keeps 700.
			bool notAuthError = !message.dTQ("bad_auth_token") && !message.dTQ("expired_auth_token");
			if (!notAuthError)
			{
				int code = 700;
				switch (this.requestKind)
				{
				case 0:
					{
						this.authToken.D();
						break;
					}
				case 1:
					{
						code = 701;
						break;
					}
				case 2:
					{
						code = 702;
						break;
					}
				case 3:
					{
						this.uploadPartAuthToken.D();
						this.uploadPartUrl.D();
						code = 702;
						break;
					}
				}
				throw new EdiException(code, message.y());
			}
			// Code 702 is thrown here only when the message contains both service_unavailable and
			// busy. With just one of them, the checks continue.
			bool notBusy = !message.dTQ("service_unavailable") || !message.dTQ("busy");
			if (!notBusy)
			{
				throw new EdiException(702, message.y());
			}
			// unauthorized or unsupported gives 603. Every remaining message falls through to 600.
			bool notUnauthorized = !message.dTQ("unauthorized") && !message.dTQ("unsupported");
			if (!notUnauthorized)
			{
				throw new EdiException(603, message.y());
			}
			throw new EdiException(600, message.y());
		}

		/// <summary>
		/// Each Forward method passes its arguments unchanged to listener and does nothing when
		/// there is no listener.
		/// </summary>
		public void ForwardFileUpdate(string first, string second, string third, string fourth, string fifth, long value)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.ForwardFileUpdate(first, second, third, fourth, fifth, value);
			}
		}

		public void ForwardBucketUpdate(string bucketId, string bucketName, string bucketType, long revision)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.ForwardBucketUpdate(bucketId, bucketName, bucketType, revision);
			}
		}

		/// <summary>
		/// ParseFileList supplies fileId, fileName, bucketId, contentLength, contentType,
		/// uploadTimestamp, src_last_modified_millis, action and contentSha1 in this order.
		/// </summary>
		public void ForwardFileInfo(string fileId, string fileName, string bucketId, long contentLength, string contentType, long uploadTimestamp, long lastModified, string action, string contentSha1)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.ForwardFileInfo(fileId, fileName, bucketId, contentLength, contentType, uploadTimestamp, lastModified, action, contentSha1);
			}
		}

		public override void ForwardPartRetry(int first, int second, bool[] flags)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.ForwardPartRetry(first, second, flags);
			}
		}

		public void ForwardHeaderUpdate(string ownerId, string fileId, string name, string value)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.ForwardHeaderUpdate(ownerId, fileId, name, value);
			}
		}

		/// <summary>
		/// ParsePartList passes contentLength as first and uploadTimestamp as second.
		/// </summary>
		public void ForwardPartUpload(int partNumber, string contentMd5, long first, long second, string contentSha1)
		{
			bool noListener = this.listener == null;
			if (!noListener)
			{
				this.listener.ForwardPartUpload(partNumber, contentMd5, first, second, contentSha1);
			}
		}
	}
}
