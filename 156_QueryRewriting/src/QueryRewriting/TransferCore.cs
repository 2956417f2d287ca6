/*
 * Holds the shared settings and plumbing for a request-based transfer: encryption, key derivation,
 * compression, fragment size, byte ranges and progress, plus the local file or the upload and
 * download streams they act on. RunTransfer prepares download targets, TransferFragments feeds
 * uploads piece by piece, ExecuteRequest sends a request and routes body text to the abstract
 * handlers, and CompleteDownload or CleanupTransfer finish and reset. Encryption and compression
 * run either through wrapper streams or afterwards through TransformFile on a DownloadTempFile.
 * Events from the base type pass through the Notify methods into UpdateProgress, which turns
 * counts into throttled percent events for the optional IBoxRequestHandler.
 */
using System;
using System.IO;
using System.Text;
namespace QueryRewriting
{
    /// <summary>
    /// Most state is protected internal, so subclasses read and write fields such as
    /// EncryptionAlgorithm or StartByte directly; the Set methods only add range checks and side
    /// effects, which a direct field write skips.
    /// </summary>
    internal abstract class TransferCore : IProviderConnection
    {
        /// <summary>
        /// Set to true by Initialize; within this class it is only read and written through the
        /// AccumulatePages option in ApplyOption.
        /// </summary>
        protected internal bool AccumulatePages;
        /// <summary>
        /// When true, NotifyData calls IJ() on each data event unless the status read from Nb(fav)
        /// starts with 4 or 5; a failing Nb call leaves the status empty, which still leads to
        /// IJ().
        /// </summary>
        bool allowTransferEventOnly;
        /// <summary>
        /// RunTransfer hands this value to RX through ResumeFromOffset(true), while CleanupTransfer
        /// and Restart hand 0 instead; it is read and written as the TransferredDataLimit option.
        /// </summary>
        protected internal long TransferredDataLimit;
        /// <summary>
        /// Cipher id from 0 to 12 that CreateSymmetricAlgorithm maps to an algorithm name; ids 6,
        /// 11 and 12 are run without holding back a block in TransformStream.
        /// </summary>
        protected internal int EncryptionAlgorithm;
        /// <summary>
        /// 0 derives key and IV with Pbkdf1Deriver, 1 with PBKDF2 over HMACSHA256; DeriveKeyAndIV
        /// consults it only when EncryptionKey and EncryptionIV are not both supplied.
        /// </summary>
        protected internal int KdfAlgorithm;
        /// <summary>
        /// Largest number of bytes ReadFragment puts in one fragment; Initialize sets 10485760,
        /// which is 10 MiB.
        /// </summary>
        protected internal int FragmentSize;
        protected internal bool Overwrite;
        /// <summary>
        /// Chooses whether progress counts include StartByte. With StartByte 400 and a total of
        /// 1000, true gives progressBase 400 and progressTotal 1000, so the run starts at 40
        /// percent; false gives 0 and 600, so it starts at 0 percent.
        /// </summary>
        protected internal bool ProgressAbsolute;
        /// <summary>
        /// Smallest rise in percent between two progress events, 0 to 99; FireProgress always lets
        /// -1 and 100 through regardless of this step.
        /// </summary>
        protected internal int ProgressStep;
        /// <summary>
        /// Resume offset into the data; SetStartByte clamps negatives to 0, and TransferFragments
        /// puts it back to 0 once its loop is done.
        /// </summary>
        protected internal long StartByte;
        /// <summary>
        /// Passed to cryptoEngine.SetupHash on each ProcessData call.
        /// </summary>
        protected internal bool UsePlatformHash;
        /// <summary>
        /// Only read and written through IsTransferring and SetTransferring and cleared by
        /// Initialize; no method here sets it during a transfer.
        /// </summary>
        protected internal bool isTransferring;
        /// <summary>
        /// 0 turns compression off; 1 to 3 turn it on, and the chunk-encoding wrappers receive the
        /// value minus one, so method 2 becomes 1.
        /// </summary>
        int compressionMethod;
        /// <summary>
        /// LogTransaction writes its BEGIN and END marker lines only when this is true; the raw
        /// request and response text itself is appended either way.
        /// </summary>
        protected internal bool SuppressLog;
        /// <summary>
        /// Sink for DispatchMessage, which passes the text after Ascii.E with a dataLength of -1
        /// and its own flag; subclasses decide what to do with kind and flag.
        /// </summary>
        protected internal abstract void SendRequest(
            string target,
            int kind,
            byte[] data,
            int dataLength,
            bool flag);
        /// <summary>
        /// Number of fragments and index of the next one, set at the start of TransferFragments,
        /// passed to OnFragmentProgress after each fragment and zeroed when the upload ends.
        /// </summary>
        int fragmentCount;
        int fragmentIndex;
        /// <summary>
        /// Set by RequestInterrupt and consumed by ThrowIfInterrupted, which clears it before
        /// throwing so one request stops only one check.
        /// </summary>
        bool interruptRequested;
        /// <summary>
        /// When true, a RangeHeader value no longer counts as a resume in CheckOverwrite,
        /// PrepareResume and RunTransfer; BuildRangeHeader does not read it.
        /// </summary>
        protected internal bool ignoreRange;
        /// <summary>
        /// Progress machine: 0 idle, 1 upload started by BeginProgress, 2 upload after its first
        /// event, 3 download started by StartProgress, 4 download after its first event.
        /// UpdateProgress lets states 1 and 2 react only to direction 0 and states 3 and 4 only to
        /// direction 1.
        /// </summary>
        int progressState;
        /// <summary>
        /// Bytes already counted before the current segment; the reported amount is always
        /// progressBase plus progressCurrent.
        /// </summary>
        long progressBase;
        /// <summary>
        /// Percent sent in the last event, reset to -1 so the first percent of a new run always
        /// passes the ProgressStep check.
        /// </summary>
        int lastProgressPercent;
        long progressCurrent;
        /// <summary>
        /// Nesting count for BeginProgress: only the outermost call sets up the counters, and
        /// ResetProgress clears them only when the count falls to zero or the reset is forced.
        /// </summary>
        int progressDepth;
        /// <summary>
        /// Total bytes expected; -1 means unknown and makes ComputeProgressPercent report -1.
        /// </summary>
        long progressTotal;
        /// <summary>
        /// ExecuteRequest calls this with the response body text before rethrowing the failure,
        /// unless the text is empty or the failure code is 301 or 201.
        /// </summary>
        protected internal abstract void HandleErrorResponse(TextBuilder2 errorText);
        /// <summary>
        /// ExecuteRequest calls this with the response body text after a successful request when
        /// readResponse is true.
        /// </summary>
        protected internal abstract void HandleSuccessResponse(TextBuilder2 responseText);
        /// <summary>
        /// Path of the file that receives raw bytes when a download must be decrypted or
        /// decompressed afterwards; RunTransfer fills it through ReadTempFile when empty, and
        /// CompleteDownload transforms, deletes and clears it.
        /// </summary>
        protected internal TextBuilder2 DownloadTempFile = new TextBuilder2();
        protected internal TextBuilder2 EncryptionIV = new TextBuilder2();
        protected internal TextBuilder2 EncryptionKey = new TextBuilder2();
        protected internal TextBuilder2 EncryptionPassword = new TextBuilder2();
        /// <summary>
        /// Local file to read from or write to. Its setters drop both streams, and the stream
        /// setters clear it, so whichever was set last is the one used.
        /// </summary>
        protected internal LocalFileInfo LocalPath = new LocalFileInfo();
        /// <summary>
        /// Range text such as 500-999 without the bytes= prefix, which BuildRangeHeader adds; a
        /// non-empty value that fails yJ("0-") also marks a transfer as a resume unless ignoreRange
        /// is set.
        /// </summary>
        protected internal TextBuilder2 RangeHeader = new TextBuilder2();
        /// <summary>
        /// Logs filled by LogTransaction and emptied by ClearLogs; ApplyOption serves them, with
        /// RawResponse, as read-only options and only when Mv() is true.
        /// </summary>
        protected internal TextBuilder2 RawRequest = new TextBuilder2();
        protected internal TextBuilder2 RawResponse = new TextBuilder2();
        protected internal TextBuilder2 TempPath = new TextBuilder2();
        /// <summary>
        /// Set only by its initializer and the OAuthResetData option; Initialize does not touch it,
        /// so the value survives Restart.
        /// </summary>
        protected internal bool OAuthResetData = true;
        /// <summary>
        /// The owner when it implements IBoxRequestHandler, else null; every Notify method checks
        /// it before forwarding, so events are dropped without one.
        /// </summary>
        IBoxRequestHandler handler = null;
        /// <summary>
        /// When set, received bytes go here instead of to a file. Resuming an encrypted or
        /// compressed download into a stream is refused in PrepareResume with 609.
        /// </summary>
        protected internal CmsContent DownloadStream = null;
        /// <summary>
        /// Source for uploads and hashing; it must support seeking for GetUploadPosition,
        /// ProcessData may close and drop it, and TransferFragments may close it.
        /// </summary>
        protected internal CmsContent UploadStream = null;
        /// <summary>
        /// AddHeader and the AddIntHeader or AddLongHeader variants always append here, so a name
        /// may repeat; ResetState clears the list.
        /// </summary>
        protected internal ObjectList2 RequestHeaders = new ObjectList2();
        /// <summary>
        /// The AddExtra methods replace an existing entry with the same name instead of appending;
        /// ResetState clears the list.
        /// </summary>
        protected internal ObjectList2 ExtraHeaders = new ObjectList2();
        /// <summary>
        /// Within this class it is only cleared, by Initialize.
        /// </summary>
        protected internal TextBuilder2 PendingBuffer = new TextBuilder2();
        /// <summary>
        /// One engine reused across ProcessData calls; SetupHash at the start of each call prepares
        /// it for the new algorithm before any data is fed.
        /// </summary>
        private CryptoEngine cryptoEngine = new CryptoEngine();
        /// <summary>
        /// Keeps the owner as handler only when it implements IBoxRequestHandler, and calls
        /// Initialize last so the defaults are in place before any setter runs.
        /// </summary>
        public TransferCore(
            object owner,
            object context)
            : base(owner, context)
        {
            bool flag = !(owner is IBoxRequestHandler);
            if (!flag)
            {
                handler = (IBoxRequestHandler)owner;
            }
            Initialize();
        }
        /// <summary>
        /// Returns the settings to their defaults for the constructor and for Restart;
        /// OAuthResetData is not among them.
        /// </summary>
        void Initialize()
        {
            AccumulatePages = true;
            SuppressLog = false;
            DownloadStream = null;
            TransferredDataLimit = 0L;
            EncryptionAlgorithm = 0;
            KdfAlgorithm = 0;
            fragmentCount = 0;
            fragmentIndex = 0;
            FragmentSize = 10485760;
            interruptRequested = false;
            Overwrite = false;
            ProgressAbsolute = true;
            progressDepth = 0;
            ProgressStep = 1;
            ignoreRange = false;
            StartByte = 0L;
            UploadStream = null;
            // Goes through the setter, which only writes when the value differs.
            SetUsePlatformHash(true);
            isTransferring = false;
            // With progressDepth just set to 0, this drops it to -1, which ResetProgress treats as
            // the end of all nesting, so every progress field returns to its idle value.
            EndProgress();
            ClearLogs();
            ddL(1048576);
            DownloadTempFile.c();
            EncryptionIV.c();
            EncryptionKey.c();
            EncryptionPassword.c();
            LocalPath.U();
            RequestHeaders.Clear();
            ExtraHeaders.Clear();
            RangeHeader.c();
            PendingBuffer.c();
            TempPath.c();
            base.dji("AlwaysFireStartTransfer=True");
            allowTransferEventOnly = false;
            Ascii.k("utf-8");
            Ascii.p("utf-8");
            compressionMethod = 0;
        }
        public int GetEncryptionAlgorithm()
        {
            int algorithm = EncryptionAlgorithm;
            return algorithm;
        }
        public void SetEncryptionAlgorithm(int algorithm)
        {
            // Accepts 0 to 12, the ids CreateSymmetricAlgorithm handles; anything else throws 202
            // and keeps the old value.
            bool flag = algorithm >= 0 && !(algorithm > 12);
            if (!flag)
            {
                throw new PgpException(202, "Invalid encryption algorithm.");
            }
            EncryptionAlgorithm = algorithm;
        }
        public string GetEncryptionIV()
        {
            string iv = EncryptionIV.b();
            return iv;
        }
        public void SetEncryptionIV(string iv)
        {
            EncryptionIV.V(iv);
        }
        public string GetEncryptionKey()
        {
            string key = EncryptionKey.b();
            return key;
        }
        public void SetEncryptionKey(string key)
        {
            EncryptionKey.V(key);
        }
        public string GetEncryptionPassword()
        {
            string password = EncryptionPassword.b();
            return password;
        }
        public void SetEncryptionPassword(string password)
        {
            EncryptionPassword.V(password);
        }
        public int GetKdfAlgorithm()
        {
            int algorithm = KdfAlgorithm;
            return algorithm;
        }
        public void SetKdfAlgorithm(int algorithm)
        {
            // Only 0 and 1 are known to DeriveKeyAndIV; other values throw 202.
            bool flag = algorithm >= 0 && !(algorithm > 1);
            if (!flag)
            {
                throw new PgpException(202, "Invalid KDF algorithm.");
            }
            KdfAlgorithm = algorithm;
        }
        public virtual int GetFragmentSize()
        {
            int size = FragmentSize;
            return size;
        }
        public virtual void SetFragmentSize(int size)
        {
            // Zero and negative sizes throw 202, which matters because TransferFragments divides
            // by this value to count fragments.
            bool flag = size >= 1 && !(size > int.MaxValue);
            if (!flag)
            {
                throw new PgpException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
            }
            FragmentSize = size;
        }
        public string GetLocalPath()
        {
            string path = GetLocalPathText();
            return path;
        }
        public void SetLocalPath(string path)
        {
            // When LocalPath.F() reports nonzero after storing the path, the local file becomes
            // the source and target, so both streams are dropped.
            LocalPath.E(path);
            bool flag = LocalPath.F() == 0;
            if (!flag)
            {
                SetDownloadStream(null);
                SetUploadStream(null);
            }
        }
        public string GetLocalPathText()
        {
            string path = LocalPath.m();
            return path;
        }
        public LocalFileInfo GetLocalLocation()
        {
            LocalFileInfo location = LocalPath;
            return location;
        }
        public void SetLocalLocation(LocalFileInfo location)
        {
            // Same rule as SetLocalPath, but copies a whole LocalFileInfo through q.
            LocalPath.q(location);
            bool flag = LocalPath.F() == 0;
            if (!flag)
            {
                SetDownloadStream(null);
                SetUploadStream(null);
            }
        }
        /// <summary>
        /// Empty by default; subclasses may override it.
        /// </summary>
        protected internal virtual void OnLocalLocationChanged(LocalFileInfo location)
        {

        }
        public bool IsOverwrite()
        {
            bool overwrite = Overwrite;
            return overwrite;
        }
        public void SetOverwrite(bool overwrite)
        {
            Overwrite = overwrite;
        }
        public int GetProgressStep()
        {
            int step = ProgressStep;
            return step;
        }
        public void SetProgressStep(int step)
        {
            // Accepts 0 to 99; with 0, every event whose percent did not fall gets through
            // FireProgress.
            bool flag = step >= 0 && !(step > 99);
            if (!flag)
            {
                throw new PgpException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
            }
            ProgressStep = step;
        }
        public long GetStartByte()
        {
            long start = StartByte;
            return start;
        }
        public void SetStartByte(long start)
        {
            // Negative offsets become 0, so -5 is stored as 0.
            StartByte = start < 0L ? 0L : start;
        }
        public bool IsTransferring()
        {
            bool transferring = isTransferring;
            return transferring;
        }
        public void SetTransferring(bool transferring)
        {
            isTransferring = transferring;
        }
        public void SetUsePlatformHash(bool value)
        {
            bool flag = value == UsePlatformHash;
            if (!flag)
            {
                UsePlatformHash = value;
            }
        }
        public void SetCompressionMethod(int method)
        {
            // Accepts 0 to 3; 0 disables compression and other values throw 202.
            bool flag = method >= 0 && !(method > 3);
            if (!flag)
            {
                throw new PgpException(202, "Invalid compression method.");
            }
            compressionMethod = method;
        }
        public int GetCompressionMethod()
        {
            int method = compressionMethod;
            return method;
        }
        public override void Restart()
        {
            // The base restarts first, RX then gets 0 as ResumeFromOffset(false) would give it,
            // and only after that are this class's settings returned to their defaults.
            base.Restart();
            RX(0L);
            Initialize();
        }
        /// <summary>
        /// Handles name-based options in one chain: for each recognised name, a true option.k()
        /// returns the current value as text, otherwise the value is parsed with X(), J(), l() or
        /// H() and stored, ending with an empty string. Unknown names go to the base type. Setters
        /// with range checks are used where they exist, so bad values still throw 202.
        /// </summary>
        protected internal override string ApplyOption(ConfigReader option)
        {
            bool flag = !option.U("AccumulatePages");
            if (!flag)
            {
                flag = !option.k();
                if (!flag)
                {
                    return AccumulatePages ? "True" : "False";
                }
                AccumulatePages = option.X();
            }
            else
            {
                flag = !option.U("AllowTransferEventOnly");
                if (!flag)
                {
                    flag = !option.k();
                    if (!flag)
                    {
                        return allowTransferEventOnly ? "True" : "False";
                    }
                    allowTransferEventOnly = option.X();
                }
                else
                {
                    flag = !option.U("DownloadTempFile");
                    if (!flag)
                    {
                        flag = !option.k();
                        if (!flag)
                        {
                            return DownloadTempFile.b();
                        }
                        DownloadTempFile.V(option.J());
                    }
                    else
                    {
                        flag = !option.U("EncryptionIV");
                        if (!flag)
                        {
                            flag = !option.k();
                            if (!flag)
                            {
                                return GetEncryptionIV();
                            }
                            SetEncryptionIV(option.J());
                        }
                        else
                        {
                            flag = !option.U("EncryptionKey");
                            if (!flag)
                            {
                                flag = !option.k();
                                if (!flag)
                                {
                                    return GetEncryptionKey();
                                }
                                SetEncryptionKey(option.J());
                            }
                            else
                            {
                                flag = !option.U("EncryptionPasswordKDF");
                                if (!flag)
                                {
                                    flag = !option.k();
                                    if (!flag)
                                    {
                                        // Numbers become text through string.Concat, so a KDF of 1
                                        // reads back as 1.
                                        return string.Concat(GetKdfAlgorithm());
                                    }
                                    SetKdfAlgorithm(option.l());
                                }
                                else
                                {
                                    flag = !option.U("FragmentSize");
                                    if (!flag)
                                    {
                                        flag = !option.k();
                                        if (!flag)
                                        {
                                            return string.Concat(GetFragmentSize());
                                        }
                                        SetFragmentSize(option.l());
                                    }
                                    else
                                    {
                                        // Interrupt is an action, not a value: a true k() calls
                                        // the base RequestInterrupt directly, which leaves this
                                        // class's interruptRequested field unchanged, and nothing
                                        // is returned.
                                        flag = !option.U("Interrupt");
                                        if (!flag)
                                        {
                                            flag = !option.k();
                                            if (!flag)
                                            {
                                                base.RequestInterrupt();
                                            }
                                        }
                                        else
                                        {
                                            flag = !option.U("ProgressAbsolute");
                                            if (!flag)
                                            {
                                                flag = !option.k();
                                                if (!flag)
                                                {
                                                    return ProgressAbsolute ? "True" : "False";
                                                }
                                                ProgressAbsolute = option.X();
                                            }
                                            else
                                            {
                                                flag = !option.U("ProgressStep");
                                                if (!flag)
                                                {
                                                    flag = !option.k();
                                                    if (!flag)
                                                    {
                                                        return string.Concat(GetProgressStep());
                                                    }
                                                    SetProgressStep(option.l());
                                                }
                                                else
                                                {
                                                    // RawRequest and FullRequest name the same read-only
                                                    // value; both need Mv() true, else 602, and a write
                                                    // request changes nothing.
                                                    flag = !option.U("RawRequest") && !option.U("FullRequest");
                                                    if (!flag)
                                                    {
                                                        flag = Mv();
                                                        if (!flag)
                                                        {
                                                            throw new PgpException(602, "You must set TransferredRequest to On first.");
                                                        }
                                                        flag = !option.k();
                                                        if (!flag)
                                                        {
                                                            return RawRequest.b();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // RawResponse and FullResponse follow the same
                                                        // read-only rule and the same 602 check.
                                                        flag = !option.U("RawResponse") && !option.U("FullResponse");
                                                        if (!flag)
                                                        {
                                                            flag = Mv();
                                                            if (!flag)
                                                            {
                                                                throw new PgpException(602, "You must set TransferredRequest to On first.");
                                                            }
                                                            flag = !option.k();
                                                            if (!flag)
                                                            {
                                                                return RawResponse.b();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            flag = !option.U("TempPath");
                                                            if (!flag)
                                                            {
                                                                flag = !option.k();
                                                                if (!flag)
                                                                {
                                                                    return TempPath.b();
                                                                }
                                                                TempPath.V(option.J());
                                                            }
                                                            else
                                                            {
                                                                // Read with H() and stored without any range check.
                                                                flag = !option.U("TransferredDataLimit");
                                                                if (!flag)
                                                                {
                                                                    flag = !option.k();
                                                                    if (!flag)
                                                                    {
                                                                        return string.Concat(TransferredDataLimit);
                                                                    }
                                                                    TransferredDataLimit = option.H();
                                                                }
                                                                else
                                                                {
                                                                    flag = !option.U("UsePlatformHash");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !option.k();
                                                                        if (!flag)
                                                                        {
                                                                            return UsePlatformHash ? "True" : "False";
                                                                        }
                                                                        SetUsePlatformHash(option.X());
                                                                    }
                                                                    else
                                                                    {
                                                                        flag = !option.U("OAuthResetData");
                                                                        if (!flag)
                                                                        {
                                                                            flag = !option.k();
                                                                            if (!flag)
                                                                            {
                                                                                // string.Concat of a bool gives True or False,
                                                                                // matching the other boolean options.
                                                                                return string.Concat(OAuthResetData);
                                                                            }
                                                                            OAuthResetData = option.X();
                                                                        }
                                                                        else
                                                                        {
                                                                            // Names not handled here go to the base type, whose
                                                                            // result is returned as is.
                                                                            return base.ApplyOption(option);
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
            // Every set path ends here, so writing an option returns an empty string.
            return "";
        }
        /// <summary>
        /// Records the request locally for ThrowIfInterrupted before passing it on to the base
        /// type.
        /// </summary>
        public override void RequestInterrupt()
        {
            interruptRequested = true;
            base.RequestInterrupt();
        }
        /// <summary>
        /// A non-null stream clears LocalPath so the stream is used; passing null only drops the
        /// stream and does not bring back an earlier path.
        /// </summary>
        public void SetDownloadStream(CmsContent stream)
        {
            DownloadStream = stream;
            bool flag = DownloadStream == null;
            if (!flag)
            {
                LocalPath.U();
            }
        }
        /// <summary>
        /// Same rule as SetDownloadStream, for the upload side.
        /// </summary>
        public void SetUploadStream(CmsContent stream)
        {
            UploadStream = stream;
            bool flag = UploadStream == null;
            if (!flag)
            {
                LocalPath.U();
            }
        }
        /// <summary>
        /// Checks and consumes a pending interrupt: the flag is cleared before throwing 301, so the
        /// next check passes unless RequestInterrupt is called again. ExecuteRequest skips
        /// HandleErrorResponse for code 301.
        /// </summary>
        protected internal void ThrowIfInterrupted()
        {
            bool flag = !interruptRequested;
            if (!flag)
            {
                interruptRequested = false;
                throw new PgpException(301, "Interrupted.");
            }
        }
        /// <summary>
        /// Turns a method name into an action code by the first name for which D(name, action) is
        /// 0: GET 1, POST 2, HEAD 3, PUT 5, DELETE 6, PATCH 7, MOVE 8. Code 4 never comes out of
        /// here; any other text yields defaultAction.
        /// </summary>
        protected internal int ParseHttpAction(string action, int defaultAction)
        {
            int result;
            bool flag = !(D("GET", action) == 0);
            if (!flag)
            {
                result = 1;
            }
            else
            {
                flag = !(D("POST", action) == 0);
                if (!flag)
                {
                    result = 2;
                }
                else
                {
                    flag = !(D("HEAD", action) == 0);
                    if (!flag)
                    {
                        result = 3;
                    }
                    else
                    {
                        flag = !(D("PUT", action) == 0);
                        if (!flag)
                        {
                            result = 5;
                        }
                        else
                        {
                            flag = !(D("DELETE", action) == 0);
                            if (!flag)
                            {
                                result = 6;
                            }
                            else
                            {
                                flag = !(D("PATCH", action) == 0);
                                if (!flag)
                                {
                                    result = 7;
                                }
                                else
                                {
                                    flag = !(D("MOVE", action) == 0);
                                    if (!flag)
                                    {
                                        result = 8;
                                    }
                                    else { result = defaultAction; }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Inverse of ParseHttpAction: writes the method name through target.V for codes 1, 2, 3,
        /// 5, 6, 7 and 8. Code 4 or any other value throws 202.
        /// </summary>
        protected internal void WriteHttpActionName(int action, TextBuilder2 target)
        {
            int value = action;
            switch (value)
            {
                case 1:
                    target.V("GET");
                    break;
                case 2:
                    target.V("POST");
                    break;
                case 3:
                    target.V("HEAD");
                    break;
                case 5:
                    target.V("PUT");
                    break;
                case 6:
                    target.V("DELETE");
                    break;
                case 7:
                    target.V("PATCH");
                    break;
                case 8:
                    target.V("MOVE");
                    break;
                default:
                    throw new PgpException(202, "Invalid HTTP action.");
            }
        }
        /// <summary>
        /// True in any of the progress states 1 to 4, that is while BeginProgress or StartProgress
        /// is in effect and before a reset.
        /// </summary>
        protected internal bool HasProgressState()
        {
            bool hasState = !(progressState == 0);
            return hasState;
        }
        /// <summary>
        /// Does nothing without an UploadStream or for a negative position, so the -1 from
        /// GetUploadPosition is never used as a seek target; an IOException from Seek becomes 612.
        /// </summary>
        protected internal void SeekUploadStream(long position)
        {
            bool flag = UploadStream != null && !(position < 0L);
            if (!flag)
            {
            }
            else
            {
                try
                {
                    UploadStream.g.Seek(position, SeekOrigin.Begin);
                }
                catch (IOException ex)
                {
                    throw new PgpException(612, PgpException.D(ex));
                }
            }
        }
        /// <summary>
        /// Returns -1 when there is no UploadStream; a stream that fails dju() throws 612, so
        /// hashing an upload stream needs one that can seek.
        /// </summary>
        protected internal long GetUploadPosition()
        {
            long position;
            bool flag = !(UploadStream == null);
            if (!flag)
            {
                position = -1L;
            }
            else
            {
                flag = UploadStream.dju();
                if (!flag)
                {
                    throw new PgpException(612, "Upload stream must support seeking.");
                }
                position = UploadStream.g.Position;
            }
            return position;
        }
        /// <summary>
        /// Passes TransferredDataLimit to RX when useLimit is true and 0 otherwise; RunTransfer
        /// uses the limit and CleanupTransfer clears it.
        /// </summary>
        protected internal void ResumeFromOffset(bool useLimit)
        {
            RX(useLimit ? TransferredDataLimit : 0L);
        }
        /// <summary>
        /// Hashes one data source with hashAlgorithm and writes the digest into output. The source
        /// is the first one present in this order: data, filePath, UploadStream, the LocalPath
        /// file, fallbackData. encode picks between the StringHelper2 text form and the raw bytes
        /// put in through output.Rq.
        /// </summary>
        protected internal void ProcessData(
            string hashAlgorithm,
            string filePath,
            ByteBuffer3 data,
            ByteBuffer3 fallbackData,
            bool closeStream,
            bool encode,
            TextBuilder2 output)
        {
            try
            {
                // A CryptographicException while choosing the algorithm becomes 2801 before any
                // data is read.
                cryptoEngine.SetupHash(hashAlgorithm, false, UsePlatformHash);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new PgpException(2801, ex.Message);
            }
            byte[] hash = null;
            CmsContent fileStream = null;
            long position;
            bool flag;
            try
            {
                flag = data == null;
                if (!flag)
                {
                    // In-memory data is fed in a single HashChunk call, while file and stream
                    // sources go through HashStream.
                    cryptoEngine.HashChunk(data.k(), 0, data.J(), true);
                }
                else
                {
                    flag = filePath.Length <= 0;
                    if (!flag)
                    {
                        fileStream = new FileReader(filePath);
                        HashStream(fileStream);
                    }
                    else
                    {
                        flag = UploadStream == null;
                        if (!flag)
                        {
                            // The position is saved before hashing and restored afterwards, so a
                            // later upload of the same stream starts where it stood before
                            // hashing.
                            position = GetUploadPosition();
                            HashStream(UploadStream);
                            SeekUploadStream(position);
                            // closeStream closes the upload stream after hashing and clears the
                            // field, so later steps see no UploadStream.
                            flag = !closeStream;
                            if (!flag)
                            {
                                UploadStream.djr();
                                UploadStream = null;
                            }
                        }
                        else
                        {
                            flag = LocalPath.F() <= 0;
                            if (!flag)
                            {
                                fileStream = new FileReader(GetLocalPathText());
                                HashStream(fileStream);
                            }
                            else
                            {
                                // fallbackData is used only when no other source exists, and it
                                // must then be non-null.
                                cryptoEngine.HashChunk(fallbackData.k(), 0, fallbackData.J(), true);
                            }
                        }
                    }
                }
                hash = cryptoEngine.GetHash();
            }
            catch (Exception ex)
            {
                // Any failure while hashing, including a PgpException from GetUploadPosition, is
                // wrapped in a new PgpException.
                throw new PgpException(ex);
            }
            finally
            {
                // Only files opened here are closed; UploadStream follows the closeStream rule,
                // and errors while closing are ignored.
                flag = fileStream == null;
                if (!flag)
                {
                    try
                    {
                        fileStream.djr();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // With encode the digest bytes go through StringHelper2.G and aU into text; without it
            // output is cleared, the raw bytes go in through Rq, and q is called after them.
            flag = !encode;
            if (!flag)
            {
                output.V(StringHelper2.aU(StringHelper2.G(hash, false)));
            }
            else
            {
                output.c();
                output.Rq(hash);
                output.q();
            }
        }
        /// <summary>
        /// Feeds a stream into cryptoEngine in 32768-byte reads until uy returns 0 or less, then
        /// finishes with HashData(CryptoSettings.a, true). Any exception is caught here, so
        /// ProcessData goes on to GetHash with whatever was fed.
        /// </summary>
        void HashStream(CmsContent stream)
        {
            try
            {
                byte[] buffer = new byte[32768];
                int read;
                while ((read = stream.uy(buffer, 0, buffer.Length)) > 0)
                {
                    cryptoEngine.HashChunk(buffer, 0, read, false);
                }
                cryptoEngine.HashData(CryptoSettings.a, true);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Encryption counts as on when any of password, IV or key reports S() above zero; the
        /// algorithm id alone does not turn it on.
        /// </summary>
        protected internal bool IsEncryptionEnabled()
        {
            bool flag = EncryptionPassword.S() > 0 || EncryptionIV.S() > 0 || EncryptionKey.S() > 0;
            return flag;
        }
        /// <summary>
        /// True for compression methods 1 to 3.
        /// </summary>
        protected internal bool IsCompressionEnabled()
        {
            bool flag = compressionMethod > 0;
            return flag;
        }
        /// <summary>
        /// Maps an algorithm id to a name string handed to RandomSource.b; for ids 5, 6, 8 and 1 a
        /// fixed number is also passed to RandomSource.p before the object is returned. Ids outside
        /// 0 to 12 throw 601, and a CryptographicException from the lookup becomes 601 with its
        /// message.
        /// </summary>
        protected internal System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm(int algorithmId)
        {
            System.Security.Cryptography.SymmetricAlgorithm result;
            try
            {
                int id = algorithmId;
                switch (id)
                {
                    case 0:
                        {
                            result = RandomSource.b("aes");
                            break;
                        }
                    case 3:
                        {
                            result = RandomSource.b("des");
                            break;
                        }
                    case 4:
                        {
                            result = RandomSource.b("idea");
                            break;
                        }
                    case 5:
                        {
                            {
                                System.Security.Cryptography.SymmetricAlgorithm rc2 = RandomSource.b("rc2");
                                RandomSource.p(rc2, 128);
                                result = rc2;
                            }
                            break;
                        }
                    case 6:
                        {
                            {
                                System.Security.Cryptography.SymmetricAlgorithm rc4 = RandomSource.b("rc4");
                                RandomSource.p(rc4, 2048);
                                result = rc4;
                            }
                            break;
                        }
                    case 11:
                        {
                            result = RandomSource.b("chacha20");
                            break;
                        }
                    case 8:
                        {
                            {
                                System.Security.Cryptography.SymmetricAlgorithm tripleDes = RandomSource.b("3des");
                                RandomSource.p(tripleDes, 192);
                                result = tripleDes;
                            }
                            break;
                        }
                    case 1:
                        {
                            {
                                System.Security.Cryptography.SymmetricAlgorithm blowfish = RandomSource.b("blowfish");
                                RandomSource.p(blowfish, 448);
                                result = blowfish;
                            }
                            break;
                        }
                    case 9:
                        {
                            result = RandomSource.b("twofish");
                            break;
                        }
                    case 2:
                        {
                            result = RandomSource.b("cast5");
                            break;
                        }
                    case 7:
                        {
                            result = RandomSource.b("xxtea");
                            break;
                        }
                    case 10:
                        {
                            result = RandomSource.b("Rijndael");
                            break;
                        }
                    case 12:
                        {
                            result = RandomSource.b("salsa20");
                            break;
                        }
                    default:
                        throw new PgpException(601, "Unsupported algorithm");
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new PgpException(601, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// DeriveKeyAndIV uses the result as the IV length: 12 bytes for id 11, 24 for id 12,
        /// otherwise blockSizeBits divided by 8, so 128 gives 16.
        /// </summary>
        internal int GetKeySizeBytes(int algorithmId, int blockSizeBits)
        {
            int size;
            bool flag = !(algorithmId == 11);
            if (!flag)
            {
                size = 12;
            }
            else
            {
                flag = !(algorithmId == 12);
                if (!flag)
                {
                    size = 24;
                }
                else { size = blockSizeBits / 8; }
            }
            return size;
        }
        /// <summary>
        /// Encrypts or decrypts input into output with the configured cipher. The key and IV come
        /// from DeriveKeyAndIV, CipherMode.CBC and PaddingMode.PKCS7 are passed in through
        /// RandomSource, and data is read in 262144-byte chunks. For block ciphers each pass keeps
        /// back the last whole block plus any partial one, so TransformFinalBlock always receives
        /// the tail that carries the padding.
        /// </summary>
        void TransformStream(
            CmsContent input,
            CmsContent output,
            bool encrypt)
        {
            System.Security.Cryptography.SymmetricAlgorithm algorithm = CreateSymmetricAlgorithm(EncryptionAlgorithm);
            RandomSource.E(algorithm, System.Security.Cryptography.CipherMode.CBC);
            RandomSource.t(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
            // Ids 6, 11 and 12, mapped to rc4, chacha20 and salsa20 above, are transformed as they
            // arrive without holding back a block.
            bool isStreamCipher = EncryptionAlgorithm == 6 || EncryptionAlgorithm == 11 || EncryptionAlgorithm == 12;
            TextBuilder2 key = new TextBuilder2();
            TextBuilder2 iv = new TextBuilder2();
            DeriveKeyAndIV(key, iv);
            try
            {
                // A failure applying the IV or key becomes 2801, the same code DeriveKeyAndIV
                // uses.
                RandomSource.k(algorithm, iv.Y());
                RandomSource.A(algorithm, key.Y());
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                throw new PgpException(2801, "Error when generating Key and IV.");
            }
            byte[] buffer = new byte[262144];
            int read = 0;
            ByteBuffer3 transformed = new ByteBuffer3();
            ByteBuffer3 pending = new ByteBuffer3();
            System.Security.Cryptography.ICryptoTransform transform;
            int mode = 0;
            byte[] block;
            int blockBytes, written, blockSize;
            byte[] finalBlock;
            bool flag;
            try
            {
                flag = !encrypt;
                if (!flag)
                {
                    // The encrypt flag picks encryptor or decryptor; a CryptographicException
                    // while creating it is wrapped in PgpException.
                    transform = algorithm.CreateEncryptor();
                }
                else
                {
                    transform = algorithm.CreateDecryptor();
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new PgpException(ex);
            }
            try
            {
                do
                {
                    // The loop runs until dPM returns 0 or less; every positive read is appended
                    // to pending before deciding how much to transform.
                    read = input.dPM(buffer);
                    flag = read <= 0;
                    if (!flag)
                    {
                        blockBytes = 0;
                        written = 0;
                        transformed.Y();
                        blockSize = RandomSource.R(algorithm) / 8;
                        // mode records that at least one chunk was read, 2 for encrypting and 3
                        // for decrypting; the empty-input check after the loop relies on it.
                        mode = encrypt ? 2 : 3;
                        pending.k(buffer, read);
                        flag = !isStreamCipher;
                        if (!flag)
                        {
                            blockBytes = pending.J();
                        }
                        else
                        {
                            // With blockSize 16 and pending.J() of 40, (40 / 16 - 1) * 16 = 16
                            // bytes are transformed now and 24 are held; with 20 pending the
                            // result is 0 and everything waits for more data or the final block.
                            blockBytes = (pending.J() / blockSize - 1) * blockSize;
                        }
                        flag = blockBytes <= 0;
                        if (!flag)
                        {
                            try
                            {
                                block = new byte[blockBytes];
                                written = transform.TransformBlock(pending.c(), 0, blockBytes, block, 0);
                                transformed.k(block, written);
                            }
                            catch (Exception ex)
                            {
                                throw new PgpException(PgpException.D(ex));
                            }
                            // Qb is given exactly the count that TransformBlock was asked to
                            // process.
                            pending.Qb(blockBytes);
                        }
                        // Output is written on every pass, including one where blockBytes was 0.
                        output.dPz(transformed.c());
                    }
                    flag = read > 0;
                } while (flag);
                // After the loop read is never positive, so this throws only when decrypting, no
                // chunk was ever read (mode still 0) and the cipher is not id 6. Decrypting an
                // empty file with id 0 throws; encrypting one goes on to TransformFinalBlock.
                flag = read > 0 || encrypt || mode == 3 || EncryptionAlgorithm == 6;
                if (!flag)
                {
                    throw new PgpException("Input cannot be empty.");
                }
                try
                {
                    // The held-back tail goes to TransformFinalBlock; a failure there keeps the
                    // code and text taken through PgpException.I and D.
                    finalBlock = transform.TransformFinalBlock(pending.c(), 0, pending.J());
                }
                catch (Exception ex)
                {
                    throw new PgpException(PgpException.I(ex), PgpException.D(ex));
                }
                output.dPz(finalBlock);
            }
            catch (IOException ex)
            {
                // I/O errors while reading or writing become 305.
                throw new PgpException(305, "An I/O exception has occurred: " + PgpException.D(ex));
            }
        }
        /// <summary>
        /// Runs one encrypt or decrypt pass. When encrypting, filePath is the output and the input
        /// is source, data or the LocalPath file; when decrypting, filePath is the input and the
        /// output is the LocalPath file or, without one, memory copied back into data. The
        /// chunk-encoding wrapper sits on the plain side, ahead of encryption and after decryption.
        /// Without any encryption setting the bytes are copied unchanged.
        /// </summary>
        protected internal void TransformFile(
            string filePath,
            bool encrypt,
            ByteBuffer3 data,
            CmsContent source)
        {
            // Needs either data or a LocalPath text with W above zero; otherwise 508.
            bool flag = data != null || W(GetLocalPathText()) != 0;
            if (!flag) throw new PgpException(508, "Must provide either a file or data to encrypt/decrypt.");
            CmsContent input, output;
            // closeOutput never changes; closeInput follows av() for a caller-supplied source, so
            // that source is closed only when av() is true.
            bool closeInput = true;
            bool closeOutput = true;
            CmsAttributeSet memoryOutput = null;
            flag = !encrypt;
            if (!flag)
            {
                try
                {
                    // A missing path when creating the output becomes 306, while missing inputs
                    // become 305.
                    output = new CertificateFileWriter(filePath);
                }
                catch (FileNotFoundException ex)
                {
                    throw new PgpException(306, "An I/O exception has occurred: " + PgpException.D(ex));
                }
                flag = source == null;
                if (!flag)
                {
                    closeInput = av();
                    input = source;
                }
                else
                {
                    // Non-empty data wins over the LocalPath file; null or empty data falls back
                    // to the file.
                    flag = data != null && data.J() > 0;
                    if (!flag)
                    {
                        try
                        {
                            input = new FileReader(GetLocalPathText());
                        }
                        catch (FileNotFoundException ex)
                        {
                            throw new PgpException(305, "An I/O exception has occurred: " + PgpException.D(ex));
                        }
                    }
                    else
                    {
                        input = new CmsContentInfo(data.c());
                    }
                }
                flag = !IsCompressionEnabled();
                if (!flag)
                {
                    // Reading through the wrapper means the plain input is chunk-encoded before it
                    // reaches the cipher; methods 1 to 3 are passed as 0 to 2.
                    input = new ChunkEncodingReader(input, compressionMethod - 1);
                }
            }
            else
            {
                try
                {
                    input = new FileReader(filePath);
                }
                catch (FileNotFoundException ex)
                {
                    throw new PgpException(305, "An I/O exception has occurred: " + PgpException.D(ex));
                }
                // With no usable LocalPath the plain result is gathered in memoryOutput and copied
                // into data when the streams are closed below.
                flag = W(GetLocalPathText()) <= 0;
                if (!flag)
                {
                    try
                    {
                        output = new CertificateFileWriter(GetLocalPathText());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new PgpException(306, "An I/O exception has occurred: " + PgpException.D(ex));
                    }
                }
                else
                {
                    memoryOutput = new CmsAttributeSet();
                    output = memoryOutput;
                }
                flag = !IsCompressionEnabled();
                if (!flag)
                {
                    // The wrapper sits between the cipher and the final output, so decrypted bytes
                    // pass through it last.
                    output = new ChunkEncodingWriter(output, compressionMethod - 1);
                }
            }
            try
            {
                // Without any key, IV or password the stream is copied as is in 262144-byte
                // chunks, so only the chunk encoding, when enabled, changes it.
                flag = !IsEncryptionEnabled();
                if (!flag)
                {
                    TransformStream(input, output, encrypt);
                }
                else
                {
                    byte[] buffer;
                    buffer = new byte[262144];
                    int read = 0;
                    do
                    {
                        read = input.dPM(buffer);
                        flag = read <= 0;
                        if (!flag)
                        {
                            output.uu(buffer, 0, read);
                        }
                        flag = read > 0;
                    } while (flag);
                }
            }
            catch (IOException ex)
            {
                throw new PgpException(305, "An I/O exception has occurred: " + PgpException.D(ex));
            }
            finally
            {
                try
                {
                    // Closing runs even after a failure; the input is skipped only for a source
                    // that av() keeps open.
                    flag = !closeInput || input == null;
                    if (!flag)
                    {
                        input.djr();
                        input = null;
                    }
                    flag = !closeOutput || output == null;
                    if (!flag)
                    {
                        // The memory result is copied into data only when decrypting with no
                        // LocalPath; the check on entry guarantees data is non-null in that case.
                        flag = memoryOutput == null || encrypt || W(GetLocalPathText()) != 0;
                        if (!flag)
                        {
                            // A compression writer around the memory output is flushed first, so
                            // its last chunk reaches the memory output before it is read.
                            output.djs();
                            data.b(memoryOutput.N());
                        }
                        output.djr();
                        output = null;
                    }
                }
                catch (IOException)
                {
                    // An IOException while closing becomes 304.
                    throw new PgpException(304, "Error writing data.");
                }
            }
        }
        /// <summary>
        /// Calls djs on an EncryptingStream2 left from a download unless av() is true; null and
        /// other stream types are left alone. Failures become 2801.
        /// </summary>
        void FlushDecryptor(CmsContent stream)
        {
            bool flag = stream == null || !(stream is EncryptingStream2) || av();
            if (!flag)
            {
                try
                {
                    stream.djs();
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 2801, "Error during decryption.");
                }
            }
        }
        /// <summary>
        /// Builds the decryptor used for on-the-fly download decryption in RunTransfer, with the
        /// same key and IV rules and cipher settings as TransformStream.
        /// </summary>
        protected internal System.Security.Cryptography.ICryptoTransform CreateDecryptor()
        {
            TextBuilder2 key = new TextBuilder2();
            TextBuilder2 iv = new TextBuilder2();
            DeriveKeyAndIV(key, iv);
            System.Security.Cryptography.SymmetricAlgorithm algorithm;
            System.Security.Cryptography.ICryptoTransform decryptor;
            // When CryptoSettings.evv is set, only id 0, or id 8 when
            // CryptoEngine.IsFipsOrLegacyAllowed() is true, are allowed; && binds tighter than ||,
            // so the id 8 test is one unit.
            bool flag = !CryptoSettings.evv || EncryptionAlgorithm == 0 || EncryptionAlgorithm == 8 && CryptoEngine.IsFipsOrLegacyAllowed();
            if (!flag)
            {
                throw new PgpException("FIPS does not support this algorithm.");
            }
            try
            {
                algorithm = CreateSymmetricAlgorithm(EncryptionAlgorithm);
                RandomSource.E(algorithm, System.Security.Cryptography.CipherMode.CBC);
                RandomSource.t(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
                decryptor = algorithm.CreateDecryptor(key.Y(), iv.Y());
            }
            catch (Exception ex)
            {
                // Any failure, including one from CreateSymmetricAlgorithm, is rethrown with only
                // its message.
                throw new PgpException(ex.Message);
            }
            return decryptor;
        }
        /// <summary>
        /// Fills key and iv either from the configured EncryptionKey and EncryptionIV or by
        /// deriving both from EncryptionPassword. Supplying only one of key or IV is not enough:
        /// both must report S() above zero, otherwise the password path runs.
        /// </summary>
        protected internal void DeriveKeyAndIV(TextBuilder2 key, TextBuilder2 iv)
        {
            System.Security.Cryptography.SymmetricAlgorithm algorithm;
            int keyLength, ivLength;
            byte[] keyBytes, ivBytes;
            Pbkdf1Deriver deriver;
            byte[] salt, derived;
            bool flag = EncryptionKey.S() <= 0 || !(EncryptionIV.S() > 0);
            if (!flag)
            {
                // Both supplied values pass through DecompressTo before use.
                DecompressTo(EncryptionKey.Y(), key);
                DecompressTo(EncryptionIV.Y(), iv);
            }
            else
            {
                // With CryptoSettings.evv set, KDF 0 is refused with 601, so only the PBKDF2 path
                // remains.
                flag = !CryptoSettings.evv || KdfAlgorithm != 0;
                if (!flag)
                {
                    throw new PgpException(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
                }
                try
                {
                    algorithm = CreateSymmetricAlgorithm(EncryptionAlgorithm);
                    // The key length comes from RandomSource.W and the IV length from
                    // GetKeySizeBytes, both in bytes.
                    keyLength = RandomSource.W(algorithm) / 8;
                    ivLength = GetKeySizeBytes(EncryptionAlgorithm, RandomSource.R(algorithm));
                    keyBytes = new byte[keyLength];
                    ivBytes = new byte[ivLength];
                    flag = !(KdfAlgorithm == 0);
                    if (!flag)
                    {
                        deriver = new Pbkdf1Deriver();
                        deriver.c(EncryptionPassword.b());
                        // The Pbkdf1Deriver fills keyBytes and ivBytes in one call, given 10 as
                        // its first argument.
                        deriver.R(10, keyBytes, ivBytes, false);
                    }
                    else
                    {
                        flag = !(KdfAlgorithm == 1);
                        if (!flag)
                        {
                            // The salt is the sha256 result over the password bytes, so the same
                            // password always yields the same key and IV.
                            salt = CryptoEngine.ComputeHash("sha256", EncryptionPassword.Y());
                            // One PBKDF2 output of keyLength plus ivLength bytes is split: with
                            // keyLength 32 and ivLength 16, 48 bytes are derived, bytes 0 to 31
                            // become the key and 32 to 47 the IV.
                            derived = CryptoEngine.Pbkdf2Derive("HMACSHA256", EncryptionPassword.Y(), salt, 1000, keyLength + ivLength);
                            ArrayUtil.U(derived, 0, keyBytes, 0, keyBytes.Length);
                            ArrayUtil.U(derived, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                        }
                    }
                    key.S(keyBytes);
                    iv.S(ivBytes);
                }
                catch (Exception)
                {
                    // Any error in derivation becomes 2801 with a fixed message.
                    throw new PgpException(2801, "Error when generating Key and IV.");
                }
            }
        }
        /// <summary>
        /// Runs the bytes through a Base64Transform set up with O(false) and q(8), then appends its
        /// H() result to output; when I() throws a PgpException, CryptoSettings.a is appended first
        /// and the H() result still follows.
        /// </summary>
        protected internal void DecompressTo(byte[] encoded, TextBuilder2 output)
        {
            Base64Transform decoder = new Base64Transform(null, x);
            decoder.O(false);
            decoder.H(encoded);
            decoder.q(8);
            try
            {
                decoder.I();
            }
            catch (PgpException)
            {
                output.S(CryptoSettings.a);
            }
            output.S(decoder.H());
        }
        /// <summary>
        /// Runs only when base.f[1].f is 0, then calls GH on a FileHandle for the local path; an
        /// IOException becomes 611.
        /// </summary>
        protected internal void CreateLocalDirectory()
        {
            bool flag = !(base.f[1].f == 0L);
            if (!flag)
            {
                try
                {
                    new FileHandle(GetLocalPathText()).GH();
                }
                catch (IOException ex)
                {
                    throw new PgpException(611, PgpException.D(ex));
                }
            }
        }
        /// <summary>
        /// Null or empty paths are ignored and any error while deleting is swallowed, so it never
        /// throws from CompleteDownload's finally block.
        /// </summary>
        protected internal void DeleteLocalFile(string path)
        {
            bool flag = path != null && path.Length != 0;
            if (!flag)
            {
            }
            else
            {
                try
                {
                    new FileHandle(path).W();
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Writes into target the path from FileHandle.A(TempPath).Gx(); RunTransfer uses it to
        /// fill an empty DownloadTempFile.
        /// </summary>
        protected internal void ReadTempFile(TextBuilder2 target)
        {
            FileHandle tempFile = FileHandle.A(TempPath.b());
            string path = tempFile.Gx();
            target.V(path);
        }
        /// <summary>
        /// Returns 0 when W(path) is not positive, without touching the file system.
        /// </summary>
        protected internal long GetLocalFileLength(string path)
        {
            long length;
            bool flag = W(path) <= 0;
            if (!flag)
            {
                length = new FileHandle(path).I();
            }
            else
            {
                length = 0L;
            }
            return length;
        }
        /// <summary>
        /// Bytes left to send: for UploadStream its length minus its position (0 if either cannot
        /// be read), else the LocalPath file length, else data.J(); data must be non-null when
        /// neither stream nor path is set.
        /// </summary>
        protected internal long GetRemainingLength(ByteBuffer3 data)
        {
            long length;
            bool flag = UploadStream == null;
            if (!flag)
            {
                try
                {
                    length = UploadStream.g.Length - UploadStream.g.Position;
                }
                catch (Exception)
                {
                    length = 0L;
                }
            }
            else
            {
                flag = LocalPath.F() == 0;
                if (!flag)
                {
                    length = new FileHandle(GetLocalPathText()).I();
                }
                else
                {
                    flag = data.J() == 0;
                    if (!flag)
                    {
                        length = data.J();
                    }
                    else
                    {
                        length = 0L;
                    }
                }
            }
            return length;
        }
        /// <summary>
        /// Checked only when LocalPath.F() is positive; a FileHandle whose c() is false throws 611
        /// naming the path.
        /// </summary>
        protected internal void CheckLocalFileReadable()
        {
            bool flag = LocalPath.F() <= 0;
            if (!flag)
            {
                flag = new FileHandle(GetLocalPathText()).c();
                if (!flag)
                {
                    throw new PgpException(611, "Cannot open file \"" + GetLocalPathText() + "\" for reading.");
                }
            }
        }
        /// <summary>
        /// Guards against replacing an existing local file: it throws 608 only when FileHandle.c()
        /// is true, Overwrite is false and the transfer is not a resume, where a resume means a
        /// nonzero StartByte or a Range that is not ignored, is non-empty and fails yJ("0-").
        /// </summary>
        protected internal void CheckOverwrite()
        {
            bool flag = LocalPath.F() <= 0;
            if (!flag)
            {
                flag = new FileHandle(GetLocalPathText()).c();
                flag = Overwrite || !flag || (StartByte != 0L || !ignoreRange && RangeHeader.S() != 0 && !RangeHeader.yJ("0-"));
                if (!flag) throw new PgpException(608, "LocalFile exists and Overwrite is set to False.");
            }
        }
        /// <summary>
        /// Builds the Range header value into header. Without StartByte the user range is sent as
        /// bytes=&lt;range&gt;. With StartByte the range start is shifted by it: StartByte 100 with
        /// 500-999 gives bytes=600-999, with 500- gives bytes=600-, and with no range gives
        /// bytes=100-. With neither, header is only cleared.
        /// </summary>
        protected internal void BuildRangeHeader(TextBuilder2 header)
        {
            header.c();
            long first, last;
            int dash;
            bool flag = StartByte > 0L || !(RangeHeader.S() > 0);
            if (!flag)
            {
                header.V("bytes=");
                header.R(RangeHeader.b());
            }
            else
            {
                flag = StartByte <= 0L;
                if (!flag)
                {
                    first = StartByte;
                    last = -1L;
                    flag = RangeHeader.S() <= 0;
                    if (!flag)
                    {
                        dash = RangeHeader.yX('-');
                        flag = dash > 0;
                        // A range whose dash is missing or first, such as -500, throws 202, since
                        // the start must be a number.
                        if (!flag) throw new PgpException(202, "The Range property's value is not formatted correctly.");
                        header.ym(RangeHeader);
                        header.X(0, dash);
                        first += header.t();
                        flag = RangeHeader.S() <= dash + 1;
                        if (!flag)
                        {
                            header.V(RangeHeader.RU(dash + 1));
                            last = header.t();
                            // The shifted start must stay below the end: StartByte 600 with
                            // 500-999 gives 1100, which is not below 999 and throws 202.
                            flag = first < last;
                            if (!flag) throw new PgpException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
                        }
                    }
                    header.V("bytes=");
                    header.A(first);
                    header.t('-');
                    flag = last <= -1L;
                    if (!flag)
                    {
                        header.A(last);
                    }
                }
            }
        }
        /// <summary>
        /// Acts only when resuming, that is with a positive StartByte or an unignored, non-empty
        /// Range that fails yJ("0-"). A plain download to a LocalPath then calls m(true); one that
        /// must be decrypted or decompressed cannot resume into DownloadStream (609) and calls
        /// m(true) only when DownloadTempFile is set.
        /// </summary>
        protected internal void PrepareResume(bool decrypt)
        {
            bool flag = StartByte <= 0L && (ignoreRange || RangeHeader.S() <= 0 || RangeHeader.yJ("0-"));
            if (!flag)
            {
                flag = decrypt && IsEncryptionEnabled() || IsCompressionEnabled();
                if (!flag)
                {
                    flag = LocalPath.F() <= 0;
                    if (!flag)
                    {
                        m(true);
                    }
                }
                else
                {
                    flag = DownloadStream == null;
                    if (!flag) throw new PgpException(609, "Resuming a download of an encrypted file to a stream is not supported.");
                    flag = DownloadTempFile.S() <= 0;
                    if (!flag)
                    {
                        m(true);
                    }
                }
            }
        }
        protected internal void StartTransfer(bool decrypt)
        {
            StartTransferAt(decrypt, -1L);
        }
        protected internal void StartTransferAt(bool decrypt, long totalLength)
        {
            RunTransfer(decrypt, totalLength, true);
        }
        /// <summary>
        /// Prepares the download target before the request: CheckOverwrite runs for file targets,
        /// the data limit is armed through ResumeFromOffset, and the target is chosen. Plain data
        /// goes to DownloadStream or the LocalPath file; data to be decrypted or decompressed goes
        /// to a wrapped DownloadStream or to a DownloadTempFile. startProgress then puts progress
        /// into the download state.
        /// </summary>
        protected internal void RunTransfer(
            bool decrypt,
            long totalLength,
            bool startProgress)
        {
            CmsContent target;
            bool flag = DownloadStream != null || !(LocalPath.F() > 0);
            if (!flag)
            {
                CheckOverwrite();
            }
            ResumeFromOffset(true);
            flag = (!decrypt || !IsEncryptionEnabled()) && !IsCompressionEnabled();
            if (!flag)
            {
                flag = DownloadStream == null;
                if (!flag)
                {
                    target = DownloadStream;
                    flag = !IsCompressionEnabled();
                    if (!flag)
                    {
                        // The wrapping order makes incoming bytes pass through EncryptingStream2
                        // with the decryptor first, then the chunk-encoding writer, then
                        // DownloadStream, matching TransformFile's decrypt path.
                        target = new ChunkEncodingWriter(target, compressionMethod - 1);
                    }
                    flag = !decrypt || !IsEncryptionEnabled();
                    if (!flag)
                    {
                        target = new EncryptingStream2(target, CreateDecryptor());
                    }
                    ddM(target);
                }
                else
                {
                    flag = !(DownloadTempFile.S() == 0);
                    if (!flag)
                    {
                        // A resumed transformed download needs an existing DownloadTempFile, since
                        // the earlier raw bytes are there; a fresh one gets a path through
                        // ReadTempFile.
                        flag = StartByte <= 0L && (ignoreRange || RangeHeader.S() <= 0 || RangeHeader.yJ("0-"));
                        if (!flag)
                        {
                            throw new PgpException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
                        }
                        ReadTempFile(DownloadTempFile);
                    }
                    ddx(DownloadTempFile.b());
                }
            }
            else
            {
                flag = DownloadStream == null;
                if (!flag)
                {
                    ddM(DownloadStream);
                }
                else
                {
                    flag = LocalPath.F() <= 0;
                    if (!flag)
                    {
                        ddx(GetLocalPath());
                    }
                }
            }
            flag = !startProgress;
            if (!flag)
            {
                StartProgress(totalLength);
            }
        }
        /// <summary>
        /// Progress ends, m(false) runs, the data limit is cleared through RX, and ResetState then
        /// clears headers and targets, in that order.
        /// </summary>
        protected internal void CleanupTransfer()
        {
            EndProgress(); m(false); ResumeFromOffset(false); ResetState();
        }
        /// <summary>
        /// Only when compression or encryption is on but there is no DownloadTempFile,
        /// DownloadStream or LocalPath does the body from IK() go into body.
        /// </summary>
        protected internal void ReadCachedBody(ByteBuffer3 body)
        {
            bool flag = !IsCompressionEnabled() && !IsEncryptionEnabled() && !(DownloadTempFile.S() > 0);
            if (!flag)
            {
            }
            else
            {
                flag = DownloadTempFile.S() != 0 || DownloadStream != null || LocalPath.F() != 0;
                if (!flag)
                {
                    body.b(IK());
                }
            }
        }
        /// <summary>
        /// Finishes a download after the request. If nothing went to DownloadStream or a transform
        /// temp file, the body is copied into body when there is no LocalPath, or
        /// CreateLocalDirectory runs when there is one. When decryption or decompression is needed
        /// and a DownloadTempFile exists, TransformFile turns it into the LocalPath file or into
        /// body, and the temp file is deleted and cleared even if that fails.
        /// </summary>
        protected internal void CompleteDownload(
            ByteBuffer3 body,
            bool decrypt)
        {
            bool flag = (decrypt && IsEncryptionEnabled() || IsCompressionEnabled()) && DownloadTempFile.S() != 0 || DownloadStream != null;
            if (!flag)
            {
                flag = !(LocalPath.F() == 0);
                if (!flag)
                {
                    ReadBodyTo(body);
                }
                else
                {
                    CreateLocalDirectory();
                }
            }
            flag = !(decrypt && IsEncryptionEnabled()) && !IsCompressionEnabled() || !(DownloadTempFile.S() > 0);
            if (!flag)
            {
                try
                {
                    TransformFile(DownloadTempFile.b(), false, body, null);
                }
                finally
                {
                    DeleteLocalFile(DownloadTempFile.b());
                    DownloadTempFile.c();
                }
            }
        }
        /// <summary>
        /// Picks the upload source in the order path, UploadStream, LocalPath and hands it to p or
        /// base.ddB. Returns true only when none of them exists.
        /// </summary>
        protected internal bool OpenUploadSource(string path)
        {
            bool flag;
            flag = W(path) <= 0;
            if (!flag)
            {
                p(path);
            }
            else
            {
                flag = UploadStream == null;
                if (!flag)
                {
                    base.ddB(UploadStream);
                }
                else
                {
                    flag = LocalPath.F() <= 0;
                    if (!flag)
                    {
                        p(GetLocalPathText());
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Fills fragment with the piece starting at StartByte, of length min(FragmentSize,
        /// totalLength - StartByte): with totalLength 26214400, StartByte 20971520 and the default
        /// size, 5242880 bytes. Streams and files are read until the piece is full; in-memory data
        /// is taken from data at StartByte.
        /// </summary>
        void ReadFragment(CmsContent source, ByteBuffer3 data, bool fromFile, long totalLength, ByteBuffer3 fragment)
        {
            int length = (int)(totalLength - StartByte > FragmentSize ? FragmentSize : totalLength - StartByte);
            int remaining;
            bool flag = UploadStream == null && !fromFile;
            if (!flag)
            {
                fragment.QO(length);
                remaining = length;
                while (remaining > 0)
                {
                    try
                    {
                        // Each uy call writes at offset length - remaining, so short reads are
                        // joined into one contiguous fragment.
                        remaining -= source.uy(fragment.k(), length - remaining, remaining);
                    }
                    catch (IOException ex)
                    {
                        // On an I/O error the partial fragment is reset through Y and the code
                        // tells the sources apart: 611 for a file, 612 for a stream.
                        fragment.Y();
                        flag = !fromFile;
                        if (!flag)
                            throw new PgpException(611, "Error when reading file: " + PgpException.D(ex));
                        throw new PgpException(612, "Error when reading stream: " + PgpException.D(ex));
                    }
                }
            }
            else
            {
                fragment.l(data.QU((int)StartByte), length);
            }
        }
        /// <summary>
        /// Sends an upload as fragments. The source is filePath or the LocalPath file when
        /// available, else UploadStream, else in-memory data, and the file or stream is first moved
        /// to StartByte. Each pass reads one fragment, hands it to OnFragmentReceived and asks
        /// OnFragmentProgress whether to abort. This method does not move StartByte inside the
        /// loop, so the loop ends only when a called member advances it to totalLength or an
        /// exception leaves.
        /// </summary>
        protected internal void TransferFragments(
            long totalLength,
            ByteBuffer3 data,
            string filePath)
        {
            bool fromFile;
            FileReader file;
            string path;
            ByteBuffer3 fragment;
            bool[] abort;
            // An empty upload sends no fragments, only a 0 percent and a 100 percent event, with
            // errors from the handler ignored.
            bool flag = !(totalLength == 0L);
            if (!flag)
            {
                try
                {
                    NotifyProgress(0, 0L, 0L, 0);
                }
                catch (Exception)
                {
                }
                try
                {
                    NotifyProgress(0, 0L, 0L, 100);
                }
                catch (Exception)
                {
                }
            }

            else
            {
                fromFile = false;
                file = null;
                // A file is used when filePath has W above zero, or when there is no UploadStream
                // and LocalPath is set.
                flag = W(filePath) <= 0 && (UploadStream != null || !(LocalPath.F() > 0));
                if (!flag)
                {
                    path = W(filePath) > 0 ? filePath : GetLocalPathText();
                    try
                    {
                        file = new FileReader(path);
                        flag = StartByte <= 0L;
                        if (!flag)
                        {
                            file.dPB(StartByte);
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure opening or seeking the file closes what was opened and
                        // becomes 611 naming the path.
                        flag = file == null;
                        if (!flag)
                        {
                            try
                            {
                                file.djr();
                            }
                            catch (IOException)
                            {
                            }
                        }
                        throw new PgpException(611, "Cannot open file \"" + path + "\" for reading.");
                    }
                    fromFile = true;
                }
                else
                {
                    flag = UploadStream == null || !(StartByte > 0L);
                    if (!flag)
                    {
                        try
                        {
                            UploadStream.dPB(StartByte);
                        }
                        catch (Exception)
                        {
                            throw new PgpException(612, "Could not seek upload stream to StartByte.");
                        }
                    }
                }
                // Ceiling division: 26214400 bytes at 10485760 per fragment is 2 full fragments
                // plus 1 for the remainder, so 3; fragmentIndex starts at the fragment holding
                // StartByte, so a StartByte of 10485760 gives 1.
                fragmentCount = (int)(totalLength / FragmentSize) + (totalLength % FragmentSize == 0L ? 0 : 1);
                fragmentIndex = (int)(StartByte / FragmentSize);
                // When StartByte is already at or past the end, no fragment is sent, but the reset
                // and close steps below still run.
                flag = StartByte >= totalLength;
                if (!flag)
                {
                    BeginProgress(totalLength);
                    try
                    {
                        fragment = new ByteBuffer3();
                        while (StartByte < totalLength)
                        {
                            D();
                            ReadFragment(!fromFile ? UploadStream : file, data, fromFile, totalLength, fragment);
                            OnFragmentReceived(fragment, totalLength);
                            fragmentIndex++;
                            // A fresh one-element array per fragment lets OnFragmentProgress set
                            // abort[0] to stop the upload with 606.
                            bool[] cancel = new bool[1];
                            abort = cancel;
                            OnFragmentProgress(fragmentIndex, fragmentCount, abort);
                            flag = !abort[0];
                            if (!flag) throw new PgpException(606, "Upload was aborted by user.");
                        }
                    }
                    catch (PgpException)
                    {
                        // On a PgpException the file is closed before rethrowing; the finally
                        // block ends this progress run either way.
                        flag = !fromFile;
                        if (!flag)
                        {
                            try
                            {
                                file.djr();
                            }
                            catch (IOException)
                            {
                            }
                        }
                        throw;
                    }
                    finally
                    {
                        EndProgress();
                    }
                }
                // After the loop StartByte and the counters are zeroed so the next transfer starts
                // fresh; UploadStream is closed only when av() is true.
                StartByte = 0L;
                fragmentIndex = fragmentCount = 0;
                flag = UploadStream == null || !av();
                if (!flag)
                {
                    try
                    {
                        UploadStream.djr();
                    }
                    catch (Exception ex) { throw new PgpException(612, "Error when closing stream: " + PgpException.D(ex)); }
                }
                flag = !fromFile;
                if (!flag)
                {
                    try
                    {
                        file.djr();
                    }
                    catch (IOException ex) { throw new PgpException(611, "Error when closing file: " + PgpException.D(ex)); }
                }
            }
        }
        /// <summary>
        /// Empty by default; subclasses receive each fragment here.
        /// </summary>
        protected internal virtual void OnFragmentReceived(ByteBuffer3 fragment, long totalLength)
        {
        }
        /// <summary>
        /// Percent of progressBase plus progressCurrent over progressTotal, truncated: 250 of 1000
        /// gives 25. An unknown total gives -1, reaching the total gives 100, and nothing done
        /// gives 0, except in states 2 and 4 with a total of 0, which report 100.
        /// </summary>
        int ComputeProgressPercent()
        {
            long done = progressBase + progressCurrent;
            int percent;
            bool flag = !(progressTotal == -1L);
            if (!flag)
            {
                percent = -1;
            }
            else
            {
                flag = !(done == 0L);
                if (!flag)
                {
                    flag = progressTotal != 0L || progressState != 2 && !(progressState == 4);
                    if (!flag)
                    {
                        percent = 100;
                    }
                    else
                    {
                        percent = 0;
                    }
                }
                else
                {
                    flag = !(done == progressTotal);
                    if (!flag)
                    {
                        percent = 100;
                    }
                    else
                    {
                        percent = (int)((double)done / (double)progressTotal * 100.0);
                    }
                }
            }
            return percent;
        }
        /// <summary>
        /// Sets up download progress in state 3. A negative totalLength leaves progressTotal as
        /// EndProgress left it, -1 after a full reset, so the first direction-1 event can work it
        /// out in UpdateProgress; otherwise ProgressAbsolute decides whether StartByte is
        /// subtracted.
        /// </summary>
        protected internal void StartProgress(long totalLength)
        {
            EndProgress();
            progressBase = ProgressAbsolute ? StartByte : 0L;
            progressCurrent = 0L;
            bool flag = totalLength < 0L;
            if (!flag)
            {
                progressTotal = totalLength;
                flag = ProgressAbsolute;
                if (!flag)
                {
                    progressTotal -= StartByte;
                }
            }
            progressState = 3;
        }
        /// <summary>
        /// Starts upload progress in state 1 for the outermost call only; nested calls just raise
        /// progressDepth and must each be matched by EndProgress. At depth 0 the EndProgress call
        /// resets everything and leaves the depth at 0, which the increment raises to 1.
        /// </summary>
        protected internal void BeginProgress(long totalLength)
        {
            bool flag = !(progressDepth == 0);
            if (!flag)
            {
                EndProgress();
                progressDepth++;
                progressBase = ProgressAbsolute ? StartByte : 0L;
                progressCurrent = 0L;
                progressTotal = totalLength;
                flag = ProgressAbsolute;
                if (!flag)
                {
                    progressTotal -= StartByte;
                }
                progressState = 1;
            }
            else
            {
                progressDepth++;
            }
        }
        /// <summary>
        /// Throttles events: one is sent when the percent is -1 or 100 or has risen by at least
        /// ProgressStep since the last one sent. With step 5 and a last percent of 10, 13 is
        /// skipped and 15 is sent; a skipped event does not update lastProgressPercent, so small
        /// rises add up.
        /// </summary>
        void FireProgress(int direction)
        {
            int percent = ComputeProgressPercent();
            bool flag = percent != -1 && percent != 100 && percent - lastProgressPercent < ProgressStep;
            if (!flag)
            {
                lastProgressPercent = percent;
                NotifyProgress(direction, progressBase + progressCurrent, progressTotal, lastProgressPercent);
            }
        }
        protected internal void EndProgress()
        {
            ResetProgress(false);
        }
        /// <summary>
        /// Lowers progressDepth and, when forced or when no nesting remains, returns all progress
        /// fields to idle: state 0, counters and total -1, last percent -1. Forcing is used when a
        /// transfer reaches its total.
        /// </summary>
        void ResetProgress(bool force)
        {
            progressDepth--;
            bool flag = !force && progressDepth > 0;
            if (!flag)
            {
                progressDepth = 0;
                progressState = 0;
                progressBase = progressCurrent = progressTotal = -1L;
                lastProgressPercent = -1;
            }
        }
        /// <summary>
        /// Moves the progress machine on each event: value -1 comes from NotifyComplete, -2 from
        /// NotifyStatus and a byte count from NotifyData through b(). States 1 and 3 only send the
        /// first event and move to 2 and 4; state 3 also works out an unknown total from
        /// base.f[1].f unless X() and O() both return 2.
        /// </summary>
        void UpdateProgress(int direction, long value)
        {
            bool flag;
            flag = progressState != 0;
            if (flag)
            {
                flag = progressState > 2 || direction == 0;
                if (flag)
                {
                    flag = progressState < 3 || direction == 1;
                }
            }
            bool active = flag;
            if (!active)
            {
            }
            else
            {
                switch (progressState)
                {
                    case 1:
                        {
                            try
                            {
                                FireProgress(direction);
                            }
                            finally
                            {
                                progressState = 2;
                            }
                            break;
                        }
                    // In the upload state counts are per segment: after BeginProgress(1000), a
                    // value of 300 gives 30 percent, a -2 then moves those 300 into progressBase
                    // without an event, and a following 200 gives 500, or 50 percent. -1 is
                    // ignored here.
                    case 2:
                        {
                            flag = !(value == -1L);
                            if (!flag)
                            {
                                break;
                            }
                            flag = !(value == -2L);
                            if (!flag)
                            {
                                flag = !(progressBase + progressCurrent == progressTotal);
                                if (!flag)
                                {
                                    value = 0L;
                                }
                                else
                                {
                                    progressBase += progressCurrent;
                                    progressCurrent = 0L;
                                    break;
                                }
                            }
                            else
                            {
                                // A count that would pass the total is clipped: with progressBase
                                // 900 and total 1000, 300 becomes 100, which reaches the total and
                                // forces a reset after the event.
                                flag = progressBase + value <= progressTotal;
                                if (!flag)
                                {
                                    value = progressTotal - progressBase;
                                }
                            }
                            flag = value < 0L;
                            if (!flag)
                            {
                                progressCurrent = value;
                            }
                            try
                            {
                                FireProgress(direction);
                            }
                            finally
                            {
                                flag = !(progressBase + progressCurrent == progressTotal);
                                if (!flag)
                                {
                                    ResetProgress(true);
                                }
                            }
                            break;
                        }
                    case 3:
                        {
                            flag = progressTotal >= 0L;
                            if (!flag)
                            {
                                flag = X() != 2 || !(O() == 2);
                                if (!flag)
                                {
                                    progressTotal = -1L;
                                }
                                else
                                {
                                    // base.f[1].f supplies the total, plus StartByte when
                                    // ProgressAbsolute so it lines up with progressBase.
                                    progressTotal = base.f[1].f;
                                    flag = !ProgressAbsolute;
                                    if (!flag)
                                    {
                                        progressTotal += StartByte;
                                    }
                                }
                            }
                            try
                            {
                                FireProgress(direction);
                            }
                            finally
                            {
                                progressState = 4;
                            }
                            break;
                        }
                    // In the download state each count replaces progressCurrent outright, with no
                    // clipping or segments. A -2 with an unknown total resets and stops; a -1 or
                    // another negative value keeps the count and still sends an event.
                    case 4:
                        {
                            flag = !(value == -2L);
                            if (!flag)
                            {
                                flag = !(progressBase + progressCurrent == progressTotal);
                                if (!flag)
                                {
                                    value = 0L;
                                }
                                else
                                {
                                    flag = !(progressTotal == -1L);
                                    if (!flag)
                                    {
                                        ResetProgress(true);
                                        break;
                                    }
                                }
                            }
                            flag = value < 0L;
                            if (!flag)
                            {
                                progressCurrent = value;
                            }

                            try
                            {
                                FireProgress(direction);
                            }
                            finally
                            {
                                // Reaching the total ends the run with a forced reset, so a later
                                // transfer starts idle.
                                flag = !(progressBase + progressCurrent == progressTotal);
                                if (!flag)
                                {
                                    ResetProgress(true);
                                }
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Sends text through DispatchMessage with its flag set to true.
        /// </summary>
        protected internal void SendMessage(
            string target,
            int kind,
            string text)
        {
            DispatchMessage(target, kind, text, true);
        }
        /// <summary>
        /// Encodes text with Ascii.E and passes -1 as the data length to SendRequest.
        /// </summary>
        protected internal void DispatchMessage(string target, int kind, string text, bool flag)
        {
            SendRequest(target, kind, Ascii.E(text), -1, flag);
        }
        /// <summary>
        /// Clears both header lists and the targets set through ddx, p, ddM and ddB. The stream
        /// from base.c() is captured before ddM(null) and ddB(null) and only then handed to
        /// FlushDecryptor.
        /// </summary>
        protected internal virtual void ResetState()
        {
            RequestHeaders.Clear();
            ExtraHeaders.Clear();
            ddx("");
            p("");
            CmsContent stream = base.c();
            ddM(null);
            ddB(null);
            FlushDecryptor(stream);
        }
        /// <summary>
        /// Turns the body from IK() into text; a leading Utf8Bom is skipped so it does not show up
        /// as the first character.
        /// </summary>
        protected internal void ReadErrorText(TextBuilder2 text)
        {
            byte[] body = IK();
            bool flag = !ByteBuffer2.H(body, Utf8Bom);
            if (!flag)
            {
                text.V(Ascii.c(body, Utf8Bom.Length, body.Length - Utf8Bom.Length));
            }
            else
            {
                text.V(Ascii.V(body));
            }
        }
        protected internal virtual void OnRequestComplete()
        {

        }
        protected internal void ReadBodyTo(ByteBuffer3 body)
        {
            body.b(IK());
        }
        /// <summary>
        /// Prefix that ReadErrorText strips from response bodies.
        /// </summary>
        public static byte[] Utf8Bom = new byte[] { 239, 187, 191 };
        /// <summary>
        /// Sends the request and routes the body text. PATCH (7) and MOVE (8) are sent as action 5
        /// with the real name set through Rg, which is cleared again whatever happens. On failure
        /// the body is read and, unless empty or the code is 301 or 201, passed to
        /// HandleErrorResponse; the original exception is then rethrown. With readResponse a
        /// successful body goes to HandleSuccessResponse.
        /// </summary>
        protected internal void ExecuteRequest(
            int action,
            bool readResponse)
        {
            PgpException failure = null;
            TextBuilder2 text;
            bool flag;
            try
            {
                flag = !(action == 7);
                if (!flag)
                {
                    Rg("PATCH");
                    action = 5;
                }
                else
                {
                    flag = !(action == 8);
                    if (!flag)
                    {
                        Rg("MOVE");
                        action = 5;
                    }
                }
                dnd(action);
            }
            catch (PgpException ex)
            {
                failure = ex;
            }
            finally
            {
                Rg("");
            }
            text = new TextBuilder2();
            flag = failure == null;
            if (!flag)
            {
                ReadErrorText(text);
                flag = text.S() <= 0 || failure.D() == 301 || failure.D() == 201;
                if (!flag)
                {
                    HandleErrorResponse(text);
                    throw failure;
                }
                // HEAD failures call OnRequestComplete before rethrowing; 7 and 8 were changed to
                // 5 above, so they never reach this test.
                flag = !(action == 3);
                if (!flag)
                {
                    OnRequestComplete();
                }
                throw failure;
            }
            flag = !readResponse;
            if (!flag)
            {
                ReadErrorText(text);
                HandleSuccessResponse(text);
            }
        }
        /// <summary>
        /// Needs Mv() true, else 602; appends the StringHelper2.Uz text of fbq, when present,
        /// followed by that of calvidex.b().
        /// </summary>
        void AppendRawRequest(TextBuilder2 target)
        {
            bool flag = Mv();
            if (!flag)
            {
                throw new PgpException(602, "You must set TransferredRequest to ON first.");
            }
            target.R((fbq != null ? StringHelper2.Uz(fbq) : "") + StringHelper2.Uz(calvidex.b()));
        }
        /// <summary>
        /// Same Mv() requirement; appends ID(), IY() and the StringHelper2.aU text of the body from
        /// IK(), joined by CRLF.
        /// </summary>
        void AppendRawResponse(TextBuilder2 target)
        {
            bool flag = Mv();
            if (!flag)
            {
                throw new PgpException(602, "You must set TransferredRequest to ON first.");
            }
            TextBuilder2 output = target;
            string[] parts = new string[5];
            parts[0] = ID();
            parts[1] = "\r\n";
            parts[2] = IY();
            parts[3] = "\r\n";
            parts[4] = StringHelper2.aU(IK());
            output.R(string.Concat(parts));
        }
        /// <summary>
        /// Returns the p() value of the first entry in Is() for which F(name) is true, or an empty
        /// string when none matches.
        /// </summary>
        protected internal string FindCookie(string name)
        {
            ObjectList2 cookies = Is();
            for (int index = 0; index < cookies.Count; index++)
            {
                HeaderEntry entry = (HeaderEntry)cookies[index];
                bool flag = !entry.F(name);
                if (!flag)
                {
                    return entry.p();
                }
            }
            return "";
        }
        /// <summary>
        /// Appends the exchange to RawRequest and RawResponse only when Mv() is true, so the 602
        /// checks in the Append methods cannot fire from here; any other error is swallowed so
        /// logging never fails the request.
        /// </summary>
        protected internal void LogTransaction()
        {
            bool flag = Mv();
            if (!flag)
            {
            }
            else
            {
                try
                {
                    flag = !SuppressLog;
                    if (!flag)
                    {
                        RawRequest.R("*********BEGIN REQUEST*********\r\n");
                    }
                    AppendRawRequest(RawRequest);
                    flag = !SuppressLog;
                    if (!flag)
                    {
                        RawRequest.R("\r\n*********END REQUEST*********\r\n");
                        RawResponse.R("*********BEGIN RESPONSE*********\r\n");
                    }
                    AppendRawResponse(RawResponse);
                    flag = !SuppressLog;
                    if (!flag)
                    {
                        RawResponse.R("\r\n*********END RESPONSE*********\r\n");
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        protected internal void ClearLogs()
        {
            RawRequest.c();
            RawResponse.c();
        }
        protected internal void AddHeader(string name, string value)
        {
            // Always appends, so calling it twice with one name keeps both values.
            SetHeader(RequestHeaders, name, value, true);
        }
        protected internal void AddIntHeader(string name, int value)
        {
            NameValuePair entry = new NameValuePair();
            entry.U(name);
            entry.m(value);
            PutHeader(RequestHeaders, entry, true);
        }
        protected internal void AddLongHeader(
            string name,
            long value)
        {
            NameValuePair entry = new NameValuePair();
            entry.U(name);
            entry.I(value);
            PutHeader(RequestHeaders, entry, true);
        }
        protected internal void AddHeaderIfValue(string name, string value)
        {
            // Skips null values and those with W of 0 instead of adding an empty header.
            bool flag = value == null || !(W(value) > 0);
            if (!flag)
            {
                AddHeader(name, value);
            }
        }
        protected internal void AddExtraIntHeader(
            string name,
            int value)
        {
            NameValuePair entry = new NameValuePair();
            entry.U(name);
            entry.m(value);
            PutHeader(ExtraHeaders, entry, false);
        }
        protected internal void AddExtraLongHeader(
            string name,
            long value)
        {
            NameValuePair entry = new NameValuePair();
            entry.U(name);
            entry.I(value);
            PutHeader(ExtraHeaders, entry, false);
        }
        protected internal void AddExtraHeader(string name, string value)
        {
            // Replaces an existing ExtraHeaders entry of the same name, found through
            // IndexOfHeader, or adds a new one.
            SetHeader(ExtraHeaders, name, value, false);
        }
        protected internal void SetHeader(ObjectList2 headers, string name, string value, bool append)
        {
            NameValuePair entry = new NameValuePair();
            entry.U(name);
            entry.N(value);
            PutHeader(headers, entry, append);
        }
        /// <summary>
        /// Ignores entries whose name gives W of 0. With append the entry is always added;
        /// otherwise an entry found by IndexOfHeader keeps its place and takes the new value
        /// through N(entry.I()).
        /// </summary>
        void PutHeader(ObjectList2 headers, NameValuePair entry, bool append)
        {
            int index;
            bool flag = !(W(entry.D()) == 0);
            if (!flag)
            {
            }
            else
            {
                index = append ? -1 : IndexOfHeader(headers, entry.D());
                flag = index < 0;
                if (!flag)
                {
                    ((NameValuePair)headers[index]).N(entry.I());
                }
                else
                {
                    headers.Add(entry);
                }
            }
        }
        protected internal void AddIntHeaderIf(
            bool condition,
            string name,
            int value)
        {
            // Adds an extra int header only when condition is true.
            bool flag = !condition;
            if (!flag)
            {
                AddExtraIntHeader(name, value);
            }
        }
        protected internal void AddExtraHeaderIf(
            bool condition,
            string name,
            string value)
        {
            bool flag = !condition;
            if (!flag)
            {
                AddExtraHeader(name, value);
            }
        }
        protected internal void AddOptionalHeader(string name, string value)
        {
            // Adds an extra header only for values that are non-null and have W above zero.
            AddExtraHeaderIf(value != null && W(value) > 0, name, value);
        }
        protected internal bool ContainsHeader(ObjectList2 headers, string name)
        {
            bool flag = IndexOfHeader(headers, name) >= 0;
            return flag;
        }
        /// <summary>
        /// Linear search returning the first index whose name compares to 0 through I, or -1.
        /// </summary>
        protected internal int IndexOfHeader(ObjectList2 headers, string name)
        {
            for (int index = 0; index < headers.Count; index++)
            {
                NameValuePair entry = (NameValuePair)headers[index];
                bool flag = !(I(name, entry.D()) == 0);
                if (!flag)
                {
                    return index;
                }
            }
            return -1;
        }
        /// <summary>
        /// True when every bit of mask is set in flags: flags 6 with mask 2 gives true, with mask 5
        /// false, since 6 &amp; 5 is 4.
        /// </summary>
        protected internal bool HasFlag(int flags, int mask)
        {
            bool flag = (flags & mask) == mask;
            return flag;
        }
        protected internal void WriteCurrentDate(TextBuilder2 target)
        {
            target.V(StringHelper2.S());
        }
        /// <summary>
        /// Clears target and writes the items with separator between them, so a, b and c with ", "
        /// give "a, b, c"; an empty list leaves target empty.
        /// </summary>
        protected internal void JoinStrings(StringList3 items, string separator, TextBuilder2 target)
        {
            target.c();
            bool flag = !(items.X() == 0);
            if (!flag)
            {
            }
            else
            {
                for (int index = 0; index < items.X(); index++)
                {
                    flag = index <= 0;
                    if (!flag)
                    {
                        target.R(separator);
                    }
                    target.R(items.c(index));
                }
            }
        }
        protected internal void ReadLinesInto(string text, string separator, StringList3 lines)
        {
            // Trims lines, drops empty ones and skips duplicates.
            ReadLinesWithOptions(text, separator, lines, true, false, false);
        }
        /// <summary>
        /// Splits text with a LineReader into lines. Text with W of 0 returns before lines is
        /// cleared, so earlier content stays; otherwise lines is cleared first. With trim, each
        /// line goes through E and is dropped if then empty unless keepEmpty; without
        /// allowDuplicates a line already found in lines through q is skipped.
        /// </summary>
        protected internal void ReadLinesWithOptions(
            string text,
            string separator,
            StringList3 lines,
            bool trim,
            bool keepEmpty,
            bool allowDuplicates)
        {
            LineReader reader;
            TextBuilder2 line;
            bool flag = !(W(text) == 0);
            if (!flag)
            {
            }
            else
            {
                reader = new LineReader(text, separator, false);
                reader.A(!keepEmpty);
                lines.t();
                line = new TextBuilder2();
                while (reader.F())
                {
                    line.V(reader.p());
                    flag = !trim;
                    if (!flag)
                    {
                        line.E();
                        flag = keepEmpty || line.S() != 0;
                        if (!flag)
                        {
                            continue;
                        }
                    }
                    flag = allowDuplicates || lines.q(line.b()) < 0;
                    if (!flag)
                    {
                        continue;
                    }
                    lines.F(line.b());
                }
            }
        }
        /// <summary>
        /// Rebuilds text with the same separator after trimming, dropping empty lines and
        /// duplicates; empty input leaves target unchanged.
        /// </summary>
        protected internal void ReadLinesToText(string text, string separator, TextBuilder2 target)
        {
            StringList3 lines;
            bool flag = !(W(text) == 0);
            if (!flag)
            {
            }
            else
            {
                lines = new StringList3();
                ReadLinesInto(text, separator, lines);
                JoinStrings(lines, separator, target);
            }
        }
        /// <summary>
        /// Splits path into head and tail at one slash, found through yO with splitAtFirst and yA
        /// otherwise; with splitAtFirst, a head passing yJ("/") first goes through Z(1). When a
        /// slash is found, head keeps the text before it and tail gets the text after it unless the
        /// slash is the last character. Without a slash, splitAtFirst leaves all of path in head,
        /// while the other mode moves it to tail and empties head.
        /// </summary>
        public static void SplitPath(
            string path,
            TextBuilder2 head,
            TextBuilder2 tail,
            bool splitAtFirst)
        {
            head.V(path);
            int index;
            bool flag = !splitAtFirst || !head.yJ("/");
            if (!flag) { head.Z(1); }
            index = splitAtFirst ? head.yO("/") : head.yA("/");
            flag = index <= -1;
            if (!flag)
            {
                flag = index >= head.S() - 1;
                if (!flag)
                {
                    tail.V(head.RU(index + 1));
                }
                head.X(0, index);
            }
            else
            {
                flag = splitAtFirst;
                if (!flag)
                {
                    tail.V(head.b());
                    head.V("");
                }
            }
        }
        protected internal void ValidateArgument(string value, string message)
        {
            ValidateNotEmpty(value, message, false);
        }
        /// <summary>
        /// Null or W of 0 throws: 604 when missing is true, else 202, with message as given.
        /// </summary>
        protected internal void ValidateNotEmpty(string value, string message, bool missing)
        {
            bool flag = value != null && W(value) != 0;
            if (!flag)
            {
                throw new PgpException(missing ? 604 : 202, message);
            }
        }
        /// <summary>
        /// Forwards the code to the handler, then feeds it to UpdateProgress as the direction with
        /// value -2, which closes the current upload segment.
        /// </summary>
        public override void NotifyStatus(int code)
        {
            bool flag = handler == null;
            if (!flag)
            {
                handler.du(code);
            }
            UpdateProgress(code, -2L);
        }
        /// <summary>
        /// Only forwards to the handler; progress is not touched.
        /// </summary>
        public override void NotifyMessage(int code, string message)
        {
            bool flag = handler == null;
            if (!flag)
            {
                handler.s(code, message);
            }
        }
        /// <summary>
        /// Does nothing by default, so abort stays false and uploads continue.
        /// </summary>
        public virtual void OnFragmentProgress(
            int index,
            int count,
            bool[] abort)
        {
        }
        public override void NotifyRequest(string name, string value)
        {
            bool flag = handler == null;
            if (!flag)
            {
                handler.KP(name, value);
            }
        }
        public override void NotifyHeader(
            int code,
            string name,
            string value)
        {
            bool flag = handler == null;
            if (!flag)
            {
                handler.yQ(code, name, value);
            }
        }
        /// <summary>
        /// Last step of every progress event; with no handler the event is dropped.
        /// </summary>
        public void NotifyProgress(
            int direction,
            long transferred,
            long total,
            int percent)
        {
            bool flag = handler == null;
            if (!flag)
            {
                handler.Pr(direction, transferred, total, percent);
            }
        }
        /// <summary>
        /// Forwards the code and then calls UpdateProgress with -1, which download progress turns
        /// into an event and upload progress ignores.
        /// </summary>
        public override void NotifyComplete(int code)
        {
            bool flag = handler == null;
            if (!flag)
            {
                handler.dg(code);
            }
            UpdateProgress(code, -1L);
        }
        /// <summary>
        /// With allowTransferEventOnly set, IJ() runs for every data event whose status from
        /// Nb(fav) does not start with 4 or 5. The event then goes to the handler, and the count
        /// from b() goes to UpdateProgress.
        /// </summary>
        public override void NotifyData(
            int direction,
            long count,
            int length,
            byte[] data)
        {
            string status;
            bool flag = !allowTransferEventOnly;
            if (!flag)
            {
                status = "";
                try
                {
                    status = Nb(fav);
                }
                catch (Exception)
                {
                }
                flag = status.StartsWith("4", StringComparison.Ordinal) || status.StartsWith("5", StringComparison.Ordinal);
                if (!flag)
                {
                    IJ();
                }
            }
            flag = handler == null;
            if (!flag)
            {
                handler.o(direction, count, length, data);
            }
            UpdateProgress(direction, b());
        }
    }
}
