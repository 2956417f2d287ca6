/*
 * Runs QuickBooks requests on a dedicated STA worker thread. Each public entry point stores its
 * arguments in fields, starts the worker when needed, sets a command code and then blocks in
 * WaitForWorker until RunWorker has dispatched the command and reset the code to 0. Command 1
 * serves local request-processor calls, 3 and 4 open and close a company-file session, 2 posts to
 * a remote connector with X-AcctSync headers, and 5 posts the XML to a plain URL. A non-empty
 * sessionTicket marks an open session that outlives single calls. Progress text and certificate
 * checks are passed back to the owner when it is a QuickBooksSession.
 */
using System;

namespace QuickBooksAdapter
{
/// <summary>
/// One instance holds one request at a time in its fields, so calls on it must not overlap.
/// </summary>
internal sealed class QuickBooksSession2 : SyncBase
{
  /// <summary>
  /// The XML body of the current request. The entry points write it before setting command, and the
  /// worker reads it.
  /// </summary>
  private string requestXml;
  private string appId;
  private string appName;
  private string companyFile;
  private string result;
  private string remoteUrl;
  private string remoteUser;
  private string remotePassword;
  /// <summary>
  /// Set by Cancel and reset at the start of every entry point. WaitForWorker checks it after the
  /// wait ends.
  /// </summary>
  private bool cancelled;
  private int remoteTimeout;
  private int interactionType;
  private int connectionMode;
  private int delayAfterClose;
  /// <summary>
  /// The owner passed to the constructor, or null when the owner is not an IConnector.
  /// Notifications, debug tracing, proxy settings and certificate callbacks reach it only when it
  /// is a QuickBooksSession.
  /// </summary>
  private IConnector connector;
  /// <summary>
  /// Certificate bytes that VerifyResponse accepts, compared with each presented certificate.
  /// </summary>
  private byte[] trustedCertificate;
  /// <summary>
  /// The lock shared by RunWorker and WaitForWorker. It is supplied by the two-argument
  /// constructor.
  /// </summary>
  private object syncRoot;
  private System.Threading.Thread worker;

  /// <summary>
  /// Detail text for the last HTTP failure. Both HTTP paths fill it when they return "Error: -4".
  /// </summary>
  internal string LastError = "";
  private string qbxmlVersion = "";
  private string recordFilePath = "";
  private string postUrl = "";
  private string productName = "/n software QuickBooks Integrator - www.nsoftware.com";

  /// <summary>
  /// The worker's command code: 0 means idle, 1 a local request, 2 a remote connector post, 3 open,
  /// 4 close and 5 a plain post.
  /// </summary>
  private int command = 0;
  private int authFlags = 0;
  private bool unattendedMode = false;
  /// <summary>
  /// Stored as 2 for umpOptional or 1 for umpRequired, then handed to the session on open.
  /// </summary>
  private int userMessagePolicy = 2;
  /// <summary>
  /// Stored as 3 for pdpNotNeeded, 2 for pdpOptional or 1 for pdpRequired.
  /// </summary>
  private int personalDataPreference = 2;
  private bool posMode = false;
  private string posVersion = "11";
  private string posCompanyFile = "";
  private bool posPractice = false;
  private bool keepAlive = false;
  private bool acceptAnyCertificate = false;
  private int delayAfterOpen = 0;
  private bool allowForceClose = false;
  /// <summary>
  /// The loop condition of RunWorker. The worker thread ends once an entry point clears it after
  /// its wait.
  /// </summary>
  private bool running = false;

  /// <summary>
  /// A legacy, V3 or POS session object, chosen by EnsureSession.
  /// </summary>
  private IQbSession session = null;

  /// <summary>
  /// Non-empty while a company-file session is open. SubmitRequest and ProcessLocalRequest use it
  /// to decide whether to open, reuse or close a session.
  /// </summary>
  private string sessionTicket = "";
  private string openError = "";

  /// <summary>
  /// Timeouts in milliseconds. A positive value makes ResetTimeouts set the matching expiry to the
  /// current TickCount plus the timeout.
  /// </summary>
  private int sessionTimeout = 0;
  private int sessionExpiry = 0;
  private int idleTimeout = 0;
  private int idleExpiry;
  
  public QuickBooksSession2() {}


  public void SetAuthFlags(int value) {
      authFlags = value;
  }
  
  public int GetAuthFlags() {
      int value = authFlags;
      return value;
  }
  
  public void SetUnattendedMode(bool value) {
      unattendedMode = value;
  }
  
  public bool GetUnattendedMode() {
      bool value = unattendedMode;
      return value;
  }
  
  public void SetProductName(string value) {
      productName = value;
  }
  
  public string GetProductName() {
      string value = productName;
      return value;
  }
  
  /// <summary>
  /// Matching ignores case, so "UMPRequired" stores 1. Null or unrecognised text leaves the current
  /// value unchanged.
  /// </summary>
  public void SetUserMessagePolicy(string value) {
      value = ((value == null) ? "" : value.ToLower());
      if (value.Equals("umpoptional"))
          userMessagePolicy = 2;
      else if (value.Equals("umprequired"))
          userMessagePolicy = 1;
  }
  
  /// <summary>
  /// Any stored value other than 1 reads back as umpOptional.
  /// </summary>
  public string GetUserMessagePolicy() {
      return (
      (userMessagePolicy == 2) ? "umpOptional" :
      
      (userMessagePolicy == 1) ? "umpRequired" :
      "umpOptional"
      );
  }
  
  /// <summary>
  /// Matching ignores case. Null or unknown text keeps the previous preference.
  /// </summary>
  public void SetPersonalDataPreference(string value) {
      value = ((value == null) ? "" : value.ToLower());
      if (value.Equals("pdpnotneeded"))
          personalDataPreference = 3;
      else if (value.Equals("pdpoptional"))
          personalDataPreference = 2;
      else if (value.Equals("pdprequired"))
          personalDataPreference = 1;
  }
  
  /// <summary>
  /// A stored value outside 1 to 3 reads back as pdpOptional.
  /// </summary>
  public string GetPersonalDataPreference() {
      return (
      (personalDataPreference == 3) ? "pdpNotNeeded" :
      (personalDataPreference == 2) ? "pdpOptional" :
      (personalDataPreference == 1) ? "pdpRequired" :
      "pdpOptional"
      );
  }
  
  public void SetPosMode(bool value) {
      posMode = value;
  }
  
  public bool GetPosMode() {
      bool value = posMode;
      return value;
  }
  
  public void SetPosVersion(string value) {
      posVersion = value;
  }
  
  public string GetPosVersion() {
      string value = posVersion;
      return value;
  }
  
  public void SetPosPractice(bool value) {
      posPractice = value;
  }
  
  public bool GetPosPractice() {
      bool value = posPractice;
      return value;
  }
  
  public int GetDelayAfterOpen() {
      int value = delayAfterOpen;
      return value;
  }
  
  public void SetDelayAfterOpen(int value) {
      delayAfterOpen = value;
  }
  
  public void SetRecordFilePath(string value) {
      recordFilePath = value;
  }
  
  public string GetRecordFilePath() {
      string value = recordFilePath;
      return value;
  }
  
  public void SetAllowForceClose(bool value) {
      allowForceClose = value;
  }
  
  public bool GetAllowForceClose() {
      bool value = allowForceClose;
      return value;
  }
  
  /// <summary>
  /// The lock object becomes syncRoot, which is shared with the worker. The owner is kept only if
  /// it implements IConnector.
  /// </summary>
  public QuickBooksSession2(Object lockObject, Object owner) {
      syncRoot = lockObject;
      SetConnector(owner);
  }
  
  public string GetSessionTicket() {
      string value = this.sessionTicket;
      return value;
  }
  
  /// <summary>
  /// Resets the command to idle and sets running, then starts RunWorker on a new thread. The
  /// apartment state must be set before Start, so the thread is configured first.
  /// </summary>
  private void StartWorker() {
      command = 0;
      running = true;
      worker = new System.Threading.Thread(this.RunWorker);
      worker.ApartmentState = System.Threading.ApartmentState.STA;
      worker.Start();
  }
  
  /// <summary>
  /// Holds syncRoot and loops until the worker has put command back to 0. It then returns an error
  /// string when Cancel was called, or otherwise the worker's result.
  /// </summary>
  private string WaitForWorker() {
      lock (syncRoot) {
          MonitorHelper.l(syncRoot);
          while (command != 0) {
              connector.kk(100);
          }
      }
      if (cancelled)
          return "Error: " + 12345;
      else
          return result;
  }

  private void SetConnector(Object owner) {
      if (owner is IConnector)
          connector = (IConnector)owner;
      else
          connector = null;
  }
  
  private void Notify(string message) {
      if (connector != null) {
          if (connector is QuickBooksSession) {
              ((QuickBooksSession)(connector)).NotifyTicket(message);
          }
      }
  }
  
  private bool IsDebugTrace() {
      if (connector != null) {
          if (connector is QuickBooksSession) {
              return ((QuickBooksSession)(connector)).IsDebugTrace();
          }
      }
      return false;
  }
  
  /// <summary>
  /// Uses command 5, which runs PostRequest against url. Clearing running after the wait lets the
  /// worker loop exit, and the response is read from result.
  /// </summary>
  public string Execute(string xml, string url) {
      cancelled = false;

      requestXml = xml;
      postUrl = url;

      StartWorker();
      command = 5;
      WaitForWorker();

      running = false;
      string response;
      response = result;
      
      return response;
  }
  
  /// <summary>
  /// Copies every remote setting into fields for PostToRemoteConnector, then runs command 2 on a
  /// fresh worker and returns its result.
  /// </summary>
  public string ProcessRemoteRequest(string xml, int type, string url, string user, string password, int timeout, string applicationId, string applicationName, string file, int mode, int closeDelay, string version, byte[] certificate, bool acceptAny) {
      cancelled = false;

      requestXml = xml;
      interactionType = type;
      remoteUrl = url;
      remoteUser = user;
      remotePassword = password;
      remoteTimeout = timeout;
      appId = applicationId;
      appName = applicationName;
      companyFile = file;
      connectionMode = mode;
      delayAfterClose = closeDelay;
      qbxmlVersion = version;
      trustedCertificate = certificate;
      acceptAnyCertificate = acceptAny;

      StartWorker();
      command = 2;
      WaitForWorker();

      running = false;
      string response;
      response = result;
      
      return response;
  }
  
  public string SubmitRequest(string xml, int type, string applicationId, string applicationName, string file, int mode, bool persistent, int closeDelay, string version) {
      cancelled = false;

      string response;
      
      // This check must run before the fields below are overwritten, because NeedsReconnect
      // compares the new arguments with the values stored by the previous call.
      if (NeedsReconnect(type, applicationId, applicationName, file, mode, version)) {
          Notify("Need to close old persistent connection.");
          CloseSession();
      }

      requestXml = xml;
      interactionType = type;
      appId = applicationId;
      appName = applicationName;
      companyFile = file;
      connectionMode = mode;
      delayAfterClose = closeDelay;
      qbxmlVersion = version;
      keepAlive = persistent;
      
      // With a persistent session open, the worker from the earlier call is still looping, so a
      // new thread is started only when there is no ticket.
      if (sessionTicket.Equals(""))
          StartWorker();
      
      // Type 101 opens a session, 102 closes it, and every other type goes to ProcessLocalRequest.
      if (type == 101) {
          command = 3;
      }
      else if (type == 102) {
          command = 4;
      }
      else {
          command = 1;
      }
      WaitForWorker();

      // Running stays true while a ticket exists, so the same STA thread that opened the session
      // serves later calls.
      if (sessionTicket.Equals(""))
          running = false;
      
      response = result;
      return response;
  }
  
  /// <summary>
  /// Calls Interrupt on the worker thread, so a worker must have been started by an earlier call.
  /// </summary>
  public void Cancel() {
      cancelled = true;
      worker.Interrupt();
  }

  /// <summary>
  /// Holds syncRoot for the whole loop. After each command it sets command back to 0, which ends
  /// WaitForWorker. Command 4 does not assign result, so result keeps the previous command's value.
  /// </summary>
  public void RunWorker() {
      lock (syncRoot) {
          while (running) {
              if (command != 0) {
                  switch (command) {
                      case 1:
                          result = ProcessLocalRequest();
                          break;
                      case 2:
                          result = PostToRemoteConnector();
                          break;
                      case 3:
                          result = OpenCompanyFile();
                          break;
                      case 4:
                          CloseSession();
                          break;
                      case 5:
                          result = PostRequest();
                          break;
                  }
                  command = 0;
              }

              MonitorHelper.l(syncRoot);
              MonitorHelper.l(syncRoot, 100);
          }
      }
  }
  
  /// <summary>
  /// Ranks the current session as 0 for none, 1 for legacy or 2 for V3. A V3 session is needed when
  /// CompareVersions(qbxmlVersion, "3.0") is true or the version is empty, and a legacy session
  /// otherwise. A session of equal or higher rank is kept. For example, a legacy session with an
  /// empty version has rank 1, below the required 2, so it is closed and replaced by a V3 session.
  /// </summary>
  private void EnsureSession() {
      if (!posMode) {
          int current;
          if (session == null) {
              current = 0;
          }
          else if (session is QbSessionLegacy) {
              current = 1;
          }
          else if (session is QbSessionV3) {
              current = 2;
          }
          else {
          	current = 0;
          }

          int required = 1;
          if (QuickBooksSession.CompareVersions(qbxmlVersion, "3.0"))
              required = 2;
          if (qbxmlVersion.Length == 0) {
              required = 2;
          }
          
          if (current >= required) {
              return;
          }
          // CloseSession returns at once when there is no ticket, so an unopened session object is
          // simply replaced.
          if (session != null) {
              CloseSession();
          }
          if (required == 1)
              session = new QbSessionLegacy();
          else if (required == 2)
          session = new QbSessionV3();
      }
      else {
          // In POS mode, any session that is not a QbPosSession is closed and discarded before a
          // POS session is created.
          if (session != null) {
              if (!(session is QbPosSession)) {
                  CloseSession();
                  session = null;
              }
          }
          if (session == null)
              session = new QbPosSession();
      }
  }

  /// <summary>
  /// Returns false when no session is open or when the call is a close (type 102). Returns true
  /// when the application ID, name, company file or mode differs from the stored values, or when a
  /// non-POS session ranks below what the stored qbxmlVersion field needs.
  /// </summary>
  private bool NeedsReconnect(int type, string applicationId, string applicationName, string file, int mode, string version) {
      if (sessionTicket.Length == 0)
          return false;
      if (type == 102)
          return false;
      if (!applicationId.Equals(appId))
          return true;
      if (!applicationName.Equals(appName))
          return true;
      if (!file.Equals(companyFile))
          return true;
      if (mode != connectionMode)
          return true;

      if (!posMode) {
          int current;
          if (session == null) {
              current = 0;
          }
          else if (session is QbSessionLegacy) {
              current = 1;
          }
          else if (session is QbSessionV3) {
              current = 2;
          }
          else {
          	current = 0;
          }

          int required = 1;
          if (QuickBooksSession.CompareVersions(qbxmlVersion, "3.0"))
              required = 2;
          if (qbxmlVersion.Length == 0) {
              required = 2;
          }
          
          if (current < required)
              return true;
      }
      return false;
  }
  
  /// <summary>
  /// Expiries are computed in TickCount milliseconds. For example, a TickCount of 1,000,000 with
  /// idleTimeout 30000 gives idleExpiry 1,030,000, and a timeout of 0 sets the expiry to 0.
  /// </summary>
  private void ResetTimeouts() {
      if (sessionTimeout > 0)
          sessionExpiry = System.Environment.TickCount + sessionTimeout; 
      else
          sessionExpiry = 0;
          
      if (idleTimeout > 0)
          idleExpiry = System.Environment.TickCount + idleTimeout; 
      else
          idleExpiry = 0;
  }
  
  /// <summary>
  /// Makes sure the right session kind exists, pushes the stored options into it, and makes two
  /// calls. When Gy() is nonzero after either call, the method returns "Error: " with that value
  /// (plus the Ga() text in POS mode) and drops the session. It returns "" on success, after the
  /// optional delayAfterOpen sleep.
  /// </summary>
  public string OpenCompanyFile() {
      
      EnsureSession();
      
      openError = "";
      
      session.MD(authFlags);
      session.Mb(unattendedMode);
      session.Mw(userMessagePolicy);
      session.MF(personalDataPreference);
      session.Gk(keepAlive);

      if (posMode) {
          session.MZ(posVersion);
          session.Go(posPractice);
          if (posCompanyFile.Length > 0)
              session.MV(posCompanyFile);
      }
      
      string applicationId = appId;
      // In POS mode an empty application ID is replaced by "POSAppID" before the call.
      if (posMode && (applicationId.Length == 0))
          applicationId = "POSAppID";
      session.D(applicationId, appName);
      
      if (session.Gy() != 0) {
          openError = "Error: " + session.Gy() + (GetPosMode() ? (" " + session.Ga()) : "");
          session = null;
          return openError;
      }
      
      Notify("Connection to QuickBooks opened.");

      // The value returned here becomes sessionTicket, which later requests and CloseSession use.
      sessionTicket = session.b(companyFile, connectionMode);
      
      if (session.Gy() != 0) {
          openError = "Error: " + session.Gy() + (GetPosMode() ? (" " + session.Ga()) : "");
          // The failure after the first call also calls GH before the session is dropped.
          session.GH();
          session = null;
          return openError;
      }

      if (delayAfterOpen > 0) {
          System.Threading.Thread.Sleep(delayAfterOpen);
      }

      Notify("Session with company file opened.");
      
      return "";
  }
  
  /// <summary>
  /// Does nothing when no ticket is held. Otherwise it clears the ticket and both expiries, sleeps
  /// delayAfterClose milliseconds if that is set, and then calls Gj.
  /// </summary>
  public void CloseSession() {
      if (sessionTicket.Equals(""))
          return;
      
      openError = "";
      session.ML(sessionTicket);
      Notify("Session with company file closed.");

      session.GH();
      Notify("Connection to QuickBooks closed.");

      sessionTicket = "";
      sessionExpiry = 0;
      idleExpiry = 0;
      
      if (delayAfterClose > 0) {
          System.Threading.Thread.Sleep(delayAfterClose);
      }
      
      session.Gj();
  }
  
  /// <summary>
  /// closeAfter is true when no session was open on entry, so a one-off request opens a session and
  /// closes it afterwards.
  /// </summary>
  private string ProcessLocalRequest() {
      string response = "";
      bool closeAfter = sessionTicket.Equals("");
      
      // Type 106 reads the name of the currently open file by running type 1 recursively, then
      // restores the fields. It returns "1" only when that name differs from the requested one
      // after both use backslashes. For example, "C:/A/b.qbw" and "C:\A\b.qbw" match, giving "0".
      // An error or an empty requested file also gives "0".
      if (interactionType == 106) {
          if (companyFile.Length > 0) {
              string requested = companyFile;
              companyFile = "";
              interactionType = 1;
              string current = ProcessLocalRequest();
              interactionType = 106;
              companyFile = requested;
              if (!current.Contains("Error:")) {
                  requested = requested.Replace('/', '\\');
                  current = current.Replace('/', '\\');
                  if (!current.Equals(requested)) {
                      return "1";
                  }
              }
          }
        return "0";
      }
      
      // Type 1 clears companyFile before the session is opened.
      if (interactionType == 1) {
          companyFile = "";
      }
      
      EnsureSession();
      
      // Every type except 102 opens a session here when none exists. A failure returns openError.
      if (sessionTicket.Equals("") && interactionType != 102) {
          if (!OpenCompanyFile().Equals("")) {
              return openError;
          }
      }

      Notify("Posting data to QuickBooks request processor.");

      // Each handled case resets the timeouts. A positive sessionTimeout cancels the automatic
      // close, so the session opened for this call stays open.
      switch (interactionType) {
          case 0:
              if (IsDebugTrace()) {
                  Notify(requestXml);
              }
              response = session.w(sessionTicket, requestXml);
              ResetTimeouts();
              if (closeAfter) {
                  if (sessionTimeout > 0) {
                      closeAfter = false;
                  }
              }
              break;
          case 1:
              response = session.Me(sessionTicket);
              ResetTimeouts();
              if (closeAfter) {
                  if (sessionTimeout > 0) {
                      closeAfter = false;
                  }
              }
              break;
          // Builds "major.minor" from the two numbers, for example 13 and 0 give "13.0". If either
          // number is -1, a message is returned instead.
          case 103: {
              int major = session.GQ();
              int minor = session.Gp();
              if (minor == -1 || major == -1) {
                  response = "Unable to determine Request Processor DLL version.";
              } else {
                  response = "" + major + "." + minor;
              }
              ResetTimeouts();
              if (closeAfter) {
                  if (sessionTimeout > 0) {
                      closeAfter = false;
                  }
              }
          }
              break;
          case 104:
              response = session.MT(sessionTicket);
              ResetTimeouts();
              if (closeAfter) {
                  if (sessionTimeout > 0) {
                      closeAfter = false;
                  }
              }
              break;
          // Any other interaction type gets an empty response.
          default:
              response = "";
              break;
      }

      Notify("Response received from QuickBooks request processor.");
      
      // A nonzero Gy() replaces whatever response was produced with "Error: " and that value.
      if (session.Gy() != 0)
          response = "Error: " + session.Gy();

      if (closeAfter)
          CloseSession();

      if (IsDebugTrace()) {
          Notify(response);
      }

      return response;
   }
   
   /// <summary>
   /// Builds an HTTP request carrying the credentials, a timeout that defaults to 30 when
   /// remoteTimeout is 0, and X-AcctSync headers joined by CRLF. From X-AcctSyncMIC onward, each
   /// header starts with CRLF, so the block has no trailing CRLF. Any exception becomes "Error:
   /// -4", with the detail kept in LastError.
   /// </summary>
   private string PostToRemoteConnector() {
      HttpRequest request;
      string headers;

      try {
         request = new HttpRequest(this, new Object());

         // An AccountingException from this call is ignored, so the request goes ahead without
         // that setting.
         try {
             request.MX("*");
         } catch (AccountingException) {
         }

         request.Xv(remoteUser);
         request.Xy(remotePassword);
         request.ko(remoteTimeout != 0 ? remoteTimeout : 30);

         if (productName != null && productName.Length > 0) {
             request.Xg(productName);
         }

         headers = "";
         headers += "X-AcctSyncVersion: 1.0.2\r\n";
         headers += "X-AcctSyncInteractionType: " + interactionType + "\r\n";
         if (appId != null && !appId.Equals("")) {
             headers += "X-AcctSyncApplicationId: " + appId + "\r\n";
         }
         headers += "X-AcctSyncApplicationName: " + appName + "\r\n";
         if (companyFile != null && !companyFile.Equals("")) {
             headers += "X-AcctSyncCompanyFile: " + companyFile + "\r\n";
         }
         headers += "X-AcctSyncConnectionMode: " + connectionMode + "\r\n";
         headers += "X-QBXMLVersion: " + qbxmlVersion + "\r\n";
         headers += "X-QBPOS: " + (GetPosMode() ? "True" : "False") + "\r\n";
         if (GetPosMode()) {
             headers += "X-QBPOSPractice: " + (GetPosPractice() ? "True" : "False") + "\r\n";
             headers += "X-QBPOSVersion: " + GetPosVersion() + "\r\n";
         }
         if (GetDelayAfterOpen() > 0) {
             headers += "X-DelayAfterOpen: " + GetDelayAfterOpen() + "\r\n";
         }
         // The MIC header carries Checksum.ComputeChecksum of the exact XML sent as the body.
         headers += "X-AcctSyncMIC: " + Checksum.ComputeChecksum(requestXml);
         if (authFlags != 0) {
             headers += "\r\nX-AcctSyncAuthFlags: " + authFlags;
         }
         headers += "\r\nX-AllowForceClose: " + (GetAllowForceClose() ? "True" : "False");
         request.XE(headers);
         if (recordFilePath != null && !recordFilePath.Equals("")) {
             request.h("RecordToFile=\"" + recordFilePath + "\"");
         }

         // The owner's firewall, proxy and local host/port settings are copied only when the owner
         // is a QuickBooksSession. Otherwise the request keeps its defaults.
         if (connector != null && connector is QuickBooksSession) {
             ((IConnectionSettings)request).lQ().t(((QuickBooksSession)(connector)).firewallHost);
             ((IConnectionSettings)request).lQ().x(((QuickBooksSession)(connector)).firewallPassword);
             ((IConnectionSettings)request).lQ().i(((QuickBooksSession)(connector)).firewallPort);
             ((IConnectionSettings)request).lQ().m(((QuickBooksSession)(connector)).firewallType);
             ((IConnectionSettings)request).lQ().s(((QuickBooksSession)(connector)).firewallUser);
             request.wO().g(((QuickBooksSession)(connector)).proxyAuthorization);
             request.wO().O(((QuickBooksSession)(connector)).proxyPassword);
             request.wO().f(((QuickBooksSession)(connector)).proxyPort);
             request.wO().u(((QuickBooksSession)(connector)).proxySsl);
             request.wO().t(((QuickBooksSession)(connector)).proxyServer);
             request.wO().d(((QuickBooksSession)(connector)).proxyUser);
             request.Mp(((QuickBooksSession)(connector)).localHost);
             request.MI(((QuickBooksSession)(connector)).localPort);
         }

         request.pD(StringUtil.dL(requestXml));
         request.XH(0);

         Notify("Posting data to Remote Connector.");
         if (IsDebugTrace()) {
             Notify(requestXml);
         }

         request.E(remoteUrl);
         Notify("Response received from Remote Connector.");
         
         byte[] response = request.lM();
         if (IsDebugTrace()) {
             Notify(StringUtil.dx(response));
         }

         // When the reply ends in CR LF, those two bytes are left out of the conversion. For
         // example, a 7-byte reply ending in 0x0D 0x0A converts only its first 5 bytes. POS and
         // non-POS replies use different conversions.
         if (response.Length > 1) {
             if (response[response.Length - 1] == 0x0A) {
                 if (response[response.Length - 2] == 0x0D) {
                     if (!GetPosMode())
                         return StringUtil.i(response, 0, response.Length - 2);
                     return StringUtil.n(response, 0, response.Length - 2);
                 }
             }
         }

         if (!GetPosMode())
             return StringUtil.dx(response);
         return StringUtil.dP(response);
      }

      catch(Exception ex) {
          string message = AccountingException.GetExceptionMessage(ex);
          string prefix = "517 Server Error: ";
          int index = message.IndexOf(prefix);
          if (index != -1) {
              message = StringUtil.g(message, 0, index) +
                      StringUtil.xv(message, index + prefix.Length);
          }
          LastError = message;
          return "Error: -4";
      }
   }

   /// <summary>
   /// Posts requestXml to postUrl and returns the reply body. The timeout comes from the owner's
   /// ali field and defaults to 30 when it is 0. The owner must be a QuickBooksSession here, since
   /// the cast at 754 is made without a check. Only AccountingException is caught.
   /// </summary>
   private string PostRequest() {

       HttpRequest request = null;

       try {
           if (IsDebugTrace()) {
               Notify("Posting Data.");
               Notify(requestXml);
           }

           request = new HttpRequest(this, new Object());
           request.pD(StringUtil.dL(requestXml));
           request.XH(0);

           int timeout = ((QuickBooksSession)(connector)).ali;
           request.ko(timeout != 0 ? timeout : 30);
           request.pZ("");
           if (recordFilePath != null && !recordFilePath.Equals("")) {
               request.h("RecordToFile=\"" + recordFilePath + "\"");
           }

           if (connector != null && connector is QuickBooksSession) {
               ((IConnectionSettings)request).lQ().t(((QuickBooksSession)(connector)).firewallHost);
               ((IConnectionSettings)request).lQ().x(((QuickBooksSession)(connector)).firewallPassword);
               ((IConnectionSettings)request).lQ().i(((QuickBooksSession)(connector)).firewallPort);
               ((IConnectionSettings)request).lQ().m(((QuickBooksSession)(connector)).firewallType);
               ((IConnectionSettings)request).lQ().s(((QuickBooksSession)(connector)).firewallUser);
               request.wO().g(((QuickBooksSession)(connector)).proxyAuthorization);
               request.wO().O(((QuickBooksSession)(connector)).proxyPassword);
               request.wO().f(((QuickBooksSession)(connector)).proxyPort);
               request.wO().u(((QuickBooksSession)(connector)).proxySsl);
               request.wO().t(((QuickBooksSession)(connector)).proxyServer);
               request.wO().d(((QuickBooksSession)(connector)).proxyUser);
           }

           request.E(postUrl);

           if (IsDebugTrace()) {
               Notify("Received Response.");
               Notify(StringUtil.dx(request.lM()));
           }

           return StringUtil.dx(request.lM());
       }

       catch (AccountingException ex) {
           string body = StringUtil.dx(request.lM());
           if (body.Length > 500) {
               body = StringUtil.g(body, 0, 500);
           }
           LastError = ex.GetErrorMessage() + ": " + body;
           return "Error: -4";
       }
   }
   
   /// <summary>
   /// Forwards the message as a signal to the owner, but only when the owner is a
   /// QuickBooksSession.
   /// </summary>
   public void ReportConnectorMessage(string message) {
       if (connector != null) {
           if (connector is QuickBooksSession) {
               ((QuickBooksSession)(connector)).NotifySignal(message);
           }
       }
   }
   
   /// <summary>
   /// accept is a one-element array used as an out flag. It is set true when the certificate
   /// matches trustedCertificate through StringUtil.g, or when any certificate is allowed. It is
   /// never set false here. The owner then receives the same array, so whatever it writes to
   /// accept[0] is what the caller sees.
   /// </summary>
   public void VerifyResponse(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
       if (trustedCertificate != null) {
           if (StringUtil.g(certificate, trustedCertificate)) {
               accept[0] = true;
           }
       }
       if (acceptAnyCertificate) {
           accept[0] = true;
       }
       
       if (connector != null) {
           if (connector is QuickBooksSession) {
               ((QuickBooksSession)(connector)).NotifyResponse(certificate, subject, issuer, status, accept);
           }
       }
   }
}


}
