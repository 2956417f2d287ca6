/*
 * Drives Azure Blob Storage REST operations on top of StorageServiceBase: containers, block, page
 * and append blobs, leases, snapshots, copies, batch deletes and locally built SAS URLs. Public
 * methods check their arguments, build the account URL with BuildUrl, stage query pairs and
 * headers, and hand the URL to the base class. ExecuteRequest then merges custom query parameters,
 * parses the raw RequestHeaders text, computes the Authorization value and clears per-request
 * state. Results land in shared collections (blobs, containers, blockEntries, pageRanges,
 * metadataEntries, prefixes) and in fields such as etag, leaseId and copyStatus, and each parsed
 * item is also forwarded to an IBlobEventSink owner when there is one. Large uploads go through
 * UploadInBlocks, which stages blocks through WriteStreamBlock and commits them with
 * CommitBlockList.
 */
using System;

namespace QueryRewriting {
  internal class BlobStorageClient : StorageServiceBase, IBlobEventSink, IApiSession, IDriveConfigurable {
    /// <summary>
    /// Stays -1 until FetchBlobProperties reads x-ms-blob-committed-block-count, and can only be
    /// read through the AppendedBlockCount option.
    /// </summary>
    private long appendedBlockCount;
    private bool autoAddBlocks;
    private bool encodeBlockIds;
    private bool includeSnapshots;
    private bool includeSoftDeleted;
    private bool includeSystemContainers;
    private bool includeUncommittedBlobs;
    /// <summary>
    /// Set by LeaseBlob: the x-ms-lease-time result after a break (action 4), and -1 after any
    /// other lease action.
    /// </summary>
    private int leaseBreakPeriod;
    private bool includeMetadata;
    /// <summary>
    /// -1 leaves maxresults out of list requests, because ListBlobs and ListContainers add it only
    /// when it is above zero. SetMaxResults keeps the value at -1 or in 1 to 5000.
    /// </summary>
    private int maxResults;
    private bool sendMetadata;
    private bool sendMetadataOnCopy;
    private bool sendMetadataOnPutBlockList;
    private bool sendMetadataOnSnapshot;
    /// <summary>
    /// In PutBlob, block-blob data larger than this is uploaded through UploadInBlocks instead of
    /// in a single request. -1 turns the size split off.
    /// </summary>
    private long simpleUploadLimit;
    /// <summary>
    /// When true, ListBlobs keeps BlobPrefix names in prefixes, and a paged call that has a marker
    /// adds to them instead of starting a new list.
    /// </summary>
    private bool storePrefixList;
    private bool useHttps;
    private bool deletePermanently;
    private RequestSigner signer;
    private OAuthAuthenticator oauth;
    /// <summary>
    /// Filled by GetContainerAccess and written out as XML by SetContainerAccessPolicy.
    /// </summary>
    private AssertionList signedIdentifiers = new AssertionList();
    private AssertionList blobs = new AssertionList();
    /// <summary>
    /// Block list that CommitBlockList sends. Entries come from AddBlockEntry,
    /// ParseBlockListString, ParseBlockList, or the automatic additions PutBlockCore makes when
    /// AutoAddBlocks is on.
    /// </summary>
    private AssertionList blockEntries = new AssertionList();
    private AssertionList containers = new AssertionList();
    private AssertionList metadataEntries = new AssertionList();
    private AssertionList pageRanges = new AssertionList();
    private AssertionList queryParameters = new AssertionList();
    private TextBuffer accessKey = new TextBuffer();
    private TextBuffer accountName = new TextBuffer();
    private TextBuffer reservedValue = new TextBuffer();
    private TextBuffer apiVersion = new TextBuffer();
    /// <summary>
    /// Upload source for PutBlob, AppendBlock, PutPage and StageBlock. DownloadBlob and
    /// DownloadSnapshotRange also pass it to L after their downloads.
    /// </summary>
    private ByteBuffer sourceBytes = new ByteBuffer();
    private TextBuffer delimiter = new TextBuffer();
    private TextBuffer marker = new TextBuffer();
    /// <summary>
    /// Separator between items in the block list text given to CommitBlockList.
    /// </summary>
    private TextBuffer blockListSeparator = new TextBuffer();
    private TextBuffer containerName = new TextBuffer();
    private TextBuffer containerMarker = new TextBuffer();
    private TextBuffer copyId = new TextBuffer();
    private TextBuffer copyProgress = new TextBuffer();
    private TextBuffer copySourceUrl = new TextBuffer();
    private TextBuffer copySourceRange = new TextBuffer();
    private TextBuffer copyStatus = new TextBuffer();
    private TextBuffer copyStatusDescription = new TextBuffer();
    private TextBuffer endpointSuffix = new TextBuffer();
    private TextBuffer etag = new TextBuffer();
    private TextBuffer ifMatch = new TextBuffer();
    /// <summary>
    /// Sent as x-ms-lease-id on most blob calls. LeaseBlob keeps it up to date: acquire and renew
    /// take it from the response, change sets it to the new id, and release clears it.
    /// </summary>
    private TextBuffer leaseId = new TextBuffer();
    private TextBuffer dateFormat = new TextBuffer();
    private TextBuffer prefix = new TextBuffer();
    private StringList prefixes = new StringList();
    private TextBuffer previousSnapshot = new TextBuffer();
    private TextBuffer sharedAccessSignature = new TextBuffer();
    private TextBuffer snapshotTime = new TextBuffer();
    /// <summary>
    /// Filled by the CustomEndpoint accessors. When it is non-empty, ComputeAuthorization uses it
    /// as the Authorization value without any signing.
    /// </summary>
    private TextBuffer customAuthorization = new TextBuffer();
    /// <summary>
    /// Raw extra header text, split into individual headers by ParseRequestHeaders on every
    /// request.
    /// </summary>
    private TextBuffer requestHeaders = new TextBuffer();
    /// <summary>
    /// Set in the constructor only when the owner implements IBlobEventSink. While it is null,
    /// every Report method does nothing.
    /// </summary>
    private IBlobEventSink eventSink = null;
    /// <summary>
    /// Target blob for WriteStreamBlock. It is set only while UploadInBlocks runs and is emptied in
    /// that method's finally block.
    /// </summary>
    private TextBuffer uploadBlobName = new TextBuffer();

    /// <summary>
    /// Builds the signer and the OAuth helper from context, then sets every default through
    /// ResetState. Reset runs ResetState again after the base reset.
    /// </summary>
    public BlobStorageClient(object owner, object context) : base(owner, context) {
      if (owner is IBlobEventSink) {
        eventSink = (IBlobEventSink)owner;
      }

      signer = new RequestSigner(context);
      oauth = new OAuthAuthenticator(null, context, this);

      oauth.h("", "", "");

      this.ResetState();
    }

    /// <summary>
    /// Puts every option back to its default and empties the result collections and scalar results,
    /// so one instance can be reused for unrelated operations. Limits such as maxResults and
    /// leaseBreakPeriod go back to -1. The OAuth helper is reinitialised only when base.p is set.
    /// </summary>
    private void ResetState() {
      appendedBlockCount = -1L;
      autoAddBlocks = true;
      encodeBlockIds = true;
      ekk = 104857600;
      includeSnapshots = false;
      includeSoftDeleted = false;
      includeSystemContainers = false;
      includeUncommittedBlobs = false;
      leaseBreakPeriod = -1;
      includeMetadata = false;
      maxResults = -1;
      prefixes.B();
      ela = true;
      sendMetadata = false;
      sendMetadataOnCopy = false;
      sendMetadataOnPutBlockList = false;
      sendMetadataOnSnapshot = false;
      // 268435456 bytes is 256 MiB. With this default, a 300 MiB block blob goes through
      // UploadInBlocks and a 100 MiB one goes up in one request.
      simpleUploadLimit = 268435456L;
      storePrefixList = false;
      useHttps = true;
      deletePermanently = false;
      accessKey.v();
      signedIdentifiers.Clear();
      accountName.v();
      reservedValue.v();
      apiVersion.k("2023-11-03");
      blobs.Clear();
      sourceBytes.G();
      delimiter.v();
      marker.v();
      blockEntries.Clear();
      // Default separator, so a block list string looks like 'C:id1,U:id2'.
      blockListSeparator.k(",");
      containerName.v();
      containers.Clear();
      containerMarker.v();
      copyId.v();
      copyProgress.v();
      copySourceUrl.v();
      copySourceRange.v();
      copyStatus.v();
      copyStatusDescription.v();
      dateFormat.v();
      // Host suffix placed after '<account>.blob' in BuildUrl. The EndpointSuffix setter falls
      // back to this value when it is given empty text.
      endpointSuffix.k(".core.windows.net");
      etag.v();
      ifMatch.v();
      leaseId.v();
      metadataEntries.Clear();
      uploadBlobName.v();
      prefix.v();
      previousSnapshot.v();
      pageRanges.Clear();
      queryParameters.Clear();
      sharedAccessSignature.v();
      snapshotTime.v();
      customAuthorization.v();
      requestHeaders.v();

      if (base.p) {
        oauth.h("", "", "");
      }
    }

    public string AccessKey() {
      return accessKey.L();
    }
    public void AccessKey(string value) {
      accessKey.k(value);
    }
    public AssertionList SignedIdentifiers() {
      return signedIdentifiers;
    }
    public string AccountName() {
      return accountName.L();
    }
    public void AccountName(string value) {
      accountName.k(value);
    }
    public string ApiVersion() {
      return apiVersion.L();
    }
    public void ApiVersion(string value) {
      apiVersion.k(value);
    }
    public string CustomEndpoint() {
      return customAuthorization.L();
    }
    public void CustomEndpoint(string value) {
      customAuthorization.k(value);
    }
    public AssertionList Blobs() {
      return blobs;
    }
    public byte[] SourceBytes() {
      return sourceBytes.u();
    }
    public void SourceBytes(byte[] value) {
      sourceBytes.i(value);
    }
    public string Delimiter() {
      return delimiter.L();
    }
    public void Delimiter(string value) {
      delimiter.k(value);
    }
    public string Marker() {
      return marker.L();
    }
    public void Marker(string value) {
      marker.k(value);
    }
    public AssertionList BlockEntries() {
      return blockEntries;
    }
    public string ContainerName() {
      return containerName.L();
    }
    public void ContainerName(string value) {
      containerName.k(value);
      containerName.t("/", "");
      containerName.u();
    }
    public AssertionList GetContainers() {
      return containers;
    }
    public string ContainerMarker() {
      return containerMarker.L();
    }
    public void ContainerMarker(string value) {
      containerMarker.k(value);
    }
    public string EndpointSuffix() {
      return endpointSuffix.L();
    }
    public void EndpointSuffix(string value) {
      endpointSuffix.k(value);
      endpointSuffix.o();

      // An empty suffix would give BuildUrl a host ending in '.blob', so the public-cloud default
      // is put back.
      if (endpointSuffix.q() == 0) {
        endpointSuffix.k(".core.windows.net");
      }
      else if (endpointSuffix.IA("/")) {
        endpointSuffix.i(0, endpointSuffix.q() - 1);
      }
    }
    public string LeaseId() {
      return leaseId.L();
    }
    public void LeaseId(string value) {
      leaseId.k(value);
    }
    private int GetMaxResults() {
      return maxResults;
    }
    /// <summary>
    /// Accepts -1 (omit the limit) or 1 through 5000. Both 0 and 5001 throw code 202.
    /// </summary>
    private void SetMaxResults(int value) {
      if (!((value == -1 || value >= 1) && value <= 5000)) {
        throw new As4Exception(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
      }

      maxResults = value;
    }
    public AssertionList MetadataEntries() {
      return metadataEntries;
    }
    public string RequestHeaders() {
      return requestHeaders.L();
    }
    public void RequestHeaders(string value) {
      requestHeaders.k(value);
    }
    public AssertionList PageRanges() {
      return pageRanges;
    }
    public string Prefix() {
      return prefix.L();
    }
    public void Prefix(string value) {
      prefix.k(value);
    }
    public AssertionList QueryParameters() {
      return queryParameters;
    }
    public string Range() {
      return ekn.L();
    }
    public void Range(string value) {
      ekn.k(value);
    }
    public string SharedAccessSignature() {
      return sharedAccessSignature.L();
    }
    public long SimpleUploadLimit() {
      return simpleUploadLimit;
    }
    public void SimpleUploadLimit(long value) {
      // The upper bound 5368709120 is 5 GiB. With -1, PutBlob never splits block-blob data by
      // size, so only that setting reaches PutBlob's own 5 GiB check.
      if (!(value >= -1L && value <= 5368709120L)) {
        throw new As4Exception(202, "Invalid SimpleUploadLimit value.");
      }

      simpleUploadLimit = value;
    }
    public string SnapshotTime() {
      return snapshotTime.L();
    }
    public void SnapshotTime(string value) {
      snapshotTime.k(value);
    }
    public bool StorePrefixList() {
      return storePrefixList;
    }
    public void StorePrefixList(bool value) {
      storePrefixList = value;
    }
    public bool UseHttps() {
      return useHttps;
    }
    public void UseHttps(bool value) {
      useHttps = value;
    }
    public OAuthSettings LastPipelineResponse() {
      return oauth.D();
    }

    /// <summary>
    /// The base state is reset first, then ResetState restores the defaults owned by this class.
    /// </summary>
    public override void Reset() {
      base.Reset();
      this.ResetState();
    }

    /// <summary>
    /// Resolves a named option by testing the names in a fixed order. Read branches return the
    /// current value as text, with booleans as 'True' or 'False'. Write branches store the value
    /// and return an empty string. Per-blob options take an index that must be between 0 and
    /// blobs.Count - 1, otherwise code 605 is thrown. Names not matched here go to the OAuth helper
    /// if it claims them, and otherwise to the base class.
    /// </summary>
    protected internal override string ApplyOption(ConfigReader2 option) {
      int index;
      BlobItem blob;
      string[] parts;

      if (option.k("APIVersion")) {
        if (option.q()) {
          return this.ApiVersion();
        }
        this.ApiVersion(option.k());
        return "";
      }
      // Read-only. It stays -1 until FetchBlobProperties has run.
      if (option.k("AppendedBlockCount") && option.q()) {
        return string.Concat((object)appendedBlockCount);
      }
      if (option.k("AutoAddBlocks")) {
        if (option.q()) {
          return autoAddBlocks ? "True" : "False";
        }
        autoAddBlocks = option.W();
        return "";
      }
      // BlobAccessTier through BlobResourceType read fields of the BlobItem at the given index in
      // blobs, as filled by ListBlobs or FetchBlobProperties. With two blobs loaded, index 2 or -1
      // throws 605.
      if (option.k("BlobAccessTier") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return ((BlobItem)blobs[index]).B();
      }
      if (option.k("BlobAccessTierChanged") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return ((BlobItem)blobs[index]).v();
      }
      if (option.k("BlobAccessTierInferred") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return ((BlobItem)blobs[index]).L() ? "True" : "False";
      }
      if (option.k("BlobArchiveStatus") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return ((BlobItem)blobs[index]).u();
      }
      // Cache control and content language can be written per item, and SetBlobProperties later
      // sends those item values for a matching blob.
      if (option.k("BlobCacheControl")) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        blob = (BlobItem)blobs[index];
        if (option.q()) {
          return blob.F();
        }
        blob.q(option.k());
        return "";
      }
      if (option.k("BlobContentLanguage")) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        blob = (BlobItem)blobs[index];
        if (option.q()) {
          return blob.j();
        }
        blob.i(option.k());
        return "";
      }
      if (option.k("BlobRetentionDaysLeft") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return string.Concat((object)((BlobItem)blobs[index]).Np());
      }
      if (option.k("BlobSoftDeleteTime") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return ((BlobItem)blobs[index]).NF();
      }
      if (option.k("BlobResourceType") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < blobs.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return ((BlobItem)blobs[index]).NE();
      }
      if (option.k("BlockListStringSeparator")) {
        if (option.q()) {
          return blockListSeparator.L();
        }
        blockListSeparator.k(option.k());
        return "";
      }
      if (option.k("CopyId") && option.q()) {
        return copyId.L();
      }
      if (option.k("CopyProgress") && option.q()) {
        return copyProgress.L();
      }
      if (option.k("CopyStatus") && option.q()) {
        return copyStatus.L();
      }
      if (option.k("CopySourceURL")) {
        if (option.q()) {
          return copySourceUrl.L();
        }
        copySourceUrl.k(option.k());
        return "";
      }
      if (option.k("CopySourceRange")) {
        if (option.q()) {
          return copySourceRange.L();
        }
        copySourceRange.k(option.k());
        return "";
      }
      // Write-only. The value is divided at ',' into three parts, which are passed to
      // PutBlockFromUrl as blob, block id and source URL.
      if (option.k("PutBlockFromURL") && !option.q()) {
        parts = StringHelper.Sv(option.k(), ",");
        return this.PutBlockFromUrl(parts[0], parts[1], parts[2]);
      }
      if (option.k("CopyStatusDesc") && option.q()) {
        return copyStatusDescription.L();
      }
      if (option.k("EncodeBlockIds")) {
        if (option.q()) {
          return encodeBlockIds ? "True" : "False";
        }
        encodeBlockIds = option.W();
        return "";
      }
      if (option.k("Endpoint")) {
        if (option.q()) {
          return this.EndpointSuffix();
        }
        this.EndpointSuffix(option.k());
        return "";
      }
      if (option.k("ETag") && option.q()) {
        return etag.L();
      }
      if (option.k("IfMatch")) {
        if (option.q()) {
          return ifMatch.L();
        }
        ifMatch.k(option.k());
        return "";
      }
      if (option.k("IncludeSnapshots")) {
        if (option.q()) {
          return includeSnapshots ? "True" : "False";
        }
        includeSnapshots = option.W();
        return "";
      }
      if (option.k("IncludeSoftDeleted")) {
        if (option.q()) {
          return includeSoftDeleted ? "True" : "False";
        }
        includeSoftDeleted = option.W();
        return "";
      }
      if (option.k("IncludeUncommittedBlobs")) {
        if (option.q()) {
          return includeUncommittedBlobs ? "True" : "False";
        }
        includeUncommittedBlobs = option.W();
        return "";
      }
      if (option.k("LastStringToSign") && option.q()) {
        return signer.x();
      }
      if (option.k("LeaseBreakPeriod") && option.q()) {
        return string.Concat((object)leaseBreakPeriod);
      }
      if (option.k("IncludeMetadata")) {
        if (option.q()) {
          return includeMetadata ? "True" : "False";
        }
        includeMetadata = option.W();
        return "";
      }
      // Writes go through SetMaxResults, so the -1 or 1 to 5000 range check applies here too.
      if (option.k("MaxResults")) {
        if (option.q()) {
          return string.Concat((object)GetMaxResults());
        }
        this.SetMaxResults(option.E());
        return "";
      }
      if (option.k("PageRangeCleared") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < pageRanges.Count)) {
          throw new As4Exception(605, "Invalid index.");
        }
        return ((RangeEntry)pageRanges[index]).s() ? "True" : "False";
      }
      // Indexed read of prefixes. The index must be below the PrefixCount value.
      if (option.k("Prefix") && option.q()) {
        index = option.o();
        if (!(index >= 0 && index < prefixes.k())) {
          throw new As4Exception(605, "Invalid index.");
        }
        return prefixes.E(index);
      }
      if (option.k("PrefixCount") && option.q()) {
        return string.Concat((object)prefixes.k());
      }
      if (option.k("PreviousSnapshot")) {
        if (option.q()) {
          return previousSnapshot.L();
        }
        previousSnapshot.k(option.k());
        return "";
      }
      if (option.k("SendMetadata")) {
        if (option.q()) {
          return sendMetadata ? "True" : "False";
        }
        sendMetadata = option.W();
        return "";
      }
      if (option.k("SendMetadataOnCopy")) {
        if (option.q()) {
          return sendMetadataOnCopy ? "True" : "False";
        }
        sendMetadataOnCopy = option.W();
        return "";
      }
      if (option.k("SendMetadataOnPutBlockList")) {
        if (option.q()) {
          return sendMetadataOnPutBlockList ? "True" : "False";
        }
        sendMetadataOnPutBlockList = option.W();
        return "";
      }
      if (option.k("SendMetadataOnSnapshot")) {
        if (option.q()) {
          return sendMetadataOnSnapshot ? "True" : "False";
        }
        sendMetadataOnSnapshot = option.W();
        return "";
      }
      if (option.k("SharedAccessSignature")) {
        if (option.q()) {
          return sharedAccessSignature.L();
        }
        sharedAccessSignature.k(option.k());
        return "";
      }
      // Writes go through the SimpleUploadLimit setter and its -1 to 5 GiB range check.
      if (option.k("SimpleUploadLimit")) {
        if (option.q()) {
          return string.Concat((object)this.SimpleUploadLimit());
        }
        SimpleUploadLimit(option.u());
        return "";
      }
      if (option.k("StorePrefixList")) {
        if (option.q()) {
          return this.StorePrefixList() ? "True" : "False";
        }
        StorePrefixList(option.W());
        return "";
      }
      if (option.k("DateFormat")) {
        if (option.q()) {
          return dateFormat.L();
        }
        dateFormat.k(option.k());
        return "";
      }
      // Any option the OAuth helper recognises is handled only by the helper and never reaches
      // LogLevel or the names tested after it.
      if (oauth != null && oauth.B(option)) {
        return oauth.F(option);
      }
      // A LogLevel write is passed to the OAuth helper first and then to the base class. A
      // LogLevel read goes only to the base class.
      if (option.k("LogLevel")) {
        if (option.q()) {
          return base.ApplyOption(option);
        }

        oauth.F(option);
        return base.ApplyOption(option);
      }
      if (option.k("DeletePermanently")) {
        if (option.q()) {
          return deletePermanently ? "True" : "False";
        }
        deletePermanently = option.W();
        return "";
      }
      if (option.k("IncludeSystemContainers")) {
        if (option.q()) {
          return includeSystemContainers ? "True" : "False";
        }
        includeSystemContainers = option.W();
        return "";
      }
      // Write-only. The comma-separated names are deleted in one batch with deleteAction 2, so
      // every subrequest carries x-ms-delete-snapshots: include.
      if (option.k("BatchDeleteBlob") && !option.q()) {
        BatchDeleteBlobs(option.P(), 2);
        return "";
      }
      return base.ApplyOption(option);
    }


    /// <summary>
    /// Aborts a pending copy into destBlob in Container. The container, the destination name and
    /// the copy id must all be given. The request follows the Abort Copy Blob operation: comp=copy
    /// and copyid in the query, plus x-ms-copy-action: abort.
    /// </summary>
    public void AbortCopy(string destBlob, string id) {
      RequireContainer();
      this.XX(destBlob, "DestBlob must be specified when calling this method.", true);
      hn(id, "CopyId must be specified when calling this method.");

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), destBlob, url);

      z("comp", "copy");

      z("copyid", id);
      base.Y("x-ms-copy-action", "abort");

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// Appends one block to blockEntries for a later CommitBlockList. In the commit body,
    /// WriteBlockListType turns 0, 1 and 2 into Committed, Uncommitted and Latest elements; any
    /// other value throws 202. Duplicate ids are kept.
    /// </summary>
    public void AddBlockEntry(string id, int blockListType) {
      hn(id, "Id must be specified when calling this method.");

      if (!(blockListType >= 0 && blockListType <= 2)) {
        throw new As4Exception(202, "BlockListType must be 0, 1, or 2.");
      }

      BlockEntry entry = new BlockEntry();
      entry.C(id);
      entry.A(blockListType);

      blockEntries.Add((object)entry);
    }

    /// <summary>
    /// Queues a metadata pair. AddMetadataHeaders adds the 'x-ms-meta-' prefix when the headers are
    /// sent. Entries stay until ResetState, FetchBlobProperties or GetContainerProperties clears
    /// the list.
    /// </summary>
    public void AddMetadata(string name, string value) {
      MetadataEntry entry = new MetadataEntry();
      entry.VdV(name);
      entry.VdK(value);

      metadataEntries.Add((object)entry);
    }

    /// <summary>
    /// Kept in queryParameters. ApplyQueryParameters merges these pairs into every request and into
    /// CreateSasToken.
    /// </summary>
    public void AddQueryParameter(string name, string value) {
      this.OT(queryParameters, name, value, false);
    }

    /// <summary>
    /// Appends to an append blob. The data is either the upload source, sent through UploadBody,
    /// or, when CopySourceURL is set, bytes read from that URL. In the copy case, a Range of
    /// '0-1023' becomes x-ms-source-range 'bytes=0-1023'.
    /// </summary>
    public void AppendBlock(string blob) {
      RequireContainer();
      this.XX(blob, "AppendBlob must be specified when calling this method.", true);

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      z("comp", "appendblock");

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      if (copySourceUrl.q() > 0) {
        base.Y("x-ms-copy-source", copySourceUrl.L());
        if (ekn.q() > 0) {
          elb.k("bytes=");
          elb.B(ekn.L());
          base.Y("x-ms-source-range", elb.L());
        }
        this.v(url.L(), 5, "");
      }
      else {
        UploadBody(url.L(), false);
      }
    }

    public void FlushPipeline() {
      oauth.k(true);
      base.VKm(oauth.t());
    }

    /// <summary>
    /// Clears a run of 512-byte pages. byteOffset must be a non-negative multiple of 512 and
    /// pageCount must be at least 1. For byteOffset 1024 and pageCount 3, the last byte is 1024 + 3
    /// * 512 - 1 = 2559, so x-ms-range is bytes=1024-2559.
    /// </summary>
    public void ClearPages(string blob, long byteOffset, long pageCount) {
      RequireContainer();
      this.XX(blob, "PageBlob must be specified when calling this method.", true);

      if (!(byteOffset >= 0L && byteOffset % 512L == 0L)) {
        throw new As4Exception(202, "ByteOffset must be greater than or equal to 0, and a multiple of 512.");
      }

      if (!(pageCount >= 1L)) {
        throw new As4Exception(202, "PageCount must be greater than or equal to 1.");
      }

      TextBuffer url = new TextBuffer();
      long lastByte = byteOffset + pageCount * 512L - 1L;
      BuildUrl(containerName.L(), blob, url);

      z("comp", "page");
      base.Y("x-ms-page-write", "clear");

      elb.C("bytes=%lld-%lld", new object[] { byteOffset, lastByte });

      base.Y("x-ms-range", elb.L());

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// Starts a server-side copy into destBlob. It returns the copy id while the copy is pending
    /// and an empty string otherwise. Without CopySourceURL, the source is srcBlob in Container.
    /// With CopySourceURL set, srcBlob is ignored and only a destination container is required,
    /// taken from destContainer or Container.
    /// </summary>
    public string CopyBlob(string srcBlob, string destBlob, string destContainer) {
      if (copySourceUrl.q() == 0) {
        RequireContainer();
        this.XX(srcBlob, "SrcBlob must be specified when calling this method.", true);
      }
      else if (!(containerName.q() != 0 || ((EmptyArrays)this).A(destContainer) != 0)) {
        throw new As4Exception(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
      }
      this.XX(destBlob, "DestBlob must be specified when calling this method.", true);

      TextBuffer url = new TextBuffer();

      if (copySourceUrl.q() > 0) {
        base.Y("x-ms-copy-source", copySourceUrl.L());
      }
      else {
        // The source URL is always built with https, whatever UseHttps says. The setting is
        // restored in finally even when BuildUrl throws because no account is set.
        bool savedUseHttps = useHttps;
        useHttps = true;
        try {
          BuildUrl(containerName.L(), srcBlob, url);
        }
        finally {
          useHttps = savedUseHttps;
        }

        // A SnapshotTime makes the source that snapshot. The joiner is '&' when BuildUrl has
        // already put a query on the URL, for example a SAS, and '?' otherwise.
        if (snapshotTime.q() > 0) {
          url.B((url.Ix('?') == -1) ? "?snapshot=" : "&snapshot=");
          url.Ju(snapshotTime.L());
        }

        base.Y("x-ms-copy-source", url.L());
      }
      // A non-empty destContainer takes precedence over Container. BuildUrl then refills url for
      // the destination after the source URL has already been passed on as x-ms-copy-source.
      elb.k(((EmptyArrays)this).A(destContainer) > 0 ? destContainer : containerName.L());
      elb.u();
      BuildUrl(elb.L(), destBlob, url);

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      if (sendMetadataOnCopy) {
        AddMetadataHeaders(metadataEntries);
      }
      // Unless base.K is set, If-None-Match: * makes the copy fail when the destination already
      // exists. With base.K set, the IfMatch value is sent instead.
      if (!base.K) {
        base.Y("If-None-Match", "*");
      }
      else {
        ((ContentSource)this).M("If-Match", ifMatch.L());
      }

      this.v(url.L(), 5, "");

      // Copy id, progress and status are read from the response before the pending check, so
      // CopyId and CopyStatus are up to date even when an empty string is returned.
      ReadCopyStatus();

      return copyStatus.z("pending") ? copyId.L() : "";
    }

    /// <summary>
    /// Creates a blob of type 0 (block), 1 (page) or 2 (append), the codes WriteBlobType maps. A
    /// copy source is allowed only for block blobs. A page blob needs a pageBlobSize that is a
    /// non-negative multiple of 512, so 1000 is rejected and 1024 is accepted. For block blobs with
    /// local data, the data size decides between one request and a block upload.
    /// </summary>
    public void PutBlob(string blob, int blobType, long pageBlobSize) {
      RequireContainer();
      this.XX(blob, "Blob must be specified when calling this method.", true);

      if (!(copySourceUrl.q() <= 0 || blobType == 0)) {
        throw new As4Exception(202, "When creating a blob from url, the blob type must be BlockBlob.");
      }

      if (!(blobType >= 0 && blobType <= 2)) {
        throw new As4Exception(202, "BlobType must be 0, 1, or 2.");
      }

      if (!(blobType != 1 || pageBlobSize >= 0L && pageBlobSize % 512L == 0L)) {
        throw new As4Exception(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
      }
      long size = 0L;

      if (blobType == 0 && copySourceUrl.q() == 0) {
        Fs();

        size = this.sY(sourceBytes);

        // Only when the limit is -1 can any size be sent directly, so only that case applies the
        // 5368709120-byte cap.
        if (!(simpleUploadLimit != -1L || !(size > 5368709120L))) {
          TextBuffer message = new TextBuffer();
          message.k("When performing a direct upload,  upload data size cannot be greater than ");
          message.x(5L);
          message.B(" GB.");

          throw new As4Exception(202, message.L());
        }

        // ekp is raised by WriteStreamBlock and set back to 0 by UploadInBlocks after a commit. A
        // non-zero value sends the call straight to UploadInBlocks, before the blob URL is
        // requested.
        if (ekp > 0L) {
          UploadInBlocks(blob, size);
          return;
        }
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      WriteBlobType(blobType, elb);
      base.Y("x-ms-blob-type", elb.L());

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      if (blobType == 1) {
        this.i("x-ms-blob-content-length", pageBlobSize);
      }

      if (sendMetadata) {
        AddMetadataHeaders(metadataEntries);
      }
      if (!base.K) {
        base.Y("If-None-Match", "*");
      }
      else {
        ((ContentSource)this).M("If-Match", ifMatch.L());
      }
      // etag is reset before sending and filled again from the ETag response header afterwards.
      etag.v();

      if (blobType == 0) {
        if (copySourceUrl.q() > 0) {
          base.Y("x-ms-copy-source", copySourceUrl.L());
          this.v(url.L(), 5, "");
          etag.k(this.sX("ETag"));
          return;
        }

        // Over the limit, the blob URL is first requested with an empty body and the content then
        // goes up as blocks. Within the limit, or with the limit at -1, UploadBody sends
        // everything in one request and is allowed to use a temporary file.
        if (!(size <= simpleUploadLimit || simpleUploadLimit == -1L)) {
          this.v(url.L(), 5, "");
          UploadInBlocks(blob, size);
        }
        else {
          UploadBody(url.L(), true);
        }
      }
      else {
        this.v(url.L(), 5, "");
      }
      etag.k(this.sX("ETag"));
    }

    /// <summary>
    /// Creates the container named by Container. Metadata headers are sent only when SendMetadata
    /// is on.
    /// </summary>
    public void CreateContainer() {
      RequireContainer();

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), "", url);

      z("restype", "container");

      if (sendMetadata) {
        AddMetadataHeaders(metadataEntries);
      }

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// Returns the x-ms-snapshot response header. Setting that value as SnapshotTime addresses the
    /// new snapshot in later calls.
    /// </summary>
    public string CreateSnapshot(string blob) {
      RequireContainer();

      this.XX(blob, "Blob must be specified when calling this method.", true);

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      z("comp", "snapshot");

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      if (sendMetadataOnSnapshot) {
        AddMetadataHeaders(metadataEntries);
      }

      this.v(url.L(), 5, "");

      return this.sX("x-ms-snapshot");
    }

    /// <summary>
    /// With SnapshotTime set, only that snapshot is addressed, and deleteAction is neither checked
    /// nor used. Otherwise 0 sends no snapshot header, 1 sends x-ms-delete-snapshots: only, and 2
    /// sends include. DeletePermanently adds deletetype=permanent in both cases.
    /// </summary>
    public void DeleteBlob(string blob, int deleteAction) {
      RequireContainer();
      this.XX(blob, "Blob must be specified when calling this method.", true);

      if (!(snapshotTime.q() != 0 || deleteAction >= 0 && deleteAction <= 2)) {
        throw new As4Exception(202, "DeleteAction must be 0, 1, or 2.");
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      if (snapshotTime.q() > 0) {
        z("snapshot", snapshotTime.L());
      }
      else if (deleteAction >= 1) {
        base.Y("x-ms-delete-snapshots", deleteAction == 1 ? "only" : "include");
      }
      if (deletePermanently) {
        z("deletetype", "permanent");
      }

      this.v(url.L(), 6, "");
    }

    /// <summary>
    /// Deletes up to 256 blobs of Container in one multipart/mixed request to the container's
    /// comp=batch address. Each part is a complete DELETE request with its own date and its own
    /// Authorization value, computed by ComputeAuthorization against that blob's URL.
    /// ParseBatchResponse then matches the response parts to the names in order.
    /// </summary>
    private void BatchDeleteBlobs(string blobList, int deleteAction) {
      RequireContainer();
      this.XX(blobList, "Blob list must be specified when calling this method.", true);

      if (!(deleteAction >= 0 && deleteAction <= 2)) {
        throw new As4Exception(202, "DeleteAction must be 0, 1, or 2.");
      }

      AssertionList names = new AssertionList();
      TextBuffer message = new TextBuffer();

      SplitBlobNames(blobList, names);

      // An empty list gives zero names, because SplitBlobNames returns early, and this check
      // rejects it.
      if (names.Count == 0) {
        throw new As4Exception(202, "Batch delete at least one target blob");
      }
      // 257 names throw code 202 before anything is sent.
      if (names.Count > 256) {
        message.C("Each batch delete request supports a maximum of %d subrequests, but was %d.", new object[] { 256, names.Count });
        throw new As4Exception(202, message.L());
      }

      TextBuffer url = new TextBuffer();
      string container = containerName.L();
      BuildUrl(container, "", url);

      z("restype", "container");
      z("comp", "batch");

      MultipartContent batch = new MultipartContent(null, edu);
      batch.G(names.Count);
      batch.B("multipart/mixed");

      for (int partIndex = 0; partIndex < names.Count; ++partIndex) {
        TextBuffer name = (TextBuffer)names[partIndex];
        AssertionList headers = new AssertionList();
        AssertionList parameters = new AssertionList();
        TextBuffer authorization = new TextBuffer();
        TextBuffer blobUrl = new TextBuffer();
        TextBuffer query = new TextBuffer();
        TextBuffer date = new TextBuffer();
        TextBuffer request = new TextBuffer();

        batch.KP().Add((object)batch.Vdn());
        batch.L(partIndex, "application/http");
        batch.s(partIndex, 4);

        // The permanent-delete pair is put both in the signed parameters and in the request line,
        // so the signature covers the query that is sent.
        if (deletePermanently) {
          this.OT(parameters, "deletetype", "permanent", false);
          query.k("?deletetype=permanent");
        }

        request.s("DELETE /%s/", new object[] { container });

        RequestSigner.q(name.L(), request);

        request.s("%s HTTP/1.1\r\n", new object[] { query.L() });
        // Action 1 adds x-ms-delete-snapshots: only and action 2 adds include. The header is
        // written into the part and into the signed headers.
        if (deleteAction >= 1) {
          string snapshots = (deleteAction == 1) ? "only" : "include";
          request.s("x-ms-delete-snapshots: %s\r\n", new object[] { snapshots });
          this.OT(headers, "x-ms-delete-snapshots", snapshots, false);
        }

        BuildUrl(container, name.L(), blobUrl);

        // emptyBody is true, so ComputeAuthorization gives the signer a length of 0, which matches
        // the 'Content-Length: 0' line each part carries.
        ComputeAuthorization(6, blobUrl.L(), parameters, headers, true, authorization);
        // If headers holds an x-ms-date entry after signing, the first one is copied into the
        // part, so the date sent is the date that was signed.
        for (int headerIndex = 0; headerIndex < headers.Count; ++headerIndex) {
          QueryParameter header = (QueryParameter)headers[headerIndex];
          if (((EmptyArrays)this).C(header.u(), "x-ms-date") == 0) {
            date.k(header.A());
            request.s("x-ms-date: %s\r\n", new object[] { header.A() });
            break;
          }
        }
        request.s("Authorization: %s\r\n", new object[] { authorization.L() });
        request.B("Content-Length: 0\r\n");
        batch.B(partIndex, request.M());
      }

      TextBuffer body = new TextBuffer();
      batch.F();
      body.W(batch.KG());
      // Only the Content-Type header of the multipart object is copied to the outer request, so
      // the boundary declared there is the one used in the body.
      AssertionList batchHeaders = batch.Kj();
      for (int index = 0; index < batchHeaders.Count; ++index) {
        HeaderPair header = (HeaderPair)batchHeaders[index];
        if (header.D("Content-Type")) {
          base.Y(header.i(), header.N());
          break;
        }
      }
      this.v(url.L(), 2, body.L());
      ParseBatchResponse(names);
    }

    /// <summary>
    /// Deletes the container named by Container. The IfMatch and LeaseId values are passed along
    /// with the request.
    /// </summary>
    public void DeleteContainer() {
      RequireContainer();

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), "", url);

      z("restype", "container");
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      this.v(url.L(), 6, "");
    }

    /// <summary>
    /// Downloads from blob at SnapshotTime, with x-ms-range built by sd, and keeps the response
    /// ETag. Fj runs in finally, so it also runs after a failed request, before the data is passed
    /// to L.
    /// </summary>
    public void DownloadSnapshotRange(string blob) {
      RequireContainer();
      this.XX(blob, "Blob must be specified when calling this method.", true);

      TextBuffer url = new TextBuffer();
      TextBuffer range = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      hB("snapshot", snapshotTime.L());

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      sd(range);
      ((ContentSource)this).M("x-ms-range", range.L());

      try {
        this.sa(true);
        this.sM(true);
        etag.v();
        dZ(url.L(), 1, "", false);
        etag.k(this.sX("ETag"));
      }
      finally {
        Fj();
      }
      L(sourceBytes, true);
    }

    /// <summary>
    /// Reads a blob's properties through GetBlobProperties and replaces blobs with that single
    /// item, so index 0 of the per-blob options refers to it afterwards. metadataEntries is rebuilt
    /// from the x-ms-meta- headers. The owner receives one ReportBlob event and one
    /// ReportBlockEntry event per metadata pair.
    /// </summary>
    public void FetchBlobProperties(string blob) {
      RequireContainer();
      this.XX(blob, "Blob must be specified when calling this method.", true);

      ((ContentSource)this).M("If-Match", ifMatch.L());

      // The lease id is passed only for the base blob, not for a snapshot.
      if (snapshotTime.q() == 0) {
        ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      }

      BlobItem item = new BlobItem();
      this.GetBlobProperties(blob, snapshotTime.L(), item);
      ReadCopyStatus();

      appendedBlockCount = ((EmptyArrays)this).q(this.sX("x-ms-blob-committed-block-count"));

      blobs.Clear();
      blobs.Add((object)item);

      metadataEntries.Clear();
      ReadMetadataHeaders(metadataEntries);

      ReportBlob(item.Ng(), item.s(), item.Ns(), item.NL(), item.x(), item.NH(), item.NN(), item.Nv(), item.NK(), item.Nu(), item.NB(), item.Nc());

      for (int index = 0; index < metadataEntries.Count; ++index) {
        MetadataEntry entry = (MetadataEntry)metadataEntries[index];
        this.ReportBlockEntry(containerName.L(), item.Ng(), item.NL(), entry.v(), entry.x());
      }
    }

    /// <summary>
    /// Loads the container's stored access policies into signedIdentifiers and returns the public
    /// access level: 2 for 'container', 1 for 'blob', and 0 for anything else, including a missing
    /// header.
    /// </summary>
    public int GetContainerAccess() {
      RequireContainer();

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), "", url);
      z("restype", "container");
      z("comp", "acl");
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      this.v(url.L(), 1, "");
      signedIdentifiers.Clear();
      ParseSignedIdentifiers();

      return ParsePublicAccess(this.sX("x-ms-blob-public-access"));
    }

    /// <summary>
    /// Replaces containers with one item built from the response headers and rebuilds
    /// metadataEntries. It then reports the container, and each metadata pair with empty blob and
    /// snapshot values, to the owner.
    /// </summary>
    public void GetContainerProperties() {
      RequireContainer();
      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), "", url);

      z("restype", "container");
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      this.v(url.L(), 3, "");

      ContainerItem container = new ContainerItem();
      ReadContainerHeaders(containerName.L(), container);

      containers.Clear();
      metadataEntries.Clear();

      containers.Add((object)container);
      ReadMetadataHeaders(metadataEntries);

      this.ReportContainer(container.E(), container.G(), container.t(), container.B(), container.D());
      for (int index = 0; index < metadataEntries.Count; ++index) {
        MetadataEntry entry = (MetadataEntry)metadataEntries[index];
        this.ReportBlockEntry(container.E(), "", "", entry.v(), entry.x());
      }
    }

    /// <summary>
    /// Builds a shared-key signed SAS URL locally; nothing is sent. Account and AccessKey are
    /// required. Permissions and expiry may be left out only when queryParameters holds a non-empty
    /// 'si' entry naming a stored policy. The resource type sent is 'c' for the container, 'b' for
    /// a blob and 'bs' for a blob snapshot.
    /// </summary>
    public string CreateSasToken(string blob, string permissions, string startTime, string expiryTime) {
      RequireContainer();
      hn(accountName.L(), "The Account property must be set before calling this method.");
      hn(accessKey.L(), "The AccessKey property must be set before calling this method.");

      int identifierIndex = hq(queryParameters, "si");

      if (!(identifierIndex >= 0 && ((EmptyArrays)this).A(((QueryParameter)queryParameters[identifierIndex]).A()) != 0)) {
        hn(permissions, "Permissions must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
        hn(expiryTime, "ExpiryTime must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
      }
      elb.v();

      try {
        TextBuffer resource = new TextBuffer();
        z("sv", apiVersion.L());
        hB("sp", permissions);
        hB("st", startTime);
        hB("se", expiryTime);

        if (((EmptyArrays)this).A(blob) > 0) {
          if (snapshotTime.q() > 0) {
            z("snapshot", snapshotTime.L());
            z("sr", "bs");
          }
          else {
            z("sr", "b");
          }
        }
        else {
          z("sr", "c");
        }
        // The signed resource is 'container' or 'container/blob', for example 'docs/a.txt'.
        resource.k(containerName.L());

        if (((EmptyArrays)this).A(blob) > 0) {
          resource.D('/');
          resource.B(blob);
        }

        // Custom query parameters are added before signing, so they are part of ekw when the
        // signer reads it.
        ApplyQueryParameters(true);

        // The signature is computed over ekw with the account name and key, written into elb, and
        // then added as 'sig'.
        signer.j(accountName.L(), accessKey.L());
        signer.k("blob", resource.L(), ekw, elb);

        z("sig", elb.L());

        // resource is reused to hold the full URL. BuildRequestUrl merges its query with ekw and
        // writes the final URL, which is returned, into elb.
        BuildUrl(containerName.L(), blob, resource);
        BuildRequestUrl(resource.L(), elb);

      }
      finally {
        // ClearRequestState runs whether or not signing succeeds, so the SAS pairs are not carried
        // into the next request.
        ClearRequestState();
      }

      return elb.L();
    }

    public void ReservedOperation(string first, string second) {
      throw new As4Exception(601, "This method is not implemented; it is reserved for future use.");
    }

    /// <summary>
    /// Acquires (0), renews (1), changes (2), releases (3) or breaks (4) a lease, on blob or, when
    /// blob is empty, on the container. Renew, change and release need LeaseId, and change also
    /// needs newLeaseId. Acquire takes a duration of -1 or 15 to 60 seconds, so 10 is rejected.
    /// Break takes -1 or 0 to 60.
    /// </summary>
    public void LeaseBlob(string blob, int leaseAction, string newLeaseId, int duration) {
      if (!(leaseAction >= 0 && leaseAction <= 4)) {
        throw new As4Exception(202, "LeaseAction must be 0, 1, 2, 3, or 4.");
      }

      if (!(leaseAction < 1 || leaseAction > 3 || leaseId.q() != 0)) {
        throw new As4Exception(202, "The LeaseId property must be set before calling this method with a LeaseAction of 1, 2, or 3.");
      }

      if (!(leaseAction != 2 || ((EmptyArrays)this).A(newLeaseId) != 0)) {
        throw new As4Exception(202, "When LeaseAction is 2, NewLeaseId must be specified.");
      }

      if (!(leaseAction != 0 || duration == -1 || duration >= 15 && duration <= 60)) {
        throw new As4Exception(202, "When LeaseAction is 0, Duration must be -1 (infinite), or a number of seconds in the range 15 to 60.");
      }

      if (!(leaseAction != 4 || duration == -1 || duration >= 0 && duration <= 60)) {
        throw new As4Exception(202, "When LeaseAction is 4, Duration must be -1 (unspecified), or a number of seconds in the range 0 to 60.");
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      z("comp", "lease");
      WriteLeaseAction(leaseAction, elb);
      base.Y("x-ms-lease-action", elb.L());
      // An empty blob name makes this a container lease (restype=container). If-Match is sent only
      // for blob leases.
      if (((EmptyArrays)this).A(blob) == 0) {
        z("restype", "container");
      }
      else {
        ((ContentSource)this).M("If-Match", ifMatch.L());
      }
      // The current lease id goes out for renew, change and release. Acquire and change propose
      // newLeaseId, and only acquire sends a duration.
      if (leaseAction >= 1 && leaseAction <= 3) {
        base.Y("x-ms-lease-id", leaseId.L());
      }
      if (leaseAction == 0 || leaseAction == 2) {
        ((ContentSource)this).M("x-ms-proposed-lease-id", newLeaseId);
      }
      if (leaseAction == 0) {
        E("x-ms-lease-duration", duration);
      }
      if (leaseAction == 4 && duration != -1) {
        E("x-ms-lease-break-period", duration);
      }
      this.v(url.L(), 5, "");
      // After the call, leaseId follows the lease: acquire and renew take x-ms-lease-id from the
      // response, change uses newLeaseId, release clears it, and break leaves it as it was.
      if (leaseAction <= 1) {
        leaseId.k(this.sX("x-ms-lease-id"));
      }
      else if (leaseAction == 2) {
        leaseId.k(newLeaseId);
      }
      else if (leaseAction == 3) {
        leaseId.v();
      }

      leaseBreakPeriod = leaseAction == 4 ? P(this.sX("x-ms-lease-time")) : -1;
    }

    /// <summary>
    /// Lists one page of blobs in Container, filtered by Prefix and Delimiter. The include flags
    /// form a comma list in a fixed order (deleted, metadata, snapshots, uncommittedblobs), so
    /// metadata plus snapshots gives 'metadata,snapshots'. Afterwards Marker holds NextMarker or is
    /// emptied, so a caller repeats the call until Marker is empty.
    /// </summary>
    public void ListBlobs() {
      RequireContainer();

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), "", url);

      z("restype", "container");
      z("comp", "list");
      hB("marker", marker.L());
      hB("prefix", prefix.L());
      hB("delimiter", delimiter.L());
      this.Y((maxResults > 0), "maxresults", maxResults);

      StringList include = new StringList();
      if (includeSoftDeleted) {
        include.j("deleted");
      }
      if (includeMetadata) {
        include.j("metadata");
      }
      if (includeSnapshots) {
        include.j("snapshots");
      }
      if (includeUncommittedBlobs) {
        include.j("uncommittedblobs");
      }
      C(include, ",", elb);
      hB("include", elb.L());

      this.v(url.L(), 1, "");

      // When base.H is set and a marker is in use, the new page is added to blobs instead of
      // replacing it.
      if (!(base.H && marker.q() != 0)) {
        blobs.Clear();
      }

      // Prefixes from earlier pages are kept only when StorePrefixList is on and the call
      // continues from a marker.
      if (!(storePrefixList && marker.q() != 0)) {
        prefixes.B();
      }

      ParseBlobListing();

      if (!F("/EnumerationResults/NextMarker", marker)) {
        marker.v();
      }
    }

    /// <summary>
    /// Reads the blob's block list through comp=blocklist, using the query form of the type:
    /// committed (0), uncommitted (1) or all (2). blockEntries is then rebuilt by ParseBlockList.
    /// With SnapshotTime set, the snapshot is queried and blockListType is neither checked nor
    /// sent.
    /// </summary>
    public void PutBlockList(string blob, int blockListType) {
      RequireContainer();
      this.XX(blob, "BlockBlob must be specified when calling this method.", true);

      if (!(snapshotTime.q() != 0 || blockListType >= 0 && blockListType <= 2)) {
        throw new As4Exception(202, "BlockListType must be 0, 1, or 2.");
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      z("comp", "blocklist");

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      if (snapshotTime.q() > 0) {
        z("snapshot", snapshotTime.L());
      }
      else {
        WriteBlockListType(blockListType, true, elb);
        z("blocklisttype", elb.L());
      }

      this.v(url.L(), 1, "");

      ParseBlockList();
    }

    /// <summary>
    /// Lists one page of the account's containers, paging with ContainerMarker the same way
    /// ListBlobs pages with Marker. Include order is metadata, deleted, system. Container is not
    /// needed.
    /// </summary>
    public void ListContainers() {

      TextBuffer url = new TextBuffer();
      StringList include = new StringList();
      BuildUrl("", "", url);

      z("comp", "list");
      hB("marker", containerMarker.L());
      hB("prefix", prefix.L());
      this.Y((maxResults > 0), "maxresults", maxResults);

      if (includeMetadata) {
        include.j("metadata");
      }
      if (includeSoftDeleted) {
        include.j("deleted");
      }
      if (includeSystemContainers) {
        include.j("system");
      }
      C(include, ",", elb);
      hB("include", elb.L());

      this.v(url.L(), 1, "");

      if (!(base.H && containerMarker.q() != 0)) {
        containers.Clear();
      }
      ParseContainerListing();
      if (!F("/EnumerationResults/NextMarker", containerMarker)) {
        containerMarker.v();
      }
    }

    /// <summary>
    /// Loads the page ranges of a page blob into pageRanges, optionally at SnapshotTime and against
    /// PreviousSnapshot. A Range of '0-4095' narrows the request to x-ms-range bytes=0-4095.
    /// </summary>
    public void ListPageRanges(string blob) {
      RequireContainer();
      this.XX(blob, "PageBlob must be specified when calling this method.", true);

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);

      z("comp", "pagelist");
      hB("snapshot", snapshotTime.L());
      hB("prevsnapshot", previousSnapshot.L());

      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      if (ekn.q() > 0) {
        elb.k("bytes=");
        elb.B(ekn.L());
        ((ContentSource)this).M("x-ms-range", elb.L());
      }

      this.v(url.L(), 1, "");

      ParsePageList();
    }

    /// <summary>
    /// Uploads the configured data as one block and returns the block id as sent, which is encoded
    /// when EncodeBlockIds is on. With AutoAddBlocks on, the id as given is also recorded in
    /// blockEntries as uncommitted.
    /// </summary>
    public string StageBlock(string blob, string blockId) {
      RequireContainer();
      this.XX(blob, "BlockBlob must be specified when calling this method.", true);
      hn(blockId, "BlockId must be specified when calling this method.");

      PutBlockCore(blob, blockId, elb, (ByteBuffer)null, false);

      return elb.L();
    }

    /// <summary>
    /// Stages a block copied from sourceUrl. CopySourceURL holds the URL only during the call and
    /// is emptied in finally, so a later PutBlob or CopyBlob does not pick it up. A CopySourceRange
    /// value limits the bytes copied.
    /// </summary>
    private string PutBlockFromUrl(string blob, string blockId, string sourceUrl) {
      RequireContainer();
      this.XX(blob, "BlockBlob must be specified when calling this method.", true);
      hn(blockId, "BlockId must be specified when calling this method.");
      hn(sourceUrl, "The CopySourceURL property must be set before calling this method.");

      copySourceUrl.k(sourceUrl);
      try {
        PutBlockCore(blob, blockId, elb, (ByteBuffer)null, true);
      } finally {
        copySourceUrl.k("");
      }

      return elb.L();
    }

    /// <summary>
    /// Commits blockEntries, or the entries parsed from blockList when that is non-empty, as the
    /// blob's content. The existing blob's properties and metadata are read first so the commit can
    /// carry them over. An existing blob of another type is rejected with 604.
    /// </summary>
    public void CommitBlockList(string blob, string blockList) {
      RequireContainer();
      this.XX(blob, "BlockBlob must be specified when calling this method.", true);

      try {
        // ekx marks an open block-upload session, and while it is true ExecuteRequest skips FO()
        // in its finally block. The check keeps FO() from running a second time when
        // UploadInBlocks has already opened the session.
        if (!ekx) {
          ekx = true;
          FO();
        }

        TextBuffer savedHeaders = new TextBuffer();
        BlobItem existing = new BlobItem();
        AssertionList existingMetadata = new AssertionList();

        ((ContentSource)this).M("If-Match", ifMatch.L());

        // Custom RequestHeaders are held back during the property lookup and put back for the
        // commit. Any lookup error is swallowed and leaves existing empty, which is the path taken
        // for a blob that does not exist yet.
        savedHeaders.IE(requestHeaders);
        requestHeaders.v();
        try {
          this.GetBlobProperties(blob, "", existing);
          ReadMetadataHeaders(existingMetadata);
        }
        catch (Exception) {
        }

        requestHeaders.IE(savedHeaders);

        // Rejects the commit only when the lookup returned a name and the value in ReportBlob's
        // blobType position is not 0. A new blob passes.
        if (!(((EmptyArrays)this).A(existing.Ng()) <= 0 || existing.Ns() == 0)) {
          throw new As4Exception(604, "The specified blob is not a block blob.");
        }

        // A non-empty blockList replaces blockEntries. An empty one keeps the entries already
        // queued, which is how UploadInBlocks commits the blocks it has staged.
        ParseBlockListString(blockList);

        TextBuffer url = new TextBuffer();
        BuildUrl(containerName.L(), blob, url);

        z("comp", "blocklist");

        ((ContentSource)this).M("If-Match", ((EmptyArrays)this).A(existing.NK()) > 0 ? existing.NK() : ifMatch.L());

        // With SendMetadataOnPutBlockList on, the queued metadataEntries are sent; otherwise the
        // existing blob's metadata is sent again.
        AddMetadataHeaders(sendMetadataOnPutBlockList ? metadataEntries : existingMetadata);

        if (existing.NB()) {
          ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
        }
        // The existing blob's six content headers are sent only when RequestHeaders contains no
        // 'x-ms-blob-' header of its own.
        if (!requestHeaders.Io("x-ms-blob-")) {
          ((ContentSource)this).M("x-ms-blob-cache-control", existing.F());
          ((ContentSource)this).M("x-ms-blob-content-disposition", existing.E());
          ((ContentSource)this).M("x-ms-blob-content-encoding", existing.W());
          ((ContentSource)this).M("x-ms-blob-content-language", existing.j());
          ((ContentSource)this).M("x-ms-blob-content-md5", existing.Y());
          ((ContentSource)this).M("x-ms-blob-content-type", existing.NH());
        }
        // The body is a BlockList XML document with one element per entry, named Committed,
        // Uncommitted or Latest by its type. With EncodeBlockIds on, each id is passed through
        // block.B before it is written.
        E();
        base.w.N("BlockList", "");
        TextBuffer elementName = new TextBuffer();
        for (int index = 0; index < blockEntries.Count; ++index) {
          BlockEntry block = (BlockEntry)blockEntries[index];
          WriteBlockListType(block.N(), false, elementName);

          if (encodeBlockIds) {
            block.B(elb);
            u(elementName.L(), elb.L());
          }
          else {
            u(elementName.L(), block.A());
          }
        }

        base.w.sg();
        base.w.sf();

        etag.v();
        this.v(url.L(), 5, base.w.N());
        etag.k(this.sX("ETag"));
      }
      finally {
        // ekx is cleared and request state is wiped even when the commit throws.
        ekx = false;
        ClearRequestState();
      }
    }

    /// <summary>
    /// Works out the destination and source byte ranges for a page write copied from CopySourceURL.
    /// With Range '100-199' and writeOffset 512, sourceStart is 100 and length is 199 - 100 + 1 =
    /// 100, giving range bytes=512-611 and sourceRange bytes=100-199.
    /// </summary>
    private void BuildCopyRanges(long writeOffset, TextBuffer range, TextBuffer sourceRange) {
      long sourceStart = 0L;
      long length = 0L;

      if (ekn.q() > 0) {
        int dash = ekn.Ix('-');
        // A dash at position 0, as in '-199', or no dash at all throws 202.
        if (!(dash > 0)) {
          throw new As4Exception(202, "The Range property's value is not formatted correctly.");
        }
        TextBuffer number = new TextBuffer();
        number.IE(ekn);
        number.i(0, dash);
        sourceStart = number.G();
        if (ekn.q() > dash + 1) {
          number.k(ekn.JA(dash + 1));
          length = number.G() - sourceStart + 1L;
          // '200-100' gives a length of 100 - 200 + 1 = -99 and throws.
          if (!(length > 0L)) {
            throw new As4Exception(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
          }
        }
      }

      // A zero length is the source blob's size less the start. FetchBlobProperties is pointed at the
      // source's container for the lookup, and the Container property is set back afterwards.
      if (length == 0L) {
        TextBuffer sourceUrl = new TextBuffer();
        RcX.u(copySourceUrl.L(), sourceUrl);
        TextBuffer sourceContainer = new TextBuffer();
        TextBuffer sourceBlob = new TextBuffer();
        ContentSource.OV(sourceUrl.L(), sourceContainer, sourceBlob, true);
        string savedContainer = containerName.L();
        containerName.k(sourceContainer.L());
        try {
          FetchBlobProperties(sourceBlob.L());
        } finally {
          containerName.k(savedContainer);
        }
        if (blobs.Count == 0) {
          TextBuffer message = new TextBuffer();
          message.C("Cannot get info from this url [%s]: ", new object[] { copySourceUrl.L() });
          throw new As4Exception(202, message.L());
        }
        BlobItem source = (BlobItem)blobs[0];
        length = source.x() - sourceStart;
      }

      range.C("bytes=%lld-%lld", new object[] { writeOffset, writeOffset + length - 1L });
      sourceRange.C("bytes=%lld-%lld", new object[] { sourceStart, sourceStart + length - 1L });
    }

    /// <summary>
    /// Writes pages starting at writeOffset, which must be a non-negative multiple of 512. With
    /// local data, the range comes from the data size: 1024 bytes at offset 512 give
    /// bytes=512-1535. With CopySourceURL set, BuildCopyRanges supplies both ranges.
    /// </summary>
    public void PutPage(string blob, long writeOffset) {
      RequireContainer();
      this.XX(blob, "PageBlob must be specified when calling this method.", true);

      if (!(writeOffset >= 0L && writeOffset % 512L == 0L)) {
        throw new As4Exception(202, "WriteOffset must be greater than or equal to 0, and a multiple of 512.");
      }

      TextBuffer range = new TextBuffer();
      TextBuffer sourceRange = new TextBuffer();
      if (copySourceUrl.q() == 0) {
        Fs();
        long length = this.sY(sourceBytes);
        range.C("bytes=%lld-%lld", new object[] { writeOffset, writeOffset + length - 1L });
      }
      else {
        BuildCopyRanges(writeOffset, range, sourceRange);
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      z("comp", "page");
      base.Y("x-ms-page-write", "update");
      base.Y("x-ms-range", range.L());
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      if (copySourceUrl.q() > 0) {
        base.Y("x-ms-copy-source", copySourceUrl.L());
        base.Y("x-ms-source-range", sourceRange.L());
        this.v(url.L(), 5, "");
      }
      else {
        UploadBody(url.L(), false);
      }
    }

    /// <summary>
    /// Sends a request with the named HTTP method to a blob, to a container, or to the account root
    /// when both are empty. The response is then passed to L with sourceBytes, and the ETag is
    /// kept. Only GET, HEAD, POST, PUT and DELETE are accepted. A blob name without Container
    /// throws 202.
    /// </summary>
    public void DownloadBlob(string httpMethod, string blob, string body) {
      if (containerName.q() == 0 && ((EmptyArrays)this).A(blob) > 0) {
        throw new As4Exception(202, "The Container property must be set if Blob is non-empty.");
      }

      int method = this.B(httpMethod, 1);
      bool valid = method == 1 || method == 3 || method == 2 || method == 5 || method == 6;
      if (!valid) {
        throw new As4Exception(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      // SnapshotTime is applied only when a blob name is given.
      if (((EmptyArrays)this).A(blob) > 0) {
        hB("snapshot", snapshotTime.L());
      }
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      this.j(false, -1L, false);
      etag.v();
      dZ(url.L(), method, body, false);
      L(sourceBytes, false);
      etag.k(this.sX("ETag"));

      if (base.i()) {
        TextBuffer response = new TextBuffer();
        sC(response);
        VKZ(response);
      }
    }

    /// <summary>
    /// Replaces the container's public access level and its stored policies. publicAccess 0 sends
    /// no x-ms-blob-public-access header, 1 sends 'blob' and 2 sends 'container'. signedIdentifiers
    /// becomes a SignedIdentifiers XML document; each SignedIdentifier holds an Id and an
    /// AccessPolicy with Start, Expiry and Permission.
    /// </summary>
    public void SetContainerAccessPolicy(int publicAccess) {
      RequireContainer();

      if (!(publicAccess >= 0 && publicAccess <= 2)) {
        throw new As4Exception(202, "PublicAccess must be 0, 1, or 2.");
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), "", url);
      z("restype", "container");
      z("comp", "acl");
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());

      if (publicAccess > 0) {
        base.Y("x-ms-blob-public-access", publicAccess == 1 ? "blob" : "container");
      }

      E();
      base.w.N("SignedIdentifiers", "");
      for (int index = 0; index < signedIdentifiers.Count; ++index) {
        SignedIdentifier identifier = (SignedIdentifier)signedIdentifiers[index];
        base.w.N("SignedIdentifier", "");
        u("Id", identifier.M());
        base.w.N("AccessPolicy", "");
        u("Start", identifier.q());
        u("Expiry", identifier.L());
        u("Permission", identifier.v());
        base.w.sg();
        base.w.sg();
      }
      base.w.sg();
      base.w.sf();

      this.v(url.L(), 5, base.w.N());
    }

    /// <summary>
    /// Restores a soft-deleted blob in Container through comp=undelete.
    /// </summary>
    public void UndeleteBlob(string blob) {
      RequireContainer();
      this.XX(blob, "Blob must be specified when calling this method.", true);

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      z("comp", "undelete");

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// Restores a soft-deleted container chosen by name and version. The Container property is
    /// neither used nor changed.
    /// </summary>
    public void UndeleteContainer(string container, string version) {
      this.XX(container, "Container must be specified when calling this method.", true);

      TextBuffer url = new TextBuffer();
      BuildUrl(container, "", url);
      z("restype", "container");
      z("comp", "undelete");
      base.Y("x-ms-deleted-container-name", container);
      base.Y("x-ms-deleted-container-version", version);

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// Sends the content properties held by the matching item in blobs, found by FindBlob. A
    /// listing or FetchBlobProperties must have loaded that item first, otherwise code 604 is
    /// thrown. All six content headers come from the item, so edits made through options such as
    /// BlobCacheControl are what gets sent.
    /// </summary>
    public void SetBlobProperties(string blob) {
      RequireContainer();
      this.XX(blob, "Blob must be specified when calling this method.", true);

      BlobItem item = FindBlob(blob);
      if (item == null) {
        TextBuffer message = new TextBuffer();
        message.k("Could not find an item in the Blob");
        message.B("s collection property");
        message.B(" with the specified blob name.");
        throw new As4Exception(604, message.L());
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      z("comp", "properties");
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());
      ((ContentSource)this).M("x-ms-blob-cache-control", item.F());
      ((ContentSource)this).M("x-ms-blob-content-disposition", item.E());
      ((ContentSource)this).M("x-ms-blob-content-encoding", item.W());
      ((ContentSource)this).M("x-ms-blob-content-language", item.j());
      ((ContentSource)this).M("x-ms-blob-content-md5", item.Y());
      ((ContentSource)this).M("x-ms-blob-content-type", item.NH());

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// Replaces the metadata of a blob, or of the container when blob is empty (restype=container),
    /// with metadataEntries. Unlike SetBlobProperties, the blob name is optional here.
    /// </summary>
    public void SetBlobMetadata(string blob) {
      RequireContainer();

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      this.B(((EmptyArrays)this).A(blob) == 0, "restype", "container");
      z("comp", "metadata");
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      AddMetadataHeaders(metadataEntries);

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// newSize -1 keeps the current size; any other value must be a non-negative multiple of 512.
    /// sequenceNumAction 1 sends increment, 2 sends update and 3 sends max, with newSequenceNum
    /// required to be non-negative for 2 and 3. Action 0 sends no sequence header.
    /// </summary>
    public void ResizePageBlob(string blob, long newSize, int sequenceNumAction, long newSequenceNum) {
      RequireContainer();
      this.XX(blob, "PageBlob must be specified when calling this method.", true);

      if (!(newSize == -1L || newSize >= 0L && newSize % 512L == 0L)) {
        throw new As4Exception(202, "NewSize must be -1, or a value that is greater than or equal to 0 and a multiple of 512.");
      }
      if (!(sequenceNumAction >= 0 && sequenceNumAction <= 3)) {
        throw new As4Exception(202, "SequenceNumAction must be 0, 1, 2, or 3.");
      }
      if (!(sequenceNumAction < 2 || newSequenceNum >= 0L)) {
        throw new As4Exception(202, "When SequenceNumAction is 2 or 3, NewSequenceNum must be a value in the range 0 to 2^63 - 1.");
      }

      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      z("comp", "properties");
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());
      ((ContentSource)this).M("If-Match", ifMatch.L());

      if (newSize != -1L) {
        this.i("x-ms-blob-content-length", newSize);
      }
      if (sequenceNumAction != 0) {
        WriteSequenceNumberAction(sequenceNumAction, elb);
        base.Y("x-ms-sequence-number-action", elb.L());
        if (sequenceNumAction >= 2) {
          this.i("x-ms-blob-sequence-number", newSequenceNum);
        }
      }

      this.v(url.L(), 5, "");
    }

    /// <summary>
    /// Turns each entry into a metadata header: 'color' becomes x-ms-meta-color. A name that
    /// already passes the 'x-ms-meta-' check is used as it is, so the prefix is never added twice.
    /// </summary>
    private void AddMetadataHeaders(AssertionList entries) {
      TextBuffer headerName = new TextBuffer();
      for (int index = 0; index < entries.Count; ++index) {
        MetadataEntry entry = (MetadataEntry)entries[index];
        headerName.k(entry.v());
        if (!headerName.IW("x-ms-meta-")) {
          headerName.k("x-ms-meta-");
          headerName.B(entry.v());
        }
        base.Y(headerName.L(), entry.x());
      }
    }

    private void BuildUrl(string container, string blob, TextBuffer url) {
      if (accountName.q() == 0) {
        throw new As4Exception(603, "Account must be set.");
      }

      url.k(useHttps ? "https://" : "http://");
      url.B(accountName.L());
      url.B(".blob");
      url.B(endpointSuffix.L());
      url.D('/');

      if (((EmptyArrays)this).A(container) > 0) {
        url.B(container);
        if (((EmptyArrays)this).A(blob) > 0) {
          url.D('/');
          RequestSigner.q(blob, url);
        }
      }

      AppendSharedAccessSignature(url);
    }

    /// <summary>
    /// Rebuilds the raw response as one multipart message and expects one part per requested blob,
    /// in request order. Each part's status line is split at its spaces: in 'HTTP/1.1 202 Accepted'
    /// the spaces are at 8 and 12, so the status code lies between 9 and 12 and the reason follows.
    /// Every status other than 202 is passed to l and collected, and a single 600 listing every
    /// failed blob is thrown after all parts are checked.
    /// </summary>
    private void ParseBatchResponse(AssertionList blobNames) {
      MultipartContent multipart = new MultipartContent(null, edu);
      TextBuffer raw = new TextBuffer();
      multipart.G(256);

      raw.B(string.Concat(new string[] { this.KB(), "\r\n", this.KY(), "\r\n", StringHelper.qp(Kx()) }));
      multipart.Kj(raw.M());
      multipart.P();

      int partCount = multipart.Kq();
      TextBuffer errors = new TextBuffer();
      // A part count that differs from the name count throws code 0 before any part is examined.
      if (partCount != blobNames.Count) {
        errors.C("Batch delete mismatch: expected %d, got %d.", new object[] { partCount, blobNames.Count });
        throw new As4Exception(0, errors.L());
      }

      bool failed = false;
      for (int partIndex = 0; partIndex < multipart.Kq(); ++partIndex) {
        TextBuffer blobName = (TextBuffer)blobNames[partIndex];
        TextBuffer statusLine = new TextBuffer();
        ContentPart part = multipart.Ki(partIndex);
        statusLine.W(part.wj());

        TextBuffer statusCode = new TextBuffer();
        TextBuffer reason = new TextBuffer();
        int firstSpace = statusLine.Ix(' ');
        int secondSpace = statusLine.M(' ', firstSpace + 1);
        int lineEnd = statusLine.IF("\r\n");
        statusCode.IE(statusLine);
        reason.IE(statusLine);
        statusCode.i(firstSpace + 1, secondSpace);
        reason.i(secondSpace + 1, lineEnd);

        if (statusCode.F() != 202) {
          errors.s("Failed to delete blob '%s'. Details: %s %s.\n", new object[] { blobName.L(), statusCode.L(), reason.L() });
          l(statusCode.F(), errors.L());
          failed = true;
        }
      }

      if (failed) {
        throw new As4Exception(600, errors.L());
      }
    }

    /// <summary>
    /// Splits the comma list into names. An empty list leaves names as it was, a list that yields
    /// no items throws 'Malformed', and any empty name throws 202.
    /// </summary>
    private void SplitBlobNames(string blobList, AssertionList names) {
      if (((EmptyArrays)this).A(blobList) == 0) {
        return;
      }

      StringList items = new StringList();
      this.i(blobList, ",", items, false, false, true);
      if (items.k() == 0) {
        throw new As4Exception(202, "Malformed blob list string.");
      }

      names.Clear();
      for (int index = 0; index < items.k(); ++index) {
        TextBuffer name = new TextBuffer();
        name.k(items.E(index));
        if (!(name.q() > 0)) {
          throw new As4Exception(202, "Blob name can not be empty.");
        }
        names.Add((object)name);
      }
    }

    /// <summary>
    /// Parses items split by blockListSeparator, each starting with a type prefix followed by an
    /// id: 'C:' committed (0), 'U:' uncommitted (1) or 'L:' latest (2). 'C:aa,U:bb' gives two
    /// entries; 'X:aa' throws, and so does a bare 'C:', whose length is only 2. blockEntries is
    /// replaced only after the split has produced items.
    /// </summary>
    private void ParseBlockListString(string blockList) {
      if (((EmptyArrays)this).A(blockList) == 0) {
        return;
      }

      StringList items = new StringList();
      this.i(blockList, blockListSeparator.L(), items, false, false, true);
      if (items.k() == 0) {
        throw new As4Exception(202, "Malformed block list string.");
      }

      blockEntries.Clear();
      for (int index = 0; index < items.k(); ++index) {
        string item = items.E(index);
        int listType;
        if (pT("C:", item, 2) == 0) {
          listType = 0;
        }
        else if (pT("U:", item, 2) == 0) {
          listType = 1;
        }
        else if (pT("L:", item, 2) == 0) {
          listType = 2;
        }
        else {
          throw new As4Exception(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
        }

        if (!(((EmptyArrays)this).A(item) > 2)) {
          throw new As4Exception(202, "Malformed block string; each item must include a block Id.");
        }
        this.AddBlockEntry(StringHelper.SD(item, 2), listType);
      }
    }

    /// <summary>
    /// Returns the first item whose value in ReportBlob's snapshot position is empty and whose name
    /// matches, so snapshots in a listing are never chosen. Returns null when no item matches.
    /// </summary>
    private BlobItem FindBlob(string name) {
      for (int index = 0; index < blobs.Count; ++index) {
        BlobItem blob = (BlobItem)blobs[index];
        if (((EmptyArrays)this).A(blob.NL()) == 0 && ((EmptyArrays)this).C(name, blob.Ng()) == 0) {
          return blob;
        }
      }
      return null;
    }

    /// <summary>
    /// Reformats value from inputFormat into the DateFormat pattern. When DateFormat or value is
    /// empty, the text is returned unchanged. Callers pass an input pattern for RFC 1123 HTTP
    /// dates.
    /// </summary>
    private string FormatDate(string value, string inputFormat, TextBuffer outputFormat) {
      if (outputFormat.q() != 0 && value.Length != 0) {
        TimestampFormatter formatter = new TimestampFormatter(value, inputFormat);
        return formatter.j(outputFormat.L());
      }
      return value;
    }

    /// <summary>
    /// Requests the properties of blob, or of one of its snapshots, and fills item from the
    /// response headers through ReadBlobHeaders.
    /// </summary>
    protected internal void GetBlobProperties(string blob, string snapshot, BlobItem item) {
      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      hB("snapshot", snapshot);
      this.v(url.L(), 3, "");
      ReadBlobHeaders(blob, snapshot, item);
    }

    /// <summary>
    /// Reverse of WriteBlobType: 'AppendBlob' gives 2, 'PageBlob' gives 1, and anything else,
    /// including an empty header, gives 0.
    /// </summary>
    private int ParseBlobType(string value) {
      if (((EmptyArrays)this).C(value, "AppendBlob") == 0) {
        return 2;
      }
      if (((EmptyArrays)this).C(value, "PageBlob") == 0) {
        return 1;
      }
      return 0;
    }

    private void WriteBlobType(int blobType, TextBuffer result) {
      switch (blobType) {
        case 2:
          result.k("AppendBlob");
          break;
        case 1:
          result.k("PageBlob");
          break;
        default:
          result.k("BlockBlob");
          break;
      }
    }

    /// <summary>
    /// The query form is lower case and uses 'all' for 2. The XML form used in commit bodies is
    /// capitalised and uses 'Latest' for 2.
    /// </summary>
    private void WriteBlockListType(int blockListType, bool forQuery, TextBuffer result) {
      switch (blockListType) {
        case 2:
          result.k(forQuery ? "all" : "Latest");
          break;
        case 1:
          result.k(forQuery ? "uncommitted" : "Uncommitted");
          break;
        default:
          result.k(forQuery ? "committed" : "Committed");
          break;
      }
    }

    /// <summary>
    /// Lease action codes 0 to 4 become acquire, renew, change, release and break. Any other value
    /// falls through to acquire, though LeaseBlob has already rejected such values.
    /// </summary>
    private void WriteLeaseAction(int leaseAction, TextBuffer result) {
      switch (leaseAction) {
        case 4:
          result.k("break");
          break;
        case 3:
          result.k("release");
          break;
        case 2:
          result.k("change");
          break;
        case 1:
          result.k("renew");
          break;
        default:
          result.k("acquire");
          break;
      }
    }

    /// <summary>
    /// Maps x-ms-lease-state text to 4 (broken), 3 (breaking), 2 (expired) or 1 (leased), and any
    /// other text to 0.
    /// </summary>
    private int ParseLeaseState(string value) {
      if (((EmptyArrays)this).C(value, "broken") == 0) {
        return 4;
      }
      if (((EmptyArrays)this).C(value, "breaking") == 0) {
        return 3;
      }
      if (((EmptyArrays)this).C(value, "expired") == 0) {
        return 2;
      }
      if (((EmptyArrays)this).C(value, "leased") == 0) {
        return 1;
      }
      return 0;
    }

    private int ParsePublicAccess(string value) {
      if (((EmptyArrays)this).C(value, "container") == 0) {
        return 2;
      }
      if (((EmptyArrays)this).C(value, "blob") == 0) {
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Action 0 empties result; ResizePageBlob never sends that value.
    /// </summary>
    private void WriteSequenceNumberAction(int action, TextBuffer result) {
      switch (action) {
        case 3:
          result.k("max");
          break;
        case 2:
          result.k("update");
          break;
        case 1:
          result.k("increment");
          break;
        default:
          result.v();
          break;
      }
    }

    /// <summary>
    /// Adds one SignedIdentifier for each child of /SignedIdentifiers, indexed from 1. Id is read
    /// for each child, while Expiry, Permission and Start are set only when present. Nothing is
    /// added when the element is missing.
    /// </summary>
    private void ParseSignedIdentifiers() {
      if (!base.v("/SignedIdentifiers")) {
        return;
      }

      int count = F();
      for (int index = 1; index <= count; ++index) {
        SignedIdentifier identifier = new SignedIdentifier();
        W("/SignedIdentifiers", index, "/Id");
        identifier.B(o());
        if (G("/SignedIdentifiers", index, "/AccessPolicy/Expiry")) {
          identifier.k(o());
        }
        if (G("/SignedIdentifiers", index, "/AccessPolicy/Permission")) {
          identifier.F(o());
        }
        if (G("/SignedIdentifiers", index, "/AccessPolicy/Start")) {
          identifier.G(o());
        }
        signedIdentifiers.Add((object)identifier);
      }
    }

    /// <summary>
    /// Fills item from the response headers of a properties call. The boolean fields compare exact
    /// text: 'true' for tier inferred, 'locked' for lease status and 'infinite' for lease duration.
    /// The sequence number is read only when the type value is 1, which ParseBlobType gives for
    /// PageBlob.
    /// </summary>
    private void ReadBlobHeaders(string blob, string snapshot, BlobItem item) {
      item.N();
      item.j(this.sX("x-ms-access-tier"));
      item.x(this.sX("x-ms-access-tier-change-time"));
      item.F(this.j("true", this.sX("x-ms-access-tier-inferred")) == 0);
      item.N(this.sX("x-ms-archive-status"));
      item.q(this.sX("Cache-Control"));
      item.t(containerName.L());
      item.B(this.sX("Content-Disposition"));
      item.W(this.sX("Content-Encoding"));
      item.i(this.sX("Content-Language"));
      item.A(((EmptyArrays)this).q(this.sX("Content-Length")));
      item.Y(this.sX("Content-MD5"));
      item.v(this.sX("Content-Type"));
      item.G(this.sX("x-ms-creation-time"));
      item.z(this.sX("ETag"));
      item.xj(this.j("locked", this.sX("x-ms-lease-status")) == 0);
      item.xx(this.j("infinite", this.sX("x-ms-lease-duration")) == 0);
      item.xF(ParseLeaseState(this.sX("x-ms-lease-state")));
      item.xq(FormatDate(this.sX("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
      item.xt(blob);
      item.xB(snapshot);
      item.xW(ParseBlobType(this.sX("x-ms-blob-type")));
      if (item.Ns() == 1) {
        item.xO(((EmptyArrays)this).q(this.sX("x-ms-blob-sequence-number")));
      }
    }

    /// <summary>
    /// Walks /EnumerationResults/Blobs, whose children are Blob or BlobPrefix elements. Each Blob
    /// becomes a BlobItem built from whichever properties are present, is appended to blobs and is
    /// reported; with IncludeMetadata on, its metadata pairs are reported as well, except
    /// x-ms-invalid-name entries. Each BlobPrefix is reported and, with StorePrefixList on, kept in
    /// prefixes.
    /// </summary>
    private void ParseBlobListing() {
      TextBuffer listContainer = new TextBuffer();
      // The container name given in the listing takes precedence, and Container is the fallback.
      if (!A("/EnumerationResults", "ContainerName", listContainer)) {
        listContainer.IE(containerName);
      }
      base.N("/EnumerationResults/Blobs");
      int count = F();
      TextBuffer path = new TextBuffer();
      for (int index = 1; index <= count; ++index) {
        base.r("/EnumerationResults/Blobs", index);
        if (((EmptyArrays)this).C("Blob", base.Y()) == 0) {
          path.k(u());
          BlobItem blob = new BlobItem();
          blob.t(listContainer.L());
          if (this.M(path.L(), "/Properties/AccessTier")) {
            blob.j(o());
          }
          if (this.M(path.L(), "/Properties/AccessTierChangeTime")) {
            blob.x(o());
          }
          if (this.M(path.L(), "/Properties/AccessTierInferred")) {
            blob.F(base.x());
          }
          if (this.M(path.L(), "/Properties/ArchiveStatus")) {
            blob.N(o());
          }
          if (this.M(path.L(), "/Properties/Cache-Control")) {
            blob.q(o());
          }
          if (this.M(path.L(), "/Properties/Content-Disposition")) {
            blob.B(o());
          }
          if (this.M(path.L(), "/Properties/Content-Encoding")) {
            blob.W(o());
          }
          if (this.M(path.L(), "/Properties/Content-Language")) {
            blob.i(o());
          }
          if (this.M(path.L(), "/Properties/Content-Length")) {
            blob.A(dW());
          }
          if (this.M(path.L(), "/Properties/Content-MD5")) {
            blob.Y(o());
          }
          if (this.M(path.L(), "/Properties/Content-Type")) {
            blob.v(o());
          }
          if (this.M(path.L(), "/Properties/Creation-Time")) {
            blob.G(o());
          }
          if (this.M(path.L(), "/Properties/Etag")) {
            blob.z(o());
          }
          if (this.M(path.L(), "/Properties/LeaseStatus")) {
            blob.xj(((EmptyArrays)this).C("locked", o()) == 0);
          }
          if (this.M(path.L(), "/Properties/LeaseDuration")) {
            blob.xx(((EmptyArrays)this).C("infinite", o()) == 0);
          }
          if (this.M(path.L(), "/Properties/LeaseState")) {
            blob.xF(ParseLeaseState(o()));
          }
          if (this.M(path.L(), "/Properties/RemainingRetentionDays")) {
            blob.xN(this.s());
          }
          if (this.M(path.L(), "/Properties/Last-Modified")) {
            blob.xq(FormatDate(o(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
          }
          if (this.M(path.L(), "/Name")) {
            blob.xt(o());
          }
          if (this.M(path.L(), "/Properties/x-ms-blob-sequence-number")) {
            blob.xO(dW());
          }
          if (this.M(path.L(), "/Snapshot")) {
            blob.xB(o());
          }
          if (this.M(path.L(), "/Deleted")) {
            blob.xU(base.x());
          }
          if (this.M(path.L(), "/Properties/DeletedTime")) {
            blob.xm(o());
          }
          if (this.M(path.L(), "/Properties/BlobType")) {
            blob.xW(ParseBlobType(o()));
          }
          if (this.M(path.L(), "/Properties/ResourceType")) {
            blob.xH(o());
          }
          blobs.Add((object)blob);
          ReportBlob(blob.Ng(), blob.s(), blob.Ns(), blob.NL(), blob.x(), blob.NH(), blob.NN(), blob.Nv(), blob.NK(), blob.Nu(), blob.NB(), blob.Nc());
          if (includeMetadata && this.M(path.L(), "/Metadata") && F() > 0) {
            path.k(u());
            int metadataCount = F();
            for (int metadataIndex = 1; metadataIndex <= metadataCount; ++metadataIndex) {
              base.r(path.L(), metadataIndex);
              if (((EmptyArrays)this).C("x-ms-invalid-name", base.Y()) != 0) {
                this.ReportBlockEntry(blob.s(), blob.Ng(), blob.NL(), base.Y(), o());
              }
            }
          }
        }
        else if (((EmptyArrays)this).C("BlobPrefix", base.Y()) == 0) {
          W("/EnumerationResults/Blobs", index, "/Name");
          if (storePrefixList) {
            prefixes.j(o());
          }
          ReportPrefix(o());
        }
      }
    }

    /// <summary>
    /// Rebuilds blockEntries with the committed blocks first (type 0) and the uncommitted blocks
    /// after them (type 1).
    /// </summary>
    private void ParseBlockList() {
      blockEntries.Clear();
      ParseBlocks("/BlockList/CommittedBlocks", 0);
      ParseBlocks("/BlockList/UncommittedBlocks", 1);
    }

    /// <summary>
    /// A missing section adds nothing. With EncodeBlockIds on, each name is passed through elb.h
    /// before it is stored. Each block is reported to the owner.
    /// </summary>
    private void ParseBlocks(string path, int listType) {
      if (!base.v(path)) {
        return;
      }

      int count = F();
      for (int index = 1; index <= count; ++index) {
        BlockEntry block = new BlockEntry();
        W(path, index, "/Name");
        if (encodeBlockIds) {
          elb.k(o());
          elb.h();
          block.C(elb.L());
        }
        else {
          block.C(o());
        }
        W(path, index, "/Size");
        block.Y(this.s());
        block.A(listType);
        blockEntries.Add((object)block);
        this.ReportBlock(block.A(), block.N(), block.W());
      }
    }

    /// <summary>
    /// Fills container from response headers, reading the booleans from the exact text 'true',
    /// 'locked' and 'infinite' in the same way ReadBlobHeaders does.
    /// </summary>
    private void ReadContainerHeaders(string name, ContainerItem container) {
      container.L();
      container.W(this.sX("ETag"));
      container.j(this.j("true", this.sX("x-ms-has-immutability-policy")) == 0);
      container.F(this.j("true", this.sX("x-ms-has-legal-hold")) == 0);
      container.Y(this.j("locked", this.sX("x-ms-lease-status")) == 0);
      container.A(this.j("infinite", this.sX("x-ms-lease-duration")) == 0);
      container.u(ParseLeaseState(this.sX("x-ms-lease-state")));
      container.B(FormatDate(this.sX("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
      container.o(name);
      container.i(ParsePublicAccess(this.sX("x-ms-blob-public-access")));
    }

    /// <summary>
    /// Each child of /EnumerationResults/Containers becomes a ContainerItem that is appended to
    /// containers and reported. With IncludeMetadata on, its metadata pairs are reported too,
    /// except x-ms-invalid-name entries.
    /// </summary>
    private void ParseContainerListing() {
      base.N("/EnumerationResults/Containers");
      int count = F();
      TextBuffer path = new TextBuffer();
      for (int index = 1; index <= count; ++index) {
        base.r("/EnumerationResults/Containers", index);
        path.k(u());
        ContainerItem container = new ContainerItem();
        if (this.M(path.L(), "/Properties/Etag")) {
          container.W(o());
        }
        if (this.M(path.L(), "/Properties/HasImmutabilityPolicy")) {
          container.j(base.x());
        }
        if (this.M(path.L(), "/Properties/HasLegalHold")) {
          container.F(base.x());
        }
        if (this.M(path.L(), "/Properties/LeaseStatus")) {
          container.Y(((EmptyArrays)this).C("locked", o()) == 0);
        }
        if (this.M(path.L(), "/Properties/LeaseDuration")) {
          container.A(((EmptyArrays)this).C("infinite", o()) == 0);
        }
        if (this.M(path.L(), "/Properties/LeaseState")) {
          container.u(ParseLeaseState(o()));
        }
        if (this.M(path.L(), "/Properties/Last-Modified")) {
          container.B(FormatDate(o(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", dateFormat));
        }
        if (this.M(path.L(), "/Name")) {
          container.o(o());
        }
        if (this.M(path.L(), "/Properties/PublicAccess")) {
          container.i(ParsePublicAccess(o()));
        }
        if (this.M(path.L(), "/Deleted")) {
          container.E(base.x());
        }
        if (this.M(path.L(), "/Version")) {
          container.r(o());
        }
        containers.Add((object)container);
        this.ReportContainer(container.E(), container.G(), container.t(), container.B(), container.D());
        if (includeMetadata && this.M(path.L(), "/Metadata") && F() > 0) {
          path.k(u());
          int metadataCount = F();
          for (int metadataIndex = 1; metadataIndex <= metadataCount; ++metadataIndex) {
            base.r(path.L(), metadataIndex);
            if (((EmptyArrays)this).C("x-ms-invalid-name", base.Y()) != 0) {
              this.ReportBlockEntry(container.E(), "", "", base.Y(), o());
            }
          }
        }
      }
    }

    /// <summary>
    /// Called after CopyBlob and FetchBlobProperties, so the CopyId, CopyProgress, CopyStatus and
    /// CopyStatusDesc options show the latest response.
    /// </summary>
    private void ReadCopyStatus() {
      copyId.k(this.sX("x-ms-copy-id"));
      copyProgress.k(this.sX("x-ms-copy-progress"));
      copyStatus.k(this.sX("x-ms-copy-status"));
      copyStatusDescription.k(this.sX("x-ms-copy-status-description"));
    }

    /// <summary>
    /// Adds an entry for each response header that starts with 'x-ms-meta-', with the name cut at
    /// 10, the prefix length: x-ms-meta-color gives color. Entries are appended, which is why
    /// callers clear the list first.
    /// </summary>
    private void ReadMetadataHeaders(AssertionList entries) {
      TextBuffer name = new TextBuffer();
      AssertionList headers = KW();
      for (int index = 0; index < headers.Count; ++index) {
        HeaderPair header = (HeaderPair)headers[index];
        name.k(header.i());
        if (name.IW("x-ms-meta-")) {
          name.h(10);
          MetadataEntry entry = new MetadataEntry();
          entry.VdV(name.L());
          entry.VdK(header.N());
          entries.Add((object)entry);
        }
      }
    }

    /// <summary>
    /// Rebuilds pageRanges in document order. ClearRange elements are flagged as cleared, and Start
    /// and End are read for every element.
    /// </summary>
    private void ParsePageList() {
      pageRanges.Clear();
      base.N("/PageList");
      int count = F();
      for (int index = 1; index <= count; ++index) {
        RangeEntry range = new RangeEntry();
        base.r("/PageList", index);
        range.j(((EmptyArrays)this).C("ClearRange", base.Y()) == 0);
        W("/PageList", index, "/Start");
        range.x(dW());
        W("/PageList", index, "/End");
        range.F(dW());
        pageRanges.Add((object)range);
      }
    }

    /// <summary>
    /// Shared by StageBlock, PutBlockFromUrl and WriteStreamBlock. The block id is encoded into
    /// encodedId when EncodeBlockIds is on, or copied as it is, and sent as blockid. The body comes
    /// from the source URL when fromUrl is true, otherwise from data when given, otherwise from
    /// UploadBody. With AutoAddBlocks on, the id as given is recorded as uncommitted (type 1) after
    /// the upload.
    /// </summary>
    private void PutBlockCore(string blob, string blockId, TextBuffer encodedId, ByteBuffer data, bool fromUrl) {
      TextBuffer url = new TextBuffer();
      BuildUrl(containerName.L(), blob, url);
      z("comp", "block");
      encodedId.v();
      if (encodeBlockIds) {
        encodedId.qq(blockId, ((EmptyArrays)this).A(blockId));
      }
      else {
        encodedId.k(blockId);
      }
      z("blockid", encodedId.L());
      ((ContentSource)this).M("x-ms-lease-id", leaseId.L());

      if (fromUrl) {
        base.Y("x-ms-copy-source", copySourceUrl.L());
        // A CopySourceRange of '0-511' becomes x-ms-source-range bytes=0-511.
        if (copySourceRange.q() > 0) {
          TextBuffer sourceRange = new TextBuffer();
          sourceRange.C("bytes=%s", new object[] { copySourceRange.L() });
          base.Y("x-ms-source-range", sourceRange.L());
        }
        ExecuteRequest(url.L(), 5, null, 0, false);
      }
      else if (data != null) {
        ExecuteRequest(url.L(), 5, data.u(), data.D(), false);
      }
      else {
        UploadBody(url.L(), false);
      }

      if (autoAddBlocks) {
        this.AddBlockEntry(blockId, 1);
      }
    }

    /// <summary>
    /// Sends the configured upload data to url in one request. When allowTempFile is true, data or
    /// eku is present and FF() agrees, the data is first written to a temporary file whose size
    /// replaces length. That file is deleted in finally. The in-memory path passes sourceBytes to
    /// ExecuteRequest; otherwise the signer is given the length before the base class is called.
    /// </summary>
    private void UploadBody(string url, bool allowTempFile) {
      Fs();
      TextBuffer tempFile = new TextBuffer();
      bool usedTempFile = false;
      long length = this.sY(sourceBytes);

      if (allowTempFile && (length > 0L || eku != null) && FF()) {
        this.sQ(tempFile);
        dH(tempFile.L(), true, sourceBytes, eku);
        usedTempFile = true;
        length = sG(tempFile.L());
      }

      bool inMemory = this.si(tempFile.L());
      try {
        this.sK(length);
        if (inMemory) {
          ExecuteRequest(url, 5, sourceBytes.u(), sourceBytes.D(), false);
        }
        else {
          signer.W(length);
          this.v(url, 5, "");
        }
      }
      finally {
        Fg();
        if (usedTempFile) {
          sE(tempFile.L());
        }
      }
    }

    /// <summary>
    /// Uploads size bytes as staged blocks and then commits them. ekp counts the bytes already
    /// staged: 0 starts fresh by clearing blockEntries, and a value at or above size skips straight
    /// to the commit. W stages the data with uploadBlobName set, so WriteStreamBlock knows the
    /// target blob.
    /// </summary>
    private void UploadInBlocks(string blob, long size) {
      TextBuffer tempFile = new TextBuffer();
      bool usedTempFile = false;
      bool savedSendMetadataOnPutBlockList = sendMetadataOnPutBlockList;
      bool savedEncodeBlockIds = encodeBlockIds;

      try {
        ekx = true;
        FO();
        if (!(ekp >= size)) {
          if (ekp == 0L) {
            blockEntries.Clear();
          }
          if ((size > 0L || eku != null) && FF()) {
            this.sQ(tempFile);
            dH(tempFile.L(), true, sourceBytes, eku);
            usedTempFile = true;
            size = sG(tempFile.L());
          }
          uploadBlobName.k(blob);
          W(size, sourceBytes, tempFile.L());
        }
        // For the commit, metadata follows SendMetadata and ids are always encoded, the same way
        // WriteStreamBlock staged them. Both settings are restored in finally. The empty block
        // list makes CommitBlockList use the entries staged above.
        sendMetadataOnPutBlockList = sendMetadata;
        encodeBlockIds = true;
        CommitBlockList(blob, "");
        // ekp goes back to 0 only after the commit returns.
        ekp = 0L;
      }
      finally {
        sendMetadataOnPutBlockList = savedSendMetadataOnPutBlockList;
        encodeBlockIds = savedEncodeBlockIds;
        ekx = false;
        uploadBlobName.v();
        if (usedTempFile) {
          sE(tempFile.L());
        }
        ClearRequestState();
      }
    }

    /// <summary>
    /// Throws 604 when Container is empty. Every container-scoped operation calls this before
    /// building its URL.
    /// </summary>
    private void RequireContainer() {
      if (containerName.q() == 0) {
        throw new As4Exception(604, "The Container property must be set before calling this method.");
      }
    }

    /// <summary>
    /// Stages one chunk as a block of uploadBlobName, with a block id produced by sw. AutoAddBlocks
    /// and EncodeBlockIds are forced on so the block is recorded and encoded the way
    /// UploadInBlocks' commit expects, and both are restored in finally. ekp grows by the chunk
    /// size, so a later PutBlob can resume from that point.
    /// </summary>
    protected internal override void WriteStreamBlock(ByteBuffer chunk, long position) {
      bool savedAutoAddBlocks = autoAddBlocks;
      bool savedEncodeBlockIds = encodeBlockIds;
      autoAddBlocks = encodeBlockIds = true;
      try {
        TextBuffer blockId = new TextBuffer();
        this.sw(blockId);
        PutBlockCore(uploadBlobName.L(), blockId.L(), elb, chunk, false);
        ekp += chunk.D();
      }
      finally {
        autoAddBlocks = savedAutoAddBlocks;
        encodeBlockIds = savedEncodeBlockIds;
      }
    }

    /// <summary>
    /// With signedOnly false, every custom parameter is added. With signedOnly true, parameters for
    /// which hh against ekw is true are skipped.
    /// </summary>
    private void ApplyQueryParameters(bool signedOnly) {
      for (int index = 0; index < queryParameters.Count; ++index) {
        QueryParameter parameter = (QueryParameter)queryParameters[index];
        if (!signedOnly || !hh(ekw, parameter.u())) {
          z(parameter.u(), parameter.A());
        }
      }
    }

    /// <summary>
    /// Appends the SharedAccessSignature to url and returns at once when it is empty. The joiner is
    /// '?' when url has no query yet and '&amp;' otherwise.
    /// </summary>
    private void AppendSharedAccessSignature(TextBuffer url) {
      if (((EmptyArrays)this).A(this.SharedAccessSignature()) <= 0) {
        return;
      }

      TextBuffer signature = new TextBuffer();
      signature.k(this.SharedAccessSignature());
      int position = signature.Ix('?');
      if (position > -1) {
        signature.h(position + 1);
      }
      position = url.Ix('?');
      if (position == -1) {
        url.B("?");
      }
      else {
        url.B("&");
      }
      url.B(signature.L());
    }

    private void BuildRequestUrl(string url, TextBuffer result) {
      result.k(url);
      result.k();
      int position = result.Ix('?');
      if (position > -1) {
        StringList pairs = new StringList();
        L(result.JA(position + 1), "&", pairs);
        result.i(0, position);
        TextBuffer name = new TextBuffer();
        TextBuffer value = new TextBuffer();
        for (int index = 0; index < pairs.k(); ++index) {
          name.k(pairs.E(index));
          int separator = name.Ix('=');
          // A pair with no '=' keeps its whole text as the name with an empty value. A pair
          // starting with '=' reaches the continue below and is dropped.
          if (!(separator >= 0 && separator < name.q() - 1)) {
            value.v();
          }
          else if (separator > 0) {
            value.k(name.JA(separator + 1));
            value.s();
            name.i(0, separator);
          }
          else {
            continue;
          }
          z(name.L(), value.L());
        }
      }

      for (int index = 0; index < ekw.Count; ++index) {
        QueryParameter parameter = (QueryParameter)ekw[index];
        result.D(index > 0 ? '&' : '?');
        result.Ju(parameter.u());
        result.D('=');
        result.Ju(parameter.A());
      }
    }

    /// <summary>
    /// Adds x-ms-version first, then parses RequestHeaders as CRLF-separated 'Name: value' lines
    /// into ekv. A line without ':' continues the previous header, joined by a space, so 'X-A: one'
    /// followed by ' two' gives 'one two'. Such a line before any header is dropped.
    /// </summary>
    private void ParseRequestHeaders() {
      TextBuffer line = new TextBuffer();
      base.Y("x-ms-version", apiVersion.L());
      LineReader reader = new LineReader();
      HeaderEntry header = null;
      reader.N(requestHeaders.L(), "\r\n");
      reader.k(true);
      while (reader.VlT()) {
        line.k(reader.VyH());
        int colon = line.Ix(':');
        if (colon >= 0) {
          header = new HeaderEntry();
          header.F(line.L(), colon);
          line.Jx(colon + 1);
          line.o();
          header.j(line.L());
          ekv.Add((object)header);
        }
        else if (header != null) {
          line.o();
          header.i(" ");
          header.i(line.L());
        }
      }
    }

    /// <summary>
    /// Signs using the request's own query collection (ekw) and header collection (ekv), then
    /// passes the result to VKm.
    /// </summary>
    private void SetAuthorization(int method, string url) {
      TextBuffer authorization = new TextBuffer();
      ComputeAuthorization(method, url, ekw, ekv, false, authorization);
      base.VKm(authorization.L());
    }

    /// <summary>
    /// Chooses the Authorization value. Custom text from CustomEndpoint comes first, then the OAuth
    /// helper's token when it is non-empty, then a shared-key signature from the account name and
    /// access key over the method, URL, parameters and headers. When emptyBody is true, the signer
    /// is given a length of 0 first.
    /// </summary>
    private void ComputeAuthorization(int method, string url, AssertionList parameters, AssertionList headers, bool emptyBody, TextBuffer result) {
      if (customAuthorization.q() == 0) {
        if (((EmptyArrays)this).A(oauth.t()) > 0) {
          result.k(oauth.t());
        }
        else {
          TextBuffer methodName = new TextBuffer();
          TextBuffer signature = new TextBuffer();
          h(method, methodName);
          if (emptyBody) {
            signer.W(0L);
          }
          signer.j(accountName.L(), accessKey.L());
          signer.Y(methodName.L(), url, parameters, headers, signature);
          result.k(signature.L());
        }
      }
      else {
        result.k(customAuthorization.L());
      }
    }

    /// <summary>
    /// Writes each collected request header as a 'Name: value' line and passes the text to VKa.
    /// </summary>
    private void LogRequestHeaders() {
      TextBuffer text = new TextBuffer();
      for (int index = 0; index < ekv.Count; ++index) {
        QueryParameter header = (QueryParameter)ekv[index];
        text.B(header.u());
        text.B(": ");
        text.B(header.A());
        text.B("\r\n");
      }
      base.VKa(text.L());
    }

    /// <summary>
    /// Central send path. A negative length means the whole body. The steps run in a fixed order:
    /// custom query parameters into ekw, URL rebuilt, headers parsed, length given to the signer,
    /// Authorization computed, headers logged, then the base class is called. Authorization must
    /// come after the URL and headers are final, because the signature is computed from them. The
    /// finally block always clears request state, and runs FO() only while no block-upload session
    /// (ekx) is open.
    /// </summary>
    protected internal override void ExecuteRequest(string url, int method, byte[] body, int length, bool flag) {
      if (!(length >= 0)) {
        length = body.Length;
      }
      // The OAuth token is refreshed here only when both OAuth helper checks pass and there is
      // neither a custom Authorization value nor an access key, since either of those would take
      // precedence.
      if (oauth.i() && oauth.N() && customAuthorization.q() == 0 && accessKey.q() == 0) {
        oauth.k(false);
        base.VKm(oauth.t());
      }
      try {
        TextBuffer requestUrl = new TextBuffer();
        ApplyQueryParameters(false);
        BuildRequestUrl(url, requestUrl);
        ParseRequestHeaders();
        if (length > 0) {
          signer.W(length);
        }
        SetAuthorization(method, requestUrl.L());
        LogRequestHeaders();
        base.xg(requestUrl.L());
        this.j(body, 0, length);
        x(method, flag);
      }
      finally {
        if (!ekx) {
          FO();
        }
        FY();
        ClearRequestState();
      }
    }

    /// <summary>
    /// After the base state is cleared, VKm (filled by SetAuthorization) and VKa (filled by
    /// LogRequestHeaders) are set back to empty, along with VKJ and VKl.
    /// </summary>
    protected internal override void ClearRequestState() {
      base.ClearRequestState();
      base.VKm("");
      base.VKJ("");
      base.VKa("");
      base.VKl("");
    }

    /// <summary>
    /// Throws only when the response carries a non-empty x-ms-error-code: 603 when the message
    /// contains 'AuthenticationFailed', and 600 otherwise. A failure while adding the body text is
    /// ignored, so the message keeps at least the error code.
    /// </summary>
    protected internal override void ThrowServerError() {
      string errorCode = this.sX("x-ms-error-code");
      if (!(((EmptyArrays)this).A(errorCode) > 0)) {
        return;
      }

      TextBuffer message = new TextBuffer();
      try {
        message.C("Server Error [%s]: ", new object[] { errorCode });
        message.B(xN(this.KB()));
      }
      catch (Exception) {
      }
      if (message.q() > 0) {
        if (message.Io("AuthenticationFailed")) {
          throw new As4Exception(603, message.L());
        }
        throw new As4Exception(600, message.L());
      }
    }

    /// <summary>
    /// Builds 'Server Error [Code]: Message' from an XML error body, adding Reason, HeaderName and
    /// QueryParameterName in parentheses when they are present. It then throws 603 for
    /// AuthenticationFailed and 600 for anything else. If the body cannot be parsed, the method
    /// returns without throwing.
    /// </summary>
    protected internal override void ParseErrorResponse(TextBuffer response) {
      TextBuffer message = new TextBuffer();
      r();
      try {
        base.L.t(response.L());
        base.L.sp();
        base.N("/Error/Code");
        message.C("Server Error [%s]", new object[] { o() });
        if (base.v("/Error/Message")) {
          message.B(": ");
          message.B(o());
        }
        if (base.v("/Error/Reason")) {
          message.B(" (Reason: ");
          message.B(o());
          message.D(')');
        }
        if (base.v("/Error/HeaderName")) {
          message.B(" (HeaderName: ");
          message.B(o());
          message.D(')');
        }
        if (base.v("/Error/QueryParameterName")) {
          message.B(" (QueryParameterName: ");
          message.B(o());
          message.D(')');
        }
      }
      catch (Exception) {
        return;
      }
      if (message.Io("AuthenticationFailed")) {
        throw new As4Exception(603, message.L());
      }
      throw new As4Exception(600, message.L());
    }

    /// <summary>
    /// Each Report method forwards its arguments to eventSink and does nothing when the owner does
    /// not implement IBlobEventSink.
    /// </summary>
    public void ReportBlob(string name, string container, int blobType, string snapshot, long length, string contentType, string lastModified, string accessTier, string etag, bool deleted, bool leased, int leaseState) {
      if (eventSink != null) {
        eventSink.ReportBlob(name, container, blobType, snapshot, length, contentType, lastModified, accessTier, etag, deleted, leased, leaseState);
      }
    }

    public void ReportBlock(string id, int listType, int size) {
      if (eventSink != null) {
        eventSink.ReportBlock(id, listType, size);
      }
    }

    public void ReportContainer(string name, string etag, string lastModified, bool leased, int publicAccess) {
      if (eventSink != null) {
        eventSink.ReportContainer(name, etag, lastModified, leased, publicAccess);
      }
    }

    public override void ReportFlags(int code, int count, bool[] flags) {
      if (eventSink != null) {
        eventSink.ReportFlags(code, count, flags);
      }
    }

    /// <summary>
    /// Also used for metadata: the listing and property methods pass container, blob and snapshot
    /// with a metadata name and value, and container-level metadata comes with an empty blob and
    /// snapshot.
    /// </summary>
    public void ReportBlockEntry(string container, string blob, string snapshot, string name, string value) {
      if (eventSink != null) {
        eventSink.ReportBlockEntry(container, blob, snapshot, name, value);
      }
    }

    public void ReportPrefix(string value) {
      if (eventSink != null) {
        eventSink.ReportPrefix(value);
      }
    }
  }
}
