/*
 * Reads and writes a layered frame format, where each handler's ReadChunk can be resumed.
 * ReadChunk returns the offset it reached and stops at the first component that is not Completed,
 * so a later call with more bytes carries on from there. The optional parts (Channel2, Prologue,
 * Header, Trailer) are found by peeking at a single tag byte, and only the active ones are written
 * back by Serialize, in the same order they are read. AlternateSessionHandler wraps a
 * SessionHandler and follows it with two more frames. The static helpers act only when two of
 * their arguments XOR to a fixed value.
 */
namespace Ciphers {
    internal sealed class SessionHandler : FrameReader {
        /// <summary>
        /// Built with 160, the same tag byte that ReadChunk peeks for to decide whether this
        /// optional part is present.
        /// </summary>
        internal ChainedTransform Channel2 = new ChainedTransform(160);
        internal AccessRuleHelper Decryptor = new AccessRuleHelper();
        internal BufferedCodec Verifier = new BufferedCodec();
        internal FileTimeStream HeaderParser = new FileTimeStream();
        internal StreamEncoder Encryptor = new StreamEncoder();
        internal FileTimeStream BodyParser = new FileTimeStream();
        internal StreamDecoder Compressor = new StreamDecoder();
        internal StreamFrameReader Prologue = new StreamFrameReader();
        internal StreamFrameReader Header = new StreamFrameReader();
        internal StreamFrameReader Trailer = new StreamFrameReader();
        /// <summary>
        /// Holds the PrologueChecked and TrailerChecked flags, so each optional-part probe runs
        /// once per handler, even across resumed calls.
        /// </summary>
        private BranchNode.DecoderState state = new BranchNode.DecoderState();
        /// <summary>
        /// Needed because after a partial read the next unread byte is no longer the tag, so a
        /// resumed call could not recognise Channel2 again by peeking.
        /// </summary>
        private bool channel2Started = false;

        /// <summary>
        /// Every optional part starts inactive and unprobed, and IsReady doubles as the "header
        /// probed" flag.
        /// </summary>
        public SessionHandler()
        {
            this.state.PrologueChecked = false;
            this.IsReady = false;
            this.state.TrailerChecked = false;
            this.Channel = 48;

            this.Prologue.SetChannel(161);
            this.Header.SetChannel(162);
            this.Trailer.SetChannel(163);
            this.Prologue.SetActive(false);
            this.Header.SetActive(false);
            this.Trailer.SetActive(false);
            this.Channel2.Inner = new LookupTable();
        }

        /// <summary>
        /// Builds the content in a separate BerStream and then emits it as one segment, following
        /// the same component order that ReadChunk consumes.
        /// </summary>
        public override void Serialize(BerStream stream)
        {
            BerStream content = new BerStream();
            // Stays active unless ReadChunk found a byte other than 160 at this position.
            if (this.Channel2.Active) {
                this.Channel2.Serialize(content);
            }
            this.Decryptor.Serialize(content);
            this.Verifier.Serialize(content);
            this.HeaderParser.Serialize(content);
            this.Encryptor.Serialize(content);
            this.BodyParser.Serialize(content);
            this.Compressor.Serialize(content);
            content.SetStateLength(this.Channel);
            if (this.Prologue.IsActive()) {
                // Channels are set again just before each write, so the emitted tag matches the
                // byte that the matching Check method tested.
                this.Prologue.SetChannel(161);
                this.Prologue.Serialize(content);
            }
            if (this.Header.IsActive())
            {
                this.Header.SetChannel(162);
                this.Header.Serialize(content);
            }
            if (this.Trailer.IsActive())
            {
                this.Trailer.SetChannel(163);
                this.Trailer.Serialize(content);
            }
            stream.WriteSegment(content.EncodeToSegment());
        }

        /// <summary>
        /// Mandatory components are read in a fixed order, and each must be Completed before the
        /// next starts; otherwise the current offset is returned for a later call.
        /// </summary>
        protected internal override int ReadChunk(byte[] buffer, int offset)
        {
            // With no bytes left there is nothing to peek at, so the offset comes back unchanged
            // and no optional-part decision is made.
            if (offset >= buffer.Length) {
                return offset;
            }
            // Channel2 is optional and is recognised only by its leading tag byte 160. Any other
            // byte marks it inactive, so Serialize will not write it back. Once it has started, a
            // resumed call goes on reading it until it is complete.
            if (this.channel2Started || this.ReadByte(buffer, offset) == 160) {
                this.channel2Started = true;
                offset = this.Channel2.ReadFrame(buffer, offset);
                if (!this.Channel2.Completed) {
                    return offset;
                }
            } else {
                this.Channel2.SetActive(false);
            }
            offset = this.Decryptor.ReadFrame(buffer, offset);
            if (!this.Decryptor.Completed) {
                return offset;
            }
            offset = this.Verifier.ReadFrame(buffer, offset);
            if (!this.Verifier.Completed) {
                return offset;
            }
            offset = this.HeaderParser.ReadFrame(buffer, offset);
            if (!this.HeaderParser.Completed) {
                return offset;
            }
            offset = this.Encryptor.ReadFrame(buffer, offset);
            if (!this.Encryptor.Completed) {
                return offset;
            }
            offset = this.BodyParser.ReadFrame(buffer, offset);
            if (!this.BodyParser.Completed) {
                return offset;
            }
            offset = this.Compressor.ReadFrame(buffer, offset);
            if (!this.Compressor.Completed) {
                return offset;
            }
            // The probe needs one readable byte. If Compressor ended exactly at buffer.Length, the
            // method returns and the probe waits for the next call instead of reading past the
            // end.
            if (!this.state.PrologueChecked) {
                if (offset >= buffer.Length) {
                    return offset;
                }
                this.CheckPrologue(buffer, offset);
            }
            if (this.Prologue.IsActive()) {
                offset = this.Prologue.ReadFrame(buffer, offset);
            }
            // IsReady is set only by CheckHeader, so here it means the header tag has already been
            // probed.
            if (!this.IsReady) {
                if (offset >= buffer.Length) {
                    return offset;
                }
                this.CheckHeader(buffer, offset);
            }
            if (this.Header.IsActive()) {
                offset = this.Header.ReadFrame(buffer, offset);
            }
            if (!this.state.TrailerChecked) {
                if (offset >= buffer.Length) {
                    return offset;
                }
                this.CheckTrailer(buffer, offset);
            }
            if (this.Trailer.IsActive()) {
                offset = this.Trailer.ReadFrame(buffer, offset);
            }
            // Any bytes after the last part go to SkipBytes, and its result becomes the returned
            // offset.
            return this.SkipBytes(buffer, offset);
        }

        /// <summary>
        /// Peeks without moving the offset, and marks the probe done whether or not the tag
        /// matched, so an absent prologue is never probed twice.
        /// </summary>
        private void CheckPrologue(byte[] buffer, int offset)
        {
            if (this.ReadByte(buffer, offset) == 161) {
                this.Prologue.SetActive(true);
            }
            this.state.PrologueChecked = true;
        }

        /// <summary>
        /// Same pattern as CheckPrologue, but it records completion through IsReady instead of the
        /// state object.
        /// </summary>
        private void CheckHeader(byte[] buffer, int offset)
        {
            if (this.ReadByte(buffer, offset) == 162) {
                this.Header.SetActive(true);
            }
            this.IsReady = true;
        }

        /// <summary>
        /// Same peek-and-mark pattern, and the last of the three probes.
        /// </summary>
        private void CheckTrailer(byte[] buffer, int offset)
        {
            if (this.ReadByte(buffer, offset) == 163) {
                this.Trailer.SetActive(true);
            }
            this.state.TrailerChecked = true;
        }

        /// <summary>
        /// Runs once, before the first use of the type, to register the resolver.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        static SessionHandler()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// Returns the type's assembly only when key XOR salt is 106, otherwise null. For example,
        /// key 100 with salt 14 gives 106.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static System.Reflection.Assembly ResolveAssembly<T0>(T0 type, int key, char salt) where T0 : System.Type
        {
            if ((key ^ salt) == 106) {
                return type.Assembly;
            }
            return null;
        }

        /// <summary>
        /// Sets Username when key XOR salt is 12, Password when it is 13, and nothing otherwise.
        /// For example, key 1 with salt 13 gives 12, which sets Username. The value is cast through
        /// object, so a non-string value throws InvalidCastException.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void ApplyCredentials<T0, T1>(T1 installer, T0 value, short salt, int key) where T0 : class where T1 : System.ServiceProcess.ServiceProcessInstaller
        {
            switch (key ^ salt) {
                case 12:
                    installer.Username = (string)(object) value;
                    break;
                case 13:
                    installer.Password = (string)(object) value;
                    break;
            }
        }
    }

    /// <summary>
    /// A composite frame: a full SessionHandler, then a BufferedCodec, then a SerializedBlock, both
    /// read and written in that order.
    /// </summary>
    internal sealed class AlternateSessionHandler : FrameReader {
        internal SessionHandler Primary = new SessionHandler();
        internal BufferedCodec Validator = new BufferedCodec();
        internal SerializedBlock Finalizer = new SerializedBlock();

        public AlternateSessionHandler()
        {
            this.Channel = 48;
        }

        public override void Serialize(BerStream stream)
        {
            BerStream content = new BerStream();
            this.Primary.Serialize(content);
            this.Validator.Serialize(content);
            this.Finalizer.Serialize(content);
            content.SetStateLength(this.Channel);
            stream.WriteSegment(content.EncodeToSegment());
        }

        /// <summary>
        /// Uses the same resumable pattern, returning as soon as any inner frame is incomplete.
        /// There is no empty-buffer check at this level, so the inner readers handle that case.
        /// </summary>
        protected internal override int ReadChunk(byte[] buffer, int offset)
        {
            offset = this.Primary.ReadFrame(buffer, offset);
            if (!this.Primary.Completed) {
                return offset;
            }
            offset = this.Validator.ReadFrame(buffer, offset);
            if (!this.Validator.Completed) {
                return offset;
            }
            offset = this.Finalizer.ReadFrame(buffer, offset);
            if (!this.Finalizer.Completed) {
                return offset;
            }
            return this.SkipBytes(buffer, offset);
        }

        [System.Security.SecuritySafeCritical]
        static AlternateSessionHandler()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// Calls GetIssuerBlob only when key XOR salt is 96. In every other case it returns a
        /// default CRYPT_BLOB with all fields zeroed.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static nsoftware.Sys.Internal.Public.CRYPT_BLOB LoadIssuerBlob(System.IntPtr context, short key, short salt)
        {
            if ((key ^ salt) == 96) {
                return nsoftware.Sys.Internal.Public.CertMgrLib.GetIssuerBlob(context);
            }
            return default(nsoftware.Sys.Internal.Public.CRYPT_BLOB);
        }

        /// <summary>
        /// A plain field holder with an empty constructor, so every reference field starts null and
        /// every int starts at zero.
        /// </summary>
        internal sealed class RequestContext {
            internal MelmeTro.core.j2cs.JavaVector Vector;
            internal int Offset;
            internal int Length;
            internal int Index;
            internal int Depth;
            internal int Flags;
            internal int Mode;
            internal string Name;
            internal string Host;
            internal string Path;
            internal string Domain;
            internal string[] Headers;
            internal string[] Cookies;
            internal string Token;
            internal System.IO.StringWriter Output;
            internal IEntryWriter Response;
            internal string Body;

            internal RequestContext()
            {
            }
        }
    }

    internal sealed class CertificateUtilities : BufferedCodec {
        [System.Security.SecuritySafeCritical]
        static CertificateUtilities()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// The char key widens to int before the XOR. For example, 'A' (65) with salt 125 gives 60,
        /// and the parts are joined with no separator; any other result gives null.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string JoinStrings(string[] parts, char key, short salt)
        {
            if ((salt ^ key) == 60) {
                return string.Concat(parts);
            }
            return null;
        }

        /// <summary>
        /// Calls GetCertContext only when key XOR salt is 12, and otherwise returns IntPtr.Zero.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static System.IntPtr AcquireCertContext(System.IntPtr handle, char key, short salt)
        {
            if ((key ^ salt) == 12) {
                return nsoftware.Sys.Internal.Public.CertMgrLib.GetCertContext(handle);
            }
            return default(System.IntPtr);
        }
    }
}
