/*
 * Adapts an Azure File share client to the storage-pool interface. The constructor builds and
 * configures an AzureFileTransferClient from the connection settings. Download and List then split
 * an item's full path into a file-share name and a path inside that share before driving the
 * client. List pages through directory entries into a FilteredNodeList, Flush aborts the progress
 * session and interrupts the client, and ClearValue closes the session and disposes the client.
 * Copy, Move and Upload throw.
 */
using System;
using System.IO;
using System.Threading;

namespace DataProvider {
	internal class AzureFileStorage : IPool, IResettable {
    //instance variables
    private AzureFileTransferClient _storageSource;

    private readonly ConnectionSettings4 _storage;
    private readonly ConnectionHandler2 _progressMonitor;

    public AzureFileStorage(ConnectionSettings4 storage, ConnectionHandler2 progressMonitor) {
      _storage = storage;
      _progressMonitor = progressMonitor;
      _initStorageSource(storage);
    }

    #region operations

    public void Download(RemoteItem item) {
      String absolutePath = item.GetFullPath();
      String azureFileShare = PathUtils.GetContainerName(absolutePath, _storage.getConnection());
      if (StringUtil.isNullOrEmpty(azureFileShare)) {
        throw new ParseException("Could not find Azure file share!");
      }
      // Example: for path "share/dir/f.txt" with share "share", the remainder after the share name
      // is "/dir/f.txt", with trailing slashes trimmed. A path naming only the share leaves an
      // empty remainder and throws below.
      String resourceFilePath = StringUtil.trimEnd(StringSlicer.subString(absolutePath, azureFileShare.Length), '/');
      if (StringUtil.isNullOrEmpty(resourceFilePath)) {
        throw new ParseException("Could not find resource path!");
      }
      // Download only prepares the client: it switches to the share, routes client events to the
      // progress monitor and sets the root directory to the file path. No transfer is started
      // here.
      _storageSource.ChangeDirectory(azureFileShare);
      _storageSource.SetListenerObject(_progressMonitor);
      _storageSource.SetRootDirectory(resourceFilePath);
    }

    public FilteredNodeList List(RemoteItem item) {
      String absolutePath = item.GetFullPath();
      String azureFileShare = PathUtils.GetContainerName(absolutePath, _storage.getConnection());
      if (StringUtil.isNullOrEmpty(azureFileShare)) {
        throw new ParseException("Could not find Azure file share!");
      }
      String resourcePath = StringUtil.trimEnd(StringSlicer.subString(absolutePath, azureFileShare.Length), '/');
      _storageSource.ChangeDirectory(azureFileShare);
      // Each listed entry's full path is parentPath plus the entry name, so the separator is added
      // when the item path lacks one, e.g. "share/dir" and "a.txt" give "share/dir/a.txt".
      String parentPath = absolutePath;
      if (!parentPath.EndsWith("/")) {
        parentPath += "/";
      }
      FilteredNodeList retorno = StorageHelper.createList(_storage);
      try {
        // Repeats the listing while the client reports a non-empty last reply, collecting the
        // entries of every round into the same list.
        do {
          _storageSource.SetResourceName(resourcePath);
          for (int index = 0; index < _storageSource.GetEntryCount(); index++) {
            String name = _storageSource.GetEntryPath(index);
            if (!StringUtil.isNullOrEmpty(name)) {
              // Entries without a path are skipped. The entry name field is parsed as the
              // modification time, with -1 when it is empty.
              long lastModified = !StringUtil.isNullOrEmpty(_storageSource.GetEntryName(index)) ? DateTimeParser.parse(_storageSource.GetEntryName(index)).getTime() : -1;
              retorno.Add(new RemoteItem(_storage.getStorageSourceType(), parentPath + name, name, _storageSource.GetEntrySize(index) == 0, lastModified));
            }
          }
        } while (!StringUtil.isNullOrEmpty(_storageSource.GetLastResponse()));
      } catch (Exception e) {
        StorageHelper.logError(_storage.getLogger(), e);
        // A failure whose message mentions ResourceNotFound is logged and swallowed, so a missing
        // directory yields the entries gathered so far, usually none. Any other failure is
        // rethrown as a ParseException.
        if (!StringUtil.getExceptionMessage(e).Contains("ResourceNotFound")) {
          throw new ParseException(e);
        }
      }
      return retorno;
    }

    public void Flush() {
      if (_progressMonitor != null) {
        _progressMonitor.AbortSession();
      }
      // Commit interrupts whatever the client is doing; see FileTransferClient.Commit.
      _storageSource.Commit();
    }

    public bool Exists(RemoteItem item) {
      Boolean wasDeleted = false;
      return wasDeleted;
    }

    public void Copy(RemoteItem source, RemoteItem destination) {
      throw new ParseException("The 'COPY' operation is not supported for this storage.");
    }

    public void Move(RemoteItem source, RemoteItem destination) {
      throw new ParseException("The 'MOVE' operation is not supported for this storage.");
    }

    public void Upload(RemoteItem item, DataStream source) {
      throw new ParseException("The 'UPLOAD' operation is not supported for this storage.");
    }

    public void ClearValue() {
      if (_progressMonitor != null) {
        _progressMonitor.CloseSession();
      }
      _storageSource.Dispose();
    }
    #endregion

    #region Static lists (for defaults) and local methods
    public static EntryKind[] GetSupportedNodeTypes()
    {
      EntryKind[] retorno = {EntryKind.AzureFile};
      return retorno;
    }
    #endregion

    #region connection
    private void _initStorageSource(ConnectionSettings4 storage) {
      _storageSource = new AzureFileTransferClient(storage);
      // Client options are sent as "name=value" configuration commands. Timeout defaults to 60 and
      // UseHTTPKeepAlive to true.
      _storageSource.SendCommand("FollowRedirects=1");
      _storageSource.SetConnectionTimeout(StringUtil.toInt32(_storage.getString("Timeout"), 60));
      _storageSource.SendCommand("KeepAlive=" + StringUtil.toStringOfBoolean(StringUtil.toBoolean(storage.getString("UseHTTPKeepAlive"), true)));

      _storageSource.SendCommand("TransferredDataLimit=10000000");

      String authScheme = _storage.getString("");
      String azureStorageAccount = _storage.getString("AzureStorageAccount");
      String azureAccessKey = _storage.getString("AzureAccessKey");
      String azureSharedAccessSignature = _storage.getString("AzureSharedAccessSignature");
      String[] sharedAuthSchemes = { "AzureStorageSAS", "AccessKey" };
      // True when the configured scheme is one of the two shared schemes.
      bool isSharedAuthScheme = StringUtil.contains(sharedAuthSchemes, authScheme, true);

      if (StringUtil.isNullOrEmpty(azureStorageAccount)) {
        throw new ParseException("AzureStorageAccount is required to connect to Azure File Storage.");
      }
      _storageSource.SetHostName(azureStorageAccount);

      // The access key is tried first and the shared access signature second. When neither branch
      // applies the constructor throws, so construction fails instead of continuing without
      // credentials.
      if (OAuthUrlBuilder.CheckConsentRequired(isSharedAuthScheme, "AccessKey", authScheme, azureAccessKey)) {
        OAuthUrlBuilder.RequireNonEmpty(azureAccessKey, "AzureAccessKey");

        try
        {
          StringUtil.fromBase64(azureAccessKey); //just to check if this is a valid Base-64 string.
        }
        catch (Exception)
        {
          throw new ParseException("The provided AzureAccessKey is not a valid Base-64 string.");
        }

        // SetPassword passes the key on to the client as the account access key.
        _storageSource.SetPassword(azureAccessKey);

      }
      else if (OAuthUrlBuilder.CheckConsentRequired(isSharedAuthScheme, "AzureStorageSAS", authScheme, azureSharedAccessSignature))
      {
        OAuthUrlBuilder.RequireNonEmpty(azureSharedAccessSignature, "AzureSharedAccessSignature");
        _storageSource.SendCommand("SharedAccessSignature=" + azureSharedAccessSignature);
      }
      else
      {
        throw new ParseException("One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature");
      }
      // The endpoint and the security, proxy, firewall and SSL settings are applied only after
      // authentication is set up, in this order.
      _setAzureEnvironment(_storageSource, storage);
      ConnectionConfigurator.ConfigureInternalSecurity(_storageSource, storage);
      ConnectionConfigurator.ConfigureProxy(_storageSource, storage);
      ConnectionConfigurator.ConfigureFirewall(_storageSource, storage);
      ConnectionConfigurator.ConfigureSsl(_storageSource, storage);

    }

    private static void _setAzureEnvironment(AzureFileTransferClient source, ConnectionSettings4 storage) {
      // A missing environment falls back to "GLOBAL". USGOVT and USGOVTDOD share the government
      // domain, and unrecognized values keep the global ".core.windows.net" suffix.
      String azureEnvironment = StringUtil.forceText(storage.getPropertyString("AzureEnvironment"), "GLOBAL");
      String domain = ".core.windows.net";
      if(StringUtil.equals(azureEnvironment, "USGOVT") || StringUtil.equals(azureEnvironment, "USGOVTDOD")) {
        domain = ".core.usgovcloudapi.net";
      } else if (StringUtil.equals(azureEnvironment, "GERMANY")) {
        domain = ".core.cloudapi.de";
      } else if (StringUtil.equals(azureEnvironment, "CHINA")) {
        domain = ".core.chinacloudapi.cn";
      }

      // The suffix starts with a dot, e.g. ".core.chinacloudapi.cn" for CHINA, and is sent as the
      // client's Endpoint setting.
      source.SendCommand("Endpoint=" + domain);
    }
    #endregion
  }
}
