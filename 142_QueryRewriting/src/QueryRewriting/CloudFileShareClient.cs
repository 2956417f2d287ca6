/*
 * Drives a storage account's file service over HTTP: it creates, copies, lists, downloads, uploads
 * and deletes shares, directories and files. Each public operation except ListShares first checks
 * that a share name is set. It then builds the target URL with BuildUrl, stages query parameters
 * and x-ms headers, and hands off to X or SendRequest. The SendRequest override merges those
 * parameters into the query, parses extra headers, signs with SharedKeySigner using the account
 * name and key, sends, and always clears the response state. Listing results accumulate in
 * fileEntries or shareEntries across marker-driven pages and are forwarded to the owner when it
 * implements ITransferEvents.
 */
using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// InitializeDefaults restores every field below, and both the constructor and Reset call it, so
  /// a new field needs a matching line there or it keeps stale values after Reset.
  /// </summary>
  internal class CloudFileShareClient : BlobClientBase, ITransferEvents, IAuthProvider, IB2Session {
    /// <summary>
    /// CreateShare sends this as x-ms-share-quota only when it is above 0, so the default of 0
    /// omits the header.
    /// </summary>
    private int shareQuota = 0;

    private bool deleteShareSnapshots = false;

    /// <summary>
    /// SetMaxResults keeps this to -1 or 1 through 5000; ListDirectory and ListShares send
    /// maxresults only when it is positive.
    /// </summary>
    private int maxResults = -1;

    private bool sendMetadata = false;

    /// <summary>
    /// sendMetadata covers the create calls, while this flag is checked only by CopyFile.
    /// </summary>
    private bool sendMetadataOnCopy = false;

    private bool useHttps = true;

    private SharedKeySigner signer = null;

    /// <summary>
    /// Used in both directions: AddMetadataHeaders sends its entries, while ReadMetadataHeaders
    /// clears it and refills it from a response, dropping any entries queued for sending.
    /// </summary>
    private ObjectList metadata = new ObjectList();

    /// <summary>
    /// ApplyCallParams adds every entry to each request's query, and BuildQuery adds them again.
    /// </summary>
    private ObjectList callParams = new ObjectList();

    private ObjectList extraParams = new ObjectList();

    /// <summary>
    /// Holds ListDirectory results accumulated across marker pages, or only the single entry from
    /// the last FetchProperties.
    /// </summary>
    private ObjectList fileEntries = new ObjectList();

    private ObjectList shareEntries = new ObjectList();

    private TextBuffer accountKey = new TextBuffer();

    private TextBuffer accountName = new TextBuffer();

    /// <summary>
    /// ReadCopyHeaders overwrites this and the next three buffers after CopyFile and after file
    /// property fetches; ReadProperty exposes them.
    /// </summary>
    private TextBuffer copyId = new TextBuffer();

    private TextBuffer copyProgress = new TextBuffer();

    private TextBuffer copyStatus = new TextBuffer();

    private TextBuffer copyStatusDescription = new TextBuffer();

    /// <summary>
    /// BuildUrl places this after ".file" in every URL it produces; SetEndpointSuffix never leaves
    /// it empty.
    /// </summary>
    private TextBuffer endpointSuffix = new TextBuffer();

    private TextBuffer prefix = new TextBuffer();

    private UploadStream uploadStream = new UploadStream();

    /// <summary>
    /// Paging marker for ListDirectory only; ListShares keeps its own in shareListMarker, so the
    /// two listings page independently.
    /// </summary>
    private TextBuffer listMarker = new TextBuffer();

    private TextBuffer shareName = new TextBuffer();

    private TextBuffer sharedAccessSignature = new TextBuffer();

    private TextBuffer shareListMarker = new TextBuffer();

    /// <summary>
    /// Raw header lines separated by CRLF; BuildHeaders parses them into eri on each signed
    /// request.
    /// </summary>
    private TextBuffer extraHeaders = new TextBuffer();

    /// <summary>
    /// Non-null only when the owner passed to the constructor implements ITransferEvents; every
    /// Notify method checks it before forwarding.
    /// </summary>
    private ITransferEvents transferEvents = null;

    /// <summary>
    /// UploadContent builds this before the upload begins and WriteSegment reads it for every
    /// range, so it must not change while an upload runs.
    /// </summary>
    private TextBuffer uploadUrl = new TextBuffer();

    /// <summary>
    /// signer is created before InitializeDefaults because that method calls signer.j(); swapping
    /// the two lines would throw a NullReferenceException.
    /// </summary>
    public CloudFileShareClient(object owner, object settings) : base(owner, settings) {
      bool notEvents = !(owner is ITransferEvents);
      if (!notEvents) {
        transferEvents = (ITransferEvents) owner;
      }
      
      signer = new SharedKeySigner(settings);
      InitializeDefaults();
    }

    private void InitializeDefaults() {
      shareQuota = 0;
      deleteShareSnapshots = false;
      eqy = 4194304;
      maxResults = -1;
      sendMetadata = false;
      sendMetadataOnCopy = false;
      useHttps = true;
      accountKey.i();
      accountName.i();
      this.signer.j();
      copyId.i();
      copyProgress.i();
      copyStatus.i();
      copyStatusDescription.i();
      endpointSuffix.U(".core.windows.net");
      metadata.Clear();
      prefix.i();
      callParams.Clear();
      extraParams.Clear();
      fileEntries.Clear();
      uploadStream.v();
      listMarker.i();
      shareName.i();
      sharedAccessSignature.i();
      shareEntries.Clear();
      shareListMarker.i();
      uploadUrl.i();
      extraHeaders.i();
    }

    public void SetAccountKey(string value) {
      accountKey.U(value);
    }

    public void SetAccountName(string value) {
      accountName.U(value);
    }

    public string GetEndpointSuffix() {
      string value = endpointSuffix.L();
      return value;
    }

    /// <summary>
    /// The trailing-character check runs only once, so a value ending in "//" keeps one slash.
    /// </summary>
    public void SetEndpointSuffix(string value) {
      endpointSuffix.U(value);
      endpointSuffix.e();
      if (endpointSuffix.K() == 0) {
        // Empty string, use default:
        endpointSuffix.U(".core.windows.net");
        return;
      }
      
      if (endpointSuffix.rK("/")) {
        // Trim off a trailing '/'.
        endpointSuffix.m(0, endpointSuffix.K() - 1);
      }      
    }
    
    private int GetMaxResults() {
      int value = maxResults;
      return value;
    }

    /// <summary>
    /// Example: 0 fails both halves of the OR and throws code 202, as do -2 and 5001; -1, 1 and
    /// 5000 are accepted.
    /// </summary>
    private void SetMaxResults(int value) {
      bool valid = (value == -1 || value >= 1) && value <= 5000;
      if (!valid) {
        Exception error = new InteropException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
        throw error;
      }
      
      maxResults = value;
    }
    
    /// <summary>
    /// DownloadFile adds its range header only while this path is empty.
    /// </summary>
    public override string GetResourcePath() {
      string value = base.M.L();
      return value;
    }

    public override void SetResourcePath(string value) {
      base.M.U(value);
    }

    /// <summary>
    /// Returns the ListDirectory marker; GetListMarker returns the one used by ListShares.
    /// </summary>
    public string GetMarkerToken() {
      string value = listMarker.L();
      return value;
    }

    public void SetShareName(string value) {
      shareName.U(value);
      shareName.h("/", "");
      shareName.U();
    }

    public string GetSharedAccessSignature() {
      string value = sharedAccessSignature.L();
      return value;
    }

    public string GetListMarker() {
      string value = shareListMarker.L();
      return value;
    }

    /// <summary>
    /// Base state is reset first, so values set here take precedence for anything both levels
    /// touch.
    /// </summary>
    public override void Reset() {
      base.Reset();
      InitializeDefaults();
    }

    /// <summary>
    /// Each branch matches one option name. Where a branch also tests T(), a true T() fills result
    /// from the field, and a false T() stores a value read from option and leaves result empty.
    /// Read-only names such as APIVersion and the copy fields answer only when T() is true;
    /// otherwise the chain continues and can reach base.ReadProperty.
    /// </summary>
    protected internal override string ReadProperty(OptionReader option) {
      string result = "";
      if (option.D("APIVersion") && option.T()) { result = "2018-03-28"; }
      else if (option.D("CopyId") && option.T()) { result = copyId.L(); }
      else if (option.D("CopyProgress") && option.T()) { result = copyProgress.L(); }
      else if (option.D("CopyStatus") && option.T()) { result = copyStatus.L(); }
      else if (option.D("CopyStatusDesc") && option.T()) { result = copyStatusDescription.L(); }
      else if (option.D("CreateShareQuota")) {
        // Example: with shareQuota at 0, reading returns "0"; an assigned value is used later, by
        // CreateShare only.
        if (option.T()) { result = shareQuota + ""; }
        else { shareQuota = option.S(); }
      }
      else if (option.D("DeleteShareSnapshots")) {
        if (option.T()) { result = (deleteShareSnapshots ? "True" : "False"); }
        else { deleteShareSnapshots = option.L(); }
      }
      else if (option.D("Endpoint")) {
        if (option.T()) { result = GetEndpointSuffix(); }
        else { SetEndpointSuffix(option.h()); }
      }
      else if (option.D("FragmentSize") && !option.T()) { result = ""; }
      else if (option.D("LastStringToSign") && option.T()) {
        result = this.signer.T();
      }
      else if (option.D("MaxResults")) {
        if (option.T()) { result = GetMaxResults() + ""; }
        else { SetMaxResults(option.S()); }
      }
      else if (option.D("SendMetadata")) {
        if (option.T()) { result = (sendMetadata ? "True" : "False"); }
        else { sendMetadata = option.L(); }
      }
      else if (option.D("SendMetadataOnCopy")) {
        if (option.T()) { result = (sendMetadataOnCopy ? "True" : "False"); }
        else { sendMetadataOnCopy = option.L(); }
      }
      else if (option.D("SharedAccessSignature")) {
        if (option.T()) { result = sharedAccessSignature.L(); }
        else { sharedAccessSignature.U(option.h()); }
      }
      else { result = base.ReadProperty(option); }
      
      return result;
    }
    
    /// <summary>
    /// There is no duplicate check: adding the same name twice yields two entries, and each is sent
    /// as its own header.
    /// </summary>
    public void AddMetadata(string name, string value) {
      MetadataEntry entry = new MetadataEntry();
      entry.v(name);
      entry.S(value);
      metadata.Add(entry);
    }

    /// <summary>
    /// Copies fromPath in the current share to toPath in toShare, or in the current share when
    /// toShare is empty. The source is passed as a full URL in x-ms-copy-source. That URL is built
    /// in ern, so it carries the same shared access signature as the target URL. The response's
    /// copy headers are stored before the result is chosen.
    /// </summary>
    public string CopyFile(string fromPath, string toPath, string toShare) {
      EnsureShare();
      
      YY(fromPath, "FromFilePath must be specified when calling this method.", true);
      YY(toPath, "ToFilePath must be specified when calling this method.", true);
      TextBuffer targetShare = new TextBuffer();
      targetShare.U(((StringUtil) this).T(toShare) > 0 ? toShare : shareName.L());
      targetShare.U();
      TextBuffer targetUrl = new TextBuffer();
      BuildUrl(targetShare.L(), toPath, targetUrl);
      BuildUrl(shareName.L(), fromPath, ern);
      ((ChunkedUploadBase) this).A("x-ms-copy-source", ern.L());
      if (sendMetadataOnCopy) {
        // Send metadata with copy.
        AddMetadataHeaders();
      }
      this.X(targetUrl.L(), 5, "");
      // populate result header fields
      ReadCopyHeaders();
      // Returns the copy id only when copyStatus satisfies rm("pending"); otherwise it returns an
      // empty string and the details stay in the copy fields.
      string pendingCopyId = copyStatus.rm("pending") ? copyId.L() : "";
      return pendingCopyId;
    }
    
    /// <summary>
    /// A FileLength of 0 is accepted and negative values throw 202. The path is normalized into ern
    /// and the length goes in x-ms-content-length with x-ms-type "file". The normalized form is
    /// returned. UploadContent relies on this call to create the file before ranges are written.
    /// </summary>
    public string CreateFile(string path, long length) {      
      EnsureShare();
      
      YY(path, "NewFilePath must be specified when calling this method.", true);
      if (length < 0) {
        Exception error = new InteropException(202, "FileLength must be greater than or equal to 0.");
        throw error;
      }

      NormalizePath(path, ern);
      TextBuffer url = new TextBuffer();
      BuildUrl(shareName.L(), ern.L(), url);
      ((ChunkedUploadBase) this).A("x-ms-type", "file");
      this.S("x-ms-content-length", length);
      if (sendMetadata) {
        // Send metadata with create.
        AddMetadataHeaders();
      }
      this.X(url.L(), 5, "");
      string createdPath = ern.L();
      return createdPath;
    }
    
    /// <summary>
    /// Uses the same create call as CreateFile; the restype=directory parameter is what makes it a
    /// directory, and no length header is sent.
    /// </summary>
    public string CreateDirectory(string path) {
      EnsureShare();
      
      YY(path, "NewFolderPath must be specified when calling this method.", true);
      NormalizePath(path, ern);
      TextBuffer url = new TextBuffer();
      BuildUrl(shareName.L(), ern.L(), url);
      ri("restype", "directory");
      if (sendMetadata) {
        // Send metadata with create.
        AddMetadataHeaders();
      }
      this.X(url.L(), 5, "");
      string createdPath = ern.L();
      return createdPath;
    }
    
    /// <summary>
    /// An empty path makes BuildUrl stop at the share name, so the request targets the share
    /// itself.
    /// </summary>
    public void CreateShare() {
      EnsureShare();
      
      TextBuffer url = new TextBuffer();
      BuildUrl(shareName.L(), "", url);
      ri("restype", "share");
      if (shareQuota > 0) {
        this.y("x-ms-share-quota", shareQuota);
      }
      if (sendMetadata) {
        // Send metadata with create.
        AddMetadataHeaders();
      }
      this.X(url.L(), 5, "");
    }
    
    /// <summary>
    /// The path is not normalized here; BuildUrl adds a leading '/' when needed and drops a
    /// trailing one.
    /// </summary>
    public void DeleteFile(string path) {
      EnsureShare();
      
      YY(path, "FilePath must be specified when calling this method.", true);
      TextBuffer url = new TextBuffer();
      BuildUrl(shareName.L(), path, url);
      this.X(url.L(), 6, "");
    }

    /// <summary>
    /// Uses the same error message as DeleteFile; only restype=directory tells the two deletions
    /// apart.
    /// </summary>
    public void DeleteDirectory(string path) {
      EnsureShare();
      
      YY(path, "FilePath must be specified when calling this method.", true);
      TextBuffer url = new TextBuffer();
      BuildUrl(shareName.L(), path, url);
      ri("restype", "directory");
      this.X(url.L(), 6, "");
    }
    
    public void DeleteShare() {
      EnsureShare();
      TextBuffer url = new TextBuffer();
      BuildUrl(shareName.L(), "", url);
      ri("restype", "share");
      if (deleteShareSnapshots) {
        ((ChunkedUploadBase) this).A("x-ms-delete-snapshots", "include");
      }
      this.X(url.L(), 6, "");
    }
    
    /// <summary>
    /// The request goes through m between Kf(true) and ii(). ii() sits in finally, so it runs even
    /// when the transfer throws, while w(uploadStream, true) runs only if no exception escaped.
    /// </summary>
    public void DownloadFile(string path) {
      EnsureShare();
      
      YY(path, "FilePath must be specified when calling this method.", true);
      TextBuffer url = new TextBuffer();
      BuildUrl(shareName.L(), path, url);
      try {
        Kf(true);
        // Example: with no resource path set and B at 1024, the x-ms-range value is built from
        // "bytes=", 1024 and '-', with no end offset.
        if (base.M.K() == 0 && B > 0L) {
          TextBuffer range = new TextBuffer();
          range.U("bytes=");
          range.O(B);
          range.S('-');
          ((ChunkedUploadBase) this).A("x-ms-range", range.L());
        }
        this.KX(true);
        m(url.L(), 1, "", false);
      } finally {
        ii();
      }
      w(uploadStream, true);
    }
    
    // Retrieve metadata (really just the size and date, there's no content):
    public void GetFileProperties(string path) {
      EnsureShare();
      
      YY(path, "FilePath must be specified when calling this method.", true);
      // Always fetches as a file (type 0), so no restype is added and the copy headers are read as
      // well.
      FetchProperties(path, 0);
    }

    /// <summary>
    /// Lists one directory page starting at listMarker, optionally filtered by prefix. Entries are
    /// appended to fileEntries and reported to the listener. Afterwards listMarker holds the
    /// NextMarker for the next call, or goes through i() when b finds none.
    /// </summary>
    public void ListDirectory(string path) {
      EnsureShare(); // share must already be set.
      
      TextBuffer directoryPath = new TextBuffer();
      TextBuffer url = new TextBuffer();
      NormalizePath(path, directoryPath);
      
      BuildUrl(shareName.L(), directoryPath.L(), url);
      ri("restype", "directory");
      ri("comp", "list");
      rK("marker", listMarker.L());
      rK("prefix", prefix.L());
      if (maxResults > 0) {
        // -1 means use service default:
        rL("maxresults", maxResults);
      }
      this.X(url.L(), 1, "");
      
      if (!eqs || listMarker.K() == 0) {
        // clear the target list if this is a new query.
        fileEntries.Clear();
      }
                  
      ParseEntries(shareName.L(), directoryPath.L());
      
      if (!b("/EnumerationResults/NextMarker", listMarker)) {
        listMarker.i();
      }
    }
        
    // top level list
    public void ListShares() {
      // Needs no share: BuildUrl with an empty share yields the account root plus '/', and paging
      // uses shareListMarker instead of listMarker.
      TextBuffer url = new TextBuffer();
      BuildUrl("", "", url);
      ri("comp", "list");
      rK("marker", shareListMarker.L());
      rK("prefix", prefix.L());
      if (maxResults > 0) {
        // -1 means use service default:
        rL("maxresults", maxResults);
      }
      this.X(url.L(), 1, "");
      
      if (!eqs || shareListMarker.K() == 0) {
        // clear the target list if this is a new query.
        shareEntries.Clear();
      }
      
      ParseShares();
      
      if (!b("/EnumerationResults/NextMarker", shareListMarker)) {
        shareListMarker.i();
      }
    }
    
    /// <summary>
    /// Normalizes the path and streams the content through UploadContent. The returned value is
    /// read from ern after rD(filePath), not from what CreateFile left there.
    /// </summary>
    public string UploadFile(string path) {
      EnsureShare(); // share must already be set.
      YY(path, "NewFilePath must be specified when calling this method.", true);
      TextBuffer filePath = new TextBuffer();
      NormalizePath(path, filePath);
      UploadContent(filePath.L());
      ern.rD(filePath);
      string uploadedPath = ern.L();
      return uploadedPath;
    }
        
    /// <summary>
    /// Names missing the "x-ms-meta-" prefix get it prepended, so an entry named "author" is sent
    /// as "x-ms-meta-author"; names already prefixed go out unchanged.
    /// </summary>
    private void AddMetadataHeaders() {
      TextBuffer headerName = new TextBuffer();
      for (int index = 0; index < metadata.Count; index++) {
        MetadataEntry entry = (MetadataEntry) metadata[index];
        headerName.U(entry.S());
        bool hasPrefix = headerName.re("x-ms-meta-");
        if (!hasPrefix) {
          headerName.U("x-ms-meta-");
          headerName.L(entry.S());
        }
        ((ChunkedUploadBase) this).A(headerName.L(), entry.w());
      }
    }

    /// <summary>
    /// Composes the scheme, account name, ".file", endpoint suffix and '/', then the share. The
    /// path, passed through SharedKeySigner.b, is added only when a share is given; with an empty
    /// share it is ignored. The shared access signature, when set, is appended last.
    /// </summary>
    private void BuildUrl(string share, string path, TextBuffer url) {
      url.U(useHttps ? "https://" : "http://");
      url.L(accountName.L());
      url.L(".file");
      url.L(endpointSuffix.L());
      url.S('/');
      if (((StringUtil) this).T(share) > 0) {
        url.L(share);
        if (((StringUtil) this).T(path) > 0) {
          // A path not already starting with '/' gets one, so "a/b" and "/a/b" give the same URL.
          if (b("/", path, 1) != 0) {
            url.S('/');
          }
          SharedKeySigner.b(path, url);
          // A trailing '/' from the path is dropped, so "dir/" targets "dir".
          if (url.rK("/")) {
            url.m(0, url.K() - 1);
          }
        }
      }
      AppendSignature(url);
    }

    /// <summary>
    /// Example: "a/b/" becomes "/a/b", while "/" stays "/" because removing the trailing slash
    /// needs more than one character.
    /// </summary>
    private void NormalizePath(string path, TextBuffer result) {
      result.i();
      if (b("/", path, 1) != 0) {
        result.S('/');
      }
      result.L(path);
      if (result.K() > 1 && result.rK("/")) {
        result.m(0, result.K() - 1);
      }
    }

    /// <summary>
    /// entryType follows ParseEntries, where 0 marks a File node. The response headers fill one
    /// FileEntry, metadata is reloaded, and for files the copy fields are read too. fileEntries is
    /// then replaced by that single entry, which discards earlier listing results.
    /// </summary>
    private void FetchProperties(string path, int entryType) {
      TextBuffer url = new TextBuffer();
      NormalizePath(path, ern);
      BuildUrl(shareName.L(), ern.L(), url);
      if (entryType == 1) {
        ri("restype", "directory");
      }
      FileEntry entry = new FileEntry();
      this.X(url.L(), 3, "");
      FillFileEntry(shareName.L(), ern.L(), entryType, entry);
      ReadMetadataHeaders();
      if (entryType == 0) {
        ReadCopyHeaders();
      }
      fileEntries.Clear();
      fileEntries.Add(entry);
      NotifyListedFile(entry.L(), entry.K(), entry.T(), entry.w(), entry.A(), entry.e(), entry.P());
    }

    private void ReadCopyHeaders() {
      copyId.U(this.KJ("x-ms-copy-id"));
      copyProgress.U(this.KJ("x-ms-copy-progress"));
      copyStatus.U(this.KJ("x-ms-copy-status"));
      copyStatusDescription.U(this.KJ("x-ms-copy-status-description"));
    }

    /// <summary>
    /// Replaces metadata with the response's x-ms-meta- headers, prefix removed. Metadata queued
    /// for sending is lost, so it must be added again before the next create or copy.
    /// </summary>
    private void ReadMetadataHeaders() {
      metadata.Clear();
      TextBuffer headerName = new TextBuffer();
      ObjectList headers = Sw();
      for (int index = 0; index < headers.Count; index++) {
        HeaderItem header = (HeaderItem) headers[index];
        headerName.U(header.S());
        bool notMetadata = !headerName.re("x-ms-meta-");
        if (!notMetadata) {
          // 10 is the length of "x-ms-meta-", so only the part after the prefix is kept as the
          // name.
          headerName.rL(10);
          this.AddMetadata(headerName.L(), header.P());
        }
      }
    }

    /// <summary>
    /// The name is the text after the last '/' of path. An empty Content-Length header gives a size
    /// of 0 rather than a parse.
    /// </summary>
    private void FillFileEntry(string share, string path, int entryType, FileEntry entry) {
      TextBuffer value = new TextBuffer();
      entry.O(this.KJ("Content-MD5"));
      entry.U(this.KJ("Content-Type"));
      entry.i(this.KJ("ETag"));
      entry.v(this.KJ("Last-Modified"));
      value.U(path);
      // Example: "/docs/a.txt" yields "a.txt"; a path with no '/' yields the whole path, since -1
      // + 1 is 0.
      value.rL(value.ry('/') + 1);
      entry.c(value.L());
      entry.L(path);
      entry.D(share);
      value.U(this.KJ("Content-Length"));
      entry.j(value.K() > 0 ? value.y() : 0L);
      entry.P(entryType);
    }
    
    /// <summary>
    /// XML result indexes run from 1 through count inclusive. Each full path is directoryPath, plus
    /// '/' when it lacks a trailing one, plus the name. So "/docs" and "a.txt" give "/docs/a.txt",
    /// and "/" and "a.txt" give "/a.txt".
    /// </summary>
    private void ParseEntries(string share, string directoryPath) {
      base.U("/EnumerationResults/Entries");
      int count = R();
      int entryType;
      TextBuffer fullPath = new TextBuffer();
      for (int index = 1; index <= count; index++) {
        i("/EnumerationResults/Entries", index);
        // Only nodes matching "File" become type 0; every other node becomes type 1.
        entryType = ((b("File", K()) == 0) ? 0 : 1);
        fullPath.U(directoryPath);
        if (!fullPath.rK("/")) {
          fullPath.S('/');
        }
        L("/EnumerationResults/Entries", index, "/Name");
        fullPath.L(base.m());
        FileEntry entry = new FileEntry();
        entry.c(base.m());
        entry.L(fullPath.L());
        entry.D(share);
        entry.P(entryType);
        // Only type 0 entries read Content-Length, so directories keep the default size.
        if (entryType == 0) {
          L("/EnumerationResults/Entries", index, "/Properties/Content-Length");
          entry.j(Bv());
        }
        fileEntries.Add(entry);
        NotifyListedFile(entry.L(), entry.K(), entry.T(), entry.w(), entry.A(), entry.e(), entry.P());
      }
    }

    /// <summary>
    /// Reads Etag, Last-Modified, Name and Quota for each share, indexed from 1 through count.
    /// </summary>
    private void ParseShares() {
      base.U("/EnumerationResults/Shares");
      int count = R();
      for (int index = 1; index <= count; index++) {
        ShareEntry share = new ShareEntry();
        L("/EnumerationResults/Shares", index, "/Properties/Etag");
        share.b(base.m());
        L("/EnumerationResults/Shares", index, "/Properties/Last-Modified");
        share.A(base.m());
        L("/EnumerationResults/Shares", index, "/Name");
        share.h(base.m());
        L("/EnumerationResults/Shares", index, "/Properties/Quota");
        share.D(Z());
        shareEntries.Add(share);
        NotifyListedShare(share.K(), share.i(), share.m(), share.e());
      }
    }

    /// <summary>
    /// Writes one byte range at offset, taking the length from data when given and from
    /// KM(uploadStream) otherwise. The range end is offset + length - 1, except that a zero length
    /// leaves it at offset. So offset 0 with 4096 bytes gives "bytes=0-4095", and offset 8192 with
    /// 0 bytes gives "bytes=8192-8192".
    /// </summary>
    private void PutRange(string url, long offset, UploadStream data) {      
      TextBuffer range = new TextBuffer();
      long length = data != null ? data.c() : KM(uploadStream);
      long lastByte = length;
      bool hasData;
      if (lastByte > 0L) {
        lastByte--;
      }
      lastByte += offset;
      ri("comp", "range");
      ((ChunkedUploadBase) this).A("x-ms-write", "update");
      range.U("bytes=");
      range.O(offset);
      range.S('-');
      range.O(lastByte);
      ((ChunkedUploadBase) this).A("x-ms-range", range.L());
      try {
        KE(length);
        // There are three send paths. Explicit data goes through SendRequest. Otherwise
        // uploadStream goes through SendRequest when Ki("") is true, and in the last case only the
        // length reaches the signer before X.
        if (data != null) {
          SendRequest(url, 5, data.U(), data.c(), false);
        }
        else {
          hasData = Ki("");
          if (hasData) {
            SendRequest(url, 5, uploadStream.U(), uploadStream.c(), false);
          }
          else {
            this.signer.w(length);
            this.X(url, 5, "");
          }
        }
      }
      finally {
        // ib() runs in finally after KE(length), even when sending fails.
        ib();
      }
    }

    /// <summary>
    /// The content is spooled to a temporary file before sending only when base.D() is true and
    /// either the stream has data (length above 0) or erh is set. The file is created only when B is 0, so a resumed upload
    /// does not recreate it. The spool file is always deleted and the response always cleared, even
    /// when the upload fails.
    /// </summary>
    private void UploadContent(string path) {
      ((ChunkedUploadBase) this).Z();
      TextBuffer spoolPath = new TextBuffer();
      bool spooled = false;
      long length = KM(uploadStream);
      if (!((length <= 0L && erh == null) ||
        !base.D())) {
        this.KO(spoolPath);
        L(spoolPath.L(), true, uploadStream, erh);
        spooled = true;
        // After spooling, the spool file's size replaces the stream length, and that size is what
        // CreateFile and R receive.
        length = Kv(spoolPath.L());
      }
      try {
        // While l is true, SendRequest's finally skips iA(). This method calls iA() once here
        // instead and clears l in its own finally.
        l = true;
        iA();
        if (B == 0L) {
          CreateFile(path, length);
        }
        // WriteSegment reads uploadUrl, so it is set before R starts the transfer.
        BuildUrl(shareName.L(), path, uploadUrl);
        R(length, uploadStream, spoolPath.L());
      }
      finally {
        l = false;
        if (spooled) {
          KB(spoolPath.L());
        }
        ClearResponse();
      }
    }

    /// <summary>
    /// Every share-level call runs this first; only ListShares, which works at account level, skips
    /// it.
    /// </summary>
    private void EnsureShare() {
      bool hasShare = !(shareName.K() == 0);
      if (!hasShare) {
        Exception error = new InteropException(604, "Share must be set before calling this method.");
        throw error;
      }
    }

    /// <summary>
    /// The segment goes to offset B, and B advances by its size only after PutRange returns, so a
    /// failed range leaves B at the start of that range.
    /// </summary>
    protected internal override void WriteSegment(UploadStream segment, long position) {
      PutRange(uploadUrl.L(), B, segment);
      B += segment.c();
    }
    
    /// <summary>
    /// Example: a signature "?sv=1&amp;sig=abc" loses its leading '?'. It then joins a URL without
    /// a query as "?sv=1&amp;sig=abc", or a URL that has one as "&amp;sv=1&amp;sig=abc".
    /// </summary>
    private void AppendSignature(TextBuffer url) {
      bool noSignature = (((StringUtil) this).T(GetSharedAccessSignature()) <= 0);
      if (!noSignature) {
        TextBuffer signature = new TextBuffer();
        signature.U(GetSharedAccessSignature());

        // Drop anything up to and including a leading '?':
        int index = signature.rU('?');
        if (index > -1) {
          signature.rL(index + 1);
        }

        // Make sure we have either a "?" or a "&" first.
        index = url.rU('?');
        if (index == -1) {
          // No ?, so we're first
          url.L("?");
        } else {
          // Already a '?', so we're not the first parameter:
          url.L("&");
        }
        url.L(signature.L());
      }
    }

    /// <summary>
    /// With skipReserved false, as SendRequest calls it, every call parameter is applied; with
    /// true, names matched by re against base.G are left out.
    /// </summary>
    private void ApplyCallParams(bool skipReserved) {
      for (int index = 0; index < callParams.Count; index++) {
        HttpHeader param = (HttpHeader) callParams[index];
        bool apply = !skipReserved || !re(base.G, param.L());
        if (apply) {
          ri(param.L(), param.m());
        }
      }
    }

    /// <summary>
    /// Rebuilds the request URL. Call parameters not already matched in base.G are added. The url's
    /// own query string is split on '&amp;' into name and value pairs, which are added too. The
    /// result is then cut back to the part before '?' and given a fresh query from base.G in list
    /// order, with '?' before the first pair and '&amp;' before the rest.
    /// </summary>
    private void BuildQuery(string url, TextBuffer result) {
      result.U(url);
      result.w();
      for (int index = 0; index < callParams.Count; index++) {
        HttpHeader param = (HttpHeader) callParams[index];
        if (re(base.G, param.L())) {
          continue;
        }
        ri(param.L(), param.m());
      }
      int queryStart = result.rU('?');
      if (queryStart > -1) {
        // break out existing query string parameters
        StringList parts = new StringList();
        Yw(result.fw(queryStart + 1), "&", parts);
        result.m(0, queryStart);
        TextBuffer name = new TextBuffer();
        TextBuffer value = new TextBuffer();
        for (int index = 0; index < parts.L(); index++) {
          name.U(parts.D(index));
          int separator = name.rU('=');
          // Examples: "b" has no '=' and is added with an empty value; "=x" has '=' at position 0
          // and is skipped by the continue; "a=1" splits into a and 1.
          bool hasValue = (separator >= 0 && separator < (name.K() - 1));
          if (!hasValue) {
            // no value
            value.i();
          }
          else {
            if (separator > 0) {
              value.U(name.fw(separator + 1));
              value.D();
              name.m(0, separator);
            }
            else continue;
          }
          ri(name.L(), value.L());
        }
      }
      for (int index = 0; index < base.G.Count; index++) {
        HttpHeader param = (HttpHeader) base.G[index];
        result.S((index > 0 ? '&' : '?'));
        result.fS(param.L());
        result.S('=');
        result.fS(param.m());
      }
    }

    /// <summary>
    /// Adds the x-ms-version header, then turns each "Name: value" line of extraHeaders into a
    /// header in eri. A line without ':' is appended to the previous header's value after a space,
    /// and such a line before any header is dropped.
    /// </summary>
    private void BuildHeaders() {
      TextBuffer line = new TextBuffer();
      ((ChunkedUploadBase) this).A("x-ms-version", "2018-03-28");
      LineReader reader = new LineReader();
      HeaderEntry2 header = null;
      reader.L(extraHeaders.L(), "\r\n");
      reader.L(true);
      while (reader.K()) {
        line.U(reader.m());
        int colon = line.rU(':');
        if (colon >= 0) {
          header = new HeaderEntry2();
          header.Nq(line.L(), colon);
          line.fy(colon + 1);
          line.e();
          header.A(line.L());
          eri.Add(header);
        }
        else if (header != null) {
          // continuation of the previous header
          line.e();
          header.X(" ");
          header.X(line.L());
        }
      }
    }

    /// <summary>
    /// The verb text comes from the method code through L. The signature covers the query, the
    /// parameters in base.G and the headers in eri, so this must run after BuildQuery and
    /// BuildHeaders have filled them.
    /// </summary>
    private void SignRequest(int method, string query) {
      TextBuffer verb = new TextBuffer();
      TextBuffer authorization = new TextBuffer();
      L(method, verb);
      this.signer.c(accountName.L(), accountKey.L());
      this.signer.R(verb.L(), query, base.G, eri, authorization);
      HG(authorization.L());
    }

    private void WriteHeaders() {
      TextBuffer headers = new TextBuffer();
      HttpHeader header = null;
      for (int index = 0; index < eri.Count; index++) {
        header = (HttpHeader) eri[index];
        headers.L(header.L());
        headers.L(": ");
        headers.L(header.m());
        headers.L("\r\n");
      }
      base.Hk(headers.L());
    }

    protected internal override void SendRequest(string url, int method, byte[] content, int length, bool flag) {
      TextBuffer query;
      
      bool hasLength = (length >= 0);
      if (!hasLength) length = content.Length;
      try {
        query = new TextBuffer();
        ApplyCallParams(false);
        BuildQuery(url, query);
        BuildHeaders();
        if (length > 0) {
          this.signer.w(length);
        }
        SignRequest(method, query.L());
        WriteHeaders();
        base.tK(query.L());
        i(content, 0, length);
        U(method, flag);
      }
      finally {
        if (!l) {
          iA();
        }
        @if();
        ClearResponse();
      }
    }

    /// <summary>
    /// Sets the authorization value, two other base strings and the resource path to empty after
    /// each request, so one request's values are not reused by the next.
    /// </summary>
    protected internal override void ClearResponse() {
      base.ClearResponse();
      base.HG("");
      base.HV("");
      base.Hk("");
      base.SetResourcePath("");
    }
    
    // on engine error, read and throw any response error available
    protected internal override void ThrowServerError() {
      // Throws only when the response carries an x-ms-error-code header; otherwise it returns
      // without throwing.
      string errorCode = this.KJ("x-ms-error-code");
      if (((StringUtil) this).T(errorCode) > 0) {
        TextBuffer message = new TextBuffer();
        try {
          message.S("Server Error [%s]: ", new object[] { errorCode });
          message.L(BS(SL()));
        } catch (System.Exception) {
        }
        if (message.K() != 0) {
          // Messages containing "AuthenticationFailed" throw code 603; all others throw 600.
          if (message.fL("AuthenticationFailed")) {
            Exception authError = new InteropException(603, message.L());
            throw authError;
          } else {
            Exception serverError = new InteropException(600, message.L());
            throw serverError;
          }
        }
      }
    }
    
    /// <summary>
    /// Always throws. The message starts with "Server Error [code]" and adds ": message", "
    /// (Reason: ...)" and " (HeaderName: ...)" for each element present. If parsing fails anywhere,
    /// the whole message becomes the fixed fallback text, and the choice between 603 and 600
    /// follows ThrowServerError's rule.
    /// </summary>
    protected internal override void ParseErrorResponse(TextBuffer response) {
      TextBuffer message = new TextBuffer();
      this.S();
      try {
        this.W.j(response.L());
        this.W.bb();
        base.U("/Error/Code");
        message.S("Server Error [%s]", new object[] { base.m() });
        if (this.y("/Error/Message")) {
          message.L(": ");
          message.L(base.m());
        }
        if (this.y("/Error/Reason")) {
          message.L(" (Reason: ");
          message.L(base.m());
          message.S(')');
        }
        if (this.y("/Error/HeaderName")) {
          message.L(" (HeaderName: ");
          message.L(base.m());
          message.S(')');
        }
      } catch (System.Exception) {
        message.U("Unable to parse the response error from the received data.");
      }
      if (message.fL("AuthenticationFailed")) {
        Exception authError = new InteropException(603, message.L());
        throw authError;
      }
      else {
        Exception serverError = new InteropException(600, message.L());
        throw serverError;
      }
    }

    /// <summary>
    /// All three Notify methods forward only when the owner implements ITransferEvents; otherwise
    /// the events are dropped. The cancel array is passed through as the same reference, so a
    /// listener can write to it.
    /// </summary>
    public override void NotifyProgress(int current, int total, bool[] cancel) {
      bool noListener = transferEvents == null;
      if (!noListener) {
        transferEvents.NotifyProgress(current, total, cancel);
      }
    }

    public void NotifyListedFile(string path, string name, string share, int entryType, 
      string modified, long size, string etag) {
      bool noListener = transferEvents == null;
      if (!noListener) {
        transferEvents.NotifyListedFile(path, name, share, entryType, modified, size, etag);
      }
    }

    public void NotifyListedShare(string share, string etag, string modified, int quota) {
      bool noListener = transferEvents == null;
      if (!noListener) {
        transferEvents.NotifyListedShare(share, etag, modified, quota);
      }
    }
  }
}
