/*
 * Singleton factory that turns a connection's EntryKind into a stack of IPool layers.
 * BuildSourceChain first checks the kind against a fixed allow list. It then takes the first back
 * end whose own kind list contains that kind and wraps it in decorators chosen for that back end.
 * Every chain that is built then gets CloseGuardDecorator over RoutingResourceSession, and then
 * RetryingStorageProxy exposed through ReflectiveStorageProxy.AsProvider. LoggingResourceSession
 * is added as well when ConnectionSettings4.P is set. The finished chain is handed to the
 * ConnectionHandler2 through SetTransferSource, which is what the handler's ProcessData flushes.
 */
namespace DataProvider
{
  /// <summary>
  ///  StorageFactory creates the storage source that serves
  ///  a connection.
  /// </summary>
  internal class StorageFactory
  {
    /// <summary>
    /// Allow list checked before any back end; a kind missing from it fails with the unsupported
    /// error even if some back end lists it.
    /// </summary>
    private static EntryKind[] supportedKinds = new EntryKind[] { EntryKind.AmazonSdb, EntryKind.Rackspace, EntryKind.RackspaceUk, EntryKind.Azure, EntryKind.NirvanixStorage, EntryKind.NirvanixCaching, EntryKind.None, EntryKind.AmazonSqs, EntryKind.RackspaceMosso, EntryKind.AmazonEast, EntryKind.AmazonWestOregon, EntryKind.AmazonWestNorthCalifornia, EntryKind.AmazonIreland, EntryKind.AmazonUrl, EntryKind.AmazonAsiaSingapore, EntryKind.AmazonAsiaTokyo, EntryKind.AmazonSouthAmericaBrazil, EntryKind.AzureUs, EntryKind.AzureBacklist, EntryKind.AzureEastAsia, EntryKind.AzureSoutheastAsia, EntryKind.AzureCentralUs, EntryKind.AzureWestUs, EntryKind.AzureNorthCentralUs, EntryKind.AzureSouthCentralUs, EntryKind.AzureNorthEurope} ;

    /// <summary>
    /// volatile makes the write inside the lock visible to the unlocked first check in GetInstance.
    /// </summary>
    private static volatile StorageFactory instance = null;
    private static object syncRoot = new object() ;

    private StorageFactory()
    {
    }

    public static StorageFactory GetInstance()
    {
      // this is bad coding to double check the null condition of the lazy initialized variable
      // since initialization only involves one variable read here, it isn't problematic
      if (instance == null)
      {
        lock (syncRoot)
        {
          if (instance == null)
          {
            instance = new StorageFactory();
          }
        }
      }
      return instance;
    }

    /// <summary>
    /// <c>CreateSource</c> Factory method to return the appropriate storage flavor based on
    /// the user connection
    /// </summary>
    /// <param name="pConn"></param>
    public IPool CreateSource(ConnectionSettings4 pConn)
    {
      // Each call creates a new ConnectionHandler2, so handlers are never shared between sources.
      return BuildSourceChain(pConn, new ConnectionHandler2(pConn)) ;
    }
    
    public IPool BuildSourceChain(ConnectionSettings4 pConn, ConnectionHandler2 pCallResult) 
    {    
      EntryKind service = pConn.I() ;

    // Decided by pConn.s on IncludeSubdirectories and by pConn.m on DirectoryRetrievalDepth being
    // non-zero. It matters only in the S3StorageAdapter and S3Storage branches, where it adds
    // ParentFolderDecorator.
    bool recursiveDocument = pConn.s("IncludeSubdirectories", false) && pConn.m("DirectoryRetrievalDepth", -1) != 0;
    IPool result = null;
    // Keeps the innermost back end so that LoggingResourceSession can be given it alongside the
    // wrapped chain.
    IPool delegate_ = null;

    // Branches are tried in order and the first matching list wins, so a kind listed by two back
    // ends goes to the earlier one.
    if (IsSupported(supportedKinds, service)) {
      if(IsSupported(BoxStorage.GetSupportedNodeTypes(), service))
      {
        delegate_ = new BoxStorage(pConn, pCallResult);
        result = new RecursiveDecorator(new RecursiveStorage(delegate_, pConn), pConn);
      }
      else if (IsSupported(AzureBlobStorageProvider.GetEntryKinds(), service)) {
        delegate_ = new AzureBlobStorageProvider(pConn, pCallResult);
        result = new DelegatingStorageProvider(new DirectoryListingDecorator(new RecursiveDecorator(new RecursiveStorage(delegate_, pConn), pConn), pConn));
      }
      else if (IsSupported(DropboxFileStore.GetCapabilities(), service)) {
        delegate_ = new DropboxFileStore(pConn, pCallResult);
        result = new DepthFilterDecorator(delegate_, pConn);
      }
      else if (IsSupported(FtpStorageAdapter.U(), service)) {
        delegate_ = new FtpStorageAdapter(pConn, pCallResult);
        result = new DelegatingStorageProvider(new TempFileStagingDecorator(new RecursiveStorage(delegate_, pConn), pCallResult, pConn));
      }
      else if (IsSupported(SftpFileStore.GetFeatures(), service)) {
        delegate_ = new SftpFileStore(pConn, pCallResult);
        result = new DelegatingStorageProvider(new TempFileStagingDecorator(new RecursiveStorage(delegate_, pConn), pCallResult, pConn));
      }
      else if (IsSupported(HttpStorage.GetHttpEntryTypes(), service)) {
        delegate_ = new HttpStorage(pConn, pCallResult);
        result = delegate_;
      } 
      else if (IsSupported(LocalFileStorage.GetSupportedStorageTypes(), service)) {
        delegate_ = new LocalFileStorage(pConn, pCallResult);
        result = new DelegatingStorageProvider(new RecursiveStorage(delegate_, pConn));
      }
      else if (IsSupported(AdlsGen2Storage.GetSupportedNodeTypes(), service)) {
        delegate_ = new AdlsGen2Storage(pConn, pCallResult);
        result = new DepthFilterDecorator(delegate_, pConn);
      }
      else if (IsSupported(SharePointSoapStore.GetFeatures(), service)) {
        delegate_ = new SharePointSoapStore(pConn, pCallResult);
        result = new RecursiveStorage(delegate_, pConn);
      }
      else if (IsSupported(SharePointGraphStore.GetFeatures(), service)) {
        delegate_ = new SharePointGraphStore(pConn, pCallResult);
        result = new RecursiveStorage(delegate_, pConn);
      }
      else if (IsSupported(GoogleDriveStorage.GetDriveEntryTypes(), service)) {
        delegate_ = new GoogleDriveStorage(pConn, pCallResult);
        result = delegate_;
      }
      else if (IsSupported(OneDriveStorage.GetSupportedStorageTypes(), service)) {
        delegate_ = new OneDriveStorage(pConn, pCallResult);
        result = new RecursiveStorage(delegate_, pConn);
      }
      else if (IsSupported(GcsStorageAdapter.GetRewriteScopes(), service)) {
        delegate_ = new GcsStorageAdapter(pConn, pCallResult);
        // This branch adds ParentFolderDecorator in every case and passes false to
        // RecursiveDecorator.
        IPool foo = new ParentFolderDecorator(delegate_);
        result = new DelegatingStorageProvider(new RecursiveDecorator(new DepthFilterDecorator(foo, pConn), pConn, false));
      }
      else if (IsSupported(S3StorageAdapter.GetFeatures(), service)) {
        delegate_ = new S3StorageAdapter(pConn, pCallResult);
        IPool foo = recursiveDocument ? (IPool) new ParentFolderDecorator(delegate_) : delegate_;
        result = new RecursiveDecorator(new DepthFilterDecorator(foo, pConn), pConn);
      }
      else if (IsSupported(AzureFileStorage.GetSupportedNodeTypes(), service)) {
        delegate_ = new AzureFileStorage(pConn, pCallResult);
        result = new RecursiveStorage(delegate_, pConn);
      }
      else if (IsSupported(S3Storage.GetS3EntryTypes(), service)) {
        delegate_ = new S3Storage(pConn, pCallResult);
        IPool foo = recursiveDocument ? (IPool) new ParentFolderDecorator(delegate_) : delegate_;
        result = new DepthFilterDecorator(foo, pConn);
      }
      else if (IsSupported(WebHdfsStorage.GetSupportedCodes(), service)) {
        delegate_ = new WebHdfsStorage(pConn, pCallResult);
        result = new RecursiveStorage(delegate_, pConn);
      }
    }
    // Reached when the kind is not on the allow list or no back end claims it.
    if (result == null)
    {
      throw new DetailedException("500", "The selected storage source is not supported!");
    }

      result = new CloseGuardDecorator(new RoutingResourceSession(result, pConn, pCallResult), pConn, pCallResult);
      result = ReflectiveStorageProxy.AsProvider(new RetryingStorageProxy(result, pConn, pCallResult));

      if (ConnectionSettings4.P)
      {
        result = new LoggingResourceSession(result, delegate_);
      }

      // The handler receives the outermost layer, so the flush in ProcessData goes through the
      // same wrappers as ordinary calls.
      pCallResult.SetTransferSource(result);
      return result;
    }

    /// <summary>
    /// Linear search; an empty array gives false.
    /// </summary>
    private bool IsSupported(EntryKind[] pServices, EntryKind pService)
    {
      foreach (EntryKind serv in pServices) 
      {
        if (pService == serv) 
        {
          return true;
        }
      }
      return false;
    }
  }
}
