/*
 * Adds local file and stream handling, optional symmetric encryption and decryption of payloads,
 * chunked uploads, byte-range downloads with resume, progress tracking and header bookkeeping on
 * top of DnsHttpTransportBase. Callers configure it through setters or ProcessOption strings.
 * RunDownload picks the download target and ProcessUpload streams the source in FragmentSize
 * chunks through the OnChunkReady hook. Events from the base transport (OnTransferStart, OnData,
 * OnTransferEnd) drive the UpdateProgress state machine and are forwarded to the owner when it is
 * an IBoxApiSession. LocalFiles and the Input/Output streams exclude each other: setting a
 * non-empty file clears both streams, and setting a non-null stream clears the file.
 * FinishEncryption, CancelTransfer and CleanupAfterTransfer close a transfer out.
 */
using System;
using System.Data;
using System.IO;

namespace DataProvider {
    /// <summary>
    /// Subclasses supply the actual request sending and the reactions to failed and successful
    /// responses through the three abstract members.
    /// </summary>
    internal abstract class TransferBase : DnsHttpTransportBase {
        protected internal bool AccumulatePages = true;
        /// <summary>
        /// When true, OnData calls NB() before forwarding each data event; toggled by the
        /// AllowTransferEventOnly option.
        /// </summary>
        private bool transferEventOnly = false;
        /// <summary>
        /// Path of the intermediate file an encrypted download is written to before being decrypted
        /// into the real target; filled from TempPath when empty, and deleted and cleared by
        /// FinishEncryption.
        /// </summary>
        protected internal TextBuilder DownloadTempBuffer = new TextBuilder();
        protected internal TextBuilder InitializationVector = new TextBuilder();
        protected internal TextBuilder EncryptionKeyBuffer = new TextBuilder();
        protected internal TextBuilder PasswordBuffer = new TextBuilder();
        /// <summary>
        /// Holds the local file path; a non-zero length means a file-based transfer, and most
        /// methods check it only after checking for an Input or Output stream.
        /// </summary>
        protected internal TextHolder LocalFiles = new TextHolder();
        /// <summary>
        /// Passed to pY by ReportInitialProgress(true); zero after every reset.
        /// </summary>
        protected internal long TransferredDataLimit;
        /// <summary>
        /// Cipher index from 0 to 12, mapped to a concrete algorithm in CreateAlgorithm; 6, 11 and
        /// 12 are treated as stream ciphers in EncryptOrDecryptFile.
        /// </summary>
        protected internal int EncryptionAlgorithm;
        /// <summary>
        /// Chooses how DeriveKeyAndIV turns PasswordBuffer into key and IV: 0 uses
        /// PasswordKeyDerivation, 1 uses HMACSHA256 with 1000 iterations.
        /// </summary>
        protected internal int EncryptionPasswordKdf;
        /// <summary>
        /// Upload chunk size in bytes used by ReadChunk and ProcessUpload; defaults to 0xa00000
        /// (10485760).
        /// </summary>
        protected internal int FragmentSize;
        /// <summary>
        /// Set only when the owner passed to the constructor implements IBoxApiSession; while null,
        /// the event overrides only update progress and forward nothing.
        /// </summary>
        private IBoxApiSession session = null;
        protected internal bool Overwrite;
        protected internal bool ProgressAbsolute;
        /// <summary>
        /// Number of chunks the current upload is split into; recomputed by ProcessUpload and
        /// zeroed when it finishes.
        /// </summary>
        private int chunkCount = 0;
        /// <summary>
        /// Zero-based index of the next chunk; starts at StartByte / FragmentSize so a resumed
        /// upload reports the right position.
        /// </summary>
        private int chunkIndex = 0;
        /// <summary>
        /// Minimum change in percent between two progress reports; 0 reports every update, and 100
        /// and unknown totals are always reported.
        /// </summary>
        protected internal int ProgressStep;
        /// <summary>
        /// Byte offset at which an upload resumes or a download range starts; SetStartByte keeps it
        /// non-negative.
        /// </summary>
        protected internal long StartByte;
        protected internal bool UsePlatformHash;
        protected internal bool ResumeEnabled;
        protected internal StreamWrapper OutputStream = null;
        /// <summary>
        /// Raised by Interrupt and consumed once by ThrowIfInterrupted.
        /// </summary>
        private bool interrupted;
        protected internal bool IgnoreRange;
        /// <summary>
        /// Byte range text in the form start-end, with the end optional, used by BuildRangeHeader,
        /// PrepareResume and CheckLocalFileOverwrite unless IgnoreRange is set.
        /// </summary>
        protected internal TextBuilder RangeBuffer = new TextBuilder();
        protected internal StreamWrapper InputStream = null;
        /// <summary>
        /// Request and response traces appended by LogTransfer and returned by the RawRequest and
        /// RawResponse options.
        /// </summary>
        protected internal TextBuilder RequestLog = new TextBuilder();
        protected internal TextBuilder ResponseLog = new TextBuilder();
        /// <summary>
        /// Progress phase: 0 idle, 1 upload scope entered, 2 upload running, 3 download started, 4
        /// download running; UpdateProgress moves 1 to 2 and 3 to 4.
        /// </summary>
        private int progressState;
        /// <summary>
        /// Bytes counted before the current request segment; with ProgressAbsolute this starts at
        /// StartByte.
        /// </summary>
        private long progressBase;
        /// <summary>
        /// Last percent reported by FireProgress, or -1 after a reset so the next report compares
        /// against -1.
        /// </summary>
        private int lastPercent;
        /// <summary>
        /// Bytes reported for the current segment; progressBase + progressCurrent is the overall
        /// position.
        /// </summary>
        private long progressCurrent;
        /// <summary>
        /// Nesting count for EnterProgressScope; only the outermost scope initialises the counters,
        /// and only leaving it or a forced leave resets them.
        /// </summary>
        private int progressDepth;
        /// <summary>
        /// Expected total in bytes, or -1 when unknown; GetProgressPercent returns -1 in that case.
        /// </summary>
        private long progressTotal;
        /// <summary>
        /// Name of the algorithm cached in hashAlgorithm; ComputeHash reuses the instance only when
        /// the requested name equals this.
        /// </summary>
        private string hashAlgorithmName = "";
        protected internal TextBuilder TempPathBuffer = new TextBuilder();
        protected internal ItemList RequestHeaders = new ItemList();
        protected internal ItemList ExtraHeaders = new ItemList();
        protected internal bool TraceDisabled;
        protected internal TextBuilder OutputBuffer = new TextBuilder();
        private System.Security.Cryptography.HashAlgorithm hashAlgorithm = null;
        /// <summary>
        /// Three-byte prefix that ReadResponseBody skips before decoding a response body.
        /// </summary>
        public static byte[] Utf8Preamble = new byte[] {
     unchecked (((byte)239)), unchecked (((byte)187)), unchecked (((byte)191))};

        /// <summary>
        /// Sends one request; SendRequestWithBody passes -1 as length together with the encoded
        /// body.
        /// </summary>
        protected internal abstract void SendRequestWithData(String url, int action, byte[] body, int length, bool readResponse);

        protected internal abstract void RaiseFailedResponse(TextBuilder response);

        protected internal abstract void RaiseResponseReceived(TextBuilder response);

        /// <summary>
        /// Keeps the owner as session only if it implements IBoxApiSession, then applies the same
        /// defaults that Restart reapplies.
        /// </summary>
        public TransferBase(object owner, object context) : 
                base(owner, context) {

            if (owner is IBoxApiSession) {

                this.session = ((IBoxApiSession)(owner));
            }
            this.InitializeDefaults();
        }

        /// <summary>
        /// Shared by the constructor and Restart, so every field here returns to the same starting
        /// value after a restart.
        /// </summary>
        private void InitializeDefaults() {
            this.AccumulatePages = true;
            this.TraceDisabled = false;
            this.OutputStream = null;
            this.TransferredDataLimit = 0;
            this.EncryptionAlgorithm = 0;
            this.EncryptionPasswordKdf = 0;
            this.chunkCount = 0;
            this.chunkIndex = 0;
            this.FragmentSize = 0xa00000;
            this.interrupted = false;
            this.Overwrite = false;
            this.ProgressAbsolute = true;
            this.progressDepth = 0;
            this.ProgressStep = 1;
            this.IgnoreRange = false;
            this.StartByte = 0;
            this.InputStream = null;
            // Goes through the setter so that a switch from false clears the cached hash
            // algorithm; if the value is already true, the cache is kept, but clearing
            // hashAlgorithmName below stops ComputeHash from matching it for a named algorithm.
            this.SetUsePlatformHash(true);
            this.ResumeEnabled = false;
            // With progressDepth already 0, LeaveProgressScope drops it below zero and so resets
            // every progress counter to -1 and progressState to 0.
            this.ExitProgress();
            this.ClearLogs();
            this.fy(0x100000);
            this.hashAlgorithmName = "";
            this.DownloadTempBuffer.s();
            this.InitializationVector.s();
            this.EncryptionKeyBuffer.s();
            this.PasswordBuffer.s();
            this.LocalFiles.Reset();
            this.RequestHeaders.Clear();
            this.ExtraHeaders.Clear();
            this.RangeBuffer.s();
            this.OutputBuffer.s();
            this.TempPathBuffer.s();
            base.cJ("AlwaysFireStartTransfer=True");
            this.transferEventOnly = false;
            // J is the codec that SendRequestWithBody uses to encode request bodies and
            // ReadResponseBody uses to decode responses; both of its settings are set to utf-8 on
            // each reset.
            base.J.F("utf-8");
            base.J.o("utf-8");
        }

        /// <summary>
        /// Accepts 0 to 12, the indexes CreateAlgorithm handles; anything else raises error 202 and
        /// leaves the current value.
        /// </summary>
        public void SetEncryptionAlgorithm(int algorithm) {

            bool check = algorithm >= 0 
                        && algorithm <= 12;

            if (check == false) {
                throw new ArchiveException(202, "Invalid encryption algorithm.");
            }
            this.EncryptionAlgorithm = algorithm;
        }

        public String GetInitializationVector() {
            return this.InitializationVector.E();
        }

        public void SetInitializationVector(String value) {
            this.InitializationVector.C(value);
        }

        public String GetEncryptionKey() {
            return this.EncryptionKeyBuffer.E();
        }

        public void SetEncryptionKey(String value) {
            this.EncryptionKeyBuffer.C(value);
        }

        public void SetPassword(String value) {
            this.PasswordBuffer.C(value);
        }

        public int GetEncryptionPasswordKdf() {
            return this.EncryptionPasswordKdf;
        }

        /// <summary>
        /// Only 0 and 1 have a branch in DeriveKeyAndIV, so other values are rejected with 202.
        /// </summary>
        public void SetKdfAlgorithm(int kdf) {

            bool check = kdf >= 0 
                        && kdf <= 1;

            if (check == false) {
                throw new ArchiveException(202, "Invalid KDF algorithm.");
            }
            this.EncryptionPasswordKdf = kdf;
        }

        public virtual int GetFragmentSize() {
            return this.FragmentSize;
        }

        /// <summary>
        /// Rejects zero and negative sizes, which ProcessUpload would otherwise use as a divisor
        /// when counting chunks.
        /// </summary>
        public virtual void SetFragmentSize(int size) {

            bool check = size >= 1 
                        && size <= int.MaxValue;

            if (check == false) {
                throw new ArchiveException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
            }
            this.FragmentSize = size;
        }

        public String GetFileName() {
            return this.GetLocalFileName();
        }

        /// <summary>
        /// A non-empty path detaches both streams so the file becomes the source and target; an
        /// empty path leaves any stream in place.
        /// </summary>
        public void SetLocalFile(String path) {
            this.LocalFiles.SetText(path);

            bool check = this.LocalFiles.GetLength() > 0;

            if (check == true) {
                this.SetOutputStream(null);
                this.SetInputStream(null);
            }
        }

        public String GetLocalFileName() {
            return this.LocalFiles.GetString();
        }

        public TextHolder GetLocalFiles() {
            return this.LocalFiles;
        }

        /// <summary>
        /// Copies the holder's contents rather than keeping the caller's instance, then detaches
        /// streams just as SetLocalFile does.
        /// </summary>
        public void SetLocalFiles(TextHolder files) {
            this.LocalFiles.CopyFrom(files);

            bool check = this.LocalFiles.GetLength() > 0;

            if (check == true) {
                this.SetOutputStream(null);
                this.SetInputStream(null);
            }
        }

        protected internal virtual void OnLocalFilesSet(TextHolder files) {
        }

        public void SetOverwrite(bool value) {
            this.Overwrite = value;
        }

        public int GetProgressStep() {
            return this.ProgressStep;
        }

        /// <summary>
        /// Range 0 to 99 matches the percent difference tested in FireProgress; 100 would suppress
        /// every report below completion.
        /// </summary>
        public void SetProgressStep(int step) {

            bool check = step >= 0 
                        && step <= 99;

            if (check == false) {
                throw new ArchiveException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
            }
            this.ProgressStep = step;
        }

        /// <summary>
        /// Negative offsets are clamped, for example -5 becomes 0.
        /// </summary>
        public void SetStartByte(long position) {
            this.StartByte = ((position < 0)
                        ? 0
                        : position);
        }

        public void SetResumeEnabled(bool value) {
            this.ResumeEnabled = value;
        }

        /// <summary>
        /// The cached algorithm is dropped only on a real change, so the next ComputeHash builds an
        /// instance of the newly selected kind.
        /// </summary>
        public void SetUsePlatformHash(bool value) {

            bool check = value != this.UsePlatformHash;

            if (check == true) {
                this.hashAlgorithm = null;
                this.UsePlatformHash = value;
            }
        }

        /// <summary>
        /// Base state is reset first, then pY(0), then this class's defaults, so the defaults are
        /// not overwritten by the base reset.
        /// </summary>
        public override void Restart() {
            base.Restart();
            this.pY(0);
            this.InitializeDefaults();
        }

        /// <summary>
        /// Each known key works both ways: a bare key returns the current value as text, and
        /// key=value stores the value and returns an empty string. For example, a bare FragmentSize
        /// returns "10485760" after a reset, while FragmentSize=0 throws 202. Unknown keys are
        /// passed to the base class.
        /// </summary>
        protected internal override String ProcessOption(ConfigEntry option) {

            bool check = option.KeyIs("AccumulatePages");

            if (check == true) {

                check = option.IsBareKey();

                if (check == true) {
                    return (this.AccumulatePages) ? "True" : "False";
                }
                this.AccumulatePages = option.GetBoolean();
            }

            else {

                check = option.KeyIs("AllowTransferEventOnly");

                if (check == true) {

                    check = option.IsBareKey();

                    if (check == true) {
                        return (this.transferEventOnly) ? "True" : "False";
                    }
                    this.transferEventOnly = option.GetBoolean();
                }

                else {

                    check = option.KeyIs("DownloadTempFile");

                    if (check == true) {

                        check = option.IsBareKey();

                        if (check == true) {
                            return this.DownloadTempBuffer.E();
                        }
                        this.DownloadTempBuffer.C(option.GetValue());
                    }

                    else {

                        check = option.KeyIs("EncryptionIV");

                        if (check == true) {

                            check = option.IsBareKey();

                            if (check == true) {
                                return this.GetInitializationVector();
                            }
                            this.SetInitializationVector(option.GetValue());
                        }

                        else {

                            check = option.KeyIs("EncryptionKey");

                            if (check == true) {

                                check = option.IsBareKey();

                                if (check == true) {
                                    return this.GetEncryptionKey();
                                }
                                this.SetEncryptionKey(option.GetValue());
                            }

                            else {

                                check = option.KeyIs("EncryptionPasswordKDF");

                                if (check == true) {

                                    check = option.IsBareKey();

                                    if (check == true) {
                                        return ("" + this.GetEncryptionPasswordKdf());
                                    }
                                    this.SetKdfAlgorithm(option.GetInt());
                                }

                                else {

                                    check = option.KeyIs("FragmentSize");

                                    if (check == true) {

                                        check = option.IsBareKey();

                                        if (check == true) {
                                            return ("" + this.GetFragmentSize());
                                        }
                                        this.SetFragmentSize(option.GetInt());
                                    }

                                    else {

                                        // Only the bare key acts; Interrupt with a value is
                                        // accepted and ignored.
                                        check = option.KeyIs("Interrupt");

                                        if (check == true) {

                                            check = option.IsBareKey();

                                            if (check == true) {
                                                base.Interrupt();
                                            }
                                        }

                                        else {

                                            check = option.KeyIs("ProgressAbsolute");

                                            if (check == true) {

                                                check = option.IsBareKey();

                                                if (check == true) {
                                                    return (this.ProgressAbsolute) ? "True" : "False";
                                                }
                                                this.ProgressAbsolute = option.GetBoolean();
                                            }

                                            else {

                                                check = option.KeyIs("ProgressStep");

                                                if (check == true) {

                                                    check = option.IsBareKey();

                                                    if (check == true) {
                                                        return ("" + this.GetProgressStep());
                                                    }
                                                    this.SetProgressStep(option.GetInt());
                                                }

                                                else {

                                                    // Reading the raw traces requires mB() to be true,
                                                    // otherwise error 602; giving these keys a value
                                                    // stores nothing.
                                                    check = option.KeyIs("RawRequest") || option.KeyIs("FullRequest");

                                                    if (check == true) {

                                                        check = this.mB();

                                                        if (check == false) {
                                                            throw new ArchiveException(602, "You must set TransferredRequest to On first.");
                                                        }

                                                        check = option.IsBareKey();

                                                        if (check == true) {
                                                            return this.RequestLog.E();
                                                        }
                                                    }

                                                    else {

                                                        check = option.KeyIs("RawResponse") || option.KeyIs("FullResponse");

                                                        if (check == true) {

                                                            check = this.mB();

                                                            if (check == false) {
                                                                throw new ArchiveException(602, "You must set TransferredRequest to On first.");
                                                            }

                                                            check = option.IsBareKey();

                                                            if (check == true) {
                                                                return this.ResponseLog.E();
                                                            }
                                                        }

                                                        else {

                                                            check = option.KeyIs("TempPath");

                                                            if (check == true) {

                                                                check = option.IsBareKey();

                                                                if (check == true) {
                                                                    return this.TempPathBuffer.E();
                                                                }
                                                                this.TempPathBuffer.C(option.GetValue());
                                                            }

                                                            else {

                                                                // Accepts any long without range checks.
                                                                check = option.KeyIs("TransferredDataLimit");

                                                                if (check == true) {

                                                                    check = option.IsBareKey();

                                                                    if (check == true) {
                                                                        return ("" + this.TransferredDataLimit);
                                                                    }
                                                                    this.TransferredDataLimit = option.GetLong();
                                                                }

                                                                else {

                                                                    check = option.KeyIs("UsePlatformHash");

                                                                    if (check == true) {

                                                                        check = option.IsBareKey();

                                                                        if (check == true) {
                                                                            return (this.UsePlatformHash) ? "True" : "False";
                                                                        }
                                                                        this.SetUsePlatformHash(option.GetBoolean());
                                                                    }

                                                                    else {
                                                                        return base.ProcessOption(option);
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
            return "";
        }

        /// <summary>
        /// Sets the local flag first so a following ThrowIfInterrupted sees it, then lets the base
        /// stop its own work.
        /// </summary>
        public override void Interrupt() {
            this.interrupted = true;
            base.Interrupt();
        }

        /// <summary>
        /// A non-null stream clears LocalFiles so the two targets never coexist; passing null
        /// leaves LocalFiles as it is.
        /// </summary>
        public void SetOutputStream(StreamWrapper stream) {
            this.OutputStream = stream;

            bool check = this.OutputStream != null;

            if (check == true) {
                this.LocalFiles.Reset();
            }
        }

        public void SetInputStream(StreamWrapper stream) {
            this.InputStream = stream;

            bool check = this.InputStream != null;

            if (check == true) {
                this.LocalFiles.Reset();
            }
        }

        /// <summary>
        /// Clears the flag before throwing, so one Interrupt aborts exactly one check and the next
        /// transfer starts clean; throws error 301.
        /// </summary>
        protected internal void ThrowIfInterrupted() {

            bool check = !this.interrupted;

            if (check == false) {
                this.interrupted = false;
                throw new ArchiveException(301, "Interrupted.");
            }
        }

        /// <summary>
        /// Maps the numeric action codes to method names; code 4 and anything above 8 raise error
        /// 202.
        /// </summary>
        protected internal void SetHttpMethod(int action, TextBuilder method) {
            switch (action) {

                case 1:
                    method.C("GET");
                    break;

                case 2:
                    method.C("POST");
                    break;

                case 3:
                    method.C("HEAD");
                    break;

                case 5:
                    method.C("PUT");
                    break;

                case 6:
                    method.C("DELETE");
                    break;

                case 7:
                    method.C("PATCH");
                    break;

                case 8:
                    method.C("MOVE");
                    break;

                default:
                    throw new ArchiveException(202, "Invalid HTTP action.");
            }
        }

        /// <summary>
        /// True while any progress phase from 1 to 4 is active.
        /// </summary>
        protected internal bool IsTransferring() {
            return (this.progressState != 0);
        }

        /// <summary>
        /// Does nothing when there is no upload stream or the position is negative, so the -1
        /// returned by GetUploadStreamPosition for a missing stream is ignored; IO failures become
        /// error 612.
        /// </summary>
        protected internal void SeekUploadStream(long position) {

            bool check = (this.InputStream != null)
                        && position >= 0;

            if (check == false) {
            }

            else {

                try {
                    this.InputStream.stream.Seek(position, System.IO.SeekOrigin.Begin);
                }
                catch (System.IO.IOException ioe) {
                    throw new ArchiveException(612, ArchiveException.A(ioe));
                }
            }
        }

        /// <summary>
        /// Returns -1 when no stream is set; a stream that cannot seek is rejected with 612,
        /// because callers rewind to this position after reading.
        /// </summary>
        protected internal long GetUploadStreamPosition() {
            long position = 0;

            bool check = this.InputStream == null;

            if (check == true) {
                position = -1;
            }

            else {
                 
                check = this.InputStream.CanSeek();

                if (check == false) {
                    throw new ArchiveException(612, "Upload stream must support seeking.");
                }
                position = this.InputStream.stream.Position;
            }
            return position;
        }

        /// <summary>
        /// With useLimit, passes TransferredDataLimit to pY; otherwise 0.
        /// </summary>
        protected internal void ReportInitialProgress(bool useLimit) {
            this.pY(((useLimit)
                        ? this.TransferredDataLimit
                        : 0));
        }

        /// <summary>
        /// The hash source is chosen in this order: data, then fileName, then InputStream, then the
        /// local file, then fallbackData. fileName must be non-null when data is null. The
        /// algorithm instance is cached by name and re-initialised for reuse. hex stores the digest
        /// as text from StringHelper, otherwise as raw bytes in result.
        /// </summary>
        protected internal void ComputeHash(String algorithm, String fileName, TextBuffer data, TextBuffer fallbackData, bool closeStream, bool hex, TextBuilder result) {
            byte[] hash;
            StreamWrapper source;
            long position;

            bool check;

            try {
                // Reuse only when the same algorithm name was used last time; Initialize clears
                // state left from the previous digest.
                check = (this.hashAlgorithm != null)
                            && algorithm.Equals(this.hashAlgorithmName);

                if (check == true) {
                    this.hashAlgorithm.Initialize();
                }

                else {
                    check = ByteConstants.AllowLegacyHash;

                    if (check == true) {
                        this.hashAlgorithm = ArrayUtil.C(algorithm, 2);
                    }

                    // UsePlatformHash selects variant 3 of ArrayUtil.C, otherwise variant 1, and
                    // this choice replaces any instance created in the branch above.
                    check = this.UsePlatformHash;

                    if (check == true) {
                        this.hashAlgorithm = ArrayUtil.C(algorithm, 3);
                    }

                    else {
                        this.hashAlgorithm = ArrayUtil.C(algorithm, 1);
                    }
                    this.hashAlgorithmName = algorithm;
                }
            }
            catch (System.Security.Cryptography.CryptographicException cge) {
                throw new ArchiveException(2801, cge.Message);
            }
            hash = null;
            source = null;

            try {

                check = data != null;

                if (check == true) {
                    hash = this.hashAlgorithm.ComputeHash(data.GetRawBuffer(), 0, data.Length());
                }

                else {

                    check = fileName.Length > 0;

                    if (check == true) {
                        source = new FileReadStream(fileName);
                        hash = this.hashAlgorithm.ComputeHash(((System.IO.Stream)(source)));
                    }

                    else {

                        check = this.InputStream != null;

                        if (check == true) {
                            // Hashing reads the stream to the end, so its position is saved and
                            // restored to let the upload read the same bytes afterwards;
                            // closeStream instead closes and drops the stream.
                            position = this.GetUploadStreamPosition();
                            hash = this.hashAlgorithm.ComputeHash(((System.IO.Stream)(this.InputStream)));
                            this.SeekUploadStream(position);

                            check = closeStream;

                            if (check == true) {
                                this.InputStream.CloseStream();
                                this.InputStream = null;
                            }
                        }

                        else {

                            check = this.LocalFiles.GetLength() > 0;

                            if (check == true) {
                                source = new FileReadStream(this.GetLocalFileName());
                                hash = this.hashAlgorithm.ComputeHash(((System.IO.Stream)(source)));
                            }

                            else {
                                hash = this.hashAlgorithm.ComputeHash(fallbackData.GetRawBuffer(), 0, fallbackData.Length());
                            }
                        }
                    }
                }
            }
            catch (System.Exception e) {
                throw new ArchiveException(e);
            }
            finally {

                // Only streams opened in this method are closed here, and errors on close are
                // ignored so they cannot hide the digest result or the original error.
                check = source != null;

                if (check == true) {
                    try {
                        source.CloseStream();
                    }
                    catch (System.Exception) {
                    }
                }
            }

            check = hex;

            if (check == true) {
                result.C(StringHelper.rG(StringHelper.s(hash, false)));
            }

            else {
                result.s();
                result.pt(hash);
                result.A();
            }
        }

        /// <summary>
        /// Any one of password, IV or key being present switches downloads and files to the
        /// encrypted paths.
        /// </summary>
        protected internal bool HasEncryptionData() {
            return (((this.PasswordBuffer.x() > 0)
                        || (this.InitializationVector.x() > 0))
                        || (this.EncryptionKeyBuffer.x() > 0));
        }

        /// <summary>
        /// Creates the cipher for an EncryptionAlgorithm index; for indexes 5, 6, 8 and 1 the fixed
        /// number shown is passed to ArrayUtil.F before returning. Unknown indexes and
        /// CryptographicException both give error 601.
        /// </summary>
        protected internal System.Security.Cryptography.SymmetricAlgorithm CreateAlgorithm(int algorithm) {
            System.Security.Cryptography.SymmetricAlgorithm result;

            try {
                switch (algorithm) {

                    case 12:
                        return ArrayUtil.r("salsa20");

                    case 7:
                        return ArrayUtil.r("xxtea");

                    case 5:
                        result = ArrayUtil.r("rc2");
                        ArrayUtil.F(result, 128);
                        return result;

                    case 6:
                        result = ArrayUtil.r("rc4");
                        ArrayUtil.F(result, 2048);
                        return result;

                    case 2:
                        return ArrayUtil.r("cast5");

                    case 8:
                        result = ArrayUtil.r("3des");
                        ArrayUtil.F(result, 192);
                        return result;

                    case 1:
                        result = ArrayUtil.r("blowfish");
                        ArrayUtil.F(result, 448);
                        return result;

                    case 4:
                        return ArrayUtil.r("idea");

                    case 3:
                        return ArrayUtil.r("des");

                    case 9:
                        return ArrayUtil.r("twofish");

                    case 0:
                        return ArrayUtil.r("aes");

                    case 10:
                        return ArrayUtil.r("Rijndael");

                    case 11:
                        return ArrayUtil.r("chacha20");

                    default:
                        throw new ArchiveException(601, "Unsupported algorithm");
                }
            }
            catch (System.Security.Cryptography.CryptographicException cge) {
                throw new ArchiveException(601, cge.Message);
            }
        }

        /// <summary>
        /// DeriveKeyAndIV uses the result as the IV length: 12 bytes for index 11, 24 for index 12,
        /// and otherwise the block size in bytes, so a 128-bit block gives 16.
        /// </summary>
        internal int GetKeyLength(int algorithm, int blockSize) {

            bool check = algorithm == 11;

            if (check == true) {
                return 12;
            }

            else {

                check = algorithm == 12;

                if (check == true) {
                    return 24;
                }

                return (blockSize / 8);
            }
        }

        /// <summary>
        /// When encrypt is true, writes ciphertext to path, reading from source, from data bytes,
        /// or from the local file in that order. When it is false, reads path and writes plaintext
        /// to the local file, or to memory that is copied into data on close, so data must be
        /// non-null when no local file is set. Input is processed in 0x40000-byte reads.
        /// </summary>
        protected internal void EncryptOrDecryptFile(String path, bool encrypt, TextBuffer data, StreamWrapper source) {
            System.Security.Cryptography.SymmetricAlgorithm algorithm;
            StreamWrapper input;
            StreamWrapper output;
            bool closeInput;
            bool closeOutput;
            bool streamCipher;
            System.IO.FileNotFoundException notFound;
            TextBuilder key;
            TextBuilder iv;
            byte[] readBuffer;
            int read;
            TextBuffer transformed;
            TextBuffer pending;
            System.Security.Cryptography.ICryptoTransform transform;
            int mode;
            byte[] block;
            int blockLength;
            int written;
            int blockSize;
            System.Exception error;
            byte[] finalBlock;
            int errorCode;

            // Requires either data or a local file name for which m(...) is nonzero; error 508
            // otherwise.
            bool check = (data != null) || (this.m(this.GetLocalFileName()) != 0);

            if (check == false) {
                throw new ArchiveException(508, "Must provide either a file or data to encrypt/decrypt.");
            }
            algorithm = this.CreateAlgorithm(this.EncryptionAlgorithm);
            // CBC and PKCS7 are set for every index, including the stream-cipher indexes.
            ArrayUtil.E(algorithm, System.Security.Cryptography.CipherMode.CBC);
            ArrayUtil.o(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
            closeInput = true;
            closeOutput = true;
            // For these stream-cipher indexes the loop transforms all buffered bytes at once
            // instead of holding back a block.
            streamCipher = (((this.EncryptionAlgorithm == 6)
                        || (this.EncryptionAlgorithm == 11))
                        || (this.EncryptionAlgorithm == 12));

            check = encrypt;

            if (check == true) {

                try {
                    output = new FileWriteStream(path);
                }
                catch (System.IO.FileNotFoundException fnfe) {
                    notFound = fnfe;
                    throw new ArchiveException(306, ("An I/O exception has occurred: " + ArchiveException.A(notFound)));
                }

                check = source != null;

                if (check == true) {
                    // A caller-supplied stream is closed afterwards only if fL() says so; streams
                    // opened here are always closed.
                    closeInput = this.fL();
                    input = source;
                }

                else {

                    check = (data != null) && (data.Length() > 0);

                    if (check == true) {
                        input = new BufferStream(data.GetBytes());
                    }

                    else {

                        try {
                            input = new FileReadStream(this.GetLocalFileName());
                        }
                        catch (System.IO.FileNotFoundException fnfe) {
                            notFound = fnfe;
                            throw new ArchiveException(305, ("An I/O exception has occurred: " + ArchiveException.A(notFound)));
                        }
                    }
                }
            }

            else {

                try {
                    input = new FileReadStream(path);
                }
                catch (System.IO.FileNotFoundException fnfe) {
                    notFound = fnfe;
                    throw new ArchiveException(305, ("An I/O exception has occurred: " + ArchiveException.A(notFound)));
                }

                check = this.m(this.GetLocalFileName()) > 0;

                if (check == true) {

                    try {
                        output = new FileWriteStream(this.GetLocalFileName());
                    }
                    catch (System.IO.FileNotFoundException fnfe) {
                        notFound = fnfe;
                        throw new ArchiveException(306, ("An I/O exception has occurred: " + ArchiveException.A(notFound)));
                    }
                }

                else {
                    output = new MemoryOutputStream();
                }
            }
            key = new TextBuilder();
            iv = new TextBuilder();
            // The key and IV come either from explicit EncryptionKey and EncryptionIV values or
            // from the password, as DeriveKeyAndIV decides.
            this.DeriveKeyAndIV(key, iv);

            try {
                ArrayUtil.Y(algorithm, iv.l());
                ArrayUtil.K(algorithm, key.l());
            }
            catch (System.Security.Cryptography.CryptographicException) {
                throw new ArchiveException(2801, "Error when generating Key and IV.");
            }
            // Each pass buffers up to 262144 new bytes into pending before transforming.
            readBuffer = new byte[0x40000];
            read = 0;
            transformed = new TextBuffer();
            pending = new TextBuffer();
            mode = 0;

            try {

                check = encrypt;

                if (check == true) {
                    transform = algorithm.CreateEncryptor();
                }

                else {
                    transform = algorithm.CreateDecryptor();
                }
            }
            catch (System.Security.Cryptography.CryptographicException cge) {
                throw new ArchiveException(cge);
            }

            try {

                do {
                    read = input.ReadBuffer(readBuffer);

                    check = read > 0;

                    if (check == true) {
                        blockLength = 0;
                        written = 0;
                        transformed.Clear();
                        blockSize = (ArrayUtil.C(algorithm) / 8);
                        mode = ((encrypt)
                                    ? 2
                                    : 3);
                        pending.AppendBytesCount(readBuffer, read);

                        check = streamCipher;

                        if (check == true) {
                            blockLength = pending.Length();
                        }

                        else {
                            // For block ciphers, every whole block except the last is transformed
                            // so TransformFinalBlock always has a block to pad or unpad. With
                            // 16-byte blocks and 262144 bytes pending: 16384 blocks minus 1 =
                            // 16383, so 262128 bytes are transformed and 16 stay pending; with 20
                            // pending, 20/16 - 1 = 0 and nothing is transformed yet.
                            blockLength = (blockSize * ((pending.Length() / blockSize) - 1));
                        }

                        check = blockLength > 0;

                        if (check == true) {

                            try {
                                block = new byte[blockLength];
                                written = transform.TransformBlock(pending.GetBytes(), 0, blockLength, block, 0);
                                transformed.AppendBytesCount(block, written);
                            }
                            catch (System.Exception e) {
                                error = e;
                                throw new ArchiveException(ArchiveException.A(error));
                            }
                            // Drops the transformed bytes from pending so the leftover tail is
                            // carried into the next read or the final block.
                            pending.Truncate(blockLength);
                        }
                        output.Write(transformed.GetBytes());
                    }
                }
                while (read > 0);

                check = (((read > 0) || encrypt) || (mode == 3)) || (this.EncryptionAlgorithm == 6);

                if (check == false) {
                    throw new ArchiveException("Input cannot be empty.");
                }

                try {
                    // Whatever is still pending is processed here, with padding added on encrypt
                    // and checked on decrypt; failures keep the code that ArchiveException.l
                    // derives from the error.
                    finalBlock = transform.TransformFinalBlock(pending.GetBytes(), 0, pending.Length());
                }
                catch (System.Exception e) {
                    error = e;
                    errorCode = ArchiveException.l(error);
                    throw new ArchiveException(errorCode, ArchiveException.A(error));
                }
                output.Write(finalBlock);
            }
            catch (System.IO.IOException ieo) {
                throw new ArchiveException(305, ("An I/O exception has occurred: " + ArchiveException.A(ieo)));
            }
            finally {

                try {

                    check = closeInput
                                && (input != null);

                    if (check == true) {
                        input.CloseStream();
                        input = null;
                    }

                    check = closeOutput
                                && (output != null);

                    if (check == true) {

                        // When decrypting into memory, the output bytes are copied into data
                        // before the stream is closed.
                        check = ((output is MemoryOutputStream)
                                    && !encrypt)
                                    && (this.m(this.GetLocalFileName()) == 0);

                        if (check == true) {
                            data.SetBytes(((MemoryOutputStream)(output)).x());
                        }
                        output.CloseStream();
                        output = null;
                    }
                }
                catch (System.IO.IOException) {
                    throw new ArchiveException(304, "Error writing data.");
                }
            }
        }

        /// <summary>
        /// Only EncryptedStream wrappers are flushed, and only when fL() is false; a flush failure
        /// is reported as error 2801.
        /// </summary>
        private void FlushDecryptStream(StreamWrapper stream) {

            bool check = (stream != null)
                        && (stream is EncryptedStream);

            if (check == true) {

                check = !this.fL();

                if (check == true) {

                    try {
                        stream.FlushStream();
                    }
                    catch (System.Exception exc) {
                        throw new ArchiveException(exc, 2801, "Error during decryption.");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a CBC/PKCS7 decryptor from DeriveKeyAndIV's key and IV for wrapping an output
        /// stream. When ByteConstants.AllowLegacyHash is set, only index 0, or index 8 when
        /// CryptoFacade.IsSymmetricModeSupported(2) holds, is accepted.
        /// </summary>
        protected internal System.Security.Cryptography.ICryptoTransform CreateDecryptor() {
            TextBuilder key,iv;

            key = new TextBuilder();
            iv = new TextBuilder();
            this.DeriveKeyAndIV(key, iv);
            System.Security.Cryptography.SymmetricAlgorithm algorithm;
            System.Security.Cryptography.ICryptoTransform transform;

            bool check = !ByteConstants.AllowLegacyHash
                        || (this.EncryptionAlgorithm == 0)
                        || ((this.EncryptionAlgorithm == 8) && CryptoFacade.IsSymmetricModeSupported(2));

            if (check == false) {
                throw new ArchiveException("FIPS does not support this algorithm.");
            }

            try {
                algorithm = this.CreateAlgorithm(this.EncryptionAlgorithm);
                ArrayUtil.E(algorithm, System.Security.Cryptography.CipherMode.CBC);
                ArrayUtil.o(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
                transform = algorithm.CreateDecryptor(key.l(), iv.l());
            }
            catch (System.Exception exc) {
                throw new ArchiveException(exc.Message);
            }
            return transform;
        }

        /// <summary>
        /// Explicit key and IV are used only when both are non-empty; if just one is set, the
        /// password path is taken. The password path sizes the key from ArrayUtil.p in bits divided
        /// by 8 and the IV from GetKeyLength. Any failure there is reported as 2801.
        /// </summary>
        protected internal void DeriveKeyAndIV(TextBuilder key, TextBuilder iv) {
            System.Security.Cryptography.SymmetricAlgorithm algorithm = null;
            int keyLength;
            byte[] keyBytes;
            byte[] ivBytes;
            PasswordKeyDerivation kdf;
            byte[] salt;
            byte[] derived;

            bool check = ((this.EncryptionKeyBuffer.x() > 0)
                            && (this.InitializationVector.x() > 0));

            if (check == true) {
                this.ComputeKeyMaterial(this.EncryptionKeyBuffer.l(), key);
                this.ComputeKeyMaterial(this.InitializationVector.l(), iv);
            }

            else {

                // KDF 0 is refused while ByteConstants.AllowLegacyHash is set.
                check = (ByteConstants.AllowLegacyHash && (this.EncryptionPasswordKdf == 0));

                if (check == true) {
                    throw new ArchiveException(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
                }

                try {

                    algorithm = this.CreateAlgorithm(this.EncryptionAlgorithm);
                    keyLength = (ArrayUtil.p(algorithm) / 8);
                    int  ivLength = this.GetKeyLength(this.EncryptionAlgorithm, ArrayUtil.C(algorithm));
                    keyBytes = new byte[keyLength];
                    ivBytes = new byte[ivLength];

                    check = (this.EncryptionPasswordKdf == 0);

                    if (check == true) {
                        kdf = new PasswordKeyDerivation();
                        kdf.SetPassword(this.PasswordBuffer.E());
                        kdf.FillKeyAndIv(0xa, keyBytes, ivBytes, false);
                    }

                    else {

                        check = (this.EncryptionPasswordKdf == 1);

                        if (check == true) {
                            salt = ArrayUtil.z("sha256", this.PasswordBuffer.l());
                            // One derived block supplies both values: with a 32-byte key and a
                            // 16-byte IV, 48 bytes are derived, bytes 0 to 31 become the key and
                            // 32 to 47 the IV. The salt is ArrayUtil.z("sha256", ...) of the
                            // password bytes themselves.
                            derived = ArrayUtil.m(1000, "HMACSHA256", this.PasswordBuffer.l(), salt, (keyLength + ivLength));
                            IoUtil.CopyRange(derived, 0, keyBytes, 0, keyBytes.Length);
                            IoUtil.CopyRange(derived, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                        }
                    }
                    key.Y(keyBytes);
                    iv.Y(ivBytes);
                }
                catch (System.Exception) {
                    throw new ArchiveException(2801, "Error when generating Key and IV.");
                }
            }
        }

        /// <summary>
        /// Runs the given bytes through a BerBuffer set up with r(false) and m(8) and appends what
        /// beJ returns to result; if beG raises ArchiveException, ByteConstants.DefaultKey is
        /// appended first.
        /// </summary>
        protected internal void ComputeKeyMaterial(byte[] value, TextBuilder result) {
            BerBuffer decoder = new BerBuffer(null, ((ByteConstants)this).P);
            decoder.r(false);
            decoder.I(value);
            decoder.m(8);

            try {
                decoder.beG();
            }
            catch (ArchiveException) {
                result.Y(ByteConstants.DefaultKey);
            }
            result.Y(decoder.beJ());
        }

        /// <summary>
        /// Acts on the local file through FileHandle.ra only when ChunkBuffers[1].V is zero; an
        /// IOException becomes error 611.
        /// </summary>
        protected internal void DeleteLocalFileIfNeeded() {

            bool check = this.ChunkBuffers[1].V == 0;

            if (check == true) {

                try {
                    new FileHandle(this.GetLocalFileName()).ra();
                }
                catch (System.IO.IOException ioe) {
                    throw new ArchiveException(611, ArchiveException.A(ioe));
                }
            }
        }

        /// <summary>
        /// Null or empty paths are ignored and every exception from j() is swallowed, so cleanup
        /// never masks the error that led to it.
        /// </summary>
        protected internal void TryDeleteFile(String path) {

            bool check = (path != null)
                        && (path.Length > 0);

            if (check == false) {
            }

            else {

                try {
                    new FileHandle(path).j();
                }
                catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// Resolves TempPathBuffer through FileHandle.d and writes the rP() path into result,
        /// replacing its contents.
        /// </summary>
        protected internal void GetFullTempPath(TextBuilder result) {
            FileHandle tempFile = FileHandle.d(this.TempPathBuffer.E());
            String fullPath = tempFile.rP();
            result.C(fullPath);
        }

        /// <summary>
        /// Returns 0 without touching the file system when m(path) is not positive.
        /// </summary>
        protected internal long GetFileSize(String path) {
            long size;

            bool check = (this.m(path) > 0);

            if (check == true) {
                size = new FileHandle(path).s();
            }

            else {
                size = 0;
            }
            return size;
        }

        /// <summary>
        /// Bytes left to send, with the same source precedence as the upload: a stream of length
        /// 1000 at position 300 gives 700, a local file gives its full size, otherwise the data
        /// length. data must be non-null when neither a stream nor a file is set.
        /// </summary>
        protected internal long GetRemainingLength(TextBuffer data) {
            long length;

            bool check = this.InputStream != null;

            if (check == true) {
                length = (this.InputStream.stream.Length - this.InputStream.stream.Position);
            }

            else {

                check = this.LocalFiles.GetLength() > 0;

                if (check == true) {
                    length = new FileHandle(this.GetLocalFileName()).s();
                }

                else {

                    check = data.Length() != 0;

                    if (check == true) {
                        length = data.Length();
                    }

                    else {
                        length = 0;
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Only checked when a local file is set; a false H() result raises 611 with the file name.
        /// </summary>
        protected internal void CheckLocalFileReadable() {

            bool check = this.LocalFiles.GetLength() > 0;

            if (check == true) {

                check = new FileHandle(this.GetLocalFileName()).H();

                if (check == false) {
                    throw new ArchiveException(611, ("Cannot open file \"" + (this.GetLocalFileName() + "\" for reading.")));
                }
            }
        }

        /// <summary>
        /// An existing file may be written when Overwrite is set, when StartByte is nonzero, or
        /// when a Range applies for which RangeBuffer.NC("0-") is false, because those cases
        /// continue an earlier partial download. Otherwise error 608 is raised.
        /// </summary>
        protected internal void CheckLocalFileOverwrite() {
            bool exists;

            bool check = this.LocalFiles.GetLength() > 0;

            if (check == true) {
                exists = new FileHandle(this.GetLocalFileName()).H();

                check = ((this.Overwrite
                            || !exists)
                            || ((this.StartByte != 0)
                                    || (!this.IgnoreRange 
                                        && ((this.RangeBuffer.x() != 0) 
                                                && !this.RangeBuffer.NC("0-")))));

                if (check == false) {
                    throw new ArchiveException(608, "LocalFile exists and Overwrite is set to False.");
                }
            }
        }

        /// <summary>
        /// Builds the Range header value. With StartByte 0 and a Range, it sends bytes= followed by
        /// the Range text unchanged. With StartByte set, the range start is shifted by StartByte:
        /// StartByte 100 with Range 200-499 yields bytes=300-499, and with no Range, bytes=100-.
        /// With neither, header stays empty.
        /// </summary>
        protected internal void BuildRangeHeader(TextBuilder header) {
            header.s();
            long start;
            long end;
            int dash;

            bool check = (this.StartByte > 0)
                        || (this.RangeBuffer.x() <= 0);

            if (check == false) {
                header.C("bytes=");
                header.q(this.RangeBuffer.E());
            }

            else {
                check = this.StartByte > 0;

                if (check == true) {
                    start = this.StartByte;
                    end = -1;

                    check = this.RangeBuffer.x() > 0;

                    if (check == true) {
                        dash = this.RangeBuffer.Gp('-');

                        // A Range without a dash, or one beginning with a dash, cannot be shifted
                        // and is rejected with 202.
                        check = dash <= 0;

                        if (check == true) {
                            throw new ArchiveException(202, "The Range property's value is not formatted correctly.");
                        }
                        header.GK(this.RangeBuffer);
                        header.d(0, dash);
                        start = (start + header.v());

                        check = this.RangeBuffer.x() > (dash + 1);

                        if (check == true) {
                            header.C(this.RangeBuffer.pG((dash + 1)));
                            end = header.v();

                            // Shifting must leave a non-empty range; StartByte 300 with Range
                            // 0-299 gives start 300 and end 299 and throws.
                            check = start >= end;

                            if (check == true) {
                                throw new ArchiveException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
                            }
                        }
                    }
                    header.C("bytes=");
                    header.l(start);
                    header.Np('-');

                    check = end > -1;

                    if (check == true) {
                        header.l(end);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when a non-trivial start offset or Range is in effect. Plain downloads to a
        /// local file call H(true). Encrypted downloads cannot resume into a stream (609) and call
        /// H(true) only when a temp file is already named.
        /// </summary>
        protected internal void PrepareResume(bool decrypt) {

            bool check = (this.StartByte <= 0)
                            && (this.IgnoreRange 
                                    || ((this.RangeBuffer.x() <= 0) 
                                                || this.RangeBuffer.NC("0-")));

            if (check == false) {

                check = decrypt && this.HasEncryptionData();

                if (check == false) {

                    check = this.LocalFiles.GetLength() > 0;

                    if (check == true) {
                        this.H(true);
                    }
                }

                else {

                    check = this.OutputStream != null;

                    if (check == true) {
                        throw new ArchiveException(609, "Resuming a download of an encrypted file to a stream is not supported.");
                    }

                    check = this.DownloadTempBuffer.x() > 0;

                    if (check == true) {
                        this.H(true);
                    }
                }
            }
        }

        protected internal void StartDownload(bool decrypt) {
            this.StartDownloadFrom(decrypt, -1);
        }

        protected internal void StartDownloadFrom(bool decrypt, long total) {
            this.RunDownload(decrypt, total, true);
        }

        /// <summary>
        /// File targets are checked against Overwrite first. Encrypted downloads either wrap
        /// OutputStream in a decrypting EncryptedStream or go to a temp file decrypted later by
        /// FinishEncryption; plain downloads go straight to the stream or file. A total of -1
        /// leaves the size to be learned in UpdateProgress.
        /// </summary>
        protected internal void RunDownload(bool decrypt, long total, bool startProgress) {

            bool check = (this.OutputStream == null)
                            && (this.LocalFiles.GetLength() > 0);

            if (check == true) {
                this.CheckLocalFileOverwrite();
            }
            this.ReportInitialProgress(true);

            check = decrypt && this.HasEncryptionData();

            if (check == true) {

                check = this.OutputStream != null;

                if (check == true) {
                    base.fP(new EncryptedStream(this.OutputStream, this.CreateDecryptor()));
                }

                else {

                    check = this.DownloadTempBuffer.x() == 0;

                    if (check == true) {

                        // Without a temp file name, only a fresh, non-resumed download may get a
                        // new temp path from TempPath; resuming an encrypted download needs the
                        // earlier temp file, hence error 610.
                        check = ((this.StartByte <= 0)
                                && (this.IgnoreRange 
                                        || ((this.RangeBuffer.x() <= 0) 
                                                    || this.RangeBuffer.NC("0-"))));

                        if (check == false) {
                            throw new ArchiveException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
                        }
                        this.GetFullTempPath(this.DownloadTempBuffer);
                    }
                    base.SetTargetPath(this.DownloadTempBuffer.E());
                }
            }

            else {

                check = this.OutputStream != null;

                if (check == true) {
                    base.fP(this.OutputStream);
                }

                else {

                    check = this.LocalFiles.GetLength() > 0;

                    if (check == true) {
                        base.SetTargetPath(this.GetFileName());
                    }
                }
            }

            check = startProgress;

            if (check == true) {
                this.StartProgress(total);
            }
        }

        /// <summary>
        /// Ends progress before cleanup so no further events are reported for the abandoned
        /// transfer.
        /// </summary>
        protected internal void CancelTransfer() {
            this.ExitProgress();
            this.H(false);
            this.ReportInitialProgress(false);
            this.CleanupAfterTransfer();
        }

        /// <summary>
        /// In-memory downloads copy the body into data, file downloads pass through
        /// DeleteLocalFileIfNeeded, and the stream and temp-file cases skip both. A downloaded temp
        /// file is then decrypted into the local file or data. The temp file is removed and its
        /// name cleared even when decryption fails.
        /// </summary>
        protected internal void FinishEncryption(TextBuffer data, bool decrypt) {

            bool check = (decrypt && this.HasEncryptionData() && (this.DownloadTempBuffer.x() != 0)) || (this.OutputStream != null);

            if (check == false) {

                check = this.LocalFiles.GetLength() == 0;

                if (check == true) {
                    this.ReadBodyBytes(data);
                }

                else {
                    this.DeleteLocalFileIfNeeded();
                }
            }

            check = decrypt
                        && this.HasEncryptionData()
                        && (this.DownloadTempBuffer.x() > 0);

            if (check == true) {

                try {
                    this.EncryptOrDecryptFile(this.DownloadTempBuffer.E(), false, data, null);
                }
                finally {
                    this.TryDeleteFile(this.DownloadTempBuffer.E());
                    this.DownloadTempBuffer.s();
                }
            }
        }

        /// <summary>
        /// Returns true only when there is no path, stream or local file, meaning the request body
        /// must come from memory; in every other case the source is registered with the base and
        /// false is returned.
        /// </summary>
        protected internal bool CanOpenSource(String path) {

            bool check = this.m(path) > 0;

            if (check == true) {
                this.SetLocalFilePath(path);
            }

            else {

                check = this.InputStream != null;

                if (check == true) {
                    base.fi(this.InputStream);
                }

                else {

                    check = this.LocalFiles.GetLength() > 0;

                    if (check == true) {
                        this.SetLocalFilePath(this.GetLocalFileName());
                    }

                    else {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills chunk with the next min(FragmentSize, total - StartByte) bytes: with total
        /// 26214400, FragmentSize 10485760 and StartByte 20971520, the length is 5242880. Memory
        /// sources are sliced at StartByte; stream and file sources read from their current
        /// position. This method does not advance StartByte.
        /// </summary>
        private void ReadChunk(StreamWrapper source, TextBuffer data, bool fromFile, long total, TextBuffer chunk) {
            int length = ((int)(((total - this.StartByte) 
                                > this.FragmentSize)
                                    ? this.FragmentSize
                                    : (total - this.StartByte)));
            int remaining;

            bool check = ((this.InputStream == null)
                            && !fromFile);

            if (check == false) {
                chunk.SetLength(length);
                remaining = length;

                // Reads repeat because a single ReadInto may return fewer bytes than requested; a
                // failure empties chunk and reports 611 for files or 612 for streams.
                while (remaining > 0) {

                    try {
                        remaining = (remaining - source.ReadInto(chunk.GetRawBuffer(), (length - remaining), remaining));
                    }
                    catch (System.IO.IOException ieo) {
                        chunk.Clear();

                        check = fromFile;

                        if (check == true) {
                            throw new ArchiveException(611, ("Error when reading file: " + ArchiveException.A(ieo)));
                        }
                        throw new ArchiveException(612, ("Error when reading stream: " + ArchiveException.A(ieo)));
                    }
                }
            }

            else {
                chunk.AppendPrefix(data.GetSlice(((int)(this.StartByte))), length);
            }
        }

        /// <summary>
        /// A zero total only reports 0% and then 100%. Otherwise it picks the source, seeks it to
        /// StartByte and hands each chunk to OnChunkReady. When it finishes, StartByte and the
        /// chunk counters are zeroed and the sources are closed.
        /// </summary>
        protected internal void ProcessUpload(long total, TextBuffer data, String fileName) {
            bool fromFile;
            FileReadStream file;
            String path;
            TextBuffer chunk;
            bool[] cancel;

            bool check = total == 0;

            if (check == true) {

                try {
                    // Errors from the owner's progress handlers are ignored so an empty upload
                    // cannot fail on reporting.
                    this.ReportProgressState(0, 0, 0, 0);
                }
                catch (System.Exception) {
                }

                try {
                    this.ReportProgressState(0, 0, 0, 0x64);
                }
                catch (System.Exception) {
                }
            }

            else {
                fromFile = false;
                file = null;

                // A file is read when fileName is given, or when no InputStream is set and a local
                // file is; otherwise the stream or the data buffer is used.
                check = ((this.m(fileName) <= 0) 
                            && ((this.InputStream != null) || (this.LocalFiles.GetLength() <= 0)));

                if (check == false) {

                    path = ((this.m(fileName) > 0)
                                ? fileName
                                : this.GetLocalFileName());

                    try {
                        file = new FileReadStream(path);

                        check = this.StartByte > 0;

                        if (check == true) {
                            file.SeekRelative(this.StartByte);
                        }
                    }
                    catch (System.Exception) {

                        check = file != null;

                        if (check == true) {
                            try {
                                file.CloseStream();
                            }
                            catch (System.IO.IOException) {
                            }
                        }
                        throw new ArchiveException(611, ("Cannot open file \"" + (path + "\" for reading.")));
                    }
                    fromFile = true;
                }

                else {

                    check = ((this.InputStream != null) && (this.StartByte > 0));

                    if (check == true) {

                        try {
                            this.InputStream.SeekRelative(this.StartByte);
                        }
                        catch (System.Exception) {
                            throw new ArchiveException(612, "Could not seek upload stream to StartByte.");
                        }
                    }
                }
                // Ceiling division: total 26214400 with FragmentSize 10485760 gives 2 full chunks
                // plus 1 for the remainder, so 3; an exact multiple adds nothing.
                this.chunkCount = ((int)(total / this.FragmentSize)) + ((total % this.FragmentSize) == 0 
                                                        ? 0 
                                                        : 1);
                this.chunkIndex = ((int)(this.StartByte / this.FragmentSize));

                check = this.StartByte < total;

                if (check == true) {
                    this.EnterProgressScope(total);
                    try {
                        chunk = new TextBuffer();

                        // The loop ends only when StartByte reaches total, so an OnChunkReady
                        // override must advance StartByte by the chunk it consumed, or throw, to
                        // avoid repeating the same chunk.
                        while (this.StartByte < total) {
                            this.ReadChunk(((fromFile) 
                                        ? file 
                                        : this.InputStream), data, fromFile, total, chunk);

                            this.OnChunkReady(chunk, total);
                            this.chunkIndex++;

                            // The subscriber sets cancel[0] to stop after the current chunk, which
                            // raises 606.
                            cancel = new bool[1];
                            this.OnChunkProgress(this.chunkIndex, this.chunkCount, cancel);

                            check = cancel[0];
                            if (check == true) {
                                throw new ArchiveException(606, "Upload was aborted by user.");
                            }
                        }
                    }
                    catch (ArchiveException) {

                        // On failure, a file opened here is closed before rethrowing; the progress
                        // scope is left in every case.
                        check = fromFile;

                        if (check == true) {
                            try {
                                file.CloseStream();
                            }
                            catch (System.IO.IOException) {
                            }
                        }
                        throw;
                    }
                    finally {
                        this.ExitProgress();
                    }
                }
                this.StartByte = 0;
                this.chunkIndex = (this.chunkCount = 0);

                check = ((this.InputStream != null) 
                            && this.fL());

                if (check == true) {

                    try {
                        this.InputStream.CloseStream();
                    }
                    catch (System.Exception exc) {
                        throw new ArchiveException(612, ("Error when closing stream: " + ArchiveException.A(exc)));
                    }
                }

                check = fromFile;

                if (check == true) {

                    try {
                        file.CloseStream();
                    }
                    catch (System.IO.IOException ioe) {
                        throw new ArchiveException(611, ("Error when closing file: " + ArchiveException.A(ioe)));
                    }
                }
            }
        }

        protected internal virtual void OnChunkReady(TextBuffer chunk, long total) {
        }

        /// <summary>
        /// Returns -1 when the total is unknown. A zero-byte position gives 100 only for a
        /// zero-length transfer already running (state 2 or 4), otherwise 0. Other values are
        /// truncated, so 250 of 1000 gives 25 and 999 of 1000 gives 99.
        /// </summary>
        private int GetProgressPercent() {
            long done = (this.progressBase + this.progressCurrent);

            bool check = this.progressTotal == -1;

            if (check == true) {
                return -1;
            }

            else {

                check = done == 0;

                if (check == true) {

                    check = ((this.progressTotal == 0) 
                                && ((this.progressState == 2) 
                                    || (this.progressState == 4)));

                    if (check == true) {
                        return 100;
                    }

                    else {
                        return 0;
                    }
                }

                else {

                    check = done == this.progressTotal;

                    if (check == true) {
                        return 100;
                    }
                    return ((int)(((((double)(done))
                                / ((double)(this.progressTotal)))
                                * 100)));
                }
            }
        }

        /// <summary>
        /// Opens a download phase. With StartByte 400 and total 1000, absolute mode counts from 400
        /// out of 1000, while relative mode counts from 0 out of 600. A negative total leaves
        /// progressTotal at -1 until UpdateProgress resolves it in state 3.
        /// </summary>
        protected internal void StartProgress(long total) {
            this.ExitProgress();
            this.progressBase = ((this.ProgressAbsolute)
                        ? this.StartByte
                        : 0);
            this.progressCurrent = 0;

            bool check = total >= 0;

            if (check == true) {
                this.progressTotal = total;

                check = this.ProgressAbsolute == false;

                if (check == true) {
                    this.progressTotal = (this.progressTotal - this.StartByte);
                }
            }
            this.progressState = 3;
        }

        /// <summary>
        /// Nested calls only increase the depth, so an upload wrapped in an outer scope keeps the
        /// outer counters; the outermost call sets up the counters the same way StartProgress does,
        /// but in state 1.
        /// </summary>
        protected internal void EnterProgressScope(long total) {

            bool check = this.progressDepth != 0;

            if (check == true) {
                this.progressDepth++;
            }

            else {
                this.ExitProgress();
                this.progressDepth++;
                this.progressBase = ((this.ProgressAbsolute)
                            ? this.StartByte
                            : 0);
                this.progressCurrent = 0;
                this.progressTotal = total;

                check = this.ProgressAbsolute == false;

                if (check == true) {
                    this.progressTotal = (this.progressTotal - this.StartByte);
                }
                this.progressState = 1;
            }
        }

        /// <summary>
        /// Suppresses reports that moved less than ProgressStep percent, except when the total is
        /// unknown or at 100%. With step 5 and lastPercent 10, 13 is skipped and 15 is reported;
        /// right after a reset, lastPercent is -1, so 0% is reported only if the step is 1 or less.
        /// </summary>
        private void FireProgress(int direction) {
            int percent = this.GetProgressPercent();

            bool check = ((percent != -1) 
                            && ((percent != 100) 
                                        && ((percent - this.lastPercent) < this.ProgressStep)));

            if (check == false) {
                this.lastPercent = percent;
                this.ReportProgressState(direction, (this.progressBase + this.progressCurrent), this.progressTotal, this.lastPercent);
            }
        }

        protected internal void ExitProgress() {
            this.LeaveProgressScope(false);
        }

        /// <summary>
        /// Each call closes one nesting level; force closes all of them, which UpdateProgress uses
        /// once the total is reached.
        /// </summary>
        private void LeaveProgressScope(bool force) {
            this.progressDepth--;

            bool check = (force 
                        || (this.progressDepth <= 0));

            if (check == true) {
                this.progressDepth = 0;
                this.progressState = 0;
                this.progressBase = (this.progressCurrent = (this.progressTotal = -1));
                this.lastPercent = -1;
            }
        }

        /// <summary>
        /// Receives -2 from OnTransferStart, -1 from OnTransferEnd and the byte count from OnData.
        /// Events are ignored when idle, and states 1 and 2 accept only direction 0, states 3 and 4
        /// only direction 1. Reaching progressTotal in states 2 and 4 closes the whole scope.
        /// </summary>
        private void UpdateProgress(int direction, long bytes) {

            bool check = (this.progressState != 0) 
                            && ((this.progressState > 2) || (direction == 0))

                            && ((this.progressState < 3) || (direction == 1));

            if (check == false) {
            }

            else {
                switch (this.progressState) {
                    // The first event of an upload phase only fires the opening report and moves
                    // to the running state.
                    case 1:
                        try {
                            this.FireProgress(direction);
                        }
                        finally {
                            this.progressState = 2;
                        }
                        break;

                    case 2:

                        check = bytes == -1;

                        if (check == true) {
                            break;
                        }

                        check = bytes == -2;

                        if (check == true) {

                            check = (this.progressBase + this.progressCurrent) == this.progressTotal;

                            if (check == true) {
                                bytes = 0;
                            }

                            else {
                                // A new request started mid-upload: bytes counted so far move into
                                // progressBase so the next segment starts counting from zero.
                                this.progressBase = (this.progressBase + this.progressCurrent);
                                this.progressCurrent = 0;
                                break;
                            }
                        }

                        else {

                            check = (this.progressBase + bytes) <= this.progressTotal;

                            if (check == false) {
                                // Counts beyond the total are clamped: base 0, total 1000 and 1200
                                // reported bytes give current 1000, a 100% report and a forced
                                // close.
                                bytes = (this.progressTotal - this.progressBase);
                            }
                        }

                        check = bytes >= 0;

                        if (check == true) {
                            this.progressCurrent = bytes;
                        }
                        try {
                            this.FireProgress(direction);
                        }
                        finally {

                            check = (this.progressBase + this.progressCurrent) == this.progressTotal;

                            if (check == true) {
                                this.LeaveProgressScope(true);
                            }
                        }
                        break;

                    case 3:

                        check = this.progressTotal >= 0;

                        if (check == false) {

                            // An unknown total is taken from ChunkBuffers[1].V (plus StartByte in
                            // absolute mode) unless base.U() and base.I() both return 2, in which
                            // case it stays unknown.
                            check = ((base.U() == 2) 
                                        && (base.I() == 2));

                            if (check == true) {
                                this.progressTotal = -1;
                            }

                            else {
                                this.progressTotal = this.ChunkBuffers[1].V;

                                check = this.ProgressAbsolute;

                                if (check == true) {
                                    this.progressTotal = (this.progressTotal + this.StartByte);
                                }
                            }
                        }
                        try {
                            this.FireProgress(direction);
                        }
                        finally {
                            this.progressState = 4;
                        }
                        break;

                    case 4:

                        check = bytes == -2;

                        if (check == true) {

                            check = (this.progressBase + this.progressCurrent) == this.progressTotal;

                            if (check == true) {
                                bytes = 0;
                            }

                            else {

                                // With an unknown total there is no completion point, so a new
                                // request ends the download phase here.
                                check = this.progressTotal == -1;

                                if (check == true) {
                                    this.LeaveProgressScope(true);
                                    break;
                                }
                            }
                        }

                        check = bytes >= 0;

                        if (check == true) {
                            this.progressCurrent = bytes;
                        }
                        try {
                            this.FireProgress(direction);
                        }
                        finally {

                            check = (this.progressBase + this.progressCurrent) == this.progressTotal;

                            if (check == true) {
                                this.LeaveProgressScope(true);
                            }
                        }
                        break;
                }
            }
        }

        protected internal void SendRequest(String url, int action, String body) {
            this.SendRequestWithBody(url, action, body, true);
        }

        /// <summary>
        /// The string body is encoded with J and sent with length -1.
        /// </summary>
        protected internal void SendRequestWithBody(String url, int action, String body, bool readResponse) {
            this.SendRequestWithData(url, action, base.J.v(body), -1, readResponse);
        }

        /// <summary>
        /// The local stream is fetched before fP(null) and fi(null) detach it, so it can still be
        /// flushed afterwards. The cast requires this object to be a TransferSession3 at run time.
        /// </summary>
        protected internal virtual void CleanupAfterTransfer() {
            this.RequestHeaders.Clear();
            this.ExtraHeaders.Clear();
            base.SetTargetPath("");
            this.SetLocalFilePath("");
            StreamWrapper localStream = ((TransferSession3)this).GetLocalStream();
            base.fP(null);
            base.fi(null);
            this.FlushDecryptStream(localStream);
        }

        /// <summary>
        /// Bodies starting with Utf8Preamble are decoded from the byte after it; others are decoded
        /// whole.
        /// </summary>
        protected internal void ReadResponseBody(TextBuilder result) {
            byte[] body = this.Np();

            bool check = ByteBuffer.HasPrefix(body, TransferBase.Utf8Preamble);

            if (check == true) {
                result.C(base.J.E(body, TransferBase.Utf8Preamble.Length, (body.Length - TransferBase.Utf8Preamble.Length)));
            }

            else {
                result.C(base.J.B(body));
            }
        }

        protected internal virtual void OnAfterSuccess() {
        }

        protected internal void ReadBodyBytes(TextBuffer data) {
            data.SetBytes(this.Np());
        }

        /// <summary>
        /// PATCH and MOVE are sent as action 5 with HN naming the real method, and HN is cleared
        /// even when the send fails. A failure with a non-empty body whose code is neither 0x12d
        /// nor 0xc9 goes to RaiseFailedResponse before rethrowing; otherwise a failed action 3
        /// calls OnAfterSuccess first. On success the body is decoded and raised only when
        /// readResponse is set.
        /// </summary>
        protected internal void ExecuteRequest(int action, bool readResponse) {
            ArchiveException failure = null;
            TextBuilder response;

            try {
                bool check = action == 7;

                if (check == true) {
                    this.HN("PATCH");
                    action = 5;
                }

                else {

                    check = action == 8;

                    if (check == true) {
                        this.HN("MOVE");
                        action = 5;
                    }
                }
                this.fS(action);
            }
            catch (ArchiveException coe) {
                failure = coe;
            }
            finally {
                this.HN("");
            }
            response = new TextBuilder();

            bool failed = failure != null;

            if (failed == true) {
                this.ReadResponseBody(response);

                failed = ((response.x() > 0) 
                                && ((failure.U() != 0x12d) 
                                            && (failure.U() != 0xc9)));

                if (failed == true) {
                    this.RaiseFailedResponse(response);
                    throw failure;
                }

                failed = action == 3;

                if (failed == true) {
                    this.OnAfterSuccess();
                }
                throw failure;
            }

            failed = readResponse;

            if (failed == true) {
                this.ReadResponseBody(response);
                this.RaiseResponseReceived(response);
            }
        }

        /// <summary>
        /// Requires mB(); appends the eqi text, when present, followed by the BytesReceived bytes
        /// rendered by StringHelper.rf.
        /// </summary>
        private void AppendRequestLog(TextBuilder log) {

            bool check = this.mB();

            if (check == false) {
                throw new ArchiveException(602, "You must set TransferredRequest to ON first.");
            }
            log.q((((this.eqi != null) 
                        ? StringHelper.rf(this.eqi) 
                        : "") 
                        + StringHelper.rf(this.BytesReceived.ToArray())));
        }

        /// <summary>
        /// Requires mB(); appends ms(), Nm() and the body, separated by CRLF.
        /// </summary>
        private void AppendResponseLog(TextBuilder log) {

            bool check = this.mB();

            if (check == false) {
                throw new ArchiveException(602, "You must set TransferredRequest to ON first.");
            }
            log.q((((this.ms() + "\r\n") 
                            + this.Nm()) 
                            + "\r\n") 
                            + StringHelper.rG(this.Np()));
        }

        /// <summary>
        /// Returns the first header for which VerbMatches(name) is true, or an empty string when
        /// none matches.
        /// </summary>
        protected internal String GetHeaderValue(String name) {
            ItemList headers = this.mE();
            int index = 0;

            while (index < headers.Count) {
                FtpCommand header = ((FtpCommand)(headers[index]));

                bool check = header.VerbMatches(name);

                if (check == true) {
                    return header.GetText();
                }
                index++;
            }
            return "";
        }

        /// <summary>
        /// Does nothing unless mB() is true. Banner lines are added only when TraceDisabled is
        /// true. Any error while building the traces is swallowed so logging never fails a
        /// transfer.
        /// </summary>
        protected internal void LogTransfer() {

            bool check = this.mB();

            if (check == false) {
            }

            else {

                try {

                    check = this.TraceDisabled;

                    if (check == true) {
                        this.RequestLog.q("*********BEGIN REQUEST*********\r\n");
                    }
                    this.AppendRequestLog(this.RequestLog);

                    check = this.TraceDisabled;

                    if (check == true) {
                        this.RequestLog.q("\r\n*********END REQUEST*********\r\n");
                        this.ResponseLog.q("*********BEGIN RESPONSE*********\r\n");
                    }
                    this.AppendResponseLog(this.ResponseLog);

                    check = this.TraceDisabled;

                    if (check == true) {
                        this.ResponseLog.q("\r\n*********END RESPONSE*********\r\n");
                    }
                }
                catch (System.Exception) {
                }
            }
        }

        protected internal void ClearLogs() {
            this.RequestLog.s();
            this.ResponseLog.s();
        }

        /// <summary>
        /// Request headers are always appended, so repeated names produce repeated headers; the
        /// AddExtra methods replace by name instead.
        /// </summary>
        protected internal void SetHeader(String name, String value) {
            this.SetHeaderInList(this.RequestHeaders, name, value, true);
        }

        protected internal void SetIntHeader(String name, int value) {
            QueryParameter header = new QueryParameter();
            header.T(name);
            header.H(value);
            this.AddOrReplaceHeader(this.RequestHeaders, header, true);
        }

        protected internal void SetLongHeader(String name, long value) {
            QueryParameter header = new QueryParameter();
            header.T(name);
            header.C(value);
            this.AddOrReplaceHeader(this.RequestHeaders, header, true);
        }

        /// <summary>
        /// Skips null or empty values so optional headers can be passed unconditionally.
        /// </summary>
        protected internal void SetHeaderIfValue(String name, String value) {

            bool check = (value != null) 
                            && this.m(value) > 0;

            if (check == true) {
                this.SetHeader(name, value);
            }
        }

        protected internal void AddExtraIntHeader(String name, int value) {
            QueryParameter header = new QueryParameter();
            header.T(name);
            header.H(value);
            this.AddOrReplaceHeader(this.ExtraHeaders, header, false);
        }

        protected internal void AddExtraLongHeader(String name, long value) {
            QueryParameter header = new QueryParameter();
            header.T(name);
            header.C(value);
            this.AddOrReplaceHeader(this.ExtraHeaders, header, false);
        }

        protected internal void AddExtraHeader(String name, String value) {
            this.SetHeaderInList(this.ExtraHeaders, name, value, false);
        }

        protected internal void SetHeaderInList(ItemList headers, String name, String value, bool append) {
            QueryParameter header = new QueryParameter();
            header.T(name);
            header.n(value);
            this.AddOrReplaceHeader(headers, header, append);
        }

        /// <summary>
        /// Headers with an empty name are dropped. With append false, an existing entry found by
        /// FindHeaderIndex gets the new value in place and keeps its position; otherwise the header
        /// is added at the end.
        /// </summary>
        private void AddOrReplaceHeader(ItemList headers, QueryParameter header, bool append) {
            int index;

            bool check = this.m(header.s()) == 0;

            if (check == true) {
            }

            else {

                index = (append 
                        ? -1 
                        : this.FindHeaderIndex(headers, header.s()));

                check = index >= 0;

                if (check == true) {
                    ((QueryParameter)(headers[index])).n(header.j());
                }

                else {
                    headers.Add(header);
                }
            }
        }

        protected internal void AddExtraIntHeaderIf(bool condition, String name, int value) {

            bool check = condition;

            if (check == true) {
                this.AddExtraIntHeader(name, value);
            }
        }

        protected internal void AddExtraHeaderIf(bool condition, String name, String value) {

            bool check = condition;

            if (check == true) {
                this.AddExtraHeader(name, value);
            }
        }

        protected internal void AddExtraHeaderIfNotEmpty(String name, String value) {
            this.AddExtraHeaderIf(((value != null) 
                        && (this.m(value) > 0)), name, value);
        }

        protected internal bool ContainsHeader(ItemList headers, String name) {
            return (this.FindHeaderIndex(headers, name) >= 0);
        }

        /// <summary>
        /// Linear scan comparing names with W(...) == 0; returns the first match or -1.
        /// </summary>
        protected internal int FindHeaderIndex(ItemList headers, String name) {
            int index = 0;

            while (index < headers.Count) {
                QueryParameter header = ((QueryParameter)(headers[index]));

                bool check = this.W(name, header.s()) == 0;

                if (check == true) {
                    return index;
                }
                index++;
            }
            return -1;
        }

        protected internal void AppendDefaultHeader(TextBuilder result) {
            result.C(StringHelper.E());
        }

        /// <summary>
        /// Always empties result first; items a, b, c with separator "," give "a,b,c", and an empty
        /// list leaves result empty.
        /// </summary>
        protected internal void JoinStrings(StringList items, String separator, TextBuilder result) {
            result.s();

            bool check = items.Count() == 0;

            if (check == true) {
            }

            else {
                int index = 0;

                while (index < items.Count()) {

                    check = index > 0;

                    if (check == true) {
                        result.q(separator);
                    }
                    result.q(items.GetItem(index));
                    index++;
                }
            }
        }

        /// <summary>
        /// Trims tokens, drops empty ones and skips duplicates.
        /// </summary>
        protected internal void SplitIntoList(String text, String separators, StringList items) {
            this.SplitAndAdd(text, separators, items, true, false, false);
        }

        /// <summary>
        /// Empty text returns before items is cleared, so the list keeps its old contents;
        /// otherwise items is rebuilt from scratch. Empty tokens are dropped only when trim is true
        /// and keepEmpty is false, and duplicates are skipped with a linear IndexOf unless
        /// allowDuplicates is set.
        /// </summary>
        protected internal void SplitAndAdd(String text, String separators, StringList items, bool trim, bool keepEmpty, bool allowDuplicates) {
            Tokenizer tokenizer;
            TextBuilder token;

            bool check = this.m(text) == 0;

            if (check == true) {
            }

            else {
                tokenizer = new Tokenizer(text, separators, false);
                tokenizer.SetIncludeDelimiter(!keepEmpty);
                items.Clear();
                token = new TextBuilder();

                while (tokenizer.HasMoreTokens()) {
                    
                    token.C(tokenizer.NextToken());

                    check = trim;

                    if (check == true) {
                        token.F();

                        check = keepEmpty
                                    || (token.x() != 0);

                        if (check == false) {
                            continue;
                        }
                    }

                    check = allowDuplicates
                                || (items.IndexOf(token.E()) < 0);

                    if (check == true) {
                        items.Add(token.E());
                    }
                }
            }
        }

        /// <summary>
        /// Splits path into head and tail at the position Gq or GH returns, depending on fromStart.
        /// With fromStart, a leading slash is removed first. When a separator is found, head keeps
        /// the text before it and tail is set only if the separator is not the last character. When
        /// none is found, a backward split moves the whole path into tail and empties head, and a
        /// forward split leaves head and tail alone.
        /// </summary>
        public static void SplitLastSegment(String path, TextBuilder head, TextBuilder tail, bool fromStart) {
            head.C(path);

            bool check = fromStart
                        && head.NC("/");

            if (check == true) {
                head.NA(1);
            }

            int position = ((fromStart)
                                ? head.Gq("/")
                                : head.GH("/"));

            check = position > -1;

            if (check == true) {

                check = position < (head.x() - 1);

                if (check == true) {
                    tail.C(head.pG((position + 1)));
                }
                head.d(0, position);
            }

            else {

                check = fromStart == false;

                if (check == true) {
                    tail.C(head.E());
                    head.C("");
                }
            }
        }

        protected internal void RequireValue(String value, String message) {
            this.ValidateValue(value, message, false);
        }

        /// <summary>
        /// Null or empty values fail with 604 when missing is true, else 202.
        /// </summary>
        protected internal void ValidateValue(String value, String message, bool missing) {

            bool check = (value != null) 
                                && this.m(value) != 0;

            if (check == false) {
                throw new ArchiveException(((missing) 
                            ? 604 
                            : 202), message);
            }
        }

        /// <summary>
        /// Forwards to the session when there is one, then passes -2 so UpdateProgress can start a
        /// new segment or close a finished one.
        /// </summary>
        public override void OnTransferStart(int direction) {
            bool check = this.session == null;

            if (check == true) {
            }

            else {
                this.session.a(direction);
            }
            this.UpdateProgress(direction, -2);
        }

        public override void OnStatus(int code, String message) {
            bool check = this.session == null;

            if (check == true) {
            }

            else {
                this.session.h(code, message);
            }
        }

        /// <summary>
        /// Called after each uploaded chunk with the count of chunks done and the total; setting
        /// cancel[0] aborts the upload.
        /// </summary>
        public virtual void OnChunkProgress(int index, int count, bool[] cancel) {
        }

        public override void OnHeader(String name, String value) {
            bool check = this.session == null;

            if (check == true) {
            }

            else {
                this.session.aw(name, value);
            }
        }

        public override void OnMessage(int code, String message, String detail) {
            bool check = this.session == null;

            if (check == true) {
            }

            else {
                this.session.VQ(code, message, detail);
            }
        }

        public void ReportProgressState(int direction, long done, long total, int percent) {
            bool check = this.session == null;

            if (check == true) {
            }

            else {
                this.session.ek(direction, done, total, percent);
            }
        }

        /// <summary>
        /// -1 tells UpdateProgress that a request ended; it changes progress only in download
        /// states 3 and 4.
        /// </summary>
        public override void OnTransferEnd(int direction) {
            bool check = this.session == null;

            if (check == true) {
            }

            else {
                this.session.y(direction);
            }
            this.UpdateProgress(direction, -1);
        }

        /// <summary>
        /// Forwards each data event and then updates progress with base.W() as the byte count for
        /// the current segment.
        /// </summary>
        public override void OnData(int direction, long bytes, int length, byte[] data) {

            bool check = this.transferEventOnly;

            if (check == true) {
                this.NB();
            }
            check = this.session == null;

            if (check == true) {
            }

            else {
                this.session.b(direction, bytes, length, data);
            }
            this.UpdateProgress(direction, base.W());
        }
    }
}
