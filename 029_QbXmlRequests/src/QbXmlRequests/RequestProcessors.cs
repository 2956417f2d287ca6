/*
 * Three processors implement the same IRequestProcessor2 contract over different COM
 * request-processor objects, so callers can drive any of them with one call sequence. Connect
 * creates the COM object and stores it in _rp, and every later call (OpenCompany, SendRequest, the
 * read methods, CloseCompany, Shutdown) goes through _rp, so Connect has to come first. A
 * COMException from a forwarded call is caught and stored as an error code, and the method returns
 * an empty string or -1, so callers check GetErrorCode after each step. ComRequestProcessor opens
 * a company with a text connection string built from a computer name, a version and a practice
 * flag; LegacyRequestProcessor and ExtendedRequestProcessor map an integer mode to a DataFormat,
 * and ExtendedRequestProcessor also pushes stored authorization preferences into the COM settings
 * object during Connect.
 */
using System;
using System.Runtime.InteropServices;

namespace QbXmlRequests
{
    /// <summary>
    /// Adapter whose OpenCompany sends one semicolon-separated connection string, so the computer
    /// name and version held here must be valid before OpenCompany. It is the only processor of the
    /// three that keeps the COM message text for GetErrorMessage.
    /// </summary>
    sealed class ComRequestProcessor : IRequestProcessor2
    {
        /// <summary>
        /// Last failure code: a COM HRESULT, -1 for an unexpected exception or -2 for a failed
        /// interface cast. A later successful call does not clear it; only Reset does.
        /// </summary>
        private int _errnum;
        private string _errmsg;
        private bool _IsPractice;
        /// <summary>
        /// COM interface assigned in Connect; every forwarded call below goes through it.
        /// </summary>
        private IComRequestProcessor _rp;
        /// <summary>
        /// Version written into the connection string. It starts empty, so OpenCompany throws until
        /// SetVersion supplies a value.
        /// </summary>
        private string qbVer = "";
        /// <summary>
        /// Sent as the Computer Name part of the connection string, not as the application name
        /// given to Connect.
        /// </summary>
        private string _appName = "";

        public ComRequestProcessor()
        {
            this._errnum = 0;
            // Defaults to this machine's name so OpenCompany works without SetComputerName;
            // SetComputerName can replace it, and an empty value makes OpenCompany throw.
            this._appName = System.Environment.MachineName;
        }

        public void Reset()
        {
            // Clears the error number so that a failure in a following call can be told apart from
            // earlier ones.
            this._errnum = 0;
        }

        public void Connect(string AppID, string AppName)
        {
            RequestProcessorComObject sph_hrp;

            // Creation, cast and connect sit in separate try blocks so each stage records its own
            // code and the method returns before the next stage when one fails.
            try
            {
                sph_hrp = new RequestProcessorComObject();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
                return;
            }
            catch (Exception)
            {
                // Any non-COM exception while creating the object is recorded as -1, and _errmsg
                // is not changed here.
                this._errnum = -1;
                return;
            }

            try
            {
                this._rp = (IComRequestProcessor)sph_hrp;
            }
            catch (InvalidCastException)
            {
                // A failed cast records -2 and returns; _rp is not assigned by this call.
                this._errnum = -2;
                return;
            }

            try
            {
                // Failures of the connect itself are caught below and not rethrown, so Connect
                // returns normally even on failure and the caller has to check GetErrorCode.
                this._rp.Connect(AppID, AppName);
            }
            catch (InvalidCastException)
            {
                this._errnum = -2;
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
            }
            catch (Exception)
            {
                this._errnum = -1;
                this._errmsg = "Unknown Error.";
            }
        }

        public string OpenCompany(string fn_str, int fm_int)
        {
            try
            {
                // Both checks throw QbSdkException, which the COMException catch does not handle,
                // so a missing name or version reaches the caller as an exception rather than as a
                // stored code.
                if (string.IsNullOrEmpty(this._appName))
                {
                    throw new QbSdkException(701, "Can't get computer name, please set the value manually.");
                }

                if (string.IsNullOrEmpty(this.qbVer))
                {
                    throw new QbSdkException(701, "Please set QuickBooks POS version number.");
                }

                string connStr = "";
                // Example: name PC1, company store1, version v1 and practice on give "Computer
                // Name=PC1;Company Data=store1;Version=v1;Practice=Yes"; with practice off, the
                // last part is left out.
                if (this._IsPractice)
                {
                    connStr = string.Format("Computer Name={0};Company Data={1};Version={2};Practice=Yes", this._appName, fn_str, this.qbVer);
                }
                else
                {
                    connStr = string.Format("Computer Name={0};Company Data={1};Version={2}", this._appName, fn_str, this.qbVer);
                }

                // Returns whatever the COM OpenCompany returns; on a COM failure the caller gets
                // an empty string and the stored code and message.
                return this._rp.OpenCompany(connStr);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Forwards stan and the request XML unchanged; a COM failure gives an empty string, so
        /// only GetErrorCode shows whether the call failed.
        /// </summary>
        public string SendRequest(string stan, string reqxmlstr)
        {
            try
            {
                return this._rp.SendRequest(stan, reqxmlstr);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// CloseCompany and Shutdown return nothing, so their failures show only through the stored
        /// error fields.
        /// </summary>
        public void CloseCompany(string stan)
        {
            try
            {
                this._rp.CloseCompany(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
            }
        }

        public void Shutdown()
        {
            try
            {
                this._rp.Shutdown();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
            }
        }

        public string ReadValue(string stan)
        {
            try
            {
                return this._rp.ReadValue(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// On a COM failure, GetStatus and GetResultCode store the code and message and return -1.
        /// </summary>
        public Int16 GetStatus()
        {
            try
            {
                return this._rp.GetStatus();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
                return -1;
            }
        }

        public Int16 GetResultCode()
        {
            try
            {
                return this._rp.GetResultCode();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Joins the lines from the COM object, ending each with a newline: ["a", "b"] becomes
        /// "a\nb\n". A null or empty array gives an empty string, as does a COM failure.
        /// </summary>
        public string ReadLines(string stan)
        {
            string str="";

            string[] conns=null;

            try
            {
                conns = this._rp.ReadLines(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                this._errmsg = ex.Message;
                return "";
                
            }

            if (conns != null)
            {
                for (int i = 0; i < conns.Length; i++)
                {
                    str = str + conns[i]+'\n';
                }
            }

            return str;
        }

        /// <summary>
        /// This processor has no authorization settings: the setters keep nothing, and the getters
        /// return fixed values (flags 0, read-only false, unattended and personal-data preference
        /// 2, extended false) that equal ExtendedRequestProcessor's initial field values.
        /// </summary>
        public void SetFlags(int value)
        {
           
        }

        public int GetFlags()
        {
            int ret = 0;
            return ret;
        }

        public bool IsReadOnly()
        {
            bool ret = false;
            return ret;
        }

        public void SetReadOnly(bool value)
        {
            
        }

        /// <summary>
        /// 2 is the value ExtendedRequestProcessor translates to UnattendedMode.Required.
        /// </summary>
        public int GetUnattendedModePref()
        {
            int ret = 2;
            return ret;
        }

        public void SetUnattendedModePref(int value)
        {
            
        }

        public int GetPersonalDataPref()
        {
            int ret = 2;
            return ret;
        }

        public void SetPersonalDataPref(int value)
        {
            
        }

        public bool IsExtendedMode()
        {
            bool ret = false;
            return ret;
        }

        public void SetExtendedMode(bool value)
        {

        }

        /// <summary>
        /// Replaces the machine-name default; OpenCompany checks only that the value is non-empty
        /// before placing it in the connection string.
        /// </summary>
        public void SetComputerName(string value)
        {
            this._appName = value;
        }

        public string GetComputerName()
        {
            string ret = this._appName;
            return ret;
        }

        /// <summary>
        /// Needs a non-empty value before OpenCompany, which otherwise throws QbSdkException 701.
        /// </summary>
        public void SetVersion(string value)
        {
            this.qbVer = value;
        }

        public string GetVersion()
        {
            string ret = this.qbVer;
            return ret;
        }

        public bool IsPracticeMode()
        {
            bool ret = this._IsPractice;
            return ret;
        }

        /// <summary>
        /// When true, OpenCompany appends ";Practice=Yes" to the connection string.
        /// </summary>
        public void SetPracticeMode(bool value)
        {
            this._IsPractice = value;
        }

        /// <summary>
        /// Holds the COM text of the most recent failure that carried one; Connect sets "Unknown
        /// Error." for an unexpected connect exception, while a -2 or a creation -1 leaves the
        /// earlier text in place.
        /// </summary>
        public string GetErrorMessage()
        {
            string ret = this._errmsg;
            return ret;
        }

        public int GetErrorCode()
        {
            int ret = this._errnum;
            return ret;
        }
    
    }


    /// <summary>
    /// Adapter over the legacy COM object that keeps only an error number; the computer-name,
    /// version, practice and authorization setters keep nothing, and GetErrorMessage returns a
    /// fixed notice.
    /// </summary>
    sealed class LegacyRequestProcessor : IRequestProcessor2
    {
        private int _errnum;
        private ILegacyRequestProcessor _rp;

        public LegacyRequestProcessor ()
        {
            this._errnum = 0;
        }

        public void Reset()
        {
            this._errnum = 0;
        }



        /// <summary>
        /// Creation, cast and connect share one try block, so the first step that fails sets the
        /// code: a COM error gives its HRESULT, a failed cast -2, anything else -1.
        /// </summary>
        public void Connect(string AppID, string AppName)
        {
            try
            {
                LegacyRequestProcessorObject sph_hrp = new LegacyRequestProcessorObject();
                this._rp = (ILegacyRequestProcessor)sph_hrp;
                this._rp.Connect(AppID, AppName);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
            }
            catch (InvalidCastException)
            {
                this._errnum = -2;
            }
            catch (Exception)
            {
                this._errnum = -1;
            }
        }

        public string OpenCompany(string fn_str, int fm_int)
        {
          
            try
            {
                // 1 selects SingleUser, 2 MultiUser, and any other value, including 0 or a
                // negative number, DoNotCare.
                switch (fm_int)
                {
                    case 1:
                        return this._rp.OpenCompany(fn_str, DataFormat.SingleUser);
                    case 2:
                        return this._rp.OpenCompany(fn_str, DataFormat.MultiUser);
                    default:
                        return this._rp.OpenCompany(fn_str, DataFormat.DoNotCare);
                }
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
            }
        }

        /// <summary>
        /// COM failures set only the number here; no message is kept.
        /// </summary>
        public string SendRequest(string stan, string reqxmlstr)
        {
            try
            {
                return this._rp.SendRequest(stan, reqxmlstr);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
            }
        }

        public void CloseCompany(string stan)
        {
            try
            {
                this._rp.CloseCompany(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
            }
        }

        public void Shutdown()
        {
            try
            {
                this._rp.Shutdown();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
            }
        }

        public string ReadValue(string stan)
        {
            try
            {
                return this._rp.ReadValue(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
            }
        }

        public Int16 GetStatus()
        {
            try
            {
                return this._rp.GetStatus();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return -1;
            }
        }

        public Int16 GetResultCode()
        {
            try
            {
                return this._rp.GetResultCode();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return -1;
            }
        }
        /// <summary>
        /// Same joining as ComRequestProcessor.ReadLines: each element followed by '\n', and a null
        /// array gives an empty string.
        /// </summary>
        public string ReadLines(string stan)
        {
            string str="";
            string[] conns = null;

            try
            {
                conns = this._rp.ReadLines(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
                
            }

            if (conns != null)
            {
                for (int i = 0; i < conns.Length; i++)
                {
                    str = str + conns[i]+'\n';
                }
            }

            return str;
        }

        /// <summary>
        /// The legacy object gets no authorization settings; setters keep nothing and getters
        /// return the same fixed values as ComRequestProcessor.
        /// </summary>
        public void SetFlags(int value)
        {
            
        }

        public int GetFlags()
        {
            int ret = 0;
            return ret;
        }

        public bool IsReadOnly()
        {
            bool ret = false;
            return ret;
        }

        public void SetReadOnly(bool value)
        {
           
        }

        public int GetUnattendedModePref()
        {
            int ret = 2;
            return ret;
        }

        public void SetUnattendedModePref(int value)
        {
           
        }

        public int GetPersonalDataPref()
        {
            int ret = 2;
            return ret;
        }

        public void SetPersonalDataPref(int value)
        {
            
        }

        /// <summary>
        /// OpenCompany here takes a file name and a mode, so the connection-string settings are not
        /// kept; the getters return empty strings or false.
        /// </summary>
        public void SetComputerName(string value)
        {
            
        }

        public string GetComputerName()
        {
            string ret = "";
            return ret;
        }

        public void SetVersion(string value)
        {

        }

        public string GetVersion()
        {
            string ret = "";
            return ret;
        }

        public bool IsPracticeMode()
        {
            bool ret = false;
            return ret;
        }

        public void SetPracticeMode(bool value)
        {
            
        }

        public bool IsExtendedMode()
        {
            bool ret = false;
            return ret;
        }

        public void SetExtendedMode(bool value)
        {
           
        }

        /// <summary>
        /// Same text for every failure, because no message is captured; GetErrorCode gives the
        /// actual code.
        /// </summary>
        public string GetErrorMessage()
        {
            string ret = "Error messages not supported by RequestProcessor object.";
            return ret;
        }

        public int GetErrorCode()
        {
            int ret = this._errnum;
            return ret;
        }

    }

    /// <summary>
    /// Adapter over the extended COM object that stores authorization preferences and an open-only
    /// switch and applies them inside Connect, so SetFlags, SetReadOnly, SetUnattendedModePref,
    /// SetPersonalDataPref and SetExtendedMode change the connection only when called before
    /// Connect.
    /// </summary>
    sealed class ExtendedRequestProcessor : IRequestProcessor2
    {
        private int _errnum;
        private IRequestProcessorCore _rp;


        /// <summary>
        /// Authorization flags for the settings object; 0 means Connect sends none.
        /// </summary>
        private int _authFlags=0;
        private bool _isReadOnly = false;
        /// <summary>
        /// Integer code translated in Connect: 1 becomes PreferredButNotRequired, 2 and any other
        /// value Required.
        /// </summary>
        private int _unattModePreference = 2;
        /// <summary>
        /// Integer code translated in Connect: 3 becomes Default, 1 Needed, 2 and any other value
        /// NotNeeded.
        /// </summary>
        private int _personalDataPreference = 2;

        /// <summary>
        /// Set through SetExtendedMode; when true and the object implements
        /// IExtendedRequestProcessor, Connect passes ConnectionFlags.OpenOnly.
        /// </summary>
        private bool _openOnly = false;

        public ExtendedRequestProcessor()
        {
            this._errnum = 0;
        }

        public void Reset()
        {
            this._errnum = 0;
        }


        public void Connect(string AppID, string AppName)
        {
            ExtendedRequestProcessorObject sph_hrp;

            // Creation and cast are checked separately, as in ComRequestProcessor, so each records
            // its own code and Connect stops before touching the settings.
            try
            {
                 sph_hrp= new ExtendedRequestProcessorObject();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return;
            }
            catch (Exception)
            {
                this._errnum = -1;
                return;
            }

            try
            {
               this._rp = (IRequestProcessorCore)sph_hrp;
            }
            catch (InvalidCastException)
            {
                this._errnum = -2;
                return;
            }

            IExtendedRequestProcessor irp2;

            // Preferences are applied only when the object implements IExtendedRequestProcessor
            // and its settings implement IAuthSettings; otherwise they are skipped and the plain
            // connect below still runs.
            if (this._rp is IExtendedRequestProcessor)
            {
                irp2 = (IExtendedRequestProcessor)this._rp;
                ISettingsProvider settings = irp2.GetSettings();
                IAuthSettings auth = null;

                if (settings is IAuthSettings)
                {
                    auth = (IAuthSettings)settings;
                }

                if (auth != null)
                {
                    // Unlike the rest of Connect, a failure while applying a preference throws
                    // QbSdkException 701 out of Connect instead of setting _errnum, and the
                    // connect step is not reached.
                    try
                    {
                        // A zero value is not sent, so the settings object keeps whatever flags it
                        // already had.
                        if (this.GetFlags() != 0)
                        {
                            auth.PutAuthFlags(this.GetFlags());
                        }
                    }
                    catch (COMException)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support AuthFlags.");
                        
                    }
                    catch (Exception)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support AuthFlags.");
                    }

                    try
                    {
                        // Read-only is always sent, including the default false.
                        auth.PutIsReadOnly(this.IsReadOnly());
                    }
                    catch (COMException)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support PutIsReadOnly.");
                    }
                    catch (Exception)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support PutIsReadOnly.");
                    }

                    try
                    {
                        // Example: SetUnattendedModePref(1) sends PreferredButNotRequired; 5 falls
                        // to the default branch and sends Required, the same as 2.
                        switch (this.GetUnattendedModePref())
                        {
                            case 2:
                                auth.PutUnattendedModePref(UnattendedMode.Required);
                                break;
                            case 1:
                                auth.PutUnattendedModePref(UnattendedMode.PreferredButNotRequired);
                                break;
                            default:
                                auth.PutUnattendedModePref(UnattendedMode.Required);
                                break;
                        }
                    }
                    catch (COMException)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support PutUnattendedModePref.");
                    }
                    catch (Exception)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support PutUnattendedModePref.");
                    }

                    try
                    {
                        // Example: the default 2 sends NotNeeded, and SetPersonalDataPref(3) sends
                        // Default.
                        switch (this.GetPersonalDataPref())
                        {
                            case 3:
                                auth.PutPersonalDataPref(PersonalDataPref.Default);
                                break;
                            case 2:
                                auth.PutPersonalDataPref(PersonalDataPref.NotNeeded);
                                break;
                            case 1:
                                auth.PutPersonalDataPref(PersonalDataPref.Needed);
                                break;
                            default:
                                auth.PutPersonalDataPref(PersonalDataPref.NotNeeded);
                                break;
                        }
                    }
                    catch (COMException)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support PutPersonalDataPref.");
                    }
                    catch (Exception)
                    {
                        throw new QbSdkException(701, "The current Request Processor does not support PutPersonalDataPref.");
                    }
                }
            }

            try
            {
                // The open-only connect needs the extended interface; without it the plain Connect
                // runs even when _openOnly is true.
                if (this._rp is IExtendedRequestProcessor && this._openOnly)
                {
                    irp2 = (IExtendedRequestProcessor)this._rp;
                    irp2.Connect(AppID, AppName, ConnectionFlags.OpenOnly);
                }
                else
                {
                    this._rp.Connect(AppID, AppName);
                }
            }
            catch (InvalidCastException)
            {
                this._errnum = -2;
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
            }
            catch (Exception)
            {
                this._errnum = -1;
            }
        }

        /// <summary>
        /// Same mapping as LegacyRequestProcessor: 1 is SingleUser, 2 MultiUser, anything else
        /// DoNotCare.
        /// </summary>
        public string OpenCompany(string fn_str, int fm_int)
        {
            try
            {
                switch (fm_int)
                {
                    case 1:
                        return this._rp.OpenCompany(fn_str, DataFormat.SingleUser);
                    case 2:
                        return this._rp.OpenCompany(fn_str, DataFormat.MultiUser);
                    default:
                        return this._rp.OpenCompany(fn_str, DataFormat.DoNotCare);
                }
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
            }
        }

        /// <summary>
        /// COM failures set only the number and return an empty string.
        /// </summary>
        public string SendRequest(string stan, string reqxmlstr)
        {
            try
            {
                return this._rp.SendRequest(stan, reqxmlstr);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
            }
        }

        public void CloseCompany(string stan)
        {
            try
            {
                this._rp.CloseCompany(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
            }
        }

        public void Shutdown()
        {
            try
            {
                this._rp.Shutdown();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
            }
        }

        public string ReadValue(string stan)
        {
            try
            {
                return this._rp.ReadValue(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
            }
        }

        public Int16 GetStatus()
        {
            try
            {
                return this._rp.GetStatus();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return -1;
            }
        }

        public Int16 GetResultCode()
        {
            try
            {
                return this._rp.GetResultCode();
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return -1;
            }
        }

        /// <summary>
        /// Same joining as the other processors: each element followed by '\n', null array gives an
        /// empty string.
        /// </summary>
        public string ReadLines(string stan)
        {
            string str="";
            string[] conns = null;

            try
            {
                conns = this._rp.ReadLines(stan);
            }
            catch (COMException ex)
            {
                this._errnum = ex.ErrorCode;
                return "";
                
            }

            if (conns != null)
            {
                for (int i = 0; i < conns.Length; i++)
                {
                    str = str + conns[i]+'\n';
                }
            }

            return str;
        }

        /// <summary>
        /// Only stored; it reaches the COM settings at the next Connect, and only when nonzero.
        /// </summary>
        public void SetFlags(int value)
        {
            this._authFlags = value;
        }

        public int GetFlags()
        {
            int ret = this._authFlags;
            return ret;
        }

        public bool IsReadOnly()
        {
            bool ret = this._isReadOnly;
            return ret;
        }

        /// <summary>
        /// Stored for Connect, which always sends it when the settings object supports
        /// IAuthSettings.
        /// </summary>
        public void SetReadOnly(bool value)
        {
            this._isReadOnly = value;
        }

        public int GetUnattendedModePref()
        {
            int ret = _unattModePreference;
            return ret;
        }

        /// <summary>
        /// Any integer is accepted here; Connect maps codes other than 1 and 2 to Required.
        /// </summary>
        public void SetUnattendedModePref(int value)
        {
            this._unattModePreference = value;
        }

        public int GetPersonalDataPref()
        {
            int ret = _personalDataPreference;
            return ret;
        }

        /// <summary>
        /// Any integer is accepted here; Connect maps codes other than 1, 2 and 3 to NotNeeded.
        /// </summary>
        public void SetPersonalDataPref(int value)
        {
            this._personalDataPreference = value;
        }

        /// <summary>
        /// This processor keeps no connection-string settings; these setters store nothing and the
        /// getters return empty strings or false.
        /// </summary>
        public void SetComputerName(string value)
        {

        }

        public string GetComputerName()
        {
            string ret = "";
            return ret;
        }

        public void SetVersion(string value)
        {

        }

        public string GetVersion()
        {
            string ret = "";
            return ret;
        }

        public bool IsPracticeMode()
        {
            bool ret = false;
            return ret;
        }

        public void SetPracticeMode(bool value)
        {

        }

        /// <summary>
        /// Reports the open-only switch that Connect reads.
        /// </summary>
        public bool IsExtendedMode()
        {
            bool ret = this._openOnly;
            return ret;
        }

        /// <summary>
        /// Turns on the ConnectionFlags.OpenOnly connect; has effect only before Connect.
        /// </summary>
        public void SetExtendedMode(bool value)
        {
            this._openOnly = value;
        }

        /// <summary>
        /// Same text for every failure, because no message is captured; GetErrorCode gives the
        /// actual code.
        /// </summary>
        public string GetErrorMessage()
        {
            string ret = "Error messages not supported by RequestProcessor object.";
            return ret;
        }

        /// <summary>
        /// Returns the last stored code; preference failures in Connect are thrown rather than
        /// stored here.
        /// </summary>
        public int GetErrorCode()
        {
            int ret = this._errnum;
            return ret;
        }

    }



}
