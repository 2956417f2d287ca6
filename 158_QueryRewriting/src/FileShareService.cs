/*
 * Drives Azure Files operations over REST, choosing per call between data-plane URIs on the
 * account's file endpoint and management.azure.com URIs; UseManagementApi makes that choice from
 * the credentials that are configured. Most public operations check that a share is set and that
 * their arguments are valid, then build the URI with BuildFileUri or BuildManagementUri and issue
 * the request through inherited members. UploadData assembles the query string, headers and
 * Authorization header in a fixed order, and ClearSession wipes per-request state in its finally
 * block. Responses are parsed into the files, shares and ranges lists, and each parsed entry is
 * forwarded to the owner's observer when there is one. ResolveProperty exposes further settings by
 * name. The shared buffer elb carries normalized paths and results between helpers, so any step
 * that writes elb overwrites what an earlier step left there.
 */
using System;
namespace QueryRewriting {
  /// <summary>
  /// Besides the base class, this type implements IStorageObserver itself, and its Report methods
  /// only pass calls on to the owner's observer.
  /// </summary>
  internal class FileShareService : StorageServiceBase, IStorageObserver, IApiSession, IDriveConfigurable {
    public FileShareService(object owner, object settings) : base(owner, settings) {
      // The observer is taken only when the owner implements IStorageObserver; otherwise it stays
      // null and every Report method does nothing.
      if (owner is IStorageObserver) {
        observer = (IStorageObserver)owner;
      }
      signer = new RequestSigner(settings);
      oauth = new OAuthAuthenticator(null, settings, this);
      oauth.h("", "", "");
      requestWriter = new XmlPayloadWriter(owner, settings);
      // Request bodies and response parsing use two separate instances, so writing a request body
      // and reading a response keep separate state.
      responseReader = new XmlPayloadWriter(owner, settings);
      // ResetState runs last because it calls into signer and oauth, which must already exist; run
      // earlier, it would dereference null fields and throw.
      this.ResetState();
    }

    // Restore the default property values.
    private void ResetState() {
      createShareQuota = 0;
      deleteShareSnapshots = false;
      ekk = 4194304;
      // -1 means no page size: ListFiles and ListShares send one only when the value is above 0.
      maxResults = -1;
      sendMetadata = false;
      sendMetadataOnCopy = false;
      // Both URI builders read this flag, so HTTPS is the default scheme for data-plane and
      // management requests alike.
      useHttps = true;
      accessKey.v();
      accountName.v();
      signer.j();
      copyId.v();
      copyProgress.v();
      copyStatus.v();
      copyStatusDesc.v();
      // This is the same default that SetEndpointSuffix falls back to for an empty value;
      // BuildFileUri places it right after "<account>.file".
      endpointSuffix.k(".core.windows.net");
      metadata.Clear();
      prefix.v();
      queryParams.Clear();
      ranges.Clear();
      files.Clear();
      uploadBuffer.G();
      marker.v();
      shareName.v();
      sharedAccessSignature.v();
      shares.Clear();
      continuationMarker.v();
      uploadUrl.v();
      authToken.v();
      rawHeaders.v();
      subscriptionId.v();
      resourceGroupName.v();
      // This is the default profile, and ConfigureOAuth picks its default scope from it.
      oauthProfile.k("files");
      tenantId.v();
      if (base.p) {
        oauth.h("", "", "");
      }
    }

    public string GetAccessKey() {
      return accessKey.L();
    }

    public void SetAccessKey(string value) {
      accessKey.k(value);
    }

    public string GetAccountName() {
      return accountName.L();
    }

    public void SetAccountName(string value) {
      accountName.k(value);
    }

    public string GetEndpointSuffix() {
      return endpointSuffix.L();
    }

    public void SetEndpointSuffix(string value) {
      endpointSuffix.k(value);
      endpointSuffix.o();
      // Empty input restores the default suffix, and one trailing '/' is dropped because
      // BuildFileUri adds its own '/' after the suffix; for example ".core.windows.net/" becomes
      // ".core.windows.net".
      if (endpointSuffix.q() == 0)
        endpointSuffix.k(".core.windows.net");
      else if (endpointSuffix.IA("/"))
        endpointSuffix.i(0, endpointSuffix.q() - 1);
    }

    /// <summary>
    /// Holds -1 or a value from 1 to 5000. SetMaxResults enforces this: &amp;&amp; binds tighter
    /// than ||, so -1 passes, while 0, -5 and 5001 raise error 202.
    /// </summary>
    private int GetMaxResults() {
      return maxResults;
    }

    // Validate value of MaxResults property.
    private void SetMaxResults(int value) {
      // Validation.
      if (value != -1 && value < 1 || value > 5000) {
        // Raise exception.
        throw new As4Exception(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
      }

      // Set value.
      maxResults = value;
    }

    /// <summary>
    /// Returns the live list itself. Entries added here are sent by WriteMetadataHeaders or
    /// WriteMetadataJson, and the parsing helpers clear and refill this same list after property
    /// reads.
    /// </summary>
    public AssertionList GetMetadata() {
      return metadata;
    }

    public string GetRawHeaders() {
      return rawHeaders.L();
    }

    /// <summary>
    /// The headers are kept as one CRLF-separated block, and AddRequestHeaders splits it into
    /// headers on every request.
    /// </summary>
    public void SetRawHeaders(string value) {
      rawHeaders.k(value);
    }

    public string GetPrefix() {
      return prefix.L();
    }

    public void SetPrefix(string value) {
      prefix.k(value);
    }

    /// <summary>
    /// This is the live list of user query parameters. BuildSignedUri skips names already collected
    /// for the request, and AddQueryParams does the same when asked to.
    /// </summary>
    public AssertionList GetQueryParams() {
      return queryParams;
    }

    public override string GetRange() {
      return ekn.L();
    }

    public override void SetRange(string value) {
      ekn.k(value);
    }

    public AssertionList GetRangeList() {
      return ranges;
    }

    public byte[] GetUploadBytes() {
      return uploadBuffer.u();
    }

    public void SetUploadBytes(byte[] value) {
      uploadBuffer.i(value);
    }

    /// <summary>
    /// Marker for the next page of ListFiles; after each call that method replaces it with the
    /// service's NextMarker or empties it.
    /// </summary>
    public string GetMarker() {
      return marker.L();
    }

    public void SetMarker(string value) {
      marker.k(value);
    }

    public AssertionList GetFileEntries() {
      return files;
    }

    public string GetShareName() {
      return shareName.L();
    }

    public void SetShareName(string value) {
      // Every '/' is removed, so "/photos/" is stored as "photos" and a share name can never carry
      // a path.
      shareName.k(value);
      // Remove any slashes.
      shareName.t("/", "");
      shareName.u();
    }

    /// <summary>
    /// The value is set through the SharedAccessSignature entry of ResolveProperty, and
    /// AppendSharedAccessSignature adds it to every URI that BuildFileUri builds.
    /// </summary>
    public string GetSharedAccessSignature() {
      return sharedAccessSignature.L();
    }

    /// <summary>
    /// Both ListShares paths share this marker. It holds the XML NextMarker for data-plane
    /// listings, or the full nextLink URI for management listings, which ListShares then requests
    /// as is.
    /// </summary>
    public string GetContinuationMarker() {
      return continuationMarker.L();
    }

    public void SetContinuationMarker(string value) {
      continuationMarker.k(value);
    }

    public AssertionList GetShareEntries() {
      return shares;
    }

    public bool IsUseHttps() {
      return useHttps;
    }

    public void SetUseHttps(bool value) {
      useHttps = value;
    }

    public OAuthSettings GetOAuthSettings() {
      return oauth.D();
    }

    public string GetAuthToken() {
      return authToken.L();
    }

    /// <summary>
    /// Any non-empty token makes UseManagementApi return true, and AddAuthorizationHeader sends it
    /// ahead of OAuth or shared-key signing.
    /// </summary>
    public void SetAuthToken(string value) {
      authToken.k(value);
    }

    // Validate value of OAuthProfile property.
    private void SetOAuthProfile(string value) {
      // Validation.
      TextBuffer profile = new TextBuffer();
      profile.k(value);
      // Only the two profile names that ConfigureOAuth knows pass this check. Anything else raises
      // error 202 before the stored profile or the OAuth settings change.
      if (!profile.z("files") && !profile.z("shares")) {
        // Raise exception.
        throw new As4Exception(202, "Valid values for OAuthProfile.");
      }

      // Store value.
      oauthProfile.k(value);

      // Clear OAuth 2.0 parameters.
      oauth.D().j("");
      oauth.D().Y("");
      oauth.D().r("");
      // The scope is cleared through the same setter that ConfigureOAuth uses, and ConfigureOAuth
      // fills only empty values, so its next call derives the scope for the new profile instead of
      // keeping the old one.
      oauth.D().o("");
    }

    public override void Reset() {
      base.Reset();
      // The base reset runs first, then the local defaults are restored.
      this.ResetState();
    }

    /// <summary>
    /// Each setting is handled as a pair of branches. The first, taken when reader.q() holds,
    /// returns the current value as text; the second stores a value taken from the reader and
    /// returns an empty string. Names not handled here go to the OAuth helper, then to the base
    /// class.
    /// </summary>
    protected internal override string ResolveProperty(ConfigReader2 reader) {
      // Only reads are answered here, and the value matches the x-ms-version header and the sv
      // value put into SAS tokens.
      if (reader.k("APIVersion") && reader.q())
        return "2022-11-02";
      if (reader.k("CopyId") && reader.q())
        return copyId.L();
      if (reader.k("CopyProgress") && reader.q())
        return copyProgress.L();
      if (reader.k("CopyStatus") && reader.q())
        return copyStatus.L();
      if (reader.k("CopyStatusDesc") && reader.q())
        return copyStatusDesc.L();
      if (reader.k("CreateShareQuota") && reader.q())
        return string.Concat(createShareQuota);
      // Stored without checks; CreateShare sends it only when it is above 0, so 0 leaves the quota
      // to the service.
      if (reader.k("CreateShareQuota")) {
        createShareQuota = reader.E();
        return "";
      }
      if (reader.k("DeleteShareSnapshots") && reader.q())
        return deleteShareSnapshots ? "True" : "False";
      if (reader.k("DeleteShareSnapshots")) {
        deleteShareSnapshots = reader.W();
        return "";
      }
      if (reader.k("Endpoint") && reader.q())
        return GetEndpointSuffix();
      // Writes go through SetEndpointSuffix, so the empty-value default and the trailing-slash
      // trim apply.
      if (reader.k("Endpoint")) {
        SetEndpointSuffix(reader.k());
        return "";
      }
      // Writes to FragmentSize are accepted and ignored, while reads fall through to the base
      // class.
      if (reader.k("FragmentSize") && !reader.q())
        return "";
      if (reader.k("LastStringToSign") && reader.q())
        return signer.x();
      if (reader.k("MaxResults") && reader.q())
        return string.Concat(GetMaxResults());
      // Goes through SetMaxResults, so values other than -1 or 1 to 5000 raise error 202.
      if (reader.k("MaxResults")) {
        SetMaxResults(reader.E());
        return "";
      }
      if (reader.k("SendMetadata") && reader.q())
        return sendMetadata ? "True" : "False";
      if (reader.k("SendMetadata")) {
        sendMetadata = reader.W();
        return "";
      }
      if (reader.k("SendMetadataOnCopy") && reader.q())
        return sendMetadataOnCopy ? "True" : "False";
      if (reader.k("SendMetadataOnCopy")) {
        sendMetadataOnCopy = reader.W();
        return "";
      }
      if (reader.k("SharedAccessSignature") && reader.q())
        return sharedAccessSignature.L();
      if (reader.k("SharedAccessSignature")) {
        sharedAccessSignature.k(reader.k());
        return "";
      }
      if (reader.k("SubscriptionID") && reader.q())
        return subscriptionId.L();
      if (reader.k("SubscriptionID")) {
        subscriptionId.k(reader.k());
        return "";
      }
      if (reader.k("ResourceGroupName") && reader.q())
        return resourceGroupName.L();
      if (reader.k("ResourceGroupName")) {
        resourceGroupName.k(reader.k());
        return "";
      }
      if (reader.k("OAuthProfile") && reader.q())
        return oauthProfile.L();
      // Goes through SetOAuthProfile, which checks the name and clears the OAuth scope and related
      // settings.
      if (reader.k("OAuthProfile")) {
        SetOAuthProfile(reader.k());
        return "";
      }
      if (reader.k("TenantID") && reader.q())
        return tenantId.L();
      if (reader.k("TenantID")) {
        tenantId.k(reader.k());
        return "";
      }
      // Settings that the OAuth helper claims are answered by it, ahead of the LogLevel and Range
      // branches below.
      if (oauth != null && oauth.B(reader))
        return oauth.F(reader);
      if (reader.k("LogLevel") && reader.q())
        return base.ResolveProperty(reader);
      // A LogLevel write reaches both the OAuth helper and the base class, so both use the same
      // level; reads come from the base class alone.
      if (reader.k("LogLevel")) {
        oauth.F(reader);
        return base.ResolveProperty(reader);
      }
      // Range is stored in ekn, the same field that GetRange and SetRange use.
      if (reader.k("Range") && reader.q())
        return ekn.L();
      if (reader.k("Range")) {
        ekn.k(reader.k());
        return "";
      }
      return base.ResolveProperty(reader);
    }

    public void AbortCopyFile(string destFilePath, string id) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(destFilePath, "DestFilePath must be specified when calling this method.", true);
      hn(id, "CopyId must be specified when calling this method.");

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      // The copy is addressed by its destination file, and the id returned by CopyFile picks which
      // pending copy to abort.
      BuildFileUri(shareName.L(), destFilePath, uri);

      // Build Resource.
      z("comp", "copy");
      z("copyid", id);

      // Build headers.
      this.Y("x-ms-copy-action", "abort");

      // Execute the REST command.
      v(uri.L(), 5, "");
    }

    /// <summary>
    /// Duplicates are not merged: each call appends another entry with the name kept as given, and
    /// WriteMetadataHeaders adds the "x-ms-meta-" prefix when it is missing.
    /// </summary>
    public void AddMetadata(string name, string value) {
      MetadataEntry entry = new MetadataEntry();
      entry.VdV(name);
      entry.VdK(value);
      metadata.Add(entry);
    }

    public void AddQueryParam(string name, string value) {
      OT(queryParams, name, value, false);
    }

    public void ClearRange(string filePath, long first, long last) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(filePath, "DestFilePath must be specified when calling this method.", true);
      // 0 is valid for both bounds and the range is inclusive, so first 0 and last 0 clears one
      // byte.
      if (first < 0L) {
        throw new As4Exception(202, "First must be greater than or equal to 0.");
      }

      if (last < 0L) {
        throw new As4Exception(202, "Last must be greater than or equal to 0.");
      }

      if (last < first) {
        throw new As4Exception(202, "Last must be greater than or equal to First.");
      }

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      BuildFileUri(shareName.L(), filePath, uri);

      // Build Resource.
      z("comp", "range");

      // Build headers.
      this.Y("x-ms-write", "clear");
      // Both bounds go into the header as given; for example, first 0 and last 511 gives
      // "bytes=0-511", which is 512 bytes.
      elb.C("bytes=%lld-%lld", new object[] { first, last });
      this.Y("x-ms-range", elb.L());

      // Execute the REST command.
      v(uri.L(), 5, "");
    }

    public string CopyFile(string fromFilePath, string toFilePath, string destShare) {
      // Initialize variables.
      string result;

      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(fromFilePath, "FromFilePath must be specified when calling this method.", true);
      XX(toFilePath, "ToFilePath must be specified when calling this method.", true);

      // Determine the destination share.
      TextBuffer share = new TextBuffer();
      // An empty destShare targets the current share, and the source is always read from the
      // current share.
      share.k(((EmptyArrays)this).A(destShare) > 0 ? destShare : shareName.L());
      share.u();

      // Build destination Uri.
      TextBuffer destUri = new TextBuffer();
      BuildFileUri(share.L(), toFilePath, destUri);

      // Build source Uri.
      BuildFileUri(shareName.L(), fromFilePath, elb);

      // Build headers.
      this.Y("x-ms-copy-source", elb.L());

      if (sendMetadataOnCopy) {
        WriteMetadataHeaders();
      }

      // Execute the REST command.
      v(destUri.L(), 5, "");

      // Retrieve the copy state from the response headers.
      ParseCopyHeaders();

      // A copy id is returned only while the status reads "pending"; any other status gives an
      // empty string.
      result = copyStatus.z("pending") ? copyId.L() : "";

      return result;
    }

    public string CreateFile(string newFilePath, long fileLength) {
      // Initialize variables.
      string result;

      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(newFilePath, "NewFilePath must be specified when calling this method.", true);
      // 0 is allowed and only negative lengths are rejected; the size is declared here, and
      // UploadFile calls this method before any range is written.
      if (fileLength < 0L) {
        throw new As4Exception(202, "FileLength must be greater than or equal to 0.");
      }

      // Strip trailing slash if needed.
      NormalizePath(newFilePath, elb);

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      BuildFileUri(shareName.L(), elb.L(), uri);

      // Build headers.
      this.Y("x-ms-type", "file");
      this.i("x-ms-content-length", fileLength);

      if (sendMetadata) {
        WriteMetadataHeaders();
      }

      // Execute the REST command.
      v(uri.L(), 5, "");

      result = elb.L();

      return result;
    }

    public string CreateDirectory(string newFolderPath) {
      // Initialize variables.
      string result;

      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(newFolderPath, "NewFolderPath must be specified when calling this method.", true);

      // Strip trailing slash if needed.
      NormalizePath(newFolderPath, elb);

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      // The returned path is the normalized form left in elb, with a leading '/' and no trailing
      // one.
      BuildFileUri(shareName.L(), elb.L(), uri);

      // Build Resource.
      z("restype", "directory");

      // Build headers.
      if (sendMetadata) {
        WriteMetadataHeaders();
      }

      // Execute the REST command.
      v(uri.L(), 5, "");

      result = elb.L();

      return result;
    }

    public void CreateShare() {
      // Ensure Share has been set.
      EnsureShare();

      // Build Uri.
      TextBuffer uri = new TextBuffer();

      // Management calls carry quota and metadata in a JSON body from BuildShareProperties,
      // whereas the data-plane branch below sends them as headers.
      if (UseManagementApi()) {
        TextBuffer content = new TextBuffer();
        BuildManagementUri(shareName.L(), uri);

        // Build Resource.
        z("api-version", "2023-01-01");

        // Build content.
        BuildShareProperties(createShareQuota, content);

        // Execute the REST command.
        v(uri.L(), 5, content.L());
      }
      else {
        BuildFileUri(shareName.L(), "", uri);

        // Build Resource.
        z("restype", "share");

        // Build headers.
        if (createShareQuota > 0) {
          // Only a positive quota is sent, so 0 leaves the header out.
          E("x-ms-share-quota", createShareQuota);
        }

        if (sendMetadata) {
          WriteMetadataHeaders();
        }

        // Execute the REST command.
        v(uri.L(), 5, "");
      }
    }

    public void RenameFile(string oldFilePath, string newFilePath) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(oldFilePath, "OldFilePath must be specified when calling this method.", true);
      XX(newFilePath, "NewFilePath must be specified when calling this method.", true);

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      TextBuffer source = new TextBuffer();
      BuildFileUri(shareName.L(), newFilePath, uri);
      // The new path is the request target and the old path goes into x-ms-file-rename-source;
      // both URIs carry the SAS query string if one is set.
      BuildFileUri(shareName.L(), oldFilePath, source);

      // Build Resource.
      z("comp", "rename");

      // Build headers.
      this.Y("x-ms-file-rename-source", source.L());
      if (base.K) {
        this.Y("x-ms-file-rename-replace-if-exists", "true");
      }

      // Execute the REST command.
      v(uri.L(), 5, "");
    }

    public void RenameDirectory(string oldDirPath, string newDirPath) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(oldDirPath, "oldDirPath must be specified when calling this method.", true);
      XX(newDirPath, "newDirPath must be specified when calling this method.", true);

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      TextBuffer source = new TextBuffer();
      // Unlike RenameFile, this method never adds a replace-if-exists header.
      BuildFileUri(shareName.L(), newDirPath, uri);
      BuildFileUri(shareName.L(), oldDirPath, source);

      // Build Resource.
      z("comp", "rename");
      z("restype", "directory");

      // Build headers.
      this.Y("x-ms-file-rename-source", source.L());

      // Execute the REST command.
      v(uri.L(), 5, "");
    }

    public void DeleteFile(string filePath) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(filePath, "FilePath must be specified when calling this method.", true);

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      BuildFileUri(shareName.L(), filePath, uri);

      // Execute the REST command.
      v(uri.L(), 6, "");
    }

    public void DeleteDirectory(string dirPath) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(dirPath, "FilePath must be specified when calling this method.", true);

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      BuildFileUri(shareName.L(), dirPath, uri);

      // Build Resource.
      z("restype", "directory");

      // Execute the REST command.
      v(uri.L(), 6, "");
    }

    // Delete a share.
    public void DeleteShare() {
      // Ensure Share has been set.
      EnsureShare();

      // Build Uri.
      TextBuffer uri = new TextBuffer();

      if (UseManagementApi()) {
        BuildManagementUri(shareName.L(), uri);

        // Build Resource.
        z("api-version", "2023-01-01");
        // The management API takes the snapshot option as a query parameter, and the data-plane
        // API below takes it as a header.
        if (deleteShareSnapshots) {
          z("$include", "snapshots");
        }
      }
      else {
        BuildFileUri(shareName.L(), "", uri);

        // Build Resource.
        z("restype", "share");

        // Build headers.
        if (deleteShareSnapshots) {
          this.Y("x-ms-delete-snapshots", "include");
        }
      }

      v(uri.L(), 6, "");
    }

    public void DownloadFile(string filePath) {
      // Declare variables.
      TextBuffer range;
      TextBuffer uri;

      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(filePath, "FilePath must be specified when calling this method.", true);

      // Build Uri.
      uri = new TextBuffer();
      BuildFileUri(shareName.L(), filePath, uri);

      // Build headers.
      range = new TextBuffer();
      sd(range);
      ((ContentSource)this).M("x-ms-range", range.L());

      try {
        sa(true);
        sM(true);
        dZ(uri.L(), 1, "", false);
      } catch (As4Exception err) {
        // For error 301 only, sH gets the buffer before the original exception is rethrown. Any
        // failure in that attempt is discarded so it cannot replace the first error, and Fj runs
        // in every case.
        if (err.N() == 301)
          try {
            sH(uploadBuffer);
          } catch (System.Exception) {}

        throw err;
      } finally {
        Fj();
      }

      L(uploadBuffer, true);
    }

    public void GetFileProperties(string filePath) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(filePath, "FilePath must be specified when calling this method.", true);

      // Type 0 marks a file, so GetProperties also reads the copy-state headers.
      GetProperties(filePath, 0);
    }

    public void GetDirectoryProperties(string dirPath) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(dirPath, "FilePath must be specified when calling this method.", true);

      // Type 1 marks a directory, so GetProperties adds restype=directory and leaves the copy
      // state untouched.
      GetProperties(dirPath, 1);
    }

    public string GenerateSasToken(string path, string permissions, string startTime, string expiryTime) {
      // Declare variables.
      int index;
      string result;
      TextBuffer target;
      TextBuffer resource;

      // Ensure Share has been set.
      EnsureShare();
      // Signing needs the account name and key, so a token or a SAS alone does not satisfy this
      // method.
      hn(accountName.L(), "The Account property must be set before calling this method.");
      hn(accessKey.L(), "The AccessKey property must be set before calling this method.");

      // If no stored access policy is referenced, ensure the required properties are specified.
      index = hq(queryParams, "si");
      // When no "si" parameter is found (a negative index) or its value is empty, permissions and
      // expiry are required; a non-empty "si" lets a stored access policy supply them instead.
      if (index < 0 || ((EmptyArrays)this).A(((QueryParameter)queryParams[index]).A()) == 0) {
        hn(permissions, "Permissions must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
        hn(expiryTime, "ExpiryTime must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
      }

      // Build Uri.
      resource = new TextBuffer();
      NormalizePath(path, resource);

      // A resource of only '/' refers to the share itself.
      if (resource.z("/")) {
        // A path of "/" survives NormalizePath unchanged and is emptied here, so the token covers
        // the whole share; "docs/a.txt" instead becomes "/docs/a.txt" and stays.
        resource.v();
      }

      elb.v();
      try {
        target = new TextBuffer();
        z("sv", "2022-11-02");
        hB("sp", permissions);
        hB("st", startTime);
        hB("se", expiryTime);
        // sr is "f" for a file path and "s" for the share, chosen by whether any resource path
        // remains.
        z("sr", resource.q() > 0 ? "f" : "s");
        // The signed resource is the share name plus the path; for example "data" and
        // "/docs/a.txt" give "data/docs/a.txt".
        target.k(shareName.L());

        if (resource.q() > 0) {
          target.B(resource.L());
        }

        // User parameters are added after the fixed SAS fields and are skipped when their name is
        // already present, so they cannot replace sv, sp, st, se or sr.
        AddQueryParams(true);
        signer.j(accountName.L(), accessKey.L());
        // The signature is computed into elb before "sig" is added, so sig is not part of what
        // gets signed.
        signer.k("file", target.L(), ekw, elb);
        z("sig", elb.L());
        // target is reused for the full request URI, which already carries any configured SAS
        // query string.
        BuildFileUri(shareName.L(), resource.L(), target);

        // elb now receives the final URI with every collected parameter, replacing the signature
        // text it held.
        BuildSignedUri(target.L(), elb);
      } finally {
        // ClearSession runs even when signing throws, so SAS parameters do not carry over into the
        // next request.
        ClearSession();
      }

      result = elb.L();

      return result;
    }

    public void ListRanges(string filePath) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(filePath, "FilePath must be specified when calling this method.", true);

      TextBuffer uri = new TextBuffer();

      // Build Uri.
      BuildFileUri(shareName.L(), filePath, uri);

      // Build Resource.
      z("comp", "rangelist");

      // Execute the REST command.
      v(uri.L(), 1, "");

      // Parse into an array of values.
      base.N("/Ranges");

      // Each call replaces the range list, and entries from earlier calls are not kept.
      ranges.Clear();

      int count = F();

      RangeEntry range;

      if (count > 0) {
        // Node indexes start at 1, so the loop runs from 1 to count inclusive; with a count of 0
        // the list stays empty.
        for (int i = 1; i <= count; i++) {
          range = new RangeEntry();

          // Extract the nodes and their values.
          W("/Ranges", i, "/Start");
          range.x(dW());

          W("/Ranges", i, "/End");
          range.F(dW());

          ranges.Add(range);
        }
      }
    }

    public void GetShareStats() {
      // Ensure Share has been set.
      EnsureShare();

      ShareEntry share = new ShareEntry();

      try {
        // While ekx is true, UploadData's finally block skips its FO call; this method's finally
        // resets the flag.
        ekx = true;
        FO();
        TextBuffer uri = new TextBuffer();

        // Management responses are JSON, parsed from the "/json/id" node. The data-plane branch
        // needs two requests: one for the property headers and one for usage.
        if (UseManagementApi()) {
          TextBuffer response = new TextBuffer();
          BuildManagementUri(shareName.L(), uri);

          // Build Resource.
          z("api-version", "2023-01-01");
          z("$expand", "stats");

          // Execute the REST command.
          v(uri.L(), 1, "");
          responseReader.mj();
          responseReader.v(true);
          responseReader.k(3);
          sC(response);

          // Parse the response string.
          if (response.q() > 0) {
            responseReader.x(response.L());
            responseReader.mY();
            responseReader.o("/json/id");
            JsonNode node = responseReader.B();

            ParseShareJson(node, share);
          }
        }
        else {
          BuildFileUri(shareName.L(), "", uri);

          // Build Resource.
          z("restype", "share");

          // Execute the REST command.
          v(uri.L(), 3, "");

          // Parse the response headers.
          ParseShareHeaders(shareName.L(), share);

          // Retrieve the metadata from the response headers.
          ParseMetadataHeaders();

          // Request the share statistics.
          z("restype", "share");
          // The second request sends restype=share again, together with comp=stats, and reads
          // ShareUsageBytes from the XML body.
          z("comp", "stats");
          v(uri.L(), 1, "");

          // Extract the nodes and their values.
          base.N("/ShareStats/ShareUsageBytes");
          share.G(s());
        }

        // The share list is replaced with this single entry.
        shares.Clear();
        shares.Add(share);
      } finally {
        ekx = false;
      }

      // The observer hears about the share only after ekx has been reset.
      ReportShareEntry(share.s(), share.Y(), share.u(), share.P());
    }

    public void ListFiles(string folderPath) {
      // Ensure Share has been set.
      EnsureShare();

      // For paging, marker is sent as given, and after the call it holds the next page's marker or
      // is emptied on the last page. The files list is kept and appended to only when base.H is
      // true and this call used a non-empty marker; otherwise each call starts from an empty list.
      TextBuffer path = new TextBuffer();
      TextBuffer uri = new TextBuffer();
      // The normalized folder also goes to ParseFileList, which builds each entry's path from it.
      NormalizePath(folderPath, path);

      // Build Uri.
      BuildFileUri(shareName.L(), path.L(), uri);

      // Build Resource.
      z("restype", "directory");
      z("comp", "list");
      z("include", "Timestamps,ETag,Attributes");
      hB("marker", marker.L());
      hB("prefix", prefix.L());
      // The default of -1 sends no maxresults, which leaves the page size to the service.
      if (maxResults > 0)
        W("maxresults", maxResults);

      // Execute the REST command.
      v(uri.L(), 1, "");

      // Reset array for a new page of results.
      if (!(base.H && marker.q() != 0))
        files.Clear();

      // Parse into an array of values.
      ParseFileList(shareName.L(), path.L());

      // Get the continuation marker.
      if (!F("/EnumerationResults/NextMarker", marker))
        marker.v();
    }

    public void ListShares() {
      // Build Uri.
      TextBuffer uri = new TextBuffer();

      if (UseManagementApi()) {
        // A stored nextLink is requested as is, and this branch adds no api-version, page size or
        // filter to it.
        if (continuationMarker.q() > 0) {
          uri.k(continuationMarker.L());
        }
        else {
          BuildManagementUri("", uri);

          // Build Resource.
          z("api-version", "2023-01-01");
          if (maxResults > 0) {
            W("maxpagesize", maxResults);
          }

          if (prefix.q() > 0) {
            // The prefix text is passed unchanged as the $filter value.
            z("$filter", prefix.L());
          }
        }

        // As in the XML branch, the list is cleared unless base.H is true and a continuation
        // marker was in use; ParseShareListJson then updates the marker itself.
        v(uri.L(), 1, "");

        // Reset array for a new page of results.
        if (!(base.H && continuationMarker.q() != 0))
          shares.Clear();

        ParseShareListJson();
      }
      else {
        BuildFileUri("", "", uri);

        // Build Resource.
        z("comp", "list");
        hB("marker", continuationMarker.L());
        hB("prefix", prefix.L());
        if (maxResults > 0) {
          W("maxresults", maxResults);
        }

        v(uri.L(), 1, "");

        // Reset array for a new page of results.
        if (!(base.H && continuationMarker.q() != 0))
          shares.Clear();

        ParseShareListXml();

        // Get the continuation marker.
        if (!F("/EnumerationResults/NextMarker", continuationMarker))
          continuationMarker.v();
      }
    }

    public void WriteRange(string filePath, long writeOffset) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(filePath, "FilePath must be specified when calling this method.", true);
      // The data written comes from uploadBuffer, because WriteRange passes no chunk and PutRange
      // then measures that buffer.
      if (writeOffset < 0L) {
        throw new As4Exception(202, "WriteOffset must be greater than or equal to 0.");
      }

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      BuildFileUri(shareName.L(), filePath, uri);

      PutRange(uri.L(), writeOffset, null);
    }

    public void ResizeFile(string filePath, long newSize) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(filePath, "FilePath must be specified when calling this method.", true);
      // 0 is allowed, and negative sizes are rejected before any request.
      if (newSize < 0L) {
        throw new As4Exception(202, "NewSize must be greater than or equal to 0.");
      }

      // Build Uri.
      TextBuffer uri = new TextBuffer();
      BuildFileUri(shareName.L(), filePath, uri);

      // Build Resource.
      z("comp", "properties");

      // Build headers.
      this.i("x-ms-content-length", newSize);

      v(uri.L(), 5, "");
    }

    public void SetShareQuota(int quota) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      if (quota < 1) {
        // The quota must be at least 1 here, unlike CreateShare, where 0 leaves the quota out.
        throw new As4Exception(202, "Quota must be greater than or equal to 1.");
      }

      // Build Uri.
      TextBuffer uri = new TextBuffer();

      if (UseManagementApi()) {
        TextBuffer content = new TextBuffer();
        // BuildShareProperties also writes metadata when sendMetadata is set, so a quota change
        // through the management API can carry metadata too.
        BuildManagementUri(shareName.L(), uri);

        // Build Resource.
        z("api-version", "2023-01-01");

        // Build content.
        BuildShareProperties(quota, content);

        // Execute the REST command.
        v(uri.L(), 7, content.L());
      }
      else {
        BuildFileUri(shareName.L(), "", uri);

        // Build Resource.
        z("restype", "share");
        z("comp", "properties");

        // Build headers.
        E("x-ms-share-quota", quota);

        v(uri.L(), 5, "");
      }
    }

    public void SetMetadata(string path, int resourceType) {
      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      if (resourceType < 0 || resourceType > 2) {
        // 0 is a file, 1 a directory and 2 the share, matching the restype chosen further down.
        throw new As4Exception(202, "ResourceType must be 0, 1, or 2.");
      }

      // Files and directories need a path, while for the share the path is ignored and may be
      // null.
      if (resourceType < 2 && (path == null || ((EmptyArrays)this).A(path) == 0)) {
        TextBuffer message = new TextBuffer();
        message.C("Path must be specified when calling this method with a ResourceType of %d.", new object[] { resourceType });
        throw new As4Exception(604, message.L());
      }

      // Build Uri.
      TextBuffer uri = new TextBuffer();

      // Quota 0 keeps shareQuota out of the JSON body, and metadata is written there only when
      // sendMetadata is set.
      if (resourceType == 2 && UseManagementApi()) {
        TextBuffer content = new TextBuffer();
        BuildManagementUri(shareName.L(), uri);

        // Build Resource.
        z("api-version", "2023-01-01");

        // Build content.
        BuildShareProperties(0, content);

        // Execute the REST command.
        v(uri.L(), 7, content.L());
      }
      else {
        // The share case uses an empty path, which gives the share root. On this path metadata
        // headers are written regardless of sendMetadata.
        BuildFileUri(shareName.L(), resourceType < 2 ? path : "", uri);

        // Build headers.
        WriteMetadataHeaders();

        // Build Resource.
        z("comp", "metadata");

        if (resourceType == 1) {
          z("restype", "directory");
        }
        else if (resourceType == 2) {
          z("restype", "share");
        }

        v(uri.L(), 5, "");
      }
    }

    public string GetFileUrl(string newFilePath) {
      // Initialize variables.
      string result;

      // Ensure Share has been set.
      EnsureShare();

      // Validate parameters.
      XX(newFilePath, "NewFilePath must be specified when calling this method.", true);

      // Upload the file.
      TextBuffer path = new TextBuffer();
      NormalizePath(newFilePath, path);
      // The whole upload runs first, so the file is created and written before any result is
      // produced.
      UploadFile(path.L());

      elb.IE(path);
      result = elb.L();

      return result;
    }

    // Add the metadata entries in the entry list as request headers.
    private void WriteMetadataHeaders() {
      // Process metadata entries in list.
      TextBuffer name;

      name = new TextBuffer();

      for (int i = 0; i < metadata.Count; ++i) {
        MetadataEntry entry = (MetadataEntry)metadata[i];

        // Set name.
        name.k(entry.v());
        // A name that already starts with "x-ms-meta-" is used as is; otherwise the prefix is
        // added, so "author" and "x-ms-meta-author" both send "x-ms-meta-author".
        if (!name.IW("x-ms-meta-")) {
          name.k("x-ms-meta-");
          name.B(entry.v());
        }

        this.Y(name.L(), entry.x());
      }
    }

    // Write the metadata entries in the entry list to the request content.
    private void WriteMetadataJson() {
      // Process metadata entries in list.

      if (metadata.Count == 0)
        return;

      // An empty list has already returned above, so the body then carries no metadata object at
      // all rather than an empty one.
      requestWriter.F("metadata");
      requestWriter.mB();

      for (int i = 0; i < metadata.Count; ++i) {
        MetadataEntry entry = (MetadataEntry)metadata[i];

        // Write next entry.
        requestWriter.L(entry.v(), entry.x(), 2);
      }

      requestWriter.mq();
    }

    // Write the share's properties to the request content.
    private void BuildShareProperties(int quota, TextBuffer content) {
      // A quota of 0 or less leaves shareQuota out, and metadata follows only when sendMetadata is
      // set; content receives the writer's text at the end.
      requestWriter.mj();
      requestWriter.mB();
      requestWriter.F("properties");
      requestWriter.mB();
      if (quota > 0) {
        TextBuffer value = new TextBuffer();
        value.N(quota);
        requestWriter.L("shareQuota", value.L(), 3);
      }

      if (sendMetadata) {
        WriteMetadataJson();
      }

      requestWriter.mq();
      requestWriter.mq();
      content.k(requestWriter.G());
    }

    // Compose a Uri for REST calls based on the current service and share properties.
    private void BuildFileUri(string share, string path, TextBuffer uri) {
      uri.k(useHttps ? "https://" : "http://");
      uri.B(accountName.L());
      uri.B(".file");
      uri.B(endpointSuffix.L());
      uri.D('/');

      // With an empty share the URI stops at the account root and keeps its '/'; the
      // trailing-slash trim applies only when a path was added.
      if (((EmptyArrays)this).A(share) > 0) {
        uri.B(share);

        if (((EmptyArrays)this).A(path) > 0) {
          if (pT("/", path, 1) != 0) {
            uri.D('/');
          }

          RequestSigner.q(path, uri);

          // Never ends with "/".
          if (uri.IA("/"))
            uri.i(0, uri.q() - 1);
        }
      }

      // Every data-plane URI gets the SAS query string here, including copy and rename sources.
      AppendSharedAccessSignature(uri);
    }

    private void BuildManagementUri(string share, TextBuffer uri) {
      uri.k(useHttps ? "https://" : "http://");
      uri.B("management.azure.com/subscriptions/");
      uri.B(subscriptionId.L());
      uri.B("/resourceGroups/");
      uri.B(resourceGroupName.L());
      uri.B("/providers/Microsoft.Storage/storageAccounts/");
      uri.B(accountName.L());
      uri.B("/fileServices/default/shares");

      if (((EmptyArrays)this).A(share) > 0) {
        uri.D('/');
        uri.B(share);
      }
    }

    // Add a leading slash and strip a trailing slash as needed.
    private void NormalizePath(string path, TextBuffer result) {
      // result is emptied first, so the caller's buffer may hold anything beforehand.
      result.v();

      if (pT("/", path, 1) != 0) {
        result.D('/');
      }

      // Concatenate path.
      result.B(path);

      // Never ends with "/".
      if (result.q() > 1 && result.IA("/")) {
        // The length check keeps a lone "/" intact, so "/" stays "/" while "dir/" becomes "/dir".
        result.i(0, result.q() - 1);
      }
    }

    private void GetProperties(string path, int type) {
      // Initialize variables.
      TextBuffer uri = new TextBuffer();

      // elb holds the normalized path through the request and is passed to ParseFileHeaders, so
      // the entry's path is the normalized form.
      NormalizePath(path, elb);

      // Build Uri.
      BuildFileUri(shareName.L(), elb.L(), uri);

      // Build Resource.
      if (type == 1) {
        z("restype", "directory");
      }

      FileEntry entry = new FileEntry();

      // Execute the REST command.
      v(uri.L(), 3, "");

      // Retrieve the response headers.
      ParseFileHeaders(shareName.L(), elb.L(), type, entry);
      // Metadata from the response replaces whatever the metadata list held, including entries
      // added but not yet sent.
      ParseMetadataHeaders();

      // Copy state applies only to files, so for directories the copy fields keep their previous
      // values.
      if (type == 0) {
        ParseCopyHeaders();
      }

      // The files list ends up with exactly this one entry.
      files.Clear();
      files.Add(entry);

      // Fire OnParsedFile.
      ReportEntry(entry.x(), entry.u(), entry.P(), entry.E(), entry.F(), entry.k(), entry.N());
    }

    // Parses the copy state from the last response on a file.
    private void ParseCopyHeaders() {
      // Each copy field is overwritten from the last response, so CopyFile and GetFileProperties
      // both refresh all four.
      copyId.k(sX("x-ms-copy-id"));
      copyProgress.k(sX("x-ms-copy-progress"));
      copyStatus.k(sX("x-ms-copy-status"));
      copyStatusDesc.k(sX("x-ms-copy-status-description"));
    }

    // Parses the metadata from the last response headers into the metadata list.
    private void ParseMetadataHeaders() {
      // Reset the metadata entries.
      metadata.Clear();

      TextBuffer name = new TextBuffer();
      // Only headers starting with "x-ms-meta-" are kept, and the 10 characters of that prefix are
      // cut off, so "x-ms-meta-author" becomes "author".
      AssertionList headers = KW();

      for (int i = 0; i < headers.Count; i++) {
        HeaderPair header = (HeaderPair)headers[i];

        // Set name
        name.k(header.i());

        // Check if this is a metadata header.
        if (name.IW("x-ms-meta-")) {
          // Get the name.
          name.h(10);

          // Add to collection.
          AddMetadata(name.L(), header.N());
        }
      }
    }

    private void ParseFileHeaders(string share, string path, int type, FileEntry entry) {
      TextBuffer value = new TextBuffer();

      // Initialize local variables.
      TextBuffer attributes = new TextBuffer();

      entry.A(sX("Content-MD5"));
      entry.N(sX("Content-Type"));
      entry.P(sX("ETag"));
      entry.i(sX("Last-Modified"));
      entry.o(sX("x-ms-file-creation-time"));
      entry.q(sX("x-ms-file-last-write-time"));
      entry.k(sX("x-ms-file-change-time"));

      value.k(path);
      // The name is the text after the last '/', so "/dir/a.txt" gives "a.txt".
      value.h(value.IP('/') + 1);
      entry.t(value.L());
      entry.h(path);
      entry.M(share);

      // Get the number of bytes transferred.
      value.k(sX("Content-Length"));
      // A missing or empty Content-Length gives a size of 0.
      entry.Y(value.q() > 0 ? value.G() : 0L);

      entry.E(type);

      // Parse attributes if any.
      attributes.k(sX("x-ms-file-attributes"));
      ParseAttributes(attributes, entry);
    }

    private void ParseFileList(string share, string folder) {
      // Find the nodes return.
      base.N("/EnumerationResults/Entries");
      int count = F();
      int type;

      TextBuffer path = new TextBuffer();
      TextBuffer name = new TextBuffer();
      TextBuffer lastModified = new TextBuffer();
      TextBuffer creationTime = new TextBuffer();
      TextBuffer lastAccessTime = new TextBuffer();
      TextBuffer lastWriteTime = new TextBuffer();
      TextBuffer changeTime = new TextBuffer();
      TextBuffer attributes = new TextBuffer();
      TextBuffer etag = new TextBuffer();
      TextBuffer encoded = new TextBuffer();

      // Parse into an array of values.
      for (int i = 1; i <= count; i++) {
        r("/EnumerationResults/Entries", i);
        // An entry element named "File" gets type 0, and any other element name gets 1.
        type = ((EmptyArrays)this).C("File", base.Y()) == 0 ? 0 : 1;

        // Build the path.
        path.k(folder);
        // This avoids a doubled slash: folder "/" gives "/a.txt", and folder "/dir" gives
        // "/dir/a.txt".
        if (!path.z("/")) {
          path.D('/');
        }

        // Extract the nodes and their values.
        W("/EnumerationResults/Entries", i, "/Name");
        name.k(o());

        // The name goes through name.r() only when the Encoded attribute reads "true".
        if (A(u(), "Encoded", encoded) && encoded.IB("true")) {
          name.r();
        }

        path.B(name.L());

        W("/EnumerationResults/Entries", i, "/Properties/Last-Modified");
        lastModified.k(o());

        W("/EnumerationResults/Entries", i, "/Properties/CreationTime");
        creationTime.k(o());

        W("/EnumerationResults/Entries", i, "/Properties/LastAccessTime");
        lastAccessTime.k(o());

        W("/EnumerationResults/Entries", i, "/Properties/LastWriteTime");
        lastWriteTime.k(o());

        W("/EnumerationResults/Entries", i, "/Properties/ChangeTime");
        changeTime.k(o());

        W("/EnumerationResults/Entries", i, "/Properties/Etag");
        etag.k(o());

        W("/EnumerationResults/Entries", i, "/Attributes");
        attributes.k(o());

        FileEntry entry = new FileEntry();
        entry.t(name.L());
        entry.h(path.L());
        entry.M(share);
        entry.E(type);
        entry.i(lastModified.L());
        entry.o(creationTime.L());
        entry.F(lastAccessTime.L());
        entry.q(lastWriteTime.L());
        entry.k(changeTime.L());
        entry.P(etag.L());
        ParseAttributes(attributes, entry);

        // Only assign size to files and not directories.
        if (type == 0) {
          // Directories never get a size, so theirs stays at the entry's default.
          W("/EnumerationResults/Entries", i, "/Properties/Content-Length");
          entry.Y(dW());
        }

        // Fire OnParsedFile.
        files.Add(entry);
        // Entries are only appended here, and ListFiles decides whether earlier pages are kept.
        ReportEntry(entry.x(), entry.u(), entry.P(), entry.E(), entry.F(), entry.k(), entry.N());
      }
    }

    // Parse the share properties returned in JSON format.
    private void ParseShareJson(JsonNode node, ShareEntry share) {
      JsonNode property;
      JsonNode entry;

      // Loops until the chain of nodes runs out, acting only on etag, properties and name; other
      // names are skipped.
      while (node != null) {
        // Check for which property to set
        if (((EmptyArrays)this).C(node.M(), "etag") == 0) {
          share.h(node.QY());
        }
        else if (((EmptyArrays)this).C(node.M(), "properties") == 0) {
          property = node.v();

          while (property != null) {
            if (((EmptyArrays)this).C(property.M(), "lastModifiedTime") == 0) {
              share.B(property.QY());
            }
            else if (((EmptyArrays)this).C(property.M(), "shareUsageBytes") == 0) {
              // Usage bytes are parsed as long and capped at the int range the share's field holds;
              // quota is parsed as int, which throws for values beyond int range.
              share.G((int)Math.Min(long.Parse(property.QY()), int.MaxValue));
            }
            else if (((EmptyArrays)this).C(property.M(), "shareQuota") == 0) {
              share.t(int.Parse(property.QY()));
            }
            else if (((EmptyArrays)this).C(property.M(), "metadata") == 0) {
              // Reset the metadata entries.
              metadata.Clear();

              // Metadata replaces the shared list, so after a listing it holds the metadata of the
              // last share that carried any.
              entry = property.v();

              while (entry != null) {
                AddMetadata(entry.M(), entry.QY());
                entry = entry.z();
              }
            }

            property = property.z();
          }
        }
        else if (((EmptyArrays)this).C(node.M(), "name") == 0) {
          share.P(node.QY());
        }

        node = node.z();
      }
    }

    /// <summary>
    /// The share name comes from the caller, not from the response.
    /// </summary>
    private void ParseShareHeaders(string name, ShareEntry share) {
      TextBuffer quota = new TextBuffer();

      // Read values from headers.
      share.h(sX("ETag"));
      share.B(sX("Last-Modified"));
      share.P(name);

      quota.k(sX("x-ms-share-quota"));
      share.t(quota.F());
    }

    private void ParseShareListJson() {
      // Initialize variables.
      TextBuffer response = new TextBuffer();

      responseReader.mj();
      responseReader.v(true);
      responseReader.k(3);
      sC(response);

      // An empty body adds no shares.
      if (response.q() == 0)
        return;

      responseReader.x(response.L());
      responseReader.mY();
      responseReader.o("/json/value");

      // Each element of the "value" array is one share, and its child fields go to ParseShareJson.
      JsonNode item = responseReader.B().v();

      while (item != null) {
        ShareEntry share = new ShareEntry();

        // Parse the response.
        JsonNode fields = item.v();
        ParseShareJson(fields, share);

        shares.Add(share);

        ReportShareEntry(share.s(), share.Y(), share.u(), share.P());
        item = item.z();
      }

      bool exists = false;
      exists = responseReader.xp("/json/nextLink");

      // The marker is emptied before nextLink is checked, so an empty marker after the call means
      // there is no further page.
      continuationMarker.v();
      if (exists) {
        continuationMarker.k(responseReader.mP());
      }
    }

    private void ParseShareListXml() {
      base.N("/EnumerationResults/Shares");
      int count = F();

      // XML nodes are indexed from 1, as in ListRanges.
      for (int i = 1; i <= count; i++) {
        ShareEntry share = new ShareEntry();
        W("/EnumerationResults/Shares", i, "/Properties/Etag");
        share.h(o());

        W("/EnumerationResults/Shares", i, "/Properties/Last-Modified");
        share.B(o());

        W("/EnumerationResults/Shares", i, "/Name");
        share.P(o());

        W("/EnumerationResults/Shares", i, "/Properties/Quota");
        share.t(s());

        shares.Add(share);
        ReportShareEntry(share.s(), share.Y(), share.u(), share.P());
      }
    }

    // Parse file attributes into an entry.
    private void ParseAttributes(TextBuffer attributes, FileEntry entry) {
      // Names are split on '|', each known name sets one flag, and unknown names are ignored; for
      // example "ReadOnly|Hidden" sets the ReadOnly and Hidden flags. Flags are only ever set,
      // never cleared, and both callers pass a new entry.
      string[] names = StringHelper.o(attributes.L(), "|", true, false);

      for (int i = 0; i < names.Length; i++) {
        string name = names[i];
        if (this.j(name, "None") == 0) {
          entry.j(true);
        }
        if (this.j(name, "ReadOnly") == 0) {
          entry.G(true);
        }
        if (this.j(name, "Hidden") == 0) {
          entry.z(true);
        }
        if (this.j(name, "System") == 0) {
          entry.VA(true);
        }
        if (this.j(name, "Archive") == 0) {
          entry.VN(true);
        }
        if (this.j(name, "Temporary") == 0) {
          entry.VP(true);
        }
        if (this.j(name, "Offline") == 0) {
          entry.Vi(true);
        }
        if (this.j(name, "NotContentIndexed") == 0) {
          entry.Vo(true);
        }
        if (this.j(name, "NoScrubData") == 0) {
          entry.VF(true);
        }
      }
    }

    private void PutRange(string url, long offset, ByteBuffer chunk) {
      TextBuffer range = new TextBuffer();

      // Range bounds are inclusive: offset 1024 with 512 bytes gives "bytes=1024-1535". A length
      // of 0 gives "bytes=1024-1024", since end is decremented only when it is positive.
      long length = (chunk != null) ? chunk.D() : sY(uploadBuffer);
      long end = length;

      if (end > 0L) {
        end--;
      }

      end += offset;

      z("comp", "range");
      this.Y("x-ms-write", "update");
      range.k("bytes=");
      range.P(offset);
      range.D('-');
      range.P(end);
      this.Y("x-ms-range", range.L());

      try {
        sK(length);

        // A supplied chunk is sent as is. Without one, uploadBuffer is sent when si("") holds;
        // otherwise only its length goes to the signer before the request.
        if (chunk != null) {
          UploadData(url, 5, chunk.u(), chunk.D(), false);
        }
        else if (si("")) {
          UploadData(url, 5, uploadBuffer.u(), uploadBuffer.D(), false);
        }
        else {
          signer.W(length);
          v(url, 5, "");
        }
      } finally {
        Fg();
      }
    }

    private void UploadFile(string path) {
      Fs();
      TextBuffer tempFile = new TextBuffer();
      bool tempCreated = false;
      long size = sY(uploadBuffer);

      // A temporary file is used only when there is data or eku is set, and FF() also holds; its
      // size then replaces the buffer's size.
      if ((size > 0L || eku != null) && FF()) {
        sQ(tempFile);
        dH(tempFile.L(), true, uploadBuffer, eku);
        tempCreated = true;
        size = sG(tempFile.L());
      }

      try {
        ekx = true;
        FO();

        // The file is created only when the write offset ekp is 0; a nonzero offset skips
        // creation.
        if (ekp == 0L) {
          CreateFile(path, size);
        }

        // WriteStreamChunk reads uploadUrl, so it is filled before the transfer step below.
        BuildFileUri(shareName.L(), path, uploadUrl);
        W(size, uploadBuffer, tempFile.L());
      } finally {
        // Cleanup runs on success and on failure: ekx is reset, the temporary file is removed if
        // one was made, and request state is cleared.
        ekx = false;

        if (tempCreated) {
          sE(tempFile.L());
        }

        ClearSession();
      }
    }

    // Validate the share is set.
    private void EnsureShare() {
      // An empty share raises error 604, the same code SetMetadata uses for a missing path.
      if (shareName.q() == 0) {
        throw new As4Exception(604, "Share must be set before calling this method.");
      }
    }

    protected internal override void WriteStreamChunk(ByteBuffer chunk, long length) {
      // Write the chunk at the current offset.
      PutRange(uploadUrl.L(), ekp, chunk);
      // The offset advances by the chunk's length, so chunks of 100 and 50 bytes land at bytes
      // 0-99 and 100-149.
      ekp += chunk.D();
    }

    // Appends the shared access signature query string to a URI.
    private void AppendSharedAccessSignature(TextBuffer uri) {
      if (((EmptyArrays)this).A(this.GetSharedAccessSignature()) > 0) {
        TextBuffer query = new TextBuffer();
        int index;

        query.k(this.GetSharedAccessSignature());
        // Anything up to and including a '?' is dropped, so "?sv=x" and "sv=x" both append "sv=x".
        // The separator is '?' when the URI has no query yet and '&' otherwise.
        index = query.Ix('?');

        if (index > -1) {
          query.h(index + 1);
        }

        index = uri.Ix('?');

        if (index == -1) {
          uri.B("?");
        }
        else {
          uri.B("&");
        }

        uri.B(query.L());
      }
    }

    // Adds the user query parameters, optionally skipping those already present.
    private void AddQueryParams(bool skipExisting) {
      for (int i = 0; i < queryParams.Count; i++) {
        QueryParameter param = (QueryParameter)queryParams[i];
        // With skipExisting set, a parameter whose name is already in ekw is not added again.
        if (skipExisting && hh(ekw, param.u())) {
          continue;
        }

        z(param.u(), param.A());
      }
    }

    // Builds the request URI with all query parameters.
    private void BuildSignedUri(string url, TextBuffer uri) {
      // Build the URI.
      uri.k(url);
      uri.k();

      // User parameters are added unless already present, so calling this after AddQueryParams
      // adds no duplicates.
      for (int i = 0; i < queryParams.Count; i++) {
        QueryParameter param = (QueryParameter)queryParams[i];
        if (hh(ekw, param.u())) {
          continue;
        }
        z(param.u(), param.A());
      }

      // Move the query parameters of the Uri into the parameter list.
      int queryStart = uri.Ix('?');
      // The query part of url, such as the SAS string from BuildFileUri, is split on '&' and moved
      // into the parameter list, and the URI is cut back to the part before '?'. A pair without
      // '=' gets an empty value, and a pair starting with '=' is skipped.
      if (queryStart > -1) {
        StringList pairs = new StringList();
        L(uri.JA(queryStart + 1), "&", pairs);
        uri.i(0, queryStart);

        TextBuffer name = new TextBuffer();
        TextBuffer value = new TextBuffer();

        for (int i = 0; i < pairs.k(); i++) {
          name.k(pairs.E(i));

          int separator = name.Ix('=');
          if (separator < 0 || separator >= name.q() - 1) {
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

      // The parameters are written back in list order, the first led by '?' and the rest by '&'.
      for (int i = 0; i < ekw.Count; i++) {
        QueryParameter param = (QueryParameter)ekw[i];

        // Write the name/value pair, led by '?' or '&'.
        uri.D(i > 0 ? '&' : '?');
        uri.Ju(param.u());
        uri.D('=');
        uri.Ju(param.A());
      }
    }

    // Add the version header and the user-supplied raw headers to the request.
    private void AddRequestHeaders() {
      TextBuffer line;
      line = new TextBuffer();

      // The version header comes first, then the raw headers.
      this.Y("x-ms-version", "2022-11-02");

      LineReader reader = new LineReader();
      HeaderEntry header = null;

      // Raw headers are split on CRLF. A line with ':' starts a new header named by the text
      // before the colon, and a line without one is added to the previous header after a space, so
      // "X-A: 1" followed by " 2" yields one X-A header. Such a line before any header is dropped.
      reader.N(rawHeaders.L(), "\r\n");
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
          ekv.Add(header);
        }
        else {
          if (header != null) {
            line.o();
            header.i(" ");
            header.i(line.L());
          }
        }
      }
    }

    // Add the authorization header to the request.
    private void AddAuthorizationHeader(int method, string uri) {
      // Credentials are tried in order: an explicit auth token, then an OAuth token from the
      // helper, then a shared-key signature over the method, URI, parameters and headers collected
      // so far. Headers added after this call are not covered by that signature.
      if (authToken.q() == 0) {
        if (((EmptyArrays)this).A(oauth.t()) > 0) {
          this.Y("x-ms-file-request-intent", "backup");
          VKm(oauth.t());
        }
        else {
          TextBuffer methodName = new TextBuffer();
          TextBuffer signature = new TextBuffer();

          h(method, methodName);
          signer.j(accountName.L(), accessKey.L());
          signer.Y(methodName.L(), uri, ekw, ekv, signature);

          VKm(signature.L());
        }

        return;
      }

      this.Y("x-ms-file-request-intent", "backup");
      VKm(authToken.L());
    }

    // Passes the collected request headers on as a single header block.
    private void WriteHeaders() {
      TextBuffer headers = new TextBuffer();
      QueryParameter header = null;

      for (int i = 0; i < ekv.Count; i++) {
        header = (QueryParameter)ekv[i];
        headers.B(header.u());
        headers.B(": ");
        headers.B(header.A());
        headers.B("\r");
        headers.B("\n");
      }

      VKa(headers.L());
    }

    // Determine whether requests use OAuth through the management endpoint rather than a shared key or signature.
    private bool UseManagementApi() {
      // The order decides the result. A token or a configured OAuth setup wins even when account
      // and key are set; account plus key, or failing that a SAS, selects the data-plane API; with
      // no credentials at all the management API is chosen.
      if (authToken.q() > 0) {
        return true;
      }

      if (oauth.i() && oauth.D().G().Length > 0) {
        return true;
      }

      if (accountName.q() > 0 && accessKey.q() > 0) {
        return false;
      }

      if (sharedAccessSignature.q() > 0) {
        return false;
      }

      return true;
    }

    // Fill in the default OAuth scope and endpoints for the selected profile where they are empty.
    public void ConfigureOAuth() {
      TextBuffer scope = new TextBuffer();
      TextBuffer authorizationEndpoint = new TextBuffer();
      TextBuffer tokenEndpoint = new TextBuffer();

      scope.k(oauth.D().P());
      authorizationEndpoint.k(oauth.D().F());
      tokenEndpoint.k(oauth.D().i());

      // Only empty values are filled. The "files" profile gives a scope for the account's file
      // endpoint with {account} replaced, and "shares" gives the management scope.
      if (scope.q() == 0) {
        if (oauthProfile.z("files")) {
          scope.k("offline_access https://{account}.file.core.windows.net/user_impersonation");
          scope.t("{account}", accountName.L());
        }
        else if (oauthProfile.z("shares")) {
          scope.k("https://management.azure.com/user_impersonation");
        }
      }

      if (authorizationEndpoint.q() == 0) {
        authorizationEndpoint.k("https://login.microsoftonline.com/{tenant}/oauth2/v2.0/authorize");
        authorizationEndpoint.t("{tenant}", tenantId.L());
      }

      if (tokenEndpoint.q() == 0) {
        tokenEndpoint.k("https://login.microsoftonline.com/{tenant}/oauth2/v2.0/token");
        tokenEndpoint.t("{tenant}", tenantId.L());
      }

      oauth.D().o(scope.L());    // Scope
      oauth.D().A(authorizationEndpoint.L());    // AuthorizationEndpoint
      oauth.D().W(tokenEndpoint.L());    // TokenEndpoint
      oauth.k(true);

      VKm(oauth.t());
    }

    protected internal override void UploadData(string url, int method, byte[] data, int length, bool option) {
      // A negative length means the whole array is sent.
      if (length < 0) {
        length = data.Length;
      }

      // This runs only when there is no explicit token and the management API is in use.
      if (authToken.q() == 0 && UseManagementApi() && oauth.N()) {
        oauth.k(false);
        VKm(oauth.t());
      }

      try {
        // Declare variables.
        TextBuffer uri = new TextBuffer();

        // The order matters: parameters and URI come first, then headers and content length, then
        // the Authorization header, which signs what has been collected by then.
        AddQueryParams(false);
        BuildSignedUri(url, uri);
        AddRequestHeaders();

        if (length > 0) {
          signer.W(length);
        }

        AddAuthorizationHeader(method, uri.L());
        WriteHeaders();
        xg(uri.L());

        j(data, 0, length);

        // Execute the command.
        x(method, option);
      } finally {
        // FO is skipped while GetShareStats or UploadFile has ekx set, and request state is
        // cleared after every request, whether it succeeded or not.
        if (!ekx) {
          FO();
        }

        FY();
        ClearSession();
      }
    }

    protected internal override void ClearSession() {
      // Clears the base state, then the local header values, then the base range; the Range value
      // kept in ekn is not touched.
      base.ClearSession();
      VKm("");
      VKJ("");
      VKa("");
      base.SetRange("");
    }

    protected internal override void ThrowServiceError() {
      // Only responses with an x-ms-error-code header raise an error here. For example, code
      // "ShareNotFound" gives error 600 "Server Error [ShareNotFound]: " plus the body, and any
      // message containing "AuthenticationFailed" gives 603.
      string errorCode = sX("x-ms-error-code");

      if (((EmptyArrays)this).A(errorCode) > 0) {
        TextBuffer message = new TextBuffer();

        try {
          message.C("Server Error [%s]: ", new object[] { errorCode });
          message.B(xN(KB()));
        } catch (System.Exception) {}

        // If building the message failed before any text was written, the method returns without
        // raising.
        if (message.q() == 0) {
          return;
        }

        if (message.Io("AuthenticationFailed")) {
          throw new As4Exception(603, message.L());
        }

        throw new As4Exception(600, message.L());
      }
    }

    protected internal override void ParseErrorResponse(TextBuffer response) {
      // Declare variables.
      TextBuffer message = new TextBuffer();

      r();

      try {
        base.L.t(response.L());
        base.L.sp();

        // For example, Code "InvalidRange" with a Message gives "Server Error [InvalidRange]: "
        // followed by the message; Reason and HeaderName are appended in parentheses when present.
        base.N("/Error/Code");
        message.C("Server Error [%s]", new object[] { o() });

        if (v("/Error/Message")) {
          message.B(": ");
          message.B(o());
        }

        if (v("/Error/Reason")) {
          message.B(" (Reason: ");
          message.B(o());
          message.D(')');
        }

        if (v("/Error/HeaderName")) {
          message.B(" (HeaderName: ");
          message.B(o());
          message.D(')');
        }
      } catch (System.Exception) {
        // An unreadable body still raises error 600 with a fixed message, and this method always
        // throws.
        message.k("Unable to parse the response error from the received data.");
      }

      if (message.Io("AuthenticationFailed")) {
        throw new As4Exception(603, message.L());
      }

      throw new As4Exception(600, message.L());
    }

    public override void ReportProgress(int current, int total, bool[] cancel) {
      // Without an observer these callbacks do nothing.
      if (observer != null) {
        observer.ReportProgress(current, total, cancel);
      }
    }

    public void ReportEntry(string name, string path, string etag, int type, string timestamp, long size, string extra) {
      if (observer != null) {
        observer.ReportEntry(name, path, etag, type, timestamp, size, extra);
      }
    }

    public void ReportShareEntry(string name, string etag, string modified, int quota) {
      if (observer != null) {
        observer.ReportShareEntry(name, etag, modified, quota);
      }
    }

    /// <summary>
    /// 0 by default, which keeps the quota out of create requests.
    /// </summary>
    private int createShareQuota;
    private bool deleteShareSnapshots;
    /// <summary>
    /// Holds -1 or a value from 1 to 5000, and -1 sends no page size.
    /// </summary>
    private int maxResults;
    private bool sendMetadata;
    private bool sendMetadataOnCopy;
    private bool useHttps;
    private OAuthAuthenticator oauth;
    private XmlPayloadWriter requestWriter;
    private XmlPayloadWriter responseReader;
    private RequestSigner signer;
    /// <summary>
    /// Requests that send metadata and responses that fill it share this list, so a properties read
    /// replaces entries queued for sending.
    /// </summary>
    private AssertionList metadata = new AssertionList();
    private AssertionList queryParams = new AssertionList();
    private AssertionList ranges = new AssertionList();
    private AssertionList files = new AssertionList();
    private AssertionList shares = new AssertionList();
    private TextBuffer accessKey = new TextBuffer();
    private TextBuffer accountName = new TextBuffer();
    private TextBuffer subscriptionId = new TextBuffer();
    private TextBuffer resourceGroupName = new TextBuffer();
    private TextBuffer copyId = new TextBuffer();
    private TextBuffer copyProgress = new TextBuffer();
    private TextBuffer copyStatus = new TextBuffer();
    private TextBuffer copyStatusDesc = new TextBuffer();
    private TextBuffer endpointSuffix = new TextBuffer();
    private TextBuffer prefix = new TextBuffer();
    /// <summary>
    /// Holds the data for WriteRange and UploadFile, and DownloadFile also passes it on after a
    /// download.
    /// </summary>
    private ByteBuffer uploadBuffer = new ByteBuffer();
    private TextBuffer marker = new TextBuffer();
    private TextBuffer shareName = new TextBuffer();
    private TextBuffer sharedAccessSignature = new TextBuffer();
    private TextBuffer continuationMarker = new TextBuffer();
    private TextBuffer rawHeaders = new TextBuffer();
    private TextBuffer authToken = new TextBuffer();
    private TextBuffer oauthProfile = new TextBuffer();
    private TextBuffer tenantId = new TextBuffer();
    /// <summary>
    /// Null unless the owner implements IStorageObserver.
    /// </summary>
    private IStorageObserver observer = null;
    /// <summary>
    /// Target file URI for WriteStreamChunk, set by UploadFile before the transfer.
    /// </summary>
    private TextBuffer uploadUrl = new TextBuffer();
  }
}
