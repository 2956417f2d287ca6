/*
 * Adapts a list-client base class to the file-session, firewall, proxy and SSL settings interfaces
 * of ConnectionConfigurator. File operations take a folder and file name set beforehand. They
 * split the folder so that its first segment becomes the library (container) and the remainder a
 * relative path, then call the base-class list, download, upload or delete operation. Listing
 * details come back as text from named queries sent through HandleRequest and indexed by row. The
 * firewall and proxy setters forward their values to the inherited settings object, turning
 * integer codes into fixed type names.
 */
using System;

namespace DataProvider
{
  /// <summary>
  ///  RemoteFolderSession lists, reads and writes the documents of a remote folder.
  /// </summary>
  internal sealed partial class RemoteFolderSession : SharePointListClient, ConnectionConfigurator.IFileSession, ConnectionConfigurator.IFirewallSettings, ConnectionConfigurator.IProxySettings, ConnectionConfigurator.ISslSettings, ConnectionConfigurator.ISettingsSink
  {
    private readonly string sslServerCert ;
    private readonly Logger logger ;
    private readonly ConnectionSettings4 connection ;
    private readonly RecordList2<string> sensitiveParams ;

    private string fileName;
    private string folder ;
    private ILineWriter listener ;
    private string container ;
    
    public RemoteFolderSession(ConnectionSettings4 pAmazonS3Connection) : base(null) 
    {
        SetHttpContext(pAmazonS3Connection.bq()) ;           
        SetHttpSettings(CreateHttpSettings()) ;
        connection = pAmazonS3Connection ;
        sensitiveParams = ConnectionConfigurator.BuildSensitiveParams(connection);
        sslServerCert = StringUtil.tQ(pAmazonS3Connection.I("SSLServerCert"), pAmazonS3Connection.I("SSLCert")) ;
        logger = pAmazonS3Connection.bU() ;
    }
        
    /// <summary>
    /// Only an ILineWriter is kept and registered as listener; any other object is ignored without
    /// error.
    /// </summary>
    public void SetCallbackTarget(
      object o
    )
    {
      if (o is ILineWriter) 
      {
        listener = (ILineWriter) o  ;            
        SetListener(listener) ;
      }
    }

    /// <summary>
    /// <c>BeginListing</c> Lists the documents of the current folder.
    /// </summary>
    public void BeginListing()
    {
      // Splitting without the file flag keeps the container in the path. "/docs/a/b" becomes
      // container "docs" and folder "docs/a/b", which is then sent as the Subfolder value. For
      // "/docs" no Subfolder request is sent.
      SplitContainerPath(this, false) ;
      
      if(folder.Length > 1 && folder.Contains("/")) 
      {
        HandleRequest("Subfolder=" + folder) ;
      }
      SetLibrary(container) ;
      GetListItems() ;
      
      // Clears the subfolder after listing so that later requests do not carry it.
      HandleRequest("Subfolder=") ;
    }

    /// <summary>
    /// <c>GetListingCount</c> Returns the document count of the current selected page.
    /// </summary>
    public int GetListingCount()
    {
      // int.Parse throws FormatException if the reply is not an integer.
      int count = int.Parse(HandleRequest("DocumentCount")) ;      
      return count;
    }
 
    /// <summary>
    /// <c>IsDirectoryAt</c> Is it a folder
    /// </summary>
    /// <param name="rowIndex"></param>
    public bool IsDirectoryAt(
      int rowIndex
    )
    {
      // bool.Parse accepts "True" or "False" in any case and throws FormatException for anything
      // else.
      bool isFolder = bool.Parse(HandleRequest("DocumentIsFolder["+rowIndex+"]")) ;      
      return isFolder;
    }
    
    /// <summary>
    /// <c>GetNameAt</c> Returns the file name of the current document.
    /// </summary>
    /// <param name="rowIndex"></param>
    public string GetNameAt(
      int rowIndex
    )
    {
      string fileName = HandleRequest("DocumentFileName["+rowIndex+"]")  ;      
      return fileName;
    }

    /// <summary>
    /// <c>GetModifiedTimeAt</c> Returns the last modified time of the current document.
    /// </summary>
    /// <param name="rowIndex"></param>
    public string GetModifiedTimeAt(
      int rowIndex
      )
    {
      // The reply text is returned with " GMT" appended and is not parsed.
      string lastModifiedDate = HandleRequest("DocumentModified["+rowIndex+"]") + " GMT" ;      
      return lastModifiedDate;
    }
    
    public string GetAccessTimeAt(
      int rowIndex
      )
    {
      string creationDate = HandleRequest("DocumentCreated["+rowIndex+"]") + " GMT" ;      
      return creationDate;
    }
    
    /// <summary>
    /// <c>SetDirectory</c> Sets the folder.
    /// </summary>
    /// <param name="folderName"></param>
    public void SetDirectory(string folderName)
    {
      // Each split rewrites this field. Calling CompleteTransfer twice on "/docs/a/b" would treat
      // "a" as the container the second time, so set the directory again before each operation.
      this.folder = folderName ;
    }
    
    /// <summary>
    /// <c>SetFileName</c> Sets the file name.
    /// </summary>
    /// <param name="fileName"></param>
    public void SetFileName(string fileName)
    {
        this.fileName = fileName;
    }

    /// <summary>
    /// <c>CompleteTransfer</c> Downloads the current file.
    /// </summary>
    public void CompleteTransfer()
    {      
      // With folder "/docs/reports" and file "q1.csv", the library is "docs" and the path passed
      // to DownloadFile is "reports/q1.csv".
      SplitContainerPath(this, true) ;
      SetLibrary(container) ;
      DownloadFile(StringUtil.vO(folder) ? fileName : folder + "/" + fileName) ;
    }

    /// <summary>
    /// <c>AbortTransfer</c> Uploads the current file.
    /// </summary>
    public void AbortTransfer()
    {
      // Builds the path the same way as CompleteTransfer, but passes it to UploadFile.
      SplitContainerPath(this, true);
      SetLibrary(container);
      UploadFile(StringUtil.vO(folder) ? fileName : folder + "/" + fileName);
    }

    public void CreateFolder2(
      string folderName
    )
    {
      SplitContainerPath(this, true) ;
      SetLibrary(container) ;
      DeleteDocument(StringUtil.vO(folder) ? folderName : folder + "/" + folderName);
    }

    public void BeginUpload(
      DataStream sql
    )
    {
      this.SetResponseBody(sql) ;
    }
    
    public void BeginDownload(
      DataStream sql
      )
    {
      this.SetRequestBody(sql);
    }

    /// <summary>
    /// Splits the container name off the folder path.
    /// </summary>
    private static void SplitContainerPath(
      RemoteFolderSession pAmazonS3Cursor, bool file
    )
    {
      string tmp = pAmazonS3Cursor.folder;
      string container = pAmazonS3Cursor.container;
      int ind;

      if (tmp.StartsWith("/"))
      {
        tmp = tmp.Substring(1);
      }

      container = tmp;

      if (tmp.Contains("/"))
      {
        ind = tmp.IndexOf("/");
        
        if (ind != -1)
        {
          container = tmp.Substring(0, ind);
        }        
        
        if (file)
        {
          tmp = tmp.Substring(ind + 1);
        }
      }
      else 
      {
        if (file)
        {
          tmp = "";
        }
      }
      pAmazonS3Cursor.folder = tmp;
      pAmazonS3Cursor.container = container;
    }    

    public void ResetFirewall()
    {
    }

    public void SetFirewallHost(string param)
    {
        this.settings.SetFirewallServer(param);
    }

    public void SetFirewallPort(int param)
    {
        this.settings.SetFirewallPort(param);
    }

    public void SetFirewallUser(string param)
    {
        this.settings.SetFirewallUser(param);
    }

    public void SetFirewallPassword(string param)
    {
        this.settings.SetFirewallPassword(param);
    }

    /// <summary>
    /// Codes 0 to 3 map to none, tunnel, socks4 and socks5; any other value also gives none.
    /// </summary>
    public void SetFirewallType(int param)
    {
        if (0 == param)
        {
            this.settings.SetFirewallType("none");
        }
        else
        {
            if (1 == param)
            {
                this.settings.SetFirewallType("tunnel");
            }
            else
            {
                if (2 == param)
                {
                    this.settings.SetFirewallType("socks4");
                }
                else
                {
                    if (3 == param)
                    {
                        this.settings.SetFirewallType("socks5");
                    }
                    else
                    {
                        this.settings.SetFirewallType("none");
                    }
                }
            }
        }
    }

    public void SetClientCertificate(int i, string param, string param0, string param1)
    {
        this.settings.SetRedirectLimit(i);
        this.settings.SetSslClientCert(param);
        this.settings.SetSslClientCertPassword(param0);
        this.settings.SetSslClientCertSubject(param1);

    }

    public void LoadServerCertificateFile(string param)
    {
        this.settings.SetSslCert(param);
    }

    /// <summary>
    /// Host and port are forwarded as a pair to the settings object.
    /// </summary>
    public void SetProxy(string param, int param0)
    {
        this.settings.SetProxyServer(param);
        this.settings.SetProxyPort(param0);

    }

    public void SetProxyScheme(string param)
    {
        this.settings.SetProxyTarget(param);

    }

    public void SetProxyUser(string param)
    {
        this.settings.SetProxyUser(param);

    }

    public void SetProxyPassword(string param)
    {
        this.settings.SetProxyPassword(param);
    }

    /// <summary>
    /// Codes 0 to 3 set auto, always, never and tunnel; any other value leaves the current setting
    /// unchanged.
    /// </summary>
    public void SetProxySslType(int param)
    {
        if (0 == param)
        {
            // Auto
            this.settings.SetProxySslType("auto");
        }
        else
        {
            if (1 == param)
            {
                // Always
                 this.settings.SetProxySslType("always");
            }
            else
            {
                if (2 == param)
                {
                    // Never
                     this.settings.SetProxySslType("never");
                }
                else
                {
                    if (3 == param)
                    {
                        // Tunnel
                         this.settings.SetProxySslType("tunnel");
                    }
                }
            }
        }     
        }

    public void SetRaiseReadErrors(bool param)
    {
        this.settings.SetProxyAuto(param ? "true" : "false");
    }

    /// <summary>
    /// A DetailedException is rethrown as an AbortException carrying its message and the original;
    /// other exceptions pass through unchanged.
    /// </summary>
    public string SendCommand(string param)
    {
        try
        {
          return HandleRequest(param);
        }
        catch (DetailedException wr)
        {
          throw new AbortException(wr.GetMessage(), wr);
        }
    }
  }
}
