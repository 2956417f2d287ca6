/*
 * Azure Blob Storage REST client: it holds account, container, listing and upload settings in
 * fields, reads and writes them by name through TE, and turns each public operation into a single
 * request or a chain of requests. Every operation builds its address with BuildUrl (scheme,
 * account, endpoint suffix, container, encoded blob name, shared access signature) and adds query
 * parameters and headers. The YO override then merges the query parameters, parses the custom
 * header text, signs or authorizes the request and sends it. Listing and property responses fill
 * the blobs, containers, prefixes and metadata lists, and each item is also passed to the owner
 * through the IStatementEmitter callbacks when the owner implements that interface. Large
 * block-blob uploads take the path UploadInBlocks, then fT for each block, then PutBlock, then
 * CommitBlockList; the shared blockList and uploadBlobName fields link these steps.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Web;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ConnectionProperties {
    /// <summary>
    /// The client is its own IStatementEmitter so that its parsers can call Emit, OnFile, OnLink
    /// and Finish on it without checking for a listener; each of those methods forwards to the
    /// owner only when one was captured in the constructor.
    /// </summary>
    internal class BlobClient : ServiceClientBase, IStatementEmitter, IValueWriter, IBlockWriter {
        /// <summary>
        /// Set from the x-ms-blob-committed-block-count header by LoadBlobState; ResetState sets it
        /// to -1 so that a read before any load returns "-1".
        /// </summary>
        private long appendedBlockCount;
        private bool autoAddBlocks;
        private bool encodeBlockIds;
        private bool includeSnapshots;
        private bool includeSoftDeleted;
        private bool includeUncommittedBlobs;
        /// <summary>
        /// Read back through TE as "LeaseBreakPeriod"; ResetState sets it to -1, and no setter in
        /// this class changes it.
        /// </summary>
        private int leaseBreakPeriod;
        private bool listWithMetadata;
        /// <summary>
        /// -1 means no maxresults parameter is sent, because ListContainers and ListBlobs add it
        /// only when the value is above zero; SetMaxResults enforces the allowed range.
        /// </summary>
        private int maxResults;
        private bool sendMetadata;
        private bool sendMetadataOnCopy;
        private bool sendMetadataOnPutBlockList;
        private bool sendMetadataOnSnapshot;
        /// <summary>
        /// Largest upload size in bytes that CreateBlob sends in a single request; larger
        /// block-blob data is split through UploadInBlocks. -1 turns the split off.
        /// </summary>
        private long simpleUploadLimit;
        /// <summary>
        /// When true, ListBlobs keeps the prefixes gathered on earlier pages while a continuation
        /// marker is present, and ParseBlobList records every BlobPrefix name in prefixes.
        /// </summary>
        private bool storePrefixList;
        private bool useSsl;
        /// <summary>
        /// Supplies the shared-key signing step (SetAuthorizationHeader), block-name encoding for
        /// URLs (BuildUrl), the content length that goes into the signature, and the text read back
        /// as "LastStringToSign".
        /// </summary>
        private PathEncoder pathEncoder;
        /// <summary>
        /// Built with this client as its third argument; TE hands it the property names it claims,
        /// and its token is preferred over shared-key signing when no explicit Authorization value
        /// is set.
        /// </summary>
        private AuthHandler authHandler;
        private NodeList extraItems = new NodeList();
        private NodeList blobs = new NodeList();
        /// <summary>
        /// Pending block entries (ContinuationState with id and type 0, 1 or 2). AddBlockListEntry
        /// adds to it, ParseBlockListString replaces it, and CommitBlockList serializes it into the
        /// request body.
        /// </summary>
        private NodeList blockList = new NodeList();
        private NodeList containers = new NodeList();
        /// <summary>
        /// Name/value metadata as TextPair entries; it is sent as x-ms-meta- headers when one of
        /// the sendMetadata flags allows it and is refilled from response headers by LoadBlobState.
        /// </summary>
        private NodeList metadata = new NodeList();
        private NodeList pageRanges = new NodeList();
        private NodeList queryParameters = new NodeList();
        private TextBuilder accountKey = new TextBuilder();
        private TextBuilder accountName = new TextBuilder();
        private TextBuilder apiVersion = new TextBuilder();
        private FileContent uploadData = new FileContent();
        private TextBuilder delimiter = new TextBuilder();
        private TextBuilder marker = new TextBuilder();
        /// <summary>
        /// Separator that ParseBlockListString uses to split a block list string into items;
        /// ResetState makes it ",".
        /// </summary>
        private TextBuilder blockListSeparator = new TextBuilder();
        private TextBuilder container = new TextBuilder();
        /// <summary>
        /// Continuation marker for ListContainers, kept separate from marker so that paging
        /// containers and paging blobs do not disturb each other.
        /// </summary>
        private TextBuilder containerMarker = new TextBuilder();
        private TextBuilder copyId = new TextBuilder();
        private TextBuilder copyProgress = new TextBuilder();
        private TextBuilder copySourceUrl = new TextBuilder();
        private TextBuilder copyStatus = new TextBuilder();
        private TextBuilder copyStatusDesc = new TextBuilder();
        private TextBuilder endpoint = new TextBuilder();
        private TextBuilder ifMatch = new TextBuilder();
        private TextBuilder leaseId = new TextBuilder();
        private TextBuilder dateFormat = new TextBuilder();
        private TextBuilder prefix = new TextBuilder();
        /// <summary>
        /// Virtual directory names from BlobPrefix entries in blob listings, readable by index
        /// through TE as "Prefix" and counted by "PrefixCount".
        /// </summary>
        private StringList prefixes = new StringList();
        private TextBuilder previousSnapshot = new TextBuilder();
        private TextBuilder sharedAccessSignature = new TextBuilder();
        private TextBuilder snapshot = new TextBuilder();
        private TextBuilder authorization = new TextBuilder();
        /// <summary>
        /// Raw custom header text made of lines separated by CRLF; AddRequestHeaders parses it for
        /// every request, and CommitBlockList empties it while it probes the blob's properties.
        /// </summary>
        private TextBuilder otherHeaders = new TextBuilder();
        /// <summary>
        /// Stays null when the owner does not implement IStatementEmitter; every callback method
        /// then does nothing.
        /// </summary>
        private IStatementEmitter emitter = null;
        /// <summary>
        /// Target blob name for the block callbacks; it is set only inside UploadInBlocks, and fT
        /// reads it to address each PutBlock.
        /// </summary>
        private TextBuilder uploadBlobName = new TextBuilder();

        /// <summary>
        /// The owner becomes the event target only if it implements IStatementEmitter. ResetState
        /// runs last, after pathEncoder and authHandler exist, because it also calls authHandler.
        /// </summary>
        public BlobClient(object owner, object settings) : base(owner, settings) {
            bool flag = !(owner is IStatementEmitter);
            if (!flag) {
                emitter = (IStatementEmitter)owner;
            }
            pathEncoder = new PathEncoder(settings);
            authHandler = new AuthHandler(null, settings, this);
            authHandler.G("", "", "");
            ResetState();
        }

        /// <summary>
        /// Restores every setting and result list to its default, and is shared by the constructor
        /// and Ed. The defaults include SSL on, API version "2019-12-12", block separator ",",
        /// endpoint suffix ".core.windows.net", maxResults -1 and a simple upload limit of
        /// 268435456 bytes. All listing results, metadata, block lists, copy status, markers and
        /// credentials are emptied, so a reset client has nothing left over from a previous
        /// account.
        /// </summary>
        private void ResetState() {
            appendedBlockCount = -1L;
            autoAddBlocks = true;
            encodeBlockIds = true;
            eei = 104857600;
            includeSnapshots = false;
            includeSoftDeleted = false;
            includeUncommittedBlobs = false;
            leaseBreakPeriod = -1;
            listWithMetadata = false;
            maxResults = -1;
            prefixes.m();
            this.ees = true;
            sendMetadata = false;
            sendMetadataOnCopy = false;
            sendMetadataOnPutBlockList = false;
            sendMetadataOnSnapshot = false;
            simpleUploadLimit = 268435456L;
            storePrefixList = false;
            useSsl = true;
            accountKey.a();
            extraItems.Clear();
            accountName.a();
            apiVersion.B("2019-12-12");
            blobs.Clear();
            uploadData.o();
            delimiter.a();
            marker.a();
            blockList.Clear();
            blockListSeparator.B(",");
            container.a();
            this.containers.Clear();
            containerMarker.a();
            copyId.a();
            this.copyProgress.a();
            copySourceUrl.a();
            copyStatus.a();
            copyStatusDesc.a();
            dateFormat.a();
            this.endpoint.B(".core.windows.net");
            ifMatch.a();
            leaseId.a();
            this.metadata.Clear();
            uploadBlobName.a();
            prefix.a();
            previousSnapshot.a();
            pageRanges.Clear();
            queryParameters.Clear();
            sharedAccessSignature.a();
            snapshot.a();
            authorization.a();
            otherHeaders.a();
            authHandler.G("", "", "");
        }

        public void SetAccountKey(string value) {
            accountKey.B(value);
        }

        public void SetAccountName(string value) {
            accountName.B(value);
        }

        public string GetApiVersion() {
            string result = apiVersion.w();
            return result;
        }

        public void SetApiVersion(string value) {
            apiVersion.B(value);
        }

        public void SetAuthorization(string value) {
            authorization.B(value);
        }

        public NodeList GetBlobs() {
            NodeList result = blobs;
            return result;
        }

        public void SetDelimiter(string value) {
            delimiter.B(value);
        }

        public string GetMarker() {
            string result = marker.w();
            return result;
        }

        /// <summary>
        /// The container name is stored and then adjusted with "/" and empty-string arguments;
        /// BuildUrl later places it directly after the host's '/' and adds its own '/' before the
        /// blob name.
        /// </summary>
        public void SetContainerName(string value) {
            container.B(value);
            container.l("/", "");
            container.X();
        }

        public string GetContainerMarker() {
            string result = containerMarker.w();
            return result;
        }

        public string GetEndpoint() {
            string result = this.endpoint.w();
            return result;
        }

        /// <summary>
        /// An endpoint that comes out empty falls back to the default ".core.windows.net" suffix. A
        /// non-empty value that ends in "/" loses its last character, because BuildUrl writes '/'
        /// after the endpoint itself; for example ".example.net/" becomes ".example.net".
        /// </summary>
        public void SetEndpoint(string value) {
            this.endpoint.B(value);
            this.endpoint.G();
            bool flag = !(this.endpoint.H() == 0);
            if (!flag) {
                this.endpoint.B(".core.windows.net");
            } else {
                flag = !this.endpoint.GC("/");
                if (!flag) {
                    this.endpoint.a(0, this.endpoint.H() - 1);
                }
            }
        }

        private int GetMaxResults() {
            int result = maxResults;
            return result;
        }

        /// <summary>
        /// Accepts -1 (no limit sent) or 1 to 5000 inclusive. For example, 0 fails the first part
        /// of the test and 5001 fails the second, and both throw code 202.
        /// </summary>
        private void SetMaxResults(int value) {
            bool flag = (value == -1 || value >= 1) && !(value > 5000);
            if (!flag) {
                throw new EdiException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
            }
            maxResults = value;
        }

        public string GetPrefix() {
            string result = prefix.w();
            return result;
        }

        public void SetPrefix(string value) {
            prefix.B(value);
        }

        public string GetSharedAccessSignature() {
            string result = sharedAccessSignature.w();
            return result;
        }

        public long GetSimpleUploadLimit() {
            long result = simpleUploadLimit;
            return result;
        }

        /// <summary>
        /// Accepts -1 to 5368709120 inclusive, the same byte count that CreateBlob reports as 5 GB.
        /// A limit of 0 sends every non-empty block-blob upload through UploadInBlocks, and -2
        /// throws code 202.
        /// </summary>
        public void SetSimpleUploadLimit(long value) {
            bool flag = value >= -1L && !(value > 5368709120L);
            if (!flag) {
                throw new EdiException(202, "Invalid SimpleUploadLimit value.");
            }
            simpleUploadLimit = value;
        }

        public bool IsStorePrefixList() {
            bool result = storePrefixList;
            return result;
        }

        public void SetStorePrefixList(bool value) {
            storePrefixList = value;
        }

        /// <summary>
        /// The base class resets first and ResetState runs second, so this class's defaults (such
        /// as the API version and the endpoint suffix) are what remain afterwards.
        /// </summary>
        public override void Ed() {
            base.Ed();
            ResetState();
        }

        /// <summary>
        /// Reads or writes one configuration property chosen by name through request.u. For each
        /// matched name, one outcome of request.l() returns the current value as text, and the
        /// other stores the value supplied with the request and ends with an empty string. Names
        /// that exist only on the read side fall through to later checks on a write and finally
        /// reach base.TE. Indexed names take their index from request.H() and throw code 605 when
        /// it lies outside blobs, pageRanges or prefixes.
        /// </summary>
        protected internal override string TE(ChannelRequest request) {
            int index;
            TransferState2 blob;
            bool flag = !request.u("APIVersion");
            if (!flag) {
                flag = !request.l();
                if (!flag) {
                    return this.GetApiVersion();
                }
                this.SetApiVersion(request.i());
            } else {
                // Read-only: the "-1" default is returned until LoadBlobState has run.
                flag = !request.u("AppendedBlockCount") || !request.l();
                if (!flag) {
                    return string.Concat((object)appendedBlockCount);
                }
                flag = !request.u("AutoAddBlocks");
                if (!flag) {
                    flag = !request.l();
                    if (!flag) {
                        return autoAddBlocks ? "True" : "False";
                    }
                    autoAddBlocks = request.G();
                } else {
                    // The TransferState2 members serve under other names: ContentMd5 holds the
                    // access tier, which ReadBlobProperties takes from x-ms-access-tier and
                    // ParseBlobList from Properties/AccessTier. The next branches follow the same
                    // mapping.
                    flag = !request.u("BlobAccessTier") || !request.l();
                    if (!flag) {
                        index = request.H();
                        flag = index >= 0 && index < blobs.Count;
                        if (!flag) {
                            throw new EdiException(605, "Invalid index.");
                        }
                        return ((TransferState2)blobs[index]).ContentMd5();
                    }
                    // ContentType holds the access tier change time, filled from
                    // x-ms-access-tier-change-time or Properties/AccessTierChangeTime.
                    flag = !request.u("BlobAccessTierChanged") || !request.l();
                    if (!flag) {
                        index = request.H();
                        flag = index >= 0 && index < blobs.Count;
                        if (!flag) {
                            throw new EdiException(605, "Invalid index.");
                        }
                        return ((TransferState2)blobs[index]).ContentType();
                    }
                    // IsLocked holds whether the tier was inferred; ReadBlobProperties sets it
                    // when the x-ms-access-tier-inferred header compares equal to "true".
                    flag = !request.u("BlobAccessTierInferred") || !request.l();
                    if (!flag) {
                        index = request.H();
                        flag = index >= 0 && index < blobs.Count;
                        if (!flag) {
                            throw new EdiException(605, "Invalid index.");
                        }
                        return ((TransferState2)blobs[index]).IsLocked() ? "True" : "False";
                    }
                    // Etag holds the archive status from x-ms-archive-status or
                    // Properties/ArchiveStatus, not the entity tag; the entity tag is kept in
                    // VersionTag.
                    flag = !request.u("BlobArchiveStatus") || !request.l();
                    if (!flag) {
                        index = request.H();
                        flag = index >= 0 && index < blobs.Count;
                        if (!flag) {
                            throw new EdiException(605, "Invalid index.");
                        }
                        return ((TransferState2)blobs[index]).Etag();
                    }
                    // Readable and writable: LastModified holds the blob's Cache-Control value,
                    // and CommitBlockList sends it back as x-ms-blob-cache-control, so a value set
                    // here changes what is committed only when that blob object is the one probed.
                    // The index is checked before either direction.
                    flag = !request.u("BlobCacheControl");
                    if (!flag) {
                        index = request.H();
                        flag = index >= 0 && index < blobs.Count;
                        if (!flag) {
                            throw new EdiException(605, "Invalid index.");
                        }
                        blob = (TransferState2)blobs[index];
                        flag = !request.l();
                        if (!flag) {
                            return blob.LastModified();
                        }
                        blob.LastModified(request.i());
                    } else {
                        // CopyStatusDesc holds the Content-Language value of the indexed blob;
                        // CommitBlockList re-sends it as x-ms-blob-content-language.
                        flag = !request.u("BlobContentLanguage");
                        if (!flag) {
                            index = request.H();
                            flag = index >= 0 && index < blobs.Count;
                            if (!flag) {
                                throw new EdiException(605, "Invalid index.");
                            }
                            blob = (TransferState2)blobs[index];
                            flag = !request.l();
                            if (!flag) {
                                return blob.CopyStatusDesc();
                            }
                            blob.CopyStatusDesc(request.i());
                        } else {
                            // Priority holds RemainingRetentionDays, which is filled only by blob
                            // listings; ReadBlobProperties never sets it.
                            flag = !request.u("BlobRetentionDaysLeft") || !request.l();
                            if (!flag) {
                                index = request.H();
                                flag = index >= 0 && index < blobs.Count;
                                if (!flag) {
                                    throw new EdiException(605, "Invalid index.");
                                }
                                return string.Concat((object)((TransferState2)blobs[index]).Priority());
                            }
                            // Snapshot holds the soft-delete time from Properties/DeletedTime; it
                            // is only present for listings run with IncludeSoftDeleted.
                            flag = !request.u("BlobSoftDeleteTime") || !request.l();
                            if (!flag) {
                                index = request.H();
                                flag = index >= 0 && index < blobs.Count;
                                if (!flag) {
                                    throw new EdiException(605, "Invalid index.");
                                }
                                return ((TransferState2)blobs[index]).Snapshot();
                            }
                            flag = !request.u("BlockListStringSeparator");
                            if (!flag) {
                                flag = !request.l();
                                if (!flag) {
                                    return blockListSeparator.w();
                                }
                                blockListSeparator.B(request.i());
                            } else {
                                // The copy fields below are read-only and are refreshed by
                                // ReadCopyHeaders after CopyBlob and LoadBlobState.
                                flag = !request.u("CopyId") || !request.l();
                                if (!flag) {
                                    return copyId.w();
                                }
                                flag = !request.u("CopyProgress") || !request.l();
                                if (!flag) {
                                    return this.copyProgress.w();
                                }
                                flag = !request.u("CopyStatus") || !request.l();
                                if (!flag) {
                                    return copyStatus.w();
                                }
                                // When non-empty, CopyBlob copies from this URL instead of
                                // building the source from Container and SrcBlob.
                                flag = !request.u("CopySourceURL");
                                if (!flag) {
                                    flag = !request.l();
                                    if (!flag) {
                                        return copySourceUrl.w();
                                    }
                                    copySourceUrl.B(request.i());
                                } else {
                                    flag = !request.u("CopyStatusDesc") || !request.l();
                                    if (!flag) {
                                        return copyStatusDesc.w();
                                    }
                                    flag = !request.u("EncodeBlockIds");
                                    if (!flag) {
                                        flag = !request.l();
                                        if (!flag) {
                                            return encodeBlockIds ? "True" : "False";
                                        }
                                        encodeBlockIds = request.G();
                                    } else {
                                        // Writes go through SetEndpoint, so an empty value resets
                                        // to the default suffix and a trailing slash is removed.
                                        flag = !request.u("Endpoint");
                                        if (!flag) {
                                            flag = !request.l();
                                            if (!flag) {
                                                return this.GetEndpoint();
                                            }
                                            SetEndpoint(request.i());
                                        } else {
                                            flag = !request.u("IfMatch");
                                            if (!flag) {
                                                flag = !request.l();
                                                if (!flag) {
                                                    return ifMatch.w();
                                                }
                                                ifMatch.B(request.i());
                                            } else {
                                                flag = !request.u("IncludeSnapshots");
                                                if (!flag) {
                                                    flag = !request.l();
                                                    if (!flag) {
                                                        return includeSnapshots ? "True" : "False";
                                                    }
                                                    includeSnapshots = request.G();
                                                } else {
                                                    flag = !request.u("IncludeSoftDeleted");
                                                    if (!flag) {
                                                        flag = !request.l();
                                                        if (!flag) {
                                                            return includeSoftDeleted ? "True" : "False";
                                                        }
                                                        includeSoftDeleted = request.G();
                                                    } else {
                                                        flag = !request.u("IncludeUncommittedBlobs");
                                                        if (!flag) {
                                                            flag = !request.l();
                                                            if (!flag) {
                                                                return includeUncommittedBlobs ? "True" : "False";
                                                            }
                                                            includeUncommittedBlobs = request.G();
                                                        } else {
                                                            // Exposes the string that pathEncoder last built
                                                            // while signing, which helps when diagnosing
                                                            // signature mismatches reported by the service.
                                                            flag = !request.u("LastStringToSign") || !request.l();
                                                            if (!flag) {
                                                                return pathEncoder.D();
                                                            }
                                                            flag = !request.u("LeaseBreakPeriod") || !request.l();
                                                            if (!flag) {
                                                                return string.Concat((object)leaseBreakPeriod);
                                                            }
                                                            flag = !request.u("ListWithMetadata");
                                                            if (!flag) {
                                                                flag = !request.l();
                                                                if (!flag) {
                                                                    return listWithMetadata ? "True" : "False";
                                                                }
                                                                listWithMetadata = request.G();
                                                            } else {
                                                                // Writes go through SetMaxResults and are
                                                                // range-checked there, so an out-of-range value
                                                                // throws instead of being stored.
                                                                flag = !request.u("MaxResults");
                                                                if (!flag) {
                                                                    flag = !request.l();
                                                                    if (!flag) {
                                                                        return string.Concat((object)GetMaxResults());
                                                                    }
                                                                    SetMaxResults(request.a());
                                                                } else {
                                                                    // Indexed into pageRanges; IsActive gives the
                                                                    // cleared flag of a range.
                                                                    flag = !request.u("PageRangeCleared") || !request.l();
                                                                    if (!flag) {
                                                                        index = request.H();
                                                                        flag = index >= 0 && index < pageRanges.Count;
                                                                        if (!flag) {
                                                                            throw new EdiException(605, "Invalid index.");
                                                                        }
                                                                        return ((FlagState)pageRanges[index]).IsActive() ? "True" : "False";
                                                                    }
                                                                    // The index is checked against the prefixes count,
                                                                    // not the blobs count, because prefixes are
                                                                    // collected apart from blob entries.
                                                                    flag = !request.u("Prefix") || !request.l();
                                                                    if (!flag) {
                                                                        index = request.H();
                                                                        flag = index >= 0 && index < prefixes.w();
                                                                        if (!flag) {
                                                                            throw new EdiException(605, "Invalid index.");
                                                                        }
                                                                        return prefixes.X(index);
                                                                    }
                                                                    flag = !request.u("PrefixCount") || !request.l();
                                                                    if (!flag) {
                                                                        return string.Concat((object)prefixes.w());
                                                                    }
                                                                    flag = !request.u("PreviousSnapshot");
                                                                    if (!flag) {
                                                                        flag = !request.l();
                                                                        if (!flag) {
                                                                            return previousSnapshot.w();
                                                                        }
                                                                        previousSnapshot.B(request.i());
                                                                    } else {
                                                                        flag = !request.u("SendMetadata");
                                                                        if (!flag) {
                                                                            flag = !request.l();
                                                                            if (!flag) {
                                                                                return sendMetadata ? "True" : "False";
                                                                            }
                                                                            sendMetadata = request.G();
                                                                        } else {
                                                                            flag = !request.u("SendMetadataOnCopy");
                                                                            if (!flag) {
                                                                                flag = !request.l();
                                                                                if (!flag) {
                                                                                    return sendMetadataOnCopy ? "True" : "False";
                                                                                }
                                                                                sendMetadataOnCopy = request.G();
                                                                            } else {
                                                                                flag = !request.u("SendMetadataOnPutBlockList");
                                                                                if (!flag) {
                                                                                    flag = !request.l();
                                                                                    if (!flag) {
                                                                                        return sendMetadataOnPutBlockList ? "True" : "False";
                                                                                    }
                                                                                    sendMetadataOnPutBlockList = request.G();
                                                                                } else {
                                                                                    flag = !request.u("SendMetadataOnSnapshot");
                                                                                    if (!flag) {
                                                                                        flag = !request.l();
                                                                                        if (!flag) {
                                                                                            return sendMetadataOnSnapshot ? "True" : "False";
                                                                                        }
                                                                                        sendMetadataOnSnapshot = request.G();
                                                                                    } else {
                                                                                        flag = !request.u("SharedAccessSignature");
                                                                                        if (!flag) {
                                                                                            flag = !request.l();
                                                                                            if (!flag) {
                                                                                                return sharedAccessSignature.w();
                                                                                            }
                                                                                            sharedAccessSignature.B(request.i());
                                                                                        } else {
                                                                                            // Writes go through SetSimpleUploadLimit and its -1
                                                                                            // to 5368709120 range check.
                                                                                            flag = !request.u("SimpleUploadLimit");
                                                                                            if (!flag) {
                                                                                                flag = !request.l();
                                                                                                if (!flag) {
                                                                                                    return string.Concat((object)GetSimpleUploadLimit());
                                                                                                }
                                                                                                SetSimpleUploadLimit(request.F());
                                                                                            } else {
                                                                                                flag = !request.u("StorePrefixList");
                                                                                                if (!flag) {
                                                                                                    flag = !request.l();
                                                                                                    if (!flag) {
                                                                                                        return this.IsStorePrefixList() ? "True" : "False";
                                                                                                    }
                                                                                                    this.SetStorePrefixList(request.G());
                                                                                                } else {
                                                                                                    flag = !request.u("DateFormat");
                                                                                                    if (!flag) {
                                                                                                        flag = !request.l();
                                                                                                        if (!flag) {
                                                                                                            return dateFormat.w();
                                                                                                        }
                                                                                                        dateFormat.B(request.i());
                                                                                                    } else {
                                                                                                        // Names that authHandler claims are delegated to it
                                                                                                        // completely, in both directions, before the generic
                                                                                                        // fallbacks below.
                                                                                                        flag = authHandler == null || !authHandler.e(request);
                                                                                                        if (!flag) {
                                                                                                            return authHandler.X(request);
                                                                                                        }
                                                                                                        // On a write, LogLevel is given to authHandler first
                                                                                                        // and then to the base class, so both pick up the
                                                                                                        // new level; a read only asks the base class.
                                                                                                        flag = !request.u("LogLevel");
                                                                                                        if (!flag) {
                                                                                                            flag = !request.l();
                                                                                                            if (!flag) {
                                                                                                                return base.TE(request);
                                                                                                            }
                                                                                                            authHandler.X(request);
                                                                                                            return base.TE(request);
                                                                                                        }
                                                                                                        return base.TE(request);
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
            // Setters that matched a name end here and return an empty string.
            return "";
        }

        /// <summary>
        /// Queues one block for the next CommitBlockList. The id must be non-empty, and
        /// blockListType is 0 (Committed), 1 (Uncommitted) or 2 (Latest), following
        /// BlockListTypeName; any other type throws code 202. Duplicate ids are kept as separate
        /// entries in the order they were added.
        /// </summary>
        public void AddBlockListEntry(string id, int blockListType) {
            this.Dv(id, "Id must be specified when calling this method.");

            ContinuationState entry;
            bool flag = blockListType >= 0 && !(blockListType > 2);
            if (!flag) {
                throw new EdiException(202, "BlockListType must be 0, 1, or 2.");
            }
            entry = new ContinuationState();
            entry.Text(id);
            entry.Position(blockListType);
            blockList.Add((object)entry);
        }

        /// <summary>
        /// Starts a server-side copy into destBlob and returns the copy id while the status is
        /// "pending", or an empty string otherwise. Without CopySourceURL the source is SrcBlob in
        /// Container and Container must be set; with it, a destination container must come from
        /// Container or DestContainer. The result is decided by ReadCopyHeaders, which refreshes
        /// the copy id, progress, status and description from the response.
        /// </summary>
        public string CopyBlob(string srcBlob, string destBlob, string destContainer) {
            TextBuilder url;
            bool savedSsl;
            string result;
            bool flag = !(copySourceUrl.H() == 0);
            if (!flag) {
                CheckContainer();
                this.V(srcBlob, "SrcBlob must be specified when calling this method.", true);
            } else {
                flag = container.H() != 0 || ((EmptyBytes)this).V(destContainer) != 0;
                if (!flag) {
                    throw new EdiException(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
                }
            }
            this.V(destBlob, "DestBlob must be specified when calling this method.", true);
            url = new TextBuilder();
            flag = copySourceUrl.H() <= 0;
            if (!flag) {
                this.y("x-ms-copy-source", copySourceUrl.w());
            } else {
                // The source URL is always built with https, whatever useSsl says; the finally
                // block restores the caller's setting even if BuildUrl throws, for example when no
                // account is set.
                savedSsl = useSsl;
                useSsl = true;
                try {
                    this.BuildUrl(container.w(), srcBlob, url);
                } finally {
                    useSsl = savedSsl;
                }
                // A snapshot selects that version as the copy source; the separator depends on
                // whether a '?' is already present (for example from a shared access signature),
                // giving "?snapshot=" or "&snapshot=".
                flag = snapshot.H() <= 0;
                if (!flag) {
                    url.G((url.GM('?') == -1) ? "?snapshot=" : "&snapshot=");
                    url.Go(snapshot.w());
                }
                this.y("x-ms-copy-source", url.w());
            }
            // A non-empty DestContainer wins over the Container property, so a blob can be copied
            // across containers without changing client state.
            eet.B(((EmptyBytes)this).V(destContainer) > 0 ? destContainer : container.w());
            eet.X();
            this.BuildUrl(eet.w(), destBlob, url);
            this.a("x-ms-lease-id", leaseId.w());
            flag = !sendMetadataOnCopy;
            if (!flag) {
                this.AddMetadataHeaders(this.metadata);
            }
            // While eej is false the copy is sent with If-None-Match "*", so that the copy does
            // not replace an existing destination; otherwise the IfMatch value is passed as an
            // If-Match precondition.
            flag = eej;
            if (!flag) {
                this.y("If-None-Match", "*");
            } else {
                this.a("If-Match", ifMatch.w());
            }
            this.S(url.w(), 5, "");
            this.ReadCopyHeaders();
            result = copyStatus.GJ("pending") ? copyId.w() : "";
            return result;
        }

        /// <summary>
        /// Creates a block (0), page (1) or append (2) blob. Block blobs carry the data source in
        /// the request body, and the data goes either in one request or through UploadInBlocks,
        /// depending on simpleUploadLimit. Page blobs declare their size up front, and append blobs
        /// are created empty.
        /// </summary>
        public void CreateBlob(string blobName, int blobType, long pageBlobSize) {
            CheckContainer();
            this.V(blobName, "Blob must be specified when calling this method.", true);
            long dataSize;
            TextBuilder message, url;
            bool flag = blobType >= 0 && !(blobType > 2);
            if (!flag) {
                throw new EdiException(202, "BlobType must be 0, 1, or 2.");
            }
            // Only page blobs have a size rule: for example 1024 passes (1024 % 512 == 0), 1000
            // fails with remainder 488, and -512 fails for being negative. Other blob types ignore
            // pageBlobSize.
            flag = blobType != 1 || pageBlobSize >= 0L && pageBlobSize % 512L == 0L;
            if (!flag) {
                throw new EdiException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
            }
            dataSize = 0L;
            flag = !(blobType == 0);
            if (!flag) {
                this.hc();
                dataSize = this.Rg(uploadData);
                // The 5 GB cap on data size applies only when simpleUploadLimit is -1, because
                // with that value everything would otherwise go in one request; with any other
                // limit, larger data is split into blocks instead.
                flag = simpleUploadLimit != -1L || !(dataSize > 5368709120L);
                if (!flag) {
                    message = new TextBuilder();
                    message.B("When performing a direct upload,  upload data size cannot be greater than ");
                    message.Q(5L);
                    message.G(" GB.");
                    throw new EdiException(202, message.w());
                }
                // A, which fT increases by each block's length and UploadInBlocks sets back to
                // zero after a successful commit, is above zero only when an earlier block upload
                // stopped partway; in that case the upload resumes in blocks and skips the
                // single-request path.
                flag = this.A <= 0L;
                if (!flag) {
                    this.UploadInBlocks(blobName, dataSize);
                    return;
                }
            }
            url = new TextBuilder();
            this.BuildUrl(container.w(), blobName, url);
            this.BlobTypeName(blobType, eet);
            this.y("x-ms-blob-type", eet.w());
            this.a("x-ms-lease-id", leaseId.w());
            flag = !(blobType == 1);
            if (!flag) {
                this.p("x-ms-blob-content-length", pageBlobSize);
            }
            flag = !sendMetadata;
            if (!flag) {
                this.AddMetadataHeaders(this.metadata);
            }
            // Same precondition rule as CopyBlob: If-None-Match "*" while eej is false, otherwise
            // If-Match from the IfMatch property.
            flag = eej;
            if (!flag) {
                this.y("If-None-Match", "*");
            } else {
                this.a("If-Match", ifMatch.w());
            }
            flag = !(blobType == 0);
            if (!flag) {
                // Example with the default limit of 268435456: 100,000,000 bytes go in one
                // PutBlobData call, while 300,000,000 bytes first send this request without a body
                // and then continue in UploadInBlocks. A limit of -1 always takes the
                // single-request branch.
                flag = dataSize <= simpleUploadLimit || simpleUploadLimit == -1L;
                if (!flag) {
                    this.S(url.w(), 5, "");
                    this.UploadInBlocks(blobName, dataSize);
                } else {
                    this.PutBlobData(url.w(), true);
                }
            } else {
                this.S(url.w(), 5, "");
            }
        }

        /// <summary>
        /// Requires Container. restype=container makes the request address the container itself
        /// instead of a blob, and metadata headers are included only when SendMetadata is true.
        /// </summary>
        public void CreateContainer() {
            CheckContainer();

            TextBuilder url = new TextBuilder();
            BuildUrl(container.w(), "", url);
            DG("restype", "container");
            bool flag = !sendMetadata;
            if (!flag) {
                AddMetadataHeaders(metadata);
            }
            S(url.w(), 5, "");
        }

        /// <summary>
        /// Uses the same container address as CreateContainer; LeaseId and IfMatch become headers
        /// through the a call, which they reach as values that may be empty.
        /// </summary>
        public void DeleteContainer() {
            CheckContainer();

            TextBuilder url = new TextBuilder();
            BuildUrl(container.w(), "", url);
            DG("restype", "container");
            a("x-ms-lease-id", leaseId.w());
            a("If-Match", ifMatch.w());
            S(url.w(), 6, "");
        }

        /// <summary>
        /// Deletes a blob or one of its snapshots. With Snapshot set, only that snapshot is
        /// targeted through the snapshot query parameter, and deleteAction is neither checked nor
        /// used. Without it, 0 deletes the base blob alone, 1 sends x-ms-delete-snapshots "only"
        /// and 2 sends "include"; for example deleteAction 3 throws code 202 unless a snapshot is
        /// set.
        /// </summary>
        public void DeleteBlob(string blobName, int deleteAction) {
            CheckContainer();
            this.V(blobName, "Blob must be specified when calling this method.", true);

            TextBuilder url;
            bool flag = this.snapshot.H() != 0 || deleteAction >= 0 && !(deleteAction > 2);
            if (!flag) {
                throw new EdiException(202, "DeleteAction must be 0, 1, or 2.");
            }
            url = new TextBuilder();
            BuildUrl(container.w(), blobName, url);
            this.a("x-ms-lease-id", leaseId.w());
            this.a("If-Match", ifMatch.w());
            flag = this.snapshot.H() <= 0;
            if (!flag) {
                DG("snapshot", snapshot.w());
            } else {
                flag = deleteAction < 1;
                if (!flag) {
                    y("x-ms-delete-snapshots", deleteAction == 1 ? "only" : "include");
                }
            }
            S(url.w(), 6, "");
        }

        /// <summary>
        /// Downloads the blob (or the selected snapshot) through the xO call with the lease,
        /// IfMatch and any range from RT. hR in the finally block runs even when the request
        /// throws, so the settings changed by the two calls before the request do not stay in place
        /// after a failure.
        /// </summary>
        public void DownloadBlob(string blobName) {
            CheckContainer();
            V(blobName, "Blob must be specified when calling this method.", true);

            TextBuilder url = new TextBuilder();
            TextBuilder range = new TextBuilder();
            BuildUrl(container.w(), blobName, url);
            DD("snapshot", snapshot.w());
            a("x-ms-lease-id", leaseId.w());
            a("If-Match", ifMatch.w());
            RT(range);
            a("x-ms-range", range.w());
            try {
                Ra(true);
                RB(true);
                xO(url.w(), 1, "", false);
            } finally {
                hR();
            }
            j(uploadData, true);
        }

        /// <summary>
        /// Fetches one blob's properties and metadata and replaces the blobs list with that single
        /// entry, so index 0 in TE refers to it afterwards. The lease header is added only when no
        /// snapshot is selected. Copy status and the committed block count are taken from the same
        /// response. Emit fires once for the blob, followed by one OnLink for each metadata pair in
        /// header order.
        /// </summary>
        public void LoadBlobState(string blobName) {
            CheckContainer();
            this.V(blobName, "Blob must be specified when calling this method.", true);
            a("If-Match", ifMatch.w());

            TransferState2 blob;
            TextPair entry;
            int index;
            bool flag = !(this.snapshot.H() == 0);
            if (!flag) {
                this.a("x-ms-lease-id", leaseId.w());
            }
            blob = new TransferState2();
            RequestBlobProperties(blobName, snapshot.w(), blob);
            ReadCopyHeaders();
            this.appendedBlockCount = ((EmptyBytes)this).j(this.RN("x-ms-blob-committed-block-count"));
            this.blobs.Clear();
            this.blobs.Add((object)blob);
            this.metadata.Clear();
            this.ReadMetadataHeaders(this.metadata);
            Emit(blob.Prefix(), blob.CopyId(), blob.RetryCount(), blob.Delimiter(), blob.ContentLength(), blob.Checksum(), blob.Owner(), blob.NextMarker(), blob.VersionTag(), blob.IsDirty(), blob.IsReadOnly(), blob.Attempts());
            entry = null;
            for (index = 0; index < this.metadata.Count; index++) {
                entry = (TextPair)this.metadata[index];
                this.OnLink(this.container.w(), blob.Prefix(), blob.Delimiter(), entry.GetKey(), entry.GetValue());
            }
        }

        /// <summary>
        /// Lists the account's containers one page at a time. When eeb is set and a continuation
        /// marker is present, the new page is added to the previous results; otherwise the list
        /// starts empty. After parsing, containerMarker takes the response's NextMarker, or is
        /// cleared when there is none, so repeated calls walk the pages and then start again from
        /// the first.
        /// </summary>
        public void ListContainers() {
            TextBuilder url = new TextBuilder();
            BuildUrl("", "", url);
            DG("comp", "list");
            DD("marker", containerMarker.w());
            DD("prefix", prefix.w());
            j((maxResults > 0), "maxresults", maxResults);
            D(listWithMetadata, "include", "metadata");
            S(url.w(), 1, "");
            bool flag = eeb && containerMarker.H() != 0;
            if (!flag) {
                this.containers.Clear();
            }
            ParseContainerList();
            flag = this.H("/EnumerationResults/NextMarker", containerMarker);
            if (!flag) {
                containerMarker.a();
            }
        }

        /// <summary>
        /// Lists the blobs in Container with the same paging rules as ListContainers, using marker.
        /// The include parameter combines the four include flags in a fixed order; for example
        /// IncludeSoftDeleted plus IncludeSnapshots gives "deleted,snapshots".
        /// </summary>
        public void ListBlobs() {
            CheckContainer();

            TextBuilder url = new TextBuilder();
            BuildUrl(container.w(), "", url);
            DG("restype", "container");
            DG("comp", "list");
            DD("marker", marker.w());
            DD("prefix", prefix.w());
            DD("delimiter", delimiter.w());
            j((maxResults > 0), "maxresults", maxResults);
            StringList includes = new StringList();
            bool flag = !includeSoftDeleted;
            if (!flag) {
                includes.a("deleted");
            }
            flag = !listWithMetadata;
            if (!flag) {
                includes.a("metadata");
            }
            flag = !includeSnapshots;
            if (!flag) {
                includes.a("snapshots");
            }
            flag = !includeUncommittedBlobs;
            if (!flag) {
                includes.a("uncommittedblobs");
            }
            w(includes, ",", eet);
            DD("include", eet.w());
            S(url.w(), 1, "");
            flag = eeb && marker.H() != 0;
            if (!flag) {
                blobs.Clear();
            }
            // Prefixes gathered on earlier pages survive only while StorePrefixList is on and a
            // continuation is under way; in every other case they are cleared before parsing.
            flag = storePrefixList && marker.H() != 0;
            if (!flag) {
                prefixes.m();
            }
            this.ParseBlobList();
            flag = this.H("/EnumerationResults/NextMarker", marker);
            if (!flag) {
                marker.a();
            }
        }

        /// <summary>
        /// Commits the queued blocks as the blob's content. An empty blockListString keeps
        /// blockList as it is, which is how UploadInBlocks commits the blocks that PutBlock added;
        /// a non-empty one replaces the list first. The blob's current properties are probed first,
        /// so that the commit can keep them and refuse non-block blobs.
        /// </summary>
        public void CommitBlockList(string blobName, string blockListString) {
            CheckContainer();
            this.V(blobName, "BlockBlob must be specified when calling this method.", true);
            try {
                TextBuilder savedHeaders;
                TransferState2 blob;
                NodeList existingMetadata;
                TextBuilder url;
                ContinuationState entry;
                TextBuilder typeName;
                int index;
                // eer marks a multi-request sequence; when this method opens the sequence itself,
                // it calls RJ once, and the finally block clears the flag again.
                bool flag = eer;
                if (!flag) {
                    eer = true;
                    RJ();
                }
                savedHeaders = new TextBuilder();
                blob = new TransferState2();
                existingMetadata = new NodeList();
                a("If-Match", ifMatch.w());
                // Custom headers are held back while the properties are probed so that they go
                // only on the commit request; they are put back straight after the probe.
                savedHeaders.Gr(otherHeaders);
                otherHeaders.a();
                try {
                    this.RequestBlobProperties(blobName, "", blob);
                    this.ReadMetadataHeaders(existingMetadata);
                } catch (System.Exception) {
                }
                otherHeaders.Gr(savedHeaders);
                // The check applies only when the probe found the blob (non-empty Prefix). A page
                // or append blob then throws code 604, because a block list cannot be committed to
                // it.
                flag = ((EmptyBytes)this).V(blob.Prefix()) <= 0 || blob.RetryCount() == 0;
                if (!flag) {
                    throw new EdiException(604, "The specified blob is not a block blob.");
                }
                ParseBlockListString(blockListString);
                url = new TextBuilder();
                BuildUrl(container.w(), blobName, url);
                DG("comp", "blocklist");
                // The ETag from the probe takes priority over the IfMatch property, so the commit
                // fails if the blob changed between the probe and the commit.
                a("If-Match", ((EmptyBytes)this).V(blob.VersionTag()) > 0 ? blob.VersionTag() : ifMatch.w());
                // Unless SendMetadataOnPutBlockList is true, the blob's existing metadata is sent
                // back, because a block list commit would otherwise replace it with none.
                AddMetadataHeaders(sendMetadataOnPutBlockList ? metadata : existingMetadata);
                flag = !blob.IsReadOnly();
                if (!flag) {
                    a("x-ms-lease-id", leaseId.w());
                }
                // Content headers are kept from the probed blob unless the custom headers already
                // set any x-ms-blob- header; in that case the caller's values are the only ones
                // sent.
                flag = otherHeaders.Ga("x-ms-blob-");
                if (!flag) {
                    a("x-ms-blob-cache-control", blob.LastModified());
                    a("x-ms-blob-content-disposition", blob.CopyStatus());
                    a("x-ms-blob-content-encoding", blob.CopyProgress());
                    a("x-ms-blob-content-language", blob.CopyStatusDesc());
                    a("x-ms-blob-content-md5", blob.FileName());
                    a("x-ms-blob-content-type", blob.Checksum());
                }
                m();
                base.r.G("BlockList", "");
                typeName = new TextBuilder();
                // Each entry becomes an element named Committed, Uncommitted or Latest holding the
                // block id. With EncodeBlockIds on, the id is passed through CopyTo first, so it
                // matches the form used when the block was put.
                for (index = 0; index < blockList.Count; index++) {
                    entry = (ContinuationState)blockList[index];
                    BlockListTypeName(entry.Position(), false, typeName);
                    flag = !encodeBlockIds;
                    if (!flag) {
                        entry.CopyTo(eet);
                        k(typeName.w(), eet.w());
                    } else {
                        k(typeName.w(), entry.Text());
                    }
                }
                base.r.N();
                base.r.a();
                S(url.w(), 5, base.r.G());
            } finally {
                eer = false;
                hO();
            }
        }

        /// <summary>
        /// Sends each pair as a header named with the "x-ms-meta-" prefix, added only if the key
        /// lacks it; for example "color" becomes "x-ms-meta-color", while "x-ms-meta-size" stays as
        /// given. Duplicate keys produce repeated headers.
        /// </summary>
        private void AddMetadataHeaders(NodeList items) {
            TextPair entry;
            TextBuilder name = new TextBuilder();
            int index;
            for (index = 0; index < items.Count; index++) {
                entry = (TextPair)items[index];
                name.B(entry.GetKey());
                bool flag = name.Gl("x-ms-meta-");
                if (!flag) {
                    name.B("x-ms-meta-");
                    name.G(entry.GetKey());
                }
                y(name.w(), entry.GetValue());
            }
        }

        private void BuildUrl(string containerName, string blobName, TextBuilder url) {
            bool flag = !(accountName.H() == 0);
            if (!flag) {
                throw new EdiException(603, "Account must be set.");
            }
            url.B(useSsl ? "https://" : "http://");
            url.G(accountName.w());
            url.G(".blob");
            url.G(endpoint.w());
            url.w('/');
            flag = ((EmptyBytes)this).V(containerName) <= 0;
            if (!flag) {
                url.G(containerName);
                flag = ((EmptyBytes)this).V(blobName) <= 0;
                if (!flag) {
                    url.w('/');
                    PathEncoder.Q(blobName, url);
                }
            }
            AppendSharedAccessSignature(url);
        }

        /// <summary>
        /// Turns text such as "C:b1,U:b2,L:b3" into entries (b1, 0), (b2, 1), (b3, 2) using the
        /// configured separator. An empty string leaves the current blockList untouched. A
        /// non-empty string that yields no items, an item without a C:, U: or L: prefix, or a
        /// prefix with no id throws code 202. Because blockList is emptied before the items are
        /// checked, a bad item later in the string leaves only the entries before it.
        /// </summary>
        private void ParseBlockListString(string value) {
            StringList items;
            int index;
            string item;
            int blockListType;
            bool flag = !(((EmptyBytes)this).V(value) == 0);
            if (!flag) {
            } else {
                items = new StringList();
                n(value, blockListSeparator.w(), items, false, false, true);
                flag = !(items.w() == 0);
                if (!flag) {
                    throw new EdiException(202, "Malformed block list string.");
                }
                blockList.Clear();
                for (index = 0; index < items.w(); index++) {
                    item = items.X(index);
                    flag = !(G("C:", item, 2) == 0);
                    if (!flag) {
                        blockListType = 0;
                    } else {
                        flag = !(G("U:", item, 2) == 0);
                        if (!flag) {
                            blockListType = 1;
                        } else {
                            flag = !(G("L:", item, 2) == 0);
                            if (!flag) {
                                blockListType = 2;
                            } else {
                                throw new EdiException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
                            }
                        }
                    }
                    flag = ((EmptyBytes)this).V(item) > 2;
                    if (!flag) {
                        throw new EdiException(202, "Malformed block string; each item must include a block Id.");
                    }
                    AddBlockListEntry(StringUtil.AF(item, 2), blockListType);
                }
            }
        }

        /// <summary>
        /// Reformats a service date from the given parse pattern into targetFormat. An empty
        /// DateFormat, or an empty value (a header that was absent), returns the input unchanged.
        /// </summary>
        private string FormatDate(string value, string format, TextBuilder targetFormat) {
            MessageOriginator formatter;
            string result;
            bool flag = targetFormat.H() != 0 && value.Length != 0;
            if (!flag) {
                result = value;
            } else {
                formatter = new MessageOriginator(value, format);
                result = formatter.e(targetFormat.w());
            }
            return result;
        }

        /// <summary>
        /// Makes a properties request (method code 3) for the blob or, when snapshotId is
        /// non-empty, the snapshot, then copies the response headers into blob. CommitBlockList and
        /// LoadBlobState share this.
        /// </summary>
        protected internal void RequestBlobProperties(string blobName, string snapshotId, TransferState2 blob) {
            TextBuilder url = new TextBuilder();
            BuildUrl(container.w(), blobName, url);
            DD("snapshot", snapshotId);
            S(url.w(), 3, "");
            ReadBlobProperties(blobName, snapshotId, blob);
        }

        /// <summary>
        /// Inverse of BlobTypeName: "AppendBlob" gives 2 and "PageBlob" gives 1, and anything else,
        /// including an empty or absent value, counts as a block blob (0).
        /// </summary>
        private int ParseBlobType(string value) {
            int result;
            bool flag = !(((EmptyBytes)this).y(value, "AppendBlob") == 0);
            if (!flag) {
                result = 2;
            } else {
                flag = !(((EmptyBytes)this).y(value, "PageBlob") == 0);
                if (!flag) {
                    result = 1;
                } else {
                    result = 0;
                }
            }
            return result;
        }

        private void BlobTypeName(int blobType, TextBuilder result) {
            int type = blobType;
            switch (type) {
            case 2:
                result.B("AppendBlob");
                break;
            case 1:
                result.B("PageBlob");
                break;
            default:
                result.B("BlockBlob");
                break;
            }
        }

        /// <summary>
        /// lowerCase selects the query-parameter spelling ("committed", "uncommitted", "all");
        /// CommitBlockList always asks for the capitalized element names. Types other than 1 and 2
        /// fall back to Committed.
        /// </summary>
        private void BlockListTypeName(int blockListType, bool lowerCase, TextBuilder result) {
            int type = blockListType;
            switch (type) {
            case 2:
                result.B(lowerCase ? "all" : "Latest");
                break;
            case 1:
                result.B(lowerCase ? "uncommitted" : "Uncommitted");
                break;
            default:
                result.B(lowerCase ? "committed" : "Committed");
                break;
            }
        }

        /// <summary>
        /// Maps lease state text to 4 (broken), 3 (breaking), 2 (expired), 1 (leased) or 0 for
        /// anything else, such as "available" or an empty header.
        /// </summary>
        private int ParseLeaseState(string value) {
            int result;
            bool flag = !(((EmptyBytes)this).y(value, "broken") == 0);
            if (!flag) {
                result = 4;
            } else {
                flag = !(((EmptyBytes)this).y(value, "breaking") == 0);
                if (!flag) {
                    result = 3;
                } else {
                    flag = !(((EmptyBytes)this).y(value, "expired") == 0);
                    if (!flag) {
                        result = 2;
                    } else {
                        flag = !(((EmptyBytes)this).y(value, "leased") == 0);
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
        /// "container" gives 2 and "blob" gives 1; any other value, including an absent
        /// PublicAccess element, gives 0.
        /// </summary>
        private int ParsePublicAccess(string value) {
            int result;
            bool flag = !(((EmptyBytes)this).y(value, "container") == 0);
            if (!flag) {
                result = 2;
            } else {
                flag = !(((EmptyBytes)this).y(value, "blob") == 0);
                if (!flag) {
                    result = 1;
                } else {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills blob from the last response's headers. Reset runs first so that headers missing
        /// from this response do not leave values from an earlier use. The container name goes into
        /// CopyId, and the blob name and snapshot id are taken from the caller instead of the
        /// response. The sequence number is read only for page blobs (type 1); other types keep
        /// whatever Reset left in Offset.
        /// </summary>
        private void ReadBlobProperties(string blobName, string snapshotId, TransferState2 blob) {
            blob.Reset();
            blob.ContentMd5(this.RN("x-ms-access-tier"));
            blob.ContentType(this.RN("x-ms-access-tier-change-time"));
            blob.IsLocked(((EmptyBytes)this).e("true", this.RN("x-ms-access-tier-inferred")) == 0);
            blob.Etag(this.RN("x-ms-archive-status"));
            blob.LastModified(this.RN("Cache-Control"));
            blob.CopyId(container.w());
            blob.CopyStatus(this.RN("Content-Disposition"));
            blob.CopyProgress(this.RN("Content-Encoding"));
            blob.CopyStatusDesc(this.RN("Content-Language"));
            blob.ContentLength(((EmptyBytes)this).j(this.RN("Content-Length")));
            blob.FileName(this.RN("Content-MD5"));
            blob.Checksum(this.RN("Content-Type"));
            blob.Owner(this.RN("x-ms-creation-time"));
            blob.VersionTag(this.RN("ETag"));
            blob.IsReadOnly(((EmptyBytes)this).e("locked", this.RN("x-ms-lease-status")) == 0);
            blob.IsSystem(((EmptyBytes)this).e("infinite", this.RN("x-ms-lease-duration")) == 0);
            blob.Attempts(this.ParseLeaseState(this.RN("x-ms-lease-state")));
            blob.NextMarker(this.FormatDate(this.RN("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
            blob.Prefix(blobName);
            blob.Delimiter(snapshotId);
            blob.RetryCount(this.ParseBlobType(this.RN("x-ms-blob-type")));
            bool flag = !(blob.RetryCount() == 1);
            if (!flag) {
                blob.Offset(((EmptyBytes)this).j(this.RN("x-ms-blob-sequence-number")));
            }
        }

        /// <summary>
        /// Walks the container entries in the last listing response with 1-based child indexes and
        /// reads each property only when its element is present. Each container is added to
        /// containers and reported once through OnFile. When ListWithMetadata is on, metadata pairs
        /// are reported through OnLink with empty blob and snapshot names, and entries named
        /// "x-ms-invalid-name" are skipped.
        /// </summary>
        private void ParseContainerList() { // list_containers
            this.G("/EnumerationResults/Containers");
            int count = y();

            TextBuilder path = new TextBuilder();
            for (int index = 1; index <= count; index++) {
                j("/EnumerationResults/Containers", index);
                path.B(V());
                ListingCursor item = new ListingCursor();
                bool flag = !D(path.w(), "/Properties/Etag");
                if (!flag) {
                    item.Filter(base.j());
                }
                flag = !D(path.w(), "/Properties/HasImmutabilityPolicy");
                if (!flag) {
                    item.IsOpen(a());
                }
                flag = !D(path.w(), "/Properties/HasLegalHold");
                if (!flag) {
                    item.IsComplete(a());
                }
                flag = !D(path.w(), "/Properties/LeaseStatus");
                if (!flag) {
                    item.IsDescending(((EmptyBytes)this).y("locked", base.j()) == 0);
                }
                flag = !D(path.w(), "/Properties/LeaseDuration");
                if (!flag) {
                    item.IsCached(((EmptyBytes)this).y("infinite", base.j()) == 0);
                }
                flag = !D(path.w(), "/Properties/LeaseState");
                if (!flag) {
                    item.Depth(this.ParseLeaseState(base.j()));
                }
                flag = !D(path.w(), "/Properties/Last-Modified");
                if (!flag) {
                    item.StartMarker(this.FormatDate(base.j(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
                }
                flag = !D(path.w(), "/Name");
                if (!flag) {
                    item.EndMarker(base.j());
                }
                flag = !D(path.w(), "/Properties/PublicAccess");
                if (!flag) {
                    item.TotalCount(this.ParsePublicAccess(base.j()));
                }
                this.containers.Add((object)item);
                this.OnFile(item.EndMarker(), item.StartMarker(), item.Filter(), item.IsDescending(), item.Depth());
                flag = !listWithMetadata || !D(path.w(), "/Metadata") || !(y() > 0);
                if (!flag) {
                    path.B(V());
                    int metadataCount = y();
                    for (int metadataIndex = 1; metadataIndex <= metadataCount; metadataIndex++) {
                        j(path.w(), metadataIndex);
                        flag = !(((EmptyBytes)this).y("x-ms-invalid-name", G()) == 0);
                        if (!flag) {
                        } else {
                            OnLink(item.EndMarker(), "", "", G(), base.j());
                        }
                    }
                }
            }
            return;
        }


        /// <summary>
        /// Walks the Blobs children of the last listing response: Blob children become
        /// TransferState2 entries, and BlobPrefix children become directory prefixes. The container
        /// name comes from the ContainerName attribute, or from Container when the attribute is
        /// missing. Each blob is added to blobs and reported through Emit before its metadata goes
        /// out through OnLink, so a listener always sees a blob before its metadata pairs.
        /// </summary>
        private void ParseBlobList() { // list_blobs
            TextBuilder containerName = new TextBuilder();
            bool flag = this.e("/EnumerationResults", "ContainerName", containerName);
            if (!flag) {
                containerName.Gr(container);
            }
            this.G("/EnumerationResults/Blobs");
            int count = y();
            TextBuilder path = new TextBuilder();
            int index;
            for (index = 1; index <= count; index++) {
                j("/EnumerationResults/Blobs", index);
                flag = !(((EmptyBytes)this).y("Blob", G()) == 0);
                if (!flag) {
                    path.B(this.V());
                    TransferState2 blob = new TransferState2();
                    blob.CopyId(containerName.w());
                    flag = !D(path.w(), "/Properties/AccessTier");
                    if (!flag) {
                        blob.ContentMd5(base.j());
                    }
                    flag = !D(path.w(), "/Properties/AccessTierChangeTime");
                    if (!flag) {
                        blob.ContentType(base.j());
                    }
                    flag = !D(path.w(), "/Properties/AccessTierInferred");
                    if (!flag) {
                        blob.IsLocked(this.a());
                    }
                    flag = !D(path.w(), "/Properties/ArchiveStatus");
                    if (!flag) {
                        blob.Etag(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Cache-Control");
                    if (!flag) {
                        blob.LastModified(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Content-Disposition");
                    if (!flag) {
                        blob.CopyStatus(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Content-Encoding");
                    if (!flag) {
                        blob.CopyProgress(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Content-Language");
                    if (!flag) {
                        blob.CopyStatusDesc(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Content-Length");
                    if (!flag) {
                        blob.ContentLength(this.N());
                    }
                    flag = !D(path.w(), "/Properties/Content-MD5");
                    if (!flag) {
                        blob.FileName(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Content-Type");
                    if (!flag) {
                        blob.Checksum(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Creation-Time");
                    if (!flag) {
                        blob.Owner(base.j());
                    }
                    flag = !D(path.w(), "/Properties/Etag");
                    if (!flag) {
                        blob.VersionTag(base.j());
                    }
                    flag = !D(path.w(), "/Properties/LeaseStatus");
                    if (!flag) {
                        blob.IsReadOnly(((EmptyBytes)this).y("locked", base.j()) == 0);
                    }
                    flag = !D(path.w(), "/Properties/LeaseDuration");
                    if (!flag) {
                        blob.IsSystem(((EmptyBytes)this).y("infinite", base.j()) == 0);
                    }
                    flag = !D(path.w(), "/Properties/LeaseState");
                    if (!flag) {
                        blob.Attempts(this.ParseLeaseState(base.j()));
                    }
                    // Priority and Snapshot are filled only here, from RemainingRetentionDays and
                    // DeletedTime; property reads through ReadBlobProperties leave them empty.
                    flag = !D(path.w(), "/Properties/RemainingRetentionDays");
                    if (!flag) {
                        blob.Priority(base.w());
                    }
                    flag = !D(path.w(), "/Properties/Last-Modified");
                    if (!flag) {
                        blob.NextMarker(this.FormatDate(base.j(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
                    }
                    flag = !D(path.w(), "/Name");
                    if (!flag) {
                        blob.Prefix(base.j());
                    }
                    flag = !D(path.w(), "/Properties/x-ms-blob-sequence-number");
                    if (!flag) {
                        blob.Offset(this.N());
                    }
                    flag = !D(path.w(), "/Snapshot");
                    if (!flag) {
                        blob.Delimiter(base.j());
                    }
                    flag = !D(path.w(), "/Deleted");
                    if (!flag) {
                        blob.IsDirty(this.a());
                    }
                    flag = !D(path.w(), "/Properties/DeletedTime");
                    if (!flag) {
                        blob.Snapshot(base.j());
                    }
                    flag = !D(path.w(), "/Properties/BlobType");
                    if (!flag) {
                        blob.RetryCount(this.ParseBlobType(base.j()));
                    }
                    this.blobs.Add((object)blob);
                    this.Emit(blob.Prefix(), blob.CopyId(), blob.RetryCount(), blob.Delimiter(), blob.ContentLength(), blob.Checksum(), blob.Owner(), blob.NextMarker(), blob.VersionTag(), blob.IsDirty(), blob.IsReadOnly(), blob.Attempts());
                    flag = !this.listWithMetadata || !D(path.w(), "/Metadata") || !(this.y() > 0);
                    if (!flag) {
                        path.B(this.V());
                        int metadataCount = y();
                        for (int metadataIndex = 1; metadataIndex <= metadataCount; metadataIndex++) {
                            j(path.w(), metadataIndex);
                            flag = !(((EmptyBytes)this).y("x-ms-invalid-name", G()) == 0);
                            if (!flag) {
                            } else {
                                OnLink(blob.CopyId(), blob.Prefix(), blob.Delimiter(), G(), base.j());
                            }
                        }
                    }
                } else {
                    // Prefix entries are reported through Finish whether or not StorePrefixList is
                    // on; only storing them in prefixes depends on the flag.
                    flag = !(((EmptyBytes)this).y("BlobPrefix", G()) == 0);
                    if (!flag) {
                        this.V("/EnumerationResults/Blobs", index, "/Name");
                        flag = !this.storePrefixList;
                        if (!flag) {
                            this.prefixes.a(base.j());
                        }
                        Finish(base.j());
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Always overwrites all four copy fields, so an operation whose response has no copy
        /// headers leaves them empty instead of stale; CopyBlob's return value depends on this.
        /// </summary>
        private void ReadCopyHeaders() {
            this.copyId.B(this.RN("x-ms-copy-id"));
            this.copyProgress.B(this.RN("x-ms-copy-progress"));
            this.copyStatus.B(this.RN("x-ms-copy-status"));
            this.copyStatusDesc.B(this.RN("x-ms-copy-status-description"));
        }

        /// <summary>
        /// Adds one TextPair per response header whose name starts with "x-ms-meta-", with those 10
        /// characters removed; for example "x-ms-meta-color: blue" becomes key "color" and value
        /// "blue". Entries are added to items, which callers clear beforehand when they need a
        /// fresh set.
        /// </summary>
        private void ReadMetadataHeaders(NodeList items) {
            TextBuilder name = new TextBuilder();
            NodeList headers = QJ();
            int index;
            for (index = 0; index < headers.Count; index++) {
                ElementPair header = (ElementPair)headers[index];
                name.B(header.YOY());
                bool flag = !name.Gl("x-ms-meta-");
                if (!flag) {
                    name.z(10);
                    TextPair entry = new TextPair();
                    entry.SetKey(name.w());
                    entry.SetValue(header.YOJ());
                    items.Add((object)entry);
                }
            }
        }

        /// <summary>
        /// Uploads one block. With EncodeBlockIds on, encodedId receives the encoded id and is used
        /// in the blockid query parameter; otherwise the raw id is used. A null data argument
        /// uploads from uploadData through PutBlobData instead of a buffer. With AutoAddBlocks on,
        /// the raw id is queued as type 1 (Uncommitted), and CommitBlockList encodes it again at
        /// commit time so that both forms match.
        /// </summary>
        private void PutBlock(string blobName, string blockId, TextBuilder encodedId, FileContent data) {
            TextBuilder url = new TextBuilder();
            BuildUrl(container.w(), blobName, url);
            DG("comp", "block");
            encodedId.a();
            bool flag = !encodeBlockIds;
            if (!flag) {
                encodedId.HH(blockId, ((EmptyBytes)this).V(blockId));
            } else {
                encodedId.B(blockId);
            }
            DG("blockid", encodedId.w());
            a("x-ms-lease-id", leaseId.w());
            flag = data == null;
            if (!flag) {
                YO(url.w(), 5, data.w(), data.D(), false);
            } else {
                PutBlobData(url.w(), false);
            }
            flag = !autoAddBlocks;
            if (!flag) {
                AddBlockListEntry(blockId, 1);
            }
        }

        /// <summary>
        /// Sends uploadData as the request body, staging it in a temporary file when allowTempFile
        /// is set and the other conditions hold. RJ decides whether the body can be sent from
        /// memory through YO; otherwise the length is passed to pathEncoder for signing and the
        /// base request streams the body. The finally block runs RO and deletes any temporary file
        /// even when the request throws.
        /// </summary>
        private void PutBlobData(string url, bool allowTempFile) {
            hc();
            TextBuilder tempFile = new TextBuilder();
            bool usedTempFile = false;
            long length = Rg(uploadData);
            bool inMemory;
            bool flag = !allowTempFile || length <= 0L && eep == null || !hT();
            if (!flag) {
                Rx(tempFile);
                JZ(tempFile.w(), true, uploadData, eep);
                usedTempFile = true;
                length = Re(tempFile.w());
            }
            inMemory = RJ(tempFile.w());
            try {
                RF(length);
                flag = !inMemory;
                if (!flag) {
                    YO(url, 5, uploadData.w(), uploadData.D(), false);
                } else {
                    pathEncoder.G(length);
                    S(url, 5, "");
                }
            } finally {
                RO();
                flag = !usedTempFile;
                if (!flag) {
                    RM(tempFile.w());
                }
            }
        }

        /// <summary>
        /// Uploads data as blocks and commits them. When A, the running byte total, is already at
        /// least dataSize, the blocks are assumed to be sent and only the commit runs. When A is
        /// zero, blockList starts empty; when A is partway, the blocks already queued are kept so
        /// that the upload resumes. The flags changed here, eer and uploadBlobName are restored in
        /// the finally block even on failure.
        /// </summary>
        private void UploadInBlocks(string blobName, long dataSize) {
            TextBuilder tempFile = new TextBuilder();
            bool usedTempFile = false;
            bool savedSendMetadata = sendMetadataOnPutBlockList;
            bool savedEncode = encodeBlockIds;
            bool flag;
            try {
                eer = true;
                RJ();
                flag = this.A >= dataSize;
                if (!flag) {
                    flag = !(this.A == 0L);
                    if (!flag) {
                        blockList.Clear();
                    }
                    flag = dataSize <= 0L && eep == null || !hT();
                    if (!flag) {
                        Rx(tempFile);
                        JZ(tempFile.w(), true, uploadData, eep);
                        usedTempFile = true;
                        dataSize = Re(tempFile.w());
                    }
                    // Must be set before the base upload call, because fT reads it to address each
                    // block it sends.
                    uploadBlobName.B(blobName);
                    G(dataSize, uploadData, tempFile.w());
                }
                // The commit should send the blob's own metadata only when SendMetadata asked for
                // it, and should encode ids the same way fT put them; the committed list comes
                // from blockList because the block list string is empty.
                sendMetadataOnPutBlockList = sendMetadata;
                encodeBlockIds = true;
                CommitBlockList(blobName, "");
                // A goes back to zero only after a successful commit; after a failure it keeps the
                // byte count, and the next CreateBlob sees A > 0 and resumes in UploadInBlocks.
                this.A = 0L;
            } finally {
                sendMetadataOnPutBlockList = savedSendMetadata;
                encodeBlockIds = savedEncode;
                eer = false;
                uploadBlobName.a();
                flag = !usedTempFile;
                if (!flag) {
                    RM(tempFile.w());
                }
                hO();
            }
        }

        /// <summary>
        /// Shared precondition for the container and blob operations; it throws code 604 when
        /// Container is empty. ListContainers is the one listing that does not need it.
        /// </summary>
        private void CheckContainer() {
            bool flag = !(container.H() == 0);
            if (!flag) {
                throw new EdiException(604, "The Container property must be set before calling this method.");
            }
        }

        /// <summary>
        /// Called once per chunk during a block upload. AutoAddBlocks and EncodeBlockIds are forced
        /// on for the chunk, so that every block is queued for the commit under the id form
        /// CommitBlockList expects; the caller's values come back in the finally block. A grows by
        /// data.D() only after PutBlock succeeds, so after a failure it counts only the bytes that
        /// were stored.
        /// </summary>
        protected internal override void fT(FileContent data, long length) {
            bool savedAutoAdd = autoAddBlocks;
            bool savedEncode = encodeBlockIds;
            autoAddBlocks = encodeBlockIds = true;
            TextBuilder blockId;
            try {
                blockId = new TextBuilder();
                RD(blockId);
                PutBlock(uploadBlobName.w(), blockId.w(), eet, data);
                this.A += data.D();
            } finally {
                autoAddBlocks = savedAutoAdd;
                encodeBlockIds = savedEncode;
            }
        }

        /// <summary>
        /// Copies queryParameters into the request's parameters. With skipExisting true, a name
        /// already present in base.O is not added again; YO passes false, so every entry is added.
        /// </summary>
        private void AddQueryParameters(bool skipExisting) {
            int index;
            for (index = 0; index < queryParameters.Count; index++) {
                QueryParameter parameter = (QueryParameter)queryParameters[index];
                bool flag = !skipExisting || !Db(base.O, parameter.t());
                if (!flag) {
                } else {
                    DG(parameter.t(), parameter.F());
                }
            }
        }

        private void AppendSharedAccessSignature(TextBuilder url) {
            TextBuilder signature;
            int index;
            bool flag = ((EmptyBytes)this).V(this.GetSharedAccessSignature()) <= 0;
            if (!flag) {
                signature = new TextBuilder();
                signature.B(this.GetSharedAccessSignature());
                index = signature.GM('?');
                flag = index <= -1;
                if (!flag) {
                    signature.z(index + 1);
                }
                index = url.GM('?');
                flag = !(index == -1);
                if (!flag) {
                    url.G("?");
                } else {
                    url.G("&");
                }
                url.G(signature.w());
            }
        }

        /// <summary>
        /// Rebuilds the final URL so that its query string and base.O hold the same parameters,
        /// which the shared-key signature needs. The query part of url is split at '&amp;' into
        /// pairs and added to base.O, and the address is cut back at queryStart; then every
        /// parameter in base.O is appended as name=value, the first with '?' and the rest with
        /// '&amp;'.
        /// </summary>
        private void BuildRequestUrl(string url, TextBuilder result) {
            result.B(url);
            result.u();
            int queryStart = result.GM('?');
            StringList pairs;
            TextBuilder name, value;
            int index, separator;
            QueryParameter parameter;
            bool flag = queryStart <= -1;
            if (!flag) {
                pairs = new StringList();
                this.B(result.GB(queryStart + 1), "&", pairs);
                result.a(0, queryStart);
                name = new TextBuilder();
                value = new TextBuilder();
                for (index = 0; index < pairs.w(); index++) {
                    name.B(pairs.X(index));
                    separator = name.GM('=');
                    // A pair with no '=' or with '=' as its last character is added with an empty
                    // value. A pair that starts with '=' has no name and is skipped. Otherwise the
                    // value after '=' is processed and the name is shortened to the text before
                    // it.
                    flag = separator >= 0 && separator < name.H() - 1;
                    if (!flag) {
                        value.a();
                    } else {
                        flag = separator <= 0;
                        if (!flag) {
                            value.B(name.GB(separator + 1));
                            value.S();
                            name.a(0, separator);
                        } else {
                            continue;
                        }
                    }
                    DG(name.w(), value.w());
                }
            }
            for (index = 0; index < base.O.Count; index++) {
                parameter = (QueryParameter)base.O[index];
                result.w(index > 0 ? '&' : '?');
                result.Go(parameter.t());
                result.w('=');
                result.Go(parameter.F());
            }
        }

        /// <summary>
        /// Adds x-ms-version and then each "Name: value" line from otherHeaders to the request
        /// header list eeq. A line without a colon continues the previous header and is joined to
        /// it with a space; a colon-less line before any header has nothing to attach to and is
        /// dropped.
        /// </summary>
        private void AddRequestHeaders() {
            TextBuilder line = new TextBuilder();
            y("x-ms-version", apiVersion.w());
            HeaderReader reader = new HeaderReader();
            HeaderEntry2 header = null;
            reader.e(otherHeaders.w(), "\r\n");
            reader.k(true);
            while (reader.G()) {
                line.B(reader.N());
                int colon = line.GM(':');
                bool flag = colon < 0;
                if (!flag) {
                    header = new HeaderEntry2();
                    header.Q(line.w(), colon);
                    line.Gi(colon + 1);
                    line.G();
                    header.D(line.w());
                    eeq.Add((object)header);
                } else {
                    flag = header == null;
                    if (!flag) {
                        line.G();
                        header.e(" ");
                        header.e(line.w());
                    }
                }
            }
        }

        /// <summary>
        /// Picks the Authorization value in this order: an explicit Authorization property, a
        /// non-empty authHandler token, then a shared-key signature that pathEncoder computes from
        /// the account name and key, the method name, the final URL, the query parameters and the
        /// headers. The signature therefore has to be computed after the URL and headers are
        /// complete.
        /// </summary>
        private void SetAuthorizationHeader(int method, string url) {
            TextBuilder methodName, header;
            bool flag = !(authorization.H() == 0);
            if (!flag) {
                flag = ((EmptyBytes)this).V(authHandler.F()) <= 0;
                if (!flag) {
                    base.EK(authHandler.F());
                } else {
                    methodName = new TextBuilder();
                    header = new TextBuilder();
                    G(method, methodName);
                    pathEncoder.G(accountName.w(), accountKey.w());
                    pathEncoder.G(methodName.w(), url, base.O, eeq, header);
                    base.EK(header.w());
                }
            } else {
                base.EK(authorization.w());
            }
        }

        /// <summary>
        /// Writes every collected header as "Name: value" followed by CRLF into one block and hands
        /// it to the base class in a single Ef call.
        /// </summary>
        private void WriteRequestHeaders() {
            TextBuilder text = new TextBuilder();
            QueryParameter header = null;
            int index;
            for (index = 0; index < eeq.Count; index++) {
                header = (QueryParameter)eeq[index];
                text.G(header.t());
                text.G(": ");
                text.G(header.F());
                text.G("\r\n");
            }
            base.Ef(text.w());
        }

        /// <summary>
        /// Final assembly for every request that has a body or goes through S. A negative length
        /// means the whole data array. When authHandler's two checks pass and neither an
        /// Authorization value nor an account key is set, the handler's token is refreshed and
        /// installed. The steps then run in a fixed order: query parameters, URL, headers, content
        /// length for signing, authorization, header text, URL, body and send. Authorization must
        /// follow the URL and headers because the signature covers them.
        /// </summary>
        protected internal override void YO(string url, int method, byte[] data, int length, bool option) {
            TextBuilder requestUrl;
            bool flag = length >= 0;
            if (!flag) {
                length = data.Length;
            }
            flag = !authHandler.a() || !authHandler.e() || authorization.H() != 0 || accountKey.H() != 0;
            if (!flag) {
                authHandler.y(false);
                base.EK(authHandler.F());
            }
            try {
                requestUrl = new TextBuilder();
                AddQueryParameters(false);
                BuildRequestUrl(url, requestUrl);
                AddRequestHeaders();
                flag = length <= 0;
                if (!flag) {
                    pathEncoder.G((long)length);
                }
                SetAuthorizationHeader(method, requestUrl.w());
                WriteRequestHeaders();
                base.eW(requestUrl.w());
                base.S(data, 0, length);
                base.w(method, option);
            } finally {
                flag = eer;
                if (!flag) {
                    RJ();
                }
                base.RY();
                hO();
            }
        }

        /// <summary>
        /// After the base cleanup, four base values are set to empty strings, including the
        /// Authorization value set through EK and the header text set through Ef, so that each
        /// request builds them again from scratch.
        /// </summary>
        protected internal override void hO() {
            base.hO();
            base.EK("");
            base.Es("");
            base.Ef("");
            base.nZ("");
        }

        /// <summary>
        /// Turns a response carrying x-ms-error-code into an exception: code 603 when the message
        /// contains "AuthenticationFailed", otherwise 600. A response without the header returns
        /// normally. If building the message fails and leaves it empty, no exception is thrown
        /// here.
        /// </summary>
        protected internal override void hY() {
            string errorCode = this.RN("x-ms-error-code");
            TextBuilder message;
            bool flag = ((EmptyBytes)this).V(errorCode) > 0;
            if (!flag) {
            } else {
                message = new TextBuilder();
                try {
                    object[] args = new object[1];
                    args[0] = errorCode;
                    message.G("Server Error [%s]: ", args);
                    message.G(base.ei(this.Qu()));
                } catch (System.Exception) {
                }
                flag = message.H() <= 0;
                if (!flag) {
                    flag = !message.Ga("AuthenticationFailed");
                    if (!flag) {
                        throw new EdiException(603, message.w());
                    }
                    throw new EdiException(600, message.w());
                }
            }
        }

        /// <summary>
        /// Builds an error from an XML error body as "Server Error [code]" followed by the Message
        /// text and then Reason, HeaderName and QueryParameterName in parentheses when they are
        /// present. If the body cannot be parsed or read, the method returns without throwing.
        /// Authentication failures give code 603 and all other errors give 600, as in hY.
        /// </summary>
        protected internal override void Ev(TextBuilder response) {
            TextBuilder message = new TextBuilder();
            base.u();
            object[] args;
            bool flag;
            try {
                efd.r(response.w());
                efd.p();
                G("/Error/Code");
                TextBuilder target = message;
                string format = "Server Error [%s]";
                args = new object[1];
                args[0] = base.j();
                target.G(format, args);
                flag = !i("/Error/Message");
                if (!flag) {
                    message.G(": ");
                    message.G(base.j());
                }
                flag = !i("/Error/Reason");
                if (!flag) {
                    message.G(" (Reason: ");
                    message.G(base.j());
                    message.w(')');
                }
                flag = !i("/Error/HeaderName");
                if (!flag) {
                    message.G(" (HeaderName: ");
                    message.G(base.j());
                    message.w(')');
                }
                flag = !i("/Error/QueryParameterName");
                if (!flag) {
                    message.G(" (QueryParameterName: ");
                    message.G(base.j());
                    message.w(')');
                }
            } catch (System.Exception) {
                return;
            }
            flag = !message.Ga("AuthenticationFailed");
            if (!flag) {
                throw new EdiException(603, message.w());
            }
            throw new EdiException(600, message.w());
        }

        /// <summary>
        /// Reports one blob to the owner; ParseBlobList and LoadBlobState call it once for each
        /// blob, in the order in which the blobs are added to the blobs list.
        /// </summary>
        public void Emit(string name, string containerName, int blobType, string snapshotId, long contentLength, string contentType, string creationTime, string lastModified, string etag, bool deleted, bool leased, int leaseState) {
            bool flag = emitter == null;
            if (!flag) {
                emitter.Emit(name, containerName, blobType, snapshotId, contentLength, contentType, creationTime, lastModified, etag, deleted, leased, leaseState);
            }
        }

        public void OnCount(string name, int first, int second) {
            bool flag = emitter == null;
            if (!flag) {
                emitter.OnCount(name, first, second);
            }
        }

        /// <summary>
        /// Reports one container from ParseContainerList with its name, formatted last-modified
        /// date, ETag, whether its lease status is "locked", and its lease state code.
        /// </summary>
        public void OnFile(string name, string lastModified, string etag, bool leased, int leaseState) {
            bool flag = emitter == null;
            if (!flag) {
                emitter.OnFile(name, lastModified, etag, leased, leaseState);
            }
        }

        public override void ReportFlags(int first, int second, bool[] flags) {
            bool flag = emitter == null;
            if (!flag) {
                emitter.ReportFlags(first, second, flags);
            }
        }

        /// <summary>
        /// Reports one metadata pair; for container metadata the blob name and snapshot are empty
        /// strings.
        /// </summary>
        public void OnLink(string containerName, string blobName, string snapshotId, string key, string value) {
            bool flag = emitter == null;
            if (!flag) {
                emitter.OnLink(containerName, blobName, snapshotId, key, value);
            }
        }

        /// <summary>
        /// Reports one directory prefix name from a blob listing that used a delimiter.
        /// </summary>
        public void Finish(string value) {
            bool flag = emitter == null;
            if (!flag) {
                emitter.Finish(value);
            }
        }
    }
}
