/*
 * Sends document-library commands for SharePoint over two channels. One is URL-encoded RPC bodies
 * posted through SaveDocument. The other is SOAP calls built with r, G and d and sent with Q.
 * Every public operation first runs CheckConditions, which lazily resolves and caches the
 * library-relative URL that all command paths are built on. Encryption settings (password, or key
 * plus IV, and an algorithm number 0–9) are shared by SaveDocument, UploadFile and
 * TransformDocument, which route content through a temporary file. iCommand, iRequest and
 * iResponse are shared scratch buffers, so each operation overwrites the previous one's data.
 */
using System;
using System.Security.Cryptography;

namespace SharePointProvider
{
  /// <summary>
  /// Provides methods to manipulate files and folders in a SharePoint
  /// document library. The supported tasks include checking in and
  /// checking out a file, uploading files, creating folders, moving,
  /// deleting documents and listing document versions.
  /// </summary>
  internal sealed class DocumentLibraryClient: SoapClientBase
  {
    /// <summary>
    /// Sent as the checkoutToLocal flag when SOAPCheckOutFile runs. It can only be changed through
    /// the "CheckOutToLocal" parameter in ResolveParameter.
    /// </summary>
    private bool fCheckOutToLocal;
    /// <summary>
    /// When true, CheckInDocument and CheckOutDocument use the SOAP calls instead of RPC.
    /// UncheckOutDocument, DeleteDocument and MoveOrCopyDocument always post RPC commands whatever
    /// this holds.
    /// </summary>
    private bool fUseSOAP;
    private bool fIncludeOrderById;
    /// <summary>
    /// Check-in type passed to SOAPCheckInFile. The constructor sets -1, which makes the
    /// CheckinType parameter be left out of the request entirely.
    /// </summary>
    private int fCheckinType;
    /// <summary>
    /// Set by PutDocument just before SaveDocument and cleared by SaveDocument once it has sent.
    /// Only while it is true does SaveDocument attach the local document, so the other RPC commands
    /// send no file body.
    /// </summary>
    private bool fIsPutDocument;
    /// <summary>
    /// Chooses how ParseResultName turns a name into a path. When true it looks the name up on the
    /// server through GetListCollection; when false it only strips characters outside 1–128.
    /// MoveOrCopyDocument also uses it to decide whether a target folder is resolved.
    /// </summary>
    private bool fResolveLibraryNames;
    /// <summary>
    /// Only stored and returned through ResolveParameter; no other shown member reads it.
    /// </summary>
    private bool fStoreDocumentList;
    /// <summary>
    /// Algorithm number 0–9 that selects both the key and IV buffer sizes in DeriveKeyAndIv and the
    /// cipher class in CreateCipher. ResetState puts it back to 0.
    /// </summary>
    private int iEncryptionAlgorithm;

    // Error from Server
    private int iRPCStatusCode = 0;

    // The listener implemented by the owner, which receives the events of
    // this client.
    private IClientListener iClient = null;

    // The document library name, for example: Shared Documents.
    private XmlBuilder iLibraryName = new XmlBuilder();

    /// <summary>
    /// fRawEntry, fSubfolder, iPagingId, fScope, iRowLimit, fViewId and fQuery are only written and
    /// read back through ResolveParameter here. ResetState clears all of them except iRowLimit.
    /// </summary>
    private XmlBuilder fRawEntry = new XmlBuilder();
    private XmlBuilder fSubfolder = new XmlBuilder();
    private XmlBuilder iPagingId = new XmlBuilder();
    private XmlBuilder fScope = new XmlBuilder();
    /// <summary>
    /// fDocMetaInfo and fDocComment are inserted verbatim into the put-document command by
    /// PutDocument. ResetState leaves both untouched, so they carry over to later puts.
    /// </summary>
    private XmlBuilder fDocMetaInfo = new XmlBuilder();
    private XmlBuilder fDocComment = new XmlBuilder();
    private XmlBuilder iRowLimit = new XmlBuilder();
    /// <summary>
    /// Cache of the resolved library-relative URL. It is filled lazily by CheckConditions or
    /// Get_fLibRelativeURL and emptied only by SetLibraryName when the name changes. ResetState
    /// does not clear it.
    /// </summary>
    private XmlBuilder fLibRelativeURL = new XmlBuilder();
    private XmlBuilder fViewId = new XmlBuilder();
    /// <summary>
    /// Passed as the lastmodified value of the SOAP check-out; set through the "LastModified"
    /// parameter.
    /// </summary>
    private XmlBuilder fLastModified = new XmlBuilder();
    private XmlBuilder fQuery = new XmlBuilder();

    // The document versions returned by the server.
    private ItemList iResults = new ItemList();

    /// <summary>
    /// iResponse, iRequest and iCommand are reused by every operation. iCommand is rebuilt at the
    /// start of each command, and iResponse receives whatever SaveDocument returns, so only the
    /// last exchange is kept.
    /// </summary>
    private XmlBuilder iResponse = new XmlBuilder();
    private XmlBuilder iRequest = new XmlBuilder();
    private XmlBuilder iCommand = new XmlBuilder();
    private XmlBuilder iParentFolder_Actual = new XmlBuilder();
    /// <summary>
    /// Local document path. A non-empty value makes SaveDocument attach the file on a put, makes
    /// CheckInDocument run PutDocument first, and satisfies the content check in UploadFile.
    /// </summary>
    private XmlBuilder iDocumentPath = new XmlBuilder();
    /// <summary>
    /// One-shot target URL for UploadFile. When set it replaces the computed library path, and
    /// UploadFile clears it after the transfer.
    /// </summary>
    private XmlBuilder iVersionURL = new XmlBuilder();

    /// <summary>
    /// Per-document lists exposed only through the indexed Document* getters and DocumentCount in
    /// ResolveParameter. ResetState empties them all.
    /// </summary>
    private StringList iDocumetURLList = new StringList();
    private StringList iDocReferenceList = new StringList();
    private StringList iDocCreatedList = new StringList();
    private StringList iDocModifiedList = new StringList();
    private StringList iDocAuthorList = new StringList();
    private StringList iDocCheckedOutByList = new StringList();
    private StringList iDocSCVerList = new StringList();
    private StringList iDocIsFolderList = new StringList();

    /// <summary>
    /// Key and IV as stored text. TransformDocument and DeriveKeyAndIv pass them through
    /// DecodeValue before use, and they count as encryption settings only when both are non-empty.
    /// </summary>
    private XmlBuilder iEncryptionKey = new XmlBuilder();
    private XmlBuilder iEncryptionIV = new XmlBuilder();
    /// <summary>
    /// Password that enables encryption on its own. In TransformDocument it takes precedence over
    /// key and IV, while in DeriveKeyAndIv it is used only when key and IV are not both set.
    /// </summary>
    private XmlBuilder iPassword = new XmlBuilder();
    /// <summary>
    /// Folder from which DecodeTempPath builds the temporary file path used for encrypted copies.
    /// </summary>
    private XmlBuilder iTempFolder = new XmlBuilder();
    
    /// <summary>
    /// Instantiates a <b>DocumentLibraryClient</b> object.
    /// </summary>
    /// <param name="Owner">Required.<p>The owner of the object itself. If the
    /// owner implements the client listener, it receives the events.</p></param>
    /// <param name="Module">Required.<p>The module name which the object will be created in.</p></param>
    public DocumentLibraryClient(object Owner, object Module): base(Owner, Module)
    {
      // When the owner implements IClientListener it becomes iClient, and every event override
      // forwards to it. Any other owner gets no callbacks.
      bool IsPTEvents = Owner is IClientListener;
      if(IsPTEvents)
      {
        iClient = (IClientListener)Owner;
      }

      try
      {
        // A ServiceException from the initial reset is swallowed, so construction still completes.
        // The defaults below are then applied whether or not the reset succeeded.
        ResetState();
        fResolveLibraryNames = false;
        fCheckOutToLocal = false;
        fUseSOAP = false;
        // -1 means SOAP check-ins send no CheckinType and rely on the server's default.
        fCheckinType = -1;
        fStoreDocumentList = false;
      }
      catch(ServiceException)
      {
      }
    }

    /// <summary>
    /// Gets the document versions from the last version query.
    /// </summary>
    public ItemList GetVersionList()
    {
      // The list is refilled by each ListVersions call and emptied by ResetState, so callers see
      // only the latest query.
      ItemList hh = iResults;
      return hh;
    }
    
    /// <summary>
    /// Gets the path of the local document.
    /// </summary>
    /// <returns>Type String.<p>
    /// The local document path.</p></returns>
    public string GetDocumentPath()
    {
      string retval = iDocumentPath.S();
      return retval;
    }
    
    /// <summary>
    /// Same lazy resolution as CheckConditions but without the library-name check. It first asks
    /// ParseResultName, then falls back to the raw library name when that leaves nothing. The
    /// result is cached in fLibRelativeURL until SetLibraryName changes the name.
    /// </summary>
    private string Get_fLibRelativeURL()
    {
      string retval;
      bool isEmpty = fLibRelativeURL.P() == 0;
      if(isEmpty)
      {
        ParseResultName(iLibraryName.S(), fLibRelativeURL);
        isEmpty = fLibRelativeURL.P() == 0;
        if(isEmpty)
        {
          // Fallback: an unresolvable name is used as the relative URL unchanged, for example
          // "Shared Documents".
          fLibRelativeURL.v(iLibraryName.S());
        }
      }
      retval = fLibRelativeURL.S();
      return retval;
    }

    /// <summary>
    /// Sets the path of the local document.
    /// </summary>
    /// <param name="Value">Required. Type String.<p>
    /// Contains the local document path.
    /// </p></param>
    public void SetDocumentPath(string Value)
    {
      iDocumentPath.v(Value);
    }

    /// <summary>
    /// Retrieve the Encryption Algorithm.
    /// </summary>
    public int GetEncryptionType()
    {
      // The returned number indexes the algorithm switch in DeriveKeyAndIv and CreateCipher and is
      // passed to the transform builder in TransformDocument.
      int retVal = iEncryptionAlgorithm;
      return retVal;
    }

    /// <summary>
    /// Retrieve the Encryption Key.
    /// </summary>
    public string GetEncryptionKey()
    {
      string retVal = iEncryptionKey.S();
      return retVal;
    }

    /// <summary>
    /// Set the Encryption Key.
    /// </summary>
    public void SetEncryptionKey(string value)
    {
      iEncryptionKey.v(value);
    }
    
    /// <summary>Retrieve the Encryption Initialization Vector.</summary>
    public string GetEncryptionIv()
    {
      string retVal = iEncryptionIV.S();
      return retVal;
    }

    /// <summary>Set the Encryption Initialization Vector.</summary>
    public void SetEncryptionIv(string value)
    {
      iEncryptionIV.v(value);
    }

    /// <summary>
    /// Retrieve the password from which the encryption key is derived.
    /// </summary>
    public string GetPassword()
    {
      string retVal = iPassword.S();
      return retVal;
    }
    
    /// <summary>
    /// Retrieve the Temp path.
    /// </summary>
    public string GetTempPath()
    {
      string retVal = iTempFolder.S();
      return retVal;
    }

    /// <summary>
    /// Set the Temp path.
    /// </summary>
    public void SetTempPath(string value)
    {
      iTempFolder.v(value);
    }
    
    /// <summary>
    /// Clear all those default settings including the library
    /// name and the query's results.
    /// </summary>
    public void ResetState()
    {
      // Clears per-operation text, the library name, results, encryption settings, document lists
      // and status. Mode flags such as fUseSOAP, fCheckinType and fResolveLibraryNames are not
      // touched, nor are fLibRelativeURL, fDocMetaInfo, fDocComment, fLastModified and
      // iVersionURL.
      this.iDocumentPath.v("");
      this.iParentFolder_Actual.v("");
      this.iLibraryName.v("");
      this.fRawEntry.v("");
      this.fSubfolder.v("");
      this.iPagingId.v("");
      this.fScope.v("");

      // Clear the previous query result.
      iResults.Clear();
      this.iResponse.v("");
      this.iRequest.v("");
      this.iCommand.v("");
      this.fViewId.v("");
      this.fQuery.v("");

      this.iEncryptionKey.o();
      this.iEncryptionIV.o();
      this.iPassword.o();
      this.iTempFolder.o();

      this.iDocumetURLList.a();
      this.iDocReferenceList.a();
      this.iDocCreatedList.a();
      this.iDocModifiedList.a();
      this.iDocAuthorList.a();
      this.iDocCheckedOutByList.a();
      this.iDocSCVerList.a();
      this.iDocIsFolderList.a();

      // Restores the put flag, the order-by default of true, the last RPC status and algorithm 0
      // before the base reset runs.
      fIsPutDocument = false;
      fIncludeOrderById = true;
      this.iRPCStatusCode = 0;
      this.iEncryptionAlgorithm = 0;
      base.B();
    }

    /// <summary>
    /// Checks a raw RPC reply. An empty reply throws 909 at once. Otherwise it records the status
    /// code and throws 909 carrying the server's message whenever a "msg=" marker appears.
    /// </summary>
    private void ParseRawHttpResponse(string response)
    {
      bool hasResponse = ((TextComparer)this).h(response) != 0;
      if(!hasResponse)
      {
        throw new ServiceException(909, "Request error, empty http response.");
      }

      XmlBuilder azresult = new XmlBuilder();
      XmlBuilder bzresponse = new XmlBuilder();
      
      azresult.Co(response);
      bzresponse.Cl(azresult);
      
      // search for error code
      int czPos = bzresponse.CT("<li>status=");
      // The offset 11 equals the length of "<li>status=", so the extracted span starts just past
      // the marker and ends at the next newline. A reply without the marker, or with it at
      // position 0, records status 0.
      if(czPos > 0)
      {
        bzresponse.v(czPos + 11, bzresponse.d('\n', czPos));
        // The status is stored before the message check, so it can still be read through the
        // "RPCStatusCode" parameter after the exception below is thrown.
        iRPCStatusCode = bzresponse.G();
      }
      else
      {
        // no error found
        iRPCStatusCode = 0;
      }
      
      // search for the error message
      int blPos = azresult.CT("msg=");
      // 4 is the length of "msg=". Any reply containing that marker after position 0 fails the
      // operation with the text up to the next newline as the exception message.
      if(blPos > 0)
      {
        azresult.v(blPos + 4, azresult.d('\n', blPos));
        throw new ServiceException(909, azresult.S());
      }
    }

    /// <summary>SaveDocument method.</summary>
    private void SaveDocument(XmlBuilder saveDocRequest, XmlBuilder saveDocResponse)
    {
      // Save a document to SharePoint server
      base.o();
      // Posts one RPC command body and copies the server reply into saveDocResponse. All RPC
      // methods in this class funnel through here. A file body is attached only for puts (local
      // document) or when afu is set together with encryption settings.
      this.aZ(1);
      base.o(base.l());
      n(base.P());

      // The content type is set both as the request type and as a separate X-Vermeer header line.
      this.aU("application/x-vermeer-urlencoded");
      this.aB("X-Vermeer-Content-Type: application/x-vermeer-urlencoded");
      
      EM(0L);
      z();
      Q();

      bool hasSecurityInfo = false;
      XmlBuilder AzEncrypted = new XmlBuilder();
      XmlBuilder GANTargetURL;
      // All three conditions must hold: a local path, no afu attachment, and a put in progress.
      // With encryption settings the file is first encrypted into a temp copy and that copy is
      // attached; otherwise the local file is attached as is.
      if(iDocumentPath.P() > 0 && afu == null && fIsPutDocument)
      {
        if(iPassword.P() > 0 || (iEncryptionKey.P() > 0 && iEncryptionIV.P() > 0))
        {
          hasSecurityInfo = true;
          this.DecodeTempPath(AzEncrypted);
          this.TransformDocument(AzEncrypted.S(), true);
          ((ClientBase)this).w(AzEncrypted.S());
        }
        else
        {
          ((ClientBase)this).w(GetDocumentPath());
        }
      }

      // An afu attachment is encrypted into a temp file, which is then attached instead. Without
      // encryption settings this method attaches nothing for afu.
      if(afu != null && (iPassword.P() > 0 || (iEncryptionKey.P() > 0 && iEncryptionIV.P() > 0)))
      {
        hasSecurityInfo = true;
        this.DecodeTempPath(AzEncrypted);
        this.TransformDocument(AzEncrypted.S(), true, afu);
        d((AttachmentSource)null);
        ((ClientBase)this).w(AzEncrypted.S());
      }

      ad(saveDocRequest.m());
      // A non-empty base.m target wins. Otherwise the request goes to the site base in ajq with
      // _vti_bin/_vti_aut/author.dll appended.
      bool useTargetURL = base.m.P() > 0;
      if(useTargetURL)
      {
        a(base.m.S());
        this.ah(2);
      }
      else
      {
        GANTargetURL = new XmlBuilder();
        GANTargetURL.v(ajq.S());
        GANTargetURL.B("_vti_bin/_vti_aut/author.dll");
        a(GANTargetURL.S());
        this.ah(2);
      }
      
      // Remove the temporary encrypted copy.
      if(hasSecurityInfo)
      {
        this.NotifyFileUrl(AzEncrypted.S());
      }
      
      // The put flag is cleared after every send, so a following check-in or other command does
      // not attach the file again.
      saveDocResponse.w(lJ());
      this.fIsPutDocument = false;
    }
    
    /// <summary>Escapes the brackets of a document name.</summary>
    private void EncodeName(string docURL, XmlBuilder docURLArray)
    {
      // Writes docURL into docURLArray with a backslash added before every '[' or ']' that is not
      // already preceded by one. For example a[1].txt becomes a\[1\].txt, while a\[1 stays as it
      // is. Output is appended, so callers always pass a fresh builder.
      int nChar = ((TextComparer)this).h(docURL);
      int i = 0;
      for(;i < nChar;i++)
      {
        char cChar1 = docURL[i];
        if(cChar1 == '[' || cChar1 == ']')
        {
          char cPrevChar = i > 0 ? docURL[i-1] : '\0';
          bool isEscaped = cPrevChar == '\\';
          if(!isEscaped)
          {
            docURLArray.y('\\');
          }
        }
        docURLArray.y(cChar1);
      }
    }

    /// <summary>
    /// Puts the local document to the document library, overwriting an
    /// existing file. The document metainfo and comment are sent along.
    /// </summary>
    /// <param name="remoteFileName">
    /// Required.<p>The fileName by which the file will be stored on the remote
    /// server.</p></param>
    public void PutDocument(string remoteFileName)
    {
      // Overwrites a library file with the local document through the put-document RPC.
      // fDocMetaInfo and fDocComment go into the body, and keep_checked_out is false. Both names
      // are validated first, so an empty local path without afu, or an empty remote name, throws
      // 908.
      XmlBuilder remoteName = new XmlBuilder();
      remoteName.v(remoteFileName);
      CheckConditions();
      ValidateFileNames(GetDocumentPath(), remoteFileName);

      int backSlashPos, slashPos;
      XmlBuilder encodedName;
      bool hasName = remoteName.P() != 0;
      if(!hasName)
      {
        // Use the file name of the local document.
        remoteName.v(GetDocumentPath());
        backSlashPos = remoteName.Cf('\\');
        slashPos = remoteName.Cf('/');
        if(backSlashPos != -1 && backSlashPos > slashPos)
        {
          remoteName.Ce(backSlashPos + 1);
        }
        else if(slashPos != -1)
        {
          remoteName.Ce(slashPos + 1);
        }
      }

      // Must be set before SaveDocument, which attaches the file only while this flag is true.
      fIsPutDocument = true;
      encodedName = new XmlBuilder();
      EncodeName(remoteName.S(), encodedName);

      // With relative URL Shared Documents and name a[1].txt, the body carries
      // document_name=Shared Documents/a\[1\].txt;meta_info=[...].
      iCommand.v("method=put+document%3a5%2e0%2e2%2e6738&service_name=&document=[document_name=");
      iCommand.Cs(this.Get_fLibRelativeURL());
      iCommand.B("/");
      iCommand.Cs(encodedName.S());
      iCommand.B(";meta_info=[");
      iCommand.Cs(fDocMetaInfo.S());
      iCommand.B("]]&put_option=overwrite&comment=");
      iCommand.Cs(fDocComment.S());
      iCommand.B("&keep_checked_out=false\n");
      this.iRequest.v(iCommand.S());

      // The reply is checked right away, so a server "msg=" reply surfaces as ServiceException 909
      // from PutDocument.
      this.SaveDocument(this.iRequest, this.iResponse);
      ParseRawHttpResponse(this.iResponse.S());
    }
    
    /// <summary>
    /// Create a folder in the document library on the remote SharePoint server.
    /// </summary>
    /// <param name="PathName">
    /// Required.<p>The name of the folder to create.</p></param>
    public void CreateFolder(string PathName)
    {
      // Creates one folder under the library through the create url-directories RPC. The folder
      // name is escaped like document names and marked browsable and scriptable in its meta info.
      CheckConditions();
      
      XmlBuilder dremoteName;
      bool ahasName = ((TextComparer)this).h(PathName) > 0;
      if(!ahasName)
      {
        // Thrown when h(PathName) is not positive, before any command is built.
        throw new ServiceException(903, "The folder name you provided was invalid.");
      }

      dremoteName = new XmlBuilder();
      
      // Encode the file name.
      this.EncodeName(PathName, dremoteName);

      //send the AUT RPC
      iCommand.o();
      // The folder URL is the library-relative URL plus "/" plus the escaped name, for example
      // Shared Documents/Reports.
      iCommand.B("method=create+url-directories%3a5%2e0%2e2%2e6738&urldirs=[[url=");
      iCommand.Cs(this.Get_fLibRelativeURL());
      iCommand.B("/");
      iCommand.Cs(dremoteName.S());
      iCommand.B(";meta_info=[vti_isbrowsable;BR|true;");
      iCommand.B("vti_isscriptable;BR|true]]]");
      this.iRequest.v(iCommand.S());
      
      this.SaveDocument(this.iRequest, this.iResponse);
      ParseRawHttpResponse(this.iResponse.S());
    }

    /// <summary>
    /// Checks a document in to the server. If a local document path is set,
    /// the document is put to the server first.
    /// </summary>
    /// <param name="fileName">
    /// Required. Type String.<p>The filename of the document to check in.</p>
    /// </param>
    /// <param name="comment">
    /// Required. Type String.<p>The comment for the check in task.</p>
    /// </param>
    public void CheckInDocument(string fileName, string comment)
    {
      // A null or empty fileName throws 908. If iDocumentPath is set, the file is uploaded under
      // fileName before checking in.
      CheckConditions();

      XmlBuilder abremoteName;
      bool hasName = fileName != null && fileName.Length != 0;
      if(!hasName)
      {
        throw new ServiceException(908, "The remote filename you provided is invalid.");
      }

      // Order matters: the put runs first, so the check-in applies to the new content. The put
      // also clears fIsPutDocument, so the check-in command sends no body.
      bool hasLocalDocument = iDocumentPath.P() != 0;
      if(hasLocalDocument)
      {
        PutDocument(fileName);
      }
      
      // if we are using SOAP            
      if(fUseSOAP)
      {
        // The SOAP path ignores the comment handling of the RPC body and sends fCheckinType, which
        // may be -1 to leave it out.
        SOAPCheckInFile(fileName, comment, fCheckinType);
      }
      else
      {
        abremoteName = new XmlBuilder();
        
        // Encode the file name.
        this.EncodeName(fileName, abremoteName);

        // The RPC body uses the escaped name, while the SOAP path uses the raw fileName.
        this.iCommand.v("method=checkin+document%3a5%2e0%2e2%2e6738&document_name=");
        this.iCommand.Cs(this.Get_fLibRelativeURL());
        this.iCommand.B("/");
        this.iCommand.Cs(abremoteName.S());
        this.iCommand.B("&comment=");
        this.iCommand.Cs(comment);
        this.iCommand.B("&keep_checked_out=false\n");

        // iCommand is sent directly rather than being copied into iRequest first as PutDocument
        // does.
        SaveDocument(this.iCommand, this.iResponse);
        
        ParseRawHttpResponse(iResponse.S());
      }
    }

    /// <summary>
    /// Checking in a file to a SharePoint server by using the web service.
    /// </summary>
    /// <param name="fileName">
    /// Required. Type String.<p>The filename of the document to check in.</p>
    /// </param>
    /// <param name="comment">
    /// Required. Type String.<p>The comment for the check in task.</p>
    /// </param>
    /// <param name="ckInType">Required. Type Integer.<p>The check in type,
    /// or -1 to use the server's default.</p>
    /// </param>
    private void SOAPCheckInFile(string fileName, string comment, int ckInType)
    {
      // create a request object
      XmlBuilder request = new XmlBuilder();
      // Builds the page URL as site base plus library-relative URL plus the raw file name, then
      // sends a CheckInFile SOAP request to the ajh endpoint. Any reply that does not satisfy the
      // CB("true") check throws 909.
      XmlBuilder tmp = new XmlBuilder();
      XmlBuilder checkinType = new XmlBuilder();
      XmlBuilder AvResult = new XmlBuilder();
      // Converted to text up front but only sent when ckInType is not -1.
      checkinType.a(ckInType);

      // build the page url
      tmp.v(ajq.S());
      // The file name is not bracket-escaped here, unlike the RPC commands.
      tmp.Cs(this.Get_fLibRelativeURL());
      tmp.B("/");
      tmp.Cs(fileName);

      // add parameters
      r();
      G("CheckInFile", request);
      d("pageUrl", tmp.S());
      d("comment", comment);
      // -1 leaves CheckinType out so the server applies its own default.
      if(ckInType != -1)
      {
        d("CheckinType", checkinType.S());
      }

      // send the request
      base.l(ajh.S());
      // The send target comes from ajh, the same endpoint ParseResultName uses for
      // GetListCollection.
      Q(request.S());
      
      // look for the result status = true
      AvResult.v(base.S());
      AvResult.d();
      // The whole reply text is tested rather than a parsed field.
      bool found = AvResult.CB("true");
      if(!found)
      {
        throw new ServiceException(909, "Check in file failed.");
      }
    }
    
    /// <summary>
    /// Use this method before modifying a file to check the file
    /// out from the server.
    /// </summary>
    /// <param name="fileName">Required. Type String.<p>
    /// Specify the filename of document to check out.
    /// </p></param>
    public void CheckOutDocument(string fileName)
    {
      // The library is checked first. Unlike check-in, fileName is not validated here, so an empty
      // name produces a path that ends in "/".
      CheckConditions();
      
      XmlBuilder cremoteName;
      // if we are using SOAP            
      if(fUseSOAP)
      {
        // Passes fCheckOutToLocal and fLastModified, both set only through ResolveParameter.
        SOAPCheckOutFile(fileName, fCheckOutToLocal, fLastModified.S());
      }
      else
      {
        cremoteName = new XmlBuilder();
        
        // Encode the file name.
        this.EncodeName(fileName, cremoteName);

        // Send the check out command.
        this.iCommand.v("method=checkout+document%3a5%2e0%2e2%2e6738&document_name=");
        this.iCommand.Cs(this.Get_fLibRelativeURL());
        this.iCommand.B("/");
        this.iCommand.Cs(cremoteName.S());
        this.SaveDocument(this.iCommand, this.iResponse);
        
        ParseRawHttpResponse(this.iResponse.S());
      }
    }
    
    /// <summary>
    /// Checks a file out from a SharePoint Server by using the web service.
    /// </summary>
    /// <param name="fileName">
    /// Required. Type String.<p>The filename of the document to check out.</p>
    /// </param>
    /// <param name="checkOutToLocal">
    /// Required. Type Boolean.<p>Whether the document is checked out to the
    /// local computer.</p>
    /// </param>
    /// <param name="lastModified">
    /// Required. Type String.<p>The last known modification date of the 
    /// document.</p>
    /// </param>
    private void SOAPCheckOutFile(string fileName, bool checkOutToLocal, string lastModified)
    {
      // create a request object
      XmlBuilder request = new XmlBuilder();
      // Mirrors SOAPCheckInFile with a CheckOutFile request. The boolean is sent as the literal
      // text "true" or "false", and failure throws 909.
      XmlBuilder tmp = new XmlBuilder();
      XmlBuilder AvResult = new XmlBuilder();
      
      // build the page url
      tmp.v(ajq.S());
      tmp.Cs(this.Get_fLibRelativeURL());
      tmp.B("/");
      tmp.Cs(fileName);

      // add parameters
      r();
      G("CheckOutFile", request);
      d("pageUrl", tmp.S());
      d("checkoutToLocal", checkOutToLocal ? "true" : "false");
      d("lastmodified", lastModified);

      // send the request
      base.l(ajh.S());
      Q(request.S());

      // look for the result status = true
      AvResult.v(base.S());
      AvResult.d();
      bool found = AvResult.CB("true");
      if(!found) 
      {
        throw new ServiceException(909, "Check out file failed.");
      }
    }
    
    /// <summary>
    /// If you check out a document and decide that you do not want to save
    /// your changes, you can use this method to discard the check out.
    /// </summary>
    /// <param name="fileName">Required. Type String.<p>
    /// The filename that server needed.
    /// </p></param>
    public void UncheckOutDocument(string fileName)
    {
      // Discards a check-out through the uncheckout RPC with rlsshortterm=false. An empty fileName
      // throws 908, and server errors surface through ParseRawHttpResponse.
      CheckConditions();
      
      XmlBuilder aqremoteName;
      bool hasName = fileName.Length != 0;
      if(!hasName)
      {
        throw new ServiceException(908, "The remote filename you provided is invalid.");
      }

      aqremoteName = new XmlBuilder();
      
      // Encode the file name.
      this.EncodeName(fileName, aqremoteName);

      // Send the uncheckout command
      this.iCommand.v("method=uncheckout+document%3a5%2e0%2e2%2e6738&rlsshortterm=false&document_name=");
      this.iCommand.Cs(this.Get_fLibRelativeURL());
      this.iCommand.B("/");
      this.iCommand.Cs(aqremoteName.S());
      this.SaveDocument(this.iCommand, this.iResponse);
      
      ParseRawHttpResponse(this.iResponse.S());
    }

    /// <summary>
    /// The method deletes the file you specify.
    /// </summary>
    /// <param name="fileName">Required. Type String.<p>
    /// The filename that server needed.
    /// </p></param>
    public override void DeleteDocument(string fileName)
    {
      // Removes one document through the remove documents RPC. The escaped path is wrapped in
      // url_list brackets, for example url_list=[Shared Documents/a\[1\].txt].
      CheckConditions();

      XmlBuilder azremoteName;
      bool hasName = fileName.Length != 0;
      if(!hasName)
      {
        throw new ServiceException(908, "The remote filename you provided is invalid.");
      }

      azremoteName = new XmlBuilder();

      // Encode the file name.          
      this.EncodeName(fileName, azremoteName);
                  
      // Send the command to delete file.
      this.iCommand.v("method=remove+documents%3a5%2e0%2e2%2e6738&url_list=[");
      this.iCommand.Cs(this.Get_fLibRelativeURL());
      this.iCommand.B("/");
      this.iCommand.Cs(azremoteName.S());
      this.iCommand.B("]");

      this.SaveDocument(this.iCommand, this.iResponse);
      
      ParseRawHttpResponse(this.iResponse.S());
    }

    /// <summary>
    /// Uploads the local document or the attached content to the document
    /// library. If a password or an encryption key and IV are set, the
    /// content is encrypted.
    /// </summary>
    /// <param name="remoteFileName">
    /// Required.<p>The fileName by which the file will be stored on the remote
    /// server.</p></param>
    public void UploadFile(string remoteFileName)
    {
      // Transfers one file with ah(1) to the computed library URL or the one-shot iVersionURL. It
      // needs a local path or an afx attachment plus a non-empty remote name, otherwise 908. With
      // encryption settings it routes through a temp file or wraps afx in a cipher stream.
      CheckConditions();

      bool hasEncryptInfo;
      XmlBuilder encryptInfo;
      CipherTransform cipher;
      AttachmentSource attachment;
      CryptoStreamWrapper cipherStream;

      // Content can come either from the local document path or from the afx attachment.
      bool hasContent = iDocumentPath.P() != 0 || afx != null;
      if(!hasContent)
      {
        throw new ServiceException(908, "The local filename you provided is invalid.");
      }

      bool hasRemoteName = remoteFileName.Length != 0;
      if(!hasRemoteName)
      {
        throw new ServiceException(908, "The remote filename you provided is invalid.");
      }

      // Same connection setup as SaveDocument but without the vermeer content type or the EM(0L)
      // call.
      base.o();
      this.aZ(1);
      base.o(base.l());
      n(base.P());
      z();
      Q();
      
      hasEncryptInfo = false;
      encryptInfo = new XmlBuilder();
      // Without afx, the transfer uses the temp path when encryption settings exist, else the
      // local document path. The temp path is reused after the transfer.
      if(afx == null)
      {
        if(iPassword.P() > 0 || (iEncryptionKey.P() > 0 && iEncryptionIV.P() > 0))
        {
          hasEncryptInfo = true;
          this.DecodeTempPath(encryptInfo);
          ((ClientBase)this).t(encryptInfo.S());
        }
        else
        {
          ((ClientBase)this).t(GetDocumentPath());
        }
      }
      else
      {
        // With afx and encryption settings, the attachment is wrapped in a CryptoStreamWrapper
        // around the cipher from CreateCipher. Key material comes from DeriveKeyAndIv.
        if(iPassword.P() > 0 || (iEncryptionKey.P() > 0 && iEncryptionIV.P() > 0))
        {
          cipher = this.CreateCipher();
          attachment = afx;
          cipherStream = new CryptoStreamWrapper(attachment, cipher);
          this.U(cipherStream);
        }
      }
      
      // The default URL is site base plus library-relative URL plus "/" plus the raw remote name,
      // with no bracket escaping.
      bool hasVersionURL = this.iVersionURL.P() != 0;
      if(!hasVersionURL)
      {
        this.iCommand.v(ajq.S());
        this.iCommand.Cs(this.Get_fLibRelativeURL());
        this.iCommand.B("/");
        this.iCommand.Cs(remoteFileName);
      }
      else
      {
        this.iCommand.Cl(this.iVersionURL);
      }

      a(iCommand.S());
      this.ah(1);
      
      // iVersionURL is cleared only after use, so it affects exactly one UploadFile call.
      bool hasCustomUrl = this.iVersionURL.P() > 0;
      if(hasCustomUrl)
      {
        this.iVersionURL.o();
      }
      
      // After the transfer, the temp file is run through TransformDocument with encrypt false,
      // writing into the local document path, and is then released through NotifyFileUrl.
      if(hasEncryptInfo)
      {
        this.TransformDocument(encryptInfo.S(), false);
        this.NotifyFileUrl(encryptInfo.S());
      }
    }

    /// <summary>
    /// Throws 908 for an empty local path unless afu is set, and 908 for an empty remote name. A
    /// null string for either argument fails on Length before these checks.
    /// </summary>
    private void ValidateFileNames(string localPathName, string remoteFileName)
    {
      bool zxValid = localPathName.Length != 0 || afu != null;
      if(!zxValid)
      {
        throw new ServiceException(908, "The local filename you provided is invalid.");
      }

      bool aaValidName = remoteFileName.Length != 0;
      if(!aaValidName)
      {
        throw new ServiceException(908, "The remote filename you provided is invalid.");
      }
    }

    /// <summary>
    /// Checks that a library name has been specified and resolves the
    /// library relative URL.
    /// </summary>
    private void CheckConditions()
    {
      // Every public operation calls this first. It throws 904 when no library name is set, then
      // resolves fLibRelativeURL once. With fResolveLibraryNames on, that resolution itself sends
      // a GetListCollection request.
      c();
      
      bool hasLibName = iLibraryName.P() != 0;
      if(!hasLibName)
      {
        throw new ServiceException(904, "No Library has been specified.");
      }

      // The cached value is reused, so turning fResolveLibraryNames on or off later has no effect
      // until SetLibraryName changes the name.
      bool hasValidName = fLibRelativeURL.P() != 0;
      if(!hasValidName)
      {
        ParseResultName(iLibraryName.S(), fLibRelativeURL);
        hasValidName = fLibRelativeURL.P() != 0;
        if(!hasValidName)
        {
          fLibRelativeURL.v(this.iLibraryName.S());
        }
      }
    }

    /// <summary>Sets the document library name.</summary>
    public void SetLibraryName(string libraryName)
    {
      // Only a different name (k result not zero) clears the cached relative URL. Setting the same
      // name again keeps the cached resolution.
      bool isSame = k(libraryName, this.iLibraryName.S()) == 0;
      if(!isSame)
      {
        this.fLibRelativeURL.o();
        this.iLibraryName.v(libraryName);
      }
    }

    /// <summary>
    /// Copies a document to a folder under a new name.
    /// </summary>
    public void MoveDocument(string from, string folder, string to)
    {
      // Passes true for isCopy, so the move command is sent with docopy=true.
      MoveOrCopyDocument(from, folder, to, true);
    }

    /// <summary>
    /// Retrieves the versions of a document. The versions can be read with
    /// <b>GetVersionList</b>.
    /// </summary>
    /// <param name="fileName">Required. Type String.<p>
    /// The filename of the document.</p></param>
    public void ListVersions(string fileName)
    {
      // Fills iResults with one DocumentVersion per result of a GetVersions SOAP call sent to the
      // ajn endpoint. It raises OnVersionInfo for each one. Previous results are cleared first, so
      // a call that finds nothing leaves the list empty.
      XmlBuilder request = new XmlBuilder();
      XmlBuilder docPath = new XmlBuilder();
      XmlBuilder resultPath = new XmlBuilder();
      CheckConditions();
      iResults.Clear();

      r();
      G("GetVersions", request);
      docPath.v(this.Get_fLibRelativeURL());
      int count, i;
      DocumentVersion version;
      // A slash is appended only when the Cp("/") check fails, so Shared Documents plus a.txt
      // becomes Shared Documents/a.txt.
      bool endsWithSlash = docPath.Cp("/");
      if(!endsWithSlash)
      {
        docPath.B("/");
      }
      docPath.Cs(fileName);
      d("fileName", docPath.S());

      base.l(ajn.S());
      request.B("/results");
      Q(request.S());

      // The loop runs E() minus 3 times; when that is zero or negative, no versions are read.
      count = E() - 3;
      for(i = 0; i < count; i++)
      {
        version = new DocumentVersion();
        resultPath.v(request.S());
        // Result paths are 1-based, so i = 0 selects request + /results/result[1].
        resultPath.B("/result[");
        resultPath.a(i + 1);
        resultPath.B("]");
        Q(resultPath.S());

        // Each result's version, url, createdBy, comments, created and size fields are copied into
        // the version, with size converted through d.
        version.o(this.kB("version"));
        version.h(this.kB("url"));
        version.x(this.kB("createdBy"));
        version.r(this.kB("comments"));
        version.y(this.kB("created"));
        version.v(((TextComparer)this).d(this.kB("size")));
        // The version is stored before the event fires, so a listener can already see it in
        // GetVersionList.
        iResults.Add(version);
        OnVersionInfo(version.c(), version.U(), version.o(), version.a(), version.r(), version.F());
      }
      n();
    }

    private void MoveOrCopyDocument(string from, string folder, string to, bool isCopy)
    {
      // Builds a move document RPC from library/from to folder/to, with docopy set from isCopy and
      // rename_option=findbacklinks. Empty from or to throws 908. Both names are bracket-escaped.
      CheckConditions();
      
      XmlBuilder Am = new XmlBuilder();
      XmlBuilder target = new XmlBuilder();
      XmlBuilder fromName = new XmlBuilder();
      XmlBuilder remoteName = new XmlBuilder();
      XmlBuilder Aa;

      bool hasFrom = ((TextComparer)this).h(from) != 0;
      if(!hasFrom)
      {
        throw new ServiceException(908, "The document name you provided is invalid.");
      }

      bool hasTo = ((TextComparer)this).h(to) != 0;
      if(!hasTo)
      {
        throw new ServiceException(908, "The new document name you provided is invalid.");
      }

      // Encode the file name.
      this.EncodeName(from, fromName);
      
      // Determine the reference URL in MS SharePoint server.
      Am.v(this.Get_fLibRelativeURL());
      // The old URL is always inside the library, for example Shared Documents/a.txt.
      Am.B("/");
      Am.Cs(fromName.S());

      // Determine the target URL in MS SharePoint server.
      bool hasFolderName = folder != null && folder.Length != 0;
      if(!hasFolderName)
      {
        target.v(this.Get_fLibRelativeURL());
      }
      else
      {
        if(!fResolveLibraryNames)
        {
          target.v(folder);
        }
        else
        {
          Aa = new XmlBuilder();
          this.ParseResultName(folder, Aa);
          target.v(Aa.S());
        }
      }
      
      // With no folder, from a.txt to b.txt gives oldUrl Shared Documents/a.txt and newUrl Shared
      // Documents/b.txt.
      EncodeName(to, remoteName);
      target.B("/");
      target.Cs(remoteName.S());

      // oldUrl and newUrl are appended with B, while other commands insert paths with Cs.
      this.iCommand.v("method=move+document%3a5%2e0%2e2%2e6738&service_name=&oldUrl=");
      this.iCommand.B(Am.S());
      this.iCommand.B("&newUrl=");
      this.iCommand.B(target.S());
      this.iCommand.B("&url_list=[]&rename_option=findbacklinks&docopy=");
      this.iCommand.B(isCopy ? "true" : "false");
      this.iCommand.B("\n");
      this.iRequest.v(iCommand.S());

      SaveDocument(this.iRequest, this.iResponse);

      ParseRawHttpResponse(this.iResponse.S());
    }
    
    private void ParseResultName(string folderPath, XmlBuilder libraryName)
    {
      // Turns folderPath into a relative library path in libraryName. With fResolveLibraryNames it
      // matches the path against the server's list collection; otherwise it copies the text while
      // dropping characters outside code 1–128.
      XmlBuilder request, AZ, URLPath, AEDefaultViewUrl, AERootAndLib, AEFolder;
      int slashPos, p, l;
      XmlBuilder encFolderName;
      char localChar;
      if(fResolveLibraryNames)
      {
        request = new XmlBuilder();
        AZ = new XmlBuilder();
        URLPath = new XmlBuilder();
        AEDefaultViewUrl = new XmlBuilder();
        AERootAndLib = new XmlBuilder();
        AEFolder = new XmlBuilder();
        AERootAndLib.v(folderPath);

        // When folderPath contains a slash, AERootAndLib is cut at that position for matching, and
        // AEFolder keeps the text from that position so the sub-folder part can be re-appended
        // after resolution.
        slashPos = AERootAndLib.CT("/");
        if(slashPos != -1)
        {
          AEFolder.v(folderPath);
          AERootAndLib.v(0, slashPos);
          AEFolder.CC(slashPos);
        }

        // Get Document library names
        r();
        // One GetListCollection SOAP call is sent to the ajh endpoint per resolution; cached
        // results in CheckConditions avoid repeating it.
        G("GetListCollection", request);
        base.l(ajh.S());
        AZ.v(request.S());
        AZ.B("/Lists");
        Q(AZ.S());

        // Lists are addressed with 1-based indices, Lists/[1] through Lists/[E()].
        p = E();
        for(l = 0;l < p;l++)
        {
          AZ.v(request.S());
          AZ.B("/Lists/[");
          AZ.a(l + 1);
          AZ.B("]");
          Q(AZ.S());
          
          AEDefaultViewUrl.v(this.kB("DefaultViewUrl"));
          URLPath.v(this.kB("Title"));

          // Take the library folder from the default view url.
          if(AEDefaultViewUrl.CT("/Forms/") > 0)
          {
            // Lists whose default view URL has no /Forms/ after its first character are cleared in
            // the else branch, and the P() > 0 test below then keeps them from ever matching.
            AEDefaultViewUrl.v(0, AEDefaultViewUrl.Cg("/Forms/"));
            AEDefaultViewUrl.CC(AEDefaultViewUrl.Cg("/") + 1);
          }
          else
          {
            AEDefaultViewUrl.o();
          }

          // A list matches when its Title or its default-view folder satisfies the CB test against
          // the library part. The first match wins, and when nothing matches, libraryName is left
          // as it was.
          bool found = AEDefaultViewUrl.P() > 0
                       && (URLPath.CB(AERootAndLib.S()) || AEDefaultViewUrl.CB(AERootAndLib.S()));
          if(found)
          {
            libraryName.v(AEDefaultViewUrl.S());
            // Finish finding document library name                              
            break;
          }
        }
        // The sub-folder part is re-appended only when a library was found, so an unmatched path
        // yields no partial result.
        if(AEFolder.P() > 0 && libraryName.P() > 0)
        {
          libraryName.B(AEFolder.S());
        }
      }
      else
      {
        // Without server resolution every character with code 1–128 is kept and the rest dropped.
        // For example "Docs é" becomes "Docs " because é is code 233.
        encFolderName = new XmlBuilder();
        libraryName.o();
        encFolderName.v(folderPath);
        for(l = 0;l < encFolderName.P();l++)
        {
          localChar = encFolderName.Ca(l);
          bool aaValidCode = localChar > '\0' && localChar <= 128;
          if(aaValidCode)
          {
            libraryName.y(localChar);
          }
        }
      }
    }

    /// <summary>
    /// Overload with no attachment, so encryption reads from the local document path.
    /// </summary>
    private void TransformDocument(string tempPath, bool encrypt)
    {
      TransformDocument(tempPath, encrypt, (AttachmentSource)null);
    }

    private void TransformDocument(string tempPath, bool encrypt, AttachmentSource attachment)
    {
      // Runs one file transform through a RequestBuilder. When encrypting, the source is the
      // attachment if given, else the local document, and the target is tempPath. When decrypting,
      // tempPath is the source and the local document path the target.
      RequestBuilder builder = new RequestBuilder(null, act);
      XmlBuilder ivValue, keyValue;
      if(encrypt)
      {
        if(attachment != null)
        {
          builder.ds(attachment);
          builder.K(tempPath);
        }
        else
        {
          builder.h(GetDocumentPath());
          builder.K(tempPath);
        }
      }
      else
      {
        builder.z(true);
        builder.h(tempPath);
        builder.K(GetDocumentPath());
      }
      // The algorithm number is handed over before the key material, as both come from this
      // client's settings.
      builder.I(GetEncryptionType());

      // A non-empty password takes precedence here; key and IV are decoded and used only when no
      // password is set.
      bool hasPassword = iPassword.P() > 0;
      if(hasPassword)
      {
        builder.dd(this.GetPassword());
      }
      else
      {
        ivValue = new XmlBuilder();
        keyValue = new XmlBuilder();
        this.DecodeValue(iEncryptionIV.m(), ivValue);
        this.DecodeValue(iEncryptionKey.m(), keyValue);
        builder.d(ivValue.m());
        builder.l(keyValue.m());
      }

      // h runs the transform for encryption and B for the reverse direction; z is set back to
      // false afterwards in both cases.
      if(encrypt)
      {
        builder.h();
      }
      else
      {
        builder.B();
      }
      builder.z(false);
    }

    /// <summary>
    /// Releases the file at the given path.
    /// </summary>
    public void NotifyFileUrl(string fileUrl)
    {
      // Null or empty paths are ignored. Any exception from the UrlHelper call is swallowed, so
      // releasing a temp copy never fails an operation that has already sent its data.
      bool hasUrl = fileUrl != null && fileUrl.Length != 0;
      if(hasUrl)
      {
        try
        {
          new UrlHelper(fileUrl).S();
        }
        catch(Exception)
        {
        }
      }
    }

    /// <summary>
    /// Decodes stored key or IV bytes with an HttpTransport configured by a(false) and w(8), and
    /// appends the output to decoded. A ServiceException during S() first appends TextComparer.w,
    /// then the decoder output is still appended. The returned value is 0 in every path.
    /// </summary>
    private int DecodeValue(byte[] value, XmlBuilder decoded)
    {
      int retVal = 0;
      HttpTransport decoder = new HttpTransport(null, new object());
      decoder.a(false);
      decoder.y(value);
      decoder.w(8);
      try
      {
        decoder.S();
      }
      catch(ServiceException)
      {
        decoded.w(TextComparer.w);
      }
      decoded.w(decoder.o());
      return retVal;
    }

    /// <summary>
    /// Handles the named parameters this client owns and hands every other name to the base class.
    /// For most names, S() true makes the call a getter; otherwise the value is stored and "" is
    /// returned. Read-only names ignore sets.
    /// </summary>
    protected internal override string ResolveParameter(QueryParameters parameter)
    {
      int index;
      if(parameter.P("RowLimit"))
      {
        // The getter-or-setter split repeats in every branch: S() true returns the stored value,
        // else the value from j() or c() is stored.
        if(parameter.S())
        {
          return iRowLimit.S();
        }
        iRowLimit.v(parameter.j());
      }
      else if(parameter.P("RawEntry"))
      {
        if(parameter.S())
        {
          return fRawEntry.S();
        }
        fRawEntry.v(parameter.j());
      }
      else if(parameter.P("Subfolder"))
      {
        if(parameter.S())
        {
          return fSubfolder.S();
        }
        fSubfolder.v(parameter.j());
      }
      else if(parameter.P("DocMetaInfo"))
      {
        if(parameter.S())
        {
          return fDocMetaInfo.S();
        }
        fDocMetaInfo.v(parameter.j());
      }
      else if(parameter.P("DocComment"))
      {
        if(parameter.S())
        {
          return fDocComment.S();
        }
        fDocComment.v(parameter.j());
      }
      else if(parameter.P("PagingId"))
      {
        if(parameter.S())
        {
          return iPagingId.S();
        }
        iPagingId.v(parameter.j());
      }
      else if(parameter.P("Scope"))
      {
        if(parameter.S())
        {
          return fScope.S();
        }
        fScope.v(parameter.j());
      }
      else if(parameter.P("VersionURL"))
      {
        if(parameter.S())
        {
          return iVersionURL.S();
        }
        iVersionURL.v(parameter.c());
      }
      else if(parameter.P("ResolveLibraryNames"))
      {
        if(parameter.S())
        {
          // Booleans come back through ToString, so the text is "True" or "False".
          return fResolveLibraryNames.ToString();
        }
        fResolveLibraryNames = parameter.a();
      }
      else if(parameter.P("LibraryName"))
      {
        if(parameter.S())
        {
          // Reading LibraryName validates the library (904 when none) and returns the resolved
          // relative URL rather than the raw name.
          CheckConditions();
          return fLibRelativeURL.S();
        }
        // Setting LibraryName writes the relative URL cache directly, bypassing resolution until
        // SetLibraryName changes the name.
        fLibRelativeURL.v(parameter.c());
      }
      else if(parameter.P("ViewId"))
      {
        if(parameter.S())
        {
          return fViewId.S();
        }
        fViewId.v(parameter.j());
      }
      else if(parameter.P("UseSOAP"))
      {
        if(parameter.S())
        {
          return fUseSOAP.ToString();
        }
        fUseSOAP = parameter.a();
      }
      else if(parameter.P("CheckInType"))
      {
        if(parameter.S())
        {
          return fCheckinType.ToString();
        }
        // The value from x() is stored as is, so -1 restores "omit CheckinType" for SOAP
        // check-ins.
        fCheckinType = parameter.x();
      }
      else if(parameter.P("CheckOutToLocal"))
      {
        if(parameter.S())
        {
          return fCheckOutToLocal.ToString();
        }
        fCheckOutToLocal = parameter.a();
      }
      else if(parameter.P("LastModified"))
      {
        if(parameter.S())
        {
          return fLastModified.S() ?? "";
        }
        fLastModified.v(parameter.c());
      }
      else if(parameter.P("StoreDocumentList"))
      {
        if(parameter.S())
        {
          return fStoreDocumentList.ToString();
        }
        fStoreDocumentList = parameter.a();
      }
      else if(parameter.P("DocumentCount"))
      {
        // DocumentCount and the indexed Document* names below are read-only; a set falls through
        // to the final return "".
        if(parameter.S())
        {
          return iDocumetURLList.m().ToString();
        }
      }
      else if(parameter.P("DocumentFileName"))
      {
        if(parameter.S())
        {
          // Indices are bounds-checked against each list's m(); for example index 3 on a two-entry
          // list returns "" instead of throwing.
          index = parameter.l();
          if(index >= 0 && index < iDocumetURLList.m())
          {
            return iDocumetURLList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("DocumentFileReference"))
      {
        if(parameter.S())
        {
          index = parameter.l();
          if(index >= 0 && index < iDocReferenceList.m())
          {
            return iDocReferenceList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("DocumentCreated"))
      {
        if(parameter.S())
        {
          index = parameter.l();
          if(index >= 0 && index < iDocCreatedList.m())
          {
            return iDocCreatedList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("DocumentModified"))
      {
        if(parameter.S())
        {
          index = parameter.l();
          if(index >= 0 && index < iDocModifiedList.m())
          {
            return iDocModifiedList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("DocumentAuthor"))
      {
        if(parameter.S())
        {
          index = parameter.l();
          if(index >= 0 && index < iDocAuthorList.m())
          {
            return iDocAuthorList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("DocumentCheckedOutBy"))
      {
        if(parameter.S())
        {
          index = parameter.l();
          if(index >= 0 && index < iDocCheckedOutByList.m())
          {
            return iDocCheckedOutByList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("DocumentSourceControlVersion"))
      {
        if(parameter.S())
        {
          index = parameter.l();
          if(index >= 0 && index < iDocSCVerList.m())
          {
            return iDocSCVerList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("DocumentIsFolder"))
      {
        if(parameter.S())
        {
          index = parameter.l();
          if(index >= 0 && index < iDocIsFolderList.m())
          {
            return iDocIsFolderList.iX(index);
          }
          return "";
        }
      }
      else if(parameter.P("IncludeOrderById"))
      {
        if(parameter.S())
        {
          return fIncludeOrderById.ToString();
        }
        fIncludeOrderById = parameter.a();
      }
      else if(parameter.P("Query"))
      {
        if(parameter.S())
        {
          return fQuery.S();
        }
        fQuery.v(parameter.c());
      }
      else if(parameter.P("EncryptionKey"))
      {
        if(parameter.S())
        {
          return this.GetEncryptionKey();
        }
        SetEncryptionKey(parameter.c());
      }
      else if(parameter.P("EncryptionIV"))
      {
        if(parameter.S())
        {
          return this.GetEncryptionIv();
        }
        this.SetEncryptionIv(parameter.c());
      }
      else if(parameter.P("TempPath"))
      {
        if(parameter.S())
        {
          return GetTempPath();
        }
        SetTempPath(parameter.c());
      }
      else if(parameter.P("RPCStatusCode"))
      {
        // Returns the status parsed from the last RPC reply, 0 when none was found or after
        // ResetState.
        if(parameter.S())
        {
          return iRPCStatusCode.ToString();
        }
      }
      else
      {
        // Unrecognized names go to the base class, and its answer is returned unchanged.
        return base.ResolveParameter(parameter);
      }
      // Reached after any set, or after a get on a read-only name that has no getter branch.
      return "";
    }

    /// <summary>
    /// Each event override calls the base handler first and then forwards to iClient when the owner
    /// implements IClientListener.
    /// </summary>
    public override void OnProgress(int code, string message)
    {
      base.OnProgress(code, message);
      if(iClient != null)
      {
        iClient.g(code, message);
      }
    }

    public override void OnMessage(int code, string message)
    {
      base.OnMessage(code, message);
      if(iClient != null)
      {
        iClient.D(code, message);
      }
    }

    public override void OnCount(int count)
    {
      base.OnCount(count);
      if(iClient != null)
      {
        iClient.OR(count);
      }
    }

    public override void OnItem(int index, string item)
    {
      base.OnItem(index, item);
      if(iClient != null)
      {
        iClient.H(index, item);
      }
    }

    public override void OnIndex(int index)
    {
      base.OnIndex(index);
      if(iClient != null)
      {
        iClient.Ou(index);
      }
    }

    public override void OnDataChunk(int index, long offset, byte[] data)
    {
      // Chunk events are turned into OnDataChunkRead with a length computed from the indexed U
      // entry at this offset, so listeners receive chunks only through the read callback.
      OnDataChunkRead(index, offset, ((ClientBase)this).U[index].B(offset), data);
    }

    public override void OnDataChunkRead(int index, long offset, int length, byte[] data)
    {
      base.OnDataChunkRead(index, offset, length, data);
      if(iClient != null)
      {
        iClient.i(index, offset, length, data);
      }
    }

    public override void OnFileName(string fileName)
    {
      base.OnFileName(fileName);
      if(iClient != null)
      {
        iClient.Oq(fileName);
      }
    }

    public override void OnMetadata(byte[] data, string name, string type, string value, bool[] flags)
    {
      base.OnMetadata(data, name, type, value, flags);
      if(iClient != null)
      {
        iClient.s(data, name, type, value, flags);
      }
    }

    /// <summary>
    /// Has no base call; only the listener is told. ListVersions raises it after each version is
    /// stored.
    /// </summary>
    public void OnVersionInfo(string id, string url, string version, long size, string comments, string created)
    {
      if(iClient != null)
      {
        iClient.L(id, url, version, size, comments, created);
      }
    }

    /// <summary>
    /// Gets a temporary file path in the temp folder.
    /// </summary>
    public void DecodeTempPath(XmlBuilder tempPath)
    {
      // Builds a temp file path from iTempFolder and writes it into tempPath. SaveDocument and
      // UploadFile use it for encrypted copies before transforming.
      UrlHelper helper = UrlHelper.a(this.iTempFolder.S());
      string path = helper.E();
      helper.S();
      tempPath.v(path);
    }

    /// <summary>
    /// Fills key and iv for CreateCipher. Stored key and IV take precedence when both are set;
    /// otherwise the bytes are derived from the password, with buffer sizes chosen by
    /// iEncryptionAlgorithm.
    /// </summary>
    private void DeriveKeyAndIv(XmlBuilder key, XmlBuilder iv)
    {
      KeyDerivation derivation = new KeyDerivation();
      byte[] keyBytes = null;
      byte[] ivBytes = null;
      bool hasKeyAndIv = iEncryptionKey.P() > 0 && iEncryptionIV.P() > 0;
      if(hasKeyAndIv)
      {
        this.DecodeValue(iEncryptionKey.m(), key);
        this.DecodeValue(iEncryptionIV.m(), iv);
      }
      else
      {
        derivation.W(iPassword.S());
        // Sizes per algorithm: 0 and 9 use a 32-byte key with a 16-byte IV; 6 uses 128 bytes and
        // an empty IV; 8 uses 24 and 8; 1 uses 56 and 8; 3 uses 8 and 8; the rest use 16 and 8.
        // Values outside 0–9 leave both null.
        switch(iEncryptionAlgorithm)
        {
          case 0:
            keyBytes = new byte[32];
            ivBytes = new byte[16];
            break;
          case 1:
            keyBytes = new byte[56];
            ivBytes = new byte[8];
            break;
          case 2:
            keyBytes = new byte[16];
            ivBytes = new byte[8];
            break;
          case 3:
            keyBytes = new byte[8];
            ivBytes = new byte[8];
            break;
          case 4:
            keyBytes = new byte[16];
            ivBytes = new byte[8];
            break;
          case 5:
            keyBytes = new byte[16];
            ivBytes = new byte[8];
            break;
          case 6:
            keyBytes = new byte[128];
            ivBytes = new byte[0];
            break;
          case 7:
            keyBytes = new byte[16];
            ivBytes = new byte[8];
            break;
          case 8:
            keyBytes = new byte[24];
            ivBytes = new byte[8];
            break;
          case 9:
            keyBytes = new byte[32];
            ivBytes = new byte[16];
            break;
        }
        try
        {
          // The buffers are filled in place and then appended to key and iv; any exception during
          // derivation or appending is rethrown as ServiceException 2801.
          derivation.x(10, keyBytes, ivBytes, false);
          key.w(keyBytes);
          iv.w(ivBytes);
        }
        catch(Exception)
        {
          throw new ServiceException(2801, "Error when get key and iv.");
        }
      }
    }

    /// <summary>
    /// Derives key and IV first, then picks the cipher class for iEncryptionAlgorithm. Every choice
    /// uses CBC mode with PKCS7 padding from System.Security.Cryptography.
    /// </summary>
    private CipherTransform CreateCipher()
    {
      XmlBuilder key = new XmlBuilder();
      XmlBuilder iv = new XmlBuilder();
      this.DeriveKeyAndIv(key, iv);
      switch(iEncryptionAlgorithm)
      {
        case 0:
          return new RijndaelCipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 1:
          return new DesCipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 2:
          return new TwofishCipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 3:
          return new SkipjackCipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 4:
          return new TripleDesCipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 5:
          return new Rijndael128Cipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 6:
          return new BlowfishCipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 7:
          // RC2 is the only cipher given an extra constructor argument, 64.
          return new RC2Cipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7, 64);
        case 8:
          return new Rijndael192Cipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        case 9:
          return new Rijndael256Cipher(key.m(), iv.m(), CipherMode.CBC, PaddingMode.PKCS7);
        default:
          // Numbers outside 0–9 throw 2801, but only after DeriveKeyAndIv has already run with
          // them.
          throw new ServiceException(2801, "Error when get decryptor.");
      }
    }
  }
}
