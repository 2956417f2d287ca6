/*
 * Holds property records for blobs, block-list entries and containers, and implements a client for
 * the Azure Files REST service that builds request URLs, signs requests and reads XML listings and
 * response headers. Most file and share operations first require a share, then build a URL through
 * BuildUrl, add headers or query items, and hand off to SendRequest or SendRequestWithData, which
 * assemble the query string, sign and send. Results come back through shared fields: copy status,
 * metadata, the entry and share lists, and paging markers. Each listed item is also forwarded to
 * the owner when the owner implements IWriteBatch. Uploads go through PerformUpload, which creates
 * the file when starting at byte zero, while OnChunkReady writes each chunk it receives as a
 * ranged request at StartByte.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
namespace DataProvider {
  /// <summary>
  /// Plain property holder for one blob. The constructor calls Reset, so a new instance and a reset
  /// one are in the same state. Fields with no getter, such as isAccessTierInferred and
  /// sequenceNumber, can be set but are not read back by any member of this class.
  /// </summary>
  internal sealed class BlobProperties {
    private bool isSnapshot = false;
    private long length = 0;
    private bool isServerEncrypted = false;
    private bool isAccessTierInferred = false;
    private int blockCount = 0;
    /// <summary>
    /// pageRangeCount and sequenceNumber default to -1 rather than 0, and Reset restores that, so
    /// -1 is the value that means "not set" for these two.
    /// </summary>
    private int pageRangeCount = -1;
    private long sequenceNumber = -1;
    private bool isIncrementalCopy = false;
    private int tagCount = 0;
    private TextBuilder name = new TextBuilder();
    private TextBuilder container = new TextBuilder();
    private TextBuilder eTag = new TextBuilder();
    private TextBuilder lastModified = new TextBuilder();
    private TextBuilder contentType = new TextBuilder();
    private TextBuilder contentEncoding = new TextBuilder();
    private TextBuilder contentLanguage = new TextBuilder();
    private TextBuilder contentMD5 = new TextBuilder();
    private TextBuilder cacheControl = new TextBuilder();
    private TextBuilder contentDisposition = new TextBuilder();
    private TextBuilder blobType = new TextBuilder();
    private TextBuilder leaseStatus = new TextBuilder();
    private TextBuilder leaseState = new TextBuilder();
    private TextBuilder leaseDuration = new TextBuilder();
    private TextBuilder accessTier = new TextBuilder();
    private TextBuilder snapshotTime = new TextBuilder();

    //  Constructors.
    public BlobProperties()
    {
      Reset();
    }

    //  Member functions.
    public void Reset()
    {
      isSnapshot = false;
      length = 0;
      isServerEncrypted = false;
      isAccessTierInferred = false;
      blockCount = 0;
      pageRangeCount = -1;
      sequenceNumber = -1;
      isIncrementalCopy = false;
      tagCount = 0;

      name.s();
      container.s();
      eTag.s();
      lastModified.s();
      contentType.s();
      contentEncoding.s();
      contentLanguage.s();
      contentMD5.s();
      cacheControl.s();
      contentDisposition.s();
      blobType.s();
      leaseStatus.s();
      leaseState.s();
      leaseDuration.s();
      accessTier.s();
      snapshotTime.s();
    }

    public string GetName()
    {
      string tempvar = name.E();
      return tempvar;
    }
    public void SetName(string value)
    {
      name.C(value);
    }
    public string GetContainer()
    {
      string tempvar = container.E();
      return tempvar;
    }
    public void SetContainer(string value)
    {
      container.C(value);
    }
    public bool IsSnapshot()
    {
      bool tempvar = isSnapshot;
      return tempvar;
    }
    public void SetSnapshot(bool value)
    {
      isSnapshot = value;
    }
    public string GetETag()
    {
      string tempvar = eTag.E();
      return tempvar;
    }
    public void SetETag(string value)
    {
      eTag.C(value);
    }
    public string GetLastModified()
    {
      string tempvar = lastModified.E();
      return tempvar;
    }
    public void SetLastModified(string value)
    {
      lastModified.C(value);
    }
    public string GetContentType()
    {
      string tempvar = contentType.E();
      return tempvar;
    }
    public void SetContentType(string value)
    {
      contentType.C(value);
    }
    public string GetContentEncoding()
    {
      string tempvar = contentEncoding.E();
      return tempvar;
    }
    public void SetContentEncoding(string value)
    {
      contentEncoding.C(value);
    }
    public string GetContentLanguage()
    {
      string tempvar = contentLanguage.E();
      return tempvar;
    }
    public void SetContentLanguage(string value)
    {
      contentLanguage.C(value);
    }
    public string GetContentMD5()
    {
      string tempvar = contentMD5.E();
      return tempvar;
    }
    public void SetContentMD5(string value)
    {
      contentMD5.C(value);
    }
    public long GetLength()
    {
      long value = length;
      return value;
    }
    public void SetLength(long value)
    {
      length = value;
    }
    public string GetCacheControl()
    {
      string tempvar = cacheControl.E();
      return tempvar;
    }
    public void SetCacheControl(string value)
    {
      cacheControl.C(value);
    }
    public string GetContentDisposition()
    {
      string tempvar = contentDisposition.E();
      return tempvar;
    }
    public void SetContentDisposition(string value)
    {
      contentDisposition.C(value);
    }
    public string GetBlobType()
    {
      string tempvar = blobType.E();
      return tempvar;
    }
    public void SetBlobType(string value)
    {
      blobType.C(value);
    }
    public string GetLeaseStatus()
    {
      string tempvar = leaseStatus.E();
      return tempvar;
    }
    public void SetLeaseStatus(string value)
    {
      leaseStatus.C(value);
    }
    public bool IsServerEncrypted()
    {
      bool value = isServerEncrypted;
      return value;
    }
    public void SetServerEncrypted(bool value)
    {
      isServerEncrypted = value;
    }
    public void SetAccessTierInferred(bool value)
    {
      isAccessTierInferred = value;
    }
    public int GetBlockCount()
    {
      int value = blockCount;
      return value;
    }
    public void SetBlockCount(int value)
    {
      blockCount = value;
    }
    public int GetPageRangeCount()
    {
      int value = pageRangeCount;
      return value;
    }
    public void SetPageRangeCount(int value)
    {
      pageRangeCount = value;
    }
    public string GetLeaseState()
    {
      string tempvar = leaseState.E();
      return tempvar;
    }
    public void SetLeaseState(string value)
    {
      leaseState.C(value);
    }
    public string GetLeaseDuration()
    {
      string tempvar = leaseDuration.E();
      return tempvar;
    }
    public void SetLeaseDuration(string value)
    {
      leaseDuration.C(value);
    }
    public void SetSequenceNumber(long value)
    {
      sequenceNumber = value;
    }
    public string GetAccessTier()
    {
      string tempvar = accessTier.E();
      return tempvar;
    }
    public void SetAccessTier(string value)
    {
      accessTier.C(value);
    }
    public bool IsIncrementalCopy()
    {
      bool value = isIncrementalCopy;
      return value;
    }
    public void SetIncrementalCopy(bool value)
    {
      isIncrementalCopy = value;
    }
    public string GetSnapshotTime()
    {
      string tempvar = snapshotTime.E();
      return tempvar;
    }
    public void SetSnapshotTime(string value)
    {
      snapshotTime.C(value);
    }
    public int GetTagCount()
    {
      int value = tagCount;
      return value;
    }
    public void SetTagCount(int value)
    {
      tagCount = value;
    }
    /// <summary>
    /// MemberwiseClone makes a shallow copy: the TextBuilder fields are shared by reference between
    /// the copy and the original, and only the numeric and boolean fields are independent.
    /// </summary>
    public object Clone()
    {
      object value = MemberwiseClone();
      return value;
    }
  }

  /// <summary>
  /// Holds one entry of a block list: a block id, a size and an index. The constructor calls Reset,
  /// so index starts at -1 even though its initializer is 0.
  /// </summary>
  internal sealed class BlockListEntry {
    private int index = 0;
    private int size = 0;
    private TextBuilder blockId = new TextBuilder();

    //  Constructors.
    public BlockListEntry()
    {
      Reset();
    }

    //  Member functions.
    public void Reset()
    {
      index = -1;
      size = 0;
      blockId.s();
    }

    /// <summary>
    /// Calls s() on the caller's target before passing it this entry's id text and its x() value
    /// through HY, so the target's earlier contents are not kept alongside the id.
    /// </summary>
    public void CopyIdTo(TextBuilder target)
    {
      target.s();
      target.HY(blockId.E(), blockId.x());
    }

    public string GetBlockId()
    {
      string tempvar = blockId.E();
      return tempvar;
    }
    public void SetBlockId(string value)
    {
      blockId.C(value);
    }
    public int GetSize()
    {
      int value = size;
      return value;
    }
    public void SetSize(int value)
    {
      size = value;
    }
    /// <summary>
    /// Shallow copy, as in BlobProperties: the blockId TextBuilder is shared between the clone and
    /// the original.
    /// </summary>
    public object Clone()
    {
      object value = MemberwiseClone();
      return value;
    }
  }

  /// <summary>
  /// Property holder for one container. Several flags, such as hasImmutabilityPolicy, hasLegalHold
  /// and isDeleted, have setters only. publicAccess is kept as a raw int with no range check.
  /// </summary>
  internal sealed class ContainerProperties {
    private bool hasImmutabilityPolicy = false;
    private bool hasLegalHold = false;
    private bool isLeased = false;
    private bool isDeleted = false;
    private int publicAccess = 0;
    private int remainingRetentionDays = 0;
    private TextBuilder name = new TextBuilder();
    private TextBuilder eTag = new TextBuilder();
    private TextBuilder lastModified = new TextBuilder();

    //  Constructors.
    public ContainerProperties()
    {
      Reset();
    }

    //  Member functions.
    public void Reset()
    {
      hasImmutabilityPolicy = false;
      hasLegalHold = false;
      isLeased = false;
      isDeleted = false;
      publicAccess = 0;
      remainingRetentionDays = 0;
      name.s();
      eTag.s();
      lastModified.s();
    }

    public string GetName()
    {
      string tempvar = name.E();
      return tempvar;
    }
    public void SetName(string value)
    {
      name.C(value);
    }
    public void SetHasImmutabilityPolicy(bool value)
    {
      hasImmutabilityPolicy = value;
    }
    public void SetHasLegalHold(bool value)
    {
      hasLegalHold = value;
    }
    public bool IsLeased()
    {
      bool value = isLeased;
      return value;
    }
    public void SetLeased(bool value)
    {
      isLeased = value;
    }
    public void SetDeleted(bool value)
    {
      isDeleted = value;
    }
    public int GetPublicAccess()
    {
      int value = publicAccess;
      return value;
    }
    public void SetPublicAccess(int value)
    {
      publicAccess = value;
    }
    public string GetETag()
    {
      string tempvar = eTag.E();
      return tempvar;
    }
    public void SetETag(string value)
    {
      eTag.C(value);
    }
    public string GetLastModified()
    {
      string tempvar = lastModified.E();
      return tempvar;
    }
    public void SetLastModified(string value)
    {
      lastModified.C(value);
    }
    public void SetRemainingRetentionDays(int value)
    {
      remainingRetentionDays = value;
    }
    /// <summary>
    /// Shallow copy: the name, eTag and lastModified TextBuilders are shared with the original.
    /// </summary>
    public object Clone()
    {
      object value = MemberwiseClone();
      return value;
    }
  }

  //  AZURE File conn class
  //  Currently we are using version 2018-03-28 for the API.
  // url: https://docs.microsoft.com/en-us/rest/api/storageservices/file-service-rest-api
  internal class ProtocolClient : StorageRequestBase, IWriteBatch, IBoxApiSession, IChunkSink
  {
    /// <summary>
    /// Quota sent by CreateShare as x-ms-share-quota. It is only sent when it is greater than zero,
    /// so the default 0 leaves the header out.
    /// </summary>
    private int shareQuota = 0;
    private bool deleteShareSnapshots = false;
    /// <summary>
    /// Page size for the list calls. -1 means no maxresults item is sent. SetMaxResults keeps it at
    /// -1 or between 1 and 5000.
    /// </summary>
    private int maxResults = -1;
    private bool sendMetadata = false;
    private bool sendMetadataOnCopy = false;
    private bool useHttps = false;
    /// <summary>
    /// Produces the authorization value for each request from account, key, method, URL and
    /// headers. It is created once in the constructor and reset through m() by ResetState.
    /// </summary>
    private RequestSigner2 signer = null;
    /// <summary>
    /// Metadata sent as x-ms-meta- headers when the send flags are on. ReadMetadata also clears it
    /// and refills it from each properties response.
    /// </summary>
    private ItemList metadata = new ItemList();
    private ItemList queryParameters = new ItemList();
    private ItemList extraItems = new ItemList();
    private ItemList entries = new ItemList();
    private ItemList shares = new ItemList();
    private TextBuilder accessKey = new TextBuilder();
    private TextBuilder account = new TextBuilder();
    private TextBuilder copyId = new TextBuilder();
    private TextBuilder copyProgress = new TextBuilder();
    private TextBuilder copyStatus = new TextBuilder();
    private TextBuilder copyStatusDescription = new TextBuilder();
    private TextBuilder endpoint = new TextBuilder();
    private TextBuilder prefix = new TextBuilder();
    /// <summary>
    /// Local data source for uploads, measured by GetRemainingLength. It is passed to
    /// FinishEncryption after a download.
    /// </summary>
    private TextBuffer dataBuffer = new TextBuffer();
    private TextBuilder entryMarker = new TextBuilder();
    private TextBuilder share = new TextBuilder();
    private TextBuilder sharedAccessSignature = new TextBuilder();
    private TextBuilder shareMarker = new TextBuilder();
    private TextBuilder customHeaders = new TextBuilder();
    /// <summary>
    /// The owner, kept when it implements IWriteBatch. It receives progress, file-info and share
    /// callbacks. When it is null, those callbacks are dropped.
    /// </summary>
    private IWriteBatch listener = null;
    /// <summary>
    /// Filled by PerformUpload before ProcessUpload runs and read by OnChunkReady for every chunk,
    /// so it must be built before any chunk arrives.
    /// </summary>
    private TextBuilder uploadUrl = new TextBuilder();

    //  Constructors.
    public ProtocolClient(object owner, object settings) : base(owner, settings)
    {
      if(owner is IWriteBatch)
      {
        listener = (IWriteBatch)owner;
      }
      signer = new RequestSigner2(settings);
      ResetState();
    }

    //  Member functions.
    private void ResetState()
    {
      shareQuota = 0;
      deleteShareSnapshots = false;
      FragmentSize = 4194304;
      maxResults = -1;
      sendMetadata = false;
      sendMetadataOnCopy = false;
      useHttps = true;

      accessKey.s();
      account.s();
      signer.m();
      copyId.s();
      copyProgress.s();
      copyStatus.s();
      copyStatusDescription.s();
      endpoint.C(".core.windows.net");
      metadata.Clear();
      prefix.s();
      queryParameters.Clear();
      extraItems.Clear();
      entries.Clear();
      dataBuffer.Clear();
      entryMarker.s();
      share.s();
      sharedAccessSignature.s();
      shares.Clear();
      shareMarker.s();
      uploadUrl.s();
      customHeaders.s();
    }

    public void SetAccessKey(string value)
    {
      accessKey.C(value);
    }
    public void SetAccount(string value)
    {
      account.C(value);
    }
    public string GetEndpoint()
    {
      string tempvar = endpoint.E();
      return tempvar;
    }
    /// <summary>
    /// Stores the value and calls B() on it. If x() is then zero, the default ".core.windows.net"
    /// suffix is put back. Otherwise, when Nl("/") holds, d(0, x() - 1) is applied. BuildUrl places
    /// this text directly after the account and ".file".
    /// </summary>
    public void SetEndpoint(string value)
    {
      TextBuilder endpointText = endpoint;
      endpointText.C(value);
      endpointText.B();
      bool isEnd = (endpointText.x() == 0);
      if(isEnd)
      {
        endpointText.C(".core.windows.net");
      }
      else
      {
        isEnd = endpointText.Nl("/");
        if(isEnd)
        {
          endpointText.d(0, endpointText.x() - 1);
        }
      }
    }
    private int GetMaxResults()
    {
      int value = maxResults;
      return value;
    }
    /// <summary>
    /// Accepts -1 or 1 through 5000. For example, 0, -5 and 5001 raise ArchiveException 202 and
    /// leave the previous value in place.
    /// </summary>
    private void SetMaxResults(int value)
    {
      bool isValid = (value == -1 || value >= 1) && value <= 5000;
      if(!isValid)
      {
        throw new ArchiveException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
      }
      maxResults = value;
    }

    public override string St()
    {
      string tempvar = base.J.E();
      return tempvar;
    }
    public override void fN(string value)
    {
      base.J.C(value);
    }

    public string GetEntryMarker()
    {
      string tempvar = entryMarker.E();
      return tempvar;
    }
    public ItemList GetEntries()
    {
      ItemList tempvar = entries;
      return tempvar;
    }
    public void SetShare(string value)
    {
      share.C(value);
      share.v("/", "");
      share.A();
    }
    public string GetSharedAccessSignature()
    {
      string tempvar = sharedAccessSignature.E();
      return tempvar;
    }
    public string GetShareMarker()
    {
      string tempvar = shareMarker.E();
      return tempvar;
    }
    /// <summary>
    /// Resets the base state first and then all client settings, so credentials, endpoint, share,
    /// SAS, markers and collected lists are all cleared.
    /// </summary>
    public override void Restart()
    {
      base.Restart();
      ResetState();
    }

    /// <summary>
    /// Each key in the chain is read when IsBareKey() holds and written when a value is given.
    /// APIVersion, CopyId, CopyProgress, CopyStatus, CopyStatusDesc and LastStringToSign can only
    /// be read. A bare read of one of them returns the stored text, and with a value they fall
    /// through to the base. Any key that is not matched is passed to base.ProcessOption.
    /// </summary>
    protected internal override string ProcessOption(ConfigEntry entry)
    {
      string result = "";
      bool isMatch = entry.KeyIs("APIVersion") && entry.IsBareKey();
      if(isMatch)
      {
        result = "2018-03-28";
      }
      else
      {
        isMatch = entry.KeyIs("CopyId") && entry.IsBareKey();
        if(isMatch)
        {
          result = copyId.E();
        }
        else
        {
          isMatch = entry.KeyIs("CopyProgress") && entry.IsBareKey();
          if(isMatch)
          {
            result = copyProgress.E();
          }
          else
          {
            isMatch = entry.KeyIs("CopyStatus") && entry.IsBareKey();
            if(isMatch)
            {
              result = copyStatus.E();
            }
            else
            {
              isMatch = entry.KeyIs("CopyStatusDesc") && entry.IsBareKey();
              if(isMatch)
              {
                result = copyStatusDescription.E();
              }
              else
              {
                isMatch = entry.KeyIs("CreateShareQuota");
                if(isMatch)
                {
                  isMatch = entry.IsBareKey();
                  if(isMatch)
                  {
                    result = shareQuota.ToString();
                  }
                  else
                  {
                    shareQuota = entry.GetInt();
                  }
                }
                else
                {
                  isMatch = entry.KeyIs("DeleteShareSnapshots");
                  if(isMatch)
                  {
                    isMatch = entry.IsBareKey();
                    if(isMatch)
                    {
                      result = (deleteShareSnapshots) ? "True" : "False";
                    }
                    else
                    {
                      deleteShareSnapshots = entry.GetBoolean();
                    }
                  }
                  else
                  {
                    isMatch = entry.KeyIs("Endpoint");
                    if(isMatch)
                    {
                      isMatch = entry.IsBareKey();
                      if(isMatch)
                      {
                        result = GetEndpoint();
                      }
                      else
                      {
                        this.SetEndpoint(entry.GetValue());
                      }
                    }
                    else
                    {
                      // FragmentSize with a value is consumed here and returns an empty result
                      // without reaching the base. A bare FragmentSize query does not match this
                      // branch and is passed on to the base.
                      isMatch = entry.KeyIs("FragmentSize") && !entry.IsBareKey();
                      if(isMatch)
                      {
                        result = "";
                      }
                      else
                      {
                        isMatch = entry.KeyIs("LastStringToSign") && entry.IsBareKey();
                        if(isMatch)
                        {
                          result = signer.H();
                        }
                        else
                        {
                          isMatch = entry.KeyIs("MaxResults");
                          if(isMatch)
                          {
                            isMatch = entry.IsBareKey();
                            if(isMatch)
                            {
                              result = GetMaxResults().ToString();
                            }
                            else
                            {
                              // Values outside -1 or 1 through 5000 throw from SetMaxResults here,
                              // so a bad option surfaces as ArchiveException 202.
                              SetMaxResults(entry.GetInt());
                            }
                          }
                          else
                          {
                            isMatch = entry.KeyIs("SendMetadata");
                            if(isMatch)
                            {
                              isMatch = entry.IsBareKey();
                              if(isMatch)
                              {
                                result = (sendMetadata) ? "True" : "False";
                              }
                              else
                              {
                                sendMetadata = entry.GetBoolean();
                              }
                            }
                            else
                            {
                              isMatch = entry.KeyIs("SendMetadataOnCopy");
                              if(isMatch)
                              {
                                isMatch = entry.IsBareKey();
                                if(isMatch)
                                {
                                  result = (sendMetadataOnCopy) ? "True" : "False";
                                }
                                else
                                {
                                  sendMetadataOnCopy = entry.GetBoolean();
                                }
                              }
                              else
                              {
                                isMatch = entry.KeyIs("SharedAccessSignature");
                                if(isMatch)
                                {
                                  isMatch = entry.IsBareKey();
                                  if(isMatch)
                                  {
                                    result = sharedAccessSignature.E();
                                  }
                                  else
                                  {
                                    sharedAccessSignature.C(entry.GetValue());
                                  }
                                }
                                else
                                {
                                  result = base.ProcessOption(entry);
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

      return result;
    }

    /// <summary>
    /// Entries are appended, and duplicate names are kept. AddMetadataHeaders later sets one header
    /// per entry in list order.
    /// </summary>
    public void AddMetadata(string name, string value)
    {
      LabelPair item = new LabelPair();
      item.SetName(name);
      item.SetLabel(value);
      metadata.Add(item);
    }
    /// <summary>
    /// Starts a server-side copy. The destination URL goes into a local builder, and the source URL
    /// goes into OutputBuffer and is sent as x-ms-copy-source. The destination share is toShare
    /// when m() gives it a positive value, and the current share otherwise. Only the source path is
    /// taken from the current share.
    /// </summary>
    public string CopyFile(string fromPath, string toPath, string toShare)
    {
      RequireShare();
      ValidateValue(fromPath, "FromFilePath must be specified when calling this method.", true);
      ValidateValue(toPath, "ToFilePath must be specified when calling this method.", true);

      TextBuilder targetShare = new TextBuilder();
      targetShare.C((((ByteConstants)this).m(toShare) > 0) ? toShare : share.E());
      targetShare.A();
      TextBuilder url = new TextBuilder();
      BuildUrl(targetShare.E(), toPath, url);
      BuildUrl(share.E(), fromPath, OutputBuffer);
      SetHeader("x-ms-copy-source", OutputBuffer.E());

      bool isCopyOn = sendMetadataOnCopy;
      if(isCopyOn)
      {
        AddMetadataHeaders();
      }
      SendRequest(url.E(), 5, "");
      // The copy headers from the response are stored so the CopyId and CopyStatus options can be
      // read afterwards. The copy id is returned only when copyStatus passes Ns("pending");
      // otherwise the result is an empty string.
      ReadCopyStatus();
      string result = copyStatus.Ns("pending") ? copyId.E() : "";
      return result;
    }
    /// <summary>
    /// Sends a request with x-ms-type set to file and x-ms-content-length set to fileLength. A
    /// negative length is rejected before any request is made. The normalized path left in
    /// OutputBuffer is the return value.
    /// </summary>
    public string CreateFile(string path, long fileLength)
    {
      RequireShare();
      ValidateValue(path, "NewFilePath must be specified when calling this method.", true);
      if(fileLength < 0)
      {
        throw new ArchiveException(202, "FileLength must be greater than or equal to 0.");
      }
      NormalizePath(path, OutputBuffer);
      TextBuilder url = new TextBuilder();
      BuildUrl(share.E(), OutputBuffer.E(), url);

      SetHeader("x-ms-type", "file");
      // PerformUpload passes the final length here, which is the encrypted temp file's size when
      // encryption applies, so the length declared here matches the bytes the range writes send.
      SetLongHeader("x-ms-content-length", fileLength);

      bool isSendOn = sendMetadata;
      if(isSendOn)
      {
        AddMetadataHeaders();
      }
      SendRequest(url.E(), 5, "");
      string result = OutputBuffer.E();
      return result;
    }
    /// <summary>
    /// Same flow as CreateFile, but restype=directory is sent as a query item instead of the file
    /// headers.
    /// </summary>
    public string CreateDirectory(string path)
    {
      RequireShare();
      ValidateValue(path, "NewFolderPath must be specified when calling this method.", true);
      NormalizePath(path, OutputBuffer);
      TextBuilder url = new TextBuilder();
      BuildUrl(share.E(), OutputBuffer.E(), url);

      AddExtraHeader("restype", "directory");

      bool isSendOn = sendMetadata;
      if(isSendOn)
      {
        AddMetadataHeaders();
      }
      SendRequest(url.E(), 5, "");
      string result = OutputBuffer.E();
      return result;
    }
    /// <summary>
    /// An empty path makes BuildUrl stop after the share name. restype=share marks the request as
    /// being for the share itself.
    /// </summary>
    public void CreateShare()
    {
      RequireShare();
      TextBuilder url = new TextBuilder();
      BuildUrl(share.E(), "", url);

      AddExtraHeader("restype", "share");
      bool hasQuota = shareQuota > 0;
      if(hasQuota)
      {
        SetIntHeader("x-ms-share-quota", shareQuota);
      }

      bool isSendOn = sendMetadata;
      if(isSendOn)
      {
        AddMetadataHeaders();
      }
      SendRequest(url.E(), 5, "");
    }
    /// <summary>
    /// DeleteFile and DeleteDirectory pass the path to BuildUrl without NormalizePath. They use a
    /// different method code from the create calls.
    /// </summary>
    public void DeleteFile(string path)
    {
      RequireShare();
      ValidateValue(path, "FilePath must be specified when calling this method.", true);
      TextBuilder url = new TextBuilder();
      BuildUrl(share.E(), path, url);
      SendRequest(url.E(), 6, "");
    }
    public void DeleteDirectory(string path)
    {
      RequireShare();
      ValidateValue(path, "FilePath must be specified when calling this method.", true);
      TextBuilder url = new TextBuilder();
      BuildUrl(share.E(), path, url);

      AddExtraHeader("restype", "directory");
      SendRequest(url.E(), 6, "");
    }
    /// <summary>
    /// When the DeleteShareSnapshots option is true, x-ms-delete-snapshots is sent with the value
    /// include.
    /// </summary>
    public void DeleteShare()
    {
      RequireShare();

      TextBuilder url = new TextBuilder();
      BuildUrl(share.E(), "", url);
      AddExtraHeader("restype", "share");
      if(deleteShareSnapshots)
      {
        SetHeader("x-ms-delete-snapshots", "include");
      }
      SendRequest(url.E(), 6, "");
    }
    /// <summary>
    /// Downloads into the transfer set up by PrepareResume and StartDownload. CancelTransfer runs
    /// in finally even when the request throws, and FinishEncryption runs only after a request that
    /// did not throw.
    /// </summary>
    public void DownloadFile(string path)
    {
      RequireShare();
      ValidateValue(path, "FilePath must be specified when calling this method.", true);
      TextBuilder url = new TextBuilder();
      BuildUrl(share.E(), path, url);

      try
      {
        PrepareResume(true);
        // An open-ended range header, built from "bytes=", StartByte and '-', is added only for a
        // resume (StartByte > 0) when x() on base.J is zero. CleanupAfterTransfer passes an empty
        // string to fN, which writes base.J, after each request.
        bool isRange = (base.J.x() == 0 && StartByte > 0);
        if(isRange)
        {
          TextBuilder range = new TextBuilder();
          range.C("bytes=");
          range.l(StartByte);
          range.Np('-');
          SetHeader("x-ms-range", range.E());
        }
        StartDownload(true);
        SendRequestWithBody(url.E(), 1, "", false);
      }
      finally
      {
        this.CancelTransfer();
      }

      FinishEncryption(dataBuffer, true);
    }
    public void GetFileInfo(string path)
    {
      RequireShare();
      ValidateValue(path, "FilePath must be specified when calling this method.", true);
      GetProperties(path, 0);
    }
    /// <summary>
    /// Lists one page of a directory. It sends the stored marker and the prefix, plus maxresults
    /// when maxResults is positive. Callers fetch further pages by calling again while
    /// GetEntryMarker() is non-empty.
    /// </summary>
    public void ListDirectory(string path)
    {
      RequireShare();
      TextBuilder directory = new TextBuilder();

      TextBuilder url = new TextBuilder();
      NormalizePath(path, directory);
      BuildUrl(share.E(), directory.E(), url);
      AddExtraHeader("restype", "directory");
      AddExtraHeader("comp", "list");
      AddExtraHeaderIfNotEmpty("marker", entryMarker.E());
      AddExtraHeaderIfNotEmpty("prefix", prefix.E());

      bool hasResults = maxResults > 0;
      if(hasResults)
      {
        AddExtraIntHeader("maxresults", maxResults);
      }
      SendRequest(url.E(), 1, "");

      // This check runs before the marker is replaced by NextMarker. So entries are kept only when
      // AccumulatePages is on and this request continued an earlier page. A first-page call always
      // starts with an empty list.
      bool isGetAll = (AccumulatePages && entryMarker.x() != 0);
      if(!isGetAll)
      {
        entries.Clear();
      }

      ReadEntries(share.E(), directory.E());
      // When the response has no NextMarker, the marker is emptied. The next call then starts from
      // the first page again instead of repeating the last one.
      bool hasMarker = q("/EnumerationResults/NextMarker", entryMarker);
      if(!hasMarker)
      {
        entryMarker.s();
      }
    }
    /// <summary>
    /// Lists shares, with the same paging rules as ListDirectory but using shareMarker and the
    /// shares list. An empty share name makes BuildUrl stop at the account root. This call does not
    /// require a share.
    /// </summary>
    public void ListShares()
    {
      TextBuilder url = new TextBuilder();
      BuildUrl("", "", url);

      AddExtraHeader("comp", "list");
      AddExtraHeaderIfNotEmpty("marker", shareMarker.E());
      AddExtraHeaderIfNotEmpty("prefix", prefix.E());

      bool hasResults = maxResults > 0;
      if(hasResults)
      {
        AddExtraIntHeader("maxresults", maxResults);
      }
      SendRequest(url.E(), 1, "");

      bool isGetAll = (AccumulatePages && shareMarker.x() != 0);
      if(!isGetAll)
      {
        shares.Clear();
      }

      ReadShares();
      bool hasMarker = q("/EnumerationResults/NextMarker", shareMarker);
      if(!hasMarker)
      {
        shareMarker.s();
      }
    }
    /// <summary>
    /// Normalizes the path, runs the upload, then passes the normalized path to OutputBuffer
    /// through GK before returning OutputBuffer's text.
    /// </summary>
    public string UploadFile(string path)
    {
      RequireShare();
      ValidateValue(path, "NewFilePath must be specified when calling this method.", true);

      TextBuilder filePath = new TextBuilder();
      NormalizePath(path, filePath);
      PerformUpload(filePath.E());
      OutputBuffer.GK(filePath);
      string result = OutputBuffer.E();
      return result;
    }

    /// <summary>
    /// Builds the header name from each metadata entry. If NC("x-ms-meta-") does not hold for the
    /// name, the name is rebuilt as "x-ms-meta-" followed by the original name. The entry's label
    /// is the header value.
    /// </summary>
    private void AddMetadataHeaders()
    {
      TextBuilder headerName = new TextBuilder();
      for(int index = 0; index < metadata.Count; ++index)
      {
        LabelPair item = (LabelPair)metadata[index];
        headerName.C(item.GetName());
        bool hasPrefix = headerName.NC("x-ms-meta-");
        if(!hasPrefix)
        {
          headerName.C("x-ms-meta-");
          headerName.q(item.GetName());
        }

        SetHeader(headerName.E(), item.GetLabel());
      }
    }
    /// <summary>
    /// The URL pieces are, in order: the scheme (https after ResetState), account, ".file",
    /// endpoint, '/', and the share when m() gives it a positive value. The path is added only when
    /// a share is given, with a '/' added first when the C check on the path is nonzero. The path
    /// is appended through RequestSigner2.v. The SAS is always appended last.
    /// </summary>
    private void BuildUrl(string shareName, string path, TextBuilder url)
    {
      url.C(useHttps ? "https://" : "http://");
      url.q(account.E());
      url.q(".file");
      url.q(endpoint.E());
      url.Np('/');

      bool hasFileShare = ((ByteConstants)this).m(shareName) > 0;
      if(hasFileShare)
      {
        url.q(shareName);

        bool hasFile = ((ByteConstants)this).m(path) > 0;
        if(hasFile)
        {
          bool isSeperator = this.C("/", path, 1) == 0;
          if(!isSeperator)
          {
            url.Np('/');
          }
          // After the path is appended, when Nl("/") holds, d(0, x() - 1) is applied, so the URL
          // shape does not depend on how callers end directory paths.
          RequestSigner2.v(path, url);
          bool hasSeperator = url.Nl("/");
          if(hasSeperator)
          {
            url.d(0, url.x() - 1);
          }
        }
      }

      AppendSharedAccessSignature(url);
    }
    /// <summary>
    /// A '/' is put first only when the C check on path is nonzero. The last character is removed
    /// by d only when the result is longer than one character and Nl("/") holds, so a one-character
    /// result is never shortened.
    /// </summary>
    private void NormalizePath(string path, TextBuilder result)
    {
      result.s();
      bool hasSeperator = this.C("/", path, 1) == 0;
      if(!hasSeperator)
      {
        result.Np('/');
      }
      result.q(path);
      bool isDirPath = result.x() > 1 && result.Nl("/");
      if(isDirPath)
      {
        result.d(0, result.x() - 1);
      }
    }
    /// <summary>
    /// type 0 means a file and type 1 a directory here. Directories add restype=directory and skip
    /// the copy-status headers. The list is replaced by this single entry, which is also sent to
    /// the listener.
    /// </summary>
    private void GetProperties(string path, int type)
    {
      TextBuilder url = new TextBuilder();
      NormalizePath(path, OutputBuffer);
      BuildUrl(share.E(), OutputBuffer.E(), url);

      bool isDirectory = (type == 1);
      if(isDirectory)
      {
        AddExtraHeader("restype", "directory");
      }
      PageState entry = new PageState();
      SendRequest(url.E(), 3, "");
      // FillEntry must run before ReadCopyStatus and ReadMetadata. All three read headers of the
      // same response, which is only available until the next request.
      FillEntry(share.E(), OutputBuffer.E(), type, entry);

      ReadMetadata();
      bool isFile = (type == 0);
      if(isFile)
      {
        ReadCopyStatus();
      }
      entries.Clear();
      entries.Add(entry);
      OnFileInfo(entry.GetCategory(), entry.GetTag(), entry.GetComment(), entry.GetDepth(), entry.GetKeywords(), entry.GetPosition(), entry.GetSummary());
    }
    private void ReadCopyStatus()
    {
      copyId.C(GetHeaderValue("x-ms-copy-id"));
      copyProgress.C(GetHeaderValue("x-ms-copy-progress"));
      copyStatus.C(GetHeaderValue("x-ms-copy-status"));
      copyStatusDescription.C(GetHeaderValue("x-ms-copy-status-description"));
    }
    /// <summary>
    /// Clears the metadata list and refills it from the response. Each header for which
    /// NC("x-ms-meta-") holds is passed to NA(10), where 10 is the length of "x-ms-meta-". Metadata
    /// added earlier by the caller is discarded by any properties call.
    /// </summary>
    private void ReadMetadata()
    {
      metadata.Clear();
      TextBuilder headerName = new TextBuilder();
      ItemList headers = mE();
      for(int index = 0; index < headers.Count; ++index)
      {
        FtpCommand header = (FtpCommand)headers[index];
        headerName.C(header.IsEnabled());
        bool isFound = headerName.NC("x-ms-meta-");
        if(isFound)
        {
          headerName.NA(10);
          AddMetadata(headerName.E(), header.GetText());
        }
      }
    }
    /// <summary>
    /// Maps response headers onto PageState: Title is Content-MD5, Author is Content-Type, Summary
    /// is ETag, Keywords is Last-Modified, Tag is the full path, Comment is the share, and Depth is
    /// the type. Category is the text after the last '/'.
    /// </summary>
    private void FillEntry(string shareName, string path, int type, PageState entry)
    {
      TextBuilder text = new TextBuilder();
      entry.SetTitle(GetHeaderValue("Content-MD5"));
      entry.SetAuthor(GetHeaderValue("Content-Type"));
      entry.SetSummary(GetHeaderValue("ETag"));
      entry.SetKeywords(GetHeaderValue("Last-Modified"));

      text.C(path);
      text.NA(text.GA('/') + 1);
      entry.SetCategory(text.E());
      entry.SetTag(path);
      entry.SetComment(shareName);

      text.C(GetHeaderValue("Content-Length"));
      // When the Content-Length header is absent or empty, the size falls back to 0L instead of
      // calling v() on empty text.
      entry.SetPosition((text.x() > 0) ? text.v() : 0L);
      entry.SetDepth(type);
    }
    /// <summary>
    /// The XML child indices run from 1 to count. An element that the d check matches against
    /// "File" becomes type 0, and any other element becomes type 1. Each name is joined to the
    /// directory with a single '/', and only files read Content-Length.
    /// </summary>
    private void ReadEntries(string shareName, string directory)
    {
      p("/EnumerationResults/Entries");
      int count = this.E();
      TextBuilder path = new TextBuilder();
      for(int n = 1; n <= count; ++n)
      {
        A("/EnumerationResults/Entries", n);

        int type = ((ByteConstants)this).d("File", q()) == 0 ? 0 : 1;
        path.C(directory);
        if (!path.Nl("/"))
        {
          path.Np('/');
        }
        j("/EnumerationResults/Entries", n, "/Name");
        path.q(base.U());

        PageState entry = new PageState();
        entry.SetCategory(base.U());
        entry.SetTag(path.E());
        entry.SetComment(shareName);
        entry.SetDepth(type);

        bool isFile = type == 0;
        if(isFile)
        {
          j("/EnumerationResults/Entries", n, "/Properties/Content-Length");
          entry.SetPosition(z());
        }
        entries.Add(entry);
        // The argument order matches OnFileInfo's parameters: name, path, share, type, modified,
        // size, eTag. Listing entries have no Keywords or Summary set, so those arguments come
        // from a fresh PageState.
        OnFileInfo(entry.GetCategory(), entry.GetTag(), entry.GetComment(), entry.GetDepth(), entry.GetKeywords(), entry.GetPosition(), entry.GetSummary());
      }
    }
    /// <summary>
    /// CursorState fields are reused with these meanings: Name holds the ETag, Label holds
    /// Last-Modified, Note holds the share name, and Count holds the quota. OnCommand receives them
    /// reordered as name, eTag, lastModified, quota.
    /// </summary>
    private void ReadShares()
    {
      p("/EnumerationResults/Shares");
      int count = this.E();
      for(int n = 1; n <= count; ++n)
      {
        CursorState shareInfo = new CursorState();
        j("/EnumerationResults/Shares", n, "/Properties/Etag");
        shareInfo.SetName(base.U());
        j("/EnumerationResults/Shares", n, "/Properties/Last-Modified");
        shareInfo.SetLabel(base.U());
        j("/EnumerationResults/Shares", n, "/Name");
        shareInfo.SetNote(base.U());
        j("/EnumerationResults/Shares", n, "/Properties/Quota");
        shareInfo.SetCount(r());

        shares.Add(shareInfo);
        this.OnCommand(shareInfo.GetNote(), shareInfo.GetName(), shareInfo.GetLabel(), shareInfo.GetCount());
      }
    }
    /// <summary>
    /// The range end is inclusive. For example, offset 4194304 with a 4194304-byte chunk gives end
    /// 8388607. A zero-length write gives end equal to offset instead of offset - 1.
    /// </summary>
    private void WriteRange(string url, long offset, TextBuffer data)
    {
      TextBuilder range = new TextBuilder();
      // With no chunk given, the length comes from dataBuffer. If CanOpenSource("") is false, only
      // the length is passed to the signer through K and a request is sent without a body.
      long count = (data != null) ? data.Length() : GetRemainingLength(dataBuffer);
      long end = count;
      if(end > 0)
      {
        --end;
      }
      end += offset;

      AddExtraHeader("comp", "range");
      SetHeader("x-ms-write", "update");
      range.C("bytes=");
      range.l(offset);
      range.Np('-');
      range.l(end);
      SetHeader("x-ms-range", range.E());
      try
      {
        EnterProgressScope(count);
        if(data != null)
        {
          SendRequestWithData(url, 5, data.GetBytes(), data.Length(), false);
        }
        else
        {
          bool canOpen = CanOpenSource("");
          if(canOpen)
          {
            SendRequestWithData(url, 5, dataBuffer.GetBytes(), dataBuffer.Length(), false);
          }
          else
          {
            signer.K(count);
            SendRequest(url, 5, "");
          }
        }
      }
      finally
      {
        this.ExitProgress();
      }
    }
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, encryption is used only when HasEncryptionData()
    /// holds and there is something to read: a positive dataBuffer length or an InputStream. The
    /// encrypted copy is written to a temp file, and its size replaces the original length.
    /// </summary>
    private void PerformUpload(string path)
    {
      this.CheckLocalFileReadable();

      TextBuilder tempPath = new TextBuilder();
      bool isTempFile = false;
      long fileLength = GetRemainingLength(dataBuffer);
      bool isPlain = fileLength <= 0 && InputStream == null || !this.HasEncryptionData();
      if(!isPlain)
      {
        GetFullTempPath(tempPath);
        EncryptOrDecryptFile(tempPath.E(), true, dataBuffer, InputStream);
        isTempFile = true;
        fileLength = this.GetFileSize(tempPath.E());
      }

      // TraceDisabled is set while the upload runs, so SendRequestWithData skips its per-request
      // ClearLogs and the logs cleared here can collect all the range requests together.
      try
      {
        TraceDisabled = true;
        this.ClearLogs();
        // A resumed upload (StartByte > 0) skips CreateFile and writes into the file that already
        // exists at that path.
        bool isStart = StartByte == 0;
        if(isStart)
        {
          CreateFile(path, fileLength);
        }
        BuildUrl(share.E(), path, uploadUrl);
        ProcessUpload(fileLength, dataBuffer, tempPath.E());
      }
      finally
      {
        TraceDisabled = false;
        if(isTempFile)
        {
          this.TryDeleteFile(tempPath.E());
        }
        this.CleanupAfterTransfer();
      }
    }
    private void RequireShare()
    {
      bool hasNoShare = share.x() == 0;
      if(hasNoShare)
      {
        throw new ArchiveException(604, "Share must be set before calling this method.");
      }
    }
    /// <summary>
    /// Chunks are written at StartByte and StartByte then advances by the chunk length. Chunks must
    /// therefore arrive in file order, and a failed write leaves StartByte at the start of that
    /// chunk.
    /// </summary>
    protected internal override void OnChunkReady(TextBuffer chunk, long position)
    {
      WriteRange(uploadUrl.E(), StartByte, chunk);
      StartByte += chunk.Length();
    }
    /// <summary>
    /// Everything up to and including the first '?' of the signature is removed. The signature is
    /// then joined with '?' when the URL has no query yet, and with '&amp;' when it does.
    /// </summary>
    private void AppendSharedAccessSignature(TextBuilder url)
    {
      bool hasSAS = ((ByteConstants)this).m(GetSharedAccessSignature()) > 0;
      if(hasSAS)
      {
        TextBuilder signature = new TextBuilder();
        signature.C(GetSharedAccessSignature());
        int nIdx = signature.Gp('?');
        if(nIdx > -1)
        {
          signature.NA(nIdx + 1);
        }
        nIdx = url.Gp('?');
        if(nIdx == -1)
        {
          url.q("?");
        }
        else
        {
          url.q("&");
        }

        url.q(signature.E());
      }
    }
    private void AddQueryParameters(bool skipExisting)
    {
      for(int n = 0; n < queryParameters.Count; ++n)
      {
        QueryParameter parameter = (QueryParameter)queryParameters[n];
        bool isIgnore = skipExisting && ContainsHeader(ExtraHeaders, parameter.s());
        if(isIgnore)
        {
          continue;
        }

        AddExtraHeader(parameter.s(), parameter.j());
      }
    }
    /// <summary>
    /// Query pairs already in the URL are moved into ExtraHeaders, and the URL is rebuilt from
    /// ExtraHeaders alone. A piece with no '=' or with '=' as its last character gets an empty
    /// value. A piece that starts with '=' is skipped.
    /// </summary>
    private void BuildRequestUrl(string url, TextBuilder result)
    {
      result.C(url);
      result.F();
      for(int n = 0; n < queryParameters.Count; ++n)
      {
        QueryParameter parameter = (QueryParameter)queryParameters[n];
        if(ContainsHeader(ExtraHeaders, parameter.s()))
        {
          continue;
        }
        AddExtraHeader(parameter.s(), parameter.j());
      }

      int nIdx = result.Gp('?');
      if(nIdx > -1)
      {
        StringList parts = new StringList();
        SplitIntoList(result.pG(nIdx + 1), "&", parts);
        result.d(0, nIdx);

        TextBuilder name = new TextBuilder();
        TextBuilder value = new TextBuilder();
        for(int n = 0; n < parts.Count(); ++n)
        {
          name.C(parts.GetItem(n));
          int idx = name.Gp('=');
          if(idx < 0 || idx >= name.x() - 1)
          {
            value.s();
          }
          else
          {
            if(idx > 0)
            {
              value.C(name.pG(idx + 1));
              value.ll();
              name.d(0, idx);
            }
            else
            {
              continue;
            }
          }
          AddExtraHeader(name.E(), value.E());
        }
      }

      // The first item is preceded by '?' and every later one by '&'. Each name and value goes
      // through pA on the way in.
      for(int n = 0; n < ExtraHeaders.Count; ++n)
      {
        QueryParameter parameter = (QueryParameter)ExtraHeaders[n];
        result.Np((n > 0) ? '&' : '?');
        result.pA(parameter.s());
        result.Np('=');
        result.pA(parameter.j());
      }
    }
    /// <summary>
    /// Adds the service version header, then parses customHeaders line by line. A line with ':'
    /// starts a new header, split at the first colon. A line without ':' is appended to the
    /// previous header after a space. Such a line is dropped when no header came before it.
    /// </summary>
    private void AddRequestHeaders()
    {
      TextBuilder line = new TextBuilder();
      SetHeader("x-ms-version", "2018-03-28");

      Tokenizer tokenizer = new Tokenizer();
      HttpHeader header = null;
      tokenizer.SetSource(customHeaders.E(), "\r\n");
      tokenizer.SetIncludeDelimiter(true);
      while(tokenizer.HasMoreTokens())
      {
        line.C(tokenizer.NextToken());
        int nIdx = line.Gp(':');
        if(nIdx >= 0)
        {
          header = new HttpHeader();
          header.W(line.E(), nIdx);
          line.pw(nIdx + 1);
          line.B();
          header.n(line.E());
          RequestHeaders.Add(header);
        }
        else
        {
          if(header != null)
          {
            line.B();
            header.F(" ");
            header.F(line.E());
          }
        }
      }
    }
    /// <summary>
    /// SetHttpMethod turns the method code into its name. The signer then uses the account, the
    /// key, the final URL, the query items and all request headers, so every header must already be
    /// set when this runs.
    /// </summary>
    private void SignRequest(int method, string url)
    {
      TextBuilder methodName = new TextBuilder();
      TextBuilder authorization = new TextBuilder();
      SetHttpMethod(method, methodName);

      signer.s(account.E(), accessKey.E());
      signer.T(methodName.E(), url, ExtraHeaders, RequestHeaders, authorization);

      this.Se(authorization.E());
    }
    private void WriteRequestHeaders()
    {
      TextBuilder text = new TextBuilder();
      QueryParameter header = null;
      for(int n = 0; n < RequestHeaders.Count; ++n)
      {
        header = (QueryParameter)RequestHeaders[n];
        text.q(header.s());
        text.q(": ");
        text.q(header.j());
        text.q("\r\n");
      }

      base.SD(text.E());
    }
    /// <summary>
    /// A negative length means the whole array. The order matters: query items, URL, headers,
    /// content length for the signer (only when positive), signature, header text, and then the
    /// body. Any header added after SignRequest would be missing from the authorization.
    /// </summary>
    protected internal override void SendRequestWithData(string url, int method, byte[] data, int length, bool readResponse)
    {
      if(length < 0)
      {
        length = data.Length;
      }

      try
      {
        TextBuilder requestUrl = new TextBuilder();
        AddQueryParameters(false);
        BuildRequestUrl(url, requestUrl);

        AddRequestHeaders();
        if(length > 0)
        {
          signer.K(length);
        }
        SignRequest(method, requestUrl.E());
        WriteRequestHeaders();
        base.pq(requestUrl.E());
        E(data, 0, length);
        this.ExecuteRequest(method, readResponse);
      }
      finally
      {
        // The finally block runs for both successful and failed requests. It keeps the logs while
        // TraceDisabled is set, then calls LogTransfer and CleanupAfterTransfer.
        if(TraceDisabled == false)
        {
          this.ClearLogs();
        }
        this.LogTransfer();
        this.CleanupAfterTransfer();
      }
    }
    /// <summary>
    /// After the base cleanup, four base values are set to empty through Se, fZ, SD and fN. The
    /// authorization and header text from one request do not carry into the next.
    /// </summary>
    protected internal override void CleanupAfterTransfer()
    {
      base.CleanupAfterTransfer();
      base.Se("");
      base.fZ("");
      base.SD("");
      base.fN("");
    }
    /// <summary>
    /// A response that succeeded but carries x-ms-error-code is still turned into an exception.
    /// Code 603 is used when Gl("AuthenticationFailed") holds for the message, and 600 otherwise.
    /// Errors while building the message are swallowed, and an empty message returns without
    /// throwing.
    /// </summary>
    protected internal override void OnAfterSuccess()
    {
      string errorCode = GetHeaderValue("x-ms-error-code");
      bool hasError = ((ByteConstants)this).m(errorCode) > 0;
      if(!hasError)
      {
        return;
      }
      TextBuilder message = new TextBuilder();
      try
      {
        message.A("Server Error [%s]: ", new object[] { errorCode });
        message.q(this.GA(ms()));
      }
      catch(System.Exception)
      {
      }

      bool hasErrorMsg = (message.x() != 0);
      if(!hasErrorMsg)
      {
        return;
      }
      else
      {
        bool isLogin = message.Gl("AuthenticationFailed");
        if(isLogin)
        {
          throw new ArchiveException(603, message.E());
        }
        else
        {
          throw new ArchiveException(600, message.E());
        }
      }
    }
    /// <summary>
    /// Builds the message from the XML error body. For example, code X with message M and reason R
    /// gives "Server Error [X]: M (Reason: R)". If parsing throws, a fixed text is used instead.
    /// This method always ends by throwing, using 603 for authentication failures and 600
    /// otherwise.
    /// </summary>
    protected internal override void RaiseFailedResponse(TextBuilder response)
    {
      TextBuilder message = new TextBuilder();
      this.d();
      try
      {
        base.D.x(response.E());
        base.D.B();
        p("/Error/Code");
        message.A("Server Error [%s]", new object[] { base.U() });

        bool hasMessage = W("/Error/Message");
        if(hasMessage)
        {
          message.q(": ");
          message.q(base.U());
        }

        bool hasReason = W("/Error/Reason");
        if(hasReason)
        {
          message.q(" (Reason: ");
          message.q(base.U());
          message.Np(')');
        }

        bool hasHeaderName = W("/Error/HeaderName");
        if(hasHeaderName)
        {
          message.q(" (HeaderName: ");
          message.q(base.U());
          message.Np(')');
        }
      }
      catch(System.Exception)
      {
        message.C("Unable to parse the response error from the received data.");
      }

      bool isLogin = message.Gl("AuthenticationFailed");
      if(isLogin)
      {
        throw new ArchiveException(603, message.E());
      }
      else
      {
        throw new ArchiveException(600, message.E());
      }
    }
    /// <summary>
    /// Progress is forwarded to the owner. The cancel array is passed through unchanged so the
    /// owner can set it.
    /// </summary>
    public override void OnChunkProgress(int current, int total, bool[] cancel)
    {
      if(listener != null)
      {
        listener.OnChunkProgress(current, total, cancel);
      }
    }
    public void OnFileInfo(string name, string path, string share, int type, string modified, long size, string eTag)
    {
      if(listener != null)
      {
        listener.OnFileInfo(name, path, share, type, modified, size, eTag);
      }
    }
    public void OnCommand(string name, string eTag, string lastModified, int quota)
    {
      if(listener != null)
      {
        listener.OnCommand(name, eTag, lastModified, quota);
      }
    }
  };

}
