/*
 * Sends AS3 messages and reads receipts through its own TransferHandler, with the base class
 * supplying the MA text and the content from BO(). SendFile streams that text and content into a
 * temporary .as3 file, optionally reporting progress through the field writer. It connects before
 * or after that write depending on logonAfterProcessing, then hands the file to the handler.
 * ReadReceipt fetches a .as3-mdn file, loads it whole and passes it to tY as a MimeMessage. Reset
 * swaps in a new handler, and most other members forward to the handler or to an optional
 * IFieldWriter taken from the listener.
 */
using QueryRewriting;
namespace QueryRewriting {
    internal sealed class As3Sender : ContentDecoder, IAppendWriter, IStreamWriter2 {

        /// <summary>
        /// Stays null unless the constructor's listener is an IFieldWriter; Reset keeps it. While
        /// it is null, every Append, NotifyData, Open and WriteBlock relay does nothing.
        /// </summary>
        private IFieldWriter fieldWriter = null;

        /// <summary>
        /// Reset clears it, and Disconnect calls H only while it is false.
        /// </summary>
        private bool disconnected = false;

        /// <summary>
        /// SetTimeoutSeconds, SetDebugLogging, SetDebugMode and the connection-option members check
        /// it for null; the other forwarding members use it directly.
        /// </summary>
        private TransferHandler handler = null;

        /// <summary>
        /// When true, SendFile measures the input length and reports progress through AppendCount,
        /// AppendBlob and AppendEnd. It is set through the CalculateProcessingPercentDone setting.
        /// </summary>
        private bool calculatePercentDone = false;

        /// <summary>
        /// When false, SendFile connects before writing the temporary file; when true, it connects
        /// only after the file is written. It is set through the LogonAfterProcessing setting.
        /// </summary>
        private bool logonAfterProcessing = false;

        /// <summary>
        /// base.Y("1.0") runs before the handler exists. The timeout comes from ewf here but is
        /// fixed at 60 in Reset, and any exception from the setup calls is swallowed.
        /// </summary>
        public As3Sender (object listener, object config) : base (new NullEventSink (), config) {
            base.Y ("1.0");
            this.handler = new TransferHandler(this, config);
            try {
                this.handler.fJ (2);
                this.handler.MZ (3);
                SetTimeoutSeconds(ewf);
            } catch (System.Exception) {
            }
            bool notWriter = !(listener is IFieldWriter);
            if (!notWriter) {
                this.fieldWriter = ((IFieldWriter)(listener));
            }
        }

        /// <summary>
        /// Follows the same pattern as the client: setting.k() true returns a value as text, false
        /// applies one. CalculateProcessingPercentDone and LogonAfterProcessing are stored on this
        /// object, and unmatched names go to handler.dji.
        /// </summary>
        protected internal override string ApplySetting (ConfigReader setting) {
            string result = "";
            if (setting.U ("LogFilename")) {
                if (setting.k ()) {
                    result = this.UR ();
                } else {
                    tm (setting.J ());
                }
            } else if (setting.U ("CalculateProcessingPercentDone")) {
                if (setting.k ()) {
                    // string.Concat of a bool yields "True" or "False", the same text the
                    // LogonAfterProcessing branch builds explicitly.
                    result = string.Concat (this.calculatePercentDone);
                } else {
                    this.calculatePercentDone = setting.X ();
                }
            } else if (setting.U ("LogonAfterProcessing")) {
                if (setting.k ()) {
                    result = this.logonAfterProcessing ? "True" : "False";
                } else {
                    this.logonAfterProcessing = setting.X ();
                }
            } else if (setting.U ("Timeout")) {
                if (setting.k ()) {
                    result = string.Concat (this.handler.ay());
                } else {
                    this.handler.djf(setting.l());
                }
            } else if (setting.U ("MaskSensitiveData") || setting.U ("MaskSensitive")) {
                if (setting.k ()) {
                    result = string.Concat (this.handler.ai());
                } else {
                    this.handler.MY (setting.X ());
                }
            } else if (setting.U ("LogOptions")) {
                result = base.ApplySetting (setting);
            } else if (setting.U ("LogDebug")) {
                result = base.ApplySetting (setting);
            } else {
                result = this.handler.dji (setting);
            }
            return result;
        }

        /// <summary>
        /// The three labels are assigned before the base method runs, so the base already sees
        /// them.
        /// </summary>
        protected internal override void ApplyDefaultHeaders () {
            irj = "AS3-From";
            MD = "AS3-To";
            this.MM = "AS3-Version";
            base.ApplyDefaultHeaders ();
        }

        /// <summary>
        /// Requires a non-empty name (901) and connects if the handler is not connected. After the
        /// handler's A call writes to a fresh .as3-mdn temporary file, it reads that file into
        /// memory, deletes it unless iqy.D() is true, and gives the bytes to tY.
        /// </summary>
        public void ReadReceipt (string fileName) {
            string receiptFile;
            byte[] content;
            FileReader reader;
            FileHandle file;
            bool flag = !fileName.Equals ("");
            if (!flag) {
                throw new PgpException (901, "You must specify a filename.");
            }
            this.handler.fG (fileName);
            flag = this.handler.Bj ();
            if (!flag) {
                this.handler.Mc ();
            }
            // When iqy.c() is true only iqy.t runs; otherwise iqy.l runs unless iqy.D() is true.
            flag = iqy.c ();
            if (!flag) {
                flag = iqy.D ();
                if (!flag) {
                    iqy.l ();
                }
            } else {
                iqy.t ();
            }
            receiptFile = iqy.O (".as3-mdn");
            this.handler.ddx (receiptFile);
            this.handler.A ();
            content = null;
            reader = null;
            try {
                file = new FileHandle (receiptFile);
                reader = new FileReader (file);
                content = new byte[(int)file.I ()];
                reader.uy (content, 0, content.Length);
                flag = iqy.D ();
                if (!flag) {
                    new FileHandle (receiptFile).W ();
                }
            } catch (System.IO.IOException) {
                throw new PgpException (902, "Could not read temporary file.");
            } finally {
                try {
                    flag = reader == null;
                    if (!flag) {
                        reader.djr ();
                    }
                } catch (System.IO.IOException) {
                }
            }
            this.tY (new MimeMessage ("", content, false));
        }

        /// <summary>
        /// The empty-name check sits before the try, so its 903 error skips the logging in the
        /// catch block below.
        /// </summary>
        public void SendFile (string remoteFile) {
            CmsContent source;
            long totalLength;
            string tempFile;
            CertificateFileWriter writer;
            byte[] buffer;
            int read;
            long written;
            int percent;
            bool flag = !remoteFile.Equals ("");
            if (!flag) {
                throw new PgpException (903, "You must specify the remote filename.");
            }
            source = null;
            try {
                source = BO();
                // Appends CRLF pairs until MA ends in "\r\n\r\n", using an ordinal comparison. For
                // example, "A: b" needs two passes, while text already ending in a single "\r\n"
                // needs one.
                while (!MA.EndsWith ("\r\n\r\n", System.StringComparison.Ordinal)) {
                    MA += "\r\n";
                }
                // -1 means the length is unknown. It stays -1 when progress reporting is off or
                // the length lookup throws IOException.
                totalLength = -1L;
                if (this.calculatePercentDone) {
                    try {
                        // The file at iqi.b() is measured only when iqi.V() is null and iqi.b() is
                        // a non-empty path; otherwise source.djg() supplies the length.
                        flag = iqi.V () != null || iqi.b () == null || !(iqi.b ().Length > 0);
                        if (!flag) {
                            totalLength = new FileHandle (iqi.b ()).I ();
                        } else {
                            totalLength = source.djg ();
                        }
                    } catch (System.IO.IOException) {
                        totalLength = -1L;
                    }
                }
                flag = this.handler.Bj () || this.logonAfterProcessing;
                if (!flag) {
                    this.Connect ();
                }
                tempFile = iqy.O (".as3");
                try {
                    writer = new CertificateFileWriter (tempFile);
                    writer.dPz (StringHelper2.aG (MA));
                    // The content is copied in 64 KiB chunks after the padded MA text.
                    buffer = new byte[65536];
                    read = 0;
                    written = 0L;
                    // The progress sequence is AppendCount(0) before the first chunk, one
                    // AppendBlob per chunk, then AppendEnd(0) after the writer closes.
                    if (this.calculatePercentDone) {
                        this.AppendCount (0);
                    }
                    while ((read = source.uy (buffer, 0, buffer.Length)) > 0) {
                        if (this.calculatePercentDone) {
                            written += read;
                            percent = -1;
                            // A percentage is computed only for a known positive total, and it is
                            // capped at 100. Example: 32768 bytes written of 131072 gives 25,
                            // while 140000 of 131072 would give 106 and is reported as 100. With
                            // an unknown total it stays -1.
                            if (totalLength > 0L) {
                                percent = (int)(written * 100L / totalLength);
                                if (percent > 100) {
                                    percent = 100;
                                }
                            }
                            this.AppendBlob (0, written, percent, StringHelper2.aG ("Processing Message"));
                        }
                        writer.uu (buffer, 0, read);
                    }
                    writer.djr ();
                    if (this.calculatePercentDone) {
                        this.AppendEnd (0);
                    }
                    if (u == null) {
                        u = irp.F ();
                    }
                    // The source is closed and set to null here, so the finally block does not
                    // close it a second time.
                    source.djr ();
                    source = null;
                } catch (System.IO.IOException) {
                    throw new PgpException (904, "Could not write temporary file.");
                }
                flag = this.handler.Bj () || !this.logonAfterProcessing;
                if (!flag) {
                    this.Connect ();
                }
                this.handler.ddx (tempFile);
                this.handler.fG (remoteFile);
                this.handler.MV ();
                // The temporary file is kept only when iqy.D() is true.
                flag = iqy.D ();
                if (!flag) {
                    new FileHandle (tempFile).W ();
                }
            } catch (PgpException error) {
                iri = iri + "[AS3Sender] ERROR: " + error.I () + "\r\n";
                flag = !base.m (ContentDecoder.iqs);
                if (!flag) {
                    iqy.c (".log", "\r\n\r\nFAILURE: " + error.I ());
                }
                flag = !base.m (ContentDecoder.iqt);
                if (!flag) {
                    iqy.c (".err", "FAILURE: " + error.I ());
                }
                throw error;
            } finally {
                flag = source == null;
                if (!flag) {
                    try {
                        source.djr ();
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }

        public void SetRequestName (string name) {
            base.Y (name);
        }

        public string GetRequestName () {
            string name = base.V ();
            return name;
        }

        public void SetSender (string sender) {
            base.W (sender);
        }

        public void SetRecipient (string recipient) {
            base.t (recipient);
        }

        /// <summary>
        /// Relays to the field writer when one is set; without one the call has no effect.
        /// </summary>
        public void AppendValue (string name, int code, string value) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteFieldValue (name, code, value);
            }
        }

        public override void AppendText (int code, string text) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteFieldCode (code, text);
            }
        }

        public string GetMessageBody () {
            string body = this.p ();
            return body;
        }

        public string GetMessageText () {
            string text = this.U ();
            return text;
        }

        public void SetTempFolder (string folder) {
            this.handler.fZ (folder);
        }

        public long GetFileLength (string fileName) {
            this.handler.fG (fileName);
            long length;
            length = this.handler.LV ();
            return length;
        }

        public string GetFileChecksum (string fileName) {
            this.handler.fG (fileName);
            string checksum;
            checksum = this.handler.Lc ();
            return checksum;
        }

        public string GetSessionInfo () {
            // The cast to BoxUploadBase throws InvalidCastException unless the handler's runtime
            // type derives from it.
            string info = ((BoxUploadBase)this.handler).S();
            return info;
        }

        public string GetSessionError () {
            string error = this.handler.LI();
            return error;
        }

        public void SetSessionPassword (string password) {
            this.handler.k (password);
        }

        /// <summary>
        /// Rebuilds the handler from CryptoSettings.x after the base reset and restores "1.0". Here
        /// the timeout is fixed at 60 instead of ewf, and fieldWriter and both option flags keep
        /// their values.
        /// </summary>
        public override void Reset () {
            base.Reset ();
            base.Y ("1.0");
            disconnected = false;
            this.handler = new TransferHandler(this, ((CryptoSettings)this).x);
            try {
                this.handler.fJ (2);
                this.handler.MZ (3);
                SetTimeoutSeconds(60);
            } catch (System.Exception) {
            }
        }

        public void Disconnect () {
            if (!this.disconnected) {
                this.handler.H ();
            }
        }

        public void Authenticate (string credentials) {
            this.handler.E (credentials);
        }

        public void SendCommand (string fileName) {
            this.handler.fG (fileName);
            this.handler.E ();
        }

        public void Upload (string fileName) {
            this.handler.fG (fileName);
            this.handler.MI();
        }

        public void Connect () {
            this.handler.Mc();
        }

        public void Close () {
            this.handler.MX();
        }

        public bool IsConnected () {
            bool connected = this.handler.Bj();
            return connected;
        }

        public string GetResponse () {
            string response = this.handler.MN();
            return response;
        }

        public void SetUser (string user) {
            this.handler.fX (user);
        }

        public string GetUser () {
            string user = this.handler.MA();
            return user;
        }

        public void SetPassphrase (string passphrase) {
            this.handler.fY (passphrase);
        }

        public override string GetPassphraseValue () {
            string passphrase;
            passphrase = this.handler.az();
            return passphrase;
        }

        public override void SetHost (string host) {
            this.handler.ddy (host);
        }

        public int GetPort () {
            int port;
            port = this.handler.ac();
            return port;
        }

        public void SetBufferSize (int size) {
            this.handler.IC (size);
        }

        public int GetTimeout () {
            int timeout;
            timeout = this.handler.ay();
            return timeout;
        }

        /// <summary>
        /// The call is ignored while handler is null.
        /// </summary>
        public override void SetTimeoutSeconds (int seconds) {
            bool noHandler = this.handler == null;
            if (!noHandler) {
                this.handler.djf(seconds);
            }
        }

        /// <summary>
        /// The base always receives the flag; the handler receives it through djT only once it
        /// exists.
        /// </summary>
        public override void SetDebugLogging (bool enabled) {
            base.SetDebugLogging (enabled);
            bool noHandler = this.handler == null;
            if (!noHandler) {
                this.handler.djT (enabled);
            }
        }

        public void AppendTimed (string name, string text, bool enabled, long time, string info) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteTimedField (name, text, enabled, time, info);
            }
        }

        public void AppendEnd (int code) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteFieldCount (code);
            }
        }

        public void AppendCode (int code, string text) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteFieldText (code, text);
            }
        }

        public void AppendCount (int code) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteFieldEnd (code);
            }
        }

        public void AppendBlob (int code, long position, int percent, byte[] data) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteFieldBlob (code, position, percent, data);
            }
        }

        public void Open (string path) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.Open (path);
            }
        }

        public void WriteBlock (byte[] data, string name, string type, string info, bool[] flags) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteBlock (data, name, type, info, flags);
            }
        }

        public override void NotifyData (string name, byte[] data) {
            bool noWriter = this.fieldWriter == null;
            if (!noWriter) {
                this.fieldWriter.WriteFieldBytes (name, data);
            }
        }

        public void SetConnectionOptions (ConnectionSettings3 options) {
            bool noHandler = this.handler == null;
            if (!noHandler) {
                this.handler.IF (options);
            }
        }

        /// <summary>
        /// Returns null when there is no handler.
        /// </summary>
        public ConnectionSettings3 GetConnectionOptions () {
            ConnectionSettings3 options = this.handler != null ? this.handler.gm() : null;
            return options;
        }

        public void SetDebugMode (bool enabled) {
            bool noHandler = this.handler == null;
            if (!noHandler) {
                this.handler.fI (enabled);
            }
        }

        public bool IsLogonEnabled () {
            bool enabled = this.handler.LU();
            return enabled;
        }

        public void SetSecurityOptions (Certificate certificate) {
            this.handler.djM (certificate);
        }

        public Certificate GetSecurityOptions () {
            Certificate certificate;
            certificate = this.handler.ae();
            return certificate;
        }

        public void SetSigningOptions (Certificate certificate) {
            this.handler.Is(certificate);
        }

        public Certificate GetSigningOptions () {
            Certificate certificate;
            certificate = this.handler.kQ();
            return certificate;
        }

        public int GetRetryCount () {
            int count;
            count = this.handler.kN();
            return count;
        }

        public void SetRetryCount (int count) {
            this.handler.MZ(count);
        }

        /// <summary>
        /// Returns the same value as GetSessionError, that is handler.LI().
        /// </summary>
        public string GetLastError () {
            string error = this.GetSessionError ();
            return error;
        }
    }
}
