/*
 * Wraps a message body and its Content-Type header line in PGP/MIME form, and also builds and
 * reads related message pieces. PgpMimeMessage encrypts or signs its body, either as a two-part
 * multipart message or as a single transformed block, and can split a multipart/signed message and
 * check its signature. Each crypto step goes either through a provider type loaded from an
 * assembly by reflection (engineKind 0) or through a PgpEngine set up from the key fields, and
 * engine callbacks are passed on to the owner when it implements IMessageHandler. PreambleDocument
 * writes and reads a Preamble XML document in one of two layouts chosen by M(). HeaderCollection
 * groups header values under lower-cased names. RnifPgpSettings holds a preamble, manifest,
 * service header, signer and MIME messages, and most of its setters pass values on to one or two
 * of them.
 */
using System;
using System.Globalization;
using System.Reflection;
namespace ConnectionProperties {
    /// <summary>
    /// Keeps one body and one Content-Type header line, and each public operation rewrites both in
    /// place. EncodeMessage and BuildSignedMessage replace them with the wrapped result, and
    /// VerifyMessage replaces them with the inner signed part. The body, header line, keys and
    /// engine kind must therefore be set before each call, and the outputs are read back afterwards
    /// through IsStateActive and GetContentType.
    /// </summary>
    internal sealed class PgpMimeMessage : ConfigurableBase, IMessageHandler {
        /// <summary>
        /// Created once in the constructor and reused. VerifyWithEngine configures and runs this
        /// instance, and ForwardSignerName edits its signer list, while encrypting and signing each
        /// create a fresh engine.
        /// </summary>
        private PgpEngine engine;
        /// <summary>
        /// The engine most recently handed to ConfigureEngine. It stays null until the first
        /// engine-based operation, and ForwardRecipientName falls back to the shared engine while
        /// it is null.
        /// </summary>
        private PgpEngine activeEngine = null;
        /// <summary>
        /// 0 sends every encrypt, sign and verify call to the reflection-loaded provider, and any
        /// other value (1 by default) sends them to PgpEngine.
        /// </summary>
        private int engineKind = 1;
        private string providerPath = "";
        /// <summary>
        /// Passed unchanged to Assembly.GetType in LoadProvider, so it must match the provider's
        /// type name as that method expects it.
        /// </summary>
        private string providerTypeName = "IPWorksGISBPGPProvider";
        private bool verifySignatures = true;
        private Type providerType = null;
        private object provider = null;
        private byte[] body = new byte[0];
        /// <summary>
        /// Holds a whole header line including the "Content-Type: " prefix, as EncodeMessage and
        /// BuildSignedMessage write it.
        /// </summary>
        private string contentType = "";
        /// <summary>
        /// When true, the boundary in each generated Content-Type line is written without quotes,
        /// and the same flag goes to every MimeMessage through SetDontQuoteBoundary.
        /// </summary>
        private bool unquotedBoundary = false;
        private bool useContentTypeHeader = true;
        /// <summary>
        /// Read only to set SetAllowBlankLineBeforeHeaders on each MimeMessage that this class
        /// builds or parses.
        /// </summary>
        private bool detachedSigning = false;
        /// <summary>
        /// In EncodeMessage, when this flag and multipart are both true, the header line is
        /// encrypted together with the body.
        /// </summary>
        private bool signEnabled = true;
        /// <summary>
        /// In BuildSignedMessage, when this flag and multipart are both true, the header line is
        /// included in the bytes that get signed.
        /// </summary>
        private bool signHeadersOnly = false;
        /// <summary>
        /// In VerifyMessage, when true, the inner part's header line is put before its body in the
        /// bytes that are checked.
        /// </summary>
        private bool encryptAfterSign = false;
        /// <summary>
        /// When non-null and non-empty, ConfigureEngine builds both key entries from this array and
        /// recipientKey; otherwise it builds them from keyText.
        /// </summary>
        private byte[] signingKey = null;
        private byte[] recipientKey = null;
        private string keyText = "";
        private string keyPassword = "";
        private string signerName = "";
        private string recipientName = "";
        /// <summary>
        /// Written as-is into the micalg parameter of multipart/signed, and passed to the engine
        /// after NormalizeHashAlgorithm.
        /// </summary>
        private string micAlgorithm = "sha256";
        /// <summary>
        /// Each of these optional engine settings is applied in ConfigureEngine only when
        /// StringUtil.qR returns false for it.
        /// </summary>
        private string compressionMethod = "";
        private string symmetricAlgorithm = "";
        private string hashSelection = "";
        private bool allowMultipart = false;
        private bool allowNested = false;
        /// <summary>
        /// Set only when the owner implements IMessageHandler; while it is null, every Forward*
        /// call drops its event.
        /// </summary>
        private IMessageHandler handler = null;
        private int logLevel = 1;
        /// <summary>
        /// The shared engine receives this instance and the same config. A cast is attempted only
        /// after the type test, so an owner that is not a handler leaves handler null instead of
        /// throwing.
        /// </summary>
        public PgpMimeMessage(object owner, object config) : base(config) {
            providerPath = "";
            engine = new PgpEngine(this, config);
            bool notHandler = !(owner is IMessageHandler);
            if (!notHandler) {
                handler = (IMessageHandler)owner;
            }
        }
        public int GetLogLevel() {
            int level = logLevel;
            return level;
        }
        public void SetLogLevel(int level) {
            // The new level is stored for engines configured later through ConfigureEngine, and is
            // also passed at once to the shared engine.
            logLevel = level;
            engine.uT(logLevel);
        }
        public void SetSigningKey(byte[] key) {
            signingKey = key;
        }
        public void SetRecipientKey(byte[] key) {
            recipientKey = key;
        }
        /// <summary>
        /// Returns the stored body array itself, not a copy, so after an operation it holds the
        /// encrypted, signed or verified bytes.
        /// </summary>
        public byte[] IsStateActive() {
            byte[] data = this.body;
            return data;
        }
        public void SetBody(byte[] data) {
            // Stores the caller's array reference, so later changes to that array by the caller
            // change the body used by the next operation.
            this.body = data;
        }
        public string GetContentType() {
            string value = contentType;
            return value;
        }
        /// <summary>
        /// Sets the Content-Type header line that the next encode, sign or verify call reads and
        /// then replaces.
        /// </summary>
        public void MeasureLength(string value) {
            contentType = value;
        }
        public void SetQuoteBoundary(bool value) {
            unquotedBoundary = value;
        }
        public void SetDetachedSigning(bool value) {
            detachedSigning = value;
        }
        /// <summary>
        /// Reports useContentTypeHeader, which decides how BuildSignedMessage forms the first part
        /// of a multipart/signed message.
        /// </summary>
        public bool IsWindowsPlatform() {
            bool value = useContentTypeHeader;
            return value;
        }
        public void SetUseContentTypeHeader(bool value) {
            useContentTypeHeader = value;
        }
        public bool GetSignEnabled() {
            bool value = signEnabled;
            return value;
        }
        public void SetSignEnabled(bool value) {
            signEnabled = value;
        }
        public int GetEngineKind() {
            int value = engineKind;
            return value;
        }
        public void SetEngineKind(int value) {
            engineKind = value;
        }
        public bool GetVerifySignatures() {
            bool value = verifySignatures;
            return value;
        }
        public void SetVerifySignatures(bool value) {
            verifySignatures = value;
        }
        /// <summary>
        /// Reports signHeadersOnly.
        /// </summary>
        public bool GetConfig() {
            bool value = signHeadersOnly;
            return value;
        }
        public void SetSignHeadersOnly(bool value) {
            signHeadersOnly = value;
        }
        /// <summary>
        /// Reports encryptAfterSign.
        /// </summary>
        public bool GetLabel() {
            bool value = encryptAfterSign;
            return value;
        }
        public void SetEncryptAfterSign(bool value) {
            encryptAfterSign = value;
        }
        public bool GetAllowMultipart() {
            bool value = allowMultipart;
            return value;
        }
        public void SetAllowMultipart(bool value) {
            allowMultipart = value;
        }
        public bool GetAllowNested() {
            bool value = allowNested;
            return value;
        }
        public void SetAllowNested(bool value) {
            allowNested = value;
        }
        public void LoadProvider(string path) {
            try {
                // The path is stored before loading, so GetProviderPath returns it even when the
                // load then fails.
                providerPath = path;
                Assembly assembly = Assembly.LoadFrom(path);
                // Assembly.GetType returns null for a name it cannot find, and the next call then
                // throws, which ends in the same 665 error.
                providerType = assembly.GetType(providerTypeName);
                // An empty member name with CreateInstance runs the type's public parameterless
                // constructor, and the instance is kept for later reflective calls.
                provider = providerType.InvokeMember("", BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance, null, null, null);
            } catch (Exception ex) {
                { while (ex is System.Reflection.TargetInvocationException) { ex = ex.InnerException; } };
                // Exceptions raised inside the provider's constructor arrive wrapped in
                // TargetInvocationException. The loop above peels those layers off, so the inner
                // cause is attached to the PgpException.
                throw new PgpException(ex, 665, "Unable to load the PGP Provider");
            }
        }
        public string GetProviderPath() {
            string path = providerPath;
            return path;
        }
        /// <summary>
        /// Maps the two PGP-style names to plain hash names, ignoring case: "PGP-SHA1" gives "sha1"
        /// and "pgp-md5" gives "md5". Any other value comes back unchanged with its original case,
        /// so "SHA256" stays "SHA256".
        /// </summary>
        private static string NormalizeHashAlgorithm(string algorithm) {
            string lower = algorithm.ToLower(CultureInfo.InvariantCulture);
            string result;
            bool check = !lower.Equals("pgp-sha1");
            if (!check) {
                result = "sha1";
            }
            else {
                check = !lower.Equals("pgp-md5");
                if (!check) {
                    result = "md5";
                }
                else {
                    result = algorithm;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the plaintext, encrypts it (signing too when sign is true), and then either wraps
        /// the ciphertext as multipart/encrypted or stores the transformed ciphertext as the new
        /// body. The multipart parameter affects both whether the header line is encrypted and how
        /// the result is packaged.
        /// </summary>
        public void EncodeMessage(bool multipart, bool sign) {
            ByteBuffer buffer = new ByteBuffer();
            byte[] plain, encrypted;
            MimeMessage message;
            // The header line is encrypted only when signEnabled and multipart are both true. With
            // multipart false, only the body bytes are encrypted.
            bool check = (!signEnabled || !(multipart));
            if (!check) {
                // The header line passes through StringUtil.nF and is followed by CRLF, so these
                // header bytes sit in front of the body inside the ciphertext.
                buffer.Append(StringUtil.nF(contentType));
                buffer.Append(ConfigurableBase.CrLfBytes);
            }
            buffer.Append(body);
            plain = buffer.ToArray();
            // The provider path throws if no provider type has been loaded, while the engine path
            // creates a fresh engine for this call.
            encrypted = ((engineKind == 0) ? EncryptWithProvider(plain, sign) : EncryptWithEngine(plain, sign));
            check = (!multipart);
            if (!check) {
                message = new MimeMessage(null, this);
                message.SetEmitBoundaries(false);
                message.SetDontQuoteBoundary(unquotedBoundary);
                message.SetAllowBlankLineBeforeHeaders(detachedSigning);
                // The control part with "Version: 1" is added first and the ciphertext part
                // second, which is the order PGP/MIME uses for multipart/encrypted.
                message.GetParts().Add(new Handler("Content-Type: application/pgp-encrypted", 0, StringUtil.nx("Version: 1\r\n")));
                message.GetParts().Add(new Handler("Content-Type: application/octet-stream", 0, encrypted));
                message.GetUiCulture();
                body = message.GetMessageBytes();
                // The boundary is read from the built message and wrapped in quotes unless
                // unquotedBoundary is set. For a boundary b1 this gives ...boundary="b1", or
                // ...boundary=b1 without quotes.
                contentType = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" + (!unquotedBoundary ? "\"" : "") + message.GetBoundary() + (!unquotedBoundary ? "\"" : "");
            }
            else {
                // Without multipart, the original body is replaced by the result of StringUtil.T
                // on the ciphertext, and contentType is left as it was.
                body = StringUtil.T(encrypted);
            }
        }
        /// <summary>
        /// Signs the current body, with the header line in front of it when signHeadersOnly and
        /// multipart are both set. It then either builds a multipart/signed message that holds the
        /// body and the signature, or replaces the body with the transformed signature alone.
        /// </summary>
        public void BuildSignedMessage(bool multipart) {
            ByteBuffer buffer = new ByteBuffer();
            byte[] signedData, signature;
            MimeMessage message;
            Handler part;
            bool check = (!signHeadersOnly || !(multipart));
            if (!check) {
                buffer.Append(StringUtil.nF(contentType));
                buffer.Append(ConfigurableBase.CrLfBytes);
            }
            buffer.Append(body);
            signedData = buffer.ToArray();
            // The signature covers the bytes in signedData, which include the header line only in
            // the signHeadersOnly multipart case.
            signature = ((engineKind == 0) ? SignWithProvider(signedData) : SignWithEngine(signedData));
            check = (!multipart);
            if (!check) {
                message = new MimeMessage(null, this);
                message.SetEmitBoundaries(false);
                message.SetDontQuoteBoundary(unquotedBoundary);
                message.SetAllowBlankLineBeforeHeaders(detachedSigning);
                // When useContentTypeHeader is true, the current header line becomes the first
                // part's header. Otherwise the body is added as a part built with an empty header
                // and -1, and E is then called on it with an empty string.
                check = (!useContentTypeHeader);
                if (!check) {
                    message.GetParts().Add(new Handler(contentType, 0, body));
                }
                else {
                    part = new Handler("", -1, body);
                    part.E("");
                    message.GetParts().Add(part);
                }
                // The signature part follows the signed part, giving the two-part multipart/signed
                // layout.
                message.GetParts().Add(new Handler("Content-Type: application/pgp-signature", 0, signature));
                message.GetUiCulture();
                body = message.GetMessageBytes();
                // micalg takes micAlgorithm without normalizing it, so a value of "pgp-sha1"
                // appears as written. Unlike the header built in EncodeMessage, this line ends
                // with CRLF.
                contentType = ("Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + micAlgorithm + "; boundary=" + (!unquotedBoundary ? "\"" : "") + message.GetBoundary() + (!unquotedBoundary ? "\"" : "") + "\r\n");
            }
            else {
                // Without multipart, the original body is dropped and only StringUtil.T of the
                // signature remains.
                body = StringUtil.T(signature);
            }
        }
        /// <summary>
        /// Requires the current header line to declare application/pgp-signature and parses the
        /// body as a MIME message. Its first part replaces body and contentType and its second part
        /// supplies the signature, so both fields change even if the check then fails. The
        /// verification call sits outside the try, so its errors are wrapped only once by
        /// VerifyWithProvider or VerifyWithEngine.
        /// </summary>
        public bool VerifyMessage() {
            byte[] signature = null;
            byte[] signedData = null;
            MimeMessage message;
            string partType;
            ByteBuffer buffer;
            string error;
            bool verified, check;
            try {
                message = new MimeMessage(null, this);
                message.SetDontQuoteBoundary(unquotedBoundary);
                message.SetAllowBlankLineBeforeHeaders(detachedSigning);
                // Lower-cases the line in the invariant culture and then runs an ordinal substring
                // search, so "Application/PGP-Signature" also passes.
                check = !(contentType.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1);
                if (!check) {
                    // This code-0 exception is inside the try, so the handler below wraps it again
                    // as code 665 with the "Unable to verify signature:" prefix.
                    throw new PgpException(0, "Data is not PGP signed data.");
                }
                message.SetPartText(contentType);
                message.SetPartData(body);
                message.GetRecordFileName();
                // Parts are fetched with SetTimeoutValue(0) and SetTimeoutValue(1). The first
                // part's Z and j results become the new body and header line, and the second
                // part's Z result is the signature, whose y result is checked next.
                body = message.SetTimeoutValue(0).Z();
                contentType = message.SetTimeoutValue(0).j();
                signature = message.SetTimeoutValue(1).Z();
                partType = message.SetTimeoutValue(1).y();
                check = !(partType.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1);
                if (!check) {
                    throw new PgpException(0, "Unable to find PGP signature.");
                }
                buffer = new ByteBuffer();
                // When encryptAfterSign is true, the checked bytes are the header line through
                // StringUtil.nF, then CRLF, then the body. This matches the bytes
                // BuildSignedMessage signs when signHeadersOnly is set.
                check = !encryptAfterSign;
                if (!check) {
                    buffer.Append(StringUtil.nF(contentType));
                    buffer.Append(ConfigurableBase.CrLfBytes);
                }
                buffer.Append(body);
                signedData = buffer.ToArray();
            }
            catch (Exception ex) {
                { while (ex is System.Reflection.TargetInvocationException) { ex = ex.InnerException; } };
                error = ("Unable to verify signature: " + PgpException.c(ex));
                throw new PgpException(ex, 665, error);
            }
            // A provider's VerifySignature may return false, but the engine path returns true or
            // throws.
            verified = ((engineKind == 0) ? VerifyWithProvider(signature, signedData) : VerifyWithEngine(signature, signedData));
            return verified;
        }
        /// <summary>
        /// Calls the provider's "SignAndEncrypt" or "Encrypt" method by reflection with the data as
        /// its only argument. Every error message starts with the same prefix, for example "Failure
        /// to encrypt message: ".
        /// </summary>
        private byte[] EncryptWithProvider(byte[] data, bool sign) {
            string prefix = "Failure to " + (sign ? "sign and encrypt " : "encrypt ") + "message: ";
            // Runs before the try, so a missing provider raises this message directly without the
            // prefix being added a second time.
            EnsureProvider(prefix + "No PGP provider has been specified");
            byte[] output = null;
            object[] args;
            string error;
            byte[] result;
            bool empty;
            try {
                args = new object[1];
                args[0] = data;
                // A return value that is not a byte array fails the cast, and that failure is
                // reported through the same handler.
                output = (byte[])(providerType.InvokeMember((sign ? "SignAndEncrypt" : "Encrypt"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, provider, args));
                // A null or zero-length result counts as failure, so callers never receive empty
                // ciphertext from this path.
                empty = ((output == null) || (output.Length == 0));
                if (empty) {
                    // Thrown inside the try, so the handler below wraps it again with the prefix
                    // and the text from PgpException.c.
                    throw new PgpException(665, prefix + "data returned from the provider was empty.");
                }
                result = output;
            }
            catch (Exception ex) {
                { while (ex is System.Reflection.TargetInvocationException) { ex = ex.InnerException; } };
                error = (prefix + PgpException.c(ex));
                throw new PgpException(ex, 665, error);
            }
            return result;
        }
        private byte[] SignWithProvider(byte[] data) {
            EnsureProvider("Unable to compute signature: No PGP provider has been specified");
            byte[] output = null;
            object[] args;
            string error;
            byte[] result;
            bool empty;
            try {
                args = new object[1];
                args[0] = data;
                // The provider's "Sign" method receives the signed data as its only argument, and
                // its result must be a non-empty byte array.
                output = (byte[])(providerType.InvokeMember("Sign", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, provider, args));
                empty = ((output == null) || (output.Length == 0));
                if (empty) {
                    throw new PgpException(665, "Failure to sign message: data returned from the provider was empty.");
                }
                result = output;
            }
            catch (Exception ex) {
                { while (ex is System.Reflection.TargetInvocationException) { ex = ex.InnerException; } };
                error = ("Unable to compute signature: " + PgpException.c(ex));
                throw new PgpException(ex, 665, error);
            }
            return result;
        }
        /// <summary>
        /// Invokes the provider's "VerifySignature" method with the signature first and the signed
        /// data second. A false result is returned as false rather than thrown, and any exception,
        /// including a non-boolean result that fails the unboxing, is rewrapped with code 665.
        /// </summary>
        private bool VerifyWithProvider(byte[] signature, byte[] signedData) {
            EnsureProvider("Unable to verify signature: No PGP provider has been specified");
            bool valid = false;
            object[] args;
            string error;
            try {
                args = new object[2];
                args[0] = signature;
                args[1] = signedData;
                valid = ((bool)(providerType.InvokeMember("VerifySignature", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, provider, args)));
                return valid;
            }
            catch (Exception ex) {
                { while (ex is System.Reflection.TargetInvocationException) { ex = ex.InnerException; } };
                error = ("Unable to verify signature: " + PgpException.c(ex));
                throw new PgpException(ex, 665, error);
            }
        }
        /// <summary>
        /// Throws only when engineKind is 0 and no provider type has been loaded. Any other engine
        /// kind returns at once, so the engine paths never need a provider.
        /// </summary>
        private void EnsureProvider(string message) {
            bool check = (engineKind == 0);
            if (!check) {
                return;
            }
            check = (providerType == null);
            if (!check) {
                return;
            }
            throw new PgpException(665, message);
        }
        /// <summary>
        /// Prepares an engine for one operation. It calls xF, sets
        /// AutoSelectDSASignatureHashAlgorithm=true and the log level, then adds a signer key entry
        /// and a recipient key entry built from the same key input, and finally applies the
        /// optional algorithm settings.
        /// </summary>
        private void ConfigureEngine(PgpEngine target) {
            target.xF();
            target.XX("AutoSelectDSASignatureHashAlgorithm=true");
            target.uT(logLevel);
            PgpKeyInfo signerKey, recipientKeyInfo;
            // Both entries come from the same source, either the key text alone or the two key
            // arrays with "*" as the third argument. Two separate PgpKeyInfo objects are created,
            // so setting names on one does not touch the other.
            bool check = ((signingKey != null) && (signingKey.Length > 0));
            if (!check) {
                signerKey = new PgpKeyInfo(keyText);
                recipientKeyInfo = new PgpKeyInfo(keyText);
            }
            else {
                signerKey = new PgpKeyInfo(signingKey, recipientKey, "*");
                recipientKeyInfo = new PgpKeyInfo(signingKey, recipientKey, "*");
            }
            // Only the signer entry gets keyPassword and signerName, and it goes to the w list.
            signerKey.R(keyPassword);
            signerKey.F(signerName);
            target.w().Add(signerKey);
            recipientKeyInfo.F(recipientName);
            // The recipient entry receives recipientName and is added to both the U list and the T
            // list. ForwardRecipientName later edits the first entry of T.
            target.U().Add(recipientKeyInfo);
            target.T().Add(recipientKeyInfo);
            target.E(true);
            target.M(allowMultipart);
            target.P(allowNested);
            check = StringUtil.qR(symmetricAlgorithm);
            if (!check) {
                target.j(symmetricAlgorithm);
            }
            check = StringUtil.qR(compressionMethod);
            if (!check) {
                target.R(compressionMethod);
            }
            // The MIC algorithm passes through NormalizeHashAlgorithm here, so "pgp-sha1" reaches
            // the engine as "sha1".
            check = StringUtil.qR(micAlgorithm);
            if (!check) {
                target.uj(NormalizeHashAlgorithm(micAlgorithm));
            }
            check = StringUtil.qR(hashSelection);
            if (!check) {
                // This is written after the =true default set above, carrying hashSelection as its
                // value.
                target.XX("AutoSelectDSASignatureHashAlgorithm=" + hashSelection);
            }
        }
        /// <summary>
        /// Creates a fresh engine with SyncRoot as its config for each call. Recording it in
        /// activeEngine before configuring means recipient-name callbacks raised during this
        /// operation reach this engine and not the shared one.
        /// </summary>
        private byte[] EncryptWithEngine(byte[] data, bool sign) {
            PgpEngine worker;
            string error;
            byte[] result;
            try {
                worker = new PgpEngine(this, SyncRoot);
                activeEngine = worker;
                ConfigureEngine(worker);
                worker.y(data);
                bool encryptOnly = (!sign);
                // A sign-and-encrypt request calls xB and a plain encrypt request calls xc, and
                // the output is then read with i.
                if (!encryptOnly) {
                    worker.xB();
                }
                else {
                    worker.xc();
                }
                result = worker.i();
            }
            catch (Exception ex) {
                // The message text says whether signing was requested. Unlike the provider paths,
                // no TargetInvocationException unwrapping happens before the wrap.
                error = "Failure to " + (sign ? "sign and encrypt" : "encrypt") + " message: " + PgpException.c(ex);
                throw new PgpException(ex, 665, error);
            }
            return result;
        }
        /// <summary>
        /// Uses a fresh engine for each call, like EncryptWithEngine, calling L(true) and xk on the
        /// data and returning i() as the signature bytes.
        /// </summary>
        private byte[] SignWithEngine(byte[] data) {
            PgpEngine worker;
            string error;
            try {
                worker = new PgpEngine(this, SyncRoot);
                activeEngine = worker;
                ConfigureEngine(worker);
                worker.y(data);
                worker.L(true);
                worker.xk();
                return (worker.i());
            }
            catch (Exception ex) {
                error = ("Unable to compute signature: " + PgpException.c(ex));
                throw new PgpException(ex, 665, error);
            }
        }
        /// <summary>
        /// Uses the shared engine. The signature is passed in as a "DetachedSignatureData=" setting
        /// built with StringUtil.E(8, ...) and StringUtil.nR, and the signed data goes through y.
        /// </summary>
        private bool VerifyWithEngine(byte[] signature, byte[] signedData) {
            string setting, error;
            try {
                activeEngine = engine;
                ConfigureEngine(engine);
                setting = "DetachedSignatureData=" + StringUtil.nR(StringUtil.E(8, signature));
                engine.XX(setting);
                engine.L(true);
                engine.y(signedData);
                // The method returns true whenever xj completes, so a bad signature shows up only
                // as a 665 exception starting with "Unable to decrypt:".
                engine.xj();
                return true;
            }
            catch (Exception ex) {
                error = ("Unable to decrypt: " + PgpException.c(ex));
                throw new PgpException(ex, 665, error);
            }
        }
        /// <summary>
        /// Passes the header event to the owner handler unchanged, or drops it when there is none.
        /// </summary>
        public void ForwardMimeHeader(string name, string value, string[] values) {
            bool check = (handler == null);
            if (!check) {
                handler.ForwardMimeHeader(name, value, values);
            }
        }
        public void ForwardSignerName(string name, string value) {
            // When StringUtil.qR returns true for signerName and the shared engine's w list has an
            // entry, that first entry takes the name from the event. This always uses the shared
            // engine, even after an encrypt or sign call used its own engine.
            bool check = (!StringUtil.qR(signerName) || !(engine.w().Count > 0));
            if (!check) {
                ((PgpKeyInfo)(engine.w()[0])).F(name);
            }
            check = (handler == null);
            if (!check) {
                handler.ForwardSignerName(name, value);
            }
        }
        public void ForwardRecipientName(string name, string value, string extra) {
            // The same rule applies to the first recipient entry on the T list of the engine in use.
            PgpEngine current = (activeEngine != null) ? activeEngine : engine;
            // The rule is applied to activeEngine when one has been configured, otherwise to the
            // shared engine.
            bool check = (!StringUtil.qR(recipientName) || !(current.T().Count > 0));
            if (!check) {
                ((PgpKeyInfo)(current.T()[0])).F(name);
            }
            check = (handler == null);
            if (!check) {
                handler.ForwardRecipientName(name, value, extra);
            }
        }
        public void ForwardIntValue(string name, int value) {
            bool check = (handler == null);
            if (!check) {
                handler.ForwardIntValue(name, value);
            }
        }
        public void ForwardText(string text) {
            bool check = (handler == null);
            if (!check) {
                handler.ForwardText(text);
            }
        }
        /// <summary>
        /// The cancel array is passed as the same reference, so a value the handler writes into it
        /// is visible to the code that raised the event.
        /// </summary>
        public void ForwardProgress(long position, int percent, int state, bool[] cancel) {
            bool check = (handler == null);
            if (!check) {
                handler.ForwardProgress(position, percent, state, cancel);
            }
        }
    }
    /// <summary>
    /// Holds the preamble fields and writes or reads them as a Preamble XML document. M() chooses
    /// the layout: 1 nests the values under standardName and standardVersion, 0 writes flat
    /// elements including DateTimeStamp and GlobalUsageCode, and any other value writes only the
    /// root element.
    /// </summary>
    internal sealed class PreambleDocument : ServiceBase {
        private ByteBuffer2 standardName = new ByteBuffer2();
        private ByteBuffer2 versionIdentifier = new ByteBuffer2();
        private int usageCode = 0;
        private ByteBuffer2 dateTimeStamp = new ByteBuffer2();
        private bool validateXml = true;
        public PreambleDocument(object config) : base(config, "Preamble") {
            this.InitializeFields();
        }
        /// <summary>
        /// Sets every field back to empty or zero, ignoring any PgpException from the setters.
        /// base.YfI runs in the finally block whether or not a setter throws.
        /// </summary>
        protected internal void InitializeFields() {
            try {
                try {
                    SetStandardName("");
                    SetVersionIdentifier("");
                    SetUsageCode(0);
                    SetDateTimeStamp("");
                }
                catch (PgpException) {
                }
            }
            finally {
                base.YfI();
            }
        }
        /// <summary>
        /// When validateXml is set, an XML declaration is written first, followed by a DOCTYPE for
        /// layout 1 or 0; any other layout gets only the declaration.
        /// </summary>
        protected internal override string GenerateXml() {
            ByteBuffer2 xml = new ByteBuffer2();
            string result;
            bool check = !(validateXml);
            if (!check) {
                xml.j("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                check = (M() != 1);
                if (!check) {
                    xml.j("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
                }
                else {
                    check = (M() != 0);
                    if (!check) {
                        xml.j("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
                    }
                }
            }
            // The root element is written here with the extra true argument, and written again
            // after the children without it.
            c(xml, "Preamble", 0, true);
            check = (M() != 1);
            if (!check) {
                F(xml, "standardName", "GlobalAdministeringAuthorityCode", this.standardName, 1);
                F(xml, "standardVersion", "VersionIdentifier", versionIdentifier, 1);
            }
            else {
                check = (M() != 0);
                if (!check) {
                    // The flat layout writes, in this order: DateTimeStamp,
                    // GlobalAdministeringAuthorityCode, GlobalUsageCode and VersionIdentifier.
                    this.j(xml, "DateTimeStamp", this.dateTimeStamp, 1);
                    this.j(xml, "GlobalAdministeringAuthorityCode", this.standardName, 1);
                    // Usage code 0 is written as "Test" and 1 as "Production". Any other value
                    // leaves GlobalUsageCode out, which ReadXml would then reject.
                    switch (usageCode) {
                        case 0:
                            this.Q(xml, "GlobalUsageCode", "Test", 1);
                            break;
                        case 1:
                            this.Q(xml, "GlobalUsageCode", "Production", 1);
                            break;
                    }
                    this.j(xml, "VersionIdentifier", versionIdentifier, 1);
                }
            }
            c(xml, "Preamble", 0);
            result = xml.a();
            return result;
        }
        /// <summary>
        /// Reads the same paths GenerateXml writes for the current layout. For layout 0 the usage
        /// text is turned back into a code, so "Test" maps to 0 and "Production" to 1.
        /// </summary>
        protected internal override void ReadXml() {
            ByteBuffer2 usage;
            bool check = (M() != 1);
            if (!check) {
                w(standardName, "/Preamble/standardName/GlobalAdministeringAuthorityCode", true);
                w(versionIdentifier, "/Preamble/standardVersion/VersionIdentifier", true);
            }
            else {
                check = (M() != 0);
                if (!check) {
                    w(versionIdentifier, "/Preamble/VersionIdentifier", true);
                    w(dateTimeStamp, "/Preamble/DateTimeStamp", true);
                    w(standardName, "/Preamble/GlobalAdministeringAuthorityCode", true);
                    usage = new ByteBuffer2();
                    w(usage, "/Preamble/GlobalUsageCode", true);
                    // The usage text is read into a fresh buffer and compared through H with
                    // "test" and then "production". Anything else throws 3008 and leaves usageCode
                    // unchanged.
                    check = (!usage.H("test"));
                    if (!check) {
                        usageCode = 0;
                    }
                    else {
                        check = (!usage.H("production"));
                        if (!check) {
                            usageCode = 1;
                        }
                        else {
                            throw new PgpException(3008, "Unknown value for GlobalUsageCode.");
                        }
                    }
                }
            }
        }
        public bool GetValidateXml() {
            bool value = validateXml;
            return value;
        }
        public void SetValidateXml(bool value) {
            validateXml = value;
        }
        public void SetStandardName(string value) {
            N(standardName, value);
        }
        public void SetVersionIdentifier(string value) {
            N(versionIdentifier, value);
        }
        public void SetUsageCode(int value) {
            // Unlike the string setters, which store through N, this one writes the field directly
            // and also sets the inherited ivs flag.
            usageCode = value;
            ivs = true;
        }
        public void SetDateTimeStamp(string value) {
            N(dateTimeStamp, value);
        }
    }
    /// <summary>
    /// A name and value pair that is fixed once constructed; the parameterless constructor leaves
    /// both as empty strings.
    /// </summary>
    internal sealed class NameValueHeader : AuthenticationBase2 {
        private string name = "";
        private string value = "";
        public NameValueHeader() {
        }
        public NameValueHeader(string name, string value) {
            this.name = name;
            this.value = value;
        }
        public string GetName() {
            string result = name;
            return result;
        }
        public string GetValue() {
            string result = value;
            return result;
        }
    }
    /// <summary>
    /// Groups header values by name, ignoring case. Every name is lower-cased in the invariant
    /// culture before storage or lookup, and a null name fails at ToLower.
    /// </summary>
    internal sealed class HeaderCollection {
        private ObjectList names = new ObjectList();
        private System.Collections.Hashtable headers = new System.Collections.Hashtable();
        public HeaderCollection() {
        }
        /// <summary>
        /// Empties the table and passes 0 to the name list's w.
        /// </summary>
        public void ClearHeaders() {
            headers.Clear();
            names.w(0);
        }
        /// <summary>
        /// A repeated name adds to its existing value list, and only a new name is appended to the
        /// name list. For example, AddHeader("To","a") then AddHeader("TO","b") leave one name "to"
        /// with the values a and b.
        /// </summary>
        public void AddHeader(string name, string value) {
            name = name.ToLower(CultureInfo.InvariantCulture);
            ObjectList values = GetHeaderValues(name);
            bool exists = (values != null);
            if (!exists) {
                values = new ObjectList();
                headers[name] = values;
                names.Add(name);
            }
            values.Add(value);
        }
        /// <summary>
        /// Returns the internal name list itself, which keeps first-seen order.
        /// </summary>
        public ObjectList GetHeaderNames() {
            ObjectList result = names;
            return result;
        }
        /// <summary>
        /// Returns the live value list, or null for a name never added, because the Hashtable
        /// indexer yields null for a missing key.
        /// </summary>
        public ObjectList GetHeaderValues(string name) {
            name = name.ToLower(CultureInfo.InvariantCulture);
            ObjectList values = (ObjectList)(headers[name]);
            return values;
        }
        /// <summary>
        /// Writes one "name: value" line ending in CRLF for each stored value, using the
        /// lower-cased name. Names come in the order produced by SystemUtil.GetDictionaryEnumerator
        /// over the table, not in the order kept by the name list. The example above gives "to:
        /// a\r\nto: b\r\n".
        /// </summary>
        public override string ToString() {
            TextBuilder builder = new TextBuilder();
            System.Collections.IEnumerator keys = SystemUtil.GetDictionaryEnumerator(headers);
            while (keys.MoveNext()) {
                string name = (string)(keys.Current);
                ObjectList values = GetHeaderValues(name);
                for (int index = 0; index < values.Count; index++) {
                    builder.YIA((name + ": ") + ((string)(values[index])) + "\r\n");
                }
            }
            string result = builder.g();
            return result;
        }
    }
    /// <summary>
    /// A MIME part that carries attachment data. It also stores a file name parameter, a
    /// disposition text and an optional output directory that ResolveFilePath uses.
    /// </summary>
    internal sealed class MimeAttachment : Handler {
        private string fileNameParam = "";
        private string contentDisposition = "";
        private string outputDirectory = "";
        public MimeAttachment(bool flag, MimeMessage owner) : base(flag, owner) {
        }
        /// <summary>
        /// Passes ArrayDefaults.U as the data and empty strings for the name, disposition, file
        /// name and location.
        /// </summary>
        public MimeAttachment() : this(ArrayDefaults.U, "", "", "", "") {
        }
        public MimeAttachment(byte[] data, string name, string disposition, string fileName, string location) {
            SetData(data);
            SetContentName(name);
            SetLocation(location);
            SetFileNameParam(fileName);
            SetContentDisposition(disposition);
            // P(2) and Q("attachment") run after the other setters, and the content name is
            // applied once more after them.
            P(2);
            Q("attachment");
            SetContentName(name);
        }
        public void SetData(byte[] data) {
            Nu(data);
        }
        public void SetFileNameParam(string value) {
            fileNameParam = value;
        }
        public string GetFileName() {
            string value = fileNameParam;
            return value;
        }
        /// <summary>
        /// Stores the name through the base implementation and also passes it to Vt.
        /// </summary>
        public override void SetContentName(string value) {
            base.SetContentName(value);
            Vt(value);
        }
        /// <summary>
        /// Calls the base ResolveFilePath directly, so the output-directory rewrite in this class's
        /// override does not run here.
        /// </summary>
        public string GetLocation() {
            string value = base.ResolveFilePath();
            return value;
        }
        /// <summary>
        /// When base.M is false, gqq is filled from Q() if it is empty. With an output directory
        /// set, gqq is then rebuilt as Path.Combine of that directory and FilePath(gqq).y(). For
        /// example, a directory "C:\\out" and a y() value "a.txt" give "C:\\out\\a.txt", which
        /// passes through GK before the base method resolves the path.
        /// </summary>
        public override string ResolveFilePath() {
            string fileName;
            FilePath source, target;
            string result;
            bool check = base.M;
            if (!check) {
                fileName = Q();
                check = (gqq.Length != 0);
                if (!check) {
                    gqq = fileName;
                }
                check = (outputDirectory.Length <= 0);
                if (!check) {
                    source = new FilePath(fileName);
                    target = new FilePath(System.IO.Path.Combine(outputDirectory, (new FilePath(gqq).y())));
                    // The result of this comparison is not used, and gqq is replaced whatever it
                    // returns.
                    SystemUtil.IsSamePath(source, target);
                    gqq = target.GK();
                }
            }
            result = base.ResolveFilePath();
            return result;
        }
        public void SetContentDisposition(string value) {
            contentDisposition = value;
        }
        public string GetContentDisposition() {
            string value = contentDisposition;
            return value;
        }
        public void SetLocation(string value) {
            E(value);
        }
        public string GetPayloadName() {
            string value = y();
            return value;
        }
        public void SetOutputDirectory(string value) {
            outputDirectory = value;
        }
    }
    /// <summary>
    /// Holds the preamble, manifest, service header, certificate signer and two MIME messages, and
    /// most setters pass values straight to one or two of them. Several setter and getter names do
    /// not match the service-header fields they touch, so the method bodies are the guide to which
    /// field is read or written.
    /// </summary>
    internal sealed class RnifPgpSettings : TimedConfigurableBase {
        private PreambleDocument preamble = null;
        private ManifestSettings manifest = null;
        private ServiceHeaderMessage serviceHeader = null;
        private CertificateSigner signer = null;
        private MimeMessage message = null;
        private SignedMimePart payload = null;
        private SignedMimePart replyPayload = null;
        /// <summary>
        /// GetEncryptedData returns this array or, if it is null, ConfigurableBase.EmptyBytes, so
        /// callers never get null.
        /// </summary>
        private byte[] encryptedData = ConfigurableBase.EmptyBytes;
        /// <summary>
        /// SetEncryptionType accepts only 0 to 2, and ResetState2 sets it to 0.
        /// </summary>
        private int encryptionType = 2;
        private string senderText = "";
        private string outputFolder = "";
        private string statusText = "";
        private bool isBusy = false;
        /// <summary>
        /// Read and written only through the "PrependMessageWithCRLF" config entry in ApplyConfig.
        /// </summary>
        private bool prependCrlf = false;
        /// <summary>
        /// ValidateRnifVersion accepts only 0 and 1, and GetEncryptedBytes and GetSignatureText
        /// branch on this value.
        /// </summary>
        private int rnifVersion = 1;
        private byte[] encryptedBytes = ConfigurableBase.EmptyBytes;
        private bool isInline = true;
        private bool useSecondarySigner = false;
        private bool isPending = false;
        private string lastError = "";
        /// <summary>
        /// The signer is created with hZ(true) and hv("sha-256"), and both MIME messages get
        /// SetUseMasterThread(true). ResetState2 then runs, and any exception from it is ignored so
        /// construction always completes.
        /// </summary>
        public RnifPgpSettings(object config) : base(config) {
            serviceHeader = new ServiceHeaderMessage(config);
            manifest = new ManifestSettings(config);
            preamble = new PreambleDocument(config);
            signer = new CertificateSigner(null, config);
            signer.hZ(true);
            signer.hv("sha-256");
            message = new MimeMessage(null, config);
            message.SetUseMasterThread(true);
            payload = new SignedMimePart(config);
            payload.SetUseMasterThread(true);
            try {
                ResetState2();
            }
            catch (Exception) {
            }
        }
        public ObjectList UpdateDeadline() {
            ObjectList result = serviceHeader.GetAttachments();
            return result;
        }
        public bool GetSynchronizeEvents() {
            bool result = isBusy;
            return result;
        }
        public void SetIsBusy(bool value) {
            isBusy = value;
        }
        public bool GetUiCulture() {
            bool result = preamble.GetValidateXml();
            return result;
        }
        /// <summary>
        /// One flag turns validation on or off across the preamble, the service header declaration
        /// and the manifest together.
        /// </summary>
        public void SetValidateAll(bool value) {
            preamble.SetValidateXml(value);
            serviceHeader.SetIncludeDeclaration(value);
            manifest.R(value);
        }
        /// <summary>
        /// Checks the range before returning, so an out-of-range version throws 3004 here and in
        /// the two byte and text getters that call this method.
        /// </summary>
        private int GetRnifVersion() {
            ValidateRnifVersion();
            int result = rnifVersion;
            return result;
        }
        public bool GetUseSecondarySigner() {
            bool result = useSecondarySigner;
            return result;
        }
        public void SetUseSecondarySigner(bool value) {
            useSecondarySigner = value;
        }
        public bool GetIsPending() {
            bool result = isPending;
            return result;
        }
        public void SetIsPending(bool value) {
            isPending = value;
        }
        public string IsWindowsPlatform() {
            string result = signer.tx();
            return result;
        }
        public bool GetConfig() {
            bool result = signer.tO();
            return result;
        }
        public void SetSignerEnabled(bool value) {
            signer.hE(value);
        }
        public byte[] GetEncryptedData() {
            byte[] result = encryptedData != null ? encryptedData : ConfigurableBase.EmptyBytes;
            return result;
        }
        public string GetSenderName() {
            string result = serviceHeader.GetToPartnerClassification();
            return result;
        }
        public string GetReceiverName() {
            string result = serviceHeader.GetTransactionCode();
            return result;
        }
        public string GetSenderId() {
            string result = serviceHeader.GetTransactionInstanceId();
            return result;
        }
        public string ThrowPendingErrors() {
            string result = serviceHeader.GetAcknowledgeAcceptanceTime();
            return result;
        }
        public string GetCharsetMode() {
            string result = serviceHeader.GetAcknowledgeReceiptTime();
            return result;
        }
        public string GetSyncRoot() {
            string result = serviceHeader.GetPerformTime();
            return result;
        }
        public string GetContentTypeName() {
            string result = serviceHeader.GetFromPartnerClassification();
            return result;
        }
        public string GetContentDescription() {
            string result = serviceHeader.GetProcessCode();
            return result;
        }
        public void MeasureLength(string value) {
            senderText = value;
        }
        public void SetEncryptionType(int value) {
            // -1 or 3, for example, throws 3004 and leaves the previous type unchanged.
            bool valid = (value >= 0 && value < 3);
            if (!valid) {
                throw new PgpException(3004, "Invalid encryption type value.");
            }
            else {
                encryptionType = value;
            }
        }
        public void LoadSigner(string value) {
            signer.Z(value);
        }
        public void SetCertificates(Certificate certificate) {
            // Clears the signer's certificate list and then adds at most one certificate, so
            // passing null leaves the list empty.
            signer.tQ().Clear();
            bool check = (certificate == null);
            if (!check) {
                signer.tQ().Add(certificate);
            }
        }
        public void SetSigningCertificate(Certificate certificate) {
            // Null passes the check and is handed to the signer. A non-null certificate for which
            // KO() returns false is rejected with 10223.
            bool check = (certificate == null || certificate.KO());
            if (!check) {
                throw new PgpException(10223, "Certificate must have a private key.");
            }
            else {
                signer.b(certificate);
            }
        }
        public void SetEncryptionCertificate(Certificate certificate) {
            signer.s(certificate);
        }
        public void SetCharset(string value) {
            signer.hv(value);
        }
        public void SetSenderCertificateName(string value) {
            // The name reaches the preamble only when StringUtil.qR returns false for it.
            bool check = StringUtil.qR(value);
            if (!check) {
                preamble.c(value, true);
            }
        }
        public void SetPreambleName(string value) {
            preamble.SetStandardName(value);
        }
        public void SetPreambleVersion(string value) {
            preamble.SetVersionIdentifier(value);
        }
        public void SetManifestName(string value) {
            bool check = StringUtil.qR(value);
            if (!check) {
                manifest.c(value, true);
            }
        }
        public byte[] GetEncryptedBytes() {
            byte[] result;
            // Version 0 returns the stored encryptedBytes field, and version 1 returns the bytes
            // of the MIME message.
            bool check = (GetRnifVersion() != 0);
            if (!check) {
                result = encryptedBytes;
            }
            else {
                result = message.GetMessageBytes();
            }
            return result;
        }
        public string GetSignatureText() {
            string result;
            // Only version 1 reads a value from the message; version 0 returns an empty string.
            bool check = (GetRnifVersion() != 1);
            if (!check) {
                result = message.GetPartCharset();
            }
            else {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// The same date text is written to both the manifest and the preamble.
        /// </summary>
        public void SetDateStamp(string value) {
            manifest.L(value);
            preamble.SetDateTimeStamp(value);
        }
        public void SetSenderIdentity(string value) {
            manifest.E(value);
            serviceHeader.SetToPartnerId(value);
        }
        public void SetReceiverIdentity(string value) {
            serviceHeader.SetToPartnerClassification(value);
        }
        public void SetSenderAddress(string value) {
            serviceHeader.SetTransactionCode(value);
        }
        public void SetSenderCode(string value) {
            serviceHeader.SetTransactionInstanceId(value);
        }
        public void SetManifestValue(string value) {
            manifest.s(value);
        }
        public void SetDocumentName(string value) {
            manifest.Q(value);
            serviceHeader.SetFromPartnerId(value);
        }
        public void SetReceiverCode(string value) {
            serviceHeader.SetFromPartnerClassification(value);
        }
        public void SetManifestItem(string value) {
            manifest.i(value);
        }
        public void SetContentTypeValue(string value) {
            manifest.g(value);
            serviceHeader.SetActionInstanceId(value);
        }
        public void SetManifestFlag(bool value) {
            manifest.M(value);
        }
        public void SetCertificateName(string value) {
            bool check = StringUtil.qR(value);
            if (!check) {
                serviceHeader.c(value, true);
            }
        }
        public void SetCertificateFlag(bool value) {
            serviceHeader.SetActionMode(value);
        }
        public void SetTransportName(string value) {
            serviceHeader.SetActionCode(value);
        }
        public void SetTransportCode(string value) {
            serviceHeader.SetActionMessageStandard(value);
        }
        public void SetTransportAddress(string value) {
            serviceHeader.SetActionVersion(value);
        }
        public void SetTransportId(string value) {
            serviceHeader.SetActivityIdentifier(value);
        }
        public void SetTransportFlag(bool value) {
            serviceHeader.SetSignalMode(value);
        }
        public void SetTransportValue(string value) {
            serviceHeader.SetSignalCode(value);
        }
        public void SetTransportDescription(string value) {
            serviceHeader.SetSignalVersion(value);
        }
        public void SetTransportType(string value) {
            serviceHeader.SetFromRoleCode(value);
        }
        public void SetTransportLabel(string value) {
            serviceHeader.SetFromServiceCode(value);
        }
        public void SetTransportEnabled(bool value) {
            serviceHeader.SetIsResponse(value);
        }
        public void SetPartnerName(string value) {
            serviceHeader.SetResponseActionCode(value);
        }
        public void SetPartnerId(string value) {
            serviceHeader.SetResponseMessageStandard(value);
        }
        public void SetPartnerAddress(string value) {
            serviceHeader.SetResponseVersion(value);
        }
        public void SetPartnerCode(string value) {
            serviceHeader.SetResponseInstanceId(value);
        }
        public void SetPartnerType(string value) {
            serviceHeader.SetToRoleCode(value);
        }
        public void SetPartnerValue(string value) {
            serviceHeader.SetToServiceCode(value);
        }
        /// <summary>
        /// One integer sets both the service header's usage mode and the preamble's usage code,
        /// where the preamble writes 0 as Test and 1 as Production.
        /// </summary>
        public void SetPartnerVersion(int value) {
            serviceHeader.SetUsageMode(value);
            preamble.SetUsageCode(value);
        }
        public void SetPartnerRole(string value) {
            serviceHeader.SetPayloadBindingId(value);
        }
        public void SetPartnerLabel(string value) {
            serviceHeader.SetPipCode(value);
        }
        public void SetPartnerNote(string value) {
            serviceHeader.SetPipInstanceId(value);
        }
        public void SetPartnerDetail(string value) {
            serviceHeader.SetPipVersion(value);
        }
        public void SetPartnerTag(string value) {
            serviceHeader.SetProcessCode(value);
        }
        public void SetPartnerFlag(bool value) {
            serviceHeader.SetKnownInitiatingPartner(value);
        }
        public void SetServiceName(string value) {
            serviceHeader.SetInitiatingPartnerId(value);
        }
        public void SetServiceId(string value) {
            serviceHeader.SetLocationId(value);
        }
        public void SetServiceCode(string value) {
            serviceHeader.SetLocatorCode(value);
        }
        public void SetServiceAddress(string value) {
            serviceHeader.SetAcknowledgeAcceptanceTime(value);
        }
        public void SetServiceType(string value) {
            serviceHeader.SetAcknowledgeReceiptTime(value);
        }
        public void SetServiceValue(string value) {
            serviceHeader.SetPerformTime(value);
        }
        public string GetServiceName() {
            string result = serviceHeader.GetMessageStandard();
            return result;
        }
        /// <summary>
        /// The text is written to both the manifest and the service header's message standard.
        /// </summary>
        public void SetServiceDescription(string value) {
            manifest.v(value);
            serviceHeader.SetMessageStandard(value);
        }
        public bool GetIsInline() {
            bool result = isInline;
            return result;
        }
        public void SetIsInline(bool value) {
            isInline = value;
        }
        public string GetLastError() {
            string result = lastError;
            return result;
        }
        private void ValidateRnifVersion() {
            bool valid = (rnifVersion >= 0 && rnifVersion < 2);
            if (!valid) {
                throw new PgpException(3004, "Invalid RNIF version value.");
            }
        }
        /// <summary>
        /// Handles only the "PrependMessageWithCRLF" key. A bare name returns the current flag as
        /// "True" or "False", while a name with a value stores it through GetBool and returns an
        /// empty string. Every other key goes to the base class.
        /// </summary>
        protected internal override string ApplyConfig(SettingEntry entry) {
            string result;
            bool check = !(entry.MatchesKey("PrependMessageWithCRLF"));
            if (!check) {
                check = !(entry.IsNameOnly());
                if (!check) {
                    result = "" + prependCrlf;
                }
                else {
                    prependCrlf = entry.GetBool();
                    result = "";
                }
            }
            else {
                result = base.ApplyConfig(entry);
            }
            return result;
        }
        public void SetOutputFolder(string value) {
            string folder = value ?? "";
            // A folder ending in "/" or "\\" is kept as given, and any other value gets a trailing
            // backslash. For example, "C:\\out" becomes "C:\\out\\", "out/" is unchanged, and null
            // becomes "\\".
            bool check = !folder.EndsWith("/", StringComparison.Ordinal) && !folder.EndsWith("\\", StringComparison.Ordinal);
            if (!check) {
                outputFolder = value;
            }
            else {
                outputFolder = value + "\\";
            }
        }
        public string GetOutputFolder() {
            string result = outputFolder;
            return result;
        }
        /// <summary>
        /// Sets the encryption type to 0, then calls GetConfig on both MIME messages and c on the
        /// signer. It clears the signing, encryption and listed certificates, calls YfI on the
        /// three documents, empties the service header's attachments and clears lastError.
        /// SetSigningCertificate(null) passes the private-key check, so this sequence does not
        /// throw on that step.
        /// </summary>
        public void ResetState2() {
            SetEncryptionType(0);
            message.GetConfig();
            payload.GetConfig();
            signer.c();
            SetSigningCertificate(null);
            SetEncryptionCertificate(null);
            SetCertificates(null);
            preamble.YfI();
            manifest.YfI();
            serviceHeader.YfI();
            serviceHeader.GetAttachments().Clear();
            lastError = "";
        }
    }
    /// <summary>
    /// A MIME message whose CreateBoundaryPart override returns a MimeAttachment bound to this
    /// message, so any part created through that method is an attachment.
    /// </summary>
    internal sealed class SignedMimePart : MimeMessage {
        public SignedMimePart(object config) : base(null, config) {
        }
        protected internal override Handler CreateBoundaryPart() {
            Handler part = new MimeAttachment(false, this);
            return part;
        }
    }
}
