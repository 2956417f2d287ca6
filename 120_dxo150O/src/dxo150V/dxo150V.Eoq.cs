/*
 * Implements Xero API operations as connector commands: reading a resource, listing, downloading
 * and uploading attachments, and producing an OAuth authorization URL. Each operation class has
 * Fc, which returns an rsb:info XML description of its inputs and outputs, and so, which takes
 * named values from the EPu, validates them, builds a URL under ApiBaseUrl, obtains a header from
 * the shared GetAuthorizationHeader and hands both to an EjR. EPS failures from the request go to
 * ThrowApiError, which parses the response body for an /ApiException element and raises a new EPS.
 * Responses are parsed by an Ejj that has the operation object registered as its Sk.
 */
using System;
using System.Data;
using System.Security;
using System.Web.Security;
using System.Xml.XPath;

using dxo150V;

namespace dxo150V {
  /// <summary>
  /// Shared base for the request-making operations. It holds the OAuth state and the EPu of the
  /// call in progress, and collects the /ApiException row during error parsing.
  /// </summary>
  internal class XeroOpsBase : dxo150V.Eom, dxo150V.Sk {
    /// <summary>
    /// XML fragment declaring the xero namespace prefix; Fc methods insert it verbatim into their
    /// rsb:info output.
    /// </summary>
    protected internal static string NamespaceInfo = "<ns prefix='xero' name='http://www.opsnamespace.example/ns?XeroOps/v1/' />";


    protected internal static string ApiBaseUrl = "https://api.xero.com/api.xro/2.0/";
    /// <summary>
    /// Input descriptions for firewall, proxy, logging and client certificate settings, shared by
    /// the Fc methods. The certificate entries are the ones GetAuthorizationHeader reads on the
    /// PRIVATE path.
    /// </summary>
    protected internal static string ConnectionInputsInfo = "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/><input name='CertificateStore'         desc='The name of the certificate store for the client certificate. CertificateStoreType specifies the type of the certificate store specified by CertificateStore. If the store is password protected, specify the password in CertificateStorePassword.' /><input name='CertificateStoreType'     desc='The store type of the certificate store specified by the CertificateStore input.' /><input name='CertificateStorePassword' desc='The password of the certificate store specified by the CertificateStore input.' /><input name='CertificateSubject'       desc='The subject of the certificate store specified by the CertificateStore input. Using an asterix will find the first certificate in the store. />";
    /// <summary>
    /// Input descriptions for the four OAuth values that GetAuthorizationHeader checks before
    /// signing.
    /// </summary>
    protected internal static string OAuthInputsInfo = "<input name='OAuthAccessToken'       desc='The access token returned after performing OAuth authentication.' /><input name='OAuthAccessTokenSecret' desc='The access token secret returned after performing OAuth authentication.' /><input name='OAuthClientId'          desc='The application Client Id provided by Xero.' /><input name='OAuthClientSecret'      desc='The application Client Secret provided by Xero.' />";
    /// <summary>
    /// Set only by XeroOpsReceiveData.so, from the Resource input, before the URL is built.
    /// </summary>
    protected internal string resource;
    /// <summary>
    /// Replaced with a new EjA on every GetAuthorizationHeader call, so it holds the credentials of
    /// the most recent signing only.
    /// </summary>
    protected internal dxo150V.EjA oauth ;
    /// <summary>
    /// Must be assigned before GetAuthorizationHeader runs, because that method reads every
    /// credential from it. Each so method that signs requests assigns it as its first statement.
    /// </summary>
    protected internal dxo150V.EPu currentInput ;
    /// <summary>
    /// Filled by si while ThrowApiError parses an error body; ThrowApiError then reads its
    /// attributes to build the exception message.
    /// </summary>
    protected internal dxo150V.EBS errorItem ;
    
    /// <summary>
    /// Builds the authorization header for one request. It takes the OAuth and certificate values
    /// from currentInput, throws EPS for each missing credential, and then takes one of two paths.
    /// For a PRIVATE application it signs with RSA-SHA1 using a client certificate. Otherwise EjP.V
    /// produces the header from the populated EjA. url and method must be the exact final values
    /// sent, because both are passed into the signing step.
    /// </summary>
    public string GetAuthorizationHeader(string url, string method) {
      
      string clientId =  dxo150V.EXS.jj(currentInput.rL("OAuthClientId")
        , ""
      );
      string clientSecret =  dxo150V.EXS.jj(currentInput.rL("OAuthClientSecret")
        , ""
      );
      string accessToken =  dxo150V.EXS.jj(currentInput.rL("OAuthAccessToken")
        , ""
      );
      string accessTokenSecret =  dxo150V.EXS.jj(currentInput.rL("OAuthAccessTokenSecret")
        , ""
      );
      // Passes PUBLIC as the second argument to jj, matching the default advertised for
      // XeroAppAuthentication.
      string appAuthentication =  dxo150V.EXS.jj(currentInput.rL("XeroAppAuthentication")
        , "PUBLIC"
      );
      dxo150V.EjE signer = null ;
      dxo150V.CH certificateSigner = null ;
      string header = null ;
      
      // The guards run in a fixed order: client id, client secret, access token, then token
      // secret. So with several values missing, the error names the first one in that order.
      bool ok = !
      dxo150V.EXS.Ul(clientId);
      
      if (!ok) {
  
        // Need OAuthClientId to sign requests
        
        
         throw new dxo150V.EPS("XeroOpsGetData"
          , "OAuthClientId must be set.");
  
      }
      

      ok = !
      dxo150V.EXS.Ul(clientSecret);
      
      if (!ok) {
  
        // Need OAuthClientSecret to sign requests
        
        
         throw new dxo150V.EPS("XeroOpsGetData"
          , "OAuthClientSecret must be set.");
  
      }
      

      ok = !
      dxo150V.EXS.Ul(accessToken);
      
      if (!ok) {
  
        // Need OAuthAccessToken to sign requests
        
        
         throw new dxo150V.EPS("XeroOpsGetData"
          , "OAuthAccessToken must be set.");
  
      }
      

      // The token secret is only required when Emi.X(appAuthentication, "PRIVATE") is false. A
      // PRIVATE application may leave it empty and still pass this guard.
      ok = !
      dxo150V.EXS.Ul(accessTokenSecret) || 
      dxo150V.Emi.X(appAuthentication, "PRIVATE");
      
      if (!ok) {
  
        // Need OAuthAccessTokenSecret to sign requests
        
        
         throw new dxo150V.EPS("XeroOpsGetData"
          , "OAuthAccessTokenSecret must be set.");
  
      }
      

      
      // All four values are copied into a fresh EjA before the branch, so both signing paths start
      // from the same credentials.
      this.oauth = new dxo150V.EjA();
      this.oauth.C(clientId);
      this.oauth.H(clientSecret);
      this.oauth.a(accessToken);
      this.oauth.w(accessTokenSecret);
      

      // ok is false exactly when Emi.X matched PRIVATE, so the if block below is the
      // certificate-signing path and the else block handles every other application type.
      ok = !
      dxo150V.Emi.X(appAuthentication, "PRIVATE");
      
      if (!ok) {
  
        // RSA-SHA1 only for Private Application Apps
        
        
        this.oauth.u( "RSA-SHA1");
        // The signer is built from currentInput and then given the six values read back from
        // this.oauth. These copies must happen before the Q calls below, because those calls read
        // the values back from signer itself.
        signer = new dxo150V.EjE(currentInput);
        signer.u(
         this.oauth.O());
        signer.E(
         this.oauth.V());
        signer.V(
         this.oauth.j());
        signer.K(
         this.oauth.f());
        signer.Q(
         this.oauth.T());
        signer.p(
         this.oauth.Y());
        // Six oauth_* name and value pairs are registered in this order. The timestamp is turned
        // into a string with string.Concat, and every other value is passed as returned by signer.
        signer.Q(
           "oauth_consumer_key"
          ,
           signer.u());
        signer.Q(
           "oauth_nonce"
          ,
           signer.Y());
        signer.Q(
           "oauth_signature_method"
          ,
           signer.f());
        signer.Q(
           "oauth_timestamp"
          ,
          string.Concat(
           signer.K()));
        signer.Q(
           "oauth_token"
          ,
           signer.I());
        signer.Q(
           "oauth_version"
          ,
           signer.p());
        // hash the now populated signed credentials object using the SHA1 method combined with the private certificate as the key
        certificateSigner = new dxo150V.CH();
        // The certificate signer is given the string signer.u builds from method and url, then the
        // store, store type, password and subject from currentInput. Its result from N is passed
        // back into signer.I before the final header is produced.
        certificateSigner.w(
         signer.u(method, url));
        certificateSigner.V(0);
        certificateSigner.H();
        certificateSigner.G(
         dxo150V.EXS.jj(currentInput.rL("CertificateStore")
          , ""
        ));
        certificateSigner.O(
         dxo150V.EXS.jj(currentInput.rL("CertificateStoreType")
          , ""
        ));
        certificateSigner.u(
         dxo150V.EXS.jj(currentInput.rL("CertificateStorePassword")
          , ""
        ));
        // CertificateSubject falls back to "*" as the second argument to jj, while the other
        // certificate inputs fall back to an empty string.
        certificateSigner.l(
         dxo150V.EXS.jj(currentInput.rL("CertificateSubject")
          , "*"
        ));
        certificateSigner.p();
        // This must follow certificateSigner.p(), since the value taken from N is placed into
        // signer before signer.p builds the header.
        signer.I(
         certificateSigner.N());
        header = signer.p(method, url);
      } else {
        // Non-PRIVATE path: the header comes straight from EjP.V with the EjA filled above, method
        // and url. No certificate inputs are read.
        header = 
         dxo150V.EjP.V(this.oauth, method, url);
      }
      

      return header;
    }
    
    /// <summary>
    /// Every path ends in a throw, so a caller's catch block never falls through after calling
    /// this. The response body is parsed with this object as the Sk callback, repeating on
    /// /ApiException. The message is then built from errorItem if a row was captured, or from
    /// message and the response otherwise.
    /// </summary>
    public void ThrowApiError(dxo150V.EPu input, string message, string response) {
      
      // The parser uses the same EPu as the failed operation and is registered with this instance,
      // so the row it captures lands in errorItem through si.
      dxo150V.Ejj parser = new dxo150V.Ejj(input);
      parser.Y((
       dxo150V.Sk)this);
      parser.u(  (
       dxo150V.EmF) null, "/ApiException", true);
      parser.R(
         response
        );
      parser.u();
      

      // With no captured row, the exception carries the caller's message, a colon and the response
      // passed through EXS.UP. For example, message "timeout" gives "timeout:" followed by that
      // result.
      bool ok = !(  errorItem == null);
      
      if (!ok) {
  
         throw new dxo150V.EPS("XeroReceiveData", 
          message
         + ":" + 
         dxo150V.EXS.UP(response)
        );
  
      }
      

      // When the validation-error attribute has content, the message joins ErrorNumber, Message
      // and that validation text with ": " separators.
      ok =   
      dxo150V.EXS.Ul(
            errorItem.GetAttr("Elements_DataContractBase_ValidationErrors_ValidationError_Message")
          );
      
      if (!ok) {
  
        // Some extra information from the Xero API
        
        
         throw new dxo150V.EPS("XeroReceiveData", 
          errorItem.GetAttr("ErrorNumber")
         + ": " + 
          errorItem.GetAttr("Message")
         + ": " + 
          errorItem.GetAttr("Elements_DataContractBase_ValidationErrors_ValidationError_Message")
        );
  
      }
      

      ok =   
      dxo150V.EXS.Ul(
            errorItem.GetAttr("Elements_DataContractBase_ValidationErrors_ValidationError_Message")
          );
      
      if (!ok) {
  
        // Some extra information from the Xero API
        
        
         throw new dxo150V.EPS("XeroReceiveData", 
          errorItem.GetAttr("ErrorNumber")
         + ": " + 
          errorItem.GetAttr("Elements_DataContractBase_ValidationErrors_ValidationError_Message")
        );
  
      }
      

      
       // Fallback when a row was captured but carries no validation text. It uses the caller's
       // message and the processed response, separated by ": ".
       throw new dxo150V.EPS("XeroReceiveData", 
        message
       + ": " + 
       dxo150V.EXS.UP(response)
      );
      
    }
    
    /// <summary>
    /// Callback target for the error parser: it keeps the row from input.rF() in errorItem for
    /// ThrowApiError and pushes nothing.
    /// </summary>
    public void si(dxo150V.EPu input) {
      
      
      errorItem = input.rF();
      
    }
    
    public XeroOpsBase() {
    }
  }

  /// <summary>
  /// Downloads one attachment. Depending on DownloadPath, it either returns the bytes as a FileData
  /// output or passes them to EXS.V with the path.
  /// </summary>
  internal class XeroOpsGetAttachment : dxo150V.XeroOpsBase, 
   dxo150V.uA {
    
    /// <summary>
    /// Assembles the rsb:info description by passing fragments to info.nv in order. The opening tag
    /// comes first and the closing tag last, so new inputs or outputs go between them.
    /// </summary>
    public string Fc() {
      
      
      dxo150V.Emo info = new dxo150V.Emo();
      
      info.nv(
       "<rsb:info"
       +" desc='Obtains an attachment from a specified document in Xero.'>");
      info.nv(
dxo150V.XeroOpsBase.OAuthInputsInfo);
      info.nv(
       "<input"
       +" name='Table'"
       +" desc='The table containing the document with the attachment.'"
       +" required='true'"
       +" values='Invoices,Receipts,CreditNotes,BankTransactions,BankTransfers,Contacts,Accounts,ManualJournals'/>");
      info.nv(
       "<input"
       +" name='ObjectId'"
       +" desc='The unique ID of the item to obtain an attachment from.'"
       +" required='true'/>");
      info.nv(
       "<input"
       +" name='Filename'"
       +" desc='The name of the attachment to retrieve.'"
       +" required='true'/>");
      info.nv(
       "<input"
       +" name='DownloadPath'"
       +" desc='The location to save the attachment.'/>");
      info.nv(
dxo150V.XeroOpsBase.ConnectionInputsInfo);
      info.nv(
       "<output"
       +" name='Success'"
       +" desc='A boolean indicating if the operation was successful.'/>");
      info.nv(
       "<output"
       +" name='FileData'"
       +" desc='Base 64 encoded file data for the attachment received.'/>");
      info.nv(
       "</rsb:info>");
      string result = info.ToString();
      
      return result;
    }
    
    /// <summary>
    /// Flow: take Table, ObjectId, Filename and DownloadPath; require the first three; build the
    /// URL and header; make the request; deliver the data; push Success. currentInput is set first
    /// because GetAuthorizationHeader depends on it.
    /// </summary>
    public void so(dxo150V.EPu input) {
      
      this.currentInput = input;
      string table = "";
      string objectId = "";
      string fileName = "";
      string downloadPath = "";
      bool returnData = false;
      
      
      table =  dxo150V.EXS.jj(input.rL("Table")
        , ""
      );
      objectId =  dxo150V.EXS.jj(input.rL("ObjectId")
        , ""
      );
      fileName =  dxo150V.EXS.jj(input.rL("Filename")
        , ""
      );
      downloadPath =  dxo150V.EXS.jj(input.rL("DownloadPath")
        , ""
      );
      

      // Declare these here so we can access in the finally block
      
      
      string url ;
      dxo150V.EjR request = null ;
      
      bool ok = !
      dxo150V.EXS.Ul(table);
      
      if (!ok) {
  
        // Need table to construct URL
        
        
         throw new dxo150V.EPS("XeroOpsGetAttachment", "Table must be set.");
  
      }
      

      ok = !
      dxo150V.EXS.Ul(objectId);
      
      if (!ok) {
  
        // Need objectId to construct URL
        
        
         throw new dxo150V.EPS("XeroOpsGetAttachment", "ObjectId must be set.");
  
      }
      

      ok = !
      dxo150V.EXS.Ul(fileName);
      
      if (!ok) {
  
        // Need Filename to construct URL
        
        
         throw new dxo150V.EPS("XeroOpsGetAttachment", "FileName must be specified.");
  
      }
      

      // DownloadPath is optional. When EXS.Ul reports it, returnData becomes true and the content
      // is returned inline instead of being handed to EXS.V.
      ok = !
      dxo150V.EXS.Ul(downloadPath);
      
      if (!ok) {
  
        returnData = true;
  
      }
      

      url = string.Concat(
       dxo150V.XeroOpsBase.ApiBaseUrl, 
       table, 
       "/", 
       objectId, 
       "/Attachments/", 
       dxo150V.EjP.kt(fileName));
      
      request = new dxo150V.EjR(
       input.re());
      request.a(
         url
        );
      // The header is computed from the finished url, so any change to url after this line would
      // not be reflected in it.
      request.O(
       this.GetAuthorizationHeader(url, "GET"));
      
      // Only EPS exceptions are redirected to ThrowApiError. Because that method always throws,
      // code after the try block runs only when the request succeeded.
      try {
        // Hurl off
        
        
        request.u();
        
        ok = !returnData;
        
        // ok is false when returnData is set. In that case the content from request.Q() goes
        // through EXS.sC into FileData; otherwise it goes to EXS.V with the download path.
        if (!ok) {
  
          input.en(
             "FileData"
            ,
              dxo150V.EXS.sC(request.Q())
          );
  
        } else {
          
          dxo150V.EXS.V(input, request.Q(), downloadPath);
        }
      
      } catch (dxo150V.EPS ex) {
        // Catch a Connector Exception
        
        
        this.ThrowApiError(input
          , ex.j()
          , request.d());
      } finally {

        // Runs after success and after failure alike, calling request.Y() whenever request.PP() is
        // false.
        ok = request.PP();
        
        if (!ok) {
  
          request.Y();
  
        }
      
      }
      

      // Success is pushed only after the try block completes without an exception, so a failed
      // download never reports true.
      input.en(
         "Success"
        ,
         "true"
      );
      input.rn();
    }
  }

  /// <summary>
  /// Starts the OAuth flow. It configures an EjA with the client credentials and endpoints and
  /// returns the authorization URL along with the token and key values that the EjA holds
  /// afterwards.
  /// </summary>
  internal class XeroOpsGetOAuthAuthorizationUrl : dxo150V.uA {
    
    public string Fc() {
      
      
      dxo150V.Emo info = new dxo150V.Emo();
      
      info.nv(
       "<rsb:info desc='Generate user authorization url.'>");
      info.nv(
dxo150V.XeroOpsBase.NamespaceInfo);
      info.nv(
       "<input"
       +" name='OAuthClientId'"
       +" required='true'"
       +" desc='The client Id of the application.'/>");
      info.nv(
       "<input"
       +" name='OAuthClientSecret'"
       +" required='true'"
       +" desc='The client secret of the application.'/>");
      info.nv(
       "<input"
       +" name='CallbackURL'"
       +" desc='Determines where the response is sent after the user has approved the application&apos;s access.'/>");
      info.nv(
       "<output"
       +" name='url'"
       +" desc='The user authorization URL returned by the server.'/>");
      info.nv(
       "<output"
       +" name='AuthToken'"
       +" desc='A token used as input for the GetOAuthAccessToken stored procedure to verify the request and get the OAuth Access Token.'/>");
      info.nv(
       "<output"
       +" name='AuthKey'"
       +" desc='A key used as input for the GetOAuthAccessToken stored procedure to verify the request and get the OAuth Access Token.'/>");
      info.nv(
       "</rsb:info>");
      string result = info.ToString();
      
      return result;
    }
    
    /// <summary>
    /// This is not a XeroOpsBase, so it does not use currentInput or GetAuthorizationHeader; the
    /// client credentials come straight from the EPu.
    /// </summary>
    public void so(dxo150V.EPu input) {
      
      dxo150V.EjA oauth = new dxo150V.EjA();
      
      
      oauth.C(
         input.rL("OAuthClientId")
        );
      oauth.H(
         input.rL("OAuthClientSecret")
        );
      // Fixed request-token endpoint passed to oauth.T before the authorization URL is generated.
      oauth.T("https://api.xero.com/oauth/RequestToken");
      
      // The url output is computed first, so oauth.T() and oauth.Y() below are read after
      // GetAuthorizationUrl and EjP.I have run against the same EjA.
      input.en(
         "url"
        , 
         GetAuthorizationUrl(oauth, input));
      input.en(
         "AuthToken"
        , 
         oauth.T()
        );
      input.en(
         "AuthKey"
        , 
         oauth.Y()
        );
      input.rn();
    }
    
    /// <summary>
    /// Sets the version string "1.0", the authorize endpoint and the redirect_uri value on the EjA,
    /// then lets EjP.I build the URL. It changes the passed EjA, and the caller's later reads
    /// depend on that.
    /// </summary>
    public static string GetAuthorizationUrl(dxo150V.EjA oauth, dxo150V.EPu input) {
      
      oauth.E("1.0");
      oauth.b("https://api.xero.com/oauth/Authorize");
      // Reads the value named redirect_uri from the input, not the CallbackURL name listed in Fc.
      oauth.G(
         input.rL("redirect_uri")
      );
      string url = 
       dxo150V.EjP.I(oauth, input, true);
      
      return url;
    }
    
    public XeroOpsGetOAuthAuthorizationUrl() {
    }
  }

  /// <summary>
  /// Lists a document's attachments. It sends one GET and parses every
  /// /Response/Attachments/Attachment element, passing each row through its own si.
  /// </summary>
  internal class XeroOpsListAttachments : dxo150V.XeroOpsBase, 
   dxo150V.uA, 
   dxo150V.Sk {
    
    public string Fc() {
      
      
      dxo150V.Emo info = new dxo150V.Emo();
      
      info.nv(
       "<rsb:info"
       +" desc='Retrieves a list of attachments that have been uploaded against a document.'>");
      info.nv(
dxo150V.XeroOpsBase.OAuthInputsInfo);
      info.nv(
       "<input"
       +" name='Table'"
       +" desc='The table containing the document to retrieve a list of attachments from.'"
       +" required='true'"
       +" values='Invoices,Receipts,CreditNotes,BankTransactions,BankTransfers,Contacts,Accounts,ManualJournals'/>");
      info.nv(
       "<input"
       +" name='ObjectId'"
       +" desc='The unique ID of the document to retrieve a list of attachments from.'/>");
      info.nv(
dxo150V.XeroOpsBase.ConnectionInputsInfo);
      info.nv(
       "<output"
       +" name='AttachmentId'"
       +" desc='The ID of the attachment.'/>");
      info.nv(
       "<output"
       +" name='FileName'"
       +" desc='The file name of the attachment.'/>");
      info.nv(
       "<output"
       +" name='URL'"
       +" desc='The URL of the attachment.'/>");
      info.nv(
       "<output"
       +" name='MimeType'"
       +" desc='The Internet media type of the attachment.'/>");
      info.nv(
       "<output"
       +" name='ContentLength'"
       +" desc='The size of the attachment in bytes.'/>");
      info.nv(
       "</rsb:info>");
      string result = info.ToString();
      
      return result;
    }
    
    /// <summary>
    /// Requires Table and ObjectId, builds the attachments collection URL, signs it, sends it, and
    /// then parses the response body. Fc lists ObjectId without required='true', but this method
    /// throws when it is empty.
    /// </summary>
    public void so(dxo150V.EPu input) {
      
      this.currentInput = input;
      string table;
      string objectId;
      string response = "";
      table =  dxo150V.EXS.jj(input.rL("Table")
        , ""
      );
      objectId =  dxo150V.EXS.jj(input.rL("ObjectId")
        , ""
      );
      

      // Declare these here so we can access in the finally block
      
      
      string url ;
      dxo150V.EjR request = null ;
      
      bool ok = !
      dxo150V.EXS.Ul(table);
      
      if (!ok) {
  
        // Need table to construct URL
        
        
         throw new dxo150V.EPS("XeroOpsListAttachments", "Table must be set.");
  
      }
      

      ok = !
      dxo150V.EXS.Ul(objectId);
      
      if (!ok) {
  
        // Need objectId to construct URL
        
        
         throw new dxo150V.EPS("XeroOpsListAttachments", "ObjectId must be set.");
  
      }
      

      url = string.Concat(
       dxo150V.XeroOpsBase.ApiBaseUrl, 
       table, 
       "/", 
       objectId, 
       "/Attachments/"
      );
      
      request = new dxo150V.EjR(
       input.re());
      request.a(
         url
        );
      request.O(
       this.GetAuthorizationHeader(url, "GET"));
      
      try {
        // Hurl off
        
        
        response =  
         request.u()
        ;
      
      } catch (dxo150V.EPS ex) {
        // Catch a Connector Exception
        
        
        this.ThrowApiError(input
          , ex.j()
          , request.d());
      } finally {

        ok = request.PP();
        
        if (!ok) {
  
          request.Y();
  
        }
      
      }
      

      // Parsing happens only after the try block, so response holds the body of a successful
      // request. A failed request has already left the method through ThrowApiError.
      dxo150V.Ejj parser = new dxo150V.Ejj(
       input);
      parser.Y((
       dxo150V.Sk)this);
      parser.u(response
        ,
         (
       dxo150V.EmF) null
          ,
         "/Response/Attachments/Attachment"
          , true);
      
    }
    

    
    /// <summary>
    /// Per-row handling. It removes attributes matching xml:* and _* and the operation attribute
    /// from the row given by input.rF(), then calls input.rn(). The removal must happen before rn
    /// for the cleared row to be what gets passed on.
    /// </summary>
    public void si(dxo150V.EPu input) {
      
      dxo150V.EBS row = input.rF();
      
      row.ClearAttrs(
           "xml:*"
          );
      row.ClearAttrs(
           "_*"
          );
      row.ClearAttrs("operation");
      
      input.rn();
      
    }
    

    
    public XeroOpsListAttachments() {
    }
  }

  /// <summary>
  /// Uploads an attachment from either a local path or Base64 FileData. It optionally marks the
  /// attachment for online inclusion and returns the parsed attachment record.
  /// </summary>
  internal class XeroOpsPostAttachment : dxo150V.XeroOpsBase, 
   dxo150V.uA {
    
    /// <summary>
    /// Describes FilePath, FileData, Filename, ContentType and IncludeOnline. FileData and Filename
    /// are documented as required only when FilePath is absent, which so enforces in code.
    /// </summary>
    public string Fc() {
      
      
      dxo150V.Emo info = new dxo150V.Emo();
      
      info.nv(
       "<rsb:info"
       +" desc='Obtains an attachment from a specified item in Xero.'>");
      info.nv(
dxo150V.XeroOpsBase.OAuthInputsInfo);
      info.nv(
       "<input"
       +" name='Table'"
       +" desc='The table containing the document with the attachment.'"
       +" required='true'"
       +" values='Invoices,Receipts,CreditNotes,BankTransactions,BankTransfers,Contacts,Accounts,ManualJournals'/>");
      info.nv(
       "<input"
       +" name='ObjectId'"
       +" desc='The unique ID of the item to obtain an attachment from.'"
       +" required='true'/>");
      info.nv(
       "<input"
       +" name='FilePath'"
       +" desc='The location of the file to attach.'/>");
      info.nv(
       "<input"
       +" name='FileData'"
       +" desc='Base-64 encoded data for the file. Required if FilePath is not defined.'/>");
      info.nv(
       "<input"
       +" name='Filename'"
       +" desc='The name of the file to attach. Required if FilePath is not defined'/>");
      info.nv(
       "<input"
       +" name='ContentType'"
       +" desc='The type of file to attach.'/>");
      info.nv(
       "<input"
       +" name='IncludeOnline'"
       +" desc='Sets an attachment to be included with the invoice when viewed online. Set false by default.'"
       +" values='true, false'/>");
      info.nv(
dxo150V.XeroOpsBase.ConnectionInputsInfo);
      info.nv(
       "<output"
       +" name='Success'"
       +" desc='A boolean indicating if the operation was successful.'/>");
      info.nv(
       "<output"
       +" name='AttachmentId'"
       +" desc='The ID of the attachment.'/>");
      info.nv(
       "<output"
       +" name='FileName'"
       +" desc='The file name of the attachment.'/>");
      info.nv(
       "<output"
       +" name='URL'"
       +" desc='The URL of the attachment.'/>");
      info.nv(
       "<output"
       +" name='MimeType'"
       +" desc='The Internet media type of the attachment.'/>");
      info.nv(
       "<output"
       +" name='ContentLength'"
       +" desc='The size of the attachment in bytes.'/>");
      info.nv(
       "<output"
       +" name='IncludeOnline'"
       +" desc='A boolean indicating if IncludeOnline was set to true.'/>");
      info.nv(
       "</rsb:info>");
      string result = info.ToString();
      
      return result;
    }
    
    /// <summary>
    /// Inputs are validated first, then the file name, MIME type, URL and header are derived, the
    /// body is sent, and the single response row is cleaned and pushed. The FilePath and FileData
    /// branch decides how the body is attached later, through isFileData.
    /// </summary>
    public void so(dxo150V.EPu input) {
      
      this.currentInput = input;
      string table = "";
      string objectId = "";
      string fileName = "";
      string file = "";
      string contentType = "";
      bool isFileData = false;
      // IncludeOnline goes through EXS.Y with false as the second argument and only affects the
      // query string added below.
      bool includeOnline = 
       dxo150V.EXS.Y(input.rL("IncludeOnline")
        , false);
      
      table =  dxo150V.EXS.jj(input.rL("Table")
        , ""
      );
      objectId =  dxo150V.EXS.jj(input.rL("ObjectId")
        , ""
      );
      fileName =  dxo150V.EXS.jj(input.rL("Filename")
        , ""
      );
      contentType =  dxo150V.EXS.jj(input.rL("ContentType")
        , "application/octet-stream"
      );
      file =  dxo150V.EXS.jj(input.rL("FilePath")
        , ""
      );
      

      // Declare these here so we can access in the finally block
      
      
      string url ;
      dxo150V.EjR request = null ;
      dxo150V.Ejj parser = null ;
      dxo150V.EBS row ;
      
      // When FilePath is empty, file is reused to hold the FileData text and isFileData records
      // that choice. From here on, file means either a path or encoded data, depending on that
      // flag.
      bool ok = !
      dxo150V.EXS.Ul(file);
      
      if (!ok) {
        
        isFileData = true;

        file = 
         dxo150V.EXS.jj(input.rL("FileData"), ""
        );
        
        // With FileData there is no path to derive a name from, so Filename is mandatory in that
        // branch. This check runs before the Table and ObjectId checks, so its message can come
        // first.
        ok = !
        dxo150V.EXS.Ul(fileName);
        
        if (!ok) {
  
          // Don't allow hybrid content
          
          
           throw new dxo150V.EPS("XeroOpsPostAttachment",
             "File must be set with either a FilePath or (FileData & ContentType & Filename).");
  
        }
      
      }
      

      ok = !
      dxo150V.EXS.Ul(table);
      
      if (!ok) {
  
        // Need table to construct URL
        
        
         throw new dxo150V.EPS("XeroOpsPostAttachment", "Table must be set.");
  
      }
      

      ok = !
      dxo150V.EXS.Ul(objectId);
      
      if (!ok) {
  
        // Need objectId to construct URL
        
        
         throw new dxo150V.EPS("XeroOpsPostAttachment", "ObjectId must be set.");
  
      }
      

      // Reached with either a path or FileData in file. It throws when both inputs were empty.
      ok = !
      dxo150V.EXS.Ul(file);
      
      if (!ok) {
  
        // Need a file to post
        
        
         throw new dxo150V.EPS("XeroOpsPostAttachment",
           "File must be set with either a FilePath or (FileData & ContentType & Filename).");
  
      }
      

      // Only reachable with an empty name in the FilePath case. The name is cut from the path
      // after its last '/', e.g. "docs/bacon.jpg" yields the part starting at "bacon.jpg".
      ok = !
      dxo150V.EXS.Ul(fileName);
      
      if (!ok) {
        
        // Always default to local name
        
        
        fileName = 
         GetFileName(file);
      
      }
      

      // When ContentType is empty, the extension is taken after the last '.' of file, lower-cased,
      // and looked up in GetMimeType. A null result (any extension not in its table) makes the
      // upload fail with "Unsupported filetype.".
      ok = !
      dxo150V.EXS.Ul(contentType);
      
      if (!ok) {
        
        contentType = 
         GetMimeType(
         GetExtension(file).ToLower()
        );
        
        ok = !
        dxo150V.EXS.Ul(contentType);
        
        if (!ok) {
  
          // Try and figure out the MIME type based on the type of file by default.
          // Custom types will fail unless specified.
          
          
           throw new dxo150V.EPS("XeroOpsPostAttachment", "Unsupported filetype.");
  
        }
      
      }
      

      // The file name is passed through EjP.kt before being appended, e.g. Invoices, 122200 and
      // Bacon.jpg give .../Invoices/122200/Attachments/ plus EjP.kt("Bacon.jpg").
      url = string.Concat(
       dxo150V.XeroOpsBase.ApiBaseUrl, 
       table, 
       "/", 
       objectId, 
       "/Attachments/", 
       dxo150V.EjP.kt(fileName)
      );
      
      // The query parameter is appended before GetAuthorizationHeader is called, so the header is
      // computed over the URL including "?IncludeOnline=true".
      ok = !includeOnline;
      
      if (!ok) {
        
        // By default, we don't write out the extra parameter, so as not to break
        // backwards compatibility
        // ie: http://localhost:10090/invoices/122200/attachments/Bacon.jpg?IncludeOnline=true
        
        
        url += "?IncludeOnline=true";
  
      }
      

      request = new dxo150V.EjR(
       input.re());
      request.a(
         url
        );
      // Signed for POST, matching the request.T() call below; the method string is part of what is
      // signed.
      request.O(
       this.GetAuthorizationHeader(url, "POST"));
      
      try {
        
        // ok is false for FileData: the text is passed through EXS.sH and wrapped in an EmS used
        // as a Stream for request.p. A path is handed to request.m as is.
        ok = !isFileData;
        
        if (!ok) {
  
          request.p((System.IO.Stream)new dxo150V.EmS(
           dxo150V.EXS.sH(
             file
            )));
  
        } else {
          
          request.m(
             file
            );
        }
      
        // The content type is set after the body source and before request.T(), so it applies to
        // this upload.
        request.j(
           contentType
          );
        
        // Hurl off
        
        
        request.T();
        
      
      } catch (dxo150V.EPS ex) {
        // Catch a Connector Exception
        
        
        this.ThrowApiError(input
          , ex.j()
          , request.d());
      } finally {

        ok = request.PP();
        
        if (!ok) {
  
          request.Y();
  
        }
      
      }
      
      // Reached only after a successful upload, since the catch block always throws through
      // ThrowApiError.
      input.en(
         "Success"
        ,
         "true"
      );
      
      // The upload response is read from request.d() and parsed for
      // /Response/Attachments/Attachment, with this instance registered as the Sk.
      parser = new dxo150V.Ejj(
       input);
      parser.Y((
       dxo150V.Sk)this);
      parser.u(request.d()
        ,
         (
       dxo150V.EmF) null
          ,
         "/Response/Attachments/Attachment"
          , true);
      
      // The row given by input.rF() has the same attributes removed as in
      // XeroOpsListAttachments.si, then input.rn() is called once.
      row = input.rF();
      row.ClearAttrs(
           "xml:*"
          );
      row.ClearAttrs(
           "_*"
          );
      row.ClearAttrs("operation");
      
      input.rn();
    }
    
    /// <summary>
    /// Only '/' is searched, so a backslash is not treated as a separator. When no '/' exists,
    /// LastIndexOf returns -1 and Emi.S receives 0. For "a/b/c.txt", index is 3 and Emi.S receives
    /// 4.
    /// </summary>
    public string GetFileName(string path) {
      
      int index = path.LastIndexOf('/');
      string result =  dxo150V.Emi.S(path
        , index + 1
      );
      
      return result;
    }
    
    /// <summary>
    /// Same pattern with '.'. For "report.v2.pdf" the last dot is at 9, so Emi.S receives 10. A
    /// name without a dot makes Emi.S receive 0.
    /// </summary>
    public string GetExtension(string path) {
      
      int index = path.LastIndexOf('.');
      string result =  dxo150V.Emi.S(path
        , index + 1
      );
      
      return result;
    }
    
    /// <summary>
    /// Maps a lower-case extension to a MIME type through a chain of exact string.Equals
    /// comparisons. Equals is ordinal and case-sensitive, so callers must lower-case first, as so
    /// does. An unlisted extension, such as "mp3", returns null.
    /// </summary>
    public string GetMimeType(string extension) {
      
      string mimeType;
      
      
      bool noMatch = 
         !extension.Equals("bmp");
      
      if (!noMatch) {
        
        mimeType = "image/bmp";

      } else {
        
        noMatch = 
           !extension.Equals("csv");
        
        if (!noMatch) {
        
          mimeType = "text/csv";

        } else {
        
          noMatch = 
             !extension.Equals("doc");
          
          if (!noMatch) {
        
            mimeType = "application/msword";

          } else {
        
            noMatch = 
               !extension.Equals("docx");
            
            if (!noMatch) {
        
              mimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";

            } else {
        
              noMatch = 
                 !extension.Equals("eml");
              
              if (!noMatch) {
        
                mimeType = "message/rfc822";

              } else {
        
                noMatch = 
                   !extension.Equals("gif");
                
                if (!noMatch) {
        
                  mimeType = "image/gif";

                } else {
        
                  // Two spellings share one type here, so both "jpg" and "jpeg" return image/jpeg.
                  noMatch = 
                     !extension.Equals("jpeg") && 
                     !extension.Equals("jpg");
                  
                  if (!noMatch) {
        
                    mimeType = "image/jpeg";

                  } else {
        
                    noMatch = 
                       !extension.Equals("keynote");
                    
                    if (!noMatch) {
        
                      mimeType = "application/x-iwork-keynote-sffkey";

                    } else {
        
                      noMatch = 
                         !extension.Equals("msg");
                      
                      if (!noMatch) {
        
                        mimeType = "application/vnd.ms-outlook";

                      } else {
        
                        noMatch = 
                           !extension.Equals("numbers");
                        
                        if (!noMatch) {
        
                          mimeType = "application/x-iwork-numbers-sffnumbers";

                        } else {
        
                          noMatch = 
                             !extension.Equals("odf");
                          
                          if (!noMatch) {
        
                            mimeType = "application/vnd.oasis.opendocument.formula";

                          } else {
        
                            noMatch = 
                               !extension.Equals("ods");
                            
                            if (!noMatch) {
        
                              mimeType = "application/vnd.oasis.opendocument.spreadsheet";

                            } else {
        
                              noMatch = 
                                 !extension.Equals("odt");
                              
                              if (!noMatch) {
        
                                mimeType = "application/vnd.oasis.opendocument.text";

                              } else {
        
                                noMatch = 
                                   !extension.Equals("pages");
                                
                                if (!noMatch) {
        
                                  mimeType = "application/x-iwork-pages-sffpages";

                                } else {
        
                                  noMatch = 
                                     !extension.Equals("pdf");
                                  
                                  if (!noMatch) {
        
                                    mimeType = "application/pdf";

                                  } else {
        
                                    noMatch = 
                                       !extension.Equals("png");
                                    
                                    if (!noMatch) {
        
                                      mimeType = "image/png";

                                    } else {
        
                                      noMatch = 
                                         !extension.Equals("ppt");
                                      
                                      if (!noMatch) {
        
                                        mimeType = "application/vnd.ms-powerpoint";

                                      } else {
        
                                        noMatch = 
                                           !extension.Equals("pptx");
                                        
                                        if (!noMatch) {
        
                                          mimeType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";

                                        } else {
        
                                          noMatch = 
                                             !extension.Equals("rar");
                                          
                                          if (!noMatch) {
        
                                            mimeType = "application/x-rar-compressed";

                                          } else {
        
                                            // Both "rtf" and the literal string "rtf/text" map to
                                            // application/rtf.
                                            noMatch = 
                                               !extension.Equals("rtf") && 
                                               !extension.Equals("rtf/text");
                                            
                                            if (!noMatch) {
        
                                              mimeType = "application/rtf";

                                            } else {
        
                                              noMatch = 
                                                 !extension.Equals("tif") && 
                                                 !extension.Equals("tiff");
                                              
                                              if (!noMatch) {
        
                                                mimeType = "image/tiff";

                                              } else {
        
                                                noMatch = 
                                                   !extension.Equals("txt");
                                                
                                                if (!noMatch) {
        
                                                  mimeType = "text/plain";

                                                } else {
        
                                                  noMatch = 
                                                     !extension.Equals("xls");
                                                  
                                                  if (!noMatch) {
        
                                                    mimeType = "application/vnd.ms-excel";

                                                  } else {
        
                                                    noMatch = 
                                                       !extension.Equals("xlsx");
                                                    
                                                    if (!noMatch) {
        
                                                      mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

                                                    } else {
        
                                                      noMatch = 
                                                         !extension.Equals("zip");
                                                      
                                                      if (!noMatch) {
        
                                                        mimeType = "application/zip";

                                                      } else {
        
                                                        // null signals no match. The caller in so checks the
                                                        // result with EXS.Ul and throws "Unsupported
                                                        // filetype." in that case.
                                                        mimeType = null;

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
      

      return mimeType;
    }
    
    public XeroOpsPostAttachment() {
    }
  }

  /// <summary>
  /// Generic reader for any Xero resource. It builds a filtered GET, or parses XML supplied by the
  /// caller, and maps response paths to output attribute names. Paging state kept in fields is used
  /// by si to push a nextPage value on each row.
  /// </summary>
  internal class XeroOpsReceiveData : dxo150V.XeroOpsBase, 
   dxo150V.uA, 
   dxo150V.Sk {
    
    /// <summary>
    /// Also advertises the paging, filtering and responseXML inputs and the nextPage output. The
    /// order of info.nv calls is the order of the description.
    /// </summary>
    public string Fc() {
      
      
      dxo150V.Emo info = new dxo150V.Emo();
      
      info.nv(
       "<rsb:info"
       +" desc='Performs an SELECT (get) on the desired Xero object.' >");
      info.nv(
dxo150V.XeroOpsBase.NamespaceInfo);
      info.nv(
dxo150V.XeroOpsBase.OAuthInputsInfo);
      info.nv(
       "<input"
       +" name='ResourceId'"
       +" desc='The Id of the resource you wish to get, will return only a single result.' />");
      info.nv(
       "<input"
       +" name='Resource'"
       +" desc='The API resource of Xero, used in the URL.'"
       +" required=true />");
      info.nv(
       "<input"
       +" name='RepeatElement'"
       +" desc='The XML path of the repeated element. e.g /Response/Users/User'"
       +" required=true />");
      info.nv(
       "<input"
       +" name='SubRepeatElement'"
       +" desc='The XML path of the sub repeated element (ie a line item). e.g /Response/Invoices/Invoice/LineItems/LineItem' />");
      info.nv(
       "<input"
       +" name='xmlResponsePath#'"
       +" desc='Collection of XML Paths to be renamed, each path must have an xmlResponseAttrName matching it.' />");
      info.nv(
       "<input"
       +" name='xmlResponseAttrName#'"
       +" desc='Collection of XML Path attribute names (the attribute name the xmlResponsePath will be output as), each path must have an xmlResponsePath matching it.' />");
      info.nv(
       "<input"
       +" name='xmlArrayResponsePath#'"
       +" desc='Collection of XML Paths to be renamed and put in an array, each path must have an xmlArrayResponseAttrName matching it.' />");
      info.nv(
       "<input"
       +" name='xmlArrayResponseAttrName#'"
       +" desc='Collection of XML Path attribute names (the attribute name the xmlArrayResponsePath will be output as), each path must have an xmlArrayResponsePath matching it.' />");
      info.nv(
       "<input"
       +" name='responseXML'"
       +" desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
      info.nv(
       "<input"
       +" name='ModifiedAfter'"
       +" desc='Adds the HTTP header If-Modified-Since to limit results to items that have been created or modified since the specified datetime. />");
      info.nv(
       "<input"
       +" name='Where'"
       +" desc='Where filter, as defined by the Xero developer API.' />");
      info.nv(
       "<input"
       +" name='Order'"
       +" desc='Order filter, as defined by the Xero developer API. e.g. EmailAddress DESC' />");
      info.nv(
       "<input"
       +" name='Page'"
       +" desc='The page number to return, up to 100 results are returned per page.' />");
      info.nv(
       "<input"
       +" name='Offset'"
       +" desc='The offset number to start returning records, up to 100 results are returned per page. (Only applies to Journals)' />");
      info.nv(
       "<input"
       +" name='includeArchived'"
       +" desc='Whether or not to return archived results.' />");
      info.nv(
       "<input"
       +" name='XeroAppAuthentication'"
       +" desc='The type of application authentication to be used when connecting to Xero.'"
       +" values='PUBLIC,PRIVATE,PARTNER'"
       +" default='PUBLIC' />");
      info.nv(
dxo150V.XeroOpsBase.ConnectionInputsInfo);
      info.nv(
       "<output"
       +" name='*'"
       +" desc='Entities may be returned with many values.' />");
      info.nv(
       "<output"
       +" name='nextPage'"
       +" desc='If there are the max results on a page, this pushes the next page number, else it pushes -1. (max results is set to 100 by Xero).' />");
      info.nv(
       "</rsb:info>");
      string result = info.ToString();
      
      return result;
    }
    
    /// <summary>
    /// When responseXML is given, no URL is built and no request is sent; the supplied text is
    /// parsed directly. Otherwise Resource is required and the response body replaces responseXml.
    /// The path mappings are then checked and the parser runs with RepeatElement as the repeat
    /// path.
    /// </summary>
    public void so(dxo150V.EPu input) {
      
      this.currentInput = input;
      string responseXml = 
       dxo150V.EXS.jj(input.rL("responseXML")
        , ""
      );
      

      // Determine if the user wants to page results, defaulting to no paging
      
      this.page =  dxo150V.EXS.V(input.rL("Page"), -1);
      // Taken from the input named offset with -1 as the fallback argument. -1 means offset paging
      // is off, which both the query builder and si rely on.
      this.offset =  dxo150V.EXS.V(input.rL("offset"), -1);
      

      // Declare these here so we can access in the finally block
      
      
      string url ;
      string resourceId ;
      dxo150V.EmA<string> parameters ;
      int index ;
      dxo150V.EjR request = null ;
      dxo150V.EXi modifiedAfter ;
      string repeatElement ;
      dxo150V.EmF responsePaths ;
      dxo150V.EmF arrayResponsePaths ;
      dxo150V.Ejj parser = null ;
      
      // ok is false when responseXml is empty according to EXS.Ul, so the whole request block
      // below runs only without supplied XML.
      bool ok = !
      dxo150V.EXS.Ul(responseXml);
      
      if (!ok) {
  
        this.resource = 
         dxo150V.EXS.jj(input.rL("Resource")
        , ""
        );
        
        ok = !
        dxo150V.EXS.Ul(this.resource);
        
        if (!ok) {
  
          // Need Resource to construct URL
          
          
           throw new dxo150V.EPS("XeroOpsReceiveData", "Resource must be set.");
  
        }
        

        url = dxo150V.XeroOpsBase.ApiBaseUrl + this.resource;

        resourceId = 
         dxo150V.EXS.jj(input.rL("ResourceId")
        , ""
        );
        
        // ok is true for an empty ResourceId, so the slash and id are added only when one was
        // supplied.
        ok = 
           dxo150V.EXS.Ul(resourceId);
        
        if (!ok) {
          
          url = url + "/" + resourceId;

        }
        

        // Build up the GET parameters as best we can
        
        
        parameters = new dxo150V.EmA<string>();
        
        // Each optional filter is added as name=value with the value passed through EjP.kt. The
        // list order where, order, page, offset, includeArchived is the order in the query string.
        ok = 
           dxo150V.EXS.Ul(input.rL("where"));
        
        if (!ok) {
          
          parameters.Add("where=" + 
            dxo150V.EjP.kt(input.rL("where")));

        }
        

        ok = 
           dxo150V.EXS.Ul(input.rL("order"));
        
        if (!ok) {
          
          parameters.Add("order=" + 
            dxo150V.EjP.kt(input.rL("order")));

        }
        

        ok = 
           dxo150V.EXS.Ul(input.rL("page"));
        
        if (!ok) {
          
          parameters.Add("page=" + 
            dxo150V.EjP.kt(input.rL("page")));

        }
        

        // offset is sent only when the input is non-empty and this.offset is above 0, so an offset
        // of 0 or -1 never reaches the query.
        ok = 
           dxo150V.EXS.Ul(input.rL("offset")) || 
           !(
             this.offset > 0);
        
        if (!ok) {
          
          parameters.Add("offset=" + 
            dxo150V.EjP.kt(input.rL("offset")));

        }
        

        ok = 
           dxo150V.EXS.Ul(input.rL("includeArchived"));
        
        if (!ok) {
          
          // The value is normalised before sending: EXS.Y with false, then EXS.Uv, then
          // lower-cased, then EjP.kt. So any form the input takes is sent as the lower-cased text
          // of that result.
          parameters.Add("includeArchived=" + 
            dxo150V.EjP.kt(
              dxo150V.EXS.Uv(
                dxo150V.EXS.Y(input.rL("includeArchived")
                , false)).ToLower()));

        }
        

        // Joins the list with "?" before the first item and "&" before each later one, e.g. two
        // items give ?where=X&order=Y.
        ok = 
           parameters.R() <= 0;
        
        if (!ok) {
          
          url += "?";
          
          for (index = 0; index < parameters.R(); index++) {
            ok = 
               index <= 0;
            
            if (!ok) {
  
              url += "&";
            }
            
            url += 
              parameters.j(index);
          }

        }
        

        request = new dxo150V.EjR(
         input.re());
        request.a(
         url);
        // Reset to null so the header is added only when ModifiedAfter is present and EXi.K
        // returns an object.
        modifiedAfter = null;
        ok = 
           dxo150V.EXS.Ul(input.rL("ModifiedAfter"));
        
        if (!ok) {
          modifiedAfter = 
           dxo150V.EXi.K(input.rL("ModifiedAfter"));
        }
        

        ok = 
           modifiedAfter == null;
        
        if (!ok) {
  
          // Sends If-Modified-Since in the yyyy-MM-ddTHH:mm:ss pattern, e.g. 2000-01-02T03:04:05
          // for that moment.
          request.V("If-Modified-Since"
            , 
           modifiedAfter.w("yyyy-MM-ddTHH:mm:ss"
            ));
        }
        

        // Signed after all query parameters are appended, so the header is computed over the
        // complete URL.
        request.O(
         this.GetAuthorizationHeader(url, "GET"));
        
        try {
          // Hurl off
          
          
          responseXml =  
           request.u()
          ;
        
        } catch (dxo150V.EPS ex) {
          // Catch a Connector Exception
          
          
          this.ThrowApiError(input
            , ex.j()
            , request.d());
        } finally {

          ok = request.PP();
          
          if (!ok) {
  
            request.Y();
  
          }
        
        }
        
      }
      

      // Determine where the repeat element should start to parse
      
      
      repeatElement = 
       dxo150V.EXS.jj(input.rL("RepeatElement")
        , ""
      );
      

      // To make life simple, we're going to generate an unnamed Hashmap with the contents of the xmlResponsePath and xmlResponseAttrName variables
      // and an unnamed Hashmap for the arrays. This way, we can autopopulate the XML EntityState and key everything off keyNames dynamically without having
      // to go back and update them later if more nodes need to be parsed out of the response
      
      
      responsePaths = new dxo150V.EmF();
      arrayResponsePaths = new dxo150V.EmF();
      
      // Paths and attribute names are matched by index, so their counts must be equal; otherwise
      // EPS is thrown before any parsing.
      ok = 
         input.rW("xmlResponsePath") == 
         input.rW("xmlResponseAttrName");
      
      if (!ok) {
  
         throw new dxo150V.EPS("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
  
      }
      

      // Entry i pairs xmlResponsePath i with xmlResponseAttrName i in responsePaths through EmF.l.
      for (index = 0; index < input.rW("xmlResponsePath"); index++) {
        responsePaths.l((object)
              input.er("xmlResponsePath", index)
            , (object)
              input.er("xmlResponseAttrName", index));
      }

      

      ok = 
         input.rW("xmlArrayResponsePath") == 
         input.rW("xmlarrayResponseAttrName");
      
      if (!ok) {
  
         throw new dxo150V.EPS("XeroOpsReceiveData", "You must specify an xmlArrayResponsePath for each xmlArrayResponseAttrName, and vice versa.");
  
      }
      

      for (index = 0; index < input.rW("xmlArrayResponsePath"); index++) {
        arrayResponsePaths.l((object)
              input.er("xmlArrayResponsePath", index)
            , (object)
              input.er("xmlArrayResponseAttrName", index));
      }

      
      // The parser gets this instance as its Sk and the array-path map before the main parse call,
      // so the mappings are in place when rows are produced.
      parser = new dxo150V.Ejj(input);
      parser.Y((
       dxo150V.Sk)this);
      parser.u(arrayResponsePaths)
        ;
      

      // Optional sub repeat element
      ok = 
         dxo150V.EXS.Ul(input.rL("SubRepeatElement"));
      
      // SubRepeatElement is optional and is passed to parser.G only when present.
      if (!ok) {
        
        parser.G(
           input.rL("SubRepeatElement")
          );
      }
      
      // Parses either the fetched body or the supplied responseXML with the scalar path map and
      // RepeatElement. The same parse call runs in both cases.
      parser.u(responseXml
        , responsePaths
          , repeatElement
          , true);
      
    }
    
    /// <summary>
    /// Per-row handling: counts the row, pushes nextPage when paging is active, then calls
    /// input.rn(). The nextPage value must be set before rn for it to belong to this row.
    /// </summary>
    public void si(dxo150V.EPu input) {
      
      
      this.rowCount++;
      

      // When paging by page number, push the next page number
      
      
      bool ok = 
         this.page <= 0;
      
      // Page paging: with page 3, every row gets nextPage computed from page + 1 = 4. With the
      // default -1 or 0, nothing is pushed.
      if (!ok) {
  
        input.en(
           "nextPage"
          , 
           dxo150V.EXS.UK(
             this.page + 1));
  
      }
      

      // When paging by offset, push the journal number as the next page
      ok = 
         this.offset < 0;
      
      // Offset paging: when offset is 0 or more, nextPage is the current row's JournalNumber
      // attribute. It is pushed after the page value, so when both modes are on this one comes
      // second.
      if (!ok) {
  
        input.en(
           "nextPage"
          , 
           input.rF().GetAttr("JournalNumber")
        );
  
      }
      

      input.rn();
    }
    
    public XeroOpsReceiveData() {
    }

    /// <summary>
    /// Incremented once per si call.
    /// </summary>
    protected internal int rowCount = 0;
    /// <summary>
    /// Page number taken in so, or -1 when paging by page is off. si compares it with 0.
    /// </summary>
    protected internal int page = -1;
    /// <summary>
    /// Journal offset taken in so, or -1 when offset paging is off. so needs it above 0 to send the
    /// parameter, and si needs it at 0 or more to push JournalNumber.
    /// </summary>
    protected internal int offset = -1;
  }

}
