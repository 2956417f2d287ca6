/*
 * Sends blob storage requests for one account and keeps their settings and results. Callers set
 * properties directly or by key through ResolveProperty, then call operations such as CreateBlob,
 * ListBlobs, CopyBlob or CommitBlockList. Each operation builds a URL with BuildUrl and stages
 * headers and query parameters before handing off to base-class request calls; UploadRequestBody,
 * when reached, assembles query parameters, the final URL, header lines, authorization and body in
 * a fixed order. Listing and property reads fill shared lists (blobList, containerList,
 * prefixList, metadata) and forward each parsed item to an optional event recipient. Large
 * block-blob uploads run through UploadInBlocks, PutBlockFromBuffer and CommitBlockList, with
 * progress counted in base.X so an unfinished upload can be continued.
 */
namespace ConnectionProperties {
   using System;
   using System.Text;

   /// <summary>
   /// The Notify methods at the end implement IBlobEventSink by forwarding to the owner. The same
   /// client is handed to the extension pipeline and the request signer is built from the shared
   /// context, so all three work on one set of settings.
   /// </summary>
   internal class BlobClient : ServiceRequestBase, IBlobEventSink, IB2Session, EventListener {
      /// <summary>
      /// Starts at -1 from SetDefaultValues and changes only in LoadBlobProperties, which parses
      /// the x-ms-blob-committed-block-count response header; ResolveProperty exposes it read-only.
      /// </summary>
      private long appendedBlockCount;
      // AppendedBlockCount
      private bool autoAddBlocks;
      // AutoAddBlocks
      private bool encodeBlockIds;
      // EncodeBlockIds
      private bool includeSnapshots;
      // IncludeSnapshots
      private bool includeSoftDeleted;
      // IncludeSoftDeleted
      private bool includeUncommittedBlobs;
      // IncludeUncommittedBlobs
      private int leaseBreakPeriod;
      // LeaseBreakPeriod
      private bool listWithMetadata;
      // ListWithMetadata
      private int maxResults;
      // MaxResults
      private bool sendMetadata;
      // SendMetadata
      private bool sendMetadataOnCopy;
      // SendMetadataOnCopy
      private bool sendMetadataOnPutBlockList;
      // SendMetadataOnPutBlockList
      private bool sendMetadataOnSnapshot;
      // SendMetadataOnSnapshot
      private long simpleUploadLimit;
      // SimpleUploadLimit
      private bool storePrefixList;
      // StorePrefixList
      private bool useHttps;
      // UseHttps
      private RequestSigner signer;
      /// <summary>
      /// Consulted by ResolveProperty for keys it claims and by SetAuthorization and
      /// UploadRequestBody, which send its K() value as the authorization in place of shared-key
      /// signing when that value has length.
      /// </summary>
      private ExtensionPipeline extensionPipeline;
      private ObjectList customHeaders = new ObjectList();
      /// <summary>
      /// Holds BlobProperties items. ListBlobs appends to it or starts it fresh, LoadBlobProperties
      /// leaves exactly one item, and the indexed Blob* keys in ResolveProperty read from it by
      /// position.
      /// </summary>
      private ObjectList blobList = new ObjectList();
      // BlobList
      private ObjectList blockList = new ObjectList();
      // BlockList
      private ObjectList containerList = new ObjectList();
      // ContainerList
      private ObjectList metadata = new ObjectList();
      // Metadata
      private ObjectList pageRangeList = new ObjectList();
      // PageRangeList
      private ObjectList queryParams = new ObjectList();
      // QueryParams
      private ByteBuffer2 accessKey = new ByteBuffer2();
      // AccessKey
      private ByteBuffer2 account = new ByteBuffer2();
      // Account
      private ByteBuffer2 apiVersion = new ByteBuffer2();
      // APIVersion
      private BufferWriter blobData = new BufferWriter();
      // Blob
      private ByteBuffer2 delimiter = new ByteBuffer2();
      // Delimiter
      private ByteBuffer2 blobMarker = new ByteBuffer2();
      // BlobNextMarker
      private ByteBuffer2 blockListStringSeparator = new ByteBuffer2();
      // BlockListStringSeparator
      private ByteBuffer2 container = new ByteBuffer2();
      // Container
      private ByteBuffer2 containerMarker = new ByteBuffer2();
      // ContainerNextMarker
      private ByteBuffer2 copyId = new ByteBuffer2();
      // CopyId
      private ByteBuffer2 copyProgress = new ByteBuffer2();
      // CopyProgress
      private ByteBuffer2 copySourceUrl = new ByteBuffer2();
      // CopySourceURL
      private ByteBuffer2 copyStatus = new ByteBuffer2();
      // CopyStatus
      private ByteBuffer2 copyStatusDesc = new ByteBuffer2();
      // CopyStatusDesc
      private ByteBuffer2 endpoint = new ByteBuffer2();
      // Endpoint
      private ByteBuffer2 ifMatch = new ByteBuffer2();
      // IfMatch
      private ByteBuffer2 leaseId = new ByteBuffer2();
      // LeaseId
      private ByteBuffer2 dateFormat = new ByteBuffer2();
      // DateFormat
      private ByteBuffer2 prefix = new ByteBuffer2();
      // Prefix
      private StringList prefixList = new StringList();
      // PrefixList
      private ByteBuffer2 previousSnapshot = new ByteBuffer2();
      // PreviousSnapshot
      private ByteBuffer2 sharedAccessSignature = new ByteBuffer2();
      // SharedAccessSignature
      private ByteBuffer2 snapshot = new ByteBuffer2();
      // Snapshot
      private ByteBuffer2 authorizationOverride = new ByteBuffer2();
      /// <summary>
      /// Raw header text that BuildHeaders splits on CRLF into header lines. CommitBlockList sets
      /// it aside while it reads the existing blob and puts it back before the commit request.
      /// </summary>
      private ByteBuffer2 otherHeaders = new ByteBuffer2();
      /// <summary>
      /// Stays null unless the owner passed to the constructor implements IBlobEventSink; each
      /// Notify method checks it and does nothing when it is null.
      /// </summary>
      private IBlobEventSink eventRecipient = null;
      // EventRecipient
      private ByteBuffer2 currentBlobName = new ByteBuffer2();

      /// <summary>
      /// The owner becomes the event recipient only when it implements IBlobEventSink. The pipeline
      /// is built with this client as an argument and gets an empty-argument call before
      /// SetDefaultValues, which makes the same call again at its end.
      /// </summary>
      public BlobClient(Object owner, Object context) : base(owner, context) {
         if (owner is IBlobEventSink) {
            eventRecipient = (IBlobEventSink)owner;
         }
         signer = new RequestSigner(context);
         extensionPipeline = new ExtensionPipeline(null, context, this);
         extensionPipeline.U("", "", "");
         SetDefaultValues();
      }

      /// <summary>
      /// Puts the settings back to their starting values: -1 for AppendedBlockCount,
      /// LeaseBreakPeriod and MaxResults, true for AutoAddBlocks, EncodeBlockIds and UseHttps, ','
      /// as the block list separator, fixed API version and endpoint strings, and Clear or g on the
      /// lists and buffers. It also sets base.I and ewq, which belong to the base class.
      /// </summary>
      private void SetDefaultValues() {
         this.appendedBlockCount = -1;
         this.autoAddBlocks = true;
         this.encodeBlockIds = true;
         base.I = 104857600;
         this.includeSnapshots = false;
         this.includeSoftDeleted = false;
         this.includeUncommittedBlobs = false;
         this.leaseBreakPeriod = -1;
         this.listWithMetadata = false;
         this.maxResults = -1;
         this.prefixList.Clear();
         this.ewq = true;
         this.sendMetadata = false;
         this.sendMetadataOnCopy = false;
         this.sendMetadataOnPutBlockList = false;
         this.sendMetadataOnSnapshot = false;
         // CreateBlob sends block-blob data larger than this in blocks and anything up to it in a
         // single request; SetSimpleUploadLimit also accepts -1 to turn block mode off.
         this.simpleUploadLimit = 268435456;
         this.storePrefixList = false;
         this.useHttps = true;
         this.accessKey.g();
         this.customHeaders.Clear();
         this.account.g();
         // BuildHeaders sends this as the x-ms-version header on each request that reaches
         // UploadRequestBody.
         this.apiVersion.O("2019-12-12");
         this.blobList.Clear();
         this.blobData.Reset();
         this.delimiter.g();
         this.blobMarker.g();
         this.blockList.Clear();
         this.blockListStringSeparator.O(",");
         this.container.g();
         this.containerList.Clear();
         this.containerMarker.g();
         this.copyId.g();
         this.copyProgress.g();
         this.copySourceUrl.g();
         this.copyStatus.g();
         this.copyStatusDesc.g();
         this.dateFormat.g();
         // BuildUrl places this right after the account name and ".blob", so with this default the
         // host is the account name followed by ".blob.core.windows.net".
         this.endpoint.O(".core.windows.net");
         this.ifMatch.g();
         this.leaseId.g();
         this.metadata.Clear();
         this.currentBlobName.g();
         this.prefix.g();
         this.previousSnapshot.g();
         this.pageRangeList.Clear();
         this.queryParams.Clear();
         this.sharedAccessSignature.g();
         this.snapshot.g();
         this.authorizationOverride.g();
         this.otherHeaders.g();
         // Repeats the constructor's empty-argument pipeline call after all fields have their
         // defaults.
         extensionPipeline.U("", "", "");
      }

      /// <summary>
      /// Stored for SetAuthorization, which passes it with the account name to the signer;
      /// UploadRequestBody also checks whether it is set before taking the pipeline path.
      /// </summary>
      public void SetAccountKey(string value) {
         this.accessKey.O(value);
      }

      public void SetAccountName(string value) {
         this.account.O(value);
      }

      public string GetApiVersion() {
         string value = this.apiVersion.a();
         return value;
      }

      public void SetApiVersion(string value) {
         this.apiVersion.O(value);
      }

      /// <summary>
      /// The value goes to authorizationOverride, which SetAuthorization sends as the authorization
      /// as it stands, ahead of both the pipeline token and shared-key signing.
      /// </summary>
      public void SetUrlOverride(string value) {
         this.authorizationOverride.O(value);
      }

      /// <summary>
      /// Returns the field itself, so a later ListBlobs or LoadBlobProperties changes the list the
      /// caller already holds.
      /// </summary>
      public ObjectList GetBlobs() {
         ObjectList value = this.blobList;
         return value;
      }

      public void SetDelimiter(string value) {
         this.delimiter.O(value);
      }

      public string GetBlobMarker() {
         string value = this.blobMarker.a();
         return value;
      }

      public void SetContainerName(string value) {
         this.container.O(value);
         this.container.b("/", "");
         this.container.H();
      }

      public string GetContainerMarker() {
         string value = this.containerMarker.a();
         return value;
      }

      public string GetEndpoint() {
         string value = this.endpoint.a();
         return value;
      }

      /// <summary>
      /// BuildUrl adds its own '/' after the endpoint, which is why a value for which Z("/") holds
      /// is cut back with Q(0, E() - 1); a value for which E() gives 0 after w() gets the
      /// ".core.windows.net" default back.
      /// </summary>
      public void SetEndpoint(string value) {
         this.endpoint.O(value);
         this.endpoint.w();
         if (this.endpoint.E() == 0) {
            this.endpoint.O(".core.windows.net");
         } else if (this.endpoint.Z("/")) {
            this.endpoint.Q(0, this.endpoint.E() - 1);
         }
      }

      private int GetMaxResults() {
         int value = this.maxResults;
         return value;
      }

      /// <summary>
      /// &amp;&amp; binds tighter than ||, so this rejects values below 1 other than -1 and
      /// anything above 5000: -1, 1 and 5000 pass, while 0, -2 and 5001 throw error 202. ListBlobs
      /// and ListContainers send maxresults only when the value is above 0, so -1 leaves it off.
      /// </summary>
      private void SetMaxResults(int value) {
         if (value != -1 && value < 1 || value > 5000) {
            throw new PgpException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
         }
         this.maxResults = value;
      }

      public string GetPrefix() {
         string value = this.prefix.a();
         return value;
      }

      public void SetPrefix(string value) {
         this.prefix.O(value);
      }

      public string GetSharedAccessSignature() {
         string value = this.sharedAccessSignature.a();
         return value;
      }

      public long GetSimpleUploadLimit() {
         long value = this.simpleUploadLimit;
         return value;
      }

      /// <summary>
      /// Accepts -1 through 5368709120. With -1 CreateBlob never switches to blocks, and it instead
      /// refuses any block-blob data above 5368709120 bytes up front.
      /// </summary>
      public void SetSimpleUploadLimit(long value) {
         if (value < -1 || value > 5368709120) {
            throw new PgpException(202, "Invalid SimpleUploadLimit value.");
         }
         this.simpleUploadLimit = value;
      }

      public bool GetStorePrefixList() {
         bool value = this.storePrefixList;
         return value;
      }

      public void SetStorePrefixList(bool value) {
         this.storePrefixList = value;
      }

      /// <summary>
      /// Base state is reset first, then this class's defaults are applied on top.
      /// </summary>
      public override void Reset() {
         base.Reset();
         SetDefaultValues();
      }

      /// <summary>
      /// Handles one setting entry. When IsNameOnly holds, the current value comes back as a string
      /// (booleans as "True" or "False", numbers through string.Concat); otherwise the entry's
      /// value is stored and the method ends with an empty string. Keys not listed here go to the
      /// extension pipeline if it claims them, and then to the base class.
      /// </summary>
      protected internal override string ResolveProperty(SettingEntry entry) {
         int index;
         BlobProperties blob;
         if (entry.MatchesKey("APIVersion")) {
            if (entry.IsNameOnly()) {
               return GetApiVersion();
            }
            SetApiVersion(entry.GetValue());
         } else if (entry.MatchesKey("AppendedBlockCount") && entry.IsNameOnly()) {
            return string.Concat(appendedBlockCount);
         } else if (entry.MatchesKey("AutoAddBlocks")) {
            if (entry.IsNameOnly()) {
               return autoAddBlocks ? "True" : "False";
            }
            autoAddBlocks = entry.GetBool();
         } else if (entry.MatchesKey("BlobAccessTier") && entry.IsNameOnly()) {
            // Blob* keys address one item of blobList by the entry's index; any index outside 0 to
            // Count - 1 throws 605, so with an empty list every such read throws until ListBlobs
            // or LoadBlobProperties has filled it.
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            return ((BlobProperties)blobList[index]).R();
         } else if (entry.MatchesKey("BlobAccessTierChanged") && entry.IsNameOnly()) {
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            return ((BlobProperties)blobList[index]).y();
         } else if (entry.MatchesKey("BlobAccessTierInferred") && entry.IsNameOnly()) {
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            return (((BlobProperties)blobList[index]).F() ? "True" : "False");
         } else if (entry.MatchesKey("BlobArchiveStatus") && entry.IsNameOnly()) {
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            return ((BlobProperties)blobList[index]).s();
         } else if (entry.MatchesKey("BlobCacheControl")) {
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            blob = ((BlobProperties)blobList[index]);
            if (entry.IsNameOnly()) {
               return blob.L();
            }
            blob.s(entry.GetValue());
         } else if (entry.MatchesKey("BlobContentLanguage")) {
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            blob = ((BlobProperties)blobList[index]);
            if (entry.IsNameOnly()) {
               return blob.w();
            }
            blob.x(entry.GetValue());
         } else if (entry.MatchesKey("BlobRetentionDaysLeft") && entry.IsNameOnly()) {
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            return string.Concat(((BlobProperties)blobList[index]).RR());
         } else if (entry.MatchesKey("BlobSoftDeleteTime") && entry.IsNameOnly()) {
            index = entry.GetIndex();
            if (index < 0 || index >= blobList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            return ((BlobProperties)blobList[index]).Rs();
         } else if (entry.MatchesKey("BlockListStringSeparator")) {
            if (entry.IsNameOnly()) {
               return blockListStringSeparator.a();
            }
            blockListStringSeparator.O(entry.GetValue());
         } else if (entry.MatchesKey("CopyId") && entry.IsNameOnly()) {
            return copyId.a();
         } else if (entry.MatchesKey("CopyProgress") && entry.IsNameOnly()) {
            return copyProgress.a();
         } else if (entry.MatchesKey("CopyStatus") && entry.IsNameOnly()) {
            return copyStatus.a();
         } else if (entry.MatchesKey("CopySourceURL")) {
            if (entry.IsNameOnly()) {
               return copySourceUrl.a();
            }
            copySourceUrl.O(entry.GetValue());
         } else if (entry.MatchesKey("CopyStatusDesc") && entry.IsNameOnly()) {
            return copyStatusDesc.a();
         } else if (entry.MatchesKey("EncodeBlockIds")) {
            if (entry.IsNameOnly()) {
               return encodeBlockIds ? "True" : "False";
            }
            encodeBlockIds = entry.GetBool();
         } else if (entry.MatchesKey("Endpoint")) {
            if (entry.IsNameOnly()) {
               return GetEndpoint();
            }
            SetEndpoint(entry.GetValue());
         } else if (entry.MatchesKey("IfMatch")) {
            if (entry.IsNameOnly()) {
               return ifMatch.a();
            }
            ifMatch.O(entry.GetValue());
         } else if (entry.MatchesKey("IncludeSnapshots")) {
            if (entry.IsNameOnly()) {
               return includeSnapshots ? "True" : "False";
            }
            includeSnapshots = entry.GetBool();
         } else if (entry.MatchesKey("IncludeSoftDeleted")) {
            if (entry.IsNameOnly()) {
               return includeSoftDeleted ? "True" : "False";
            }
            includeSoftDeleted = entry.GetBool();
         } else if (entry.MatchesKey("IncludeUncommittedBlobs")) {
            if (entry.IsNameOnly()) {
               return includeUncommittedBlobs ? "True" : "False";
            }
            includeUncommittedBlobs = entry.GetBool();
         } else if (entry.MatchesKey("LastStringToSign") && entry.IsNameOnly()) {
            // Reads from the same signer that SetAuthorization uses, so the value reflects the
            // most recent signing done by this client.
            return signer.P();
         } else if (entry.MatchesKey("LeaseBreakPeriod") && entry.IsNameOnly()) {
            return string.Concat(leaseBreakPeriod);
         } else if (entry.MatchesKey("ListWithMetadata")) {
            if (entry.IsNameOnly()) {
               return listWithMetadata ? "True" : "False";
            }
            listWithMetadata = entry.GetBool();
         } else if (entry.MatchesKey("MaxResults")) {
            if (entry.IsNameOnly()) {
               return string.Concat(GetMaxResults());
            }
            // Goes through SetMaxResults so a value set by key gets the same check as the setter:
            // -1 or 1 to 5000.
            SetMaxResults(entry.GetInteger());
         } else if (entry.MatchesKey("PageRangeCleared") && entry.IsNameOnly()) {
            // Indexes pageRangeList the same way the Blob* keys index blobList, throwing 605
            // outside 0 to Count - 1.
            index = entry.GetIndex();
            if (index < 0 || index >= pageRangeList.Count) {
               throw new PgpException(605, "Invalid index.");
            }
            return ((PageRangeEntry)pageRangeList[index]).O() ? "True" : "False";
         } else if (entry.MatchesKey("Prefix") && entry.IsNameOnly()) {
            // Reading Prefix returns an item of prefixList by index, not the listing filter held
            // in prefix; a write to this key fails the test and goes on down the chain.
            index = entry.GetIndex();
            if (index < 0 || index >= prefixList.Count()) {
               throw new PgpException(605, "Invalid index.");
            }
            return prefixList.GetItem(index);
         } else if (entry.MatchesKey("PrefixCount") && entry.IsNameOnly()) {
            return string.Concat(prefixList.Count());
         } else if (entry.MatchesKey("PreviousSnapshot")) {
            if (entry.IsNameOnly()) {
               return previousSnapshot.a();
            }
            previousSnapshot.O(entry.GetValue());
         } else if (entry.MatchesKey("SendMetadata")) {
            if (entry.IsNameOnly()) {
               return sendMetadata ? "True" : "False";
            }
            sendMetadata = entry.GetBool();
         } else if (entry.MatchesKey("SendMetadataOnCopy")) {
            if (entry.IsNameOnly()) {
               return sendMetadataOnCopy ? "True" : "False";
            }
            sendMetadataOnCopy = entry.GetBool();
         } else if (entry.MatchesKey("SendMetadataOnPutBlockList")) {
            if (entry.IsNameOnly()) {
               return sendMetadataOnPutBlockList ? "True" : "False";
            }
            sendMetadataOnPutBlockList = entry.GetBool();
         } else if (entry.MatchesKey("SendMetadataOnSnapshot")) {
            if (entry.IsNameOnly()) {
               return sendMetadataOnSnapshot ? "True" : "False";
            }
            sendMetadataOnSnapshot = entry.GetBool();
         } else if (entry.MatchesKey("SharedAccessSignature")) {
            if (entry.IsNameOnly()) {
               return sharedAccessSignature.a();
            }
            sharedAccessSignature.O(entry.GetValue());
         } else if (entry.MatchesKey("SimpleUploadLimit")) {
            if (entry.IsNameOnly()) {
               return string.Concat(GetSimpleUploadLimit());
            }
            // Routed through SetSimpleUploadLimit so values outside -1 to 5368709120 throw 202
            // here as well.
            SetSimpleUploadLimit(entry.GetLong());
         } else if (entry.MatchesKey("StorePrefixList")) {
            if (entry.IsNameOnly()) {
               return GetStorePrefixList() ? "True" : "False";
            }
            SetStorePrefixList(entry.GetBool());
         } else if (entry.MatchesKey("DateFormat")) {
            if (entry.IsNameOnly()) {
               return dateFormat.a();
            }
            dateFormat.O(entry.GetValue());
         } else if (extensionPipeline != null && extensionPipeline.H(entry)) {
            return extensionPipeline.D(entry);
         } else if (entry.MatchesKey("LogLevel")) {
            if (entry.IsNameOnly()) {
               return base.ResolveProperty(entry);
            }
            extensionPipeline.D(entry);
            return base.ResolveProperty(entry);
         } else {
            return base.ResolveProperty(entry);
         }
         // Reached after any branch that stored a value.
         return "";
      }

      /// <summary>
      /// Types follow BlockListTypeToString: 0 committed, 1 uncommitted, 2 latest. Entries keep
      /// call order, which is the order CommitBlockList writes them into the request body.
      /// </summary>
      public void AddBlockEntry(string id, int type) {
         AM(id, "Id must be specified when calling this method.");
         if (type < 0 || type > 2) {
            throw new PgpException(202, "BlockListType must be 0, 1, or 2.");
         }

         BlockListEntry entry = new BlockListEntry();
         entry.D(id);
         entry.y(type);
         blockList.Add(entry);
      }

      /// <summary>
      /// The copy source is either CopySourceURL as given, or a URL built for srcBlob in Container
      /// with the snapshot added as a query parameter when one is set. Without CopySourceURL both
      /// Container and srcBlob are required; with it, some destination container must still come
      /// from Container or destContainer. The destination uses destContainer when given, else
      /// Container. The copy id is returned only when the reported copy status matches "pending";
      /// otherwise the result is an empty string.
      /// </summary>
      public string CopyBlob(string srcBlob, string destBlob, string destContainer) {
         ByteBuffer2 url;
         bool savedUseHttps;
         string result;

         if (copySourceUrl.E() == 0) {
            CheckContainer();
            Q(srcBlob, "SrcBlob must be specified when calling this method.", true);
         } else if (container.E() == 0 && MeasureLength(destContainer) == 0) {
            throw new PgpException(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
         }
         Q(destBlob, "DestBlob must be specified when calling this method.", true);
         url = new ByteBuffer2();

         if (copySourceUrl.E() > 0) {
            L("x-ms-copy-source", copySourceUrl.a());
         } else {
            // The source URL is always built with https; the saved value is put back in finally so
            // an exception from BuildUrl can't leave UseHttps changed for later requests.
            savedUseHttps = useHttps;
            useHttps = true;
            try {
               BuildUrl(container.a(), srcBlob, url);
            } finally {
               useHttps = savedUseHttps;
            }

            if (snapshot.E() > 0) {
               // The separator depends on whether url.Df('?') finds a '?'; BuildUrl may already
               // have added a shared access signature as a query, and then '&snapshot=' is used
               // instead of '?snapshot='.
               url.j((url.Df('?') == -1) ? "?snapshot=" : "&snapshot=");
               url.Dl(snapshot.a());
            }

            L("x-ms-copy-source", url.a());
         }

         // base.W serves as scratch space for the destination container name here, as it does for
         // the blob type in CreateBlob and the include list in ListBlobs.
         base.W.O(MeasureLength(destContainer) > 0 ? destContainer : container.a());
         base.W.H();
         BuildUrl(base.W.a(), destBlob, url);
         v("x-ms-lease-id", leaseId.a());
         if (sendMetadataOnCopy) {
            AddMetadataHeaders(metadata);
         }
         // When ewa is false the request carries If-None-Match: * so it succeeds only if the
         // destination does not exist yet; otherwise the IfMatch setting is passed as If-Match.
         if (!ewa) {
            L("If-None-Match", "*");
         } else {
            v("If-Match", ifMatch.a());
         }
         // ReadCopyStatus fills CopyId, CopyProgress, CopyStatus and CopyStatusDesc from this
         // response before the return value is chosen from them.
         s(url.a(), 5, ""); ReadCopyStatus();
         result = copyStatus.R("pending") ? copyId.a() : "";
         return result;
      }

      /// <summary>
      /// blobType 0, 1 and 2 match ParseBlobType: block, page and append. A page blob needs
      /// pageBlobSize 0 or more and divisible by 512: 1024 passes, 1000 fails because 1000 % 512 is
      /// 488. Only block blobs carry data; page and append blobs are created with the one request
      /// at the end.
      /// </summary>
      public void CreateBlob(string blobName, int blobType, long pageBlobSize) {
         ByteBuffer2 message, url;
         CheckContainer();
         Q(blobName, "Blob must be specified when calling this method.", true);
         if (blobType < 0 || blobType > 2) {
            throw new PgpException(202, "BlobType must be 0, 1, or 2.");
         } else if (blobType == 1 && (pageBlobSize < 0 || pageBlobSize % 512 != 0)) {
            throw new PgpException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
         }
         long dataSize = 0;
         if (blobType == 0) {
            XP();

            dataSize = tM(blobData);
            // With the limit at -1 every block-blob upload is direct, so data above 5368709120
            // bytes is refused before any request; the message states this bound as 5 GB.
            if (simpleUploadLimit == -1 && dataSize > 5368709120) {
               message = new ByteBuffer2();
               message.O("When performing a direct upload,  upload data size cannot be greater than ");
               message.c(5);
               message.j(" GB.");
               throw new PgpException(202, message.a());
            }

            // PutBlockFromBuffer raises base.X by each block's length and UploadInBlocks sets it
            // back to 0 only after a successful commit, so a value above 0 means an earlier block
            // upload did not finish and this call continues it.
            if (base.X > 0) {
               UploadInBlocks(blobName, dataSize);
               return;
            }
         }
         url = new ByteBuffer2();
         BuildUrl(container.a(), blobName, url);
         BlobTypeToString(blobType, base.W);
         L("x-ms-blob-type", base.W.a());
         v("x-ms-lease-id", leaseId.a());
         // Only page blobs send their size up front, taken from pageBlobSize.
         if (blobType == 1) {
            base.P("x-ms-blob-content-length", pageBlobSize);
         }
         if (sendMetadata) {
            AddMetadataHeaders(metadata);
         }
         if (!ewa) {
            L("If-None-Match", "*");
         } else {
            v("If-Match", ifMatch.a());
         }

         // With the default limit of 268435456, 1000 bytes go in one request through UploadData
         // and 300000000 bytes take the block path; data exactly at the limit still goes direct,
         // since the test is strictly greater.
         if (blobType == 0) {
            if (dataSize > simpleUploadLimit && simpleUploadLimit != -1) {
               s(url.a(), 5, "");
               UploadInBlocks(blobName, dataSize);
            } else {
               UploadData(url.a(), true);
            }
         } else {
            s(url.a(), 5, "");
         }
      }

      /// <summary>
      /// restype=container makes this a container-level request; metadata is attached only when
      /// SendMetadata is set.
      /// </summary>
      public void CreateContainer() {
         CheckContainer();
         ByteBuffer2 url = new ByteBuffer2();
         BuildUrl(container.a(), "", url);
         Ax("restype", "container");
         if (sendMetadata) {
            AddMetadataHeaders(metadata);
         }
         s(url.a(), 5, "");
      }

      /// <summary>
      /// An out-of-range deleteAction is refused only when no snapshot is set, because a snapshot
      /// delete never reads it. Without a snapshot, 0 sends no x-ms-delete-snapshots header, 1
      /// sends "only" and 2 sends "include".
      /// </summary>
      public void DeleteBlob(string blobName, int deleteAction) {
         CheckContainer();
         Q(blobName, "Blob must be specified when calling this method.", true);
         if (deleteAction < 0 || deleteAction > 2) {
            if (snapshot.E() == 0) {
               throw new PgpException(202, "DeleteAction must be 0, 1, or 2.");
            }
         }
         ByteBuffer2 url = new ByteBuffer2();
         BuildUrl(container.a(), blobName, url);
         v("x-ms-lease-id", leaseId.a());
         v("If-Match", ifMatch.a());

         if (snapshot.E() > 0) {
            Ax("snapshot", snapshot.a());
         } else if (deleteAction >= 1) {
            L("x-ms-delete-snapshots", deleteAction == 1 ? "only" : "include");
         }
         // Method number 6 is the same one DeleteContainer uses.
         s(url.a(), 6, "");
      }

      public void DeleteContainer() {
         CheckContainer();
         ByteBuffer2 url = new ByteBuffer2();
         BuildUrl(container.a(), "", url);
         Ax("restype", "container");
         v("x-ms-lease-id", leaseId.a());
         v("If-Match", ifMatch.a());
         s(url.a(), 6, "");
      }

      public void CreateSnapshot(string blobName) {
         CheckContainer();
         Q(blobName, "Blob must be specified when calling this method.", true);
         ByteBuffer2 url = new ByteBuffer2();
         ByteBuffer2 range = new ByteBuffer2();
         BuildUrl(container.a(), blobName, url);
         AO("snapshot", snapshot.a());
         v("x-ms-lease-id", leaseId.a());
         v("If-Match", ifMatch.a());
         ts(range);
         v("x-ms-range", range.a());
         // XE runs in finally, so it follows the request even when that request throws; blobData
         // is passed to y only after a successful request.
         try {
            tv(true);
            tx(true);
            i(url.a(), 1, "", false);
         } finally {
            XE();
         }
         y(blobData, true);
      }

      /// <summary>
      /// The lease id is sent only for the base blob, not when a snapshot is addressed. The
      /// response replaces blobList with one BlobProperties and metadata with the x-ms-meta-
      /// headers, then raises one NotifyBlob and one NotifyMetadata per metadata entry.
      /// AppendedBlockCount comes from the committed block count header.
      /// </summary>
      public void LoadBlobProperties(string blobName) {
         CheckContainer();
         Q(blobName, "Blob must be specified when calling this method.", true);
         v("If-Match", ifMatch.a());
         if (snapshot.E() == 0) {
            v("x-ms-lease-id", leaseId.a());
         }
         BlobProperties properties = new BlobProperties();
         QueryBlobProperties(blobName, snapshot.a(), properties);
         ReadCopyStatus();
         appendedBlockCount = ParseLong(qg("x-ms-blob-committed-block-count"));
         blobList.Clear();
         blobList.Add(properties);
         metadata.Clear();
         ReadMetadataHeaders(metadata);
         NotifyBlob(properties.RF(), properties.v(), properties.RA(), properties.RI(), properties.j(), properties.P(), properties.O(), properties.Ry(), properties.T(), properties.Re(), properties.Z(), properties.RU());
         MetadataEntry entry = null;
         for (int index = 0; index < metadata.Count; index++) {
            entry = (MetadataEntry)metadata[index];
            NotifyMetadata(container.a(), properties.RF(), properties.RI(), entry.U(), entry.D());
         }
      }

      public void ListBlobs() {
         CheckContainer();
         ByteBuffer2 url = new ByteBuffer2();
         BuildUrl(container.a(), "", url);
         Ax("restype", "container");
         Ax("comp", "list");
         AO("marker", blobMarker.a());
         AO("prefix", prefix.a());
         AO("delimiter", delimiter.a());
         H(maxResults > 0, "maxresults", maxResults);
         // With ListWithMetadata and IncludeSnapshots set, the include parameter becomes
         // "metadata,snapshots", the flags joined with ',' in the order deleted, metadata,
         // snapshots, uncommittedblobs.
         StringList include = new StringList();
         if (includeSoftDeleted) {
            include.Add("deleted");
         }
         if (listWithMetadata) {
            include.Add("metadata");
         }
         if (includeSnapshots) {
            include.Add("snapshots");
         }
         if (includeUncommittedBlobs) {
            include.Add("uncommittedblobs");
         }
         E(include, ",", base.W);
         AO("include", base.W.a());
         s(url.a(), 1, "");
         // Earlier pages are kept only when evq is true and a marker from a previous page is
         // present; otherwise each call starts the list fresh. prefixList follows the same rule
         // with StorePrefixList in place of evq.
         if (!evq || blobMarker.E() == 0) {
            blobList.Clear();
         }
         if (!storePrefixList || blobMarker.E() == 0) {
            prefixList.Clear();
         }
         ParseBlobList();
         // The NextMarker from the response goes into blobMarker for the next call's marker
         // parameter; when the response has none, blobMarker.g() runs instead so the previous
         // page's marker is not sent again.
         if (!s("/EnumerationResults/NextMarker", blobMarker)) {
            blobMarker.g();
         }
      }

      /// <summary>
      /// Addresses the account root, since BuildUrl ignores a blob name when the container is
      /// empty. It reuses the Prefix, MaxResults and ListWithMetadata settings that ListBlobs
      /// reads, with containerMarker in the part blobMarker plays there.
      /// </summary>
      public void ListContainers() {
         ByteBuffer2 url = new ByteBuffer2();
         BuildUrl("", "", url);
         Ax("comp", "list");
         AO("marker", containerMarker.a());
         AO("prefix", prefix.a());
         H(maxResults > 0, "maxresults", maxResults);
         T(listWithMetadata, "include", "metadata");
         s(url.a(), 1, "");
         // Uses the same keep-or-start-fresh rule as ListBlobs, based on evq and the container
         // marker.
         if (!evq || containerMarker.E() == 0) {
            containerList.Clear();
         }
         ParseContainerList();
         if (!s("/EnumerationResults/NextMarker", containerMarker)) {
            containerMarker.g();
         }
      }

      /// <summary>
      /// Reads the existing blob first to keep its state: its metadata is re-sent unless
      /// SendMetadataOnPutBlockList chooses the configured metadata, and its content headers are
      /// carried over. The blob must be a block blob if it exists. The request body lists each
      /// entry of blockList under its type name. ewm is cleared and ResetRequest runs in finally,
      /// even when called from UploadInBlocks.
      /// </summary>
      public void CommitBlockList(string blobName, string blockListString) {
         CheckContainer();
         Q(blobName, "BlockBlob must be specified when calling this method.", true);
         try {
            // ewm is raised here only when it is not already set, so a call from UploadInBlocks,
            // which raises it itself, does not run qw() a second time; while ewm is true
            // UploadRequestBody skips its own qw() call.
            if (!ewm) {
               ewm = true;
               qw();
            }
            ByteBuffer2 savedHeaders = new ByteBuffer2();
            BlobProperties properties = new BlobProperties();
            ObjectList existingMetadata = new ObjectList();
            v("If-Match", ifMatch.a());
            // The user's extra headers are held back during the property lookup so they go only on
            // the commit request, and are restored right after.
            savedHeaders.DW(otherHeaders);
            otherHeaders.g();
            try {
               QueryBlobProperties(blobName, "", properties);
               ReadMetadataHeaders(existingMetadata);
            } catch (System.Exception) {}
            otherHeaders.DW(savedHeaders);
            // Only an existing blob whose type is not 0 is refused with 604; a blob name that was
            // not found leaves RF() without length and passes.
            if (MeasureLength(properties.RF()) > 0 && properties.RA() != 0) {
               throw new PgpException(604, "The specified blob is not a block blob.");
            }

            // An empty blockListString leaves blockList as AddBlockEntry and PutBlock built it,
            // which is how UploadInBlocks commits its auto-added blocks; any other string rebuilds
            // the list.
            ParseBlockListString(blockListString);

            ByteBuffer2 url = new ByteBuffer2();
            BuildUrl(container.a(), blobName, url);
            Ax("comp", "blocklist");
            // If-Match uses properties.T() when it has length and falls back to the IfMatch
            // setting, so the commit is tied to the blob state read just above.
            v("If-Match", (MeasureLength(properties.T()) > 0) ? properties.T() : ifMatch.a());
            AddMetadataHeaders(sendMetadataOnPutBlockList ? metadata : existingMetadata);
            if (properties.Z()) {
               v("x-ms-lease-id", leaseId.a());
            }
            // The existing blob's cache control, disposition, encoding, language, MD5 and content
            // type are re-sent unless otherHeaders.Dy("x-ms-blob-") holds, in which case the
            // caller's own headers decide them.
            if (!otherHeaders.Dy("x-ms-blob-")) {
               v("x-ms-blob-cache-control", properties.L());
               v("x-ms-blob-content-disposition", properties.K());
               v("x-ms-blob-content-encoding", properties.x());
               v("x-ms-blob-content-language", properties.w());
               v("x-ms-blob-content-md5", properties.M());
               v("x-ms-blob-content-type", properties.P());
            }
            // The body is built in base.j, with each block written through M under the element
            // name BlockListTypeToString gives with forQuery false: Committed, Uncommitted or
            // Latest.
            base.F(); base.j.y("BlockList", "");
            ByteBuffer2 typeName = new ByteBuffer2();
            BlockListEntry entry;
            for (int index = 0; index < blockList.Count; index++) {
               entry = (BlockListEntry)blockList[index];
               BlockListTypeToString(entry.y(), false, typeName);

               // The flag is read at commit time, so the setting in force now decides whether ids
               // go out in the form entry.g writes into base.W or exactly as stored.
               if (encodeBlockIds) {
                  entry.g(base.W);
                  M(typeName.a(), base.W.a());
               } else {
                  M(typeName.a(), entry.D());
               }
            }
            base.j.R(); base.j.H();
            s(url.a(), 5, base.j.a());
         } finally {
            ewm = false;
            ResetRequest();
         }
      }

      /// <summary>
      /// Each entry becomes one header: a name such as "color" goes out as "x-ms-meta-color", while
      /// a name for which Dj("x-ms-meta-") already holds goes out unchanged.
      /// </summary>
      private void AddMetadataHeaders(ObjectList entries) {
         MetadataEntry entry;
         ByteBuffer2 name = new ByteBuffer2();
         for (int index = 0; index < entries.Count; index++) {
            entry = (MetadataEntry)entries[index];
            name.O(entry.U());
            if (!name.Dj("x-ms-meta-")) {
               name.O("x-ms-meta-");
               name.j(entry.U());
            }
            L(name.a(), entry.D());
         }
      }

      private void BuildUrl(string containerName, string blobName, ByteBuffer2 url) {
         if (account.E() == 0) {
            throw new PgpException(603, "Account must be set.");
         }
         url.O(useHttps ? "https://" : "http://");
         url.j(account.a());
         url.j(".blob");
         url.j(endpoint.a());
         url.T('/');
         if (MeasureLength(containerName) > 0) {
            url.j(containerName);
            if (MeasureLength(blobName) > 0) {
               url.T('/');
               RequestSigner.T(blobName, url);
            }
         }

         AppendSharedAccessSignature(url);
      }

      /// <summary>
      /// An empty value returns at once and leaves blockList untouched. With the default ','
      /// separator, "C:x,U:y,L:z" gives three entries of types 0, 1 and 2. An item without one of
      /// these tags, or with nothing after the tag, throws 202; blockList is cleared only after the
      /// split yields at least one item, though an error partway leaves the earlier entries added.
      /// </summary>
      private void ParseBlockListString(string value) {
         if (MeasureLength(value) == 0) {
            return;
         }
         StringList items = new StringList();
         e(value, blockListStringSeparator.a(), items, false, false, true);
         if (items.Count() == 0) {
            throw new PgpException(202, "Malformed block list string.");
         }
         blockList.Clear();
         for (int index = 0; index < items.Count(); index++) {
            string item = items.GetItem(index);
            int type = 0;
            if (ComparePrefix("C:", item, 2) == 0) {
               type = 0;
            } else if (ComparePrefix("U:", item, 2) == 0) {
               type = 1;
            } else if (ComparePrefix("L:", item, 2) == 0) {
               type = 2;
            } else {
               throw new PgpException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
            }
            if (MeasureLength(item) <= 2) {
               throw new PgpException(202, "Malformed block string; each item must include a block Id.");
            }
            AddBlockEntry(StringUtil.DB(item, 2), type);
         }
      }

      /// <summary>
      /// The value is returned unchanged when no DateFormat is configured or the value is empty;
      /// otherwise it is read with the given pattern and written out in the configured format.
      /// </summary>
      private string FormatDate(string value, string pattern, ByteBuffer2 format) {
         if (format.E() == 0 || value.Length == 0) {
            return value;
         }
         DateFormatter formatter = new DateFormatter(value, pattern);
         return formatter.Q(format.a());
      }

      /// <summary>
      /// Method number 3 is used only here; the blob's properties are then read from the response
      /// headers rather than from a body.
      /// </summary>
      protected internal void QueryBlobProperties(string blobName, string snapshotId, BlobProperties properties) {
         ByteBuffer2 url = new ByteBuffer2();
         BuildUrl(container.a(), blobName, url);
         AO("snapshot", snapshotId);
         s(url.a(), 3, "");
         ReadBlobPropertiesFromHeaders(blobName, snapshotId, properties);
      }

      /// <summary>
      /// Any value other than "AppendBlob" or "PageBlob", including a missing one, counts as a
      /// block blob, type 0.
      /// </summary>
      private int ParseBlobType(string value) {
         if (CompareOrdinal(value, "AppendBlob") == 0) {
            return 2;
         }
         if (CompareOrdinal(value, "PageBlob") == 0) {
            return 1;
         }
         return 0;
      }

      private void BlobTypeToString(int type, ByteBuffer2 output) {
         switch (type) {
         case 2:
            output.O("AppendBlob");
            break;
         case 1:
            output.O("PageBlob");
            break;
         default:
            output.O("BlockBlob");
            break;
         }
      }

      /// <summary>
      /// Query form gives lowercase names and body form gives capitalised element names; in this
      /// file the only call is from CommitBlockList, with forQuery false.
      /// </summary>
      private void BlockListTypeToString(int type, bool forQuery, ByteBuffer2 output) {
         switch (type) {
         case 2:
            output.O(forQuery ? "all" : "Latest");
            break;
         case 1:
            output.O(forQuery ? "uncommitted" : "Uncommitted");
            break;
         default:
            output.O(forQuery ? "committed" : "Committed");
            break;
         }
      }

      /// <summary>
      /// Unknown or missing states map to 0; the other four values give 1 to 4 as listed.
      /// </summary>
      private int ParseLeaseState(string value) {
         if (CompareOrdinal(value, "broken") == 0) {
            return 4;
         }
         if (CompareOrdinal(value, "breaking") == 0) {
            return 3;
         }
         if (CompareOrdinal(value, "expired") == 0) {
            return 2;
         }
         if (CompareOrdinal(value, "leased") == 0) {
            return 1;
         }
         return 0;
      }

      /// <summary>
      /// Anything other than "container" or "blob" maps to 0, meaning no public access value was
      /// recognised.
      /// </summary>
      private int ParsePublicAccess(string value) {
         if (CompareOrdinal(value, "container") == 0) {
            return 2;
         }
         if (CompareOrdinal(value, "blob") == 0) {
            return 1;
         }
         return 0;
      }

      /// <summary>
      /// Fills properties from the last response's headers through qg. Lease status and duration
      /// become booleans by case-insensitive comparison with "locked" and "infinite". The container
      /// comes from the Container setting, not the response, and the sequence number is read only
      /// for page blobs, type 1.
      /// </summary>
      private void ReadBlobPropertiesFromHeaders(string blobName, string snapshotId, BlobProperties properties) {
         properties.U();
         properties.U(qg("x-ms-access-tier"));
         properties.R(qg("x-ms-access-tier-change-time"));
         properties.y(CompareIgnoreCase("true", qg("x-ms-access-tier-inferred")) == 0);
         properties.F(qg("x-ms-archive-status"));
         properties.s(qg("Cache-Control"));
         properties.L(container.a());
         properties.v(qg("Content-Disposition"));
         properties.K(qg("Content-Encoding"));
         properties.x(qg("Content-Language"));
         properties.w(ParseLong(qg("Content-Length")));
         properties.j(qg("Content-MD5"));
         properties.M(qg("Content-Type"));
         properties.P(qg("x-ms-creation-time"));
         properties.O(qg("ETag"));
         properties.T(CompareIgnoreCase("locked", qg("x-ms-lease-status")) == 0);
         properties.Z(CompareIgnoreCase("infinite", qg("x-ms-lease-duration")) == 0);
         properties.RU(ParseLeaseState(qg("x-ms-lease-state")));
         properties.Ry(FormatDate(qg("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
         properties.RF(blobName);
         properties.Re(snapshotId);
         properties.Rq(ParseBlobType(qg("x-ms-blob-type")));
         if (properties.RA() == 1) {
            properties.RI(ParseLong(qg("x-ms-blob-sequence-number")));
         }
      }

      /// <summary>
      /// The container name comes from the ContainerName attribute of EnumerationResults, or from
      /// Container when that attribute is missing. Children are numbered from 1. Blob items become
      /// BlobProperties added to blobList and reported by NotifyBlob; BlobPrefix items go to
      /// NotifyBlobPrefix and into prefixList only with StorePrefixList.
      /// </summary>
      private void ParseBlobList() {
         ByteBuffer2 containerName = new ByteBuffer2();
         if (!base.F("/EnumerationResults", "ContainerName", containerName)) {
            containerName.DW(container);
         }
         base.y("/EnumerationResults/Blobs");
         int count = this.w();
         ByteBuffer2 path = new ByteBuffer2();
         for (int index = 1; index <= count; index++) {
            H("/EnumerationResults/Blobs", index);
            if (CompareOrdinal("Blob", base.T()) == 0) {
               path.O(M());
               BlobProperties properties = new BlobProperties();
               properties.L(containerName.a());
               // Every element is optional; one that is missing leaves that property as the new
               // BlobProperties had it.
               if (O(path.a(), "/Properties/AccessTier")) {
                  properties.U(base.x());
               }
               if (O(path.a(), "/Properties/AccessTierChangeTime")) {
                  properties.R(base.x());
               }
               if (O(path.a(), "/Properties/AccessTierInferred")) {
                  properties.y(O());
               }
               if (O(path.a(), "/Properties/ArchiveStatus")) {
                  properties.F(base.x());
               }
               if (O(path.a(), "/Properties/Cache-Control")) {
                  properties.s(base.x());
               }
               if (O(path.a(), "/Properties/Content-Disposition")) {
                  properties.v(base.x());
               }
               if (O(path.a(), "/Properties/Content-Encoding")) {
                  properties.K(base.x());
               }
               if (O(path.a(), "/Properties/Content-Language")) {
                  properties.x(base.x());
               }
               if (O(path.a(), "/Properties/Content-Length")) {
                  properties.w(base.a());
               }
               if (O(path.a(), "/Properties/Content-MD5")) {
                  properties.j(base.x());
               }
               if (O(path.a(), "/Properties/Content-Type")) {
                  properties.M(base.x());
               }
               if (O(path.a(), "/Properties/Creation-Time")) {
                  properties.P(base.x());
               }
               if (O(path.a(), "/Properties/Etag")) {
                  properties.O(base.x());
               }
               if (O(path.a(), "/Properties/LeaseStatus")) {
                  properties.T(CompareOrdinal("locked", base.x()) == 0);
               }
               if (O(path.a(), "/Properties/LeaseDuration")) {
                  properties.Z(CompareOrdinal("infinite", base.x()) == 0);
               }
               if (O(path.a(), "/Properties/LeaseState")) {
                  properties.RU(ParseLeaseState(base.x()));
               }
               if (O(path.a(), "/Properties/RemainingRetentionDays")) {
                  properties.RR(base.L());
               }
               if (O(path.a(), "/Properties/Last-Modified")) {
                  properties.Ry(FormatDate(base.x(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
               }
               if (O(path.a(), "/Name")) {
                  properties.RF(base.x());
               }
               if (O(path.a(), "/Properties/x-ms-blob-sequence-number")) {
                  properties.RI(base.a());
               }
               if (O(path.a(), "/Snapshot")) {
                  properties.Re(base.x());
               }
               if (O(path.a(), "/Deleted")) {
                  properties.Rs(O());
               }
               if (O(path.a(), "/Properties/DeletedTime")) {
                  properties.RA(base.x());
               }
               if (O(path.a(), "/Properties/BlobType")) {
                  properties.Rq(ParseBlobType(base.x()));
               }
               blobList.Add(properties);
               NotifyBlob(properties.RF(), properties.v(), properties.RA(), properties.RI(), properties.j(), properties.P(), properties.O(), properties.Ry(), properties.T(), properties.Re(), properties.Z(), properties.RU());
               // Metadata is reported only with ListWithMetadata and never stored in the metadata
               // list; children named x-ms-invalid-name are skipped.
               if (listWithMetadata &&
                     O(path.a(), "/Metadata") &&
                     this.w() > 0) {
                  path.O(M());
                  int metadataCount = this.w();
                  for (int item = 1; item <= metadataCount; item++) {
                     H(path.a(), item);
                     if (CompareOrdinal("x-ms-invalid-name", base.T()) == 0) {
                        continue;
                     }
                     NotifyMetadata(properties.v(), properties.RF(), properties.RI(), base.T(), base.x());
                  }
               }
            } else if (CompareOrdinal("BlobPrefix", base.T()) == 0) {
               c("/EnumerationResults/Blobs", index, "/Name");
               if (storePrefixList) {
                  prefixList.Add(base.x());
               }
               NotifyBlobPrefix(base.x());
            }
         }
      }

      /// <summary>
      /// Mirrors ParseBlobList for containers: each optional property element that is present is
      /// copied into a ContainerEntry, which is added to containerList and reported by
      /// NotifyContainer.
      /// </summary>
      private void ParseContainerList() {
         base.y("/EnumerationResults/Containers");
         int count = this.w();
         ByteBuffer2 path = new ByteBuffer2();
         for (int index = 1; index <= count; index++) {
            H("/EnumerationResults/Containers", index);
            path.O(M());
            ContainerEntry entry = new ContainerEntry();
            if (O(path.a(), "/Properties/Etag")) {
               entry.K(base.x());
            }
            if (O(path.a(), "/Properties/HasImmutabilityPolicy")) {
               entry.T(O());
            }
            if (O(path.a(), "/Properties/HasLegalHold")) {
               entry.Q(O());
            }
            if (O(path.a(), "/Properties/LeaseStatus")) {
               entry.b(CompareOrdinal("locked", base.x()) == 0);
            }
            if (O(path.a(), "/Properties/LeaseDuration")) {
               entry.L(CompareOrdinal("infinite", base.x()) == 0);
            }
            if (O(path.a(), "/Properties/LeaseState")) {
               entry.U(ParseLeaseState(base.x()));
            }
            if (O(path.a(), "/Properties/Last-Modified")) {
               entry.M(FormatDate(base.x(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
            }
            if (O(path.a(), "/Name")) {
               entry.j(base.x());
            }
            if (O(path.a(), "/Properties/PublicAccess")) {
               entry.R(ParsePublicAccess(base.x()));
            }
            containerList.Add(entry);
            NotifyContainer(entry.j(), entry.Q(), entry.g(), entry.E(), entry.y());
            // Container metadata is reported with empty blob and snapshot arguments, and
            // x-ms-invalid-name children are skipped as in ParseBlobList.
            if (listWithMetadata &&
                  O(path.a(), "/Metadata") &&
                  this.w() > 0) {
               path.O(M());
               int metadataCount = this.w();
               for (int item = 1; item <= metadataCount; item++) {
                  H(path.a(), item);
                  if (CompareOrdinal("x-ms-invalid-name", base.T()) == 0) {
                     continue;
                  }
                  NotifyMetadata(entry.j(), "", "", base.T(), base.x());
               }
            }
         }
      }

      /// <summary>
      /// Each of the four copy fields is rewritten from the current response, so values from an
      /// earlier copy do not carry over.
      /// </summary>
      private void ReadCopyStatus() {
         copyId.O(qg("x-ms-copy-id"));
         copyProgress.O(qg("x-ms-copy-progress"));
         copyStatus.O(qg("x-ms-copy-status"));
         copyStatusDesc.O(qg("x-ms-copy-status-description"));
      }

      /// <summary>
      /// Only headers for which Dj("x-ms-meta-") holds are kept; 10 is the length of "x-ms-meta-",
      /// so the stored name is what follows that prefix.
      /// </summary>
      private void ReadMetadataHeaders(ObjectList target) {
         ByteBuffer2 name = new ByteBuffer2();
         ObjectList headers = qM();
         for (int index = 0; index < headers.Count; index++) {
            HeaderField header = (HeaderField)headers[index];
            name.O(header.O());
            if (name.Dj("x-ms-meta-")) {
               name.g(10);
               MetadataEntry entry = new MetadataEntry();
               entry.i(name.a());
               entry.H(header.g());
               target.Add(entry);
            }
         }
      }
      /// <summary>
      /// With EncodeBlockIds the id is written through encodedId.O(blockId,
      /// MeasureLength(blockId)), otherwise as given, and sent as blockid. The body comes from data
      /// when given, else from UploadData without preparation. With AutoAddBlocks the id as passed
      /// in is recorded as an uncommitted entry (type 1) for a later commit.
      /// </summary>
      private void PutBlock(string blobName, string blockId, ByteBuffer2 encodedId, BufferWriter data) {
         ByteBuffer2 url = new ByteBuffer2();
         BuildUrl(container.a(), blobName, url);
         Ax("comp", "block");

         encodedId.g();
         if (encodeBlockIds) {
            encodedId.O(blockId, MeasureLength(blockId));
         } else {
            encodedId.O(blockId);
         }
         Ax("blockid", encodedId.a());
         v("x-ms-lease-id", leaseId.a());
         if (data != null) {
            UploadRequestBody(url.a(), 5, data.GetBytes(), data.Length(), false);
         } else {
            UploadData(url.a(), false);
         }
         if (autoAddBlocks) {
            AddBlockEntry(blockId, 1);
         }
      }

      /// <summary>
      /// size starts as tM(blobData). When prepareData and Xc() hold and there is data or ewj is
      /// set, the data is first written to a work path through c and the size is recomputed from
      /// that path. tN then decides whether the body is sent from blobData or only the size goes to
      /// the signer before s sends the request. XT and tD on the work path run in finally, so they
      /// happen even after a failed send.
      /// </summary>
      private void UploadData(string url, bool prepareData) {
         XP();
         long size;
         ByteBuffer2 workPath = new ByteBuffer2();
         bool usedWorkPath = false; size = tM(blobData);
         if (prepareData && (size > 0 || ewj != null) && Xc()) {
            ty(workPath);
            c(workPath.a(), true, blobData, ewj);
            usedWorkPath = true;
            size = tL(workPath.a());
         }

         bool sendBody = tN(workPath.a());
         try {
            tU(size);
            if (sendBody) {
               UploadRequestBody(url, 5, blobData.GetBytes(), blobData.Length(), false);
            } else {
               signer.F(size);
               s(url, 5, "");
            }
         } finally {
            XT();
            if (usedWorkPath) {
               tD(workPath.a());
            }
         }
      }

      /// <summary>
      /// Saves SendMetadataOnPutBlockList and EncodeBlockIds and restores them in finally, along
      /// with ewm, currentBlobName and the work path, so a failure leaves the settings as the
      /// caller had them.
      /// </summary>
      private void UploadInBlocks(string blobName, long size) {
         ByteBuffer2 workPath = new ByteBuffer2();
         bool usedWorkPath = false;
         bool savedSendMetadata = sendMetadataOnPutBlockList;
         bool savedEncode = encodeBlockIds;
         try {
            ewm = true;
            qw();
            // base.X is the total length of blocks already sent. Blocks go out only while it is
            // below size, and blockList is cleared only on a fresh start at 0, so a continued
            // upload keeps the entries of blocks sent earlier.
            if (base.X < size) {
               if (base.X == 0) {
                  blockList.Clear();
               }
               if ((size > 0 || ewj != null) && Xc()) {
                  ty(workPath);
                  c(workPath.a(), true, blobData, ewj);
                  usedWorkPath = true;
                  size = tL(workPath.a());
               }

               // PutBlockFromBuffer reads the blob name from currentBlobName, so it must be set
               // before D starts sending blocks.
               currentBlobName.O(blobName);
               D(size, blobData, workPath.a());
            }
            // The commit takes metadata according to SendMetadata and always uses encoded ids,
            // matching PutBlockFromBuffer, which forces encoding on for each block.
            sendMetadataOnPutBlockList = sendMetadata;
            encodeBlockIds = true;
            CommitBlockList(blobName, "");
            // Only reached after a successful commit; after an exception base.X keeps its count,
            // so the next CreateBlob continues the upload.
            base.X = 0;
         } finally {
            sendMetadataOnPutBlockList = savedSendMetadata;
            encodeBlockIds = savedEncode;
            ewm = false;
            currentBlobName.g();
            if (usedWorkPath) {
               tD(workPath.a());
            }
            ResetRequest();
         }
      }
      /// <summary>
      /// Every blob and container operation except ListContainers calls this first, and it fails
      /// with 604 when Container has not been set.
      /// </summary>
      private void CheckContainer() {
         if (container.E() == 0) {
            throw new PgpException(604, "The Container property must be set before calling this method.");
         }
      }
      /// <summary>
      /// Forces AutoAddBlocks and EncodeBlockIds on for this one PutBlock so each block joins
      /// blockList in the form the commit in UploadInBlocks expects; the caller's settings return
      /// in finally. base.X grows only after PutBlock returns, so a failed block is not counted.
      /// </summary>
      protected internal override void PutBlockFromBuffer(BufferWriter data, long offset) {
         bool savedAutoAdd = autoAddBlocks;
         bool savedEncode = encodeBlockIds;
         autoAddBlocks = encodeBlockIds = true;
         try {
            ByteBuffer2 blockId = new ByteBuffer2();
            qD(blockId);
            PutBlock(currentBlobName.a(), blockId.a(), base.W, data);
            base.X += data.Length();
         } finally {
            autoAddBlocks = savedAutoAdd;
            encodeBlockIds = savedEncode;
         }
      }

      /// <summary>
      /// With skipExisting, names for which Ac finds a match in ewl are left as they are;
      /// UploadRequestBody passes false, so every configured parameter is added.
      /// </summary>
      private void AddQueryParams(bool skipExisting) {
         for (int index = 0; index < queryParams.Count; index++) {
            HeaderPair parameter = (HeaderPair)queryParams[index];
            if (skipExisting && Ac(ewl, parameter.x())) {
               continue;
            }
            Ax(parameter.x(), parameter.c());
         }
      }

      /// <summary>
      /// A signature given with a '?' is cut after that character, so both forms are appended the
      /// same way; the joining character is '?' when the URL has no '?' yet, else '&amp;'.
      /// </summary>
      private void AppendSharedAccessSignature(ByteBuffer2 url) {
         if (MeasureLength(this.GetSharedAccessSignature()) > 0) {
            ByteBuffer2 signature = new ByteBuffer2();
            signature.O(this.GetSharedAccessSignature());
            int index = signature.Df('?');
            if (index > -1) {
               signature.g(index + 1);
            }
            index = url.Df('?');
            if (index == -1) {
               url.j("?");
            } else {
               url.j("&");
            }
            url.j(signature.a());
         }
      }

      /// <summary>
      /// Moves any query already in url into ewl, then rewrites the query from ewl so every
      /// parameter appears in ewl order, with '?' before the first and '&amp;' before each later
      /// one. A pair with no '=' gets an empty value, and a pair starting with '=' is skipped. The
      /// same ewl is later handed to the signer.
      /// </summary>
      private void BuildRequestUrl(string url, ByteBuffer2 output) {
         output.O(url);
         output.v();
         int queryStart = output.Df('?');
         if (queryStart > -1) {
            StringList pairs = new StringList();
            y(output.DU(queryStart + 1), "&", pairs);
            output.Q(0, queryStart);
            ByteBuffer2 name = new ByteBuffer2();
            ByteBuffer2 value = new ByteBuffer2();
            int index;
            int separator;
            for (index = 0; index < pairs.Count(); index++) {
               name.O(pairs.GetItem(index));
               separator = name.Df('=');
               if (separator < 0 || separator >= name.E() - 1) {
                  value.g();
               } else if (separator > 0) {
                  value.O(name.DU(separator + 1));
                  value.i();
                  name.Q(0, separator);
               } else {
                  continue;
               }
               Ax(name.a(), value.a());
            }
         }
         HeaderPair pair;
         for (int position = 0; position < ewl.Count; position++) {
            pair = (HeaderPair)ewl[position];
            output.T((position > 0) ? '&' : '?');
            output.Dl(pair.x());
            output.T('=');
            output.Dl(pair.c());
         }
      }

      /// <summary>
      /// x-ms-version is added first. Each CRLF-separated line with a ':' starts a new header split
      /// at that colon; a line without one is joined to the previous header after a space, and such
      /// a line before any header is dropped.
      /// </summary>
      private void BuildHeaders() {
         ByteBuffer2 line = new ByteBuffer2();
         L("x-ms-version", apiVersion.a());
         StringTokenizer tokenizer = new StringTokenizer();
         HeaderLine header = null;
         tokenizer.Restart(otherHeaders.a(), "\r\n");
         tokenizer.SetSkipDelimiters(true);
         while (tokenizer.HasMoreTokens()) {
            line.O(tokenizer.NextToken());
            int colon = line.Df(':');
            if (colon >= 0) {
               header = new HeaderLine();
               header.w(line.a(), colon);
               line.Dk(colon + 1);
               line.w();
               header.D(line.a());
               ewk.Add(header);
            } else if (header != null) {
               line.w();
               header.H(" ");
               header.H(line.a());
            }
         }
      }

      /// <summary>
      /// Priority: authorizationOverride as given, then the pipeline's K() value when it has
      /// length, then a shared-key signature from the signer over the verb, final URL, query
      /// parameters in ewl and headers in ewk.
      /// </summary>
      private void SetAuthorization(int method, string url) {
         if (authorizationOverride.E() == 0) {
            if (MeasureLength(extensionPipeline.K()) > 0) {
               base.Jt(extensionPipeline.K());
               return;
            }
            ByteBuffer2 verb = new ByteBuffer2();
            ByteBuffer2 authorization = new ByteBuffer2();
            F(method, verb);
            signer.c(account.a(), accessKey.a());
            signer.K(verb.a(), url, ewl, ewk, authorization);
            base.Jt(authorization.a());
         } else {
            base.Jt(authorizationOverride.a());
         }
      }

      /// <summary>
      /// Each entry of ewk becomes "Name: value" plus CRLF, so headers A=1 and B=2 give "A: 1\r\nB:
      /// 2\r\n".
      /// </summary>
      private void BuildHeaderString() {
         ByteBuffer2 text = new ByteBuffer2();
         HeaderPair header = null;
         for (int index = 0; index < ewk.Count; index++) {
            header = (HeaderPair)ewk[index];
            text.j(header.x());
            text.j(": ");
            text.j(header.c());
            text.j("\r\n");
         }
         base.JI(text.a());
      }

      /// <summary>
      /// A negative length means the whole body. The order matters: parameters must be in ewl and
      /// headers in ewk before SetAuthorization signs them, and the header string is built only
      /// after signing.
      /// </summary>
      protected internal override void UploadRequestBody(string url, int method, byte[] body, int length, bool flag) {
         if (length < 0) {
            length = body.Length;
         }
         // The pipeline path is taken only when there is neither an authorization override nor an
         // account key.
         if (extensionPipeline.b() && extensionPipeline.D() && authorizationOverride.E() == 0 && accessKey.E() == 0) {
            extensionPipeline.M(false);
            base.Jt(extensionPipeline.K());
         }
         try {
            ByteBuffer2 requestUrl = new ByteBuffer2();
            AddQueryParams(false);
            BuildRequestUrl(url, requestUrl);
            BuildHeaders();
            // A length of 0 leaves the signer's content length as set earlier, for example the
            // size UploadData passes to signer.F before sending without a body.
            if (length > 0) {
               signer.F((long)length);
            }
            SetAuthorization(method, requestUrl.a());
            BuildHeaderString();
            base.tP(requestUrl.a());
            y(body, 0, length);
            i(method, flag);
         } finally {
            // Runs whether the send succeeded or not; qw() is skipped while a block upload holds
            // ewm, and ResetRequest always clears the per-request state.
            if (!ewm) {
               qw();
            }
            Xv();
            ResetRequest();
         }
      }

      /// <summary>
      /// After the base reset, the four base strings this class sets for each request are emptied
      /// so nothing carries into the next one.
      /// </summary>
      protected internal override void ResetRequest() {
         base.ResetRequest();
         base.Jt("");
         base.Jl("");
         base.JI("");
         base.eV("");
      }

      /// <summary>
      /// Acts only when the x-ms-error-code header has length. The text is "Server Error [code]: "
      /// followed by the response text; AuthenticationFailed anywhere in it gives 603, anything
      /// else 600. If building the text throws before anything is written, nothing is thrown.
      /// </summary>
      protected internal override void CheckForServerError() {
         string errorCode = qg("x-ms-error-code");
         if (MeasureLength(errorCode) <= 0) {
            return;
         }
         ByteBuffer2 text = new ByteBuffer2();
         try {
            text.L("Server Error [%s]: ", errorCode);
            text.j(fx(tw()));
         } catch (System.Exception) {}

         if (text.E() > 0) {
            if (text.Dy("AuthenticationFailed")) {
               throw new PgpException(603, text.a());
            }
            throw new PgpException(600, text.a());
         }
      }

      /// <summary>
      /// Code is required; Message, Reason, HeaderName and QueryParameterName are added when
      /// present, giving for example "Server Error [code]: message (Reason: reason)". If reading
      /// the XML throws, the method returns without raising an error.
      /// </summary>
      protected internal override void HandleErrorResponse(ByteBuffer2 response) {
         ByteBuffer2 text = new ByteBuffer2();
         base.U();
         try {
            ewv.H(response.a());
            ewv.D();

            base.y("/Error/Code");
            text.L("Server Error [%s]", base.x());
            if (base.F("/Error/Message")) {
               text.j(": ");
               text.j(base.x());
            }
            if (base.F("/Error/Reason")) {
               text.j(" (Reason: ");
               text.j(base.x());
               text.T(')');
            }
            if (base.F("/Error/HeaderName")) {
               text.j(" (HeaderName: ");
               text.j(base.x());
               text.T(')');
            }
            if (base.F("/Error/QueryParameterName")) {
               text.j(" (QueryParameterName: ");
               text.j(base.x());
               text.T(')');
            }
         } catch (System.Exception) {
            return;
         }

         if (text.Dy("AuthenticationFailed")) {
            throw new PgpException(603, text.a());
         }
         throw new PgpException(600, text.a());
      }

      /// <summary>
      /// Each Notify method passes its arguments unchanged to eventRecipient; without a recipient
      /// the events are dropped, while the lists filled by the parse methods still hold the data.
      /// </summary>
      public void NotifyBlob(string name, string containerName, int blobType, string snapshotId, long size, string contentType, string etag, string lastModified, string creationTime, bool isSnapshot, bool isLocked, int leaseState) {
         if (eventRecipient != null) {
            eventRecipient.NotifyBlob(name, containerName, blobType, snapshotId, size, contentType, etag, lastModified, creationTime, isSnapshot, isLocked, leaseState);
         }
      }
      public void NotifyStatus(string message, int code, int level) {
         if (eventRecipient != null) {
            eventRecipient.NotifyStatus(message, code, level);
         }
      }
      public void NotifyContainer(string name, string etag, string lastModified, bool isLocked, int publicAccess) {
         if (eventRecipient != null) {
            eventRecipient.NotifyContainer(name, etag, lastModified, isLocked, publicAccess);
         }
      }
      /// <summary>
      /// Overrides a base member, so base-class code that reports block flags reaches the event
      /// recipient through this method.
      /// </summary>
      public override void NotifyBlockFlags(int index, int count, bool[] flags) {
         if (eventRecipient != null) {
            eventRecipient.NotifyBlockFlags(index, count, flags);
         }
      }
      public void NotifyMetadata(string containerName, string blobName, string snapshotId, string name, string value) {
         if (eventRecipient != null) {
            eventRecipient.NotifyMetadata(containerName, blobName, snapshotId, name, value);
         }
      }
      public void NotifyBlobPrefix(string blobPrefix) {
         if (eventRecipient != null) {
            eventRecipient.NotifyBlobPrefix(blobPrefix);
         }
      }
   }
}
