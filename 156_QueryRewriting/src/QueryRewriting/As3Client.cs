/*
 * Wraps a TransferHandler held in Connection as a client-side AS3 endpoint. The constructor and
 * Initialize build the handler and set ID, IM and II to the AS3-From, AS3-To and AS3-Version
 * labels; most public getters and setters then forward straight to it. ReceiveFile and
 * SendFileWithReceipt move data through temporary files named by iop.O, handing each path to the
 * handler before the transfer call. Field and stream callbacks go to an optional IFieldEmitter
 * taken from the listener. ApplySetting sends each named setting to the handler, to base members
 * or to the base implementation.
 */
using QueryRewriting;
namespace QueryRewriting {
    internal sealed class As3Client : MessageClientBase, IAppendWriter, IStreamWriter2 {

        /// <summary>
        /// Set only when the listener given to the constructor or to SetListener implements
        /// IFieldEmitter. While it is null, every Append, NotifyData, Open and WriteBlock relay
        /// below does nothing.
        /// </summary>
        private IFieldEmitter emitter;

        /// <summary>
        /// Initialize replaces this with a new TransferHandler, so options set on the earlier
        /// instance are not carried over. SetConnectionOptions and SetDebugMode check it for null;
        /// the other members use it directly.
        /// </summary>
        internal TransferHandler Connection = null;

        /// <summary>
        /// Guards Disconnect: the handler's H call is made only while this is false.
        /// </summary>
        private bool disconnected = false;

        /// <summary>
        /// Returned by IsFinished. ReceiveFile sets it to true and ResetState clears it.
        /// </summary>
        private bool finished = false;

        /// <summary>
        /// The base class receives a NullEventSink rather than the listener. The listener is kept
        /// only if it is an IFieldEmitter, and SetListener can replace it later.
        /// </summary>
        public As3Client (object listener, object config) : base (new NullEventSink (), config) {
            bool notEmitter = !(listener is IFieldEmitter);
            if (!notEmitter) {
                emitter = ((IFieldEmitter)(listener));
            }
            Connection = new TransferHandler(this, config);
            // A PgpException from either setup call is swallowed, so construction still completes;
            // if fI throws, fJ is skipped.
            try {
                Connection.fI (true);
                Connection.fJ (2);
            } catch (PgpException) {
            }
            // These are the same three assignments Initialize makes, and the two places must stay
            // in step.
            ID = "AS3-From";
            IM = "AS3-To";
            II = "AS3-Version";
        }

        /// <summary>
        /// The emitter changes only when the new listener is an IFieldEmitter. Otherwise the
        /// previous emitter stays in place, while the base still receives the new listener.
        /// </summary>
        public override void SetListener (object listener) {
            bool notEmitter = !(listener is IFieldEmitter);
            if (!notEmitter) {
                emitter = ((IFieldEmitter)(listener));
            }
            base.SetListener (listener);
        }

        protected internal override bool IsFinished () {
            bool result = this.finished;
            return result;
        }

        public override void SetStatus (string status) {
            Connection.ddP (status);
        }

        public override string GetStatus () {
            string status;
            status = Connection.aB();
            return status;
        }

        public void SetFileName (string fileName) {
            ion = fileName;
        }

        /// <summary>
        /// Rejects an empty name and gives the name plus a fresh .as3 temporary path to the
        /// handler. After the handler's A call it opens a FileReader on Connection.Br(), runs dY
        /// and clears ipt.
        /// </summary>
        public void ReceiveFile (string fileName) {
            string tempFile;
            // A null fileName throws NullReferenceException here, not PgpException 1001.
            bool flag = !fileName.Equals ("");
            if (!flag) {
                throw new PgpException (1001, "You must set the request filename first.");
            }
            Connection.fG (fileName);
            // When iop.c() is false, iop.t and iop.l run and the client is marked finished before
            // the transfer starts.
            flag = iop.c ();
            if (!flag) {
                iop.t ();
                iop.l ();
                this.finished = true;
            }
            tempFile = iop.O (".as3");
            Connection.ddx (tempFile);
            Connection.A ();
            try {
                inx = Connection.Br ();
                inn = new FileReader (Connection.Br ());
                this.dY ();
                ipt.Clear();
            } catch (System.IO.IOException) {
                throw new PgpException (305, "Could not read file.");
            } finally {
                // The reader in inn is closed and cleared on every exit path. If closing fails,
                // PgpException 304 replaces any exception already in flight.
                flag = inn == null;
                if (!flag) {
                    try {
                        inn.djr ();
                        inn = null;
                    } catch (System.Exception) {
                        throw new PgpException (304, "Request file stream failed to close.");
                    }
                }
            }
        }

        /// <summary>
        /// Clears finished after the base reset, so IsFinished reports false for the next transfer.
        /// </summary>
        public override void ResetState () {
            base.ResetState ();
            this.finished = false;
        }

        /// <summary>
        /// Builds a local receipt file with the .as3-mdn suffix and checks that vO() has a value
        /// and that Connection.Bj() holds, the same check IsConnected returns. It then gives the
        /// file and the remote name to the handler, runs MV, and deletes the local file unless
        /// iop.D() is true.
        /// </summary>
        public void SendFileWithReceipt (string remoteFile) {
            string receiptFile;
            CertificateFileWriter writer;
            byte[] data;
            bool flag = !remoteFile.Equals ("");
            if (!flag) {
                throw new PgpException (903, "You must specify a remote file.");
            }
            // iop.t and iop.l run only when both iop.D() and iop.c() are false.
            flag = iop.D () || iop.c ();
            if (!flag) {
                iop.t ();
                iop.l ();
            }
            this.Wi ();
            receiptFile = "";
            writer = null;
            try {
                receiptFile = iop.O (".as3-mdn");
                writer = new CertificateFileWriter (receiptFile);
                // Three parts are written in this order, which sets the file's layout: the ioq.U()
                // string as bytes, then the CryptoSettings.evr bytes, then ioq.c().
                data = StringHelper2.aG (ioq.U ());
                writer.uu (data, 0, data.Length);
                writer.uu (CryptoSettings.evr, 0, CryptoSettings.evr.Length);
                data = ioq.c ();
                writer.uu (data, 0, data.Length);
            } catch (System.IO.IOException) {
                throw new PgpException (304, "Could not write file.");
            } finally {
                try {
                    flag = writer == null;
                    if (!flag) {
                        writer.djr ();
                    }
                } catch (System.IO.IOException) {
                }
            }
            // Fails with 1002 when vO() is null or an empty string.
            flag = this.vO () != null && !this.vO ().Equals ("");
            if (!flag) {
                throw new PgpException (1002, "A response was not requested or MDNTo was not specified.");
            }
            flag = Connection.Bj ();
            if (!flag) {
                throw new PgpException (0, "You must connect before.");
            }
            Connection.ddx (receiptFile);
            Connection.fG (remoteFile);
            Connection.MV();
            // The local receipt file is kept only when iop.D() is true.
            flag = iop.D ();
            if (!flag) {
                new FileHandle (receiptFile).W ();
            }
        }

        public string GetSubject () {
            string subject = this.Y ();
            return subject;
        }

        public string GetMessageId () {
            string messageId = this.c ();
            return messageId;
        }

        public void SetMessageId (string messageId) {
            base.U (messageId);
        }

        /// <summary>
        /// Relays to the emitter when one is set; without one the call has no effect.
        /// </summary>
        public void AppendValue (string name, int code, string value) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitFieldValue (name, code, value);
            }
        }

        public override void AppendText (int code, string text) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitFieldCode (code, text);
            }
        }

        public string GetSenderName () {
            string name = base.W ();
            return name;
        }

        public string GetRecipientName () {
            string name = base.N ();
            return name;
        }

        /// <summary>
        /// The name is handed to the handler before the query, so the size, like the hash in
        /// GetFileHash, refers to that name.
        /// </summary>
        public long GetFileSize (string fileName) {
            Connection.fG (fileName);
            long size;
            size = Connection.LV ();
            return size;
        }

        public string GetFileHash (string fileName) {
            Connection.fG (fileName);
            string hash;
            hash = Connection.Lc ();
            return hash;
        }

        /// <summary>
        /// The cast to BoxUploadBase throws InvalidCastException unless Connection's runtime type
        /// derives from it.
        /// </summary>
        public string GetHeaderValue () {
            string value = ((BoxUploadBase)Connection).S();
            return value;
        }

        public string GetLastInfo () {
            string info = Connection.LI();
            return info;
        }

        public void SetCertificate (string certificate) {
            Connection.wG (certificate);
        }

        public void SetPassword (string password) {
            Connection.k (password);
        }

        /// <summary>
        /// Runs the base initialisation first, then builds a new handler from base.x. The setup
        /// calls, swallowed exception and label assignments mirror the constructor.
        /// </summary>
        public override void Initialize () {
            base.Initialize ();
            Connection = new TransferHandler (this, base.x);
            try {
                Connection.fI (true);
                Connection.fJ (2);
            } catch (PgpException) {
            }
            ID = "AS3-From";
            IM = "AS3-To";
            II = "AS3-Version";
        }

        public void Disconnect () {
            if (!this.disconnected) {
                Connection.H ();
            }
        }

        public void SendMessage (string message) {
            Connection.E (message);
        }

        public void ConnectAndSend (string fileName) {
            Connection.fG (fileName);
            Connection.E ();
        }

        public void ExecuteCommand (string fileName) {
            Connection.fG (fileName);
            Connection.MI();
        }

        public void Connect () {
            Connection.Mc();
        }

        public void Close () {
            Connection.MX();
        }

        /// <summary>
        /// In each branch, setting.k() decides the path: when it is true the branch returns a value
        /// as text, otherwise it applies a value read from the setting. Names not matched here go
        /// to Connection.dji. Example: Timeout with k() true returns Connection.ay() as a string;
        /// with k() false it passes setting.l() to djf and returns "".
        /// </summary>
        protected internal override string ApplySetting (ConfigReader setting) {
            string result = "";
            // SignatureType and EncryptionType only return a value; with k() false they change
            // nothing and return "".
            if (setting.U ("SignatureType")) {
                if (setting.k ()) {
                    result = this.Wl ();
                }
            } else if (setting.U ("EncryptionType")) {
                if (setting.k ()) {
                    result = base.Z ();
                }
            } else if (setting.U ("UseIPv6")) {
                if (setting.k ()) {
                    result = string.Concat (Connection.kt ());
                } else {
                    Connection.Mb (setting.X ());
                }
            } else if (setting.U ("LogFilename")) {
                if (setting.k ()) {
                    result = WS ();
                } else {
                    pU (setting.J ());
                }
            } else if (setting.U ("Timeout")) {
                if (setting.k ()) {
                    result = string.Concat (Connection.ay ());
                } else {
                    Connection.djf(setting.l());
                }
            } else if (setting.U ("MaskSensitiveData") || setting.U ("MaskSensitive")) {
                if (setting.k ()) {
                    result = string.Concat (Connection.ai ());
                } else {
                    Connection.MY (setting.X ());
                }
            } else if (setting.U ("LogOptions")) {
                result = base.ApplySetting (setting);
            } else if (setting.U ("LogDebug")) {
                result = base.ApplySetting (setting);
            } else if (setting.U ("RequireEncrypt")) {
                result = base.ApplySetting (setting);
            } else if (setting.U ("RequireSign")) {
                result = base.ApplySetting (setting);
            } else {
                result = Connection.dji (setting);
            }
            return result;
        }

        internal override void ReleaseResources () {
            Connection.aQ ();
        }

        public bool IsConnected () {
            bool connected = Connection.Bj();
            return connected;
        }

        public string GetResponse () {
            string response = Connection.MN();
            return response;
        }

        public void SetUser (string user) {
            Connection.fX (user);
        }

        public string GetUser () {
            string user = Connection.MA();
            return user;
        }

        public void SetPassphrase (string passphrase) {
            Connection.fY (passphrase);
        }

        public string GetPassphrase () {
            string passphrase = Connection.az();
            return passphrase;
        }

        public void SetHost (string host) {
            Connection.ddy (host);
        }

        public int GetPort () {
            int port;
            port = Connection.ac();
            return port;
        }

        public void SetBufferSize (int size) {
            Connection.IC (size);
        }

        public int GetTimeout () {
            int timeout;
            timeout = Connection.ay();
            return timeout;
        }

        public void SetTimeoutSeconds (int seconds) {
            Connection.djf(seconds);
        }

        public void AppendTimed (string name, string text, bool enabled, long time, string info) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitTimedField (name, text, enabled, time, info);
            }
        }

        public void AppendEnd (int code) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitFieldCount (code);
            }
        }

        public override void NotifyData (string name, byte[] data) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitFieldBytes (name, data);
            }
        }

        public void AppendCode (int code, string text) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitFieldText (code, text);
            }
        }

        public void AppendCount (int code) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitFieldEnd (code);
            }
        }

        public void AppendBlob (int code, long position, int percent, byte[] data) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.EmitFieldChunk (code, position, percent, data);
            }
        }

        public void Open (string path) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.Open (path);
            }
        }

        public void WriteBlock (byte[] data, string name, string type, string info, bool[] flags) {
            bool noEmitter = this.emitter == null;
            if (!noEmitter) {
                this.emitter.WriteBlock (data, name, type, info, flags);
            }
        }

        /// <summary>
        /// The null check lets this be called while Connection is unset; GetConnectionOptions has
        /// no such check.
        /// </summary>
        public void SetConnectionOptions (ConnectionSettings3 options) {
            bool noConnection = Connection == null;
            if (!noConnection) {
                Connection.IF (options);
            }
        }

        public ConnectionSettings3 GetConnectionOptions () {
            ConnectionSettings3 options = Connection.gm();
            return options;
        }

        public void SetDebugMode (bool enabled) {
            bool noConnection = Connection == null;
            if (!noConnection) {
                Connection.fI (enabled);
            }
        }

        public bool IsLogonEnabled () {
            bool enabled = Connection.LU();
            return enabled;
        }

        public void SetSecurityOptions (Certificate certificate) {
            Connection.djM (certificate);
        }

        public Certificate GetSecurityOptions () {
            Certificate certificate;
            certificate = Connection.ae();
            return certificate;
        }

        public void SetSigningOptions (Certificate certificate) {
            Connection.Is(certificate);
        }

        public Certificate GetSigningOptions () {
            Certificate certificate;
            certificate = Connection.gt();
            return certificate;
        }

        public int GetRetryCount () {
            int count;
            count = Connection.kN();
            return count;
        }

        public void SetRetryCount (int count) {
            Connection.MZ(count);
        }

        /// <summary>
        /// Returns the same value as GetLastInfo, that is Connection.LI().
        /// </summary>
        public string GetLastError () {
            string error = this.GetLastInfo ();
            return error;
        }
    }
}
