/*
 * Runs requests against a local accounting request processor, or posts them over HTTP, on a
 * dedicated STA worker thread while the calling thread waits. A Submit method copies its inputs
 * into fields, starts a worker when none is running, sets pendingOperation and blocks in
 * WaitForCompletion. ProcessRequests picks up the code, dispatches to ExecuteRequest,
 * PostToRemoteConnector, OpenCompanyFile, CloseSession or PostRawRequest, stores result and clears
 * the code. Both threads coordinate through the syncRoot monitor given to the constructor. A
 * non-empty sessionTicket marks a persistent session: its worker keeps looping between calls, and
 * NeedsReconnect closes the session when the connection settings change.
 */
using System;

namespace QbXmlRequests
{
    /// <summary>
    /// Implements ILogSink and is handed to HttpRequestor in both HTTP paths. The per-request
    /// inputs live in fields because the worker thread reads them rather than receiving arguments.
    /// </summary>
    internal sealed class QuickBooksSession : ILogSink
    {
        /// <summary>
        /// The request body and the connection inputs below are written by a Submit method on the
        /// calling thread. The worker thread reads them after pendingOperation is set.
        /// </summary>
        private string request;
        private string appId;
        private string appName;
        private string companyFile;
        /// <summary>
        /// Output of the last dispatched operation, written by ProcessRequests and read by the
        /// Submit methods once WaitForCompletion returns.
        /// </summary>
        private string result;
        private string url;
        private string user;
        private string password;
        /// <summary>
        /// Set by Abort and cleared at the start of every Submit call; WaitForCompletion checks it
        /// to return a fixed error string instead of result.
        /// </summary>
        private bool aborted;
        private int timeout;
        private int interactionType;
        private int connectionMode;
        private int delayAfterClose;
        /// <summary>
        /// Null unless the constructor received a ComponentHost; logging, firewall, proxy and SSL
        /// settings are taken from it only when it is also a QbxmlMessage.
        /// </summary>
        private ComponentHost owner;
        /// <summary>
        /// Certificate bytes that CheckDigest accepts by exact byte comparison; null disables that
        /// comparison.
        /// </summary>
        private byte[] trustedCertificate;
        /// <summary>
        /// Monitor shared by the caller in WaitForCompletion and the worker in ProcessRequests; the
        /// parameterless constructor leaves it null.
        /// </summary>
        private object syncRoot;
        private System.Threading.Thread workerThread;
        /// <summary>
        /// Detail text of the last HTTP failure; the matching return value is only the short string
        /// "Error: -4".
        /// </summary>
        internal string LastError = "";
        private string qbxmlVersion = "";
        private string recordToFile = "";
        private string rawUrl = "";
        /// <summary>
        /// Sent as the User-Agent by PostToRemoteConnector when non-null and non-empty.
        /// </summary>
        private string userAgent = "Sample Integration Client - www.integration.example";
        /// <summary>
        /// Operation code for the worker: 0 idle, 1 ExecuteRequest, 2 PostToRemoteConnector, 3
        /// OpenCompanyFile, 4 CloseSession, 5 PostRawRequest. ProcessRequests resets it to 0 when
        /// the operation finishes.
        /// </summary>
        private int pendingOperation = 0;
        /// <summary>
        /// Passed to the processor's SetFlags on open and sent as X-AcctSyncAuthFlags when
        /// non-zero.
        /// </summary>
        private int authFlags = 0;
        /// <summary>
        /// Passed to the processor through SetReadOnly when a session is opened.
        /// </summary>
        private bool unattended = false;
        /// <summary>
        /// Encoded as 2 for umpOptional and 1 for umpRequired; see SetUserMessagePolicy.
        /// </summary>
        private int userMessagePolicy = 2;
        /// <summary>
        /// Encoded as 3 for not needed, 2 for optional and 1 for required; see
        /// SetPersonalDataPolicy.
        /// </summary>
        private int personalDataPolicy = 2;
        private bool isPos = false;
        /// <summary>
        /// Passed to the processor on open in POS mode and sent as X-QBPOSVersion.
        /// </summary>
        private string posVersion = "11";
        /// <summary>
        /// Passed to the processor in POS mode only when non-empty.
        /// </summary>
        private string computerName = "";
        private bool posPractice = false;
        private bool extendedMode = false;
        private bool acceptAnyCertificate = false;
        private int delayAfterOpen = 0;
        /// <summary>
        /// Keeps ProcessRequests looping. The Submit methods clear it after the operation, except
        /// when a session ticket is still open, so that the same worker serves the next request.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Current request processor. EnsureProcessor picks its kind, and OpenCompanyFile sets it
        /// to null when connecting or opening fails.
        /// </summary>
        private IRequestProcessor2 processor = null;
        /// <summary>
        /// Ticket returned by OpenCompany; empty means no open session. It controls whether a
        /// worker is started, whether a request closes its session afterwards, and whether
        /// CloseSession does anything.
        /// </summary>
        private string sessionTicket = "";
        /// <summary>
        /// Error text from the last OpenCompanyFile, returned by ExecuteRequest when opening fails.
        /// </summary>
        private string connectionError = "";
        /// <summary>
        /// The timeouts and expiries are in milliseconds of Environment.TickCount; an expiry of 0
        /// means no deadline.
        /// </summary>
        private int sessionTimeout = 0;
        private int sessionExpiry = 0;
        private int idleTimeout = 0;
        private int idleExpiry = 0;
        /// <summary>
        /// Leaves syncRoot and owner null. Monitor.Enter throws on a null object, so submitting
        /// requests needs the other constructor.
        /// </summary>
        public QuickBooksSession()
        {
            return;
        }
		
        public void SetAuthFlags(int value)
        {
            authFlags = value;
            return;
        }
		
        public int GetAuthFlags()
        {
            int value = authFlags;
            return value;
        }
		
        public void SetUnattended(bool value)
        {
            unattended = value;
            return;
        }
		
        public bool IsUnattended()
        {
            bool value = unattended;
            return value;
        }
		
        public void SetUserAgent(string value)
        {
            this.userAgent = value;
            return;
        }
		
        public string GetUserAgent()
        {
            string value = this.userAgent;
            return value;
        }
		
        /// <summary>
        /// Matches case-insensitively after ToLower: "umpOptional" sets 2 and "umpRequired" sets 1.
        /// Null becomes empty, and any unmatched value leaves the current policy unchanged.
        /// </summary>
        public void SetUserMessagePolicy(string value)
        {
            value = value == null?"":value.ToLower();
            bool flag = !value.Equals("umpoptional");
            if(!flag)
            {
                this.userMessagePolicy = 2;
            }
            else
            {
                flag = !value.Equals("umprequired");
                if(!flag)
                {
                    this.userMessagePolicy = 1;
                }
            }
        }
		
        /// <summary>
        /// Maps the code back to its name; any code other than 1 or 2 reads as umpOptional, the
        /// initial value.
        /// </summary>
        public string GetUserMessagePolicy()
        {
            string value;
            switch(this.userMessagePolicy)
            {
                case 2:
                {
                    value = "umpOptional";
                }
                break;
                case 1:
                {
                    value = "umpRequired";
                }
                break;
                default:
                {
                    value = "umpOptional";
                }
                break;
            }
            return value;
        }
		
        /// <summary>
        /// Case-insensitive like SetUserMessagePolicy: "pdpNotNeeded" is 3, "pdpOptional" 2 and
        /// "pdpRequired" 1. Null or unmatched values keep the current setting.
        /// </summary>
        public void SetPersonalDataPolicy(string value)
        {
            value = value == null?"":value.ToLower();
            bool flag = !value.Equals("pdpnotneeded");
            if(!flag)
            {
                personalDataPolicy = 3;
            }
            else
            {
                flag = !value.Equals("pdpoptional");
                if(!flag)
                {
                    personalDataPolicy = 2;
                }
                else
                {
                    flag = !value.Equals("pdprequired");
                    if(!flag)
                    {
                        personalDataPolicy = 1;
                    }
                }
            }
        }
		
        /// <summary>
        /// Unknown codes fall back to pdpOptional, the initial value.
        /// </summary>
        public string GetPersonalDataPolicy()
        {
            string value;
            switch(personalDataPolicy)
            {
                case 3:
                {
                    value = "pdpNotNeeded";
                }
                break;
                case 2:
                {
                    value = "pdpOptional";
                }
                break;
                case 1:
                {
                    value = "pdpRequired";
                }
                break;
                default:
                {
                    value = "pdpOptional";
                }
                break;
            }
            return value;
        }
		
        /// <summary>
        /// In POS mode EnsureProcessor uses ComRequestProcessor, OpenCompanyFile applies the POS
        /// settings, and the HTTP path adds the POS headers and POS decoding.
        /// </summary>
        public void SetPosMode(bool value)
        {
            isPos = value;
            return;
        }
		
        public bool IsPos()
        {
            bool value = isPos;
            return value;
        }
		
        public void SetPosVersion(string value)
        {
            posVersion = value;
            return;
        }
		
        public string GetPosVersion()
        {
            string value = posVersion;
            return value;
        }
		
        /// <summary>
        /// Applied on open in POS mode and sent as X-QBPOSPractice by PostToRemoteConnector.
        /// </summary>
        public void SetPosPractice(bool value)
        {
            this.posPractice = value;
            return;
        }
		
        public bool IsPosPractice()
        {
            bool value = this.posPractice;
            return value;
        }
		
        /// <summary>
        /// Milliseconds that OpenCompanyFile sleeps after a successful open; PostToRemoteConnector
        /// also sends it as X-DelayAfterOpen when positive.
        /// </summary>
        public int GetDelayAfterOpen()
        {
            int value = delayAfterOpen;
            return value;
        }
		
        public void SetDelayAfterOpen(int value)
        {
            delayAfterOpen = value;
            return;
        }
		
        /// <summary>
        /// When non-empty, both HTTP paths pass it to HttpRequestor through a RecordToFile config
        /// entry.
        /// </summary>
        public void SetRecordToFile(string value)
        {
            recordToFile = value;
            return;
        }
		
        public string GetRecordToFile()
        {
            string value = recordToFile;
            return value;
        }
		
        /// <summary>
        /// Stores the shared lock and the owner; SetOwner turns any owner that is not a
        /// ComponentHost into null.
        /// </summary>
        public QuickBooksSession(object lockObject, object ownerComponent)
        {
            syncRoot = lockObject;
            SetOwner(ownerComponent);
            return;
        }
		
        public string GetSessionTicket()
        {
            string value = sessionTicket;
            return value;
        }
		
        /// <summary>
        /// Resets pendingOperation to 0 before the thread exists, so callers must set the operation
        /// code after this call, or it is overwritten. The apartment state is set before Start,
        /// since a thread's apartment can only be chosen before it starts.
        /// </summary>
        private void StartWorker()
        {
            pendingOperation = 0;
            running = true;
            workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(ProcessRequests));
            workerThread.ApartmentState = System.Threading.ApartmentState.STA;
            workerThread.Start();
            return;
        }
		
        /// <summary>
        /// Blocks the caller until the worker clears pendingOperation, calling owner.DoEvents(100)
        /// on each pass while waiting. It pulses syncRoot first to wake a worker waiting on it.
        /// </summary>
        private string WaitForCompletion()
        {
            object lockObject = null;
            bool lockTaken = false;
            string text;
            bool flag;
            try
            {
                System.Threading.Monitor.Enter((lockObject = syncRoot), ref lockTaken);
                SyncUtil.Pulse(syncRoot);
                while(pendingOperation != 0)
                {
                    owner.DoEvents(100);
                }
            }
            finally
            {
                flag = !lockTaken;
                if(!flag)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            // After an Abort, the fixed error string replaces whatever result holds.
            flag = !aborted;
            if(!flag)
            {
                text = "Error: " + 12345;
            }
            else
            {
                text = result;
            }
            return text;
        }
		
        private void SetOwner(object ownerComponent)
        {
            bool flag = !(ownerComponent is ComponentHost);
            if(!flag)
            {
                owner = (ComponentHost)ownerComponent;
            }
            else
            {
                owner = null;
            }
        }
		
        /// <summary>
        /// Forwards a message only when the owner is a QbxmlMessage; otherwise the message is
        /// dropped.
        /// </summary>
        private void Log(string message)
        {
            bool flag = owner == null;
            if(!flag)
            {
                flag = !(owner is QbxmlMessage);
                if(!flag)
                {
                    ((QbxmlMessage)owner).Log(message);
                }
            }
        }
		
        /// <summary>
        /// True only when the owner is a QbxmlMessage whose ShouldLogData returns true; request and
        /// response bodies are logged only then.
        /// </summary>
        private bool LogsData()
        {
            bool value;
            bool flag = owner == null;
            if(!flag)
            {
                flag = !(owner is QbxmlMessage);
                if(!flag)
                {
                    value = ((QbxmlMessage)owner).ShouldLogData();
                }
                else
                {
                    value = false;
                }
            }
            else
            {
                value = false;
            }
            return value;
        }
		
        /// <summary>
        /// Posts requestXml to requestUrl through PostRawRequest on a fresh worker, then stops that
        /// worker. On failure the returned text is "Error: -4" and LastError holds the detail.
        /// </summary>
        public string SubmitRawRequest(string requestXml, string requestUrl)
        {
            aborted = false;
            request = requestXml;
            rawUrl = requestUrl;
            StartWorker();
            // Set after StartWorker because that call resets the code to 0.
            pendingOperation = 5;
            WaitForCompletion();
            // Ends the worker's loop; raw posts keep no session.
            running = false;
            string response = result;
            return response;
        }
		
        /// <summary>
        /// Copies every connector setting into fields, then runs PostToRemoteConnector on a fresh
        /// worker and stops it afterwards. No ticket or processor is involved in this path.
        /// </summary>
        public string SubmitRemoteConnectorRequest(string requestXml, int type, string connectorUrl, string connectorUser, string connectorPassword, int timeoutSeconds, string newAppId, string newAppName, string newCompanyFile, int mode, int delayClose, string version, byte[] certificate, bool acceptAny)
        {
            aborted = false;
            request = requestXml;
            interactionType = type;
            url = connectorUrl;
            user = connectorUser;
            password = connectorPassword;
            timeout = timeoutSeconds;
            appId = newAppId;
            appName = newAppName;
            companyFile = newCompanyFile;
            connectionMode = mode;
            delayAfterClose = delayClose;
            qbxmlVersion = version;
            trustedCertificate = certificate;
            acceptAnyCertificate = acceptAny;
            StartWorker();
            pendingOperation = 2;
            WaitForCompletion();
            running = false;
            string response = result;
            return response;
        }
		
        /// <summary>
        /// Runs a request against a local request processor and can keep the session open between
        /// calls. Type 101 maps to operation 3 (open the company file), 102 to operation 4 (close
        /// the session), and any other type to operation 1 (ExecuteRequest). For example, a call
        /// with 101 opens a session and leaves sessionTicket set, so a following call with type 0
        /// reuses the running worker and that ticket instead of starting a new thread.
        /// </summary>
        public string SubmitSessionRequest(string requestXml, int type, string newAppId, string newAppName, string newCompanyFile, int mode, bool extended, int delayClose, string version)
        {
            aborted = false;
            string response;
            // Runs before the fields are overwritten, because NeedsReconnect compares the new
            // arguments with the settings of the open session.
            bool flag = !NeedsReconnect(type, newAppId, newAppName, newCompanyFile, mode, version);
            if(!flag)
            {
                Log("Need to close old persistent connection.");
                // Runs on the calling thread while the old settings are still in place.
                CloseSession();
            }
            request = requestXml;
            interactionType = type;
            appId = newAppId;
            appName = newAppName;
            companyFile = newCompanyFile;
            connectionMode = mode;
            delayAfterClose = delayClose;
            qbxmlVersion = version;
            extendedMode = extended;
            // A worker only needs to start when no session is open; with a ticket, the worker from
            // the earlier call is still looping.
            flag = !sessionTicket.Equals("");
            if(!flag)
            {
                StartWorker();
            }
            flag = !(type == 101);
            if(!flag)
            {
                pendingOperation = 3;
            }
            else
            {
                flag = !(type == 102);
                if(!flag)
                {
                    pendingOperation = 4;
                }
                else
                {
                    pendingOperation = 1;
                }
            }
            WaitForCompletion();
            // Stops the worker only if no session remains, for example after a close or a failed
            // open; otherwise the worker keeps waiting for the next operation.
            flag = !sessionTicket.Equals("");
            if(!flag)
            {
                running = false;
            }
            response = result;
            return response;
        }
		
        /// <summary>
        /// Marks the call as aborted for WaitForCompletion and interrupts the worker thread, which
        /// raises ThreadInterruptedException there if it is blocked in a wait or sleep.
        /// </summary>
        public void Abort()
        {
            aborted = true;
            workerThread.Interrupt();
            return;
        }
		
        /// <summary>
        /// Worker loop: holds syncRoot, runs the pending operation if there is one, clears the
        /// code, then pulses and waits up to 100 ms so the caller can see the change. It checks
        /// running on each pass and returns once it is false.
        /// </summary>
        public void ProcessRequests()
        {
            object lockObject = null;
            bool lockTaken = false;
            bool flag;
            try
            {
                System.Threading.Monitor.Enter((lockObject = syncRoot), ref lockTaken);
                while(running)
                {
                    flag = pendingOperation == 0;
                    if(!flag)
                    {
                        switch(pendingOperation)
                        {
                            case 1:
                            {
                                result = ExecuteRequest();
                            }
                            break;
                            case 2:
                            {
                                result = PostToRemoteConnector();
                            }
                            break;
                            case 3:
                            {
                                result = OpenCompanyFile();
                            }
                            break;
                            case 4:
                            {
                                CloseSession();
                            }
                            break;
                            case 5:
                            {
                                result = PostRawRequest();
                            }
                            break;
                        }
                        // Cleared after every operation, unknown codes included; this is what ends
                        // the caller's wait in WaitForCompletion.
                        pendingOperation = 0;
                    }
                    SyncUtil.Pulse(syncRoot);
                    SyncUtil.Wait(syncRoot, 100);
                }
            }
            finally
            {
                flag = !lockTaken;
                if(!flag)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            return;
        }
		
        /// <summary>
        /// Chooses the processor kind. Outside POS mode the levels are 0 for none, 1 for
        /// LegacyRequestProcessor and 2 for ExtendedRequestProcessor. Level 2 is required when
        /// IsVersionAtLeast(qbxmlVersion, "3.0") holds or the version is empty; otherwise level 1
        /// is required. A processor is replaced only when its level is too low, and any open
        /// session is closed first. For example, no processor and an empty version give an
        /// ExtendedRequestProcessor, while an existing ExtendedRequestProcessor is kept whatever
        /// the version.
        /// </summary>
        private void EnsureProcessor()
        {
            int currentLevel;
            int requiredLevel;
            bool flag = isPos;
            if(!flag)
            {
                currentLevel = 0;
                flag = !(processor == null);
                if(!flag)
                {
                    currentLevel = 0;
                }
                else
                {
                    flag = !(processor is LegacyRequestProcessor);
                    if(!flag)
                    {
                        currentLevel = 1;
                    }
                    else
                    {
                        flag = !(processor is ExtendedRequestProcessor);
                        if(!flag)
                        {
                            currentLevel = 2;
                        }
                    }
                }
                requiredLevel = 1;
                flag = !QbxmlMessage.IsVersionAtLeast(qbxmlVersion, "3.0");
                if(!flag)
                {
                    requiredLevel = 2;
                }
                // An empty version requires level 2 regardless of the comparison above.
                flag = !(qbxmlVersion.Length == 0);
                if(!flag)
                {
                    requiredLevel = 2;
                }
                flag = currentLevel < requiredLevel;
                if(flag)
                {
                    // CloseSession returns at once when no ticket is open, so this call only
                    // affects a live session.
                    flag = processor == null;
                    if(!flag)
                    {
                        CloseSession();
                    }
                    flag = !(requiredLevel == 1);
                    if(!flag)
                    {
                        processor = new LegacyRequestProcessor();
                    }
                    else
                    {
                        flag = !(requiredLevel == 2);
                        if(!flag)
                        {
                            processor = new ExtendedRequestProcessor();
                        }
                    }
                }
            }
            else
            {
                // In POS mode only ComRequestProcessor is used. Any other kind is closed and
                // discarded before a new one is made, and an existing ComRequestProcessor is
                // reused.
                flag = processor == null || (processor is ComRequestProcessor);
                if(!flag)
                {
                    CloseSession();
                    processor = null;
                }
                flag = !(processor == null);
                if(!flag)
                {
                    processor = new ComRequestProcessor();
                }
            }
            return;
        }
		
        /// <summary>
        /// Decides whether the open session must be closed before a new request. No open ticket, or
        /// a close request (type 102), never needs it, while a change of application id,
        /// application name, company file or mode does. Outside POS mode it also compares the
        /// processor level with the level required, using the same rules as EnsureProcessor. This
        /// check reads the stored qbxmlVersion field rather than the version argument.
        /// </summary>
        private bool NeedsReconnect(int type, string newAppId, string newAppName, string newCompanyFile, int mode, string version)
        {
            int currentLevel;
            int requiredLevel;
            bool value;
            bool flag = !(sessionTicket.Length == 0);
            if(!flag)
            {
                value = false;
            }
            else
            {
                flag = !(type == 102);
                if(!flag)
                {
                    value = false;
                }
                else
                {
                    flag = newAppId.Equals(appId);
                    if(!flag)
                    {
                        value = true;
                    }
                    else
                    {
                        flag = newAppName.Equals(appName);
                        if(!flag)
                        {
                            value = true;
                        }
                        else
                        {
                            flag = newCompanyFile.Equals(companyFile);
                            if(!flag)
                            {
                                value = true;
                            }
                            else
                            {
                                flag = mode == connectionMode;
                                if(!flag)
                                {
                                    value = true;
                                }
                                else
                                {
                                    flag = isPos;
                                    if(!flag)
                                    {
                                        currentLevel = 0;
                                        flag = !(processor == null);
                                        if(!flag)
                                        {
                                            currentLevel = 0;
                                        }
                                        else
                                        {
                                            flag = !(processor is LegacyRequestProcessor);
                                            if(!flag)
                                            {
                                                currentLevel = 1;
                                            }
                                            else
                                            {
                                                flag = !(processor is ExtendedRequestProcessor);
                                                if(!flag)
                                                {
                                                    currentLevel = 2;
                                                }
                                            }
                                        }
                                        requiredLevel = 1;
                                        flag = !QbxmlMessage.IsVersionAtLeast(qbxmlVersion, "3.0");
                                        if(!flag)
                                        {
                                            requiredLevel = 2;
                                        }
                                        flag = !(qbxmlVersion.Length == 0);
                                        if(!flag)
                                        {
                                            requiredLevel = 2;
                                        }
                                        flag = currentLevel >= requiredLevel;
                                        if(!flag)
                                        {
                                            value = true;
                                        }
                                        else
                                        {
                                            value = false;
                                        }
                                    }
                                    else
                                    {
                                        value = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return value;
        }
		
        /// <summary>
        /// Sets each deadline to now plus its timeout, or to 0 when the timeout is not positive.
        /// For example, a sessionTimeout of 30000 gives an expiry 30 seconds after the current
        /// TickCount.
        /// </summary>
        private void ResetTimers()
        {
            bool flag = sessionTimeout <= 0;
            if(!flag)
            {
                sessionExpiry = System.Environment.TickCount + sessionTimeout;
            }
            else
            {
                sessionExpiry = 0;
            }
            flag = idleTimeout <= 0;
            if(!flag)
            {
                idleExpiry = System.Environment.TickCount + idleTimeout;
            }
            else
            {
                idleExpiry = 0;
            }
            return;
        }
		
        /// <summary>
        /// Opens a connection and then the company file on the current processor, applying the
        /// stored flags, policies and POS settings first. On success it returns "" with
        /// sessionTicket set. On failure it stores and returns "Error: " plus the processor's error
        /// code (and its message in POS mode), then drops the processor, so the next call creates a
        /// fresh one through EnsureProcessor.
        /// </summary>
        public string OpenCompanyFile()
        {
            EnsureProcessor();
            connectionError = "";
            processor.SetFlags(authFlags);
            processor.SetReadOnly(unattended);
            processor.SetUnattendedModePref(userMessagePolicy);
            processor.SetPersonalDataPref(personalDataPolicy);
            processor.SetExtendedMode(extendedMode);
            string applicationId;
            string response;
            bool flag = !isPos;
            if(!flag)
            {
                processor.SetVersion(posVersion);
                processor.SetPracticeMode(posPractice);
                flag = computerName.Length <= 0;
                if(!flag)
                {
                    processor.SetComputerName(computerName);
                }
            }
            applicationId = appId;
            // In POS mode an empty application id is replaced with a fixed default before
            // connecting; other modes pass the id as given.
            flag = !isPos || applicationId.Length != 0;
            if(!flag)
            {
                applicationId = "POSAppID";
            }
            processor.Connect(applicationId, appName);
            // Connect reports failure only through GetErrorCode, which is checked before the
            // company file is opened.
            flag = processor.GetErrorCode() == 0;
            if(!flag)
            {
                QuickBooksSession session = this;
                string message;
                if(!IsPos())
                {
                    message = "Error: " + processor.GetErrorCode();
                }
                else
                {
                    message = "Error: " + processor.GetErrorCode() + " " + processor.GetErrorMessage();
                }
                session.connectionError = message;
                // Only the processor reference is dropped here, since the connection itself did
                // not open.
                processor = null;
                response = connectionError;
            }
            else
            {
                Log("Connection to QuickBooks opened.");
                sessionTicket = processor.OpenCompany(companyFile, connectionMode);
                flag = processor.GetErrorCode() == 0;
                if(!flag)
                {
                    QuickBooksSession session = this;
                    string message;
                    if(!IsPos())
                    {
                        message = "Error: " + processor.GetErrorCode();
                    }
                    else
                    {
                        message = "Error: " + processor.GetErrorCode() + " " + processor.GetErrorMessage();
                    }
                    session.connectionError = message;
                    // Connect succeeded, so the connection is shut down before the processor is
                    // dropped.
                    processor.Shutdown();
                    processor = null;
                    response = connectionError;
                }
                else
                {
                    flag = delayAfterOpen <= 0;
                    if(!flag)
                    {
                        // Thread.Sleep takes milliseconds, so this pauses delayAfterOpen ms before
                        // the session is reported as open.
                        System.Threading.Thread.Sleep(delayAfterOpen);
                    }
                    Log("Session with company file opened.");
                    response = "";
                }
            }
            return response;
        }
		
        /// <summary>
        /// Closes the company with the current ticket, shuts the connection down, clears the ticket
        /// and both expiries, then waits delayAfterClose milliseconds if positive and resets the
        /// processor. It does nothing when no ticket is open.
        /// </summary>
        public void CloseSession()
        {
            bool flag = !sessionTicket.Equals("");
            if(!flag)
            {
                return;
            }
            connectionError = "";
            processor.CloseCompany(sessionTicket);
            Log("Session with company file closed.");
            processor.Shutdown();
            Log("Connection to QuickBooks closed.");
            sessionTicket = "";
            sessionExpiry = 0;
            idleExpiry = 0;
            flag = delayAfterClose <= 0;
            if(!flag)
            {
                System.Threading.Thread.Sleep(delayAfterClose);
            }
            processor.Reset();
            return;
        }
		
        /// <summary>
        /// Runs one request-processor operation chosen by interactionType on the worker thread.
        /// Without an open ticket it opens one first and closes it afterwards, so a single call
        /// works as a one-shot session; with a ticket it reuses the session and leaves it open. Any
        /// non-zero processor error code after the call turns the response into "Error: " plus that
        /// code.
        /// </summary>
        private string ExecuteRequest()
        {
            string response = "";
            // Captured before any open below: it is true only when this call has to create its own
            // session, and therefore also has to close it.
            bool closeAfter = sessionTicket.Equals("");
            string savedFile;
            string currentFile;
            int major;
            int minor;
            string text;
            // Type 106 reports whether the open company file differs from companyFile. It
            // temporarily clears companyFile, switches to type 1 and recurses to read the current
            // file name, then restores both fields. Slashes are normalised before comparing:
            // "C:/data/a" against "C:\data\a" compares equal and gives "0", and a different path
            // gives "1". An empty companyFile or an error from the inner call also gives "0".
            bool flag = !(interactionType == 106);
            if(!flag)
            {
                flag = companyFile.Length <= 0;
                if(!flag)
                {
                    savedFile = companyFile;
                    companyFile = "";
                    interactionType = 1;
                    currentFile = ExecuteRequest();
                    interactionType = 106;
                    companyFile = savedFile;
                    flag = currentFile.Contains("Error:");
                    if(!flag)
                    {
                        savedFile = savedFile.Replace('/', '\\');
                        currentFile = currentFile.Replace('/', '\\');
                        flag = currentFile.Equals(savedFile);
                        if(!flag)
                        {
                            text = "1";
                        }
                        else
                        {
                            text = "0";
                        }
                    }
                    else
                    {
                        text = "0";
                    }
                }
                else
                {
                    text = "0";
                }
            }
            else
            {
                flag = !(interactionType == 1);
                if(!flag)
                {
                    // Type 1 always opens with an empty company file name, so a file set by the
                    // caller is not used for this type.
                    companyFile = "";
                }
                EnsureProcessor();
                // Type 102 never opens a session here. Any other type opens one if no ticket
                // exists, and a failed open returns its error text immediately.
                flag = !sessionTicket.Equals("") || interactionType == 102;
                if(!flag)
                {
                    flag = OpenCompanyFile().Equals("");
                    if(!flag)
                    {
                        return connectionError;
                    }
                }
                Log("Posting data to QuickBooks request processor.");
                switch(interactionType)
                {
                    case 0:
                    {
                        flag = !LogsData();
                        if(!flag)
                        {
                            Log(request);
                        }
                        response = processor.SendRequest(sessionTicket, request);
                        ResetTimers();
                        // A one-shot session stays open when sessionTimeout is positive; the same
                        // check follows each type below.
                        flag = !closeAfter || !(sessionTimeout > 0);
                        if(!flag)
                        {
                            closeAfter = false;
                        }
                    }
                    break;
                    case 1:
                    {
                        response = processor.ReadValue(sessionTicket);
                        ResetTimers();
                        flag = !closeAfter || !(sessionTimeout > 0);
                        if(!flag)
                        {
                            closeAfter = false;
                        }
                    }
                    break;
                    case 103:
                    {
                        // Builds "major.minor" from GetStatus and GetResultCode, so 13 and 0 give
                        // "13.0". If either value is -1, a fixed message is returned instead.
                        major = processor.GetStatus();
                        minor = processor.GetResultCode();
                        flag = minor != -1 && !(major == -1);
                        if(!flag)
                        {
                            response = "Unable to determine Request Processor DLL version.";
                        }
                        else
                        {
                            response = major + "." + minor;
                        }
                        ResetTimers();
                        flag = !closeAfter || !(sessionTimeout > 0);
                        if(!flag)
                        {
                            closeAfter = false;
                        }
                    }
                    break;
                    case 104:
                    {
                        response = processor.ReadLines(sessionTicket);
                        ResetTimers();
                        flag = !closeAfter || !(sessionTimeout > 0);
                        if(!flag)
                        {
                            closeAfter = false;
                        }
                    }
                    break;
                    // Unlisted types send nothing and return an empty response, but the error
                    // check and the close below still run.
                    default:
                    {
                        response = "";
                    }
                    break;
                }
                Log("Response received from QuickBooks request processor.");
                // A non-zero error code overrides any response text from the switch.
                flag = processor.GetErrorCode() == 0;
                if(!flag)
                {
                    response = "Error: " + processor.GetErrorCode();
                }
                flag = !closeAfter;
                if(!flag)
                {
                    // Closed before the response is logged; with closeAfter false, the session and
                    // its worker stay alive for later calls.
                    CloseSession();
                }
                flag = !LogsData();
                if(!flag)
                {
                    Log(response);
                }
                text = response;
            }
            return text;
        }
		
        /// <summary>
        /// Sends the request to a remote connector over HTTP and decodes the reply. The settings
        /// travel as X- headers and the body is the request bytes; owner network settings are
        /// copied when the owner is a QbxmlMessage. Any exception becomes "Error: -4", with the
        /// message kept in LastError.
        /// </summary>
        private string PostToRemoteConnector()
        {
            HttpRequestor http;
            string headers;
            byte[] response;
            string message;
            string marker;
            int index;
            string text;
            bool flag;
            try
            {
                // Passes this instance together with a new lock object of its own.
                http = new HttpRequestor(this, new object());
                try
                {
                    // A QbSdkException from setting Accept is swallowed so that the post can still
                    // go ahead.
                    http.SetAccept("*");
                }
                catch(QbSdkException)
                {
                }
                http.SetUser(user);
                http.SetPassword(password);
                // A timeout of 0 falls back to 30.
                http.SetTimeout(timeout != 0?timeout:30);
                flag = userAgent == null || !(userAgent.Length > 0);
                if(!flag)
                {
                    http.SetUserAgent(userAgent);
                }
                // Each header line ends with CRLF except the X-AcctSyncMIC line, so the optional
                // auth-flags header starts with its own CRLF and the block never ends with a line
                // break.
                headers = "";
                headers += "X-AcctSyncVersion: 1.0.2\r\n";
                headers = headers + "X-AcctSyncInteractionType: " + interactionType + "\r\n";
                // The application id and company file headers are left out when null or empty; the
                // application name is always sent.
                flag = appId == null || appId.Equals("");
                if(!flag)
                {
                    headers = headers + "X-AcctSyncApplicationId: " + appId + "\r\n";
                }
                headers = headers + "X-AcctSyncApplicationName: " + appName + "\r\n";
                flag = companyFile == null || companyFile.Equals("");
                if(!flag)
                {
                    headers = headers + "X-AcctSyncCompanyFile: " + companyFile + "\r\n";
                }
                headers = headers + "X-AcctSyncConnectionMode: " + connectionMode + "\r\n";
                headers = headers + "X-QBXMLVersion: " + qbxmlVersion + "\r\n";
                // X-QBPOS is always sent as True or False; the practice and version headers follow
                // only in POS mode.
                headers = headers + "X-QBPOS: " + (IsPos()?"True":"False") + "\r\n";
                flag = !IsPos();
                if(!flag)
                {
                    headers = headers + "X-QBPOSPractice: " + (IsPosPractice()?"True":"False") + "\r\n";
                    headers = headers + "X-QBPOSVersion: " + GetPosVersion() + "\r\n";
                }
                flag = GetDelayAfterOpen() <= 0;
                if(!flag)
                {
                    headers = headers + "X-DelayAfterOpen: " + GetDelayAfterOpen() + "\r\n";
                }
                // Carries Checksum.ComputeChecksum of the request text, the same string that is
                // posted as the body below.
                headers = headers + "X-AcctSyncMIC: " + Checksum.ComputeChecksum(request);
                flag = authFlags == 0;
                if(!flag)
                {
                    headers = headers + "\r\nX-AcctSyncAuthFlags: " + authFlags;
                }
                http.SetOtherHeaders(headers);
                flag = recordToFile == null || recordToFile.Equals("");
                if(!flag)
                {
                    http.Config("RecordToFile=\"" + recordToFile + "\"");
                }
                // Firewall, proxy and SSL client settings come from the owner only when it is a
                // QbxmlMessage; otherwise none of them are set here.
                flag = owner == null || !(owner is QbxmlMessage);
                if(!flag)
                {
                    http.GetFirewall().SetAutoDetect(((QbxmlMessage)owner).FirewallAutoDetect);
                    http.GetFirewall().SetFirewallType(((QbxmlMessage)owner).FirewallType);
                    http.GetFirewall().SetHost(((QbxmlMessage)owner).FirewallHost);
                    http.GetFirewall().SetPassword(((QbxmlMessage)owner).FirewallPassword);
                    http.GetFirewall().SetPort(((QbxmlMessage)owner).FirewallPort);
                    http.GetProxy().SetAuthScheme(((QbxmlMessage)owner).ProxyAuthScheme);
                    http.GetProxy().SetAutoDetect(((QbxmlMessage)owner).ProxyAutoDetect);
                    http.GetProxy().SetPassword(((QbxmlMessage)owner).ProxyPassword);
                    http.GetProxy().SetPort(((QbxmlMessage)owner).ProxyPort);
                    http.GetProxy().SetServer(((QbxmlMessage)owner).ProxyServer);
                    http.GetProxy().SetUser(((QbxmlMessage)owner).ProxyUser);
                    http.SetSslClientCertificate(((QbxmlMessage)owner).SslClientCertificate);
                    http.SetSslProvider(((QbxmlMessage)owner).SslProvider);
                }
                http.SetPostData(StringUtil.GetBytes(request));
                http.SetStartByte(0L);
                Log("Posting data to Remote Connector.");
                flag = !LogsData();
                if(!flag)
                {
                    Log(request);
                }
                http.Post(url);
                Log("Response received from Remote Connector.");
                response = http.GetTransferredData();
                flag = !LogsData();
                if(!flag)
                {
                    Log(IsPos()?StringUtil.DecodePosString(response):StringUtil.DecodeString(response));
                }
                // A reply longer than one byte that ends in CR LF has those two bytes cut before
                // decoding, so a 10-byte reply ending "\r\n" decodes its first 8 bytes. Any other
                // reply is decoded whole. POS mode uses DecodePosString; other modes use
                // DecodeString.
                flag = response.Length <= 1;
                if(!flag)
                {
                    flag = !(response[response.Length - 1] == 10);
                    if(!flag)
                    {
                        flag = !(response[response.Length - 2] == 13);
                        if(!flag)
                        {
                            flag = IsPos();
                            if(!flag)
                            {
                                text = StringUtil.DecodeString(response, 0, response.Length - 2);
                            }
                            else
                            {
                                text = StringUtil.DecodePosString(response, 0, response.Length - 2);
                            }
                        }
                        else
                        {
                            text = IsPos()?StringUtil.DecodePosString(response):StringUtil.DecodeString(response);
                        }
                    }
                    else
                    {
                        text = IsPos()?StringUtil.DecodePosString(response):StringUtil.DecodeString(response);
                    }
                }
                else
                {
                    text = IsPos()?StringUtil.DecodePosString(response):StringUtil.DecodeString(response);
                }
            }
            catch(System.Exception ex)
            {
                // Removes the first "517 Server Error: " marker from the message, so "HTTP 517
                // Server Error: bad ticket" becomes "HTTP bad ticket". A message without the
                // marker is kept as is.
                message = QbSdkException.MessageOf(ex);
                marker = "517 Server Error: ";
                index = message.IndexOf(marker);
                flag = index == -1;
                if(!flag)
                {
                    message = StringUtil.Substring(message, 0, index) + StringUtil.Substring(message, index + marker.Length);
                }
                LastError = message;
                text = "Error: -4";
            }
            return text;
        }
		
        /// <summary>
        /// Posts the request unchanged to rawUrl, with no connector headers and an empty content
        /// type, and returns the decoded reply. On a QbSdkException it stores the exception message
        /// plus up to 500 characters of any received body in LastError and returns "Error: -4".
        /// </summary>
        private string PostRawRequest()
        {
            HttpRequestor http = null;
            int timeoutSeconds;
            string body;
            string text;
            bool flag;
            try
            {
                flag = !LogsData();
                if(!flag)
                {
                    Log("Posting Data.");
                    Log(request);
                }
                http = new HttpRequestor(this, new object());
                http.SetPostData(StringUtil.GetBytes(request));
                http.SetStartByte(0L);
                // The timeout comes from the owner's Timeout, and 0 falls back to 30.
                timeoutSeconds = ((QbxmlMessage)owner).Timeout;
                http.SetTimeout(timeoutSeconds != 0?timeoutSeconds:30);
                http.SetContentType("");
                flag = recordToFile == null || recordToFile.Equals("");
                if(!flag)
                {
                    http.Config("RecordToFile=\"" + recordToFile + "\"");
                }
                // The same firewall and proxy settings are copied as in PostToRemoteConnector; SSL
                // client settings are not set on this path.
                flag = owner == null || !(owner is QbxmlMessage);
                if(!flag)
                {
                    http.GetFirewall().SetAutoDetect(((QbxmlMessage)owner).FirewallAutoDetect);
                    http.GetFirewall().SetFirewallType(((QbxmlMessage)owner).FirewallType);
                    http.GetFirewall().SetHost(((QbxmlMessage)owner).FirewallHost);
                    http.GetFirewall().SetPassword(((QbxmlMessage)owner).FirewallPassword);
                    http.GetFirewall().SetPort(((QbxmlMessage)owner).FirewallPort);
                    http.GetProxy().SetAuthScheme(((QbxmlMessage)owner).ProxyAuthScheme);
                    http.GetProxy().SetAutoDetect(((QbxmlMessage)owner).ProxyAutoDetect);
                    http.GetProxy().SetPassword(((QbxmlMessage)owner).ProxyPassword);
                    http.GetProxy().SetPort(((QbxmlMessage)owner).ProxyPort);
                    http.GetProxy().SetServer(((QbxmlMessage)owner).ProxyServer);
                    http.GetProxy().SetUser(((QbxmlMessage)owner).ProxyUser);
                }
                http.Post(rawUrl);
                flag = !LogsData();
                if(!flag)
                {
                    Log("Received Response.");
                    Log(StringUtil.DecodeString(http.GetTransferredData()));
                }
                text = StringUtil.DecodeString(http.GetTransferredData());
            }
            catch(QbSdkException ex)
            {
                body = StringUtil.DecodeString(http.GetTransferredData());
                // The body is cut to its first 500 characters, so a 2000-character error page
                // keeps characters 0 to 499.
                flag = body.Length <= 500;
                if(!flag)
                {
                    body = StringUtil.Substring(body, 0, 500);
                }
                LastError = ex.GetMessage() + ": " + body;
                text = "Error: -4";
            }
            return text;
        }
		
        /// <summary>
        /// Status messages passed to this method are ignored.
        /// </summary>
        public void ReportStatus(string message)
        {
        }
		
        /// <summary>
        /// Certificate check: accept[0] is set true when the presented bytes exactly match
        /// trustedCertificate, or when acceptAnyCertificate is on. Otherwise it is left as the
        /// caller set it, because this method never sets it to false.
        /// </summary>
        public void CheckDigest(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            bool flag = trustedCertificate == null;
            if(!flag)
            {
                flag = !(StringUtil.BytesEqual(certificate, trustedCertificate));
                if(!flag)
                {
                    accept[0] = true;
                }
            }
            flag = !acceptAnyCertificate;
            if(!flag)
            {
                accept[0] = true;
            }
        }
    }
}
