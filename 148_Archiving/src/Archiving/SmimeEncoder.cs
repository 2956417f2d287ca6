using System;
using System.Text;

namespace Archiving
{
    /// <summary>
    /// Builds an S/MIME message from the given stream as the body. The S/MIME message
    /// to be built depends on the values of properties of this class.
    /// </summary>
    internal sealed class SmimeEncoder : NativeBaseClient
    {

        private bool includeSigningTime = false;
        private bool compressRequested = false;
        private bool detached = true;
        private bool encryptRequested = false;
        private bool oaepPadding = false;
        private bool includeCertificates = true;
        private bool includeChain = true;
        private bool includeSenderCert = false;
        private bool signRequested = false;
        private bool compressAfterSign = false;
        private bool reuseSignerCerts = true;
        private bool decodeTransferEncoding = false;
        private string hashAlgorithm = "sha256";
        private string algorithmParameters = "";
        private string keyAgreementInfo = "";
        private string contentType = "1.2.840.113549.1.7.1";
        private string contentDescription = "";
        private bool counterSign = false;
        private string headers = "";
        private string contentEncryptionAlgorithm = "";
        private int keyLength = 0;
        private string digestName = "";
        private ObjectList recipients = new ObjectList();
        private ObjectList signers = new ObjectList();
        private int signerVersion = 0;
        private int recipientVersion = 0;
        private int contentInfoMode = 0;
        private ContentBuffer contentBuffer = null;
        private IConfigurable logger = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmimeEncoder"/> class.
        /// </summary>
        internal SmimeEncoder(object a) : base(a){

        }

        /// <summary>
        /// Resets the settings of the <see cref="SmimeEncoder"/> class to their initial state.
        /// Useful for reusing an existing object rather than creating new.
        /// </summary>
        public void Reset()
        {
            includeSigningTime = false;
            compressRequested = false;
            detached = true;
            encryptRequested = false;
            oaepPadding = false;
            includeCertificates = true;
            includeChain = true;
            includeSenderCert = false;
            signRequested = false;
            compressAfterSign = false;
            reuseSignerCerts = true;
            hashAlgorithm = "sha256";
            algorithmParameters = "";
            keyAgreementInfo = "";

            counterSign = false;
            headers = "";
            contentEncryptionAlgorithm = "";
            keyLength = 0;
            digestName = "";

            // Recipients get a new list, so a list passed to SetRecipients is not emptied. Signers
            // are cleared in place instead.
            recipients = new ObjectList();
            signers.Clear();

            // decodeTransferEncoding, contentType, contentDescription, contentInfoMode and both
            // version numbers are not reset here and keep their values.
            contentBuffer = null;
            logger = null;
        }

        /// <summary>
        /// Gets the encoded message held by the content buffer.
        /// </summary>
        /// <returns> The encoded message, or null if no stream was built yet.</returns>
        public byte[] GetEncodedMessage()
        {
            // This returns null until BuildStream has created a content buffer.
            return (contentBuffer == null) ? null : contentBuffer.n();
        }

        /// <summary>
        /// Returns the recipient list.
        /// </summary>
        public ObjectList GetRecipients()
        {
            return recipients;
        }

        /// <summary>
        /// Sets the recipient list.
        /// </summary>
        public void SetRecipients(ObjectList a)
        {
            recipients = a;
        }

        /// <summary>
        /// Returns the first object in the signer chain.
        /// </summary>
        public KeyMaterial GetSigner()
        {
            return (signers.Count > 0) ? (KeyMaterial)(signers[0]) : null;
        }



        /// <summary>
        /// Returns the second object in the signer chain.
        /// </summary>
        public KeyMaterial GetCounterSigner()
        {
            return (signers.Count > 1) ? (KeyMaterial)(signers[1]) : null;
        }

        /// <summary>
        /// Sets the second object in the signer chain.
        /// </summary>
        public void SetCounterSigner(KeyMaterial a)
        {
            if (a != null)
            {
                // The list is padded with nulls so that slot 1 exists. If no signer was added
                // first, slot 0 stays null.
                while (signers.Count < 2)
                {
                    signers.Add(null);
                }
                signers.SetItem(a, 1);
            }
        }

        /// <summary>
        /// Sets the first object in the signer chain.
        /// </summary>
        public void AddSigner(KeyMaterial a)
        {
            if (a != null)
            {
                // This replaces the first signer rather than appending one, so repeated calls keep
                // a single primary signer.
                if (signers.Count == 0)
                {
                    signers.Add(a);
                }
                else
                {
                    signers.SetItem(a, 0);
                }
            }
        }

        /// <summary>
        /// Sets the signer list.
        /// </summary>
        public void SetSigners(ObjectList a)
        {
            // The given list is stored by reference, so Reset's Clear on signers will also empty
            // the caller's list.
            signers = a;
        }

        /// <summary>
        /// Sets the signer version.
        /// </summary>
        public void SetSignerVersion(int a)
        {
            this.signerVersion = a;
        }

        /// <summary>
        /// Sets the recipient version.
        /// </summary>
        public void SetRecipientVersion(int a)
        {
            this.recipientVersion = a;
        }

        /// <summary>
        /// Sets the content type.
        /// </summary>
        public void SetContentType(string a)
        {
            this.contentType = a;
        }



        /// <summary>
        /// Sets the content info mode.
        /// </summary>
        public void SetContentInfoMode(int a)
        {
            contentInfoMode = a;
        }

        /// <summary>
        /// Gets the name of the content encryption algorithm.
        /// </summary>
        public string GetAlgorithmName()
        {
            string a = AlgorithmNames.U(this.contentEncryptionAlgorithm);
            // Only AES and RC2 names get a mode and size suffix. For example, "AES" with keyLength
            // 192 becomes "AESCBC192". Other names are returned unchanged.
            if (!ByteConverter.wM(a) && (ByteConverter.av(a, "AES") || ByteConverter.av(a, "RC2")))
            {
                a = a + "CBC" + keyLength;
            }
            return a;
        }

        /// <summary>
        /// Sets the content encryption algorithm.
        /// </summary>
        public void SetContentEncryptionAlgorithm(string a)
        {
            // The name is uppercased first, so "aescbc256" and "AESCBC256" are treated alike.
            a = a.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

            this.contentEncryptionAlgorithm = ByteConverter.w(a);
            // The key length is chosen from the normalized name or identifier before the name is
            // mapped by AlgorithmNames.D. For example, "AESCBC256" gives keyLength 256.
            if (this.contentEncryptionAlgorithm.Equals("RC2CBC40"))
            {
                keyLength = 40;
            }
            else if (this.contentEncryptionAlgorithm.Equals("RC2CBC64"))
            {
                keyLength = 64;
            }
            else if (this.contentEncryptionAlgorithm.Equals("RC2CBC128") || this.contentEncryptionAlgorithm.Equals("1.2.840.113549.3.2"))
            {
                keyLength = 128;
            }
            else if (this.contentEncryptionAlgorithm.Equals("AESCBC128") || this.contentEncryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
            {
                keyLength = 128;
            }
            else if (this.contentEncryptionAlgorithm.Equals("AESCBC192") || this.contentEncryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.22"))
            {
                keyLength = 192;
            }
            else if (this.contentEncryptionAlgorithm.Equals("AESCBC256") || this.contentEncryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
            {
                keyLength = 256;
            }
            else if (this.contentEncryptionAlgorithm.Equals("AESGCM") || this.contentEncryptionAlgorithm.Equals("AESGCM128") || this.contentEncryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.6"))
            {
                keyLength = 128;
            }
            else if (this.contentEncryptionAlgorithm.Equals("AESGCM192") || this.contentEncryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.26"))
            {
                keyLength = 192;
            }
            else if (this.contentEncryptionAlgorithm.Equals("AESGCM256") || this.contentEncryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
            {
                keyLength = 256;
            }
            else
            {
                keyLength = 0;
            }
            // After mapping, the stored value is what EncryptStream and the GCM test in
            // BuildStream compare against.
            this.contentEncryptionAlgorithm = AlgorithmNames.D(this.contentEncryptionAlgorithm);
            // If no branch above set a length for these identifiers, 128 is used so that
            // EncryptStream never receives 0 for them.
            if ((this.contentEncryptionAlgorithm.Equals("1.2.840.113549.3.2") || this.contentEncryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) && keyLength == 0)
            {
                keyLength = 128;
            }
        }

        /// <summary>
        /// Gets whether OAEP padding is used.
        /// </summary>
        public bool GetOaepPadding()
        {
            return oaepPadding;
        }

        /// <summary>
        /// Sets whether OAEP padding is used.
        /// </summary>
        public void SetOaepPadding(bool a)
        {
            oaepPadding = a;
        }

        /// <summary>
        /// Sets whether the input is decoded according to its Content-Transfer-Encoding header.
        /// </summary>
        public void SetTransferEncoding(bool a)
        {
            this.decodeTransferEncoding = a;
        }

        /// <summary>
        /// Sets the hash algorithm passed to the encryption stage.
        /// </summary>
        public void SetHashAlgorithm(string a)
        {
            this.hashAlgorithm = a;
        }

        /// <summary>
        /// Sets the algorithm parameters passed to the encryption stage.
        /// </summary>
        public void SetAlgorithmParameters(string a)
        {
            this.algorithmParameters = a;
        }

        /// <summary>
        /// Sets the key agreement information passed to the encryption stage.
        /// </summary>
        public void SetKeyAgreementInfo(string a)
        {
            keyAgreementInfo = a;
        }

        /// <summary>
        /// Sets whether the signing time is included in the signature.
        /// </summary>
        public void SetIncludeSigningTime(bool a)
        {
            this.includeSigningTime = a;
        }

        /// <summary>
        /// Sets whether a detached (multipart/signed) signature is produced.
        /// </summary>
        public void SetDetached(bool a)
        {
            this.detached = a;
        }

        /// <summary>
        /// Sets whether certificates are included in the signature.
        /// </summary>
        public void SetIncludeCertificates(bool a)
        {
            this.includeCertificates = a;
        }

        /// <summary>
        /// Sets whether the certificate chain is included in the signature.
        /// </summary>
        public void SetIncludeChain(bool a)
        {
            this.includeChain = a;
        }

        /// <summary>
        /// Sets whether the sender's certificate is included in the signature.
        /// </summary>
        public void SetIncludeSenderCert(bool a)
        {
            this.includeSenderCert = a;
        }

        /// <summary>
        /// Sets the name of the signing digest.
        /// </summary>
        public void SetDigestName(string a)
        {
            digestName = a;
        }

        /// <summary>
        /// Passes the given output parameters to the content buffer.
        /// </summary>
        public void SetOutputParameters(string a, string c, string d, string e)
        {
            // This needs BuildStream to have run first. Before that, contentBuffer is null.
            contentBuffer.n(a, c, d, e);
        }

        /// <summary>
        /// Gets the MIME headers of the last built message.
        /// </summary>
        public string GetHeaders()
        {
            return headers;
        }

        /// <summary>
        /// Gets whether compression is applied after signing.
        /// </summary>
        public bool GetCompressAfterSign()
        {
            return compressAfterSign;
        }

        /// <summary>
        /// Sets whether compression is applied after signing.
        /// </summary>
        public void SetCompressAfterSign(bool a)
        {
            compressAfterSign = a;
        }

        /// <summary>
        /// Sets the logger.
        /// </summary>
        public void SetLogger(IConfigurable a)
        {
            logger = a;
        }

        /// <summary>
        /// Gets whether logging is enabled.
        /// </summary>
        public bool IsLoggingEnabled()
        {
            // Logging counts as enabled only with a logger whose dhY reports true. Every
            // TracingStream wrap depends on this.
            return logger != null && logger.dhY();
        }

        /// <summary>
        /// Gets whether signer certificates are reused.
        /// </summary>
        public bool GetReuseSignerCerts()
        {
            return reuseSignerCerts;
        }

        /// <summary>
        /// Sets whether signer certificates are reused.
        /// </summary>
        public void SetReuseSignerCerts(bool a)
        {
            reuseSignerCerts = a;
        }

        /// <summary>
        /// Sets whether a counter signature is produced.
        /// </summary>
        public void SetCounterSign(bool a)
        {
            counterSign = a;
        }

        /// <summary>
        /// Gets whether a counter signature is produced.
        /// </summary>
        public bool IsCounterSign()
        {
            return counterSign;
        }

        /// <summary>
        /// Sets the content description.
        /// </summary>
        public void SetContentDescription(string a)
        {
            contentDescription = a;
        }

        /// <summary>
        /// Builds an S/MIME message from the body contained in the stream given. Depending on
        /// the arguments and the settings of this builder, the body is signed, compressed and
        /// encrypted; the headers of the resulting message are available from GetHeaders.
        /// </summary>
        public NativeStream BuildStream(NativeStream input, bool encrypt, bool compress, bool sign, string inputHeaders, bool base64, int hashId)
        {
            if (!ByteConverter.wM(inputHeaders))
            {
                Log(logger, 2, "Input headers: " + inputHeaders);
            }

            bool useBase64 = base64;
            encryptRequested = encrypt;
            compressRequested = compress;
            this.signRequested = sign;
            // A hashId of 0 means the caller did not choose one, so it is taken from digestName.
            // An unrecognized or empty digestName throws EdiException 10194 here, before any
            // stream is built.
            if (sign && hashId == 0)
            {
                hashId = GetHashAlgorithmId(digestName);
            }

            // The tracer is attached before the transfer-encoding stage, so it records the input
            // bytes as received.
            if (IsLoggingEnabled())
            {
                input = new TracingStream(input, logger, ".input", inputHeaders);
            }
            if (this.decodeTransferEncoding)
            {
                // The match is a lowercase substring test, so only the exact form
                // "content-transfer-encoding: base64" with one space is recognized. When
                // decodeTransferEncoding is set, inputHeaders must not be null.
                if (inputHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64"))
                {
                    input = new Base64EncodeStream(input);
                }
                else if (inputHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable"))
                {
                    input = new QuotedPrintableEncodingStream(input);
                }
            }

            // contentBuffer is replaced on every build. GetEncodedMessage and SetOutputParameters
            // act on the buffer of the last build.
            contentBuffer = new ContentBuffer(input, inputHeaders, hashId);
            NativeStream builder2 = contentBuffer;
            // headers is cleared so that a build with no stages leaves GetHeaders empty rather
            // than returning the previous message's headers.
            headers = "";
            // The stages wrap one another from the inside out, so the stream returned is the last
            // stage built. Each stage receives the headers of the stage it wraps, and those
            // headers are then replaced by its own. With compressAfterSign set, this block runs
            // before signing, so the signed content is the compressed part.
            if (compress && compressAfterSign)
            {
                Log(logger, 2, "Compression enabled");
                Log(logger, 1, "Beginning compression");
                builder2 = new CompressionStream(builder2, headers, logger);
                // Base64 is applied only when no later stage will wrap this one. Inner stages stay
                // binary.
                useBase64 = base64 && !sign && !encrypt;

                headers = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                headers += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                headers += "Content-Transfer-Encoding: " + (useBase64 ? "base64" : "binary") + "\r\n\r\n";

                if (useBase64)
                {
                    builder2 = new Base64EncodeStream(builder2);
                }
                if (IsLoggingEnabled())
                {
                    builder2 = new TracingStream(builder2, logger, ".compress", headers);
                }

                // The signing stages read from contentBuffer rather than builder2, so the
                // compressed stream is rebuffered here for them to read.
                contentBuffer = new ContentBuffer(builder2, headers, hashId);
            }

            if (sign)
            {
                string text = GetMicAlgorithmName(hashId);
                // A signed part is Base64-encoded only when it is outermost. That means no
                // encryption and no compression running after it.
                useBase64 = base64 && !encrypt && (!compress || compressAfterSign);

                Log(logger, 1, "Beginning signing");
                if (detached)
                {
                    Log(logger, 2, "Signature detached");
                    // The boundary comes from this object's hash code. Repeated builds on the same
                    // instance therefore reuse the same boundary.
                    string text2 = GenerateBoundary();
                    Log(logger, 2, "Generated boundary: " + text2);

                    builder2 = new SignedDataStream(contentBuffer, text2, includeSigningTime, includeCertificates, includeChain, includeSenderCert, hashId, signers, reuseSignerCerts, counterSign, signerVersion);
                    ((SignedDataStream)builder2).O(contentType);
                    ((SignedDataStream)builder2).j(contentInfoMode != 0);
                    ((SignedDataStream)builder2).I(contentDescription);

                    headers = "MIME-Version: 1.0\r\n";
                    headers = headers + "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + text + "; boundary=\"" + text2 + "\"\r\n\r\n";
                }
                else
                {
                    Log(logger, 2, "Signature non-detached");
                    builder2 = new SigningStream(contentBuffer, includeCertificates, includeChain, includeSenderCert, hashId, signers, reuseSignerCerts, counterSign, signerVersion, contentType, logger);

                    headers = "Mime-Version: 1.0\r\n";
                    headers += "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";

                    if (useBase64)
                    {
                        headers += "Content-Transfer-Encoding: base64\r\n";
                    }

                    headers += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                    if (useBase64)
                    {
                        builder2 = new Base64EncodeStream(builder2);
                    }
                }

                if (IsLoggingEnabled())
                {
                    builder2 = new TracingStream(builder2, logger, ".sign", headers);
                }
            }

            // This compression stage wraps the signed output when signing was requested, or the
            // plain content when it was not.
            if (compress && !compressAfterSign)
            {
                Log(logger, 2, "Compression enabled");
                Log(logger, 1, "Beginning compression");
                builder2 = new CompressionStream(builder2, headers, logger);
                // This uses the same rule as the other stages: Base64 is used only when encryption
                // will not wrap this output.
                useBase64 = base64 && !encrypt;

                headers = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                headers += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                headers = headers + "Content-Transfer-Encoding: " + (useBase64 ? "base64" : "binary") + "\r\n\r\n";

                if (useBase64)
                {
                    builder2 = new Base64EncodeStream(builder2);
                }
                if (IsLoggingEnabled())
                {
                    builder2 = new TracingStream(builder2, logger, ".compress", headers);
                }
            }

            if (encrypt)
            {
                Log(logger, 1, "Beginning encryption");
                builder2 = new EncryptStream(builder2, headers, recipients, recipients.Count, contentEncryptionAlgorithm, keyLength, oaepPadding, hashAlgorithm, algorithmParameters, keyAgreementInfo, recipientVersion, logger);

                headers = "Mime-Version: 1.0\r\n";
                headers += "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
                // Encryption is always the outermost stage, so the base64 argument is used
                // directly here.
                if (base64)
                {
                    headers += "Content-Transfer-Encoding: base64\r\n";
                }
                headers += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                // These three identifiers are the ones SetContentEncryptionAlgorithm maps to the
                // GCM key lengths. For them the MIME type is changed to authEnveloped-data.
                if (contentEncryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || contentEncryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || contentEncryptionAlgorithm == "2.16.840.1.101.3.4.1.46")
                {
                    headers = headers.Replace("smime-type=enveloped-data", "smime-type=authEnveloped-data");
                }
                if (base64)
                {
                    builder2 = new Base64EncodeStream(builder2);
                }
                if (IsLoggingEnabled())
                {
                    builder2 = new TracingStream(builder2, logger, ".encrypt", headers);
                }
            }

            return builder2;
        }

        /// <summary>
        /// Builds a non-detached signed data S/MIME message with the bits inside content,
        /// and returns a buffer containing those bits.
        /// </summary>
        public byte[] ProcessSignedData(byte[] a)
        {
            try
            {
                // The digest comes from digestName, not from a hashId argument, so an unrecognized
                // name throws before anything is signed.
                int num = GetHashAlgorithmId(digestName);
                // The content is hashed here with the MIC name of the chosen algorithm, and only
                // the digest is passed on to be signed.
                byte[] cont = DigestComputer.Np(GetMicAlgorithmName(num), a);

                return SignedDataStream.V(cont, signers, num, includeCertificates, includeChain, includeSenderCert, reuseSignerCerts, counterSign, signerVersion, contentType, logger, "");
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                // Cryptography failures are rethrown as EdiException, so callers handle a single
                // exception type.
                throw new EdiException(ex);
            }
        }

        private static int GetHashAlgorithmId(string a)
        {
            int num = 0;
            // Names are compared case-insensitively, while dotted identifiers must match exactly.
            // The ids returned here are the ones GetMicAlgorithmName maps back.
            if (a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1") || a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1") || a.Equals("1.3.14.3.2.26"))
            {
                num = 1;
            }
            else if (a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5") || a.Equals("1.2.840.113549.2.5"))
            {
                num = 2;
            }
            else if (a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256") || a.Equals("2.16.840.1.101.3.4.2.1"))
            {
                num = 4;
            }
            else if (a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384") || a.Equals("2.16.840.1.101.3.4.2.2"))
            {
                num = 5;
            }
            else if (a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512") || a.Equals("2.16.840.1.101.3.4.2.3"))
            {
                num = 6;
            }
            else if (a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224") || a.Equals("2.16.840.1.101.3.4.2.4"))
            {
                num = 3;
            }
            else
            {
                // Any other name, including an empty one, is rejected rather than given a default.
                throw new EdiException(10194, "Unrecognized hash algorithm.");
            }

            return num;
        }

        private static string GetMicAlgorithmName(int a)
        {
            // An id outside 1 to 6 yields an empty string, which would appear as an empty micalg
            // value in the multipart/signed header.
            string result = "";
            switch (a)
            {
                case 1:
                    result = "sha1";
                    break;
                case 2:
                    result = "md5";
                    break;
                case 4:
                    result = "sha-256";
                    break;
                case 5:
                    result = "sha-384";
                    break;
                case 6:
                    result = "sha-512";
                    break;
                case 3:
                    result = "sha-224";
                    break;
            }
            return result;
        }

        private string GenerateBoundary()
        {
            byte[] array = ByteConverter.sc(GetHashCode());

            Base64Codec encoder = new Base64Codec(null, new object());
            encoder.j(array);

            // Failures in these calls are ignored, and the boundary is built from whatever the
            // encoder holds.
            try
            {
                encoder.f(1);
                encoder.of(2);
            }
            catch (EdiException)
            {
            }

            // The "boundary" prefix keeps the value non-empty and starting with letters, whatever
            // the encoded part contains.
            return "boundary" + ByteConverter.sk(encoder.q());
        }

        /// <summary>
        /// Logs an info message if the given logger is enabled for the given level.
        /// </summary>
        private static void Log(IConfigurable a, int o, string ac)
        {
            // A message is written only when its level o is at or below the logger's level. Level
            // 1 messages therefore appear more often than level 2 messages.
            if (a != null && a.dha() >= o && a.dhY())
            {
                a.TF(o, ac, "INFO");
            }
        }

    }

    /// <summary>
    /// This is a pass-through stream. It copies the headers once at construction, then copies every
    /// byte read, to the tracer under the given suffix.
    /// </summary>
    internal sealed class TracingStream : NativeStream
    {
        private string suffix = "";
        private IConfigurable tracer = null;
        private NativeStream inner = null;

        public TracingStream(NativeStream a, IConfigurable c, String d, String e)
        {
            inner = a;
            tracer = c;
            // A null suffix is stored as empty, so the tracer never receives null.
            if (d == null)
            {
                d = "";
            }
            suffix = d;
            // The headers are written at construction, before any body bytes, so the trace of each
            // stage starts with its headers.
            WriteHeaders(e);
        }

        public override int Available()
        {
            int num = inner.Available();

            return num;
        }

        public override int ReadByte()
        {
            int num = inner.ReadByte();

            if (num != -1)
            {
                // Only a real byte is traced. The end-of-stream value -1 is never recorded.
                byte[] buffer = new byte[] { (byte)(num & 255) };
                Trace(buffer, 0, 1);
            }

            return num;
        }

        public override int Read(byte[] a, int c, int d)
        {
            d = inner.Read(a, c, d);

            // Only the bytes actually returned are traced, not the full requested length.
            if (d > 0)
            {
                Trace(a, c, d);
            }

            return d;
        }

        /// <summary>
        /// Closes the stream.
        /// </summary>
        public override void Close()
        {
            inner.Close();
        }

        private void WriteHeaders(String a)
        {
            String str = a;
            if (tracer != null && tracer.dhY())
            {
                // Null or empty headers write nothing to the trace.
                if (str != null && str.Length != 0)
                {
                    // The headers are padded to end with a blank line so the traced body starts
                    // cleanly. For example, "A\r\n" becomes "A\r\n\r\n", and "A" becomes
                    // "A\r\n\r\n".
                    if (!str.EndsWith("\r\n\r\n", StringComparison.Ordinal))
                    {
                        if (str.EndsWith("\r\n", StringComparison.Ordinal))
                        {
                            str += "\r\n";
                        }
                        else
                        {
                            str += "\r\n\r\n";
                        }
                    }
                    byte[] data = ByteConverter.sQ(str);
                    tracer.hJ(suffix, data, 0, data.Length);
                }
            }
        }

        private void Trace(byte[] a, int c, int d)
        {
            // Each chunk re-checks dhY, so turning tracing off mid-stream stops further output.
            if (tracer != null && tracer.dhY())
            {
                tracer.hJ(suffix, a, c, d);
            }
        }
    }
}
