/*
 * Handles Azure Blob Storage requests for containers and blobs. Settings kept in fields shape each
 * request's URL, headers and body. Operations such as CopyBlob, CreateBlob, DeleteBlob, ListBlobs
 * and PutBlockList build a request and send it, then parse the response into the blobs,
 * containers, metadata, prefix and copy-status fields. SendRawRequest merges query parameters,
 * builds headers from otherHeaders, chooses an authorization value, sends, and resets response
 * state in finally. A large block-blob upload runs through UploadInBlocks, WriteChunk and
 * PutBlock, which share esm, esv, uploadBlobName and blockList, and ends with PutBlockList.
 * Results are also forwarded to an owner that implements IBlobEvents.
 */
using System;
namespace Compression {
	internal class BlobStorageClient : StorageClientBase, IBlobEvents, IFileRequestHandler, IRequestSettings {
		/// <summary>
		/// Holds -1 until CommitBlockList stores B applied to the x-ms-blob-committed-block-count
		/// response header; ReadProperty only reads it.
		/// </summary>
		private long appendedBlockCount;
		private bool autoAddBlocks;
		private bool encodeBlockIds;
		private bool includeSnapshots;
		private bool includeSoftDeleted;
		private bool includeUncommittedBlobs;
		/// <summary>
		/// Reset to -1 by InitializeDefaults and only read here, through the LeaseBreakPeriod name
		/// in ReadProperty.
		/// </summary>
		private int leaseBreakPeriod;
		private bool listWithMetadata;
		/// <summary>
		/// -1 keeps maxresults off list requests, since ListBlobs and ListContainers pass
		/// maxResults &gt; 0 as the condition; SetMaxResults limits any other value to 1-5000.
		/// </summary>
		private int maxResults;
		private bool sendMetadata;
		private bool sendMetadataOnCopy;
		private bool sendMetadataOnPutBlockList;
		private bool sendMetadataOnSnapshot;
		/// <summary>
		/// Size threshold CreateBlob compares a block blob's data size against; larger data goes
		/// through UploadInBlocks, and -1 turns the threshold off.
		/// </summary>
		private long simpleUploadLimit;
		private bool storePrefixList;
		private bool useSsl;
		private RequestSigner signer;
		private OAuthClient oauthClient;
		private ObjectList extraList = new ObjectList();
		private ObjectList blobs = new ObjectList();
		/// <summary>
		/// BlockListEntry items that PutBlockList writes into its request body; filled by
		/// AddBlockListEntry, by ParseBlockListString and by PutBlock when autoAddBlocks is set.
		/// </summary>
		private ObjectList blockList = new ObjectList();
		private ObjectList containers = new ObjectList();
		private ObjectList metadata = new ObjectList();
		private ObjectList pageRanges = new ObjectList();
		/// <summary>
		/// NameValuePair items that AddExtraQueryParameters adds to every request sent through
		/// SendRawRequest.
		/// </summary>
		private ObjectList extraQueryParameters = new ObjectList();
		private TextBuilder accountKey = new TextBuilder();
		private TextBuilder accountName = new TextBuilder();
		private TextBuilder apiVersion = new TextBuilder();
		private UploadBuffer uploadBuffer = new UploadBuffer();
		private TextBuilder delimiter = new TextBuilder();
		private TextBuilder blobMarker = new TextBuilder();
		/// <summary>
		/// Separator ParseBlockListString splits on; InitializeDefaults sets it to a comma.
		/// </summary>
		private TextBuilder blockListSeparator = new TextBuilder();
		private TextBuilder containerName = new TextBuilder();
		private TextBuilder containerMarker = new TextBuilder();
		private TextBuilder copyId = new TextBuilder();
		private TextBuilder copyProgress = new TextBuilder();
		private TextBuilder copySourceUrl = new TextBuilder();
		private TextBuilder copyStatus = new TextBuilder();
		private TextBuilder copyStatusDescription = new TextBuilder();
		private TextBuilder endpointSuffix = new TextBuilder();
		private TextBuilder ifMatch = new TextBuilder();
		private TextBuilder leaseId = new TextBuilder();
		private TextBuilder dateFormat = new TextBuilder();
		private TextBuilder prefix = new TextBuilder();
		/// <summary>
		/// BlobPrefix names collected by ParseBlobList while storePrefixList is true, and kept
		/// across pages while blobMarker is non-empty.
		/// </summary>
		private StringList prefixList = new StringList();
		private TextBuilder previousSnapshot = new TextBuilder();
		private TextBuilder sharedAccessSignature = new TextBuilder();
		private TextBuilder snapshot = new TextBuilder();
		private TextBuilder clientRequestId = new TextBuilder();
		/// <summary>
		/// Extra headers as CRLF-separated lines, parsed into est by BuildRequestHeaders;
		/// PutBlockList empties it during its property fetch.
		/// </summary>
		private TextBuilder otherHeaders = new TextBuilder();
		/// <summary>
		/// Stays null unless the owner implements IBlobEvents, and each Notify method drops its
		/// call while it is null.
		/// </summary>
		private IBlobEvents eventSink = null;
		/// <summary>
		/// Blob name WriteChunk sends to; UploadInBlocks sets it before calling y and clears it in
		/// its finally block.
		/// </summary>
		private TextBuilder uploadBlobName = new TextBuilder();
		/// <summary>
		/// Only the owner decides whether events are forwarded. The OAuth client gets this instance
		/// as its third argument and three empty strings before the defaults are applied.
		/// </summary>
		public BlobStorageClient(object owner, object context) : base(owner, context) {
			bool notEvents = !(owner is IBlobEvents);
			if (!notEvents) {
				eventSink = (IBlobEvents)owner;
			}
			signer = new RequestSigner(context);
			oauthClient = new OAuthClient(null, context, this);
			oauthClient.l("", "", "");
			InitializeDefaults();
		}
		/// <summary>
		/// Shared by the constructor and Reset, so a field that needs a default must be set here or
		/// it keeps its old value across Reset.
		/// </summary>
		private void InitializeDefaults() {
			appendedBlockCount = -1L;
			autoAddBlocks = true;
			encodeBlockIds = true;
			esf = 104857600;
			includeSnapshots = false;
			includeSoftDeleted = false;
			includeUncommittedBlobs = false;
			leaseBreakPeriod = -1;
			listWithMetadata = false;
			maxResults = -1;
			prefixList.c();
			esz = true;
			sendMetadata = false;
			sendMetadataOnCopy = false;
			sendMetadataOnPutBlockList = false;
			sendMetadataOnSnapshot = false;
			simpleUploadLimit = 268435456L;
			storePrefixList = false;
			useSsl = true;
			accountKey.D();
			extraList.Clear();
			accountName.D();
			// Sent as x-ms-version on every request through BuildRequestHeaders.
			apiVersion.o("2019-12-12");
			blobs.Clear();
			uploadBuffer.a();
			delimiter.D();
			blobMarker.D();
			blockList.Clear();
			blockListSeparator.o(",");
			containerName.D();
			containers.Clear();
			containerMarker.D();
			copyId.D();
			copyProgress.D();
			copySourceUrl.D();
			copyStatus.D();
			copyStatusDescription.D();
			dateFormat.D();
			endpointSuffix.o(".core.windows.net");
			ifMatch.D();
			leaseId.D();
			metadata.Clear();
			uploadBlobName.D();
			prefix.D();
			previousSnapshot.D();
			pageRanges.Clear();
			extraQueryParameters.Clear();
			sharedAccessSignature.D();
			snapshot.D();
			clientRequestId.D();
			otherHeaders.D();
			oauthClient.l("", "", "");
		}
		public void SetAccountKey(string value) {
			accountKey.o(value);
		}
		public void SetAccountName(string value) {
			accountName.o(value);
		}
		public string GetApiVersion() {
			string value = apiVersion.e();
			return value;
		}
		public void SetApiVersion(string value) {
			apiVersion.o(value);
		}
		public void SetClientRequestId(string value) {
			clientRequestId.o(value);
		}
		public ObjectList GetBlobs() {
			ObjectList value = blobs;
			return value;
		}
		public void SetDelimiter(string value) {
			delimiter.o(value);
		}
		public string GetBlobMarker() {
			string value = blobMarker.e();
			return value;
		}
		public void SetContainerName(string value) {
			containerName.o(value);
			containerName.Q("/", "");
			containerName.B();
		}
		public string GetContainerMarker() {
			string value = containerMarker.e();
			return value;
		}
		public string GetEndpointSuffix() {
			string value = endpointSuffix.e();
			return value;
		}
		/// <summary>
		/// The value goes through v() first. If a() is then 0, the default suffix is put back;
		/// otherwise, when f("/") holds, r(0, a() - 1) is applied before BuildUrl appends its own
		/// '/'.
		/// </summary>
		public void SetEndpointSuffix(string value) {
			endpointSuffix.o(value);
			endpointSuffix.v();
			bool flag = !(endpointSuffix.a() == 0);
			if (!flag) {
				endpointSuffix.o(".core.windows.net");
			} else {
				flag = !endpointSuffix.f("/");
				if (!flag) {
					endpointSuffix.r(0, endpointSuffix.a() - 1);
				}
			}
		}
		private int GetMaxResults() {
			int value = maxResults;
			return value;
		}
		private void SetMaxResults(int value) {
			// Accepts -1 or 1 through 5000. For example, 0, -5 and 5001 throw 202, while -1, 1 and
			// 5000 are stored.
			bool valid = (value == -1 || value >= 1) && !(value > 5000);
			if (!valid) {
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
			}
			maxResults = value;
		}
		public string GetPrefix() {
			string value = prefix.e();
			return value;
		}
		public void SetPrefix(string value) {
			prefix.o(value);
		}
		public string GetSharedAccessSignature() {
			string value = sharedAccessSignature.e();
			return value;
		}
		public long GetSimpleUploadLimit() {
			long value = simpleUploadLimit;
			return value;
		}
		public void SetSimpleUploadLimit(long value) {
			// Accepts -1 up to 5368709120 (5 × 1024³, the 5 GB cap CreateBlob reports); -2 or
			// 5368709121 throws 202.
			bool valid = value >= -1L && !(value > 5368709120L);
			if (!valid) {
				throw new EdiException(202, "Invalid SimpleUploadLimit value.");
			}
			simpleUploadLimit = value;
		}
		public bool GetStorePrefixList() {
			bool value = storePrefixList;
			return value;
		}
		public void SetStorePrefixList(bool value) {
			storePrefixList = value;
		}
		/// <summary>
		/// InitializeDefaults runs after base.Reset, so the values it sets for esf and esz are the
		/// ones that remain.
		/// </summary>
		public override void Reset() {
			base.Reset();
			InitializeDefaults();
		}
		/// <summary>
		/// Tests property names one after another with reader.a(name). For a settable name, X()
		/// chooses between returning the current value as text and storing the value from
		/// reader.m(), a(), e() or f(); a store then falls through to the final empty result.
		/// Booleans come back as "True" or "False". Read-only names are tested as a(name) and X()
		/// together, so when X() is false they match nothing here and end up at base.ReadProperty.
		/// </summary>
		protected internal override string ReadProperty(JsonReader reader) {
			int index;
			BlobProperties blob;
			string result;
			bool flag = !reader.a("APIVersion");
			if (!flag) {
				flag = !reader.X();
				if (!flag) {
					result = GetApiVersion();
					return result;
				}
				SetApiVersion(reader.m());
			} else {
				flag = !reader.a("AppendedBlockCount") || !reader.X();
				if (!flag) {
					result = appendedBlockCount.ToString();
					return result;
				}
				flag = !reader.a("AutoAddBlocks");
				if (!flag) {
					flag = !reader.X();
					if (!flag) {
						result = autoAddBlocks ? "True" : "False";
						return result;
					}
					autoAddBlocks = reader.a();
				} else {
					// Indexed blob properties take their index from reader.i(). With three listed
					// blobs, indexes 0 to 2 are read, and 3 or -1 throws 605.
					flag = !reader.a("BlobAccessTier") || !reader.X();
					if (!flag) {
						index = reader.i();
						flag = index >= 0 && index < blobs.Count;
						if (!flag) {
							throw new EdiException(605, "Invalid index.");
						}
						result = ((BlobProperties)blobs[index]).f();
						return result;
					}
					flag = !reader.a("BlobAccessTierChanged") || !reader.X();
					if (!flag) {
						index = reader.i();
						flag = index >= 0 && index < blobs.Count;
						if (!flag) {
							throw new EdiException(605, "Invalid index.");
						}
						result = ((BlobProperties)blobs[index]).y();
						return result;
					}
					flag = !reader.a("BlobAccessTierInferred") || !reader.X();
					if (!flag) {
						index = reader.i();
						flag = index >= 0 && index < blobs.Count;
						if (!flag) {
							throw new EdiException(605, "Invalid index.");
						}
						result = ((BlobProperties)blobs[index]).T() ? "True" : "False";
						return result;
					}
					flag = !reader.a("BlobArchiveStatus") || !reader.X();
					if (!flag) {
						index = reader.i();
						flag = index >= 0 && index < blobs.Count;
						if (!flag) {
							throw new EdiException(605, "Invalid index.");
						}
						result = ((BlobProperties)blobs[index]).a();
						return result;
					}
					// For settable indexed properties the index is checked before X(), so a bad
					// index fails whether the value is read or set.
					flag = !reader.a("BlobCacheControl");
					if (!flag) {
						index = reader.i();
						flag = index >= 0 && index < blobs.Count;
						if (!flag) {
							throw new EdiException(605, "Invalid index.");
						}
						blob = (BlobProperties)blobs[index];
						flag = !reader.X();
						if (!flag) {
							result = blob.Q();
							return result;
						}
						blob.T(reader.m());
					} else {
						flag = !reader.a("BlobContentLanguage");
						if (!flag) {
							index = reader.i();
							flag = index >= 0 && index < blobs.Count;
							if (!flag) {
								throw new EdiException(605, "Invalid index.");
							}
							blob = (BlobProperties)blobs[index];
							flag = !reader.X();
							if (!flag) {
								result = blob.B();
								return result;
							}
							blob.w(reader.m());
						} else {
							flag = !reader.a("BlobRetentionDaysLeft") || !reader.X();
							if (!flag) {
								index = reader.i();
								flag = index >= 0 && index < blobs.Count;
								if (!flag) {
									throw new EdiException(605, "Invalid index.");
								}
								result = ((BlobProperties)blobs[index]).JQ().ToString();
								return result;
							}
							flag = !reader.a("BlobSoftDeleteTime") || !reader.X();
							if (!flag) {
								index = reader.i();
								flag = index >= 0 && index < blobs.Count;
								if (!flag) {
									throw new EdiException(605, "Invalid index.");
								}
								result = ((BlobProperties)blobs[index]).Jl();
								return result;
							}
							flag = !reader.a("BlockListStringSeparator");
							if (!flag) {
								flag = !reader.X();
								if (!flag) {
									result = blockListSeparator.e();
									return result;
								}
								blockListSeparator.o(reader.m());
							} else {
								flag = !reader.a("CopyId") || !reader.X();
								if (!flag) {
									result = copyId.e();
									return result;
								}
								flag = !reader.a("CopyProgress") || !reader.X();
								if (!flag) {
									result = copyProgress.e();
									return result;
								}
								flag = !reader.a("CopyStatus") || !reader.X();
								if (!flag) {
									result = copyStatus.e();
									return result;
								}
								flag = !reader.a("CopySourceURL");
								if (!flag) {
									flag = !reader.X();
									if (!flag) {
										result = copySourceUrl.e();
										return result;
									}
									copySourceUrl.o(reader.m());
								} else {
									flag = !reader.a("CopyStatusDesc") || !reader.X();
									if (!flag) {
										result = copyStatusDescription.e();
										return result;
									}
									flag = !reader.a("EncodeBlockIds");
									if (!flag) {
										flag = !reader.X();
										if (!flag) {
											result = encodeBlockIds ? "True" : "False";
											return result;
										}
										encodeBlockIds = reader.a();
									} else {
										flag = !reader.a("Endpoint");
										if (!flag) {
											flag = !reader.X();
											if (!flag) {
												result = GetEndpointSuffix();
												return result;
											}
											SetEndpointSuffix(reader.m());
										} else {
											flag = !reader.a("IfMatch");
											if (!flag) {
												flag = !reader.X();
												if (!flag) {
													result = ifMatch.e();
													return result;
												}
												ifMatch.o(reader.m());
											} else {
												flag = !reader.a("IncludeSnapshots");
												if (!flag) {
													flag = !reader.X();
													if (!flag) {
														result = includeSnapshots ? "True" : "False";
														return result;
													}
													includeSnapshots = reader.a();
												} else {
													flag = !reader.a("IncludeSoftDeleted");
													if (!flag) {
														flag = !reader.X();
														if (!flag) {
															result = includeSoftDeleted ? "True" : "False";
															return result;
														}
														includeSoftDeleted = reader.a();
													} else {
														flag = !reader.a("IncludeUncommittedBlobs");
														if (!flag) {
															flag = !reader.X();
															if (!flag) {
																result = includeUncommittedBlobs ? "True" : "False";
																return result;
															}
															includeUncommittedBlobs = reader.a();
														} else {
															flag = !reader.a("LastStringToSign") || !reader.X();
															if (!flag) {
																result = signer.T();
																return result;
															}
															flag = !reader.a("LeaseBreakPeriod") || !reader.X();
															if (!flag) {
																result = leaseBreakPeriod.ToString();
																return result;
															}
															flag = !reader.a("ListWithMetadata");
															if (!flag) {
																flag = !reader.X();
																if (!flag) {
																	result = listWithMetadata ? "True" : "False";
																	return result;
																}
																listWithMetadata = reader.a();
															} else {
																flag = !reader.a("MaxResults");
																if (!flag) {
																	flag = !reader.X();
																	if (!flag) {
																		result = GetMaxResults().ToString();
																		return result;
																	}
																	// Passes through SetMaxResults, so an out-of-range
																	// value throws 202 instead of being stored.
																	SetMaxResults(reader.e());
																} else {
																	flag = !reader.a("PageRangeCleared") || !reader.X();
																	if (!flag) {
																		index = reader.i();
																		flag = index >= 0 && index < pageRanges.Count;
																		if (!flag) {
																			throw new EdiException(605, "Invalid index.");
																		}
																		result = ((PageRangeEntry)pageRanges[index]).j() ? "True" : "False";
																		return result;
																	}
																	// Reads from prefixList, which only fills while
																	// StorePrefixList is true; PrefixCount gives the
																	// upper bound for the index.
																	flag = !reader.a("Prefix") || !reader.X();
																	if (!flag) {
																		index = reader.i();
																		flag = index >= 0 && index < prefixList.a();
																		if (!flag) {
																			throw new EdiException(605, "Invalid index.");
																		}
																		result = prefixList.w(index);
																		return result;
																	}
																	flag = !reader.a("PrefixCount") || !reader.X();
																	if (!flag) {
																		result = prefixList.a().ToString();
																		return result;
																	}
																	flag = !reader.a("PreviousSnapshot");
																	if (!flag) {
																		flag = !reader.X();
																		if (!flag) {
																			result = previousSnapshot.e();
																			return result;
																		}
																		previousSnapshot.o(reader.m());
																	} else {
																		flag = !reader.a("SendMetadata");
																		if (!flag) {
																			flag = !reader.X();
																			if (!flag) {
																				result = sendMetadata ? "True" : "False";
																				return result;
																			}
																			sendMetadata = reader.a();
																		} else {
																			flag = !reader.a("SendMetadataOnCopy");
																			if (!flag) {
																				flag = !reader.X();
																				if (!flag) {
																					result = sendMetadataOnCopy ? "True" : "False";
																					return result;
																				}
																				sendMetadataOnCopy = reader.a();
																			} else {
																				flag = !reader.a("SendMetadataOnPutBlockList");
																				if (!flag) {
																					flag = !reader.X();
																					if (!flag) {
																						result = sendMetadataOnPutBlockList ? "True" : "False";
																						return result;
																					}
																					sendMetadataOnPutBlockList = reader.a();
																				} else {
																					flag = !reader.a("SendMetadataOnSnapshot");
																					if (!flag) {
																						flag = !reader.X();
																						if (!flag) {
																							result = sendMetadataOnSnapshot ? "True" : "False";
																							return result;
																						}
																						sendMetadataOnSnapshot = reader.a();
																					} else {
																						flag = !reader.a("SharedAccessSignature");
																						if (!flag) {
																							flag = !reader.X();
																							if (!flag) {
																								result = sharedAccessSignature.e();
																								return result;
																							}
																							sharedAccessSignature.o(reader.m());
																						} else {
																							flag = !reader.a("SimpleUploadLimit");
																							if (!flag) {
																								flag = !reader.X();
																								if (!flag) {
																									result = GetSimpleUploadLimit().ToString();
																									return result;
																								}
																								// SetSimpleUploadLimit applies the same range check
																								// to values set through this path.
																								SetSimpleUploadLimit(reader.f());
																							} else {
																								flag = !reader.a("StorePrefixList");
																								if (!flag) {
																									flag = !reader.X();
																									if (!flag) {
																										result = GetStorePrefixList() ? "True" : "False";
																										return result;
																									}
																									SetStorePrefixList(reader.a());
																								} else {
																									flag = !reader.a("DateFormat");
																									if (!flag) {
																										flag = !reader.X();
																										if (!flag) {
																											result = dateFormat.e();
																											return result;
																										}
																										dateFormat.o(reader.m());
																									} else {
																										// Names the OAuth client claims through D(reader)
																										// are answered by its v(reader) before LogLevel and
																										// the base class are tried.
																										flag = oauthClient == null || !oauthClient.D(reader);
																										if (!flag) {
																											result = oauthClient.v(reader);
																											return result;
																										}
																										// For LogLevel, the non-X() path passes the reader
																										// to oauthClient.v and then to the base class, so
																										// both see the value.
																										flag = !reader.a("LogLevel");
																										if (!flag) {
																											flag = !reader.X();
																											if (!flag) {
																												result = base.ReadProperty(reader);
																												return result;
																											}
																											oauthClient.v(reader);
																											result = base.ReadProperty(reader);
																											return result;
																										}
																										result = base.ReadProperty(reader);
																										return result;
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
			// Reached after any successful set, which returns the empty string.
			result = "";
			return result;
		}
		/// <summary>
		/// id is first checked through tn with its message. Types 0, 1 and 2 are the committed,
		/// uncommitted and latest forms FormatBlockListType writes, and any other type throws 202.
		/// Duplicate ids are appended as they come.
		/// </summary>
		public void AddBlockListEntry(string id, int blockListType) {
			tn(id, "Id must be specified when calling this method.");
			BlockListEntry entry;
			bool valid = blockListType >= 0 && !(blockListType > 2);
			if (!valid) {
				throw new EdiException(202, "BlockListType must be 0, 1, or 2.");
			}
			entry = new BlockListEntry();
			entry.o(id);
			entry.s(blockListType);
			blockList.Add(entry);
		}
		public string CopyBlob(string sourceBlob, string destBlob, string destContainer) {
			TextBuilder url;
			bool previousSsl;
			string result;
			// Without CopySourceURL the source is a blob in Container, so Container and SrcBlob
			// are both required. With it, only a destination container from Container or
			// DestContainer is needed.
			bool flag = !(copySourceUrl.a() == 0);
			if (!flag) {
				RequireContainer();
				aq(sourceBlob, "SrcBlob must be specified when calling this method.", true);
			} else {
				flag = containerName.a() != 0 || ((StringHelper)this).P(destContainer) != 0;
				if (!flag) {
					throw new EdiException(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
				}
			}
			aq(destBlob, "DestBlob must be specified when calling this method.", true);
			url = new TextBuilder();
			flag = copySourceUrl.a() <= 0;
			if (!flag) {
				r("x-ms-copy-source", copySourceUrl.e());
			} else {
				// The source URL is built with https forced, and finally restores the previous
				// useSsl even when BuildUrl throws 603 for an empty account.
				previousSsl = useSsl;
				useSsl = true;
				try {
					BuildUrl(containerName.e(), sourceBlob, url);
				} finally {
					useSsl = previousSsl;
				}
				// The snapshot joins with '?' when gT finds no '?' in the built URL and with '&'
				// otherwise. For example, a URL already carrying a SAS query gets &snapshot=
				// added.
				flag = snapshot.a() <= 0;
				if (!flag) {
					url.w((url.gT('?') == -1) ? "?snapshot=" : "&snapshot=");
					url.gX(snapshot.e());
				}
				r("x-ms-copy-source", url.e());
			}
			// DestContainer wins over Container when P reports it non-empty. The chosen name goes
			// through eta and B() before the destination URL is built into the same url builder.
			eta.o(((StringHelper)this).P(destContainer) > 0 ? destContainer : containerName.e());
			eta.B();
			BuildUrl(eta.e(), destBlob, url);
			Q("x-ms-lease-id", leaseId.e());
			flag = !sendMetadataOnCopy;
			if (!flag) {
				AddMetadataHeaders(metadata);
			}
			// When esh is false the request carries If-None-Match: *, which under HTTP rules lets
			// it succeed only if the destination does not exist yet; otherwise IfMatch is passed
			// to Q.
			flag = esh;
			if (!flag) {
				r("If-None-Match", "*");
			} else {
				Q("If-Match", ifMatch.e());
			}
			N(url.e(), 5, "");
			// The copy fields are refreshed from the response through ReadCopyStatus. CopyId is
			// returned only when copyStatus.u("pending") is true, and the empty string otherwise.
			ReadCopyStatus();
			result = copyStatus.u("pending") ? copyId.e() : "";
			return result;
		}
		public void CreateBlob(string blob, int blobType, long pageBlobSize) {
			RequireContainer();
			aq(blob, "Blob must be specified when calling this method.", true);
			long dataSize;
			TextBuilder message, url;
			bool flag = blobType >= 0 && !(blobType > 2);
			if (!flag) {
				throw new EdiException(202, "BlobType must be 0, 1, or 2.");
			}
			// A page blob (type 1) needs a size of zero or a multiple of 512: 1024 passes, while
			// 1000 and -512 throw 202. Other types ignore pageBlobSize.
			flag = blobType != 1 || pageBlobSize >= 0L && pageBlobSize % 512L == 0L;
			if (!flag) {
				throw new EdiException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
			}
			dataSize = 0L;
			flag = !(blobType == 0);
			if (!flag) {
				tm();
				dataSize = tv(uploadBuffer);
				// Only a limit of -1 caps direct uploads. With limit -1 a 6 GiB payload throws
				// here; with the default 268435456 the same payload is later routed to
				// UploadInBlocks.
				flag = simpleUploadLimit != -1L || !(dataSize > 5368709120L);
				if (!flag) {
					message = new TextBuilder();
					message.o("When performing a direct upload,  upload data size cannot be greater than ");
					message.D(5L);
					message.w(" GB.");
					throw new EdiException(202, message.e());
				}
				// A positive esm sends the call straight to UploadInBlocks before any create
				// headers are set, and UploadInBlocks compares esm with dataSize.
				flag = esm <= 0L;
				if (!flag) {
					UploadInBlocks(blob, dataSize);
					return;
				}
			}
			url = new TextBuilder();
			BuildUrl(containerName.e(), blob, url);
			FormatBlobType(blobType, eta);
			r("x-ms-blob-type", eta.e());
			Q("x-ms-lease-id", leaseId.e());
			flag = !(blobType == 1);
			if (!flag) {
				this.k("x-ms-blob-content-length", pageBlobSize);
			}
			flag = !sendMetadata;
			if (!flag) {
				AddMetadataHeaders(metadata);
			}
			flag = esh;
			if (!flag) {
				r("If-None-Match", "*");
			} else {
				Q("If-Match", ifMatch.e());
			}
			// A block blob within the limit goes out with this request through UploadContent.
			// Above the limit, the request is sent without data and UploadInBlocks follows: with
			// limit 268435456, 300000000 bytes take the block path while 1000 bytes do not. Page
			// and append blobs are created with no data.
			flag = !(blobType == 0);
			if (!flag) {
				flag = dataSize <= simpleUploadLimit || simpleUploadLimit == -1L;
				if (!flag) {
					N(url.e(), 5, "");
					UploadInBlocks(blob, dataSize);
				} else {
					UploadContent(url.e(), true);
				}
			} else {
				N(url.e(), 5, "");
			}
		}
		/// <summary>
		/// restype=container is added to the account URL plus container name. Metadata headers are
		/// included only when sendMetadata is set.
		/// </summary>
		public void CreateContainer() {
			RequireContainer();
			TextBuilder url = new TextBuilder();
			BuildUrl(containerName.e(), "", url);
			tW("restype", "container");
			bool flag = !sendMetadata;
			if (!flag) {
				AddMetadataHeaders(metadata);
			}
			N(url.e(), 5, "");
		}
		public void DeleteBlob(string blob, int deleteAction) {
			RequireContainer();
			aq(blob, "Blob must be specified when calling this method.", true);
			TextBuilder url;
			// When a snapshot is set, DeleteAction is neither validated nor used, and only the
			// snapshot query parameter is sent. Otherwise 0 sends no x-ms-delete-snapshots header,
			// 1 sends only and 2 sends include.
			bool flag = snapshot.a() != 0 || deleteAction >= 0 && !(deleteAction > 2);
			if (!flag) {
				throw new EdiException(202, "DeleteAction must be 0, 1, or 2.");
			}
			url = new TextBuilder();
			BuildUrl(containerName.e(), blob, url);
			Q("x-ms-lease-id", leaseId.e());
			Q("If-Match", ifMatch.e());
			flag = snapshot.a() <= 0;
			if (!flag) {
				tW("snapshot", snapshot.e());
			} else {
				flag = deleteAction < 1;
				if (!flag) {
					r("x-ms-delete-snapshots", deleteAction == 1 ? "only" : "include");
				}
			}
			N(url.e(), 6, "");
		}
		public void DeleteContainer() {
			RequireContainer();
			TextBuilder url = new TextBuilder();
			BuildUrl(containerName.e(), "", url);
			tW("restype", "container");
			Q("x-ms-lease-id", leaseId.e());
			Q("If-Match", ifMatch.e());
			N(url.e(), 6, "");
		}
		/// <summary>
		/// Sends the blob URL with the snapshot parameter, lease and If-Match headers, and the
		/// range text tS writes. tx and td are turned on for the send, and tG runs in finally.
		/// uploadBuffer is then passed to P with true.
		/// </summary>
		public void SnapshotBlob(string blob) {
			RequireContainer();
			aq(blob, "Blob must be specified when calling this method.", true);
			TextBuilder url = new TextBuilder();
			TextBuilder range = new TextBuilder();
			BuildUrl(containerName.e(), blob, url);
			tt("snapshot", snapshot.e());
			Q("x-ms-lease-id", leaseId.e());
			Q("If-Match", ifMatch.e());
			tS(range);
			Q("x-ms-range", range.e());
			try {
				tx(true);
				td(true);
				v(url.e(), 1, "", false);
			} finally {
				tG();
			}
			P(uploadBuffer, true);
		}
		/// <summary>
		/// The lease id is sent only when no snapshot is set. The properties fetched for the blob
		/// (and snapshot, if any) replace blobs with that single entry, and metadata is replaced
		/// with the returned x-ms-meta- headers, so earlier listing results are dropped.
		/// </summary>
		public void CommitBlockList(string blob) {
			RequireContainer();
			aq(blob, "Blob must be specified when calling this method.", true);
			Q("If-Match", ifMatch.e());
			BlobProperties properties;
			MetadataEntry2 entry;
			bool flag = !(snapshot.a() == 0);
			if (!flag) {
				Q("x-ms-lease-id", leaseId.e());
			}
			properties = new BlobProperties();
			FetchBlobProperties(blob, snapshot.e(), properties);
			ReadCopyStatus();
			appendedBlockCount = B(tA("x-ms-blob-committed-block-count"));
			blobs.Clear();
			blobs.Add(properties);
			metadata.Clear();
			ReadMetadataHeaders(metadata);
			NotifyBlob(properties.Jm(), properties.r(), properties.Jz(), properties.JG(), properties.l(), properties.Ji(), properties.Jf(), properties.Jr(), properties.Jy(), properties.JB(), properties.JT(), properties.Ja());
			// NotifyInvalidName is raised for every metadata entry read from the headers, using
			// the container, blob name and snapshot of the fetched properties.
			for (int entryIndex = 0; entryIndex < metadata.Count; entryIndex++) {
				entry = (MetadataEntry2)metadata[entryIndex];
				NotifyInvalidName(containerName.e(), properties.Jm(), properties.JG(), entry.r(), entry.Q());
			}
		}
		public void ListBlobs() {
			RequireContainer();
			TextBuilder url = new TextBuilder();
			BuildUrl(containerName.e(), "", url);
			tW("restype", "container");
			tW("comp", "list");
			tt("marker", blobMarker.e());
			tt("prefix", prefix.e());
			tt("delimiter", delimiter.e());
			// A maxResults of -1 keeps maxresults out of the query.
			h((maxResults > 0), "maxresults", maxResults);
			// include values are added in a fixed order. For example, with listWithMetadata and
			// includeSnapshots set the joined text is metadata,snapshots; with none set, the empty
			// joined text goes to tt.
			StringList include = new StringList();
			bool flag = !includeSoftDeleted;
			if (!flag) {
				include.B("deleted");
			}
			flag = !listWithMetadata;
			if (!flag) {
				include.B("metadata");
			}
			flag = !includeSnapshots;
			if (!flag) {
				include.B("snapshots");
			}
			flag = !includeUncommittedBlobs;
			if (!flag) {
				include.B("uncommittedblobs");
			}
			this.j(include, ",", eta);
			tt("include", eta.e());
			N(url.e(), 1, "");
			// blobs is kept only when ery is set and this call used a non-empty marker, so paging
			// with ery accumulates entries while a first page starts from an empty list.
			flag = ery && blobMarker.a() != 0;
			if (!flag) {
				blobs.Clear();
			}
			// prefixList follows the same rule, driven by storePrefixList instead of ery.
			flag = storePrefixList && blobMarker.a() != 0;
			if (!flag) {
				prefixList.c();
			}
			ParseBlobList();
			// blobMarker takes NextMarker when h finds it and is cleared otherwise, so an empty
			// marker after the call leaves no page to continue from.
			flag = h("/EnumerationResults/NextMarker", blobMarker);
			if (!flag) {
				blobMarker.D();
			}
		}
		/// <summary>
		/// Follows the ListBlobs pattern at the account root, with no Container needed. Metadata is
		/// requested through X only when listWithMetadata is set, and containers is cleared unless
		/// ery is set and containerMarker was non-empty.
		/// </summary>
		public void ListContainers() {
			TextBuilder url = new TextBuilder();
			BuildUrl("", "", url);
			tW("comp", "list");
			tt("marker", containerMarker.e());
			tt("prefix", prefix.e());
			h((maxResults > 0), "maxresults", maxResults);
			this.X(listWithMetadata, "include", "metadata");
			N(url.e(), 1, "");
			bool flag = ery && containerMarker.a() != 0;
			if (!flag) {
				containers.Clear();
			}
			ParseContainerList();
			flag = h("/EnumerationResults/NextMarker", containerMarker);
			if (!flag) {
				containerMarker.D();
			}
		}
		public void PutBlockList(string blob, string blockListString) {
			RequireContainer();
			aq(blob, "BlockBlob must be specified when calling this method.", true);
			try {
				TextBuilder savedHeaders;
				BlobProperties properties;
				ObjectList existingMetadata;
				TextBuilder url;
				BlockListEntry entry;
				TextBuilder typeName;
				// Outside an upload (esv false), esv is set and tl called here. The finally block
				// clears esv and the response state either way, including when UploadInBlocks
				// called this.
				bool flag = esv;
				if (!flag) {
					esv = true;
					tl();
				}
				// otherHeaders is saved and emptied for the property fetch, then restored, so
				// custom headers reach the block list request but not the fetch.
				savedHeaders = new TextBuilder();
				properties = new BlobProperties();
				existingMetadata = new ObjectList();
				Q("If-Match", ifMatch.e());
				savedHeaders.gr(otherHeaders);
				otherHeaders.D();
				// Any exception from the fetch is swallowed, leaving properties and
				// existingMetadata as they were created, so the commit still goes ahead for a blob
				// with nothing to fetch.
				try {
					FetchBlobProperties(blob, "", properties);
					ReadMetadataHeaders(existingMetadata);
				} catch (System.Exception) {
				}
				otherHeaders.gr(savedHeaders);
				// A fetched blob whose Jz() type is not 0 is refused with 604; the empty
				// properties left by a failed fetch pass this check.
				flag = ((StringHelper)this).P(properties.Jm()) <= 0 || properties.Jz() == 0;
				if (!flag) {
					throw new EdiException(604, "The specified blob is not a block blob.");
				}
				ParseBlockListString(blockListString);
				url = new TextBuilder();
				BuildUrl(containerName.e(), blob, url);
				tW("comp", "blocklist");
				// Jy(), the value NotifyBlob receives as etag, is used over IfMatch when the fetch
				// returned one. This ties the commit to the blob state seen by the fetch.
				Q("If-Match", ((StringHelper)this).P(properties.Jy()) > 0 ? properties.Jy() : ifMatch.e());
				// Unless sendMetadataOnPutBlockList is set, the fetched metadata is sent back, so
				// the commit keeps the blob's existing metadata.
				AddMetadataHeaders(sendMetadataOnPutBlockList ? metadata : existingMetadata);
				flag = !properties.JT();
				if (!flag) {
					Q("x-ms-lease-id", leaseId.e());
				}
				// The six content headers are copied from the fetched properties unless
				// otherHeaders.gP("x-ms-blob-") is true.
				flag = otherHeaders.gP("x-ms-blob-");
				if (!flag) {
					Q("x-ms-blob-cache-control", properties.Q());
					Q("x-ms-blob-content-disposition", properties.m());
					Q("x-ms-blob-content-encoding", properties.G());
					Q("x-ms-blob-content-language", properties.B());
					Q("x-ms-blob-content-md5", properties.z());
					Q("x-ms-blob-content-type", properties.Ji());
				}
				// base.A.j("BlockList", "") starts the body. Each entry then goes to this.m under
				// its FormatBlockListType name, with the id passed through entry.j when
				// encodeBlockIds is set and raw otherwise.
				this.m();
				base.A.j("BlockList", "");
				typeName = new TextBuilder();
				for (int entryIndex = 0; entryIndex < blockList.Count; entryIndex++) {
					entry = (BlockListEntry)blockList[entryIndex];
					FormatBlockListType(entry.G(), false, typeName);
					flag = !encodeBlockIds;
					if (!flag) {
						entry.j(eta);
						this.m(typeName.e(), eta.e());
					} else {
						this.m(typeName.e(), entry.e());
					}
				}
				base.A.VG();
				base.A.Ve();
				N(url.e(), 5, base.A.e());
			} finally {
				esv = false;
				ResetResponseState();
			}
		}
		/// <summary>
		/// Names that X finds already prefixed are sent as they are; any other name gets x-ms-meta-
		/// in front, so owner is sent as x-ms-meta-owner.
		/// </summary>
		private void AddMetadataHeaders(ObjectList entries) {
			MetadataEntry2 entry;
			TextBuilder headerName = new TextBuilder();
			for (int entryIndex = 0; entryIndex < entries.Count; entryIndex++) {
				entry = (MetadataEntry2)entries[entryIndex];
				headerName.o(entry.r());
				bool hasPrefix = headerName.X("x-ms-meta-");
				if (!hasPrefix) {
					headerName.o("x-ms-meta-");
					headerName.w(entry.r());
				}
				r(headerName.e(), entry.Q());
			}
		}
		private void BuildUrl(string container, string blob, TextBuilder url) {
			bool flag = !(accountName.a() == 0);
			if (!flag) {
				throw new EdiException(603, "Account must be set.");
			}
			url.o(useSsl ? "https://" : "http://");
			url.w(accountName.e());
			url.w(".blob");
			url.w(endpointSuffix.e());
			url.i('/');
			flag = ((StringHelper)this).P(container) <= 0;
			if (!flag) {
				url.w(container);
				flag = ((StringHelper)this).P(blob) <= 0;
				if (!flag) {
					url.i('/');
					RequestSigner.B(blob, url);
				}
			}
			AppendSharedAccessSignature(url);
		}
		/// <summary>
		/// An empty string leaves blockList untouched, which is how UploadInBlocks commits the
		/// blocks its chunks added. Otherwise blockList is cleared and rebuilt: with separator ',',
		/// the string C:a1,U:b2,L:c3 gives a1 as type 0, b2 as type 1 and c3 as type 2. An item
		/// without one of those prefixes, or with P(item) of 2 or less such as a bare C:, throws
		/// 202 and leaves the list partly rebuilt.
		/// </summary>
		private void ParseBlockListString(string value) {
			StringList items;
			string item;
			int blockListType;
			bool flag = !(((StringHelper)this).P(value) == 0);
			if (flag) {
				items = new StringList();
				S(value, blockListSeparator.e(), items, false, false, true);
				flag = !(items.a() == 0);
				if (!flag) {
					throw new EdiException(202, "Malformed block list string.");
				}
				blockList.Clear();
				for (int itemIndex = 0; itemIndex < items.a(); itemIndex++) {
					item = items.w(itemIndex);
					flag = !(e("C:", item, 2) == 0);
					if (!flag) {
						blockListType = 0;
					} else {
						flag = !(e("U:", item, 2) == 0);
						if (!flag) {
							blockListType = 1;
						} else {
							flag = !(e("L:", item, 2) == 0);
							if (!flag) {
								blockListType = 2;
							} else {
								throw new EdiException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
							}
						}
					}
					flag = ((StringHelper)this).P(item) > 2;
					if (!flag) {
						throw new EdiException(202, "Malformed block string; each item must include a block Id.");
					}
					AddBlockListEntry(StringUtil2.Vk(item, 2), blockListType);
				}
			}
		}
		/// <summary>
		/// Returns value unchanged when DateFormat is empty or value is empty. Otherwise
		/// DateFormatter reads it with sourceFormat and writes it with the DateFormat text. Every
		/// caller passes the HTTP date pattern of Last-Modified.
		/// </summary>
		private string FormatDate(string value, string sourceFormat, TextBuilder targetFormat) {
			DateFormatter formatter;
			string result;
			bool flag = targetFormat.a() != 0 && value.Length != 0;
			if (!flag) {
				result = value;
			} else {
				formatter = new DateFormatter(value, sourceFormat);
				result = formatter.u(targetFormat.e());
			}
			return result;
		}
		/// <summary>
		/// Sends the blob URL with snapshotId through tt, then fills properties from the response
		/// headers. Callers read further headers, such as the copy status, after it returns.
		/// </summary>
		protected internal void FetchBlobProperties(string blob, string snapshotId, BlobProperties properties) {
			TextBuilder url = new TextBuilder();
			BuildUrl(containerName.e(), blob, url);
			tt("snapshot", snapshotId);
			N(url.e(), 3, "");
			ReadBlobPropertiesFromHeaders(blob, snapshotId, properties);
		}
		/// <summary>
		/// AppendBlob gives 2, PageBlob gives 1, and anything else, including an empty value, gives
		/// 0; this reverses FormatBlobType.
		/// </summary>
		private int ParseBlobType(string value) {
			int result;
			bool flag = !(this.j(value, "AppendBlob") == 0);
			if (!flag) {
				result = 2;
			} else {
				flag = !(this.j(value, "PageBlob") == 0);
				if (!flag) {
					result = 1;
				} else {
					result = 0;
				}
			}
			return result;
		}
		private void FormatBlobType(int blobType, TextBuilder result) {
			int value = blobType;
			switch (value) {
			case 2:
				result.o("AppendBlob");
				break;
			case 1:
				result.o("PageBlob");
				break;
			default:
				result.o("BlockBlob");
				break;
			}
		}
		/// <summary>
		/// forQuery picks the lower-case forms all, uncommitted and committed over the element
		/// names PutBlockList writes. Any type other than 1 or 2 falls to the committed form.
		/// </summary>
		private void FormatBlockListType(int blockListType, bool forQuery, TextBuilder result) {
			int value = blockListType;
			switch (value) {
			case 2:
				result.o(forQuery ? "all" : "Latest");
				break;
			case 1:
				result.o(forQuery ? "uncommitted" : "Uncommitted");
				break;
			default:
				result.o(forQuery ? "committed" : "Committed");
				break;
			}
		}
		/// <summary>
		/// broken gives 4, breaking 3, expired 2, leased 1, and any other text 0.
		/// </summary>
		private int ParseLeaseState(string value) {
			int result;
			bool flag = !(this.j(value, "broken") == 0);
			if (!flag) {
				result = 4;
			} else {
				flag = !(this.j(value, "breaking") == 0);
				if (!flag) {
					result = 3;
				} else {
					flag = !(this.j(value, "expired") == 0);
					if (!flag) {
						result = 2;
					} else {
						flag = !(this.j(value, "leased") == 0);
						if (!flag) {
							result = 1;
						} else {
							result = 0;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// container gives 2, blob gives 1, and any other text, such as an absent value, gives 0.
		/// </summary>
		private int ParsePublicAccess(string value) {
			int result;
			bool flag = !(this.j(value, "container") == 0);
			if (!flag) {
				result = 2;
			} else {
				flag = !(this.j(value, "blob") == 0);
				if (!flag) {
					result = 1;
				} else {
					result = 0;
				}
			}
			return result;
		}
		/// <summary>
		/// properties.i() runs before the fields are filled from the named headers. The sequence
		/// number is read only when the type just stored through yM is 1, so yM must be set before
		/// the check.
		/// </summary>
		private void ReadBlobPropertiesFromHeaders(string blob, string snapshotId, BlobProperties properties) {
			properties.i();
			properties.y(tA("x-ms-access-tier"));
			properties.i(tA("x-ms-access-tier-change-time"));
			properties.Q(o("true", tA("x-ms-access-tier-inferred")) == 0);
			properties.o(tA("x-ms-archive-status"));
			properties.T(tA("Cache-Control"));
			properties.r(containerName.e());
			properties.h(tA("Content-Disposition"));
			properties.v(tA("Content-Encoding"));
			properties.w(tA("Content-Language"));
			properties.c(B(tA("Content-Length")));
			properties.u(tA("Content-MD5"));
			properties.e(tA("Content-Type"));
			properties.f(tA("x-ms-creation-time"));
			properties.s(tA("ETag"));
			properties.yL(o("locked", tA("x-ms-lease-status")) == 0);
			properties.yy(o("infinite", tA("x-ms-lease-duration")) == 0);
			properties.yi(ParseLeaseState(tA("x-ms-lease-state")));
			properties.yA(FormatDate(tA("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
			properties.yQ(blob);
			properties.yo(snapshotId);
			properties.yM(ParseBlobType(tA("x-ms-blob-type")));
			bool flag = !(properties.Jz() == 1);
			if (!flag) {
				properties.yg(B(tA("x-ms-blob-sequence-number")));
			}
		}
		/// <summary>
		/// Visits the items under /EnumerationResults/Blobs with 1-based indexes. Blob items become
		/// BlobProperties appended to blobs and reported through NotifyBlob. BlobPrefix items go to
		/// NotifyPrefix and are stored only with storePrefixList. Items with other names are
		/// skipped.
		/// </summary>
		private void ParseBlobList() {
			TextBuilder listContainer = new TextBuilder();
			int count;
			TextBuilder path;
			BlobProperties properties;
			int metadataCount;
			// The listing's ContainerName value is used when i finds it, and the Container
			// property otherwise.
			bool flag = i("/EnumerationResults", "ContainerName", listContainer);
			if (!flag) {
				listContainer.gr(containerName);
			}
			base.i("/EnumerationResults/Blobs");
			count = base.N();
			path = new TextBuilder();
			for (int itemIndex = 1; itemIndex <= count; itemIndex++) {
				base.e("/EnumerationResults/Blobs", itemIndex);
				flag = !(this.j("Blob", this.c()) == 0);
				if (!flag) {
					path.o(this.u());
					properties = new BlobProperties();
					properties.r(listContainer.e());
					// Each field is set only when its element is found, so a missing element
					// leaves the value BlobProperties starts with.
					flag = !v(path.e(), "/Properties/AccessTier");
					if (!flag) {
						properties.y(base.P());
					}
					flag = !v(path.e(), "/Properties/AccessTierChangeTime");
					if (!flag) {
						properties.i(base.P());
					}
					flag = !v(path.e(), "/Properties/AccessTierInferred");
					if (!flag) {
						properties.Q(base.y());
					}
					flag = !v(path.e(), "/Properties/ArchiveStatus");
					if (!flag) {
						properties.o(base.P());
					}
					flag = !v(path.e(), "/Properties/Cache-Control");
					if (!flag) {
						properties.T(base.P());
					}
					flag = !v(path.e(), "/Properties/Content-Disposition");
					if (!flag) {
						properties.h(base.P());
					}
					flag = !v(path.e(), "/Properties/Content-Encoding");
					if (!flag) {
						properties.v(base.P());
					}
					flag = !v(path.e(), "/Properties/Content-Language");
					if (!flag) {
						properties.w(base.P());
					}
					flag = !v(path.e(), "/Properties/Content-Length");
					if (!flag) {
						properties.c(z());
					}
					flag = !v(path.e(), "/Properties/Content-MD5");
					if (!flag) {
						properties.u(base.P());
					}
					flag = !v(path.e(), "/Properties/Content-Type");
					if (!flag) {
						properties.e(base.P());
					}
					flag = !v(path.e(), "/Properties/Creation-Time");
					if (!flag) {
						properties.f(base.P());
					}
					flag = !v(path.e(), "/Properties/Etag");
					if (!flag) {
						properties.s(base.P());
					}
					flag = !v(path.e(), "/Properties/LeaseStatus");
					if (!flag) {
						properties.yL(this.j("locked", base.P()) == 0);
					}
					flag = !v(path.e(), "/Properties/LeaseDuration");
					if (!flag) {
						properties.yy(this.j("infinite", base.P()) == 0);
					}
					flag = !v(path.e(), "/Properties/LeaseState");
					if (!flag) {
						properties.yi(ParseLeaseState(base.P()));
					}
					flag = !v(path.e(), "/Properties/RemainingRetentionDays");
					if (!flag) {
						properties.yJ(w());
					}
					flag = !v(path.e(), "/Properties/Last-Modified");
					if (!flag) {
						properties.yA(FormatDate(base.P(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
					}
					flag = !v(path.e(), "/Name");
					if (!flag) {
						properties.yQ(base.P());
					}
					flag = !v(path.e(), "/Properties/x-ms-blob-sequence-number");
					if (!flag) {
						properties.yg(z());
					}
					flag = !v(path.e(), "/Snapshot");
					if (!flag) {
						properties.yo(base.P());
					}
					flag = !v(path.e(), "/Deleted");
					if (!flag) {
						properties.yT(base.y());
					}
					flag = !v(path.e(), "/Properties/DeletedTime");
					if (!flag) {
						properties.yp(base.P());
					}
					flag = !v(path.e(), "/Properties/BlobType");
					if (!flag) {
						properties.yM(ParseBlobType(base.P()));
					}
					blobs.Add(properties);
					NotifyBlob(properties.Jm(), properties.r(), properties.Jz(), properties.JG(), properties.l(), properties.Ji(), properties.Jf(), properties.Jr(), properties.Jy(), properties.JB(), properties.JT(), properties.Ja());
					// With listWithMetadata and a non-empty Metadata element, path moves to that
					// element. NotifyInvalidName is raised for each child for which
					// this.j("x-ms-invalid-name", c()) is nonzero.
					flag = !listWithMetadata || !v(path.e(), "/Metadata") || !(base.N() > 0);
					if (!flag) {
						path.o(this.u());
						metadataCount = base.N();
						for (int entryIndex = 1; entryIndex <= metadataCount; entryIndex++) {
							base.e(path.e(), entryIndex);
							flag = !(this.j("x-ms-invalid-name", this.c()) == 0);
							if (flag) {
								NotifyInvalidName(properties.r(), properties.Jm(), properties.JG(), this.c(), base.P());
							}
						}
					}
				} else {
					flag = !(this.j("BlobPrefix", this.c()) == 0);
					if (!flag) {
						this.j("/EnumerationResults/Blobs", itemIndex, "/Name");
						flag = !storePrefixList;
						if (!flag) {
							prefixList.B(base.P());
						}
						NotifyPrefix(base.P());
					}
				}
			}
		}
		/// <summary>
		/// Walks /EnumerationResults/Containers the same way ParseBlobList walks blobs: it fills
		/// ContainerProperties, appends them to containers and calls NotifyContainer. Metadata
		/// children are reported with empty blob and snapshot arguments.
		/// </summary>
		private void ParseContainerList() {
			base.i("/EnumerationResults/Containers");
			int count = base.N();
			TextBuilder path = new TextBuilder();
			for (int itemIndex = 1; itemIndex <= count; itemIndex++) {
				base.e("/EnumerationResults/Containers", itemIndex);
				path.o(this.u());
				ContainerProperties properties = new ContainerProperties();
				int metadataCount;
				bool flag = !v(path.e(), "/Properties/Etag");
				if (!flag) {
					properties.m(base.P());
				}
				flag = !v(path.e(), "/Properties/HasImmutabilityPolicy");
				if (!flag) {
					properties.e(base.y());
				}
				flag = !v(path.e(), "/Properties/HasLegalHold");
				if (!flag) {
					properties.G(base.y());
				}
				flag = !v(path.e(), "/Properties/LeaseStatus");
				if (!flag) {
					properties.h(this.j("locked", base.P()) == 0);
				}
				flag = !v(path.e(), "/Properties/LeaseDuration");
				if (!flag) {
					properties.v(this.j("infinite", base.P()) == 0);
				}
				flag = !v(path.e(), "/Properties/LeaseState");
				if (!flag) {
					properties.P(ParseLeaseState(base.P()));
				}
				flag = !v(path.e(), "/Properties/Last-Modified");
				if (!flag) {
					properties.l(FormatDate(base.P(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
				}
				flag = !v(path.e(), "/Name");
				if (!flag) {
					properties.B(base.P());
				}
				flag = !v(path.e(), "/Properties/PublicAccess");
				if (!flag) {
					properties.r(ParsePublicAccess(base.P()));
				}
				containers.Add(properties);
				NotifyContainer(properties.P(), properties.v(), properties.e(), properties.G(), properties.h());
				flag = !listWithMetadata || !v(path.e(), "/Metadata") || !(base.N() > 0);
				if (!flag) {
					path.o(this.u());
					metadataCount = base.N();
					for (int entryIndex = 1; entryIndex <= metadataCount; entryIndex++) {
						base.e(path.e(), entryIndex);
						flag = !(this.j("x-ms-invalid-name", this.c()) == 0);
						if (flag) {
							NotifyInvalidName(properties.P(), "", "", this.c(), base.P());
						}
					}
				}
			}
		}
		/// <summary>
		/// All four copy fields are overwritten from the response headers on each call.
		/// </summary>
		private void ReadCopyStatus() {
			copyId.o(tA("x-ms-copy-id"));
			copyProgress.o(tA("x-ms-copy-progress"));
			copyStatus.o(tA("x-ms-copy-status"));
			copyStatusDescription.o(tA("x-ms-copy-status-description"));
		}
		/// <summary>
		/// Appends to target without clearing it. Only headers for which X("x-ms-meta-") holds are
		/// kept, and 10 is the length of that prefix passed to c before the name is stored; a
		/// header x-ms-meta-owner is stored under the name owner.
		/// </summary>
		private void ReadMetadataHeaders(ObjectList target) {
			TextBuilder headerName = new TextBuilder();
			ObjectList headers = mx();
			for (int headerIndex = 0; headerIndex < headers.Count; headerIndex++) {
				HttpHeader header = (HttpHeader)headers[headerIndex];
				headerName.o(header.m());
				MetadataEntry2 entry;
				bool flag = !headerName.X("x-ms-meta-");
				if (!flag) {
					headerName.c(10);
					entry = new MetadataEntry2();
					entry.X(headerName.e());
					entry.P(header.e());
					target.Add(entry);
				}
			}
		}
		/// <summary>
		/// encodedId is cleared and refilled on each call: from tW on the id and P(blockId) when
		/// encodeBlockIds is set, raw otherwise. A null buffer sends the pending upload through
		/// UploadContent instead of the raw path. With autoAddBlocks the raw id, not the encoded
		/// one, is added as type 1, and PutBlockList encodes it again when it writes the body.
		/// </summary>
		private void PutBlock(string blob, string blockId, TextBuilder encodedId, UploadBuffer data) {
			TextBuilder url = new TextBuilder();
			BuildUrl(containerName.e(), blob, url);
			tW("comp", "block");
			encodedId.D();
			bool flag = !encodeBlockIds;
			if (!flag) {
				encodedId.tW(blockId, ((StringHelper)this).P(blockId));
			} else {
				encodedId.o(blockId);
			}
			tW("blockid", encodedId.e());
			Q("x-ms-lease-id", leaseId.e());
			flag = data == null;
			if (!flag) {
				SendRawRequest(url.e(), 5, data.v(), data.f(), false);
			} else {
				UploadContent(url.e(), false);
			}
			flag = !autoAddBlocks;
			if (!flag) {
				AddBlockListEntry(blockId, 1);
			}
		}
		private void UploadContent(string url, bool allowTempFile) {
			tm();
			TextBuilder tempFile = new TextBuilder();
			bool usedTempFile = false;
			long size = tv(uploadBuffer);
			bool sendRaw;
			// A temp file is used only when allowTempFile is true, IProxySettings.Q() holds, and
			// the size is positive or ess is non-null; the size then comes from that file through
			// th.
			bool flag = !allowTempFile || size <= 0L && ess == null || !((IProxySettings)this).Q();
			if (!flag) {
				tG(tempFile);
				this.X(tempFile.e(), true, uploadBuffer, ess);
				usedTempFile = true;
				size = th(tempFile.e());
			}
			// tP on the temp path decides between SendRawRequest with the buffer and N with the
			// length given to the signer.
			sendRaw = tP(tempFile.e());
			try {
				tB(size);
				flag = !sendRaw;
				if (!flag) {
					SendRawRequest(url, 5, uploadBuffer.v(), uploadBuffer.f(), false);
				} else {
					signer.r(size);
					N(url, 5, "");
				}
			} finally {
				// tv() and, when a temp file was made, te on its path run even if sending throws.
				tv();
				flag = !usedTempFile;
				if (!flag) {
					te(tempFile.e());
				}
			}
		}
		private void UploadInBlocks(string blob, long size) {
			TextBuilder tempFile = new TextBuilder();
			bool usedTempFile = false;
			bool previousSendMetadata = sendMetadataOnPutBlockList;
			bool previousEncode = encodeBlockIds;
			bool flag;
			try {
				// While esv is set, SendRawRequest skips tl after each block, so state set here
				// lasts until this method's finally block.
				esv = true;
				tl();
				// Blocks are sent only while esm is below size. At esm 0 the block list starts
				// empty, while a positive esm keeps the existing entries. If esm already covers
				// size, only the commit runs.
				flag = esm >= size;
				if (!flag) {
					flag = !(esm == 0L);
					if (!flag) {
						blockList.Clear();
					}
					flag = size <= 0L && ess == null || !((IProxySettings)this).Q();
					if (!flag) {
						tG(tempFile);
						this.X(tempFile.e(), true, uploadBuffer, ess);
						usedTempFile = true;
						size = th(tempFile.e());
					}
					uploadBlobName.o(blob);
					y(size, uploadBuffer, tempFile.e());
				}
				// The commit uses sendMetadata for metadata and forces id encoding, because
				// WriteChunk records raw ids; finally restores both settings. esm returns to 0
				// only after PutBlockList succeeds.
				sendMetadataOnPutBlockList = sendMetadata;
				encodeBlockIds = true;
				PutBlockList(blob, "");
				esm = 0L;
			} finally {
				sendMetadataOnPutBlockList = previousSendMetadata;
				encodeBlockIds = previousEncode;
				esv = false;
				uploadBlobName.D();
				flag = !usedTempFile;
				if (!flag) {
					te(tempFile.e());
				}
				ResetResponseState();
			}
		}
		/// <summary>
		/// Throws 604 when a() of containerName is 0; every blob and container operation except
		/// ListContainers calls it first.
		/// </summary>
		private void RequireContainer() {
			bool flag = !(containerName.a() == 0);
			if (!flag) {
				throw new EdiException(604, "The Container property must be set before calling this method.");
			}
		}
		/// <summary>
		/// Forces autoAddBlocks and encodeBlockIds so each chunk is recorded in blockList under an
		/// id from tz. It sends to uploadBlobName, which UploadInBlocks must already have set. esm
		/// grows by buffer.f() only after PutBlock succeeds, and both flags are restored even on
		/// failure.
		/// </summary>
		protected internal override void WriteChunk(UploadBuffer buffer, long offset) {
			bool previousAutoAdd = autoAddBlocks;
			bool previousEncode = encodeBlockIds;
			autoAddBlocks = encodeBlockIds = true;
			TextBuilder blockId;
			try {
				blockId = new TextBuilder();
				tz(blockId);
				PutBlock(uploadBlobName.e(), blockId.e(), eta, buffer);
				esm += buffer.f();
			} finally {
				autoAddBlocks = previousAutoAdd;
				encodeBlockIds = previousEncode;
			}
		}
		/// <summary>
		/// Adds every pair when skipExisting is false, the only value passed here. With true, names
		/// for which tm(esu, name) holds are skipped.
		/// </summary>
		private void AddExtraQueryParameters(bool skipExisting) {
			for (int paramIndex = 0; paramIndex < extraQueryParameters.Count; paramIndex++) {
				NameValuePair param = (NameValuePair)extraQueryParameters[paramIndex];
				bool add = !skipExisting || !tm(esu, param.a());
				if (add) {
					tW(param.a(), param.c());
				}
			}
		}
		/// <summary>
		/// The SAS is cut after its first '?' when gT finds one, then joined to the URL with '?' or
		/// '&amp;'. For example, a blob URL with no query plus ?sv=1 becomes blob?sv=1, and a URL
		/// already holding ?snapshot=x gets &amp;sv=1.
		/// </summary>
		private void AppendSharedAccessSignature(TextBuilder url) {
			TextBuilder signature;
			int position;
			bool flag = ((StringHelper)this).P(GetSharedAccessSignature()) <= 0;
			if (!flag) {
				signature = new TextBuilder();
				signature.o(GetSharedAccessSignature());
				position = signature.gT('?');
				flag = position <= -1;
				if (!flag) {
					signature.c(position + 1);
				}
				position = url.gT('?');
				flag = !(position == -1);
				if (!flag) {
					url.w("?");
				} else {
					url.w("&");
				}
				url.w(signature.e());
			}
		}
		/// <summary>
		/// Parts of the existing query are re-added through tW. A part with no '=' or with '=' as
		/// its last character is passed whole with an empty value, a part starting with '=' is
		/// skipped, and any other part splits at its first '='. For x?comp=list&amp;flag&amp;=v
		/// this gives comp=list and flag with an empty value, while =v is dropped.
		/// </summary>
		private void BuildRequestUrl(string url, TextBuilder result) {
			result.o(url);
			result.h();
			int queryStart = result.gT('?');
			StringList parts;
			TextBuilder name, value;
			int position;
			NameValuePair param;
			bool flag = queryStart <= -1;
			if (!flag) {
				parts = new StringList();
				z(result.gs(queryStart + 1), "&", parts);
				result.r(0, queryStart);
				name = new TextBuilder();
				value = new TextBuilder();
				for (int partIndex = 0; partIndex < parts.a(); partIndex++) {
					name.o(parts.w(partIndex));
					position = name.gT('=');
					flag = position >= 0 && position < name.a() - 1;
					if (!flag) {
						value.D();
					} else {
						flag = position <= 0;
						if (!flag) {
							value.o(name.gs(position + 1));
							value.T();
							name.r(0, position);
						} else {
							continue;
						}
					}
					tW(name.e(), value.e());
				}
			}
			// The query is rebuilt from esu in list order: the first pair follows '?', the rest
			// follow '&', and each name and value goes through gX.
			for (int paramIndex = 0; paramIndex < esu.Count; paramIndex++) {
				param = (NameValuePair)esu[paramIndex];
				result.i(paramIndex > 0 ? '&' : '?');
				result.gX(param.a());
				result.i('=');
				result.gX(param.c());
			}
		}
		/// <summary>
		/// x-ms-version is added first. In otherHeaders, a line with ':' starts a new header split
		/// at that colon, and a line without one is appended with a space to the previous header.
		/// Such a line is ignored if no header came before it.
		/// </summary>
		private void BuildRequestHeaders() {
			TextBuilder line = new TextBuilder();
			r("x-ms-version", apiVersion.e());
			LineReader reader = new LineReader();
			HeaderBuilder header = null;
			reader.y(otherHeaders.e(), "\r\n");
			reader.j(true);
			while (reader.B()) {
				line.o(reader.s());
				int colon = line.gT(':');
				bool flag = colon < 0;
				if (!flag) {
					header = new HeaderBuilder();
					header.j(line.e(), colon);
					line.gf(colon + 1);
					line.v();
					header.e(line.e());
					est.Add(header);
				} else {
					flag = header == null;
					if (!flag) {
						line.v();
						header.v(" ");
						header.v(line.e());
					}
				}
			}
		}
		/// <summary>
		/// Chooses the authorization value in this order: clientRequestId when set, then a
		/// non-empty oauthClient.k(), then a shared-key signature from signer over the method name,
		/// URL, esu and est. The signature needs est and esu filled beforehand.
		/// </summary>
		private void SetAuthorization(int method, string url) {
			TextBuilder methodName, authorization;
			bool flag = !(clientRequestId.a() == 0);
			if (!flag) {
				flag = ((StringHelper)this).P(oauthClient.k()) <= 0;
				if (!flag) {
					base.tF(oauthClient.k());
				} else {
					methodName = new TextBuilder();
					authorization = new TextBuilder();
					this.m(method, methodName);
					signer.o(accountName.e(), accountKey.e());
					signer.y(methodName.e(), url, esu, est, authorization);
					base.tF(authorization.e());
				}
			} else {
				base.tF(clientRequestId.e());
			}
		}
		/// <summary>
		/// Each header in est becomes Name: value followed by CRLF, and the whole text goes to
		/// base.tC.
		/// </summary>
		private void ApplyRequestHeaders() {
			TextBuilder headers = new TextBuilder();
			NameValuePair header = null;
			for (int headerIndex = 0; headerIndex < est.Count; headerIndex++) {
				header = (NameValuePair)est[headerIndex];
				headers.w(header.a());
				headers.w(": ");
				headers.w(header.c());
				headers.w("\r\n");
			}
			base.tC(headers.e());
		}
		protected internal override void SendRawRequest(string url, int method, byte[] data, int length, bool streamResponse) {
			TextBuilder requestUrl;
			// A negative length means the whole array; for example, -1 with a 512-byte array sends
			// 512 bytes.
			bool flag = length >= 0;
			if (!flag) {
				length = data.Length;
			}
			// oauthClient.k(false) runs only when X() and P() hold and neither clientRequestId nor
			// an account key is set.
			flag = !oauthClient.X() || !oauthClient.P() || clientRequestId.a() != 0 || accountKey.a() != 0;
			if (!flag) {
				oauthClient.k(false);
				base.tF(oauthClient.k());
			}
			try {
				requestUrl = new TextBuilder();
				// Query parameters and URL come first, then headers and the content length given
				// to the signer, and only then authorization, because the signature covers esu and
				// est.
				AddExtraQueryParameters(false);
				BuildRequestUrl(url, requestUrl);
				BuildRequestHeaders();
				flag = length <= 0;
				if (!flag) {
					signer.r((long)length);
				}
				SetAuthorization(method, requestUrl.e());
				ApplyRequestHeaders();
				base.jV(requestUrl.e());
				N(data, 0, length);
				B(method, streamResponse);
			} finally {
				// tl is skipped while esv is set so a block upload keeps its state between
				// requests; tP and ResetResponseState follow.
				flag = esv;
				if (!flag) {
					tl();
				}
				tP();
				ResetResponseState();
			}
		}
		/// <summary>
		/// After the base reset, the four base values set through tF, tK, tC and HH are cleared
		/// with empty strings. PutBlockList, UploadInBlocks and SendRawRequest call this in finally
		/// blocks.
		/// </summary>
		protected internal override void ResetResponseState() {
			base.ResetResponseState();
			base.tF("");
			base.tK("");
			base.tC("");
			base.HH("");
		}
		/// <summary>
		/// Returns with no error when P finds x-ms-error-code empty. Otherwise the message is
		/// Server Error [code]: followed by Vm(mn()), and failures while formatting are swallowed.
		/// A message containing AuthenticationFailed per gP throws 603, and any other non-empty
		/// message throws 600.
		/// </summary>
		protected internal override void CheckServerError() {
			string errorCode = tA("x-ms-error-code");
			TextBuilder message;
			bool flag = ((StringHelper)this).P(errorCode) > 0;
			if (!flag) {
				return;
			}
			message = new TextBuilder();
			try {
				TextBuilder target = message;
				string format = "Server Error [%s]: ";
				object[] args = new object[1];
				args[0] = errorCode;
				target.P(format, args);
				message.w(this.Vm(this.mn()));
			} catch (System.Exception) {
			}
			flag = message.a() <= 0;
			if (!flag) {
				flag = !message.gP("AuthenticationFailed");
				if (!flag) {
					throw new EdiException(603, message.e());
				}
				throw new EdiException(600, message.e());
			}
		}
		/// <summary>
		/// Parses the /Error document in response into text such as Server Error [Code]: text
		/// (Reason: r), adding only the parts it finds. Any exception while parsing makes it return
		/// without throwing. AuthenticationFailed in the text maps to 603, anything else to 600.
		/// </summary>
		protected internal override void ThrowServiceError(TextBuilder response) {
			TextBuilder message = new TextBuilder();
			o();
			object[] args;
			bool flag;
			try {
				eti.e(response.e());
				eti.z();
				base.i("/Error/Code");
				TextBuilder target = message;
				string format = "Server Error [%s]";
				args = new object[1];
				args[0] = base.P();
				target.P(format, args);
				flag = !base.X("/Error/Message");
				if (!flag) {
					message.w(": ");
					message.w(base.P());
				}
				flag = !base.X("/Error/Reason");
				if (!flag) {
					message.w(" (Reason: ");
					message.w(base.P());
					message.i(')');
				}
				flag = !base.X("/Error/HeaderName");
				if (!flag) {
					message.w(" (HeaderName: ");
					message.w(base.P());
					message.i(')');
				}
				flag = !base.X("/Error/QueryParameterName");
				if (!flag) {
					message.w(" (QueryParameterName: ");
					message.w(base.P());
					message.i(')');
				}
			} catch (System.Exception) {
				return;
			}
			flag = !message.gP("AuthenticationFailed");
			if (!flag) {
				throw new EdiException(603, message.e());
			}
			throw new EdiException(600, message.e());
		}
		/// <summary>
		/// Each Notify method forwards to eventSink when the owner implements IBlobEvents and
		/// otherwise does nothing, so listing and fetching behave the same with or without a
		/// listener.
		/// </summary>
		public void NotifyBlob(string name, string container, int blobType, string snapshotId, long contentLength, string contentType, string creationTime, string lastModified, string etag, bool deleted, bool leaseLocked, int leaseState) {
			bool flag = eventSink == null;
			if (!flag) {
				eventSink.NotifyBlob(name, container, blobType, snapshotId, contentLength, contentType, creationTime, lastModified, etag, deleted, leaseLocked, leaseState);
			}
		}
		public void NotifyPageRange(string blob, int start, int end) {
			bool flag = eventSink == null;
			if (!flag) {
				eventSink.NotifyPageRange(blob, start, end);
			}
		}
		public void NotifyContainer(string name, string lastModified, string etag, bool leased, int publicAccess) {
			bool flag = eventSink == null;
			if (!flag) {
				eventSink.NotifyContainer(name, lastModified, etag, leased, publicAccess);
			}
		}
		/// <summary>
		/// Overrides the base notification with the same null-checked forwarding to eventSink.
		/// </summary>
		public override void NotifyBlockFlags(int index, int count, bool[] flags) {
			bool flag = eventSink == null;
			if (!flag) {
				eventSink.NotifyBlockFlags(index, count, flags);
			}
		}
		public void NotifyInvalidName(string container, string blob, string snapshotId, string name, string value) {
			bool flag = eventSink == null;
			if (!flag) {
				eventSink.NotifyInvalidName(container, blob, snapshotId, name, value);
			}
		}
		public void NotifyPrefix(string value) {
			bool flag = eventSink == null;
			if (!flag) {
				eventSink.NotifyPrefix(value);
			}
		}
	}
}
