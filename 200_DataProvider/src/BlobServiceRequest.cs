/*
 * Builds, signs and sends requests to a blob storage REST service, and keeps the request settings
 * and parsed results between calls. Each public operation checks its arguments, builds the target
 * address with BuildUrl, stages query values and headers, and sends the request;
 * SendRequestWithData shows the final steps of URL rebuild, header parsing, authorization and
 * execution. Results come back from response headers (ReadBlobProperties, ReadCopyStatus,
 * ReadMetadata) or response XML (ParseBlobList, ParseContainerList) into the blobs, containers,
 * prefixes and metadata lists, and parsed items are also passed to the optional listener given to
 * the constructor. Large block blob uploads run through UploadInBlocks: the base class cuts the
 * data into chunks, OnChunkReady sends each chunk as a block, and CommitBlockList joins the blocks
 * into the blob. ProcessOption reads and writes most settings by name, and Restart calls
 * ResetState to return every field to its default.
 */
namespace DataProvider
{
    internal class BlobServiceRequest : StorageRequestBase, IRowLog, IBoxApiSession, IChunkSink
    {
        /// <summary>
        /// Holds -1 until FetchBlobProperties stores the committed block count from the response;
        /// the "AppendedBlockCount" option can only read it.
        /// </summary>
        private long appendedBlockCount;
        /// <summary>
        /// When true, PutBlock adds each uploaded block id to blockList as type 1 (Uncommitted), so
        /// a later commit with an empty list string can use the ids.
        /// </summary>
        private bool autoAddBlocks;
        /// <summary>
        /// When true, block ids are Base64-encoded before they go into the block query value
        /// (PutBlock) and the commit XML (CommitBlockList).
        /// </summary>
        private bool encodeBlockIds;
        private bool includeSnapshots;
        private bool includeSoftDeleted;
        private bool includeUncommittedBlobs;
        /// <summary>
        /// Is -1 except after a lease break (action 4), when LeaseBlob stores the x-ms-lease-time
        /// response value here.
        /// </summary>
        private int leaseBreakPeriod;
        private bool listWithMetadata;
        /// <summary>
        /// -1 means the maxresults query value is left out; ListBlobs and ListContainers only send
        /// it when the value is above 0.
        /// </summary>
        private int maxResults;
        private bool sendMetadata;
        private bool sendMetadataOnCopy;
        private bool sendMetadataOnPutBlockList;
        private bool sendMetadataOnSnapshot;
        /// <summary>
        /// Block blob uploads larger than this many bytes are split into blocks by PutBlob; -1
        /// turns splitting off.
        /// </summary>
        private long simpleUploadLimit;
        /// <summary>
        /// When true, ParseBlobList keeps each BlobPrefix name in prefixes, and ListBlobs keeps
        /// earlier names when it fetches a later page.
        /// </summary>
        private bool storePrefixList;
        private bool useSsl;
        /// <summary>
        /// Computes the shared key signature and remembers the last string it signed, which the
        /// "LastStringToSign" option returns.
        /// </summary>
        private RequestSigner2 signer;
        private OAuthClient oauth;
        private ItemList pendingItems = new ItemList();
        private ItemList blobs = new ItemList();
        private ItemList blockList = new ItemList();
        private ItemList containers = new ItemList();
        private ItemList metadata = new ItemList();
        private ItemList pageRanges = new ItemList();
        /// <summary>
        /// Entries are copied into ExtraHeaders by AddQueryParameters before each request is built.
        /// </summary>
        private ItemList queryParameters = new ItemList();
        private TextBuilder accessKey = new TextBuilder();
        private TextBuilder accountName = new TextBuilder();
        private TextBuilder apiVersion = new TextBuilder();
        private TextBuffer uploadData = new TextBuffer();
        private TextBuilder delimiter = new TextBuilder();
        private TextBuilder blobMarker = new TextBuilder();
        /// <summary>
        /// Separator ParseBlockListString uses to split the block list string given to
        /// CommitBlockList; reset to ",".
        /// </summary>
        private TextBuilder blockListSeparator = new TextBuilder();
        private TextBuilder container = new TextBuilder();
        private TextBuilder containerMarker = new TextBuilder();
        private TextBuilder copyId = new TextBuilder();
        private TextBuilder copyProgress = new TextBuilder();
        private TextBuilder copySourceUrl = new TextBuilder();
        private TextBuilder copyStatus = new TextBuilder();
        private TextBuilder copyStatusDescription = new TextBuilder();
        private TextBuilder endpointSuffix = new TextBuilder();
        private TextBuilder ifMatch = new TextBuilder();
        private TextBuilder leaseId = new TextBuilder();
        /// <summary>
        /// When set, Last-Modified values are converted to this format by FormatDate; when empty
        /// the server text is kept as is.
        /// </summary>
        private TextBuilder dateFormat = new TextBuilder();
        private TextBuilder prefix = new TextBuilder();
        private StringList prefixes = new StringList();
        private TextBuilder previousSnapshot = new TextBuilder();
        private TextBuilder sharedAccessSignature = new TextBuilder();
        private TextBuilder snapshot = new TextBuilder();
        /// <summary>
        /// When non-empty, Authorize sends this text as the authorization value and skips both the
        /// OAuth token and the shared key signature.
        /// </summary>
        private TextBuilder authorization = new TextBuilder();
        /// <summary>
        /// Text of "Name: value" lines separated by CRLF; BuildHeaders turns it into
        /// RequestHeaders, and CommitBlockList saves and restores it around its properties fetch.
        /// </summary>
        private TextBuilder headers = new TextBuilder();
        /// <summary>
        /// Stays null unless the constructor's first argument implements IRowLog; every Notify
        /// method does nothing while it is null.
        /// </summary>
        private IRowLog listener = null;
        /// <summary>
        /// Name of the blob being uploaded in blocks; UploadInBlocks sets it before ProcessUpload
        /// so OnChunkReady knows where each block goes, and clears it at the end.
        /// </summary>
        private TextBuilder currentBlob = new TextBuilder();
        /// <summary>
        /// Both arguments go to the base class; the second also creates the signer and the OAuth
        /// client, which gets this object as its third argument.
        /// </summary>
        public BlobServiceRequest(object aa, object ab) : 
                base(aa, ab)
        {
            // Only an argument that implements IRowLog becomes the listener; any other object
            // leaves events undelivered.
            bool ac = !(aa is IRowLog);
            if (!ac)
            {
                this.listener = ((IRowLog)aa);
            }
            this.signer = new RequestSigner2(ab);
            this.oauth = new OAuthClient(null, ab, this);
            this.oauth.SetAuthParams("", "", "");
            // The OAuth client must exist before this call, because ResetState also resets its
            // parameters.
            this.ResetState();
        }
        /// <summary>
        /// Puts every setting and result list back to its default, so values from one operation do
        /// not leak into the next after Restart.
        /// </summary>
        private void ResetState()
        {
            this.appendedBlockCount = -1L;
            this.autoAddBlocks = true;
            this.encodeBlockIds = true;
            // The base chunk size: 104857600 bytes, which is 100 × 1024 × 1024.
            this.FragmentSize = 104857600;
            this.includeSnapshots = false;
            this.includeSoftDeleted = false;
            this.includeUncommittedBlobs = false;
            this.leaseBreakPeriod = -1;
            this.listWithMetadata = false;
            this.maxResults = -1;
            this.prefixes.Clear();
            this.IgnoreRange = true;
            this.sendMetadata = false;
            this.sendMetadataOnCopy = false;
            this.sendMetadataOnPutBlockList = false;
            this.sendMetadataOnSnapshot = false;
            // Default split threshold: 268435456 bytes (256 × 1024 × 1024); above this a block
            // blob is uploaded in blocks.
            this.simpleUploadLimit = 268435456L;
            this.storePrefixList = false;
            this.useSsl = true;
            this.accessKey.Clear();
            this.pendingItems.Clear();
            this.accountName.Clear();
            // Default version text; BuildHeaders sends it as x-ms-version on every request.
            this.apiVersion.SetText("2019-12-12");
            this.blobs.Clear();
            this.uploadData.Clear();
            this.delimiter.Clear();
            this.blobMarker.Clear();
            this.blockList.Clear();
            this.blockListSeparator.SetText(",");
            this.container.Clear();
            this.containers.Clear();
            this.containerMarker.Clear();
            this.copyId.Clear();
            this.copyProgress.Clear();
            this.copySourceUrl.Clear();
            this.copyStatus.Clear();
            this.copyStatusDescription.Clear();
            this.dateFormat.Clear();
            // Default endpoint suffix, which BuildUrl places after the account name and ".blob".
            this.endpointSuffix.SetText(".core.windows.net");
            this.ifMatch.Clear();
            this.leaseId.Clear();
            this.metadata.Clear();
            this.currentBlob.Clear();
            this.prefix.Clear();
            this.previousSnapshot.Clear();
            this.pageRanges.Clear();
            this.queryParameters.Clear();
            this.sharedAccessSignature.Clear();
            this.snapshot.Clear();
            this.authorization.Clear();
            this.headers.Clear();
            this.oauth.SetAuthParams("", "", "");
        }
        public void SetAccountKey(string aa)
        {
            this.accessKey.SetText(aa);
        }
        public void SetAccountName(string aa)
        {
            this.accountName.SetText(aa);
        }
        public string GetApiVersion()
        {
            string aa = this.apiVersion.GetText();
            return aa;
        }
        public void SetApiVersion(string aa)
        {
            this.apiVersion.SetText(aa);
        }
        public void SetCustomEndpoint(string aa)
        {
            this.authorization.SetText(aa);
        }
        public ItemList GetBlobList()
        {
            ItemList aa = this.blobs;
            return aa;
        }
        public void WriteBody(byte[] aa)
        {
            this.uploadData.SetBytes(aa);
        }
        public void SetDelimiter(string aa)
        {
            this.delimiter.SetText(aa);
        }
        public string GetBlobNextMarker()
        {
            string aa = this.blobMarker.GetText();
            return aa;
        }
        /// <summary>
        /// Removes "/" and lower-cases the name, so "Logs/" is stored as "logs".
        /// </summary>
        public void SetContainerName(string aa)
        {
            this.container.SetText(aa);
            this.container.Replace("/", "");
            this.container.MakeLower();
        }
        public string GetContainerNextMarker()
        {
            string aa = this.containerMarker.GetText();
            return aa;
        }
        public string GetEndpointSuffix()
        {
            string aa = this.endpointSuffix.GetText();
            return aa;
        }
        /// <summary>
        /// The value is trimmed; an empty result brings back the default suffix, and a trailing "/"
        /// is dropped so BuildUrl does not put two slashes before the container.
        /// </summary>
        public void SetEndpointSuffix(string aa)
        {
            this.endpointSuffix.SetText(aa);
            this.endpointSuffix.Trim();
            bool ab = !(this.endpointSuffix.Length() == 0);
            if (!ab)
            {
                this.endpointSuffix.SetText(".core.windows.net");
            }
            else
            {
                ab = !this.endpointSuffix.EndsWith("/");
                if (!ab)
                {
                    this.endpointSuffix.KeepRange(0, this.endpointSuffix.Length() - 1);
                }
            }
        }
        private int GetMaxResults()
        {
            int aa = this.maxResults;
            return aa;
        }
        /// <summary>
        /// Accepts -1 (leave out) or 1 to 5000; for example 0 and 5001 both throw. The "MaxResults"
        /// option reaches this check.
        /// </summary>
        private void SetMaxResults(int aa)
        {
            bool ab = (aa == -1 || aa >= 1) && !(aa > 5000);
            if (!ab)
            {
                throw new ArchiveException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
            }
            this.maxResults = aa;
        }
        public string GetPrefix()
        {
            string aa = this.prefix.GetText();
            return aa;
        }
        public void SetPrefix(string aa)
        {
            this.prefix.SetText(aa);
        }
        public void AddCustomHeader(string aa)
        {
            base.RangeBuffer.SetText(aa);
        }
        public string GetSharedAccessSignature()
        {
            string aa = this.sharedAccessSignature.GetText();
            return aa;
        }
        public long GetSimpleUploadLimit()
        {
            long aa = this.simpleUploadLimit;
            return aa;
        }
        /// <summary>
        /// Accepts -1 (never split) up to 5368709120 bytes (5 × 1024³); 0 is also accepted, which
        /// makes any non-empty block blob upload go through blocks.
        /// </summary>
        public void SetSimpleUploadLimit(long aa)
        {
            bool ab = aa >= -1L && !(aa > 5368709120L);
            if (!ab)
            {
                throw new ArchiveException(202, "Invalid SimpleUploadLimit value.");
            }
            this.simpleUploadLimit = aa;
        }
        public bool GetStorePrefixList()
        {
            bool aa = this.storePrefixList;
            return aa;
        }
        public void SetStorePrefixList(bool aa)
        {
            this.storePrefixList = aa;
        }
        /// <summary>
        /// The base class resets first, then this class's own fields, so both layers end up at
        /// their defaults.
        /// </summary>
        public override void Restart()
        {
            base.Restart();
            this.ResetState();
        }
        /// <summary>
        /// A bare key reads: the matching branch returns the current value as text. A key with a
        /// value writes and reaches the final return of "". Read-only keys test IsBareKey in the
        /// condition itself, so writing to one falls through the chain to the OAuth and base
        /// handling at the end.
        /// </summary>
        protected internal override string ProcessOption(ConfigEntry aa)
        {
            int ab;
            BlobProperties ac;
            if (aa.KeyIs("APIVersion"))
            {
                if (aa.IsBareKey())
                {
                    return this.GetApiVersion();
                }
                this.SetApiVersion(aa.GetValue());
            }
            else if (aa.KeyIs("AppendedBlockCount") && aa.IsBareKey())
            {
                return this.appendedBlockCount.ToString();
            }
            else if (aa.KeyIs("AutoAddBlocks"))
            {
                if (aa.IsBareKey())
                {
                    return (this.autoAddBlocks ? "True" : "False");
                }
                this.autoAddBlocks = aa.GetBoolean();
            }
            else if (aa.KeyIs("BlobAccessTier") && aa.IsBareKey())
            {
                // Indexed keys select a blob from the last listing or fetch; an index outside 0 to
                // Count-1 throws 605.
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return ((BlobProperties)this.blobs[ab]).GetAccessTier();
            }
            else if (aa.KeyIs("BlobAccessTierChanged") && aa.IsBareKey())
            {
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return ((BlobProperties)this.blobs[ab]).GetAccessTierChangeTime();
            }
            else if (aa.KeyIs("BlobAccessTierInferred") && aa.IsBareKey())
            {
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return (((BlobProperties)this.blobs[ab]).IsAccessTierInferred() ? "True" : "False");
            }
            else if (aa.KeyIs("BlobArchiveStatus") && aa.IsBareKey())
            {
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return ((BlobProperties)this.blobs[ab]).GetArchiveStatus();
            }
            else if (aa.KeyIs("BlobCacheControl"))
            {
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                // Writing these two keys changes only the BlobProperties object held in memory; no
                // request is sent.
                ac = ((BlobProperties)this.blobs[ab]);
                if (aa.IsBareKey())
                {
                    return ac.GetCacheControl();
                }
                ac.SetCacheControl(aa.GetValue());
            }
            else if (aa.KeyIs("BlobContentLanguage"))
            {
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                ac = ((BlobProperties)this.blobs[ab]);
                if (aa.IsBareKey())
                {
                    return ac.GetContentLanguage();
                }
                ac.SetContentLanguage(aa.GetValue());
            }
            else if (aa.KeyIs("BlobRetentionDaysLeft") && aa.IsBareKey())
            {
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return ((BlobProperties)this.blobs[ab]).GetRetentionDaysLeft().ToString();
            }
            else if (aa.KeyIs("BlobSoftDeleteTime") && aa.IsBareKey())
            {
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.blobs.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return ((BlobProperties)this.blobs[ab]).GetSoftDeleteTime();
            }
            else if (aa.KeyIs("BlockListStringSeparator"))
            {
                if (aa.IsBareKey())
                {
                    return this.blockListSeparator.GetText();
                }
                this.blockListSeparator.SetText(aa.GetValue());
            }
            else if (aa.KeyIs("CopyId") && aa.IsBareKey())
            {
                return this.copyId.GetText();
            }
            else if (aa.KeyIs("CopyProgress") && aa.IsBareKey())
            {
                return this.copyProgress.GetText();
            }
            else if (aa.KeyIs("CopyStatus") && aa.IsBareKey())
            {
                return this.copyStatus.GetText();
            }
            else if (aa.KeyIs("CopySourceURL"))
            {
                if (aa.IsBareKey())
                {
                    return this.copySourceUrl.GetText();
                }
                this.copySourceUrl.SetText(aa.GetValue());
            }
            else if (aa.KeyIs("CopyStatusDesc") && aa.IsBareKey())
            {
                return this.copyStatusDescription.GetText();
            }
            else if (aa.KeyIs("EncodeBlockIds"))
            {
                if (aa.IsBareKey())
                {
                    return (this.encodeBlockIds ? "True" : "False");
                }
                this.encodeBlockIds = aa.GetBoolean();
            }
            else if (aa.KeyIs("Endpoint"))
            {
                if (aa.IsBareKey())
                {
                    return this.GetEndpointSuffix();
                }
                this.SetEndpointSuffix(aa.GetValue());
            }
            else if (aa.KeyIs("IfMatch"))
            {
                if (aa.IsBareKey())
                {
                    return this.ifMatch.GetText();
                }
                this.ifMatch.SetText(aa.GetValue());
            }
            else if (aa.KeyIs("IncludeSnapshots"))
            {
                if (aa.IsBareKey())
                {
                    return (this.includeSnapshots ? "True" : "False");
                }
                this.includeSnapshots = aa.GetBoolean();
            }
            else if (aa.KeyIs("IncludeSoftDeleted"))
            {
                if (aa.IsBareKey())
                {
                    return (this.includeSoftDeleted ? "True" : "False");
                }
                this.includeSoftDeleted = aa.GetBoolean();
            }
            else if (aa.KeyIs("IncludeUncommittedBlobs"))
            {
                if (aa.IsBareKey())
                {
                    return (this.includeUncommittedBlobs ? "True" : "False");
                }
                this.includeUncommittedBlobs = aa.GetBoolean();
            }
            else if (aa.KeyIs("LastStringToSign") && aa.IsBareKey())
            {
                return this.signer.GetLastStringToSign();
            }
            else if (aa.KeyIs("LeaseBreakPeriod") && aa.IsBareKey())
            {
                return this.leaseBreakPeriod.ToString();
            }
            else if (aa.KeyIs("ListWithMetadata"))
            {
                if (aa.IsBareKey())
                {
                    return (this.listWithMetadata ? "True" : "False");
                }
                this.listWithMetadata = aa.GetBoolean();
            }
            else if (aa.KeyIs("MaxResults"))
            {
                if (aa.IsBareKey())
                {
                    return this.GetMaxResults().ToString();
                }
                // The text value goes through SetMaxResults, so out-of-range numbers throw here.
                this.SetMaxResults(aa.GetInt());
            }
            else if (aa.KeyIs("PageRangeCleared") && aa.IsBareKey())
            {
                // Reads entries of pageRanges as ToggleState; any index outside the list throws
                // 605.
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.pageRanges.Count))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return (((ToggleState)this.pageRanges[ab]).IsActive() ? "True" : "False");
            }
            else if (aa.KeyIs("Prefix") && aa.IsBareKey())
            {
                // Indexes the prefixes that ParseBlobList kept, which only happens while
                // storePrefixList is true.
                ab = aa.ParseIndex();
                if (!(ab >= 0 && ab < this.prefixes.Count()))
                {
                    throw new ArchiveException(605, "Invalid index.");
                }
                return this.prefixes.GetItem(ab);
            }
            else if (aa.KeyIs("PrefixCount") && aa.IsBareKey())
            {
                return this.prefixes.Count().ToString();
            }
            else if (aa.KeyIs("PreviousSnapshot"))
            {
                if (aa.IsBareKey())
                {
                    return this.previousSnapshot.GetText();
                }
                this.previousSnapshot.SetText(aa.GetValue());
            }
            else if (aa.KeyIs("SendMetadata"))
            {
                if (aa.IsBareKey())
                {
                    return (this.sendMetadata ? "True" : "False");
                }
                this.sendMetadata = aa.GetBoolean();
            }
            else if (aa.KeyIs("SendMetadataOnCopy"))
            {
                if (aa.IsBareKey())
                {
                    return (this.sendMetadataOnCopy ? "True" : "False");
                }
                this.sendMetadataOnCopy = aa.GetBoolean();
            }
            else if (aa.KeyIs("SendMetadataOnPutBlockList"))
            {
                if (aa.IsBareKey())
                {
                    return (this.sendMetadataOnPutBlockList ? "True" : "False");
                }
                this.sendMetadataOnPutBlockList = aa.GetBoolean();
            }
            else if (aa.KeyIs("SendMetadataOnSnapshot"))
            {
                if (aa.IsBareKey())
                {
                    return (this.sendMetadataOnSnapshot ? "True" : "False");
                }
                this.sendMetadataOnSnapshot = aa.GetBoolean();
            }
            else if (aa.KeyIs("SharedAccessSignature"))
            {
                if (aa.IsBareKey())
                {
                    return this.sharedAccessSignature.GetText();
                }
                this.sharedAccessSignature.SetText(aa.GetValue());
            }
            else if (aa.KeyIs("SimpleUploadLimit"))
            {
                if (aa.IsBareKey())
                {
                    return this.GetSimpleUploadLimit().ToString();
                }
                // The value goes through SetSimpleUploadLimit and its range check.
                this.SetSimpleUploadLimit(aa.GetLong());
            }
            else if (aa.KeyIs("StorePrefixList"))
            {
                if (aa.IsBareKey())
                {
                    return (this.GetStorePrefixList() ? "True" : "False");
                }
                this.SetStorePrefixList(aa.GetBoolean());
            }
            else if (aa.KeyIs("DateFormat"))
            {
                if (aa.IsBareKey())
                {
                    return this.dateFormat.GetText();
                }
                this.dateFormat.SetText(aa.GetValue());
            }
            else
            {
                // Unmatched keys go to the OAuth client first when it claims them; a "LogLevel"
                // write goes to the OAuth client and then also to the base class.
                if ((this.oauth != null) && this.oauth.IsUnsupportedParam(aa))
                {
                    return this.oauth.ApplyParam(aa);
                }
                if (aa.KeyIs("LogLevel") && !aa.IsBareKey())
                {
                    this.oauth.ApplyParam(aa);
                }
                return base.ProcessOption(aa);
            }
            // Every write branch ends here, so a successful write returns an empty string.
            return "";
        }
        /// <summary>
        /// The id must be non-empty and the type must be 0, 1 or 2 (Committed, Uncommitted, Latest
        /// as named by BlockListTypeName); repeated ids are not checked and are added again.
        /// </summary>
        public void AddBlockToList(string aa, int ab)
        {
            this.RequireValue(aa, "Id must be specified when calling this method.");
            bool ac = ab >= 0 && !(ab > 2);
            if (!ac)
            {
                throw new ArchiveException(202, "BlockListType must be 0, 1, or 2.");
            }
            BlockListEntry ae;
            ae = new BlockListEntry();
            ae.SetId(aa);
            ae.SetListType(ab);
            this.blockList.Add(ae);
        }
        /// <summary>
        /// Copies from CopySourceURL when that is set, and otherwise from blob aa in the current
        /// container; ab is the destination blob and ac an optional destination container. The copy
        /// id is returned only while the copy is still pending.
        /// </summary>
        public string CopyBlob(string aa, string ab, string ac)
        {
            TextBuilder ae;
            bool ag;
            string ah;
            // Without a source URL the source is built from the current container, so both the
            // container and aa are required.
            bool ai = !(this.copySourceUrl.Length() == 0);
            if (!ai)
            {
                this.RequireContainer();
                this.ValidateValue(aa, "SrcBlob must be specified when calling this method.", true);
            }
            else
            {
                // With a source URL, the destination container may come from either ac or the
                // current container.
                ai = (this.container.Length() != 0 || this.TextLength(ac) != 0);
                if (!ai)
                {
                    throw new ArchiveException(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
                }
            }
            this.ValidateValue(ab, "DestBlob must be specified when calling this method.", true);
            ae = new TextBuilder();
            ai = this.copySourceUrl.Length() <= 0;
            if (!ai)
            {
                this.SetHeader("x-ms-copy-source", this.copySourceUrl.GetText());
            }
            else
            {
                // The source address is always built with https; the old useSsl value is put back
                // in finally even when BuildUrl throws.
                ag = this.useSsl;
                this.useSsl = true;
                try
                {
                    this.BuildUrl(this.container.GetText(), aa, ae);
                }
                finally
                {
                    this.useSsl = ag;
                }
                ai = this.snapshot.Length() <= 0;
                if (!ai)
                {
                    // The snapshot query value joins with "&" if the address already has a query
                    // (for example an appended signature), and with "?" otherwise.
                    ae.Append((ae.IndexOf('?') == -1) ? "?snapshot=" : "&snapshot=");
                    ae.AppendEncoded(this.snapshot.GetText());
                }
                this.SetHeader("x-ms-copy-source", ae.GetText());
            }
            // The destination container is lower-cased, and the destination address overwrites ae,
            // whose source text is already saved in the x-ms-copy-source header.
            this.OutputBuffer.SetText(((this.TextLength(ac) > 0) ? ac : this.container.GetText()));
            this.OutputBuffer.MakeLower();
            this.BuildUrl(this.OutputBuffer.GetText(), ab, ae);
            this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
            ai = !this.sendMetadataOnCopy;
            if (!ai)
            {
                this.AddMetadataHeaders(this.metadata);
            }
            // With Overwrite off, If-None-Match "*" makes the request fail when the destination
            // blob already exists; with it on, the If-Match condition is sent only if set.
            ai = base.Overwrite;
            if (!ai)
            {
                this.SetHeader("If-None-Match", "*");
            }
            else
            {
                this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
            }
            this.SendRequest(ae.GetText(), 5, "");
            // Copy fields come from the response headers; any status other than "pending", such as
            // a finished copy, returns "".
            this.ReadCopyStatus();
            ah = (this.copyStatus.EqualsIgnoreCase("pending") ? this.copyId.GetText() : "");
            return ah;
        }
        /// <summary>
        /// ab is the blob type (0 block, 1 page, 2 append) and ac the page blob size. Block blobs
        /// send their data; page and append blobs only create an empty blob.
        /// </summary>
        public void PutBlob(string aa, int ab, long ac)
        {
            this.RequireContainer();
            this.ValidateValue(aa, "Blob must be specified when calling this method.", true);
            long ae;
            TextBuilder ag;
            TextBuilder ah;
            bool ai = ab >= 0 && !(ab > 2);
            if (!ai)
            {
                throw new ArchiveException(202, "BlobType must be 0, 1, or 2.");
            }
            // A page blob size must be a non-negative multiple of 512, so 1024 passes and 1000
            // throws; other types ignore ac.
            ai = ab != 1 || (ac >= 0L && ac % 512L == 0L);
            if (!ai)
            {
                throw new ArchiveException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
            }
            // Only block blobs measure their data, so ae stays 0 for page and append blobs.
            ae = 0L;
            ai = !(ab == 0);
            if (!ai)
            {
                this.CheckLocalFileReadable();
                ae = this.GetRemainingLength(this.uploadData);
                // With splitting off (limit -1) a single upload can't exceed 5368709120 bytes;
                // with any other limit, larger data is split into blocks later.
                ai = ((this.simpleUploadLimit != -1L) || !(ae > 5368709120L));
                if (!ai)
                {
                    ag = new TextBuilder();
                    ag.SetText("When performing a direct upload,  upload data size cannot be greater than ");
                    ag.AppendNumber(5L);
                    ag.Append(" GB.");
                    throw new ArchiveException(202, ag.GetText());
                }
                // A StartByte above 0 means a block upload already began, so the upload resumes in
                // UploadInBlocks and the blob is not created again.
                ai = this.StartByte <= 0L;
                if (!ai)
                {
                    this.UploadInBlocks(aa, ae);
                    return;
                }
            }
            ah = new TextBuilder();
            this.BuildUrl(this.container.GetText(), aa, ah);
            this.BlobTypeName(ab, this.OutputBuffer);
            this.SetHeader("x-ms-blob-type", this.OutputBuffer.GetText());
            this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
            ai = !(ab == 1);
            if (!ai)
            {
                // Page blobs need their full size declared when created.
                this.SetLongHeader("x-ms-blob-content-length", ac);
            }
            ai = !this.sendMetadata;
            if (!ai)
            {
                this.AddMetadataHeaders(this.metadata);
            }
            ai = base.Overwrite;
            if (!ai)
            {
                this.SetHeader("If-None-Match", "*");
            }
            else
            {
                this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
            }
            ai = !(ab == 0);
            if (!ai)
            {
                // Data within the limit, or any size when the limit is -1, goes in one request.
                // With the 268435456 default, 300000000 bytes goes another way: a request without
                // a body is sent first, which carries the headers and metadata, and then the
                // blocks are uploaded.
                ai = (ae <= this.simpleUploadLimit || this.simpleUploadLimit == -1L);
                if (!ai)
                {
                    this.SendRequest(ah.GetText(), 5, "");
                    this.UploadInBlocks(aa, ae);
                }
                else
                {
                    this.UploadContent(ah.GetText(), true);
                }
            }
            else
            {
                this.SendRequest(ah.GetText(), 5, "");
            }
        }
        /// <summary>
        /// The restype=container query value makes the request target the container itself instead
        /// of a blob in it.
        /// </summary>
        public void CreateContainer()
        {
            this.RequireContainer();
            TextBuilder aa = new TextBuilder();
            this.BuildUrl(this.container.GetText(), "", aa);
            this.AddExtraHeader("restype", "container");
            bool ab = !this.sendMetadata;
            if (!ab)
            {
                this.AddMetadataHeaders(this.metadata);
            }
            this.SendRequest(aa.GetText(), 5, "");
        }
        /// <summary>
        /// ab is the delete action: 0 deletes only the blob, 1 sends "only" and 2 sends "include"
        /// in x-ms-delete-snapshots.
        /// </summary>
        public void DeleteBlob(string aa, int ab)
        {
            this.RequireContainer();
            this.ValidateValue(aa, "Blob must be specified when calling this method.", true);
            TextBuilder ac;
            // When a snapshot is set the action is not checked, because only that snapshot is
            // deleted and the action is ignored.
            bool ae = (this.snapshot.Length() != 0 || (ab >= 0 && !(ab > 2)));
            if (!ae)
            {
                throw new ArchiveException(202, "DeleteAction must be 0, 1, or 2.");
            }
            ac = new TextBuilder();
            this.BuildUrl(this.container.GetText(), aa, ac);
            this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
            this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
            ae = this.snapshot.Length() <= 0;
            if (!ae)
            {
                this.AddExtraHeader("snapshot", this.snapshot.GetText());
            }
            else
            {
                ae = ab < 1;
                if (!ae)
                {
                    this.SetHeader("x-ms-delete-snapshots", ((ab == 1) ? "only" : "include"));
                }
            }
            // The lease id and If-Match conditions are sent only when set.
            this.SendRequest(ac.GetText(), 6, "");
        }
        public void DeleteContainer()
        {
            this.RequireContainer();
            TextBuilder aa = new TextBuilder();
            this.BuildUrl(this.container.GetText(), "", aa);
            this.AddExtraHeader("restype", "container");
            this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
            this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
            this.SendRequest(aa.GetText(), 6, "");
        }
        /// <summary>
        /// Downloads blob aa, or only the part that BuildRangeHeader describes; the x-ms-range
        /// header is left out when that text is empty.
        /// </summary>
        public void DownloadRange(string aa)
        {
            this.RequireContainer();
            this.ValidateValue(aa, "Blob must be specified when calling this method.", true);
            TextBuilder ab = new TextBuilder();
            TextBuilder ac = new TextBuilder();
            this.BuildUrl(this.container.GetText(), aa, ab);
            this.AddExtraHeaderIfNotEmpty("snapshot", this.snapshot.GetText());
            this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
            this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
            this.BuildRangeHeader(ac);
            this.SetHeaderIfValue("x-ms-range", ac.GetText());
            // CancelTransfer in finally runs whether the request succeeds or throws, so download
            // state is always released.
            try
            {
                this.PrepareResume(true);
                this.StartDownload(true);
                this.SendRequestWithBody(ab.GetText(), 1, "", false);
            }
            finally
            {
                this.CancelTransfer();
            }
            // Runs only after a successful download; an exception from the request skips it.
            base.FinishEncryption(this.uploadData, true);
        }
        /// <summary>
        /// The lease id is sent only for the base blob, not when a snapshot is set.
        /// </summary>
        public void FetchBlobProperties(string aa)
        {
            this.RequireContainer();
            this.ValidateValue(aa, "Blob must be specified when calling this method.", true);
            this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
            bool ab = !(this.snapshot.Length() == 0);
            if (!ab)
            {
                this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
            }
            BlobProperties ac;
            ac = new BlobProperties();
            // After the fetch, copy status and the committed block count come from the same
            // response headers.
            this.FetchProperties(aa, this.snapshot.GetText(), ac);
            this.ReadCopyStatus();
            this.appendedBlockCount = this.ParseLong(this.GetHeaderValue("x-ms-blob-committed-block-count"));
            // The result replaces any earlier listing: blobs holds just this blob and metadata
            // just its x-ms-meta- values.
            this.blobs.Clear();
            this.blobs.Add(ac);
            this.metadata.Clear();
            this.ReadMetadata(this.metadata);
            // The listener gets one event for the blob, then one NotifyDetails call for each
            // metadata pair.
            this.NotifyStarted(ac.GetName(), ac.GetContainer(), ac.GetBlobType(), ac.GetSnapshot(), ac.GetContentLength(), ac.GetContentType(), ac.GetCreationTime(), ac.GetLastModified(), ac.GetETag(), ac.IsLeaseInfinite(), ac.IsLeaseLocked(), ac.GetLeaseState());
            LabelPair ae;
            for (int ag = 0; ag < this.metadata.Count; ag++)
            {
                ae = (LabelPair)this.metadata[ag];
                this.NotifyDetails(this.container.GetText(), ac.GetName(), ac.GetSnapshot(), ae.GetName(), ae.GetLabel());
            }
        }
        /// <summary>
        /// ab is the lease action (0 acquire, 1 renew, 2 change, 3 release, 4 break), ac the
        /// proposed lease id and ae a duration in seconds. An empty blob name aa leases the
        /// container.
        /// </summary>
        public void LeaseBlob(string aa, int ab, string ac, int ae)
        {
            TextBuilder ag;
            bool ah = ab >= 0 && !(ab > 4);
            if (!ah)
            {
                throw new ArchiveException(202, "LeaseAction must be 0, 1, 2, 3, or 4.");
            }
            // Renew, change and release need the current lease id in leaseId.
            ah = (ab < 1 || ab > 3 || this.leaseId.Length() != 0);
            if (!ah)
            {
                throw new ArchiveException(202, "The LeaseId property must be set before calling this method with a LeaseAction of 1, 2, or 3.");
            }
            ah = (ab != 2 || this.TextLength(ac) != 0);
            if (!ah)
            {
                throw new ArchiveException(202, "When LeaseAction is 2, NewLeaseId must be specified.");
            }
            // Acquire takes -1 for an infinite lease or 15 to 60 seconds, so 10 throws; other
            // actions skip this check.
            ah = ((ab != 0 || ae == -1 || ae >= 15 && !(ae > 60)));
            if (!ah)
            {
                throw new ArchiveException(202, "When LeaseAction is 0, Duration must be -1 (infinite), or a number of seconds in the range 15 to 60.");
            }
            // Break takes -1 (leave the period out) or 0 to 60 seconds.
            ah = ((ab != 4 || ae == -1 || ae >= 0 && !(ae > 60)));
            if (!ah)
            {
                throw new ArchiveException(202, "When LeaseAction is 4, Duration must be -1 (unspecified), or a number of seconds in the range 0 to 60.");
            }
            ag = new TextBuilder();
            this.BuildUrl(this.container.GetText(), aa, ag);
            this.AddExtraHeader("comp", "lease");
            this.LeaseActionName(ab, this.OutputBuffer);
            this.SetHeader("x-ms-lease-action", this.OutputBuffer.GetText());
            // With no blob name the address is the container one, so restype=container is added;
            // If-Match is only sent for blobs.
            ah = !(this.TextLength(aa) == 0);
            if (!ah)
            {
                this.AddExtraHeader("restype", "container");
            }
            else
            {
                this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
            }
            ah = ab < 1 || ab > 3;
            if (!ah)
            {
                this.SetHeader("x-ms-lease-id", this.leaseId.GetText());
            }
            // A proposed id goes with acquire (when ac is non-empty) and with change.
            ah = ab != 0 && !(ab == 2);
            if (!ah)
            {
                this.SetHeaderIfValue("x-ms-proposed-lease-id", ac);
            }
            ah = !(ab == 0);
            if (!ah)
            {
                base.SetIntHeader("x-ms-lease-duration", ae);
            }
            // For break, the same duration argument is sent as the break period unless it is -1.
            ah = (ab != 4 || ae == -1);
            if (!ah)
            {
                base.SetIntHeader("x-ms-lease-break-period", ae);
            }
            this.SendRequest(ag.GetText(), 5, "");
            // After success, acquire and renew keep the lease id from the response, change keeps
            // the new id, release clears it, and break leaves it unchanged.
            ah = ab > 1;
            if (!ah)
            {
                this.leaseId.SetText(this.GetHeaderValue("x-ms-lease-id"));
            }
            else
            {
                ah = !(ab == 2);
                if (!ah)
                {
                    this.leaseId.SetText(ac);
                }
                else
                {
                    ah = !(ab == 3);
                    if (!ah)
                    {
                        this.leaseId.Clear();
                    }
                }
            }
            this.leaseBreakPeriod = (ab == 4 ? this.ParseInt(this.GetHeaderValue("x-ms-lease-time")) : -1);
        }
        /// <summary>
        /// Lists the blobs of the current container one page at a time; the next marker is stored
        /// for the next call.
        /// </summary>
        public void ListBlobs()
        {
            this.RequireContainer();
            TextBuilder aa = new TextBuilder();
            this.BuildUrl(this.container.GetText(), "", aa);
            this.AddExtraHeader("restype", "container");
            this.AddExtraHeader("comp", "list");
            this.AddExtraHeaderIfNotEmpty("marker", this.blobMarker.GetText());
            this.AddExtraHeaderIfNotEmpty("prefix", this.prefix.GetText());
            this.AddExtraHeaderIfNotEmpty("delimiter", this.delimiter.GetText());
            this.AddExtraIntHeaderIf((this.maxResults > 0), "maxresults", this.maxResults);
            // Builds the include value from the flags, for example soft-deleted plus metadata
            // gives "deleted,metadata".
            StringList ab = new StringList();
            bool ac = !this.includeSoftDeleted;
            if (!ac)
            {
                ab.Add("deleted");
            }
            ac = !this.listWithMetadata;
            if (!ac)
            {
                ab.Add("metadata");
            }
            ac = !this.includeSnapshots;
            if (!ac)
            {
                ab.Add("snapshots");
            }
            ac = !this.includeUncommittedBlobs;
            if (!ac)
            {
                ab.Add("uncommittedblobs");
            }
            this.JoinStrings(ab, ",", this.OutputBuffer);
            this.AddExtraHeaderIfNotEmpty("include", this.OutputBuffer.GetText());
            this.SendRequest(aa.GetText(), 1, "");
            // blobMarker still holds the marker this request used; with AccumulatePages on and a
            // marker set, the new page is added to the earlier results, otherwise the list starts
            // over.
            ac = (base.AccumulatePages && this.blobMarker.Length() != 0);
            if (!ac)
            {
                this.blobs.Clear();
            }
            // Prefix names are kept across pages only when they are being stored and a marker was
            // used.
            ac = (this.storePrefixList && this.blobMarker.Length() != 0);
            if (!ac)
            {
                this.prefixes.Clear();
            }
            this.ParseBlobList();
            // A missing NextMarker clears the marker, so the next call starts from the first page
            // again.
            ac = this.TryReadPath("/EnumerationResults/NextMarker", this.blobMarker);
            if (!ac)
            {
                this.blobMarker.Clear();
            }
        }
        /// <summary>
        /// Lists the account's containers; BuildUrl gets no container or blob, so the address ends
        /// after the account host.
        /// </summary>
        public void ListContainers()
        {
            TextBuilder aa = new TextBuilder();
            this.BuildUrl("", "", aa);
            this.AddExtraHeader("comp", "list");
            this.AddExtraHeaderIfNotEmpty("marker", this.containerMarker.GetText());
            this.AddExtraHeaderIfNotEmpty("prefix", this.prefix.GetText());
            this.AddExtraIntHeaderIf((this.maxResults > 0), "maxresults", this.maxResults);
            this.AddExtraHeaderIf(this.listWithMetadata, "include", "metadata");
            this.SendRequest(aa.GetText(), 1, "");
            // Like ListBlobs, earlier containers are kept only when pages are being collected and
            // a marker was used.
            bool ab = (base.AccumulatePages && this.containerMarker.Length() != 0);
            if (!ab)
            {
                this.containers.Clear();
            }
            this.ParseContainerList();
            ab = this.TryReadPath("/EnumerationResults/NextMarker", this.containerMarker);
            if (!ab)
            {
                this.containerMarker.Clear();
            }
        }
        /// <summary>
        /// Sends the current upload data to blob aa as the block with id ab and returns that id in
        /// the form it was sent, Base64-encoded when encodeBlockIds is on.
        /// </summary>
        public string GetBlockUrl(string aa, string ab)
        {
            this.RequireContainer();
            this.ValidateValue(aa, "BlockBlob must be specified when calling this method.", true);
            this.RequireValue(ab, "BlockId must be specified when calling this method.");
            this.PutBlock(aa, ab, this.OutputBuffer, null);
            string ac = this.OutputBuffer.GetText();
            return ac;
        }
        /// <summary>
        /// Commits the block list to blob aa. A non-empty ab replaces blockList with the parsed
        /// string, and an empty one commits the blocks already in it. The blob's existing
        /// properties and metadata are read first so the commit keeps them.
        /// </summary>
        public void CommitBlockList(string aa, string ab)
        {
            this.RequireContainer();
            this.ValidateValue(aa, "BlockBlob must be specified when calling this method.", true);
            try
            {
                TextBuilder ac;
                BlobProperties ae;
                ItemList ag;
                TextBuilder ai;
                BlockListEntry aj;
                TextBuilder ak;
                // If tracing is already off, as when UploadInBlocks calls this, the logs are not
                // cleared again.
                bool ar = base.TraceDisabled;
                if (!ar)
                {
                    base.TraceDisabled = true;
                    this.ClearLogs();
                }
                ac = new TextBuilder();
                ae = new BlobProperties();
                ag = new ItemList();
                this.SetHeaderIfValue("If-Match", this.ifMatch.GetText());
                // The caller's headers are saved and removed so the properties fetch goes out
                // without them, then put back before the commit.
                ac.CopyFrom(this.headers);
                this.headers.Clear();
                try
                {
                    // Any failure, such as a blob that does not exist yet, is ignored; ae then
                    // keeps no name and the commit goes ahead.
                    this.FetchProperties(aa, "", ae);
                    this.ReadMetadata(ag);
                }
                catch (System.Exception)
                {
                }
                this.headers.CopyFrom(ac);
                // An existing blob must be a block blob (type 0); a fetched page or append blob
                // throws 604.
                ar = (this.TextLength(ae.GetName()) <= 0 || ae.GetBlobType() == 0);
                if (!ar)
                {
                    throw new ArchiveException(604, "The specified blob is not a block blob.");
                }
                this.ParseBlockListString(ab);
                ai = new TextBuilder();
                this.BuildUrl(this.container.GetText(), aa, ai);
                this.AddExtraHeader("comp", "blocklist");
                // The ETag just fetched is preferred, so the commit fails if the blob changed
                // since the fetch; a new blob uses the caller's If-Match value.
                this.SetHeaderIfValue("If-Match", ((this.TextLength(ae.GetETag()) > 0) ? ae.GetETag() : this.ifMatch.GetText()));
                // Without sendMetadataOnPutBlockList, the blob's existing metadata is sent again
                // so that committing does not remove it.
                this.AddMetadataHeaders((this.sendMetadataOnPutBlockList ? this.metadata : ag));
                // The lease id is sent only when the blob reported a locked lease.
                ar = !ae.IsLeaseLocked();
                if (!ar)
                {
                    this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
                }
                // When the caller set no x-ms-blob- header, the blob's current content headers are
                // copied over so the commit keeps them.
                ar = this.headers.Contains("x-ms-blob-");
                if (!ar)
                {
                    this.SetHeaderIfValue("x-ms-blob-cache-control", ae.GetCacheControl());
                    this.SetHeaderIfValue("x-ms-blob-content-disposition", ae.GetContentDisposition());
                    this.SetHeaderIfValue("x-ms-blob-content-encoding", ae.GetContentEncoding());
                    this.SetHeaderIfValue("x-ms-blob-content-language", ae.GetContentLanguage());
                    this.SetHeaderIfValue("x-ms-blob-content-md5", ae.GetContentMD5());
                    this.SetHeaderIfValue("x-ms-blob-content-type", ae.GetContentType());
                }
                this.GetLocalFileName();
                // The body has one element per block, named Committed, Uncommitted or Latest by
                // its type, holding the id encoded or as stored.
                this.RequestXml.StartElement("BlockList", "");
                ak = new TextBuilder();
                for (int aq = 0; aq < this.blockList.Count; aq++)
                {
                    aj = (BlockListEntry)this.blockList[aq];
                    this.BlockListTypeName(aj.GetListType(), false, ak);
                    ar = !this.encodeBlockIds;
                    if (!ar)
                    {
                        aj.WriteEncodedId(this.OutputBuffer);
                        this.WriteElement(ak.GetText(), this.OutputBuffer.GetText());
                    }
                    else
                    {
                        this.WriteElement(ak.GetText(), aj.GetId());
                    }
                }
                this.RequestXml.EndElement();
                this.RequestXml.EndDocument();
                this.SendRequest(ai.GetText(), 5, this.RequestXml.GetXml());
            }
            finally
            {
                // Tracing is set to false on every exit, whatever its value was on entry, and
                // request state is cleared.
                base.TraceDisabled = false;
                this.CleanupAfterTransfer();
            }
        }
        /// <summary>
        /// Each pair becomes an x-ms-meta- header; a name that already starts with the prefix is
        /// used as is, so "owner" and "x-ms-meta-owner" give the same header.
        /// </summary>
        private void AddMetadataHeaders(ItemList aa)
        {
            LabelPair ab;
            TextBuilder ac;
            ac = new TextBuilder();
            for (int ae = 0; ae < aa.Count; ae++)
            {
                ab = (LabelPair)aa[ae];
                ac.SetText(ab.GetName());
                bool ag = ac.StartsWith("x-ms-meta-");
                if (!ag)
                {
                    ac.SetText("x-ms-meta-");
                    ac.Append(ab.GetName());
                }
                this.SetHeader(ac.GetText(), ab.GetLabel());
            }
        }
        /// <summary>
        /// Writes the scheme, account, ".blob", endpoint suffix and "/", then the container and the
        /// path-encoded blob name if present. A blob name is only added after a non-empty
        /// container, and the shared access signature is appended last.
        /// </summary>
        private void BuildUrl(string aa, string ab, TextBuilder ac)
        {
            bool ae = !(this.accountName.Length() == 0);
            if (!ae)
            {
                throw new ArchiveException(603, "Account must be set.");
            }
            ac.SetText((this.useSsl ? "https://" : "http://"));
            ac.Append(this.accountName.GetText());
            ac.Append(".blob");
            ac.Append(this.endpointSuffix.GetText());
            ac.AppendChar('/');
            ae = this.TextLength(aa) <= 0;
            if (!ae)
            {
                ac.Append(aa);
                ae = this.TextLength(ab) <= 0;
                if (!ae)
                {
                    ac.AppendChar('/');
                    RequestSigner2.AppendEncodedPath(ab, ac);
                }
            }
            this.AppendSignature(ac);
        }
        /// <summary>
        /// Parses text such as "C:id1,U:id2,L:id3" into blockList with types 0, 1 and 2. An empty
        /// string leaves blockList unchanged.
        /// </summary>
        private void ParseBlockListString(string aa)
        {
            StringList ab;
            string ae;
            int ag;
            bool ah = !(this.TextLength(aa) == 0);
            if (!ah)
            {
                return;
            }
            ab = new StringList();
            this.SplitAndAdd(aa, this.blockListSeparator.GetText(), ab, false, false, true);
            ah = !(ab.Count() == 0);
            if (!ah)
            {
                throw new ArchiveException(202, "Malformed block list string.");
            }
            // The list is cleared only after the split finds items; a bad item later on throws and
            // leaves the items before it in the list.
            this.blockList.Clear();
            for (int ac = 0; ac < ab.Count(); ac++)
            {
                ae = ab.GetItem(ac);
                ah = !(this.CompareStart("C:", ae, 2) == 0);
                if (!ah)
                {
                    ag = 0;
                }
                else
                {
                    ah = !(this.CompareStart("U:", ae, 2) == 0);
                    if (!ah)
                    {
                        ag = 1;
                    }
                    else
                    {
                        ah = !(this.CompareStart("L:", ae, 2) == 0);
                        if (!ah)
                        {
                            ag = 2;
                        }
                        else
                        {
                            throw new ArchiveException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
                        }
                    }
                }
                // An item must be longer than its two-character prefix, so "C:" alone throws.
                ah = this.TextLength(ae) > 2;
                if (!ah)
                {
                    throw new ArchiveException(202, "Malformed block string; each item must include a block Id.");
                }
                this.AddBlockToList(StringHelper.SubstringFrom(ae, 2), ag);
            }
        }
        /// <summary>
        /// Reads aa with pattern ab and writes it in format ac; an empty format or empty date
        /// returns aa unchanged.
        /// </summary>
        private string FormatDate(string aa, string ab, TextBuilder ac)
        {
            FlexibleDate ae;
            string ag;
            bool ah = !(ac.Length() != 0 && aa.Length != 0);
            if (!ah)
            {
                ae = new FlexibleDate(aa, ab);
                ag = ae.Format(ac.GetText());
            }
            else
            {
                ag = aa;
            }
            return ag;
        }
        /// <summary>
        /// Sends a request for blob aa, adding the snapshot query value when ab is set, and fills
        /// ac from the response headers.
        /// </summary>
        protected internal void FetchProperties(string aa, string ab, BlobProperties ac)
        {
            TextBuilder ae = new TextBuilder();
            this.BuildUrl(this.container.GetText(), aa, ae);
            this.AddExtraHeaderIfNotEmpty("snapshot", ab);
            this.SendRequest(ae.GetText(), 3, "");
            this.ReadBlobProperties(aa, ab, ac);
        }
        /// <summary>
        /// Case-insensitive: "AppendBlob" gives 2, "PageBlob" gives 1, and any other text,
        /// including empty, gives 0 (block blob).
        /// </summary>
        private int ParseBlobType(string aa)
        {
            int ab;
            bool ac = !(this.CompareIgnoreCase(aa, "AppendBlob") == 0);
            if (!ac)
            {
                ab = 2;
            }
            else
            {
                ac = !(this.CompareIgnoreCase(aa, "PageBlob") == 0);
                if (!ac)
                {
                    ab = 1;
                }
                else
                {
                    ab = 0;
                }
            }
            return ab;
        }
        private void BlobTypeName(int aa, TextBuilder ab)
        {
            switch (aa)
            {
                case 2:
                    ab.SetText("AppendBlob");
                    break;
                case 1:
                    ab.SetText("PageBlob");
                    break;
                default:
                    ab.SetText("BlockBlob");
                    break;
            }
        }
        /// <summary>
        /// ab picks the lower-case list names; CommitBlockList passes false to get the XML element
        /// names.
        /// </summary>
        private void BlockListTypeName(int aa, bool ab, TextBuilder ac)
        {
            switch (aa)
            {
                case 2:
                    ac.SetText(((ab) ? "all" : "Latest"));
                    break;
                case 1:
                    ac.SetText(((ab) ? "uncommitted" : "Uncommitted"));
                    break;
                default:
                    ac.SetText(((ab) ? "committed" : "Committed"));
                    break;
            }
        }
        private void LeaseActionName(int aa, TextBuilder ab)
        {
            switch (aa)
            {
                case 4:
                    ab.SetText("break");
                    break;
                case 3:
                    ab.SetText("release");
                    break;
                case 2:
                    ab.SetText("change");
                    break;
                case 1:
                    ab.SetText("renew");
                    break;
                default:
                    ab.SetText("acquire");
                    break;
            }
        }
        /// <summary>
        /// Case-insensitive; "broken" 4, "breaking" 3, "expired" 2, "leased" 1, and any other text,
        /// including empty, gives 0.
        /// </summary>
        private int ParseLeaseState(string aa)
        {
            int ab;
            bool ac = !(this.CompareIgnoreCase(aa, "broken") == 0);
            if (!ac)
            {
                ab = 4;
            }
            else
            {
                ac = !(this.CompareIgnoreCase(aa, "breaking") == 0);
                if (!ac)
                {
                    ab = 3;
                }
                else
                {
                    ac = !(this.CompareIgnoreCase(aa, "expired") == 0);
                    if (!ac)
                    {
                        ab = 2;
                    }
                    else
                    {
                        ac = !(this.CompareIgnoreCase(aa, "leased") == 0);
                        if (!ac)
                        {
                            ab = 1;
                        }
                        else
                        {
                            ab = 0;
                        }
                    }
                }
            }
            return ab;
        }
        /// <summary>
        /// Case-insensitive; "container" gives 2, "blob" gives 1, and any other text gives 0.
        /// </summary>
        private int ParsePublicAccess(string aa)
        {
            int ab;
            bool ac = !(this.CompareIgnoreCase(aa, "container") == 0);
            if (!ac)
            {
                ab = 2;
            }
            else
            {
                ac = !(this.CompareIgnoreCase(aa, "blob") == 0);
                if (!ac)
                {
                    ab = 1;
                }
                else
                {
                    ab = 0;
                }
            }
            return ab;
        }
        /// <summary>
        /// Clears ac and fills it from the last response headers; the container comes from the
        /// current setting, and the name and snapshot from the arguments.
        /// </summary>
        private void ReadBlobProperties(string aa, string ab, BlobProperties ac)
        {
            ac.Clear();
            ac.SetAccessTier(this.GetHeaderValue("x-ms-access-tier"));
            ac.SetAccessTierChangeTime(this.GetHeaderValue("x-ms-access-tier-change-time"));
            // Flags are true only when the header text equals "true", "locked" or "infinite" as
            // CompareText decides; a missing header gives false.
            ac.SetAccessTierInferred((this.CompareText("true", this.GetHeaderValue("x-ms-access-tier-inferred")) == 0));
            ac.SetArchiveStatus(this.GetHeaderValue("x-ms-archive-status"));
            ac.SetCacheControl(this.GetHeaderValue("Cache-Control"));
            ac.SetContainer(this.container.GetText());
            ac.SetContentDisposition(this.GetHeaderValue("Content-Disposition"));
            ac.SetContentEncoding(this.GetHeaderValue("Content-Encoding"));
            ac.SetContentLanguage(this.GetHeaderValue("Content-Language"));
            ac.SetContentLength(this.ParseLong(this.GetHeaderValue("Content-Length")));
            ac.SetContentMD5(this.GetHeaderValue("Content-MD5"));
            ac.SetContentType(this.GetHeaderValue("Content-Type"));
            ac.SetCreationTime(this.GetHeaderValue("x-ms-creation-time"));
            ac.SetETag(this.GetHeaderValue("ETag"));
            ac.SetLeaseLocked((this.CompareText("locked", this.GetHeaderValue("x-ms-lease-status")) == 0));
            ac.SetLeaseInfinite((this.CompareText("infinite", this.GetHeaderValue("x-ms-lease-duration")) == 0));
            ac.SetLeaseState(this.ParseLeaseState(this.GetHeaderValue("x-ms-lease-state")));
            ac.SetLastModified(this.FormatDate(this.GetHeaderValue("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
            ac.SetName(aa);
            ac.SetSnapshot(ab);
            ac.SetBlobType(this.ParseBlobType(this.GetHeaderValue("x-ms-blob-type")));
            // The sequence number is read only for page blobs (type 1).
            bool ae = !(ac.GetBlobType() == 1);
            if (!ae)
            {
                ac.SetSequenceNumber(this.ParseLong(this.GetHeaderValue("x-ms-blob-sequence-number")));
            }
        }
        /// <summary>
        /// Walks the Blobs children of the list response; Blob entries become BlobProperties in
        /// blobs and BlobPrefix entries give prefix names. Each item is also reported to the
        /// listener.
        /// </summary>
        private void ParseBlobList()
        {
            TextBuilder aa = new TextBuilder();
            // The container name comes from the response when present, otherwise from the current
            // container setting.
            bool ab = this.TryReadAttribute("/EnumerationResults", "ContainerName", aa);
            if (!ab)
            {
                aa.CopyFrom(this.container);
            }
            base.SelectPath("/EnumerationResults/Blobs");
            int ac = this.GetChildCount();
            TextBuilder ae = new TextBuilder();
            // Children are addressed from 1 to the count, not from 0.
            for (int ag = 1; ag <= ac; ag++)
            {
                this.SelectChildAt("/EnumerationResults/Blobs", ag);
                bool ah = !(this.CompareIgnoreCase("Blob", base.GetNodeName()) == 0);
                if (!ah)
                {
                    ae.SetText(base.GetNodePath());
                    BlobProperties ai;
                    ai = new BlobProperties();
                    ai.SetContainer(aa.GetText());
                    // Each property is optional; a missing node leaves the BlobProperties default.
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/AccessTier");
                    if (!ah)
                    {
                        ai.SetAccessTier(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/AccessTierChangeTime");
                    if (!ah)
                    {
                        ai.SetAccessTierChangeTime(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/AccessTierInferred");
                    if (!ah)
                    {
                        ai.SetAccessTierInferred(this.GetNodeBoolean());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/ArchiveStatus");
                    if (!ah)
                    {
                        ai.SetArchiveStatus(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Cache-Control");
                    if (!ah)
                    {
                        ai.SetCacheControl(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Content-Disposition");
                    if (!ah)
                    {
                        ai.SetContentDisposition(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Content-Encoding");
                    if (!ah)
                    {
                        ai.SetContentEncoding(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Content-Language");
                    if (!ah)
                    {
                        ai.SetContentLanguage(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Content-Length");
                    if (!ah)
                    {
                        ai.SetContentLength(this.GetNodeLong());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Content-MD5");
                    if (!ah)
                    {
                        ai.SetContentMD5(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Content-Type");
                    if (!ah)
                    {
                        ai.SetContentType(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Creation-Time");
                    if (!ah)
                    {
                        ai.SetCreationTime(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Etag");
                    if (!ah)
                    {
                        ai.SetETag(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/LeaseStatus");
                    if (!ah)
                    {
                        ai.SetLeaseLocked(this.CompareIgnoreCase("locked", this.GetNodeText()) == 0);
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/LeaseDuration");
                    if (!ah)
                    {
                        ai.SetLeaseInfinite(this.CompareIgnoreCase("infinite", this.GetNodeText()) == 0);
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/LeaseState");
                    if (!ah)
                    {
                        ai.SetLeaseState(this.ParseLeaseState(this.GetNodeText()));
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/RemainingRetentionDays");
                    if (!ah)
                    {
                        ai.SetRetentionDaysLeft(base.GetNodeInt());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/Last-Modified");
                    if (!ah)
                    {
                        ai.SetLastModified(this.FormatDate(this.GetNodeText(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Name");
                    if (!ah)
                    {
                        ai.SetName(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/x-ms-blob-sequence-number");
                    if (!ah)
                    {
                        ai.SetSequenceNumber(this.GetNodeLong());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Snapshot");
                    if (!ah)
                    {
                        ai.SetSnapshot(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Deleted");
                    if (!ah)
                    {
                        ai.SetDeleted(this.GetNodeBoolean());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/DeletedTime");
                    if (!ah)
                    {
                        ai.SetSoftDeleteTime(this.GetNodeText());
                    }
                    ah = !base.TrySelectChild(ae.GetText(), "/Properties/BlobType");
                    if (!ah)
                    {
                        ai.SetBlobType(this.ParseBlobType(this.GetNodeText()));
                    }
                    this.blobs.Add(ai);
                    this.NotifyStarted(ai.GetName(), ai.GetContainer(), ai.GetBlobType(), ai.GetSnapshot(), ai.GetContentLength(), ai.GetContentType(), ai.GetCreationTime(), ai.GetLastModified(), ai.GetETag(), ai.IsLeaseInfinite(), ai.IsLeaseLocked(), ai.GetLeaseState());
                    // Metadata is reported only when it was asked for and the node has children;
                    // ae then points to the metadata node.
                    ah = (!this.listWithMetadata || !base.TrySelectChild(ae.GetText(), "/Metadata") || !(this.GetChildCount() > 0));
                    if (!ah)
                    {
                        ae.SetText(base.GetNodePath());
                        int aj = this.GetChildCount();
                        for (int ak = 1; ak <= aj; ak++)
                        {
                            this.SelectChildAt(ae.GetText(), ak);
                            // Entries named x-ms-invalid-name are skipped.
                            bool aq = !(this.CompareIgnoreCase("x-ms-invalid-name", base.GetNodeName()) == 0);
                            if (aq)
                            {
                                this.NotifyDetails(ai.GetContainer(), ai.GetName(), ai.GetSnapshot(), base.GetNodeName(), this.GetNodeText());
                            }
                        }
                    }
                }
                else
                {
                    ah = !(this.CompareIgnoreCase("BlobPrefix", base.GetNodeName()) == 0);
                    if (!ah)
                    {
                        // A prefix name is kept only with storePrefixList, but NotifyClosed is
                        // called for each one.
                        this.SelectChildPath("/EnumerationResults/Blobs", ag, "/Name");
                        ah = !this.storePrefixList;
                        if (!ah)
                        {
                            this.prefixes.Add(this.GetNodeText());
                        }
                        this.NotifyClosed(this.GetNodeText());
                    }
                }
            }
        }
        /// <summary>
        /// Walks the Containers children the same way ParseBlobList walks blobs, adding each
        /// ContainerProperties to containers and passing its main fields to NotifyError.
        /// </summary>
        private void ParseContainerList()
        {
            base.SelectPath("/EnumerationResults/Containers");
            int aa = this.GetChildCount();
            TextBuilder ab = new TextBuilder();
            for (int ac = 1; ac <= aa; ac++)
            {
                this.SelectChildAt("/EnumerationResults/Containers", ac);
                ab.SetText(base.GetNodePath());
                ContainerProperties ag = new ContainerProperties();
                bool ae = !base.TrySelectChild(ab.GetText(), "/Properties/Etag");
                if (!ae)
                {
                    ag.SetETag(this.GetNodeText());
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Properties/HasImmutabilityPolicy");
                if (!ae)
                {
                    ag.SetHasImmutabilityPolicy(this.GetNodeBoolean());
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Properties/HasLegalHold");
                if (!ae)
                {
                    ag.SetHasLegalHold(this.GetNodeBoolean());
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Properties/LeaseStatus");
                if (!ae)
                {
                    ag.SetLeaseLocked((this.CompareIgnoreCase("locked", this.GetNodeText()) == 0));
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Properties/LeaseDuration");
                if (!ae)
                {
                    ag.SetLeaseInfinite((this.CompareIgnoreCase("infinite", this.GetNodeText()) == 0));
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Properties/LeaseState");
                if (!ae)
                {
                    ag.SetLeaseState(this.ParseLeaseState(this.GetNodeText()));
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Properties/Last-Modified");
                if (!ae)
                {
                    ag.SetLastModified(this.FormatDate(this.GetNodeText(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Name");
                if (!ae)
                {
                    ag.SetName(this.GetNodeText());
                }
                ae = !base.TrySelectChild(ab.GetText(), "/Properties/PublicAccess");
                if (!ae)
                {
                    ag.SetPublicAccess(this.ParsePublicAccess(this.GetNodeText()));
                }
                this.containers.Add(ag);
                this.NotifyError(ag.GetName(), ag.GetETag(), ag.GetLastModified(), ag.IsLeaseLocked(), ag.GetPublicAccess());
                ae = (!this.listWithMetadata || !base.TrySelectChild(ab.GetText(), "/Metadata") || !(this.GetChildCount() > 0));
                if (!ae)
                {
                    ab.SetText(base.GetNodePath());
                    int ah = this.GetChildCount();
                    for (int ai = 1; ai <= ah; ai++)
                    {
                        this.SelectChildAt(ab.GetText(), ai);
                        bool aj = !(this.CompareIgnoreCase("x-ms-invalid-name", base.GetNodeName()) == 0);
                        if (aj)
                        {
                            // Container metadata is reported with empty blob name and snapshot.
                            this.NotifyDetails(ag.GetName(), "", "", base.GetNodeName(), this.GetNodeText());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each copy field is replaced by its response header, so a response without copy headers
        /// leaves them as whatever GetHeaderValue returns for a missing header.
        /// </summary>
        private void ReadCopyStatus()
        {
            this.copyId.SetText(this.GetHeaderValue("x-ms-copy-id"));
            this.copyProgress.SetText(this.GetHeaderValue("x-ms-copy-progress"));
            this.copyStatus.SetText(this.GetHeaderValue("x-ms-copy-status"));
            this.copyStatusDescription.SetText(this.GetHeaderValue("x-ms-copy-status-description"));
        }
        /// <summary>
        /// Appends each response header whose name starts with "x-ms-meta-" as a pair, minus those
        /// 10 prefix characters; "x-ms-meta-team: dev" becomes name "team", label "dev". Callers
        /// clear the list first when they want only new values.
        /// </summary>
        private void ReadMetadata(ItemList aa)
        {
            TextBuilder ab = new TextBuilder();
            ItemList ac = this.GetResponseHeaders();
            for (int ae = 0; ae < ac.Count; ae++)
            {
                FtpCommand ah;
                ah = (FtpCommand)ac[ae];
                ab.SetText(ah.IsEnabled());
                LabelPair ai;
                bool ag = !ab.StartsWith("x-ms-meta-");
                if (!ag)
                {
                    ab.RemoveStart(10);
                    ai = new LabelPair();
                    ai.SetName(ab.GetText());
                    ai.SetLabel(ah.GetText());
                    aa.Add(ai);
                }
            }
        }
        /// <summary>
        /// Sends one block of blob aa with id ab; ac receives the id as sent. With ae null the
        /// block body comes from UploadContent, otherwise from ae's bytes.
        /// </summary>
        private void PutBlock(string aa, string ab, TextBuilder ac, TextBuffer ae)
        {
            TextBuilder ag = new TextBuilder();
            this.BuildUrl(this.container.GetText(), aa, ag);
            this.AddExtraHeader("comp", "block");
            ac.Clear();
            bool ah = !this.encodeBlockIds;
            if (!ah)
            {
                ac.EncodeBase64(ab, this.TextLength(ab));
            }
            else
            {
                ac.SetText(ab);
            }
            this.AddExtraHeader("blockid", ac.GetText());
            this.SetHeaderIfValue("x-ms-lease-id", this.leaseId.GetText());
            ah = ae != null;
            if (!ah)
            {
                this.UploadContent(ag.GetText(), false);
            }
            else
            {
                this.SendRequestWithData(ag.GetText(), 5, ae.GetBytes(), ae.Length(), false);
            }
            ah = !this.autoAddBlocks;
            if (!ah)
            {
                // The raw id is stored, so CommitBlockList encodes it again when it writes the
                // XML.
                this.AddBlockToList(ab, 1);
            }
        }
        /// <summary>
        /// Sends the upload data to address aa. With ab true, data or an input stream present, and
        /// encryption data set, the content is first encrypted into a temporary file whose size
        /// becomes the length.
        /// </summary>
        private void UploadContent(string aa, bool ab)
        {
            this.CheckLocalFileReadable();
            TextBuilder ac = new TextBuilder();
            bool ae;
            long ag;
            bool ah;
            ae = false;
            ag = this.GetRemainingLength(this.uploadData);
            bool ai = !(ab && (ag > 0L || base.InputStream != null) && base.HasEncryptionData());
            if (!ai)
            {
                this.GetFullTempPath(ac);
                this.EncryptOrDecryptFile(ac.GetText(), true, this.uploadData, base.InputStream);
                ae = true;
                ag = this.GetFileSize(ac.GetText());
            }
            // ac is empty unless a temporary file was written; the CanOpenSource result picks
            // between sending uploadData bytes and setting the signed length and calling
            // SendRequest.
            ah = this.CanOpenSource(ac.GetText());
            try
            {
                this.EnterProgressScope(ag);
                ai = !ah;
                if (!ai)
                {
                    this.SendRequestWithData(aa, 5, this.uploadData.GetBytes(), this.uploadData.Length(), false);
                }
                else
                {
                    this.signer.SetContentLength(ag);
                    this.SendRequest(aa, 5, "");
                }
            }
            finally
            {
                // Progress tracking ends and the temporary file is deleted even when sending
                // throws.
                this.ExitProgress();
                ai = !ae;
                if (!ai)
                {
                    this.TryDeleteFile(ac.GetText());
                }
            }
        }
        /// <summary>
        /// Uploads ab bytes to blob aa as blocks and then commits them. StartByte at or past ab
        /// means all blocks were sent already, so only the commit runs.
        /// </summary>
        private void UploadInBlocks(string aa, long ab)
        {
            TextBuilder ac = new TextBuilder();
            bool ae;
            bool ag;
            bool ah;
            ae = false;
            ag = this.sendMetadataOnPutBlockList;
            bool savedEncode = this.encodeBlockIds;
            try
            {
                base.TraceDisabled = true;
                this.ClearLogs();
                bool ai = this.StartByte >= ab;
                if (!ai)
                {
                    // A fresh upload (StartByte 0) drops old block ids; a resumed one keeps the
                    // ids already sent.
                    ai = !(this.StartByte == 0L);
                    if (!ai)
                    {
                        this.blockList.Clear();
                    }
                    ai = (ab <= 0L && base.InputStream == null) || !base.HasEncryptionData();
                    if (!ai)
                    {
                        this.GetFullTempPath(ac);
                        this.EncryptOrDecryptFile(ac.GetText(), true, this.uploadData, base.InputStream);
                        ae = true;
                        ab = this.GetFileSize(ac.GetText());
                    }
                    this.currentBlob.SetText(aa);
                    // ProcessUpload cuts the data into chunks and calls OnChunkReady for each,
                    // which adds the block ids to blockList.
                    this.ProcessUpload(ab, this.uploadData, ac.GetText());
                }
                // The commit uses the blocks just collected, and sends the caller's metadata only
                // if sendMetadata is on; ids are always encoded because OnChunkReady sent them
                // encoded.
                this.sendMetadataOnPutBlockList = this.sendMetadata;
                this.encodeBlockIds = true;
                this.CommitBlockList(aa, "");
                // StartByte resets only after a successful commit, so a failure leaves it for a
                // later resume.
                this.StartByte = 0L;
            }
            finally
            {
                // The two switched flags are restored and temporary state is cleared, on success
                // or failure.
                this.sendMetadataOnPutBlockList = ag;
                this.encodeBlockIds = savedEncode;
                base.TraceDisabled = false;
                this.currentBlob.Clear();
                ah = !ae;
                if (!ah)
                {
                    this.TryDeleteFile(ac.GetText());
                }
                this.CleanupAfterTransfer();
            }
        }
        private void RequireContainer()
        {
            bool aa = !(this.container.Length() == 0);
            if (!aa)
            {
                throw new ArchiveException(604, "The Container property must be set before calling this method.");
            }
        }
        /// <summary>
        /// Called by the base upload loop for each chunk aa; forces block-id encoding and
        /// auto-adding for this block and restores both flags afterwards.
        /// </summary>
        protected internal override void OnChunkReady(TextBuffer aa, long ab)
        {
            bool ac = this.autoAddBlocks;
            bool ae = this.encodeBlockIds;
            this.autoAddBlocks = (this.encodeBlockIds = true);
            TextBuilder ag;
            try
            {
                ag = new TextBuilder();
                this.AppendDefaultHeader(ag);
                // AppendDefaultHeader supplies the block id text that is passed to PutBlock.
                this.PutBlock(this.currentBlob.GetText(), ag.GetText(), this.OutputBuffer, aa);
                // StartByte moves forward only after PutBlock returns, so it counts only blocks
                // that were sent.
                this.StartByte += aa.Length();
            }
            finally
            {
                this.autoAddBlocks = ac;
                this.encodeBlockIds = ae;
            }
        }
        /// <summary>
        /// With aa true, names already present in ExtraHeaders are skipped; with false every stored
        /// parameter is added.
        /// </summary>
        private void AddQueryParameters(bool aa)
        {
            for (int ab = 0; ab < this.queryParameters.Count; ab++)
            {
                QueryParameter ae = (QueryParameter)this.queryParameters[ab];
                bool ag = (!aa || !this.ContainsHeader(this.ExtraHeaders, ae.GetName()));
                if (ag)
                {
                    this.AddExtraHeader(ae.GetName(), ae.GetValue());
                }
            }
        }
        /// <summary>
        /// Appends the shared access signature as query text, dropping anything up to and including
        /// its first "?"; "?sv=1&amp;sig=x" adds "sv=1&amp;sig=x" after "?" or "&amp;", depending
        /// on whether aa already has a query.
        /// </summary>
        private void AppendSignature(TextBuilder aa)
        {
            TextBuilder ab;
            int ac;
            bool ae = this.TextLength(this.GetSharedAccessSignature()) <= 0;
            if (!ae)
            {
                ab = new TextBuilder();
                ab.SetText(this.GetSharedAccessSignature());
                ac = ab.IndexOf('?');
                ae = ac <= -1;
                if (!ae)
                {
                    ab.RemoveStart(ac + 1);
                }
                ac = aa.IndexOf('?');
                ae = !(ac == -1);
                if (!ae)
                {
                    aa.Append("?");
                }
                else
                {
                    aa.Append("&");
                }
                aa.Append(ab.GetText());
            }
        }
        /// <summary>
        /// Moves any query already in aa into ExtraHeaders, then rebuilds the query from every
        /// ExtraHeaders entry with encoded names and values.
        /// </summary>
        private void BuildRequestUrl(string aa, TextBuilder ab)
        {
            ab.SetText(aa);
            ab.Normalize();
            int ac = ab.IndexOf('?');
            StringList ae;
            TextBuilder ag;
            TextBuilder ah;
            int aj;
            QueryParameter ak;
            bool aq = ac <= -1;
            if (!aq)
            {
                ae = new StringList();
                this.SplitIntoList(ab.SubstringFrom(ac + 1), "&", ae);
                ab.KeepRange(0, ac);
                ag = new TextBuilder();
                ah = new TextBuilder();
                for (int ai = 0; ai < ae.Count(); ai++)
                {
                    ag.SetText(ae.GetItem(ai));
                    aj = ag.IndexOf('=');
                    // "a=1" stores name a with value 1 after URL-decoding; text without "=" is
                    // stored with an empty value; an item starting with "=" is skipped.
                    aq = aj >= 0 && aj < ag.Length() - 1;
                    if (!aq)
                    {
                        ah.Clear();
                    }
                    else
                    {
                        aq = aj <= 0;
                        if (aq)
                        {
                            continue;
                        }
                        ah.SetText(ag.SubstringFrom(aj + 1));
                        ah.UrlDecode();
                        ag.KeepRange(0, aj);
                    }
                    this.AddExtraHeader(ag.GetText(), ah.GetText());
                }
            }
            for (int ai = 0; ai < this.ExtraHeaders.Count; ai++)
            {
                ak = (QueryParameter)this.ExtraHeaders[ai];
                // The first parameter gets "?" and the rest "&", since the old query was cut off
                // above.
                ab.AppendChar((ai > 0 ? '&' : '?'));
                ab.AppendEncoded(ak.GetName());
                ab.AppendChar('=');
                ab.AppendEncoded(ak.GetValue());
            }
        }
        /// <summary>
        /// Turns the header text into RequestHeaders: a line with ":" starts a header, split at the
        /// first colon with the value trimmed. A line without ":" is added to the previous header's
        /// value after a space; lines before any header are dropped.
        /// </summary>
        private void BuildHeaders()
        {
            TextBuilder aa = new TextBuilder();
            this.SetHeader("x-ms-version", this.apiVersion.GetText());
            Tokenizer ab = new Tokenizer();
            HttpHeader ac = null;
            ab.SetSource(this.headers.GetText(), "\r\n");
            ab.SetIncludeDelimiter(true);
            while (ab.HasMoreTokens())
            {
                aa.SetText(ab.NextToken());
                int ae = aa.IndexOf(':');
                bool ag = ae < 0;
                if (!ag)
                {
                    ac = new HttpHeader();
                    ac.SetName(aa.GetText(), ae);
                    aa.SkipTo(ae + 1);
                    aa.Trim();
                    ac.SetValue(aa.GetText());
                    this.RequestHeaders.Add(ac);
                }
                else
                {
                    ag = ac == null;
                    if (!ag)
                    {
                        aa.Trim();
                        ac.AppendValue(" ");
                        ac.AppendValue(aa.GetText());
                    }
                }
            }
        }
        /// <summary>
        /// Sets the authorization value in this order: the stored authorization text, a non-empty
        /// OAuth access token, or a shared key signature over the method, address, query values and
        /// headers. It must run after the address and headers are built, because the signature
        /// covers them.
        /// </summary>
        private void Authorize(int aa, string ab)
        {
            TextBuilder ac, ae;
            bool ag = !(this.authorization.Length() == 0);
            if (!ag)
            {
                ag = (this.TextLength(this.oauth.GetAccessToken()) <= 0);
                if (!ag)
                {
                    base.SetAuthorization(this.oauth.GetAccessToken());
                }
                else
                {
                    ac = new TextBuilder();
                    ae = new TextBuilder();
                    this.SetHttpMethod(aa, ac);
                    this.signer.SetCredentials(this.accountName.GetText(), this.accessKey.GetText());
                    this.signer.Sign(ac.GetText(), ab, this.ExtraHeaders, this.RequestHeaders, ae);
                    base.SetAuthorization(ae.GetText());
                }
            }
            else
            {
                base.SetAuthorization(this.authorization.GetText());
            }
        }
        /// <summary>
        /// Writes every request header as a "Name: value" line ending in CRLF and passes the block
        /// to the base class.
        /// </summary>
        private void ApplyHeaders()
        {
            TextBuilder aa = new TextBuilder();
            QueryParameter ab = null;
            for (int ac = 0; ac < this.RequestHeaders.Count; ac++)
            {
                ab = (QueryParameter)this.RequestHeaders[ac];
                aa.Append(ab.GetName());
                aa.Append(": ");
                aa.Append(ab.GetValue());
                aa.Append("\r\n");
            }
            base.SetOtherHeaders(aa.GetText());
        }
        /// <summary>
        /// A negative length ae means the whole array ac is sent. The order matters: query values,
        /// address, headers, content length, authorization, then the body and execution.
        /// </summary>
        protected internal override void SendRequestWithData(string aa, int ab, byte[] ac, int ae, bool ag)
        {
            TextBuilder ah;
            bool ai = ae >= 0;
            if (!ai)
            {
                ae = ac.Length;
            }
            // A token is fetched only when the OAuth client reports a valid token and is enabled
            // and neither authorization text nor an account key is set.
            ai = (!this.oauth.HasValidToken() || !this.oauth.IsEnabled() || this.authorization.Length() != 0 || this.accessKey.Length() != 0);
            if (!ai)
            {
                this.oauth.FetchAccessToken(false);
                base.SetAuthorization(this.oauth.GetAccessToken());
            }
            try
            {
                ah = new TextBuilder();
                this.AddQueryParameters(false);
                this.BuildRequestUrl(aa, ah);
                this.BuildHeaders();
                ai = ae <= 0;
                if (!ai)
                {
                    this.signer.SetContentLength(ae);
                }
                this.Authorize(ab, ah.GetText());
                this.ApplyHeaders();
                base.SetUrl(ah.GetText());
                this.WriteRequestBody(ac, 0, ae);
                this.ExecuteRequest(ab, ag);
            }
            finally
            {
                // Logs are cleared unless tracing is off, the transfer is logged, and per-request
                // state is reset, on success or failure.
                ai = base.TraceDisabled;
                if (!ai)
                {
                    this.ClearLogs();
                }
                this.LogTransfer();
                this.CleanupAfterTransfer();
            }
        }
        /// <summary>
        /// Clears the authorization, content type, extra headers and accept value so the next
        /// request starts with none of them.
        /// </summary>
        protected internal override void CleanupAfterTransfer()
        {
            base.CleanupAfterTransfer();
            base.SetAuthorization("");
            base.SetContentType("");
            base.SetOtherHeaders("");
            base.SetAccept("");
        }
        /// <summary>
        /// A response that succeeded but carries x-ms-error-code is still raised as an error, built
        /// as "Server Error [code]: " plus the extracted message.
        /// </summary>
        protected internal override void OnAfterSuccess()
        {
            string aa = this.GetHeaderValue("x-ms-error-code");
            bool ab = this.TextLength(aa) > 0;
            if (!ab)
            {
                return;
            }

            TextBuilder ac;
            ac = new TextBuilder();
            try
            {
                ac.AppendFormat("Server Error [%s]: ", new object[] { aa });
                ac.Append(this.ExtractErrorMessage(this.GetResponseText()));
            }
            catch (System.Exception)
            {
            }
            // A message that mentions AuthenticationFailed throws 603; any other throws 600. If
            // building the message failed, nothing is thrown.
            ab = ac.Length() <= 0;
            if (!ab)
            {
                ab = !ac.Contains("AuthenticationFailed");
                if (!ab)
                {
                    throw new ArchiveException(603, ac.GetText());
                }
                throw new ArchiveException(600, ac.GetText());
            }
        }
        /// <summary>
        /// Builds a message from the error XML as "Server Error [code]: message" followed by any
        /// Reason, HeaderName and QueryParameterName parts, for example "Server Error [C]: M
        /// (Reason: R)".
        /// </summary>
        protected internal override void RaiseFailedResponse(TextBuilder aa)
        {
            TextBuilder ab = new TextBuilder();
            this.ResetResponse();
            bool ag;
            try
            {
                base.ResponseXml.LoadText(aa.GetText());
                base.ResponseXml.Parse();
                base.SelectPath("/Error/Code");
                ab.AppendFormat("Server Error [%s]", new object[] { this.GetNodeText() });
                ag = !this.TrySelectPath("/Error/Message");
                if (!ag)
                {
                    ab.Append(": ");
                    ab.Append(this.GetNodeText());
                }
                ag = !this.TrySelectPath("/Error/Reason");
                if (!ag)
                {
                    ab.Append(" (Reason: ");
                    ab.Append(this.GetNodeText());
                    ab.AppendChar(')');
                }
                ag = !this.TrySelectPath("/Error/HeaderName");
                if (!ag)
                {
                    ab.Append(" (HeaderName: ");
                    ab.Append(this.GetNodeText());
                    ab.AppendChar(')');
                }
                ag = !this.TrySelectPath("/Error/QueryParameterName");
                if (!ag)
                {
                    ab.Append(" (QueryParameterName: ");
                    ab.Append(this.GetNodeText());
                    ab.AppendChar(')');
                }
            }
            catch (System.Exception)
            {
                // If the body can't be parsed or has no /Error/Code, the method returns without
                // throwing.
                return;
            }
            ag = !ab.Contains("AuthenticationFailed");
            if (!ag)
            {
                throw new ArchiveException(603, ab.GetText());
            }
            throw new ArchiveException(600, ab.GetText());
        }
        /// <summary>
        /// The Notify methods and OnChunkProgress pass their arguments straight to the listener and
        /// do nothing when there is none.
        /// </summary>
        public void NotifyStarted(string aa, string ab, int ac, string ae, long ag, string ah, string ai, string aj, string ak, bool aq, bool ar, int @as)
        {
            bool at = this.listener == null;
            if (!at)
            {
                this.listener.NotifyStarted(aa, ab, ac, ae, ag, ah, ai, aj, ak, aq, ar, @as);
            }
        }
        public void NotifyDataReceived(string aa, int ab, int ac)
        {
            bool ae = this.listener == null;
            if (!ae)
            {
                this.listener.NotifyDataReceived(aa, ab, ac);
            }
        }
        public void NotifyError(string aa, string ab, string ac, bool ae, int ag)
        {
            bool ah = this.listener == null;
            if (!ah)
            {
                this.listener.NotifyError(aa, ab, ac, ae, ag);
            }
        }
        public override void OnChunkProgress(int aa, int ab, bool[] ac)
        {
            bool ae = this.listener == null;
            if (!ae)
            {
                this.listener.OnChunkProgress(aa, ab, ac);
            }
        }
        public void NotifyDetails(string aa, string ab, string ac, string ae, string ag)
        {
            bool ah = this.listener == null;
            if (!ah)
            {
                this.listener.NotifyDetails(aa, ab, ac, ae, ag);
            }
        }
        public void NotifyClosed(string aa)
        {
            bool ab = this.listener == null;
            if (!ab)
            {
                this.listener.NotifyClosed(aa);
            }
        }
    }
}
