/*
 * Builds S/MIME message output by stacking stream wrappers around an input stream, with the
 * wrapping order set by the options held in its fields. Callers set options through the setters,
 * then call Build, which wraps the input in a ContentStream and then adds optional compression,
 * signing, a second compression position, encryption, base64 encoding and tracing layers. After
 * each layer is added, mimeHeaders is rewritten to describe that outermost layer, and callers read
 * it through GetMimeHeaders. The content field is created by Build and later read by GetOutput and
 * SetStreamHeaders, so those two depend on Build having run. TracingStream passes reads through
 * unchanged and copies each chunk it reads to the logger under a stage suffix.
 */
using System ;
namespace Compression
{
    /// <summary>
    /// Holds the signing, encryption and compression settings for one message and assembles the
    /// layered output stream from them; it derives from ChannelLifecycle, and its constructor hands
    /// the owner object to that base.
    /// </summary>
    internal sealed class SmimeMessageBuilder : ChannelLifecycle
    {
        /// <summary>
        /// The defaults below are the same ones Reset restores, apart from encodeTransferContent,
        /// contentTypeOid, signerIdentifier, signingDepth, encryptionDepth and signatureMode, which
        /// Reset leaves as they are.
        /// </summary>
        private bool contentNormalization = false;
        private bool compress = false;
        /// <summary>
        /// True selects the multipart/signed branch in Build. It is set by SetSignEncapsulated, so
        /// that setter's argument maps directly to this flag.
        /// </summary>
        private bool detachedSignature = true;
        private bool encrypt = false;
        private bool useOaepPadding = false;
        private bool signIncludeCertificates = true;
        private bool signIncludeAttributes = true;
        private bool signIncludeSigningTime = false;
        private bool sign = false;
        /// <summary>
        /// Chooses where compression is placed in Build: true compresses the content before
        /// signing, and false compresses after signing when compression is requested.
        /// </summary>
        private bool compressionAllowed = false;
        private bool useSigningCertChain = true;
        /// <summary>
        /// When true, Build inspects the input headers and adds a base64 or quoted-printable
        /// encoder in front of the content.
        /// </summary>
        private bool encodeTransferContent = false;
        private string hashAlgorithm = "sha256";
        private string passphrase = "";
        private string keyLabel = "";
        private string contentTypeOid = "1.2.840.113549.1.7.1";
        private string signerIdentifier = "";
        private bool allowExtendedHeaders = false;
        private string mimeHeaders = "";
        private string encryptionAlgorithm = "";
        private int keySize = 0;
        private string digestAlgorithm = "";
        /// <summary>
        /// Recipient list passed with its count to the encryption stream. Reset replaces it with a
        /// new collection instead of clearing it, so a collection handed in through SetRecipients
        /// is not emptied by Reset.
        /// </summary>
        private HeaderCollection recipients = new HeaderCollection();
        /// <summary>
        /// Signer list shared by reference with the signing streams. Reset clears it in place, so
        /// this same collection object is kept for the life of the builder.
        /// </summary>
        private HeaderCollection signers = new HeaderCollection();
        private int signingDepth = 0;
        private int encryptionDepth = 0;
        /// <summary>
        /// Only its zero or non-zero state is used: Build passes signatureMode != 0 to the detached
        /// signature stream.
        /// </summary>
        private int signatureMode = 0;
        /// <summary>
        /// Null until Build runs, and null again after Reset. It holds the innermost ContentStream,
        /// or the one wrapping compressed data when compression comes before signing.
        /// </summary>
        private ContentStream content = null;
        private ILogProvider logger = null;
        internal SmimeMessageBuilder(object owner) : base(owner)
        {
        }
        /// <summary>
        /// Restores the listed options to their defaults and drops the content and logger, so
        /// GetOutput returns null until Build runs again.
        /// </summary>
        public void Reset()
        {
            this.contentNormalization = false;
            this.compress = false;
            this.detachedSignature = true;
            this.encrypt = false;
            this.useOaepPadding = false;
            this.signIncludeCertificates = true;
            this.signIncludeAttributes = true;
            this.signIncludeSigningTime = false;
            this.sign = false;
            this.compressionAllowed = false;
            this.useSigningCertChain = true;
            this.hashAlgorithm = "sha256";
            this.passphrase = "";
            this.keyLabel = "";
            this.allowExtendedHeaders = false;
            this.mimeHeaders = "";
            this.encryptionAlgorithm = "";
            this.keySize = 0;
            this.digestAlgorithm = "";
            this.recipients = new HeaderCollection();
            this.signers.Clear();
            this.content = null;
            this.logger = null;
        }
        /// <summary>
        /// Returns null when Build has not run since construction or the last Reset; otherwise
        /// returns the result of content.w().
        /// </summary>
        public byte[] GetOutput()
        {
            bool x = this.content == null;
            byte[] result;
            if (x)
            {
                result = null;
            }
            else
            {
                result = this.content.w();
            }
            return result;
        }
        public HeaderCollection GetRecipients()
        {
            HeaderCollection result = this.recipients;
            return result;
        }
        public void SetRecipients(HeaderCollection value)
        {
            this.recipients = value;
        }
        /// <summary>
        /// Reads only the first entry of the signer list and returns null when the list is empty.
        /// </summary>
        public Certificate GetSigner()
        {
            bool x = this.signers.Count <= 0;
            Certificate result;
            if (x)
            {
                result = null;
            }
            else
            {
                result = (Certificate)this.signers[0];
            }
            return result;
        }
        /// <summary>
        /// A null certificate is ignored. Otherwise the list is padded with null entries until it
        /// holds at least two, then the certificate is passed to u with position 1. For example, an
        /// empty list gets two nulls added before that call.
        /// </summary>
        public void SetSigner(Certificate value)
        {
            bool x = value != null;
            if (x)
            {
                while (this.signers.Count < 2)
                {
                    this.signers.Add(null);
                }
                this.signers.u(value, 1);
            }
        }
        /// <summary>
        /// A null certificate is ignored. Into an empty list the certificate is added directly;
        /// otherwise it is passed to u with position 0.
        /// </summary>
        public void AddSigner(Certificate value)
        {
            bool x = value != null;
            if (x)
            {
                x = (this.signers.Count == 0);
                if (x)
                {
                    this.signers.Add(value);
                }
                else
                {
                    this.signers.u(value, 0);
                }
            }
        }
        public void SetSigningDepth(int value)
        {
            this.signingDepth = value;
        }
        public void SetEncryptionDepth(int value)
        {
            this.encryptionDepth = value;
        }
        /// <summary>
        /// Takes the name from AlgorithmNames2.l. The name is returned unchanged when the first
        /// ArrayUtilities check succeeds, or when neither "AES" nor "RC2" passes the second check.
        /// Otherwise "CBC" and keySize are appended, so a passing "AES" with keySize 256 yields
        /// "AESCBC256".
        /// </summary>
        public string BuildCipherName()
        {
            string text = AlgorithmNames2.l(this.encryptionAlgorithm);
            bool flag = ArrayUtilities.iV(text) || (!ArrayUtilities.VQ(text, "AES") && !ArrayUtilities.VQ(text, "RC2"));
            string result;
            if (flag)
            {
                result = text;
            }
            else
            {
                result = text + "CBC" + this.keySize;
            }
            return result;
        }
        /// <summary>
        /// Derives keySize from the algorithm text and then stores the normalized algorithm. A null
        /// value throws at ToUpper.
        /// </summary>
        public void SetEncryptionAlgorithm(string value)
        {
            // Upper-casing with the invariant culture makes the comparisons below
            // case-insensitive, so "aesgcm256" is matched as "AESGCM256" and gets keySize 256.
            value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            this.encryptionAlgorithm = ArrayUtilities.w(value);
            // Each branch accepts either a name with its size or the dotted identifier paired with
            // it. A value that reaches these comparisons as "AESCBC192" sets keySize to 192.
            bool flag = this.encryptionAlgorithm.Equals("RC2CBC40");
            if (flag)
            {
                this.keySize = 40;
            }
            else
            {
                flag = this.encryptionAlgorithm.Equals("RC2CBC64");
                if (flag)
                {
                    this.keySize = 64;
                }
                else
                {
                    flag = (this.encryptionAlgorithm.Equals("RC2CBC128") || this.encryptionAlgorithm.Equals("1.2.840.113549.3.2"));
                    if (flag)
                    {
                        this.keySize = 128;
                    }
                    else
                    {
                        flag = (this.encryptionAlgorithm.Equals("AESCBC128") || this.encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2"));
                        if (flag)
                        {
                            this.keySize = 128;
                        }
                        else
                        {
                            flag = (this.encryptionAlgorithm.Equals("AESCBC192") || this.encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.22"));
                            if (flag)
                            {
                                this.keySize = 192;
                            }
                            else
                            {
                                flag = (this.encryptionAlgorithm.Equals("AESCBC256") || this.encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42"));
                                if (flag)
                                {
                                    this.keySize = 256;
                                }
                                else
                                {
                                    flag = (this.encryptionAlgorithm.Equals("AESGCM") || this.encryptionAlgorithm.Equals("AESGCM128") || this.encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.6"));
                                    if (flag)
                                    {
                                        this.keySize = 128;
                                    }
                                    else
                                    {
                                        flag = (this.encryptionAlgorithm.Equals("AESGCM192") || this.encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.26"));
                                        if (flag)
                                        {
                                            this.keySize = 192;
                                        }
                                        else
                                        {
                                            flag = (this.encryptionAlgorithm.Equals("AESGCM256") || this.encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.46"));
                                            if (flag)
                                            {
                                                this.keySize = 256;
                                            }
                                            else
                                            {
                                                // Any text not listed above leaves keySize at 0,
                                                // which the check after storing may still raise to
                                                // 128.
                                                this.keySize = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The stored value is the AlgorithmNames2.w form of the text, and later comparisons in
            // Build use this stored form.
            this.encryptionAlgorithm = AlgorithmNames2.w(this.encryptionAlgorithm);
            // When the stored form is one of these two identifiers and no size was matched
            // earlier, 128 is used. For example, a name that matched none of the branches but is
            // stored as one of these identifiers ends with keySize 128.
            flag = ((this.encryptionAlgorithm.Equals("1.2.840.113549.3.2") || this.encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) && this.keySize == 0);
            if (flag)
            {
                this.keySize = 128;
            }
        }
        public bool GetUseOaepPadding()
        {
            bool result = this.useOaepPadding;
            return result;
        }
        public void SetUseOaepPadding(bool value)
        {
            this.useOaepPadding = value;
        }
        public void SetEncodeTransferContent(bool value)
        {
            this.encodeTransferContent = value;
        }
        public void SetHashAlgorithm(string value)
        {
            this.hashAlgorithm = value;
        }
        public void SetPassphrase(string value)
        {
            this.passphrase = value;
        }
        public void SetKeyLabel(string value)
        {
            this.keyLabel = value;
        }
        public void SetContentNormalization(bool value)
        {
            this.contentNormalization = value;
        }
        /// <summary>
        /// The value is written straight into detachedSignature, so passing true selects the
        /// multipart/signed output in Build.
        /// </summary>
        public void SetSignEncapsulated(bool value)
        {
            this.detachedSignature = value;
        }
        public void SetSignIncludeCertificates(bool value)
        {
            this.signIncludeCertificates = value;
        }
        public void SetSignIncludeAttributes(bool value)
        {
            this.signIncludeAttributes = value;
        }
        public void SetSignIncludeSigningTime(bool value)
        {
            this.signIncludeSigningTime = value;
        }
        public void SetDigestAlgorithm(string value)
        {
            this.digestAlgorithm = value;
        }
        /// <summary>
        /// Forwards the four strings to the current content stream. Because content is only set by
        /// Build, this must be called after Build.
        /// </summary>
        public void SetStreamHeaders(string first, string second, string third, string fourth)
        {
            this.content.l(first, second, third, fourth);
        }
        /// <summary>
        /// Returns the headers describing the outermost layer produced by the last Build call. The
        /// value is empty when no compression, signing or encryption layer was added.
        /// </summary>
        public string GetMimeHeaders()
        {
            string result = this.mimeHeaders;
            return result;
        }
        public bool IsCompressionAllowed()
        {
            bool result = this.compressionAllowed;
            return result;
        }
        public void SetCompressionAllowed(bool value)
        {
            this.compressionAllowed = value;
        }
        public void SetLogger(ILogProvider value)
        {
            this.logger = value;
        }
        /// <summary>
        /// Both a logger and a true result from its qIx check are needed. Build uses this to decide
        /// whether to insert TracingStream layers.
        /// </summary>
        public bool IsLoggingEnabled()
        {
            bool result = this.logger != null && this.logger.qIx();
            return result;
        }
        public bool GetUseSigningCertChain()
        {
            bool result = this.useSigningCertChain;
            return result;
        }
        public void SetUseSigningCertChain(bool value)
        {
            this.useSigningCertChain = value;
        }
        public void SetAllowExtendedHeaders(bool value)
        {
            this.allowExtendedHeaders = value;
        }
        public bool GetAllowExtendedHeaders()
        {
            bool result = this.allowExtendedHeaders;
            return result;
        }
        public void SetSignerIdentifier(string value)
        {
            this.signerIdentifier = value;
        }
        /// <summary>
        /// Builds the layers innermost first: content, then compression when compressionAllowed,
        /// then signing, then compression when not compressionAllowed, then encryption. Each stage
        /// wraps the previous stream and replaces mimeHeaders. The stream that is returned is the
        /// outermost layer, and reading it drives every layer inside it.
        /// </summary>
        public ByteStream Build(ByteStream input, bool encrypt, bool compress, bool sign, string headers, bool base64Encode, int hashAlgorithmId)
        {
            // The input headers are logged at level 2 only when they are non-empty.
            bool flag = !ArrayUtilities.iV(headers);
            if (flag)
            {
                Log(this.logger, 2, "Input headers: " + headers);
            }
            bool useBase64 = base64Encode;
            this.encrypt = encrypt;
            this.compress = compress;
            this.sign = sign;
            // A hash id of 0 while signing means "use digestAlgorithm". Because that field
            // defaults to an empty string, signing with id 0 and no SetDigestAlgorithm call throws
            // from GetHashAlgorithmId.
            flag = (sign && hashAlgorithmId == 0);
            if (flag)
            {
                hashAlgorithmId = GetHashAlgorithmId(this.digestAlgorithm);
            }
            // The tracing layer sits directly on the raw input, so it records the bytes before any
            // transfer encoding is applied.
            flag = this.IsLoggingEnabled();
            if (flag)
            {
                input = new TracingStream(input, this.logger, ".input", headers);
            }
            // Only the text of the headers is inspected, lower-cased. A header containing
            // "content-transfer-encoding: base64" selects base64, one containing quoted-printable
            // selects that encoder, and any other encoding leaves the input unencoded.
            flag = this.encodeTransferContent;
            if (flag)
            {
                flag = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64");
                if (flag)
                {
                    input = new Base64EncodingStream(input);
                }
                else
                {
                    flag = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable");
                    if (flag)
                    {
                        input = new QuotedPrintableEncoder(input);
                    }
                }
            }
            // content is created here, after the optional encoders, so the ContentStream reads
            // already-encoded bytes.
            this.content = new ContentStream(input, headers, hashAlgorithmId);
            ByteStream stream = this.content;
            // mimeHeaders is cleared first so that a plain build with no compression, signing or
            // encryption reports no headers.
            this.mimeHeaders = "";
            // Compression placed before signing. It is handed the empty mimeHeaders, because no
            // layer has produced headers yet.
            flag = (compress && this.compressionAllowed);
            if (flag)
            {
                Log(this.logger, 2, "Compression enabled");
                Log(this.logger, 1, "Beginning compression");
                stream = new CompressingStream(stream, this.mimeHeaders, this.logger);
                // Base64 is applied here only when no signing or encryption layer will wrap this
                // output. With base64Encode true and sign true, the compressed data stays binary
                // and the Content-Transfer-Encoding header says binary.
                useBase64 = (base64Encode && !sign && !encrypt);
                this.mimeHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                this.mimeHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                this.mimeHeaders = this.mimeHeaders + "Content-Transfer-Encoding: " + (useBase64 ? "base64" : "binary") + "\r\n\r\n";
                flag = useBase64;
                if (flag)
                {
                    stream = new Base64EncodingStream(stream);
                }
                flag = this.IsLoggingEnabled();
                if (flag)
                {
                    stream = new TracingStream(stream, this.logger, ".compress", this.mimeHeaders);
                }
                // content is replaced so that the signing stage, and GetOutput, see the compressed
                // stream instead of the raw content.
                this.content = new ContentStream(stream, this.mimeHeaders, hashAlgorithmId);
            }
            flag = sign;
            if (flag)
            {
                // micalg text is taken from the hash id; an id without a mapping gives an empty
                // string.
                string micAlgorithm = GetMicAlgorithmName(hashAlgorithmId);
                // Base64 applies to the signature layer only when nothing wraps it afterwards: no
                // encryption, and no compression placed after signing. For example, compress true
                // with compressionAllowed false forces binary here.
                useBase64 = (base64Encode && !encrypt && (!compress || this.compressionAllowed));
                Log(this.logger, 1, "Beginning signing");
                // The multipart/signed header needs the boundary, so it is generated before the
                // stream and header are built.
                flag = this.detachedSignature;
                if (flag)
                {
                    Log(this.logger, 2, "Signature detached");
                    string boundary = this.GenerateBoundary();
                    Log(this.logger, 2, "Generated boundary: " + boundary);
                    // The content type identifier, signature mode and signer identifier are
                    // applied to the new stream right after it is constructed.
                    stream = new DetachedSignatureStream(this.content, boundary, this.contentNormalization, this.signIncludeCertificates, this.signIncludeAttributes, this.signIncludeSigningTime, hashAlgorithmId, this.signers, this.useSigningCertChain, this.allowExtendedHeaders, this.signingDepth);
                    ((DetachedSignatureStream)stream).o(this.contentTypeOid);
                    ((DetachedSignatureStream)stream).j(this.signatureMode != 0);
                    ((DetachedSignatureStream)stream).s(this.signerIdentifier);
                    this.mimeHeaders = "MIME-Version: 1.0\r\n";
                    this.mimeHeaders = this.mimeHeaders + "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + micAlgorithm + "; boundary=\"" + boundary + "\"\r\n\r\n";
                }
                else
                {
                    Log(this.logger, 2, "Signature non-detached");
                    // Encapsulated signing wraps the content in a single application/pkcs7-mime
                    // part named smime.p7m.
                    stream = new CmsSigningStream(this.content, this.signIncludeCertificates, this.signIncludeAttributes, this.signIncludeSigningTime, hashAlgorithmId, this.signers, this.useSigningCertChain, this.allowExtendedHeaders, this.signingDepth, this.contentTypeOid, this.logger);
                    this.mimeHeaders = "Mime-Version: 1.0\r\n";
                    this.mimeHeaders += "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
                    // The transfer-encoding header and the base64 wrapper both depend on the same
                    // useBase64 value, so the header always matches the bytes.
                    flag = useBase64;
                    if (flag)
                    {
                        this.mimeHeaders += "Content-Transfer-Encoding: base64\r\n";
                    }
                    this.mimeHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                    flag = useBase64;
                    if (flag)
                    {
                        stream = new Base64EncodingStream(stream);
                    }
                }
                flag = this.IsLoggingEnabled();
                if (flag)
                {
                    stream = new TracingStream(stream, this.logger, ".sign", this.mimeHeaders);
                }
            }
            // Compression placed after signing. It receives the signing headers currently in
            // mimeHeaders, and base64 is used unless encryption follows.
            flag = (compress && !this.compressionAllowed);
            if (flag)
            {
                Log(this.logger, 2, "Compression enabled");
                Log(this.logger, 1, "Beginning compression");
                stream = new CompressingStream(stream, this.mimeHeaders, this.logger);
                useBase64 = (base64Encode && !encrypt);
                this.mimeHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                this.mimeHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                this.mimeHeaders = this.mimeHeaders + "Content-Transfer-Encoding: " + (useBase64 ? "base64" : "binary") + "\r\n\r\n";
                flag = useBase64;
                if (flag)
                {
                    stream = new Base64EncodingStream(stream);
                }
                flag = this.IsLoggingEnabled();
                if (flag)
                {
                    stream = new TracingStream(stream, this.logger, ".compress", this.mimeHeaders);
                }
            }
            // Encryption always wraps whatever layer came last and receives that layer's headers
            // together with the recipients and the algorithm settings stored earlier.
            flag = encrypt;
            if (flag)
            {
                Log(this.logger, 1, "Beginning encryption");
                stream = new EnvelopedDataStream(stream, this.mimeHeaders, this.recipients, this.recipients.Count, this.encryptionAlgorithm, this.keySize, this.useOaepPadding, this.hashAlgorithm, this.passphrase, this.keyLabel, this.encryptionDepth, this.logger);
                this.mimeHeaders = "Mime-Version: 1.0\r\n";
                this.mimeHeaders += "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
                // Here base64 follows base64Encode directly because encryption is always the
                // outermost layer.
                flag = base64Encode;
                if (flag)
                {
                    this.mimeHeaders += "Content-Transfer-Encoding: base64\r\n";
                }
                this.mimeHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                // These three identifiers are the ones SetEncryptionAlgorithm pairs with the
                // AESGCM names. For them, the smime-type is rewritten to authEnveloped-data after
                // the header is built.
                flag = (this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.46");
                if (flag)
                {
                    this.mimeHeaders = this.mimeHeaders.Replace("smime-type=enveloped-data", "smime-type=authEnveloped-data");
                }
                flag = base64Encode;
                if (flag)
                {
                    stream = new Base64EncodingStream(stream);
                }
                flag = this.IsLoggingEnabled();
                if (flag)
                {
                    stream = new TracingStream(stream, this.logger, ".encrypt", this.mimeHeaders);
                }
            }
            // The result may be the ContentStream itself when no option is enabled, possibly under
            // a tracing layer added only on the input.
            return stream;
        }
        /// <summary>
        /// Maps a digest name or dotted identifier to the numeric id used by the signing streams:
        /// sha1=1, md5=2, sha-224=3, sha-256=4, sha-384=5, sha-512=6. Name matching ignores case,
        /// and identifiers must match exactly.
        /// </summary>
        private static int GetHashAlgorithmId(string name)
        {
            int num = 0;
            // SHA-1 is the only algorithm accepted without a hyphen. "SHA-256" lower-cases to
            // "sha-256" and gives 4, but "sha256" matches nothing and throws.
            bool flag = name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1") || name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1") || name.Equals("1.3.14.3.2.26");
            int result;
            if (flag)
            {
                num = 1;
            }
            else
            {
                flag = (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5") || name.Equals("1.2.840.113549.2.5"));
                if (flag)
                {
                    num = 2;
                }
                else
                {
                    flag = (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256") || name.Equals("2.16.840.1.101.3.4.2.1"));
                    if (flag)
                    {
                        num = 4;
                    }
                    else
                    {
                        flag = (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384") || name.Equals("2.16.840.1.101.3.4.2.2"));
                        if (flag)
                        {
                            num = 5;
                        }
                        else
                        {
                            flag = (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512") || name.Equals("2.16.840.1.101.3.4.2.3"));
                            if (flag)
                            {
                                num = 6;
                            }
                            else
                            {
                                flag = (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224") || name.Equals("2.16.840.1.101.3.4.2.4"));
                                if (flag)
                                {
                                    num = 3;
                                }
                                else
                                {
                                    // An empty or unknown name, including the empty
                                    // digestAlgorithm default, ends here with error code 10194.
                                    throw new PgpException(10194, "Unrecognized hash algorithm.");
                                }
                            }
                        }
                    }
                }
            }
            result = num;
            return result;
        }
        /// <summary>
        /// Reverse of GetHashAlgorithmId, giving the micalg text for the multipart/signed header.
        /// For example, id 4 gives "sha-256".
        /// </summary>
        private static string GetMicAlgorithmName(int hashAlgorithmId)
        {
            string result = "";
            bool flag = hashAlgorithmId == 1;
            string name;
            if (flag)
            {
                name = "sha1";
            }
            else
            {
                flag = (hashAlgorithmId == 2);
                if (flag)
                {
                    name = "md5";
                }
                else
                {
                    flag = (hashAlgorithmId == 4);
                    if (flag)
                    {
                        name = "sha-256";
                    }
                    else
                    {
                        flag = (hashAlgorithmId == 5);
                        if (flag)
                        {
                            name = "sha-384";
                        }
                        else
                        {
                            flag = (hashAlgorithmId == 6);
                            if (flag)
                            {
                                name = "sha-512";
                            }
                            else
                            {
                                flag = (hashAlgorithmId == 3);
                                if (flag)
                                {
                                    name = "sha-224";
                                }
                                else
                                {
                                    // Any id outside 1 to 6 yields the empty string held in
                                    // result.
                                    name = result;
                                }
                            }
                        }
                    }
                }
            }
            return name;
        }
        /// <summary>
        /// Creates the multipart boundary as "boundary" followed by the text form of a
        /// DataTransform result that is seeded with this instance's hash code.
        /// </summary>
        private string GenerateBoundary()
        {
            byte[] array = ArrayUtilities.Sw(base.GetHashCode());
            DataTransform transform = new DataTransform(null, new object());
            transform.T(array);
            // A PgpException from these two steps is swallowed, so a boundary is still produced
            // from whatever state the transform holds.
            try
            {
                transform.w(1);
                transform.De(2);
            }
            catch (PgpException)
            {
            }
            string result = "boundary" + ArrayUtilities.ip(transform.h());
            return result;
        }
        /// <summary>
        /// Writes a message only when the logger exists, reports enabled through qIx, and its qId
        /// level is at least the message level. With qId at 1, "Beginning signing" (level 1) is
        /// written but "Signature detached" (level 2) is not.
        /// </summary>
        private static void Log(ILogProvider logger, int level, string message)
        {
            bool flag = logger == null || logger.qId() < level || !logger.qIx();
            if (!flag)
            {
                logger.Up(level, message, "INFO");
            }
        }
    }
    /// <summary>
    /// Read-only pass-through stream that copies every chunk it returns to the logger under a fixed
    /// suffix, after first writing the layer's headers once.
    /// </summary>
    internal sealed class TracingStream : ByteStream
    {
        private string suffix = "";
        private ILogProvider logger = null;
        private ByteStream inner = null;
        /// <summary>
        /// The headers are written during construction, so they appear in the log before any body
        /// bytes that are read through this layer.
        /// </summary>
        public TracingStream(ByteStream inner, ILogProvider logger, string suffix, string headers)
        {
            this.inner = inner;
            this.logger = logger;
            bool flag = suffix == null;
            if (flag)
            {
                // A null suffix becomes an empty string so it is never passed to the logger as
                // null.
                suffix = "";
            }
            this.suffix = suffix;
            this.WriteHeaders(headers);
        }
        public override int Available()
        {
            int result = this.inner.Available();
            return result;
        }
        /// <summary>
        /// End of stream (-1) is returned without being traced. Any other value is masked to its
        /// low byte and traced as a one-byte chunk.
        /// </summary>
        public override int ReadByte()
        {
            int num = this.inner.ReadByte();
            bool flag = num != -1;
            int result;
            if (flag)
            {
                byte[] array = new byte[1];
                array[0] = (byte)(num & 255);
                this.WriteTrace(array, 0, 1);
            }
            result = num;
            return result;
        }
        /// <summary>
        /// count is replaced by the number of bytes actually read, so only bytes that were really
        /// delivered are traced. A zero or negative result is passed on without tracing.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            count = this.inner.Read(buffer, offset, count);
            bool flag = count > 0;
            if (flag)
            {
                this.WriteTrace(buffer, offset, count);
            }
            int result = count;
            return result;
        }
        public override void Flush()
        {
            this.inner.Flush();
        }
        /// <summary>
        /// Skips null or empty headers and pads the rest so they end in a blank line. "A: b\r\n"
        /// gains one "\r\n", and "A: b" gains "\r\n\r\n".
        /// </summary>
        private void WriteHeaders(string headers)
        {
            string text = headers;
            bool flag = this.logger != null && this.logger.qIx();
            if (flag)
            {
                flag = (text == null || text.Length == 0);
                if (!flag)
                {
                    flag = !text.EndsWith("\r\n\r\n", System.StringComparison.Ordinal);
                    if (flag)
                    {
                        flag = text.EndsWith("\r\n", System.StringComparison.Ordinal);
                        if (flag)
                        {
                            text += "\r\n";
                        }
                        else
                        {
                            text += "\r\n\r\n";
                        }
                    }
                    // The padded header text is converted to bytes and passed whole to the
                    // logger's IH call under this layer's suffix.
                    byte[] array = ArrayUtilities.iX(text);
                    this.logger.IH(this.suffix, array, 0, array.Length);
                }
            }
        }
        /// <summary>
        /// Checks the logger on every call, so if the logger is disabled later, tracing stops while
        /// reads continue to pass through.
        /// </summary>
        private void WriteTrace(byte[] buffer, int offset, int count)
        {
            bool flag = this.logger != null && this.logger.qIx();
            if (flag)
            {
                this.logger.IH(this.suffix, buffer, offset, count);
            }
        }
    }
}
